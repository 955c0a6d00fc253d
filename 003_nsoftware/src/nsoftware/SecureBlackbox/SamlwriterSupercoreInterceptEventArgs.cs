/*
 * Event data that exposes an operation id, an identifier and an arbitrary object, all read-only to
 * handlers.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class SamlwriterSupercoreInterceptEventArgs : System.EventArgs
	{
		internal int _opId;
		public int OpId { get { return _opId; } }
		internal String _charset = null;
		/// <summary>
		/// This is the only member a handler can write, so the charset can be changed from inside
		/// the handler.
		/// </summary>
		public String Charset { get { return _charset; } set { _charset = value; } }
		internal String _id = null;
		public String Id { get { return _id; } }
		internal Object _obj = null;
		public Object Obj { get { return _obj; } }
	}
}
