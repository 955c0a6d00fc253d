using System;
using System.Text.RegularExpressions;

namespace PaymentGateway
{
    /// <summary>
    /// Provides access to the results of a regular expression match.
    /// </summary>
    internal sealed class RegexReplacer
    {
        private MatchCollection matches = null;
        private int matchNumber = 0;
        private Match match = null;
        private int matchStart = 0;
        private int matchEnd = 0;
        private int previousEnd = 0;
        private bool hasAnyMatch = false;
        private string text = "";

        /// <summary>
        /// Initializes a new instance of the RegexReplacer class.
        /// </summary>
        /// <param name="s">The string in which the match was made.</param>
        /// <param name="mc">The MatchCollection in which to iterate.</param>
        public RegexReplacer(string s, MatchCollection mc)
        {
            text = s;
            matches = mc;

            // Reset primes the first match, so HasAnyMatch is known as soon as the object is built
            // and the cursor already sits on match one.
            Reset();
        }

        /// <summary>
        /// Gets a value indicating if the Match Collection holds at least one match.
        /// </summary>
        public bool HasAnyMatch()
        {
            return hasAnyMatch;
        }

        /// <summary>
        /// Moves to the next Match.
        /// </summary>
        public bool MoveNext()
        {
            bool res = false;
            if (!(matches == null))
            {
                res = matchNumber < matches.Count;
                if (res)
                {
                    // The post-increment leaves matchNumber pointing at the next unread match, so
                    // Reset must set it back to 0 and not to -1.
                    match = matches[matchNumber++];
                    // previousEnd takes the old matchEnd before it is overwritten, so
                    // GetBeforeMatch covers the gap between two matches; for matches at 2..5 and
                    // 9..12 it yields the text from 5 to 9.
                    previousEnd = matchEnd;
                    matchStart = match.Index;
                    matchEnd = matchStart + match.Length;
                }
                else
                {
                    // A null match after the last MoveNext makes GetGroup and AppendReplacement
                    // fail, while matchEnd keeps the last end for GetRemainder.
                    match = null;
                }
            }
            return res;
        }

        /// <summary>
        /// Gets the string of text that was matched by the specified group.
        /// </summary>
        /// <param name="index">The index of the group to get.</param>
        public string GetGroup(int index)
        {
            return match.Groups[index].Value;
        }

        /// <summary>
        /// Resets the enumerator to the first match in the collection.
        /// </summary>
        public void Reset()
        {
            matchNumber = 0;
            match = null;
            matchStart = 0;
            matchEnd = 0;
            previousEnd = 0;
            // Reset starts the walk over from match one and refreshes HasAnyMatch.
            hasAnyMatch = MoveNext();
        }

        /// <summary>
        /// Gets the string just before the match (the text after the previous match, or from the beginning of the 
        /// string).
        /// </summary>
        public string GetBeforeMatch()
        {
            return ByteTransform.y(text, previousEnd, matchStart);
        }

        /// <summary>
        /// Appends a replacement for the match to the specified TextSink. A replacement is a regular expression 
        /// such as "$0" that can refer to the match.
        /// </summary>
        /// <param name="o">The sink into which to append the replacement.</param>
        /// <param name="repl">The replacement to make (a regular expression).</param>
        public void AppendReplacement(TextSink o, string repl)
        {
            o.fs(match.Result(repl));
        }

        /// <summary>
        /// Gets the string just after the match (the text from the end of the current or last match to the end
        /// of the string).
        /// </summary>
        public string GetRemainder()
        {
            return ByteTransform.aK(text, matchEnd);
        }

        /// <summary>
        /// Appends the whole string to the sink, with every match replaced by the specified replacement.
        /// </summary>
        /// <param name="o">The sink into which the contents of the string are appended.</param>
        /// <param name="repl">The replacement to make (a regular expression).</param>
        public void AppendAll(TextSink o, string repl)
        {
            // Reset positions the cursor on the first match, so the do-while body runs once before
            // MoveNext is first called.
            Reset();
            if (hasAnyMatch)
            do
            {
                // Copy string from end of last match to start of this one...
                o.fs(GetBeforeMatch());
                // ...and then the replacement...
                AppendReplacement(o, repl);
            }
            while (MoveNext());
            // After the loop matchEnd still holds the end of the last match, so this appends the
            // tail after it.
            o.fs(GetRemainder()); 

            // reset everything so we're ready next time
            Reset();
        }

        /// <summary>
        /// Replaces every match in the current string with the specified replacement and returns the result.
        /// </summary>
        /// <param name="repl">The replacement (a pattern).</param>
        public string ReplaceAll(string repl)
        {
            TextSink to = new TextSink();
            AppendAll(to, repl);
            return to.h();
        }
    }
}
