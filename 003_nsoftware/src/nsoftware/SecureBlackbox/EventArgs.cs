using System;

namespace nsoftware.SecureBlackbox
{
  #region OfficeVerifierSupercoreInterceptEventArgs

  ///<summary>
  /// Contains information about a Supercore operation event.
  ///</summary>
  public class OfficeVerifierSupercoreInterceptEventArgs : EventArgs
  {
    /// <summary>
    /// The only writable field besides Charset; the other fields are read-only to handlers.
    /// </summary>
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;

    ///<summary>
    /// Contains an identifier of the event.
    ///</summary>
    public int OpId
    {
      get { return _opId; }
    }

    ///<summary>
    /// Contains a string identifier of the subresource (LRW) that participates in the intercepted operation.
    ///</summary>
    public string Id
    {
      get { return _id; }
    }

    ///<summary>
    /// Contains the data stream object that is subject to interception.
    ///</summary>
    public object Obj
    {
      get { return _obj; }
    }

    ///<summary>
    /// The codepage in which all string values are sent to the component.
    ///</summary>
    public string Charset
    {
      get { return _charset; }
      // Handlers may change the charset, and the component reads it back after the handler
      // returns.
      set { _charset = value; }
    }
  }

  #endregion // OfficeVerifierSupercoreInterceptEventArgs

    #region OfficeVerifierChainElementDownloadEventArgs

  ///<summary>
  /// Contains information about the chain element being downloaded.
  ///</summary>
  public class OfficeVerifierChainElementDownloadEventArgs : System.EventArgs
  {
    internal string Charset;
		internal int _Kind;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal string _Location;
		/// <summary>
		/// Action is the one value a handler can set here; it is a plain int, so nothing on this
		/// type checks its range.
		/// </summary>
		internal int _Action;

    ///<summary>
    /// The downloaded element type.
    ///</summary>
	  public int Kind
	  {
		  get { return _Kind; }
	  }

    ///<summary>
    /// The subject of the certificate for which the chain is being built.
    ///</summary>
	  public string CertRDN
	  {
		  get { return _CertRDN; }
	  }

    ///<summary>
    /// The subject of the certificate being downloaded.
    ///</summary>
    public string CACertRDN
    {
		  get { return _CACertRDN; }
	  }

    ///<summary>
    /// The reference to downloadable resource (URI, path, etc.)
    ///</summary>
	  public string Location
	  {
		  get { return _Location; }
	  }

    ///<summary>
    /// What to do if the requested chain element is not found in the backlist.
    ///</summary>
	  public int Action
	  {
		  get { return _Action; }
		  set { _Action = value; }
	  }
  }

  #endregion // OfficeVerifierChainElementDownloadEventArgs

    #region OfficeVerifierChainElementNeededEventArgs

  ///<summary>
  /// Provides information about the chain element being requested.
  ///</summary>
  public class OfficeVerifierChainElementNeededEventArgs : System.EventArgs
  {
    internal string Charset;
	  internal int _Kind;
	  internal string _CertRDN;
	  internal string _CACertRDN;

    ///<summary>
    /// The type of the chain element being requested.
    ///</summary>
	  public int Kind
	  {
		  get { return _Kind; }
	  }

    ///<summary>
    /// The subject of the certificate for which chain element is requested.
    ///</summary>
	  public string CertRDN
	  {
		  get { return _CertRDN; }
	  }

    ///<summary>
    /// Subject of the certificate being requested.
    ///</summary>
    public string CACertRDN
    {
		  get { return _CACertRDN; }
	  }
  }

  #endregion // OfficeVerifierChainElementNeededEventArgs

    #region OfficeVerifierChainElementStoreEventArgs

  ///<summary>
  /// Provides information about the chain element that is about to be cached.
  ///</summary>
  public class OfficeVerifierChainElementStoreEventArgs : System.EventArgs
  {
		internal string Charset;
		internal int _Kind;
		internal byte[] _Body;
		internal string _URI;

    ///<summary>
    /// The type of the chain element.
    ///</summary>
		public int Kind
		{
			get { return _Kind; }
		}

    ///<summary>
    /// The chain element.
    ///</summary>
		public byte[] Body
		{
			get { return _Body; }
		}

    ///<summary>
    /// The URI of the chain element.
    ///</summary>
		public string URI
		{
			get { return _URI; }
			// A handler may replace the URI, and the component reads the new value back after the
			// handler returns.
			set { _URI = value; }
		}
  }

  #endregion // OfficeVerifierChainElementStoreEventArgs

    #region OfficeVerifierChainValidatedEventArgs

  ///<summary>
  /// Contains information about the signature or timestamp after validation.
  ///</summary>
  public class OfficeVerifierChainValidatedEventArgs : System.EventArgs
  {
        internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
        internal string _SubjectRDN;
		internal int _ValidationResult;
        internal int _ValidationDetails;
        /// <summary>
        /// Setting Cancel asks the component to stop validating after this event.
        /// </summary>
        internal bool _Cancel;

    
    ///<summary>
    /// The zero-based index of the signer.
    ///</summary>
		public int Index
		{
			get { return _Index; }
		}

    ///<summary>
    /// The kind of entity.
    ///</summary>
        public string EntityLabel
        {
			get { return _EntityLabel; }
		}

    ///<summary>
    /// Subject of the leaf certificate.
    ///</summary>
        public string SubjectRDN
        {
			get { return _SubjectRDN; }
		}

    ///<summary>
    /// Validation result.
    ///</summary>
		public int ValidationResult
		{
			get { return _ValidationResult; }
		}


    ///<summary>
    /// Additional validation result details.
    ///</summary>
		public int ValidationDetails
		{
			get { return _ValidationDetails; }
		}

    
    ///<summary>
    /// Set to true to stop the validation process.
    ///</summary>
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
  }

  #endregion // OfficeVerifierChainValidatedEventArgs

    #region OfficeVerifierChainValidationProgressEventArgs

  ///<summary>
  /// Provides the caller with the progress of chain validation and lets him take certain actions.
  ///</summary>
  public class OfficeVerifierChainValidationProgressEventArgs : System.EventArgs
  {
    internal string Charset;
    internal string _EventKind;
    internal string _CertRDN;
    internal string _CACertRDN;
    /// <summary>
    /// Writable so the handler can steer the chain validation; any int is accepted on this type.
    /// </summary>
    internal int _Action;

    ///<summary>
    /// The event kind.
    ///</summary>
    public string EventKind
    {
      get { return _EventKind; }
    }

    ///<summary>
    /// The subject of the target certificate.
    ///</summary>
    public string CertRDN
    {
      get { return _CertRDN; }
    }

		///<summary>
		/// The subject of the certificate that is being validated or obtained.
		///</summary>
		public string CACertRDN 
		{
			get { return _CACertRDN; }
		}

    ///<summary>
    /// Specifies what to do next with the process.
    ///</summary>
    public int Action
    {
      get { return _Action; }
      set { _Action = value; }
    }
  }

  #endregion // OfficeVerifierChainValidationProgressEventArgs

    #region OfficeVerifierDocumentLoadedEventArgs

  ///<summary>
  /// Contains information about the loaded document.
  ///</summary>
  public class OfficeVerifierDocumentLoadedEventArgs : System.EventArgs
  {
    internal string Charset;
    /// <summary>
    /// Setting Cancel here stops signature processing after the document has loaded.
    /// </summary>
    internal bool _Cancel;
        
    ///<summary>
    /// Set to true to stop signature processing.
    ///</summary>
    public bool Cancel
    {
      get { return _Cancel; }
      set { _Cancel = value; }
	  }
  }
  #endregion // OfficeVerifierDocumentLoadedEventArgs

    #region OfficeVerifierErrorEventArgs

  ///<summary>
  /// Contains error information.
  ///</summary>
  public class OfficeVerifierErrorEventArgs : System.EventArgs
  {
      internal string Charset;
      internal int _ErrorCode;
      internal string _Description;

      
    ///<summary>
    /// The code of the error.
    ///</summary>
    public int ErrorCode
    {
		  get { return _ErrorCode; }
	  }

    ///<summary>
    /// The textual description of the error.
    ///</summary>
    public string Description
    {
		  get { return _Description; }
	  }
  }

  #endregion // OfficeVerifierErrorEventArgs

    #region OfficeVerifierNotificationEventArgs

  ///<summary>
  /// Provides information about various events occurred in the component.
  ///</summary>
  public class OfficeVerifierNotificationEventArgs : System.EventArgs
  {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

    ///<summary>
    /// The identifier of the event.
    ///</summary>
		public string EventID
		{
			get { return _EventID; }
		}

    ///<summary>
    /// The event parameters.
    ///</summary>
		public string EventParam
		{
			get { return _EventParam; }
		}
  }

  #endregion // OfficeVerifierNotificationEventArgs

    #region OfficeVerifierSignatureFoundEventArgs

  ///<summary>
  /// Contains information about a signature.
  ///</summary>
  public class OfficeVerifierSignatureFoundEventArgs : System.EventArgs
  {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		/// <summary>
		/// SerialNumber and SubjectKeyID are handed out as the stored arrays; changes a handler
		/// makes to them show in later reads of this object.
		/// </summary>
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		/// <summary>
		/// ValidateSignature and ValidateChain are separate, so a handler can check the signature
		/// and skip the chain, or the reverse.
		/// </summary>
		internal bool _ValidateSignature;
		internal bool _ValidateChain;

    ///<summary>
    /// The zero-based index of the signer being verified.
    ///</summary>
		public int Index
		{
			get { return _Index; }
		}

    ///<summary>
    /// The kind of entity that is being validated.
    ///</summary>
		public string EntityLabel
		{
			get { return _EntityLabel; }
		}

    ///<summary>
    /// The issuer of the signer's certificate.
    ///</summary>
		public string IssuerRDN
		{
			get { return _IssuerRDN; }
		}

    ///<summary>
    /// The serial number of the signer's certificate.
    ///</summary>
		public byte[] SerialNumber
		{
			get { return _SerialNumber; }
		}

    ///<summary>
    /// The subject key identifier of the signer's certificate.
    ///</summary>
		public byte[] SubjectKeyID
		{
			get { return _SubjectKeyID; }
		}

    ///<summary>
    /// States whether a valid certificate was found.
    ///</summary>
		public bool CertFound
		{
			get { return _CertFound; }
		}

    ///<summary>
    /// Set to false to disable signature validation.
    ///</summary>
		public bool ValidateSignature
		{
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}

    ///<summary>
    /// Set to false to disable certificate chain validation.
    ///</summary>
		public bool ValidateChain
		{
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
  }

  #endregion // OfficeVerifierSignatureFoundEventArgs

    #region OfficeVerifierSignatureValidatedEventArgs

  ///<summary>
  /// Contains information about signature validation result.
  ///</summary>
  public class OfficeVerifierSignatureValidatedEventArgs : System.EventArgs
  {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal int _ValidationResult;
        internal bool _Cancel;

		///<summary>
		/// The zero-based index of the signature.
		///</summary>
		public int Index
		{
			get { return _Index; }
		}

    ///<summary>
    /// The kind of entity that has been validated.
    ///</summary>
		public string EntityLabel
		{
			get { return _EntityLabel; }
		}

    ///<summary>
    /// The issuer of the signer's certificate.
    ///</summary>
		public string IssuerRDN
		{
			get { return _IssuerRDN; }
		}

    ///<summary>
    /// The serial number of the signer's certificate.
    ///</summary>
		public byte[] SerialNumber
		{
			get { return _SerialNumber; }
		}

    ///<summary>
    /// The subject key identifier of the signer's certificate.
    ///</summary>
		public byte[] SubjectKeyID
		{
			get { return _SubjectKeyID; }
		}

    ///<summary>
    /// The signature validation result.
    ///</summary>
		public int ValidationResult
		{
			get { return _ValidationResult; }
		}

    ///<summary>
    /// Set to true to stop the validation process.
    ///</summary>
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
  }

  #endregion // OfficeVerifierSignatureValidatedEventArgs

    #region OfficeVerifierTimestampFoundEventArgs

  ///<summary>
  /// Contains information about a found timestamp.
  ///</summary>
  public class OfficeVerifierTimestampFoundEventArgs : System.EventArgs
  {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		/// <summary>
		/// ValidateTimestamp and ValidateChain are separate, as in the signature-found event.
		/// </summary>
		internal bool _ValidateTimestamp;
		internal bool _ValidateChain;

    ///<summary>
    /// The zero-based index of the time stamp being validated.
    ///</summary>
		public int Index
		{
			get { return _Index; }
		}

    ///<summary>
    /// The kind of entity that is being validated.
    ///</summary>
		public string EntityLabel
		{
			get { return _EntityLabel; }
		}

    ///<summary>
    /// The issuer of the signer's certificate.
    ///</summary>
		public string IssuerRDN
		{
			get { return _IssuerRDN; }
		}

    ///<summary>
    /// The serial number of the signer's certificate.
    ///</summary>
		public byte[] SerialNumber
		{
			get { return _SerialNumber; }
		}

    ///<summary>
    /// The subject key identifier of the signer's certificate.
    ///</summary>
		public byte[] SubjectKeyID
		{
			get { return _SubjectKeyID; }
		}

    ///<summary>
    /// States whether a valid certificate was found.
    ///</summary>
		public bool CertFound
		{
			get { return _CertFound; }
		}

    ///<summary>
    /// Set to false to disable timestamp validation.
    ///</summary>
		public bool ValidateTimestamp
		{
			get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; }
		}

    ///<summary>
    /// Set to false to disable certificate chain validation.
    ///</summary>
		public bool ValidateChain
		{
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
  }

  #endregion // OfficeVerifierTimestampFoundEventArgs

    #region OfficeVerifierTimestampValidatedEventArgs

  ///<summary>
  /// Contains information about a validated timestamp.
  ///</summary>
  public class OfficeVerifierTimestampValidatedEventArgs : System.EventArgs
  {
	  internal string Charset;
	  internal int _Index;
	  internal string _EntityLabel;
	  internal string _IssuerRDN;
	  internal byte[] _SerialNumber;
	  internal byte[] _SubjectKeyID;
	  /// <summary>
	  /// The time is passed as a string, so handlers must parse it themselves.
	  /// </summary>
	  internal string _Time;
	  internal int _ValidationResult;
	  internal int _ChainValidationResult;
	  internal int _ChainValidationDetails;
    internal bool _Cancel;

		///<summary>
		/// The zero-based index of the timestamp being validated.
		///</summary>
		public int Index
		{
			get { return _Index; }
		}

    ///<summary>
    /// The kind of entity that has been validated.
    ///</summary>
		public string EntityLabel
		{
			get { return _EntityLabel; }
		}

    ///<summary>
    /// The issuer of the signer's certificate.
    ///</summary>
		public string IssuerRDN
		{
			get { return _IssuerRDN; }
		}

    ///<summary>
    /// The serial number of the signer's certificate.
    ///</summary>
		public byte[] SerialNumber
		{
			get { return _SerialNumber; }
		}

    ///<summary>
    /// The subject key identifier of the signer's certificate.
    ///</summary>
		public byte[] SubjectKeyID
		{
			get { return _SubjectKeyID; }
		}

    ///<summary>
    /// The date and time of the timestamp in UTC.
    ///</summary>
		public string Time
		{
			get { return _Time; }
		}
		
    ///<summary>
    /// The timestamp validation result.
    ///</summary>
    public int ValidationResult
		{
			get { return _ValidationResult; }
		}

    ///<summary>
    /// The certificate chain validation result.
    ///</summary>
    public int ChainValidationResult
		{
			get { return _ChainValidationResult; }
		}

    ///<summary>
    /// Additional chain validation result details.
    ///</summary>
    public int ChainValidationDetails
		{
			get { return _ChainValidationDetails; }
		}

    ///<summary>
    /// Set to true to stop the validation process.
    ///</summary>
    public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
  }

  #endregion // OfficeVerifierTimestampValidatedEventArgs

    #region OfficeVerifierTLSCertNeededEventArgs

  ///<summary>
  /// Enables the caller to choose the client certificate to use with the server.
  ///</summary>
  public class OfficeVerifierTLSCertNeededEventArgs : System.EventArgs
  {
      internal string Charset;
      internal string _Host;
      internal string _CANames;

    ///<summary>
    /// The name of the host to which the client connects.
    ///</summary>
      public string Host
      {
          get { return _Host; }
      }

    ///<summary>
    /// The accepted issuers.
    ///</summary>
      public string CANames
      {
          get { return _CANames; }
      }
  }

  #endregion // OfficeVerifierTLSCertNeededEventArgs

    #region OfficeVerifierTLSCertValidateEventArgs

  ///<summary>
  /// Provides information about the server's certificate being validated and lets the caller accept or decline the certificate.
  ///</summary>
  public class OfficeVerifierTLSCertValidateEventArgs : System.EventArgs
  {
		internal string Charset;
		internal string _ServerHost;
		internal string _ServerIP;
		/// <summary>
		/// Accept is the handler's answer on the server certificate and is read back after the
		/// handler returns.
		/// </summary>
		internal bool _Accept;

    ///<summary>
    /// The server host name.
    ///</summary>
		public string ServerHost
		{
			get { return _ServerHost; }
		}

    ///<summary>
    /// The server IP.
    ///</summary>
		public string ServerIP
		{
			get { return _ServerIP; }
		}

    ///<summary>
    /// Set to true to accept certificate.
    ///</summary>
		public bool Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}
  }

  #endregion // OfficeVerifierTLSCertValidateEventArgs

    #region OfficeVerifierTLSEstablishedEventArgs

  ///<summary>
  /// Provides information about a newly-established TLS session.
  ///</summary>
  public class OfficeVerifierTLSEstablishedEventArgs : System.EventArgs
  {
		internal string Charset;
		internal string _Host;
		internal string _Version;
		internal string _Ciphersuite;
		internal byte[] _ConnectionId;
		/// <summary>
		/// Setting Abort asks the component to close the connection.
		/// </summary>
		internal bool _Abort;

    ///<summary>
    /// The name of the remote host when known, an empty string otherwise.
    ///</summary>
		public string Host
		{
			get { return _Host; }
		}

    ///<summary>
    /// The TLS version that has been established.
    ///</summary>
		public string Version
		{
			get { return _Version; }
		}

    ///<summary>
    /// The ciphersuite that has been established.
    ///</summary>
		public string Ciphersuite
		{
			get { return _Ciphersuite; }
		}

    ///<summary>
    /// The identifier of the TLS session.
    ///</summary>
		public byte[] ConnectionId
		{
			get { return _ConnectionId; }
		}

    ///<summary>
    /// Set to true to close the connection.
    ///</summary>
		public bool Abort
		{
			get { return _Abort; }
			set { _Abort = value; }
		}
  }

  #endregion // OfficeVerifierTLSEstablishedEventArgs

    #region OfficeVerifierTLSHandshakeEventArgs

  ///<summary>
  /// Contains information about the handshake process.
  ///</summary>
  public class OfficeVerifierTLSHandshakeEventArgs : System.EventArgs
  {
		internal string Charset;
		internal string _Host;
		/// <summary>
		/// Setting Abort during the handshake asks the component to close the connection before the
		/// session is set up.
		/// </summary>
		internal bool _Abort;

    	///<summary>
    	/// The name of the remote host when known, an empty string otherwise.
    	///</summary>
		public string Host
		{
			get { return _Host; }
		}

    ///<summary>
    /// Set to true to close the connection.
    ///</summary>
		public bool Abort
		{
			get { return _Abort; }
			set { _Abort = value; }
		}
  }

  #endregion // OfficeVerifierTLSHandshakeEventArgs

    #region OfficeVerifierTLSShutdownEventArgs

  ///<summary>
  /// Fires when TLS session shutdown has been completed.
  ///</summary>
  public class OfficeVerifierTLSShutdownEventArgs : System.EventArgs
  {
		internal string Charset;
		internal string _Host;
    
    ///<summary>
    /// The name of the remote host when known, an empty string otherwise.
    ///</summary>
    public string Host
		{
			get { return _Host; }
		}
  }
  #endregion // OfficeVerifierTLSShutdownEventArgs

  #region OfficeVerifierAsyncCompletedEventArgs

  ///<summary>
  /// Indicates the component has completed async validation.
  ///</summary>
  public class OfficeVerifierAsyncCompletedEventArgs : System.EventArgs
  {
		/// <summary>
		/// Carries no Charset field, unlike the other event argument types here.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

    ///<summary>
    /// Error code.
    ///</summary>
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}

    ///<summary>
    /// Error text.
    ///</summary>
		public string Description
		{
			get { return _Description; }
		}
  }
  #endregion // OfficeVerifierAsyncCompletedEventArgs
}
