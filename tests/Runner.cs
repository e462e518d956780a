using System;
using System.IO;
using System.Windows.Forms;
using BizRunner;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The runner started as Program starts it (the generated automaton, ByUIA.Startup, a MainWindow),
  /// and a test form shown as a window on the desktop.
  /// </summary>
  public class Runner : IDisposable
  {
    /// <summary>
    /// Static, so the automaton and MainWindow start once for all tests, while each test class
    /// instance makes a fresh form.
    /// </summary>
    public static readonly MainWindow window = Start();
    /// <summary>
    /// Manual start position so the given Location is used.
    /// </summary>
    public readonly Form form = new Form { Text = "Target", Name = "targetForm", StartPosition = FormStartPosition.Manual, Location = new System.Drawing.Point(700, 0) };

    static MainWindow Start()
    {
      Assert.True(LineInterpret.InitializeAutomaton(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "theautomaton.ser")));
      ByUIA.Startup();
      MainWindow theWindow = new MainWindow();
      theWindow.Show();
      Application.DoEvents();
      return theWindow;
    }

    public T Add<T>(T control, string name, string text, int x, int y) where T : Control
    {
      control.Name = name;
      control.Text = text;
      control.Location = new System.Drawing.Point(x, y);
      form.Controls.Add(control);
      return control;
    }

    public void Show()
    {
      // Points MainWindow.theForm at the shared window before the target form is shown.
      MainWindow.theForm = window;
      form.Show();
      Application.DoEvents();
    }

    public static void Run(string line)
    {
      // Clears the status and sets SS true so a check reads only this line's outcome; the line is
      // passed with a trailing NUL.
      window.changeTheStatus("");
      BizVar.SetSS(true);
      LineInterpret.ExecuteInstruction(line + "\0");
      Application.DoEvents();
    }

    /// <summary>
    /// Runs the line and checks that it found the control.
    /// </summary>
    public static void Finds(Control control, string line)
    {
      Run(line);
      Assert.True(BizElement.currentElement != null, "nothing found by " + line);
      // Automation id and native handle both must match, so a control with the same name elsewhere
      // cannot pass.
      Assert.Equal(control.Name, BizElement.currentElement.Current.AutomationId);
      Assert.Equal(control.Handle.ToInt32(), BizElement.currentElement.Current.NativeWindowHandle);
    }

    public void Dispose()
    {
      // Closing the form keeps only one window titled Target for the next test.
      form.Dispose();
      Application.DoEvents();
    }
  }
}
