using System;

namespace nsoftware.SecureBlackbox { 

/* ---------------------------------------------
*  EVENT ARGS CLASS - JAdESSignerChainElementDownloadEventArgs
* --------------------------------------------- */


//Reports an external certificate download.
public class JAdESSignerChainElementDownloadEventArgs : EventArgs {

	/// <summary>
	/// Charset here is an internal field, not a public property as in the intercept event
	/// arguments.
	/// </summary>
	internal string Charset;
	internal int _Kind;
	internal string _CertRDN;
	internal string _CACertRDN;
	internal string _Location;
	internal int _Action;

	/// <summary>The kind of element to download.</summary>
	public int Kind {
		get { return _Kind; }
	}

	/// <summary>The owner of the element's certificate.</summary>
	public string CertRDN {
		get { return _CertRDN; }
	}

	/// <summary>The certificate's issuer.</summary>
	public string CACertRDN {
		get { return _CACertRDN; }
	}

	/// <summary>Contains a location where the element can be downloaded from.</summary>
	public string Location {
		get { return _Location; }
	}

	/// <summary>Select whether the component must download, skip or abort.</summary>
	public int Action {
		get { return _Action; }
		set { _Action = value; }
	}

	/// <summary>Create a new JAdESSignerChainElementDownloadEventArgs object.</summary>
	public JAdESSignerChainElementDownloadEventArgs()
	{
	}
}

}
