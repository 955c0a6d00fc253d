using System;

using Core;

namespace nsoftware.SecureBlackbox{
///<summary><p>Contains BlackBox core request parameters.</p></summary>
///<remarks><p>Contains BlackBox core request parameters.</p></remarks>
public class SOAPQuickSignerSupercoreInterceptEventArgs : EventArgs {
	/// <summary>
	/// Internal field behind the public Charset property, so the library can set it without going
	/// through the setter.
	/// </summary>
	internal string _charset;

	///<summary>
	///<p>The operation code.</p>
	///</summary>
	///<remarks>
	///<p>The identifier of the operation to perform.</p>
	///</remarks>
	public int OpId {
	  get {
		return _opId;
	  }
	}
	/// <summary>
	/// Read-only to handlers: the operation code is fixed before the event is raised and only the
	/// library assigns it.
	/// </summary>
	internal int _opId;

	///<summary>
	///<p>The identifier of the request.</p>
	///</summary>
	///<remarks>
	///<p>Contains the identifier of the request.</p>
	///</remarks>
	public string Id {
	  get {
		return _id;
	  }
	}
	internal string _id;

	///<summary>
	///<p>The associated object.</p>
	///</summary>
	///<remarks>
	///<p>An object that is related to the operation. For instance, might provide instance of CAPI key used in current private key operation.</p>
	///</remarks>
	public object Obj {
	  get {
		return _obj;
	  }
	}
	/// <summary>
	/// Holds whatever object the core passes with the operation; handlers must check its runtime
	/// type before casting, since it may be any type or null.
	/// </summary>
	internal object _obj;

	///<summary>
	///<p>Character set that will be used to encode input data.</p>
	///</summary>
	///<remarks>
	///<p>The encoding that will be used to convert the string data supplied via the other event parameters into the BlackBox's internal format.</p>
	///
	///<p>The following encodings are supported:</p>
	///<ul>
	///<li>us-ascii</p></li>
	///<li>iso-8859-1..15</p></li>
	///<li>windows-1251, -1252, -1254</p></li>
	///<li>utf-8, -16</p></li>
	///<li>ucs-2</p></li>
	///</ul>
	///<p>The following types of line breaks are supported:</p><ul><li>CRLF - windows</li><li>CR - traditional Mac</li><li>LF - unix</li></ul>
	///</remarks>
	public string Charset {
	  get {
		return _charset;
	  }
	  // The only writable member here, so a handler can change how its string data is converted
	  // back before the core reads it.
	  set {
		  _charset = value;
	   }
	}

}
}
