/*
 * Carries an operation number, a string id and an untyped object to a handler. Unlike the other
 * event data classes, its charset is a public read-write property.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientSupercoreInterceptEventArgs : System.EventArgs {

		internal String _charset;
		internal int _opId;
		internal String _id;
		/// <summary>
		/// Typed as object, so a handler must cast it before using it.
		/// </summary>
		internal object _obj;
		public int OpId
		{
			get { return _opId; }
		}
		public String Id
		{
			get { return _id; }
		}
		public object Obj
		{
			get { return _obj; }
		}
		public String Charset
		{
			get { return _charset; }
			set { _charset = value; }
		}
		public SFTPClientSupercoreInterceptEventArgs() {}
	}
}
