/*
 * Base for schema items. It stores the schema namespace and reads the Name attribute. For element
 * versions below 2 it also reads Documentation/Summary and Documentation/LongDescription text when
 * reader.GT finds them, then calls reader.GC with the saved path. Subclasses read their own
 * attributes after this constructor, and StripNamespace turns a qualified name into a local one.
 */
using System;

namespace ipw240P {
	internal abstract class SchemaElement : euQ {
		protected internal int version = 1;
		private string schemaNamespace = "";
		private string name = "";
		private string longDescription = "";
		private string summary = "";

		public SchemaElement(){}
		public SchemaElement(string ns, MIy reader, int elementVersion) {
			schemaNamespace = ns;
			name = reader.HO("Name");

			if (elementVersion < 2) {
				string path = reader.Wo();
				if (reader.GT(path + "/Documentation/Summary")) {
					summary = reader.Wc();
				}
				if (reader.GT(path + "/Documentation/LongDescription")) {
					longDescription = reader.Wc();
				}
				reader.GC(path);
			}

			version = elementVersion;
		}

		public string GetNamespace () { return schemaNamespace; }

		public string GetName () { return name; }

		public string GetLongDescription () { return longDescription; }

		public void SetLongDescription (string text) { longDescription = text; }

		public string GetSummary () { return summary; }

		public void SetSummary (string text) { summary = text; }

		/// <summary>
		/// Strips only when the name starts with the namespace followed by a dot. Namespace 'Model'
		/// turns 'Model.Product' into 'Product' but leaves 'ModelX.Product' unchanged; an empty
		/// namespace or name is returned as is.
		/// </summary>
		protected internal string StripNamespace (string fullName) {
			if (!Myg.XH(fullName) && !Myg.XH(schemaNamespace)
				&& fullName.Length > schemaNamespace.Length && fullName[schemaNamespace.Length] == '.'
				&& fullName.StartsWith(schemaNamespace, System.StringComparison.Ordinal)) {
				fullName = euT.JC(fullName, schemaNamespace.Length + 1);
			}
			return fullName;
		}
	}
}
