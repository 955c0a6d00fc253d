/*
 * Parses an address list into display names and addresses, and rebuilds or joins the entries of
 * one group in an ObjectList. ReplaceGroupAddresses first drops the group's entries. It then calls
 * MoveNext repeatedly and reads GetDisplayName and GetAddress after each true result. Parsing
 * state and position persist between MoveNext calls. Each call returns one item, split on ',' or
 * ';'.
 */
using System;

namespace FtpClient
{
    internal sealed class AddressListParser
    {
        public static void ReplaceGroupAddresses(ObjectList list, string addresses, int group)
        {
            // Remove old ones.
            for (int i = list.Count - 1; i >= 0; i--) if (((NamedEndpoint)list[i]).GetMaxCount() == group) list.RemoveAt(i);
            var parser = new AddressListParser(addresses);
            while (parser.MoveNext()) list.Add(new NamedEndpoint(parser.GetDisplayName(), parser.GetAddress(), "", group));
        }

        public static string JoinAddresses(ObjectList list, int group)
        {
            var builder = new CipherSuiteWriter();
            for (int i = 0; i < list.Count; i++)
            {
                NamedEndpoint entry = (NamedEndpoint)list[i];
                // Only entries whose GetMaxCount() equals group are joined, separated by ", ".
                if (entry.GetMaxCount() == group)
                {
                    if (builder.S() != 0) builder.sG(", ");
                    builder.sG(entry.Format());
                }
            }
            return builder.q();
        }

        /// <summary>
        /// state is 0 between items, 1 while reading a name or a bare address, and 2 after a '&lt;'
        /// outside quotes.
        /// </summary>
        private int state = 0, position = 0, length = 0;
        private char[] chars = null;
        private String address = "", displayName = "";
        internal AddressListParser(String text)
        {
            chars = text.ToCharArray();
            length = chars.Length;
        }

        public bool MoveNext()
        {
            // Once every char is consumed, MoveNext returns false; empty text returns false at
            // once.
            if (position == length) return false;
            displayName = address = "";
            int start, end = start = position;
            bool quoted = false;
            while (position < length)
            {
                char c = chars[position++];
                // Skipping whitespace keeps end just past the last non-space char, which trims
                // each span.
                if (char.IsWhiteSpace(c)) continue;
                if (state == 0)
                {
                    // Beginning of next item
                    if (c == ',' || c == ';') continue;
                    start = position - 1;
                    state = 1;
                }
                if (state == 1)
                {
                    // For "Ann <a@x>, b", '<' ends the name "Ann" and restarts the span at '<'.
                    // The next ',' then trims the span to "a@x".
                    if (c == '<' && end > start && !quoted)
                    {
                        if (chars[start] == '"') start++;
                        if (chars[end - 1] == '"') end--;
                        displayName = new String(chars, start, end - start);
                        start = position - 1;
                        state = 2;
                    }
                    else if (!char.IsWhiteSpace(c))
                    {
                        // A comma inside quotes does not split the item, but a semicolon always
                        // does.
                        if (c == '"') quoted = !quoted;
                        if ((!quoted && c == ',') || c == ';')
                        {
                            if (chars[start] == '<') start++;
                            if (chars[end - 1] == '>') end--;
                            address = new String(chars, start, end - start);
                            state = 0;
                            return true;
                        }
                        else if (c == '\\' && quoted && position < length) position++;
                    }
                    end = position;
                }
                else if (state == 2)
                {
                    if (!char.IsWhiteSpace(c))
                    {
                        if (c == ',' || c == ';')
                        {
                            if (chars[start] == '<') start++;
                            if (chars[end - 1] == '>') end--;
                            address = new String(chars, start, end - start);
                            state = 0;
                            return true;
                        }
                    }
                    end = position;
                }
            }
            // The last item needs no separator, so input "b@y" yields the address "b@y" here.
            if (start != end)
            {
                if (chars[start] == '<') start++;
                if (chars[end - 1] == '>') end--;
                address = new String(chars, start, end - start);
            }
            return (start != end);
        }

        public string GetAddress() { return address; }
        public string GetDisplayName() { return displayName; }
    }
}
