/*
 * Holds a named string value with an integer start, length and extra text behind plain getters and
 * setters, and copies itself field by field.
 */
using System;

namespace zalveZo {
	internal sealed class Entry : ICloneable {
		private string name;
		private string value;
		private int start;
		private int length;
		private string extra;

		internal long tag = 0;

		/// <summary>
		/// Until a setter runs, the getters return empty strings and zeros rather than null.
		/// </summary>
		public Entry() {
			name = "";
			value = "";
			start = 0;
			length = 0;
			extra = "";
		}

		public string GetName() {
			return name;
		}

		public string GetValue() {
			return value;
		}

		public int GetStart() {
			return start;
		}

		public int GetLength() {
			return length;
		}

		public string GetExtra() {
			return extra;
		}

		public void SetName(string newName) {
			name = newName;
		}

		public void SetValue(string newValue) {
			value = newValue;
		}

		public void SetStart(int newStart) {
			start = newStart;
		}

		public void SetLength(int newLength) {
			length = newLength;
		}

		public void SetExtra(string newExtra) {
			extra = newExtra;
		}

		/// <summary>
		/// Shallow copy of every field, tag included; since strings are immutable, later setter
		/// calls on either object leave the other unchanged.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}
	}
}
