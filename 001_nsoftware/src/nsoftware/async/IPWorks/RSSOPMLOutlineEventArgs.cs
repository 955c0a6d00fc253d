using System;
using System.ComponentModel;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data for one outline item. Each common outline attribute has its own property. Level gives
/// the item's depth in the outline, so handlers can rebuild the tree from a run of events.
/// </summary>
public class RSSOPMLOutlineEventArgs : AsyncEventArgs {
internal String Charset;

	internal int _Level;
	internal String _Text;
	internal String _TypeName;
	internal String _Title;
	internal String _URL;
	internal String _XMLURL;
	internal String _HTMLURL;
	internal String _Created;
	internal String _Description;
	/// <summary>
	/// Every attribute without its own property ends up here as one string, so extension attributes
	/// are not lost.
	/// </summary>
	internal String _OtherAttrs;

	public RSSOPMLOutlineEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The level of the current item in the outline.
	/// 
	/// </summary>
	public int Level {
		get { return _Level;}
	}

	/// <summary>
	/// The "text" attribute of the current item.
	/// 
	/// </summary>
	public String Text {
		get { return _Text;}
	}

	/// <summary>
	/// The "type" attribute of the current item.
	/// 
	/// </summary>
	public String TypeName {
		get { return _TypeName;}
	}

	/// <summary>
	/// The "title" attribute of the current item.
	/// 
	/// </summary>
	public String Title {
		get { return _Title;}
	}

	/// <summary>
	/// The "url" attribute of the current item.
	/// 
	/// </summary>
	public String URL {
		get { return _URL;}
	}

	/// <summary>
	/// The "xmlUrl" attribute of the current item.
	/// 
	/// </summary>
	public String XMLURL {
		get { return _XMLURL;}
	}

	/// <summary>
	/// The "htmlUrl" attribute of the current item.
	/// 
	/// </summary>
	public String HTMLURL {
		get { return _HTMLURL;}
	}

	/// <summary>
	/// The "created" attribute of the current item.
	/// 
	/// </summary>
	public String Created {
		get { return _Created;}
	}

	/// <summary>
	/// The "description" attribute of the current item.
	/// 
	/// </summary>
	public String Description {
		get { return _Description;}
	}

	/// <summary>
	/// All of the other attributes of the current outline item. These can be used to retrieve any extensions
	/// that are present.
	/// 
	/// </summary>
	public String OtherAttrs {
		get { return _OtherAttrs;}
	}

}
}
