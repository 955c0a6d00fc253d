/*
 * Adds key names and navigation properties to what the base type reads. Each is read by probing
 * indexed paths under the saved path, starting at 1, until _9Qg first returns false.
 */
namespace FtpClient {
	internal class EntityType : StructuralType {

		private string[] _keyNames;
		private FtpLogging.ObjectList _navigationProperties = new FtpLogging.ObjectList();

		public EntityType(string e, XmlParser o, int @as) : base(e, o, @as) {
			string path = o._5qb();
			int index = 1;
			FtpLogging.ObjectList keys = new FtpLogging.ObjectList();
			while (o._9Qg(path + "/Key/PropertyRef[" + index.ToString() + "]")) {
				keys.Add(o._AxC("Name"));
				index++;
			}
			// With no PropertyRef entries, _keyNames stays null, so GetKeyNames returns null
			// rather than an empty array.
			if (keys.Count > 0) {
				_keyNames = new string[keys.Count];
				for (int i = 0; i < keys.Count; i++)
					_keyNames[i] = (string)keys[i];
			}
			index = 1;
			while (o._9Qg(path + "/NavigationProperty[" + index.ToString() + "]")) {
				_navigationProperties.Add(new NavigationProperty(_t4(), o, @as));
				index++;
			}

			o._s2f(path);
		}

		public string[] GetKeyNames() { return _keyNames; }
		public FtpLogging.ObjectList GetNavigationProperties() { return _navigationProperties; }
	}
}
