/*
 * Reads one association end from the parser: the Role and Type strings plus a multiplicity code
 * and a delete-behavior code, which the getters return.
 */
using System;

namespace FtpClient {
	// class that represents the end role of an association.
	internal class AssociationEnd : SchemaElement {

		private string _role = "";
		private string _typeName = "";
		private int _multiplicity;
		private int _deleteBehavior;

		public AssociationEnd(string e, XmlParser o)
			: base(e, o, 1) {
			string path = o._5qb();
			_role = o._AxC("Role");
			_typeName = o._AxC("Type");
			string multiplicity = o._AxC("Multiplicity");
			// Multiplicity "1" gives 1, "*" gives 2, and any other value gives 0.
			if (NullableString._wfb(multiplicity, "1"))
				_multiplicity = 1;
			else if (NullableString._wfb(multiplicity, "*"))
				_multiplicity = 2;
			else
				_multiplicity = 0;
			// Without an OnDelete entry, the delete code stays at its default of 0, the same as
			// any non-Cascade action.
			if (o._9Qg(o._5qb() + "/OnDelete")) {
				if (NullableString._wfb(o._AxC("Action"), "Cascade"))
					_deleteBehavior = 1;
				else
					_deleteBehavior = 0;
			}
			o._s2f(path);
		}

		public string GetRole() { return _role; }
		public string GetTypeName() { return _MRC(_typeName); }	// use short name
		public int GetMultiplicity() { return _multiplicity; }
		public int GetDeleteBehavior() { return _deleteBehavior; }

	}
}
