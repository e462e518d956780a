using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BizRunner;
using SysaZo;
using Xunit;

namespace Tests
{
  /// <summary>
  /// What goes through user32.dll, here its stand-in on the X display.
  /// </summary>
  public class Win32Tests : Runner
  {
    readonly Button press;
    readonly Panel pad;
    /// <summary>
    /// The handlers bump these on the UI thread, so they change only while messages are pumped.
    /// </summary>
    int clicks = 0, doubleClicks = 0, rightClicks = 0;

    public Win32Tests()
    {
      press = Add(new Button(), "pressButton", "Press", 10, 10);
      press.Click += (s, e) => clicks++;
      pad = Add(new Panel { Size = new Size(80, 40), BackColor = Color.Blue }, "pad", "", 10, 60);
      pad.DoubleClick += (s, e) => doubleClicks++;
      pad.MouseClick += (s, e) => { if (e.Button == MouseButtons.Right) rightClicks++; };
      Show();
    }

    /// <summary>
    /// Pumps for up to 5 seconds and returns the final check, so a success on the last pass still
    /// counts.
    /// </summary>
    static bool PumpUntil(Func<bool> done)
    {
      Stopwatch watch = Stopwatch.StartNew();
      while (!done() && watch.ElapsedMilliseconds < 5000)
      {
        Application.DoEvents();
        Thread.Sleep(20);
      }
      return done();
    }

    static bool Act(string line, USERACTION theAction)
    {
      Run(line);
      // The action applies to the element this line left as current.
      return UserAction.TakeUserActionW(theAction);
    }

    [Fact]
    public void ClicksWithTheMouse()
    {
      Assert.True(Act("//^'Target'/button^'Press'", USERACTION.Click));
      Assert.True(PumpUntil(() => clicks == 1));
      Assert.True(Act("//^'Target'/&pad", USERACTION.DoubleClick));
      Assert.True(PumpUntil(() => doubleClicks == 1));
      Assert.True(Act("//^'Target'/&pad", USERACTION.RightClick));
      Assert.True(PumpUntil(() => rightClicks == 1));
      // Double and right clicks on pad must not reach the press button.
      Assert.Equal(1, clicks);
    }

    [Fact]
    public void MaximumCoversTheScreenAndMinimumIconifies()
    {
      Assert.True(Act("//^'Target'", USERACTION.Maximum));
      Assert.True(PumpUntil(() => form.Bounds.Contains(Screen.PrimaryScreen.Bounds)), form.Bounds.ToString());
      Assert.True(Act("//^'Target'", USERACTION.Minimum));
      Assert.True(PumpUntil(() => form.WindowState == FormWindowState.Minimized));
      // Maximum on an element inside the form, not a window, returns false.
      Assert.False(Act("//^'Target'/&pad", USERACTION.Maximum));
    }

    [Fact]
    public void TopMostKeepsPlaceAndSize()
    {
      Rectangle before = form.Bounds;
      Assert.True(Act("//^'Target'", USERACTION.TopMost));
      // Waits out the 5 seconds for a change that should not come, then requires the same bounds.
      PumpUntil(() => form.Bounds != before);
      Assert.Equal(before, form.Bounds);
    }

    [Fact]
    public void KillLaterClosesTheWindow()
    {
      bool closed = false, otherClosed = false;
      form.FormClosed += (s, e) => closed = true;
      using (var other = new Form { Text = "Other" })
      {
        other.FormClosed += (s, e) => otherClosed = true;
        other.Show();
        // Both windows are queued at once; the wait covers both closing.
        BizLib.KillLater(form.Handle, 1);
        BizLib.KillLater(other.Handle, 1);
        Assert.True(PumpUntil(() => closed && otherClosed));
      }
    }

    [Fact]
    public void LoggerLogsToTheFileOnly()
    {
      string file = Path.Combine(Path.GetTempPath(), "sysazo_file_only.txt");
      File.Delete(file);
      var console = new StringWriter();
      TextWriter saved = Console.Out;
      Console.SetOut(console);
      try
      {
        // Level 2 writes to the file only, so the console stays empty.
        Logger.SetW(2, file);
        Logger.Write("to the file");
      }
      finally
      {
        Logger.SetW(0, null);
        Console.SetOut(saved);
      }
      Assert.EndsWith(": to the file", File.ReadAllText(file).Trim());
      Assert.Equal("", console.ToString());
    }
  }
}
