/*
 * Event data that exposes an operation id, a string id and an object as read-only values. Charset
 * is the only property that can also be set.
 */
using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	public class ArchivewriterSupercoreInterceptEventArgs : EventArgs {
		internal int _opId = 0;
		internal string _charset = null;
		internal string _id = null;
		internal object _obj = null;
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		public string Charset { get { return _charset; } set { _charset = value; } }
	}
#pragma warning restore 1591
}
