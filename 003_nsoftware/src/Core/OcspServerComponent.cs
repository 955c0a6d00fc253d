/*
 * Runs an OCSP responder on top of the HTTPS server component. A POST to the configured path is
 * passed to a new TElOCSPServer. For each certificate in the request, that server calls
 * HandleCertificateCheck, which looks the certificate up first in the primary response list, then
 * in the secondary list, and lets the event sink override the result. ProduceResponse runs the
 * same steps on a byte array without a network connection. Both paths need a CA certificate set
 * first, since its key is recorded in every generated entry, and an optional signing certificate
 * must carry a private key.
 */
using System;
using SBASN1Tree;
using SBBaseClasses;
using SBCryptoProv;
using SBCustomCertStorage;
using SBHashFunction;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBOCSPCommon;
using SBOCSPServer;
using SBSSLServer;
using SBSocket;
using SBTCPServer;
using SBUtils;
using SBX509;

namespace Core
{
	public class OcspServerComponent : HttpsServerComponent
	{
		/// <summary>
		/// Stays null until SetEventSink receives an IServerEvents, and every Fire call below
		/// checks it for null first.
		/// </summary>
		protected internal IServerEvents EventSink3;

		/// <summary>
		/// Owned clone of the signing certificate, which SetSigningCertificate disposes and
		/// replaces.
		/// </summary>
		protected internal CertificateEntry SigningCert;

		/// <summary>
		/// Given to each TElOCSPServer as its signing storage. Start and ProduceResponse refill it
		/// from SigningCert, and it is not assigned to the OCSP server while it is empty.
		/// </summary>
		protected internal TElMemoryCertStorage FNativeCertificates;

		/// <summary>
		/// Owned clone of the CA certificate. Start and ProduceResponse throw while it is null.
		/// </summary>
		protected internal CertificateEntry CaCert;

		/// <summary>
		/// Public key blob of the CA. BuildSingleResponse stores it in each new entry as the issuer
		/// key, and lookups hash it.
		/// </summary>
		protected internal byte[] ResponderKeyHash;

		/// <summary>
		/// Internal list that receives copies of any certificate source the caller assigns. Both
		/// Rebuild methods read from it.
		/// </summary>
		protected internal CertificateList2 CertificateSourceList;

		/// <summary>
		/// What GetCertificateSource returns: the internal list, or null after a null assignment.
		/// The two response selections below follow the same rule.
		/// </summary>
		protected internal CertificateList2 CertificateSourceSelection;

		protected internal TElMemoryCertStorage FNativeLockedCertificates;

		/// <summary>
		/// Searched only when no primary entry matches; a match here yields status code 1.
		/// </summary>
		protected internal OcspEntryList SecondaryResponseList;

		protected internal OcspEntryList SecondaryResponseSelection;

		/// <summary>
		/// Searched first by HandleCertificateCheck; a match yields status code 2 together with the
		/// entry's reason.
		/// </summary>
		protected internal OcspEntryList PrimaryResponseList;

		protected internal OcspEntryList PrimaryResponseSelection;

		/// <summary>
		/// Compared with the request URL using StringEquals. ResetState sets it to "/".
		/// </summary>
		protected internal string OcspPath;

		/// <summary>
		/// Added to the current time to give each built entry its next-update time; the default is
		/// 86400.
		/// </summary>
		protected internal int ResponseValiditySeconds;

		/// <summary>
		/// Restores defaults: it drops both certificates, empties all lists and storages, and sets
		/// the path to "/" and the validity to 86400 seconds, which is one day. The lists must
		/// already exist, because this calls Clear on them.
		/// </summary>
		internal void ResetState()
		{
			OcspServerComponent self = this;
			self.SetSigningCertificate((CertificateEntry)null);
			self.SetCaCertificate((CertificateEntry)null);
			self.CertificateSourceList.Clear();
			FNativeLockedCertificates.Clear();
			FNativeCertificates.Clear();
			self.PrimaryResponseList.Clear();
			self.SecondaryResponseList.Clear();
			self.OcspPath = new string('/', 1);
			self.ResponseValiditySeconds = 86400;
		}

		/// <summary>
		/// Only an IServerEvents sink is kept. Any other object leaves the current sink unchanged,
		/// and owner is not used.
		/// </summary>
		protected internal override void SetEventSink(object sink, object owner)
		{
			if (sink is IServerEvents)
			{
				EventSink3 = (IServerEvents)sink;
			}
		}

		protected internal override TElSimpleSSLServer CreateServer()
		{
			// HomePage is set to "/". The request callback below decides which requests reach the
			// OCSP logic.
			TElSimpleSSLServer server = new TElSimpleHTTPSServer();
			FHTTPSServer = server as TElSimpleHTTPSServer;
			FHTTPSServer.HomePage = new string('/', 1);
			return server;
		}

		/// <summary>
		/// Builds one entry stamped with the current UTC time. With the default 86400 seconds, an
		/// entry made at 12:00 gets a next-update of 12:00 on the next day, and its revocation date
		/// equals its this-update. The entry stores the raw DER issuer name and the CA key blob
		/// rather than their hashes, so FindMatchingResponse can hash them with whatever algorithm
		/// a request names.
		/// </summary>
		protected internal CrlEntryInfo BuildSingleResponse(CertificateEntry certificate)
		{
			OcspServerComponent self = this;
			DateTime now, expires;
			CrlEntryInfo entry = new CrlEntryInfo();
            now = SBDateUtils.__Global.DateTimeUtcNow();
            expires = SBDateUtils.__Global.DateTimeAddSeconds(now, self.ResponseValiditySeconds);
			entry.SetThisUpdate(ValueUtilities.FormatDateTime(now));
			entry.SetNextUpdate(ValueUtilities.FormatDateTime(expires));
			entry.SetRevocationReason(1);
			entry.SetSerialNumber(certificate.GetSerialNumber());
			entry.SetIssuerKey(self.ResponderKeyHash);
			entry.SetIssuerName(self.EncodeIssuerName(certificate));
			entry.SetRevocationDate(ValueUtilities.FormatDateTime(now));
			return entry;
		}

		/// <summary>
		/// Encodes the issuer name to DER in two passes. The first SaveToBuffer call, with size 0,
		/// reports the needed length; the buffer is resized to it, and the second call fills it.
		/// The final resize trims the buffer to the written size, and the tag is disposed even if
		/// encoding throws.
		/// </summary>
		protected internal byte[] EncodeIssuerName(CertificateEntry certificate)
		{
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			int size;
			byte[] buffer = default(byte[]);
			try
			{
				certificate.NativeCertificate.IssuerRDN.SaveToTag(tag);
				size = 0;
				tag.SaveToBuffer(ref buffer, ref size);
				buffer = ValueUtilities.ResizeBytes(buffer, size);
				tag.SaveToBuffer(ref buffer, ref size);
				buffer = ValueUtilities.ResizeBytes(buffer, size);
			}
			finally
			{
				object disposable = tag;
				ValueUtilities.DisposeAndNull(ref disposable);
				tag = (TElASN1ConstrainedTag)disposable;
			}
			return buffer;
		}

		/// <summary>
		/// Hashes the whole array with the algorithm named by the OID, using a single Update
		/// followed by Finish. A null array gives Update a length of 0, and the hash object is
		/// disposed whether or not hashing throws.
		/// </summary>
		protected internal byte[] ComputeKeyedHash(byte[] data, byte[] algorithmOid)
		{
			TElHashFunction hashFunction = new TElHashFunction(algorithmOid, (TElCustomCryptoProvider)null);
			try
			{
				TElHashFunction function = hashFunction;
        byte[] buffer = data;
        int offset = 0;
        byte[] source = data;
        int length = (source != null) ? source.Length : 0;
        function.Update(buffer, offset, length);
				return hashFunction.Finish();
			}
			finally
			{
				object disposable = hashFunction;
				ValueUtilities.DisposeAndNull(ref disposable);
				hashFunction = (TElHashFunction)disposable;
			}
		}

		/// <summary>
		/// Linear scan that returns the first entry whose serial number matches and whose issuer
		/// name and issuer key, hashed with the request's algorithm, equal the request's two
		/// hashes. Hashes are computed only for entries whose serial matches. The result is null
		/// when the list is empty or nothing matches.
		/// </summary>
		protected internal CrlEntryInfo FindMatchingResponse(OcspEntryList list, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber)
		{
			OcspServerComponent self = this;
			CrlEntryInfo entry;
			byte[] nameHash, keyHash;
			int i;
			CrlEntryInfo result = null;
			int last = list.GetCount() - 1;
			for (i = 0; i <= last; i++)
			{
				entry = list.GetItem(i) as CrlEntryInfo;
				if (SBBufferUtils.__Global.CompareContent(serialNumber, entry.GetSerialNumber()))
				{
					nameHash = self.ComputeKeyedHash(entry.GetIssuerName(), hashAlgorithm);
					keyHash = self.ComputeKeyedHash(entry.GetIssuerKey(), hashAlgorithm);
					if (SBBufferUtils.__Global.CompareContent(nameHash, issuerNameHash) && SBBufferUtils.__Global.CompareContent(keyHash, issuerKeyHash))
					{
						result = entry;
						return result;
					}
				}
			}
			return result;
		}

		public CertificateEntry GetSigningCertificate()
		{
			CertificateEntry result = SigningCert;
			return result;
		}

		/// <summary>
		/// Disposes the held clone first, then stores a new clone of the argument's native
		/// certificate. A null argument just leaves the field null.
		/// </summary>
		public void SetSigningCertificate(CertificateEntry certificate)
		{
			object disposable = SigningCert;
			ValueUtilities.DisposeAndNull(ref disposable);
			SigningCert = (CertificateEntry)disposable;
			if (StreamUtils.IsNotNull(certificate))
			{
				SigningCert = new CertificateEntry();
				certificate.NativeCertificate.Clone(SigningCert.NativeCertificate, true);
			}
		}

		public CertificateEntry GetCaCertificate()
		{
			CertificateEntry result = CaCert;
			return result;
		}

		/// <summary>
		/// Uses the same replace-by-clone steps as SetSigningCertificate, and also refreshes
		/// ResponderKeyHash from the new CA. Entries built earlier keep the key blob they were
		/// given, so they must be rebuilt to pick up the new one.
		/// </summary>
		public void SetCaCertificate(CertificateEntry certificate)
		{
            object disposable = CaCert;
			ValueUtilities.DisposeAndNull(ref disposable);
			CaCert = (CertificateEntry)disposable;
			if (StreamUtils.IsNotNull(certificate))
			{
				CaCert = new CertificateEntry();
				certificate.NativeCertificate.Clone(CaCert.NativeCertificate, true);
				ResponderKeyHash = CaCert.GetPublicKeyBlob();
			}
		}

		public CertificateList2 GetCertificateSource()
		{
			CertificateList2 result = CertificateSourceSelection;
			return result;
		}

		/// <summary>
		/// Passing the current selection or the internal list itself does nothing, which keeps the
		/// internal list from being copied onto itself. Any other list has its contents copied into
		/// the internal list, which becomes the selection. Null empties the internal list and makes
		/// the getter return null.
		/// </summary>
		public void SetCertificateSource(CertificateList2 list)
		{
			if ((list != CertificateSourceSelection) && (list != CertificateSourceList))
			{
				if (StreamUtils.IsNotNull(list))
				{
					CertificateSourceList.CopyFrom(list);
					CertificateSourceSelection = CertificateSourceList;
				}
				else
				{
					CertificateSourceList.Clear();
					CertificateSourceSelection = null;
				}
			}
		}

		public OcspEntryList GetSecondaryResponses()
		{
			OcspEntryList result = SecondaryResponseSelection;
			return result;
		}

		/// <summary>
		/// Follows the same copy-or-clear rule as SetCertificateSource.
		/// </summary>
		public void SetSecondaryResponses(OcspEntryList list)
		{
			if ((list != SecondaryResponseSelection) && (list != SecondaryResponseList))
			{
				if (StreamUtils.IsNotNull(list))
				{
					SecondaryResponseList.CopyFrom(list);
					SecondaryResponseSelection = SecondaryResponseList;
				}
				else
				{
					SecondaryResponseList.Clear();
					SecondaryResponseSelection = null;
				}
			}
		}

		public OcspEntryList GetPrimaryResponses()
		{
			OcspEntryList result = PrimaryResponseSelection;
			return result;
		}

		/// <summary>
		/// Follows the same copy-or-clear rule as SetCertificateSource.
		/// </summary>
		public void SetPrimaryResponses(OcspEntryList list)
		{
			if ((list != PrimaryResponseSelection) && (list != PrimaryResponseList))
			{
				if (StreamUtils.IsNotNull(list))
				{
					PrimaryResponseList.CopyFrom(list);
					PrimaryResponseSelection = PrimaryResponseList;
				}
				else
				{
					PrimaryResponseList.Clear();
					PrimaryResponseSelection = null;
				}
			}
		}

		public string GetOcspPath()
		{
			string result = OcspPath;
			return result;
		}

		public void SetOcspPath(string path)
		{
			OcspPath = path;
		}

		public int GetResponseValidity()
		{
			int result = ResponseValiditySeconds;
			return result;
		}

		/// <summary>
		/// Not range-checked. A negative value would put each entry's next-update before its
		/// this-update.
		/// </summary>
		public void SetResponseValidity(int seconds)
		{
			ResponseValiditySeconds = seconds;
		}

		/// <summary>
		/// Called by TElOCSPServer for each certificate in a request. The status code starts at 0,
		/// becomes 2 with the entry's reason for a primary match, or becomes 1 for a secondary
		/// match. Dates come from the matched entry, or are empty strings when nothing matches.
		/// Values are boxed in one-element arrays so the sink can overwrite them, then unpacked
		/// into the ref parameters.
		/// </summary>
		protected internal void HandleCertificateCheck(object sender, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber, ref short certStatus, ref int reason, ref DateTime revocationTime, ref DateTime thisUpdate, ref DateTime nextUpdate)
		{
			OcspServerComponent self = this;
			CrlEntryInfo entry;
			int status = 0;
			int reasonCode = 0;
			// Because the primary list is checked first, a certificate found in both lists gets
			// code 2.
			entry = self.FindMatchingResponse(PrimaryResponseList, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
			if (entry != null)
			{
				status = 2;
				reasonCode = entry.GetRevocationReason();
			}
			else
			{
				entry = self.FindMatchingResponse(SecondaryResponseList, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
				if (entry != null)
				{
					status = 1;
				}
			}
			int[] statusRef, reasonRef;
			string[] revocationDateRef, thisUpdateRef, nextUpdateRef;
			if (entry != null)
			{
				revocationDateRef = ValueUtilities.PackString(entry.GetRevocationDate());
				thisUpdateRef = ValueUtilities.PackString(entry.GetThisUpdate());
				nextUpdateRef = ValueUtilities.PackString(entry.GetNextUpdate());
			}
			else
			{
				revocationDateRef = ValueUtilities.PackString("");
				thisUpdateRef = ValueUtilities.PackString("");
				nextUpdateRef = ValueUtilities.PackString("");
			}
			if (EventSink3 != null)
			{
				statusRef = ValueUtilities.PackInt(status);
				reasonRef = ValueUtilities.PackInt(reasonCode);
				// The sink receives a readable algorithm name. When the OID lookup returns 32767,
				// the OID string from OIDToStr is sent instead.
				int algorithm = SBConstants.__Global.GetHashAlgorithmByOID(hashAlgorithm);
				string algorithmName;
				if (algorithm != 32767)
				{
					algorithmName = CryptoHelpers.GetHashAlgorithmName(algorithm);
				}
				else
				{
					algorithmName = SBStrUtils.__Global.OIDToStr(hashAlgorithm);
				}
				// The sender is cast to TElOCSPServer to read its ConnectionId, which is 0 for
				// requests that came through ProduceResponse.
				EventSink3.FireStatusRequest((sender as TElOCSPServer).ConnectionId, algorithmName, issuerNameHash, issuerKeyHash, serialNumber, statusRef, reasonRef, revocationDateRef, thisUpdateRef, nextUpdateRef);
				status = ValueUtilities.UnpackInt(statusRef);
				reasonCode = ValueUtilities.UnpackInt(reasonRef);
			}
			// These conversions run with or without a sink, and date strings left empty are still
			// passed to ParseDateTime.
			certStatus = CryptoHelpers.MapCodeToShort(status);
			reason = CryptoHelpers.ExpandFlagBit(reasonCode);
			revocationTime = ValueUtilities.ParseDateTime(ValueUtilities.UnpackString(revocationDateRef));
			thisUpdate = ValueUtilities.ParseDateTime(ValueUtilities.UnpackString(thisUpdateRef));
			nextUpdate = ValueUtilities.ParseDateTime(ValueUtilities.UnpackString(nextUpdateRef));
		}

		protected internal override void HandleOpenConnection(object connection)
		{
			OcspServerComponent self = this;
			if (EventSink3 != null)
			{
				EventSink3.FireTLSEstablished(self.GetConnectionId(connection));
			}
		}

		protected internal override void tsbcloseConnectionEventCallback(object Sender, TSBCloseReason CloseReason)
		{
			OcspServerComponent self = this;
			if (EventSink3 != null)
			{
				EventSink3.FireTLSShutdown(self.GetConnectionId(Sender));
			}
		}

		/// <summary>
		/// Without a sink, the accept flag set by the TCP server stays as it is. With a sink, the
		/// handler's value replaces it.
		/// </summary>
		protected internal override void tsbtcpServerAcceptEventCallback(object Sender, TElSocket NewSocket, ref bool Accept)
		{
			if (EventSink3 != null)
			{
				bool[] acceptRef = ValueUtilities.PackBool(Accept);
				EventSink3.FireAccept(NewSocket.RemoteIPAddress, NewSocket.Port, acceptRef);
				Accept = ValueUtilities.UnpackBool(acceptRef);
			}
		}

		protected internal override void tsbtcpServerConnectEventCallback(object Sender, long ConnectionId, TElSocket NewSocket)
		{
			if (EventSink3 != null)
			{
				EventSink3.FireConnect(ConnectionId, NewSocket.RemoteIPAddress, NewSocket.Port);
			}
		}

		protected internal override void HandleDisconnect(object connection)
		{
			OcspServerComponent self = this;
			if (EventSink3 != null)
			{
				EventSink3.FireDisconnect(self.GetConnectionId(connection));
			}
		}

		protected internal override void HandleSslError(object connection, int errorCode, bool fatal, bool remote)
		{
			OcspServerComponent self = this;
			if (EventSink3 != null)
			{
				EventSink3.FireError(self.GetConnectionId(connection), errorCode, fatal, remote, "");
			}
		}

		protected internal override void HandleDataFromClient(object connection, long connectionId, byte[] data)
		{
		}

		/// <summary>
		/// Only the leaf goes to the sink: a certificate with no chain, or the first certificate in
		/// its chain. It is marked invalid unless the handler sets the flag to true, so with no
		/// sink every leaf fails. Other chain members are marked valid here.
		/// </summary>
		protected internal override void tsbCertificateValidateEventCallback(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			OcspServerComponent self = this;
			if ((X509Certificate.Chain != null) ? X509Certificate.Chain[0].Equals(X509Certificate) : true)
			{
				bool[] acceptRef = ValueUtilities.PackBool(false);
				if (EventSink3 != null)
				{
					EventSink3.FireTLSCertValidate(self.GetConnectionId(Sender), acceptRef);
				}
				if (ValueUtilities.UnpackBool(acceptRef))
				{
					Validity = TSBCertificateValidity.cvOk;
				}
				else
				{
					Validity = TSBCertificateValidity.cvInvalid;
				}
			}
			else
			{
				Validity = TSBCertificateValidity.cvOk;
			}
		}

		protected internal override void HandleFileError(object sender, long connectionId, string fileName, int errorCode)
		{
		}

		/// <summary>
		/// Without a sink, the caller's allow value passes through unchanged.
		/// </summary>
		protected internal override void HandleAuthAttempt(object sender, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow)
		{
			bool[] allowRef = ValueUtilities.PackBool(allow);
			if (EventSink3 != null)
			{
				EventSink3.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowRef);
			}
			allow = ValueUtilities.UnpackBool(allowRef);
		}

		/// <summary>
		/// Only a POST whose URL equals OcspPath is handled here, and its Content-Type must be
		/// application/ocsp-request or it gets status 415. A fresh TElOCSPServer is used per
		/// request and signs with FNativeCertificates when Start filled it. A nonzero
		/// ProcessRequest code gives status 500 with the code in the body.
		/// </summary>
		protected internal override void tsbsimpleHttpsServerRequestEventCallback(object Sender, long ConnectionId, TElHTTPServerRequestParams Request, TElHTTPServerResponseParams Response, ref bool Handled)
		{
			TElOCSPServer ocspServer;
			byte[] requestBytes;
			byte[] responseBytes = null;
			if ((Request.Method == TSBHTTPMethod.hmPost) && SBStrUtils.__Global.StringEquals(Request.URL, OcspPath))
			{
				Handled = true;
				string contentType = FHTTPSServer.GetRequestHeader(ConnectionId, "Content-Type");
				if (!SBStrUtils.__Global.StringEquals(contentType, "application/ocsp-request"))
				{
					FHTTPSServer.SetResponseStatus(ConnectionId, 415);
					return;
				}
				ocspServer = new TElOCSPServer();
				try
				{
					ocspServer.OnCertificateCheck += new TSBCertificateOCSPCheckEvent(HandleCertificateCheck);
					ocspServer.ConnectionId = ConnectionId;
					if (FNativeCertificates.Count > 0)
					{
						ocspServer.SigningCertStorage = FNativeCertificates;
					}
					requestBytes = FHTTPSServer.GetRequestBytes(ConnectionId);
					int result = ocspServer.ProcessRequest(requestBytes, ref responseBytes);
					if (result != 0)
					{
						FHTTPSServer.SetResponseStatus(ConnectionId, 500);
						FHTTPSServer.SetResponseString(ConnectionId, "Internal server error: " + ValueUtilities.IntToString(result));
						return;
					}
					FHTTPSServer.SetResponseStatus(ConnectionId, 200);
					FHTTPSServer.SetResponseHeader(ConnectionId, "Content-Type", "application/ocsp-response");
					FHTTPSServer.SetResponseBytes(ConnectionId, responseBytes);
				}
				finally
				{
					object disposable = ocspServer;
					ValueUtilities.DisposeAndNull(ref disposable);
					ocspServer = (TElOCSPServer)disposable;
				}
			}
			else
			{
				// Every other request gets status 405 before the base handler runs.
				FHTTPSServer.SetResponseStatus(ConnectionId, 405);
				base.tsbsimpleHttpsServerRequestEventCallback(Sender, ConnectionId, Request, Response, ref Handled);
			}
		}

		protected internal override void RaiseListeningStarted(string address, int port)
		{
			if (EventSink3 != null)
			{
				EventSink3.FireNotification("ListeningStarted", address + ":" + ValueUtilities.IntToString(port));
			}
		}

		protected internal override void RaiseListeningStopped(string address, int port)
		{
			if (EventSink3 != null)
			{
				EventSink3.FireNotification("ListeningStopped", address + ":" + ValueUtilities.IntToString(port));
			}
		}

		/// <summary>
		/// The error code comes from either of the two library exception types, and any other
		/// exception reports 425721857. The connection id is passed as -1, and the error is always
		/// reported as fatal and not remote.
		/// </summary>
		protected internal override void RaiseException(Exception error)
		{
			if (EventSink3 != null)
			{
				int errorCode;
				if (error is EElTCPServerError)
				{
					errorCode = (error as EElTCPServerError).ErrorCode;
				}
				else if (error is ESecureBlackboxError)
				{
					errorCode = (error as ESecureBlackboxError).ErrorCode;
				}
				else
				{
					errorCode = 425721857;
				}
				EventSink3.FireError(-1L, errorCode, true, false, error.Message);
			}
		}

		/// <summary>
		/// Base state is cleared first, then this component's defaults are restored.
		/// </summary>
		protected internal override void ClearState()
		{
			OcspServerComponent self = this;
			base.ClearState();
			self.ResetState();
		}

		/// <summary>
		/// Lists and storages are allocated before ResetState runs, since it calls Clear on them.
		/// Each selection starts out pointing at its internal list.
		/// </summary>
		public OcspServerComponent(object owner, object parent)
		: base(owner, parent)
		{
			OcspServerComponent self = this;
			self.SigningCert = null;
			self.CaCert = null;
			self.CertificateSourceList = new CertificateList2();
			self.CertificateSourceSelection = self.CertificateSourceList;
			self.FNativeLockedCertificates = new TElMemoryCertStorage((TSBComponentBase)null);
			self.FNativeCertificates = new TElMemoryCertStorage((TSBComponentBase)null);
			self.PrimaryResponseList = new OcspEntryList();
			self.PrimaryResponseSelection = self.PrimaryResponseList;
			self.SecondaryResponseList = new OcspEntryList();
			self.SecondaryResponseSelection = self.SecondaryResponseList;
			self.ResetState();
		}

		/// <summary>
		/// Frees the owned certificate clones, lists and storages before the base releases its own
		/// resources.
		/// </summary>
		public override void DisposeManaged()
		{
			object disposable = SigningCert;
			ValueUtilities.DisposeAndNull(ref disposable);
			SigningCert = (CertificateEntry)disposable;
			disposable = CaCert;
			ValueUtilities.DisposeAndNull(ref disposable);
			CaCert = (CertificateEntry)disposable;
			disposable = CertificateSourceList;
			ValueUtilities.DisposeAndNull(ref disposable);
			CertificateSourceList = (CertificateList2)disposable;
			disposable = FNativeLockedCertificates;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeLockedCertificates = (TElMemoryCertStorage)disposable;
			disposable = FNativeCertificates;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeCertificates = (TElMemoryCertStorage)disposable;
			disposable = PrimaryResponseList;
			ValueUtilities.DisposeAndNull(ref disposable);
			PrimaryResponseList = (OcspEntryList)disposable;
			disposable = SecondaryResponseList;
			ValueUtilities.DisposeAndNull(ref disposable);
			SecondaryResponseList = (OcspEntryList)disposable;
			base.DisposeManaged();
		}

		public static void Register()
		{
			RegisterFactory(OcspServerComponent.ComponentFactory.Instance39);
		}

		public static void Unregister()
		{
			UnregisterFactory(OcspServerComponent.ComponentFactory.Instance39);
		}

		/// <summary>
		/// Checks the configuration before listening starts: a CA certificate is required, and a
		/// signing certificate, if set, must have a private key. FNativeCertificates is rebuilt
		/// from the current SigningCert, so a new signing certificate reaches network requests only
		/// after the next Start or ProduceResponse call.
		/// </summary>
		public override void Start()
		{
			OcspServerComponent self = this;
			if (CaCert == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No CA certificate provided");
			}
			if ((SigningCert != null) && !SigningCert.NativeCertificate.PrivateKeyExists)
			{
				ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
			}
			FNativeCertificates.Clear();
			if (SigningCert != null)
			{
				FNativeCertificates.Add(SigningCert.NativeCertificate, true);
			}
			self.RaiseIntercept(0, "COCSPServer.BeforeStartServer.OCSPServer", FServer);
			base.Start();
		}

		public override void Stop()
		{
			OcspServerComponent self = this;
			self.RaiseIntercept(0, "COCSPServer.BeforeStopServer.OCSPServer", FServer);
			base.Stop();
		}

		/// <summary>
		/// Clears the primary list and appends one newly built entry per source certificate, using
		/// the current time, validity and CA key; an empty source leaves the list empty. If an
		/// exception is thrown partway through, the list keeps only the entries appended so far.
		/// Library errors are rethrown unchanged, and other exceptions go to ThrowWithMessage with
		/// "Operation failed".
		/// </summary>
		public void RebuildPrimaryResponses()
		{
			OcspServerComponent self = this;
			try
			{
				self.PrimaryResponseList.Clear();
				int i;
				int last = self.CertificateSourceList.GetCount() - 1;
				for (i = 0; i <= last; i++)
				{
					self.PrimaryResponseList.AppendReference(self.BuildSingleResponse(self.CertificateSourceList.GetItem2(i)));
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Operation failed");
			}
		}

		/// <summary>
		/// Works the same way as RebuildPrimaryResponses but fills the secondary list, whose
		/// matches get code 1.
		/// </summary>
		public void RebuildSecondaryResponses()
		{
			OcspServerComponent self = this;
			try
			{
				self.SecondaryResponseList.Clear();
				int i;
				int last = self.CertificateSourceList.GetCount() - 1;
				for (i = 0; i <= last; i++)
				{
					self.SecondaryResponseList.AppendReference(self.BuildSingleResponse(self.CertificateSourceList.GetItem2(i)));
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Operation failed");
			}
		}

		/// <summary>
		/// Answers a raw OCSP request without the network, after the same checks as Start. It
		/// refills FNativeCertificates from SigningCert itself, so it works whether or not the
		/// server was started, and it uses connection id 0. A nonzero ProcessRequest code is thrown
		/// as a SecureBlackboxErrorBase carrying that code, which the outer catch rethrows
		/// unchanged.
		/// </summary>
		public byte[] ProduceResponse(byte[] request, bool basicResponseOnly)
		{
			if (CaCert == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No CA certificate provided");
			}
			if ((SigningCert != null) && !SigningCert.NativeCertificate.PrivateKeyExists)
			{
				ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
			}
			TElOCSPServer ocspServer;
			int result;
			byte[] response = ValueUtilities.EmptyBytes();
			try
			{
				ocspServer = new TElOCSPServer();
				try
				{
					ocspServer.OnCertificateCheck += new TSBCertificateOCSPCheckEvent(HandleCertificateCheck);
					ocspServer.ConnectionId = 0L;
					FNativeCertificates.Clear();
					if (SigningCert != null)
					{
						FNativeCertificates.Add(SigningCert.NativeCertificate, true);
					}
					if (FNativeCertificates.Count > 0)
					{
						ocspServer.SigningCertStorage = FNativeCertificates;
					}
					ocspServer.ProduceBasicRespOnly = basicResponseOnly;
					result = ocspServer.ProcessRequest(request, ref response);
					if (result != 0)
					{
						throw new SecureBlackboxErrorBase(result, "Failed to create a response");
					}
				}
				finally
				{
					object disposable = ocspServer;
					ValueUtilities.DisposeAndNull(ref disposable);
					ocspServer = (TElOCSPServer)disposable;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Operation failed");
			}
			return response;
		}

		public byte[] GetStatusBytes(long connectionId)
		{
			OcspServerComponent self = this;
			byte[] result = self.ReadRequestBytes(connectionId, "");
			return result;
		}

		public string GetStatusString(long connectionId)
		{
			OcspServerComponent self = this;
			string result = self.ReadRequestString(connectionId, "");
			return result;
		}

		public CertificateEntry SigningCertificate
		{
			get
			{
				OcspServerComponent self = this;
				return self.GetSigningCertificate();
			}
			set
			{
				OcspServerComponent self = this;
				self.SetSigningCertificate(value);
			}
		}

		public string OcspRequestPath
		{
			get
			{
				OcspServerComponent self = this;
				return self.GetOcspPath();
			}
			set
			{
				OcspServerComponent self = this;
				self.SetOcspPath(value);
			}
		}

		public CertificateEntry CaCertificate
		{
			get
			{
				OcspServerComponent self = this;
				return self.GetCaCertificate();
			}
			set
			{
				OcspServerComponent self = this;
				self.SetCaCertificate(value);
			}
		}

		public CertificateList2 CertificateSource
		{
			get
			{
				OcspServerComponent self = this;
				return self.GetCertificateSource();
			}
			set
			{
				OcspServerComponent self = this;
				self.SetCertificateSource(value);
			}
		}

		public OcspEntryList SecondaryResponses
		{
			get
			{
				OcspServerComponent self = this;
				return self.GetSecondaryResponses();
			}
			set
			{
				OcspServerComponent self = this;
				self.SetSecondaryResponses(value);
			}
		}

		public OcspEntryList PrimaryResponses
		{
			get
			{
				OcspServerComponent self = this;
				return self.GetPrimaryResponses();
			}
			set
			{
				OcspServerComponent self = this;
				self.SetPrimaryResponses(value);
			}
		}

		public int ResponseValidity
		{
			get
			{
				OcspServerComponent self = this;
				return self.GetResponseValidity();
			}
			set
			{
				OcspServerComponent self = this;
				self.SetResponseValidity(value);
			}
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			return OcspServerComponent.ComponentFactory.Instance39;
		}

		public static void RegisterFactory(ComponentBase.ValueConverter factory)
		{
			HttpsServerComponent.ComponentFactory.Instance38.Open2();
		}

		public static void UnregisterFactory(ComponentBase.ValueConverter factory)
		{
			HttpsServerComponent.ComponentFactory.Instance38.Close2();
		}

		/// <summary>
		/// Creates OcspServerComponent instances. A single Instance39 is built in the static
		/// constructor and shared by GetConverter, Register and Unregister.
		/// </summary>
		public class ComponentFactory : HttpsServerComponent.ComponentFactory
		{
			public static readonly OcspServerComponent.ComponentFactory Instance39;

			protected internal ComponentFactory()
			{}

			static ComponentFactory()
			{
				Instance39 = new OcspServerComponent.ComponentFactory();
			}

			public override Type GetComponentType()
			{
				return typeof(OcspServerComponent);
			}

			public override object CreateComponent(object owner, object parent)
			{
				return new OcspServerComponent(owner, parent);
			}

			public override void Open2()
			{
				OcspServerComponent.RegisterFactory(this);
			}

			public override void Close2()
			{
				OcspServerComponent.UnregisterFactory(this);
			}
		}
	}
}
