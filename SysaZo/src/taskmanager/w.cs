namespace SysaZo
{
  /// <summary>
  /// The writer the runner logs with; it hands on to Logger.
  /// </summary>
  public class w
  {
    /// <summary>
    /// Each call takes the next Logger sequence number, as Logger.Write does.
    /// </summary>
    public static void W(string str)
    {
      Logger.Write(str);
    }
  }
}
