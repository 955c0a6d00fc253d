/*
 * Describes a schema element that names an entity type, keeping the EntityType attribute of the
 * reader's current element beside the inherited name.
 */
using Asn1Support;

namespace CertificateTools {

internal class EntityReference : SchemaElement {

	public EntityReference () {
	}

	public EntityReference(string parentName, XmlParser reader, int version) : base(parentName, reader, version) {
		entityType = reader.GetAttributeValueByName("EntityType");
	}

	public string GetEntityType() { return entityType; }

	public override object Clone() {
		return base.MemberwiseClone();
	}

	private string entityType = "";
}
}
