/*
 * Abstract base for schema elements read from an XmlParser, holding the name, enclosing namespace,
 * documentation text and schema version, plus shared version and delete-action constants.
 */
using System;
using Asn1Support;
using CertificateTools;

namespace CertificateTools {

internal abstract class SchemaElement : CloneableBase {

	public SchemaElement () {
	}

	public SchemaElement (string parentName, XmlParser reader, int version) {
		parentNamespace = parentName;
		name = reader.GetAttributeValueByName ("Name");
		// Only SchemaVersion1 and SchemaVersion2 (values below 2) read Documentation children; the
		// reader is returned to the element's own path afterwards so subclass constructors read
		// its attributes.
		if(version < 2) {
			string currentPath = reader.GetSelectedValue ();
			if (reader.SetXPath (currentPath + "/Documentation/Summary")) {
				summary = reader.GetNodeName ();
			}
			if (reader.SetXPath (currentPath + "/Documentation/LongDescription")) {
				longDescription = reader.GetNodeName ();
			}
			reader.ValidateXPath (currentPath);
		}
		schemaVersion = version;
	}

	public string GetSchemaNamespace () {
		return parentNamespace;
	}

	public string GetName () {
		return name;
	}

	public void SetName (string name) {
		this.name = name; 
	}

	public string GetLongDescription () {
		return longDescription;
	}

	public void SetLongDescription (string desc) {
		longDescription = desc;
	}

	public string GetSummary () {
		return summary;
	}

	public void SetSummary (string desc) {
		summary = desc;
	}

	protected internal string StripNamespacePrefix (string fullName) {
		// Strips only when a dot directly follows the namespace: with namespace "Sales",
		// "Sales.Order" gives "Order", while "SalesOrder" and "Sales" stay unchanged.
		if (!ODataServiceClient.IsNullOrEmpty(fullName) && !ODataServiceClient.IsNullOrEmpty(parentNamespace)
			&& fullName.Length > parentNamespace.Length && fullName[parentNamespace.Length] == '.'
			&& fullName.StartsWith(parentNamespace,StringComparison.Ordinal)) {
			fullName = StringUtil.Substring(fullName, parentNamespace.Length + 1);
		}
		return fullName;
	}

	public const int ParseErrorCode = 903;

	public const int SchemaVersion1 = 0;
	public const int SchemaVersion2 = 1;
	public const int SchemaVersion3 = 2;

	public const int DeleteActionNone = 0;
	public const int DeleteActionCascade = 1;
	public const int DeleteActionSetNull = 2;
	public const int DeleteActionSetDefault = 3;

	private string parentNamespace = "";
	private string name = "";
	private string longDescription = "";
	private string summary = "";
	
	/// <summary>
	/// Elements built with the parameterless constructor report SchemaVersion2.
	/// </summary>
	protected internal int schemaVersion = SchemaVersion2;
}
}
