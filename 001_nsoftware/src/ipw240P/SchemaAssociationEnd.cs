/*
 * Reads one association end: Role, Type, a multiplicity code and an OnDelete code. Multiplicity
 * '1' gives 1, '*' gives 2, and anything else, such as '0..1', gives 0. OnDelete is 1 for Cascade
 * and 0 otherwise. GetEntityType strips the schema namespace from the stored type.
 */
using System;

namespace ipw240P {
	internal sealed class SchemaAssociationEnd : SchemaElement {
		public string GetRole () {
			return role;
		}

		public string GetEntityType () {
			return StripNamespace(entityType);
		}

		public int GetMultiplicity () {
			return multiplicity;
		}

		public int GetOnDelete () {
			return onDelete;
		}

        private string role = "";
        private string entityType = "";
        private int multiplicity = 0;
        private int onDelete = 0;
		// Constructor
		public SchemaAssociationEnd(string schemaNamespace, MIy reader) : base(schemaNamespace, reader, 1) {
			string path = reader.Wo();
			role = reader.HO("Role");
			entityType = reader.HO("Type");
			string multiplicityText = reader.HO("Multiplicity");
			if (Myg.k(multiplicityText, "1")) {
				multiplicity = 1;
			}
			else if (Myg.k(multiplicityText, "*")) {
				multiplicity = 2;
			}
			else {
				multiplicity = 0;
			}

			// OnDelete is read only when reader.GT finds that child. reader.GC with the path saved
			// at entry runs afterwards, before SchemaAssociation reads the next end.
			if (reader.GT(reader.Wo() + "/OnDelete")) {
				string action = reader.HO("Action");
				if (Myg.k(action, "Cascade")) {
					onDelete = 1;
				}
				else {
					onDelete = 0;
				}
			}

			reader.GC(path);
		}
	}
}
