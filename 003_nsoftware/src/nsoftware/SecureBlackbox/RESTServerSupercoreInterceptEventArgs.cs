/*
 * Carries an integer OpId, a string Id and an untyped object, all read-only. Unlike the sibling
 * classes, Charset here is a public property that can be read and written.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerSupercoreInterceptEventArgs : EventArgs
    {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		public string Charset { get { return _charset; } set { _charset = value; } }
    }
}
