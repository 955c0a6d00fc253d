/*
 * Event data holding one field name and its value, both read-only.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPHeaderEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Field;
		internal string _Value;

		public string Field { get { return _Field; } }
		public string Value { get { return _Value; } }
	}
}
