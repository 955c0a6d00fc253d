/*
 * Walks the results of a regular-expression match collection while tracking where the current
 * match starts and ends and where the previous one ended. From these positions it yields the
 * unmatched text between matches and after the last one, and builds a string with every match
 * replaced through Match.Result. The constructor and Reset position it on the first match and
 * record in hasMatch whether there was one.
 */
using System.Text.RegularExpressions;

using Common;
namespace TlsHandshake {
  internal class MatchEnumerator {
    private string input = "";
    private MatchCollection matches;
    private int matchIndex;
    private Match current;
    private int matchStart;
    private int matchEnd;
    private int previousEnd;
    /// <summary>
    /// Set only by Reset, so it tells whether the collection had any match at all, not whether the
    /// enumerator is still on one.
    /// </summary>
    private bool hasMatch;
    public MatchEnumerator(string text, MatchCollection found)
    {
      input = text;
      matches = found;
      Reset();
    }

    public bool HasMatch()
    {
      return hasMatch;
    }
    /// <summary>
    /// Moves to the next match and records the end of the one just left, which GetPrefix uses. Past
    /// the last match, current becomes null but the positions are kept, so GetSuffix still returns
    /// the tail after the final match.
    /// </summary>
    public bool AdvanceMatch()
    {
      bool advanced = false;
      if (matches != null)
      {
        advanced = matchIndex < matches.Count;
        if (advanced)
        {
          current = matches[matchIndex++];
          previousEnd = matchEnd;
          matchStart = current.Index;
          matchEnd = matchStart + current.Length;
        }
        else
          current = null;
      }
      return advanced;
    }

    public bool IsMatchValid()
    {
      return current != null;
    }
    public bool IsGroupEmpty(int group)
    {
      string value = GetGroupValue(group);
      return value == null || value.Length == 0;
    }
    public string GetGroupValue(int group)
    {
      return current.Groups[group].Value;
    }
    public void Reset()
    {
      matchIndex = 0;
      current = null;
      matchStart = 0;
      matchEnd = 0;
      previousEnd = 0;
      hasMatch = AdvanceMatch();
    }
    /// <summary>
    /// Text between the end of the previous match, or 0 for the first, and the start of the current
    /// match.
    /// </summary>
    public string GetPrefix()
    {
      return StringUtil.SubstringRange(input, previousEnd, matchStart);
    }
    public void AppendReplacement(TextBuilder builder, string replacement)
    {
      // Match.Result expands substitutions such as $1 in replacement using the current match's
      // groups.
      builder.AppendString(current.Result(replacement));
    }
    public string GetReplacement(string replacement)
    {
      TextBuilder builder = new TextBuilder();
      AppendReplacement(builder, replacement);
      return builder.ToText();
    }
    public string GetSuffix()
    {
      return StringUtil.SubstringFrom(input, matchEnd);
    }
    /// <summary>
    /// The loop runs its body before testing, so a current match must exist;
    /// PatternMatcher.ReplaceAll checks HasMatch first. Reset at the end returns the enumerator to
    /// the first match for further use.
    /// </summary>
    public void AppendAllReplacements(TextBuilder builder, string replacement)
    {
      Reset();
      do
      {
        builder.AppendString(GetPrefix());
        AppendReplacement(builder, replacement);
      } while (AdvanceMatch());
      builder.AppendString(GetSuffix());
      Reset();
    }
    public string ReplaceAllMatches(string replacement)
    {
      TextBuilder builder = new TextBuilder();
      AppendAllReplacements(builder, replacement);
      return builder.ToText();
    }
  }
}
