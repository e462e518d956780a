using System;
using System.Runtime.InteropServices;

namespace SysaZo
{
  public class BizWin32
  {
    /// <summary>
    /// Returns IntPtr.Zero when no top-level window matches; a null name matches any.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    [DllImport("user32.dll")]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
  }
}
