using System;
using System.Text;

namespace Asn1Support {
    /// <summary>
    /// The TextBuffer allows for the creation and manipulation of strings.
    /// </summary>
    internal class TextBuffer {
        /// <summary>
        /// All mutators change this buffer in place and return this, so calls can be chained.
        /// </summary>
        System.Text.StringBuilder sb;

        /// <summary>
        /// Gets or sets the length of the string.
        /// </summary>
        public int Length {
            get {
                return sb.Length;
            }
            // A larger value pads with '\0' characters, and a smaller one truncates.
            set {
                sb.Length = value;
            }
        }

        /// <summary>
        /// This indexer is read-only. Use SetCharAt to change a character.
        /// </summary>
        public char this[int index]	
        {
            get {
                return sb[index];		
            }
        }

        internal TextBuffer(byte[] arrVal): this() {
            // Bytes are decoded through the same path as AppendByteRange. A null array throws.
            AppendBytes(arrVal);
        }

        internal TextBuffer(string strBuilder): this() {
            AppendString(strBuilder);
        }

        /// <summary>
        /// Initializes a new instance of the TextBuffer class.
        /// </summary>
        internal TextBuffer() {
            sb = new System.Text.StringBuilder();
        }

        /// <summary>
        /// Initializes a new instance of the TextBuffer class.
        /// </summary>
        /// <param name="intCapacity">The starting capacity of the string buffer.</param>
        internal TextBuffer(int intCapacity) {
            sb = new System.Text.StringBuilder(intCapacity);
        }

        /// <summary>
        /// Sets the length of the string buffer.  This can be used
        /// to expand or truncate the string.
        /// </summary>
        /// <param name="intVal">The new length of the string.</param>
        internal void SetLength(int intVal) {
            this.Length = intVal;
        }

        /// <summary>
        /// Appends the decimal value of the given byte to the string buffer.
        /// </summary>
        /// <param name="intVal">A byte whose value is appended to the end of the string buffer.</param>
        /// <returns>The TextBuffer modified by appending the given value.</returns>
        public virtual TextBuffer AppendByte(byte intVal) {
            // StringBuilder.Append(byte) writes decimal digits, so 65 appends "65", not 'A'.
            sb.Append(intVal);
            return this;
        }
        
        /// <summary>
        /// Appends the object to the string buffer.
        /// </summary>
        /// <param name="objVal">An object to append on the end of the string buffer.</param>
        /// <returns>The TextBuffer modified by appending the given object's string version.</returns>
        public virtual TextBuffer AppendObject(object objVal) {
            // A null objVal throws NullReferenceException.
            return this.AppendString(objVal.ToString());
        }

        /// <summary>
        /// Appends the given string to the string buffer.
        /// </summary>
        /// <param name="sb">A string buffer to append at the end of the string buffer.</param>
        /// <returns>The TextBuffer modified by appending the given string.</returns>
        public virtual TextBuffer AppendBuffer(TextBuffer sb) {
            // ToText takes a snapshot first, so a buffer can safely be appended to itself.
            return this.AppendString(sb.ToText());
        }

        /// <summary>
        /// Appends the given character array to the string buffer.
        /// </summary>
        /// <param name="arrVal">A character array to append at the end of the string buffer.</param>
        /// <returns>The TextBuffer modified by appending the characters in the given array.</returns>
        public virtual TextBuffer AppendBytes(byte[] arrVal) {
            return this.AppendByteRange(arrVal, 0, arrVal.Length);
        }

        /// <summary>
        /// Appends a subrange of the specified array at the end of the string buffer.
        /// </summary>
        /// <param name="arrVal">A character array to append at the end of the string buffer.</param>
        /// <param name="startIndex">The starting position within the character array to start appending.</param>
        /// <param name="count">The number of characters to include.</param>
        /// <returns>The TextBuffer modified by appending the characters in the given subrange of the specified array.</returns>
        public virtual TextBuffer AppendByteRange(byte[] arrVal, int startIndex, int count) {
            // startIndex and count index bytes, not characters. The number of characters appended
            // depends on the decoding.
            sb.Append(CertificateTools.StringUtil._dmC().GetChars(arrVal, startIndex, count));
            return this;
        }

        /// <summary>
        /// Appends the string/string buffer to the string buffer.
        /// </summary>
        /// <param name="strVal">A string/string buffer to append to the end of the string.</param>
        /// <returns>The TextBuffer modified by appending the given string.</returns>
        public virtual TextBuffer AppendString(string strVal) {
            sb.Append(strVal);
            return this;
        }

        /// <summary>
        /// Appends the char to the string buffer.
        /// </summary>
        /// <param name="chrVal">A char to append to the end of the string buffer.</param>
        /// <returns>The TextBuffer modified by appending the given char.</returns>
        public virtual TextBuffer AppendChar(char chrVal) {
            sb.Append(chrVal);
            return this;
        }

        /// <summary>
        /// Appends the given character range to the string buffer.
        /// </summary>
        /// <param name="arrVal">A character array to append to the end of the string buffer.</param>
        /// <param name="startIndex">The starting position of the subarray to add to the buffer.</param>
        /// <param name="count">The length of the subarray to add to the buffer.</param>
        /// <returns>The TextBuffer modified by appending the given character range.</returns>
        public virtual TextBuffer AppendCharRange(char[] arrVal, int startIndex, int count) {
            sb.Append(arrVal, startIndex, count);
            return this;
        }

        /// <summary>
        /// Removes the characters in a substring of this instance.
        /// </summary>
        /// <param name="startIndex">The zero-based position in this instance where removal begins.</param>
        /// <param name="endIndex">The ending index.</param>
        /// <returns>The modified string.</returns>
        public virtual TextBuffer RemoveRange(int startIndex, int endIndex) {
            // The second argument is an exclusive end index, not a length. RemoveRange(2, 5)
            // removes the characters at 2, 3 and 4.
            sb.Remove(startIndex, endIndex - startIndex);
            return this;
        }

        /// <summary>
        /// Gets the character at the specified character position in this instance.
        /// </summary>
        /// <param name="index">The zero-based index of the character to retrieve.</param>
        /// <returns>The Unicode character at position index in this instance.</returns>
        public char CharAt(int index) {
            return sb[index];
        }

        /// <summary>
        /// Sets the character at the specified character position.
        /// </summary>
        /// <param name="index">The zero-based index of the character to set.</param>
        /// <param name="chrVal">The character to set.</param>
        public void SetCharAt(int index, char chrVal) {
            sb[index] = chrVal;
        }

        /// <summary>
        /// Converts the string to a byte array.
        /// </summary>
        /// <returns>The byte array.</returns>
        public virtual byte[] ToBytes() {
            // Encoding works on a string snapshot, so later edits do not affect the returned
            // bytes.
            return CertificateTools.StringUtil._txA(this.ToText());
        }

        /// <summary>
        /// Retrieves the string data for this instance.
        /// </summary>
        /// <returns>The string data for this instance.</returns>
        public string ToText() {
            return sb.ToString();
        }

        /// <summary>
        /// Converts a substring of this instance to a String.
        /// </summary>
        /// <param name="startIndex">The starting index.</param>
        /// <param name="endIndex">The range length.</param>
        /// <returns>A new string.</returns>
        public string Substring(int startIndex, int endIndex) {
            // Unlike RemoveRange and ReplaceRange, the second argument here is a length.
            // Substring(2, 5) returns 5 characters starting at 2.
            return sb.ToString(startIndex, endIndex);
        }

        /// <summary>
        /// Reports the zero-based index of the first occurrence of a specific Unicode character or string within this instance.
        /// </summary>
        /// <param name="value">The string where the characters begin to be compared.</param>
        /// <returns>The zero-based index position of value from the start of the string. If value occurs multiple times, the index of the first occurrence is returned. Returns -1 if value is not found.</returns>
        public int IndexOf3(string value) {
            // Each search copies the whole buffer to a string. Matching is ordinal, with no
            // culture rules.
            return this.sb.ToString().IndexOf(value, StringComparison.Ordinal);
        }

        /// <summary>
        /// Reports the zero-based index of the first occurrence of the specified string within this instance.
        /// </summary>
        /// <param name="value">The string where the characters begin to be compared.</param>
        /// <param name="startIndex">
        /// The zero-based index position of the starting character.
        /// </param>
        /// <returns>The zero-based index position of value from the start of the string. If value occurs multiple times, the index of the first occurrence is returned. Returns -1 if value is not found.</returns>
        public int IndexOfFrom(string value, int startIndex) {
            // A startIndex greater than Length throws ArgumentOutOfRangeException.
            return sb.ToString().IndexOf(value, startIndex, StringComparison.Ordinal);
        }

        /// <summary>
        /// Replaces the characters between the given indices with the given string.
        /// </summary>
        /// <param name="startIndex">The starting index.</param>
        /// <param name="endIndex">The ending index.</param>
        /// <param name="str">The replacement string.</param>
        public TextBuffer ReplaceRange(int startIndex, int endIndex, string str) {
            // An invalid or empty range leaves the buffer unchanged, so nothing is inserted.
            // ReplaceRange(3, 3, "x") does nothing.
            if (startIndex >= 0 && startIndex < endIndex && endIndex <= sb.Length) {
                sb.Remove(startIndex, endIndex - startIndex);
                sb.Insert(startIndex, str);
            }
            return this;
        }
        /// <summary>
        /// Inserts the specified string into this instance at the specified character position.
        /// </summary>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The string to be inserted.</param>
        /// <returns>This instance, with value inserted at position index.</returns>
        public TextBuffer InsertString(int index, string value) {
            if (value == null) {
                // A null value inserts the four characters "null" rather than nothing.
                sb.Insert(index, "null");
                return this;
            }
            sb.Insert(index, value);
            return this;
        }


        /// <summary>
        /// Inserts an array of Unicode characters into this instance at a specified character position
        /// </summary>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The array of characters.</param>
        /// <returns>This instance, with value inserted at position index.</returns>
        public TextBuffer InsertChars(int index, params char[] value) {
            // Because of params, characters can be passed one by one, as in InsertChars(0, 'a',
            // 'b').
            sb.Insert(index, value);
            return this;
        }
    }
}
