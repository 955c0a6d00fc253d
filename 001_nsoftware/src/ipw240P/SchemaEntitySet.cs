/*
 * Schema entity set: the base reads name and documentation, and the EntityType attribute is kept
 * as given, without StripNamespace.
 */
namespace ipw240P {
	internal sealed class SchemaEntitySet : SchemaElement {
		private string entityType = "";

		public SchemaEntitySet() {}
		public SchemaEntitySet(string schemaNamespace, MIy reader, int version) : base(schemaNamespace, reader, version) { entityType = reader.HO("EntityType"); }
		public string GetEntityType () { return entityType; }
		public override object Clone() {
			return this.MemberwiseClone();		
		}
	}
}
