/*
 * Tokenizes JSON text read asynchronously from inw into the StringBuilder inv, using a
 * recursive-descent walk and reporting each token to iny through p. Every method shares the cursor
 * D, the buffer end q and the token start r. Advance and SkipWhitespace call ReadMore when D
 * reaches q, and ReadMore drops text before r and shifts D so the current token stays in inv.
 * Tokens carry a kind code (0 whitespace, 3 string, 4 number, 5 boolean, 6 null, 7 punctuation),
 * and when iny is set their text is appended to inx. g must run first, since it creates inx and
 * fills inv before parsing.
 */
#region ipw240p
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ipw240p
{
    internal sealed class ks : Vx
    {
        /// <summary>
        /// Resets the copy in inx and loads the first block, then parses top-level values one after
        /// another until GetNextType reports -1, so several concatenated values in one stream are
        /// all read.
        /// </summary>
        public async Task g()
        {
            inx = new StringBuilder();
            await ReadMore();
            while (await ParseValue())
            {
            }
        }

        private async Task<bool> ParseValue()
        {
            // The kind code picks the parser; -1 is the only code that returns false and stops the
            // loop in g.
            int L = await GetNextType();
            switch (L)
            {
                case -1: return false;
                case 0: await SkipWhitespace(); break;
                case 1: await ParseObject(); break;
                case 2: await ParseArray(); break;
                case 3: await ParseString(); break;
                case 4: await ParseNumber(); break;
                case 5: await ParseBoolean(); break;
                case 6: await ParseNull(); break;
            }
            return true;
        }

        // Read object. where value type maybe string, long, decimal, bool, null
        private async Task ParseObject()
        {
            SkipString("{");
            await SkipWhitespace();
            // An empty object closes here without reading a key.
            if (inv[D] == '}') { SkipString("}"); return; }
            while (true)
            {
                // Each member is a quoted key, ':' and any value; whitespace before ':' and after
                // the value is skipped and reported, and ParseValue skips whitespace before the
                // value.
                await ParseString(); await SkipWhitespace(); SkipString(":"); await ParseValue(); await SkipWhitespace();
                char E = inv[D];
                if (E == ',') { SkipString(","); }
                else if (E == '}') { SkipString("}"); break; }
                else throw new hua("Can not find the ',' or '}'.");
            }
        }

        private async Task ParseArray()
        {
            SkipString("[");
            await SkipWhitespace();
            // An empty array closes here without reading a value.
            if (inv[D] == ']') { SkipString("]"); return; }
            while (true)
            {
                await ParseValue();
                await SkipWhitespace();
                char T = inv[D];
                if (T == ',') { SkipString(","); }
                else if (T == ']') { SkipString("]"); break; }
                else throw new hua("Can not find the ',' or ']'.");
            }
        }

        private async Task<int> GetNextType()
        {
            int m;
            await SkipWhitespace();
            char s = inv[D];
            switch (s)
            {
                case '{': m = 1; break;
                case '[': m = 2; break;
                case '"': m = 3; break;
                case '-': case '0': case '1': case '2': case '3':
                case '4': case '5': case '6': case '7': case '8':
                case '9': m = 4; break;
                case 'f': case 't': m = 5; break;
                case 'n': m = 6; break;
                // A NUL character in inv is treated as end of input.
                case '\0': return -1;
                default: throw new hua("Failed to get next type.");
            }
            return m;
        }

        private async Task SkipWhitespace()
        {
            // r marks the start of the run, so a refill inside the loop keeps the skipped
            // characters in inv for Substring.
            r = D;
            if (D == q) { await ReadMore(); }
            while (D < q)
            {
                char m = inv[D];
                if (m != ' ' && m != '\t' && m != '\r' && m != '\n') break;
                await Advance();
            }
            if (r != D)
            {
                string s = Substring(r, D);
                p(0, s);
            }
        }

        private async Task ParseString()
        {
            await SkipWhitespace();
            if (inv[D] != '"') throw new hua("Failed to read string, '\"' missing.");
            // r points at the opening quote, so the reported text keeps the quotes and escapes as
            // written; for the input "a\nb" all six characters are passed on.
            r = D;

            await Advance();
            char ch;
            while (true)
            {
                // check pointer overflow
                if (!(D < q)) throw new hua("Failed to read string, miss '\"'");
                ch = inv[D];
                await Advance();
                if (ch == '"') break;

                if (ch == '\\')
                {
                    ch = inv[D];
                    await Advance();

                    // Only the JSON escape letters are accepted; after 'u' the next four
                    // characters are skipped as they stand.
                    switch (ch)
                    {
                        case 'b': case 'f': case 'n': case 'r': case 't':
                        case '"': case '\\': case '/': break;

                        case 'u':
                            var count = 0;
                            while (count++ < 4) await Advance();
                            break;

                        default:
                            throw new hua("Invalid charactor following the '\\'");
                    }
                }
            }

            if (r != D)
            {
                string s = Substring(r, D);
                p(3, s);
            }
        }

        private async Task ParseNumber()
        {
            // For -12.5e+3 the scan takes the sign, integer 12, fraction .5 and exponent e+3, then
            // reports the whole text as kind 4; a leading 0 ends the integer part, so in 012 only
            // the 0 is consumed.
            r = D;
            const char m = '-';
            if (inv[D] == m)
            {
                await Advance();
                // check pointer overflow
                if (D >= q) throw new hua("Failed to read number.");
            }

            if (inv[D] == '0')
                await Advance();
            else if (inv[D] >= '1' && inv[D] <= '9')
                while (D < q && inv[D] >= '0' && inv[D] <= '9') await Advance();

            string s = null;

            if (D < q && inv[D] == '.')
            {
                await Advance();
                while (D < q && inv[D] >= '0' && inv[D] <= '9') await Advance();
            }

            if (D < q && (inv[D] == 'e' || inv[D] == 'E'))
            {
                await Advance();
                if (D < q && (inv[D] == '-' || inv[D] == '+')) await Advance();
                while (D < q && inv[D] >= '0' && inv[D] <= '9') await Advance();
            }

            if (r != D)
            {
                s = Substring(r, D);
                p(4, s);
            }
        }

        private async Task ParseBoolean()
        {
            r = D;
            string s = null;
            // The literal is compared in place and D jumps past it without Advance, so any refill
            // waits for the next SkipWhitespace, which reads more when D equals q.
            if (D + 4 >= q) { await ReadMore(); }

            if (D + 4 < q)
            {
                s = Substring(D, D + 4);
                if (s.Equals("true")) { D += 4; p(5, "true"); return; }
            }

            if (D + 5 >= q) { await ReadMore(); }

            if (D + 5 <= q)
            {
                s = Substring(D, D + 5);
                if (s.Equals("false")) { D += 5; p(5, "false"); return; }
            }

            throw new hua("Failed to read 'true' or 'false'.");
        }

        private async Task ParseNull()
        {
            r = D;
            string s = null;
            if (D + 4 >= q)
            {
                await ReadMore();
            }
            if (D + 4 < q)
            {
                s = Substring(D, D + 4);
                if (s.Equals("null")) { D += 4; p(6, "null"); return; }
            }

            throw new hua("Failed to read 'null'.");
        }


        /// <summary>
        /// Matches the literal i at D, consumes it and reports it as kind 7; SkipString(":") needs
        /// inv[D] to be ':'. It never calls ReadMore itself.
        /// </summary>
        private void SkipString(string i)
        {
            var m = i.Length;
            string n = Substring(D, D + m);
            if (n.Equals(i))
            {
                D += i.Length;
                p(7, n);
            }
            else
            {
                throw new hua("Failed to skip string.");
            }
        }

        /// <summary>
        /// Takes characters from i up to but not including m; Substring(3, 7) returns the four
        /// characters at positions 3 to 6.
        /// </summary>
        private string Substring(int i, int m) { return inv.ToString(i, (m - i)); }

        private async Task Advance()
        {
            // After the step D may equal q, so a refill is requested at once to keep inv[D]
            // readable when more input arrives.
            D++;
            if (D == q)
                await ReadMore();
        }

        private async Task ReadMore()
        {
            var buffer = new byte[4096];
            try
            {
                int count = await inw.l(buffer, 0, buffer.Length);
                // Shrinks the array to the bytes actually read, so 100 bytes read gives a 100-byte
                // array for huu.AK.
                if (count > 0 && count < buffer.Length) Array.Resize(ref buffer, count);
                inv.Append(huu.AK(buffer));

                // Drops text before the token start r and moves D back by the same amount: with r
                // = 10 and D = 14, D becomes 4 and r 0, still on the same character.
                if (this.r > 0) inv.Remove(0, this.r);
                D -= this.r;
                this.r = 0;
                // q follows the new length so the D < q checks see the appended text.
                q = inv.Length;
            }
            catch (Exception) { }
            buffer = null;
        }

        // Fire event to caller
        public void p(int i, string m)
        {
            // Nothing is fired or copied when iny is null.
            if (iny != null)
            {
                switch (i)
                {
                    case 0:
                        iny.FireIgnorableWhitespace(m);
                        break;
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        iny.FireCharacters(m);
                        break;
                    case 7:
                        // Only braces and brackets raise start and end events. Other skipped text
                        // such as ':' or ',' still goes to c and into the copy.
                        if (m.Equals("{") || m.Equals("[")) iny.FireStartElement(m);
                        if (m.Equals("}") || m.Equals("]")) iny.FireEndElement(m);
                        break;
                }

                // The text goes to iny.c in a one-element array, and whatever z[0] holds after the
                // call is what gets appended to inx.
                var z = new string[] { m };
                iny.c(i, z);
                m = z[0];
                inx.Append(m);
            }
        }
    }
}
#endregion
