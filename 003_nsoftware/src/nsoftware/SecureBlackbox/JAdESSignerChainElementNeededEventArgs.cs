using System;

namespace nsoftware.SecureBlackbox { 

/* ---------------------------------------------
*  EVENT ARGS CLASS - JAdESSignerChainElementNeededEventArgs
* --------------------------------------------- */


//Asks for an external element that could not be found locally.
public class JAdESSignerChainElementNeededEventArgs : EventArgs {

	/// <summary>
	/// These arguments carry only values to read. Unlike the download event, there is no Action
	/// member.
	/// </summary>
	internal string Charset;
	internal int _Kind;
	internal string _CertRDN;
	internal string _CACertRDN;

	/// <summary>The type of the requested element.</summary>
	public int Kind {
		get { return _Kind; }
	}

	/// <summary>The owner of the certificate.</summary>
	public string CertRDN {
		get { return _CertRDN; }
	}

	/// <summary>The issuer of the certificate.</summary>
	public string CACertRDN {
		get { return _CACertRDN; }
	}

	/// <summary>Create a new JAdESSignerChainElementNeededEventArgs object.</summary>
	public JAdESSignerChainElementNeededEventArgs()
	{
	}
}

}
