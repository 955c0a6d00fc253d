/*
 * Stores one flattened entry property: its slash path name, text value, null flag, type name,
 * XPath and raw attribute text. GetValueType maps the type name to a node kind that
 * JsonBuilder.Write switches on.
 */
using System;

namespace ipw240P {
	internal sealed class EntryProperty : euQ {
		private string attributes;
		private string name;
		private string value;
		private string xPath;
		private bool isNull;
		private string typeName;

		public EntryProperty() { }
		public EntryProperty(string propertyName, string propertyValue) { SetName(propertyName); SetValue(propertyValue); }
		public EntryProperty(string propertyName, string propertyValue, string propertyType) { SetName(propertyName); SetValue(propertyValue); SetTypeName(propertyType); }

		public string GetAttributes() { return attributes; }
		public void SetAttributes(string text) { attributes = text; }
        public string GetName() { return name; }
        public void SetName(string text) { name = text; }
		public string GetValue() { return value; }
		/// <summary>
		/// SetValue derives isNull from Myg.XH on the text, so a caller that knows the real null
		/// state must call SetNull afterwards.
		/// </summary>
		public void SetValue(string text) { value = text; isNull = Myg.XH(text); }
        public string GetXPath() { return xPath; }
        internal void SetXPath(string text) { this.xPath = text; }
		public bool IsNull() { return isNull; }
		/// <summary>
		/// SetNull(true) also clears the value, so a property marked null reads back as empty.
		/// </summary>
		public void SetNull(bool flag) { isNull = flag; if (flag) value = ""; }
		public string GetTypeName() { return typeName; }
		public void SetTypeName(string text) { this.typeName = text; }

		/// <summary>
		/// Matching is by substring, so Edm.Int16, Edm.Int32 and Edm.Int64 map to ntInt64 along
		/// with Edm.Double and Edm.Float. Edm.Boolean maps to ntBoolean. Anything else, including
		/// Edm.Decimal or no type, is ntString.
		/// </summary>
		public int GetValueType () {
			if (!euT.JD(typeName)) {
				if (typeName.IndexOf("Edm.Double", System.StringComparison.Ordinal) >= 0 ||
					typeName.IndexOf("Edm.Float", System.StringComparison.Ordinal) >= 0 ||
					typeName.IndexOf("Edm.Int", System.StringComparison.Ordinal) >= 0)
					return (int)Odata_PC_NodeType.ntInt64;
				if (typeName.IndexOf("Edm.Boolean", System.StringComparison.Ordinal) >= 0)
					return (int)Odata_PC_NodeType.ntBoolean;
			}
			return (int)Odata_PC_NodeType.ntString;
		}
		public override object Clone() {
			return this.MemberwiseClone();
		}
	}
}
