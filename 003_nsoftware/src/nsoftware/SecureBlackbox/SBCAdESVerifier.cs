using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The event arguments for the Notification event.
    /// </summary>
    public class CAdESVerifierNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Charset is internal and never read or written in this class, so it has no effect on what
        /// a handler sees.
        /// </summary>
        internal string Charset;

        internal string _EventID;
        /// <summary>
        /// A service message identifier.
        /// </summary>
        public string EventID { get { return _EventID; } }
        internal string _EventParam;
        /// <summary>
        /// A service message description.
        /// </summary>
        public string EventParam { get { return _EventParam; } }



        /// <summary>
        /// Every field has internal access, so the component fills the data after it constructs
        /// this object. Code outside the assembly only gets the default values.
        /// </summary>
        public CAdESVerifierNotificationEventArgs() { }
    }
    /// <summary>
    /// This event is fired for each signature found in the input message.
    /// </summary>
    public class CAdESVerifierSignatureFoundEventArgs : EventArgs
    {
        internal string Charset;

        internal int _Index;
        /// <summary>
        /// Signature index in the input message.
        /// </summary>
        public int Index { get { return _Index; } }
        internal string _EntityLabel;
        /// <summary>
        /// Label of the signer entity (either a person or an organization).
        /// </summary>
        public string EntityLabel { get { return _EntityLabel; } }
        internal string _IssuerRDN;
        /// <summary>
        /// RDN of the issuer of the signer certificate.
        /// </summary>
        public string IssuerRDN { get { return _IssuerRDN; } }
        /// <summary>
        /// SerialNumber is handed out as the same array the internal field holds, not a copy. If a
        /// handler writes into it, the data behind the event changes too.
        /// </summary>
        internal byte[] _SerialNumber;
        /// <summary>
        /// Serial number of the signer certificate.
        /// </summary>
        public byte[] SerialNumber { get { return _SerialNumber; } }
        /// <summary>
        /// SubjectKeyID is returned by reference, like SerialNumber, and may be null or empty when
        /// the certificate does not carry this identifier.
        /// </summary>
        internal byte[] _SubjectKeyID;
        /// <summary>
        /// Subject key identifier of the signer certificate.
        /// </summary>
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        /// <summary>
        /// CertFound is read-only. A handler can read it when deciding whether to clear
        /// ValidateChain, but cannot change it.
        /// </summary>
        internal bool _CertFound;
        /// <summary>
        /// Specifies whether the signer certificate has been found.
        /// </summary>
        public bool CertFound { get { return _CertFound; } }
        /// <summary>
        /// ValidateSignature and ValidateChain are the only settable members here, so they are how
        /// a handler changes the outcome for this signature. The component sets their starting
        /// values before the handler runs.
        /// </summary>
        internal bool _ValidateSignature;
        /// <summary>
        /// Set this parameter to False to bypass validating this signature.
        /// </summary>
        public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }
        /// <summary>
        /// ValidateChain is separate from ValidateSignature, so a handler can skip the chain check
        /// and still have the signature itself checked, or the other way round.
        /// </summary>
        internal bool _ValidateChain;
        /// <summary>
        /// Set this parameter to False to bypass validating the signer certificate chain for the current signature.
        /// </summary>
        public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }



        public CAdESVerifierSignatureFoundEventArgs() { }
    }
    /// <summary>
    /// This event is fired after the signer certificate is determined valid, after the full chain is validated, and before this signature is validated through checking the signed attributes and the signature of the message digest.
    /// </summary>
    public class CAdESVerifierSignatureValidatedEventArgs : EventArgs
    {
        internal string Charset;

        internal int _Index;
        /// <summary>
        /// Signature index in the input message.
        /// </summary>
        public int Index { get { return _Index; } }
        internal string _EntityLabel;
        /// <summary>
        /// Label of the signer entity.
        /// </summary>
        public string EntityLabel { get { return _EntityLabel; } }
        internal string _IssuerRDN;
        /// <summary>
        /// RDN of the issuer of the signer certificate.
        /// </summary>
        public string IssuerRDN { get { return _IssuerRDN; } }
        internal byte[] _SerialNumber;
        /// <summary>
        /// Serial Number of the signer certificate.
        /// </summary>
        public byte[] SerialNumber { get { return _SerialNumber; } }
        internal byte[] _SubjectKeyID;
        /// <summary>
        /// Subject Key Identifier of the signer certificate.
        /// </summary>
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        /// <summary>
        /// ValidationResult is a raw int with no enum attached here, so handlers must compare it
        /// against the component's own result codes.
        /// </summary>
        internal int _ValidationResult;
        /// <summary>
        /// Signature validation result.
        /// </summary>
        public int ValidationResult { get { return _ValidationResult; } }
        /// <summary>
        /// Cancel is the only member a handler can write here. Setting it to True stops validation
        /// of the whole message, not just of this signature.
        /// </summary>
        internal bool _Cancel;
        /// <summary>
        /// Set this parameter to True to stop validating this message.
        /// </summary>
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }



        public CAdESVerifierSignatureValidatedEventArgs() { }
    }
    /// <summary>
    /// This event is fired for each timestamp found in this envelope or in the input message.
    /// </summary>
    public class CAdESVerifierTimestampFoundEventArgs : EventArgs
    {
        internal string Charset;

        internal int _Index;
        /// <summary>
        /// Timestamp index in the input message.
        /// </summary>
        public int Index { get { return _Index; } }
        internal string _EntityLabel;
        /// <summary>
        /// Label of the timestamp authority entity.
        /// </summary>
        public string EntityLabel { get { return _EntityLabel; } }
        internal string _IssuerRDN;
        /// <summary>
        /// RDN of the issuer of the TSA's certificate.
        /// </summary>
        public string IssuerRDN { get { return _IssuerRDN; } }
        internal byte[] _SerialNumber;
        /// <summary>
        /// Serial number of the TSA's certificate.
        /// </summary>
        public byte[] SerialNumber { get { return _SerialNumber; } }
        internal byte[] _SubjectKeyID;
        /// <summary>
        /// Subject key identifier of the TSA's certificate.
        /// </summary>
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        internal bool _CertFound;
        /// <summary>
        /// Specifies whether the TSA's certificate has been found.
        /// </summary>
        public bool CertFound { get { return _CertFound; } }
        /// <summary>
        /// ValidateTimestamp and ValidateChain work like the signature flags. They are the
        /// handler's only way to skip checks on this timestamp.
        /// </summary>
        internal bool _ValidateTimestamp;
        /// <summary>
        /// Set this parameter to False to bypass validating this timestamp.
        /// </summary>
        public bool ValidateTimestamp { get { return _ValidateTimestamp; } set { _ValidateTimestamp = value; } }
        internal bool _ValidateChain;
        /// <summary>
        /// Set this parameter to False to bypass validating the TSA's certificate chain for the current timestamp.
        /// </summary>
        public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }



        public CAdESVerifierTimestampFoundEventArgs() { }
    }
    /// <summary>
    /// This event is fired after a timestamp has been validated.
    /// </summary>
    public class CAdESVerifierTimestampValidatedEventArgs : EventArgs
    {
        internal string Charset;

        internal int _Index;
        /// <summary>
        /// Timestamp index in the input message.
        /// </summary>
        public int Index { get { return _Index; } }
        internal string _EntityLabel;
        /// <summary>
        /// Label of the timestamp authority entity.
        /// </summary>
        public string EntityLabel { get { return _EntityLabel; } }
        internal string _IssuerRDN;
        /// <summary>
        /// RDN of the issuer of the timestamp authority certificate.
        /// </summary>
        public string IssuerRDN { get { return _IssuerRDN; } }
        internal byte[] _SerialNumber;
        /// <summary>
        /// Serial number of the timestamp authority certificate.
        /// </summary>
        public byte[] SerialNumber { get { return _SerialNumber; } }
        internal byte[] _SubjectKeyID;
        /// <summary>
        /// Subject key identifier of the timstamp authority certificate.
        /// </summary>
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        /// <summary>
        /// Time is a string, not a DateTime, so handlers must parse it themselves if they need to
        /// compare times.
        /// </summary>
        internal string _Time;
        /// <summary>
        /// The timestamp time.
        /// </summary>
        public string Time { get { return _Time; } }
        internal int _ValidationResult;
        /// <summary>
        /// Timestamp validation result.
        /// </summary>
        public int ValidationResult { get { return _ValidationResult; } }
        /// <summary>
        /// ChainValidationResult and ChainValidationDetails are separate ints. The first is the
        /// overall verdict, while the second may hold several detail codes at once.
        /// </summary>
        internal int _ChainValidationResult;
        /// <summary>
        /// Timestamp authority certificate chain validation result.
        /// </summary>
        public int ChainValidationResult { get { return _ChainValidationResult; } }
        internal int _ChainValidationDetails;
        /// <summary>
        /// Timestamp authority certificate chain validation details.
        /// </summary>
        public int ChainValidationDetails { get { return _ChainValidationDetails; } }
        /// <summary>
        /// Cancel stops validation of the entire message, not only of this timestamp.
        /// </summary>
        internal bool _Cancel;
        /// <summary>
        /// Set this parameter to True to stop validating this message.
        /// </summary>
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }



        public CAdESVerifierTimestampValidatedEventArgs() { }
    }
    /// <summary>
    /// This event is fired when the component needs a client certificate to be presented to the server.
    /// </summary>
    public class CAdESVerifierTLSCertNeededEventArgs : EventArgs
    {
        internal string Charset;

        internal string _Host;
        /// <summary>
        /// The name of the remote host.
        /// </summary>
        public string Host { get { return _Host; } }
        /// <summary>
        /// CANames holds every trusted authority in one string, not a list, so a handler has to
        /// split it itself.
        /// </summary>
        internal string _CANames;
        /// <summary>
        /// The distinguished names of certificate authorities trusted by the remote host.
        /// </summary>
        public string CANames { get { return _CANames; } }


        public CAdESVerifierTLSCertNeededEventArgs() { }
    }
    /// <summary>
    /// Fires when the server has provided its certificate and the component needs an approval to continue.
    /// </summary>
    public class CAdESVerifierTLSCertValidateEventArgs : EventArgs
    {
        internal string Charset;

        internal string _ServerHost;
        /// <summary>
        /// The host name as provided by the server.
        /// </summary>
        public string ServerHost { get { return _ServerHost; } }
        internal string _ServerIP;
        /// <summary>
        /// The IP address of the server.
        /// </summary>
        public string ServerIP { get { return _ServerIP; } }
        /// <summary>
        /// Accept is the only writable member here. Setting it to False tells the caller to end the
        /// connection.
        /// </summary>
        internal bool _Accept;
        /// <summary>
        /// When present, setting this parameter to False will prompt the caller to terminate connection.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }


        public CAdESVerifierTLSCertValidateEventArgs() { }
    }
    /// <summary>
    /// This event is fired after a TLS connection has been being established.
    /// </summary>
    public class CAdESVerifierTLSEstablishedEventArgs : EventArgs
    {
        internal string Charset;

        internal string _Host;
        /// <summary>
        /// The name of the remote host.
        /// </summary>
        public string Host { get { return _Host; } }
        internal string _Version;
        /// <summary>
        /// The TLS version.
        /// </summary>
        public string Version { get { return _Version; } }
        internal string _Ciphersuite;
        /// <summary>
        /// The cipher suite.
        /// </summary>
        public string Ciphersuite { get { return _Ciphersuite; } }
        /// <summary>
        /// ConnectionId is returned as the same array the internal field holds. A handler that
        /// keeps it beyond the event should copy it.
        /// </summary>
        internal byte[] _ConnectionId;
        /// <summary>
        /// The connection identifier.
        /// </summary>
        public byte[] ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Abort set to True here stops the connection from being established, even though the name
        /// of this event suggests it already has been.
        /// </summary>
        internal bool _Abort;
        /// <summary>
        /// Set this parameter to True to abort handshake and prevent the TLS connection to be established.
        /// </summary>
        public bool Abort { get { return _Abort; } set { _Abort = value; } }


        public CAdESVerifierTLSEstablishedEventArgs() { }
    }
    /// <summary>
    /// This events is fired every time the TLS connection passes a handshake.
    /// </summary>
    public class CAdESVerifierTLSHandshakeEventArgs : EventArgs
    {
        internal string Charset;

        internal string _Host;
        /// <summary>
        /// The name of the remote host.
        /// </summary>
        public string Host { get { return _Host; } }
        /// <summary>
        /// The handshake event can fire more than once per connection, so Abort applies to
        /// whichever handshake is in progress when it is set.
        /// </summary>
        internal bool _Abort;
        /// <summary>
        /// Set this parameter to True to abort the handshake and the TLS connection.
        /// </summary>
        public bool Abort { get { return _Abort; } set { _Abort = value; } }


        public CAdESVerifierTLSHandshakeEventArgs() { }
    }
    /// <summary>
    /// This event is fired when a TLS connection is being closed.
    /// </summary>
    public class CAdESVerifierTLSShutdownEventArgs : EventArgs
    {
        internal string Charset;

        internal string _Host;
        /// <summary>
        /// The name of the remote host.
        /// </summary>
        public string Host { get { return _Host; } }


        public CAdESVerifierTLSShutdownEventArgs() { }
    }
    /// <summary>
    /// This class carries only a result code and its message, for the end of an asynchronous
    /// method. There is no Charset, and neither member can be set by a handler.
    /// </summary>
    public class CAdESVerifierAsyncCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// ErrorCode is a raw int. Handlers must check it before relying on any result, because
        /// Description only explains the code.
        /// </summary>
        internal int _ErrorCode;
        /// <summary>
        /// The errorcode indicating the success or failure of asynchronous method execution.
        /// </summary>
        public int ErrorCode { get { return _ErrorCode; } }
        internal string _Description;
        /// <summary>
        /// A message corresponding to the errorcode.
        /// </summary>
        public string Description { get { return _Description; } }
        public CAdESVerifierAsyncCompletedEventArgs() {}
    }
}
