/*
 * Holds a changeable text and integer pair that can be copied through Clone; constructor arguments
 * left out default to empty text and zero.
 */
using Hop = AeadCipher.CloneableBase;
using System;
using nsoftware.async;
namespace pellelor {
	internal sealed class TextNumberEntry : Hop {
		private string text;
		private int number;

		public TextNumberEntry() : this("", 0) {
		}

		public TextNumberEntry(string text) : this(text, 0) {
		}

		public TextNumberEntry(string text, int number) {
			this.text = text;
			this.number = number;
		}


		public string GetText() {
			return this.text;
		}

		public int GetNumber() {
			return number;
		}

		public void SetText(string value) {
			this.text = value;
		}

		public void SetNumber(int value) {
			number = value;
		}

		/// <summary>
		/// A shallow copy is enough here: the fields are an immutable string and an int, so setting
		/// values on the copy leaves the original unchanged.
		/// </summary>
		public override Object Clone() {
			return MemberwiseClone();
		}
	}
}
