using System.IO;
using System.Text;
using System.Windows.Forms;
using BizRunner;
using Xunit;

namespace Tests
{
  public class BizPathTests : Runner
  {
    readonly Button ok, cancel, deep;
    readonly CheckBox check;
    readonly TextBox edit;
    readonly Panel panel;
    readonly Label quote, twoLines;

    public BizPathTests()
    {
      ok = Add(new Button(), "okButton", "OK", 0, 0);
      // Cancel starts disabled, so `@isenabled=true` excludes it and the run of the line at 60
      // finds nothing.
      cancel = Add(new Button { Enabled = false }, "cancelButton", "Cancel", 0, 30);
      check = Add(new CheckBox(), "checkBox", "Check", 0, 60);
      edit = Add(new TextBox(), "editBox", "typed", 0, 90);
      quote = Add(new Label(), "quoteLabel", "It's", 0, 120);
      twoLines = Add(new Label(), "twoLinesLabel", "a\nb", 0, 150);
      panel = Add(new Panel(), "panel", "", 100, 0);
      // The deep button goes into the panel rather than through Add, so it sits one level below
      // the form's children; the depth steps rely on that.
      deep = new Button { Name = "deepButton", Text = "Deep" };
      panel.Controls.Add(deep);
      Show();
    }

    [Fact]
    public void FindsByNameClassAndId()
    {
      Finds(form, "//^'Target'");
      Finds(ok, "//^'Target'/button^'OK'");
      Finds(ok, "//^'Target'/.Button&okButton");
      Finds(cancel, "//^'Target'/.'Button'&\"cancelButton\"");
      Finds(check, "//^'Target'/&checkBox");
    }

    [Fact]
    public void FindsByControlType()
    {
      Finds(check, "//^'Target'/checkbox");
      Finds(check, "//^'Target'/2");
      Finds(check, "//^'Target'/50002");
    }

    [Fact]
    public void FindsByConditions()
    {
      Finds(ok, "//^'Target'/button[@name='OK' and @isenabled=true]");
      Finds(cancel, "//^'Target'/button[@name!='OK']");
      Finds(cancel, "//^'Target'/button[@name ne 'OK']");
      Finds(cancel, "//^'Target'/button[@name eq 'Nope' or @name='cancel']");
      Finds(cancel, "//^'Target'/button[!(@name='OK')]");
      Finds(ok, "//^'Target'/button[@nativewindowhandle=" + ok.Handle.ToInt32() + "]");
      Finds(ok, "//^'Target'/50000[(@isenabled=true)]");
      // Cancel exists but is disabled, so the and-condition matches nothing and currentElement
      // stays null.
      Run("//^'Target'/button[@name='Cancel' and @isenabled=true]");
      Assert.Null(BizElement.currentElement);
    }

    [Fact]
    public void FindsByOrderGroupAndDepth()
    {
      // `#2` picks the second button in order: OK is first, Cancel second.
      Finds(cancel, "//^'Target'/button#2");
      // `:*.` selects all children as a group, so its size equals the form's direct controls and
      // leaves out the nested deep button.
      Run("//^'Target'/:*.");
      Assert.False(BizElement.isSingle);
      Assert.Equal(form.Controls.Count, BizElement.currentElementGroup.Count);
      Finds(deep, "//^'Target'//button^'Deep'");
      Finds(deep, "//^'Target'///&deepButton");
    }

    [Fact]
    public void SearchesAfterOneMatchOrFromAGroupKeepToTheirLevel()
    {
      var deep2 = new Button { Name = "deep2Button", Text = "Deep2" };
      var box = new Panel { Name = "box" };
      var boxButton = new Button { Name = "boxButton", Text = "Box" };
      box.Controls.Add(boxButton);
      panel.Controls.AddRange(new Control[] { deep2, box });
      // `#2` counts only under panel: deep is first there and deep2 second.
      Finds(deep2, "//^'Target'/&panel///button#2");
      Finds(deep2, "//^'Target'/&panel///.Button#2");
      // Starting from the group, the search does not return the group's own buttons; it reaches
      // boxButton, which sits inside box inside panel.
      Finds(boxButton, "//^'Target'/:*.//button");
      Finds(boxButton, "//^'Target'/:*.//&boxButton");
    }

    [Fact]
    public void StartsFromTopFocusAndParent()
    {
      Finds(ok, "//^'Target'/button^'OK'");
      // `/~` starts again from the top window of the previous search.
      Finds(form, "/~");
      Finds(cancel, "/~/button^'Cancel'");
      Finds(deep, "//^'Target'///&deepButton");
      // `/<` goes to the parent of deep, found just above, which is panel.
      Finds(panel, "/<");
      // Without a top step the search starts from the current element, here panel.
      Finds(deep, "/button^'Deep'");
      edit.Focus();
      // The focus change only lands once messages are pumped; `/!` reads the focused element.
      Application.DoEvents();
      Finds(edit, "/!");
    }

    [Fact]
    public void CloseClosesTheWindow()
    {
      Run("close Target");
      Application.DoEvents();
      Assert.False(form.Visible);
    }

    [Fact]
    public void QuotedValuesTakeEscapes()
    {
      // The path text holds `\'`, which the parser turns into a quote inside the single-quoted
      // value.
      Finds(quote, "//^'Target'/text^'It\\'s'");
      Finds(twoLines, "//^'Target'/text^\"a\\nb\"");
      Assert.Equal("It\\'s\\n", LineInterpret.ToStrWithSlash("It's\n"));
      Assert.Equal("It's\n", LineInterpret.ToStrWithNoSlash(new StringBuilder("It\\'s\\n")).ToString());
      // A control character maps to the letter written after the slash, tab to t; other characters
      // come back unchanged.
      Assert.Equal('t', LineInterpret.ToCharWithSlash('\t'));
      Assert.Equal('x', LineInterpret.ToCharWithSlash('x'));
      Assert.Equal('\n', LineInterpret.ToCharNoSlash('n'));
      // True for text with nothing to escape, false once it holds a tab.
      Assert.True(LineInterpret.CheckIfHasSlash("plain"));
      Assert.False(LineInterpret.CheckIfHasSlash("a\tb"));
    }

    [Fact]
    public void ErrorsAreReported()
    {
      // Every parse failure, whether a bad start, unknown step, missing index or open quote, sets
      // this same status text.
      Run("#x");
      Assert.Equal("Error in parsing the BizPath.", window.statusLabel.Text);
      Run("//^'Target'/bogus/button");
      Assert.Equal("Error in parsing the BizPath.", window.statusLabel.Text);
      Run("//^'Target'/button#9/button");
      Assert.Equal("Error in parsing the BizPath.", window.statusLabel.Text);
      Run("//^'Target'/button^'OK");
      Assert.Equal("Error in parsing the BizPath.", window.statusLabel.Text);
      // An unknown window is not a parse error; it leaves no element and sets SS to false.
      Run("//^'Nowhere'");
      Assert.Null(BizElement.currentElement);
      Assert.Equal(false, BizVar.SS.value);
      Assert.False(LineInterpret.InitializeAutomaton(Path.Combine(Path.GetTempPath(), "no.ser")));
    }

    [Fact]
    public void LineStoppedInAConditionLeavesNoTree()
    {
      // The line breaks off inside a condition; the next line must still parse and match as if it
      // had not run.
      Run("//^'Target'/button[@name=");
      Finds(ok, "//^'Target'/button[@name='OK']");
    }

    [Fact]
    public void RunButtonShowsWhatTheLineFound()
    {
      window.lineBox.Text = "//^'Target'/button^'OK'";
      window.runButton.PerformClick();
      Assert.Contains("Automation id: okButton", window.resultBox.Text);
      Assert.Equal("Done: //^'Target'/button^'OK'", window.statusLabel.Text);
      // The tree's first node shows the top window's automation id, name and class.
      Assert.Equal("Window:targetForm :Target :Form", window.elementTree.Nodes[0].Text);
      window.lineBox.Text = "//^'Target'/:*.";
      window.runButton.PerformClick();
      Assert.StartsWith("A group of " + form.Controls.Count + " elements", window.resultBox.Text);
      window.lineBox.Text = "//^'Nowhere'";
      window.runButton.PerformClick();
      Assert.Equal("Nothing was found.", window.resultBox.Text);
    }
  }
}
