/*
 * Splits text into tokens separated by any character of delimiters, and can return each delimiter
 * as a token of its own.
 */
using System;

namespace nsoftware.core.j2cs
{
    internal class ipn80i : ipn80n
    {
        private int position;

        private int newPosition;

        private int maxPosition;

        private String text;

        private String delimiters;

        private bool returnDelimiters;

        private bool delimitersChanged;

        /// <summary>
        /// Highest delimiter character; anything above it is rejected without searching delimiters.
        /// </summary>
        private char maxDelimiter;

        private void SetMaxDelimiter()
        {
            if (delimiters == null)
            {
                maxDelimiter = '\0';
            }
            else
            {
                char max = '\0';
                for (int index = 0; index < delimiters.Length; index++)
                {
                    var current = delimiters[index];
                    if (max < current)
                    {
                        max = current;
                    }

                } 

                maxDelimiter = max;
            }
          
        }

        /// <summary>
        /// Null text is treated as empty.
        /// </summary>
        internal ipn80i(String text, String delimiters, bool returnDelimiters)
        {
            position = 0;
            newPosition = -1;
            delimitersChanged = false;
            if (text == null)
            {
                text = "";
            }

            this.text = text;
            maxPosition = text.Length;
            this.delimiters = delimiters;
            this.returnDelimiters = returnDelimiters;
            SetMaxDelimiter();
        }

        internal ipn80i(String text, String delimiters) : this(text, delimiters, false)
        {
        }

        /// <summary>
        /// Skips delimiters only when returnDelimiters is false; null delimiters throw.
        /// </summary>
        private int SkipDelimiters(int start)
        {
            if (delimiters == null)
            {
                throw new NullReferenceException();
            }

            int index = start;
            while (!returnDelimiters && index < maxPosition)
            {
                var current = text[index];
                if (current > maxDelimiter || delimiters.IndexOf(current) < 0)
                {
                    break;
                }

                index++;
            } 

            return index;
        }

        private int ScanToken(int start)
        {
            char current;
            int index = start;
            while (index < maxPosition)
            {
                current = text[index];
                if (current <= maxDelimiter && delimiters.IndexOf(current) >= 0)
                {
                    break;
                }

                index++;
            } 

            // With returnDelimiters, a delimiter at start becomes a one-character token. "a,b"
            // then yields "a", ",", "b" instead of "a", "b".
            if (returnDelimiters && start == index)
            {
                current = text[index];
                if (current <= maxDelimiter && delimiters.IndexOf(current) >= 0)
                {
                    index++;
                }

            }

            return index;
        }

        /// <summary>
        /// Returns the next token and throws once none is left. With newPosition at -1, the start
        /// comes from SkipDelimiters. For example, "a,,b" gives "a", then skips both commas and
        /// gives "b".
        /// </summary>
        internal String b()
        {
            position = newPosition >= 0 && !delimitersChanged ? newPosition : SkipDelimiters(position);
            delimitersChanged = false;
            newPosition = -1;
            if (!(position < maxPosition))
            {
                throw new Exception();
            }

            int start = position;
            position = ScanToken(position);
            return text.Substring(start, position - start);
        }

    }

    /// <summary>
    /// Thrown by ipn80f when a name resolves to no addresses.
    /// </summary>
    internal class ipn80k : Exception
    {
        internal ipn80k() : base("Host unknown.")
        {
        }
    }

}
