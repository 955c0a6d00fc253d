/*
 * Supplies the supporting types for a WebSocket server component: an exception type, a license
 * provider, and one EventArgs class for each event the server raises. The exception adds no state
 * and passes every constructor and serialization call to SecureBlackboxException. The license
 * provider uses a saved runtime key when the context has one. Otherwise it looks a key up and
 * stores it in the LicenseContext. Each event-args class keeps its data in internal fields that
 * code in the same assembly fills in. Handlers read those fields through public properties and can
 * write back only through the few properties that have setters.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using nsoftware.SecureBlackbox;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The exception that is thrown when an error occurs in Websocketserver.
	/// </summary>
	[System.SerializableAttribute]
	public class SecureBlackboxWebsocketserverException : SecureBlackboxException {
		
		
		public SecureBlackboxWebsocketserverException()
			: base() { }

		public SecureBlackboxWebsocketserverException(String msg)
			: base(msg) { }

		public SecureBlackboxWebsocketserverException(String msg, Exception e)
			: base(msg, e) { }

		/// <summary>
		/// This is the deserialization constructor of the ISerializable pattern, so a serialized
		/// instance can be rebuilt; the base class restores all state.
		/// </summary>
		protected SecureBlackboxWebsocketserverException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }

        /// <summary>
        /// No fields are added here, so the serialized form is exactly the one the base class
        /// writes.
        /// </summary>
        [System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
		}

        /// <summary>
        /// Wraps a value of the library's internal exception type; the conversion to message and
        /// state is left to the base constructor.
        /// </summary>
        internal SecureBlackboxWebsocketserverException(sbx220w.zi e) : base(e) { }
	}
 
   internal sealed class WebsocketclientExtraValues : LicenseProvider {
        public override License GetLicense(LicenseContext context, Type type, object instance, Boolean allowExceptions) {       
            int len = 0;
            K lic = null;
        
            // Without a context there is nothing to read or save, so no license object is
            // returned. The later path instead returns one built from null.
            if (context == null) return null;
        
            // A previously saved key is consulted only at runtime; in design-time mode control
            // goes straight to the lookup-and-save step below.
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string resourceString = null;

                try {
                    // A SecurityException from the context is swallowed, so a restricted
                    // environment falls through to the lookup below instead of failing here.
                    resourceString = context.GetSavedLicenseKey(type, null);
                } catch (System.Security.SecurityException) {
                }

                if (resourceString != null) {
                    // Encoding.Default depends on the machine's code page. The appended "\0" makes
                    // the byte array end in a zero byte after the key text.
                    lic = new K(System.Text.Encoding.Default.GetBytes(resourceString + "\0"));
                    // The cast throws InvalidCastException when instance is not a Websocketclient
                    // or a derived type. A null instance makes the next line throw
                    // NullReferenceException.
                    Websocketclient l = (Websocketclient) instance;
                    // The component instance is given the same key string the license was just
                    // built from.
                    l.RuntimeLicense = resourceString;
                }

                if (lic != null) return lic;
            }

            if (lic == null) {
                string licenseKey = null;

                try {
                    // Any exception is swallowed, which leaves licenseKey null so nothing is
                    // saved. len is passed by reference but not read afterwards in this method.
                    licenseKey = f.S(880, type, ref len);
                } catch (Exception) {
                }
                if (licenseKey != null){
                    // Storing the key in the context lets a later runtime call get it back through
                    // GetSavedLicenseKey at the start of this method.
                    context.SetSavedLicenseKey(type, licenseKey);
                }
            }
            // This is reached in design-time mode or when no saved key was found. The license
            // returned here is built from null whether or not a key was just saved.
            return new K(null);
        }
    }
	#region EventArg Classes
	/// <summary>
	///  Fired when supercore interception takes place.
	/// </summary>
	public class WebsocketserverSupercoreInterceptEventArgs : EventArgs {
		public int OpId { get { return _opId; } }
		public String Id { get { return _id; } }
		public Object Obj { get { return _obj; } }
		/// <summary>
		/// Charset is the only member of this class a handler can change, and it starts null. OpId,
		/// Id and Obj are read-only.
		/// </summary>
		public string Charset { get { return _charset;  } set { _charset = value; } }

		internal string _charset = null;
		internal int _opId;
		internal String _id = null;
		internal Object _obj = null;
	}
	/// <summary>
	///  Fired when a connection request arrives.
	/// </summary>
	public class WebsocketserverAcceptEventArgs : EventArgs {
		
		/// <summary>
		/// These args carry only the remote endpoint and no ConnectionID, unlike the per-connection
		/// args below.
		/// </summary>
		public string RemoteAddress { get { return _RemoteAddress; } }
		
		public int RemotePort { get { return _RemotePort; } }
		
		/// <summary>
		/// Accept is writable by the handler and its field starts false.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		

		/// <summary>
		/// In this class and every one after it, Charset is an internal field that handlers cannot
		/// see, unlike the public Charset on the intercept args.
		/// </summary>
		internal string Charset = null;
		internal string _RemoteAddress = null;
		internal int _RemotePort = 0;
		internal bool _Accept = false;
	}

	/// <summary>
	///  Fires when a client attempts to authenticate.
	/// </summary>
	public class WebsocketserverAuthAttemptEventArgs : EventArgs {
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		public string HTTPMethod { get { return _HTTPMethod; } }
		
		public string URI { get { return _URI; } }
		
		public string AuthMethod { get { return _AuthMethod; } }
		
		public string Username { get { return _Username; } }
		
		/// <summary>
		/// The password is exposed as a plain string for the handler to check.
		/// </summary>
		public string Password { get { return _Password; } }
		
		/// <summary>
		/// Allow is the only writable member here; its field starts false, so it stays false unless
		/// something sets it.
		/// </summary>
		public bool Allow { get { return _Allow; } set { _Allow = value; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _HTTPMethod = null;
		internal string _URI = null;
		internal string _AuthMethod = null;
		internal string _Username = null;
		internal string _Password = null;
		internal bool _Allow = false;
	}

	/// <summary>
	///  Information about the incoming data.
	/// </summary>
	public class WebsocketserverBinaryDataEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		/// <summary>
		/// The getter returns the stored array itself, not a copy, so a handler that changes its
		/// elements changes the stored data.
		/// </summary>
		public byte[] Buffer { get { return _Buffer; } }
		
		public bool Last { get { return _Last; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal byte[] _Buffer = null;
		internal bool _Last = false;
	}

	/// <summary>
	///  Fired when a client connects.
	/// </summary>
	public class WebsocketserverConnectEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		public string RemoteAddress { get { return _RemoteAddress; } }
		
		public int RemotePort { get { return _RemotePort; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _RemoteAddress = null;
		internal int _RemotePort = 0;
	}

	/// <summary>
	///  Fires when the component receives a plain non-HTTP non-WebSocket data from the client.
	/// </summary>
	public class WebsocketserverDataEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		/// <summary>
		/// As with the binary-data args, the stored array is returned directly, without copying.
		/// </summary>
		public byte[] Buffer { get { return _Buffer; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal byte[] _Buffer = null;
	}

	/// <summary>
	///  Fire when a client disconnects.
	/// </summary>
	public class WebsocketserverDisconnectEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
	}

	/// <summary>
	///  Information about errors during data delivery.
	/// </summary>
	public class WebsocketserverErrorEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		/// <summary>
		/// ErrorCode and Description are read-only; their fields start at 0 and null.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		
		public string Description { get { return _Description; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	/// <summary>
	///  Handles an external signing request.
	/// </summary>
	public class WebsocketserverExternalSignEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		public string OperationId { get { return _OperationId; } }
		
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		
		public string Pars { get { return _Pars; } }
		
		public string Data { get { return _Data; } }
		
		/// <summary>
		/// SignedData is the only writable member of this class. It starts null, so a reader sees
		/// null unless some handler assigns it.
		/// </summary>
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _OperationId = null;
		internal string _HashAlgorithm = null;
		internal string _Pars = null;
		internal string _Data = null;
		internal string _SignedData = null;
	}

	/// <summary>
	///  Fires when client's GET request is received by the server.
	/// </summary>
	public class WebsocketserverGetRequestEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		public string URI { get { return _URI; } }
		
		/// <summary>
		/// Handled is writable and its field starts false.
		/// </summary>
		public bool Handled { get { return _Handled; } set { _Handled = value; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _URI = null;
		internal bool _Handled = false;
	}

	/// <summary>
	///  Fires when client's response to keep-alive notification is received.
	/// </summary>
	public class WebsocketserverKeepAliveResponseEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
	}

	/// <summary>
	///  Notifies the application about an asynchronous event.
	/// </summary>
	public class WebsocketserverNotificationEventArgs : EventArgs {		
		
		/// <summary>
		/// Notification args carry no ConnectionID; they hold only an event identifier and its
		/// parameter string.
		/// </summary>
		public string EventID { get { return _EventID; } }
		
		public string EventParam { get { return _EventParam; } }
		

		internal string Charset = null;
		internal string _EventID = null;
		internal string _EventParam = null;
	}

	/// <summary>
	///  Information about the incoming data.
	/// </summary>
	public class WebsocketserverTextDataEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		public string Text { get { return _Text; } }
		
		public bool Last { get { return _Last; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _Text = null;
		internal bool _Last = false;
	}

	/// <summary>
	///  Fires when TLS layer is about to validate connection's certificate.
	/// </summary>
	public class WebsocketserverTLSCertValidateEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		/// <summary>
		/// Accept is the only writable member here; its field starts false.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal bool _Accept = false;
	}

	/// <summary>
	///  Signals successful establishment of a secure connection.
	/// </summary>
	public class WebsocketserverTLSEstablishedEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
	}

	/// <summary>
	///  Signals the initiation of a new TLS handshake.
	/// </summary>
	public class WebsocketserverTLSHandshakeEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		public string ServerName { get { return _ServerName; } }
	
		/// <summary>
		/// Abort is writable and its field starts false, so nothing is aborted on its account
		/// unless it is set to true.
		/// </summary>
		public bool Abort { get { return _Abort; } set { _Abort = value; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _ServerName = null;
		internal bool _Abort = false;
	}

	/// <summary>
	///  Return a pre-shared key for the PSK client.
	/// </summary>
	public class WebsocketserverTLSPSKEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		
		public string Identity { get { return _Identity; } }
		
		/// <summary>
		/// PSK and Ciphersuite both have setters so the handler can fill them in. Both fields start
		/// null.
		/// </summary>
		public string PSK { get { return _PSK; } set { _PSK = value; } }
		
		public string Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }
		

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _Identity = null;
		internal string _PSK = null;
		internal string _Ciphersuite = null;
	}

	/// <summary>
	///  Signals TLS connection shutdown.
	/// </summary>
	public class WebsocketserverTLSShutdownEventArgs : EventArgs {		
		
		public long ConnectionID { get { return _ConnectionID; } }
		

		internal string Charset = null;
		/// <summary>
		/// As in the other connection-scoped args, only the ConnectionID is carried, and its field
		/// starts at 0.
		/// </summary>
		internal long _ConnectionID = 0;
	}




	#endregion
}
