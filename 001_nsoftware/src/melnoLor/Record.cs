/*
 * Holds a record's name, value, data, code, flags and an internal tag behind plain getters and
 * setters, and can make a shallow copy of itself.
 */
using System;

namespace melnoLor {
	#region Record Classes

	internal sealed class Record : ICloneable {
		private string name;
		private string value;
		private int code;
		private int flags;
		private string data;
		/// <summary>
		/// Has no accessors, so it is read and written directly.
		/// </summary>
		internal long tag = 0;

		/// <summary>
		/// Strings start empty rather than null, but the setters do not check, so a later null is
		/// stored as given.
		/// </summary>
		public Record() {
			name = "";
			value = "";
			code = 0;
			flags = 0;
			data = "";
		}
		public string GetName() {
	  		return name;
		}

		public string GetValue() {
			return value;
		}

		public int GetCode() {
			return code;
		}

		public int GetFlags() {
			return flags;
		}

		public string GetData() {
			return data;
		}

		public void SetName(string b) {
			name = b;
		}

		public void SetValue(string b) {
			value = b;
		}

		public void SetCode(int b) {
			code = b;
		}

		public void SetFlags(int b) {
			flags = b;
		}

		public void SetData(string b) {
			data = b;
		}

		/// <summary>
		/// MemberwiseClone copies every field, tag included.
		/// </summary>
		public object Clone() {
			return this.MemberwiseClone();
		}
	}

	#endregion
}
