using System;

namespace nsoftware.SecureBlackbox
{        /// <summary>Exception class for SBSOAPClient.</summary>
    [Serializable]
    public class SecureBlackboxSOAPClientException : SecureBlackboxException
    {
        public SecureBlackboxSOAPClientException() : base() {}

        public SecureBlackboxSOAPClientException(string msg) : base(msg) { }

        public SecureBlackboxSOAPClientException(string msg, Exception e) : base(msg, e) { }

        /// <summary>
        /// Wraps a core exception so the client surfaces errors under its own exception type.
        /// </summary>
        internal SecureBlackboxSOAPClientException(Core.SecureBlackboxException2 e) : base (e) { }
    }
    public class SOAPClientSupercoreInterceptEventArgs : EventArgs
    {
        /// <summary>
        /// This is the only args type whose Charset is exposed publicly and can be set by handlers.
        /// In the other types Charset stays internal.
        /// </summary>
        internal string _charset;
        internal int _opId;
        internal string _id;
        internal Object _obj;

        /// <summary><para>Operation type. If the value is 1, this is client-to-server communication, 2 for server-to-client, 3 reliable data handler, 4 policy handler, 5 other event.</para></summary>
        public int OpId
        {
            get { return _opId; }
        }
        
        /// <summary><para>String identifier of intercepted entity, such as ReliableData or Policy name.</para></summary>
        public string Id
        {
            get { return _id; }
        }
        
        /// <summary><para>Object that encapsulates the intercepted data.</para></summary>
        public Object Obj
        {
            get { return _obj; }
        }
        
        public string Charset
        {
            get { return _charset; }
            set { _charset = value; }
        }
    }    
    /// <summary>
    /// Carries no public data. Raising it only signals that an attachment is about to be received.
    /// </summary>
    public class SOAPClientBeforeReceiveAttachmentEventArgs : EventArgs
    {
        internal string Charset;

    }    
    public class SOAPClientBeforeSendAttachmentEventArgs : EventArgs
    {
        internal string Charset;
        internal bool _LastAttachment;

        /// <summary>This parameter controls the "last attachment" behavior for MIME-SOAP messages.</summary>
        public bool LastAttachment
        {
            get { return _LastAttachment; }
            set { _LastAttachment = value; }
        }

    }    
    public class SOAPClientCookieEventArgs : EventArgs
    {
        internal string Charset;
        internal string _CookieText;

        /// <summary><para>Contains the received cookie.</para></summary>
        public string CookieText
        {
            get { return _CookieText; }
        }
    }    
    /// <summary>
    /// The document begin, document end, headers-prepared and headers-received args carry no public
    /// data. They only mark the points where these events are raised.
    /// </summary>
    public class SOAPClientDocumentBeginEventArgs : EventArgs
    {
        internal string Charset;

    }    
    public class SOAPClientDocumentEndEventArgs : EventArgs
    {
        internal string Charset;

    }    
    public class SOAPClientErrorEventArgs : EventArgs
    {
        internal string Charset;
        internal int _ErrorCode;
        internal string _Description;

        /// <summary>This parameter contains the error code for the occurred error condition.
        /// The full list of error codes can be found in the <a href="soap_client_errors.html">corresponding table</a>.
        /// These errors only cover error conditions above and beyond the groups 1xx to 10xxx, as listed in SecureBlackboxException class.
        /// </summary>
        public int ErrorCode
        {
            get { return _ErrorCode; }
        }
        
        /// <summary>This parameter contains the description of the error condition.
        /// </summary>
        public string Description
        {
            get { return _Description; }
        }

    }    
    /// <summary>
    /// The component fills in the operation details and the data, and the handler supplies
    /// SignedData in return. Both Data and SignedData are hex-encoded strings.
    /// </summary>
    public class SOAPClientExternalSignEventArgs : EventArgs
    {
        internal string Charset;
        internal string _OperationId;
        internal string _HashAlgorithm;
        internal string _Pars;
        internal string _Data;
        internal string _SignedData;

        /// <summary>This parameter contains the unique identifier of the external signing operation.</summary>
        public string OperationId
        {
            get { return _OperationId; }
        }
        
        /// <summary>This parameter contains the signing algorithm and may be something like "RS256", "ES384", or similar.</summary>
        public string HashAlgorithm
        {
            get { return _HashAlgorithm; }
        }
        
        /// <summary>This parameter returns a number of various named parameters of the external signing operation, separated
        /// by commas (e.g., "clientSignatureAlgorithm=ES256"). Currently, this parameter may contain the following values:
        /// * clientSignatureAlgorithm - This parameter contains the desired signature algorithm. The supported values for this parameter are RS256, RS384, RS512, RSASSA-PSS-SHA-256, RSASSA-PSS-SHA-384, RSASSA-PSS-SHA-512, ES256, ES384, ES512
        /// </summary>
        public string Pars
        {
            get { return _Pars; }
        }
        
        /// <summary>This parameter returns the data that needs to be signed. The parameter is a hex-encoded string.</summary>
        public string Data
        {
            get { return _Data; }
        }
        
        /// <summary>On this callback invocation, the component is requesting the signature of the message digest specified in the Data parameter.
        /// The application is expected to assign the signature to the SignedData parameter. The parameter is a hex-encoded string.</summary>
        public string SignedData
        {
            get { return _SignedData; }
            set { _SignedData = value; }
        }

    }    
    public class SOAPClientHeadersPreparedEventArgs : EventArgs
    {
        internal string Charset;

    }    
    public class SOAPClientHeadersReceivedEventArgs : EventArgs
    {
        internal string Charset;

    }    
    public class SOAPClientNotificationEventArgs : EventArgs
    {
        internal string Charset;
        internal string _EventID;
        internal string _EventParam;

        /// <summary><para>Event identifier string.</para></summary>
        public string EventID
        {
            get { return _EventID; }
        }
        
        /// <summary><para>This parameter contains a string or binary data that accompanies the event.</para></summary>
        public string EventParam
        {
            get { return _EventParam; }
        }

    }    
    /// <summary>
    /// Total and Current are counts of bytes and are read-only. Cancel is the one value a handler
    /// passes back.
    /// </summary>
    public class SOAPClientProgressEventArgs : EventArgs
    {
        internal string Charset;
        internal long _Total;
        internal long _Current;
        internal bool _Cancel;

        /// <summary><para>Defines the total number of bytes to transfer.</para></summary>
        public long Total
        {
            get { return _Total; }
        }
        
        /// <summary><para>Defines the current progress in the bytes transferred.</para></summary>
        public long Current
        {
            get { return _Current; }
        }
        
        /// <summary><para>Return true to cancel the current operation.</para></summary>
        public bool Cancel
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }

    }    
    /// <summary>
    /// NewURL and AllowRedirection are both writable, so a handler can change the redirect target
    /// as well as decide whether the redirect is followed at all.
    /// </summary>
    public class SOAPClientRedirectionEventArgs : EventArgs
    {
        internal string Charset;
        internal string _OldURL;
        internal string _NewURL;
        internal bool _AllowRedirection;

        /// <summary><para>Contains the previous URL which redirects to NewURL.</para></summary>
        public string OldURL
        {
            get { return _OldURL; }
        }
        
        /// <summary><para>The URL that OldURL redirects to.</para></summary>
        public string NewURL
        {
            get { return _NewURL; }
            set { _NewURL = value; }
        }
        
        /// <summary><para>Whether to force the redirection.</para></summary>
        public bool AllowRedirection
        {
            get { return _AllowRedirection; }
            set { _AllowRedirection = value; }
        }

    }    
    /// <summary>
    /// This type is read-only. It tells the handler which host asked for a client certificate and
    /// which authorities the server accepts.
    /// </summary>
    public class SOAPClientTLSCertNeededEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal string _CANames;

        /// <summary>This is the server's host name, as specified into URL property.</summary>
        public string Host
        {
            get { return _Host; }
        }
        
        /// <summary>This is a semicolon-separated list of distinguished names of authorities which are known to the server (and hence, the client is advised to provide one of these). If the client has any certificates issued by one of these authorities, it should pass it to the server. The component does its best to choose a certificate from the Certificate store that matches the list.</summary>
        public string CANames
        {
            get { return _CANames; }
        }

    }    
    /// <summary>
    /// Accept is the handler's verdict on the server certificate, and ServerHost and ServerIP
    /// describe the current peer.
    /// </summary>
    public class SOAPClientTLSCertValidateEventArgs : EventArgs
    {
        internal string Charset;
        internal string _ServerHost;
        internal string _ServerIP;
        internal bool _Accept;

        /// <summary>This parameter provides the name of the host that the client is currently connected to.</summary>
        public string ServerHost
        {
            get { return _ServerHost; }
        }
        
        /// <summary>This parameter provides the IP address of the host that the client is currently connected to.</summary>
        public string ServerIP
        {
            get { return _ServerIP; }
        }
        
        /// <summary>Indicates whether the certificate is accepted.</summary>
        public bool Accept
        {
            get { return _Accept; }
            set { _Accept = value; }
        }

    }    
    /// <summary>This event is fired when a TLS connection has been successfully established with the server.</summary>
    public class SOAPClientTLSEstablishedEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal string _Version;
        internal string _Ciphersuite;
        /// <summary>
        /// The identifier is returned as the same array reference held by this object, with no copy
        /// made.
        /// </summary>
        internal byte[] _ConnectionId;
        internal bool _Abort;

        /// <summary>This is the host that the client connects to.</summary>
        public string Host
        {
            get { return _Host; }
        }
        
        /// <summary>Negotiated TLS version.</summary>
        public string Version
        {
            get { return _Version; }
        }
        
        /// <summary>Active ciphersuite.</summary>
        public string Ciphersuite
        {
            get { return _Ciphersuite; }
        }
        
        /// <summary>Client-side TLS connection identifier.</summary>
        public byte[] ConnectionId
        {
            get { return _ConnectionId; }
        }
        
        /// <summary><para>Setting this parameter to true instructs the component to terminate connection establishment with alert code 90 - user canceled.</para></summary>
        public bool Abort
        {
            get { return _Abort; }
            set { _Abort = value; }
        }

    }    
    /// <summary>This event is fired when the component has successfully finished handshaking with a TLS server.</summary>
    public class SOAPClientTLSHandshakeEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal bool _Abort;

        /// <summary>This is the host that the client connects to.</summary>
        public string Host
        {
            get { return _Host; }
        }
        
        /// <summary><para>Setting this parameter to true instructs the component to terminate connection establishment with alert code 90 - user canceled.</para></summary>
        public bool Abort
        {
            get { return _Abort; }
            set { _Abort = value; }
        }

    }    
    /// <summary>
    /// This type is read-only. The handler reads the host and the server's hint to choose a
    /// pre-shared key.
    /// </summary>
    public class SOAPClientTLSPSKEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal string _Hint;

        /// <summary>Remote server hostname.
        /// This is the host the client is connecting to.</summary>
        public string Host
        {
            get { return _Host; }
        }
        
        /// <summary>Hint provided by the server.
        /// It is up to the connecting client to interpret this hint and provide an appropriate PSK.</summary>
        public string Hint
        {
            get { return _Hint; }
        }

    }    
    /// <summary>This event is fired when the remote server initiates TLS connection shutdown.</summary>
    public class SOAPClientTLSShutdownEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Host;

        /// <summary>The host that the client is connecting to.</summary>
        public string Host
        {
            get { return _Host; }
        }

    }    
    /// <summary>
    /// Unlike the other args types, this one has no Charset field. It reports only an error code
    /// and a description when an asynchronous transfer finishes.
    /// </summary>
    public class SOAPClientAsyncCompletedEventArgs : EventArgs
    {
        internal int _ErrorCode;
        internal string _Description;

        /// <summary><para>An error code that indicates if an accident happened during the asynchronous transfer.</para></summary>
        public int ErrorCode
        {
            get { return _ErrorCode; }
        }
        
        /// <summary><para>A description of the last error state.</para></summary>
        public string Description
        {
            get { return _Description; }
        }
    }    
}
