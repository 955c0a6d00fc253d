/*
 * Runs a timestamping authority over HTTP(S) and also works offline. D accepts POSTs of
 * application/timestamp-query at requestPath, loads each request into a TElFileTSPServer and
 * replies with the stream from BuildReply. BuildReply fills in the TSA name, accuracy, a random
 * serial and the time, and lets the hSF sink reject the request or change the time. n does the
 * same for an encoded request in memory. c first builds such a request from raw data with a
 * TElFileTSPClient, capturing it through HandleTimestampNeeded, then passes it to n with a time
 * held in the thread-static fixedTime.
 */
using System;

#pragma warning disable 1591

namespace sbx240G
{
	public class hSV : 
		VV
	{
		/// <summary>
		/// Set by RN only for an hSF source; every Fire call below checks it for null.
		/// </summary>
		protected hSF eventSink;
		protected hdI signingCert;
		/// <summary>
		/// extraCertsStore is the owned list. extraCerts is that same object or null after A(null).
		/// </summary>
		protected hdJ extraCertsStore;
		protected hdJ extraCerts;
		/// <summary>
		/// Holds the signing certificate followed by the extra certificates. bt and n rebuild it,
		/// and it is handed to each engine as Certificates.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
		protected string requestPath;
		protected string defaultPolicy;
		protected string tsaName;
		/// <summary>
		/// Accuracy in microseconds. BuildReply splits it into seconds, milliseconds and
		/// microseconds; 0 or a negative value leaves accuracy out.
		/// </summary>
		protected long accuracy;
		/// <summary>
		/// Holds the request captured by the last HandleTimestampNeeded call; c resets it before
		/// each capture.
		/// </summary>
		protected byte[] requestBytes;
		/// <summary>
		/// ThreadStatic, so a time set by c affects only BuildReply calls on the same thread. The
		/// constructor's assignment reaches only the constructing thread; on other threads the
		/// field is null, which BuildReply treats the same as empty.
		/// </summary>
		[ThreadStatic]
		protected static string fixedTime;
		
		protected override SBSSLServer.TElSimpleSSLServer by()
		{
			SBSSLServer.TElSimpleSSLServer server = new SBHTTPSServer.TElSimpleHTTPSServer();
			this.eii = server as SBHTTPSServer.TElSimpleHTTPSServer;
			this.eii.HomePage = "/";
			return server;
		}
		
		protected override void RN(object source, object context)
		{
			if (source is hSF)
				this.eventSink = ((hSF)source);
		}
		
		/// <summary>
		/// Completes the engine's response fields and writes the reply. status and failureInfo come
		/// from the caller, a sink that refuses the request changes them to 2 and 1, and tokenOnly
		/// sets ProduceTspTokenOnly. The stream is rewound to 0 for the caller; when
		/// SaveReplyToStream fails, the stream goes through YF.Y and that result is returned, which
		/// D tests for null.
		/// </summary>
		protected System.IO.Stream BuildReply(long connectionId, SBTSPServer.TElFileTSPServer server, int status, int failureInfo, bool tokenOnly)
		{
			byte[] serial = null;
			System.IO.Stream reply = new System.IO.MemoryStream();
			// A name containing "://" is stored as a URI; otherwise it is stored as a directory
			// name if LoadFromDNString accepts it, and as a DNS name if not.
			if (((tsaName != null) ? tsaName.Length : 0) > 0)
			{
				server.TSPInfo.TSANameSet = true;
				if (!(YF.j(tsaName, "://") < YF.f()))
				{
					server.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
					server.TSPInfo.TSAName.UniformResourceIdentifier = tsaName;
				}
				else if (server.TSPInfo.TSAName.DirectoryName.LoadFromDNString(tsaName, true))
					server.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnDirectoryName;
				else
				{
					server.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnDNSName;
					server.TSPInfo.TSAName.DNSName = tsaName;
				}
			}
			// Example: 1234567 microseconds gives 1 second, 234 milliseconds and 567 microseconds.
			if ((accuracy > 0))
			{
				server.TSPInfo.AccuracySet = true;
				server.TSPInfo.AccuracySec = (int)((accuracy / 1000000));
				server.TSPInfo.AccuracyMilli = (int)(((accuracy % 1000000) / 1000));
				server.TSPInfo.AccuracyMicro = (int)((accuracy % 1000));
			}
			// The serial buffer is set up with YF.S and filled with random bytes by SBRndGenerate
			// over its whole length, then used as the token's serial number.
			serial = YF.S(serial, 16);
			SBRandom.__Global.SBRndGenerate(serial, 0, ((serial != null) ? ((System.Array)serial).Length : 0));
			server.TSPInfo.SerialNumber = serial;
			// A non-empty fixedTime, set only during c on the calling thread, replaces the current
			// UTC time; the host may still change the time in the event.
			if (((fixedTime != null) ? fixedTime.Length : 0) == 0)
				server.TSPInfo.Time = SBDateUtils.__Global.DateTimeUtcNow();
			else
				server.TSPInfo.Time = YF.g(fixedTime);
			// Requests are accepted by default; only a sink that clears acceptRef rejects one.
			// With no sink, the time set above is kept.
			bool[] acceptRef = YF.Cf(true);
			string[] timeRef = YF.CE(YF.X(server.TSPInfo.Time));
			if (eventSink != null)
			{
				eventSink.FireTimestampRequest(connectionId, hhS.AR((int)(server.TSPInfo.HashAlgorithm)), server.MessageImprint, timeRef, acceptRef);
				if (!YF.CC(acceptRef))
				{
					status = 2;
					failureInfo = 1;
				}
				// The time string the host returns replaces the one set above, so the host can
				// shift the token's time.
				server.TSPInfo.Time = YF.g(YF.CO(timeRef));
			}
			server.ProduceTspTokenOnly = tokenOnly;
			if (!server.SaveReplyToStream(status, failureInfo, reply))
			{
				object disposed = reply;
				YF.Y(ref disposed);
				reply = (System.IO.Stream)disposed;
				return reply;
			}
			SBStreams.__Global.SetStreamPosition(reply, 0);
			return reply;
		}
		
		/// <summary>
		/// Hooked to the client in c. It copies the whole request stream into requestBytes from
		/// position 0 and reports failure, because c needs only the request bytes and checks
		/// requestBytes instead of the client's status.
		/// </summary>
		protected void HandleTimestampNeeded(object sender, System.IO.Stream requestStream, System.IO.Stream replyStream, ref bool succeeded)
		{
			requestBytes = YF.S(requestBytes, (int)(requestStream.Length));
			requestStream.Position = 0;
			requestStream.Read(requestBytes, 0, ((requestBytes != null) ? ((System.Array)requestBytes).Length : 0));
			succeeded = false;
		}
		
		public hdI f()
		{
			return signingCert;
		}
		
		/// <summary>
		/// Replaces the signing certificate the same way as in hSE: the old object goes to YF.Y,
		/// and a non-null value is cloned into a new hdI, so the caller keeps its own object.
		/// </summary>
		public void n(hdI value)
		{
			object oldCert = signingCert;
			YF.Y(ref oldCert);
			signingCert = (hdI)oldCert;
			if (value != null)
			{
				signingCert = new hdI();
				value.Xy().Clone((SBX509.TElX509Certificate)signingCert.Xy(), true);
			}
		}
		
		public hdJ A()
		{
			return extraCerts;
		}
		
		/// <summary>
		/// Copies value into extraCertsStore through Rx. Passing the current list or the store does
		/// nothing, and null clears the store and sets extraCerts to null.
		/// </summary>
		public void A(hdJ value)
		{
			if (((value != extraCerts) && (value != extraCertsStore)))
			{
				if (value != null)
				{
					extraCertsStore.Rx(value);
					extraCerts = extraCertsStore;
				}
				else
				{
					extraCertsStore.Clear();
					extraCerts = null;
				}
			}
		}
		
		public string Q()
		{
			return requestPath;
		}
		
		public void P(string value)
		{
			requestPath = value;
		}
		
		public string X()
		{
			return defaultPolicy;
		}
		
		/// <summary>
		/// The policy is OID text; D and n convert it with StrToOID only when it is non-empty.
		/// </summary>
		public void k(string value)
		{
			defaultPolicy = value;
		}
		
		public string g()
		{
			return tsaName;
		}
		
		public void B(string value)
		{
			tsaName = value;
		}
		
		public long Y()
		{
			return accuracy;
		}
		
		public void f(long value)
		{
			accuracy = value;
		}
		
		protected override void FJ(object connection)
		{
			if (eventSink != null)
				eventSink.FireTLSEstablished(this.f(connection));
		}
		
		protected override void Ra(object connection, SBUtils.TSBCloseReason closeReason)
		{
			if (eventSink != null)
				eventSink.FireTLSShutdown(this.f(connection));
		}
		
		protected override void N(object sender, SBSocket.TElSocket socket, ref bool accept)
		{
			if (eventSink != null)
			{
				bool[] acceptRef = YF.Cf(accept);
				eventSink.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = YF.CC(acceptRef);
			}
		}
		
		protected override void C(object sender, long connectionId, SBSocket.TElSocket socket)
		{
			if (eventSink != null)
				eventSink.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}
		
		protected override void Fz(object connection)
		{
			if (eventSink != null)
				eventSink.FireDisconnect(this.f(connection));
		}
		
		protected override void y(object connection, int errorCode, bool fatal, bool remote)
		{
			if (eventSink != null)
				eventSink.FireError(this.f(connection), errorCode, fatal, remote, "");
		}
		
		protected override void y(object sender, long connectionId, byte[] data)
		{
		}
		
		/// <summary>
		/// Same leaf-only rule as in hSE: the host decides for the first certificate in a chain, a
		/// missing sink means rejection, and other chain members pass.
		/// </summary>
		protected override void a(object connection, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
		{
			if ((certificate.Chain != null) ? certificate.Chain[0].Equals(certificate) : true)
			{
				bool[] acceptRef = YF.Cf(false);
				if (eventSink != null)
					eventSink.FireTLSCertValidate(this.f(connection), acceptRef);
				if (YF.CC(acceptRef))
					validity = SBX509.TSBCertificateValidity.cvOk;
				else
					validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
			else
				validity = SBX509.TSBCertificateValidity.cvOk;
		}
		
		protected override void C(object sender, long connectionId, string text, int value)
		{
		}
		
		protected override void R(object sender, long connectionId, string httpMethod, string uri, string authMethod, string userName, string password, ref bool allow)
		{
			bool[] allowRef = YF.Cf(allow);
			if (eventSink != null)
				eventSink.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, userName, password, allowRef);
			allow = YF.CC(allowRef);
		}
		
		/// <summary>
		/// Serves only POSTs at requestPath with Content-Type application/timestamp-query; other
		/// methods or paths have 405 set before base.D. A request that fails to load gets status 2
		/// with failureInfo 2, yet a reply is still built and sent with HTTP 200, so the client
		/// receives a TSP rejection rather than an HTTP error. Only a null reply from BuildReply
		/// becomes 500.
		/// </summary>
		protected override void D(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled)
		{
			if (((request.Method == SBHTTPServer.THttpRequestMethod.hmPOST) && SBStrUtils.__Global.StringEquals(request.URL, requestPath)))
			{
				handled = true;
				string contentType = this.eii.GetRequestHeader(connectionId, "Content-Type");
				if (!SBStrUtils.__Global.StringEquals(contentType, "application/timestamp-query"))
				{
					this.eii.SetResponseStatus(connectionId, 415);
					return;
				}
				SBTSPServer.TElFileTSPServer server = new SBTSPServer.TElFileTSPServer();
				try
				{
					// certStorage is the one bt last filled. A signing certificate set after start
					// is used here only once bt or n reloads it.
					server.Certificates = certStorage;
					if (((defaultPolicy != null) ? defaultPolicy.Length : 0) > 0)
						server.DefaultPolicy = SBStrUtils.__Global.StrToOID(defaultPolicy);
					System.IO.Stream requestStream = this.eii.GetRequestStream(connectionId);
					int loadResult = server.LoadRequestFromStream(requestStream);
					int status = 0;
					int failureInfo = 0;
					if ((loadResult != 0))
					{
						status = 2;
						failureInfo = 2;
					}
					else
					{
						status = 0;
						failureInfo = 0;
					}
					System.IO.Stream reply = BuildReply(connectionId, server, status, failureInfo, false);
					if ((reply != null))
					{
						this.eii.SetResponseStatus(connectionId, 200);
						this.eii.SetResponseHeader(connectionId, "Content-Type", "application/timestamp-response");
						this.eii.SetResponseStream(connectionId, reply, true);
					}
					else
						this.eii.SetResponseStatus(connectionId, 500);
				}
				finally
				{
					object disposed = server;
					YF.Y(ref disposed);
					server = (SBTSPServer.TElFileTSPServer)disposed;
				}
			}
			else
			{
				this.eii.SetResponseStatus(connectionId, 405);
				base.D(sender, connectionId, request, response, ref handled);
			}
		}
		
		protected override void Rt(string address, int port)
		{
			if (eventSink != null)
				eventSink.FireNotification("ListeningStarted", (address + (":" + YF.CY(port))));
		}
		
		protected override void Rx(string address, int port)
		{
			if (eventSink != null)
				eventSink.FireNotification("ListeningStopped", (address + (":" + YF.CY(port))));
		}
		
		protected override void bK(System.Exception error)
		{
			if (eventSink != null)
			{
				int errorCode;
				if (error is SBTCPServer.EElTCPServerError)
					errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
				else if (error is SBBaseClasses.ESecureBlackboxError)
					errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
				else
					errorCode = 425721857;
				eventSink.FireError(-1, errorCode, true, false, error.Message);
			}
		}
		
		/// <summary>
		/// Defaults: path "/", no TSA name, no default policy, and accuracy 0, which BuildReply
		/// treats as absent.
		/// </summary>
		public hSV(object owner, object context)
			: base(owner, context)
		{
			signingCert = null;
			extraCertsStore = new hdJ();
			extraCerts = extraCertsStore;
			certStorage = new SBCustomCertStorage.TElMemoryCertStorage(((SBBaseClasses.TSBComponentBase)(null)));
			requestPath = "/";
			tsaName = "";
			defaultPolicy = "";
			accuracy = 0;
			fixedTime = "";
		}
		
		/// <summary>
		/// Passes each object this instance created to YF.Y and stores the result back, then calls
		/// base.Ft last.
		/// </summary>
		public override void Ft()
		{
			object disposed = signingCert;
			YF.Y(ref disposed);
			signingCert = (hdI)disposed;
			disposed = extraCertsStore;
			YF.Y(ref disposed);
			extraCertsStore = (hdJ)disposed;
			disposed = certStorage;
			YF.Y(ref disposed);
			certStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposed;
			base.Ft();
		}
		
		/// <summary>
		/// Requires a signing certificate with a private key. It then loads certStorage with that
		/// certificate followed by the extraCertsStore contents through hhr.Y.
		/// </summary>
		public override void bt()
		{
			if (signingCert == null)
				YF.A((int)1048578, "No signing certificate is provided");
			if (!signingCert.Xy().PrivateKeyExists)
				YF.A((int)1048581, "The certificate does not have an associated private key");
			certStorage.Clear();
			if (signingCert != null)
				certStorage.Add((SBX509.TElX509Certificate)signingCert.Xy(), true);
			if (extraCertsStore != null)
				hhr.Y(extraCertsStore, (SBCustomCertStorage.TElCustomCertStorage)certStorage, false);
			this.d(0, "CTSPServer.BeforeStartServer.TSPServer", etf);
			base.bt();
		}
		
		public override void bx()
		{
			this.d(0, "CTSPServer.BeforeStopServer.TSPServer", etf);
			base.bx();
		}
		
		/// <summary>
		/// Offline form of D. It runs the same checks and certStorage reload, wraps the request
		/// bytes in a MemoryStream for LoadRequestFromStream, and runs BuildReply with connection
		/// id 0. A load failure still produces an encoded rejection rather than an exception; if
		/// BuildReply yields null, reply keeps its starting value.
		/// </summary>
		public byte[] n(byte[] request, bool tokenOnly)
		{
			if (signingCert == null)
				YF.A((int)1048578, "No signing certificate is provided");
			if (!signingCert.Xy().PrivateKeyExists)
				YF.A((int)1048581, "The certificate does not have an associated private key");
			byte[] reply = YF.X();
			try
			{
				SBTSPServer.TElFileTSPServer server = new SBTSPServer.TElFileTSPServer();
				try
				{
					certStorage.Clear();
					if (signingCert != null)
						certStorage.Add((SBX509.TElX509Certificate)signingCert.Xy(), true);
					if (extraCertsStore != null)
						hhr.Y(extraCertsStore, (SBCustomCertStorage.TElCustomCertStorage)certStorage, false);
					server.Certificates = certStorage;
					if (((defaultPolicy != null) ? defaultPolicy.Length : 0) > 0)
						server.DefaultPolicy = SBStrUtils.__Global.StrToOID(defaultPolicy);
					System.IO.MemoryStream requestStream = new System.IO.MemoryStream();
					try
					{
						requestStream.Write(request, 0, ((request != null) ? ((System.Array)request).Length : 0));
						requestStream.Position = 0;
						int loadResult = server.LoadRequestFromStream(requestStream);
						int status = 0;
						int failureInfo = 0;
						if ((loadResult != 0))
						{
							status = 2;
							failureInfo = 2;
						}
						else
						{
							status = 0;
							failureInfo = 0;
						}
						System.IO.Stream replyStream = BuildReply(0, server, status, failureInfo, tokenOnly);
						try
						{
							if ((replyStream != null))
							{
								// The reply stream is read back in one call from position 0 into a
								// buffer sized to the stream's length.
								reply = YF.S(reply, (int)(replyStream.Length));
								replyStream.Position = 0;
								replyStream.Read(reply, 0, ((reply != null) ? ((System.Array)reply).Length : 0));
							}
						}
						finally
						{
							object disposedReply = replyStream;
							YF.Y(ref disposedReply);
							replyStream = (System.IO.Stream)disposedReply;
						}
					}
					finally
					{
						object disposedRequest = requestStream;
						YF.Y(ref disposedRequest);
						requestStream = (System.IO.MemoryStream)disposedRequest;
					}
				}
				finally
				{
					object disposedServer = server;
					YF.Y(ref disposedServer);
					server = (SBTSPServer.TElFileTSPServer)disposedServer;
				}
			}
			catch (YL)
			{
				throw;
			}
			catch (System.Exception error)
			{
				LE.M(error, "Operation failed");
			}
			return reply;
		}
		
		public byte[] v(long connectionId)
		{
			return this.A(connectionId, "");
		}
		
		public string d(long connectionId)
		{
			return this.Q(connectionId, "");
		}
		
		/// <summary>
		/// Builds a timestamp request for data with the named hash algorithm, using a client whose
		/// transport handler only captures the request, then answers it through n. time is placed
		/// in fixedTime only while n runs and reset to empty in finally, so later calls on this
		/// thread use the clock again. An empty capture is passed to YF.A with its code and
		/// message.
		/// </summary>
		public byte[] c(string hashAlgorithm, byte[] data, string time, bool tokenOnly)
		{
			int status = 0;
			int failureInfo = 0;
			byte[] clientReply = null;
			SBTSPClient.TElFileTSPClient client = new SBTSPClient.TElFileTSPClient(((SBBaseClasses.TSBComponentBase)(null)));
			try
			{
				client.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.HandleTimestampNeeded);
				requestBytes = YF.X();
				client.HashAlgorithm = hhS.AI(hashAlgorithm);
				client.Timestamp(data, ref status, ref failureInfo, ref clientReply);
				if (((requestBytes != null) ? ((System.Array)requestBytes).Length : 0) == 0)
					YF.A((int)28311555, "Failed to create timestamping request");
			}
			finally
			{
				object disposed = client;
				YF.Y(ref disposed);
				client = (SBTSPClient.TElFileTSPClient)disposed;
			}
			fixedTime = time;
			try
			{
				return n(requestBytes, tokenOnly);
			}
			finally
			{
				fixedTime = "";
			}
		}
		
		public override Yx.Ah FJ()
		{
			return hSV.QS.Instance;
		}
		
		public class QS : Ak
		{
			
			internal static readonly hSV.QS Instance;
			
			public QS() : 
				base()
			{
			}
			
			public override System.Type Fz()
			{
				return typeof(hSV);
			}
			
			static QS()
			{
				hSV.QS.Instance = new hSV.QS();
			}
			
			public override object s(object owner, object context)
			{
				return new hSV(owner, context);
			}

            public override void bK() => base.bK();
            public override void bR() => base.bR();
        }
	}
}

#pragma warning restore 1591
