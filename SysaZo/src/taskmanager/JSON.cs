using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;

namespace SysaZo
{
  public static class JSON
  {
    //Covert the String to Local Instance
    public static T parse<T>(string jsonString)
    {
      // Encodes the text as UTF-8 before deserializing it. Malformed JSON throws here, and the
      // Load helpers catch that exception.
      using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
      {
        return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
      }
    }

    //Covert the String to Local Instance
    public static T parse<T>(byte[] jsonByte)
    {
      using (MemoryStream ms = new MemoryStream(jsonByte))
      {
        return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
      }
    }

    //Convert the local instance to String
    public static string stringify(object jsonObject)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        // Serializes by the object's runtime type rather than a declared type, so derived objects
        // are written with all their own data members.
        new DataContractJsonSerializer(jsonObject.GetType()).WriteObject(ms, jsonObject);
        return Encoding.UTF8.GetString(ms.ToArray());
      }
    }

    //Convert the local object to byte[]
    public static byte[] getByte(object jsonObject)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        new DataContractJsonSerializer(jsonObject.GetType()).WriteObject(ms, jsonObject);
        return ms.ToArray();
      }
    }

    //Load a Json file into the instance of T 
    public static T LoadFile<T>(string filename)
    {
      // A missing file is logged and yields default(T) rather than an exception.
      if (File.Exists(filename) == false)
      {
        Logger.Write("The Json file doesn't exist: " + filename);
        return default(T);
      }

      string json;
      StreamReader reader;
      try
      {
        reader = new StreamReader(filename);
        json = reader.ReadToEnd();
        reader.Close();
        if (json == null)
        {
          Logger.Write("When read the Json file: " + filename + ", return null");
          return default(T);
        }
        // This matches the "No Contents" marker written by SaveFile for a null object, so a saved
        // null loads back as default(T).
        if (json.StartsWith("No", StringComparison.Ordinal))
          return default(T);
        return parse<T>(json);
      }
      catch (Exception theE)
      {
        Logger.Write("When load the json file:" + filename + "\n\r Error detail:" + theE);
        return default(T);
      }
    }

    public static T LoadCommentFile<T>(string filename)
    {
      if (File.Exists(filename) == false)
      {
        Logger.Write("The Json file doesn't exist: " + filename);
        return default(T);
      }

      string json;
      StreamReader reader;
      try
      {
        reader = new StreamReader(filename);
        json = reader.ReadToEnd();
        reader.Close();
        if (json == null)
        {
          Logger.Write("When read the Json file: " + filename + ", return null");
          return default(T);
        }
        if (json.StartsWith("No"))
          return default(T);
        // Comments are stripped before parsing, because DataContractJsonSerializer rejects them.
        return parse<T>(RemoveComment(json));
      }
      catch (Exception theE)
      {
        Logger.Write("When load the json file:" + filename + "\n\r Error detail:" + theE);
        return default(T);
      }
    }

    public static T LoadFromStr<T>(string jsonString)
    {
      try
      {
        // A null string throws here and is caught below, so it also yields default(T).
        if (jsonString.StartsWith("No"))
          return default(T);

        return parse<T>(jsonString);
      }
      catch (Exception theE)
      {
        Logger.Write("When load from the string:" + jsonString + "\n\r Error detail:" + theE);
        return default(T);
      }
    }

    // convert an instance T To a Json format data and Save it to a file
    public static bool SaveFile<T>(T theT, string filename)
    {
      try
      {
        string buffer;
        // A null object is saved as the text "No Contents" rather than JSON, and the loaders read
        // that back as default(T).
        if (theT == null)
          buffer = "No Contents";
        else
          buffer = stringify(theT);
        using (FileStream file = new FileStream(filename, FileMode.Create))
        {
          StreamWriter writer = new StreamWriter(file);
          writer.Write(buffer);
          writer.Flush();
          writer.Close();
        }
      }
      catch (Exception theE)
      {
        Logger.Write("When save Json file:" + filename + "\n\r Error detail:" + theE);
        return false;
      }
      return true;
    }

    // Convert an T to a JSon String!
    public static string GetStr<T>(T theT)
    {
      try
      {
        if (theT == null)
          return null;
        return stringify(theT);
      }
      catch (Exception theE)
      {
        Logger.Write("When stringify the Json object: " + theT.GetType() + "\n\r Error detail:" + theE);
        return null;
      }
    }

    /// <summary>
    /// A single pass with two states. with_string holds the opening quote while inside a string,
    /// and with_comment holds '/' or '*' while inside a comment. Comment markers inside strings are
    /// kept. Example: {"a":1 // x⏎} becomes {"a":1 }, because the newline ending a line comment is
    /// dropped along with it.
    /// </summary>
    public static string RemoveComment(string str)
    {
      StringBuilder result = new StringBuilder(); // the String Result Without Comments
      int len = str.Length;
      int i = 0;
      int with_string = 0;  // the opening quote char (" or '); 0 without
      int with_comment = 0;  // 0 without, '/' single-line, '*' muti-line comment
      while (i < len)
      {
        char cc = str[i];
        // remove its comment
        if (with_comment != 0)
        {
          if (with_comment == '/') //Single-line comment
          {
            i++;
            if (cc == '\n') // End Of Comment!
            {
              with_comment = 0;
            }
            continue;
          }
          if (with_comment == '*')
          {
            i++;
            if (cc == '*' && str[i] == '/') // End Of Comment!
            {
              i++;
              with_comment = 0;
            }
            continue;
          }
        }
        // with String
        if (with_string != 0)
        {
          // A backslash and the character after it are copied as a pair, so an escaped quote such
          // as \" does not end the string.
          if (cc == '\\')
          {
            result.Append(cc);
            result.Append(str[i + 1]);
            i++;
          }
          else if (cc == with_string)
          {
            result.Append(cc);
            with_string = 0;
          }
          else
            result.Append(cc);
          i++;
          continue;
        }

        // Normal CC
        i++;
        if (cc == '"' || cc == '\'')
        {
          with_string = cc;
          result.Append(cc);
          continue;
        }
        // A '/' that does not start a comment is copied together with the character after it, and
        // both are consumed.
        if (cc == '/')
        {
          char cn = str[i];
          if (cn == '/' || cn == '*')
          {
            with_comment = cn;
            i++;
            continue;
          }
          result.Append(cc);
          result.Append(cn);
          i++;
          continue;
        }

        //nothig special, just append it
        result.Append(cc);
      }
      return result.ToString();
    }

    /// <summary>
    /// Adds a '\n' after every '{' that is outside a quoted string. Example: {"a":"{x}"} becomes
    /// {⏎"a":"{x}"}, and the brace inside the string is left alone. The string tracking is the same
    /// as in RemoveComment.
    /// </summary>
    public static string InsertNewLine(string str)
    {
      StringBuilder result = new StringBuilder(); // the String Result With New Lines
      int len = str.Length;
      int i = 0;
      int with_string = 0;  // the opening quote char (" or '); 0 without
      while (i < len)
      {
        char cc = str[i];

        // with String
        if (with_string != 0)
        {
          if (cc == '\\')
          {
            result.Append(cc);
            result.Append(str[i + 1]);
            i++;
          }
          else if (cc == with_string)
          {
            result.Append(cc);
            with_string = 0;
          }
          else
            result.Append(cc);
          i++;
          continue;
        }

        // Normal CC
        i++;
        if (cc == '"' || cc == '\'')
        {
          with_string = cc;
          result.Append(cc);
          continue;
        }
        else
        {
          result.Append(cc);
          if (cc == '{')
            result.Append('\n');
        }
      }
      return result.ToString();
    }
  }
}
