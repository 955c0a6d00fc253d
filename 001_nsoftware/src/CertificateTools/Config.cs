/*
 * Holds three small data types: a mutable header name/value holder, a parser for NAME=VALUE
 * parameter lists, and a binary payload wrapper. NameValuePair.ParseDelimited scans the text with
 * a two-state loop and collects pairs into an ObjectList. When any name looks like an RFC 2231
 * extended or continued parameter, MergeContinuations groups the parts by base name, orders them
 * with SortByName and decodes the joined value with DecodeExtendedValue. FindValue and
 * ContainsName compare names through StringUtil.NameEquals. BinaryPayload stores its name and
 * value in the name and domain fields inherited from Credentials, and keeps raw bytes beside them.
 */
using System;
using Asn1Support;
namespace CertificateTools
{
    /// <summary>
    /// A mutable name/value header; the parameterless constructor starts both fields as empty
    /// strings, so Length checks in the append methods never see null unless a setter is passed
    /// null.
    /// </summary>
    internal class Header2 : CloneableBase
    {

        public Header2() : this("", "") { }

        //Class variables
        private string headerName = "";
        private string headerValue = "";

        //Constructors
        public Header2(string name, string value)
        {
            headerName = name;
            headerValue = value;
        }

        //properties

        public void SetHeaderName(string name)
        {
            headerName = name;
        }

        public string GetHeaderName()
        {
            return headerName;
        }

        public void SetHeaderValue(string value)
        {
            headerValue = value;
        }

        public string GetHeaderValue()
        {
            return headerValue;
        }

        public void AppendValue(string value)
        {//adds val to existing list separated w space
            // The space goes in only between values: appending "a" then "b" gives "a b", while
            // appending to an empty value gives just "b".
            if (headerValue.Length > 0) { headerValue += " "; }
            headerValue += value;
        }

        public void AppendValueSeparated(string value, bool separate)
        {//adds val to existing list optionally separated w space
            // With separate false the value is glued on directly, so "a" plus "b" gives "ab"; the
            // non-short-circuit & evaluates both operands, with no effect on the result.
            if (headerValue.Length > 0 & separate) { headerValue += " "; }
            headerValue += value;
        }

        //returns true if the header has the passed name
        public bool IsNamed(string name)
        {
            // The passed name is the first argument to NameEquals and the stored name the second,
            // so any matching rules come from StringUtil.
            return StringUtil.NameEquals(name, headerName);
        }
    }//Property

    internal class NameValuePair
    {

        //states
        private const Int32 StateName = 0;//LF
        private const Int32 StateValue = 1;//RT

        //extract a token, optionally trimming whitespace and surrounding quotes
        private static string ExtractToken(char[] chars, int start, int end, bool trim, bool unquote)
        {
            // Trimming moves start forward and end back but never lets end pass start, so an
            // all-blank range yields an empty string.
            if (trim)
            {
                while (start < chars.Length && char.IsWhiteSpace(chars[start])) { start++; }
                while (end > start && char.IsWhiteSpace(chars[end - 1])) { end--; }
            }
            if (unquote)
            {//ditch quote
                // At most one quote is removed from each end and inner quotes stay; a lone quote
                // becomes empty, because after start++ the second check fails on start == end.
                if (start < end && chars[start] == '"') { start++; }
                if (start < end && chars[end - 1] == '"') { end--; }
            }
            return new string(chars, start, end - start);
        }

        public static ObjectList Parse(string text)
        {
            // Parse splits on ';'; ParseDelimited takes any delimiter for the value side.
            return ParseDelimited(text, ';');
        }

        public static ObjectList ParseDelimited(string text, char delimiter)
        {
            //separate strings into NAME=VALUE pairs. VALUE may be enclosed in quotes
            //names ending in * or containing *0 are decoded as per RFC 2231
            bool needsDecode = false; int state = 0;
            int start = 0, pos = 0;
            string name = "", value = "";
            bool inQuotes = false;//skip delims if in quotations
            ObjectList result = new ObjectList();
            char[] chars = new char[0];
            if (text != null && text.Length > 0)
            {
                chars = text.ToCharArray();
            }
            for (start = pos = 0; pos < chars.Length; pos++)
            {
                char current = chars[pos];
                switch (state)
                {
                    case StateName:
                        // While reading a name, only ';' resets start, so text before a ';' that
                        // has no '=' is discarded: "a; b=1" gives the single pair b=1.
                        if (current == ';') { start = pos + 1; }//skip
                        if (current == '=')
                        {
                            name = ExtractToken(chars, start, pos, true, false);//but not quotes
                            start = pos + 1; state = StateValue;
                            // One flagged name is enough to send the whole list through
                            // MergeContinuations after the scan.
                            if (name.EndsWith("*", StringComparison.Ordinal) || name.Contains("*0"))
                            { needsDecode = true; }//set decode req'd
                        }
                        break;
                    case StateValue:
                        // The quote toggle hides delimiters inside quoted values: a="x;y"; b=2
                        // gives a=x;y and b=2.
                        if (current == '"') { inQuotes = !inQuotes; }
                        else if (current == delimiter && !inQuotes)
                        {
                            value = ExtractToken(chars, start, pos, true, true);//do quotes
                            result.Add(new NameValuePair(name, value)); start = pos + 1; state = StateName;
                        }
                        break;
                    default: break;
                }
            }
            // After the loop pos equals the text length, so the final unterminated value runs to
            // the end; a trailing name with no '=' never reaches StateValue and is dropped.
            if (state == StateValue)
            {
                value = ExtractToken(chars, start, pos, true, true);
                result.Add(new NameValuePair(name, value));
            }
            if (needsDecode) { result = MergeContinuations(result); }
            return result;
        }

        private static ObjectList MergeContinuations(ObjectList pairs)
        {
            ObjectList output = new ObjectList();//output params
            // remaining is the passed list itself, so parts are removed from the caller's list and
            // it is empty when this returns.
            ObjectList remaining = pairs;
            while (remaining.Count > 0)
            {
                NameValuePair first = (NameValuePair)remaining[0];
                // Names without '*' pass straight through, keeping their order relative to the
                // merged groups.
                if (!first.pairName.Contains("*"))
                { output.Add(first); remaining.RemoveAt(0); }
                else
                {
                    string baseName = GetBaseName(first.pairName);
                    ObjectList parts = new ObjectList();
                    int count = remaining.Count;
                    for (int i = 0; i < count; i++)
                    {
                        string partName = ((NameValuePair)remaining[i]).pairName;
                        // The loop also matches first itself; after each removal i and count step
                        // back so the next element, now at index i, is not skipped.
                        if (baseName.Equals(GetBaseName(partName)))
                        { parts.Add(remaining[i]); remaining.RemoveAt(i); count--; i--; }
                    }
                    // Parts are ordered by the number of their *N suffixes, then by ordinal
                    // comparison of their full names.
                    SortByName(parts);
                    // The merged value goes out under the base name at the position where its
                    // first part appeared.
                    output.Add(new NameValuePair(baseName, DecodeExtendedValue(parts)));
                }
            }
            return output;
        }

        private static string GetBaseName(string name)
        {//split off *0 from param name
            int index = name.IndexOf('*');
            // Only a '*' after the first character splits the name, so "title*1*" becomes "title"
            // while "*x" stays whole.
            if (index > 0) { name = StringUtil.SubstringRange(name, 0, index); }
            return name;
        }

        private static void SortByName(ObjectList parts)
        {//SORT
            for (int i = 0; i < parts.Count - 1; i++)
            {
                for (int j = i + 1; j < parts.Count; j++)
                {
                    string first = ((NameValuePair)parts[i]).GetPairName();
                    string second = ((NameValuePair)parts[j]).GetPairName();
                    int firstIndex = PartIndex(first), secondIndex = PartIndex(second);
                    // Exchange sort: each later element that ranks lower is swapped into slot i.
                    // For "title*1" and "title*0*", the part indexes 1 and 0 put "title*0*" first.
                    if (firstIndex > secondIndex || (firstIndex == secondIndex && string.Compare(first, second, StringComparison.Ordinal) > 0))
                    {
                        object temp = parts[i];
                        parts.SetAt(parts[j], i);
                        parts.SetAt(temp, j);
                    }
                }
            }
        }

        private static int PartIndex(string name)
        {
            int index = 0;
            // Reads the digits right after the first '*': "title*12*" gives 12, "title*" gives 0,
            // and a name without '*' gives 0, because IndexOf returns -1 and the loop starts at k
            // = 0, which fails k > 0.
            for (int k = name.IndexOf('*') + 1; k > 0 && k < name.Length && name[k] >= '0' && name[k] <= '9'; k++)
                index = index * 10 + (name[k] - '0');
            return index;
        }

        private static string DecodeExtendedValue(ObjectList parts)
        {//decode percent-escaped string
            string text = "", encoding = "";
            for (int i = 0; i < parts.Count; i++)
            {
                text += ((NameValuePair)parts[i]).GetPairValue();
            }//accumulate string from parts
            // The joined text may start with charset'language'; "utf-8'en'%41b" gives encoding
            // "utf-8", and the text becomes "%41b".
            int firstQuote = text.IndexOf('\'', 0);
            int secondQuote = text.IndexOf('\'', firstQuote + 1);
            // firstQuote must be above 0, so a value starting with an apostrophe (no charset)
            // keeps its prefix and is decoded as plain text.
            if (firstQuote > 0 && secondQuote > firstQuote)
            {
                encoding = StringUtil.SubstringRange(text, 0, firstQuote);//encoding
                StringUtil.SubstringRange(text, firstQuote + 1, secondQuote);//language tag-N/A
                text = StringUtil.SubstringFrom(text, secondQuote + 1);
            }
            byte[] bytes = StringUtil.ToBytes(text);//value
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.SetEncoding(encoding);
            int index = 0;
            while (index < bytes.Length)
            {
                byte current = bytes[index++];
                // A '%' takes the next two bytes as hex through AuthBuffer.ParseHexByte and skips
                // them, so "%41" appends the single byte 0x41.
                if (current == '%') { current = AuthBuffer.ParseHexByte(bytes, index); index += (2); }
                buffer.Append(current);
            }
            // The collected bytes are turned into a string using the charset given to SetEncoding.
            return buffer.ToDecodedString();//return unicode string
        }


        public static bool ContainsName(ObjectList pairs, string name)
        {
            for (int i = 0; i < pairs.Count; i++)
            {
                // Stops at the first matching pair; duplicates later in the list are not looked
                // at.
                if (((NameValuePair)pairs[i]).MatchesPairName(name))
                {
                    return true;
                }
            }
            return false;
        }

        public static string FindValue(ObjectList pairs, string name)
        {
            for (int i = 0; i < pairs.Count; i++)
            {
                NameValuePair pair = (NameValuePair)pairs[i];
                if (pair.MatchesPairName(name))
                {
                    // Returns the first match; "" also comes back when the name is absent, so
                    // ContainsName is the way to tell a missing pair from an empty value.
                    return pair.GetPairValue();
                }
            }
            return "";
        }

        //CONSTRUCTORS
        private string pairName = "";
        private string pairValue = "";

        public NameValuePair(string name, string value)
        {
            pairName = name;
            pairValue = value;
        }

        //PROPERTIES
        public void SetPairName(string name)
        {
            pairName = name;
        }

        public string GetPairName()
        {
            return pairName;
        }

        public void SetPairValue(string value)
        {
            pairValue = value;
        }

        public string GetPairValue()
        {
            return pairValue;
        }

        //returns true if the Attribute has the passed name
        public bool MatchesPairName(string name)
        {
            return StringUtil.NameEquals(name, pairName);
        }

        public override string ToString()
        {
            // Writes name="value"; the value is placed between the quotes as it stands.
            return pairName + "=\"" + pairValue + "\"";
        }

    }//named-value pair

    /// <summary>
    /// The name, value and kind go to the Credentials base, and the bytes are held in payloadData.
    /// </summary>
    internal class BinaryPayload : Credentials
    {//binary-dedicated attachment object

        //private data
        protected internal byte[] payloadData;

        //CONSTRUCTORS
        public BinaryPayload() : this("", "", "") { }//let them fill in fields

        public BinaryPayload(string name) : this(name, "", "") { }

        public BinaryPayload(string name, string value, string kind) : base(name, value, kind) { }

        /// <summary>
        /// The name is passed to the base as both the name and the value, so GetValue returns the
        /// name until SetValue changes it.
        /// </summary>
        public BinaryPayload(byte[] data, string name, string kind) : base(name, name, kind)
        {
            payloadData = data;
        }


        //PROPERTIES
        public string GetName2() { return GetName(); }

        public void SetName2(string name)
        {
            SetName(name);
        }

        public string GetValue()
        {
            // The value is stored in the base class's domain field, so SetValue and SetDomain
            // change the same data.
            return GetDomain();
        }

        public void SetValue(string value)
        {
            SetDomain(value);
        }

        public byte[] GetData()
        {
            return payloadData;
        }

        // The charset of the text view of the data (HTMLImage.Data); empty: the default charset.
        public string GetEncoding()
        {
            // Returns the same empty string for every instance, whatever data is held.
            return "";
        }

        public void SetData(byte[] data)
        {
            // Bytes for which StringUtil.NeedsConversion is true are replaced by the result of
            // ConvertBytes before being stored through CopyBytes.
            if (StringUtil.NeedsConversion(data)) { data = StringUtil.ConvertBytes(8, data); }
            payloadData = StringUtil.CopyBytes(data);
        }

        public void SetDataRange(byte[] data, int offset, int length)
        {
            // Stores only the given slice of data, with offset and length as StringUtil.CopyRange
            // takes them.
            payloadData = StringUtil.CopyRange(data, offset, length);
        }

        public override object Clone()
        {
            // MemberwiseClone is shallow, so the copy and the original refer to the same
            // payloadData array.
            BinaryPayload copy = (BinaryPayload)this.MemberwiseClone();
            return copy;
        }
    }//MIMEAttachment
}
