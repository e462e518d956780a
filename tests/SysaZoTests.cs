using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Microsoft.Win32;
using SysaZo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  [DataContract]
  public class Job
  {
    [DataMember] public string name;
    [DataMember] public int count;
  }

  public class SysaZoTests
  {
    static string Temp(string name) { return Path.Combine(Path.GetTempPath(), "sysazo_" + name); }

    [Fact]
    public void JsonRoundTripsThroughStringAndFile()
    {
      var job = JSON.parse<Job>(JSON.stringify(new Job { name = "a\"b", count = 3 }));
      Assert.Equal("a\"b", job.name);
      Assert.Equal(3, job.count);
      // Members come out sorted by name, count before name, with no spaces.
      Assert.Equal("{\"count\":3,\"name\":\"x\"}", JSON.GetStr(new Job { name = "x", count = 3 }));
      Assert.Null(JSON.GetStr<Job>(null));

      string file = Temp("job.json");
      Assert.True(JSON.SaveFile(new Job { name = "saved", count = 7 }, file));
      Assert.Equal(7, JSON.LoadFile<Job>(file).count);
      // Saving null still succeeds, and loading that file gives null.
      Assert.True(JSON.SaveFile<Job>(null, file));
      Assert.Null(JSON.LoadFile<Job>(file));
    }

    [Fact]
    public void JsonReadsCommentedFilesAndSplitsLines()
    {
      string file = Temp("comment.json");
      // Line and block comments are dropped, but `//` inside a string value stays.
      File.WriteAllText(file, "// head\n{ /* count */ \"count\": 2, \"name\": \"http://x\" // tail\n}");
      var job = JSON.LoadCommentFile<Job>(file);
      Assert.Equal("http://x", job.name);
      Assert.Equal(2, job.count);
      // A newline goes only after the opening brace; the braces inside the string are left alone.
      Assert.Equal("{\n\"name\":\"{x}\"}", JSON.InsertNewLine("{\"name\":\"{x}\"}"));
    }

    [Fact]
    public void JsonErrorsGiveDefault()
    {
      Assert.Null(JSON.LoadFromStr<Job>("No job"));
      // Missing members keep their defaults: name stays null, count is 4.
      Assert.Equal(4, JSON.LoadFromStr<Job>("{\"count\":4}").count);
      Assert.Null(JSON.LoadFromStr<Job>("{bad"));
      Assert.Null(JSON.LoadFile<Job>(Temp("missing.json")));
      Assert.Null(JSON.LoadCommentFile<Job>(Temp("missing.json")));
      string file = Temp("bad.json");
      File.WriteAllText(file, "{\"count\":");
      Assert.Null(JSON.LoadFile<Job>(file));
    }

    [Fact]
    public void LoggerWritesNumberedLinesToConsoleAndFile()
    {
      string file = Temp("log.txt");
      // Start empty so the file holds only this test's lines.
      File.Delete(file);
      var console = new StringWriter();
      var saved = Console.Out;
      Console.SetOut(console);
      try
      {
        Logger.SetPrefix("T");
        Logger.SetW(1, file);
        Logger.Write("first");
        Logger.Write("second");
        // With true the level 2 line is held back; with false it is written, so only "shown"
        // appears.
        Logger.SetDebugLevel(2, true);
        Logger.WriteLevel2("hidden");
        Logger.SetDebugLevel(2, false);
        Logger.WriteLevel2("shown");
      }
      finally
      {
        // Logger state is static and shared; tests run one at a time, and the reset keeps others
        // unaffected.
        Logger.SetW(0, null);
        Logger.SetPrefix("");
        Console.SetOut(saved);
      }
      string[] lines = File.ReadAllLines(file);
      Assert.Equal(3, lines.Length);
      Assert.Matches("^T(\\d+): first$", lines[0]);
      // Numbers continue from a shared counter, so only consecutive increments are checked: n,
      // n+1, n+2.
      int n = int.Parse(lines[0].Substring(1, lines[0].IndexOf(':') - 1));
      Assert.Equal("T" + (n + 1) + ": second", lines[1]);
      Assert.Equal("T" + (n + 2) + ": shown", lines[2]);
      // Level 1 writes each line to the console as well as the file.
      Assert.Equal(string.Join(Environment.NewLine, lines) + Environment.NewLine, console.ToString());
    }

    [Fact]
    public void BizLibWritesFilesAndRegistry()
    {
      string file = Temp("lib.txt");
      Assert.True(BizLib.CreateFile(file, "one"));
      Assert.True(BizLib.AppendFile(file, "two"));
      Assert.Equal("onetwo", File.ReadAllText(file));
      Assert.False(BizLib.CreateFile(Temp("no/such/dir.txt"), "x"));

      // The key must exist before SetRegistryValue, and creating it needs write access to
      // LocalMachine.
      Registry.LocalMachine.CreateSubKey("SOFTWARE\\SysaZo").Close();
      BizLib.SetRegistryValue("TestValue", "kept");
      Assert.Equal("kept", BizLib.GetRegistryValue("TestValue"));
      Assert.Null(BizLib.GetRegistryValue("NoSuchValue"));
    }

    [Fact]
    public void BizLibParsesNumbersPathsAndStacks()
    {
      // Digits and sign are taken from anywhere in the text; a percent divides by 100, so 25%
      // gives 0.25; no number gives 0.
      Assert.Equal(-12, BizLib.Parser("-12"));
      Assert.Equal(34, BizLib.Parser("a34b"));
      Assert.Equal(0, BizLib.Parser(""));
      Assert.Equal(-1.5f, BizLib.ParserFloat("x-1.5"));
      Assert.Equal(0.25f, BizLib.ParserFloat("25%"));
      Assert.Equal(-0.5f, BizLib.ParserFloat("-50%"));
      Assert.Equal(0f, BizLib.ParserFloat("none"));
      Assert.Equal(new List<int> { 0, 20 }, BizLib.ParserInts("0,20"));
      var ints = new List<int>();
      BizLib.ParserInts("x3, y0", ints);
      Assert.Equal(new List<int> { 3, 0 }, ints);

      Assert.True(BizLib.WithNoPath("a.txt"));
      Assert.False(BizLib.WithNoPath("a\\b.txt"));
      Assert.True(BizLib.IsFullPath("/tmp"));
      Assert.True(BizLib.IsFullPath("c:\\x"));
      Assert.False(BizLib.IsFullPath("ab"));
      Assert.Equal("dir/sub/", BizLib.GetPath("dir/sub/a.txt"));
      Assert.Null(BizLib.GetPath("a.txt"));

      var stack = new Stack<int>(new[] { 1, 2, 3 });
      // Asking for 1 trims the 3 items to 1 and returns true; asking for 2 of 1 returns false.
      Assert.True(BizLib.SetStack(1, stack));
      Assert.Single(stack);
      Assert.False(BizLib.SetStack(2, stack));
    }

    [Fact]
    public void DosCmdRunsTheCommand()
    {
      string file = Temp("cmd.txt");
      File.Delete(file);
      BizLib.DosCmd("echo ran > " + file, 0);
      Assert.Equal("ran", File.ReadAllText(file).Trim());
      // 1 MiB of output; the command must still end within 20 seconds.
      File.WriteAllText(file, new string('x', 1 << 20));
      Assert.True(Task.Run(() => BizLib.DosCmd("cat " + file, 0)).Wait(20000), "a long output stops the command");
    }
  }
}
