/*
 * Creates an EdmProperty for Property[1], Property[2] and onward until _9Qg returns false, then
 * passes the path saved at entry back to _s2f.
 */
namespace FtpClient {
	internal class StructuralType : SchemaElement {

		private FtpLogging.ObjectList _properties = new FtpLogging.ObjectList();
		public FtpLogging.ObjectList GetProperties() { return _properties; }

		public StructuralType(string e,  XmlParser o, int @as) : base (e, o, @as) {
			string path = o._5qb();
			for (int index = 1; o._9Qg(path + "/Property[" + index.ToString() + "]"); index++) {
				_properties.Add(new EdmProperty(_t4(), o, @as));
			}
			o._s2f(path);
		}
	}
}
