/*
 * Creates, timestamps and upgrades JAdES signatures by driving the native SBJAdES signature
 * processor. Sign, SignExternal and SignAsyncBegin all run through SignCore. SignCore loads the
 * document and builds library settings from the pending signature object with
 * CreateSignatureSettings. It then signs or countersigns and adds timestamps and validation data
 * according to the signature's level. Timestamp and Upgrade reopen an existing signature by label
 * and reuse AddTimestamp and the AddValidationData helpers, which set the shared isDirty flag that
 * those callers hand to EndOperation. External signing goes through the processor's OnRemoteSign
 * event into ComputeRemoteSignature, and async signing saves a state string on begin and completes
 * it from the reply in SignAsyncEnd.
 */
using System;

#pragma warning disable 1591
#pragma warning disable 0067
#pragma warning disable 0162

namespace Core
{

	/// <summary>
	/// Signer component: adds signer-only options on top of the shared JAdES component state.
	/// InitializeDefaults resets these options both on construction and from ClearState.
	/// </summary>
	[TypeInfo("JAdESSigner", 13057, "")]
	public class JadesSigner : JadesSignatureComponent
	{

		/// <summary>
		/// These five signing-certificate and chain flags are copied one to one into the library
		/// settings by CreateSignatureSettings for each signing. The certificate value and chain
		/// values are included by default.
		/// </summary>
		internal bool SigningCertIncludeValue;

		internal bool SigningCertIncludeThumbprint;

		internal bool SigningCertIncludeIssuerSerial;

		internal bool SigningChainIncludeValues;

		internal bool SigningChainIncludeThumbprints;

		/// <summary>
		/// When set, SignCore attaches a signed-data timestamp, except for signatures at level 1.
		/// </summary>
		internal bool AddSignedDataTimestamp;

		/// <summary>
		/// Checked only after the library call returns a code; exceptions from the library still
		/// fail the timestamp regardless of this flag.
		/// </summary>
		internal bool IgnoreTimestampFailure;

		/// <summary>
		/// When set, the AddValidationData helpers push the component's known certificates, CRLs
		/// and OCSP responses directly instead of letting the library collect data. They then treat
		/// the outcome as valid.
		/// </summary>
		internal bool IncludeKnownRevocationInfo;

		/// <summary>
		/// Detail option sets passed to the library calls that have no known-data override.
		/// GetConfig and SetConfig convert them to and from text through different JAdESConversions
		/// formatters.
		/// </summary>
		internal short ValidationDataRefsDetails;

		internal short ValidationDataValuesDetails;

		internal short TimestampValidationDataDetails;

		internal short AnyValidationDataDetails;

		/// <summary>
		/// Empty means AddValidationDataRefs uses the signature's own digest algorithm instead.
		/// </summary>
		internal string ValidationDataRefsHashAlgorithm;

		/// <summary>
		/// Restores every signer option to its default and hooks the remote-sign callback. It runs
		/// from the constructor and from ClearState.
		/// </summary>
		internal void InitializeDefaults()
		{
			// The processor raises OnRemoteSign during external signing. The callback hands the
			// hash to ComputeRemoteSignature and returns the signed bytes through the ref
			// parameter.
			FSignatureProcessor.OnRemoteSign += new SBJAdES.TSBJAdESRemoteSignEvent(tsbJAdESRemoteSignEventCallback);
			SigningCertIncludeValue = true;
			SigningCertIncludeThumbprint = false;
			SigningCertIncludeIssuerSerial = false;
			SigningChainIncludeValues = true;
			SigningChainIncludeThumbprints = false;
			AddSignedDataTimestamp = false;
			IgnoreTimestampFailure = false;
			IncludeKnownRevocationInfo = false;
			// Defaults are 63 for the refs and values detail sets and 7 for the timestamp and
			// any-data sets.
			ValidationDataRefsDetails = 63;
			ValidationDataValuesDetails = 63;
			TimestampValidationDataDetails = 7;
			AnyValidationDataDetails = 7;
			ValidationDataRefsHashAlgorithm = ValueUtilities.Empty();
		}

		/// <summary>
		/// Packs this signer and the processor's current settings into a RemoteSignContext, so the
		/// static ComputeRemoteSignature can read both the digest algorithm and the remote-signing
		/// parameters.
		/// </summary>
		internal void tsbJAdESRemoteSignEventCallback(Object Sender, SBJAdES.TElJAdESSignatureSettings Settings, SBX509.TElX509Certificate SigningCert, byte[] Hash, ref byte[] SignedHash)
		{
			RemoteSignContext context;
			context.Signer = this;
			context.Settings = Settings;
			SignedHash = ComputeRemoteSignature(ref context, Hash);
		}

		/// <summary>
		/// Adds one timestamp of the given type to a native signature and sets isDirty once it is
		/// accepted. ASignature is not used here.
		/// </summary>
		internal void AddTimestamp(SBJAdES.TElJAdESSignatureInfo ASigInfo, JAdESSignatureCore ASignature, int TimestampType)
		{
			JadesSigner signer = this;

            // Only four types are accepted, matching the branches below: 12 signature timestamp,
            // 13 refs-only, 14 signature-and-refs, and 7 archive. Any other value fails before a
            // TSP client is created.
            if (TimestampType != 12 && TimestampType != 13 && TimestampType != 14 && TimestampType != 7)
			{
				ValueUtilities.ThrowWithCode((int)1048578, "Invalid timestamp type");
			}

			// The client is created with TimestampHashOid, and the outer finally disposes it
			// whether timestamping succeeded or failed.
			SBTSPClient.TElCustomTSPClient tspClient = signer.CreateTSPClient(TimestampHashOid);
			try
			{
				int result = 0;
				try
				{
					bool ignoreFailure = FSignatureProcessor.IgnoreTimestampFailure;
					// The processor's IgnoreTimestampFailure is forced on only for this call and
					// restored in the finally block. Failure is judged by the returned code at the
					// check below, together with the component's own setting.
					FSignatureProcessor.IgnoreTimestampFailure = true;
					try
					{
						if (TimestampType == 12)
						{
							result = ASigInfo.AddSignatureTimestamp(tspClient);
						}
						else if (TimestampType == 13)
						{
							result = ASigInfo.AddRefsOnlyTimestamp(tspClient);
						}
						else if (TimestampType == 14)
						{
							result = ASigInfo.AddSigAndRefsTimestamp(tspClient);
						}
						else
						{
							result = ASigInfo.AddArchiveTimestamp(tspClient);
						}
					}
					finally
					{
						FSignatureProcessor.IgnoreTimestampFailure = ignoreFailure;
					}
				}
				catch (Exception ex)
				{
					// An exception thrown by the library call is rewrapped with a timestamping
					// message. This happens even when IgnoreTimestampFailure is set, since that
					// flag only covers returned codes.
					StreamUtils.ThrowWithMessage(ex, "Timestamping failed");
				}
				// Unless IgnoreTimestampFailure is set, a non-zero result is raised as an error with
				// the code in hex, so a partly failed timestamp is never marked as a change.
				if (result != 0 && !IgnoreTimestampFailure)
				{
					ValueUtilities.ThrowFormattedWithCode((int)28311555, "Timestamping failed: 0x{0}", new Object[] { ValueUtilities.ToHexString(result, 5) });
				}
				// isDirty is set only after a successful or ignored timestamp. Timestamp and Upgrade
				// pass it to EndOperation to decide whether the changed document is kept.
				isDirty = true;
			}
			finally
			{
				// DisposeAndNull takes a ref object, so the typed reference is copied into an
				// object local, disposed and nulled, then cast back. The same pattern is used for
				// every disposable in this class.
				Object client = tspClient;
				ValueUtilities.DisposeAndNull(ref client);
				tspClient = (SBTSPClient.TElCustomTSPClient)(client);
			}
		}

		/// <summary>
		/// Adds validation data references to a signature. The chain validity result and reason
		/// code are written to ASignature before the outcome is checked, so they are available even
		/// when the method throws.
		/// </summary>
		internal void AddValidationDataRefs(SBJAdES.TElJAdESSignatureInfo ASigInfo, JAdESSignatureCore ASignature)
		{
			try
			{
				int hashAlgorithm;
				// The hash algorithm id is computed for both branches but only consumed by the
				// library's AddValidationDataRefs in the else branch.
				if (ValueUtilities.IsNullOrEmptyString(ValidationDataRefsHashAlgorithm))
				{
					hashAlgorithm = CryptoHelpers.GetHashAlgorithmId(ASignature.DigestAlgorithm);
				}
				else
				{
					hashAlgorithm = CryptoHelpers.GetHashAlgorithmId(ValidationDataRefsHashAlgorithm);
				}

				SBJAdES.TSBJAdESValidity validity;
				// The known stores must already hold native copies. Upgrade calls
				// CopyStoragesToNative before this path and ClearNativeStorages after it.
				if (IncludeKnownRevocationInfo)
				{
					ASigInfo.AddCertificateIds((SBCustomCertStorage.TElCustomCertStorage)FNativeKnownCertificates);
					ASigInfo.AddRevocationRefs((SBCRLStorage.TElCustomCRLStorage)FNativeKnownCRLs, FNativeKnownOCSPs);
					validity = SBJAdES.TSBJAdESValidity.jasvValid;
				}
				else
				{
					validity = ASigInfo.AddValidationDataRefs((SBX509.TElX509Certificate)null, ValidationDataRefsDetails, hashAlgorithm);
				}
				// Records what the library last saw for the certificate chain. In the known-data
				// branch this comes from whatever validation the library last ran.
				ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(ASigInfo.LastCertificateValidity);
				ASignature.ReasonCode = CryptoHelpers.PassThroughInt(ASigInfo.LastCertificateValidityReason);
				// A non-valid outcome fails the operation unless IgnoreChainValidationErrors is
				// set. In that case isDirty is still set and the data is kept.
				if (validity != SBJAdES.TSBJAdESValidity.jasvValid && !IgnoreChainValidationErrors)
					ValueUtilities.ThrowError("Operation failed");
				isDirty = true;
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

		/// <summary>
		/// Same flow as AddValidationDataRefs, but embeds the certificate and revocation values
		/// themselves and uses ValidationDataValuesDetails. SignCore uses it for levels 4 and 5,
		/// and UpgradeSignature uses it from level 3 upward.
		/// </summary>
		internal void AddValidationDataValues(SBJAdES.TElJAdESSignatureInfo ASigInfo, JAdESSignatureCore ASignature)
		{
			try
			{
				SBJAdES.TSBJAdESValidity validity;
				if (IncludeKnownRevocationInfo)
				{
					ASigInfo.AddCertificateValues(FNativeKnownCertificates);
					ASigInfo.AddRevocationValues(FNativeKnownCRLs, FNativeKnownOCSPs);
					validity = SBJAdES.TSBJAdESValidity.jasvValid;
				}
				else
				{
					validity = ASigInfo.AddValidationDataValues((SBX509.TElX509Certificate)null, ValidationDataValuesDetails);
				}
				ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(ASigInfo.LastCertificateValidity);
				ASignature.ReasonCode = CryptoHelpers.PassThroughInt(ASigInfo.LastCertificateValidityReason);
				if (validity != SBJAdES.TSBJAdESValidity.jasvValid && !IgnoreChainValidationErrors)
					ValueUtilities.ThrowError("Operation failed");
				isDirty = true;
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

		/// <summary>
		/// Adds validation data for the timestamps already on the signature. It follows the same
		/// known-data or library-collected split and the same validity check as the other helpers,
		/// using TimestampValidationDataDetails.
		/// </summary>
		internal void AddTimestampValidationData(SBJAdES.TElJAdESSignatureInfo ASigInfo, JAdESSignatureCore ASignature)
		{
			try
			{
				SBJAdES.TSBJAdESValidity validity;
				if (IncludeKnownRevocationInfo)
				{
					ASigInfo.AddTimestampValidationData((SBCustomCertStorage.TElCustomCertStorage)FNativeKnownCertificates, (SBCRLStorage.TElCustomCRLStorage)FNativeKnownCRLs, FNativeKnownOCSPs);
					validity = SBJAdES.TSBJAdESValidity.jasvValid;
				}
				else
				{
					validity = ASigInfo.AddTimestampValidationData(TimestampValidationDataDetails);
				}
				ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(ASigInfo.LastCertificateValidity);
				ASignature.ReasonCode = CryptoHelpers.PassThroughInt(ASigInfo.LastCertificateValidityReason);
				if (validity != SBJAdES.TSBJAdESValidity.jasvValid && !IgnoreChainValidationErrors)
					ValueUtilities.ThrowError("Operation failed");
				isDirty = true;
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

		/// <summary>
		/// Adds validation data of any kind, with AnyValidationDataDetails when known data is not
		/// forced. It is reachable only through the 2048 flag of UpgradeSignature.
		/// </summary>
		internal void AddAnyValidationData(SBJAdES.TElJAdESSignatureInfo ASigInfo, JAdESSignatureCore ASignature)
		{
			try
			{
				SBJAdES.TSBJAdESValidity validity;
				if (IncludeKnownRevocationInfo)
				{
					ASigInfo.AddAnyValidationData((SBCustomCertStorage.TElCustomCertStorage)FNativeKnownCertificates, (SBCRLStorage.TElCustomCRLStorage)FNativeKnownCRLs, FNativeKnownOCSPs);
					validity = SBJAdES.TSBJAdESValidity.jasvValid;
				}
				else
				{
					validity = ASigInfo.AddAnyValidationData((SBX509.TElX509Certificate)null, AnyValidationDataDetails);
				}
				ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(ASigInfo.LastCertificateValidity);
				ASignature.ReasonCode = CryptoHelpers.PassThroughInt(ASigInfo.LastCertificateValidityReason);
				if (validity != SBJAdES.TSBJAdESValidity.jasvValid && !IgnoreChainValidationErrors)
					ValueUtilities.ThrowError("Operation failed");
				isDirty = true;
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

		/// <summary>
		/// Shared body of Sign, SignExternal and SignAsyncBegin. It returns the saved async state
		/// for async mode and an empty string otherwise. NewSignature supplies every setting, and
		/// its SignedDataBytes is cleared first so a failed run leaves no stale output.
		/// </summary>
		internal string SignCore(bool external, bool asyncMode)
		{
			JadesSigner signer = this;
			SignContext context;
			context.External = external;
			context.Signer = this;
			context.Signature = (JAdESSignatureCore)(NewSignature);
			context.Signature.ResetChainState();
			context.Signature.SignedDataBytes = ValueUtilities.EmptyBytes();
			string result = null;
			try
			{
				// A local certificate with a private key is required only for the synchronous
				// local path. External and async signing obtain the signature value elsewhere.
				if (!context.External && !asyncMode)
				{
					if (SigningCertificateEntry == null)
					{
						ValueUtilities.ThrowWithCode((int)1048578, "No signing certificate is provided");
					}

					if (!SigningCertificateEntry.NativeCertificate.PrivateKeyExists)
					{
						ValueUtilities.ThrowWithCode((int)1048581, "The certificate does not have an associated private key");
					}
				}

                // Async signing is accepted only for levels 1 and 2. This keeps the level 3 to 5
                // steps below, which need the sigInfo produced by a synchronous sign, from
                // running.
                if (asyncMode && context.Signature.Level != 1 && context.Signature.Level != 2)
                {
                    ValueUtilities.ThrowWithCode((int)1048578, "No signing certificate is provided");
                }

				SBJAdES.TElJAdESSignatureInfo parentSignature = null;
				SBJAdES.TElJAdESSignatureInfo sigInfo = null;
				SBDC.TElDCAsyncState asyncState = null;
				SBJAdES.TElJAdESSignatureSettings settings = null;
				bool success = false;
				// The document must be loaded before existing signatures can be compared or used
				// as countersign parents. The matching EndOperation is in the outer finally.
				signer.Load(false, false);
				try
				{
					// Every existing signature must use the same signed data type as the new one;
					// mixing types fails before any settings are built.
					for (int position = 0; position <= (NewSignatures.Count - 1); position++)
					{
						if (signer.Signatures.GetSignatureAt(position).SignedDataType != context.Signature.SignedDataType)
						{
							ValueUtilities.ThrowWithCode((int)1048578, "Invalid JAdES signed data type");
						}
					}

                    // Passes true only for signed data type 0 when this is the first signature or
                    // the processor is detached.
                    signer.ApplyValidationSettings(((context.Signature.SignedDataType == 0) && ((NewSignatures.Count == 0) || (FSignatureProcessor.Detached))));

					// The settings object is owned here and disposed in the outer finally after
					// any async state has been saved.
					settings = CreateSignatureSettings(ref context);
					try
					{
						// A non-empty Uri names an existing signature to countersign. A Uri that
						// matches no entry raises the invalid-parent error instead of signing
						// top-level.
						if (!ValueUtilities.IsNullOrEmptyString(context.Signature.Uri))
						{
							int index = NewSignatures.IndexOf(context.Signature.Uri);
							if (index < 0)
								TspHelpers.RaiseInvalidParentEntity();
							parentSignature = signer.GetNativeSignature(index);
						}
						// Rebuilds FNativeSigningChain, which both the sign and countersign calls
						// below pass to the library.
						signer.RebuildSigningChain(false);
						SBTSPClient.TElCustomTSPClient tspClient = null;
						try
						{
							// The TSP client stays attached to the settings during signing. The
							// inner finally detaches it with ClearSignedDataTSPClients before
							// disposing it.
							if (AddSignedDataTimestamp && context.Signature.Level != 1)
							{
								NotifyNotification("BeforeAddSignedDataTimestamp", "");
								tspClient = signer.CreateTSPClient(signer.TimestampHashAlgorithm);
								settings.AddSignedDataTimestamp(tspClient);
							}
							// Intercepts let the host adjust the native processor and settings
							// just before the signature is created.
							signer.RaiseIntercept(0, Label + ".BeforeSign.JAdESSignatureProcessor", FSignatureProcessor);
							signer.RaiseIntercept(0, Label + ".BeforeSign.JAdESSignatureSettings", settings);
							// The synchronous path keeps the created signature info in sigInfo for
							// the timestamp and validation steps. The async path only produces
							// asyncState and leaves sigInfo null.
							if (!asyncMode)
							{
								if (StreamUtils.IsNotNull(parentSignature))
								{
									int index = parentSignature.Countersign(SigningCertificateEntry.NativeCertificate, FNativeSigningChain, settings);
									sigInfo = parentSignature[index];
								}
								else
								{
									int index = FSignatureProcessor.Sign(SigningCertificateEntry.NativeCertificate, FNativeSigningChain, settings);
									sigInfo = FSignatureProcessor[index];
								}
							}
							else
							{
								// Only Priority 0 is supported, and it maps to PKCS#1; any other
								// value fails here.
								Messaging.TSBDCAsyncSignMethod signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
								if (AsyncDocumentState.Priority == 0)
								{
									signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
								}
								else
								{
									ValueUtilities.ThrowWithCode((int)1048578, "Unsupported async sign method");
								}
								SBDCSec.TElDCClientPSKRequestSignatureHandler handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
								try
								{
									// The Tag is sent as an extra request parameter only when it
									// is non-empty, keyed and valued as UTF-8 bytes.
									if ((AsyncDocumentState.Tag != null ? AsyncDocumentState.Tag.Length : 0) > 0)
									{
										settings.AsyncParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Tag), 0);
									}
									// AsyncDocumentState fields are reused for the request: Title
									// becomes KeyID, Url the key secret, CodePage the hash
									// algorithm, Code the public key algorithm, Notes the
									// DocumentID and Description the user data. SignAsyncEnd later
									// finds the reply by that same Notes value.
									handler.KeyID = AsyncDocumentState.Title;
									handler.KeySecret = AsyncDocumentState.Url;
									settings.AsyncParams.AsyncSignMethod = signMethod;
									settings.AsyncParams.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
									settings.AsyncParams.SecurityParameters.SignatureHandler = handler;
									settings.AsyncParams.SecurityParameters.UseAuthenticatedRequests = true;
									settings.AsyncParams.SecurityParameters.HashAlgorithm = AsyncDocumentState.CodePage;
									settings.AsyncParams.PublicKeyAlgorithm = AsyncDocumentState.Code;
									settings.AsyncParams.DocumentID = AsyncDocumentState.Notes;
									settings.AsyncUserData = SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description);
									if (StreamUtils.IsNotNull(parentSignature))
									{
										asyncState = parentSignature.InitiateAsyncCountersign(SigningCertificateEntry.NativeCertificate, FNativeSigningChain, settings);
									}
									else
									{
										asyncState = FSignatureProcessor.InitiateAsyncSign(SigningCertificateEntry.NativeCertificate, FNativeSigningChain, settings);
									}
								}
								finally
								{
                                    Object handlerObject = handler;
									ValueUtilities.DisposeAndNull(ref handlerObject);
									handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)(handlerObject);
								}
							}
							// Only a synchronous sign yields encoded output here. After an async
							// begin, SignedDataBytes stays empty until SignAsyncEnd fills it.
							if (StreamUtils.IsNotNull(sigInfo))
							{
								context.Signature.SignedDataBytes = SBStrUtils.__Global.StrToUTF8(sigInfo.EncodedSignature);
							}
						}
						finally
						{
							settings.ClearSignedDataTSPClients();
                            Object clientObject = tspClient;
							ValueUtilities.DisposeAndNull(ref clientObject);
							tspClient = (SBTSPClient.TElCustomTSPClient)(clientObject);
						}
						signer.RaiseIntercept(0, Label + ".AfterSign.JAdESSignatureProcessor", FSignatureProcessor);
						// Levels 3, 4 and 5 each receive a signature timestamp (type 12). The
						// blocks below build on it cumulatively.
						if ((context.Signature.Level == 3) || (context.Signature.Level == 4) || (context.Signature.Level == 5))
						{
							NotifyNotification("BeforeAddSignatureTimestamp", "");
							signer.RaiseIntercept(0, Label + ".BeforeAddSignatureTimestamp.JAdESSignatureProcessor", FSignatureProcessor);
							signer.RaiseIntercept(0, Label + ".BeforeAddSignatureTimestamp.JAdESSignatureInfo", sigInfo);
							signer.AddTimestamp(sigInfo, context.Signature, 12);
						}
						// Levels 4 and 5 also embed validation values. The component's stores are
						// copied to native form only for this call and cleared in the finally.
						if ((context.Signature.Level == 4) || (context.Signature.Level == 5))
						{
							signer.RaiseIntercept(0, Label + ".BeforeAddValidationDataValues.JAdESSignatureProcessor", FSignatureProcessor);
							signer.RaiseIntercept(0, Label + ".BeforeAddValidationDataValues.JAdESSignatureInfo", sigInfo);
							signer.CopyStoragesToNative();
							try
							{
								signer.AddValidationDataValues(sigInfo, context.Signature);
							}
							finally
							{
								signer.ClearNativeStorages();
							}
						}
						// Level 5 further adds an archive timestamp (type 7) followed by
						// validation data for the timestamps, again with native stores present
						// only for that call.
						if (context.Signature.Level == 5)
						{
							NotifyNotification("BeforeAddArchiveTimestamp", "");
							signer.RaiseIntercept(0, Label + ".BeforeAddArchiveTimestamp.JAdESSignatureProcessor", FSignatureProcessor);
							signer.RaiseIntercept(0, Label + ".BeforeAddArchiveTimestamp.JAdESSignatureInfo", sigInfo);
							signer.AddTimestamp(sigInfo, context.Signature, 7);
							signer.RaiseIntercept(0, Label + ".BeforeAddTimestampValidationData.JAdESSignatureProcessor", FSignatureProcessor);
							signer.RaiseIntercept(0, Label + ".BeforeAddTimestampValidationData.JAdESSignatureInfo", sigInfo);
							signer.CopyStoragesToNative();
							try
							{
								signer.AddTimestampValidationData(sigInfo, context.Signature);
							}
							finally
							{
								signer.ClearNativeStorages();
							}
						}
						// success is set only when every step above finished. EndOperation
						// receives it to decide whether the change is kept.
						success = true;
					}
					catch (Exception ex)
					{
						StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
					}

					// When openCount exceeds 1, all signatures are extracted again after the
					// change.
					if (openCount > 1)
					{
						signer.ExtractAllSignatures();
					}
				}
				finally
				{
					// EndOperation runs first, then the async state is serialized, then native
					// stores and settings are released. These steps run even when signing threw,
					// though the result is then not returned.
					signer.EndOperation(success);
                    if (asyncState != null)
					{
						result = signer.SaveAsyncState(asyncState);
                        object stateObject = asyncState;
                        ValueUtilities.DisposeAndNull(ref stateObject);
                        asyncState = (SBDC.TElDCAsyncState)(stateObject);
					}
					else
					{
						result = "";
					}
					signer.ClearNativeStorages();
					Object settingsObject = settings;
					ValueUtilities.DisposeAndNull(ref settingsObject);
					settings = (SBJAdES.TElJAdESSignatureSettings)(settingsObject);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}

			// Empty string for synchronous and external signing; the serialized async state for
			// SignAsyncBegin.
			return result;

		}

		/// <summary>
		/// Serializes an async state to text. AsyncDocumentState.Version 4 selects JSON encoding
		/// and any other value XML; the stream content is decoded as UTF-8.
		/// </summary>
		internal string SaveAsyncState(SBDC.TElDCAsyncState AsyncState)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				if (AsyncDocumentState.Version == 4)
				{
					AsyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				}
				else
				{
					AsyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				}
				return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
			}
			finally
			{
                Object streamObject = stream;
				ValueUtilities.DisposeAndNull(ref streamObject);
				stream = (System.IO.MemoryStream)(streamObject);
			}
		}

		/// <summary>
		/// Forwards a timestamp request to the listener. The one-element response and handled
		/// arrays act as out parameters the listener fills.
		/// </summary>
		protected internal override void RequestTimestampFromServer(String url, String hashAlgorithm, String[] response, bool[] handled)
		{
            if(Listener != null)
            {
                (Listener as ITimestampSigningEvents).FireTimestampRequest(url, hashAlgorithm, response, handled);
            }
		}

		/// <summary>
		/// Forwards the hash and parameters to the listener for external signing. The signature
		/// comes back through the signedData array.
		/// </summary>
		protected internal override void NotifyContainerInfo(String operationId, String hashAlgorithm, String pars, String data, String[] signedData)
		{
            if(Listener != null)
            {
                (Listener as ITimestampSigningEvents).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
            }
		}

		/// <summary>
		/// Keeps the pending signature's ObjectType consistent with the format. Leaving compact
		/// format turns "jose" into "jose+json", and entering it turns "jose+json" back into
		/// "jose". Other object types and repeated calls with the same value leave it unchanged.
		/// </summary>
		public override void SetCompactFormat(bool value)
		{
			if (compactFormat != value)
			{
                JAdESSignatureCore signature = (JAdESSignatureCore)(NewSignature);
                if (compactFormat && signature.ObjectType == "jose")
				{
					signature.ObjectType = "jose+json";
				}
                else if (!compactFormat && signature.ObjectType == "jose+json")
				{
					signature.ObjectType = "jose";
				}
				compactFormat = value;
			}
		}

		/// <summary>
		/// Returns the live pending signature object, not a copy, so changes made through it affect
		/// the next SignCore.
		/// </summary>
		public JAdESSignatureCore GetSignatureData()
		{
			JAdESSignatureCore signature = (JAdESSignatureCore)(NewSignature);
			return signature;
		}

		/// <summary>
		/// Copies the given signature's data into the pending signature instead of replacing the
		/// reference.
		/// </summary>
		public void SetSignatureData(JAdESSignatureCore signature)
		{
			NewSignature.CopyFrom(signature);
		}

		/// <summary>
		/// Reads signer options as text by case-insensitive name. Unknown names fall through to the
		/// base component.
		/// </summary>
		protected internal override String GetConfig(String name)
		{
			String result;
			if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertIncludeValue"))
			{
				result = GetConverter().FormatBool(SigningCertIncludeValue);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertIncludeThumbprint"))
			{
				result = GetConverter().FormatBool(SigningCertIncludeThumbprint);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertIncludeIssuerSerial"))
			{
				result = GetConverter().FormatBool(SigningCertIncludeIssuerSerial);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SigningChainIncludeValue"))
			{
				result = GetConverter().FormatBool(SigningChainIncludeValues);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SigningChainIncludeThumbprints"))
			{
				result = GetConverter().FormatBool(SigningChainIncludeThumbprints);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AddSignedDataTimestamp"))
			{
				result = GetConverter().FormatBool(AddSignedDataTimestamp);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreTimestampFailure"))
			{
				result = GetConverter().FormatBool(IgnoreTimestampFailure);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IncludeKnownRevocationInfoToSignature"))
			{
				result = GetConverter().FormatBool(IncludeKnownRevocationInfo);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataRefsHashAlgorithm"))
			{
				result = GetConverter().FormatString(ValidationDataRefsHashAlgorithm);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataRefsDetails"))
			{
				result = GetConverter().FormatString(JAdESConversions.FormatCertificateOptions(ValidationDataRefsDetails));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataValuesDetails"))
			{
				result = GetConverter().FormatString(JAdESConversions.FormatInclusionOptions(ValidationDataValuesDetails));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampValidationDataDetails"))
			{
				result = GetConverter().FormatString(JAdESConversions.FormatStorageOptions(TimestampValidationDataDetails));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AnyValidationDataDetails"))
			{
				result = GetConverter().FormatString(JAdESConversions.FormatStorageOptions(AnyValidationDataDetails));
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}

		/// <summary>
		/// Writes signer options from text, using the same names as GetConfig; unknown names go to
		/// the base component.
		/// </summary>
		protected internal override void SetConfig(String name, String value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertIncludeValue"))
			{
				SigningCertIncludeValue = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertIncludeThumbprint"))
			{
				SigningCertIncludeThumbprint = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SigningCertIncludeIssuerSerial"))
			{
				SigningCertIncludeIssuerSerial = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SigningChainIncludeValue"))
			{
				SigningChainIncludeValues = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SigningChainIncludeThumbprints"))
			{
				SigningChainIncludeThumbprints = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AddSignedDataTimestamp"))
			{
				AddSignedDataTimestamp = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreTimestampFailure"))
			{
				IgnoreTimestampFailure = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "IncludeKnownRevocationInfoToSignature"))
			{
				IncludeKnownRevocationInfo = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataRefsHashAlgorithm"))
			{
				// The value is checked by TspHelpers.CheckHashAlgorithm before it is stored.
				ValidationDataRefsHashAlgorithm = TspHelpers.CheckHashAlgorithm(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataRefsDetails"))
			{
				// The current value is passed to the parser together with the text.
				ValidationDataRefsDetails = JAdESConversions.ParseCertificateOptions(GetConverter().FormatRaw(value), ValidationDataRefsDetails);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ValidationDataValuesDetails"))
			{
				ValidationDataValuesDetails = JAdESConversions.ParseInclusionOptions(GetConverter().FormatRaw(value), ValidationDataValuesDetails);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampValidationDataDetails"))
			{
				TimestampValidationDataDetails = JAdESConversions.ParseStorageOptions(GetConverter().FormatRaw(value), TimestampValidationDataDetails);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AnyValidationDataDetails"))
			{
				AnyValidationDataDetails = JAdESConversions.ParseStorageOptions(GetConverter().FormatRaw(value), AnyValidationDataDetails);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}

		/// <summary>
		/// Base state is cleared first, then signer options go back to their defaults.
		/// InitializeDefaults also hooks the remote-sign callback again.
		/// </summary>
		protected internal override void ClearState()
		{
			JadesSigner signer = this;
			base.ClearState();
			signer.InitializeDefaults();
		}

		/// <summary>
		/// Events from the owner are routed to Listener only when the owner implements
		/// ITimestampSigningEvents; otherwise Listener is not assigned here.
		/// </summary>
		public JadesSigner(object AOwner, object AController) : base(AOwner, AController)
		{
			JadesSigner signer = this;

			if (AOwner is ITimestampSigningEvents)
			{
                Listener = (ITimestampSigningEvents)(AOwner) as ISignatureValidationEvents2;
			}

			Label = "JAdESSigner";
			Closing = false;
			signer.InitializeDefaults();
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		/// <summary>
		/// Starts a new empty document in the processor and counts it as open.
		/// </summary>
		[MethodInfo("CreateNew")]
		public void CreateNew()
		{
            // Fails if any of ServerUrl, CertificateStream or RawCertificate is already set, since
            // the new document must not come with an input.
            if (!SBStrUtils.__Global.StringIsEmpty(ServerUrl) || (CertificateStream != null) || ((RawCertificate != null ? RawCertificate.Length : 0) > 0))
			{
				ValueUtilities.ThrowWithCode((int)1048578, "Either input filename or input stream should be specified, but not both");
			}

			// A document already open (openCount above 0) makes this an invalid state.
			if (openCount > 0)
			{
				ValueUtilities.ThrowWithCode((int)1048579, "Invalid component state");
			}

			try
			{
				// Reset would discard Detached and JAdESOptions, so both are saved first and
				// restored afterwards.
				bool detached = FSignatureProcessor.Detached;
				int options = FSignatureProcessor.JAdESOptions;
				FSignatureProcessor.Reset();
				FSignatureProcessor.Detached = detached;
				FSignatureProcessor.JAdESOptions = options;
				openCount++;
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

		/// <summary>
		/// Marks the pending signature as signed data type 1 and appends a header field name.
		/// Repeated calls accumulate names.
		/// </summary>
		[MethodInfo("AddSignedHTTPHeaderField")]
		public void AddSignedHttpHeaderField(string headerField)
		{
			JAdESSignatureCore signature = (JAdESSignatureCore)(NewSignature);
			signature.SignedDataType = 1;
			signature.FSignedData.Params.Add(headerField);
		}

		/// <summary>
		/// Type 2: each call appends a name and its content type, keeping the two lists in step.
		/// </summary>
		[MethodInfo("AddSignedObject")]
		public void AddSignedObject(string name, string contentType)
		{
			JAdESSignatureCore signature = (JAdESSignatureCore)(NewSignature);
			signature.SignedDataType = 2;
			signature.FSignedData.Params.Add(name);
			signature.FSignedData.ContentTypes.Add(contentType);
		}

		/// <summary>
		/// Type 3: like AddSignedObject with a precomputed hash. The hash algorithm follows the
		/// signature's DigestAlgorithm as it is at the time of the call.
		/// </summary>
		[MethodInfo("AddSignedObjectHash")]
		public void AddSignedObjectHash(string name, string contentType, byte[] hash)
		{
			JAdESSignatureCore signature = (JAdESSignatureCore)(NewSignature);
			signature.SignedDataType = 3;
			signature.FSignedData.Params.Add(name);
			signature.FSignedData.ContentTypes.Add(contentType);
			signature.FSignedData.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(signature.DigestAlgorithm);
			signature.FSignedData.HashValues.Add(hash);
		}

		/// <summary>
		/// Synchronous local sign; requires a signing certificate with a private key.
		/// </summary>
		[MethodInfo("Sign")]
		public void Sign()
		{
			JadesSigner signer = this;
			signer.SignCore(false, false);
		}

		/// <summary>
		/// External sign: the signature value comes from the listener through OnRemoteSign and
		/// ComputeRemoteSignature.
		/// </summary>
		[MethodInfo("SignExternal")]
		public void SignExternal()
		{
			JadesSigner signer = this;
			signer.SignCore(true, false);
		}

		/// <summary>
		/// Returns the serialized async state, which the caller sends out and later answers through
		/// SignAsyncEnd.
		/// </summary>
		[MethodInfo("SignAsyncBegin")]
		public String SignAsyncBegin()
		{
			JadesSigner signer = this;
			String request = signer.SignCore(false, true);
			return request;
		}

		/// <summary>
		/// Completes an async sign from the reply. SigningData and the pending SignedDataBytes are
		/// cleared first so a failure leaves neither set.
		/// </summary>
		[MethodInfo("SignAsyncEnd")]
		public void SignAsyncEnd(string asyncReply)
		{
			JadesSigner signer = this;
			SigningData = ValueUtilities.EmptyBytes();
			((JAdESSignatureCore)(NewSignature)).SignedDataBytes = ValueUtilities.EmptyBytes();
			try
			{
				SBDC.TElDCAsyncState state;
				SBJAdES.TElJAdESSignatureInfo sigInfo;
				bool success = false;
				// The document is reloaded before completion, with different flags from the ones
				// SignCore uses.
				signer.Load(true, true);
				try
				{
					// The reply is searched for the state whose document ID equals
					// AsyncDocumentState.Notes, as set in SignCore, using JSON when Version is 4.
					state = AsyncStateReplyHelper.FindStateByDocumentID(asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
					try
					{
						signer.RaiseIntercept(0, Label + ".BeforeCompleteAsyncSign.JAdESSignatureProcessor", FSignatureProcessor);
						sigInfo = FSignatureProcessor.CompleteAsyncSign(state);
						((JAdESSignatureCore)(NewSignature)).SignedDataBytes = SBStrUtils.__Global.StrToUTF8(sigInfo.EncodedSignature);
					}
					finally
					{
                        Object stateObject = state;
						ValueUtilities.DisposeAndNull( ref stateObject);
                        state = (SBDC.TElDCAsyncState)(stateObject);
					}
					success = true;
					if (openCount > 1)
					{
						signer.ExtractAllSignatures();
					}
				}
				finally
				{
					signer.EndOperation(success);
					// After the operation, the active signature points back at the pending one,
					// whatever the outcome.
					ActiveNewSignature = NewSignature;
				}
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

		/// <summary>
		/// Reads the additional data carried in an async reply as UTF-8 text without completing the
		/// signature. The state found by document ID is disposed afterwards.
		/// </summary>
		[MethodInfo("ExtractAsyncData")]
		public String ExtractAsyncData(string asyncReply)
		{
			JadesSigner signer = this;
			SBDC.TElDCAsyncState state;
			byte[] data;
			string result = null;
			try
			{
				state = AsyncStateReplyHelper.FindStateByDocumentID(asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
				try
				{
					signer.RaiseIntercept(0, Label + ".BeforeExtractAsyncData.AsyncState", state);
					data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
					result = SBStrUtils.__Global.UTF8ToStr(data);
				}
				finally
				{
                    Object stateObject = state;
					ValueUtilities.DisposeAndNull( ref stateObject);
                    state = (SBDC.TElDCAsyncState)(stateObject);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Adds one timestamp of the given type (12, 13, 14 or 7, see AddTimestamp) to the
		/// signature found by label.
		/// </summary>
		[MethodInfo("Timestamp")]
		public void Timestamp(string signatureLabel, int timestampType)
		{
			JadesSigner signer = this;
			SigningData = ValueUtilities.EmptyBytes();
			try
			{
				// isDirty starts false, so EndOperation keeps the document only if AddTimestamp
				// ran to completion.
				isDirty = false;
				signer.Load(true, false);
				try
				{
					// An unknown label raises the invalid-label error. The following range check
					// also guards the index against the loaded signature count.
					int index = NewSignatures.IndexOf(TspHelpers.ToSequenceName(signatureLabel));
					if (index < 0)
					{
						TspHelpers.RaiseInvalidEntityLabel();
					}

					if ((index < 0) || (index >= signer.Signatures.Count))
					{
						ValueUtilities.ThrowError("Failed to load signature data");
					}
                    JAdESSignatureCore signature;
					ActiveNewSignature = NewSignatures.GetEntry(index);
					signature = (JAdESSignatureCore)(ActiveNewSignature);
					SBJAdES.TElJAdESSignatureInfo sigInfo = signer.GetNativeSignature(index);

					// Level 1 signatures cannot take JAdES timestamps.
					if (signature.Level == 1)
					{
						ValueUtilities.ThrowWithCode((int)1048579, "The signature is not a JAdES signature");
					}

					// Passes true only for an archive timestamp (type 7) on a detached processor
					// with signed data type 0.
					signer.ApplyValidationSettings(FSignatureProcessor.Detached && timestampType == 7 && signature.SignedDataType == 0);

					signer.RaiseIntercept(0, Label + ".BeforeAddTimestamp.JAdESSignatureProcessor", FSignatureProcessor);
					signer.RaiseIntercept(0, Label + ".BeforeAddTimestamp.JAdESSignatureInfo", sigInfo);
					signer.AddTimestamp(sigInfo, signature, timestampType);
					if (openCount > 1)
					{
						signer.ExtractAllSignatures();
					}
				}
				finally
				{
					signer.EndOperation(isDirty);
					ActiveNewSignature = NewSignature;
				}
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

		/// <summary>
		/// Raises an existing signature to a higher level, or adds chosen validation data parts,
		/// following UpgradeSignature's encoding of upgradeKind.
		/// </summary>
		[MethodInfo("Upgrade")]
		public void Upgrade(string signatureLabel, int upgradeKind)
		{
			JadesSigner signer = this;
			UpgradeContext context;
			context.Kind = upgradeKind;
			context.Signer = this;
			SigningData = ValueUtilities.EmptyBytes();
			try
			{
				// As in Timestamp, nothing is kept unless a helper marks the signature changed.
				isDirty = false;
				signer.Load(true, false);
				try
				{
					int index = NewSignatures.IndexOf(TspHelpers.ToSequenceName(signatureLabel));
					if (index < 0)
					{
						TspHelpers.RaiseInvalidEntityLabel();
					}

					if ((index < 0) || (index >= NewSignatures.Count))
					{
						ValueUtilities.ThrowError("Failed to load signature data");
					}
                    JAdESSignatureCore signature;
					ActiveNewSignature = NewSignatures.GetEntry(index);
					signature = (JAdESSignatureCore)(ActiveNewSignature);
					SBJAdES.TElJAdESSignatureInfo sigInfo = signer.GetNativeSignature(index);

					if (signature.Level == 1)
					{
						ValueUtilities.ThrowWithCode((int)1048579, "The signature is not a JAdES signature");
					}

                    // context.Kind still holds the full upgradeKind here, flag bits included. So
                    // only a plain 5 makes this true, before UpgradeSignature masks it.
                    signer.ApplyValidationSettings(FSignatureProcessor.Detached && context.Kind == 5 && signature.SignedDataType == 0);
				
					signer.RaiseIntercept(0, Label + ".BeforeUpgrade.JAdESSignatureProcessor", FSignatureProcessor);
					signer.RaiseIntercept(0, Label + ".BeforeUpgrade.JAdESSignatureInfo", sigInfo);
					// Native stores are available for the whole upgrade, because the
					// AddValidationData helpers may use them in known-data mode.
					signer.CopyStoragesToNative();
					try
					{
						UpgradeSignature(ref context, sigInfo, signature, context.Kind);
					}
					finally
					{
						signer.ClearNativeStorages();
					}
					if (openCount > 1)
					{
						signer.ExtractAllSignatures();
					}
				}
				finally
				{
					signer.EndOperation(isDirty);
					ActiveNewSignature = NewSignature;
				}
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

		/// <summary>
		/// The factory singleton doubles as this component's value converter for config text.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return JadesSigner.JadesSignerFactory.Instance;
		}

		/// <summary>
		/// Builds the parameter string and request for an external signature, sends them through
		/// NotifyContainerInfo and decodes the reply into signature bytes.
		/// </summary>
		internal static byte[] ComputeRemoteSignature(ref RemoteSignContext context, byte[] hash)
		{
			try
			{
				string[] response;
				string pars = "";
				string hashAlgorithm = context.Signer.NewSignature.DigestAlgorithm;
				string data;
				if (StreamUtils.IsNotNull(context.Settings))
				{
					// ExternalHashCalculation true produces InputIsHash=0, and false produces
					// InputIsHash=1.
					if (context.Settings.RemoteSigningParams.ExternalHashCalculation)
					{
						pars = "InputIsHash=0";
					}
					else
					{
						pars = "InputIsHash=1";
					}
					if (context.Settings.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
					{
						// For PKCS#1 with PSS, MGF and salt size follow the digest's algorithm id,
						// and any unlisted id falls back to the first pair. For example, id 28933
						// with ExternalHashCalculation false gives
						// "InputIsHash=1;Scheme=PSS;SaltSize=48;TrailerField=1;MGFAlgorithm=517".
						if(context.Settings.UsePSS)
						{
							pars = pars + ";Scheme=PSS";
							int mgfAlgorithm, saltSize;
							switch(CryptoHelpers.GetHashAlgorithmId(hashAlgorithm))
							{
								case 28932:
									mgfAlgorithm = 516;
									saltSize = 32;
									break;
								case 28933:
									mgfAlgorithm = 517;
									saltSize = 48;
									break;
								case 28934:
									mgfAlgorithm = 518;
									saltSize = 64;
									break;
								default:
									mgfAlgorithm = 516;
									saltSize = 32;
									break;
							}
							int trailerField = 1;
							pars = pars + ";SaltSize=" + ValueUtilities.IntToString(saltSize) + ";TrailerField=" + ValueUtilities.IntToString(trailerField) + ";MGFAlgorithm=" + ValueUtilities.IntToString(mgfAlgorithm);
						}
						else
						{
							pars = pars + ";Scheme=PKCS1";
						}
					}
				}
				// Versions 3 and 4 wrap the encoded hash in an async sign request and unwrap the
				// reply the same way below. Other versions send and receive the bare encoded
				// value.
				if (context.Signer.AsyncDocumentState.Version == 3 || context.Signer.AsyncDocumentState.Version == 4)
				{
					data = CryptoHelpers.BuildAsyncSignRequest(context.Signer.AsyncDocumentState, "", hashAlgorithm, pars, ValueUtilities.EncodeBytes(hash, 0, hash != null ? hash.Length : 0));
				}
				else
				{
					data = ValueUtilities.EncodeBytes(hash, 0, hash != null ? hash.Length : 0);
				}
				// A one-element array lets the listener return its reply through
				// NotifyContainerInfo.
				response = ValueUtilities.PackString("");
				context.Signer.NotifyContainerInfo("", hashAlgorithm, pars, data, response);
				if (context.Signer.AsyncDocumentState.Version == 3 || context.Signer.AsyncDocumentState.Version == 4)
				{
					return TspHelpers.DecodeBinaryValue(CryptoHelpers.ProcessAsyncSignResponse(context.Signer.AsyncDocumentState, ValueUtilities.UnpackString(response)));
				}
				else
				{
					return TspHelpers.DecodeBinaryValue(ValueUtilities.UnpackString(response));
				}
			}
			catch (Exception ex)
			{
				// Errors are rethrown only when the default exception handler says so. Otherwise
				// an empty byte array is returned as the signed hash.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}

				return ValueUtilities.EmptyBytes();
			}
		}

		/// <summary>
		/// Translates the pending signature and signer options into a new library settings object
		/// that the caller owns and must dispose.
		/// </summary>
		internal static SBJAdES.TElJAdESSignatureSettings CreateSignatureSettings(ref SignContext context)
		{
			SBJAdESCore.TElJAdESSigPolicyQualifier qualifier;
			SBJAdES.TElJAdESSignatureSettings settings = new SBJAdES.TElJAdESSignatureSettings();
			settings.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(context.Signature.DigestAlgorithm);
			settings.UsePSS = context.Signature.PssUsed;
            // External signing turns on remote signing mode. It supports only Priority 0 (PKCS#1)
            // and takes ExternalHashCalculation from AsyncDocumentState.Enabled.
            if (context.External)
			{
				if (context.Signer.AsyncDocumentState.Priority == 0)
				{
					settings.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					ValueUtilities.ThrowWithCode((int)1048578, "Unsupported async sign method");
				}

				settings.RemoteSigningParams.ExternalHashCalculation = context.Signer.AsyncDocumentState.Enabled;
				settings.RemoteSigningMode = true;
			}
            settings.SigningCertIncludeValue = context.Signer.SigningCertIncludeValue;
            settings.SigningCertIncludeThumbprint = context.Signer.SigningCertIncludeThumbprint;
            settings.SigningCertIncludeIssuerSerial = context.Signer.SigningCertIncludeIssuerSerial;
            settings.SigningChainIncludeValues = context.Signer.SigningChainIncludeValues;
            settings.SigningChainIncludeThumbprints = context.Signer.SigningChainIncludeThumbprints;
			// The certificate digest defaults to the signature hash algorithm. The chain digest
			// always follows whatever the certificate digest became.
			if (ValueUtilities.IsNullOrEmptyString(context.Signature.ThumbprintHashAlgorithm))
			{
				settings.SigningCertDigestAlgorithm = settings.HashAlgorithm;
			}
			else
			{
				settings.SigningCertDigestAlgorithm = CryptoHelpers.GetHashAlgorithmId(context.Signature.ThumbprintHashAlgorithm);
			}
			settings.SigningChainDigestAlgorithm = settings.SigningCertDigestAlgorithm;
			settings.SigningCertURL = context.Signature.CertUrl;
			settings.CustomKeyId = context.Signature.KeyIdValue;
			settings.DataBase64 = context.Signature.DataBase64Enabled;
			settings.ObjectType = context.Signature.ObjectType;
			settings.ContentType = context.Signature.ContentType;
			// An empty content type is replaced by the component's label.
			if (ValueUtilities.IsNullOrEmptyString(settings.ContentType))
			{
				settings.ContentType = context.Signer.label;
			}
			if (!ValueUtilities.IsNullOrEmptyString(context.Signature.ProtectedHeaderValue))
			{
				settings.ProtectedHeader.SetText(context.Signature.ProtectedHeaderValue);
			}
			if (!ValueUtilities.IsNullOrEmptyString(context.Signature.UnprotectedHeaderValue))
			{
				settings.UnprotectedHeader.SetText(context.Signature.UnprotectedHeaderValue);
			}
			// Level 1 stops here: no JAdES version, signed data, signing time, policy or signer
			// attributes are set.
			if (context.Signature.Level != 1)
			{				
				settings.JAdESVersion = JAdESConversions.GetJAdESVersionNative(context.Signature.Version);
				settings.SignedDataType = JAdESConversions.GetJAdESSignedDataTypeNative(context.Signature.SignedDataType);
				JAdESConversions.LoadJAdESObjectFromString(settings.SignedData, context.Signature.SignedDataText);
				// A zero creation date means the claimed signing time is the current UTC time at
				// settings creation.
				if (ValueUtilities.IsZeroDate(context.Signature.CreationDate))
				{
					settings.ClaimedSigningTime = SBDateUtils.__Global.DateTimeUtcNow();
				}
				else
				{
					settings.ClaimedSigningTime = context.Signature.CreationDate;
				}
				JAdESConversions.LoadJAdESObjectFromString(settings.ProductionPlace, context.Signature.ProductionPlace);
				settings.PolicyId.Id.Id = context.Signature.SigPolicyIdentifier;
				settings.PolicyId.Id.Description = context.Signature.PolicyDescriptionText;
				// The policy digest is set only when both an algorithm name and non-empty hash
				// bytes are present; the bytes are cloned.
				if (!ValueUtilities.IsNullOrEmptyString(context.Signature.PolicyHashAlgorithmName) && ((context.Signature.PolicyHashBytes != null ? context.Signature.PolicyHashBytes.Length : 0) > 0))
				{
					settings.PolicyId.DigestValue = SBBufferUtils.__Global.CloneArray(context.Signature.PolicyHashBytes);
					settings.PolicyId.DigestAlgorithm = CryptoHelpers.GetHashAlgorithmId(context.Signature.PolicyHashAlgorithmName);
				}
				// A URI qualifier and a user-notice qualifier are each added independently when
				// their own inputs are present. Either, both or none may end up in the list.
				if (!ValueUtilities.IsNullOrEmptyString(context.Signature.SigPolicyUriText))
				{
					qualifier = new SBJAdESCore.TElJAdESSigPolicyQualifier();
					settings.PolicyId.SigPolicyQualifiers.Add(qualifier);
					qualifier.SPURI = context.Signature.SigPolicyUriText;
				}
				if (!SBStrUtils.__Global.StringIsEmpty(context.Signature.PolicyExplicitText) || !SBStrUtils.__Global.StringIsEmpty(context.Signature.PolicyUnOrganization) || ((context.Signature.PolicyNoticeNumbers != null ? context.Signature.PolicyNoticeNumbers.Length : 0) > 0))
				{
					qualifier = new SBJAdESCore.TElJAdESSigPolicyQualifier();
					settings.PolicyId.SigPolicyQualifiers.Add(qualifier);
					qualifier.SPUserNotice.ExplicitText = context.Signature.PolicyExplicitText;
					qualifier.SPUserNotice.NoticeRef.Organization = context.Signature.PolicyUnOrganization;
					qualifier.SPUserNotice.NoticeRef.NoticeNumbers = context.Signature.PolicyNoticeNumbers;
				}
				// Signer attributes and commitments are copied by serializing to text and loading
				// into the library objects.
				JAdESConversions.LoadJAdESObjectFromString(settings.SignerAttrs, JAdESConversions.SaveJAdESObjectToString(context.Signature.FSignerAttrs));
				JAdESConversions.LoadJAdESArrayFromString(settings.SignerCommitments, JAdESConversions.SaveJAdESArrayToString(context.Signature.FSignerCommitments));
			}
			return settings;
		}

		/// <summary>
		/// Kind's low byte picks a target level. When that byte is 0, the flag bits 256 (refs), 512
		/// (values), 1024 (timestamp data) and 2048 (any data) select individual additions instead.
		/// For example, 768 adds refs then values.
		/// </summary>
		internal static void UpgradeSignature(ref UpgradeContext context, SBJAdES.TElJAdESSignatureInfo ASigInfo, JAdESSignatureCore ASignature, int UpgradeKind)
		{
			context.Kind = UpgradeKind & 0xff;
			if (context.Kind == 0)
			{
                if ((UpgradeKind & 256) > 0)
                {
                    context.Signer.AddValidationDataRefs(ASigInfo, ASignature);
                }
                if ((UpgradeKind & 512) > 0)
                {
                    context.Signer.AddValidationDataValues(ASigInfo, ASignature);
                }
                if ((UpgradeKind & 1024) > 0)
                {
                    context.Signer.AddTimestampValidationData(ASigInfo, ASignature);
                }
                if ((UpgradeKind & 2048) > 0)
                {
                    context.Signer.AddAnyValidationData(ASigInfo, ASignature);
                }
                return;
            }
            // The level is read once and advanced only locally; ASignature.Level itself is not
            // updated here. A target at or below the current level does nothing.
            int level = ASignature.Level;
			if (level >= context.Kind)
            {
                return;
            }
            // Steps chain upward. For example, from level 2 to target 5 the sequence is: signature
            // timestamp, then values plus timestamp data, then archive timestamp plus timestamp
            // data.
            if (level == 2)
            {
                context.Signer.AddTimestamp(ASigInfo, ASignature, 12);
                level = 3;
                if (level >= context.Kind)
                {
                    return;
                }
            }
            if (level == 3)
            {
                context.Signer.AddValidationDataValues(ASigInfo, ASignature);
                context.Signer.AddTimestampValidationData(ASigInfo, ASignature);
                level = 4;
                if (level >= context.Kind)
                {
                    return;
                }
            }
            if (level == 4)
            {
                context.Signer.AddTimestamp(ASigInfo, ASignature, 7);
                context.Signer.AddTimestampValidationData(ASigInfo, ASignature);
            }
		}

		/// <summary>
		/// Singleton that creates JadesSigner instances and reports their type. GetConverter also
		/// hands it out as the component's value converter.
		/// </summary>
		public class JadesSignerFactory : JadesSignatureComponent.FormatDescriptor
		{

			public static readonly JadesSignerFactory Instance;

			protected internal JadesSignerFactory(){}

			static JadesSignerFactory()
			{
				Instance = new JadesSignerFactory();
			}

			public override System.Type GetComponentType()
			{
				return typeof(JadesSigner);
			}

			public override Object CreateComponent(object owner, object controller)
			{
				return new JadesSigner(owner, controller);
			}

		}

		/// <summary>
		/// Carries the upgrade target and signer by ref into the static UpgradeSignature, which
		/// overwrites Kind with the masked low byte.
		/// </summary>
		internal struct UpgradeContext
		{
			public int Kind;
			public JadesSigner Signer;
		}

		/// <summary>
		/// Carries the pending signature, the external flag and the signer by ref from SignCore
		/// into CreateSignatureSettings.
		/// </summary>
		internal struct SignContext
		{
			public JAdESSignatureCore Signature;
			public bool External;
			public JadesSigner Signer;
		}

		/// <summary>
		/// Built per remote-sign callback, so ComputeRemoteSignature sees the settings in use for
		/// that signing.
		/// </summary>
		internal struct RemoteSignContext
		{
			public JadesSigner Signer;
			public SBJAdES.TElJAdESSignatureSettings Settings;
		}

	}

}
