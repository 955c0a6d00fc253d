using System;

namespace CertificateTools {
  // Absent wildcard matcher, written from its callers (a certificate name label against a pattern
  // label, an FTP listing name against the file mask): "*" matches any run of characters, "?" one
  // character, the rest literally, case-insensitively when ignoreCase is set.
  internal class PatternMatcher {
    public static bool Matches(string text, string pattern, bool ignoreCase) {
      StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
      int t = 0, p = 0, starP = -1, starT = 0;
      while (t < text.Length) {
        if (p < pattern.Length && pattern[p] == '*') {
          starP = p++;
          starT = t;
        } else if (p < pattern.Length && (pattern[p] == '?' || string.Compare(text, t, pattern, p, 1, comparison) == 0)) {
          p++;
          t++;
        } else if (starP >= 0) {
          // Let the last star take one more character and retry.
          p = starP + 1;
          t = ++starT;
        } else {
          return false;
        }
      }
      while (p < pattern.Length && pattern[p] == '*') p++;
      return p == pattern.Length;
    }

    public static bool _Brh(string text, string pattern, bool ignoreCase) { return Matches(text, pattern, ignoreCase); }
  }
}
