using System;
using Neo;

namespace nsoftware.SecureBlackbox {
/// <summary>
///    The exception thrown when an error occurs using the SecureBlackbox SAML IdP (Identity Provider) Server control.
/// </summary>
    [System.Serializable]	// Allow this class to be serialized according to system rules (if need be).
    public class SecureBlackboxSAMLIdPServerException : SecureBlackboxException {

        /// <summary>
        ///    Creates an instance of the SecureBlackboxSAMLIdPServerException class.
        /// </summary>
        public SecureBlackboxSAMLIdPServerException() : base() {
        }

        /// <summary>
        ///    Creates an instance of the SecureBlackboxSAMLIdPServerException class by specifying an error message.
        /// </summary>
        /// <param name="msg">A message describing the error that occurred. </param>
        public SecureBlackboxSAMLIdPServerException(String msg) : base(msg) {
        }

        /// <summary>
        ///    Creates an instance of the SecureBlackboxSAMLIdPServerException class by specifying an error message and
        ///    nested BasicException instance.
        /// </summary>
        /// <param name="msg">A message describing the error that occurred.</param>
        /// <param name="e">The original exception.</param>
        public SecureBlackboxSAMLIdPServerException(String msg,System.Exception e) : base(msg, e) {
        }

        /// <summary>
        /// Wraps a core exception so that callers of SAMLIdPServer only see this exception type.
        /// </summary>
        internal SecureBlackboxSAMLIdPServerException(Core.SecureBlackboxException2 e) : base(e) {
        }
    } // SecureBlackboxSAMLIdPServerException

    /// <summary>
    /// Event data for SupercoreIntercept. Only Charset can be set by handlers.
    /// </summary>
    public class SAMLIdPServerSupercoreInterceptEventArgs : System.EventArgs {

   		internal string _charset;
        internal int _opId;
		/// <summary>
		/// The last intercepted operation id.
		/// </summary>
        public int OpId { 
            get { return _opId; } 
        }

        internal string _id;
		/// <summary>
		/// The supplementary object description.
		/// </summary>
        public string Id { 
            get { return _id; } 
        }

        internal object _obj;
		/// <summary>
		/// The SBB object.
		/// </summary>
        public object Obj { 
            get { return _obj; } 
        }
        /// <summary>
        /// The event character set.
        /// </summary>
   		public string Charset {
   			get { return _charset; }
   			set { _charset = value; }
   		}
    }

    /// <summary>
    /// Accept is the only field a handler can write, and it decides whether the client is kept or
    /// disconnected.
    /// </summary>
    public class SAMLIdPServerAcceptEventArgs : System.EventArgs {
   		internal string Charset;

        internal string _RemoteAddress;
		/// <summary>
		/// The client IP address.
		/// </summary>
        public string RemoteAddress { 
            get { return _RemoteAddress; } 
        }

        internal int _RemotePort;
		/// <summary>
		/// The client port number.
		/// </summary>
        public int RemotePort { 
            get { return _RemotePort; } 
        }

        internal bool _Accept;
		/// <summary>
		/// If true, the connection is accepted and established; otherwise Accept = false, the connection is rejected and the client is disconnected.
		/// </summary>
        public bool Accept { 
            get { return _Accept; } 
            set { _Accept = value; }
        }
    }

    /// <summary>
    /// Handlers write Action to choose how the received artifact is processed. The meaning of each
    /// int value is not defined in this file.
    /// </summary>
    public class SAMLIdPServerArtifactReceivedEventArgs : System.EventArgs {
   		internal string Charset;

        internal long _ConnectionID;
		/// <summary>
		/// Connection ID that can be linked to any asynchronous processing tasks (optional).
		/// </summary>
        public long ConnectionID { 
            get { return _ConnectionID; } 
        }

        internal string _SessionID;
		/// <summary>
		/// SAML IdP session identifier.
		/// </summary>
        public string SessionID { 
            get { return _SessionID; } 
        }

        internal string _RequestID;
		/// <summary>
		/// ID of the request message that contained this artifact.
		/// </summary>
        public string RequestID { 
            get { return _RequestID; } 
        }

        internal string _SP;
		/// <summary>
		/// The URL of the SP this action was initiated by.
		/// </summary>
        public string SP { 
            get { return _SP; } 
        }

        internal string _Artifact;
		/// <summary>
		/// The artifact received.
		/// </summary>
        public string Artifact { 
            get { return _Artifact; } 
        }

        internal int _Action;
		/// <summary>
		/// The action to perform on this artifact.
		/// </summary>
        public int Action { 
            get { return _Action; } 
            set { _Action = value; }
        }
    }

    /// <summary>
    /// Read-only notification that an artifact resolve request has been prepared. Handlers cannot
    /// change anything.
    /// </summary>
    public class SAMLIdPServerArtifactResolveRequestPreparedEventArgs : System.EventArgs {
   		internal string Charset;

        internal long _ConnectionID;
		/// <summary>
		/// Connection ID that can be linked to any asynchronous processing tasks (optional).
		/// </summary>
        public long ConnectionID { 
            get { return _ConnectionID; } 
        }

        internal string _SessionID;
		/// <summary>
		/// SAML IdP session identifier.
		/// </summary>
        public string SessionID { 
            get { return _SessionID; } 
        }

        internal string _RequestID;
		/// <summary>
		/// Request identifier.
		/// </summary>
        public string RequestID { 
            get { return _RequestID; } 
        }

        internal string _SP;
		/// <summary>
		/// The URL of the SP this action was initiated by.
		/// </summary>
        public string SP { 
            get { return _SP; } 
        }

        internal string _Artifact;
		/// <summary>
		/// The artifact being resolved.
		/// </summary>
        public string Artifact { 
            get { return _Artifact; } 
        }
    }

    /// <summary>
    /// Action can be written. The encrypted and signed flags describe the incoming message and are
    /// read-only.
    /// </summary>
    public class SAMLIdPServerArtifactResolveRequestReceivedEventArgs : System.EventArgs {
   		internal string Charset;

        internal long _ConnectionID;
		/// <summary>
		/// Connection ID that can be linked to any asynchronous processing tasks (optional).
		/// </summary>
        public long ConnectionID { 
            get { return _ConnectionID; } 
        }

        internal string _SessionID;
		/// <summary>
		/// SAML IdP session identifier.
		/// </summary>
        public string SessionID { 
            get { return _SessionID; } 
        }

        internal string _RequestID;
		/// <summary>
		/// Request identifier.
		/// </summary>
        public string RequestID { 
            get { return _RequestID; } 
        }

        internal string _SP;
		/// <summary>
		/// The URL of the SP this action was received from.
		/// </summary>
        public string SP { 
            get { return _SP; } 
        }

        internal bool _IsEncrypted;
		/// <summary>
		/// True if the request message was encrypted.
		/// </summary>
        public bool IsEncrypted { 
            get { return _IsEncrypted; } 
        }

        internal bool _IsSigned;
		/// <summary>
		/// True if the request message was signed.
		/// </summary>
        public bool IsSigned { 
            get { return _IsSigned; } 
        }

        internal string _Artifact;
		/// <summary>
		/// The artifact received.
		/// </summary>
        public string Artifact { 
            get { return _Artifact; } 
        }

        internal int _Action;
		/// <summary>
		/// The action to perform on this artifact.
		/// </summary>
        public int Action { 
            get { return _Action; } 
            set { _Action = value; }
        }
    }

    /// <summary>
    /// All fields are read-only. The assertion content can be inspected here but not changed
    /// through this object.
    /// </summary>
    public class SAMLIdPServerAssertionPreparedEventArgs : System.EventArgs {
   		internal string Charset;

        internal long _ConnectionID;
		/// <summary>
		/// Connection ID that can be linked to any asynchronous processing tasks (optional).
		/// </summary>
        public long ConnectionID { 
            get { return _ConnectionID; } 
        }

        internal string _SessionID;
		/// <summary>
		/// SAML IdP session identifier.
		/// </summary>
        public string SessionID { 
            get { return _SessionID; } 
        }

        internal string _RequestID;
		/// <summary>
		/// ID of the request message this assertion is sent in response to.
		/// </summary>
        public string RequestID { 
            get { return _RequestID; } 
        }

        internal string _SP;
		/// <summary>
		/// The URL of the SP this request comes from.
		/// </summary>
        public string SP { 
            get { return _SP; } 
        }

        internal string _Body;
		/// <summary>
		/// The assertion body.
		/// </summary>
        public string Body { 
            get { return _Body; } 
        }

        internal string _Auth;
		/// <summary>
		/// The authentication token to use for this assertion.
		/// </summary>
        public string Auth { 
            get { return _Auth; } 
        }

        internal string _NameID;
		/// <summary>
		/// User's ID.
		/// </summary>
        public string NameID { 
            get { return _NameID; } 
        }

        internal string _NameIDFormat;
		/// <summary>
		/// NameID format requested.
		/// </summary>
        public string NameIDFormat { 
            get { return _NameIDFormat; } 
        }

        internal string _SessionIndex;
		/// <summary>
		/// User's session index at the IdP side.
		/// </summary>
        public string SessionIndex { 
            get { return _SessionIndex; } 
        }

        internal string _Attributes;
		/// <summary>
		/// Attributes to send with this assertion.
		/// </summary>
        public string Attributes { 
            get { return _Attributes; } 
        }

        internal string _ValidFrom;
		/// <summary>
		/// Assertion's validity start.
		/// </summary>
        public string ValidFrom { 
            get { return _ValidFrom; } 
        }

        internal string _ValidTo;
		/// <summary>
		/// Assertion's validity end.
		/// </summary>
        public string ValidTo { 
            get { return _ValidTo; } 
        }
    }

    /// <summary>
    /// Attributes is a comma-separated list of requested names. Handlers write Action to choose the
    /// response.
    /// </summary>
    public class SAMLIdPServerAttributeQueryReceivedEventArgs : System.EventArgs {
   		internal string Charset;

        internal long _ConnectionID;
		/// <summary>
		/// Connection ID that can be linked to any asynchronous processing tasks (optional).
		/// </summary>
        public long ConnectionID { 
            get { return _ConnectionID; } 
        }

        internal string _SessionID;
		/// <summary>
		/// SAML IdP session identifier.
		/// </summary>
        public string SessionID { 
            get { return _SessionID; } 
        }

        internal string _RequestID;
		/// <summary>
		/// Request identifier.
		/// </summary>
        public string RequestID { 
            get { return _RequestID; } 
        }

        internal string _SP;
		/// <summary>
		/// The URL of the SP this action was received from.
		/// </summary>
        public string SP { 
            get { return _SP; } 
        }

        internal bool _IsEncrypted;
		/// <summary>
		/// True if the request message was encrypted.
		/// </summary>
        public bool IsEncrypted { 
            get { return _IsEncrypted; } 
        }

        internal bool _IsSigned;
		/// <summary>
		/// True if the request message was signed.
		/// </summary>
        public bool IsSigned { 
            get { return _IsSigned; } 
        }

        internal string _NameID;
		/// <summary>
		/// User's ID.
		/// </summary>
        public string NameID { 
            get { return _NameID; } 
        }

        internal string _NameIDFormat;
		/// <summary>
		/// NameID format.
		/// </summary>
        public string NameIDFormat { 
            get { return _NameIDFormat; } 
        }

        internal string _Attributes;
		/// <summary>
		/// Comma separated list of attributes requested.
		/// </summary>
        public string Attributes { 
            get { return _Attributes; } 
        }

        internal int _Action;
		/// <summary>
		/// The action to perform.
		/// </summary>
        public int Action { 
            get { return _Action; } 
            set { _Action = value; }
        }
    }

    /// <summary>
    /// NameIDFormat, ForceAuthn, NonInteractive, Authenticated and Action can all be written, so
    /// handlers can change how the request is processed, not just read it.
    /// </summary>
    public class SAMLIdPServerAuthnRequestReceivedEventArgs : System.EventArgs {
   		internal string Charset;

        internal long _ConnectionID;
		/// <summary>
		/// Connection ID that can be linked to any asynchronous processing tasks (optional).
		/// </summary>
        public long ConnectionID { 
            get { return _ConnectionID; } 
        }

        internal string _SessionID;
		/// <summary>
		/// SAML IdP session identifier.
		/// </summary>
        public string SessionID { 
            get { return _SessionID; } 
        }

        internal string _RequestID;
		/// <summary>
		/// Request identifier.
		/// </summary>
        public string RequestID { 
            get { return _RequestID; } 
        }

        internal string _SP;
		/// <summary>
		/// The URL of the SP this action was received from.
		/// </summary>
        public string SP { 
            get { return _SP; } 
        }

        internal bool _IsEncrypted;
		/// <summary>
		/// True if the request message was encrypted.
		/// </summary>
        public bool IsEncrypted { 
            get { return _IsEncrypted; } 
        }

        internal bool _IsSigned;
		/// <summary>
		/// True if the request message was signed.
		/// </summary>
        public bool IsSigned { 
            get { return _IsSigned; } 
        }

        internal string _NameIDFormat;
		/// <summary>
		/// If the request stipulates a desired NameID format, it will be reported here.
		/// </summary>
        public string NameIDFormat { 
            get { return _NameIDFormat; } 
            set { _NameIDFormat = value; }
        }

        internal bool _ForceAuthn;
		/// <summary>
		/// If the request indicates the user should be forced to reauthenticate, it will be reported here.
		/// </summary>
        public bool ForceAuthn { 
            get { return _ForceAuthn; } 
            set { _ForceAuthn = value; }
        }

        internal bool _NonInteractive;
		/// <summary>
		/// If the request indicates the user must not be asked for input, it will be reported here.
		/// </summary>
        public bool NonInteractive { 
            get { return _NonInteractive; } 
            set { _NonInteractive = value; }
        }

        internal bool _Authenticated;
		/// <summary>
		/// Indicates whether the user has been logged in at this IdP.
		/// </summary>
        public bool Authenticated { 
            get { return _Authenticated; } 
            set { _Authenticated = value; }
        }

        internal int _Action;
		/// <summary>
		/// The action to perform.
		/// </summary>
        public int Action { 
            get { return _Action; } 
            set { _Action = value; }
        }
    }

    /// <summary>
    /// Read-only data about a connection that has been established.
    /// </summary>
    public class SAMLIdPServerConnectEventArgs : System.EventArgs {
   		internal string Charset;

        internal long _ConnectionId;
		/// <summary>
		/// The established connection identifier.
		/// </summary>
        public long ConnectionId { 
            get { return _ConnectionId; } 
        }

        internal string _RemoteAddress;
		/// <summary>
		/// The client IP address.
		/// </summary>
        public string RemoteAddress { 
            get { return _RemoteAddress; } 
        }

        internal int _RemotePort;
		/// <summary>
		/// The client port number.
		/// </summary>
        public int RemotePort { 
            get { return _RemotePort; } 
        }
    }

    /// <summary>
    /// Note the casing: this class uses ConnectionID, while the connect event uses ConnectionId.
    /// </summary>
    public class SAMLIdPServerDisconnectEventArgs : System.EventArgs {
   		internal string Charset;

        internal long _ConnectionID;
		/// <summary>
		/// The connection being closed.
		/// </summary>
        public long ConnectionID { 
            get { return _ConnectionID; } 
        }
    }
}
