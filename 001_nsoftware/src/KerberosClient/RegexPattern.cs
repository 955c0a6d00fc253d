/*
 * Stores a pattern with the flag constants mapped to RegexOptions, always adding CultureInvariant.
 * Each call runs a static Regex method, and Match wraps the results in a RegexMatchIterator.
 */
using System.Text.RegularExpressions;

namespace KerberosClient
{
  internal class RegexPattern // RegExp
  {
    public const int None = 0;
    public const int SingleLine = 1;
    public const int MultiLine = 2;
    public const int IgnoreCase = 4;

    private RegexOptions options;

    public RegexPattern(string regexp) : this(regexp, None)
    {
    }

    private string pattern = "";

    public RegexPattern(string regexp, int options)
    {
      this.options = 0;
      // SingleLine takes precedence: options 3 sets only Singleline.
      if((options & SingleLine)==SingleLine)
        this.options |= RegexOptions.Singleline;
      else if((options & MultiLine)==MultiLine)
        this.options |= RegexOptions.Multiline;
      if((options & IgnoreCase)==IgnoreCase)
        this.options |= RegexOptions.IgnoreCase;
      this.options |= RegexOptions.CultureInvariant;
      pattern = regexp;
    }

    public string GetPattern()
    {
      return pattern;
    }

    public bool IsMatch(string cs)
    {
      return Regex.IsMatch(cs, pattern, options);
    }

    public RegexMatchIterator Match(string text)
    {
      return new RegexMatchIterator(text, Regex.Matches(text, pattern, options));
    }

    public static string Replace(string text, string regexp, string replacementStr)
    {
      RegexPattern re = new RegexPattern(regexp, 0);
      RegexMatchIterator m = re.Match(text);

      // With no match, the input string itself is returned; otherwise every match is replaced.
      if(!m.HasMatch())
      {
        return text;
      }

      return m.ReplaceAll(replacementStr);
    }
  }
}
