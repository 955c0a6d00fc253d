/*
 * Reads a navigation property in one of two shapes chosen by version. Version 2 reads Type,
 * Partner, Nullable, ContainsTarget, an optional OnDelete action and any ReferentialConstraint
 * pairs; other versions read only Relationship, FromRole and ToRole. The from/to type, set,
 * multiplicity and description fields are not read here and are filled through setters.
 * Constraints are read one at a time through constraintIndex, a cursor the caller sets before
 * asking for the property pair.
 */
using System;

namespace ipw240P {
	internal sealed class SchemaNavigationProperty : SchemaElement {
		private string relationship = "";
		private string fromRole = "";
		private string fromType = "";
		private string fromSet = "";
		private int fromMultiplicity = 0;
		private string fromDescription = "";
		private int onDelete = 0;
		private string toRole = "";
		private string toType = "";
		private string toSet = "";
		private int toMultiplicity = 0;
		private string toDescription = "";
		private string typeName = "";
		private string partner = "";
		private eaa constraints = new eaa();
		private int constraintIndex = 0;
		private bool nullable = true;
		private bool containsTarget = false;

		public SchemaNavigationProperty() {}
		public string GetFromRole () { return fromRole; }
		public string GetFromType () { return fromType; }
		public void SetFromType (string text) { fromType = text; }
		public string GetFromSet () { return fromSet; }
		public void SetFromSet (string text) { fromSet = text; }
		public int GetFromMultiplicity () { return fromMultiplicity; }
		public void SetFromMultiplicity (int value) { fromMultiplicity = value; }
		public string GetFromDescription () { return fromDescription; }
		public void SetFromDescription (string text) { fromDescription = text; }
		public int GetOnDelete () { return onDelete; }
		public void SetOnDelete (int value) { onDelete = value; }
		/// <summary>
		/// The relationship is stored qualified; this getter strips the schema namespace, while
		/// GetRelationshipFullName returns it unchanged.
		/// </summary>
		public string GetRelationship () { return base.StripNamespace(relationship); }
		public string GetToRole () { return toRole; }
		public string GetToType () { return toType; }
		public void SetToType (string text) { toType = text; }
		public string GetToSet () { return toSet; }
		public void SetToSet (string text) { toSet = text; }
		public int GetToMultiplicity () { return toMultiplicity; }
		public void SetToMultiplicity (int value) { toMultiplicity = value; }
		public string GetToDescription () { return toDescription; }
		public void SetToDescription (string text) { toDescription = text; }
		public bool GetContainsTarget () { return containsTarget; }
		public bool IsNullable () { return nullable; }
		public string GetPartner () { return partner; }
		public int GetConstraintCount () { return constraints.Count; }
		public int GetConstraintIndex () { return constraintIndex; }
		public void SetConstraintIndex (int value) { constraintIndex = value; }

		/// <summary>
		/// Returns empty once the cursor reaches the constraint count, so indices 0 to count-1 are
		/// the ones that yield values.
		/// </summary>
		public string GetConstraintProperty() {
			if (constraintIndex < constraints.Count) {
				SchemaConstraint constraint = (SchemaConstraint)constraints[constraintIndex];
				return constraint.GetProperty();
			}
			return "";
		}

		public string GetConstraintReferencedProperty() {
			if (constraintIndex < constraints.Count) {
				SchemaConstraint constraint = (SchemaConstraint)constraints[constraintIndex];
				return constraint.GetReferencedProperty();
			}
			return "";
		}

		public string GetTypeName() {
			return typeName;
		}
		public SchemaNavigationProperty (string schemaNamespace, MIy reader, int version) : base(schemaNamespace, reader, version) {
			if (version == 2) {
				typeName = reader.HO("Type");
				partner = reader.HO("Partner");
				// Nullable stays true unless the attribute is exactly 'false', so a missing
				// attribute keeps it nullable; ContainsTarget likewise needs exactly 'true'.
				nullable = !(reader.HO("Nullable").Equals("false"));
				containsTarget = reader.HO("ContainsTarget").Equals("true");

				// OnDelete codes are Cascade 1, SetNull 2, SetDefault 3, and 0 for any other
				// action. The GC("..") after a successful HI keeps later HI lookups relative to
				// the navigation property.
				if (reader.HI("OnDelete")) {
					string action = reader.HO("Action");
					if (Myg.k(action, "Cascade")) {
						onDelete = 1;
					} else if (Myg.k(action, "SetNull")) {
						onDelete = 2;
					} else if (Myg.k(action, "SetDefault")) {
						onDelete = 3;
					} else {
						onDelete = 0;
					}
					reader.GC("..");
				}

				constraints.Clear();
				// ReferentialConstraint children are tried with 1-based indices, and i++ inside
				// the condition advances the index on each test until HI fails. constraints is
				// cleared first so it holds only this element's pairs.
				for (int i = 1; reader.HI("ReferentialConstraint[" + i++ + "]"); ) {
					SchemaConstraint constraint = new SchemaConstraint(reader.HO("Property"), reader.HO("ReferencedProperty"));
					constraints.Add(constraint);
					reader.GC("..");
				}
			
			} else {
				// Older versions store only the qualified relationship and the two role names;
				// typeName and partner stay empty.
				relationship = reader.HO("Relationship");
				fromRole = reader.HO("FromRole");
				toRole = reader.HO("ToRole");
			}
		}
		public string GetRelationshipFullName() {
			return relationship;
		}



		/// <summary>
		/// The member-wise clone shares the constraints list with the original.
		/// </summary>
		public override object Clone () {
			return this.MemberwiseClone();
		}

	}
}
