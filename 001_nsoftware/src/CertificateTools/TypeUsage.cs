/*
 * Records how a type is used by a schema element: its Type and Nullable attributes, plus every
 * attribute echoed as text.
 */
using Asn1Support;
using System;

namespace CertificateTools {

internal class TypeUsage : SchemaElement {
	public TypeUsage () {
	}

	public string GetAttributeText () {
		return attributeText;
	}

	public bool IsNullable () {
		return nullable;
	}

	public string GetTypeName () {
		return typeName;
	}

	public bool IsUserType () {
		return !typeName.StartsWith("Edm.",StringComparison.Ordinal);
	}

	/// <summary>
	/// For Type="Edm.String" Nullable="false" this gives attributeText Type="Edm.String"
	/// Nullable="false", typeName "Edm.String" and nullable false; only "true" in any case keeps
	/// nullable, and a missing Nullable leaves it true.
	/// </summary>
	public TypeUsage(string parentName, XmlParser reader, int version) : base(parentName, reader, version) {
		int attCount = reader.GetAttributeCount();
		for (int i = 0; i < attCount; i++) {
			string attName = reader.GetAttributeName(i);
			string attValue = reader.GetAttributeValueAt(i);

			attributeText = attributeText + attName + "=\"" + attValue + "\"";
			if(i<attCount-1) { attributeText += " "; }

			if(ODataServiceClient.EqualsIgnoreCase(attName, "Type")) {
				typeName = attValue;
			} else if (ODataServiceClient.EqualsIgnoreCase(attName, "Nullable")) {
				nullable = ODataServiceClient.EqualsIgnoreCase(attValue, "true");
			}
		}
	}

	public override Object Clone() {
		return MemberwiseClone();
	}

	private string attributeText = "";
	private bool nullable = true;
	private string typeName = "";
}
}
