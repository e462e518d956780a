// Stand-in for Windows UI Automation (System.Windows.Automation): the control patterns, each
// available on the Windows Forms controls that have its behaviour, and doing its work on them.
using System.Windows.Automation.Text;
using System.Windows.Forms;

namespace System.Windows.Automation
{
    public enum DockPosition { Top, Left, Bottom, Right, Fill, None }

    public enum WindowVisualState { Normal, Maximized, Minimized }

    public class AutomationPattern
    {
        internal readonly Func<AutomationElement, object> create;

        public int Id { get; private set; }

        internal AutomationPattern(int id, Func<AutomationElement, object> create)
        {
            Id = id;
            this.create = create;
        }

        internal static AutomationPattern[] All
        {
            get
            {
                return new[] {
                    InvokePattern.Pattern, ValuePattern.Pattern, RangeValuePattern.Pattern, ScrollPattern.Pattern,
                    ExpandCollapsePattern.Pattern, GridPattern.Pattern, MultipleViewPattern.Pattern, WindowPattern.Pattern,
                    SelectionItemPattern.Pattern, DockPattern.Pattern, TablePattern.Pattern, TextPattern.Pattern,
                    TogglePattern.Pattern, TransformPattern.Pattern, ScrollItemPattern.Pattern };
            }
        }

        /// <summary>
        /// A pattern whose elements wrap a T, made by make.
        /// </summary>
        internal static AutomationPattern For<T>(int id, Func<AutomationElement, object> make) where T : class
        {
            return new AutomationPattern(id, e => e.target is T ? make(e) : null);
        }
    }

    public class BasePattern
    {
        internal readonly AutomationElement element;

        internal BasePattern(AutomationElement element)
        {
            this.element = element;
        }

        internal Control Control { get { return element.target as Control; } }
    }

    public class InvokePattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = AutomationPattern.For<Button>(10000, e => new InvokePattern(e));
        InvokePattern(AutomationElement e) : base(e) { }

        public void Invoke()
        {
            ((Button)Control).PerformClick();
        }
    }

    public class ValuePattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10002,
            e => e.target is TextBoxBase || e.target is ComboBox || e.target is DataGridViewCell ? new ValuePattern(e) : null);
        ValuePattern(AutomationElement e) : base(e) { }

        public ValuePatternInformation Current { get { return new ValuePatternInformation(this); } }

        public void SetValue(string value)
        {
            if (Current.IsReadOnly) throw new InvalidOperationException("The value is read-only.");
            DataGridViewCell cell = element.target as DataGridViewCell;
            if (cell != null) cell.Value = value;
            else Control.Text = value;
        }

        public struct ValuePatternInformation
        {
            readonly ValuePattern pattern;
            internal ValuePatternInformation(ValuePattern pattern) { this.pattern = pattern; }

            public bool IsReadOnly
            {
                get
                {
                    object target = pattern.element.target;
                    if (target is TextBoxBase) return ((TextBoxBase)target).ReadOnly;
                    return target is DataGridViewCell && ((DataGridViewCell)target).ReadOnly;
                }
            }
        }
    }

    public class RangeValuePattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10003,
            e => e.target is TrackBar || e.target is NumericUpDown || e.target is ProgressBar ? new RangeValuePattern(e) : null);
        RangeValuePattern(AutomationElement e) : base(e) { }

        public RangeValuePatternInformation Current { get { return new RangeValuePatternInformation(this); } }

        public void SetValue(double value)
        {
            if (Current.IsReadOnly) throw new InvalidOperationException("The value is read-only.");
            NumericUpDown upDown = Control as NumericUpDown;
            if (upDown != null) upDown.Value = (decimal)value;
            else ((TrackBar)Control).Value = (int)Math.Round(value);
        }

        public struct RangeValuePatternInformation
        {
            readonly RangeValuePattern pattern;
            internal RangeValuePatternInformation(RangeValuePattern pattern) { this.pattern = pattern; }

            public bool IsReadOnly { get { return pattern.Control is ProgressBar; } }

            public double Value
            {
                get
                {
                    Control control = pattern.Control;
                    if (control is NumericUpDown) return (double)((NumericUpDown)control).Value;
                    if (control is TrackBar) return ((TrackBar)control).Value;
                    return ((ProgressBar)control).Value;
                }
            }
        }
    }

    public class ScrollPattern : BasePattern
    {
        public const double NoScroll = -1;
        public static readonly AutomationPattern Pattern = new AutomationPattern(10004,
            e => e.target is ScrollableControl && ((ScrollableControl)e.target).AutoScroll ? new ScrollPattern(e) : null);
        ScrollPattern(AutomationElement e) : base(e) { }

        public void SetScrollPercent(double horizontalPercent, double verticalPercent)
        {
            ScrollableControl control = (ScrollableControl)Control;
            System.Drawing.Size range = control.DisplayRectangle.Size - control.ClientSize;
            int x = horizontalPercent == NoScroll ? -control.AutoScrollPosition.X : (int)(range.Width * horizontalPercent / 100);
            int y = verticalPercent == NoScroll ? -control.AutoScrollPosition.Y : (int)(range.Height * verticalPercent / 100);
            control.AutoScrollPosition = new System.Drawing.Point(x, y);
        }
    }

    public class ScrollItemPattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10017,
            e => e.target is Control && ((Control)e.target).Parent is ScrollableControl ? new ScrollItemPattern(e) : null);
        ScrollItemPattern(AutomationElement e) : base(e) { }

        public void ScrollIntoView()
        {
            ((ScrollableControl)Control.Parent).ScrollControlIntoView(Control);
        }
    }

    public class ExpandCollapsePattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = AutomationPattern.For<ComboBox>(10005, e => new ExpandCollapsePattern(e));
        ExpandCollapsePattern(AutomationElement e) : base(e) { }

        public void Expand()
        {
            ((ComboBox)Control).DroppedDown = true;
        }

        public void Collapse()
        {
            ((ComboBox)Control).DroppedDown = false;
        }
    }

    public class GridPattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = AutomationPattern.For<DataGridView>(10006, e => new GridPattern(e));
        internal GridPattern(AutomationElement e) : base(e) { }

        public AutomationElement GetItem(int row, int column)
        {
            return new AutomationElement(((DataGridView)Control).Rows[row].Cells[column]);
        }
    }

    public class TablePattern : GridPattern
    {
        public static new readonly AutomationPattern Pattern = AutomationPattern.For<DataGridView>(10012, e => new TablePattern(e));
        TablePattern(AutomationElement e) : base(e) { }
    }

    public class MultipleViewPattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = AutomationPattern.For<ListView>(10008, e => new MultipleViewPattern(e));
        MultipleViewPattern(AutomationElement e) : base(e) { }

        static View ToView(int viewId)
        {
            if (!Enum.IsDefined(typeof(View), viewId)) throw new ArgumentException("No such view: " + viewId);
            return (View)viewId;
        }

        public string GetViewName(int viewId)
        {
            return ToView(viewId).ToString();
        }

        public void SetCurrentView(int viewId)
        {
            ((ListView)Control).View = ToView(viewId);
        }
    }

    public class WindowPattern : BasePattern
    {
        static readonly FormWindowState[] states = { FormWindowState.Normal, FormWindowState.Maximized, FormWindowState.Minimized };
        public static readonly AutomationPattern Pattern = AutomationPattern.For<Form>(10009, e => new WindowPattern(e));
        WindowPattern(AutomationElement e) : base(e) { }

        public void Close()
        {
            ((Form)Control).Close();
        }

        /// <summary>
        /// Handles the messages waiting for the window's thread; then it is idle.
        /// </summary>
        public bool WaitForInputIdle(int milliseconds)
        {
            // The milliseconds argument is ignored here, and true is always returned after a
            // single pass of DoEvents. System.Windows.Automation instead waits up to that many
            // milliseconds and returns false if the window is still busy when the time runs out.
            Application.DoEvents();
            return true;
        }

        public void SetWindowVisualState(WindowVisualState state)
        {
            ((Form)Control).WindowState = states[(int)state];
        }
    }

    public class SelectionItemPattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10010,
            e => e.target is RadioButton || e.target is TabPage ? new SelectionItemPattern(e) : null);
        SelectionItemPattern(AutomationElement e) : base(e) { }

        public SelectionItemPatternInformation Current { get { return new SelectionItemPatternInformation(this); } }

        public void Select()
        {
            AddToSelection();
        }

        public void AddToSelection()
        {
            TabPage page = Control as TabPage;
            if (page != null) ((TabControl)page.Parent).SelectedTab = page;
            else ((RadioButton)Control).Checked = true;
        }

        public void RemoveFromSelection()
        {
            if (Control is TabPage) throw new InvalidOperationException("A tab control keeps one tab selected.");
            ((RadioButton)Control).Checked = false;
        }

        public struct SelectionItemPatternInformation
        {
            readonly SelectionItemPattern pattern;
            internal SelectionItemPatternInformation(SelectionItemPattern pattern) { this.pattern = pattern; }

            public bool IsSelected
            {
                get
                {
                    TabPage page = pattern.Control as TabPage;
                    if (page != null) return ((TabControl)page.Parent).SelectedTab == page;
                    return ((RadioButton)pattern.Control).Checked;
                }
            }
        }
    }

    public class DockPattern : BasePattern
    {
        static readonly DockStyle[] styles = { DockStyle.Top, DockStyle.Left, DockStyle.Bottom, DockStyle.Right, DockStyle.Fill, DockStyle.None };
        public static readonly AutomationPattern Pattern = new AutomationPattern(10011,
            e => e.target is Control && ((Control)e.target).Parent != null ? new DockPattern(e) : null);
        DockPattern(AutomationElement e) : base(e) { }

        public void SetDockPosition(DockPosition dockPosition)
        {
            Control.Dock = styles[(int)dockPosition];
        }
    }

    public class TextPattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = AutomationPattern.For<TextBoxBase>(10014, e => new TextPattern(e));
        TextPattern(AutomationElement e) : base(e) { }

        /// <summary>
        /// The selection: one range of the box (empty at the caret when nothing is selected).
        /// </summary>
        public TextPatternRange[] GetSelection()
        {
            return new[] { new TextPatternRange(element) };
        }

        /// <summary>
        /// The visible text: one range of the box.
        /// </summary>
        public TextPatternRange[] GetVisibleRanges()
        {
            return new[] { new TextPatternRange(element) };
        }
    }

    public class TogglePattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = AutomationPattern.For<CheckBox>(10015, e => new TogglePattern(e));
        TogglePattern(AutomationElement e) : base(e) { }

        public void Toggle()
        {
            CheckBox box = (CheckBox)Control;
            box.Checked = !box.Checked;
        }
    }

    public class TransformPattern : BasePattern
    {
        public static readonly AutomationPattern Pattern = AutomationPattern.For<Form>(10016, e => new TransformPattern(e));
        TransformPattern(AutomationElement e) : base(e) { }

        public void Move(double x, double y)
        {
            Control.Location = new System.Drawing.Point((int)x, (int)y);
        }

        public void Resize(double width, double height)
        {
            Control.Size = new System.Drawing.Size((int)width, (int)height);
        }

        public void Rotate(double degrees)
        {
            throw new InvalidOperationException("The window cannot rotate.");
        }
    }
}

namespace System.Windows.Automation.Text
{
    public class TextPatternRange
    {
        readonly AutomationElement element;

        internal TextPatternRange(AutomationElement element)
        {
            this.element = element;
        }

        public AutomationElement GetEnclosingElement()
        {
            return element;
        }
    }
}
