/*
 * Exposes an operation ID, an ID string and an untyped object as read-only values. Unlike in the
 * other argument classes here, Charset is a public settable property.
 */
using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   Provides data for the SupercoreIntercept event.
	/// </summary>
	public class ArchivereaderSupercoreInterceptEventArgs : EventArgs {
	
		internal int _opId;
		public int OpId { get { return _opId; } }
		internal string _charset = null;
public string Charset { get { return _charset; } set { _charset = value; } }
		internal string _id = null;
		public string Id { get { return _id; } }
		internal object _obj = null;
		public object Obj { get { return _obj; } }
	
	}
	
}
