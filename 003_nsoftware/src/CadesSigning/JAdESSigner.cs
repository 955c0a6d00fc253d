/*
 * Creates JAdES signatures and extends existing ones with timestamps and validation data, working
 * through a native signature processor. Each public action loads the signature list, raises named
 * hooks, calls the internal helpers and ends with EndUpdate. When OpenCount exceeds one, an action
 * also resets and re-extracts the signatures. SignCore turns the pending NewSignature into native
 * settings through BuildSignatureSettings, signs or countersigns, then adds timestamps and
 * validation data according to the level. Remote signing routes the processor's OnRemoteSign event
 * through ComputeRemoteSignedHash to the ExternalSign event, and async signing serializes a state
 * object that passes between the begin and end calls.
 */
using System;
using System.IO;

using SBX509;
using SBJAdESCore;
using SBJAdES;
using SBCustomCertStorage;
using SBCRLStorage;
using SBPublicKeyCrypto;
using SBTSPClient;
using SBDC;
using SBDCSec;

namespace CadesSigning
{
	[ComponentAttribute("JAdESSigner", 13057, "")]
	public class JAdESSigner : JAdESSignatureComponent
	{
		/// <summary>
		/// Controls whether the signing certificate, its thumbprint and its issuer/serial go into
		/// the signature. BuildSignatureSettings copies these onto each settings object, and they
		/// are exposed as extended properties of the same names. The constructor turns on only the
		/// value.
		/// </summary>
		internal bool signingCertIncludeValue;
		internal bool signingCertIncludeThumbprint;
		internal bool signingCertIncludeIssuerSerial;
		/// <summary>
		/// Chain counterparts of the flags above; by default only the chain certificate values are
		/// included.
		/// </summary>
		internal bool signingChainIncludeValues;
		internal bool signingChainIncludeThumbprints;
		/// <summary>
		/// When set and the level is non-zero, SignCore requests a timestamp over the signed data
		/// from SignedDataTimestampServer before signing.
		/// </summary>
		internal bool addSignedDataTimestamp;
		/// <summary>
		/// Checked only in AddTimestamp: a non-zero error code from the timestamp call raises
		/// unless this is set.
		/// </summary>
		internal bool ignoreTimestampFailure;
		/// <summary>
		/// When set, the validation-data helpers embed the known certificates, CRLs and OCSP
		/// responses directly and report valid, without asking the library to collect and validate
		/// the chain.
		/// </summary>
		internal bool includeKnownRevocationInfo;
		/// <summary>
		/// Detail masks passed to the library when it collects validation data itself. The
		/// extended-property accessors parse them from text and render them to text through
		/// JAdESHelper.
		/// </summary>
		internal Int16 validationDataRefsDetails;
		internal Int16 validationDataValuesDetails;
		internal Int16 timestampValidationDataDetails;
		/// <summary>
		/// Hash used for validation-data references; empty means the signature's own hash algorithm
		/// is used. SetExtendedProperty stores it normalized.
		/// </summary>
		internal String validationDataRefsHashAlgorithm;

		/// <summary>
		/// Carries the signer and the per-call settings into the static ComputeRemoteSignedHash,
		/// which has no instance of its own.
		/// </summary>
		internal struct RemoteSignContext
		{
			public JAdESSigner Signer;
			public TElJAdESSignatureSettings Settings;
		}

		/// <summary>
		/// Handler for the processor's OnRemoteSign event, subscribed in the constructor. It hands
		/// the hash to ComputeRemoteSignedHash and writes the result into SignedHash, which is an
		/// empty array when that method fails.
		/// </summary>
		internal void tsbJAdESRemoteSignEventCallback(Object Sender, TElJAdESSignatureSettings Settings,
			TElX509Certificate SigningCert, Byte[] Hash, ref Byte[] SignedHash)
		{
			RemoteSignContext Arg = new RemoteSignContext();

			Arg.Signer = this;
			Arg.Settings = Settings;
			SignedHash = ComputeRemoteSignedHash(ref Arg, Hash);
		}

		/// <summary>
		/// Adds one timestamp of the given type using a TSP client built for TimestampServer. Type
		/// 12 maps to a signature timestamp, 13 to refs-only, 14 to sig-and-refs and 7 to an
		/// archive timestamp. Any other value raises before a client is created.
		/// </summary>
		internal void AddTimestamp(TElJAdESSignatureInfo ASigInfo, SignatureData ASignature, Int32 TimestampType)
		{
			JAdESSigner self = this;

			if ((TimestampType != 12) && (TimestampType != 13) &&
				(TimestampType != 14) && (TimestampType != 7))
			{
				ErrorUtils.RaiseError(1048578, "Invalid timestamp type");
			}

			TElCustomTSPClient tspClient = self.CreateTSPClient(TimestampServer);
			try
			{
				Int32 errorCode = 0;
				try
				{
					// The processor's own flag is forced on for the call and restored in finally,
					// so the outcome is judged below by errorCode against this component's
					// ignoreTimestampFailure.
					Boolean oldIgnoreFailure = FSignatureProcessor.IgnoreTimestampFailure;
					FSignatureProcessor.IgnoreTimestampFailure = true;
					try
					{
						if (TimestampType == 12)
						{
							errorCode = ASigInfo.AddSignatureTimestamp(tspClient);
						}
						else if (TimestampType == 13)
						{
							errorCode = ASigInfo.AddRefsOnlyTimestamp(tspClient);
						}
						else if (TimestampType == 14)
						{
							errorCode = ASigInfo.AddSigAndRefsTimestamp(tspClient);
						}
						else
						{
							errorCode = ASigInfo.AddArchiveTimestamp(tspClient);
						}
					}
					finally
					{
						FSignatureProcessor.IgnoreTimestampFailure = oldIgnoreFailure;
					}
				}
				catch (Exception E)
				{
					// If the timestamp call threw, errorCode keeps its initial 0 and the exception
					// goes to HandleException instead.
					ErrorLogger.HandleException(E, "Timestamping failed");
				}

				// Example: a non-zero code with ignoreTimestampFailure false raises with the code
				// formatted by IntToHex. With the flag true, the failure is swallowed and the
				// signature is still marked changed.
				if ((errorCode != 0) && !ignoreTimestampFailure)
				{
					ErrorUtils.RaiseErrorFmt(28311555, "Timestamping failed: 0x{0}", new Object[] { ErrorUtils.IntToHex(errorCode, 5) });
				}

				// IsChanged is set only after a zero or ignored error code, so a timestamp failure
				// that raises never marks the document for saving.
				IsChanged = true;
			}
			finally
			{
				// FreeAndNil takes an Object by ref, so the client is moved to an Object local and
				// the nil result is cast back. Every native object in this class is freed this
				// way.
				Object tmpClient = tspClient;
				
				ErrorUtils.FreeAndNil(ref tmpClient);
				
				tspClient = (TElCustomTSPClient) tmpClient;
			}
		}

		/// <summary>
		/// Adds references to certificates and revocation data for one signature, then records the
		/// library's last chain validity and reason on the SignatureData. Callers bracket it with
		/// AttachKnownData/DetachKnownData.
		/// </summary>
		internal void AddValidationDataRefs(TElJAdESSignatureInfo ASigInfo, SignatureData ASignature)
		{
			try
			{
				TSBJAdESValidity validity;
				Int32 hashAlgorithm;

				// Example: with validationDataRefsHashAlgorithm empty, the refs use the id of the
				// signature's HashAlgorithm; a configured name overrides it. The id reaches the
				// library only in the else branch below.
				if (ErrorUtils.IsEmpty(validationDataRefsHashAlgorithm))
				{
					hashAlgorithm = AlgorithmMapper.GetAlgorithmId(ASignature.HashAlgorithm);
				}
				else
				{
					hashAlgorithm = AlgorithmMapper.GetAlgorithmId(validationDataRefsHashAlgorithm);
				}
				
				// Known-data branch: the collected certificates, CRLs and OCSPs are referenced as
				// they are, and validity is set to valid without a chain check.
				if (includeKnownRevocationInfo)
				{
					ASigInfo.AddCertificateIds(FNativeKnownCertificates);
					ASigInfo.AddRevocationRefs(FNativeKnownCRLs, FNativeKnownOCSPs);
					validity = TSBJAdESValidity.jasvValid;
				}
				else
				{
					validity = ASigInfo.AddValidationDataRefs(null, validationDataRefsDetails, hashAlgorithm);
				}
				
				// The last validity and reason are copied before the possible raise below, so they
				// are recorded even when the operation fails.
				ASignature.ChainValidationResult = AlgorithmMapper.ConvertCertificateValidity(ASigInfo.LastCertificateValidity);
				ASignature.ChainValidationDetails = AlgorithmMapper.ConvertValidityReason(ASigInfo.LastCertificateValidityReason);
				if ((validity != TSBJAdESValidity.jasvValid) && !IgnoreChainValidationErrors)
				{
					ErrorUtils.RaiseGenericError("Operation failed");
				}

				IsChanged = true;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Counterpart of AddValidationDataRefs that embeds the certificate and revocation values
		/// themselves. The copy-out and raise rules are the same, and there is no reference hash to
		/// choose.
		/// </summary>
		internal void AddValidationDataValues(TElJAdESSignatureInfo ASigInfo, SignatureData ASignature)
		{
			try
			{
				TSBJAdESValidity validity;

				if (includeKnownRevocationInfo)
				{
					ASigInfo.AddCertificateValues(FNativeKnownCertificates);
					ASigInfo.AddRevocationValues(FNativeKnownCRLs, FNativeKnownOCSPs);
					validity = TSBJAdESValidity.jasvValid;
				}
				else
				{
					validity = ASigInfo.AddValidationDataValues(null, validationDataValuesDetails);
				}
				
				ASignature.ChainValidationResult = AlgorithmMapper.ConvertCertificateValidity(ASigInfo.LastCertificateValidity);
				ASignature.ChainValidationDetails = AlgorithmMapper.ConvertValidityReason(ASigInfo.LastCertificateValidityReason);
				if ((validity != TSBJAdESValidity.jasvValid) && !IgnoreChainValidationErrors)
				{
					ErrorUtils.RaiseGenericError("Operation failed");
				}

				IsChanged = true;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Adds validation data for the timestamps already on the signature. It takes the data from
		/// the known collections, or lets the library gather it using
		/// timestampValidationDataDetails.
		/// </summary>
		internal void AddTimestampValidationData(TElJAdESSignatureInfo ASigInfo, SignatureData ASignature)
		{
			try
			{
				TSBJAdESValidity validity;

				if (includeKnownRevocationInfo)
				{
					ASigInfo.AddTimestampValidationData(FNativeKnownCertificates, FNativeKnownCRLs, FNativeKnownOCSPs);
					validity = TSBJAdESValidity.jasvValid;
				}
				else
				{
					validity = ASigInfo.AddTimestampValidationData(timestampValidationDataDetails);
				}
				
				ASignature.ChainValidationResult = AlgorithmMapper.ConvertCertificateValidity(ASigInfo.LastCertificateValidity);
				ASignature.ChainValidationDetails = AlgorithmMapper.ConvertValidityReason(ASigInfo.LastCertificateValidityReason);
				if ((validity != TSBJAdESValidity.jasvValid) && !IgnoreChainValidationErrors)
				{
					ErrorUtils.RaiseGenericError("Operation failed");
				}

				IsChanged = true;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Shared body of Sign (local), SignExternal (remote) and SignAsyncBegin (async). It checks
		/// preconditions, builds settings, signs or countersigns, then applies the level-driven
		/// extensions. It returns the serialized async state when an async sign started, otherwise
		/// an empty string.
		/// </summary>
		internal String SignCore(Boolean remote, Boolean asyncMode)
		{
			String result = null;

			JAdESSigner self = this;

			SignContext context = new SignContext();

			context.isRemote = remote;
			context.owner = this;

			// Works on the pending NewSignature. SignatureBytes is cleared first so a failed run
			// leaves no stale bytes from an earlier sign.
			context.Data = (SignatureData) NewSignature;
			context.Data.Prepare();
			context.Data.SignatureBytes = ErrorUtils.EmptyArray();

			try
			{
				// Only a local synchronous sign needs the private key here; the remote and async
				// flows obtain the signature value elsewhere.
				if (!context.isRemote && !asyncMode)
				{
					if (SigningCertificate == null)
					{
						ErrorUtils.RaiseError(1048578, "No signing certificate is provided");
					}

					if (!SigningCertificate.NativeCertificate.PrivateKeyExists)
					{
						ErrorUtils.RaiseError(1048581, "The certificate does not have an associated private key");
					}
				}

				// Async signing is limited to levels 0 and 1. As a result, the timestamp and
				// validation-data stages below, which need sigInfo, never run in async mode.
				if (asyncMode && (context.Data.Level != 0) && (context.Data.Level != 1))
				{
					ErrorUtils.RaiseError(1048578, "No signing certificate is provided");
				}

				TElJAdESSignatureInfo parentSig = null;
				TElJAdESSignatureInfo sigInfo = null;
				TElDCAsyncState asyncState = null;
				TElJAdESSignatureSettings settings = null;
				Boolean success = false;

				self.LoadSignatures(false, false);
				try
				{
					// Every existing signature must share the new signature's SignedDataType, and
					// a mismatch raises. With no signatures loaded, the loop does nothing.
					for (Int32 lastIndex = SignatureList.Count - 1, i = 0; i <= lastIndex; i++)
					{
						Int32 index = i;

						if (self.Signatures.GetItem(index).SignedDataType != context.Data.SignedDataType)
						{
							ErrorUtils.RaiseError(1048578, "Invalid JAdES signed data type");
						}
					}

					// The flag is true only for SignedDataType 0 when there are no existing
					// signatures or the processor is detached.
					self.ApplyProcessorSettings((context.Data.SignedDataType == 0) && ((SignatureList.Count == 0) || FSignatureProcessor.Detached));

					settings = BuildSignatureSettings(ref context);
					try
					{
						// A non-negative ParentIndex turns the operation into a countersignature
						// of that signature; a negative one signs at the top level.
						if (context.Data.ParentIndex >= 0)
						{
							parentSig = self.GetNativeSignature(context.Data.ParentIndex);
						}

						// The chain certificates are re-copied on each call, so a chain from a
						// previous sign does not carry over.
						FNativeSigningCertificates.Clear();
						if (SigningChain != null)
						{
							CertificateCopier.CopyCertificates(SigningChain, FNativeSigningCertificates, false);
						}

						TElCustomTSPClient tspClient = null;
						try
						{
							// Signed-data timestamping is skipped for level 0 even when
							// addSignedDataTimestamp is set.
							if (addSignedDataTimestamp && (context.Data.Level != 0))
							{
								RaiseNotification("BeforeAddSignedDataTimestamp", "");

								tspClient = self.CreateTSPClient(self.SignedDataTimestampServer);
								settings.AddSignedDataTimestamp(tspClient);
							}
							
							self.RaiseHook(0, (ComponentName + ".BeforeSign.JAdESSignatureProcessor"), FSignatureProcessor);
							self.RaiseHook(0, (ComponentName + ".BeforeSign.JAdESSignatureSettings"), settings);

							if (!asyncMode)
							{
								if (parentSig != null)
								{
									Int32 sigIndex = parentSig.Countersign(SigningCertificate.NativeCertificate, FNativeSigningCertificates, settings);
									sigInfo = parentSig[sigIndex];
								}
								else
								{
									Int32 sigIndex = FSignatureProcessor.Sign(SigningCertificate.NativeCertificate, FNativeSigningCertificates, settings);
									sigInfo = FSignatureProcessor[sigIndex];
								}
							}
							else
							{
								// Only AsyncSignMethod 0 is accepted and it maps to the PKCS1
								// method; any other value raises.
								TSBDCAsyncSignMethod signMethod = TSBDCAsyncSignMethod.asmPKCS1;
								if (ExternalCrypto.AsyncSignMethod == 0)
								{
									signMethod = TSBDCAsyncSignMethod.asmPKCS1;
								}
								else
								{
									ErrorUtils.RaiseError(1048578, "Unsupported async sign method");
								}

								TElDCClientPSKRequestSignatureHandler signatureHandler = new TElDCClientPSKRequestSignatureHandler();
								try
								{
									// Non-empty CustomParams are added as one UTF-8 parameter
									// under the fixed key used here.
									if ((ExternalCrypto.CustomParams != null) && (ExternalCrypto.CustomParams.Length > 0))
									{
										settings.AsyncParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(ExternalCrypto.CustomParams), 0);
									}

									// The request is authenticated with the external key id and
									// secret through the PSK handler, and it asks for the whole
									// chain back.
									signatureHandler.KeyID = ExternalCrypto.KeyID;
									signatureHandler.KeySecret = ExternalCrypto.KeySecret;

									settings.AsyncParams.AsyncSignMethod = signMethod;
									settings.AsyncParams.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoChain;
									settings.AsyncParams.SecurityParameters.SignatureHandler = signatureHandler;
									settings.AsyncParams.SecurityParameters.UseAuthenticatedRequests = true;
									settings.AsyncParams.SecurityParameters.HashAlgorithm = ExternalCrypto.HashAlgorithm;
									settings.AsyncParams.PublicKeyAlgorithm = ExternalCrypto.PublicKeyAlgorithm;
									settings.AsyncParams.DocumentID = ExternalCrypto.AsyncDocumentID;
									settings.AsyncUserData = SBStrUtils.__Global.StrToUTF8(ExternalCrypto.Data);

									if (parentSig != null)
									{
										// Both calls return a state that the outer finally block
										// serializes. No signature exists yet, so sigInfo stays
										// null.
										asyncState = parentSig.InitiateAsyncCountersign(SigningCertificate.NativeCertificate, FNativeSigningCertificates, settings);
									}
									else
									{
										asyncState = FSignatureProcessor.InitiateAsyncSign(SigningCertificate.NativeCertificate, FNativeSigningCertificates, settings);
									}
								}
								finally
								{
									Object tmpHandler = signatureHandler;
									
									ErrorUtils.FreeAndNil(ref tmpHandler);
									
									signatureHandler = (TElDCClientPSKRequestSignatureHandler) tmpHandler;
								}
							}

							// Only a synchronous sign produces sigInfo; its encoded signature text
							// becomes SignatureBytes in UTF-8.
							if (sigInfo != null)
							{
								context.Data.SignatureBytes = SBStrUtils.__Global.StrToUTF8(sigInfo.EncodedSignature);
							}
						}
						finally
						{
							// Removes the signed-data TSP client from the settings before freeing
							// it, so the settings do not keep a freed client.
							settings.ClearSignedDataTSPClients();
							
							Object tmpClient = tspClient;
							
							ErrorUtils.FreeAndNil(ref tmpClient);
							
							tspClient = (TElCustomTSPClient) tmpClient;
						}

						self.RaiseHook(0, ComponentName + ".AfterSign.JAdESSignatureProcessor", FSignatureProcessor);

						// The level decides which extensions run, in this order. Example: level 4
						// gets a signature timestamp (type 12), validation values, an archive
						// timestamp (type 7) and timestamp validation data. Level 2 gets only the
						// signature timestamp.
						if ((context.Data.Level == 2) || (context.Data.Level == 3) || (context.Data.Level == 4))
						{
							RaiseNotification("BeforeAddSignatureTimestamp", "");

							self.RaiseHook(0, ComponentName + ".BeforeAddSignatureTimestamp.JAdESSignatureProcessor", FSignatureProcessor);
							self.RaiseHook(0, ComponentName + ".BeforeAddSignatureTimestamp.JAdESSignatureInfo", sigInfo);

							self.AddTimestamp(sigInfo, context.Data, 12);
						}

						if ((context.Data.Level == 3) || (context.Data.Level == 4))
						{
							self.RaiseHook(0, ComponentName + ".BeforeAddValidationDataValues.JAdESSignatureProcessor", FSignatureProcessor);
							self.RaiseHook(0, ComponentName + ".BeforeAddValidationDataValues.JAdESSignatureInfo", sigInfo);

							// AttachKnownData and DetachKnownData bracket each validation-data
							// step, so the known collections are attached only during that step.
							self.AttachKnownData();
							try
							{
								self.AddValidationDataValues(sigInfo, context.Data);
							}
							finally
							{
								self.DetachKnownData();
							}
						}

						if (context.Data.Level == 4)
						{
							RaiseNotification("BeforeAddArchiveTimestamp", "");

							self.RaiseHook(0, ComponentName + ".BeforeAddArchiveTimestamp.JAdESSignatureProcessor", FSignatureProcessor);
							self.RaiseHook(0, ComponentName + ".BeforeAddArchiveTimestamp.JAdESSignatureInfo", sigInfo);

							self.AddTimestamp(sigInfo, context.Data, 7);

							self.RaiseHook(0, ComponentName + ".BeforeAddTimestampValidationData.JAdESSignatureProcessor", FSignatureProcessor);
							self.RaiseHook(0, ComponentName + ".BeforeAddTimestampValidationData.JAdESSignatureInfo", sigInfo);

							self.AttachKnownData();
							try
							{
								self.AddTimestampValidationData(sigInfo, context.Data);
							}
							finally
							{
								self.DetachKnownData();
							}
						}

						success = true;
					}
					catch (Exception signError)
					{
						// Failures during signing go to HandleException; success stays false, and
						// that value is what EndUpdate receives.
						ErrorLogger.HandleException(signError, "Failed to sign data");
					}

					// With OpenCount above one, ResetAndExtractSignatures refreshes the loaded
					// signatures after the change.
					if (OpenCount > 1)
					{
						self.ResetAndExtractSignatures();
					}
				}
				finally
				{
					// EndUpdate runs on every path with the outcome flag. The async state is then
					// saved and the settings freed whether or not signing succeeded.
					self.EndUpdate(success);

					if (asyncState != null)
					{
						MemoryStream stateStream = new MemoryStream();
						try
						{
							// ExternalCrypto.Mode 4 selects JSON encoding of the state and any
							// other mode selects XML. SignAsyncEnd and ExtractAsyncData read the
							// state back using the same Mode test.
							if (ExternalCrypto.Mode == 4)
							{
								asyncState.SaveToStream(stateStream, SBDCJSONEnc.__Global.DCJSONEncoding());
							}
							else
							{
								asyncState.SaveToStream(stateStream, SBDCXMLEnc.__Global.DCXMLEncoding());
							}

							result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stateStream));
						}
						finally
						{
							Object tmpState = asyncState;
							
							ErrorUtils.FreeAndNil(ref tmpState);
							
							asyncState = (TElDCAsyncState) tmpState;

							Object tmpStream = stateStream;
							
							ErrorUtils.FreeAndNil(ref tmpStream);
							
							stateStream = (MemoryStream) tmpStream;
						}
					}
					else
					{
						result = "";
					}
					
					// DetachKnownData is called here on every path, in addition to the calls
					// paired with AttachKnownData above.
					self.DetachKnownData();
					
					Object tmpSettings = settings;
					
					ErrorUtils.FreeAndNil(ref tmpSettings);
					
					settings = (TElJAdESSignatureSettings) tmpSettings;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}

			return result;
		}

		/// <summary>
		/// Produces the signature value for a hash during remote signing by raising the
		/// ExternalSign event and decoding the handler's answer. It builds a parameter string from
		/// the remote settings and encodes the hash. For ExternalCrypto.Mode 3 or 4, it wraps the
		/// request and unwraps the reply through AlgorithmMapper. Any exception yields an empty
		/// array.
		/// </summary>
		internal static Byte[] ComputeRemoteSignedHash(ref JAdESSigner.RemoteSignContext context, Byte[] hash)
		{
			try
			{
				String[] signedData;
				String signParams = "";

				String hashAlgorithm = context.Signer.NewSignature.HashAlgorithm;

				String dataToSign;

				// Without settings, signParams stays empty. Example: ExternalHashCalculation false
				// and PKCS1 without PSS gives "InputIsHash=1;Scheme=PKCS1".
				if (context.Settings != null)
				{
					if (context.Settings.RemoteSigningParams.ExternalHashCalculation)
					{
						signParams = "InputIsHash=0";
					}
					else
					{
						signParams = "InputIsHash=1";
					}

					if (context.Settings.RemoteSigningParams.SignatureType == TSBRemoteSignatureType.rstPKCS1)
					{
						if (context.Settings.UsePSS)
						{
							signParams += ";Scheme=PSS";

							Int32 mgfAlgorithm, saltSize;

							// The salt size and MGF id follow the hash id: 0x20, 0x30 or 0x40
							// bytes (32, 48 or 64), and unknown ids take the first pair. Example:
							// id 28933 appends
							// ";Scheme=PSS;SaltSize=48;TrailerField=1;MGFAlgorithm=517".
							switch (AlgorithmMapper.GetAlgorithmId(hashAlgorithm))
							{
								case 28932: mgfAlgorithm = 516; saltSize = 0x20; break;
								case 28933: mgfAlgorithm = 517; saltSize = 0x30; break;
								case 28934: mgfAlgorithm = 518; saltSize = 0x40; break;
								default: mgfAlgorithm = 516; saltSize = 0x20; break;
							}
							
							Int32 trailerField = 1;
							signParams += ";SaltSize=" + ErrorUtils.IntToStr(saltSize) + ";TrailerField=" + ErrorUtils.IntToStr(trailerField) + ";MGFAlgorithm=" + ErrorUtils.IntToStr(mgfAlgorithm);
						}
						else
						{
							signParams += ";Scheme=PKCS1";
						}
					}
				}

				if ((context.Signer.ExternalCrypto.Mode == 3) || (context.Signer.ExternalCrypto.Mode == 4))
				{
					CrlManagerOptions options = context.Signer.ExternalCrypto;
					String operationId = "";
					String algorithm = hashAlgorithm;
					String parameters = signParams;
					Byte[] data = hash;
					Int32 offset = 0;
					// A null hash is encoded with length 0 rather than dereferenced.
					Byte[] lengthSource = hash;

					dataToSign = AlgorithmMapper.PrepareExternalData(options, operationId, algorithm, parameters, ErrorUtils.EncodeBytes(data, offset, (lengthSource != null) ? (lengthSource.Length) : 0));
				}
				else
				{
					Byte[] data = hash;
					Int32 offset = 0;
					Byte[] lengthSource = hash;

					dataToSign = ErrorUtils.EncodeBytes(data, offset, (lengthSource != null) ? (lengthSource.Length) : 0);
				}
				
				// A one-element array acts as an output slot: the event handler stores the signed
				// data in element 0, which GetFirst reads back.
				signedData = ErrorUtils.SingleItemArray("");
				context.Signer.RaiseExternalSign("", hashAlgorithm, signParams, dataToSign, signedData);
				
				// The reply is unwrapped under the same Mode test used when the request was
				// prepared, so wrapping and unwrapping stay paired.
				if ((context.Signer.ExternalCrypto.Mode == 3) || (context.Signer.ExternalCrypto.Mode == 4))
				{
					return AlgorithmCodec.DecodeData(AlgorithmMapper.ProcessExternalResult(context.Signer.ExternalCrypto, ErrorUtils.GetFirst(signedData)));
				}
				else
				{
					return AlgorithmCodec.DecodeData(ErrorUtils.GetFirst(signedData));
				}
			}
			catch (Exception)
			{
				return ErrorUtils.EmptyArray();
			}
		}

		/// <summary>
		/// Builds a new TElJAdESSignatureSettings from the pending SignatureData and the owner's
		/// flags; the caller owns it and must free it. Level 0 gets only the hash, key, header and
		/// certificate settings. Higher levels also get the version, signed data, signing time,
		/// production place, policy and signer attributes.
		/// </summary>
		internal static TElJAdESSignatureSettings BuildSignatureSettings(ref JAdESSigner.SignContext context)
		{
			TElJAdESSigPolicyQualifier qualifier;
			TElJAdESSignatureSettings settings = new TElJAdESSignatureSettings();

			settings.HashAlgorithm = AlgorithmMapper.GetAlgorithmId(context.Data.HashAlgorithm);
			settings.UsePSS = context.Data.UsePSS;

			// Remote mode accepts only AsyncSignMethod 0. It then sets PKCS1 remote signing and
			// copies the external hash-calculation flag.
			if (context.isRemote)
			{
				if (context.owner.ExternalCrypto.AsyncSignMethod == 0)
				{
					settings.RemoteSigningParams.SignatureType = TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					ErrorUtils.RaiseError(1048578, "Unsupported async sign method");
				}

				settings.RemoteSigningParams.ExternalHashCalculation = context.owner.ExternalCrypto.ExternalHashCalculation;
				settings.RemoteSigningMode = true;
			}

			settings.SigningCertIncludeValue = context.owner.signingCertIncludeValue;
			settings.SigningCertIncludeThumbprint = context.owner.signingCertIncludeThumbprint;
			settings.SigningCertIncludeIssuerSerial = context.owner.signingCertIncludeIssuerSerial;
			settings.SigningChainIncludeValues = context.owner.signingChainIncludeValues;
			settings.SigningChainIncludeThumbprints = context.owner.signingChainIncludeThumbprints;

			// An empty SigningCertDigestAlgorithm reuses the signature's hash id, and the chain
			// digest always follows the certificate digest.
			if (ErrorUtils.IsEmpty(context.Data.SigningCertDigestAlgorithm))
			{
				settings.SigningCertDigestAlgorithm = settings.HashAlgorithm;
			}
			else
			{
				settings.SigningCertDigestAlgorithm = AlgorithmMapper.GetAlgorithmId(context.Data.SigningCertDigestAlgorithm);
			}
			
			settings.SigningChainDigestAlgorithm = settings.SigningCertDigestAlgorithm;

			settings.SigningCertURL = context.Data.SigningCertURL;
			settings.CustomKeyId = context.Data.KeyId;
			settings.DataBase64 = context.Data.DataBase64;
			settings.ObjectType = context.Data.ObjectType;
			settings.ContentType = context.Data.ContentType;

			// An empty ContentType falls back to the owner's OutputFile value.
			if (ErrorUtils.IsEmpty(settings.ContentType))
			{
				settings.ContentType = context.owner.OutputFile;
			}

			if (!ErrorUtils.IsEmpty(context.Data.ProtectedHeader))
			{
				settings.ProtectedHeader.SetText(context.Data.ProtectedHeader);
			}

			if (!ErrorUtils.IsEmpty(context.Data.UnprotectedHeader))
			{
				settings.UnprotectedHeader.SetText(context.Data.UnprotectedHeader);
			}

			if (context.Data.Level != 0)
			{
				settings.JAdESVersion = JAdESHelper.ParseJAdESVersion(context.Data.JAdESVersion);
				settings.SignedDataType = JAdESHelper.GetJAdESSignedDataTypeNative(context.Data.SignedDataType);
				JAdESHelper.LoadJAdESObjectFromString(settings.SignedData, context.Data.SignedDataText);

				// An empty claimed signing time is replaced with the current UTC time at the
				// moment the settings are built.
				if (ErrorUtils.IsEmptyDate(context.Data.ClaimedSigningTime))
				{
					settings.ClaimedSigningTime = SBDateUtils.__Global.DateTimeUtcNow();
				}
				else
				{
					settings.ClaimedSigningTime = context.Data.ClaimedSigningTime;
				}

				JAdESHelper.LoadJAdESObjectFromString(settings.ProductionPlace, context.Data.ProductionPlace);
				
				settings.PolicyId.Id.Id = context.Data.PolicyID;
				settings.PolicyId.Id.Description = context.Data.PolicyDescription;

				// The policy digest is set only when both the algorithm name and a non-empty hash
				// are present; the hash array is cloned.
				if (!ErrorUtils.IsEmpty(context.Data.PolicyHashAlgorithm) && (context.Data.PolicyHash != null) && (context.Data.PolicyHash.Length > 0))
				{
					settings.PolicyId.DigestValue = SBBufferUtils.__Global.CloneArray(context.Data.PolicyHash);
					settings.PolicyId.DigestAlgorithm = AlgorithmMapper.GetAlgorithmId(context.Data.PolicyHashAlgorithm);
				}

				// Up to two qualifiers are added. One holds the policy URI. The other holds a user
				// notice, added when explicit text, an organization or any notice numbers are
				// present.
				if (!ErrorUtils.IsEmpty(context.Data.PolicyURI))
				{
					qualifier = new TElJAdESSigPolicyQualifier();
					settings.PolicyId.SigPolicyQualifiers.Add(qualifier);
					qualifier.SPURI = context.Data.PolicyURI;
				}

				if (!SBStrUtils.__Global.StringIsEmpty(context.Data.PolicyExplicitText) || !SBStrUtils.__Global.StringIsEmpty(context.Data.PolicyNoticeOrganization) ||
					((context.Data.PolicyNoticeNumbers != null) && (context.Data.PolicyNoticeNumbers.Length > 0)))
				{
					qualifier = new TElJAdESSigPolicyQualifier();
					settings.PolicyId.SigPolicyQualifiers.Add(qualifier);

					qualifier.SPUserNotice.ExplicitText = context.Data.PolicyExplicitText;
					qualifier.SPUserNotice.NoticeRef.Organization = context.Data.PolicyNoticeOrganization;
					qualifier.SPUserNotice.NoticeRef.NoticeNumbers = context.Data.PolicyNoticeNumbers;
				}

				// Signer attributes and commitments reach the settings by saving them to text and
				// loading that text into the settings' own objects.
				JAdESHelper.LoadJAdESObjectFromString(settings.SignerAttrs, JAdESHelper.SaveJAdESObjectToString(context.Data.FSignerAttrs));
				JAdESHelper.LoadJAdESArrayFromString(settings.SignerCommitments, JAdESHelper.SaveJAdESArrayToString(context.Data.FSignerCommitments));
			}

			return settings;
		}

		/// <summary>
		/// Raises a signature one level at a time until it reaches ToLevel. Example: going from
		/// level 1 to 4 adds a signature timestamp, then validation values, timestamp validation
		/// data, an archive timestamp and timestamp validation data again. Going from 2 to 3 adds
		/// only the middle two. A level at or above ToLevel, or level 0, changes nothing.
		/// </summary>
		internal void UpgradeSignature(TElJAdESSignatureInfo ASigInfo, SignatureData ASignature, Int32 ToLevel)
		{
			JAdESSigner self = this;

			Int32 level = ASignature.Level;
			if (level >= ToLevel)
			{
				return;
			}
			
			if (level == 1)
			{
				self.AddTimestamp(ASigInfo, ASignature, 12);
				
				level = 2;
				if (level >= ToLevel)
				{
					return;
				}
			}

			if (level == 2)
			{
				self.AddValidationDataValues(ASigInfo, ASignature);
				self.AddTimestampValidationData(ASigInfo, ASignature);
				
				level = 3;
				if (level >= ToLevel)
				{
					return;
				}
			}

			if (level == 3)
			{
				self.AddTimestamp(ASigInfo, ASignature, 7);
				self.AddTimestampValidationData(ASigInfo, ASignature);
			}
		}

		/// <summary>
		/// Forwards to the event sink only when one is set. response and handled are arrays the
		/// handler fills in place.
		/// </summary>
		protected internal override void RaiseTimestampRequest(String tsa, String request, String[] response, Boolean[] handled)
		{
			if (EventSink != null)
			{
				((ITimestampEvents3) EventSink).FireTimestampRequest(tsa, request, response, handled);
			}
		}

		/// <summary>
		/// Raised by ComputeRemoteSignedHash; the handler writes its answer into signedData[0].
		/// </summary>
		protected internal override void RaiseExternalSign(String operationId, String hashAlgorithm, String pars, String data, String[] signedData)
		{
			if (EventSink != null)
			{
				((ITimestampEvents3) EventSink).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
			}
		}

		/// <summary>
		/// Swaps ObjectType between "jose" and "jose+json" based on the format before the change.
		/// Example: leaving compact serialization with ObjectType "jose" sets "jose+json". Other
		/// ObjectType values are left alone, and nothing happens when the value is unchanged.
		/// </summary>
		public override void SetCompactFormat(Boolean value)
		{
			if (CompactSerialization != value)
			{
				SignatureData signature = (SignatureData) NewSignature;

				if (CompactSerialization && (signature.ObjectType == "jose"))
				{
					signature.ObjectType = "jose+json";
				}
				else if (!CompactSerialization && (signature.ObjectType == "jose+json"))
				{
					signature.ObjectType = "jose";
				}

				CompactSerialization = value;
			}
		}

		/// <summary>
		/// Returns the pending NewSignature object itself, so edits to the result affect the next
		/// sign.
		/// </summary>
		public SignatureData GetSignatureData()
		{
			SignatureData result = (SignatureData) NewSignature;
			return result;
		}

		/// <summary>
		/// Copies the values into the pending signature instead of replacing the object.
		/// </summary>
		public void SetSignatureData(SignatureData Value)
		{
			NewSignature.CopyFrom(Value);
		}

		/// <summary>
		/// Returns this signer's extended properties as text through the descriptor's encoders.
		/// Names are matched with SameText, and unknown names go to the base class.
		/// </summary>
		protected internal override String GetExtendedProperty(String name)
		{
			String result;
			if (ErrorUtils.SameText(name, "SigningCertIncludeValue"))
			{
				result = GetDescriptor().BoolToStr(signingCertIncludeValue);
			}
			else if (ErrorUtils.SameText(name, "SigningCertIncludeThumbprint"))
			{
				result = GetDescriptor().BoolToStr(signingCertIncludeThumbprint);
			}
			else if (ErrorUtils.SameText(name, "SigningCertIncludeIssuerSerial"))
			{
				result = GetDescriptor().BoolToStr(signingCertIncludeIssuerSerial);
			}
			else if (ErrorUtils.SameText(name, "SigningChainIncludeValues"))
			{
				result = GetDescriptor().BoolToStr(signingChainIncludeValues);
			}
			else if (ErrorUtils.SameText(name, "SigningChainIncludeThumbprints"))
			{
				result = GetDescriptor().BoolToStr(signingChainIncludeThumbprints);
			}
			else if (ErrorUtils.SameText(name, "AddSignedDataTimestamp"))
			{
				result = GetDescriptor().BoolToStr(addSignedDataTimestamp);
			}
			else if (ErrorUtils.SameText(name, "IgnoreTimestampFailure"))
			{
				result = GetDescriptor().BoolToStr(ignoreTimestampFailure);
			}
			else if (ErrorUtils.SameText(name, "IncludeKnownRevocationInfoToSignature"))
			{
				result = GetDescriptor().BoolToStr(includeKnownRevocationInfo);
			}
			else if (ErrorUtils.SameText(name, "ValidationDataRefsHashAlgorithm"))
			{
				result = GetDescriptor().EncodeString(validationDataRefsHashAlgorithm);
			}
			else if (ErrorUtils.SameText(name, "ValidationDataRefsDetails"))
			{
				result = GetDescriptor().EncodeString(JAdESHelper.RefsDetailsToString(validationDataRefsDetails));
			}
			else if (ErrorUtils.SameText(name, "ValidationDataValuesDetails"))
			{
				result = GetDescriptor().EncodeString(JAdESHelper.ValuesDetailsToString(validationDataValuesDetails));
			}
			else if (ErrorUtils.SameText(name, "TimestampValidationDataDetails"))
			{
				result = GetDescriptor().EncodeString(JAdESHelper.TimestampDetailsToString(timestampValidationDataDetails));
			}
			else
			{
				result = base.GetExtendedProperty(name);
			}

			return result;
		}

		/// <summary>
		/// Inverse of GetExtendedProperty. Hash names are normalized before they are stored, and
		/// each detail parser also receives the current mask.
		/// </summary>
		protected internal override void SetExtendedProperty(String name, String value)
		{
			if (ErrorUtils.SameText(name, "SigningCertIncludeValue"))
			{
				signingCertIncludeValue = GetDescriptor().StrToBool(value);
			}
			else if (ErrorUtils.SameText(name, "SigningCertIncludeThumbprint"))
			{
				signingCertIncludeThumbprint = GetDescriptor().StrToBool(value);
			}
			else if (ErrorUtils.SameText(name, "SigningCertIncludeIssuerSerial"))
			{
				signingCertIncludeIssuerSerial = GetDescriptor().StrToBool(value);
			}
			else if (ErrorUtils.SameText(name, "SigningChainIncludeValues"))
			{
				signingChainIncludeValues = GetDescriptor().StrToBool(value);
			}
			else if (ErrorUtils.SameText(name, "SigningChainIncludeThumbprints"))
			{
				signingChainIncludeThumbprints = GetDescriptor().StrToBool(value);
			}
			else if (ErrorUtils.SameText(name, "AddSignedDataTimestamp"))
			{
				addSignedDataTimestamp = GetDescriptor().StrToBool(value);
			}
			else if (ErrorUtils.SameText(name, "IgnoreTimestampFailure"))
			{
				ignoreTimestampFailure = GetDescriptor().StrToBool(value);
			}
			else if (ErrorUtils.SameText(name, "IncludeKnownRevocationInfoToSignature"))
			{
				includeKnownRevocationInfo = GetDescriptor().StrToBool(value);
			}
			else if (ErrorUtils.SameText(name, "ValidationDataRefsHashAlgorithm"))
			{
				validationDataRefsHashAlgorithm = AlgorithmCodec.NormalizeHashName(GetDescriptor().DecodeString(value));
			}
			else if (ErrorUtils.SameText(name, "ValidationDataRefsDetails"))
			{
				validationDataRefsDetails = JAdESHelper.ParseRefsDetails(GetDescriptor().DecodeString(value), validationDataRefsDetails);
			}
			else if (ErrorUtils.SameText(name, "ValidationDataValuesDetails"))
			{
				validationDataValuesDetails = JAdESHelper.ParseValuesDetails(GetDescriptor().DecodeString(value), validationDataValuesDetails);
			}
			else if (ErrorUtils.SameText(name, "TimestampValidationDataDetails"))
			{
				timestampValidationDataDetails = JAdESHelper.ParseTimestampDetails(GetDescriptor().DecodeString(value), timestampValidationDataDetails);
			}
			else
			{
				base.SetExtendedProperty(name, value);
			}
		}

		/// <summary>
		/// Every instance shares the single SignerFactory created in its static constructor.
		/// </summary>
		public override ComponentHost.ValueConverter GetDescriptor()
		{
			return SignerFactory.Instance8;
		}

		/// <summary>
		/// Descriptor and factory for the component: it reports JAdESSigner as its type and creates
		/// instances for a given owner and manager.
		/// </summary>
		public class SignerFactory : JAdESSignatureComponent.ComponentDescriptor
		{
			public static readonly SignerFactory Instance8;

			static SignerFactory()
			{
				Instance8 = new SignerFactory();
			}
			protected internal SignerFactory()
			{
			}

			public override Type GetComponentType()
			{
				return typeof(JAdESSigner);
			}

			public override Object CreateInstance(Object owner, Object manager)
			{
				return new JAdESSigner(owner, manager);
			}
		}

		/// <summary>
		/// Bundles the signature data, the remote flag and the owner for the static
		/// BuildSignatureSettings.
		/// </summary>
		internal struct SignContext
		{
			public SignatureData Data;
			public Boolean isRemote;
			public JAdESSigner owner;
		}

		/// <summary>
		/// Sets the event sink only when the owner implements ITimestampEvents3. It wires the
		/// processor's remote-sign event to this instance and sets the property defaults.
		/// </summary>
		public JAdESSigner(object owner, object manager) : base(owner, manager)
		{
			if (owner is ITimestampEvents3)
			{
				EventSink = ((ITimestampEvents3) owner) as ISignatureChainEvents;
			}

			ComponentName = "JAdESSigner";
			RequiresInput = false;

			FSignatureProcessor.OnRemoteSign += new TSBJAdESRemoteSignEvent(tsbJAdESRemoteSignEventCallback);

			signingCertIncludeValue = true;
			signingCertIncludeThumbprint = false;
			signingCertIncludeIssuerSerial = false;
			signingChainIncludeValues = true;
			signingChainIncludeThumbprints = false;
			addSignedDataTimestamp = false;
			ignoreTimestampFailure = false;
			includeKnownRevocationInfo = false;
			validationDataRefsDetails = 63;
			validationDataValuesDetails = 63;
			timestampValidationDataDetails = 7;
			validationDataRefsHashAlgorithm = ErrorUtils.EmptyString();
		}

		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}

		/// <summary>
		/// Starts an empty document. It raises if any input file, stream or bytes are set, or if
		/// something is already open. It then resets the processor, keeping its Detached and
		/// JAdESOptions values, and increments OpenCount.
		/// </summary>
		[ActionAttribute("CreateNew")]
		public void CreateNew()
		{
			Boolean inputSpecified;

			if (!SBStrUtils.__Global.StringIsEmpty(InputFile) || (InputStream != null))
			{
				inputSpecified = true;
			}
			else
			{
				Byte[] inputBytes = InputBytes;
				inputSpecified = (inputBytes != null) && (inputBytes.Length > 0);
			}

			if (inputSpecified)
			{
				ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
			}

			if (OpenCount > 0)
			{
				ErrorUtils.RaiseError(1048579, "Invalid component state");
			}

			try
			{
				Boolean detached = FSignatureProcessor.Detached;
				Int32 options = FSignatureProcessor.JAdESOptions;

				FSignatureProcessor.Reset();

				FSignatureProcessor.Detached = detached;
				FSignatureProcessor.JAdESOptions = options;

				OpenCount += 1;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Marks the pending signature as SignedDataType 1 and appends one header name; each call
		/// adds another.
		/// </summary>
		[ActionAttribute("AddSignedHTTPHeaderField")]
		public void AddSignedHttpHeaderField(String headerName)
		{
			SignatureData signature = (SignatureData) NewSignature;

			signature.SignedDataType = 1;
			signature.FSignedData.Params.Add(headerName);
		}

		/// <summary>
		/// Sets SignedDataType 2 and appends a name and content type as a pair, so the two lists
		/// grow together.
		/// </summary>
		[ActionAttribute("AddSignedObject")]
		public void AddSignedObject(String objectName, String contentType)
		{
			SignatureData signature = (SignatureData) NewSignature;

			signature.SignedDataType = 2;
			signature.FSignedData.Params.Add(objectName);
			signature.FSignedData.ContentTypes.Add(contentType);
		}

		/// <summary>
		/// Sets SignedDataType 3 and stores a precomputed hash. The hash algorithm id comes from
		/// the signature's HashAlgorithm at call time, so that property must be set before this
		/// call.
		/// </summary>
		[ActionAttribute("AddSignedObjectHash")]
		public void AddSignedObjectHash(String objectName, String contentType, Byte[] hash)
		{
			SignatureData signature = (SignatureData) NewSignature;

			signature.SignedDataType = 3;
			signature.FSignedData.Params.Add(objectName);
			signature.FSignedData.ContentTypes.Add(contentType);
			signature.FSignedData.HashAlgorithm = AlgorithmMapper.GetAlgorithmId(signature.HashAlgorithm);
			signature.FSignedData.HashValues.Add(hash);
		}

		/// <summary>
		/// Local synchronous sign; it requires a signing certificate with a private key.
		/// </summary>
		[ActionAttribute("Sign")]
		public void Sign()
		{
			JAdESSigner self = this;
			self.SignCore(false, false);
		}

		/// <summary>
		/// Remote sign; the signature value arrives through the ExternalSign event via
		/// ComputeRemoteSignedHash.
		/// </summary>
		[ActionAttribute("SignExternal")]
		public void SignExternal()
		{
			JAdESSigner self = this;
			self.SignCore(true, false);
		}

		/// <summary>
		/// Starts an async sign and returns the serialized state; levels other than 0 and 1 raise.
		/// </summary>
		[ActionAttribute("SignAsyncBegin")]
		public String SignAsyncBegin()
		{
			JAdESSigner self = this;
			String asyncRequest = self.SignCore(false, true);
			return asyncRequest;
		}

		/// <summary>
		/// Completes an async sign from the reply. It finds the state for
		/// ExternalCrypto.AsyncDocumentID, decoded as JSON when Mode is 4, lets the processor
		/// finish it, and stores the encoded signature in UTF-8 as SignatureBytes.
		/// </summary>
		[ActionAttribute("SignAsyncEnd")]
		public void SignAsyncEnd(String asyncReply)
		{
			JAdESSigner self = this;

			// The outputs are cleared first so a failure leaves no stale result.
			OutputBytes = ErrorUtils.EmptyArray();
			((SignatureData) NewSignature).SignatureBytes = ErrorUtils.EmptyArray();

			try
			{
				TElDCAsyncState asyncState;
				TElJAdESSignatureInfo sigInfo;

				Boolean success = false;

				self.LoadSignatures(true, true);
				try
				{
					asyncState = AsyncStateRegistry.FindStateByDocumentID(asyncReply, ExternalCrypto.AsyncDocumentID, (ExternalCrypto.Mode == 4));
					try
					{
						self.RaiseHook(0, (ComponentName + ".BeforeCompleteAsyncSign.JAdESSignatureProcessor"), FSignatureProcessor);
						sigInfo = FSignatureProcessor.CompleteAsyncSign(asyncState);

						((SignatureData) NewSignature).SignatureBytes = SBStrUtils.__Global.StrToUTF8(sigInfo.EncodedSignature);
					}
					finally
					{
						Object tmpState = asyncState;
						
						ErrorUtils.FreeAndNil(ref tmpState);
						
						asyncState = (TElDCAsyncState) tmpState;
					}

					success = true;

					if (OpenCount > 1)
					{
						self.ResetAndExtractSignatures();
					}
				}
				finally
				{
					// CurrentSignature points back at the pending signature on every path.
					self.EndUpdate(success);
					
					CurrentSignature = NewSignature;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Reads the additional data carried in an async reply and returns it as UTF-8 text,
		/// without loading or changing any signatures.
		/// </summary>
		[ActionAttribute("ExtractAsyncData")]
		public String ExtractAsyncData(String asyncReply)
		{
			String result = null;

			JAdESSigner self = this;

			try
			{
				Byte[] additionalData;

				TElDCAsyncState asyncState = AsyncStateRegistry.FindStateByDocumentID(asyncReply, ExternalCrypto.AsyncDocumentID,
					(ExternalCrypto.Mode == 4));
				try
				{
					self.RaiseHook(0, (ComponentName + ".BeforeExtractAsyncData.AsyncState"), asyncState);
					additionalData = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
					result = SBStrUtils.__Global.UTF8ToStr(additionalData);
				}
				finally
				{
					Object tmpState = asyncState;
					
					ErrorUtils.FreeAndNil(ref tmpState);
					
					asyncState = (TElDCAsyncState) tmpState;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}

			return result;
		}

		/// <summary>
		/// Adds timestamp validation data to the signature at index. Every index-based action
		/// follows this flow: clear IsChanged, load, check that index is in range, reject level 0,
		/// apply settings, raise hooks and do the work. It then passes IsChanged to EndUpdate, so
		/// only a helper that completed marks a change.
		/// </summary>
		[ActionAttribute("AddTimestampValidationData")]
		public void AddTimestampValidationData2(Int32 index)
		{
			JAdESSigner self = this;

			OutputBytes = ErrorUtils.EmptyArray();

			try
			{
				IsChanged = false;
				self.LoadSignatures(true, false);
				try
				{
					// An out-of-range index raises before CurrentSignature is touched.
					if ((index < 0) || (index >= self.Signatures.Count))
					{
						ErrorUtils.RaiseGenericError("Failed to load signature data");
					}

					CurrentSignature = SignatureList.Get(index);

					TElJAdESSignatureInfo sigInfo;

					SignatureData signature = (SignatureData) CurrentSignature;
					sigInfo = self.GetNativeSignature(index);

					if (signature.Level == 0)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a JAdES signature");
					}

					self.ApplyProcessorSettings(false);
					self.RaiseHook(0, (ComponentName + ".BeforeAddTimestampValidationData.JAdESSignatureProcessor"), FSignatureProcessor);
					self.RaiseHook(0, (ComponentName + ".BeforeAddTimestampValidationData.JAdESSignatureInfo"), sigInfo);

					self.AttachKnownData();
					try
					{
						self.AddTimestampValidationData(sigInfo, signature);
					}
					finally
					{
						self.DetachKnownData();
					}

					if (OpenCount > 1)
					{
						self.ResetAndExtractSignatures();
					}
				}
				finally
				{
					self.EndUpdate(IsChanged);
					
					CurrentSignature = NewSignature;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Same flow as AddTimestampValidationData2, adding validation data references instead.
		/// </summary>
		[ActionAttribute("AddValidationDataRefs")]
		public void AddValidationDataRefs2(Int32 index)
		{
			JAdESSigner self = this;

			OutputBytes = ErrorUtils.EmptyArray();

			try
			{
				IsChanged = false;
				self.LoadSignatures(true, false);
				try
				{
					if ((index < 0) || (index >= self.Signatures.Count))
					{
						ErrorUtils.RaiseGenericError("Failed to load signature data");
					}

					CurrentSignature = SignatureList.Get(index);

					TElJAdESSignatureInfo sigInfo;

					SignatureData signature = (SignatureData) CurrentSignature;
					sigInfo = self.GetNativeSignature(index);

					if (signature.Level == 0)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a JAdES signature");
					}

					self.ApplyProcessorSettings(false);
					self.RaiseHook(0, (ComponentName + ".BeforeAddValidationDataRefs.JAdESSignatureProcessor"), FSignatureProcessor);
					self.RaiseHook(0, (ComponentName + ".BeforeAddValidationDataRefs.JAdESSignatureInfo"), sigInfo);

					self.AttachKnownData();
					try
					{
						self.AddValidationDataRefs(sigInfo, signature);
					}
					finally
					{
						self.DetachKnownData();
					}

					if (OpenCount > 1)
					{
						self.ResetAndExtractSignatures();
					}
				}
				finally
				{
					self.EndUpdate(IsChanged);
					
					CurrentSignature = NewSignature;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Same flow as the other index-based actions, adding validation data values.
		/// </summary>
		[ActionAttribute("AddValidationDataValues")]
		public void AddValidationDataValues2(Int32 index)
		{
			JAdESSigner self = this;

			OutputBytes = ErrorUtils.EmptyArray();

			try
			{
				IsChanged = false;
				self.LoadSignatures(true, false);
				try
				{
					if ((index < 0) || (index >= self.Signatures.Count))
					{
						ErrorUtils.RaiseGenericError("Failed to load signature data");
					}

					CurrentSignature = SignatureList.Get(index);

					TElJAdESSignatureInfo sigInfo;

					SignatureData signature = (SignatureData) CurrentSignature;
					sigInfo = self.GetNativeSignature(index);

					if (signature.Level == 0)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a JAdES signature");
					}

					self.ApplyProcessorSettings(false);
					self.RaiseHook(0, (ComponentName + ".BeforeAddValidationDataValues.JAdESSignatureProcessor"), FSignatureProcessor);
					self.RaiseHook(0, (ComponentName + ".BeforeAddValidationDataValues.JAdESSignatureInfo"), sigInfo);

					self.AttachKnownData();
					try
					{
						self.AddValidationDataValues(sigInfo, signature);
					}
					finally
					{
						self.DetachKnownData();
					}

					if (OpenCount > 1)
					{
						self.ResetAndExtractSignatures();
					}
				}
				finally
				{
					self.EndUpdate(IsChanged);
					
					CurrentSignature = NewSignature;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Adds one timestamp of timestampType (12, 13, 14 or 7) to the signature at index; other
		/// types raise inside AddTimestamp.
		/// </summary>
		[ActionAttribute("Timestamp")]
		public void Timestamp(Int32 index, Int32 timestampType)
		{
			JAdESSigner self = this;
			OutputBytes = ErrorUtils.EmptyArray();

			try
			{
				IsChanged = false;
				self.LoadSignatures(true, false);
				try
				{
					if ((index < 0) || (index >= self.Signatures.Count))
					{
						ErrorUtils.RaiseGenericError("Failed to load signature data");
					}

					CurrentSignature = SignatureList.Get(index);

					TElJAdESSignatureInfo sigInfo;

					SignatureData signature = (SignatureData) CurrentSignature;
					sigInfo = self.GetNativeSignature(index);

					if (signature.Level == 0)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a JAdES signature");
					}
					
					JAdESSigner target = this;
					// The flag is true only for an archive timestamp (type 7) on a detached
					// processor with SignedDataType 0.
					target.ApplyProcessorSettings(self.FSignatureProcessor.Detached && (timestampType == 7) &&
						(signature.SignedDataType == 0));

					self.RaiseHook(0, (ComponentName + ".BeforeAddTimestamp.JAdESSignatureProcessor"), FSignatureProcessor);
					self.RaiseHook(0, (ComponentName + ".BeforeAddTimestamp.JAdESSignatureInfo"), sigInfo);

					self.AddTimestamp(sigInfo, signature, timestampType);

					if (OpenCount > 1)
					{
						self.ResetAndExtractSignatures();
					}
				}
				finally
				{
					self.EndUpdate(IsChanged);
					
					CurrentSignature = NewSignature;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Raises the signature at index to toLevel through UpgradeSignature, with the whole run
		/// inside one AttachKnownData/DetachKnownData pair.
		/// </summary>
		[ActionAttribute("Upgrade")]
		public void Upgrade(Int32 index, Int32 toLevel)
		{
			JAdESSigner self = this;
			OutputBytes = ErrorUtils.EmptyArray();

			try
			{
				IsChanged = false;
				self.LoadSignatures(true, false);
				try
				{
					if ((index < 0) || (index >= SignatureList.Count))
					{
						ErrorUtils.RaiseGenericError("Failed to load signature data");
					}

					CurrentSignature = SignatureList.Get(index);
					TElJAdESSignatureInfo sigInfo;
					SignatureData signature = (SignatureData) CurrentSignature;
					sigInfo = self.GetNativeSignature(index);

					if (signature.Level == 0)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a JAdES signature");
					}

					JAdESSigner target = this;
					// As in Timestamp, the flag is set only when upgrading to level 4 on a
					// detached processor with SignedDataType 0.
					target.ApplyProcessorSettings(self.FSignatureProcessor.Detached && (toLevel == 4) &&
						(signature.SignedDataType == 0));

					self.RaiseHook(0, (ComponentName + ".BeforeUpgrade.JAdESSignatureProcessor"), FSignatureProcessor);
					self.RaiseHook(0, (ComponentName + ".BeforeUpgrade.JAdESSignatureInfo"), sigInfo);

					self.AttachKnownData();
					
					try
					{
						self.UpgradeSignature(sigInfo, signature, toLevel);
					}
					finally
					{
						self.DetachKnownData();
					}

					if (OpenCount > 1)
					{
						self.ResetAndExtractSignatures();
					}
				}
				finally
				{
					self.EndUpdate(IsChanged);
					
					CurrentSignature = NewSignature;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.HandleException(E, "Operation failed");
			}
		}
	}
}
