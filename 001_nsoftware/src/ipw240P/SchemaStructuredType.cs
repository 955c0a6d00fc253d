/*
 * Base for types that own Property children. After SchemaElement reads the name, a SchemaProperty
 * is built for each Property[n], n counting from 1 until reader.GT is false, using the same
 * version. reader.GC is then called with the saved path before the derived constructor continues.
 */
using System;

namespace ipw240P {
	internal class SchemaStructuredType : SchemaElement {
		public eaa GetProperties() {
			return properties;
		}

		private eaa properties = new eaa();

		public SchemaStructuredType(string schemaNamespace, MIy reader, int version) : base(schemaNamespace, reader, version) {
			// get Property elements
			string path = reader.Wo();
			int index = 1;
			while (reader.GT(path + "/Property[" + index.ToString() + "]")) {
				properties.Add(new SchemaProperty(GetNamespace(), reader, version));
				index++;
			}
			reader.GC(path);
		}
	}
}
