/*
 * Event data carrying an operation number, an id string and an untyped object, all read-only to
 * handlers; Charset is the one value a handler can change.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthSupercoreInterceptEventArgs : EventArgs 
	{
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		public int OpId
		{
			get { return _opId; }
		}
		public string Id
		{
			get { return _id; }
		}
		public object Obj
		{
			get { return _obj; }
		}
		public string Charset
		{
			get { return _charset; }
			set
			{
				_charset = value;
			}
		}

	}
}
