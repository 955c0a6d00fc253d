/*
 * Entity type built on SchemaStructuredType. After the base collects Property elements, this reads
 * Key/PropertyRef[n] names and NavigationProperty[n] elements, n counting from 1 until reader.GT
 * is false. It then calls reader.GC with the type's path.
 */
using System;

namespace ipw240P {
	internal sealed class SchemaEntityType : SchemaStructuredType {
		public string[] GetKeys () {
			return keys;
		}

		public eaa GetNavigationProperties () {
			return navigationProperties;
		}

		private string[] keys = null;
		private eaa navigationProperties = new eaa();

		public SchemaEntityType(string schemaNamespace, MIy reader, int version) : base(schemaNamespace, reader, version) {
			// get Key node
			string path = reader.Wo();
			int index = 1;
			eaa keyNames = new eaa();
			while (reader.GT(path + "/Key/PropertyRef[" + index.ToString() + "]")) {
				keyNames.Add(reader.HO("Name"));
				index++;
			}
			// keys stays null, not an empty array, when no key reference is found.
			if (keyNames.Count > 0) {
				this.keys = new string[keyNames.Count];
				for (int i = 0; i < keyNames.Count; i++)
					this.keys[i] = (string)keyNames[i];
			}

			index = 1;
			while (reader.GT(path + "/NavigationProperty[" + index.ToString() + "]")) {
				navigationProperties.Add(new SchemaNavigationProperty(GetNamespace(), reader, version));
				index++;
			}

			reader.GC(path);
		}
	}
}
