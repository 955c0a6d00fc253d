/*
 * Splits text into tokens and parses address lists. DelimitedTokenizer walks a string piece by
 * piece between occurrences of a delimiter. AddressListParser reads a comma- or
 * semicolon-separated list whose entries are either a bare address or a display name followed by
 * an address in angle brackets, with quoted names. The static helpers use it to replace the
 * entries of one kind in a list, and join those entries back with ", ".
 */
using System;

namespace zalveZo {
  internal sealed class DelimitedTokenizer 
  {
    private string text;
    private string delimiter;
    private int start;
    /// <summary>
    /// Index of the last delimiter found; starting at -1 makes the first token begin at index 0.
    /// </summary>
    private int end = -1;
    internal DelimitedTokenizer(string text, string delimiter) 
    {
      this.text = text == null ? "" : text;
      this.delimiter = delimiter == null ? "" : delimiter;
    }
    internal string Next()
    {
      // Each token starts just past the previous delimiter. For "a,b" with ",", the first call
      // covers 0 to 1, and the second covers 2 to 3, the text length.
      start = end + 1;
      if (start < this.text.Length)
      {
        end = this.text.IndexOf(delimiter, start, System.StringComparison.Ordinal);
        // No further delimiter, so the token runs to the end of the text.
        if (end == -1) end = this.text.Length;
        return CpX.Z(this.text, start, end);
      }
      else return "";
    }
    /// <summary>
    /// Returns everything after the last delimiter found, without moving the position.
    /// </summary>
    internal string Rest()
    {
      if (end + 1 < this.text.Length) return CpX.sp(this.text, end + 1);
      else return "";
    }
  }
  internal sealed class AddressListParser
  {
    public static void SetAddresses(Cpm list, string value, int kind)
    {
      AddressListParser parser;
      // Walks backwards so RemoveAt never shifts entries not yet visited.
      for (int index = list.Count - 1; index >= 0; index--)
      {
        if (((nQ)list[index]).l() == kind)
        {
          list.RemoveAt(index);
        }
      }
      parser = new AddressListParser(value);
      while (parser.Next())
      {
        list.Add(new nQ(parser.Name(), parser.Address(), "", kind));
      }
    }
    public static string GetAddresses(Cpm list, int kind)
    {
      COY builder = new COY();
      for (int index = 0; index < list.Count; index++)
      {
        nQ entry = (nQ)list[index];
        if (entry.l() == kind)
        {
          // Adds the separator only once something has been written, so no leading ", " appears.
          if (builder.o() != 0)
          {
            builder.Uj(", ");
          }
          builder.Uj(entry.B());
        }
      }
      return builder.K();
    }
    /// <summary>
    /// 0 means between entries, 1 means reading a name or a bare address, and 2 means reading the
    /// address after a name.
    /// </summary>
    private int state = 0;
    private int position = 0;
    private int length = 0;
    private char[] chars = null;
    private string address = "";
    private string name = "";
    internal AddressListParser(string value)
    {
      chars = value.ToCharArray();
      length = chars.Length;
    }
    /// <summary>
    /// For `"Ann" &lt;a@x&gt;, b@y`, the first call yields name Ann and address a@x. The second
    /// yields address b@y with an empty name. The third returns false.
    /// </summary>
    public bool Next()
    {
      if (position == length)
      {
        return false;
      }
      else
      {
        name = address = "";
        int begin = position;
        int finish = position;
        bool quoted = false;
        while (position < length)
        {
          char ch = chars[position++];
          // Whitespace is skipped before finish is updated, so the spaces between a name and '<'
          // are never part of the name.
          if (char.IsWhiteSpace(ch))
          {
            continue;
          }
          if (state == 0)
          {
            if (ch == ',' || ch == ';')
            {
              continue;
            }
            begin = position - 1;
            state = 1;
          }
          if (state == 1)
          {
            // A '<' starts the address part only after some name text and outside quotes. A
            // leading '<' instead stays in a bare address and is stripped later.
            if (ch == '<' && finish > begin && !quoted)
            {
              if (chars[begin] == '"')
              {
                begin++;
              }
              if (chars[finish - 1] == '"')
              {
                finish--;
              }
              name = new string(chars, begin, finish - begin);
              begin = position - 1;
              state = 2;
            }
            else if (!char.IsWhiteSpace(ch))
            {
              if (ch == '"')
              {
                quoted = !quoted;
              }
              // A semicolon ends the entry even inside quotes; a comma ends it only outside
              // quotes.
              if ((!quoted && ch == ',') || ch == ';')
              {
                if (chars[begin] == '<')
                {
                  begin++;
                }
                if (chars[finish - 1] == '>')
                {
                  finish--;
                }
                address = new string(chars, begin, finish - begin);
                state = 0;
                return true;
              }
              // Inside quotes a backslash skips the next character, so an escaped quote does not
              // toggle quoted.
              if (ch == '\\' & quoted && position < length) position++;
            }
            finish = position;
          }
          else if (state == 2)
          {
            if (!char.IsWhiteSpace(ch))
            {
              if (ch == ',' || ch == ';')
              {
                if (chars[begin] == '<')
                {
                  begin++;
                }
                if (chars[finish - 1] == '>')
                {
                  finish--;
                }
                address = new string(chars, begin, finish - begin);
                state = 0;
                return true;
              }
            }
            finish = position;
          }
        }
        // The input ended without a separator, so the text that remains becomes the address.
        if (begin != finish)
        {
          if (chars[begin] == '<')
          {
            begin++;
          }
          if (chars[finish - 1] == '>')
          {
            finish--;
          }
          address = new string(chars, begin, finish - begin);
        }
        // Returns false when only whitespace and separators were left.
        return begin != finish;
      }
    }
    public string Address()
    {
      return this.address;
    }
    public string Name()
    {
      return name;
    }
  }
}
