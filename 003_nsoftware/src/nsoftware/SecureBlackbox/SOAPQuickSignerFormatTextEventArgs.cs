using System;

using Core;

namespace nsoftware.SecureBlackbox{
///<summary><p>This event is fired for any text section during XML document formatting.</p></summary>
///<remarks><p>This event is fired for any text section during XML document formatting.</p></remarks>
public class SOAPQuickSignerFormatTextEventArgs : EventArgs {
	internal string Charset;

	///<summary>
	///<p>Text data of the XML section.</p>
	///</summary>
	///<remarks>
	///<p>Assign formatted text returns here to override XML formatting results.</p>
	///</remarks>
	public string Text {
	  get {
		return _Text;
	  }
	  // A handler may replace the text; what it assigns here takes the place of the formatter's
	  // output.
	  set {
		  _Text = value;
	   }
	}
	internal string _Text;

	///<summary>
	///<p>Text's type</p>
	///</summary>
	///<remarks>
	///<p>Contains the type of the text section: 0 - comment, 1 - cdata, 2 - instruction, 3 - doctype.</p>
	///</remarks>
	public int TextType {
	  get {
		return _TextType;
	  }
	}
	/// <summary>
	/// Section kind: 0 comment, 1 CDATA, 2 processing instruction, 3 doctype.
	/// </summary>
	internal int _TextType;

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
	internal int _Level;

	///<summary>
	///<p>Path of the element.</p>
	///</summary>
	///<remarks>
	///<p>Contains path of the element.</p>
	///</remarks>
	public string Path {
	  get {
		return _Path;
	  }
	}
	internal string _Path;

}
}
