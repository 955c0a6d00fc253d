using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Arguments passed to SupercoreIntercept.</summary>
	public class PDFVerifierSupercoreInterceptEventArgs : EventArgs
	{
		/// <summary>
		/// The charset is the only member a handler can change; the operation id, invocation id and
		/// object stay read-only.
		/// </summary>
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		///<summary>Indicates operation where interception is initiated.</summary>
		public int OpId
		{
			get { return _opId; }
		}

		///<summary>Internal ID of the invocating point.</summary>
		public string Id
		{
			get { return _id; }
		}

		///<summary>Arbitrary object defined by the component.</summary>
		public object Obj
		{
			get { return _obj; }
		}

		///<summary>The character set to use when returning strings.</summary>
		public string Charset
		{
			// Strings that are returned are expected to use the charset given here, so a handler
			// may set it before it returns any text.
			get { return _charset; }
			set { _charset = value; }
		}
	}
#pragma warning restore
}
