using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for SupercoreIntercept event.</summary> 
	public class SFTPServerSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// The charset field is settable and affects how byte data in Obj is read as text.
		/// </summary>
		internal string _charset;  
		internal Int32 _opId;  
		internal string _id;  
		/// <summary>
		/// Obj may hold either a byte array or a serializable object, so callers must check its
		/// type before using it.
		/// </summary>
		internal object _obj;  


		/// <summary>Operation code.</summary> 
		public Int32 OpId {
			get {return _opId;}
		}

		/// <summary>Stream identifier.</summary> 
		public string Id {
			get {return _id;}
		}

		/// <summary>Data to handle, in byte array or serializable object form.</summary> 
		public object Obj {
			get {return _obj;}
		}

		/// <summary>Character set specification used when inferring text data from byte array data: default is UCS-2.</summary> 
		public string Charset {
			get {return _charset;}
			set {_charset = value;}
		}
	}

}
