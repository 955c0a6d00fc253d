/*
 * Models one association from an entity data model schema, read at construction from the reader's
 * current element and extended later through setters. The schema version decides what is read:
 * earlier versions give a relationship name and two roles, while SchemaVersion3 gives a target
 * type, partner, nullability, containment, an OnDelete action and ReferentialConstraint pairs.
 * Those pairs are read one at a time through a cursor set with SetCurrentIndex.
 */
using System;
using Asn1Support;
using CertificateTools;

namespace CertificateTools {
// Holds information about a single association element
internal class Association : SchemaElement {

	public Association () {
	}

	public Association (string parentName, XmlParser reader, int version) : base(parentName, reader, version) {
		if (version != Association.SchemaVersion3) {
			relationship = reader.GetAttributeValueByName("Relationship");
			fromRole = reader.GetAttributeValueByName("FromRole");
			toRole = reader.GetAttributeValueByName("ToRole");
		} else {
			typeName = reader.GetAttributeValueByName("Type");
			partner = reader.GetAttributeValueByName("Partner");
			// Nullable stays true unless the value is exactly "false", while ContainsTarget needs
			// exactly "true"; both comparisons are case-sensitive.
			nullable = !reader.GetAttributeValueByName("Nullable").Equals("false");
			containsTarget = reader.GetAttributeValueByName("ContainsTarget").Equals("true");
			if(reader.SelectionExists("OnDelete")) {
				string action = reader.GetAttributeValueByName("Action");
				// Action names match case-insensitively; an unknown value falls back to
				// DeleteActionNone.
				if(ODataServiceClient.EqualsIgnoreCase(action, "Cascade")) {
					deleteAction = DeleteActionCascade;
				} else if(ODataServiceClient.EqualsIgnoreCase(action, "SetNull")) {
					deleteAction = DeleteActionSetNull;
				} else if(ODataServiceClient.EqualsIgnoreCase(action, "SetDefault")) {
					deleteAction = DeleteActionSetDefault;
				} else {
					deleteAction = DeleteActionNone;
				}
				// Steps back up with ".." so the constraint lookups below start from the
				// association element, not from OnDelete.
				reader.ValidateXPath("..");
			}

			// Positions are 1-based and post-incremented, so [1], [2], ... are tested until the
			// first missing one; clearing first keeps only this element's pairs.
			int refCount = 1;
			constraints.Clear();
			while (reader.SelectionExists("ReferentialConstraint[" + (refCount++) + "]")) {
				ConstraintPair refConst = new ConstraintPair(reader.GetAttributeValueByName("Property"), reader.GetAttributeValueByName("ReferencedProperty"));
				constraints.Add(refConst);
				reader.ValidateXPath("..");
			}
		}
	}

	public string GetRawRelationship() { return relationship; }
	public string GetFromRole() { return fromRole; }
	public string GetSchemaName() { return schemaName; }
	public void SetSchemaName(string end) { schemaName = end; }
	public string GetTargetName() { return targetName; }
	public void SetTargetName(string role) { targetName = role; }

	public int GetEndOrder() { return endOrder; }
	public void SetEndOrder(int refType) { endOrder = refType; }

	public string GetContainerName() { return containerName; }
	public void SetContainerName(string role) { containerName = role; }

	public int GetDeleteAction() { return deleteAction; }
	public void SetDeleteAction(int del) { deleteAction = del; }

	/// <summary>
	/// Unlike GetRawRelationship, drops the schema namespace: with namespace "Sales",
	/// "Sales.OrderCustomer" becomes "OrderCustomer".
	/// </summary>
	public string GetRelationship() { return StripNamespacePrefix(relationship); }
	public string GetToRole() { return toRole; }

	public string GetReferencedName() { return referencedName; }
	public void SetReferencedName(string end) { referencedName = end; }
	public string GetScopeName() { return scopeName; }
	public void SetScopeName(string role) { scopeName = role; }
	public int GetToMultiplicity() { return toMultiplicity; }
	public void SetToMultiplicity(int refType) { toMultiplicity = refType; }

	public string GetBaseName() { return baseName; }
	public void SetBaseName(string role) { baseName = role; }

	public bool GetContainsTarget() { return containsTarget; }
	public bool IsNullable() { return nullable; }
	public string GetPartner() { return partner; }

	public int GetConstraintCount() { return constraints.Count; }
	public int GetCurrentIndex() { return currentIndex; }
	public void SetCurrentIndex(int i) { currentIndex = i; }
	/// <summary>
	/// Reads the pair under the cursor; a cursor at or past GetConstraintCount gives an empty
	/// string instead of throwing.
	/// </summary>
	public string GetProperty() { return (currentIndex < constraints.Count) ? ((ConstraintPair)(constraints[currentIndex])).GetProperty() : ""; }
	public string GetReferencedProperty() { return (currentIndex < constraints.Count) ? ((ConstraintPair)(constraints[currentIndex])).GetReferencedProperty() : ""; }
	public string GetTypeName() { return typeName; }

	/// <summary>
	/// MemberwiseClone is shallow, so the clone shares one constraints list with the original.
	/// </summary>
	public override Object Clone() {
		return MemberwiseClone();
	}

	private int endOrder = 0;
	/// <summary>
	/// Stays DeleteActionNone unless a SchemaVersion3 OnDelete names a known action or
	/// SetDeleteAction changes it.
	/// </summary>
	private int deleteAction = DeleteActionNone;
	private int toMultiplicity = 0;
	private int currentIndex = 0;
	private bool containsTarget = false;
	private string relationship = "";
	private string fromRole = "";
	private string schemaName = "";
	private string targetName = "";
	private string containerName = "";
	private string toRole = "";
	private string referencedName = "";
	private string scopeName = "";
	private string baseName = "";
	private string typeName = "";
	private string partner = "";
	private ObjectList constraints = new ObjectList();
	private bool nullable = true;
}


// The referential constraint description holds one constraint mapping between a dependent and its principal
internal class ConstraintPair : CloneableBase {
	/// <summary>
	/// dep becomes the dependent's Property and pri the principal's ReferencedProperty, in the
	/// order the Association constructor passes them.
	/// </summary>
	public ConstraintPair (string dep, string pri) {
		property = dep;
		referencedProperty = pri;
	}

	public string GetProperty () {
		return property;
	}

	public string GetReferencedProperty () {
		return referencedProperty;
	}

	public override Object Clone() {
		return MemberwiseClone();
	}

	private string property = "";
	private string referencedProperty = "";
}
}
