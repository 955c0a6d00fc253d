/*
 * Event-argument classes that carry data from a PGP writer component to its event handlers. The
 * component fills the read-only values through internal fields, and handlers read them through
 * getter-only properties. The only public setters are Charset on the supercore intercept class and
 * SignedData, Passphrase, Skip and Cancel. Handlers use these setters to put a reply on the
 * arguments object.
 */
namespace nsoftware.SecureBlackbox {
    
    using System;
    
	using sbx220w;

    public class PgpwriterSupercoreInterceptEventArgs : System.EventArgs {
	/// <summary>
	/// Here Charset is a public get/set property over an internal field, while the other classes
	/// keep Charset as an internal field with no public accessor.
	/// </summary>
	internal string _charset = null;
	internal int _opId;
	internal string _id = null;
	internal Object _obj = null;
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public Object Obj { get { return _obj; } }
		public string Charset { get { return _charset; } set { _charset = value; } }
    }

	public class PgpwriterErrorEventArgs : System.EventArgs {
	internal string Charset = null;
	internal int _ErrorCode = 0;
	internal string _Description = null;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class PgpwriterExternalSignEventArgs : System.EventArgs {
	internal string Charset = null;
	internal string _OperationId = null;
	internal string _HashAlgorithm = null;
	internal string _Pars = null;
	internal string _Data = null;
	internal string _SignedData = null;
		public string OperationId { get { return _OperationId; } }
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		public string Pars { get { return _Pars; } }
		public string Data { get { return _Data; } }
		/// <summary>
		/// SignedData is this class's only writable member: a handler assigns the signature result,
		/// and every other value is an input.
		/// </summary>
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
	}

	public class PgpwriterKeyPassphraseNeededEventArgs : System.EventArgs {
	internal string Charset = null;
	internal string _KeyID = null;
	internal string _UserID = null;
	internal bool _MainKey = false;
	/// <summary>
	/// Passphrase starts null and Skip starts false, so a handler that sets neither leaves both at
	/// these defaults.
	/// </summary>
	internal string _Passphrase = null;
	internal bool _Skip = false;
		public string KeyID { get { return _KeyID; } }
		public string UserID { get { return _UserID; } }
		public bool MainKey { get { return _MainKey; } }
		public string Passphrase { get { return _Passphrase; } set { _Passphrase = value; } }
		public bool Skip { get { return _Skip; } set { _Skip = value; } }
	}

	public class PgpwriterNotificationEventArgs : System.EventArgs {
	internal string Charset = null;
	internal string _EventID = null;
	internal string _EventParam = null;
		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
	}

	public class PgpwriterProgressEventArgs : System.EventArgs {
	internal string Charset = null;
	internal long _Current = 0;
	internal long _Total = 0;
	/// <summary>
	/// Cancel starts false, and Current and Total are long, so values beyond int range fit.
	/// </summary>
	internal bool _Cancel = false;
		public long Current { get { return _Current; } }
		public long Total { get { return _Total; } }
		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
	}

}
