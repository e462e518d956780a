// Stand-in for Windows UI Automation (System.Windows.Automation): the desktop is this process's
// Windows Forms windows. An element wraps the desktop, a Control or a DataGridView cell.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace System.Windows.Automation
{
    public enum TreeScope { Element = 1, Children = 2, Descendants = 4 }

    [Flags]
    public enum PropertyConditionFlags { None = 0, IgnoreCase = 1 }

    public sealed class AutomationElement
    {
        public static readonly AutomationProperty BoundingRectangleProperty = new AutomationProperty(30001);
        public static readonly AutomationProperty ProcessIdProperty = new AutomationProperty(30002);
        public static readonly AutomationProperty ControlTypeProperty = new AutomationProperty(30003);
        public static readonly AutomationProperty LocalizedControlTypeProperty = new AutomationProperty(30004);
        public static readonly AutomationProperty NameProperty = new AutomationProperty(30005);
        public static readonly AutomationProperty HasKeyboardFocusProperty = new AutomationProperty(30008);
        public static readonly AutomationProperty IsKeyboardFocusableProperty = new AutomationProperty(30009);
        public static readonly AutomationProperty IsEnabledProperty = new AutomationProperty(30010);
        public static readonly AutomationProperty AutomationIdProperty = new AutomationProperty(30011);
        public static readonly AutomationProperty ClassNameProperty = new AutomationProperty(30012);
        public static readonly AutomationProperty NativeWindowHandleProperty = new AutomationProperty(30020);
        public static readonly AutomationProperty IsOffscreenProperty = new AutomationProperty(30022);
        internal static readonly AutomationProperty[] properties = {
            BoundingRectangleProperty, ProcessIdProperty, ControlTypeProperty, LocalizedControlTypeProperty,
            NameProperty, HasKeyboardFocusProperty, IsKeyboardFocusableProperty, IsEnabledProperty,
            AutomationIdProperty, ClassNameProperty, NativeWindowHandleProperty, IsOffscreenProperty };

        // Windows Forms types, most derived first, and the control types they show as.
        static readonly Type[] mappedTypes = {
            typeof(Form), typeof(Button), typeof(CheckBox), typeof(RadioButton), typeof(TextBoxBase),
            typeof(LinkLabel), typeof(Label), typeof(ComboBox), typeof(ListBox), typeof(ListView),
            typeof(TreeView), typeof(DataGridView), typeof(TrackBar), typeof(NumericUpDown),
            typeof(ProgressBar), typeof(ScrollBar), typeof(TabControl), typeof(TabPage), typeof(StatusStrip),
            typeof(MenuStrip), typeof(ToolStrip), typeof(GroupBox), typeof(PictureBox),
            typeof(DateTimePicker), typeof(MonthCalendar), typeof(DataGridViewCell) };
        static readonly int[] mappedTypeIds = {
            50032, 50000, 50002, 50013, 50004, 50005, 50020, 50003, 50008, 50008, 50023, 50028, 50015, 50016,
            50012, 50014, 50018, 50019, 50017, 50010, 50021, 50026, 50006, 50001, 50001, 50029 };
        static readonly object desktop = new object();

        internal readonly object target;

        internal AutomationElement(object target)
        {
            this.target = target;
        }

        public static AutomationElement RootElement
        {
            get { return new AutomationElement(desktop); }
        }

        /// <summary>
        /// The first control, depth first, that has the keyboard focus; the desktop when none has.
        /// </summary>
        public static AutomationElement FocusedElement
        {
            get
            {
                return RootElement.FindFirst(TreeScope.Descendants, new PropertyCondition(HasKeyboardFocusProperty, true))
                    ?? RootElement;
            }
        }

        /// <summary>
        /// The innermost shown element whose bounds hold the point (screen coordinates).
        /// </summary>
        public static AutomationElement FromPoint(Point pt)
        {
            AutomationElement found = RootElement;
            for (AutomationElement inner = found; inner != null; )
            {
                found = inner;
                // The first child holding the point wins, with forms tried in
                // Application.OpenForms order; UI Automation picks the topmost by z-order, so
                // overlapping forms can differ.
                inner = found.Children().FirstOrDefault(c => !c.Current.IsOffscreen && c.Current.BoundingRectangle.Contains(pt));
            }
            return found;
        }

        public AutomationElementInformation Current
        {
            get { return new AutomationElementInformation(this); }
        }

        internal List<AutomationElement> Children()
        {
            // A DataGridView's cells are never children here, only its Controls, whereas UI
            // Automation lists its rows and cells; Parent() of a cell still gives the grid.
            IEnumerable items = target == desktop ? Application.OpenForms
                : target is Control ? ((Control)target).Controls : (IEnumerable)new object[0];
            return items.Cast<object>().Select(o => new AutomationElement(o)).ToList();
        }

        internal AutomationElement Parent()
        {
            if (target == desktop) return null;
            DataGridViewCell cell = target as DataGridViewCell;
            if (cell != null) return new AutomationElement(cell.DataGridView);
            Control control = (Control)target;
            if (control.Parent != null) return new AutomationElement(control.Parent);
            return control is Form ? RootElement : null;
        }

        public AutomationElement FindFirst(TreeScope scope, Condition condition)
        {
            return FindAll(scope, condition).Cast<AutomationElement>().FirstOrDefault();
        }

        public AutomationElementCollection FindAll(TreeScope scope, Condition condition)
        {
            List<AutomationElement> found = new List<AutomationElement>();
            Collect(scope, condition, found);
            return new AutomationElementCollection(found);
        }

        void Collect(TreeScope scope, Condition condition, List<AutomationElement> found)
        {
            if ((scope & TreeScope.Element) != 0 && condition.Matches(this)) found.Add(this);
            if ((scope & (TreeScope.Children | TreeScope.Descendants)) == 0) return;
            TreeScope childScope = (scope & TreeScope.Descendants) != 0 ? TreeScope.Element | TreeScope.Descendants : TreeScope.Element;
            foreach (AutomationElement child in Children())
                child.Collect(childScope, condition, found);
        }

        public object GetCurrentPropertyValue(AutomationProperty property)
        {
            Control control = target as Control;
            DataGridViewCell cell = target as DataGridViewCell;
            switch (property.Id)
            {
                case 30001: return Bounds();
                case 30002: return Process.GetCurrentProcess().Id;
                case 30003: return TypeOf();
                // Lower-cases the programmatic name ("checkbox"), whereas UI Automation gives
                // localized, spaced text such as "check box".
                case 30004: return TypeOf().ProgrammaticName.Substring("ControlType.".Length).ToLower();
                case 30005:
                    if (cell != null) return Convert.ToString(cell.Value);
                    if (control == null) return "Desktop";
                    if (!string.IsNullOrEmpty(control.AccessibleName)) return control.AccessibleName;
                    return control is TextBoxBase ? "" : control.Text;
                case 30008: return control != null && control.Focused;
                case 30009: return control != null && control.CanFocus;
                case 30010: return control == null || control.Enabled;
                case 30011: return control != null ? control.Name : "";
                case 30012: return target == desktop ? "#32769" : target.GetType().Name;
                case 30020: return control != null ? control.Handle.ToInt32() : 0;
                case 30022: return control != null ? !control.Visible : cell != null && !cell.Displayed;
            }
            return null;
        }

        ControlType TypeOf()
        {
            for (int i = 0; i < mappedTypes.Length; i++)
                if (mappedTypes[i].IsInstanceOfType(target)) return ControlType.LookupById(mappedTypeIds[i]);
            return ControlType.LookupById(50033);
        }

        Rect Bounds()
        {
            System.Drawing.Rectangle r;
            Control control = target as Control;
            DataGridViewCell cell = target as DataGridViewCell;
            if (cell != null)
                r = cell.DataGridView.RectangleToScreen(cell.DataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false));
            else if (control == null)
                r = Screen.PrimaryScreen.Bounds;
            else
                r = control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
            return new Rect(r.X, r.Y, r.Width, r.Height);
        }

        public object GetCurrentPattern(AutomationPattern pattern)
        {
            object found = pattern.create(this);
            if (found == null) throw new InvalidOperationException("The element does not support the pattern " + pattern.Id);
            return found;
        }

        public bool TryGetCurrentPattern(AutomationPattern pattern, out object patternObject)
        {
            patternObject = pattern.create(this);
            return patternObject != null;
        }

        public AutomationPattern[] GetSupportedPatterns()
        {
            return AutomationPattern.All.Where(p => p.create(this) != null).ToArray();
        }

        public void SetFocus()
        {
            Control control = target as Control;
            if (control == null || !control.CanFocus) throw new InvalidOperationException("The element cannot take the focus.");
            control.Focus();
        }

        public override bool Equals(object obj)
        {
            AutomationElement other = obj as AutomationElement;
            return other != null && other.target == target;
        }

        public override int GetHashCode()
        {
            return target.GetHashCode();
        }

        public static bool operator ==(AutomationElement left, AutomationElement right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(AutomationElement left, AutomationElement right)
        {
            return !(left == right);
        }

        public struct AutomationElementInformation
        {
            readonly AutomationElement element;

            internal AutomationElementInformation(AutomationElement element)
            {
                this.element = element;
            }

            object Get(AutomationProperty property)
            {
                return element.GetCurrentPropertyValue(property);
            }

            public string Name { get { return (string)Get(NameProperty); } }
            public string AutomationId { get { return (string)Get(AutomationIdProperty); } }
            public string ClassName { get { return (string)Get(ClassNameProperty); } }
            public ControlType ControlType { get { return (ControlType)Get(ControlTypeProperty); } }
            public string LocalizedControlType { get { return (string)Get(LocalizedControlTypeProperty); } }
            public bool IsEnabled { get { return (bool)Get(IsEnabledProperty); } }
            public bool HasKeyboardFocus { get { return (bool)Get(HasKeyboardFocusProperty); } }
            public bool IsKeyboardFocusable { get { return (bool)Get(IsKeyboardFocusableProperty); } }
            public bool IsOffscreen { get { return (bool)Get(IsOffscreenProperty); } }
            public Rect BoundingRectangle { get { return (Rect)Get(BoundingRectangleProperty); } }
            public int NativeWindowHandle { get { return (int)Get(NativeWindowHandleProperty); } }
        }
    }

    public class AutomationElementCollection : IEnumerable
    {
        readonly List<AutomationElement> items;

        internal AutomationElementCollection(List<AutomationElement> items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }
        public AutomationElement this[int index] { get { return items[index]; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class AutomationProperty
    {
        public int Id { get; private set; }

        internal AutomationProperty(int id)
        {
            Id = id;
        }

        public static AutomationProperty LookupById(int id)
        {
            return AutomationElement.properties.FirstOrDefault(p => p.Id == id);
        }
    }

    public class ControlType
    {
        static readonly string[] names = {
            "Button", "Calendar", "CheckBox", "ComboBox", "Edit", "Hyperlink", "Image", "ListItem", "List", "Menu",
            "MenuBar", "MenuItem", "ProgressBar", "RadioButton", "ScrollBar", "Slider", "Spinner", "StatusBar", "Tab",
            "TabItem", "Text", "ToolBar", "ToolTip", "Tree", "TreeItem", "Custom", "Group", "Thumb", "DataGrid",
            "DataItem", "Document", "SplitButton", "Window", "Pane", "Header", "HeaderItem", "Table", "TitleBar",
            "Separator", "SemanticZoom", "AppBar" };
        static readonly ControlType[] all = names.Select((name, i) => new ControlType(50000 + i, "ControlType." + name)).ToArray();

        public int Id { get; private set; }
        public string ProgrammaticName { get; private set; }

        ControlType(int id, string programmaticName)
        {
            Id = id;
            ProgrammaticName = programmaticName;
        }

        public static ControlType LookupById(int id)
        {
            return id >= 50000 && id < 50000 + all.Length ? all[id - 50000] : null;
        }

        public override string ToString()
        {
            return ProgrammaticName;
        }
    }

    public class TreeWalker
    {
        public static readonly TreeWalker RawViewWalker = new TreeWalker();

        public AutomationElement GetParent(AutomationElement element)
        {
            return element.Parent();
        }

        public AutomationElement GetFirstChild(AutomationElement element)
        {
            return element.Children().FirstOrDefault();
        }

        public AutomationElement GetNextSibling(AutomationElement element)
        {
            return Sibling(element, 1);
        }

        public AutomationElement GetPreviousSibling(AutomationElement element)
        {
            return Sibling(element, -1);
        }

        static AutomationElement Sibling(AutomationElement element, int step)
        {
            AutomationElement parent = element.Parent();
            if (parent == null) return null;
            List<AutomationElement> siblings = parent.Children();
            int i = siblings.IndexOf(element);
            if (i < 0) return null;
            i += step;
            return i >= 0 && i < siblings.Count ? siblings[i] : null;
        }
    }

    public class Condition
    {
        public static readonly Condition TrueCondition = new Condition(e => true);
        public static readonly Condition FalseCondition = new Condition(e => false);

        internal readonly Predicate<AutomationElement> Matches;

        internal Condition(Predicate<AutomationElement> matches)
        {
            Matches = matches;
        }
    }

    public class PropertyCondition : Condition
    {
        public PropertyCondition(AutomationProperty property, object value)
            : this(property, value, PropertyConditionFlags.None)
        {
        }

        public PropertyCondition(AutomationProperty property, object value, PropertyConditionFlags flags)
            : base(e => Same(e.GetCurrentPropertyValue(property), value, flags))
        {
            if (property == null) throw new ArgumentNullException("property");
        }

        static bool Same(object current, object value, PropertyConditionFlags flags)
        {
            if ((flags & PropertyConditionFlags.IgnoreCase) != 0 && current is string && value is string)
                return string.Equals((string)current, (string)value, StringComparison.OrdinalIgnoreCase);
            return Equals(current, value);
        }
    }

    public class AndCondition : Condition
    {
        public AndCondition(params Condition[] conditions) : base(e => conditions.All(c => c.Matches(e))) { }
    }

    public class OrCondition : Condition
    {
        public OrCondition(params Condition[] conditions) : base(e => conditions.Any(c => c.Matches(e))) { }
    }

    public class NotCondition : Condition
    {
        public NotCondition(Condition condition) : base(e => !condition.Matches(e)) { }
    }
}
