/*
 * A static logger whose output target is chosen by SetW: flag 0 writes to the console only, 1 to
 * the console and a file, and 2 to the file only with the console window hidden. Every Write
 * overload takes the next sequence number under theLocker and then formats "prefix N: message".
 * WriteToOutputs writes the file line under that same lock, so lines are never interleaved there,
 * but the console write is not locked. SetDebugLevel switches the three WriteLevel channels on or
 * off independently. Any file output needs SetW to have been called first.
 */
using System;
using System.IO;

namespace SysaZo
{
  public class Logger
  {
    /// <summary>
    /// 0 = console only, 1 = console and file, 2 = file only. Set by SetW.
    /// </summary>
    static int flag = 0;
    /// <summary>
    /// Shared counter read and bumped only under theLocker, so each message gets a distinct number
    /// starting at 1.
    /// </summary>
    static int theSequence = 1;
    static string prefix = "";

    static StreamWriter logFile;
    public static object theLocker = new object();

    public static bool w1Closed = false;
    public static bool w2Closed = false;
    public static bool w3Closed = false;

    public static void SetPrefix(string str)
    {
      prefix = str;
    }

    public static void WriteToOutputs(string str)
    {
      if (flag == 0 || flag == 1)
        Console.WriteLine(str);

      if (flag == 1 || flag == 2)
      {
        try
        {
          // Failures writing the file are swallowed, so logging never throws to the caller.
          lock (theLocker)
          {
            logFile.WriteLine(str);
            logFile.Flush();
          }
        }
        catch (Exception)
        { }
      }
    }

    /// <summary>
    /// Call this before logging to a file. If the file cannot be opened, flag falls back to 0 so
    /// later writes go to the console instead of a missing writer.
    /// </summary>
    public static void SetW(int theFlag, string thePath)
    {
      flag = theFlag;
      if (theFlag != 0)
      {
        try
        {
          FileStream file;
          // An existing log is appended to rather than replaced.
          if (File.Exists(thePath))
            file = new FileStream(thePath, FileMode.Append);
          else
            file = new FileStream(thePath, FileMode.Create);
          logFile = new StreamWriter(file);
        }
        catch (Exception)
        {
          flag = 0;
          return;
        }
      }

      // For file-only mode, the window of class "ConsoleWindowClass" whose title matches this
      // console is looked up and hidden with ShowWindow(…, 0).
      if (theFlag == 2)
      {
        IntPtr ptr = BizWin32.FindWindow("ConsoleWindowClass", Console.Title);
        if (ptr != IntPtr.Zero)
          BizWin32.ShowWindow(ptr, 0);
      }
    }

    //Light weight Write
    public static void Write(string str)
    {
      int theSN;
      lock (theLocker)
      {
        // The sequence number is taken under the lock, but the line is written after the lock is
        // released. Numbers can therefore appear slightly out of order on the console when threads
        // race.
        theSN = theSequence++;
      }
      WriteToOutputs(prefix + theSN + ": " + str);
    }

    public static void Write(System.Text.StringBuilder str)
    {
      int theSN;
      lock (theLocker)
      {
        theSN = theSequence++;
      }
      WriteToOutputs(prefix + theSN + ": " + str.ToString());
    }

    public static void WaitForKey()
    {
      Console.WriteLine(prefix + " Please input enter to continue");
      Console.Read();
    }

    public static void Write(int n)
    {
      int theSN;
      lock (theLocker)
      {
        theSN = theSequence++;
      }
      WriteToOutputs(prefix + theSN + ": " + n);
    }

    public static void Write(bool tf)
    {
      int theSN;
      lock (theLocker)
      {
        theSN = theSequence++;
      }
      WriteToOutputs(prefix + theSN + ": " + tf);
    }

    public static void Write(object obj)
    {
      int theSN;
      lock (theLocker)
      {
        theSN = theSequence++;
      }
      WriteToOutputs(prefix + theSN + ": " + obj.ToString());
    }

    /// <summary>
    /// Levels other than 1 to 3 are ignored. Passing true silences that level's WriteLevel method.
    /// </summary>
    public static void SetDebugLevel(int level, bool isClosed)
    {
      if (level == 1)
        w1Closed = isClosed;
      else if (level == 2)
        w2Closed = isClosed;
      else if (level == 3)
        w3Closed = isClosed;
    }
    public static void WriteLevel1(object obj)
    {
      if (w1Closed)
        return;

      int theSN;
      lock (theLocker)
      {
        theSN = theSequence++;
      }
      WriteToOutputs(prefix + theSN + ": " + obj.ToString());
    }

    public static void WriteLevel2(object obj)
    {
      if (w2Closed)
        return;
      int theSN;
      lock (theLocker)
      {
        theSN = theSequence++;
      }
      WriteToOutputs(prefix + theSN + ": " + obj.ToString());
    }

    public static void WriteLevel3(object obj)
    {
      if (w3Closed)
        return;
      int theSN;
      lock (theLocker)
      {
        theSN = theSequence++;
      }
      WriteToOutputs(prefix + theSN + ": " + obj.ToString());
    }
  }
}
