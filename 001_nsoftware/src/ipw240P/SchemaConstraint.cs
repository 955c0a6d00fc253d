/*
 * Holds the Property and ReferencedProperty values of one referential constraint read by
 * SchemaNavigationProperty; there are no setters, and Clone copies member-wise.
 */
using euQ = AeadCipher.CloneableBase;
namespace ipw240P
{
	internal sealed class SchemaConstraint : euQ
	{
		private string property = "";
        private string referencedProperty = "";

		public SchemaConstraint(string propertyName, string referencedName) {
			property = propertyName;
			referencedProperty = referencedName;
		}

		public string GetProperty() {
			return property;
		}

		public string GetReferencedProperty() {
			return referencedProperty;
		}

		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
