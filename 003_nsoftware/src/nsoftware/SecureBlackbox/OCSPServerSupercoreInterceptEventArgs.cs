/*
 * Event data carrying an operation id, an identifier string and an object. Handlers can only read
 * these three, which are filled through internal fields; Charset is the only value a handler can
 * set.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class OCSPServerSupercoreInterceptEventArgs : EventArgs
	{
		internal string _charset;

		internal int _opId;

		internal string _id;

		internal object _obj;

		public int OpId
		{
			get
			{
				return _opId;
			}
		}

		public string Id
		{
			get
			{
				return _id;
			}
		}

		public object Obj
		{
			get
			{
				return _obj;
			}
		}

		public string Charset
		{
			get
			{
				return _charset;
			}
			set
			{
				_charset = value;
			}
		}
	}
}
