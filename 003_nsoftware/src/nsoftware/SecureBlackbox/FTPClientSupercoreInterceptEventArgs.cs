/*
 * Event argument exposing a read-only operation code, id string and object. Unlike the other
 * argument classes here, it makes its charset a public read-write property backed by the internal
 * _charset field.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class FTPClientSupercoreInterceptEventArgs : System.EventArgs
	{
    	internal String _charset;
		
    	internal int _opId;
    	public int OpId { get { return _opId; } }

    	internal String _id;
    	public String Id { get { return _id; } }

    	internal Object _obj;
    	public Object Obj { get { return _obj; } }

		public FTPClientSupercoreInterceptEventArgs() : base () {}

		public String Charset { get { return _charset; } set { _charset = value; } }
	} // class FTPClientSupercoreInterceptEventArgs

} // namespace nsoftware.SecureBlackbox
