using System;

using Core;

namespace nsoftware.SecureBlackbox{
///<summary><p>This event is fired when a URL reference needs to be resolved.</p></summary>
///<remarks><p>This event is fired when a URL reference needs to be resolved.</p></remarks>
public class SOAPQuickSignerResolveReferenceEventArgs : EventArgs {
	internal string Charset;

	///<summary>
	///<p>Index of the reference being fetched.</p>
	///</summary>
	///<remarks>
	///<p>Index of the reference being fetched.</p>
	///</remarks>
	public int ReferenceIndex {
	  // Tells which reference in the signature needs this URI, so a handler can resolve each one
	  // apart.
	  get {
		return _ReferenceIndex;
	  }
	}
	internal int _ReferenceIndex;

	///<summary>
	///<p>URI to be resolved.</p>
	///</summary>
	///<remarks>
	///<p>URI to be resolved.</p>
	///</remarks>
	public string URI {
	  get {
		return _URI;
	  }
	}
	internal string _URI;

}
}
