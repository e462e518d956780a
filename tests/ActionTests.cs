using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Automation;
using System.Windows.Forms;
using BizRunner;
using Xunit;

namespace Tests
{
  /// <summary>
  /// Builds one form of named controls. The tests find each control by the name given to Add,
  /// written after "&amp;" in the search line.
  /// </summary>
  public class ActionTests : Runner
  {
    readonly Button press;
    readonly RadioButton radio1, radio2;
    readonly TabControl tabs = new TabControl();
    readonly TabPage page2 = new TabPage { Name = "page2", Text = "Two" };
    readonly ComboBox combo;
    readonly DataGridView grid;
    readonly TextBox edit;
    readonly CheckBox check;
    readonly TrackBar track;
    readonly ProgressBar progress;
    readonly ListView list;
    readonly Panel scroller;
    readonly Label far, color;
    /// <summary>
    /// Counts Click events on the button; InvokeToggleAndRunIt expects exactly one.
    /// </summary>
    int pressed = 0;

    public ActionTests()
    {
      press = Add(new Button(), "pressButton", "Press", 0, 0);
      press.Click += (s, e) => pressed++;
      radio1 = Add(new RadioButton(), "radio1", "One", 0, 30);
      radio2 = Add(new RadioButton(), "radio2", "Two", 0, 60);
      Add(tabs, "tabs", "", 0, 90);
      tabs.Size = new Size(100, 50);
      tabs.TabPages.Add(new TabPage { Name = "page1", Text = "One" });
      tabs.TabPages.Add(page2);
      combo = Add(new ComboBox(), "combo", "", 0, 150);
      combo.Items.AddRange(new object[] { "a", "b" });
      grid = Add(new DataGridView { ColumnCount = 2, Size = new Size(200, 80) }, "grid", "", 110, 0);
      grid.Rows.Add("a0", "a1");
      grid.Rows.Add("b0", "b1");
      edit = Add(new TextBox(), "edit", "some text", 0, 180);
      check = Add(new CheckBox(), "check", "Check", 0, 210);
      track = Add(new TrackBar { Maximum = 10 }, "track", "", 110, 90);
      // Starts at 30 so that SetsValues can show that setting a progress bar leaves the value
      // unchanged.
      progress = Add(new ProgressBar { Value = 30 }, "progress", "", 110, 140);
      list = Add(new ListView(), "list", "", 110, 170);
      list.Size = new Size(80, 40);
      // The label sits at y 300 inside a 60-high auto-scrolling panel. That gives the panel a
      // vertical scroll range, which the scroll tests need.
      scroller = Add(new Panel { AutoScroll = true, Size = new Size(60, 60) }, "scroller", "", 200, 170);
      far = new Label { Name = "far", Text = "Far", Location = new Point(0, 300) };
      scroller.Controls.Add(far);
      // Solid red, 30 by 20, so that a cut of it can be checked by size and by its centre pixel
      // (15, 10).
      color = Add(new Label { BackColor = Color.FromArgb(255, 0, 0), Size = new Size(30, 20) }, "color", "", 200, 240);
      Show();
    }

    /// <summary>
    /// Finds the element, types the value, then takes the action. DoEvents runs afterwards so that
    /// the control changes the action queued are handled before the caller asserts.
    /// </summary>
    static bool Act(string line, USERACTION theAction, string value = "")
    {
      Run(line);
      MainWindow.TypeValue(theAction, value);
      bool done = UserAction.TakeUserActionW(theAction);
      Application.DoEvents();
      return done;
    }

    [Fact]
    public void InvokeToggleAndRunIt()
    {
      Assert.True(Act("//^'Target'/&pressButton", USERACTION.Invoke));
      Assert.Equal(1, pressed);
      Assert.True(Act("//^'Target'/&check", USERACTION.Toggle));
      Assert.True(check.Checked);
      Assert.True(Act("//^'Target'/&radio2", USERACTION.RunIt));
      Assert.True(radio2.Checked);
    }

    [Fact]
    public void SelectAddAndRemove()
    {
      Assert.True(Act("//^'Target'/&radio2", USERACTION.Select));
      Assert.True(radio2.Checked);
      Assert.True(BizElement.isSelected(BizElement.currentElement));
      Assert.True(Act("//^'Target'/&radio1", USERACTION.AddToSelection));
      Assert.True(radio1.Checked);
      Assert.False(radio2.Checked);
      Assert.True(Act("//^'Target'/&radio1", USERACTION.RemoveFromSelection));
      Assert.False(radio1.Checked);
      Assert.True(Act("//^'Target'//tabitem&page2", USERACTION.Select));
      Assert.Same(page2, tabs.SelectedTab);
      // A tab control always keeps one tab selected, so removing a tab from the selection must
      // fail.
      Assert.False(Act("//^'Target'//tabitem&page2", USERACTION.RemoveFromSelection));
    }

    [Fact]
    public void ExpandAndCollapse()
    {
      Assert.True(Act("//^'Target'/&combo", USERACTION.Expand));
      Assert.True(combo.DroppedDown);
      Assert.True(Act("//^'Target'/&combo", USERACTION.Collapse));
      Assert.False(combo.DroppedDown);
    }

    [Fact]
    public void GetItemGivesTheCell()
    {
      // The value is "row,column": row 1, column 0 holds "b0".
      Assert.True(Act("//^'Target'/&grid", USERACTION.GetItem, "1,0"));
      Assert.Equal(VARTYPE.Element, BizVar.SS.type);
      BizElement.SetElementAsVar(BizVar.SS.value);
      Assert.Equal("b0", BizElement.GetName(BizElement.currentElement));
      MainWindow.TypeValue(USERACTION.SetValue, "changed");
      Assert.True(UserAction.TakeUserActionW(USERACTION.SetValue));
      Assert.Equal("changed", grid.Rows[1].Cells[0].Value);
    }

    [Fact]
    public void TextRangesEncloseTheBox()
    {
      foreach (USERACTION theAction in new[] { USERACTION.GetSelection, USERACTION.GetVisibleRanges })
      {
        Assert.True(Act("//^'Target'/&edit", theAction));
        Assert.Equal(VARTYPE.EList, BizVar.SS.type);
        Assert.Equal("edit", Assert.Single((List<AutomationElement>)BizVar.SS.value).Current.AutomationId);
      }
    }

    [Fact]
    public void FetchDataListsTheChildren()
    {
      Assert.True(Act("//^'Target'", USERACTION.FetchData));
      var rows = (List<object[]>)BizVar.SS.value;
      Assert.Equal("name", rows[0][0]);
      // One header row, then one row per child of the form. The button was added first, so it is
      // rows[1].
      Assert.Equal(form.Controls.Count + 1, rows.Count);
      Assert.Equal("Press", rows[1][0]);
    }

    [Fact]
    public void SetsValues()
    {
      Assert.True(Act("//^'Target'/&track", USERACTION.SetValueRange, "7"));
      Assert.Equal(7, track.Value);
      Assert.True(Act("//^'Target'/&progress", USERACTION.SetValueRange, "80"));
      // A progress bar is read-only, so its value stays at 30 even though the action reports done.
      Assert.Equal(30, progress.Value);
      Run("//^'Target'/&track");
      // With an empty typed value, the number is taken from BizVar.dVars[1] instead.
      MainWindow.TypeValue(USERACTION.SetValueRange, "");
      BizVar.dVars[1].value = 4.0;
      Assert.True(UserAction.TakeUserActionW(USERACTION.SetValueRange));
      Assert.Equal(4, track.Value);
      Assert.True(Act("//^'Target'/&edit", USERACTION.SetValue, "hello"));
      Assert.Equal("hello", edit.Text);
      Assert.True(Act("//^'Target'/&scroller/&far", USERACTION.SetDock, "fill"));
      Assert.Equal(DockStyle.Fill, far.Dock);
    }

    [Fact]
    public void ViewsAndScrolling()
    {
      // View ids follow the View enum: 1 is Details and 3 is List.
      Assert.True(Act("//^'Target'/&list", USERACTION.GetViewName, "1"));
      Assert.Equal("Details", BizVar.SS.value);
      Assert.True(Act("//^'Target'/&list", USERACTION.SetCurrentView, "3"));
      Assert.Equal(View.List, list.View);
      // -1 leaves the horizontal position as it is, and 100 scrolls to the bottom. WinForms
      // reports a scrolled position as negative, so Y drops below 0.
      Assert.True(Act("//^'Target'/&scroller", USERACTION.SetScrollPercent, "-1,100"));
      Assert.True(scroller.AutoScrollPosition.Y < 0);
      Assert.True(Act("//^'Target'/&scroller", USERACTION.SetScrollPercent, "0,0"));
      Assert.Equal(0, scroller.AutoScrollPosition.Y);
      // The panel was just put back at the top, so Y only goes negative if ScrollIntoView scrolls
      // down to the label.
      Assert.True(Act("//^'Target'/&scroller/&far", USERACTION.ScrollIntoView));
      Assert.True(scroller.AutoScrollPosition.Y < 0);
    }

    [Fact]
    public void WindowActions()
    {
      Assert.True(Act("//^'Target'", USERACTION.WaitForInputIdle, "100"));
      Assert.True(Act("//^'Target'", USERACTION.Move, "10,20"));
      Assert.Equal(new Point(10, 20), form.Location);
      Assert.True(Act("//^'Target'", USERACTION.Resize, "400,300"));
      Assert.Equal(new Size(400, 300), form.Size);
      // Rotating a window always throws, so the action reports failure.
      Assert.False(Act("//^'Target'", USERACTION.Rotate, "90"));
      using (var parent = new Form { Name = "parentForm", IsMdiContainer = true })
      {
        var child = new Form { Name = "childForm", MdiParent = parent };
        parent.Show();
        child.Show();
        // "maximized" and "Minimized" are both accepted, so the state name is matched without
        // regard to case.
        Assert.True(Act("//&parentForm///window&childForm", USERACTION.SetState, "maximized"));
        Assert.Equal(FormWindowState.Maximized, child.WindowState);
        Assert.True(Act("//&parentForm///window&childForm", USERACTION.SetState, "Minimized"));
        Assert.Equal(FormWindowState.Minimized, child.WindowState);
      }
      // The button itself cannot close, yet the form does. This step runs last because it hides
      // the form the other steps use.
      Assert.True(Act("//^'Target'/&pressButton", USERACTION.Close));
      Assert.False(form.Visible);
    }

    [Fact]
    public void SetFocusFocusesAFocusableElement()
    {
      Assert.True(Act("//^'Target'/&edit", USERACTION.SetFocus));
      Assert.True(edit.Focused);
      Assert.True(BizElement.isFocused(BizElement.currentElement));
      Assert.False(BizElement.isSelected(BizElement.currentElement));
    }

    [Fact]
    public void CutsHoldTheElementsPixels()
    {
      // All three cuts write the same file. Each Bitmap is disposed before the next cut, because
      // GDI+ keeps the file locked while it is open.
      string file = Path.Combine(Path.GetTempPath(), "cut.png");
      Assert.True(Act("//^'Target'/&color", USERACTION.CutElement, file));
      using (var image = new Bitmap(file))
      {
        Assert.Equal(new Size(30, 20), image.Size);
        Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), image.GetPixel(15, 10).ToArgb());
      }
      Assert.True(Act("//^'Target'/&color", USERACTION.CutWindow, file));
      using (var image = new Bitmap(file))
      {
        Assert.Equal(form.Size, image.Size);
        // Turns a point inside the label into window-image coordinates. Convert to client
        // coordinates, then add the offset of the client area from the window's outer corner.
        // Example: client origin on screen at (108, 131) with the form at (100, 100) adds (8, 31).
        Point at = form.PointToClient(color.PointToScreen(new Point(5, 5)));
        at.Offset(form.PointToScreen(Point.Empty).X - form.Left, form.PointToScreen(Point.Empty).Y - form.Top);
        Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), image.GetPixel(at.X, at.Y).ToArgb());
      }
      Assert.True(Act("//^'Target'/&color", USERACTION.CutScreen, file));
      using (var image = new Bitmap(file))
      {
        Assert.Equal(Screen.PrimaryScreen.Bounds.Size, image.Size);
        // A screen cut uses screen coordinates directly.
        Point at = color.PointToScreen(new Point(5, 5));
        Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), image.GetPixel(at.X, at.Y).ToArgb());
      }
    }

    [Fact]
    public void ActionsFailWithoutElementOrPattern()
    {
      // With no current element, every action fails.
      BizElement.currentElement = null;
      Assert.False(UserAction.TakeUserActionW(USERACTION.Invoke));
      // A check box has no invoke pattern and a text box has no toggle pattern. Both actions must
      // fail and leave the controls as they were.
      Assert.False(Act("//^'Target'/&check", USERACTION.Invoke));
      Assert.False(check.Checked);
      Assert.False(Act("//^'Target'/&edit", USERACTION.Toggle));
      Assert.Equal("some text", edit.Text);
    }

    [Fact]
    public void ReadsTheElements()
    {
      Run("//^'Target'/&pressButton");
      AutomationElement e = BizElement.currentElement;
      Assert.Equal("Press", BizElement.GetProperty(e, "Name"));
      Assert.Null(BizElement.GetProperty(e, "button"));
      Assert.Null(BizElement.GetProperty(e, "nosuch"));
      // 'press' matches "Press", so the name check ignores case.
      Assert.True(BizElement.CheckProperty(e, "name='press'"));
      Assert.True(BizElement.CheckProperty(e, "isenabled==true"));
      Assert.False(BizElement.CheckProperty(e, "name=\"Other\""));
      Assert.True(BizElement.isEnabled(e));
      Assert.True(BizElement.isDisplayed(e));
      Assert.Equal("button", BizElement.GetControlType(e));
      Assert.Equal("Press", BizElement.GetName(e));
      Assert.Equal("Search element: Press:pressButton:Button", BizElement.ShowSearchElement());
      Assert.Equal("targetForm", BizElement.GetCETop(e).Current.AutomationId);

      var rows = new List<object[]> { new[] { "name", "automationid" } };
      Assert.Null(BizElement.AddOneRow(e, rows));
      Assert.Equal(new object[] { "Press", "pressButton" }, rows[1]);
      Assert.Equal("No infomation in DList.", BizElement.AddOneRow(e, new List<object[]>()));
      Assert.Equal("Can not get the attribute of nosuch", BizElement.AddOneRow(e, new List<object[]> { new[] { "nosuch" } }));
      Run("//^'Target'/radiobutton");
      var group = new List<AutomationElement>(BizElement.currentElementGroup);
      Assert.Null(BizElement.AddRows(group, rows));
      // rows already held the header and the Press row. The two radio buttons follow, so radio2
      // lands at index 3.
      Assert.Equal("radio2", rows[3][1]);

      BizElement.SetElementAsVar(e);
      BizElement.SetElementAsVar(group);
      Assert.False(BizElement.isSingle);
      // Order is counted from 1 in this two-element group, so 3 is out of range.
      BizElement.GetElementByOrder(2);
      Assert.Equal("radio2", BizElement.currentElement.Current.AutomationId);
      Assert.Throws<ElementNotFound>(() => BizElement.GetElementByOrder(3));
      BizElement.SetAfterFilter(group);
      Assert.Equal("radio1", BizElement.currentElement.Current.AutomationId);
      // An empty group leaves no current element.
      BizElement.SetAfterFilter(new List<AutomationElement>());
      Assert.Null(BizElement.currentElement);
      BizElement.currentElementGroup = group.GetRange(1, 1);
      BizElement.EnterFilter();
      Assert.Equal("radio2", BizElement.currentElement.Current.AutomationId);

      // GetPoint takes the element under the cursor.
      Cursor.Position = press.PointToScreen(new Point(5, 5));
      BizElement.GetPoint();
      Assert.Equal("pressButton", BizElement.currentElement.Current.AutomationId);
      BizElement.currentSearch = null;
      Assert.Equal("No Search Element", BizElement.ShowSearchElement());
    }

    [Fact]
    public void ListAllWindowsLogsTheTopWindows()
    {
      var console = new StringWriter();
      TextWriter saved = Console.Out;
      // Output is captured for the check below. The finally restores Console.Out so that a throw
      // does not leave later tests writing into the StringWriter.
      Console.SetOut(console);
      try
      {
        UserAction.ListAllWindows();
      }
      finally
      {
        Console.SetOut(saved);
      }
      Assert.Contains(": BizRunner:MainWindow:MainWindow", console.ToString());
      Assert.Contains(": Target:Form:targetForm", console.ToString());
    }

    [Fact]
    public void DoButtonTypesTheValue()
    {
      Run("//^'Target'");
      window.actionBox.SelectedItem = USERACTION.Move;
      window.valueBox.Text = "0,40";
      window.doButton.PerformClick();
      Assert.Equal(new Point(0, 40), form.Location);
      Assert.StartsWith("Move done.", window.resultBox.Text);
      window.actionBox.SelectedItem = USERACTION.SetState;
      // "Sideways" is not a window state, so the action must fail.
      window.valueBox.Text = "Sideways";
      window.doButton.PerformClick();
      Assert.StartsWith("SetState failed.", window.resultBox.Text);
      Run("//^'Target'/&grid");
      window.actionBox.SelectedItem = USERACTION.GetItem;
      window.valueBox.Text = "0,1";
      window.doButton.PerformClick();
      Assert.Contains("Name: a1", window.resultBox.Text);
      window.actionBox.SelectedItem = USERACTION.SetValue;
      // An empty value for SetValue is reported as failed.
      window.valueBox.Text = "";
      window.doButton.PerformClick();
      Assert.StartsWith("SetValue failed.", window.resultBox.Text);
    }
  }
}
