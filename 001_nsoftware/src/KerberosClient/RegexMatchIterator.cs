/*
 * Turns a MatchCollection into a cursor. Reset moves to the first match, and MoveNext advances
 * while recording the current match's start and end and the previous match's end. GetPrefix and
 * GetSuffix cut the original text between matches and after the last one. AppendReplaced uses them
 * to build the replaced string, then resets the cursor.
 */
using System.Text.RegularExpressions;

namespace KerberosClient
{
  using IPWorks.KeyChecks;

  internal class RegexMatchIterator // RegExpMatches
  {
    private MatchCollection matches;
    private int matchIndex;
    private System.Text.RegularExpressions.Match current;
    private int matchStart;
    private int matchEnd;
    private int previousEnd;
    private bool hasMatch;

    public RegexMatchIterator(string orig, MatchCollection mcoll)
    {
      text = orig;
      matches = mcoll;
      Reset();
    }

    private string text = "";

    public bool HasMatch()
    {
      return hasMatch;
    }

    public bool MoveNext()
    {
      bool hasNext = false;
      if (matches != null)
      {
        hasNext = matchIndex < matches.Count;
        if (hasNext)
        {
          current = matches[matchIndex++];
          // previousEnd has to be saved before matchEnd changes, or GetPrefix would measure from
          // the new match.
          previousEnd = matchEnd;
          matchStart = current.Index;
          matchEnd = matchStart + current.Length;
        }
        else
        {
          current = null;
        }
      }

      return hasNext;
    }

    public bool IsSuccess()
    {
      return hasMatch;
    }

    public bool IsGroupEmpty(int grp)
    {
      string val = GetGroupValue(grp);
      return (val == null || val.Length == 0);
    }

    public string GetGroupValue(int grp)
    {
      // Needs a current match; when current is null this throws.
      return current.Groups[grp].Value;
    }

    public void Reset()
    {
      matchIndex = 0;
      current = null;
      matchStart = matchEnd = previousEnd = 0;
      // hasMatch records only whether a first match exists, and later MoveNext calls do not change
      // it.
      hasMatch = MoveNext();
    }

    public string GetPrefix()
    {
      return TextUtil._2QC(text, previousEnd, matchStart);
    }

    public void AppendReplacement(TextBuffer a, string replacement)
    {
      // Match.Result expands substitutions such as $1 in the replacement.
      a._WRA(current.Result(replacement));
    }

    public string GetReplacement(string replacement)
    {
      TextBuffer sb = new TextBuffer();
      AppendReplacement(sb, replacement);
      return sb._PAB();
    }
    
    public string GetSuffix()
    {
      return TextUtil._0aD(text, matchEnd);
    }

    public void AppendReplaced(TextBuffer a, string replacement)
    {
      // Example: for text "a1b2c", a digit pattern and "#", the prefixes are "a" and "b" and the
      // suffix is "c", giving "a#b#c". The do-while assumes there is a first match.
      Reset();
      do
      {
        a._WRA(GetPrefix());
        AppendReplacement(a, replacement);
      }
      while (MoveNext());
      a._WRA(GetSuffix());
      Reset();
    }

    public string ReplaceAll(string replacement)
    {
      TextBuffer output = new TextBuffer();

      AppendReplaced(output, replacement);

      return output._PAB();
    }
  }
}
