namespace FtpClient {
	internal class AssociationType : SchemaElement {

		private AssociationEnd _firstEnd;
		private AssociationEnd _secondEnd;

		/// <summary>
		/// Each end is read from End[1] and End[2] under the saved path, and the parser is moved
		/// back there so the caller finds it where it started.
		/// </summary>
		public AssociationType(string e, XmlParser o) : base(e, o, 1) {
			string path = o._5qb();
			o._s2f(path + "/End[1]");
			_firstEnd = new AssociationEnd(_t4(), o);
			o._s2f(path + "/End[2]");
			_secondEnd = new AssociationEnd(_t4(), o);
			o._s2f(path);
		}

		public AssociationEnd FindEnd(string e) {
			// Determines which end of an association is being referenced.
			// Good for checking for cardinality, and delete actions.
			if (NullableString._wfb(e, _firstEnd.GetRole())) { return _firstEnd; }
			else if (NullableString._wfb(e, _secondEnd.GetRole())) { return _secondEnd; }
			// A role that matches neither end gives null, so callers must check for it.
			return null;
		}

	}
}
