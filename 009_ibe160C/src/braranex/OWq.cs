namespace braranex {
	using System.Collections;

	#pragma warning disable 1591
	#pragma warning disable 1570

	/// <summary>
	///  An OFTP2 server (receiver)
	/// </summary>
	internal sealed class OWq : sM {
		private ONM component = null;
	
		private string serverSfid = "";
		private string serverSsid = "";
		private string serverPassword = "";
		private string tempPath = "";
		/// <summary>
		/// Trusted certificate list loaded by PN; it can be changed through the TrustedCertsData
		/// setting.
		/// </summary>
		private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
		private bool friendlyLogFormat = true;
		private bool deleteOnError = true;
		private bool failOnUntrustedCert = true;
		private bool signNerpCreator = true;
		private bool fireEndResponseOnSend = true;
		private bool disconnectAfterEndSession = true;
		private bool allowRouting = true;
		private bool simplifyTransferEvent = false;
		private bool sendCdAfterEfpa = false;
		private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
		/// <summary>
		/// Store type and subject used by S to prepare exchange certificate files.
		/// </summary>
		private int exchangeCertStoreType = 8;
		private string exchangeCertSubject = "*";
		private string receivedFileNameFormat = "%VirtualFileName%";
		private int certificateType = 0;
		private int recipientCertificateType = 0;
		private int followRedirects = 0;
		private pA envelopedData = null;
		private pA nerpData = null;
		private pA userData = null;
		private pA compressedData = null;
		private pA signedData = null;
		private fL certSettings = new fL();
	
		//
		// the constructor for the OWq class:
		//
		// keeps the owning component, if given, and resets the object
		public OWq(object owner, object config) : base(owner, config) {
			if (owner is ONM) {
				this.component = (ONM)owner;
			}

		    // Reset runs at construction so the bindings always start from the same defaults.
		    Bp();
		}
	
		//
		// the reset method for the class:
		//
		// resets the bindings in the object  
		public override void Bp() {
		    // Reset binds to all local addresses ("*") with 60 and port 3305.
		    Bi("*");
		    k(60);
		    Bx(3305);
		}
		
		// returns the data for the current certificate type
		public pA P() {
			return a(certificateType);
		}
	
		//
		// the geta method for the class:
		//
		// returns the proper object associated with the type parameter
		// esentially a switch
		public pA a(int type) {
			switch (type) {
			// Types 0 and 1 both read the signed data, since type 0 stores the same object in all
			// four non-NERP slots.
			case 0:
			case 1:
				return signedData; /*CodeB_Signed*/
			case 2:
				return envelopedData; /*CodeB_Enveloped*/
			case 3:
				return compressedData; /*Compression*/
			case 4:
				return userData; /*UserData*/
			case 10:
				return nerpData; /*CodeB_NERP*/
			// Any type other than 0 to 4 or 10 gives null.
			default:
				return null;
			}
		}
		
		//
		// the seta method for the class:
		//
		// checks the data and stores it for the current certificate type
		public void Y(pA data) {
	
			// The data is checked before it is stored; when FailOnUntrustedCert is true a failed
			// check throws and nothing is stored, otherwise an error event fires and the data is
			// still stored.
			Q(data);
	
			switch (certificateType) {
			case 0:
				//set all
				compressedData = userData = signedData = envelopedData = data;
				nerpData = null;
				break;
			case 1:
				signedData = data; /*CodeB_Signed*/
				break;
			case 2:
				envelopedData = data; /*CodeB_Enveloped*/
				break;
			case 3:
				compressedData = data; /*Compression*/
				break;
			case 4:
				userData = data; /*UserData*/
				break;
			case 10:
				nerpData = data; /*CodeB_NERP*/
				break;
			}
		}
	
		//
		// the geta method for the class:
		//
		// returns the server SFID
		public string b() {
			return serverSfid;
		}
	
		//
		// the seta method for the class:
		//
		// sets the server SFID
		public void b(string value) {
			serverSfid = value;
		}
	
		//
		// the geta method for the class:
		// 
		// returns the server SSID
		public string R() {
			return serverSsid;
		}
	
		//
		// the seta method for the class:
		//
		// sets the server SSID
		public void F(string value) {
			serverSsid = value;
		}
	
		//
		// the geta method for the class:
		//
		// returns the server password
		public string w() {
			return serverPassword;
		}
	
		//
		// the seta method for the class:
		//
		// sets the server password
		public void u(string value) {
			serverPassword = value;
		}
	
		//
		// the geta method for the class:
		//
		// returns a bool whether or not the 
		// server is currently listening
		public bool v() {
			// State 3 is the value S writes for not listening, so every other state counts as
			// listening.
			return Jy() != 3;
		}
	
		//
		// the geta method for the class:
		//
		// returns the certificate settings
		public fL j() {
			return certSettings;
		}
	
		//
		// the seta method for the class:
		//
		// sets whether or not to listen on the port
		// specified by the user
		public void S(bool listening) {
			// Listening maps to state 1 and not listening to state 3, matching the test in v.
			mu(listening ? 1 : 3);
		}
	
		//
		// the geta method for the class:
		//
		// returns the certificate type
		public int I() {
			return certificateType;
		}
	
		//
		// the geta method for the class:
		//
		// returns the format in which the date
		// should be formatted (VirtualFileDate)
		public string t() {
			return virtualFileDateFormat;
		}
	
		//
		// the seta method for the class:
		//
		// sets the certificate type
		public void P(int value) {
			certificateType = value;
		}
	
		//
		// the geta method for the class:
		//
		// returns the type of certificate
		// used to identify the recipient
		public int c() {
			return recipientCertificateType;
		}
	
		//
		// the seta method for the class:
		//
		// sets the type of certificate
		// used to identify the recipient
		public void I(int value) {
			recipientCertificateType = value;
		}
	
		//
		// the geta method for the class:
		//
		// returns a bool indicating whether or not
		// to sign NERPs created internally by the component
		public bool L() {
			return signNerpCreator;
		}
	
		//
		// the geta method for the class:
		//
		// returns a bool indicating whether or not to
		// fire the end response event on send
		public bool z() {
			return fireEndResponseOnSend;
		}
	
		//
		// the geta method for the class:
		//
		// returns a bool indicating whether or not to 
		// disconnect after the end of the session
		public bool Px() {
			return disconnectAfterEndSession;
		}
	
		//
		// the geta method for the class:
		//
		// returns a bool for whether or not 
		// routing is allowed
		public bool PP() {
			return allowRouting;
		}
	
		//
		// the geta method for the class:
		//
		// returns a bool for whether or not to 
		// simplify transfer events or not
		public bool Pb() {
			return simplifyTransferEvent;
		}
	
		//
		// the geta method for the class:
		//
		// returns a bool for whether or not
		// to send a CD after the EFPA
		public bool PO() {
			return sendCdAfterEfpa;
		}
	
		//
		// the seta method for the class:
		//
		// sets a bool indicating if internally created NERPs are to be signed
		// and passes it on to every connection
		public void n(bool value) {
			signNerpCreator = value;
			// Only connections already open are updated here; connections accepted later get the
			// value from O.
			System.Collections.IEnumerator keys = At.I((IDictionary)ajy);
			while (keys.MoveNext()) {
				object key = keys.Current;
				OWb connection = (OWb)w(key);
				connection.JS(value);
			}
		}
	
		//
		// the geta method for the class:
		//
		// returns a bool indicating whether or not the
		// friendly log format is used
		public bool PR() {
			return friendlyLogFormat;
		}
	
		//
		// the geta method for the class:
		//
		// returns a bool indicating whether or not the component will
		// delete the file after an error is encountered
		public bool Pf() {
			return deleteOnError;
		}
	
		// passes the file data on to the given connection
		public void M(string connectionId, string virtualFileName, string fileName, string certificateData) {
			((OWb)w(connectionId)).v(virtualFileName, fileName, certificateData);
		}
	
		//
		// the senddata method for the class:
		//
		// prepares the exchange certificate file and passes it on to the given connection,
		// the prepared file is cleaned up afterwards
		public void S(string connectionId, string virtualFileName, string fileName, int type) {
		    bool prepared = false;
			try {
			    // The path returned here replaces fileName, so the finally block deletes the
			    // prepared file and never the caller's original; prepared stays false if
			    // preparation throws, so nothing is deleted then.
			    fileName = OWH.I(fileName, exchangeCertStoreType, exchangeCertSubject, tempPath); 
			    prepared = true;
				M(connectionId, virtualFileName, fileName, OWy.M(type));
			} finally {
			    // Cleanup runs even when sending fails, so a prepared exchange certificate file is
			    // not left in the temp path.
			    if (prepared) {
			        gJ file = new gJ(fileName);
			        file.h();
			    }
			}
		}
	
		// acknowledges the transfer on the given connection
		public void R(string connectionId) {
			((OWb)w(connectionId)).Wq();
		}
	
		// passes an end response on to the given connection
		public void K(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
			((OWb)w(connectionId)).Y(virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature);
		}
	
		// loads the trusted certificates data
		public void PN() {
			OWH.a(trustedCertsData, certSettings, ((Lq)this).j(), followRedirects);
		}
	
		//
		// the seta method for the class:
		//
		// checks the given data; on failure throws or fires an error,
		// depending on FailOnUntrustedCert
		public void Q(pA data) {
			try {
				OWH.R(data, certSettings);
			} catch (System.Exception ex) {
				string message = Mz.M(ex);
				// Code 690 is used both for the thrown exception and for the error event, so
				// callers see the same code whichever way FailOnUntrustedCert is set.
				if (failOnUntrustedCert) throw new braranex.Mz(690, message);
				// Reached only when FailOnUntrustedCert is false; the check failure is reported
				// and execution continues.
				FireError(690, message);
			}
		}
		// Listening can not be set until the ServerSSID has been set
	    public override void NB(bool listening) {
	    	// Whitespace alone counts as unset; turning listening off is always allowed.
	    	if (listening && R().Trim().Length == 0) {
				throw new braranex.Mz(672, "ServerSSID must be set before Listening is set to true.");
			}
			base.NB(listening);
		}
	
		//
		// the get method for the class:
		//
		// gets or sets the configuration settings
		protected internal override string BA(My setting) {
			OWb connection;
			pA checkData;
			// With no connection id the setting applies to the server and is pushed to all open
			// connections; with an id it applies to that connection only.
			if (setting.k("TempPath")) {
				if (!Mq.ED(setting.j())) {
					if (setting.o()) {
						return tempPath;
					} else {
						tempPath = setting.v();
						// Open connections keep their own temp path unless it is pushed to them
						// here.
						Pq();
					}
				} else {
					connection = (OWb)w(setting.j());
					if (setting.o()) {
						return connection.WI();
					} else {
						connection.JP(setting.v());
					}
				}
			} else if (setting.k("TrustedCertsData")) {
				if (setting.o()) {
					return trustedCertsData;
				} else {
					trustedCertsData = setting.v();
				}
			} else if (setting.k("FriendlyLogFormat")) {
				if (setting.o()) {
					return friendlyLogFormat ? "True" : "False";
				} else {
					friendlyLogFormat = setting.e();
				}
			} else if (setting.k("DeleteOnError")) {
				if (setting.o()) {
					return deleteOnError ? "True" : "False";
				} else {
					deleteOnError = setting.e();
				}
			} else if (setting.k("FollowRedirects")) {
				if (setting.o()) {
					return "" + followRedirects;
				} else {
					followRedirects = setting.b();
				}
			} else if (setting.k("CertificateType")) {
				// A connection id that matches no connection is ignored for both reading and
				// writing, and reading then falls through to the empty string at the end.
				if (setting.j().Length > 0) {
					connection = (OWb)w(setting.j());
					if (connection != null) {
						// Reading returns here; writing goes on to the next line.
						if (setting.o()) return "" + connection.d();
						connection.X(setting.b());
					}
				} else {
					if (setting.o()) {
						return "" + I();
					}
					P(setting.b());
				}
			} else if (setting.k("CertificateStore") && !setting.o()) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					connection.M(setting.g());
				}
			} else if (setting.k("CertificateStoreType") && !setting.o()) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					connection.a(setting.b());
				}
			} else if (setting.k("CertificatePassword") && !setting.o()) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					connection.t(setting.g());
				}
			} else if (setting.k("CertificateSubject") && !setting.o()) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					connection.P(setting.g());
				}
			} else if (setting.k("RecipientCertificateType")) {
				if (setting.o()) {
					return "" + c();
				}
				I(setting.b());
			} else if (setting.k("FailOnUntrustedCert")) {
				if (setting.o()) {
					return failOnUntrustedCert ? "True" : "False";
				} else {
					failOnUntrustedCert = setting.e();
				}
			} else if (setting.k("AllowRouting")) {
				if (setting.o()) {
					return allowRouting ? "True" : "False";
				} else {
					allowRouting = setting.e();
				}
			} else if (setting.k("SimplifyTransferEvent")) {
				if (setting.o()) {
					return simplifyTransferEvent ? "True" : "False";
				} else {
					simplifyTransferEvent = setting.e();
				}
			} else if (setting.k("VirtualFileDateFormat")) {
				if (setting.o()) {
					return virtualFileDateFormat;
				} else {
					virtualFileDateFormat = setting.g();
				}
			} else if (setting.k("ReceivedFileDescription") && setting.o()) {
				// Read-only; an unknown connection gives an empty string.
				connection = (OWb)w(setting.j());
				return connection == null ? "" : connection.P().g();
			} else if (setting.k("ReceivedFileEncryptionAlg") && setting.o()) {
				connection = (OWb)w(setting.j());
				// An unknown connection reports algorithm 0.
				return connection == null ? "0" : ("" + connection.P().ON());
			} else if (setting.k("SignNERPCreator")) {
				if (setting.o()) return L() ? "True" : "False";
				// Goes through n so that open connections are updated too.
				n(setting.e());
			} else if (setting.k("FireEndResponseOnSend")) {
				if (setting.o()) return z() ? "True" : "False";
				fireEndResponseOnSend = setting.e();
			} else if (setting.k("DisconnectAfterEndSession")) {
				if (setting.o()) return Px() ? "True" : "False";
				disconnectAfterEndSession = setting.e();
			} else if (setting.k("ExchangeBufferSize")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return "" + connection.M().M();
					connection.M().k(setting.b());
				}
			} else if (setting.k("CreditCount")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return "" + connection.WU();
					connection.Jc(setting.b());
				}
			} else if (setting.k("ConnectionType")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return "" + connection.M().e();
					connection.M().u(setting.b());
				}
			} else if (setting.k("ReceivedConnectionType")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return "" + connection.b().e();
					connection.b().u(setting.b());
				}
			} else if (setting.k("FileDescription")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return connection.Y();
					connection.b(setting.g());
				}
			} else if (setting.k("ServerSFIDCode")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return connection.Wr();
					connection.Ja(setting.g());
				}
			} else if (setting.k("ServerSSIDCode")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return connection.WH();
					connection.Jt(setting.g());
				}
			} else if (setting.k("ServerPassword")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return connection.Wd();
					connection.Jy(setting.g());
				}
			} else if (setting.k("SendingFileDateTime")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return connection.u("SendingFileDateTime");
					connection.u("SendingFileDateTime=" + setting.g());
				}
			} else if (setting.k("ReceivedFileDateTime") && setting.o()) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					return connection.u("ReceivedFileDateTime");
				}
			} else if (setting.k("CheckCertTrusted") && !setting.o()) {
				// The value is checked as certificate data of store type 8 with subject "*"; the
				// result is the error message, or an empty string when the check passes.
				try {
					checkData = new pA(8, setting.g(), "", "*");
					OWH.R(checkData, certSettings);
				} catch (System.Exception ex) {
					return Mz.M(ex);
				}
				return "";
			} else if (setting.k("CDAfterSendEndResponse")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return "" + connection.WW();
					connection.Jh(setting.e());
				}
			} else if (setting.k("ChangeDirection") && setting.o()) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					connection.Wx();
				}
			} else if (setting.k("AllowRetry")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return "" + connection.WP();
					connection.JO(setting.e());
				}
			} else if (setting.k("Retry")) {
				connection = (OWb)w(setting.j());
				if (connection != null) {
					if (setting.o()) return "" + connection.WM();
					connection.JM(setting.e());
				}
			} else if (setting.k("ExchangeCertStoreType")) {
				if (setting.o()) return "" + exchangeCertStoreType;
				exchangeCertStoreType = setting.b();
			} else if (setting.k("ExchangeCertSubject")) {
				if (setting.o()) return exchangeCertSubject;
				exchangeCertSubject = setting.g();
			} else if (setting.k("ReceivedFileNameFormat")) {
				// Works like TempPath: with no connection id it sets the server format used for
				// new connections, with an id it changes that connection only.
				if (!Mq.ED(setting.j())) {
					if (setting.o()) return receivedFileNameFormat;
					receivedFileNameFormat = setting.g();
				} else {
					connection = (OWb)w(setting.j());
					if (connection != null) {
						if (setting.o()) return "" + connection.Ws();
						connection.JE(setting.g());
					}
				}
			} else if (setting.k("ReceivedFileName") && setting.o()) {
				connection = (OWb)w(setting.j());
				return connection == null ? "" : connection.Wg();
			} else if (setting.k("SendCDAfterEFPA")) {
				// Returned through bool.ToString, so the text is "True" or "False".
				if (setting.o()) return "" + sendCdAfterEfpa;
				sendCdAfterEfpa = setting.e();
			} else if (setting.k("OutgoingERPReasonCode") && setting.o()) {
				connection = (OWb)w(setting.j());
				return connection == null ? "" : "" + connection.WL();
			} else if (setting.k("OutgoingERPReasonText") && setting.o()) {
				connection = (OWb)w(setting.j());
				return connection == null ? "" : connection.WA();
			} else {
				return base.BA(setting);
			}
			// Returned after any write and after a read on an unknown connection.
			return "";
		}
	
		//
		// the retValue method for the class:
		//
		// creates the connection object for an accepted socket
		// and passes the server settings on to it
		protected internal override fW O(System.Net.Sockets.Socket socket, string connectionId) {
			// Each new connection gets a copy of the current server settings; later changes to
			// these fields reach open connections only where BA or n push them.
			OWb connection = new OWb(this, socket, base.A, connectionId);
			connection.Ja(serverSfid);
			connection.Jt(serverSsid);
			connection.Jy(serverPassword);
			connection.JP(tempPath);
			connection.JS(signNerpCreator);
			connection.JE(receivedFileNameFormat);
			return connection;
		}
	
		//
		// the retValue method for the class:
		//
		// passes the temp path on to every connection
		private void Pq() {
			// The connection table is locked so connections cannot be added or removed while the
			// temp path is pushed.
			object syncRoot = base.A;
			System.Threading.Monitor.Enter(syncRoot);
			try {
				System.Collections.IEnumerator keys = At.I((IDictionary)base.t());
				// A failure on one connection ends the loop without an error; connections after it
				// keep the old temp path.
				try { 
					while (keys.MoveNext()) {
						string key = (string)keys.Current;
						OWb connection = (OWb)At.p(base.t(), key);
						connection.JP(tempPath);
					}
				} catch (System.Exception) {
				}
			} finally {
				System.Threading.Monitor.Exit(syncRoot);
			}
		}
	
		//
		// the FireAcceptConnection method for the class:
		//
		// forwards the event to the component
		public void Y(string connectionId, string clientSsid, string clientPassword, int version, int[] errorCode, bool[] accept, int[] reasonCode, string[] reasonText) {
			// With no owning component the event is dropped, and the output arrays keep whatever
			// values the caller put in them.
			if (component != null) {
				component.FireAcceptConnection(connectionId, clientSsid, clientPassword, version, errorCode, accept, reasonCode, reasonText);
			}
		}
	
		//
		// the FireAcceptFile method for the class:
		//
		// forwards the event to the component
		public void d(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] fileName, bool[] overwrite, int[] errorCode, string[] errorDescription) {
			if (component != null) {
				component.FireAcceptFile(connectionId, virtualFileName, virtualFileDate, destination, originator, accept, fileName, overwrite, errorCode, errorDescription);
			}
		}
	
		//
		// the FireConnectionRequest method for the class:
		//
		// forwards the event to the component
		protected internal override void l(string address, int port, bool[] accept) {
		    if (component != null) {
				component.FireConnectionRequest(address, port, accept);
			}
		}
		
		//
		// the FireConnected method for the class:
		//
		// forwards the event to the component
		protected internal override void J(string connectionId, int statusCode, string description) {
			if (component != null) {
				component.FireConnected(connectionId, statusCode, description);
			}
		}
		
		//
		// the FireDisconnected method for the class:
		//
		// forwards the event to the component
		protected internal override void G(string connectionId, int statusCode, string description) {
			if (component != null) {
				component.FireDisconnected(connectionId, statusCode, description);
			}
		}
		
		//
		// the FireError method for the class:
		//
		// forwards the event to the component
		protected internal override void s(string connectionId, int errorCode, string description) {
			if (component != null) {
				component.FireError(connectionId, errorCode, description);
			}
		}
	
		//
		// the FireEndTransfer method for the class:
		//
		// forwards the event to the component
		public void a(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long bytesTransferred, string fileHash, bool[] sendEndResponse) {
			if (component != null) {
				component.FireEndTransfer(connectionId, direction, localFile, virtualFileName, virtualFileDate, destination, originator, reasonCode, reasonText, bytesTransferred, fileHash, sendEndResponse);
			}
		}
	
		//
		// the FirePITrail method for the class:
		//
		// forwards the event to the component
		public void P(string connectionId, int direction, byte[] commandId, int length, string description) {
			if (component != null) {
				component.FirePITrail(connectionId, direction, commandId, length, description);
			}
		}
	
		//
		// the FireReadyToSend method for the class:
		//
		// forwards the event to the component
		public override void NC(string connectionId) {
			if (component != null) {
				component.FireReadyToSend(connectionId);
			}
		}
	
		//
		// the FireStartTransfer method for the class:
		//
		// forwards the event to the component
		public void Q(string connectionId, int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator) {
			if (component != null) {
				component.FireStartTransfer(connectionId, direction, localFile, virtualFileName, virtualFileDate, destination, originator);
			}
		}
	
		//
		// the FireTransfer method for the class:
		//
		// forwards the event to the component
		public void o(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text) {
			if (component != null) {
				component.FireTransfer(connectionId, direction, localFile, virtualFileName, virtualFileDate, destination, originator, bytesTransferred, text);
			}
		}
	
		//
		// the FireCertificateReceived method for the class:
		//
		// forwards the event to the component
		public void t(string connectionId, string certificate, int certificateType) {
			if (component != null) {
				component.FireCertificateReceived(connectionId, certificate, certificateType);
			}
		}
	
		//
		// the FireEndResponse method for the class:
		//
		// forwards the event to the component
		public void s(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) {
			// The end response event is forwarded only while uf is null.
			if (uf == null && component != null) {
				component.FireEndResponse(connectionId, virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature, direction);
			}
		}
	}
}
