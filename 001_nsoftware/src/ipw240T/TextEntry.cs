/*
 * Holds a mutable text string paired with an integer code; constructors default a missing text to
 * an empty string and a missing code to zero.
 */
using IEU = AeadCipher.CloneableBase;
using System;

namespace ipw240T {
    internal sealed class TextEntry : IEU {
        private string text;
        private int code;
        public TextEntry() : this("", 0) {
        }

        public TextEntry (string text) : this (text, 0) {
        }
        public TextEntry (string text, int code) {
            this.text = text;
            this.code = code;
        }
        public string GetText() { return this.text; }
        public int GetCode() { return code; }
        public void SetText (string text) { this.text = text; }

        public void SetCode (int code) { this.code = code; }
        /// <summary>
        /// A shallow memberwise copy is enough here, since the string is immutable and the int is a
        /// value.
        /// </summary>
        public override Object Clone() {
            return this.MemberwiseClone();
        }
    }	
}
