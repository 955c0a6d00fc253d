/*
 * Reads a property element by going through all its attributes. Each one is added to a
 * space-separated name="value" string, Type is kept as typeName, and Nullable sets nullable to
 * whether the value matches 'true' by Myg.k. Without a Nullable attribute the property stays
 * nullable, and IsCustomType counts any type not starting with 'Edm.', including empty, as custom.
 */
using System;

namespace ipw240P {
	internal sealed class SchemaProperty : SchemaElement {
		private string attributes = "";
		private bool nullable = true;
		private string typeName = "";

		public SchemaProperty() {}
		public string GetAttributes () { return attributes; }
		public bool IsNullable () { return nullable; }
		public string GetTypeName () { return typeName; }
		public bool IsCustomType () { return !typeName.StartsWith("Edm.", System.StringComparison.Ordinal); }
		public SchemaProperty (string schemaNamespace, MIy reader, int version) : base(schemaNamespace, reader, version) {
			for (int count = reader.Ls(), i = 0; i < count; i++) {
                string attributeName = reader.HW(i);
                string attributeValue = reader.HS(i);
                attributes += attributeName + "=\"" + attributeValue + "\"";
				if (i < count - 1) attributes += " ";
				if (Myg.k(attributeName, "Type")) { 
					typeName = attributeValue;
				} else if (Myg.k(attributeName, "Nullable")) { 
					nullable = Myg.k(attributeValue, "true");
				}
			}
		}

		public override object Clone()
		{
			return this.MemberwiseClone();
		}

	}
}
