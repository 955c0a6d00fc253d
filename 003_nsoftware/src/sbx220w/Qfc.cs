/*
 * Serves timestamp replies over HTTPS for POSTs to requestPath, and can also answer one timestamp
 * request passed in as bytes. Both paths load the request into a TElFileTSPServer that uses
 * certStorage and defaultPolicy, then call BuildReply. BuildReply sets the TSA name, accuracy, a
 * random serial and the current time, and lets the owning QfK accept or reject the request and
 * change the time. Iw checks the signing certificate and its private key and fills certStorage
 * before the base start; S(byte[], bool) refills it itself. The remaining overrides forward
 * socket, TLS and error events to the owner when one is set.
 */
using System;
using System.IO;

using sbw;
using zp;

using sbx220w;
using nsoftware.async;

namespace sbx220w {
	public class Qfc : xv {
		private const int HttpMethodPost = 1;
		
		/// <summary>
		/// Set only by kG, and only when the component is a QfK. Without an owner, every request is
		/// accepted with the server's own time.
		/// </summary>
		protected QfK owner;
		protected Qnc signingCert;
		protected QnT ownCertificates;
		protected QnT certificates;
		/// <summary>
		/// Holds the signing certificate followed by ownCertificates. It is refilled in Iw and in
		/// S, and handed to each TSP server.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
		protected string requestPath;
		protected string defaultPolicy;
		protected string tsaName;
		/// <summary>
		/// Accuracy in microseconds; 0 or less leaves accuracy out of the reply.
		/// </summary>
		protected long accuracy;
		
		protected override SBSSLServer.TElSimpleSSLServer Ih() {
			SBSSLServer.TElSimpleSSLServer server = new SBHTTPSServer.TElSimpleHTTPSServer();
			u = server as SBHTTPSServer.TElSimpleHTTPSServer;
			u.HomePage = "/";
			return server;
		}
		
		protected override void kG(object component, object context) {
			if (component is QfK)
				owner = (QfK)component;
		}
		
		/// <summary>
		/// Fills the reply fields and saves the reply into a new memory stream rewound to position
		/// 0. If SaveReplyToStream fails, the stream goes through zE.J and that value is returned;
		/// callers treat a null stream as a failure.
		/// </summary>
		protected System.IO.Stream BuildReply(long connectionId, SBTSPServer.TElFileTSPServer server, int status, int failureInfo, bool tokenOnly) {
			byte[] serial = null;
			System.IO.Stream output;
			output = new System.IO.MemoryStream();
			string name = this.tsaName;
			int nameLength;
			if (name != null) {
				nameLength = name.Length;
			} else {
				nameLength = 0;
			}
			if (nameLength > 0) {
				server.TSPInfo.TSANameSet = true;
				// A tsaName that passes the "://" check is stored as a URI. Otherwise it is tried
				// as a distinguished-name string, and if that parse fails it is stored as a DNS
				// name.
				if (zE.E(this.tsaName, "://") >= zE.S()) {
					server.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
					server.TSPInfo.TSAName.UniformResourceIdentifier = this.tsaName;
				} else {
					if (server.TSPInfo.TSAName.DirectoryName.LoadFromDNString(this.tsaName, true)) {
						server.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnDirectoryName;
					} else {
						server.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnDNSName;
						server.TSPInfo.TSAName.DNSName = this.tsaName;
					}
					
				}
				
			}
			
			// The value is split into parts; for example, 2500300 gives 2 seconds, 500
			// milliseconds and 300 microseconds.
			if (accuracy > 0L) {
				server.TSPInfo.AccuracySet = true;
				server.TSPInfo.AccuracySec = (int)(accuracy / 1000000);
				server.TSPInfo.AccuracyMilli = (int)(accuracy % 1000000 / 1000);
				server.TSPInfo.AccuracyMicro = (int)(accuracy % 1000);
			}
			
			// A new 16-byte serial is filled with SBRndGenerate on every reply.
			serial = zE.g(serial, 16);
			SBRandom.__Global.SBRndGenerate(serial, 0, (serial != null ? serial.Length : 0));
			server.TSPInfo.SerialNumber = serial;
			server.TSPInfo.Time = SBDateUtils.__Global.DateTimeUtcNow();
			// The flag starts true, so the request is accepted unless the owner clears it, which
			// turns the reply into status 2 with failure info 1. The time is read back from
			// timeRef only when an owner exists.
			bool[] acceptRef = zE.GP(true);
			string[] timeRef = zE.Gc(zE.M(server.TSPInfo.Time));
			if (owner != null) {
				owner.FireTimestampRequest(connectionId, QOG.Yq(server.TSPInfo.HashAlgorithm), server.MessageImprint, timeRef, acceptRef);
				if (!zE.GQ(acceptRef)) {
					status = 2;
					failureInfo = 1;
				}
				server.TSPInfo.Time = zE.i(zE.GA(timeRef));
			}
			server.ProduceTspTokenOnly = tokenOnly;
			
			if (!server.SaveReplyToStream(status, failureInfo, output)) {
				object outputObj = output;
				zE.J(ref outputObj);
				output = (System.IO.Stream)outputObj;
				return output;
			}
			
			SBStreams.__Global.SetStreamPosition(output, 0L);
			return output;
		}
		
		public Qnc S() {
			return signingCert;
		}
		
		public void O(Qnc value) {
			object certObj = signingCert;
			zE.J(ref certObj);
			signingCert = (Qnc)certObj;
			if (value != null) {
				signingCert = new Qnc();
				value.A.Clone((SBX509.TElX509Certificate)signingCert.A, true);
			}
			
		}
		
		public QnT a() {
			return certificates;
		}
		
		/// <summary>
		/// A value that is neither the current list nor the own list is copied into ownCertificates
		/// through ku. Null clears the own list and sets the public field to null.
		/// </summary>
		public void H(QnT value) {
			if (value != certificates && value != ownCertificates) {
				if (value != null) {
					ownCertificates.ku((zm)value);
					certificates = ownCertificates;
				} else {
					ownCertificates.Clear();
					certificates = null;
				}
			}
			
		}
		
		public string f() {
			return requestPath;
		}
		
		public void S(string value) {
			requestPath = value;
		}
		
		public string d() {
			return defaultPolicy;
		}
		
		public void U(string value) {
			defaultPolicy = value;
		}
		
		public string M() {
			return this.tsaName;
		}
		
		public void M(string value) {
			this.tsaName = value;
		}
		
		public long H() {
			return accuracy;
		}
		
		public void W(long value) {
			accuracy = value;
		}
		
		protected override void Lu(object sender) {
			if (owner != null) owner.FireTLSEstablished(this.Q(sender));
		}
		
		protected override void ky(object sender, SBUtils.TSBCloseReason closeReason) {
			if (owner != null) owner.FireTLSShutdown(this.Q(sender));
		}
		
		protected override void G(object sender, SBSocket.TElSocket socket, ref bool accept) {
			if (owner != null) {
				bool[] acceptRef = zE.GP(accept);
				owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = zE.GQ(acceptRef);
			}
			
		}
		
		protected override void A(object sender, long connectionId, SBSocket.TElSocket socket) {
			if (owner != null) owner.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}
		
		protected override void Ly(object sender) {
			if (owner != null) owner.FireDisconnect(this.Q(sender));
		}
		
		protected override void m(object sender, int errorCode, bool fatal, bool remote) {
			if (fatal) {
				ejx = 2;
			} else {
				ejx = 1;
			}
			
			if (remote) {
				ejw = 1;
			} else {
				ejw = 0;
			}
			
			if (owner != null) owner.FireError(this.Q(sender), errorCode, "");
		}
		
		protected override void m(object sender, long connectionId, byte[] data) {
		}
		
		/// <summary>
		/// Only a certificate that stands alone or is first in its chain is put to the owner,
		/// starting from rejection; other chain members are marked valid.
		/// </summary>
		protected override void o(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason) {
			if (certificate.Chain != null ? certificate.Chain[0].Equals(certificate) : true) {
				bool[] acceptRef;
				acceptRef = zE.GP(false);
				if (owner != null) owner.FireTLSCertValidate(this.Q(sender), acceptRef);
				if (zE.GQ(acceptRef)) {
					validity = SBX509.TSBCertificateValidity.cvOk;
				} else {
					validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
				
			} else {
				validity = SBX509.TSBCertificateValidity.cvOk;
			}
			
		}
		
		protected override void A(object sender, long connectionId, string text, int value) {
		}
		
		protected override void F(object sender, long connectionId, string first, string second, string third, string fourth, string fifth, ref bool allow) {
			bool[] allowRef;
			allowRef = zE.GP(allow);
			if (owner != null) owner.FireAuthAttempt(connectionId, first, second, third, fourth, fifth, allowRef);
			allow = zE.GQ(allowRef);
		}
		
		/// <summary>
		/// Only a POST whose URL equals requestPath is handled here. Any other method or path gets
		/// 405 and then goes on to base.e.
		/// </summary>
		protected override void e(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams requestParams, SBHTTPSServer.TElHTTPServerResponseParams responseParams, ref bool handled) {
			if ((int)requestParams.Method == HttpMethodPost && SBStrUtils.__Global.StringEquals(requestParams.URL, requestPath)) {
				handled = true;
				string contentType = u.GetRequestHeader(connectionId, "Content-Type");
				// A Content-Type other than application/timestamp-query ends the request with 415
				// before any TSP work is done.
				if (!SBStrUtils.__Global.StringEquals(contentType, "application/timestamp-query")) {
					u.SetResponseStatus(connectionId, 415);
					return;
				}
				
				SBTSPServer.TElFileTSPServer server;
				server = new SBTSPServer.TElFileTSPServer();
				try {
					// certStorage was filled by Iw at start.
					server.Certificates = certStorage;
					string policy = defaultPolicy;
					int policyLength;
					if (policy != null) {
						policyLength = policy.Length;
					} else {
						policyLength = 0;
					}
					// An empty or null defaultPolicy leaves the server's default policy unset;
					// otherwise the text is converted with StrToOID.
					if (policyLength > 0) server.DefaultPolicy = SBStrUtils.__Global.StrToOID(defaultPolicy);
					System.IO.Stream stream = u.GetRequestStream(connectionId);
					int result = server.LoadRequestFromStream(stream);
					int status, failureInfo;
					// A request that fails to load still gets a reply, with status 2 and failure
					// info 2, instead of an HTTP error.
					if (result != 0) {
						status = 2;
						failureInfo = 2;
					} else {
						status = 0;
						failureInfo = 0;
					}
					// The tokenOnly argument is always false on the HTTP path. The true argument
					// to SetResponseStream hands the stream over with the response.
					stream = this.BuildReply(connectionId, server, status, failureInfo, false);
					if (stream != null) {
						u.SetResponseStatus(connectionId, 200);
						u.SetResponseHeader(connectionId, "Content-Type", "application/timestamp-response");
						u.SetResponseStream(connectionId, stream, true);
					} else {
						u.SetResponseStatus(connectionId, 500);
					}
					
				} finally {
					object serverObj = server;
					zE.J(ref serverObj);
					server = (SBTSPServer.TElFileTSPServer)serverObj;
				}
			} else {
				
				u.SetResponseStatus(connectionId, 405);
				base.e(sender, connectionId, requestParams, responseParams, ref handled);
			}
			
		}
		
		protected override void kr(string host, int port) {
			if (owner != null) owner.FireNotification("ListeningStarted", host + ":" + zE.Gi(port));
		}
		
		protected override void kj(string host, int port) {
			if (owner != null) owner.FireNotification("ListeningStopped", host + ":" + zE.Gi(port));
		}
		
		/// <summary>
		/// A non-SecureBlackbox exception is reported with code 425721857. The connection id -1
		/// marks an error not tied to a connection.
		/// </summary>
		protected override void Lr(System.Exception exception) {
			if (owner != null) {
				int errorCode;
				if (exception is SBTCPServer.EElTCPServerError) {
					errorCode = ((SBTCPServer.EElTCPServerError)exception).ErrorCode;
				} else if (exception is SBBaseClasses.ESecureBlackboxError) {
					errorCode = ((SBBaseClasses.ESecureBlackboxError)exception).ErrorCode;
				} else {
					errorCode = 425721857;
				}
				
				owner.FireError(-1L, errorCode, exception.Message);
			}
			
		}
		
		/// <summary>
		/// The public certificate list starts out pointing at the own list; the request path is
		/// "/", and the TSA name and policy are empty strings.
		/// </summary>
		public Qfc(object component, object context) : base(component, context) {
			signingCert = null;
			ownCertificates = new QnT();
			certificates = ownCertificates;
			certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			requestPath = "/";
			this.tsaName = "";
			defaultPolicy = "";
			accuracy = 0L;
		}
		
		/// <summary>
		/// Releases only the objects this class created, then lets the base finish.
		/// </summary>
		public override void Lu() {
			object obj = signingCert;
			zE.J(ref obj);
			signingCert = (Qnc)obj;
			obj = ownCertificates;
			zE.J(ref obj);
			ownCertificates = (QnT)obj;
			obj = certStorage;
			zE.J(ref obj);
			certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			base.Lu();
		}
		
		/// <summary>
		/// Requires a signing certificate with a private key, unlike the OCSP server where the
		/// signing certificate is optional. certStorage gets the signing certificate first, then
		/// ownCertificates through QOf.R, before base.Iw starts the server.
		/// </summary>
		public override void Iw() {
			if (signingCert == null) zE.R(1048578, "No signing certificate is provided");
			if (!signingCert.A.PrivateKeyExists) zE.R(1048581, "The certificate does not have an associated private key");
			certStorage.Clear();
			if (signingCert != null) certStorage.Add((SBX509.TElX509Certificate)signingCert.A, true);
			if (ownCertificates != null) QOf.R(ownCertificates, (SBCustomCertStorage.TElCustomCertStorage)certStorage, false);
			this.l(0, "CTSPServer.BeforeStartServer.TSPServer", ejl);
			base.Iw();
		}
		
		public override void Ie() {
			this.l(0, "CTSPServer.BeforeStopServer.TSPServer", ejl);
			base.Ie();
		}
		
		/// <summary>
		/// Answers one timestamp request without HTTP, using connection id 0. certStorage is
		/// refilled here because Iw may not have run, and tokenOnly is passed on to BuildReply.
		/// </summary>
		public byte[] S(byte[] request, bool tokenOnly) {
			if (signingCert == null) zE.R(1048578, "No signing certificate is provided");
			if (!signingCert.A.PrivateKeyExists) zE.R(1048581, "The certificate does not have an associated private key");
			byte[] reply;
			reply = zE.d();
			try {
				SBTSPServer.TElFileTSPServer server;
				server = new SBTSPServer.TElFileTSPServer();
				try {
					certStorage.Clear();
					if (signingCert != null) certStorage.Add((SBX509.TElX509Certificate)signingCert.A, true);
					if (ownCertificates != null) QOf.R(ownCertificates, (SBCustomCertStorage.TElCustomCertStorage)certStorage, false);
					server.Certificates = certStorage;
					string policy = defaultPolicy;
					int policyLength;
					if (policy != null) {
						policyLength = policy.Length;
					} else {
						policyLength = 0;
					}
					if (policyLength > 0) server.DefaultPolicy = SBStrUtils.__Global.StrToOID(defaultPolicy);
					System.IO.MemoryStream input;
					input = new System.IO.MemoryStream();
					try {
						int requestLength;
						if (request != null) {
							requestLength = request.Length;
						} else {
							requestLength = 0;
						}
						// The request bytes are written into a memory stream and rewound to
						// position 0, so that LoadRequestFromStream reads from the start.
						input.Write(request, 0, requestLength);
						input.Position = 0L;
						int result = server.LoadRequestFromStream(input);
						int status, failureInfo;
						if (result != 0) {
							status = 2;
							failureInfo = 2;
						} else {
							status = 0;
							failureInfo = 0;
						}
						System.IO.Stream output;
						output = this.BuildReply(0L, server, status, failureInfo, tokenOnly);
						try {
							if (output != null) {
								// reply is sized to the full length of the reply stream and read
								// from its start. When BuildReply gave no stream, reply stays as
								// zE.d() returned it.
								reply = zE.g(reply, (int)output.Length);
								output.Position = 0L;
								int replyLength;
								if (reply != null) {
									replyLength = reply.Length;
								} else {
									replyLength = 0;
								}
								output.Read(reply, 0, replyLength);
							}
							
						} finally {
							object outputObj = output;
							zE.J(ref outputObj);
							output = (System.IO.Stream)outputObj;
						}
					} finally {
						object inputObj = input;
						zE.J(ref inputObj);
						input = (System.IO.MemoryStream)inputObj;
					}
				} finally {
					object serverObj = server;
					zE.J(ref serverObj);
					server = (SBTSPServer.TElFileTSPServer)serverObj;
				}
			} catch (zi) {
				throw;
			} catch (System.Exception ex) {
				Qys.H(ex, "Operation failed");
			}
			
			return reply;
		}
		
		public byte[] x(long connectionId) {
			return this.n(connectionId, "");
		}
		
		public string Y(long connectionId) {
			return this.J(connectionId, "");
		}
		
		public override zp.GL Ly() {
			return Qfc.wE.Instance;
		}
		
		/// <summary>
		/// Factory registered for Qfc: Lr reports the type and kF builds a new Qfc; Instance is
		/// created once in the static constructor.
		/// </summary>
		public class wE : xv.Gp {
			internal static readonly wE Instance;
			
			public wE() {
			}
			
			public override Type Lr() {
				return typeof(Qfc);
			}
			
			static wE() {
				Instance = new Qfc.wE();
			}
			
			public override object kF(object component, object context) {
				return new Qfc(component, context);
			}
			
			public override void Lz() {
				base.Lz();
			}
			
			public override void IF() {
				base.IF();
			}
		}
	}
}
