using System;

using Core;

namespace nsoftware.SecureBlackbox{
///<summary><p>This event is fired for every start tag during XML document formatting.</p></summary>
///<remarks><p>This event is fired for every start tag during XML document formatting.</p></remarks>
public class SOAPQuickSignerFormatElementEventArgs : EventArgs {
	internal string Charset;

	///<summary>
	///<p>Whitespace characters before the start tag.</p>
	///</summary>
	///<remarks>
	///<p>Assign this parameter to whitespace to format XML element.</p>
	///</remarks>
	public string StartTagWhitespace {
	  get {
		return _StartTagWhitespace;
	  }
	  // Handlers write the whitespace to put before the start tag; leaving it unset keeps the
	  // formatter's own choice.
	  set {
		  _StartTagWhitespace = value;
	   }
	}
	internal string _StartTagWhitespace;

	///<summary>
	///<p>Whitespace characters before the end tag.</p>
	///</summary>
	///<remarks>
	///<p>Assign this parameter to whitespace to format XML element.</p>
	///</remarks>
	public string EndTagWhitespace {
	  get {
		return _EndTagWhitespace;
	  }
	  // Works like StartTagWhitespace but applies before the closing tag of the same element.
	  set {
		  _EndTagWhitespace = value;
	   }
	}
	internal string _EndTagWhitespace;

	///<summary>
	///<p>Document's depth level.</p>
	///</summary>
	///<remarks>
	///<p>Contains the depth level of the element.</p>
	///</remarks>
	public int Level {
	  get {
		return _Level;
	  }
	}
	/// <summary>
	/// Depth of the element in the tree, which a handler can use to work out indentation.
	/// </summary>
	internal int _Level;

	///<summary>
	///<p>Path of the element.</p>
	///</summary>
	///<remarks>
	///<p>Contains path of the element including all parent elements.</p>
	///</remarks>
	public string Path {
	  get {
		return _Path;
	  }
	}
	internal string _Path;

	///<summary>
	///<p>Indicates whether element contains other elements.</p>
	///</summary>
	///<remarks>
	///<p>Indicates whether element contains other elements.</p>
	///</remarks>
	public bool HasChildElements {
	  get {
		return _HasChildElements;
	  }
	}
	/// <summary>
	/// Lets a handler tell whether the end tag closes child elements or sits on the same line as
	/// plain content.
	/// </summary>
	internal bool _HasChildElements;

}
}
