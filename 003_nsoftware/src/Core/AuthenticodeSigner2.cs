/*
 * Signs, timestamps and updates Authenticode signatures on a binary read from a file path, a
 * caller stream or a byte buffer. The result goes to a path, a stream or OutputBytes. Each public
 * operation checks the input and output settings and opens the input into a TTalveLixManager. It
 * then lets the Events sink cancel through ConfirmStart, changes one or more signatures and saves
 * through OpenOutputStream. Streams the class created are disposed in finally blocks; caller
 * streams stay open. Timestamping runs through Timestamp, which chooses a legacy HTTP post or a
 * TSP client and, for https servers, attaches a certificate validator to the shared TlsSession.
 * Remote signing sends the hash through SignHash to the ExternalSign event, and InitializeState
 * resets most settings, both at construction and in ClearState.
 */
using SBBaseClasses;
using SBCertValidator;
using SBCustomCertStorage;
using SBHTTPSClient;
using SBStreams;
using SBTSPClient;
using SBX509;
using System;
using System.IO;

#pragma warning disable 1591 // Missing XML comment

namespace Core
{
	// Represents a class for signing files with Authenticode signatures.
	public class AuthenticodeSigner2 : ProviderSettings
	{
		/// <summary>
		/// Event sink, set only when the constructor's owner implements IChecksumEvents. When it is
		/// null, every event-raising path is skipped: ConfirmStart proceeds, TLS decisions are left
		/// as the session supplied them, and SignHash decodes an unfilled result string.
		/// </summary>
		protected internal IChecksumEvents Events;
		/// <summary>
		/// Starts as ValueUtilities.ZeroDate() and is passed unchanged to AddSignature as the
		/// signing time; SigningTime reads and writes it as text.
		/// </summary>
		protected internal System.DateTime SigningDate;
		/// <summary>
		/// Hash algorithm name, "SHA256" by default. SetDigestAlgorithm only accepts names that map
		/// to an Authenticode digest. The same name feeds AddSignature, the ExternalSign event in
		/// SignHash and the TSP client's Configure call.
		/// </summary>
		protected internal string DigestAlgorithm;
		/// <summary>
		/// OpenInputStream tries InputPath first, then InputSource, then InputBytes. ValidateInput
		/// rejects a path and a stream set together, but a buffer set alongside either is simply
		/// ignored.
		/// </summary>
		protected internal string InputPath;
		protected internal System.IO.Stream InputSource;
		protected internal string OutputPath2;
		protected internal System.IO.Stream OutputTarget;
		/// <summary>
		/// OutputBytes is written only when neither OutputPath2 nor OutputTarget is set; an
		/// operation cancelled in ConfirmStart leaves the previous value in place.
		/// </summary>
		protected internal byte[] InputBytes;
		protected internal byte[] OutputBytes;
		protected internal bool RemoveExisting2;
		/// <summary>
		/// Attributes copied into every signature SignInternal creates. Their tags are checked by
		/// ValidateSignedOids before any stream is opened.
		/// </summary>
		protected internal RawAttributeList SignedList;
		protected internal string Description;
		/// <summary>
		/// Defaults to -1. TimestampSignedFile and ApplyAttributesToFile treat any negative value
		/// as "all signatures" and reject any value at or above the file's SignatureCount.
		/// </summary>
		protected internal int SelectedSignature;
		protected internal string InfoUrl;
		/// <summary>
		/// Statement type for new signatures: 1 by default, and SetStatementKind allows only 1 or
		/// 2.
		/// </summary>
		protected internal int StatementKind;
		protected internal string TimestampServer;
		/// <summary>
		/// 1 selects TimestampLegacy; any other value selects TimestampTrusted. SetTimestampKind
		/// allows only 1 or 2, and the default is 2.
		/// </summary>
		protected internal int TimestampKind;
		protected internal RawAttributeList UnsignedList;
		/// <summary>
		/// Chooses one of four merge rules in ApplyUnsignedAttributes when attributes go onto an
		/// existing signature. Values outside 0..3, which SetConfig does not reject, leave the
		/// target attributes untouched.
		/// </summary>
		protected internal int AttributeConflictMode;
		/// <summary>
		/// Passed to each manager before Open. The default of 1048576 is 1 MiB.
		/// </summary>
		protected internal int BufferSize;
		protected internal string UserTag;
		protected internal string TempPath;
		/// <summary>
		/// Used by TimestampAt on a signature that already has a timestamp: 1 replaces it, 2
		/// throws, and any other value (default 0) keeps the old timestamp and skips the signature.
		/// </summary>
		protected internal int TimestampConflictMode;
		/// <summary>
		/// Filled by a handler during HandleTimestampRequest, either through the TimestampRequest
		/// notification (SetConfig exposes it under that name) or through the TimestampRequest
		/// event. It is cleared at the start of each request, so a stale response is never reused.
		/// </summary>
		protected internal string TimestampResponse;
		protected internal string TspHashAlgorithm;
		protected internal string TspReqPolicy;
		/// <summary>
		/// Copied to the TSP client's MaxAttempts before every attempt and again after every
		/// reported TSP error.
		/// </summary>
		protected internal int TspAttempts;
		protected internal bool UsePss;
		/// <summary>
		/// When its Version is 3 or 4, SignHash wraps the hash in an async sign request and unwraps
		/// the handler's reply; otherwise the raw encoded hash is exchanged.
		/// </summary>
		protected internal ExternalCryptoSettings KeyInfo;
		protected internal CertificateEntry SigningCert;
		/// <summary>
		/// The signer's own certificate list; SetCertStore copies into it and never replaces the
		/// object.
		/// </summary>
		protected internal CertificateList2 CertStore;
		/// <summary>
		/// Remembers what SetCertStore last accepted: CertStore after a non-null value, null after
		/// null. Assigning the list returned by CertificateStore is therefore a no-op rather than a
		/// copy of the list onto itself.
		/// </summary>
		protected internal CertificateList2 CertStoreSource;
		/// <summary>
		/// Holds the TLS and chain settings shared by every HTTP client used for timestamping,
		/// together with the stores and log used by the validator. Its events are forwarded to
		/// Events by the On* handlers below.
		/// </summary>
		protected internal HttpsClientSettings TlsSession;
		/// <summary>
		/// Non-null only between AttachCertValidator and DetachCertValidator, which happens only
		/// while an https timestamp is in progress.
		/// </summary>
		protected internal TElX509CertificateValidator FValidator;

		/// <summary>
		/// Rebuilds the TLS session and resets the signing settings. The constructor calls it after
		/// creating KeyInfo, CertStore and both attribute lists, because the last lines here clear
		/// them. InputBytes, OutputBytes and TimestampResponse are not reset.
		/// </summary>
		internal void InitializeState()
		{
			AuthenticodeSigner2 signer = this;
			// On a repeat call (ClearState) the old session still exists. Its validator is
			// detached and the session disposed first, so the old handlers and stores do not
			// survive into the new session.
			if (signer.TlsSession != null)
			{
				signer.DetachCertValidator();
				object session = signer.TlsSession;
				ValueUtilities.DisposeAndNull(ref session);
				signer.TlsSession = (HttpsClientSettings)session;
			}

			// Session-level and chain-level events are wired to the same handlers. For example,
			// OnTlsHandshake fires for a handshake reported by either source.
			signer.TlsSession = new HttpsClientSettings();
			signer.TlsSession.RemoteHostCertificateValidated += signer.OnTlsCertValidate;
			signer.TlsSession.TlsPrepare += signer.OnTlsHandshake;
			signer.TlsSession.TlsEstablished += signer.OnTlsEstablished;
			signer.TlsSession.TlsShutdown += signer.OnTlsShutdown;
			signer.TlsSession.CertificateNeeded += signer.OnTlsCertNeeded;
			signer.TlsSession.ChainState.ChainNeeded += signer.OnChainElementNeeded;
			signer.TlsSession.ChainState.RetrievalRequested += signer.OnChainElementDownload;
			signer.TlsSession.ChainState.ProgressChanged += signer.OnChainValidationProgress;
			signer.TlsSession.ChainState.ErrorRaised += signer.OnTlsError;
			signer.TlsSession.ChainState.TlsPrepareRequested += signer.OnTlsHandshake;
			signer.TlsSession.ChainState.TlsEstablishedRaised += signer.OnTlsEstablished;
			signer.TlsSession.ChainState.TlsShutdownRaised += signer.OnTlsShutdown;
			signer.TlsSession.ChainState.ClientCertificateRequested += signer.OnTlsCertNeeded;
			signer.SigningDate = ValueUtilities.ZeroDate();
			signer.DigestAlgorithm = "SHA256";
			signer.InputPath = ValueUtilities.Empty();
			signer.InputSource = null;
			signer.OutputPath2 = ValueUtilities.Empty();
			signer.OutputTarget = null;
			signer.RemoveExisting2 = false;
			signer.Description = ValueUtilities.Empty();
			signer.SelectedSignature = -1;
			signer.InfoUrl = ValueUtilities.Empty();
			signer.StatementKind = 1;
			signer.TimestampServer = ValueUtilities.Empty();
			signer.TimestampKind = 2;
			signer.TspHashAlgorithm = ValueUtilities.Empty();
			signer.TspReqPolicy = ValueUtilities.Empty();
			signer.TspAttempts = 1;
			signer.BufferSize = 1048576;
			signer.TempPath = ValueUtilities.Empty();
			signer.UserTag = ValueUtilities.Empty();
			signer.AttributeConflictMode = 0;
			signer.TimestampConflictMode = 0;
			// Passing null disposes any certificate copy still held and leaves SigningCert null;
			// SignInternal needs a new one set before it can sign.
			signer.SetSigningCert(null);
			signer.KeyInfo.ResetDefaults();
			signer.CertStore.Clear();
			signer.SignedList.Clear();
			signer.UnsignedList.Clear();

			// Advanced properties
			signer.UsePss = false;
		}

		/// <summary>
		/// Raised by the TSP client when it wants the caller to supply the timestamp reply instead
		/// of contacting a server. The request is encoded as text, the application gets two chances
		/// to supply the encoded response, and success is set only after the decoded bytes are
		/// written to the response stream.
		/// </summary>
		protected internal void HandleTimestampRequest(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success)
		{
			success = false;
			byte[] requestData = null;
			// The buffer is sized from the stream's full length and reading starts from position
			// 0, so the whole request is sent regardless of where the client left the stream.
			SBUtils.__Global.SetLength(ref requestData, (int)request.Length);
			request.Position = 0;
			request.Read(requestData, 0, requestData != null ? requestData.Length : 0);
			string encodedRequest = ValueUtilities.EncodeBinary(requestData, 0, requestData != null ? requestData.Length : 0);
			// Cleared so that only a value set during this request counts.
			TimestampResponse = "";
			if (Events != null)
			{
				Events.FireNotification("TimestampRequest", encodedRequest);
				// The TimestampRequest event is raised only if the notification handler left the
				// response empty; a response supplied by the notification takes precedence.
				if (string.IsNullOrEmpty(TimestampResponse))
				{
					string[] responseHolder = ValueUtilities.PackString("");
					bool[] handled = ValueUtilities.PackBool(true);
					Events.FireTimestampRequest(TimestampServer, encodedRequest, responseHolder, handled);
					TimestampResponse = ValueUtilities.UnpackString(responseHolder);
				}
			}

			// With no Events sink, or with neither handler answering, success stays false.
			if (!string.IsNullOrEmpty(TimestampResponse))
			{
				// A decode or write failure is absorbed here, leaving success false rather than
				// raising out of the TSP client callback.
				try
				{
					byte[] responseData = ValueUtilities.DecodeBinary(TimestampResponse);
					response.Write(responseData, 0, responseData != null ? responseData.Length : 0);
					success = true;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Reports the formatted TSP result as a TimestampError notification. For a FileTspClient
		/// sender it then sets MaxAttempts back to TspAttempts.
		/// </summary>
		protected internal void HandleTspError(object sender, int status, int failureInfo, int errorCode, string message)
		{
			if (Events != null)
			{
				Events.FireNotification("TimestampError", FileTspClient.FormatResultMessage(status, failureInfo, errorCode, message));
			}

			if (sender is FileTspClient)
			{
				((FileTspClient)sender).MaxAttempts = TspAttempts;
			}
		}

		/// <summary>
		/// Subscribed to the TSP client's BeforeAttempt event, so it runs before every attempt. It
		/// re-applies attempt count, URL, request policy and request format, and exposes the client
		/// through named intercepts. Senders other than FileTspClient are ignored.
		/// </summary>
		protected internal void HandleBeforeTimestamp(object sender)
		{
			AuthenticodeSigner2 signer = this;
			if (!(sender is FileTspClient))
			{
				return;
			}

			FileTspClient client = (FileTspClient)sender;
			if (signer.Events != null)
			{
				signer.Events.FireNotification("BeforeTimestamp", "");
			}

			client.MaxAttempts = signer.TspAttempts;
			// An empty TimestampServer keeps the URL the client received from Configure.
			if (!ValueUtilities.IsNullOrEmptyString(signer.TimestampServer))
			{
				client.Url = signer.TimestampServer;
			}

			// A dotted policy string is converted to OID bytes. An empty policy sets an empty
			// array explicitly, so no policy from an earlier configuration is reused.
			if (!ValueUtilities.IsNullOrEmptyString(signer.TspReqPolicy))
			{
				byte[] policy = SBStrUtils.__Global.StrToOID(signer.TspReqPolicy);
				client.ReqPolicy = policy;
			}
			else
			{
				client.ReqPolicy = SBUtils.__Global.EmptyArray();
			}

			client.RequestFormat = 1;
			signer.RaiseIntercept(0, "AuthenticodeSigner.BeforeTrustedTimestamp.TspClient", client);
			// Only network URLs get TLS state: the connection state is reset, and the session's
			// events, settings and cookie caching are applied to the client's HTTP client before
			// its intercept is raised.
			if (client.IsNetworkUrl())
			{
				signer.TlsSession.ConnectionState.Initialize();
				SBHTTPSClient.TElHTTPSClient httpClient = client.HTTPClient;
				signer.TlsSession.SetupHTTPClientEvents(httpClient);
				signer.TlsSession.ApplyHTTPClientSettings(httpClient);
				SetupCookieCaching(httpClient);
				signer.RaiseIntercept(0, "AuthenticodeSigner.BeforeTrustedTimestamp.HttpClient", httpClient);
			}
		}

		/// <summary>
		/// OnRemoteSign handler. The manager hands over the computed hash, and whatever SignHash
		/// returns (an empty array if its exception handler swallowed the error) becomes the
		/// signature value.
		/// </summary>
		protected internal void HandleRemoteSign(object sender, byte[] hash, ref byte[] signature)
		{
			AuthenticodeSigner2 signer = this;
			signature = signer.SignHash(hash);
		}

		/// <summary>
		/// Shared body of SignFile and SignFileRemote. It validates settings, opens the input,
		/// optionally removes old signatures, adds one new signature with the configured attributes
		/// and certificates, optionally timestamps it, and saves. Each resource opened here is
		/// released in a nested finally block in reverse order.
		/// </summary>
		protected internal void SignInternal(bool remote)
		{
			AuthenticodeSigner2 signer = this;
			SBAuthenticode.TTalveLixManager manager;
			SBAuthenticode.TTalveLixSignature signature;
			System.IO.Stream input = null;
			System.IO.Stream output = null;
			bool opened = false;
			// All four checks run before any stream is opened, so bad settings fail without
			// touching files.
			signer.ValidateInput();
			signer.ValidateOutput();
			signer.ValidateSignedOids();
			signer.ValidateUnsignedOids();
			input = signer.OpenInputStream();
			try
			{
				manager = new SBAuthenticode.TTalveLixManager();
				try
				{
					// In remote mode the manager asks HandleRemoteSign for the signature, which
					// routes the hash through SignHash to the ExternalSign event.
					if (remote)
					{
						manager.OnRemoteSign += new SBAuthenticode.TSBAuthenticodeRemoteSignEvent(HandleRemoteSign);
						manager.RemoteSigningMode = true;
					}

					manager.UsePSS = signer.UsePss;
					manager.BufferSize = signer.BufferSize;
					try
					{
						// Open's result means the file already carries signatures. It is passed to
						// ConfirmStart as isSigned and gates RemoveSignatures.
						opened = manager.Open(input);
					}
					catch (Exception openError)
					{
						// Errors from Open go through StreamUtils.RethrowIfError instead of
						// propagating directly.
						StreamUtils.RethrowIfError(openError);
					}

					signer.RaiseIntercept(0, "AuthenticodeSigner.AfterOpen.Manager", manager);
					// A cancel from the Start event returns before the output is opened: no output
					// file is created, OutputBytes keeps its old value, and the finally blocks
					// still release the manager and input.
					if (!signer.ConfirmStart((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, opened))
					{
						return;
					}

					// Existing signatures are removed only when the file had some and
					// RemoveExisting is set; otherwise the new signature is added alongside them.
					if (opened && signer.RemoveExisting2)
					{
						manager.RemoveSignatures();
					}

					// SigningCert must be set, because its NativeCertificate is read here. The
					// digest name is first turned into a hash id and then into the Authenticode
					// digest enum.
					signature = manager.AddSignature(SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(CryptoHelpers.GetHashAlgorithmId(signer.DigestAlgorithm)), signer.SigningCert.NativeCertificate, CommonHelpers.GetAuthenticodeStatementType(signer.StatementKind), signer.Description, signer.InfoUrl, signer.SigningDate);
					RawAttributeList.CopyAttributes(signer.SignedList, signature.SignedAttributes, true, true);
					// Index -1 takes ApplyUnsignedAttributes' path for new signatures, which
					// copies every unsigned attribute without any conflict resolution.
					signer.ApplyUnsignedAttributes(-1, signature.UnsignedAttributes);
					StorageCopier.CopyCertificates(signer.CertStore, (SBCustomCertStorage.TElCustomCertStorage)signature.Certificates, false);
					signer.RaiseIntercept(0, "AuthenticodeSigner.AfterSign.Signature", signature);

					// Timestamping happens before the output is opened, so a failed timestamp
					// leaves no output file.
					if (!ValueUtilities.IsNullOrEmptyString(signer.TimestampServer))
					{
						signer.Timestamp(signature);
						signer.RaiseIntercept(0, "AuthenticodeSigner.AfterTimestamp.Timestamp", signature.Timestamp);
					}

					output = signer.OpenOutputStream();
					try
					{
						signer.RaiseIntercept(0, "AuthenticodeSigner.BeforeSave.Manager", manager);
						try
						{
							manager.Save(output);
						}
						catch (Exception saveError)
						{
							StreamUtils.RethrowIfError(saveError);
						}

						// With no path and no target, OpenOutputStream returned a MemoryStream;
						// its contents are captured into OutputBytes before CloseOutputStream
						// disposes it.
						if (ValueUtilities.IsNullOrEmptyString(signer.OutputPath2) && (signer.OutputTarget == null))
						{
							signer.OutputBytes = StreamUtils.ReadAllBytes(output);
						}
					}
					finally
					{
						signer.CloseOutputStream(ref output);
					}
				}
				finally
				{
					object holder = manager;
					ValueUtilities.DisposeAndNull(ref holder);
					manager = (SBAuthenticode.TTalveLixManager)holder;
				}
			}
			finally
			{
				signer.CloseInputStream(ref input);
			}
		}

		/// <summary>
		/// Forwards server certificate validation to the application; the handler's verdict travels
		/// back to the session through the shared accept array.
		/// </summary>
		protected internal void OnTlsCertValidate(string host, string address, bool[] accept)
		{
			if (Events != null)
			{
				Events.FireTLSCertValidate(host, address, accept);
			}
		}

		protected internal void OnChainElementNeeded(int kind, string certRef, string caCertRef)
		{
			if (Events != null)
			{
				Events.FireChainElementNeeded(kind, certRef, caCertRef);
			}
		}

		/// <summary>
		/// The action array is shared with the session, so the handler's choice about downloading a
		/// chain element reaches the caller.
		/// </summary>
		protected internal void OnChainElementDownload(int kind, string certRef, string caCertRef, string location, int[] action)
		{
			if (Events != null)
			{
				Events.FireChainElementDownload(kind, certRef, caCertRef, location, action);
			}
		}

		protected internal void OnChainValidationProgress(string eventKind, string certRef, string caCertRef, int[] action)
		{
			if (Events != null)
			{
				Events.FireChainValidationProgress(eventKind, certRef, caCertRef, action);
			}
		}

		protected internal void OnTlsError(int errorCode, string description)
		{
			if (Events != null)
			{
				Events.FireError(errorCode, description);
			}
		}

		protected internal void OnTlsHandshake(string host, bool[] abort)
		{
			if (Events != null)
			{
				Events.FireTLSHandshake(host, abort);
			}
		}

		protected internal void OnTlsEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (Events != null)
			{
				Events.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
			}
		}

		protected internal void OnTlsShutdown(string host)
		{
			if (Events != null)
			{
				Events.FireTLSShutdown(host);
			}
		}

		/// <summary>
		/// After the application is told a client certificate is needed, and has had the chance to
		/// fill the TlsChainCertificates list, every certificate in that list is added to the chain
		/// state's client chain.
		/// </summary>
		protected internal void OnTlsCertNeeded(string host, string caNames)
		{
			if (Events != null)
			{
				Events.FireTLSCertNeeded(host, caNames);
			}

			int index;
			// Counting loop used throughout this class. last starts at Count-1 and is raised by
			// one before the do/while. For Count 3 that gives last 3 and indexes 0, 1, 2. For
			// Count 0, last is -1 and the body is skipped.
			int last = TlsSession.ActiveCertStore.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					TlsSession.ChainState.ClientChain.Add(TlsSession.ActiveCertStore[index].NativeCertificate, true);
					index++;
				} while (index != last);
			}
		}

		/// <summary>
		/// Obtains a signature for an already computed hash by raising ExternalSign. It describes
		/// the algorithm and padding scheme in a parameter string, encodes the hash in either the
		/// plain or the async-request format, and decodes the handler's reply in the matching
		/// format.
		/// </summary>
		protected internal byte[] SignHash(byte[] hash)
		{
			try
			{
				string[] result;
				SBX509.TElX509Certificate certificate;
				string parameters;

				string algorithm = DigestAlgorithm;
				// The parameters become "InputIsHash=1;Scheme=PKCS1" for PKCS#1. With UsePss they
				// become "InputIsHash=1;Scheme=PSS" followed by scheme parameters derived from the
				// signing certificate, so SigningCert must be set in that case.
				parameters = "InputIsHash=1";
				if (UsePss)
				{
					parameters += ";Scheme=PSS";
					certificate = SigningCert.NativeCertificate;
					parameters += CryptoHelpers.GetPSSSchemeParamsFromCert(certificate);
				}
				else
				{
					parameters += ";Scheme=PKCS1";
				}

				string request;
				// Key source versions 3 and 4 wrap the encoded hash in an async sign request with
				// an empty key id. Other versions send only the encoded hash.
				if ((KeyInfo.Version == 3) || (KeyInfo.Version == 4))
				{
					ExternalCryptoSettings settings = KeyInfo;
					string keyId = "";
					string hashAlgorithm = algorithm;
					string signParameters = parameters;
					byte[] data = hash;
					int start = 0;
					byte[] source = hash;
					int length;
					if (source != null)
					{
						length = source.Length;
					}
					else
					{
						length = 0;
					}

					request = CryptoHelpers.BuildAsyncSignRequest(settings, keyId, hashAlgorithm, signParameters, ValueUtilities.EncodeBinary(data, start, length));
				}
				else
				{
					byte[] data = hash;
					int start = 0;
					byte[] source = hash;
					int length;
					if (source != null)
					{
						length = source.Length;
					}
					else
					{
						length = 0;
					}

					request = ValueUtilities.EncodeBinary(data, start, length);
				}

				// One-element holder that the ExternalSign handler writes the encoded signature
				// into. It stays empty when there is no Events sink.
				result = ValueUtilities.PackString("");
				if (Events != null)
				{
					Events.FireExternalSign("", DigestAlgorithm, parameters, request, result);
				}

				// The reply is unwrapped with the same version test used to build the request, so
				// a version-3 or version-4 reply is passed through ProcessAsyncSignResponse before
				// decoding.
				if ((KeyInfo.Version == 3) || (KeyInfo.Version == 4))
				{
					return TspHelpers.DecodeBinaryValue(CryptoHelpers.ProcessAsyncSignResponse(KeyInfo, ValueUtilities.UnpackString(result)));
				}
				else
				{
					return TspHelpers.DecodeBinaryValue(ValueUtilities.UnpackString(result));
				}
			}
			catch (Exception error)
			{
				// DefaultExceptionHandler decides whether the error propagates. When it does not,
				// an empty signature is returned to the manager.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(error, ""))
				{
					throw;
				}

				return ValueUtilities.EmptyBytes();
			}
		}

		/// <summary>
		/// Writes UnsignedList into one signature's unsigned attributes. An empty list clears the
		/// target. A negative Index (used for newly created signatures) copies everything.
		/// Otherwise AttributeConflictMode decides how entries merge with attributes already
		/// present; addedOids records which OIDs this call has itself written.
		/// </summary>
		protected internal void ApplyUnsignedAttributes(int Index, SBPKCS7Utils.TElPKCS7Attributes Attributes)
		{
			int index;
			int attrIndex;
			int addedIndex;

			byte[] oid = null;
			byte[] value = null;
			// When the list is empty, ApplyAttributesToFile removes every existing unsigned
			// attribute from the chosen signatures, whatever the conflict mode.
			if (UnsignedList.Count == 0)
			{
				Attributes.Clear();
				return;
			}

			if (Index < 0)
			{
				RawAttributeList.CopyAttributes(UnsignedList, Attributes, false, true);
				return;
			}

			SBLists.TElByteArrayList addedOids;
			int last;
			object holder;
			switch (AttributeConflictMode)
			{
				// Mode 0 delegates the whole merge to CopyAttributes with both flags false.
				case 0:
					RawAttributeList.CopyAttributes(UnsignedList, Attributes, false, false);
					break;
				// Mode 1 keeps existing attributes and only adds new OIDs. For example, with
				// target A=[old] and list A:v1, B:w1, B:w2, A stays [old] and B becomes [w1, w2].
				// The second B value is appended only because B was added during this call.
				case 1:
					addedOids = new SBLists.TElByteArrayList();
					try
					{
						last = UnsignedList.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								oid = CommonHelpers.ParseOid(UnsignedList.GetRawAttribute(index).Tag);
								value = UnsignedList.GetRawAttribute(index).Content;
								attrIndex = Attributes.FindAttribute(oid);
								addedIndex = addedOids.IndexOf(oid);
								if (attrIndex < 0)
								{
									attrIndex = Attributes.Count;
									Attributes.Count = (attrIndex + 1);
									Attributes[attrIndex] = oid;
									Attributes.get_Values(attrIndex).Add(value);
									addedOids.Add(oid);
								}
								else if (addedIndex >= 0)
								{
									Attributes.get_Values(attrIndex).Add(value);
								}

								index++;
							} while (index != last);
						}
					}
					finally
					{
						holder = addedOids;
						ValueUtilities.DisposeAndNull(ref holder);
						addedOids = (SBLists.TElByteArrayList)holder;
					}

					break;
				// Mode 2 replaces existing OIDs on first sight. With target A=[old] and list A:v1,
				// A:v2, A becomes [v1] and then [v1, v2]. An entry with an empty value deletes the
				// attribute outright.
				case 2:
					addedOids = new SBLists.TElByteArrayList();
					try
					{
						last = UnsignedList.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								oid = CommonHelpers.ParseOid(UnsignedList.GetRawAttribute(index).Tag);
								value = UnsignedList.GetRawAttribute(index).Content;
								attrIndex = Attributes.FindAttribute(oid);
								addedIndex = addedOids.IndexOf(oid);
								if (attrIndex < 0)
								{
									attrIndex = Attributes.Count;
									Attributes.Count = (attrIndex + 1);
									Attributes[attrIndex] = oid;
									Attributes.get_Values(attrIndex).Add(value);
									addedOids.Add(oid);
								}
								else
								{
									byte[] valueBytes = value;
									int valueLength;
									if (valueBytes != null)
									{
										valueLength = valueBytes.Length;
									}
									else
									{
										valueLength = 0;
									}

									// A zero-length value removes the attribute, and its addedOids
									// record, so a later entry with the same OID starts a fresh
									// attribute. For example, list A:v1, A:(empty), A:v3 ends with
									// A=[v3].
									if (valueLength == 0)
									{
										Attributes.Remove(attrIndex);
										if (addedIndex >= 0)
										{
											addedOids.Delete(addedIndex);
										}
									}
									else if (addedIndex < 0)
									{
										Attributes.get_Values(attrIndex).Clear();
										Attributes.get_Values(attrIndex).Add(value);
										addedOids.Add(oid);
									}
									else
									{
										Attributes.get_Values(attrIndex).Add(value);
									}
								}

								index++;
							} while (index != last);
						}
					}
					finally
					{
						holder = addedOids;
						ValueUtilities.DisposeAndNull(ref holder);
						addedOids = (SBLists.TElByteArrayList)holder;
					}

					break;
				// Mode 3 appends a separate attribute entry for every list item, even when the OID
				// is already present. Duplicates are possible: target A=[old] plus list A:v1 gives
				// two A entries.
				case 3:
					last = UnsignedList.Count - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							oid = CommonHelpers.ParseOid(UnsignedList.GetRawAttribute(index).Tag);
							value = UnsignedList.GetRawAttribute(index).Content;
							attrIndex = Attributes.Count;
							Attributes.Count = (attrIndex + 1);
							Attributes[attrIndex] = oid;
							Attributes.get_Values(attrIndex).Add(value);
							index++;
						} while (index != last);
					}
					break;
			}
		}

		/// <summary>
		/// Raises Start with both checksums and the signed flag. The cancel flag starts false, so
		/// the operation stops only when a handler sets it; with no Events sink it always proceeds.
		/// </summary>
		protected internal bool ConfirmStart(int specifiedChecksum, int actualChecksum, bool isSigned)
		{
			bool[] cancel;
			bool proceed;
			if (Events == null)
			{
				proceed = true;
			}
			else
			{
				cancel = ValueUtilities.PackBool(false);
				Events.FireStart(specifiedChecksum, actualChecksum, isSigned, cancel);
				proceed = !ValueUtilities.UnpackBool(cancel);
			}

			return proceed;
		}

		/// <summary>
		/// Requires exactly one of InputPath or InputSource, or else a non-empty InputBytes buffer.
		/// A zero-length buffer counts as missing, just like a null one.
		/// </summary>
		protected internal void ValidateInput()
		{
			bool missing;
			if ((ValueUtilities.IsNullOrEmptyString(InputPath)) && (InputSource == null) && ((InputBytes != null ? InputBytes.Length : 0) == 0))
			{
				missing = true;
			}
			else
			{
				missing = false;
			}

			if (missing)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}

			if ((!ValueUtilities.IsNullOrEmptyString(InputPath)) && (InputSource != null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}

			// Existence is checked only for paths. A stream or buffer is checked only when the
			// manager reads it.
			if ((!ValueUtilities.IsNullOrEmptyString(InputPath)) && (!System.IO.File.Exists(InputPath)))
			{
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
			}
		}

		/// <summary>
		/// Setting neither output is allowed and sends the result to OutputBytes; only setting both
		/// is rejected.
		/// </summary>
		protected internal void ValidateOutput()
		{
			if ((!ValueUtilities.IsNullOrEmptyString(OutputPath2)) && (OutputTarget != null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
		}

		/// <summary>
		/// Checks that each signed attribute's tag can be parsed, before signing starts. A tag
		/// containing a dot, such as "1.2.3", is parsed as a dotted OID; one without a dot is
		/// decoded as binary. The first failure throws with the tag and its list index. Values are
		/// not checked.
		/// </summary>
		protected internal void ValidateSignedOids()
		{
			if (SignedList.Count == 0)
			{
				return;
			}

			int index;
			string oid;
			int last = SignedList.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					oid = SignedList.GetRawAttribute(index).Tag;
					try
					{
						if (ValueUtilities.IndexOfOrdinal(oid, new string('.', 1)) < 0)
						{
							ValueUtilities.DecodeBinary(oid);
						}
						else
						{
							SBStrUtils.__Global.StrToOID(oid);
						}
					}
					catch (Exception)
					{
						ValueUtilities.ThrowFormattedWithCode(1048580, "Invalid OID ({0}) specified in the signed attributes ({1})", new object[] { oid, index });
					}

					index++;
				} while (index != last);
			}
		}

		/// <summary>
		/// Same check for the unsigned list. SignInternal and ApplyAttributesToFile run it;
		/// TimestampSignedFile does not, since it never applies unsigned attributes.
		/// </summary>
		protected internal void ValidateUnsignedOids()
		{
			if (UnsignedList.Count == 0)
			{
				return;
			}

			int index;
			string oid;
			int last = UnsignedList.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					oid = UnsignedList.GetRawAttribute(index).Tag;
					try
					{
						if (ValueUtilities.IndexOfOrdinal(oid, new string('.', 1)) < 0)
						{
							ValueUtilities.DecodeBinary(oid);
						}
						else
						{
							SBStrUtils.__Global.StrToOID(oid);
						}
					}
					catch (Exception)
					{
						ValueUtilities.ThrowFormattedWithCode(1048580, "Invalid OID ({0}) specified in the unsigned attributes ({1})", new object[] { oid, index });
					}

					index++;
				} while (index != last);
			}
		}

		/// <summary>
		/// Timestamps one signature. The signature produces the request, a legacy or trusted
		/// exchange fetches the reply, and the reply is completed into the signature. Any failure
		/// cancels the pending timestamp before rethrowing, so the signature is not left
		/// half-timestamped.
		/// </summary>
		protected internal void Timestamp(SBAuthenticode.TTalveLixSignature Signature)
		{
			AuthenticodeSigner2 signer = this;
			byte[] request = Signature.StartTimestamp(CommonHelpers.GetAutheticodeTimestampType(signer.TimestampKind));
			try
			{
				// Only https servers get a certificate validator attached to the TLS session; the
				// TSP client also accepts other schemes.
				if (SBStrUtils.__Global.StringStartsWith(signer.TimestampServer, "https://", true))
				{
					signer.AttachCertValidator();
				}

				byte[] response;
				try
				{
					// The label is reset so that TlsLog afterwards reflects only this exchange.
					signer.TlsSession.ResetLabel();
					signer.TlsSession.ConnectionState.Initialize();
					if (signer.TimestampKind == 1)
					{
						response = signer.TimestampLegacy(request);
					}
					else
					{
						response = signer.TimestampTrusted(request);
					}
				}
				finally
				{
					// The validator's log is copied into ConfigLabel before DetachCertValidator
					// disposes the validator, whether or not the exchange succeeded.
					if (signer.FValidator != null)
					{
						signer.TlsSession.ConfigLabel = signer.FValidator.InternalLogger.Log.Text;
					}

					signer.DetachCertValidator();
				}

				Signature.CompleteTimestamp(response);
			}
			catch (Exception)
			{
				Signature.CancelTimestamp();
				throw;
			}
		}

		/// <summary>
		/// Timestamps the signature at Index according to TimestampConflictMode. Unstamped
		/// signatures are always stamped. Already stamped ones are replaced in mode 1, rejected in
		/// mode 2 and left as they are in any other mode, which is why a run over all signatures
		/// can finish without changing some of them.
		/// </summary>
		protected internal void TimestampAt(SBAuthenticode.TTalveLixManager Manager, int Index)
		{
			AuthenticodeSigner2 signer = this;
			SBAuthenticode.TTalveLixSignature signature = Manager[Index];
			if (signature.Timestamp == null)
			{
				signer.Timestamp(signature);
			}
			else if (signer.TimestampConflictMode == 1)
			{
				signature.RemoveTimestamp();
				signer.Timestamp(signature);
			}
			else if (signer.TimestampConflictMode == 2)
			{
				ValueUtilities.ThrowFormattedWithCode(28311581, "Signature {0} already timestamped", new object[] { Index });
			}
		}

		/// <summary>
		/// Legacy timestamp: posts the raw request bytes as application/octet-stream to
		/// TimestampServer with the session's TLS settings and returns the whole response body.
		/// </summary>
		protected internal byte[] TimestampLegacy(byte[] request)
		{
			AuthenticodeSigner2 signer = this;
			SBHTTPSClient.TElHTTPSClient client = new SBHTTPSClient.TElHTTPSClient();
			System.IO.MemoryStream output;
			byte[] result;
			object holder;
			try
			{
				SetupCookieCaching(client);
				signer.TlsSession.ApplyHTTPClientSettings(client);
				signer.TlsSession.SetupHTTPClientEvents(client);
				client.RequestParameters.ContentType = "application/octet-stream";
				signer.RaiseIntercept(0, "AuthenticodeSigner.BeforeLegacyTimestamp.HttpClient", client);
				if (signer.FValidator != null)
				{
					signer.RaiseIntercept(0, "AuthenticodeSigner.BeforeLegacyTimestamp.Validator", signer.FValidator);
				}

				output = new MemoryStream();
				try
				{
					client.OutputStream = output;
					// Any HTTP status other than 200 throws with the server's status code and
					// reason phrase, so only a successful response body is returned.
					if (client.Post(signer.TimestampServer, request) != 200)
					{
						ValueUtilities.ThrowFormattedWithCode(28311555, "Timestamping failed. Status: {0}. Reason: {1}", new object[] { client.ServerStatusCode, client.ServerReasonPhrase });
					}

					result = SBStreams.__Global.StreamReadAll(output);
				}
				finally
				{
					// The client's OutputStream is detached before the memory stream is disposed,
					// so the disposed stream is not left assigned to the client.
					client.OutputStream = null;
					holder = output;
					ValueUtilities.DisposeAndNull(ref holder);
					output = (System.IO.MemoryStream)holder;
				}
			}
			finally
			{
				holder = client;
				ValueUtilities.DisposeAndNull(ref holder);
				client = (SBHTTPSClient.TElHTTPSClient)holder;
			}

			return result;
		}

		/// <summary>
		/// Trusted (TSP) timestamp through FileTspClient. Only http, https and virtual URLs are
		/// accepted. The per-attempt, error and reply-supply handlers are wired to this signer, and
		/// a non-zero status throws with the status shown in hex.
		/// </summary>
		protected internal byte[] TimestampTrusted(byte[] request)
		{
			AuthenticodeSigner2 signer = this;
			FileTspClient client = null;
			int status;
			int failureInfo = 0;
			int serverResult = 0;
			if ((SBStrUtils.__Global.StringStartsWith(signer.TimestampServer, "http://", true)) || (SBStrUtils.__Global.StringStartsWith(signer.TimestampServer, "https://", true)) || (SBStrUtils.__Global.StringStartsWith(signer.TimestampServer, "virtual://", true)))
			{
				client = new FileTspClient();
			}
			else
			{
				// Other schemes throw here, before any client exists, so the finally block
				// disposes a null holder.
				ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
			}

			byte[] reply = default;
			try
			{
				// The TSP hash algorithm is empty by default and is passed next to
				// DigestAlgorithm; what an empty value does is left to Configure.
				client.Configure(signer.TimestampServer, signer.TspHashAlgorithm, signer.DigestAlgorithm, 0);
				client.BeforeAttempt += signer.HandleBeforeTimestamp;
				client.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampRequest);
				client.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTspError);
				if (signer.FValidator != null)
				{
					signer.RaiseIntercept(0, "AuthenticodeSigner.BeforeTrustedTimestamp.Validator", signer.FValidator);
				}

				// A status of 0 means success, and the reply is returned through the ref argument.
				status = client.Timestamp(request, ref serverResult, ref failureInfo, ref reply);
				if (status != 0)
				{
					ValueUtilities.ThrowFormattedWithCode(28311555, "Timestamping failed: 0x{0}", new object[] { ValueUtilities.ToHexString(status, 5) });
				}
			}
			finally
			{
				object holder = client;
				ValueUtilities.DisposeAndNull(ref holder);
				client = (FileTspClient)holder;
			}

			return reply;
		}

		/// <summary>
		/// Chooses the input in ValidateInput's precedence. A file is opened read-only with
		/// FileShare.Read, so other readers are allowed but writers are not while it is open.
		/// </summary>
		protected internal System.IO.Stream OpenInputStream()
		{
			System.IO.Stream stream;
			if (!ValueUtilities.IsNullOrEmptyString(InputPath))
			{
				stream = new System.IO.FileStream(InputPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			}
			else if (InputSource == null)
			{
				stream = StreamUtils.CreateMemoryStream(InputBytes);
			}
			else
			{
				stream = InputSource;
			}

			return stream;
		}

		/// <summary>
		/// Disposes only streams this class opened. A caller's InputSource is left open at whatever
		/// position the manager left it.
		/// </summary>
		protected internal void CloseInputStream(ref System.IO.Stream stream)
		{
			if ((stream != null) && (stream != InputSource))
			{
				object holder = stream;
				ValueUtilities.DisposeAndNull(ref holder);
				stream = (System.IO.Stream)holder;
			}
		}

		/// <summary>
		/// A path is opened with FileMode.Create, which truncates an existing file. While the input
		/// file is still open with read-only sharing, an OutputPath equal to InputPath cannot be
		/// opened for writing.
		/// </summary>
		protected internal System.IO.Stream OpenOutputStream()
		{
			System.IO.Stream stream;
			if (!ValueUtilities.IsNullOrEmptyString(OutputPath2))
			{
				stream = new System.IO.FileStream(OutputPath2, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
			}
			else if (OutputTarget == null)
			{
				stream = new System.IO.MemoryStream();
			}
			else
			{
				stream = OutputTarget;
			}

			return stream;
		}

		/// <summary>
		/// Mirrors CloseInputStream: the caller's OutputTarget is never disposed here, only flushed
		/// by whatever the manager wrote.
		/// </summary>
		protected internal void CloseOutputStream(ref System.IO.Stream stream)
		{
			if ((stream != null) && (stream != OutputTarget))
			{
				object holder = stream;
				ValueUtilities.DisposeAndNull(ref holder);
				stream = (System.IO.Stream)holder;
			}
		}

		/// <summary>
		/// Creates a validator, configures it from the session's stores and settings, and attaches
		/// it to the chain state. If any step throws, it detaches before rethrowing, so no partly
		/// attached validator stays in FValidator.
		/// </summary>
		protected internal void AttachCertValidator()
		{
			AuthenticodeSigner2 signer = this;
			try
			{
				signer.TlsSession.CopyAllStores();
				signer.FValidator = new SBCertValidator.TElX509CertificateValidator();
				signer.TlsSession.ApplyCertValidatorSettings(signer.FValidator);
				signer.TlsSession.ChainState.Attach(signer.FValidator);
			}
			catch (Exception)
			{
				signer.DetachCertValidator();
				throw;
			}
		}

		/// <summary>
		/// Undoes AttachCertValidator: detaches, disposes and nulls FValidator, then clears the
		/// session stores. Timestamp calls it after every exchange, InitializeState before
		/// replacing the session, and DisposeManaged before disposing the session.
		/// </summary>
		protected internal void DetachCertValidator()
		{
			TlsSession.ChainState.Detach(FValidator);
			object holder = FValidator;
			ValueUtilities.DisposeAndNull(ref holder);
			FValidator = (TElX509CertificateValidator)holder;
			TlsSession.ClearStores();
		}

		/// <summary>
		/// Reads a named setting. Session setting names are checked first, so a TLS setting with
		/// one of the names below would shadow it. The remaining names are matched
		/// case-insensitively, and unknown ones fall through to the base class.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;

			// Advanced properties

			if (TlsSession.IsKnownSetting(name))
			{
				result = TlsSession.GetSetting(name);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "BufferSize"))
			{
				result = GetConverter().FormatLong(BufferSize);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				result = GetConverter().FormatString(TempPath);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampResponse"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(TimestampResponse);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(TspHashAlgorithm);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(TspReqPolicy);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount"))
			{
				result = GetConverter().FormatLong(TspAttempts);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AttributeConflictResolution"))
			{
				result = GetConverter().FormatLong(AttributeConflictMode);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampConflictResolution"))
			{
				result = GetConverter().FormatLong(TimestampConflictMode);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UsePSS"))
			{
				result = GetConverter().FormatBool(UsePss);
			}
			else
			{
				result = base.GetConfig(name);
			}

			return result;
		}

		/// <summary>
		/// Writes a named setting with the same lookup order as GetConfig. Integers are parsed
		/// without the range checks the public setters apply. For example,
		/// "TimestampConflictResolution" accepts 7, which TimestampAt then treats like 0.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			// Advanced properties

			if (TlsSession.IsKnownSetting(name))
			{
				TlsSession.SetSetting(name, value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "BufferSize"))
			{
				BufferSize = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				TempPath = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampResponse"))
			{
				TimestampResponse = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm"))
			{
				TspHashAlgorithm = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy"))
			{
				TspReqPolicy = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount"))
			{
				TspAttempts = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AttributeConflictResolution"))
			{
				AttributeConflictMode = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampConflictResolution"))
			{
				TimestampConflictMode = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UsePSS"))
			{
				UsePss = GetConverter().ParseBoolValue(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}

		/// <summary>
		/// The base state is cleared first, and then InitializeState rebuilds the TLS session and
		/// signer defaults on top of it.
		/// </summary>
		protected internal override void ClearState()
		{
			AuthenticodeSigner2 signer = this;
			base.ClearState();
			signer.InitializeState();
		}

		// Creates an instance of the TTalveLixSigner class.
		public AuthenticodeSigner2(object owner, object context)
			: base(owner, context)
		{
			AuthenticodeSigner2 signer = this;
			// Only an owner that implements IChecksumEvents becomes the event sink; any other
			// owner gives a signer that raises no events.
			if (owner is IChecksumEvents)
			{
				signer.Events = (IChecksumEvents)owner;
			}

			// TlsSession starts null so that InitializeState's first call skips the
			// dispose-old-session branch.
			signer.TlsSession = null;
			signer.SigningCert = null;
			signer.CertStore = new CertificateList2();
			// The source starts equal to CertStore, so assigning CertificateStore its own list
			// right after construction does nothing.
			signer.CertStoreSource = signer.CertStore;
			signer.KeyInfo = new ExternalCryptoSettings();
			signer.SignedList = new RawAttributeList();
			signer.UnsignedList = new RawAttributeList();
			// Called after all owned lists exist, because InitializeState clears them.
			signer.InitializeState();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		// Destroys an instance of the TTalveLixSigner class.
		public override void DisposeManaged()
		{
			AuthenticodeSigner2 signer = this;
			// The validator is detached first, while TlsSession still exists, because detaching
			// reaches through the session; the session itself is disposed last among the owned
			// objects.
			signer.DetachCertValidator();
			object holder = signer.SignedList;
			ValueUtilities.DisposeAndNull(ref holder);
			signer.SignedList = (RawAttributeList)holder;
			holder = signer.UnsignedList;
			ValueUtilities.DisposeAndNull(ref holder);
			signer.UnsignedList = (RawAttributeList)holder;
			holder = signer.SigningCert;
			ValueUtilities.DisposeAndNull(ref holder);
			signer.SigningCert = (CertificateEntry)holder;
			holder = signer.CertStore;
			ValueUtilities.DisposeAndNull(ref holder);
			signer.CertStore = (CertificateList2)holder;
			holder = signer.KeyInfo;
			ValueUtilities.DisposeAndNull(ref holder);
			signer.KeyInfo = (ExternalCryptoSettings)holder;
			holder = signer.TlsSession;
			ValueUtilities.DisposeAndNull(ref holder);
			signer.TlsSession = (HttpsClientSettings)holder;
			base.DisposeManaged();
		}

		/// <summary>
		/// Registers and unregisters through the shared Factory2 instance, which is also this
		/// class's value converter.
		/// </summary>
		public static void RegisterDefault()
		{
			RegisterWith(AuthenticodeSigner2.Factory2.Instance27);
		}

		public static void UnregisterDefault()
		{
			UnregisterWith(AuthenticodeSigner2.Factory2.Instance27);
		}

		/// <summary>
		/// Use this method to add an arbitrary attribute to the signature being created.
		/// </summary>
		///
		/// <remarks>
		/// Use this method to add an arbitrary attribute to the signature being created.
		///
		/// </remarks>
		///
		/// <param name="oid">The OID of the attribute to add.</param>
		/// <param name="value">The value to assign to the attribute.</param>
		/// <param name="isSigned">Specify whether the attribute goes to the signed (true) or the unsigned (false) attribute list.</param>
		///
		/// <returns>The index of the attribute inside the chosen attribute list.</returns>
		///
		public int AddAttribute(string oid, byte[] value, bool isSigned)
		{
			Signature2 attribute = new Signature2();
			try
			{
				// The OID is not checked here. An unparsable tag is reported only when
				// ValidateSignedOids or ValidateUnsignedOids runs at the start of a later
				// operation.
				attribute.Tag = oid;
				attribute.Content = value;
				if (isSigned)
				{
					// Returns the new attribute's index in the chosen list. The attribute is
					// disposed only if creating or appending it throws.
					return SignedList.AppendReference(attribute);
				}
				return UnsignedList.AppendReference(attribute);
			}
			catch (Exception)
			{
				object holder = attribute;
				ValueUtilities.DisposeAndNull(ref holder);
				attribute = (Signature2)holder;
				throw;
			}
		}

		/// <summary>
		/// Raises a not-implemented error through ValueUtilities.ThrowNotImplemented; the default
		/// return value is reached only if that call returns.
		/// </summary>
		public string GetUnsupportedString(string name)
		{
			ValueUtilities.ThrowNotImplemented();
			string result = default;
			return result;
		}

		/// <summary>
		/// Use this method to sign the file.
		/// </summary>
		///
		/// <remarks>
		/// Use this method to sign the file. The input and output are specified beforehand in the properties.
		///
		/// </remarks>
		///
		public void SignFile()
		{
			// Passes false, so no OnRemoteSign handler is attached and RemoteSigningMode stays at
			// the manager's own setting.
			AuthenticodeSigner2 signer = this;
			signer.SignInternal(false);
		}

		public string GetUnsupportedValue()
		{
			ValueUtilities.ThrowNotImplemented();
			string result = default;
			return result;
		}

		public void SetUnsupported(string value)
		{
			ValueUtilities.ThrowNotImplemented();
		}

		/// <summary>
		/// Use this method to sign the file remotely.
		/// </summary>
		///
		/// <remarks>
		/// Use this method to sign the file remotely. Rather than the signature being calculated locally, the hash to be signed
		/// is passed to the external signing event handler, which is expected to return the signature.
		///
		/// </remarks>
		///
		public void SignFileRemote()
		{
			AuthenticodeSigner2 signer = this;
			signer.SignInternal(true);
		}

		/// <summary>
		/// Use this method to timestamp the file.
		/// </summary>
		///
		/// <remarks>
		/// Use this method to timestamp the file. The input and output are specified beforehand in the properties.
		///
		/// </remarks>
		///
		public void TimestampSignedFile()
		{
			// Adds timestamps to signatures already in the file without re-signing. A server URL
			// and a signed file are required. The selected signature, or all of them, go through
			// TimestampAt, and the file is saved like SignInternal's output.
			AuthenticodeSigner2 signer = this;
			SBAuthenticode.TTalveLixManager manager;
			System.IO.Stream input = null;
			System.IO.Stream output = null;
			bool opened = false;
			// Checked before validation or opening anything, because every path here needs a
			// server.
			if (ValueUtilities.IsNullOrEmptyString(signer.TimestampServer))
			{
				ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
			}

			signer.ValidateInput();
			signer.ValidateOutput();
			input = signer.OpenInputStream();
			try
			{
				manager = new SBAuthenticode.TTalveLixManager();
				try
				{
					manager.BufferSize = signer.BufferSize;
					int index;
					try
					{
						opened = manager.Open(input);
					}
					catch (Exception openError)
					{
						StreamUtils.RethrowIfError(openError);
					}

					signer.RaiseIntercept(0, "AuthenticodeSigner.AfterOpen.Manager", manager);
					// Unlike SignInternal, an unsigned file is an error here rather than something
					// passed on to ConfirmStart.
					if (!opened)
					{
						ValueUtilities.ThrowWithCode(28311580, "The file is not signed");
					}

					// With SignatureCount 2, index 2 is rejected here, while -1, or any other
					// negative value such as -5, falls through to the loop that stamps both
					// signatures.
					if (signer.SelectedSignature >= manager.SignatureCount)
					{
						ValueUtilities.ThrowWithCode(1048578, "Signature index is out of bounds");
					}

					if (!signer.ConfirmStart((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, opened))
					{
						return;
					}

					try
					{
						if (signer.SelectedSignature >= 0)
						{
							signer.TimestampAt(manager, signer.SelectedSignature);
						}
						else
						{
							int last = manager.SignatureCount - 1;
							index = 0;
							if (index <= last)
							{
								last++;
								do
								{
									signer.TimestampAt(manager, index);
									index++;
								} while (index != last);
							}
						}
					}
					catch (Exception timestampError)
					{
						StreamUtils.RethrowIfError(timestampError);
					}

					output = signer.OpenOutputStream();
					try
					{
						signer.RaiseIntercept(0, "AuthenticodeSigner.BeforeSave.Manager", manager);
						try
						{
							manager.Save(output);
						}
						catch (Exception saveError)
						{
							StreamUtils.RethrowIfError(saveError);
						}

						// Same OutputBytes capture as SignInternal, for the memory stream that
						// replaces an unset output.
						if (ValueUtilities.IsNullOrEmptyString(signer.OutputPath2) && (signer.OutputTarget == null))
						{
							signer.OutputBytes = StreamUtils.ReadAllBytes(output);
						}
					}
					finally
					{
						signer.CloseOutputStream(ref output);
					}
				}
				finally
				{
					object holder = manager;
					ValueUtilities.DisposeAndNull(ref holder);
					manager = (SBAuthenticode.TTalveLixManager)holder;
				}
			}
			finally
			{
				signer.CloseInputStream(ref input);
			}
		}

		/// <summary>
		/// Use this method to update the ubribemexated attributes in a file.
		/// </summary>
		///
		/// <remarks>
		/// Use this method to update the ubribemexated attributes in a file. The input and output are specified beforehand in
		/// the properties.
		///
		/// </remarks>
		///
		public void ApplyAttributesToFile()
		{
			// Rewrites the unsigned attributes of existing signatures with UnsignedList, following
			// AttributeConflictMode, and saves the file. Signed attributes and timestamps are not
			// touched by this method.
			AuthenticodeSigner2 signer = this;
			SBAuthenticode.TTalveLixManager manager;
			SBAuthenticode.TTalveLixSignature signature;
			System.IO.Stream input = null;
			System.IO.Stream output = null;
			bool opened = false;
			signer.ValidateInput();
			signer.ValidateOutput();
			// Only unsigned tags are validated, because SignedList is not used by this operation.
			signer.ValidateUnsignedOids();
			input = signer.OpenInputStream();
			try
			{
				manager = new SBAuthenticode.TTalveLixManager();
				try
				{
					// HandleRemoteSign is attached, but unlike SignInternal, RemoteSigningMode is
					// not set.
					manager.OnRemoteSign += new SBAuthenticode.TSBAuthenticodeRemoteSignEvent(HandleRemoteSign);
					manager.BufferSize = signer.BufferSize;
					int index;
					try
					{
						opened = manager.Open(input);
					}
					catch (Exception openError)
					{
						StreamUtils.RethrowIfError(openError);
					}

					signer.RaiseIntercept(0, "AuthenticodeSigner.AfterOpen.Manager", manager);
					if (!opened)
					{
						ValueUtilities.ThrowWithCode(28311580, "The file is not signed");
					}

					if (signer.SelectedSignature >= manager.SignatureCount)
					{
						ValueUtilities.ThrowWithCode(1048578, "Signature index is out of bounds");
					}

					if (!signer.ConfirmStart((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, opened))
					{
						return;
					}

					// A real signature index (not -1) is passed, so the conflict-mode merge
					// applies instead of the copy-all path used for new signatures.
					if (signer.SelectedSignature >= 0)
					{
						signature = manager[signer.SelectedSignature];
						signer.ApplyUnsignedAttributes(signer.SelectedSignature, signature.UnsignedAttributes);
					}
					else
					{
						int last = manager.SignatureCount - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								signature = manager[index];
								signer.ApplyUnsignedAttributes(index, signature.UnsignedAttributes);
								index++;
							} while (index != last);
						}
					}

					output = signer.OpenOutputStream();
					try
					{
						signer.RaiseIntercept(0, "AuthenticodeSigner.BeforeSave.Manager", manager);
						try
						{
							manager.Save(output);
						}
						catch (Exception saveError)
						{
							StreamUtils.RethrowIfError(saveError);
						}

						if (ValueUtilities.IsNullOrEmptyString(signer.OutputPath2) && (signer.OutputTarget == null))
						{
							signer.OutputBytes = StreamUtils.ReadAllBytes(output);
						}
					}
					finally
					{
						signer.CloseOutputStream(ref output);
					}
				}
				finally
				{
					object holder = manager;
					ValueUtilities.DisposeAndNull(ref holder);
					manager = (SBAuthenticode.TTalveLixManager)holder;
				}
			}
			finally
			{
				signer.CloseInputStream(ref input);
			}
		}

		/// <summary>
		/// The getters and setters below either read or write a field directly or pass through to a
		/// TlsSession member. Which member each one touches is given by its code, not by its own
		/// name.
		/// </summary>
		public CertificateList2 GetCertificates()
		{
			CertificateList2 result = TlsSession.BlockedCertificates;
			return result;
		}

		/// <summary>
		/// SigningDate is formatted by ValueUtilities.FormatDateTime; SetSigningTime parses text
		/// back with ParseDateTime.
		/// </summary>
		public string GetSigningTime()
		{
			string result = ValueUtilities.FormatDateTime(SigningDate);
			return result;
		}

		public string GetDigestAlgorithm()
		{
			string result = DigestAlgorithm;
			return result;
		}

		public byte[] GetInputBytes()
		{
			byte[] result = InputBytes;
			return result;
		}

		public string GetInputPath()
		{
			string result = InputPath;
			return result;
		}

		public System.IO.Stream GetInputSource()
		{
			System.IO.Stream result = InputSource;
			return result;
		}

		public CertificateList2 GetTrustedCertificates()
		{
			CertificateList2 result = TlsSession.KnownCertificates;
			return result;
		}

		public CrlList GetTimestampCredentials()
		{
			CrlList result = TlsSession.KnownCRLs;
			return result;
		}

		public OcspResponseList GetTlsSettings()
		{
			OcspResponseList result = TlsSession.KnownOCSPs;
			return result;
		}

		public byte[] GetOutputBytes()
		{
			byte[] result = OutputBytes;
			return result;
		}

		public string GetOutputPath()
		{
			string result = OutputPath2;
			return result;
		}

		public System.IO.Stream GetOutputTarget()
		{
			System.IO.Stream result = OutputTarget;
			return result;
		}

		public bool GetRemoveExisting()
		{
			bool result = RemoveExisting2;
			return result;
		}

		public string GetDescription()
		{
			string result = Description;
			return result;
		}

		public int GetSelectedSignature()
		{
			int result = SelectedSignature;
			return result;
		}

		public string GetInfoUrl()
		{
			string result = InfoUrl;
			return result;
		}

		public RawAttributeList GetSignedList()
		{
			RawAttributeList result = SignedList;
			return result;
		}

		public CertificateEntry GetSigningCert()
		{
			CertificateEntry result = SigningCert;
			return result;
		}

		public CertificateList2 GetCertStore()
		{
			CertificateList2 result = CertStore;
			return result;
		}

		public int GetStatementKind()
		{
			int result = StatementKind;
			return result;
		}

		public string GetTimestampServer()
		{
			string result = TimestampServer;
			return result;
		}

		public int GetTimestampKind()
		{
			int result = TimestampKind;
			return result;
		}

		public CertificateList2 GetClientCertificates()
		{
			CertificateList2 result = TlsSession.TrustedCertificates;
			return result;
		}

		public RawAttributeList GetUnsignedList()
		{
			RawAttributeList result = UnsignedList;
			return result;
		}

		public ProxyOptions GetTlsOptions()
		{
			ProxyOptions result = TlsSession.ValidationCacheState;
			return result;
		}

		public SocketSettingsStore GetTlsSessionInfo()
		{
			SocketSettingsStore result = TlsSession.RevocationCacheState;
			return result;
		}

		public TlsSettingsData GetValidatorInfo()
		{
			TlsSettingsData result = TlsSession.NetworkSettingsState;
			return result;
		}

		public CertificateList2 GetTlsChainCertificates()
		{
			CertificateList2 result = TlsSession.ActiveCertStore;
			return result;
		}

		public CertificateList2 GetTlsTrustedList()
		{
			CertificateList2 result = TlsSession.ChainCertStore;
			return result;
		}

		public bool GetIgnoreChainErrors()
		{
			bool result = TlsSession.RequireFullChain;
			return result;
		}

		public bool GetLogEnabled()
		{
			bool result = TlsSession.PartialChainAllowed;
			return result;
		}

		public int GetAttemptLimit()
		{
			int result = TlsSession.ValidationMode;
			return result;
		}

		public string GetTlsLog()
		{
			string result = TlsSession.ConfigLabel;
			return result;
		}

		public ExternalCryptoSettings GetKeySource()
		{
			ExternalCryptoSettings result = KeyInfo;
			return result;
		}

		public string GetUserData2()
		{
			string result = UserTag;
			return result;
		}

		public void SetCertificates(CertificateList2 value)
		{
			TlsSession.BlockedCertificates = value;
		}

		// The time value to use when signing the file.
		public void SetSigningTime(string value)
		{
			// The parse result replaces SigningDate directly, and AddSignature in the next
			// SignInternal call uses it.
			SigningDate = ValueUtilities.ParseDateTime(value);
		}

		// The hash algorithm to use when signing the file.
		public void SetDigestAlgorithm(string value)
		{
			// An empty name restores "SHA256". Any other name must resolve to a hash id other than
			// 32767, which the code treats as unsupported, and must also map to a known
			// Authenticode digest; otherwise it throws and keeps the previous value.
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				DigestAlgorithm = "SHA256";
			}
			else
			{
				int algorithmId = CryptoHelpers.GetHashAlgorithmId(value);
				if (algorithmId == 32767)
				{
					ValueUtilities.ThrowWithCode(1048580, "Unsupported hash algorithm");
				}

				if (SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(algorithmId) == SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdUnknown)
				{
					ValueUtilities.ThrowWithCode(1048580, "Unsupported hash algorithm");
				}

				DigestAlgorithm = value;
			}
		}

		// The buffer holding the input to sign.
		public void SetInputBytes(byte[] value)
		{
			InputBytes = ValueUtilities.CloneBytes(value);
		}

		// The input file to sign.
		public void SetInputPath(string value)
		{
			InputPath = value;
		}

		// The input stream to sign.
		public void SetInputSource(System.IO.Stream value)
		{
			InputSource = value;
		}

		public void SetTrustedCertificates(CertificateList2 value)
		{
			TlsSession.KnownCertificates = value;
		}

		public void SetTimestampCredentials(CrlList value)
		{
			TlsSession.KnownCRLs = value;
		}

		public void SetTlsSettings(OcspResponseList value)
		{
			TlsSession.KnownOCSPs = value;
		}

		// The output file into which the signed data is saved.
		public void SetOutputPath(string value)
		{
			OutputPath2 = value;
		}

		// The output stream into which the signed data is saved.
		public void SetOutputTarget(System.IO.Stream value)
		{
			OutputTarget = value;
		}

		// Set to True if any existing signature should be removed from the file being signed.
		public void SetRemoveExisting(bool value)
		{
			RemoveExisting2 = value;
		}

		// An extra string title to add to the signature.
		public void SetDescription(string value)
		{
			Description = value;
		}

		// The index of the signature to either update or timestamp. A value of -1 means all signatures, whereas non-negative
		// values are concerned with particular signatures.
		public void SetSelectedSignature(int value)
		{
			SelectedSignature = value;
		}

		// An extra string URL to add to the signature.
		public void SetInfoUrl(string value)
		{
			InfoUrl = value;
		}

		/// <summary>
		/// Assigning the entry already held does nothing. Otherwise the held copy is disposed, and
		/// a non-null value has its native certificate cloned into a new entry, so the signer
		/// disposes only its own copy.
		/// </summary>
		public void SetSigningCert(CertificateEntry value)
		{
			if (SigningCert == value)
			{
				return;
			}

			object holder = SigningCert;
			ValueUtilities.DisposeAndNull(ref holder);
			SigningCert = (CertificateEntry)holder;
			if (StreamUtils.IsNotNull(value))
			{
				SigningCert = new CertificateEntry();
				value.NativeCertificate.Clone(SigningCert.NativeCertificate, true);
			}
		}

		/// <summary>
		/// A non-null list has its contents copied into the signer's own CertStore, which keeps the
		/// same object. Null clears CertStore and records null as the source, so the next non-null
		/// assignment copies again.
		/// </summary>
		public void SetCertStore(CertificateList2 value)
		{
			if (value != CertStoreSource)
			{
				if (StreamUtils.IsNotNull(value))
				{
					CertStore.CopyFrom((ObjectCollection)value);
					CertStoreSource = CertStore;
				}
				else
				{
					CertStore.Clear();
					CertStoreSource = null;
				}
			}
		}

		public void SetStatementKind(int value)
		{
			// Only statement types 1 and 2 are accepted; anything else throws and keeps the
			// previous value.
			if ((value != 1) && (value != 2))
			{
				ValueUtilities.ThrowWithCode(1048580, "Cannot sign the binary with this statement type");
			}

			StatementKind = value;
		}

		public void SetTimestampServer(string value)
		{
			TimestampServer = value;
		}

		public void SetTimestampKind(int value)
		{
			// Only 1 (legacy) and 2 (trusted) are accepted, matching the branch in Timestamp.
			if ((value != 1) && (value != 2))
			{
				ValueUtilities.ThrowWithCode(1048580, "Cannot timestamp the binary with this timestamp type");
			}

			TimestampKind = value;
		}

		public void SetClientCertificates(CertificateList2 value)
		{
			TlsSession.TrustedCertificates = value;
		}

		public void SetIgnoreChainErrors(bool value)
		{
			TlsSession.RequireFullChain = value;
		}

		public void SetLogEnabled(bool value)
		{
			TlsSession.PartialChainAllowed = value;
		}

		public void SetAttemptLimit(int value)
		{
			TlsSession.ValidationMode = value;
		}

		public void SetTlsChainCertificates(CertificateList2 value)
		{
			TlsSession.ActiveCertStore = value;
		}

		public void SetUserData(string value)
		{
			UserTag = value;
		}

		/// <summary>
		/// Properties from here on are thin wrappers over the Get/Set methods above, so any
		/// validation or copying happens in those methods.
		/// </summary>
		public CertificateList2 Certificates
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetCertificates();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetCertificates(value);
			}
		}

		// The time value to use when signing the file.
		public string SigningTime
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetSigningTime();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetSigningTime(value);
			}
		}

		// The hash algorithm to use when signing the file.
		public string DigestAlgorithm2
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetDigestAlgorithm();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetDigestAlgorithm(value);
			}
		}

		// The buffer holding the input to sign.
		public byte[] InputBytes2
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetInputBytes();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetInputBytes(value);
			}
		}

		// The input file to sign.
		public string InputPath2
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetInputPath();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetInputPath(value);
			}
		}

		// The input stream to sign.
		public System.IO.Stream InputSource2
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetInputSource();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetInputSource(value);
			}
		}

		public CertificateList2 TrustedCertificates
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTrustedCertificates();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetTrustedCertificates(value);
			}
		}

		public CrlList TimestampCredentials
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTimestampCredentials();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetTimestampCredentials(value);
			}
		}

		public OcspResponseList TlsSettings
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTlsSettings();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetTlsSettings(value);
			}
		}

		// The buffer where output will be placed. This is only used if neither an output file nor an output stream is set.
		public byte[] OutputBytes2
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetOutputBytes();
			}
		}

		// The output file into which the signed data is saved.
		public string OutputPath
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetOutputPath();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetOutputPath(value);
			}
		}

		// The output stream into which the signed data is saved.
		public System.IO.Stream OutputTarget2
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetOutputTarget();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetOutputTarget(value);
			}
		}

		public ProxyOptions TlsOptions
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTlsOptions();
			}
		}

		// Set to True if any existing signature should be removed from the file being signed.
		public bool RemoveExisting
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetRemoveExisting();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetRemoveExisting(value);
			}
		}

		// An extra string title to add to the signature.
		public string ProgramName
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetDescription();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetDescription(value);
			}
		}

		// The index of the signature to either update or timestamp. A value of -1 means all signatures, whereas non-negative
		// values are concerned with particular signatures.
		public int SignatureIndex
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetSelectedSignature();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetSelectedSignature(value);
			}
		}

		// An extra string URL to add to the signature.
		public string ProgramUrl
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetInfoUrl();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetInfoUrl(value);
			}
		}

		/// <summary>
		/// Read-only. Callers add entries either through this list or through AddAttribute, and
		/// both reach the same SignedList.
		/// </summary>
		public RawAttributeList SignedAttributes
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetSignedList();
			}
		}

		public CertificateEntry SigningCertificate
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetSigningCert();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetSigningCert(value);
			}
		}

		public CertificateList2 CertificateStore
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetCertStore();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetCertStore(value);
			}
		}

		public SocketSettingsStore TlsSessionInfo
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTlsSessionInfo();
			}
		}

		// The type of statement to add to the signature.
		public int StatementType
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetStatementKind();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetStatementKind(value);
			}
		}

		// The timestamping server to use when signing a file. By default, this string is empty, which means that timestamping will
		// not be used when the file is signed.
		public string TimestampUrl
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTimestampServer();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetTimestampServer(value);
			}
		}

		// The type of timestamp to create while signing a file.
		public int TimestampType
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTimestampKind();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetTimestampKind(value);
			}
		}

		public TlsSettingsData ValidatorInfo
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetValidatorInfo();
			}
		}

		public CertificateList2 TlsChainCertificates
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTlsChainCertificates();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetTlsChainCertificates(value);
			}
		}

		public CertificateList2 TlsTrustedList
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTlsTrustedList();
			}
		}

		public CertificateList2 ClientCertificates
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetClientCertificates();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetClientCertificates(value);
			}
		}

		/// <summary>
		/// Read-only view of UnsignedList, which SignInternal copies wholesale and
		/// ApplyAttributesToFile merges according to AttributeConflictMode.
		/// </summary>
		public RawAttributeList UnsignedAttributes
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetUnsignedList();
			}
		}

		public bool IgnoreChainErrors
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetIgnoreChainErrors();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetIgnoreChainErrors(value);
			}
		}

		public bool LogEnabled
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetLogEnabled();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetLogEnabled(value);
			}
		}

		public int AttemptLimit
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetAttemptLimit();
			}

			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetAttemptLimit(value);
			}
		}

		public string TlsLog
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetTlsLog();
			}
		}

		/// <summary>
		/// Read-only. External-signing settings are changed on the returned object itself, and
		/// SignHash reads its Version on each call.
		/// </summary>
		public ExternalCryptoSettings KeySource
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetKeySource();
			}
		}

		public string UserData2
		{
			get
			{
				AuthenticodeSigner2 signer = this;
				return signer.GetUserData2();
			}
			set
			{
				AuthenticodeSigner2 signer = this;
				signer.SetUserData(value);
			}
		}

		/// <summary>
		/// The shared Factory2 instance serves as the value converter that GetConfig and SetConfig
		/// use for most formatting and parsing.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return AuthenticodeSigner2.Factory2.Instance27;
		}

		/// <summary>
		/// Calls Open2 on the shared ProviderFactory instance; UnregisterWith calls Close2 on it in
		/// the same way.
		/// </summary>
		public static void RegisterWith(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterWith(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Factory for this signer: one static instance, which is also its value converter, builds
		/// signers for a given owner and context.
		/// </summary>
		public class Factory2 : ProviderSettings.ProviderFactory
		{
			public static readonly AuthenticodeSigner2.Factory2 Instance27;
			/// <summary>
			/// The static constructor creates the single Instance27 before any member of Factory2
			/// is first used, so RegisterDefault and GetConverter always see the same object.
			/// </summary>
			static Factory2()
			{
				Instance27 = new AuthenticodeSigner2.Factory2();
			}

			protected internal Factory2()
			{
			}

			public override Type GetComponentType()
			{
				return typeof(AuthenticodeSigner2);
			}

			/// <summary>
			/// Passes owner and context straight to the constructor, so an owner that implements
			/// IChecksumEvents becomes the event sink.
			/// </summary>
			public override object CreateComponent(object owner, object context)
			{
				return new AuthenticodeSigner2(owner, context);
			}

			public override void Open2()
			{
				AuthenticodeSigner2.RegisterWith(this);
			}

			public override void Close2()
			{
				AuthenticodeSigner2.UnregisterWith(this);
			}
		}
	}
}
