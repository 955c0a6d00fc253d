using System;

namespace nsoftware.SecureBlackbox { 

/* ---------------------------------------------
*  EVENT ARGS CLASS - JAdESSignerChainElementStoreEventArgs
* --------------------------------------------- */


//Offers embedded certificate validation data being found to be stored for future reference.
public class JAdESSignerChainElementStoreEventArgs : EventArgs {

	internal string Charset;
	internal int _Kind;
	/// <summary>
	/// The body bytes are exposed as the same array, not a copy.
	/// </summary>
	internal byte[] _Body;
	internal string _URI;

	/// <summary>The kind of the element to be cached.</summary>
	public int Kind {
		get { return _Kind; }
	}

	/// <summary>An ASN.1 encoding of the certificate (CRL, OCSP response).</summary>
	public byte[] Body {
		get { return _Body; }
	}

	/// <summary>A suggested URI to open or save validation data under; allows providing real location.</summary>
	public string URI {
		get { return _URI; }
		set { _URI = value; }
	}

	/// <summary>Create a new JAdESSignerChainElementStoreEventArgs object.</summary>
	public JAdESSignerChainElementStoreEventArgs()
	{
	}
}

}
