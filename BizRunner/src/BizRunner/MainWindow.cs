using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Automation;
using System.Windows.Forms;
using SysaZo;

namespace BizRunner
{
    /// <summary>
    /// The main window: runs one BizPath line and shows what it found.
    /// </summary>
    public class MainWindow : Form
    {
        /// <summary>
        /// The window open now; LineInterpret writes its status here.
        /// </summary>
        public static MainWindow theForm;

        internal TextBox lineBox = new TextBox();
        internal Button runButton = new Button();
        internal TextBox resultBox = new TextBox();
        internal ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
        internal ComboBox actionBox = new ComboBox();
        internal TextBox valueBox = new TextBox();
        internal Button doButton = new Button();
        internal TreeView elementTree = new TreeView();
        internal TextBox detailBox = new TextBox();
        internal Button treeButton = new Button();

        public MainWindow()
        {
            theForm = this;
            Name = "MainWindow";
            Text = "BizRunner";
            ClientSize = new Size(580, 460);
            lineBox.Name = "lineBox";
            lineBox.SetBounds(8, 8, 480, 24);
            runButton.Name = "runButton";
            runButton.Text = "Run";
            runButton.SetBounds(496, 7, 76, 26);
            runButton.Click += RunLine;
            AcceptButton = runButton;
            resultBox.Name = "resultBox";
            resultBox.Multiline = true;
            resultBox.ReadOnly = true;
            resultBox.ScrollBars = ScrollBars.Vertical;
            resultBox.SetBounds(8, 40, 564, 120);
            actionBox.Name = "actionBox";
            actionBox.DropDownStyle = ComboBoxStyle.DropDownList;
            actionBox.Items.AddRange(Enum.GetValues(typeof(USERACTION)).Cast<object>().ToArray());
            actionBox.SelectedIndex = 0;
            actionBox.SetBounds(8, 168, 160, 24);
            valueBox.Name = "valueBox";
            valueBox.SetBounds(176, 168, 312, 24);
            doButton.Name = "doButton";
            doButton.Text = "Do";
            doButton.SetBounds(496, 167, 76, 26);
            doButton.Click += DoAction;
            elementTree.Name = "elementTree";
            elementTree.HideSelection = false;
            elementTree.SetBounds(8, 200, 280, 226);
            elementTree.AfterSelect += ShowElement;
            detailBox.Name = "detailBox";
            detailBox.Multiline = true;
            detailBox.ReadOnly = true;
            detailBox.ScrollBars = ScrollBars.Vertical;
            detailBox.SetBounds(296, 200, 276, 192);
            treeButton.Name = "treeButton";
            treeButton.Text = "Tree";
            treeButton.SetBounds(496, 400, 76, 26);
            treeButton.Click += (sender, e) => ShowTree();
            StatusStrip statusBar = new StatusStrip();
            statusBar.Items.Add(statusLabel);
            Controls.AddRange(new Control[] { lineBox, runButton, resultBox, actionBox, valueBox, doButton,
                elementTree, detailBox, treeButton, statusBar });
        }

        public void changeTheStatus(string text)
        {
            // A ToolStrip label treats '&' as a mnemonic prefix, so each one is doubled to show as
            // typed.
            statusLabel.Text = text.Replace("&", "&&");
        }

        /// <summary>
        /// Runs the line through the interpreter, which reads until '\0'.
        /// </summary>
        private void RunLine(object sender, EventArgs e)
        {
            // The status is cleared first, so if it is still empty after the run, no parse error
            // was reported and "Done" can be shown.
            statusLabel.Text = "";
            // Assumes success, so only a failed search, which sets SS to false, leads to "Nothing
            // was found."
            BizVar.SetSS(true);
            LineInterpret.ExecuteInstruction(lineBox.Text + "\0");
            if (statusLabel.Text == "") changeTheStatus("Done: " + lineBox.Text);
            // false.Equals also copes with a null value, which counts as found.
            if (false.Equals(BizVar.SS.value)) resultBox.Text = "Nothing was found.";
            else if (!BizElement.isSingle)
                resultBox.Text = "A group of " + BizElement.currentElementGroup.Count + " elements; the first:\r\n" + Describe(BizElement.currentElement);
            else resultBox.Text = Describe(BizElement.currentElement);
            ShowTree();
        }

        /// <summary>
        /// The element tree of the current top window: a node per element, coloured by what the element has.
        /// </summary>
        internal void ShowTree()
        {
            elementTree.Nodes.Clear();
            detailBox.Text = "";
            if (BizElement.currentTopWindow == null) return;
            // The chain is rebuilt on every call. DeepAnalyze counts siblings from this chain
            // whenever the top window has children.
            ChainElement.currentTopWindow = new ChainElement(BizElement.currentTopWindow);
            AddNode(elementTree.Nodes, ChainElement.currentTopWindow);
            elementTree.ExpandAll();
        }

        private static void AddNode(TreeNodeCollection nodes, ChainElement chained)
        {
            MyElementInfo info = new MyElementInfo();
            info.chainElement = chained;
            // The node must exist before FirstAnalyze, because that method colours theTreeNode.
            info.theTreeNode = nodes.Add(info.ToString());
            info.theTreeNode.Tag = info;
            info.FirstAnalyze();
            for (ChainElement child = chained.firstChild; child != null; child = child.next)
                AddNode(info.theTreeNode.Nodes, child);
        }

        /// <summary>
        /// Shows the analysis and the XPath of the selected element, and puts its simple path into the line box.
        /// </summary>
        private void ShowElement(object sender, TreeViewEventArgs e)
        {
            detailBox.Text = ((MyElementInfo)e.Node.Tag).DeepAnalyze().Replace("\n", "\r\n") + "\r\n\r\nXPath: " + PathOf(e.Node, true);
            lineBox.Text = PathOf(e.Node, false);
        }

        /// <summary>
        /// The levels from the top window down to the node, joined, with the extra '/' that searches from the desktop.
        /// </summary>
        internal static string PathOf(TreeNode node, bool isXPath)
        {
            // Walks from the node up to the root and prepends each level. Only the root gets isTop
            // true, so its simple path leaves out the control type.
            string path = "";
            for (; node != null; node = node.Parent)
            {
                MyElementInfo level = (MyElementInfo)node.Tag;
                path = (isXPath ? level.GetXPath() : level.GetSimplePath(node.Parent == null)) + path;
            }
            // The extra '/' makes the path start with "//". For example, a window named Calc with
            // a child button named OK gives "//^'Calc'/Button^'OK'".
            return "/" + path;
        }

        /// <summary>
        /// Runs the chosen user action on the current element, with the value typed as the action reads it.
        /// </summary>
        private void DoAction(object sender, EventArgs e)
        {
            USERACTION theAction = (USERACTION)actionBox.SelectedItem;
            // Cleared so a value left from an earlier action is not shown for this one.
            BizVar.SS.value = null;
            // Stays false when reading the value throws, so the result box reports a failure.
            bool done = false;
            try
            {
                TypeValue(theAction, valueBox.Text);
                done = UserAction.TakeUserActionW(theAction);
            }
            catch (Exception exp)
            {
                w.W("The value '" + valueBox.Text + "' can not be read for " + theAction + ": " + exp.Message);
            }
            resultBox.Text = theAction + (done ? " done." : " failed.") + "\r\n" + Show(BizVar.SS.value);
        }

        /// <summary>
        /// Sets UserAction.theValue (null for an empty text) and BizVar.dVars[1], [2] as the action reads them.
        /// </summary>
        internal static void TypeValue(USERACTION theAction, string text)
        {
            UserAction.theValue = null;
            // Slot 0 stays null. Slots 1 and 2 are new on every call, so no value carries over
            // from the last action.
            BizVar.dVars = new BizVar[] { null, new BizVar(), new BizVar() };
            // An empty text leaves theValue null and both slots without a value.
            if (text == "") return;
            string[] pair = text.Split(',');
            switch (theAction)
            {
                case USERACTION.GetItem:
                    // The first and last comma-separated parts fill the two slots. "10,20" gives
                    // 10 and 20, and "5" alone gives 5 in both.
                    BizVar.dVars[1].value = BizLib.Parser(pair[0]);
                    BizVar.dVars[2].value = BizLib.Parser(pair[pair.Length - 1]);
                    break;
                case USERACTION.SetScrollPercent:
                    BizVar.dVars[1].value = (double)BizLib.ParserFloat(pair[0]);
                    BizVar.dVars[2].value = (double)BizLib.ParserFloat(pair[pair.Length - 1]);
                    break;
                case USERACTION.SetValueRange:
                    UserAction.theValue = BizLib.ParserFloat(text);
                    break;
                case USERACTION.Rotate:
                    UserAction.theValue = (double)BizLib.ParserFloat(text);
                    break;
                case USERACTION.GetViewName:
                case USERACTION.SetCurrentView:
                case USERACTION.WaitForInputIdle:
                    UserAction.theValue = BizLib.Parser(text);
                    break;
                case USERACTION.SetDock:
                    // Names are matched ignoring case. An unknown name throws, and DoAction logs
                    // it.
                    UserAction.theValue = Enum.Parse(typeof(DockPosition), text, true);
                    break;
                case USERACTION.SetState:
                    UserAction.theValue = Enum.Parse(typeof(WindowVisualState), text, true);
                    break;
                default:
                    UserAction.theValue = text;
                    break;
            }
        }

        /// <summary>
        /// An element, a list of elements, a data list (a row a line) or any other value.
        /// </summary>
        private static string Show(object value)
        {
            // The checks go from most specific to least. A data list shows one row per line with
            // its cells joined by ", ".
            if (value is AutomationElement) return Describe((AutomationElement)value);
            List<AutomationElement> elements = value as List<AutomationElement>;
            if (elements != null)
                return "A list of " + elements.Count + " elements:\r\n" + string.Join("\r\n", elements.Select(Describe));
            List<object[]> rows = value as List<object[]>;
            if (rows != null) return string.Join("\r\n", rows.Select(row => string.Join(", ", row)));
            return Convert.ToString(value);
        }

        private static string Describe(AutomationElement element)
        {
            if (element == null) return "No element.";
            return "Control type: " + BizElement.GetControlType(element) + "\r\nAutomation id: " + element.Current.AutomationId
                + "\r\nName: " + BizElement.GetName(element) + "\r\nClass: " + element.Current.ClassName;
        }
    }
}
