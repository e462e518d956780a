/*
 * Small Win32, file, registry and parsing helpers that the rest of the program calls statically.
 * The file writers and the registry setter catch their own exceptions and report them through
 * Logger.Write, so callers see only a bool result or nothing. The registry helpers all go through
 * GetRegistryKey, which picks the LocalMachine hive and the registry view. The number parsers scan
 * characters by hand, skip whatever is not a digit or sign, and return a value instead of throwing
 * on malformed text. DosCmd runs a shell command and blocks for at most the given number of
 * seconds.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using System.Collections.Generic;

namespace SysaZo
{
  public class BizLib
  {
    private const int WM_CLOSE = 0x0010;

    [DllImport("user32.dll")]
    public extern static int PostMessage(IntPtr hwnd, int msg, int wparam,
       int lparam);
    [DllImport("user32")]
    private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam,
       int lParam);

    /// <summary>
    /// Appends text to the end of the file, creating the file if it is missing. Returns false and
    /// logs when the stream cannot be opened or written. The writer's default encoding is UTF-8.
    /// </summary>
    public static bool AppendFile(string filename, string text)
    {
      try
      {
        using (FileStream file = new FileStream(filename, FileMode.Append))
        {
          StreamWriter writer = new StreamWriter(file);
          writer.Write(text);
          writer.Flush();
          writer.Close();
        }
      }
      catch (Exception theE)
      {
        Logger.Write("AppendFile: when write the file '" + filename + "': " + theE);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Same as AppendFile, but FileMode.Create truncates any existing file first, so the file ends
    /// up holding only this text.
    /// </summary>
    public static bool CreateFile(string filename, string text)
    {
      try
      {
        using (FileStream file = new FileStream(filename, FileMode.Create))
        {
          StreamWriter writer = new StreamWriter(file);
          writer.Write(text);
          writer.Flush();
          writer.Close();
        }
      }
      catch (Exception theE)
      {
        Logger.Write("CreateFile: when write the file '" + filename + "': " + theE);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Closes a window after a delay without blocking the caller. The worker is a background
    /// thread, so a pending close does not keep the process alive at exit.
    /// </summary>
    public static void KillLater(IntPtr theHandle, int timeInSecond)
    {
      Thread thread = new Thread(() => KillIt(theHandle, timeInSecond));
      thread.IsBackground = true;
      thread.Start();
    }
    private static void KillIt(IntPtr theHandleToKill, int theTimetoWait)
    {
      Thread.Sleep(theTimetoWait * 1000);
      // SendMessage waits until the target window has handled WM_CLOSE, so this worker thread is
      // the one that blocks, not the caller of KillLater.
      SendMessage(theHandleToKill, WM_CLOSE, 0, 0);
      Thread.CurrentThread.Abort();
    }

    //在注册表中写入值
    public static void SetRegistryValue(string name, object obj)
    {
      try
      {
        // Opens an existing subkey for writing. If the subkey does not exist, OpenSubKey yields
        // null and the value is silently not written, because nothing here creates the key.
        RegistryKey theKey = GetRegistryKey("SOFTWARE\\SysaZo", true);
        if (theKey != null)
        {
          theKey.SetValue(name, obj);
          theKey.Close();
        }
      }
      catch (Exception e)
      {
        Logger.Write(e.ToString());
      }
    }
    //从注册表中读取值
    public static object GetRegistryValue(string name)
    {
      try
      {
        // Returns null in every failure case: missing subkey, missing value, or an exception such
        // as denied access.
        RegistryKey theKey = GetRegistryKey("SOFTWARE\\SysaZo", false);//打开[子键]
        object obj = null;
        if (theKey != null)//存在
        {
          obj = theKey.GetValue(name);//获取与指定名称关联的值
          theKey.Close();
        }
        return obj;
      }
      catch (Exception)
      {
        return null;
      }
    }

    private static RegistryKey GetRegistryKey(string keyPath, bool writable)
    {
      // Choosing Registry64 on a 64-bit OS means a 32-bit build of this process reads the same
      // keys as a 64-bit one, instead of the redirected WOW6432Node view.
      RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, (Environment.Is64BitOperatingSystem) ? RegistryView.Registry64 : RegistryView.Registry32);
      // An empty path returns the hive root itself, still open.
      return string.IsNullOrEmpty(keyPath) ? hklm : hklm.OpenSubKey(keyPath, writable);
    }

    // set this stack to certain depth
    static public bool SetStack<T>(int count, Stack<T> theStack)
    {
      // Trims the stack from the top down to count items. It returns false and leaves the stack
      // untouched when it already holds fewer than count items.
      int stackCount = theStack.Count;
      if (stackCount < count)
        return false;
      while (stackCount > count)
      {
        theStack.Pop();
        stackCount--;
      }
      return true;
    }

    // Check this file name, if it contains any path meta char
    static public bool WithNoPath(string name)
    {
      char cc;
      // True only when the name contains neither '/' nor '\', so "a.txt" passes and "dir/a.txt"
      // does not.
      for (int i = 0; i < name.Length; i++)
      {
        cc = name[i];
        if (cc == '/' || cc == '\\')
          return false;
      }
      return true;
    }

    static public bool IsFullPath(string name)
    {
      // Needs a non-empty name. It is rooted if it starts with a separator ("\\srv", "/x") or has
      // a separator at index 2, as in "C:\x". "ab" or "a.b" returns false.
      char cc = name[0];

      if (cc == '/' || cc == '\\')
        return true;
      if (name.Length < 3)
        return false;

      cc = name[2];
      if (cc == '/' || cc == '\\')
        return true;

      return false;
    }

    //If there is a Path Inside
    static public string GetPath(string name)
    {
      // Scans back to the last separator and keeps it, so "dir/sub/f.txt" gives "dir/sub/" and
      // "f.txt" gives null.
      int i = name.Length - 1;
      char cc;
      while (i >= 0)
      {
        cc = name[i];
        if (cc == '/' || cc == '\\')
          break;
        i--;
      }
      if (i < 0)
        return null;

      return name.Substring(0, i + 1);
    }

    static public int Parser(string str)
    {
      if (str == null || str == "")
        return 0;
      return Parser(str, 0, str.Length);
    }

    /// <summary>
    /// Reads the digits in str[i .. i+len) and ignores every other character. A '-' counts only if
    /// it appears before any nonzero digit: "-12" gives -12, but "1-2" gives 12 and "a3b4" gives
    /// 34.
    /// </summary>
    static public int Parser(string str, int i, int len)
    {
      Boolean minus = false;
      int limit = i + len;
      int result = 0;
      while (i < limit)
      {
        //Number
        var cc = str[i];
        if (cc >= '0' && cc <= '9')
          result = result * 10 + cc - '0';
        else if (cc == '-' && result == 0)
          minus = true;
        i++;
      }
      if (minus == true)
        result *= -1;

      return result;
    }

    /// <summary>
    /// Needs a non-empty string. Leading non-digits are skipped, and any '-' among them makes the
    /// result negative. No digit at all gives 0.
    /// </summary>
    static public float ParserFloat(string str)
    {
      Boolean minus = false;
      int i = 0;
      int len = str.Length;

      char cc = str[0];
      // Example "-3.25%": the '-' sets minus, then 3 is read, '.' sets fdivi to 10, '2' adds 0.2
      // and '5' adds 0.05, and '%' returns -3.25/100 = -0.0325.
      while ((cc < '0') || (cc > '9'))
      {
        if (cc == '-')
          minus = true;
        i++;
        if (i == len)
          return 0.0f;
        cc = str[i];
      }

      float result = cc - '0';
      int fdivi = 0;
      i++;
      while (i < len)
      {
        cc = str[i];

        //Number
        if (cc >= '0' && cc <= '9')
        {
          if (fdivi == 0)
            result = result * 10 + cc - '0';
          else
          {
            result += (float)(cc - '0') / fdivi;
            fdivi *= 10;
          }
        }
        //float
        else if (cc == '.' && fdivi == 0)
        {
          // Only the first '.' starts the fraction. Later dots and other non-digits are skipped
          // without ending the number.
          fdivi = 10;
        }
        // % float
        else if (cc == '%')
        {
          return (minus ? -result : result) / 100;
        }
        i++;
      }
      if (minus == true)
        result *= -1;
      return result;
    }
    static public void ParserInts(string str, List<int> result)
    {
      result.AddRange(ParserInts(str));
    }

    /// <summary>
    /// Splits on any run of non-digits and collects each digit run as a non-negative int. For
    /// example, "a12,3-4" gives [12, 3, 4], and signs are dropped.
    /// </summary>
    static public List<int> ParserInts(string str)
    {
      List<int> result = new List<int>(10);
      int tempInt = 0;
      bool hasDigits = false;
      foreach (var cc in str)
      {
        if (!char.IsDigit(cc))
        {
          if (hasDigits)
          {
            result.Add(tempInt);
            tempInt = 0;
            hasDigits = false;
          }
        }
        else
        {
          hasDigits = true;
          tempInt = tempInt * 10 + cc - '0';
        }
      }
      if (hasDigits)
        result.Add(tempInt);

      return result;
    }

    /// <summary>
    /// Execute CMD command
    /// </summary>
    /// <param name="command">Command line</param> 
    /// <returns>Always null</returns>
    public static string DosCmd(string command, int seconds)
    {
      // A null or empty command does nothing. In every case the method returns null, and no output
      // is returned to the caller.
      if ((null != command) && (!command.Equals("")))
      {
        Process process = new Process();//创建进程对象   
        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.FileName = "cmd.exe";//设定需要执行的命令   
        // "/C" makes cmd exit once the command finishes, so WaitForExit can return.
        startInfo.Arguments = "/C " + command;//“/C”表示执行完命令后马上退出   
        startInfo.UseShellExecute = false;//不使用系统外壳程序启动   
        startInfo.RedirectStandardInput = false;//不重定向输入   
        startInfo.RedirectStandardOutput = true; //重定向输出   
        startInfo.CreateNoWindow = true;//不创建窗口   
        process.StartInfo = startInfo;
        try
        {
          if (process.Start())//开始进程   
          {
            // Output is redirected and read asynchronously, so a child that prints a lot does not
            // stall on a full pipe while this thread waits.
            process.BeginOutputReadLine();
            // 0 means wait with no limit. Otherwise the wait gives up after the given number of
            // seconds and leaves the child running.
            if (seconds == 0)
            {
              process.WaitForExit();//这里无限等待进程结束   
            }
            else
            {
              process.WaitForExit(seconds * 1000); //等待进程结束，等待时间为指定的秒数   
            }
          }
        }
        catch (Exception e)
        {
          Logger.Write(e.Message);
        }
        finally
        {
          // Close releases this Process object's resources but does not stop a child that is still
          // running.
          if (process != null)
            process.Close();
        }
      }

      return null;
    }
  }
}
