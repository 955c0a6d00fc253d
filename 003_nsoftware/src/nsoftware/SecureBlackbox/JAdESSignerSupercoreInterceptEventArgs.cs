using System;

namespace nsoftware.SecureBlackbox { 

/* ---------------------------------------------
*  EVENT ARGS CLASS - JAdESSignerSupercoreInterceptEventArgs
* --------------------------------------------- */


//Supercore intercept event.
public class JAdESSignerSupercoreInterceptEventArgs : EventArgs {

	/// <summary>
	/// The event is raised with these fields already filled in. Only Charset can be changed by the
	/// handler.
	/// </summary>
	internal string _charset;
	internal int _opId;
	internal string _id;
	internal object _obj;

	/// <summary>Operation ID.</summary>
	public int OpId {
		get { return _opId; }
	}

	/// <summary>Element/attribute ID.</summary>
	public string Id {
		get { return _id; }
	}

	/// <summary>Underlying object.</summary>
	public object Obj {
		get { return _obj; }
	}

	/// <summary>Selects the string encoding used for textual parameters.</summary>
	public string Charset {
		get { return _charset; }
		set { _charset = value; }
	}

	/// <summary>Create a new JAdESSignerSupercoreInterceptEventArgs object.</summary>
	public JAdESSignerSupercoreInterceptEventArgs()
	{
	}
}

}
