using System;
using System.Drawing;
using System.Windows.Automation;
using System.Windows.Forms;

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
            StatusStrip statusBar = new StatusStrip();
            statusBar.Items.Add(statusLabel);
            Controls.AddRange(new Control[] { lineBox, runButton, resultBox, statusBar });
        }

        public void changeTheStatus(string text)
        {
            statusLabel.Text = text;
        }

        /// <summary>
        /// Runs the line through the interpreter, which reads until '\0'.
        /// </summary>
        private void RunLine(object sender, EventArgs e)
        {
            statusLabel.Text = "";
            BizVar.SetSS(true);
            LineInterpret.ExecuteInstruction(lineBox.Text + "\0");
            if (statusLabel.Text == "") changeTheStatus("Done: " + lineBox.Text);
            if (false.Equals(BizVar.SS.value)) resultBox.Text = "Nothing was found.";
            else if (!BizElement.isSingle)
                resultBox.Text = "A group of " + BizElement.currentElementGroup.Count + " elements; the first:\r\n" + Describe(BizElement.currentElement);
            else resultBox.Text = Describe(BizElement.currentElement);
        }

        private static string Describe(AutomationElement element)
        {
            if (element == null) return "No element.";
            return "Control type: " + BizElement.GetControlType(element) + "\r\nAutomation id: " + element.Current.AutomationId
                + "\r\nName: " + BizElement.GetName(element) + "\r\nClass: " + element.Current.ClassName;
        }
    }
}
