/*
 * Holds the state of a signature-validation component: caller-supplied trust material, material
 * collected from processed signatures and timestamps, selection views over both, and the options
 * that configure certificate-chain, TLS and timestamp clients. Setters copy caller collections
 * into owned lists, and before validation those lists are mirrored into native memory storages
 * that ApplyCertValidatorSettings hands to a certificate validator. TLS, chain and timestamp
 * client events come back through the handlers here, update session state and reach the Listener
 * through the Notify* methods. BindActiveStores and ApplyInfoTypes switch the Active* views
 * between full collections and read-only subsets. InitializeSession resets everything and is
 * called from the constructor and from ClearState.
 */
using System;
using System.IO;

namespace Core
{
	public class ValidationSession : ProviderSettings
	{
		/// <summary>
		/// Receiver of every Notify* event. When it is null, notifications are dropped and any
		/// one-element flag arrays (accept, abort, cancel, action) keep the value the caller
		/// packed, so the library's own verdict stands.
		/// </summary>
		protected internal ISignatureValidationEvents2 Listener;
		
		protected internal string Label;
		
		protected internal string ServerUrl;
		
		protected internal Stream CertificateStream;
		
		protected internal byte[] RawCertificate;
		
		protected internal string ProxyHost;
		
		protected internal Stream InputStream2;
		
		protected internal byte[] SigningData;
		
		protected internal string TempDirectory;
		
		/// <summary>
		/// Owned list that SetTrustedCertificates copies into. The blocked, known, CRL and OCSP
		/// pairs below follow the same scheme: the plain field always holds the list object, and
		/// the Active* field points at it or is null.
		/// </summary>
		protected internal CertificateList2 TrustedCertificateList;
		
		/// <summary>
		/// What TrustedCertificates returns: the owned list, or null after the setter received
		/// null. InitializeSession clears the owned list but does not reassign this field, so a
		/// null set earlier survives a reset.
		/// </summary>
		protected internal CertificateList2 ActiveTrustedCertificates;
		
		protected internal CertificateList2 BlockedCertificateList;
		
		protected internal CertificateList2 ActiveBlockedCertificates;
		
		protected internal CertificateList2 KnownCertificateList;
		
		protected internal CertificateList2 ActiveKnownCertificates;
		
		protected internal CrlList KnownCrlList;
		
		protected internal CrlList ActiveKnownCrls;
		
		protected internal OcspResponseList KnownOcspList;
		
		protected internal OcspResponseList ActiveKnownOcsps;
		
		/// <summary>
		/// Native mirror of the trusted list that is handed to the validator in
		/// ApplyCertValidatorSettings. It is filled only by CopyStoragesToNative, so edits to the
		/// managed list made afterwards are not seen until the next copy. The other FNative*
		/// storages work the same way.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeTrustedCertificates;
		
		protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeBlockedCertificates;
		
		protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeKnownCertificates;
		
		protected internal SBCRLStorage.TElMemoryCRLStorage FNativeKnownCRLs;
		
		protected internal SBOCSPStorage.TElOCSPResponseStorage FNativeKnownOCSPs;
		
		/// <summary>
		/// Certificates collected from processed signatures and timestamps by the Register*
		/// methods, which only append to it. Signatures and timestamps keep integer indexes into
		/// this list (ResultCode, CertificateIndex, ChainIndexes), so those indexes stay valid
		/// until InitializeSession clears it.
		/// </summary>
		protected internal CertificateList2 EmbeddedCertificates;
		
		/// <summary>
		/// Scratch list marked read-only in the constructor and reused by
		/// BuildChainFromCertificates, SelectCertificatesByIndex and ApplyInfoTypes. Each selection
		/// clears it first, so any earlier selection is lost.
		/// </summary>
		protected internal CertificateList2 ChainCertificates;
		
		/// <summary>
		/// Current certificate view returned by CertificateSet. It points at EmbeddedCertificates
		/// after BindActiveStores, at ChainCertificates after a chain or index selection, or
		/// directly at a signature's or timestamp's own list.
		/// </summary>
		protected internal CertificateList2 ActiveCertificates;
		
		protected internal CrlList EmbeddedCrls;
		
		protected internal CrlList ChainCrls;
		
		protected internal CrlList ActiveCrls;
		
		protected internal OcspResponseList EmbeddedOcsps;
		
		protected internal OcspResponseList ChainOcsps;
		
		protected internal OcspResponseList ActiveOcsps;
		
		protected internal int GracePeriod;
		
		protected internal int RevocationOption;
		
		/// <summary>
		/// Zero makes ApplyCertValidatorSettings prefer delta CRLs; any other value, including the
		/// reset default of 1, prefers complete CRLs.
		/// </summary>
		protected internal int DeltaCrlPreference;
		
		protected internal bool AllowIncompleteChainFlag;
		
		protected internal bool ForceCompleteChainValidation;
		
		/// <summary>
		/// Besides being stored, this flag forces implicit trust of self-signed certificates and
		/// switches off validity-period checks for trusted certificates in
		/// ApplyCertValidatorSettings.
		/// </summary>
		protected internal bool IgnoreChainValidationErrors;
		
		/// <summary>
		/// When true, ApplyCertValidatorSettings passes the validator's ignore-errors argument as
		/// true whatever IgnoreChainValidationErrors holds.
		/// </summary>
		protected internal bool TolerateMinorChainIssues;
		
		protected internal bool UseSystemCertificates;
		
		protected internal bool IgnoreSystemTrust;
		
		protected internal bool UseMicrosoftCtl;
		
		protected internal bool UseEnvStorages;
		
		protected internal bool EvaluateSystemTrust;
		
		protected internal bool EvaluateSystemTrustForSsl;
		
		protected internal bool EvaluateSystemTrustForSelfSigned;
		
		/// <summary>
		/// Also gates AddEmbeddedCertificate: while false, newly registered certificates get no
		/// trusted-list lookup and no HTTPS client is created.
		/// </summary>
		protected internal bool CheckTrustedLists;
		
		protected internal bool UseDefaultTrustedLists;
		
		/// <summary>
		/// Replaced by a new list on every InitializeSession. Code that kept the object returned by
		/// CustomTrustedLists before a reset no longer affects the session afterwards.
		/// </summary>
		protected internal SBStringList.TElStringList FCustomTrustedLists;
		
		protected internal bool ImplicitlyTrustSelfSigned;
		
		protected internal bool IgnoreOcspNoCheckExtension;
		
		protected internal bool PromoteLongOcspResponses;
		
		protected internal bool CheckValidityPeriodForTrusted;
		
		protected internal bool ForceCompleteChainValidationForTrusted;
		
		protected internal bool UseValidationCache;
		
		protected internal bool IgnoreChainLoops;
		
		protected internal bool DislikeOpenEndedOcsps;
		
		/// <summary>
		/// Cache timing fields for CRLs and OCSP responses. Their reset values (CRL 86400 / 50 /
		/// 600, OCSP 3600 / 50 / 600 for max age, ratio and overlap) match the defaults passed to
		/// the revocation-cache policy formatter and parser.
		/// </summary>
		protected internal int CachedCrlOverlapTime;
		
		protected internal int CachedOcspResponseOverlapTime;
		
		protected internal int CachedCrlMaxAge;
		
		protected internal int CachedOcspResponseMaxAge;
		
		protected internal int CachedCrlMaxAgeRatio;
		
		protected internal int CachedOcspResponseMaxAgeRatio;
		
		/// <summary>
		/// Reset to ValueUtilities.ZeroDate(); ValidationTime reads and writes it as text through
		/// FormatDateTime and ParseDateTime.
		/// </summary>
		protected internal DateTime ValidationTimeValue;
		
		protected internal ProxyOptions SessionSettings;
		
		protected internal SocketSettingsStore TlsSettings;
		
		protected internal TlsSettingsData ValidatorSettings;
		
		/// <summary>
		/// Disposed and rebuilt on every InitializeSession. GetConfig and SetConfig check it for
		/// null before touching the Chain* properties, so those names fall through to the base
		/// class when no validator exists.
		/// </summary>
		protected internal CertValidatorBinding ChainValidator;
		
		protected internal CertificateList2 TlsClientChainList;
		
		/// <summary>
		/// TLS client certificates to offer: the owned TlsClientChainList, or null after
		/// SetTlsClientChain(null). When the server certificate is accepted, its contents are
		/// copied into FNativeTLSClientChain and given to the TLS client.
		/// </summary>
		protected internal CertificateList2 ActiveTlsClientChain;
		
		/// <summary>
		/// Collects every server certificate seen in the TLS callbacks. Only InitializeSession
		/// clears it, so it grows across connections within one session.
		/// </summary>
		protected internal CertificateList2 ValidationCertificateList;
		
		protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeTLSClientChain;
		
		/// <summary>
		/// Per-connection TLS results (client-auth request, validation log, chain result and
		/// details) exposed through the TLS* config names. It is re-initialized on reset and before
		/// each network timestamp request.
		/// </summary>
		protected internal ConnectionInfoCore TlsSessionInfo;
		
		/// <summary>
		/// True only while AddEmbeddedCertificate runs its own HTTPS lookup; the finally block
		/// there resets it.
		/// </summary>
		protected internal bool InternalValidation;
		
		protected internal bool UseValidatorSettingsForTls;
		
		/// <summary>
		/// Set to -1 to mean the next client-certificate request must first notify the listener and
		/// load the chain. Otherwise it is the position of the next certificate to hand out.
		/// SetupTLSClientEvents resets it for each client.
		/// </summary>
		protected internal int CertificateNeededIndex;
		
		protected internal string TimestampHashOid;
		
		protected internal string TspHashAlgorithmName;
		
		protected internal string TspRequestPolicy;
		
		/// <summary>
		/// Cleared before each TimestampRequest notification so that a listener can fill it through
		/// the "TimestampResponse" config name while handling that notification. If it is still
		/// empty afterwards, RequestTimestampFromServer is asked instead.
		/// </summary>
		protected internal string TimestampResponseData;
		
		/// <summary>
		/// Copied into FileTspClient.MaxAttempts before each attempt and again after each TSP
		/// error; it resets to 1.
		/// </summary>
		protected internal int TspAttemptCount;
		
		protected internal string CertificateFilterValue;
		
		protected internal bool ClientAuthRequestedFlag;
		
		protected internal bool Closing;
		
		/// <summary>
		/// Returns the session to its defaults, mostly by clearing existing objects rather than
		/// replacing them. It rebuilds ChainValidator, empties every managed and native store,
		/// resets the settings objects and recreates the NewSignature template. The constructor
		/// calls it only after every collection exists, because each one is dereferenced here.
		/// </summary>
		internal void InitializeSession()
		{
			// DisposeAndNull takes an object by reference, so the typed field goes through a local
			// and is cast back. The same pattern recurs throughout the class.
			object disposable = ChainValidator;
			ValueUtilities.DisposeAndNull(ref disposable);
			ChainValidator = (CertValidatorBinding)disposable;
			// A fresh validator for each reset. The handlers below send its chain-element,
			// retrieval, progress, error and TLS events to this session's Notify* methods and
			// DoTLSClientSetup.
			ChainValidator = new CertValidatorBinding(TlsSettings, SessionSettings, ValidatorSettings, null);
			ChainValidator.ChainNeeded += new ChainElementEvent(NotifyChainElementNeeded);
			ChainValidator.RetrievalRequested += new ElementEventHandler(NotifyChainElementDownload);
			ChainValidator.ProgressChanged += new ChainValidationProgressEvent(NotifyChainValidationProgress);
			ChainValidator.ErrorRaised += new ErrorEventHandler(NotifyError);
			ChainValidator.TlsPrepareRequested += new TlsHandshakeHandler(NotifyTlsHandshake);
			ChainValidator.TlsEstablishedRaised += new TlsEstablishedEventHandler(NotifyTlsEstablished);
			ChainValidator.TlsShutdownRaised += new TlsHostEvent(NotifyTlsShutdown);
			ChainValidator.ClientCertificateRequested += new HostCaNamesEvent(NotifyCertificateNeeded);
			ChainValidator.ClientSettingsRequested += new SslClientHandledEvent(DoTLSClientSetup);
		
			// Only the contents are cleared here. The Active* views are not rebound, so a view
			// pointing at a filtered list or set to null by a setter stays that way after the
			// reset.
			TrustedCertificateList.Clear();
			BlockedCertificateList.Clear();
			KnownCertificateList.Clear();
			KnownCrlList.Clear();
			KnownOcspList.Clear();
			FNativeTrustedCertificates.Clear();
			FNativeBlockedCertificates.Clear();
			FNativeKnownCertificates.Clear();
			FNativeKnownCRLs.Clear();
			FNativeKnownOCSPs.Clear();
			EmbeddedCertificates.Clear();
			ChainCertificates.Clear();
			EmbeddedCrls.Clear();
			ChainCrls.Clear();
			EmbeddedOcsps.Clear();
			ChainOcsps.Clear();
			TlsClientChainList.Clear();
			ValidationCertificateList.Clear();
			FNativeTLSClientChain.Clear();
			SigningCertificateList.Clear();
			FNativeSigningChain.Clear();
		
			SessionSettings.ResetDefaults();
			TlsSettings.ResetDefaults();
			ValidatorSettings.ResetToDefaults();
			AsyncDocumentState.ResetDefaults();
			TlsSessionInfo.Initialize();
			// Disposes the current signing certificate entry and leaves the field null.
			SetSigningCertificate(null);
		
			CertificateStream = null;
			InputStream2 = null;
			ServerUrl = "";
			ProxyHost = "";
			TempDirectory = "";
			// Empty arrays rather than null, so after a reset GetRawCertificate and GetSigningData
			// return something that can be indexed.
			RawCertificate = ValueUtilities.EmptyBytes();
			SigningData = ValueUtilities.EmptyBytes();
			GracePeriod = 0;
			RevocationOption = 1;
			DeltaCrlPreference = 1;
			AllowIncompleteChainFlag = false;
			ForceCompleteChainValidation = true;
			IgnoreChainValidationErrors = false;
			TolerateMinorChainIssues = false;
			UseSystemCertificates = true;
			IgnoreSystemTrust = false;
			UseMicrosoftCtl = false;
			UseEnvStorages = false;
			EvaluateSystemTrust = false;
			EvaluateSystemTrustForSsl = true;
			EvaluateSystemTrustForSelfSigned = true;
			CheckTrustedLists = false;
			UseDefaultTrustedLists = true;
			// The previous list is not reused, so custom trusted lists never survive a reset.
			FCustomTrustedLists = new SBStringList.TElStringList();
			ImplicitlyTrustSelfSigned = false;
			IgnoreOcspNoCheckExtension = false;
			PromoteLongOcspResponses = false;
			CheckValidityPeriodForTrusted = true;
			ForceCompleteChainValidationForTrusted = true;
			UseValidationCache = false;
			IgnoreChainLoops = false;
			DislikeOpenEndedOcsps = false;
			CachedCrlOverlapTime = 600;
			CachedOcspResponseOverlapTime = 600;
			CachedCrlMaxAge = 86400;
			CachedOcspResponseMaxAge = 3600;
			CachedCrlMaxAgeRatio = 50;
			CachedOcspResponseMaxAgeRatio = 50;
			ValidationTimeValue = ValueUtilities.ZeroDate();
			// -1 makes the first client-certificate request send the TLSCertNeeded notification.
			CertificateNeededIndex = -1;
			InternalValidation = false;
			UseValidatorSettingsForTls = false;
			TimestampHashOid = "";
			TspHashAlgorithmName = "";
			TspRequestPolicy = "";
			TimestampResponseData = "";
			TspAttemptCount = 1;
			CertificateFilterValue = "";
			ClientAuthRequestedFlag = false;
			Closing = false;
			SchemeParameters = "";
		
			NewSignatures.Clear();
			FilteredSignatures.Clear();
			// The old template is disposed before a new one is created through
			// NewSignatures.CreateItem. Its base URI is what ApplyInfoTypes compares an entity
			// label against when no listed signature matches.
			disposable = NewSignature;
			ValueUtilities.DisposeAndNull(ref disposable);
			NewSignature = (SignatureConfig)disposable;
			NewSignature = (SignatureConfig)NewSignatures.CreateItem();
			NewSignature.Validator = this;
			NewSignature.BaseUri = "SN";
			// Unprefixed config names are resolved against ActiveNewSignature before the session's
			// own names.
			ActiveNewSignature = NewSignature;
			Timestamps.Clear();
			FilteredTimestamps.Clear();
		}
		
		/// <summary>
		/// Server-certificate check for TLS clients; senders of any other type are ignored. For the
		/// first certificate of a chain, or one with no chain attached, it records the certificate,
		/// asks the listener with the library verdict as the default, and rewrites Validity to cvOk
		/// or cvInvalid. Later chain members are set to cvOk without any notification.
		/// AddEmbeddedCertificate attaches this same handler to its own HTTPS client.
		/// </summary>
		protected internal void tsbCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient))
				return;
		
			SBSimpleSSL.TElCustomSimpleSSLClient client = Sender as SBSimpleSSL.TElCustomSimpleSSLClient;
			TlsSessionInfo.ClientAuthRequested2 = client.ConnectionInfo.ClientAuthRequested;
		
			// A null Chain is treated as a first certificate, so it always gets the listener
			// check.
			if ((X509Certificate.Chain != null) ? X509Certificate.Chain[0].Equals(X509Certificate) : true)
			{
				StorageCopier.CopyCertificates(X509Certificate, ValidationCertificateList, true);
		
				bool[] accept;
				
				bool isValid = Validity == SBX509.TSBCertificateValidity.cvOk;
				
				// PackBool wraps the verdict in a one-element array that the listener can
				// overwrite, and UnpackBool reads it back. For example, a library result of
				// cvExpired starts as [false]; a listener that sets it to true turns the result
				// into cvOk.
				accept = ValueUtilities.PackBool(isValid);
				NotifyCertificateValidate(client.RemoteHost, client.RemoteIP, accept);
				if (ValueUtilities.UnpackBool(accept))
				{
					Validity = SBX509.TSBCertificateValidity.cvOk;
		
					// When ActiveTlsClientChain is null, the native storage is emptied so that the
					// client is handed an empty certificate storage.
					if (ActiveTlsClientChain != null)
						StorageCopier.CopyCertificates(ActiveTlsClientChain, FNativeTLSClientChain, true);
					else
						FNativeTLSClientChain.Clear();
		
					client.ClientCertStorage = FNativeTLSClientChain;
				}
				else
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
			else
				Validity = SBX509.TSBCertificateValidity.cvOk;
		}
		
		
		/// <summary>
		/// Runs once the TLS client has prepared its own certificate validator. It applies this
		/// session's trust settings only when UseValidatorSettingsForTls is set, then attaches
		/// ChainValidator so chain events reach the listener.
		/// tsbsslCertValidatorFinishedEventCallback detaches it again.
		/// </summary>
		protected internal void tsbsslCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			if (UseValidatorSettingsForTls)
				ApplyCertValidatorSettings(CertValidator);
		
			ChainValidator.Attach(CertValidator);
		}
		
		
		/// <summary>
		/// Hands out client certificates one per call. Certificate is nulled first, so leaving it
		/// unset ends the sequence. The first call (index -1) notifies the listener with the host
		/// and the server's acceptable CA names, one DN per line ending in CRLF, loads
		/// TlsClientChainList into ChainValidator.ClientChain and sets the index to 0. Each call
		/// then returns the next TlsClientChain entry. With two entries the calls return entry 0,
		/// entry 1, then null.
		/// </summary>
		protected internal void tsbCertificateNeededExEventCallback(object Sender, ref SBX509.TElX509Certificate Certificate)
		{
			Certificate = null;
		
			if (CertificateNeededIndex < 0)
			{
				string host = TlsClientSettingsBase.ClientHelper.Instance2.GetHostName((Sender));
				
				int i;
				string caNames = "";
				for (i = 0; i <= (Sender as SBSimpleSSL.TElCustomSimpleSSLClient).Extensions.AcceptableCACount - 1; i++)
				{
					caNames = caNames + (Sender as SBSimpleSSL.TElCustomSimpleSSLClient).Extensions[i].SaveToDNString() + "\r\n";
				}
				NotifyCertificateNeeded(host, caNames);
		
				// This copy runs after the notification, so a chain assigned through
				// TlsClientChain during TLSCertNeeded is the one loaded here.
				for (i = 0; i <= TlsClientChainList.Count - 1; i++)
				{
					ChainValidator.ClientChain.Add(TlsClientChainList[i].NativeCertificate, true);
				}
		
				CertificateNeededIndex = 0;
			}
		
			if (TlsClientChain != null && CertificateNeededIndex < TlsClientChain.Count)
			{
				Certificate = TlsClientChain[CertificateNeededIndex].NativeCertificate;
				CertificateNeededIndex++;
			}
		}
		
		
		/// <summary>
		/// Tells the listener a TLS handshake is being prepared for the host, with the abort flag
		/// packed as false.
		/// </summary>
		protected internal void HandleTlsPrepare(object client)
		{
			string host = TlsClientSettingsBase.ClientHelper.Instance2.GetHostName(client);
			bool[] abort = ValueUtilities.PackBool(false);
			NotifyTlsHandshake(host, abort);
		}
		
		
		/// <summary>
		/// FillHandshakeInfo fills a temporary context and is also given TlsSessionInfo. The
		/// listener then receives the peer address, protocol version, cipher suite and session id.
		/// The finally block disposes the context even if the listener throws.
		/// </summary>
		protected internal void HandleTlsEstablished(object client)
		{
			TlsCallContext info = new TlsCallContext();
			try
			{
				TlsClientSettingsBase.ClientHelper.Instance2.FillHandshakeInfo(client, info, TlsSessionInfo);
				
				bool[] abort = ValueUtilities.PackBool(false);
				NotifyTlsEstablished(info.PeerAddress, info.ProtocolVersion, info.CipherSuiteName, info.SessionId, abort);
			}
			finally
			{
				object disposable = info;
				ValueUtilities.DisposeAndNull(ref disposable);
				info = null;
			}
		}
		
		
		protected internal void HandleTlsShutdown(object client)
		{
			string host = TlsClientSettingsBase.ClientHelper.Instance2.GetHostName(client);
			NotifyTlsShutdown(host);
		}
		
		
		/// <summary>
		/// Runs after the TLS client's validator finishes. It appends that validator's log to
		/// TlsSessionInfo.ValidationLog2, so the log accumulates until the info is re-initialized,
		/// stores the converted validity and reason, and records the certificate. The listener
		/// verdict step runs only when ValidatorSettings.AutoValidateCertificates is on.
		/// ChainValidator is detached at the end, pairing with the attach in the prepared callback.
		/// </summary>
		protected internal void tsbsslCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient))
				return;
		
			SBSimpleSSL.TElCustomSimpleSSLClient client = Sender as SBSimpleSSL.TElCustomSimpleSSLClient;
			TlsSessionInfo.ValidationLog2 = TlsSessionInfo.ValidationLog2 + CertValidator.InternalLogger.Log.Text;
			TlsSessionInfo.ChainValidationResultValue = CryptoHelpers.ConvertCertificateValidity(Validity);
			TlsSessionInfo.ChainValidationDetailsValue = CryptoHelpers.PassThroughInt(Reason);
			TlsSessionInfo.ClientAuthRequested2 = client.ConnectionInfo.ClientAuthRequested;
		
			StorageCopier.CopyCertificates(Cert, ValidationCertificateList, true);
		
			if (ValidatorSettingsProperty.AutoValidateCertificates)
			{
				bool[] accept;
				
				bool isValid = Validity == SBX509.TSBCertificateValidity.cvOk;
				
				accept = ValueUtilities.PackBool(isValid);
				NotifyCertificateValidate(client.RemoteHost, client.RemoteIP, accept);
				if (ValueUtilities.UnpackBool(accept))
				{
					Validity = SBX509.TSBCertificateValidity.cvOk;
		
					if (ActiveTlsClientChain != null)
						StorageCopier.CopyCertificates(ActiveTlsClientChain, FNativeTLSClientChain, true);
					else
						FNativeTLSClientChain.Clear();
		
					client.ClientCertStorage = FNativeTLSClientChain;
				}
				else
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
		
			ChainValidator.Detach(CertValidator);
		}
		
		/// <summary>
		/// Gives the application a chance to supply the timestamp response. The whole request is
		/// read from position 0, turned into text with _k8b and sent as a "TimestampRequest"
		/// notification. If the listener left TimestampResponseData empty,
		/// RequestTimestampFromServer is asked. A non-empty reply is decoded and written to the
		/// response stream, and handled becomes true. Decoding or write failures are swallowed,
		/// leaving handled false.
		/// </summary>
		protected internal void HandleTimestampNeeded(object sender, Stream request, Stream response, ref bool handled)
		{
			byte[] requestBytes = null;
			
			handled = false;
			// The buffer is sized to the full stream length, truncated to int, and filled by a
			// single Read from the start.
			SBUtils.__Global.SetLength(ref requestBytes, (int)request.Length);
			request.Position = 0;
			request.Read(requestBytes, 0, (requestBytes != null) ? requestBytes.Length : 0);
			
			string requestText = ValueUtilities._k8b(requestBytes, 0, (requestBytes != null) ? requestBytes.Length : 0);
			TimestampResponseData = "";
			NotifyNotification("TimestampRequest", requestText);
		
			if (ValueUtilities.IsNullOrEmptyString(TimestampResponseData))
			{
				string[] reply = ValueUtilities.PackString("");
				bool[] success = ValueUtilities.PackBool(true);
				// reply and success are one-element in/out slots; only reply is read back.
				RequestTimestampFromServer(GetTimestampHashOid(), requestText, reply, success);
				
				TimestampResponseData = ValueUtilities.UnpackString(reply);
			}
			
			if (!ValueUtilities.IsNullOrEmptyString(TimestampResponseData))
			{
				try
				{
					byte[] responseBytes = TspHelpers.DecodeBinaryValue(TimestampResponseData);
					
					response.Write(responseBytes, 0, (responseBytes != null) ? responseBytes.Length : 0);
					handled = true;
				}
				catch (Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Reports the failure as a "TimestampError" notification with text from
		/// FormatResultMessage, then reapplies TspAttemptCount to the client when it is a
		/// FileTspClient.
		/// </summary>
		protected internal void HandleTspError(object sender, int errorCode, int status, int failureInfo, string message)
		{
			NotifyNotification("TimestampError", FileTspClient.FormatResultMessage(errorCode, status, failureInfo, message));
			if ((sender is FileTspClient))
			{
				(sender as FileTspClient).MaxAttempts = TspAttemptCount;
			}
		}
		
		/// <summary>
		/// Each Notify* method forwards to the matching Fire* call on Listener when one is set.
		/// Array parameters are one-element slots the listener may overwrite.
		/// </summary>
		protected internal virtual void NotifyCertificateNeeded(string host, string caNames)
		{
			if (Listener != null)
				Listener.FireTLSCertNeeded(host, caNames);
		}
		
		protected internal virtual void NotifyCertificateValidate(string host, string address, bool[] accept)
		{
			if (Listener != null)
				Listener.FireTLSCertValidate(host, address, accept);
		}
		
		protected internal virtual void NotifyTlsEstablished(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
		{
			if (Listener != null)
				Listener.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
		}
		
		protected internal virtual void NotifyTlsHandshake(string host, bool[] abort)
		{
			if (Listener != null)
				Listener.FireTLSHandshake(host, abort);
		}
		
		protected internal virtual void NotifyTlsShutdown(string host)
		{
			if (Listener != null)
				Listener.FireTLSShutdown(host);
		}
		
		/// <summary>
		/// The base version only raises the abstract-method error. HandleTimestampNeeded calls it
		/// whenever the listener supplies no response, so a subclass must override it for that path
		/// to work.
		/// </summary>
		protected internal virtual void RequestTimestampFromServer(string hashAlgorithm, string request, string[] response, bool[] success)
		{
			ValueUtilities.ThrowAbstractError();
		}
		
		protected internal virtual void NotifyChainElementNeeded(int kind, string url, string location)
		{
			if (Listener != null)
				Listener.FireChainElementNeeded(kind, url, location);
		}
		
		protected internal virtual void NotifyChainElementDownload(int kind, string url, string subject, string issuer, int[] action)
		{
			if (Listener != null)
				Listener.FireChainElementDownload(kind, url, subject, issuer, action);
		}
		
		protected internal virtual void NotifyChainValidated(int index, string entityLabel, string subjectRdn, int validationResult, int validationDetails, bool[] cancel)
		{
			if (Listener != null)
				Listener.FireChainValidated(index, entityLabel, subjectRdn, validationResult, validationDetails, cancel);
		}
		
		protected internal virtual void NotifyChainValidationProgress(string eventKind, string certRdn, string caCertRdn, int[] action)
		{
			if (Listener != null)
				Listener.FireChainValidationProgress(eventKind, certRdn, caCertRdn, action);
		}
		
		protected internal virtual void NotifySignatureFound(int index, string entityLabel, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateSignature, bool[] validateChain)
		{
			if (Listener != null)
				Listener.FireSignatureFound(index, entityLabel, issuerRdn, serialNumber, subjectKeyId, certFound, validateSignature, validateChain);
		}
		
		protected internal virtual void NotifySignatureValidated(int index, string entityLabel, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, int validationResult, bool[] cancel)
		{
			if (Listener != null)
				Listener.FireSignatureValidated(index, entityLabel, issuerRdn, serialNumber, subjectKeyId, validationResult, cancel);
		}
		
		protected internal virtual void NotifyTimestampFound(int index, string entityLabel, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateTimestamp, bool[] validateChain)
		{
			if (Listener != null)
				Listener.FireTimestampFound(index, entityLabel, issuerRdn, serialNumber, subjectKeyId, certFound, validateTimestamp, validateChain);
		}
		
		protected internal virtual void NotifyTimestampValidated(int index, string entityLabel, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel)
		{
			if (Listener != null)
				Listener.FireTimestampValidated(index, entityLabel, issuerRdn, serialNumber, subjectKeyId, time, validationResult, chainValidationResult, chainValidationDetails, cancel);
		}
		
		/// <summary>
		/// The base version only raises the abstract-method error, so callers depend on a subclass
		/// override.
		/// </summary>
		protected internal virtual void NotifyContainerInfo(string kind, string name, string value, string extra, string[] result)
		{
			ValueUtilities.ThrowAbstractError();
		}
		
		protected internal virtual void NotifyNotification(string eventId, string eventParam)
		{
			if (Listener != null)
				Listener.FireNotification(eventId, eventParam);
		}
		
		protected internal virtual void NotifyError(int errorCode, string description)
		{
			if (Listener != null)
				Listener.FireError(errorCode, description);
		}
		
		/// <summary>
		/// Runs before a timestamp is validated. It rebinds the full views, finds the recorded
		/// TimestampDetails for the token and resets its validation state. It resolves the signer
		/// from the recorded index, else from the token, else from the native known storage, and
		/// registers any new find. The listener then decides through TimestampFound whether to
		/// validate the timestamp and its chain. If no signer turned up, the known certificates are
		/// re-mirrored when they changed and the lookup is retried.
		/// </summary>
		protected internal void DoTimestampValidationStart(SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, ref bool ValidateTsp, ref bool ValidateTspChain)
		{
			BindActiveStores();
		
			SBX509.TElX509Certificate signerCert = null;
			bool[] validateTimestamp;
			bool[] validateChain;
			TimestampDetails details = null;
			CertificateEntry entry;
			int index = -1;
			
			if (StreamUtils.IsNotNull(TSPInfo))
			{
				// -1 when the token was never registered through RegisterEmbeddedTimestamp;
				// details then stays null and identifiers come from the token itself.
				index = Timestamps.FindIndex(TSPInfo);
				if (index >= 0)
				{
					details = Timestamps.GetItemAt(index);
					details.TimestampTypeCode = TimestampType;
					details.ResetValidation();
		
					// A negative CertificateIndex means no signer was found when the timestamp was
					// registered, so a fresh lookup is attempted.
					if (details.CertificateIndex < 0)
					{
						signerCert = TSPInfo.GetSignerCertificate();
						if (!StreamUtils.IsNotNull(signerCert))
							signerCert = TSPInfo.GetSignerCertificate(FNativeKnownCertificates);
						
						if (StreamUtils.IsNotNull(signerCert))
						{
							// FindIndex comes first so that a certificate already collected is
							// reused instead of being appended again.
							details.CertificateIndex = EmbeddedCertificates.FindIndex(signerCert);
							if (details.CertificateIndex < 0)
							{
								entry = new CertificateEntry();
								try
								{
									// If copying the certificate fails, the new entry is disposed
									// and the exception rethrown, so no half-filled entry is
									// registered.
									entry.AssignCert(signerCert, false);
								}
								catch (System.Exception)
								{
									object disposable = entry;
									ValueUtilities.DisposeAndNull(ref disposable);
									entry = (CertificateEntry)disposable;
									throw;
								}
								// The trusted-list lookup in AddEmbeddedCertificate runs before
								// the entry is appended and its index stored.
								AddEmbeddedCertificate(entry);
								details.CertificateIndex = EmbeddedCertificates.AppendReference(entry);
							}
						}
					}
					else
						signerCert = EmbeddedCertificates.GetItem2(details.CertificateIndex).NativeCertificate;
				}
			}
			
			// The caller's defaults become in/out slots for the listener, and their final values
			// are written back to the ref parameters below.
			validateTimestamp = ValueUtilities.PackBool(ValidateTsp);
			validateChain = ValueUtilities.PackBool(ValidateTspChain);
		
			if (StreamUtils.IsNotNull(TSPInfo))
			{
				if (StreamUtils.IsNotNull(details))
					NotifyTimestampFound(index, details.EntityLabel, details.SignerIssuerRdn, details.SignerSerialNumber2, details.SignerKeyId, StreamUtils.IsNotNull(signerCert), validateTimestamp, validateChain);
				else
					NotifyTimestampFound(index, "", TSPInfo.GetSignerIssuerRDN(), TSPInfo.GetSignerSerialNumber(), TSPInfo.GetSignerSubjectKeyIdentifier(), StreamUtils.IsNotNull(signerCert), validateTimestamp, validateChain);
			}
			else
			{
				NotifyTimestampFound(index, "", "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), StreamUtils.IsNotNull(signerCert), validateTimestamp, validateChain);
			}
		
			ValidateTsp = ValueUtilities.UnpackBool(validateTimestamp);
			ValidateTspChain = ValueUtilities.UnpackBool(validateChain);
		
			// A count mismatch between the known list and its native mirror shows the listener
			// added known certificates during TimestampFound. Example: 3 managed against 2 native
			// triggers CopyKnownCertificates and a second signer lookup.
			if (!StreamUtils.IsNotNull(signerCert) && StreamUtils.IsNotNull(TSPInfo) && StreamUtils.IsNotNull(details) && FNativeKnownCertificates.Count != KnownCertificateList.Count)
			{
				CopyKnownCertificates();
				
				if (details.CertificateIndex < 0)
				{
					signerCert = TSPInfo.GetSignerCertificate(FNativeKnownCertificates);
					if (StreamUtils.IsNotNull(signerCert))
					{
						details.CertificateIndex = EmbeddedCertificates.FindIndex(signerCert);
						if (details.CertificateIndex < 0)
						{
							entry = new CertificateEntry();
							try
							{
								entry.AssignCert(signerCert, false);
							}
							catch (System.Exception)
							{
								object disposable = entry;
								ValueUtilities.DisposeAndNull(ref disposable);
								entry = (CertificateEntry)disposable;
								throw;
							}
							AddEmbeddedCertificate(entry);
							details.CertificateIndex = EmbeddedCertificates.AppendReference(entry);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Records the outcome for a registered timestamp and notifies TimestampValidated, using
		/// stored details when available and otherwise values from the token and arguments. If the
		/// listener sets cancel, ThrowCancelled aborts the operation.
		/// </summary>
		protected internal void DoTimestampValidationResult(SBTSPClient.TElClientTSPInfo TSPInfo, SBCertValidator.TElX509CertificateValidator ACertValidator, int TspValidationResult, SBX509.TSBCertificateValidity TspChainValidity, int TspChainValidityReason)
		{
			// BindActiveStores makes GetActiveTimestamps() return Timestamps, so the index found
			// below addresses the same collection.
			BindActiveStores();
		
			TimestampDetails details = null;
			bool[] cancel;
			int index = Timestamps.FindIndex(TSPInfo);
			if (index >= 0)
			{
				details = GetActiveTimestamps()[index];
				details.SignatureValidity = TspValidationResult;
				details.UpdateChainValidationResult(ACertValidator, TspChainValidity, TspChainValidityReason);
			}
		
			cancel = ValueUtilities.PackBool(false);
			// Four cases: a registered token, an unregistered token, details without a token, and
			// neither. The fallbacks use empty identifiers and convert the chain validity and
			// reason directly.
			if (StreamUtils.IsNotNull(TSPInfo))
			{
				if (StreamUtils.IsNotNull(details))
					NotifyTimestampValidated(index, details.EntityLabel, details.SignerIssuerRdn, details.SignerSerialNumber2, details.SignerKeyId, details.Time, details.SignatureValidity, details.ChainValidityCode, details.ChainValidationDetails, cancel);
				else
					NotifyTimestampValidated(index, "", TSPInfo.GetSignerIssuerRDN(), TSPInfo.GetSignerSerialNumber(), TSPInfo.GetSignerSubjectKeyIdentifier(), ValueUtilities.FormatDateTime(TSPInfo.Time), TspValidationResult, CryptoHelpers.ConvertCertificateValidity(TspChainValidity), CryptoHelpers.PassThroughInt(TspChainValidityReason), cancel);
			}
			else
			{
				if (StreamUtils.IsNotNull(details))
					NotifyTimestampValidated(index, details.EntityLabel, "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), "", TspValidationResult, CryptoHelpers.ConvertCertificateValidity(TspChainValidity), CryptoHelpers.PassThroughInt(TspChainValidityReason), cancel);
				else
					NotifyTimestampValidated(index, "", "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), "", TspValidationResult, CryptoHelpers.ConvertCertificateValidity(TspChainValidity), CryptoHelpers.PassThroughInt(TspChainValidityReason), cancel);
			}
		
			if (ValueUtilities.UnpackBool(cancel))
				TspHelpers.ThrowCancelled();
		}
		
		/// <summary>
		/// Runs before each attempt of a FileTspClient; other senders are ignored. It sends
		/// "BeforeTimestamp", sets the attempt count, assigns TimestampHashOid to Url when that is
		/// non-empty, and sets the request policy. For network URLs it also resets the TLS info and
		/// configures the client's HTTPS client like any other session connection.
		/// </summary>
		protected internal void HandleBeforeTimestamp(object client)
		{
			if (!(client is FileTspClient))
				return;
		
			FileTspClient tspClient = client as FileTspClient;
			NotifyNotification("BeforeTimestamp", "");
			tspClient.MaxAttempts = TspAttemptCount;
			if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
			{
				tspClient.Url = TimestampHashOid;
			}
			if (!ValueUtilities.IsNullOrEmptyString(TspRequestPolicy))
			{
				// An empty policy sets an empty array, so a policy from an earlier attempt is not
				// carried over.
				tspClient.ReqPolicy = SBStrUtils.__Global.StrToOID(TspRequestPolicy);
			}
			else
			{
				tspClient.ReqPolicy = SBUtils.__Global.EmptyArray();
			}
		
			if (tspClient.IsNetworkUrl())
			{
				TlsSessionInfo.Initialize();
				SetupHTTPClientEvents(tspClient.HTTPClient);
				ApplyHTTPClientSettings(tspClient.HTTPClient);
				SetupCookieCaching(tspClient.HTTPClient);
			}
		}
		
		protected internal SBTSPClient.TElCustomTSPClient CreateTSPClient(string ATimestampServer)
		{
			if (ValueUtilities.IsNullOrEmptyString(ATimestampServer))
				ValueUtilities.ThrowWithCode(0x100002, "No timestamp server specified");
		
			FileTspClient tspClient;
			SBTSPClient.TElCustomTSPClient result = null;
			
			if (SBStrUtils.__Global.StringStartsWith(ATimestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(ATimestampServer, "https://", true) || SBStrUtils.__Global.StringStartsWith(ATimestampServer, "virtual://", true))
			{
				tspClient = new FileTspClient((SBBaseClasses.TSBComponentBase)null);
				try
				{
					tspClient.Configure(ATimestampServer, TspHashAlgorithmName, "", 28932);
					tspClient.BeforeAttempt += new NotifyEvent(HandleBeforeTimestamp);
					tspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
					tspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTspError);
				}
				catch (System.Exception)
				{
					object disposable = tspClient;
					ValueUtilities.DisposeAndNull(ref disposable);
					tspClient = (FileTspClient)disposable;
					throw;
				}
		
				result = tspClient;
			}
			else
			{
				ValueUtilities.ThrowWithCode(0x100008, "Unsupported timestamp type");
			}
		
			return result;
		}
		
		/// <summary>
		/// ChainValidator calls this when it needs a TLS client for retrieval. The HTTPS test comes
		/// first because an HTTPS client is also a TLS client and needs the HTTP-level settings.
		/// Both branches set Handled. A null client leaves Handled as it was.
		/// </summary>
		protected internal void DoTLSClientSetup(SBSimpleSSL.TElCustomSimpleSSLClient Client, ref bool Handled)
		{
			if (Client is SBHTTPSClient.TElHTTPSClient)
			{
				SBHTTPSClient.TElHTTPSClient httpClient = (Client as SBHTTPSClient.TElHTTPSClient);
				HttpProxyConfigurator.ApplySettings(httpClient, TlsSettings, SessionSettings, ValidatorSettings);
				SetupHTTPClientEvents(httpClient);
				Handled = true;
			}
			else if (Client != null)
			{
				TlsSettingsApplier.ApplySettings(Client, TlsSettings, SessionSettings, ValidatorSettings);
				SetupTLSClientEvents(Client);
				Handled = true;
			}
		}
		
		/// <summary>
		/// Copies the session's trust options and native storages into a certificate validator. The
		/// storages are passed with whatever they hold at that moment, so CopyStoragesToNative must
		/// run first for current contents. Three values are derived: ignore-errors is
		/// TolerateMinorChainIssues or IgnoreChainValidationErrors, implicit self-signed trust is
		/// ImplicitlyTrustSelfSigned or IgnoreChainValidationErrors, and the trusted
		/// validity-period check is CheckValidityPeriodForTrusted and not
		/// IgnoreChainValidationErrors.
		/// </summary>
		protected internal void ApplyCertValidatorSettings(SBCertValidator.TElX509CertificateValidator CertValidator)
		{
			CryptoHelpers.ApplySettings(CertValidator, RevocationOption, AllowIncompleteChainFlag, (!TolerateMinorChainIssues) ?  IgnoreChainValidationErrors : true, GracePeriod, UseSystemCertificates, IgnoreSystemTrust, UseMicrosoftCtl,
				 FNativeTrustedCertificates, FNativeKnownCertificates, FNativeKnownCRLs, FNativeKnownOCSPs, FNativeBlockedCertificates,
				ValidatorSettings.UseSessionResumption, ValidatorSettings.AuxiliaryText, ValidatorSettings.HandshakeTimeout);
		
			CertValidator.InternalLogger.ValidatorConfigurationType = SBCertValidator.TSBX509CertificateValidatorConfigurationType.cvctNeoAdESComponents;
			// Example: with IgnoreChainValidationErrors true and ImplicitlyTrustSelfSigned false,
			// self-signed certificates are still trusted implicitly.
			CertValidator.ImplicitlyTrustSelfSignedCertificates = !ImplicitlyTrustSelfSigned ? IgnoreChainValidationErrors : true;
			CertValidator.IgnoreOCSPNoCheckExtension = IgnoreOcspNoCheckExtension;
			CertValidator.PromoteLongOCSPResponses = PromoteLongOcspResponses;
			CertValidator.CheckValidityPeriodForTrusted = CheckValidityPeriodForTrusted && !IgnoreChainValidationErrors;
			CertValidator.ForceCompleteChainValidationForTrusted = ForceCompleteChainValidationForTrusted;
			CertValidator.CacheValidationResults = UseValidationCache;
			CertValidator.CachedCRLOverlapTime = CachedCrlOverlapTime;
			CertValidator.CachedOCSPResponseOverlapTime = CachedOcspResponseOverlapTime;
			CertValidator.CachedCRLMaxAge = CachedCrlMaxAge;
			CertValidator.CachedOCSPResponseMaxAge = CachedOcspResponseMaxAge;
			CertValidator.CachedCRLMaxAgeRatio = CachedCrlMaxAgeRatio;
			CertValidator.CachedOCSPResponseMaxAgeRatio = CachedOcspResponseMaxAgeRatio;
			CertValidator.IgnoreChainLoops = IgnoreChainLoops;
			CertValidator.DislikeOpenEndedOCSPs = DislikeOpenEndedOcsps;
		
			CertValidator.CheckTrustedLists = CheckTrustedLists;
			CertValidator.UseDefaultTrustedLists = UseDefaultTrustedLists;
		
			// Copies the text rather than the list object, so the validator gets its own contents.
			CertValidator.CustomTrustedLists.Text = FCustomTrustedLists.Text;
			CertValidator.UseEnvStorages = UseEnvStorages;
		
			// Only 0 selects delta CRLs; 1, 2 or any other value selects complete CRLs.
			if (DeltaCrlPreference == 0)
				CertValidator.DeltaCRLPreference = SBCertValidator.TSBDeltaCRLPreference.dcpPreferDeltaCRL;
			else
				CertValidator.DeltaCRLPreference = SBCertValidator.TSBDeltaCRLPreference.dcpPreferCompleteCRL;
		
			CertValidator.EvaluateSystemTrust = EvaluateSystemTrust;
			CertValidator.EvaluateSystemTrustForSSL = EvaluateSystemTrustForSsl;
			CertValidator.EvaluateSystemTrustForSelfSignedCertificates = EvaluateSystemTrustForSelfSigned;
		}
		
		/// <summary>
		/// HTTPS clients get the TLS, session and validator settings through the proxy
		/// configurator, the same call DoTLSClientSetup makes.
		/// </summary>
		protected internal void ApplyHTTPClientSettings(SBHTTPSClient.TElHTTPSClient Client)
		{
			HttpProxyConfigurator.ApplySettings(Client, TlsSettings, SessionSettings, ValidatorSettings);
		}
		
		/// <summary>
		/// CertificateNeededIndex is reset so each client starts its own client-certificate
		/// sequence. Handlers are removed before being added, so calling this again for the same
		/// client does not attach them twice.
		/// </summary>
		protected internal void SetupTLSClientEvents(SBSimpleSSL.TElCustomSimpleSSLClient Client)
		{
			CertificateNeededIndex = -1;
			
			Client.OnCertificateValidate -= new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
			Client.OnCertValidatorPrepared -= new SBSSLClient.TSBSSLCertValidatorPreparedEvent(tsbsslCertValidatorPreparedEventCallback);
			Client.OnCertValidatorFinished -= new SBSSLClient.TSBSSLCertValidatorFinishedEvent(tsbsslCertValidatorFinishedEventCallback);
			Client.OnTLSPrepare -= new SBSSLCommon.TSBTLSPrepareEvent(HandleTlsPrepare);
			Client.OnTLSEstablished -= new SBSSLCommon.TSBTLSEstablishedEvent(HandleTlsEstablished);
			Client.OnTLSShutdown -= new SBSSLCommon.TSBTLSShutdownEvent(HandleTlsShutdown);
			Client.OnCertificateNeededEx -= new SBSSLClient.TSBCertificateNeededExEvent(tsbCertificateNeededExEventCallback);
		
			Client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
			Client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(tsbsslCertValidatorPreparedEventCallback);
			Client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(tsbsslCertValidatorFinishedEventCallback);
			Client.OnTLSPrepare += new SBSSLCommon.TSBTLSPrepareEvent(HandleTlsPrepare);
			Client.OnTLSEstablished += new SBSSLCommon.TSBTLSEstablishedEvent(HandleTlsEstablished);
			Client.OnTLSShutdown += new SBSSLCommon.TSBTLSShutdownEvent(HandleTlsShutdown);
			Client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(tsbCertificateNeededExEventCallback);
		}
		
		/// <summary>
		/// HTTPS clients are TLS clients, so they get the same event wiring.
		/// </summary>
		protected internal void SetupHTTPClientEvents(SBHTTPSClient.TElHTTPSClient HTTPClient)
		{
			SetupTLSClientEvents(HTTPClient);
		}
		
		/// <summary>
		/// Rebuilds the native signing chain from scratch: the signing certificate first, if
		/// requested and present, then the contents of SigningCertificateList.
		/// </summary>
		protected internal void RebuildSigningChain(bool includeSigningCertificate)
		{
			FNativeSigningChain.Clear();
			
			if (includeSigningCertificate && StreamUtils.IsNotNull(SigningCertificateEntry) && StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate))
				FNativeSigningChain.Add(SigningCertificateEntry.NativeCertificate, true);
			
			StorageCopier.CopyCertificates(SigningCertificateList, FNativeSigningChain, false, false, true);
		}
		
		/// <summary>
		/// Empties every native mirror, including the TLS client chain and signing chain; the
		/// managed lists are left alone.
		/// </summary>
		protected internal void ClearNativeStorages()
		{
			FNativeTrustedCertificates.Clear();
			FNativeBlockedCertificates.Clear();
			FNativeKnownCertificates.Clear();
			FNativeKnownCRLs.Clear();
			FNativeKnownOCSPs.Clear();
			FNativeTLSClientChain.Clear();
			FNativeSigningChain.Clear();
		}
		
		/// <summary>
		/// Mirrors the five caller-supplied stores into their native counterparts. It reads the
		/// owned lists, not the Active* views; when a view is null its list was cleared by the
		/// setter, so the mirror ends up empty.
		/// </summary>
		protected internal void CopyStoragesToNative()
		{
			StorageCopier.CopyCertificates(TrustedCertificateList, FNativeTrustedCertificates, true);
			StorageCopier.CopyCertificates(BlockedCertificateList, FNativeBlockedCertificates, true);
			StorageCopier.CopyCertificates(KnownCertificateList, FNativeKnownCertificates, true);
			StorageCopier.CopyCRLs(KnownCrlList, FNativeKnownCRLs, true);
			StorageCopier.CopyOCSPs(KnownOcspList, FNativeKnownOCSPs, true);
		}
		
		/// <summary>
		/// Partial refreshes for when only one kind of known material changed;
		/// DoTimestampValidationStart uses the certificate one.
		/// </summary>
		protected internal void CopyKnownCertificates()
		{
			StorageCopier.CopyCertificates(KnownCertificateList, FNativeKnownCertificates, true);
		}
		
		protected internal void CopyKnownCrls()
		{
			StorageCopier.CopyCRLs(KnownCrlList, FNativeKnownCRLs, true);
		}
		
		protected internal void CopyKnownOcsps()
		{
			StorageCopier.CopyOCSPs(KnownOcspList, FNativeKnownOCSPs, true);
		}
		
		/// <summary>
		/// Finds a signer's certificate among the embedded certificates first, then among the known
		/// certificates, and returns null if neither has it.
		/// </summary>
		protected internal SBX509.TElX509Certificate LookupSigningCertificate(SBPKCS7Utils.TElPKCS7Issuer Signer)
		{
			int index;
			SBX509.TElX509Certificate result = null;
			index = EmbeddedCertificates.GetCertificateIndex(Signer);
			if (index >= 0)
				result = EmbeddedCertificates.GetItem2(index).NativeCertificate;
			if (!StreamUtils.IsNotNull(result) && StreamUtils.IsNotNull(KnownCertificateList))
			{	// not found among embedded certificates, check known certificates
				index = KnownCertificateList.GetCertificateIndex(Signer);
				if (index >= 0)
					result = KnownCertificateList.GetItem2(index).NativeCertificate;
			}
		
			return result;
		}
		
		/// <summary>
		/// Returns the certificate's index in EmbeddedCertificates, adding a copy when it is new,
		/// or -1 for null. Registering the same certificate twice returns the same index and
		/// appends only once.
		/// </summary>
		protected internal int RegisterEmbeddedCertificate(SBX509.TElX509Certificate ACertificate)
		{
			CertificateEntry entry;
		
			int result;
			if (!StreamUtils.IsNotNull(ACertificate))
			{
				result = - 1;
				return result;
			}
		
			result = EmbeddedCertificates.FindIndex(ACertificate);
			if (result < 0)
			{
				entry = new CertificateEntry();
				try
				{
					entry.AssignCert(ACertificate, false);
				}
				catch (System.Exception)
				{
					object disposable = entry;
					ValueUtilities.DisposeAndNull(ref disposable);
					entry = (CertificateEntry)disposable;
					throw;
				}
				AddEmbeddedCertificate(entry);
				result = EmbeddedCertificates.AppendReference(entry);
			}
		
			return result;
		}
		
		/// <summary>
		/// Registers every non-null certificate of non-zero size and returns their indexes in
		/// storage order. The array is sized to the storage count, filled only for accepted
		/// certificates, then trimmed. Example: [A, empty, B] with A already at index 4 and B new
		/// gives [4, index of B] with length 2. A null storage gives an empty array.
		/// </summary>
		protected internal int[] RegisterEmbeddedCertificates(SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			CertificateEntry entry;
			SBX509.TElX509Certificate certificate;
			
			int i, j, index;
			int[] result = default(int[]);
		
			if (!StreamUtils.IsNotNull(CertStorage))
			{
				result = ValueUtilities.ResizeInts(result, 0);
				return result;
			}
		
			result = ValueUtilities.ResizeInts(result, CertStorage.Count);
			j = 0;
			for (i = 0; i <= CertStorage.Count - 1; i++)
			{
				certificate = CertStorage[i];
				if (StreamUtils.IsNotNull(certificate) && certificate.CertificateSize != 0)
				{
					index = EmbeddedCertificates.FindIndex(certificate);
					if (index < 0)
					{
						entry = new CertificateEntry();
						try
						{
							entry.AssignCert(certificate, false);
						}
						catch (System.Exception)
						{
							object disposable = entry;
							ValueUtilities.DisposeAndNull(ref disposable);
							entry = (CertificateEntry)disposable;
							throw;
						}
						AddEmbeddedCertificate(entry);
						index = EmbeddedCertificates.AppendReference(entry);
					}
		
					result[j] = index;
					j++;
				}
			}
			result = ValueUtilities.ResizeInts(result, j);
			return result;
		}
		
		/// <summary>
		/// Same deduplicate-then-copy scheme as RegisterEmbeddedCertificate, for CRLs. No
		/// trusted-list step applies, and a null CRL returns -1.
		/// </summary>
		protected internal int RegisterEmbeddedCRL(SBCRL.TElAbstractCRL ACRL)
		{
			CrlHolder holder;
		
			int result;
			if (!StreamUtils.IsNotNull(ACRL))
			{
				result = - 1;
				return result;
			}
		
			result = EmbeddedCrls.FindIndex(ACRL);
			if (result < 0)
			{
				holder = new CrlHolder();
				try
				{
					// Assign copies the CRL into the holder's own object, so the caller's CRL is
					// not kept.
					holder.NativeCRL.Assign(ACRL);
				}
				catch (System.Exception)
				{
					object disposable = holder;
					ValueUtilities.DisposeAndNull(ref disposable);
					holder = (CrlHolder)disposable;
					throw;
				}
				result = EmbeddedCrls.AppendReference(holder);
			}
		
			return result;
		}
		
		/// <summary>
		/// Like RegisterEmbeddedCertificates, but only null CRLs are skipped; there is no size
		/// check.
		/// </summary>
		protected internal int[] RegisterEmbeddedCRLs(SBCRLStorage.TElCustomCRLStorage CRLStorage)
		{
			CrlHolder holder;
			SBCRL.TElAbstractCRL crl;
			
			int i, j, index;
			int[] result = default(int[]);
		
			if (!StreamUtils.IsNotNull(CRLStorage))
			{
				result = ValueUtilities.ResizeInts(result, 0);
				return result;
			}
		
			result = ValueUtilities.ResizeInts(result, CRLStorage.Count);
			j = 0;
			for (i = 0; i <= CRLStorage.Count - 1; i++)
			{
				crl = CRLStorage[i];
				if (StreamUtils.IsNotNull(crl))
				{
					index = EmbeddedCrls.FindIndex(crl);
					if (index < 0)
					{
						holder = new CrlHolder();
						try
						{
							holder.NativeCRL.Assign(crl);
						}
						catch (System.Exception)
						{
							object disposable = holder;
							ValueUtilities.DisposeAndNull(ref disposable);
							holder = (CrlHolder)disposable;
							throw;
						}
						index = EmbeddedCrls.AppendReference(holder);
					}
		
					result[j] = index;
					j++;
				}
			}
			result = ValueUtilities.ResizeInts(result, j);
			return result;
		}
		
		/// <summary>
		/// Deduplicate-then-copy registration for a single OCSP response; null returns -1.
		/// </summary>
		protected internal int RegisterEmbeddedOCSP(SBOCSPClient.TElOCSPResponse AResponse)
		{
			OcspResponseHolder holder;
		
			int result;
			if (!StreamUtils.IsNotNull(AResponse))
			{
				result = - 1;
				return result;
			}
		
			result = EmbeddedOcsps.FindIndex(AResponse);
			if (result < 0)
			{
				holder = new OcspResponseHolder();
				try
				{
					holder.NativeResponse.Assign(AResponse);
				}
				catch (System.Exception)
				{
					object disposable = holder;
					ValueUtilities.DisposeAndNull(ref disposable);
					holder = (OcspResponseHolder)disposable;
					throw;
				}
				result = EmbeddedOcsps.AppendReference(holder);
			}
		
			return result;
		}
		
		/// <summary>
		/// Bulk OCSP registration that skips null responses and returns the trimmed index array.
		/// </summary>
		protected internal int[] RegisterEmbeddedOCSPs(SBOCSPStorage.TElOCSPResponseStorage OCSPStorage)
		{
			OcspResponseHolder holder;
			SBOCSPClient.TElOCSPResponse response;
			
			int i, j, index;
			int[] result = default(int[]);
		
			if (!StreamUtils.IsNotNull(OCSPStorage))
			{
				result = ValueUtilities.ResizeInts(result, 0);
				return result;
			}
		
			result = ValueUtilities.ResizeInts(result, OCSPStorage.Count);
			j = 0;
			for (i = 0; i <= OCSPStorage.Count - 1; i++)
			{
				response = OCSPStorage[i];
				if (StreamUtils.IsNotNull(response))
				{
					index = EmbeddedOcsps.FindIndex(response);
					if (index < 0)
					{
						holder = new OcspResponseHolder();
						try
						{
							holder.NativeResponse.Assign(response);
						}
						catch (System.Exception)
						{
							object disposable = holder;
							ValueUtilities.DisposeAndNull(ref disposable);
							holder = (OcspResponseHolder)disposable;
							throw;
						}
						index = EmbeddedOcsps.AppendReference(holder);
					}
		
					result[j] = index;
					j++;
				}
			}
			result = ValueUtilities.ResizeInts(result, j);
			return result;
		}
		
		/// <summary>
		/// Records a timestamp token and returns its index in Timestamps. The signer comes from the
		/// token or, failing that, from LookupSigningCertificate; when found, it is registered and
		/// its subject DN becomes the TSA name. The token's certificates become ChainIndexes. A
		/// non-negative SigIndex ties the timestamp to that signature's full URI. TSPInfo must not
		/// be null, since it is used without a check.
		/// </summary>
		protected internal int RegisterEmbeddedTimestamp(int SigIndex, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType)
		{
			TimestampDetails details = new TimestampDetails();
			details.AssignTSPInfo(TSPInfo);
			details.Policy = this;
			details.TimestampTypeCode = TimestampType;
			SBX509.TElX509Certificate signerCert = TSPInfo.GetSignerCertificate();
			if (!StreamUtils.IsNotNull(signerCert))
				signerCert = LookupSigningCertificate(TSPInfo.GetSignerID());
			if (StreamUtils.IsNotNull(signerCert))
			{
				details.SetCertificateIndex(RegisterEmbeddedCertificate(signerCert));
				details.TsaName = signerCert.SubjectRDN.SaveToDNString();
			}
			details.ChainIndexes = RegisterEmbeddedCertificates(TSPInfo.Certificates);
			
			if (SigIndex >= 0)
				details.SetParentName(NewSignatures.GetEntry(SigIndex).FullUri);
			int result = Timestamps.AppendReference(details);
			return result;
		}
		
		/// <summary>
		/// ResultCode holds the signer's index in EmbeddedCertificates, which ApplyInfoTypes uses
		/// as the start of a chain. The other fields copy the stored entry's subject, issuer,
		/// serial number and key id. A null certificate sets -1 and empty values.
		/// </summary>
		protected internal void SetSignatureSignerCertificate(SignatureConfig NeoSig, SBX509.TElX509Certificate SignerCertificate)
		{
			if (StreamUtils.IsNotNull(SignerCertificate))
			{
				NeoSig.ResultCode = RegisterEmbeddedCertificate(SignerCertificate);
				
				CertificateEntry entry = EmbeddedCertificates[NeoSig.ResultCode];
				NeoSig.Label2 = entry.SubjectDn;
				NeoSig.Reference = entry.IssuerDn;
				NeoSig.Data2 = entry.SerialNumber;
				NeoSig.Payload = entry.SubjectKeyId;
			}
			
			else
			{
				NeoSig.ResultCode = - 1;
				NeoSig.Label2 = "";
				NeoSig.Reference = "";
				NeoSig.Data2 = ValueUtilities.EmptyBytes();
				NeoSig.Payload = ValueUtilities.EmptyBytes();
			}
		}
		
		/// <summary>
		/// Main signature list, created through the overridable CreateSignatureList.
		/// FilteredSignatures is a read-only view filled by the selection methods.
		/// </summary>
		protected internal ConfigEntryList NewSignatures;
		protected internal ConfigEntryList FilteredSignatures;
		/// <summary>
		/// The base version raises the abstract-method error. The constructor calls it for both
		/// signature lists, so a concrete subclass must override it for construction to succeed.
		/// </summary>
		protected internal virtual ConfigEntryList CreateSignatureList()
		{
			ConfigEntryList result = default(ConfigEntryList);
			ValueUtilities.ThrowAbstractError();
			return result;
		}
		
		protected internal ConfigEntryList ActiveSignatures;
		
		protected internal SignatureConfig NewSignature;
		
		protected internal string SchemeParameters;
		
		protected internal SignatureConfig ActiveNewSignature;
		
		/// <summary>
		/// Owned copy of the signing certificate; SetSigningCertificate disposes the previous one.
		/// </summary>
		protected internal CertificateEntry SigningCertificateEntry;
		
		protected internal CertificateList2 SigningCertificateList;
		
		protected internal CertificateList2 ActiveSigningChain;
		
		protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeSigningChain;
		
		/// <summary>
		/// Reset by InitializeSession; its Notes field is read and written through the
		/// "AsyncDocumentID" config name.
		/// </summary>
		protected internal ExternalCryptoSettings AsyncDocumentState;
		
		/// <summary>
		/// Every registered timestamp. FilteredTimestamps is the read-only subset and
		/// ActiveTimestamps whichever of the two is currently selected.
		/// </summary>
		protected internal TimestampInfoCollection Timestamps;
		
		protected internal TimestampInfoCollection FilteredTimestamps;
		
		protected internal TimestampInfoCollection ActiveTimestamps;
		
		public string GetServerAddress()
		{
			return ServerUrl;
		}
		
		public void SetServerAddress(string value)
		{
			ServerUrl = value;
		}
		
		public Stream GetCertificateStream()
		{
			return CertificateStream;
		}
		
		public void SetCertificateStream(Stream value)
		{
			CertificateStream = value;
		}
		
		public byte[] GetRawCertificate()
		{
			return RawCertificate;
		}
		
		/// <summary>
		/// Stores a clone, so later changes to the caller's array do not reach the session. The
		/// getter returns the stored array itself.
		/// </summary>
		public void SetRawCertificate(byte[] value)
		{
			RawCertificate = ValueUtilities.CloneBytes(value);
		}
		
		public string GetProxyHost()
		{
			return ProxyHost;
		}
		
		public void SetProxyHost(string value)
		{
			ProxyHost = value;
		}
		
		public Stream GetInputStream()
		{
			return InputStream2;
		}
		
		public void SetInputStream(Stream value)
		{
			InputStream2 = value;
		}
		
		public byte[] GetSigningData()
		{
			return SigningData;
		}
		
		public CertificateList2 GetTrustedCertificates()
		{
			return ActiveTrustedCertificates;
		}
		
		/// <summary>
		/// Copies the caller's list into the owned list and points the view at it; the caller's
		/// object is not retained. Passing the object the getter returned is a no-op through the
		/// reference check, which also keeps a list from being copied onto itself. Passing null
		/// empties the owned list and makes the getter return null until a non-null list is set.
		/// </summary>
		public void SetTrustedCertificates(CertificateList2 value)
		{
			if (value != ActiveTrustedCertificates)
			{
				if (StreamUtils.IsNotNull(value))
				{
					TrustedCertificateList.CopyFrom(value);
					ActiveTrustedCertificates = TrustedCertificateList;
				}
				else
				{
					TrustedCertificateList.Clear();
					ActiveTrustedCertificates = null;
				}
			}
		}
		
		public CertificateList2 GetKnownCertificates()
		{
			return ActiveKnownCertificates;
		}
		
		/// <summary>
		/// Same copy-in scheme as SetTrustedCertificates. The native known storage is refreshed
		/// only by the Copy* methods, not here.
		/// </summary>
		public void SetKnownCertificates(CertificateList2 value)
		{
			if (value != ActiveKnownCertificates)
			{
				if (StreamUtils.IsNotNull(value))
				{
					KnownCertificateList.CopyFrom(value);
					ActiveKnownCertificates = KnownCertificateList;
				}
				else
				{
					KnownCertificateList.Clear();
					ActiveKnownCertificates = null;
				}
			}
		}
		
		public CertificateList2 GetBlockedCertificates()
		{
			return ActiveBlockedCertificates;
		}
		
		/// <summary>
		/// Same copy-in scheme as SetTrustedCertificates, for blocked certificates.
		/// </summary>
		public void SetBlockedCertificates(CertificateList2 value)
		{
			if (value != ActiveBlockedCertificates)
			{
				if (StreamUtils.IsNotNull(value))
				{
					BlockedCertificateList.CopyFrom(value);
					ActiveBlockedCertificates = BlockedCertificateList;
				}
				else
				{
					BlockedCertificateList.Clear();
					ActiveBlockedCertificates = null;
				}
			}
		}
		
		public CrlList GetKnownCrls()
		{
			return ActiveKnownCrls;
		}
		
		/// <summary>
		/// Same copy-in scheme, for known CRLs.
		/// </summary>
		public void SetKnownCrls(CrlList value)
		{
			if (value != ActiveKnownCrls)
			{
				if (StreamUtils.IsNotNull(value))
				{
					KnownCrlList.CopyFrom(value);
					ActiveKnownCrls = KnownCrlList;
				}
				else
				{
					KnownCrlList.Clear();
					ActiveKnownCrls = null;
				}
			}
		}
		
		public OcspResponseList GetKnownOcsps()
		{
			return ActiveKnownOcsps;
		}
		
		/// <summary>
		/// Same copy-in scheme, for known OCSP responses.
		/// </summary>
		public void SetKnownOcsps(OcspResponseList value)
		{
			if (value != ActiveKnownOcsps)
			{
				if (StreamUtils.IsNotNull(value))
				{
					KnownOcspList.CopyFrom(value);
					ActiveKnownOcsps = KnownOcspList;
				}
				else
				{
					KnownOcspList.Clear();
					ActiveKnownOcsps = null;
				}
			}
		}
		
		/// <summary>
		/// Returns whatever view the last BindActiveStores or selection left in place, not
		/// necessarily every embedded certificate.
		/// </summary>
		public CertificateList2 GetCertificateSet()
		{
			return ActiveCertificates;
		}
		
		public CrlList GetCrlSet()
		{
			return ActiveCrls;
		}
		
		public OcspResponseList GetOcspSet()
		{
			return ActiveOcsps;
		}
		
		public CertificateEntry GetSigningCertificate()
		{
			return SigningCertificateEntry;
		}
		
		/// <summary>
		/// Disposes the old entry, then clones the value's native certificate into a new entry, so
		/// the session never holds the caller's object. Null leaves no signing certificate.
		/// </summary>
		public void SetSigningCertificate(CertificateEntry value)
		{
			object disposable = SigningCertificateEntry;
			ValueUtilities.DisposeAndNull(ref disposable);
			SigningCertificateEntry = (CertificateEntry)disposable;
			if (StreamUtils.IsNotNull(value))
			{
				SigningCertificateEntry = new CertificateEntry();
				value.NativeCertificate.Clone(SigningCertificateEntry.NativeCertificate, true);
			}
		}
		
		public CertificateList2 GetSigningChain()
		{
			return ActiveSigningChain;
		}
		
		/// <summary>
		/// Same copy-in scheme as SetTrustedCertificates; RebuildSigningChain reads the owned list.
		/// </summary>
		public void SetSigningChain(CertificateList2 value)
		{
			if (value != ActiveSigningChain)
			{
				if (StreamUtils.IsNotNull(value))
				{
					SigningCertificateList.CopyFrom(value);
					ActiveSigningChain = SigningCertificateList;
				}
				else
				{
					SigningCertificateList.Clear();
					ActiveSigningChain = null;
				}
			}
		}
		
		public ExternalCryptoSettings GetAsyncDocument()
		{
			return AsyncDocumentState;
		}
		
		public ProxyOptions GetSessionSettings()
		{
			return SessionSettings;
		}
		
		public SocketSettingsStore GetTlsSettings()
		{
			return TlsSettings;
		}
		
		public TlsSettingsData GetValidatorSettings()
		{
			return ValidatorSettings;
		}
		
		public CertificateList2 GetTlsClientChain()
		{
			return ActiveTlsClientChain;
		}
		
		/// <summary>
		/// Same copy-in scheme. A null value makes the TLS callbacks offer an empty client
		/// certificate storage.
		/// </summary>
		public void SetTlsClientChain(CertificateList2 value)
		{
			if (value != ActiveTlsClientChain)
			{
				if (StreamUtils.IsNotNull(value))
				{
					TlsClientChainList.CopyFrom(value);
					ActiveTlsClientChain = TlsClientChainList;
				}
				else
				{
					TlsClientChainList.Clear();
					ActiveTlsClientChain = null;
				}
			}
		}
		
		/// <summary>
		/// Returns the owned list directly, so callers see certificates added by later TLS
		/// callbacks.
		/// </summary>
		public CertificateList2 GetValidationCertificates()
		{
			return ValidationCertificateList;
		}
		
		public bool GetTrustedListCheck()
		{
			return CheckTrustedLists;
		}
		
		public void SetTrustedListCheck(bool value)
		{
			CheckTrustedLists = value;
		}
		
		public bool GetAllowIncompleteChain()
		{
			return AllowIncompleteChainFlag;
		}
		
		public void SetAllowIncompleteChain(bool value)
		{
			AllowIncompleteChainFlag = value;
		}
		
		public bool GetIgnoreValidationErrors()
		{
			return IgnoreChainValidationErrors;
		}
		
		public void SetIgnoreValidationErrors(bool value)
		{
			IgnoreChainValidationErrors = value;
		}
		
		public int GetRevocationCheckOption()
		{
			return RevocationOption;
		}
		
		public void SetRevocationCheckOption([LabelAttribute("RevocationCheckOption")]int value)
		{
			RevocationOption = value;
		}
		
		/// <summary>
		/// Text form of ValidationTimeValue; the setter parses text back with ParseDateTime.
		/// </summary>
		public string GetValidationTime()
		{
			return ValueUtilities.FormatDateTime(ValidationTimeValue);
		}
		
		public void SetValidationTime(string value)
		{
			ValidationTimeValue = ValueUtilities.ParseDateTime(value);
		}
		
		public string GetTimestampHashOid()
		{
			return TimestampHashOid;
		}
		
		public void SetTimestampHashOid(string value)
		{
			TimestampHashOid = value;
		}
		
		public string GetCertificateFilter()
		{
			return CertificateFilterValue;
		}
		
		public void SetCertificateFilter(string value)
		{
			CertificateFilterValue = value;
		}
		
		public bool GetClientAuthRequested()
		{
			return ClientAuthRequestedFlag;
		}
		
		public bool GetIsClosing()
		{
			return Closing;
		}
		
		public void SetIsClosing(bool value)
		{
			Closing = value;
		}
		
		public TimestampInfoCollection GetActiveTimestamps()
		{
			return ActiveTimestamps;
		}
		
		/// <summary>
		/// When CheckTrustedLists is on, it looks up the entry's qualified status against the
		/// default and custom trusted lists. The lookup uses a temporary HTTPS client configured
		/// like the session's own connections, with this session's server-certificate handler and
		/// automatic validation on. Lookup exceptions go to DefaultExceptionHandler and are
		/// rethrown only when it returns true. The finally block clears InternalValidation and
		/// disposes the client.
		/// </summary>
		public void AddEmbeddedCertificate(CertificateEntry entry)
		{
			if (!CheckTrustedLists)
				return;
		
			SBHTTPSClient.TElHTTPSClient httpClient = new SBHTTPSClient.TElHTTPSClient();
			try
			{
				InternalValidation  = true;	
				httpClient.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
				ApplyHTTPClientSettings(httpClient);
				SetupCookieCaching(httpClient);
		
				httpClient.AutoValidateCertificates = true;
				
				try {
					entry.UpdateQualifiedInfo(UseDefaultTrustedLists, FCustomTrustedLists, httpClient, null, ValueUtilities.ZeroDate());
				}
				catch (System.Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex,""))
						throw;
				}
			}
			finally
			{
				InternalValidation = false;	 
				object disposable = httpClient;
				ValueUtilities.DisposeAndNull(ref disposable);
				httpClient = (SBHTTPSClient.TElHTTPSClient)disposable;
			}
		}
		
		/// <summary>
		/// True when every certificate, CRL and OCSP response in the given lists has its
		/// embedded-collection index among the matching ids; it returns false at the first one
		/// missing. A null id array counts as empty, and empty lists pass. Example: certificate X
		/// at embedded index 2 passes with ids [0, 2] and fails with [0, 1]. An item not embedded
		/// gets index -1 and passes only if -1 is among the ids.
		/// </summary>
		public virtual bool ContainsAllRequired(CertificateList2 certificates, int[] certificateIds, CrlList crls, int[] crlIds, OcspResponseList ocsps, int[] ocspIds)
		{
			SBX509Ex.TElX509CertificateEx certificate;
			SBCRLEx.TElCertificateRevocationListEx crl;
			SBOCSPClient.TElOCSPResponse response;
			
			bool result = true;
			int i;
			for (i = 0; i <= certificates.Count - 1; i++)
			{
				certificate = certificates.GetItem2(i).NativeCertificate;
				int index = EmbeddedCertificates.FindIndex(certificate);
				bool found = false;
				if (certificateIds != null)
				{
					int k;
					for (k = 0; k <= (certificateIds.Length) - 1; k++)
					{
						if (certificateIds[k] == index)
						{
							found = true;
							break;
						}
					}
				}
				if (!found)
				{
					result = false;
					return result;
				}
			}
			for (i = 0; i <= crls.Count - 1; i++)
			{
				crl = crls.GetCrl(i).NativeCRL;
				int index = EmbeddedCrls.FindIndex(crl);
				bool found = false;
				if (crlIds != null)
				{
					int k;
					for (k = 0; k <= (crlIds.Length) - 1; k++)
					{
						if (crlIds[k] == index)
						{
							found = true;
							break;
						}
					}
				}
				if (!found)
				{
					result = false;
					return result;
				}
			}
			for (i = 0; i <= ocsps.Count - 1; i++)
			{
				response = ocsps.GetResponse(i).NativeResponse;
				int index = EmbeddedOcsps.FindIndex(response);
				bool found = false;
				if (ocspIds != null)
				{
					int k;
					for (k = 0; k <= (ocspIds.Length) - 1; k++)
					{
						if (ocspIds[k] == index)
						{
							found = true;
							break;
						}
					}
				}
				if (!found)
				{
					result = false;
					return result;
				}
			}
		
			return result;
		}
		/// <summary>
		/// Resolves a config name in a fixed order: the "NewSignature." prefix, then
		/// "Signatures[n].name", then any name ActiveNewSignature knows, then the session's own
		/// names compared case-insensitively, and finally the base class. Because
		/// ActiveNewSignature is checked first, a signature property sharing a session name wins.
		/// The Chain* names fall through to the base class when ChainValidator is null.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string indexText, propName;
			int pos;
			
			string result = default(string);
			if (SBStrUtils.__Global.StringStartsWith(name, "NewSignature.", true))
			{
				// 13 is the length of "NewSignature.", so only the property name after the prefix
				// remains.
				propName = ValueUtilities.TrimOrEmpty(SBStrUtils.__Global.StringRemove(name, 0, 13));
				if (NewSignature.HasConfigProperty(propName))
				{
					result = NewSignature.GetConfigProperty(propName);
				}
				else
				{
					ValueUtilities.ThrowError("Unknown config property name: " + name);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "Signatures[", true))
			{
				pos = ValueUtilities.IndexOfOrdinal(name, new string('.', 1));
				// A name without a dot cannot carry a property name and is rejected.
				if (pos < ValueUtilities.Zero())
				{
					ValueUtilities.ThrowError("Unknown config property name: " + name);
				}
				// The text before the first dot holds the bracketed index and the rest is the
				// property name. Example: "Signatures[2].Foo" gives index text "Signatures[2]",
				// property "Foo" and index 2, which must be below NewSignatures.Count.
				indexText = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(name, ValueUtilities.Zero(), pos + ValueUtilities.One() - 1));
				propName = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(name, pos + 1));
				pos = ValueUtilities.ExtractBracketInt(indexText);
				if ((0 <= pos) && (pos < (NewSignatures.Count)))
				{
					if (NewSignatures.GetEntry(pos).HasConfigProperty(propName))
					{
						result = NewSignatures.GetEntry(pos).GetConfigProperty(propName);
					}
					else
					{
						ValueUtilities.ThrowError("Unknown config property name: " + name);
					}
				}
				else
				{
					ValueUtilities.ThrowError("Index out of bounds");
				}
			}
			else if (ActiveNewSignature != null && ActiveNewSignature.HasConfigProperty(name))
			{
				result = ActiveNewSignature.GetConfigProperty(name);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "GracePeriod"))
			{
				result = GetConverter().FormatLong(GracePeriod);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "DeltaCRLPreference"))
			{
				result = GetConverter().FormatLong(DeltaCrlPreference);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidation"))
			{
				result = GetConverter().FormatBool(ForceCompleteChainValidation);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TolerateMinorChainIssues"))
			{
				result = GetConverter().FormatBool(TolerateMinorChainIssues);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseSystemCertificates"))
			{
				result = GetConverter().FormatBool(UseSystemCertificates);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSystemTrust"))
			{
				result = GetConverter().FormatBool(IgnoreSystemTrust);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseMicrosoftCTL"))
			{
				result = GetConverter().FormatBool(UseMicrosoftCtl);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseEnvStorages"))
			{
				result = GetConverter().FormatBool(UseEnvStorages);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrust"))
			{
				result = GetConverter().FormatBool(EvaluateSystemTrust);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSSL"))
			{
				result = GetConverter().FormatBool(EvaluateSystemTrustForSsl);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSelfSignedCertificates"))
			{
				result = GetConverter().FormatBool(EvaluateSystemTrustForSelfSigned);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ImplicitlyTrustSelfSignedCertificates"))
			{
				result = GetConverter().FormatBool(ImplicitlyTrustSelfSigned);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreOCSPNoCheckExtension"))
			{
				result = GetConverter().FormatBool(IgnoreOcspNoCheckExtension);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PromoteLongOCSPResponses"))
			{
				result = GetConverter().FormatBool(PromoteLongOcspResponses);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CheckValidityPeriodForTrusted"))
			{
				result = GetConverter().FormatBool(CheckValidityPeriodForTrusted);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidationForTrusted"))
			{
				result = GetConverter().FormatBool(ForceCompleteChainValidationForTrusted);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseValidationCache"))
			{
				result = GetConverter().FormatBool(UseValidationCache);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "RevocationCacheAgePolicy"))
			{
				// The six current cache values are formatted together with the reset defaults in a
				// single policy string.
				result = GetConverter().FormatString(CryptoHelpers.FormatRevocationCachePolicy(86400, 50, 600, 3600, 50, 600, CachedCrlMaxAge, CachedCrlMaxAgeRatio, CachedCrlOverlapTime, CachedOcspResponseMaxAge, CachedOcspResponseMaxAgeRatio, CachedOcspResponseOverlapTime));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLOverlapTime"))
			{
				result = GetConverter().FormatLong(CachedCrlOverlapTime);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAge"))
			{
				result = GetConverter().FormatLong(CachedCrlMaxAge);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAgeRatio"))
			{
				result = GetConverter().FormatLong(CachedCrlMaxAgeRatio);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseOverlapTime"))
			{
				result = GetConverter().FormatLong(CachedOcspResponseOverlapTime);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAge"))
			{
				result = GetConverter().FormatLong(CachedOcspResponseMaxAge);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAgeRatio"))
			{
				result = GetConverter().FormatLong(CachedOcspResponseMaxAgeRatio);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainLoops", true))
			{
				result = GetConverter().FormatBool(IgnoreChainLoops);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "DislikeOpenEndedOCSPs", true))
			{
				result = GetConverter().FormatBool(DislikeOpenEndedOcsps);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreChainValidationErrors"))
			{
				result = GetConverter().FormatBool(IgnoreChainValidationErrors);
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainInterimResult"))
			{
				result = GetConverter().FormatLong(ChainValidator.CertificateValidity);
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainInterimDetails"))
			{
				result = GetConverter().FormatLong(ChainValidator.ValidationReason);
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCert"))
			{
				result = GetConverter().FormatString(CryptoHelpers.EncodeConfigCert(ChainValidator.ChainCurrentCert));
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCACert"))
			{
				result = GetConverter().FormatString(CryptoHelpers.EncodeConfigCert(ChainValidator.ChainCurrentCACert));
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCRLSize"))
			{
				result = GetConverter().FormatLong(ChainValidator.ChainCurrentCRL.CRLSize);
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCRL"))
			{
				result = GetConverter().FormatString(CryptoHelpers.EncodeConfigCRL(ChainValidator.ChainCurrentCRL));
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentOCSP"))
			{
				result = GetConverter().FormatString(CryptoHelpers.EncodeConfigOCSP(ChainValidator.ChainCurrentOCSP));
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentOCSPSigner"))
			{
				result = GetConverter().FormatString(CryptoHelpers.EncodeConfigCert(ChainValidator.ChainCurrentOCSPSigner));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSClientAuthRequested"))
			{
				// Reads the fields the TLS callbacks fill in TlsSessionInfo.
				result = GetConverter().FormatBool(TlsSessionInfo.ClientAuthRequested);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSValidationLog"))
			{
				result = GetConverter().FormatString(TlsSessionInfo.ValidationLog2);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSChainValidationResult"))
			{
				result = GetConverter().FormatLong(TlsSessionInfo.ChainValidationResultValue);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSChainValidationDetails"))
			{
				result = GetConverter().FormatLong(TlsSessionInfo.ChainValidationDetailsValue);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseValidatorSettingsForTLSValidation"))
			{
				result = GetConverter().FormatBool(UseValidatorSettingsForTls);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampResponse"))
			{
				result = GetConverter().FormatString(TimestampResponseData);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm"))
			{
				result = GetConverter().FormatString(TspHashAlgorithmName);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy"))
			{
				result = GetConverter().FormatString(TspRequestPolicy);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount"))
			{
				result = GetConverter().FormatLong(TspAttemptCount);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SchemeParams"))
			{
				result = GetConverter().FormatString(SchemeParameters);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AsyncDocumentID"))
			{
				result = GetConverter().FormatString(AsyncDocumentState.Notes);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseDefaultTSLs") || (ValueUtilities.EqualsIgnoreCase(name, "UseDefaultTrustedLists")))
			{
				result = GetConverter().FormatBool(UseDefaultTrustedLists);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CustomTSLs") || (ValueUtilities.EqualsIgnoreCase(name, "CustomTrustedLists")))
			{
				result = GetConverter().FormatString(TslConfigProperties.EncodeCustomTSLsConfigProp(FCustomTrustedLists));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				result = GetConverter().FormatString(TempDirectory);
			}
			else
			{
				result = base.GetConfig(name);
			}
		
			return result;
		}
		
		/// <summary>
		/// Mirrors GetConfig's resolution order for writing. Read-only names, such as the
		/// ChainCurrent* entries and the TLS result fields, reach the base class instead.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			string indexText, propName;
			
			if (SBStrUtils.__Global.StringStartsWith(name, "NewSignature.", true))
			{
				propName = ValueUtilities.TrimOrEmpty(SBStrUtils.__Global.StringRemove(name, 0, 13));
				if (NewSignature.HasConfigProperty(propName))
				{
					NewSignature.SetConfigProperty(propName, value);
				}
				else
				{
					ValueUtilities.ThrowError("Unknown config property name: " + name);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "Signatures[", true))
			{
				int i = ValueUtilities.IndexOfOrdinal(name, new string('.', 1));
				if (i < ValueUtilities.Zero())
				{
					ValueUtilities.ThrowError("Unknown config property name: " + name);
				}
				indexText = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(name, ValueUtilities.Zero(), i + ValueUtilities.One() - 1));
				propName = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(name, i + 1));
				i = ValueUtilities.ExtractBracketInt(indexText);
				if ((0 <= i) && (i < (NewSignatures.Count)))
				{
					if (NewSignatures.GetEntry(i).HasConfigProperty(propName))
					{
						NewSignatures.GetEntry(i).SetConfigProperty(propName, value);
					}
					else
					{
						ValueUtilities.ThrowError("Unknown config property name: " + name);
					}
				}
				else
				{
					ValueUtilities.ThrowError("Index out of bounds");
				}
			}
			else if (ActiveNewSignature != null && ActiveNewSignature.HasConfigProperty(name))
			{
				ActiveNewSignature.SetConfigProperty(name, value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "GracePeriod"))
			{
				GracePeriod = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "DeltaCRLPreference"))
			{
				DeltaCrlPreference = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidation"))
			{
				ForceCompleteChainValidation = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TolerateMinorChainIssues"))
			{
				TolerateMinorChainIssues = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseSystemCertificates"))
			{
				UseSystemCertificates = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSystemTrust"))
			{
				IgnoreSystemTrust = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseMicrosoftCTL"))
			{
				UseMicrosoftCtl = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseEnvStorages"))
			{
				UseEnvStorages = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrust"))
			{
				EvaluateSystemTrust = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSSL"))
			{
				EvaluateSystemTrustForSsl = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSelfSignedCertificates"))
			{
				EvaluateSystemTrustForSelfSigned = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ImplicitlyTrustSelfSignedCertificates"))
			{
				ImplicitlyTrustSelfSigned = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreOCSPNoCheckExtension"))
			{
				IgnoreOcspNoCheckExtension = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PromoteLongOCSPResponses"))
			{
				PromoteLongOcspResponses = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CheckValidityPeriodForTrusted"))
			{
				CheckValidityPeriodForTrusted = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidationForTrusted"))
			{
				ForceCompleteChainValidationForTrusted = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseValidationCache"))
			{
				UseValidationCache = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "RevocationCacheAgePolicy"))
			{
				// The policy string is split into all six cache fields at once by
				// ApplyRevocationCacheAgePolicy.
				ApplyRevocationCacheAgePolicy(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLOverlapTime"))
			{
				CachedCrlOverlapTime = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAge"))
			{
				CachedCrlMaxAge = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAgeRatio"))
			{
				CachedCrlMaxAgeRatio = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseOverlapTime"))
			{
				CachedOcspResponseOverlapTime = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAge"))
			{
				CachedOcspResponseMaxAge = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAgeRatio"))
			{
				CachedOcspResponseMaxAgeRatio = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreChainLoops"))
			{
				IgnoreChainLoops = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "DislikeOpenEndedOCSPs"))
			{
				DislikeOpenEndedOcsps = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreChainValidationErrors"))
			{
				IgnoreChainValidationErrors = GetConverter().ParseBoolValue(value);
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainInterimResult"))
			{
				// Lets a handler overwrite the validator's interim verdict and details during
				// chain validation.
				ChainValidator.CertificateValidity = GetConverter().ParseIntValue(value);
			}
			else if (ChainValidator != null && ValueUtilities.EqualsIgnoreCase(name, "ChainInterimDetails"))
			{
				ChainValidator.ValidationReason = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseValidatorSettingsForTLSValidation"))
			{
				UseValidatorSettingsForTls = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampResponse"))
			{
				TimestampResponseData = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm"))
			{
				// The value goes through CheckHashAlgorithm before it is stored.
				TspHashAlgorithmName = TspHelpers.CheckHashAlgorithm(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy"))
			{
				TspRequestPolicy = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount"))
			{
				TspAttemptCount = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SchemeParams"))
			{
				SchemeParameters = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AsyncDocumentID"))
			{
				AsyncDocumentState.Notes = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseDefaultTSLs") || (ValueUtilities.EqualsIgnoreCase(name, "UseDefaultTrustedLists")))
			{
				UseDefaultTrustedLists = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CustomTSLs") || (ValueUtilities.EqualsIgnoreCase(name, "CustomTrustedLists")))
			{
				// Decoded into the existing FCustomTrustedLists object rather than a new one.
				TslConfigProperties.DecodeCustomTSLsConfigProp(GetConverter().FormatRaw(value), FCustomTrustedLists);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				TempDirectory = GetConverter().FormatRaw(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}
		
		/// <summary>
		/// Base state is cleared first, then the session-level reset runs.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			InitializeSession();
		}
		
		/// <summary>
		/// Points every selection view at the full collections. It leaves the trusted, blocked and
		/// known views alone, since those are set only by their setters.
		/// </summary>
		protected internal virtual void BindActiveStores()
		{
			ActiveSignatures = NewSignatures;
			ActiveTimestamps = Timestamps;
			ActiveCertificates = EmbeddedCertificates;
			ActiveCrls = EmbeddedCrls;
			ActiveOcsps = EmbeddedOcsps;
		}
		
		/// <summary>
		/// Narrows the Active* views to one entity. The bits used are 0x1 the entity itself, 0x2 a
		/// named signature or timestamp, 0x8 signatures by name, 0x4 timestamps by parent, 0x10 an
		/// issuer chain, 0x100, 0x200 and 0x400 recorded certificate, CRL and OCSP indexes, and
		/// 0x1000, 0x2000 and 0x4000 the entity's own used lists. Views for bits that are not set
		/// keep their previous value.
		/// </summary>
		protected internal virtual void ApplyInfoTypes(string entityLabel, int infoType)
		{
			// 0x771F is the union of every bit tested below. A value with none of them set, such
			// as 0x20, changes nothing.
			if ((infoType & 0x771F) == 0)
				return;
		
			// Rejects any pair of flags that would select the same view twice: any two of 0x1,
			// 0x2, 0x4 and 0x8 except 0x4 with 0x8, any two certificate bits, and each CRL or OCSP
			// pair. Example: 0x3 throws, while 0xC is accepted.
			if (((infoType & 0x1) > 0 && (infoType & 0x2) > 0) || ((infoType & 0x1) > 0 && (infoType & 0x8) > 0) || ((infoType & 0x1) > 0 && (infoType & 0x4) > 0) || ((infoType & 0x2) > 0 && (infoType & 0x8) > 0) || ((infoType & 0x2) > 0 && (infoType & 0x4) > 0) || ((infoType & 0x10) > 0 && (infoType & 0x100) > 0) || ((infoType & 0x10) > 0 && (infoType & 0x1000) > 0) || ((infoType & 0x100) > 0 && (infoType & 0x1000) > 0) || ((infoType & 0x200) > 0 && (infoType & 0x2000) > 0) || ((infoType & 0x400) > 0 && (infoType & 0x4000) > 0))
			{
				ValueUtilities.ThrowFormattedWithCode(0x100001, "Invalid value of parameter \"{0}\"", new object[] { "InfoType" });
			}
		
			// With no label, 0x1 has nothing to select and is an error. The other bits produce
			// empty or top-level selections: 0x8 and 0x4 match signatures or timestamps named by
			// the empty string, and the certificate, CRL and OCSP bits leave emptied lists active.
			if (ValueUtilities.IsNullOrEmptyString(entityLabel))
			{
				if ((infoType & 0x1) > 0)
				{
					ValueUtilities.ThrowFormattedWithCode(0x100001, "Invalid value of parameter \"{0}\"", new object[] { "InfoType" });
				}
				if ((infoType & 0x2) > 0)
				{
					FilteredSignatures.Clear();
					FilteredTimestamps.Clear();
					ActiveSignatures = FilteredSignatures;
					ActiveTimestamps = FilteredTimestamps;
				}
				if ((infoType & 0x8) > 0)
				{
					SelectSignaturesByName("");
				}
				if ((infoType & 0x4) > 0)
				{
					SelectTimestampsByName("");
				}
				if ((infoType & 0x10) > 0)
				{
					ChainCertificates.Clear();
					ActiveCertificates = ChainCertificates;
				}
				if ((infoType & 0x100) > 0)
				{
					ChainCertificates.Clear();
					ActiveCertificates = ChainCertificates;
				}
				if ((infoType & 0x200) > 0)
				{
					ChainCrls.Clear();
					ActiveCrls = ChainCrls;
				}
				if ((infoType & 0x400) > 0)
				{
					ChainOcsps.Clear();
					ActiveOcsps = ChainOcsps;
				}
				if ((infoType & 0x1000) > 0)
				{
					ChainCertificates.Clear();
					ActiveCertificates = ChainCertificates;
				}
				if ((infoType & 0x2000) > 0)
				{
					ChainCrls.Clear();
					ActiveCrls = ChainCrls;
				}
				if ((infoType & 0x4000) > 0)
				{
					ChainOcsps.Clear();
					ActiveOcsps = ChainOcsps;
				}
				return;
			}
		
			SignatureConfig signature;
			TimestampDetails timestamp;
		
			// The label is normalized with ToSequenceName, then looked up among listed signatures,
			// then against the template's base URI, and finally among timestamps.
			string sequenceName = TspHelpers.ToSequenceName(entityLabel);
			int i;
		
			signature = null;
			i = NewSignatures.IndexOfName(sequenceName);
			if (i >= 0)
			{
				signature = NewSignatures.GetEntry(i);
			}
			if ((!StreamUtils.IsNotNull(signature)) && (SBStrUtils.__Global.StringEquals(sequenceName, NewSignature.BaseUri)))
			{
				signature = NewSignature;
			}
			if (StreamUtils.IsNotNull(signature))
			{
				// we found signature item with required id
				
				if ((infoType & 0x1) > 0)
				{
					// Only this signature stays visible and the timestamp view is empty.
					FilteredSignatures.Clear();
					FilteredTimestamps.Clear();
					ActiveSignatures = FilteredSignatures;
					ActiveTimestamps = FilteredTimestamps;
					FilteredSignatures.AppendReadOnly(signature);
				}
				if ((infoType & 0x2) > 0)
				{
					SelectSignatureByName(signature.Uri);
				}
				if ((infoType & 0x8) > 0)
				{
					SelectSignaturesByName(signature.FullUri);
				}
				if ((infoType & 0x4) > 0)
				{
					SelectTimestampsByName(signature.FullUri);
				}
				if ((infoType & 0x10) > 0)
				{
					// Starts the chain at the signer recorded in ResultCode and falls back to the
					// signature's used certificates for missing issuers.
					BuildChainFromCertificates(signature.ResultCode, signature.UsedCertificates);
				}
				if ((infoType & 0x100) > 0)
				{
					SelectCertificatesByIndex(signature.ChainCertificateIds);
				}
				if ((infoType & 0x200) > 0)
				{
					SelectCrlsByIndex(signature.CrlIds);
				}
				if ((infoType & 0x400) > 0)
				{
					SelectOcspsByIndex(signature.OcspIds);
				}
				if ((infoType & 0x1000) > 0)
				{
					// Assigns the signature's own list object instead of a copy, so later changes
					// to that list show in the view.
					ActiveCertificates = signature.UsedCertificates;
				}
				if ((infoType & 0x2000) > 0)
				{
					ActiveCrls = signature.UsedCrls;
				}
				if ((infoType & 0x4000) > 0)
				{
					ActiveOcsps = signature.UsedOcspResponses;
				}
		
				return;
			}
		
			// no suitable signature item found, search for timestamp item
			i = Timestamps.FindIndexByName(sequenceName);
			// A label that matches neither a signature nor a timestamp raises the
			// invalid-entity-label error.
			if (i < 0)
				TspHelpers.RaiseInvalidEntityLabel();
			
			timestamp = Timestamps.GetItemAt(i);
		
			// The same bit handling as for signatures, but with the timestamp's parent name,
			// recorded indexes and own lists.
			if ((infoType & 0x1) > 0)
			{
				FilteredSignatures.Clear();
				FilteredTimestamps.Clear();
				ActiveSignatures = FilteredSignatures;
				ActiveTimestamps = FilteredTimestamps;
				FilteredTimestamps.AppendReadOnly(timestamp);
			}
			if ((infoType & 0x2) > 0)
			{
				SelectSignatureByName(timestamp.ParentEntity);
			}
			if ((infoType & 0x8) > 0)
			{
				SelectSignaturesByName(timestamp.EntityLabel);
			}
			if ((infoType & 0x4) > 0)
			{
				SelectTimestampsByName(timestamp.EntityLabel);
			}
			if ((infoType & 0x10) > 0)
			{
				BuildChainFromCertificates(timestamp.CertificateIndex, timestamp.Certificates);
			}
			if ((infoType & 0x100) > 0)
			{
				SelectCertificatesByIndex(timestamp.ChainIndexes);
			}
			if ((infoType & 0x200) > 0)
			{
				SelectCrlsByIndex(timestamp.CrlIndexes);
			}
			if ((infoType & 0x400) > 0)
				SelectOcspsByIndex(timestamp.OcspIndexes);
			
			if ((infoType & 0x1000) > 0)
				ActiveCertificates = timestamp.Certificates;
			if ((infoType & 0x2000) > 0)
				ActiveCrls = timestamp.Crls;
			if ((infoType & 0x4000) > 0)
				ActiveOcsps = timestamp.Ocsps;
		}
		/// <summary>
		/// Empties both filtered views and activates them, then adds at most one item: the
		/// signature with that name or, failing that, the timestamp with that name. An empty or
		/// unknown name leaves both views empty.
		/// </summary>
		internal void SelectSignatureByName(string name)
		{
			FilteredSignatures.Clear();
			FilteredTimestamps.Clear();
			ActiveSignatures = FilteredSignatures;
			ActiveTimestamps = FilteredTimestamps;
		
			int i;
			
			if (!ValueUtilities.IsNullOrEmptyString(name))
			{
				i = NewSignatures.IndexOfName(name);
				if (i >= 0)
				{
					FilteredSignatures.AppendReadOnly(NewSignatures.GetEntry(i));
				}
		
				else
				{
					i = Timestamps.FindIndexByName(name);
					if (i >= 0)
					{
						FilteredTimestamps.AppendReadOnly(Timestamps.GetItemAt(i));
					}
				}
			}
		}
		
		/// <summary>
		/// Selects every signature whose Uri matches name exactly. The timestamp view is not
		/// changed.
		/// </summary>
		internal void SelectSignaturesByName(string name)
		{
			FilteredSignatures.Clear();
			ActiveSignatures = FilteredSignatures;
		
			int i;
			for (i = 0; i <= NewSignatures.Count - 1; i++)
			{
				if (SBStrUtils.__Global.StringEquals(NewSignatures.GetEntry(i).Uri, name))
				{
					FilteredSignatures.AppendReadOnly(NewSignatures.GetEntry(i));
				}
			}
		}
		
		/// <summary>
		/// Selects every timestamp whose ParentEntity equals name; an empty name selects timestamps
		/// with an empty parent.
		/// </summary>
		internal void SelectTimestampsByName(string name)
		{
			FilteredTimestamps.Clear();
			ActiveTimestamps = FilteredTimestamps;
		
			int i;
			for (i = 0; i <= Timestamps.Count - 1; i++)
			{
				if (SBStrUtils.__Global.StringEquals(Timestamps.GetItemAt(i).ParentEntity, name))
				{
					FilteredTimestamps.AppendReadOnly(Timestamps.GetItemAt(i));
				}
			}
		}
		
		/// <summary>
		/// Builds a chain by walking from a starting certificate up through its issuers. Each
		/// issuer is looked up in EmbeddedCertificates first and then in extraCertificates, and the
		/// walk ends when neither has one. A negative start index leaves an empty chain. Example: a
		/// leaf at 5 whose issuer is embedded at 2, whose own issuer exists only in the extra list,
		/// gives [5, 2, extra issuer].
		/// </summary>
		internal void BuildChainFromCertificates(int certificateIndex, CertificateList2 extraCertificates)
		{
			CertificateEntry certificate;
			
			ChainCertificates.Clear();
			ActiveCertificates = ChainCertificates;
			
			if (certificateIndex >= 0)
			{
				certificate = EmbeddedCertificates.GetItem2(certificateIndex);
				while (StreamUtils.IsNotNull(certificate))
				{
					ChainCertificates.AppendReadOnly(certificate);
					int i = EmbeddedCertificates.GetIssuerCertificate(certificate.NativeCertificate, true, false);
					if (i >= 0)
						certificate = EmbeddedCertificates.GetItem2(i);
					else
					{
						// When extraCertificates is null, i stays negative and the walk ends.
						if (StreamUtils.IsNotNull(extraCertificates))
							i = extraCertificates.GetIssuerCertificate(certificate.NativeCertificate, true, false);
						
						if (i >= 0)
						{
							certificate = extraCertificates.GetItem2(i);
						}
						else
							certificate = null;
					}
				}
			}
		}
		
		/// <summary>
		/// Negative indexes are skipped, so -1 placeholders from failed registrations are harmless.
		/// A null array gives an empty selection.
		/// </summary>
		internal void SelectCertificatesByIndex(int[] indexes)
		{
			ChainCertificates.Clear();
			ActiveCertificates = ChainCertificates;
		
			int i;
			for (i = 0; i <= ((indexes != null) ? indexes.Length : 0) - 1; i++)
			{
				if (indexes[i] >= 0)
					ChainCertificates.AppendReadOnly(EmbeddedCertificates.GetItem2(indexes[i]));
			}
		}
		
		internal void SelectCrlsByIndex(int[] indexes)
		{
			ChainCrls.Clear();
			ActiveCrls = ChainCrls;
		
			int i;
			for (i = 0; i <= ((indexes != null) ? indexes.Length : 0) - 1; i++)
			{
				if (indexes[i] >= 0)
					ChainCrls.AppendReadOnly(EmbeddedCrls.GetCrl(indexes[i]));
			}
		}
		
		internal void SelectOcspsByIndex(int[] indexes)
		{
			ChainOcsps.Clear();
			ActiveOcsps = ChainOcsps;
		
			int i;
			for (i = 0; i <= ((indexes != null) ? indexes.Length : 0) - 1; i++)
			{
				if (indexes[i] >= 0)
					ChainOcsps.AppendReadOnly(EmbeddedOcsps.GetResponse(indexes[i]));
			}
		}
		
		/// <summary>
		/// Creates every collection once, points each view at its full or owned list and marks the
		/// filter and scratch lists read-only. InitializeSession runs last because it clears each
		/// of those objects. CreateSignatureList is virtual, so a subclass override runs here
		/// before the subclass constructor body.
		/// </summary>
		public ValidationSession(object owner, object options) : base(owner, options)
		{
			Listener = null;
			Label = "";
			ChainValidator = null;
			TrustedCertificateList = new CertificateList2();
			BlockedCertificateList = new CertificateList2();
			KnownCertificateList = new CertificateList2();
			KnownCrlList = new CrlList();
			KnownOcspList = new OcspResponseList();
			ActiveTrustedCertificates = TrustedCertificateList;
			ActiveBlockedCertificates = BlockedCertificateList;
			ActiveKnownCertificates = KnownCertificateList;
			ActiveKnownCrls = KnownCrlList;
			ActiveKnownOcsps = KnownOcspList;
			FNativeTrustedCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FNativeBlockedCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FNativeKnownCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FNativeKnownCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			FNativeKnownOCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
			EmbeddedCertificates = new CertificateList2();
			ChainCertificates = new CertificateList2();
			// These lists receive items only through AppendReadOnly in the selection methods.
			ChainCertificates.IsReadOnlyMode = true;
			ActiveCertificates = EmbeddedCertificates;
			EmbeddedCrls = new CrlList();
			ChainCrls = new CrlList();
			ChainCrls.IsReadOnlyMode = true;
			ActiveCrls = EmbeddedCrls;
			EmbeddedOcsps = new OcspResponseList();
			ChainOcsps = new OcspResponseList();
			ChainOcsps.IsReadOnlyMode = true;
			ActiveOcsps = EmbeddedOcsps;
			TlsClientChainList = new CertificateList2();
			ActiveTlsClientChain = TlsClientChainList;
			ValidationCertificateList = new CertificateList2();
			FNativeTLSClientChain = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			TlsSessionInfo = new ConnectionInfoCore();
			SigningCertificateEntry = null;
			SigningCertificateList = new CertificateList2();
			ActiveSigningChain = SigningCertificateList;
			FNativeSigningChain = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			SessionSettings = new ProxyOptions();
			TlsSettings = new SocketSettingsStore();
			ValidatorSettings = new TlsSettingsData();
			AsyncDocumentState = new ExternalCryptoSettings();
			NewSignatures = CreateSignatureList();
			FilteredSignatures = CreateSignatureList();
			FilteredSignatures.IsReadOnlyMode = true;
			ActiveSignatures = NewSignatures;
			Timestamps = new TimestampInfoCollection();
			FilteredTimestamps = new TimestampInfoCollection();
			FilteredTimestamps.IsReadOnlyMode = true;
			ActiveTimestamps = Timestamps;
			InitializeSession();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}
		
		/// <summary>
		/// Each view is set to null before the collection it may point at is disposed, so no field
		/// refers to a disposed list. The base class is disposed last.
		/// </summary>
		public override void DisposeManaged()
		{
			ActiveTimestamps = null;
			object disposable = Timestamps;
			ValueUtilities.DisposeAndNull(ref disposable);
			Timestamps = (TimestampInfoCollection)disposable;
			disposable = FilteredTimestamps;
			ValueUtilities.DisposeAndNull(ref disposable);
			FilteredTimestamps = (TimestampInfoCollection)disposable;
			ActiveNewSignature = null;
			disposable = NewSignature;
			ValueUtilities.DisposeAndNull(ref disposable);
			NewSignature = (SignatureConfig)disposable;
			ActiveSignatures = null;
			disposable = NewSignatures;
			ValueUtilities.DisposeAndNull(ref disposable);
			NewSignatures = (ConfigEntryList)disposable;
			disposable = FilteredSignatures;
			ValueUtilities.DisposeAndNull(ref disposable);
			FilteredSignatures = (ConfigEntryList)disposable;
			disposable = SigningCertificateEntry;
			ValueUtilities.DisposeAndNull(ref disposable);
			SigningCertificateEntry = (CertificateEntry)disposable;
			disposable = SigningCertificateList;
			ValueUtilities.DisposeAndNull(ref disposable);
			SigningCertificateList = (CertificateList2)disposable;
			disposable = FNativeSigningChain;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeSigningChain = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			disposable = AsyncDocumentState;
			ValueUtilities.DisposeAndNull(ref disposable);
			AsyncDocumentState = (ExternalCryptoSettings)disposable;
			ActiveTlsClientChain = null;
			disposable = TlsClientChainList;
			ValueUtilities.DisposeAndNull(ref disposable);
			TlsClientChainList = (CertificateList2)disposable;
			disposable = ValidationCertificateList;
			ValueUtilities.DisposeAndNull(ref disposable);
			ValidationCertificateList = (CertificateList2)disposable;
			disposable = FNativeTLSClientChain;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeTLSClientChain = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			disposable = TlsSessionInfo;
			ValueUtilities.DisposeAndNull(ref disposable);
			TlsSessionInfo = (ConnectionInfoCore)disposable;
			disposable = ChainValidator;
			ValueUtilities.DisposeAndNull(ref disposable);
			ChainValidator = (CertValidatorBinding)disposable;
			ActiveCertificates = null;
			ActiveCrls = null;
			ActiveOcsps = null;
			disposable = EmbeddedCertificates;
			ValueUtilities.DisposeAndNull(ref disposable);
			EmbeddedCertificates = (CertificateList2)disposable;
			disposable = ChainCertificates;
			ValueUtilities.DisposeAndNull(ref disposable);
			ChainCertificates = (CertificateList2)disposable;
			disposable = EmbeddedCrls;
			ValueUtilities.DisposeAndNull(ref disposable);
			EmbeddedCrls = (CrlList)disposable;
			disposable = ChainCrls;
			ValueUtilities.DisposeAndNull(ref disposable);
			ChainCrls = (CrlList)disposable;
			disposable = EmbeddedOcsps;
			ValueUtilities.DisposeAndNull(ref disposable);
			EmbeddedOcsps = (OcspResponseList)disposable;
			disposable = ChainOcsps;
			ValueUtilities.DisposeAndNull(ref disposable);
			ChainOcsps = (OcspResponseList)disposable;
			disposable = FNativeTrustedCertificates;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeTrustedCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			disposable = FNativeBlockedCertificates;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeBlockedCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			disposable = FNativeKnownCertificates;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeKnownCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			disposable = FNativeKnownCRLs;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeKnownCRLs = (SBCRLStorage.TElMemoryCRLStorage)disposable;
			disposable = FNativeKnownOCSPs;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeKnownOCSPs = (SBOCSPStorage.TElOCSPResponseStorage)disposable;
			ActiveTrustedCertificates = null;
			ActiveBlockedCertificates = null;
			ActiveKnownCertificates = null;
			ActiveKnownCrls = null;
			ActiveKnownOcsps = null;
			disposable = TrustedCertificateList;
			ValueUtilities.DisposeAndNull(ref disposable);
			TrustedCertificateList = (CertificateList2)disposable;
			disposable = BlockedCertificateList;
			ValueUtilities.DisposeAndNull(ref disposable);
			BlockedCertificateList = (CertificateList2)disposable;
			disposable = KnownCertificateList;
			ValueUtilities.DisposeAndNull(ref disposable);
			KnownCertificateList = (CertificateList2)disposable;
			disposable = KnownCrlList;
			ValueUtilities.DisposeAndNull(ref disposable);
			KnownCrlList = (CrlList)disposable;
			disposable = KnownOcspList;
			ValueUtilities.DisposeAndNull(ref disposable);
			KnownOcspList = (OcspResponseList)disposable;
			disposable = SessionSettings;
			ValueUtilities.DisposeAndNull(ref disposable);
			SessionSettings = (ProxyOptions)disposable;
			disposable = TlsSettings;
			ValueUtilities.DisposeAndNull(ref disposable);
			TlsSettings = (SocketSettingsStore)disposable;
			disposable = ValidatorSettings;
			ValueUtilities.DisposeAndNull(ref disposable);
			ValidatorSettings = (TlsSettingsData)disposable;
			disposable = FCustomTrustedLists;
			ValueUtilities.DisposeAndNull(ref disposable);
			FCustomTrustedLists = (SBStringList.TElStringList)disposable;
			base.DisposeManaged();
		}
		
		/// <summary>
		/// Singleton factory that creates sessions and, through GetConverter, also serves as the
		/// value converter for GetConfig and SetConfig. Open2 and Close2 register and unregister
		/// it.
		/// </summary>
		public class ValidationSessionFactory : ProviderSettings.ProviderFactory
		{
			public static readonly ValidationSessionFactory Instance3;
			
			protected internal ValidationSessionFactory()
			{
			
			}
			
			static ValidationSessionFactory()
			{
				Instance3 = new ValidationSessionFactory();
			}
			
			public override Type GetComponentType()
			{
				return typeof(ValidationSession);
			}
			
			public override object CreateComponent(object owner, object options)
			{
				return new ValidationSession(owner, options);
			}
			
			public override void Open2()
			{
				RegisterFactory(this);
			}
			
			public override void Close2()
			{
				UnregisterFactory(this);
			}
		}
		
		public static void RegisterSessionFactory()
		{
			RegisterFactory(ValidationSessionFactory.Instance3);
		}
		
		/// <summary>
		/// Parses the policy text into the six cache fields by reference. The defaults passed in
		/// are the same values InitializeSession sets.
		/// </summary>
		internal void ApplyRevocationCacheAgePolicy(string policy)
		{
			CryptoHelpers.ParseRevocationCachePolicy(policy, 86400, 50, 600, 3600, 50, 600, ref CachedCrlMaxAge, ref CachedCrlMaxAgeRatio, ref CachedCrlOverlapTime, ref CachedOcspResponseMaxAge, ref CachedOcspResponseMaxAgeRatio, ref CachedOcspResponseOverlapTime);
		}
		
		public byte[] RawCertificateProperty
		{
			get {
				return GetRawCertificate();}
			set { 
				SetRawCertificate(value);}
		}
		
		public string ServerAddress
		{
			get {
				return GetServerAddress();}
			set {
				SetServerAddress(value);}
		}
		
		public Stream CertificateStreamProperty
		{
			get {
				return GetCertificateStream();}
			set {
				SetCertificateStream(value);}
		}
		
		public byte[] SigningDataProperty
		{
			get {
				return GetSigningData();}
		}
		
		public string ProxyHost2
		{
			get {
				return GetProxyHost();}
			set { 
				SetProxyHost(value);}
		}
		
		public Stream InputStream
		{
			get {
				return GetInputStream();}
			set { 
				SetInputStream(value);}
		}
		
		public CertificateEntry SigningCertificate
		{
			get {
				return GetSigningCertificate();
			}
			set { 
				SetSigningCertificate(value);}
		}
		
		public CertificateList2 SigningChainSet
		{
			get {
				return GetSigningChain();}
			set { 
				SetSigningChain(value);}
		}
		
		public CertificateList2 TrustedCertificates
		{
			get {
				return GetTrustedCertificates();}
			set { 
				SetTrustedCertificates(value);}
		}
		
		public CertificateList2 KnownCertificates
		{
			get {
				return GetKnownCertificates();}
			set { 
				SetKnownCertificates(value);}
		}
		
		public CertificateList2 BlockedCertificates
		{
			get {
				return GetBlockedCertificates();}
			set { 
				SetBlockedCertificates(value);}
		}
		
		public CrlList KnownCrls
		{
			get {
				return GetKnownCrls();}
			set { 
				SetKnownCrls(value);}
		}
		
		public OcspResponseList KnownOcsps
		{
			get {
				return GetKnownOcsps();}
			set { 
				SetKnownOcsps(value);}
		}
		
		public CertificateList2 CertificateSet
		{
			get {
				return GetCertificateSet();}
		}
		
		public CrlList CrlSet
		{
			get {
				return GetCrlSet();}
		}
		
		public OcspResponseList OcspSet
		{
			get {
				return GetOcspSet();}
		}
		
		public ExternalCryptoSettings AsyncDocument
		{
			get {
				return GetAsyncDocument();}
		}
		
		public ProxyOptions SessionSettingsProperty
		{
			get {
				return GetSessionSettings();}
		}
		
		public SocketSettingsStore TlsSettingsProperty
		{
			get {
				return GetTlsSettings();}
		}
		
		public TlsSettingsData ValidatorSettingsProperty
		{
			get {
				return GetValidatorSettings();}
		}
		
		public CertificateList2 TlsClientChain
		{
			get {
				return GetTlsClientChain();}
			set { 
				SetTlsClientChain(value);}
		}
		
		public CertificateList2 ValidationCertificates
		{
			get {
				return GetValidationCertificates();}
		}
		
		public string TimestampHashAlgorithm
		{
			get {
				return GetTimestampHashOid();}
			set { 
				SetTimestampHashOid(value);}
		}
		
		public bool TrustedListCheck
		{
			get {
				return GetTrustedListCheck();}
			set {
				SetTrustedListCheck(value);}
		}
		
		/// <summary>
		/// Read-only here; "UseDefaultTrustedLists" or "UseDefaultTSLs" in SetConfig changes it.
		/// </summary>
		public bool DefaultTrustedListsEnabled
		{
			get {
				return UseDefaultTrustedLists;}
		}
		
		/// <summary>
		/// Returns the live list object, which InitializeSession replaces, so references kept
		/// across a reset go stale.
		/// </summary>
		public SBStringList.TElStringList CustomTrustedLists
		{
			get { 
				return FCustomTrustedLists;}
		}
		
		public bool AllowIncompleteChain
		{
			get {
				return GetAllowIncompleteChain();}
			set { 
				SetAllowIncompleteChain(value);}
		}
		
		public bool IgnoreValidationErrors
		{
			get {
				return GetIgnoreValidationErrors();}
			set { 
				SetIgnoreValidationErrors(value);}
		}
		
		[LabelAttribute("RevocationCheckOption")]
		public int RevocationCheckOption
		{
			get {
				return GetRevocationCheckOption();}
			set {
				SetRevocationCheckOption(value);}
		}
		
		public string ValidationTime
		{
			get {
				return GetValidationTime();}
			set { 
				SetValidationTime(value);}
		}
		
		public string CertificateFilter
		{
			get {
				return GetCertificateFilter();}
			set { 
				SetCertificateFilter(value);}
		}
		
		public bool ClientAuthRequested
		{
			get {
				return GetClientAuthRequested();}
		}
		
		public bool IsClosing
		{
			get {
				return GetIsClosing();}
			set { 
				SetIsClosing(value);}
		}
		
		public TimestampInfoCollection ActiveTimestampList
		{
			get {
				return GetActiveTimestamps();}
		}
		
		/// <summary>
		/// Returns the factory singleton, so every config value in this class is parsed and
		/// formatted by that converter.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return ValidationSessionFactory.Instance3;
		}
		
		/// <summary>
		/// Opens ProviderSettings.ProviderFactory.Instance.
		/// </summary>
		public static void RegisterFactory(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}
		
		public static void UnregisterSessionFactory()
		{
			UnregisterFactory(ValidationSessionFactory.Instance3);
		}
		
		/// <summary>
		/// Closes ProviderSettings.ProviderFactory.Instance.
		/// </summary>
		public static void UnregisterFactory(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Public entry for selection. With resetSelection true, all views return to the full
		/// collections before the bits are applied; with false, views for unset bits keep their
		/// earlier selection. Library errors are rethrown unchanged and any other exception is
		/// rethrown with "Operation failed". Example: ("", 0x100, false) empties the certificate
		/// view and leaves the signature view as it was.
		/// </summary>
		[MethodInfoAttribute("SelectInfo")]
		public void RunSelectInfo(string entityLabel, int infoType, bool resetSelection)
		{
			try
			{
				if (resetSelection)
					BindActiveStores();
		
				ApplyInfoTypes(entityLabel, infoType);
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}
	}
}
