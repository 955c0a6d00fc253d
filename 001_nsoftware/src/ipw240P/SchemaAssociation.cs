/*
 * Reads an association. After the base reads name and documentation, reader.GC is called with
 * End[1] and then End[2] under the saved path, and an end is built after each call. reader.GC is
 * then called with the saved path. GetEnd checks the first end before the second and returns null
 * when neither role matches.
 */
using System;

namespace ipw240P {
	internal sealed class SchemaAssociation : SchemaElement {
		private SchemaAssociationEnd firstEnd;
		private SchemaAssociationEnd secondEnd;

		public SchemaAssociation(string schemaNamespace, MIy reader) : base(schemaNamespace, reader, 1) {
			string path = reader.Wo();
			reader.GC(path + "/End[1]");
			firstEnd = new SchemaAssociationEnd(GetNamespace(), reader);
			reader.GC(path + "/End[2]");
			secondEnd = new SchemaAssociationEnd(GetNamespace(), reader);
			reader.GC(path);
		}

		public SchemaAssociationEnd GetEnd(string role) {
			if (Myg.k(role, firstEnd.GetRole())) return firstEnd;
			else if (Myg.k(role, secondEnd.GetRole())) return secondEnd;
			else return null;
		}
	}
}
