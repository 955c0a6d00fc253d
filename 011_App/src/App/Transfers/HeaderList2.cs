using System;
using System.Collections;

namespace App.Transfers
{
  /// <summary>List of header items (HeaderEntry for requests, CookieEntry for parsed responses).</summary>
  class HeaderList2 : ArrayList
  {
    public int GetCount() { return Count; }
    public Object GetItem(int index) { return this[index]; }
  }

  /// <summary>A request header: name and value.</summary>
  class HeaderEntry
  {
    private String name = "", value = "";

    public void SetName(String name) { this.name = name ?? ""; }
    public String GetName() { return name; }
    public void SetValue(String value) { this.value = value ?? ""; }
    public void SetValue(int value) { this.value = value.ToString(); }
    public String GetValue() { return value; }
  }

  /// <summary>A header of the last response (the ParsedHeaders items).</summary>
  class CookieEntry
  {
    private String name, value;

    public CookieEntry(String name, String value)
    {
      this.name = name;
      this.value = value;
    }

    public String Name() { return name; }
    public bool HasName(String other) { return String.Compare(name, other, StringComparison.OrdinalIgnoreCase) == 0; }
    public String GetValue() { return value; }
  }

  /// <summary>
  /// One Config() string: "Name" reads a setting, "Name=Value" writes it.
  /// </summary>
  class ConfigReader
  {
    private String name, value;
    private bool query;

    public ConfigReader(String setting)
    {
      int eq = setting == null ? -1 : setting.IndexOf('=');
      query = eq < 0;
      name = (query ? setting ?? "" : setting.Substring(0, eq)).Trim();
      value = query ? "" : setting.Substring(eq + 1).Trim();
    }

    public String Name() { return name; }
    public bool IsNamed(String setting) { return String.Compare(name, setting, StringComparison.OrdinalIgnoreCase) == 0; }
    public bool IsQuery() { return query; }
    public String GetValue() { return value; }
    public bool GetBool() { return value == "1" || String.Compare(value, "true", StringComparison.OrdinalIgnoreCase) == 0 || String.Compare(value, "on", StringComparison.OrdinalIgnoreCase) == 0; }

    public int GetInt()
    {
      int number;
      if (!Int32.TryParse(value, out number))
        throw new LibraryException(202, "Invalid value for " + name + ": " + value);
      return number;
    }

    public long GetLong()
    {
      long number;
      if (!Int64.TryParse(value, out number))
        throw new LibraryException(202, "Invalid value for " + name + ": " + value);
      return number;
    }
  }

  /// <summary>Splits text at a separator string; SetSkipEmpty(true) skips empty pieces.</summary>
  class HeaderParser
  {
    private String[] pieces;
    private int next;
    private bool skipEmpty;

    public HeaderParser(String text, String separator, bool keepSeparators)
    {
      pieces = keepSeparators
        ? System.Text.RegularExpressions.Regex.Split(text, "(" + System.Text.RegularExpressions.Regex.Escape(separator) + ")")
        : text.Split(new String[] { separator }, StringSplitOptions.None);
    }

    public void SetSkipEmpty(bool skipEmpty) { this.skipEmpty = skipEmpty; }

    public bool HasNext()
    {
      while (skipEmpty && next < pieces.Length && pieces[next].Length == 0)
        next++;
      return next < pieces.Length;
    }

    public String Next() { return HasNext() ? pieces[next++] : null; }
  }

  /// <summary>Receives the lines ParseHeaderLines reads.</summary>
  interface IResultSink
  {
    void n();
    int O(String line);
    void J(String line);
  }
}
