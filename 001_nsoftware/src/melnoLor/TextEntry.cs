/*
 * Holds a mutable string and integer pair; the constructors that omit the integer set it to zero.
 */
using System.Security.Permissions;

namespace melnoLor {
	internal sealed class TextEntry : RoY {
		private string text;
		private int number;
		public TextEntry() : this("", 0) { }
		public TextEntry(string text) : this(text, 0) { }
		public TextEntry(string text, int number) {
			this.text = text;
			this.number = number;
		}
		public string GetText() { return this.text; }
		public int GetNumber() { return number; }
		public void SetText(string text) { this.text = text; }
		public void SetNumber(int number) { this.number = number; }
		/// <summary>
		/// The shallow copy shares the original's string instance, but later setter calls on either
		/// object replace only that object's own fields.
		/// </summary>
		public override object Clone() { return this.MemberwiseClone(); }
	}
}
