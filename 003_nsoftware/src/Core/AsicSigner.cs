/*
 * Signs ASiC containers with CAdES or XAdES signatures or standalone timestamps, and adds
 * timestamps or upgrades to existing signature entries. Work runs in one of two modes chosen by
 * IsEditing. In the one-shot mode the container is opened, its signatures are loaded and verified
 * when Closing is set, it is changed, then compressed and closed. In the editing mode, started by
 * OpenDocument, sources and signatures go into a container that is already open. The container
 * raises callbacks hooked in PrepareContainer, and those callbacks build the signatures from
 * Settings (the NewSignature record) and the source fields. Asynchronous signing is split between
 * ExportAsyncState, which saves the state captured in FAsyncState, and CompleteAsyncSign, which
 * reopens the container and finishes its last signature.
 */
namespace Core {
	using System;
	using System.IO;

	[TypeInfoAttribute ("ASiCSigner", 8193, "")]
	public class AsicSigner : SignedDocument {
		/// <summary>
		/// Arguments for one timestamp operation, passed by ref from AddDocumentTimestamp through
		/// TimestampOpenDocument or TimestampContainer to ApplyTimestamp. SignatureId names the
		/// target entry and TimestampType selects the kind of timestamp added.
		/// </summary>
		internal struct TimestampRequest2 {
			public AsicSigner Signer;
			public string SignatureId;
			public int TimestampType;
		}

		/// <summary>
		/// Finds the entry whose position in a flattened walk over the container equals the index
		/// of SignatureId in NewSignatures, then adds the requested timestamp to it. Each CAdES
		/// entry, each XAdES entry and each standalone timestamp counts as one position, in
		/// container order. The SignatureRecords item at that same index is used as the record for
		/// the entry, so that list must follow the same order as the walk.
		/// </summary>
		internal static void ApplyTimestamp (ref TimestampRequest2 request) {
			SBASiCContainer.TElASiCSignature signature;
			AsicSignature record;
			SBASiCContainer.TElASiCCAdESSignature cadesSignature;
			SBASiCContainer.TElASiCXAdESSignature xadesSignature;
			SBCMS.TElCMSSignature cmsSignature;
			SBTSPClient.TElCustomTSPClient tspClient;
			int result;
			// A negative index means the converted id was not found among NewSignatures.
			int index = request.Signer.NewSignatures.IndexOfName (TspHelpers.ToSequenceName (request.SignatureId));
			if (index < 0) {
				TspHelpers.RaiseInvalidEntityLabel ();
			}

			// Covers an index past the end of NewSignatures, and a negative index if the call
			// above returns without throwing.
			if ((index < 0) || (index >= request.Signer.NewSignatures.Count)) {
				ValueUtilities.ThrowError ("Index out of bounds");
			}

			bool applied = false;
			try {
				// remaining drops by one for each entry visited, and the entry that takes it below
				// zero is the target. Example: index 2, with a CAdES signature holding two entries
				// followed by a XAdES signature. The CAdES entries take remaining to 1 and then 0
				// and are skipped. The XAdES entry takes it to -1 and is timestamped.
				int remaining = index;
				int signatureCount = request.Signer.FContainer.ASiCSignatureCount;
				for (int i = 0; i < signatureCount; i++) {
					signature = request.Signer.FContainer.get_ASiCSignatures (i);
					if (signature is SBASiCContainer.TElASiCCAdESSignature) {
						cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int entryCount = cadesSignature.SignatureEntryCount;
						for (int k = 0; k < entryCount; k++) {
							remaining--;
							if (remaining >= 0) {
								continue;
							}

							record = request.Signer.SignatureRecords.GetItemAt (index);
							// While the timestamp is added, ActiveNewSignature points at this
							// entry's record, so certificate-validator callbacks write their
							// results into it. The finally points it back at NewSignature even
							// when the timestamp call throws.
							request.Signer.ActiveNewSignature = record;
							try {
								cmsSignature = cadesSignature [k].Signature;
								tspClient = request.Signer.GetTSPClient ();
								result = 0;
								// TimestampType selects the call: 3 adds a signature timestamp and
								// 5 a content timestamp, while 4 and 6 to 9 add validation
								// timestamps of the listed kinds. Any other value throws after the
								// TSP client was fetched, and the finally still restores
								// ActiveNewSignature.
								switch (request.TimestampType) {
									case 3:
									result = cmsSignature.AddTimestamp (tspClient);
									break;
									case 5:
									result = cmsSignature.AddContentTimestamp (tspClient);
									break;
									case 4:
									result = cmsSignature.AddValidationTimestamp (tspClient, SBCMS.TSBCMSTimestampType.cvtESC);
									break;
									case 6:
									result = cmsSignature.AddValidationTimestamp (tspClient, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs);
									break;
									case 7:
									result = cmsSignature.AddValidationTimestamp (tspClient, SBCMS.TSBCMSTimestampType.cvtArchive);
									break;
									case 8:
									result = cmsSignature.AddValidationTimestamp (tspClient, SBCMS.TSBCMSTimestampType.cvtArchive2);
									break;
									case 9:
									result = cmsSignature.AddValidationTimestamp (tspClient, SBCMS.TSBCMSTimestampType.cvtArchive3);
									break;
									default:
									ValueUtilities.ThrowWithCode (1048578, "Invalid timestamp type");
									break;
								}

								// A nonzero result from the CMS call becomes an exception that
								// carries the result formatted as hex.
								if (result != 0) {
									ValueUtilities.ThrowFormattedWithCode (28311555, "Timestamping failed: 0x{0}", new object[]{ValueUtilities.ToHexString (result, 5)});
								}

								cadesSignature.UpdateSignature ();
							} finally {
								request.Signer.ActiveNewSignature = request.Signer.NewSignature;
							}

							// applied ends the inner loop here; the check after each container
							// signature then ends the outer loop.
							applied = true;
							break;
						}
					} else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
						xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int entryCount = xadesSignature.SignatureEntryCount;
						for (int k = 0; k < entryCount; k++) {
							remaining--;
							if (remaining >= 0) {
								continue;
							}

							record = request.Signer.SignatureRecords.GetItemAt (index);
							// A XAdES entry is processed only when the record's
							// AdesSignatureLevels passes IsAllowedChar. Otherwise the call throws
							// before ActiveNewSignature is changed.
							if (!TspHelpers.IsAllowedChar (record.AdesSignatureLevels)) {
								ValueUtilities.ThrowWithCode (1048579, "The signature is not a XAdES signature");
							}

							request.Signer.ActiveNewSignature = record;
							try {
								// The entry's own XAdES processor is first configured from the
								// signer's settings, then given the timestamp together with the
								// record and the requested type.
								request.Signer.SetupXAdESVerifier ((SBXMLAdESIntf.TElXAdESVerifier) xadesSignature [k].XAdESProcessor);
								request.Signer.AddTimestamp ((SBXMLAdESIntf.TElXAdESVerifier) xadesSignature [k].XAdESProcessor, record, request.TimestampType);
								xadesSignature.UpdateSignature ();
							} finally {
								request.Signer.ActiveNewSignature = request.Signer.NewSignature;
							}

							applied = true;
							break;
						}
					} else if (signature is SBASiCContainer.TElASiCTimestamp) {
						remaining--;
						if (remaining >= 0) {
							continue;
						}

						ValueUtilities.ThrowError ("Timestamping failed");
					}

					if (applied) {
						break;
					}
				}
			} catch (SecureBlackboxErrorBase) {
				throw;
			} catch (Exception ex) {
				StreamUtils.ThrowWithMessage (ex, "Timestamping failed");
			}

			// Reached when the index lies inside NewSignatures but the container holds fewer
			// entries than that, so the walk ends without finding a target.
			if (!applied) {
				ValueUtilities.ThrowError ("Index out of bounds");
			}
		}

		/// <summary>
		/// One-shot timestamping. The container is opened and its files and signatures are
		/// reloaded. Signatures are verified when Closing is set and at least one exists, the
		/// loaded event is raised, the timestamp is applied and the container is compressed.
		/// succeeded turns true only after compression, and CloseContainer receives it in the
		/// finally. Native storages are cleared on every exit.
		/// </summary>
		internal static void TimestampContainer (ref TimestampRequest2 request) {
			bool succeeded = false;
			try {
				request.Signer.OpenContainer ();
				try {
					request.Signer.ReloadFiles ();
					request.Signer.LoadSignatures ();
					if (request.Signer.Closing && (request.Signer.NewSignatures.Count > 0)) {
						request.Signer.VerifySignatures ();
					}

					request.Signer.RaiseContainerLoadedEvent ();
					ApplyTimestamp (ref request);
					request.Signer.InternalCompressContainer (request.Signer.FContainer, false);
					succeeded = true;
				} catch (SecureBlackboxErrorBase) {
					throw;
				} catch (Exception ex) {
					// Exceptions outside the library's error type go to RethrowIfError, which
					// decides how they surface.
					StreamUtils.RethrowIfError (ex);
				}
			} finally {
				request.Signer.ClearNativeStorages ();
				request.Signer.CloseContainer (succeeded);
			}
		}

		/// <summary>
		/// Editing-mode timestamping works on the container already opened by OpenDocument and
		/// neither compresses nor closes it. It is refused once SignOpenedDocument has set
		/// DocumentSigned in this session.
		/// </summary>
		internal static void TimestampOpenDocument (ref TimestampRequest2 request) {
			if (!request.Signer.IsEditing) {
				ValueUtilities.ThrowWithCode (1048579, "The document is not opened");
			}

			if (request.Signer.DocumentSigned) {
				ValueUtilities.ThrowWithCode (16777223, "The document has already been signed once during this session");
			}

			try {
				ApplyTimestamp (ref request);
			} catch (SecureBlackboxErrorBase) {
				throw;
			} catch (Exception ex) {
				StreamUtils.RethrowIfError (ex);
			}
		}

		/// <summary>
		/// Arguments for one upgrade. The low byte of UpgradeKind is the target level, and the bits
		/// in 0xF00 are passed on only for XAdES entries.
		/// </summary>
		internal struct UpgradeRequest {
			public AsicSigner Signer;
			public string SignatureId;
			public int UpgradeKind;
		}

		/// <summary>
		/// Finds the target entry with the same positional walk as ApplyTimestamp, then upgrades
		/// it. A CAdES entry is upgraded through a temporary signature processor, a XAdES entry
		/// through the signer's Upgrade method. The same index rules, record lookup and error
		/// wrapping apply.
		/// </summary>
		internal static void UpgradeSignatureEntry (ref UpgradeRequest request) {
			SBASiCContainer.TElASiCSignature signature;
			AsicSignature record;
			SBASiCContainer.TElASiCCAdESSignature cadesSignature;
			SBASiCContainer.TElASiCXAdESSignature xadesSignature;
			SBCMS.TElCMSSignature cmsSignature;
			SBCAdES.TElCAdESSignatureProcessor processor;
			SBTSPClient.TElCustomTSPClient tspClient;
			SBTSPClient.TElCustomTSPClient validationClient;
			int level;
			int index = request.Signer.NewSignatures.IndexOfName (TspHelpers.ToSequenceName (request.SignatureId));
			if (index < 0) {
				TspHelpers.RaiseInvalidEntityLabel ();
			}

			if ((index < 0) || (index >= request.Signer.NewSignatures.Count)) {
				ValueUtilities.ThrowError ("Index out of bounds");
			}

			// Example: UpgradeKind 0x20B gives level 0x0B, that is 11. A CAdES entry then goes to
			// UpgradeToXType1, while a XAdES entry receives 0x20B with the 0x200 bits kept.
			level = request.UpgradeKind & 0xFF;
			bool upgraded = false;
			try {
				int remaining = index;
				int signatureCount = request.Signer.FContainer.ASiCSignatureCount;
				for (int i = 0; i < signatureCount; i++) {
					signature = request.Signer.FContainer.get_ASiCSignatures (i);
					if (signature is SBASiCContainer.TElASiCCAdESSignature) {
						cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int entryCount = cadesSignature.SignatureEntryCount;
						for (int k = 0; k < entryCount; k++) {
							remaining--;
							if (remaining >= 0) {
								continue;
							}

							record = request.Signer.SignatureRecords.GetItemAt (index);
							request.Signer.ActiveNewSignature = record;
							try {
								cmsSignature = cadesSignature [k].Signature;
								// Pre-validation runs only when the record's SignatureValidity is
								// nonzero and level is none of those listed. The list holds every
								// switch case except 3, 8 and 19, so validation runs for those
								// three and for unsupported levels, which then throw in the
								// switch. Validation exceptions are swallowed, so the upgrade goes
								// ahead even when validation fails.
								if ((record.SignatureValidity != 0) && (level != 9) && (level != 20) && (level != 11) && (level != 12) && (level != 14) && (level != 15) && (level != 22) && (level != 23) && (level != 26) && (level != 27) && (level != 4) && (level != 5) && (level != 28)) {
									try {
										request.Signer.FContainer.Validate (cadesSignature);
									} catch (Exception) {
										// ignore the exception on validation
									}
								}

								// A TSP client is built only when TimestampHashAlgorithm is set.
								// Otherwise null goes to every upgrade call below that takes a
								// client.
								if (!ValueUtilities.IsNullOrEmptyString (request.Signer.TimestampHashAlgorithm)) {
									tspClient = request.Signer.GetTSPClient ();
								} else {
									tspClient = null;
								}

								// The processor wraps this entry's CMS signature.
								// PrepareProcessorForSigning sets ProcessorActive, and
								// FinalizeProcessorSigning in the finally clears it. Validator
								// events are therefore routed to ActiveNewSignature only while the
								// upgrade runs.
								processor = new SBCAdES.TElCAdESSignatureProcessor (cmsSignature);
								try {
									request.Signer.PrepareProcessorForSigning (processor, false);
									// When processor.IsT() is true, validationClient is null.
									// Otherwise it is the same client as tspClient, so one client
									// fills both roles.
									if (processor.IsT ()) {
										validationClient = null;
									} else {
										validationClient = tspClient;
									}

									// Most upgrade calls are reached by two level values; 4, 5 and
									// 28 have one each. Any other level throws "Unsupported
									// signature level" after the processor was prepared, and the
									// finally still finalizes and disposes it.
									switch (level) {
										case 3:
										case 8:
										case 19:
										processor.UpgradeToT (tspClient);
										break;
										case 9:
										case 20:
										processor.UpgradeToC (validationClient, true);
										break;
										case 11:
										case 22:
										processor.UpgradeToXType1 (validationClient, tspClient);
										break;
										case 12:
										case 23:
										processor.UpgradeToXType2 (validationClient, tspClient);
										break;
										case 14:
										case 26:
										processor.UpgradeToXLType1 (validationClient, tspClient);
										break;
										case 15:
										case 27:
										processor.UpgradeToXLType2 (validationClient, tspClient);
										break;
										case 4:
										processor.UpgradeToBaselineLT (validationClient);
										break;
										case 5:
										processor.UpgradeToBaselineLTA (validationClient, tspClient);
										break;
										case 28:
										processor.UpgradeToExtendedA (validationClient, tspClient);
										break;
										default:
										ValueUtilities.ThrowWithCode (1048577, "Unsupported signature level");
										break;
									}

									// The validator's log, certificate validity and reason from
									// this upgrade are copied into the record through the
									// CryptoHelpers converters.
									record.LogText = cmsSignature.LastValidatorLog;
									record.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity (cmsSignature.LastValidatorValidity);
									record.ReasonCode = CryptoHelpers.PassThroughInt (cmsSignature.LastValidatorReason);
								} finally {
									request.Signer.FinalizeProcessorSigning (processor);
									// DisposeAndNull takes an object reference, hence the round
									// trip through disposable and the cast back to the typed
									// variable.
									object disposable = processor;
									ValueUtilities.DisposeAndNull (ref disposable);
									processor = (SBCAdES.TElCAdESSignatureProcessor) disposable;
								}

								cadesSignature.UpdateSignature ();
							} finally {
								request.Signer.ActiveNewSignature = request.Signer.NewSignature;
							}

							upgraded = true;
							break;
						}
					} else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
						xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int entryCount = xadesSignature.SignatureEntryCount;
						for (int k = 0; k < entryCount; k++) {
							remaining--;
							if (remaining >= 0) {
								continue;
							}

							record = request.Signer.SignatureRecords.GetItemAt (index);
							if (!TspHelpers.IsAllowedChar (record.AdesSignatureLevels)) {
								ValueUtilities.ThrowWithCode (1048579, "The signature is not a XAdES signature");
							}

							request.Signer.ActiveNewSignature = record;
							try {
								request.Signer.SetupXAdESVerifier ((SBXMLAdESIntf.TElXAdESVerifier) xadesSignature [k].XAdESProcessor);
								// Native storages are filled just before Upgrade and cleared right
								// after it, even on failure, so the copies last only for this
								// call.
								request.Signer.CopyStoragesToNative ();
								try {
									// level is OR-ed with UpgradeKind & 0xF00, so flag bits 0x100
									// to 0x800 reach the XAdES upgrade, while bits above 0xFFF are
									// dropped.
									request.Signer.Upgrade ((SBXMLAdESIntf.TElXAdESVerifier) xadesSignature [k].XAdESProcessor, record, level | (request.UpgradeKind & 0xF00));
								} finally {
									request.Signer.ClearNativeStorages ();
								}

								xadesSignature.UpdateSignature ();
							} finally {
								request.Signer.ActiveNewSignature = request.Signer.NewSignature;
							}

							upgraded = true;
							break;
						}
					} else if (signature is SBASiCContainer.TElASiCTimestamp) {
						remaining--;
						if (remaining >= 0) {
							continue;
						}

						ValueUtilities.ThrowError ("Operation failed");
					}

					if (upgraded) {
						break;
					}
				}
			} catch (SecureBlackboxErrorBase) {
				throw;
			} catch (Exception ex) {
				StreamUtils.ThrowWithMessage (ex, "Operation failed");
			}

			// Reached when the container has fewer entries than the index found in NewSignatures.
			if (!upgraded) {
				ValueUtilities.ThrowError ("Index out of bounds");
			}
		}

		/// <summary>
		/// One-shot upgrade, following the same open, reload, verify, event, change, compress and
		/// close sequence as TimestampContainer, with CloseContainer told whether every step
		/// succeeded.
		/// </summary>
		internal static void UpgradeContainer (ref UpgradeRequest request) {
			bool succeeded = false;
			try {
				request.Signer.OpenContainer ();
				try {
					request.Signer.ReloadFiles ();
					request.Signer.LoadSignatures ();
					if (request.Signer.Closing && (request.Signer.NewSignatures.Count > 0)) {
						request.Signer.VerifySignatures ();
					}

					request.Signer.RaiseContainerLoadedEvent ();
					UpgradeSignatureEntry (ref request);
					request.Signer.InternalCompressContainer (request.Signer.FContainer, false);
					succeeded = true;
				} catch (SecureBlackboxErrorBase) {
					throw;
				} catch (Exception ex) {
					StreamUtils.RethrowIfError (ex);
				}
			} finally {
				request.Signer.ClearNativeStorages ();
				request.Signer.CloseContainer (succeeded);
			}
		}

		/// <summary>
		/// Editing-mode upgrade on the open container, with no compression or close. It is refused
		/// once DocumentSigned is set in this session.
		/// </summary>
		internal static void UpgradeOpenDocument (ref UpgradeRequest request) {
			if (!request.Signer.IsEditing) {
				ValueUtilities.ThrowWithCode (1048579, "The document is not opened");
			}

			if (request.Signer.DocumentSigned) {
				ValueUtilities.ThrowWithCode (16777223, "The document has already been signed once during this session");
			}

			try {
				UpgradeSignatureEntry (ref request);
			} catch (SecureBlackboxErrorBase) {
				throw;
			} catch (Exception ex) {
				StreamUtils.RethrowIfError (ex);
			}
		}

		/// <summary>
		/// Instance63 is also returned by GetConverter, so one object both creates AsicSigner
		/// components and formats and parses config values.
		/// </summary>
		public class SignerFactory : SignedDocument.SignedDocumentFactory {
			public static readonly SignerFactory Instance63 = new SignerFactory ();
			protected internal SignerFactory() { }
			public override Type GetComponentType () { return typeof (AsicSigner); }
			public override object CreateComponent (object owner, object parameter) { return new AsicSigner (owner, parameter); }
		}

		/// <summary>
		/// Sources for signing: file paths or wildcard masks in FSourceFiles, plus one in-memory
		/// input from InputStream5 or InputData, which is used only when InputStreamName is
		/// non-empty.
		/// </summary>
		protected internal SBStringList.TElStringList FSourceFiles;
		protected internal Stream InputStream5 = null;
		protected internal byte[] InputData;
		protected internal string InputStreamName;
		/// <summary>
		/// DocumentSigned blocks a second sign, timestamp or upgrade in one editing session.
		/// ProcessorActive is true between PrepareProcessorForSigning and FinalizeProcessorSigning
		/// and routes validator events.
		/// </summary>
		protected internal bool DocumentSigned;
		protected internal bool ProcessorActive;
		protected internal string ContentType;
		protected internal string RefHashAlgorithm;
		protected internal string RefMimeType;
		protected internal string XmlRefId;
		protected internal bool GenerateMetaInfEntry;
		protected internal int AsicOptions;
		protected internal bool UseArchivalTimestampV3;
		/// <summary>
		/// Holds the state produced by an asynchronous sign callback until ExportAsyncState saves
		/// and disposes it.
		/// </summary>
		protected internal SBDC.TElDCAsyncState FAsyncState;
		protected internal bool InitiateAsync;
		protected internal bool RemoteSign;
		protected internal string ManifestHandlingMode;
		/// <summary>
		/// Resets every field declared above. ManifestHandlingMode returns to "auto" and
		/// UseArchivalTimestampV3 to true, not to empty or false. FSourceFiles must already exist,
		/// which is why the constructor creates it first.
		/// </summary>
		internal void ClearSigningState () {
			FSourceFiles.Clear ();
			if (FAsyncState != null) {
				object disposable = FAsyncState;
				ValueUtilities.DisposeAndNull (ref disposable);
				FAsyncState = (SBDC.TElDCAsyncState) disposable;
			}

			InputStream5 = null;
			InputStreamName = "";
			ContentType = "";
			RefHashAlgorithm = "";
			RefMimeType = "";
			XmlRefId = "";
			ManifestHandlingMode = "auto";
			InputData = ValueUtilities.EmptyBytes ();
			AsicOptions = 0;
			InitiateAsync = false;
			RemoteSign = false;
			GenerateMetaInfEntry = false;
			ProcessorActive = false;
			DocumentSigned = false;
			UseArchivalTimestampV3 = true;
		}

		/// <summary>
		/// Adds the meta-inf flag and ASiC options to the base container and hooks the three
		/// callbacks that build signatures, so a container prepared here signs through this class.
		/// It also resets chain state, refreshes native storages, empties FNativeSigningChain and
		/// clears DocumentSigned, so each prepared container starts a fresh session.
		/// </summary>
		protected internal override SBASiCContainer.TElASiCContainer PrepareContainer () {
			SBASiCContainer.TElASiCContainer container = base.PrepareContainer ();
			container.GenerateMetaInfEntry = GenerateMetaInfEntry;
			container.ASiCOptions = AsicOptions;
			container.OnPrepareXAdESSignature += new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent (tsbASiCXAdESPrepareSignatureEventCallback);
			container.OnBeforeXAdESSign += new SBASiCContainer.TSBASiCXAdESBeforeSignEvent (TSBASiCXAdESBeforeSignEventCallback);
			container.OnExternalCAdESSign += new SBASiCContainer.TSBASiCCAdESExternalSignEvent (tsbASiCCAdESExternalSignEventCallback);
			NewSignature.ResetChainState ();
			CopyStoragesToNative ();
			FNativeSigningChain.Clear ();
			DocumentSigned = false;
			return container;
		}

		/// <summary>
		/// Native storage copies are dropped whenever a container closes.
		/// </summary>
		protected internal override void OnContainerClosed () {
			ClearNativeStorages ();
		}

		/// <summary>
		/// Copies validation settings and option bits to a CAdES processor before it creates or
		/// upgrades a signature. Option bit 128 forces the signing-certificate V2 attribute on when
		/// set in OptionFlags, and off when set only in DisabledOptionFlags. When neither holds,
		/// the processor keeps its own value.
		/// </summary>
		protected internal void PrepareProcessorForSigning (SBCAdES.TElCAdESSignatureProcessor Processor, bool ARemoteSign) {
			Processor.PerformRevocationCheck = RevocationCheckOption != 0;
			Processor.ForceCompleteChainValidation = ForceCompleteChainValidation;
			Processor.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
			Processor.OfflineMode = AllowIncompleteChainFlag;
			Processor.GracePeriod = GracePeriod;
			if ((Settings.OptionFlags & 128) == 128) {
				Processor.ForceSigningCertificateV2 = true;
			} else if ((Settings.DisabledOptionFlags & 128) == 128) {
				Processor.ForceSigningCertificateV2 = false;
			}

			Processor.UseArchivalTimestampV3 = UseArchivalTimestampV3;
			// Here bit 262144 is only ever added; tsbCAdESBeforeSignEventCallback handles both
			// setting and clearing it.
			if ((Settings.OptionFlags & 262144) == 262144) {
				Processor.Signature.SigningOptions = Processor.Signature.SigningOptions | 262144;
			}

			// Storages are refreshed before TrustedCertificates is read, so the processor gets the
			// current trusted set.
			NewSignature.ResetChainState ();
			CopyStoragesToNative ();
			Processor.TrustedCertificates = FNativeTrustedCertificates;
			Processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent (tsbCAdESCertValidatorPreparedEventCallback);
			Processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent (tsbCAdESCertValidatorFinishedEventCallback);
			Processor.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent (tsbCAdESBeforeSignEventCallback);
			// For remote signing AsyncDocument.Priority picks the signature type: 1 gives CMS and
			// 0 gives PKCS#1. Any other value throws before RemoteSigningMode is turned on.
			if (ARemoteSign) {
				if (AsyncDocument.Priority == 1) {
					Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				} else if (AsyncDocument.Priority == 0) {
					Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				} else {
					ValueUtilities.ThrowWithCode (1048578, "Unsupported async sign method");
				}

				Processor.RemoteSigningParams.ExternalHashCalculation = AsyncDocumentState.Enabled;
				Processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent (HandleRemoteSign2);
				Processor.RemoteSigningMode = true;
			}

			// Set last, so a throw above leaves validator events going to the base handlers.
			ProcessorActive = true;
		}

		/// <summary>
		/// Only clears ProcessorActive; callers dispose the processor themselves.
		/// </summary>
		protected internal void FinalizeProcessorSigning (SBCAdES.TElCAdESSignatureProcessor Processor) {
			ProcessorActive = false;
		}

		/// <summary>
		/// Expands FSourceFiles into a new list of concrete paths and adds an empty entry for the
		/// in-memory input. The caller owns and must dispose the returned list; on every error path
		/// the list is disposed here before throwing.
		/// </summary>
		protected internal SBStringList.TElStringList CheckAndSetupFileList (bool AllowEmptyList) {
			bool noSources;
			// Without AllowEmptyList, having no file entries and no InputData counts as no sources
			// unless InputStream5 is set. An empty final result is checked again at the end.
			if (((AllowEmptyList == false) && (FSourceFiles.Count == 0)) && ((InputData == null ? 0 : InputData.Length) == 0)) {
				noSources = true;
			} else {
				noSources = false;
			}

			if (noSources && (InputStream5 == null)) {
				ValueUtilities.ThrowWithCode (1048578, "No source data files");
			}

			int separatorPos, errorCode;
			string fileName, directory, mask;
			SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
			SBStringList.TElStringList result = new SBStringList.TElStringList ();
			object disposable;
			int sourceCount = FSourceFiles.Count;
			for (int i = 0; i < sourceCount; i++) {
				fileName = FSourceFiles [i];
				if (ValueUtilities.IsNullOrEmptyString (fileName)) {
					continue;
				}

				if ((SBStrUtils.__Global.StringIndexOf (fileName, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf (fileName, '?') >= 0)) {
					separatorPos = SBStrUtils.__Global.StringLastIndexOf (fileName, FDiskAdapter.PathSeparator);
					if (separatorPos >= 0) {
						directory = SBStrUtils.__Global.StringSubstring (fileName, 0, separatorPos + 1);
						mask = SBStrUtils.__Global.StringSubstring (fileName, separatorPos + 1);
					} else {
						directory = "";
						mask = fileName;
					}

					try {
						// Of the entries returned, only those of file type are kept, so
						// subdirectories that match the mask are skipped.
						errorCode = FDiskAdapter.EnumDirectoryEntries (directory, mask, false, out entries);
						if (errorCode != 0) {
							disposable = result;
							ValueUtilities.DisposeAndNull (ref disposable);
							result = (SBStringList.TElStringList) disposable;
							ValueUtilities.ThrowWithCode (errorCode, "Failed to enumerate directory");
						}

						int entryCount = entries.Count;
						for (int k = 0; k < entryCount; k++) {
							if (entries [k].FileType == SBCustomFSAdapter.TSBFileType.sftFile) {
								result.Add (entries [k].FullName);
							}
						}
					} finally {
						disposable = entries;
						ValueUtilities.DisposeAndNull (ref disposable);
						entries = (SBCustomFSAdapter.TElVFSEntryInformationList) disposable;
					}
				} else {
					// Plain names are checked with File.Exists on the local file system, while
					// masks are enumerated through FDiskAdapter.
					if (!File.Exists (fileName)) {
						disposable = result;
						ValueUtilities.DisposeAndNull (ref disposable);
						result = (SBStringList.TElStringList) disposable;
						ValueUtilities.ThrowWithCode (16777221, "The input file does not exist");
					}

					result.Add (fileName);
				}
			}

			// An empty entry marks the in-memory input, which AddFilesToContainer turns into a
			// stream or data add. It is added only when InputStreamName is set. Example: InputData
			// of 10 bytes, no files, no name and AllowEmptyList false passes the first check, but
			// the list stays empty and the final check throws "No source data files".
			if ((((InputData == null ? 0 : InputData.Length) > 0) || (InputStream5 != null)) && ((InputStreamName != null ? InputStreamName.Length : 0) > 0)) {
				result.Add ("");
			}

			if ((AllowEmptyList == false) && (result.Count == 0)) {
				disposable = result;
				ValueUtilities.DisposeAndNull (ref disposable);
				result = (SBStringList.TElStringList) disposable;
				ValueUtilities.ThrowWithCode (1048578, "No source data files");
			}

			return result;
		}

		/// <summary>
		/// One-shot signing. Settings and the input and output arguments are validated and the
		/// sources collected. The container is created or opened, files and one new signature are
		/// added, and the container is compressed. The signature itself is made inside the
		/// callbacks hooked by PrepareContainer, using the RemoteSign and InitiateAsync values
		/// stored at the top. The file list is disposed on every exit, after the container is
		/// closed.
		/// </summary>
		protected internal void SignDocument (bool remote, bool asyncMode) {
			RemoteSign = remote;
			InitiateAsync = asyncMode;
			bool succeeded = false;
			// SignatureKind 0 means unset. AddSignatureEntries treats 1 as CAdES, 2 as XAdES and 3
			// as a timestamp-only entry, which is why kind 3 needs no level and no certificate.
			if (Settings.SignatureKind == 0) {
				ValueUtilities.ThrowWithCode (1048578, "The signature type is not set");
			}

			if ((Settings.SignatureLevelValue == 0) && (Settings.SignatureKind != 3)) {
				ValueUtilities.ThrowWithCode (1048578, "The level is not set");
			}

			// The level must suit the kind: it has to pass IsSafeChar for kind 1 and IsAllowedChar
			// for kind 2.
			if (((Settings.SignatureKind == 1) && !TspHelpers.IsSafeChar (Settings.SignatureLevelValue)) || ((Settings.SignatureKind == 2) && !TspHelpers.IsAllowedChar (Settings.SignatureLevelValue))) {
				ValueUtilities.ThrowWithCode (1048578, "The selected level cannot be used with the signature type");
			}

			if ((remote || asyncMode) && (Settings.SignatureKind == 3)) {
				ValueUtilities.ThrowWithCode (1048578, "The operation is not supported for this signature type");
			}

			// ServerUrl and CertificateStream may not both be set, and a non-empty ServerUrl must
			// be an existing file. ProxyHost and InputStream2 may not both be set either.
			if (!ValueUtilities.IsNullOrEmptyString (ServerUrl) && (CertificateStream != null)) {
				ValueUtilities.ThrowWithCode (1048578, "Either input filename or input stream should be specified, but not both");
			}

			if (!ValueUtilities.IsNullOrEmptyString (ServerUrl) && (File.Exists (ServerUrl) == false)) {
				ValueUtilities.ThrowWithCode (16777221, "The input file does not exist");
			}

			if (!ValueUtilities.IsNullOrEmptyString (ProxyHost) && (InputStream2 != null)) {
				ValueUtilities.ThrowWithCode (1048578, "Either output filename or output stream should be specified, but not both");
			}

			// A certificate with a private key is required only for local, synchronous signing of
			// kinds 1 and 2. Remote and async runs receive the signature value from outside.
			if (((RemoteSign == false) && (asyncMode == false)) && (Settings.SignatureKind != 3)) {
				if (SigningCertificateEntry == null || (SigningCertificateEntry.NativeCertificate == null)) {
					ValueUtilities.ThrowWithCode (1048578, "Certificate is required");
				}

				if (!SigningCertificateEntry.NativeCertificate.PrivateKeyExists) {
					ValueUtilities.ThrowWithCode (1048581, "The certificate does not have an associated private key");
				}
			}

			// An existing file at ProxyHost is an error unless OverwriteExisting is set. When
			// overwriting, the file is deleted first, unless it has the same name as ServerUrl, in
			// which case it stays.
			if (!ValueUtilities.IsNullOrEmptyString (ProxyHost) && File.Exists (ProxyHost)) {
				if (!OverwriteExisting) {
					ValueUtilities.ThrowWithCode (16777222, "The output file with this name already exists");
				} else if (!SBStrUtils.__Global.StringEquals (ServerUrl, ProxyHost)) {
					ValueUtilities.TryDeleteFile (ProxyHost);
				}
			}

			bool allowEmpty;
			// An empty source list is accepted when ServerUrl, CertificateStream or RawCertificate
			// supplies input, so existing content can be signed without adding new files.
			if (((ValueUtilities.IsNullOrEmptyString (ServerUrl) == false) || (CertificateStream != null)) || ((RawCertificate == null ? 0 : RawCertificate.Length) > 0)) {
				allowEmpty = true;
			} else {
				allowEmpty = false;
			}

			SBStringList.TElStringList fileList = CheckAndSetupFileList (allowEmpty);
			try {
				try {
					// The flag passed is true only when more than one source was collected.
					CreateOrOpenContainer (fileList.Count > 1);
					try {
						ReloadFiles ();
						LoadSignatures ();
						if (Closing && (NewSignatures.Count > 0)) {
							VerifySignatures ();
						}

						RaiseContainerLoadedEvent ();
						AddFilesToContainer (fileList);
						// The external XAdES hook is added only for async runs, and before
						// AddSignatureEntries, where the container creates the signature.
						if (asyncMode) {
							FContainer.OnExternalXAdESSign += new SBASiCContainer.TSBASiCXAdESExternalSignEvent (tsbASiCXAdESExternalSignEventCallback);
						}

						AddSignatureEntries ();
						// Intercept listeners see the container after the signature was added and
						// before it is compressed.
						RaiseIntercept (0, Label + ".BeforeSign.ASiCContainer", FContainer);
						InternalCompressContainer (FContainer, false);
						succeeded = true;
					} catch (SecureBlackboxErrorBase) {
						throw;
					} catch (Exception ex) {
						StreamUtils.RethrowIfError (ex);
					}
				} finally {
					ClearNativeStorages ();
					CloseContainer (succeeded);
				}
			} finally {
				object disposable = fileList;
				ValueUtilities.DisposeAndNull (ref disposable);
				fileList = (SBStringList.TElStringList) disposable;
			}
		}

		/// <summary>
		/// Editing-mode signing. It runs the same settings and certificate checks as SignDocument,
		/// leaving out the input and output file checks, then adds the sources and one signature to
		/// the open container without compressing or closing it. DocumentSigned is set only after
		/// both steps succeed, so a completed call blocks a second one, while a failed call leaves
		/// the flag unset.
		/// </summary>
		protected internal void SignOpenedDocument (bool remote) {
			RemoteSign = remote;
			// Async signing is not offered in editing mode, so InitiateAsync is forced off.
			InitiateAsync = false;
			if (IsEditing == false) {
				ValueUtilities.ThrowWithCode (1048579, "The document is not opened");
			}

			if (DocumentSigned) {
				ValueUtilities.ThrowWithCode (16777223, "The document has already been signed once during this session");
			}

			if (Settings.SignatureKind == 0) {
				ValueUtilities.ThrowWithCode (1048578, "The signature type is not set");
			}

			if ((Settings.SignatureLevelValue == 0) && (Settings.SignatureKind != 3)) {
				ValueUtilities.ThrowWithCode (1048578, "The level is not set");
			}

			if (((Settings.SignatureKind == 1) && !TspHelpers.IsSafeChar (Settings.SignatureLevelValue)) || ((Settings.SignatureKind == 2) && !TspHelpers.IsAllowedChar (Settings.SignatureLevelValue))) {
				ValueUtilities.ThrowWithCode (1048578, "The selected level cannot be used with the signature type");
			}

			if (remote && (Settings.SignatureKind == 3)) {
				ValueUtilities.ThrowWithCode (1048578, "The operation is not supported for this signature type");
			}

			if ((RemoteSign == false) && (Settings.SignatureKind != 3)) {
				if (SigningCertificateEntry == null || (SigningCertificateEntry.NativeCertificate == null)) {
					ValueUtilities.ThrowWithCode (1048578, "Certificate is required");
				}

				if (SigningCertificateEntry.NativeCertificate.PrivateKeyExists == false) {
					ValueUtilities.ThrowWithCode (1048581, "The certificate does not have an associated private key");
				}
			}

			bool allowEmpty;
			if (((ValueUtilities.IsNullOrEmptyString (ServerUrl) == false) || (CertificateStream != null)) || ((RawCertificate == null ? 0 : RawCertificate.Length) > 0)) {
				allowEmpty = true;
			} else {
				allowEmpty = false;
			}

			SBStringList.TElStringList fileList = CheckAndSetupFileList (allowEmpty);
			try {
				try {
					AddFilesToContainer (fileList);
					AddSignatureEntries ();
					DocumentSigned = true;
				} catch (SecureBlackboxErrorBase) {
					throw;
				} catch (Exception ex) {
					StreamUtils.RethrowIfError (ex);
				}
			} finally {
				object disposable = fileList;
				ValueUtilities.DisposeAndNull (ref disposable);
				fileList = (SBStringList.TElStringList) disposable;
			}
		}

		/// <summary>
		/// Named entries are added as files. An empty entry adds InputStream5 when it is set,
		/// otherwise InputData when non-empty, both under InputStreamName, so the stream wins when
		/// both are present.
		/// </summary>
		protected internal void AddFilesToContainer (SBStringList.TElStringList FileList) {
			int fileCount = FileList.Count;
			for (int i = 0; i < fileCount; i++) {
				if (!ValueUtilities.IsNullOrEmptyString (FileList [i])) {
					FContainer.Add (FileList [i]);
				} else if ((InputStream5 != null) && ((InputStreamName != null ? InputStreamName.Length : 0) > 0)) {
					FContainer.Add (InputStream5, InputStreamName);
				} else if (((InputData == null ? 0 : InputData.Length) > 0) && ((InputStreamName != null ? InputStreamName.Length : 0) > 0)) {
					FContainer.Add (InputData, 0, (InputData == null ? 0 : InputData.Length), InputStreamName);
				}
			}
		}

		/// <summary>
		/// Adds one new signature of the configured kind to the container, plus a manifest and
		/// references when UseExtendedSignature and the manifest mode ask for them. Data entries
		/// are all directory entries except "mimetype", "META-INF" and paths under META-INF.
		/// </summary>
		protected internal void AddSignatureEntries () {
			int hashAlgorithm, refHashAlgorithm;
			SBASiCContainer.TElASiCManifest manifest = null;
			// The signing chain is rebuilt before FNativeSigningChain is handed to the new CAdES
			// or XAdES signature.
			RebuildSigningChain (false);
			hashAlgorithm = CryptoHelpers.GetHashAlgorithmId (Settings.DigestAlgorithmName);
			// References use RefHashAlgorithm when it is set, otherwise the signature digest
			// algorithm.
			if (ValueUtilities.IsNullOrEmptyString (RefHashAlgorithm) == false) {
				refHashAlgorithm = CryptoHelpers.GetHashAlgorithmId (RefHashAlgorithm);
			} else {
				refHashAlgorithm = hashAlgorithm;
			}

			SBASiCContainer.TElASiCCAdESSignature cadesSignature;
			SBASiCContainer.TElASiCXAdESSignature xadesSignature;
			SBASiCContainer.TElASiCXAdESSignatureEntry xadesEntry;
			SBASiCContainer.TElASiCTimestamp timestamp;
			SBArcZip.TElZipArchiveDirectoryEntry entry;
			int entryCount, signatureIndex;
			SBStringList.TElStringList referencedPaths = new SBStringList.TElStringList ();
			try {
				// Collects every entry path already listed by an existing manifest.
				int manifestCount = FContainer.ManifestCount;
				for (int i = 0; i < manifestCount; i++) {
					int referenceCount = FContainer.get_Manifests (i).ReferenceCount;
					for (int k = 0; k < referenceCount; k++) {
						referencedPaths.Add (FContainer.get_Manifests (i) [k].Entry.Path);
					}
				}

				bool addManifest;
				// Modes match case-insensitively. "always" and "auto" request a manifest and
				// "never" requests none. Any other value requests one only when some data entry is
				// still missing from every existing manifest.
				if (ValueUtilities.EqualsIgnoreCase (ManifestHandlingMode, "always") || ValueUtilities.EqualsIgnoreCase (ManifestHandlingMode, "auto")) {
					addManifest = true;
				} else if (ValueUtilities.EqualsIgnoreCase (ManifestHandlingMode, "never")) {
					addManifest = false;
				} else {
					addManifest = false;
					entryCount = FContainer.Directory.EntriesCount;
					for (int k = 0; k < entryCount; k++) {
						entry = FContainer.Directory [k];
						// Example: under any other mode, with data entries a.xml and b.png where
						// only a.xml is referenced, the loop sets addManifest at b.png and stops.
						if ((!SBStrUtils.__Global.StringEquals (entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals (entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith (entry.Path, "META-INF")) && (referencedPaths.IndexOf (entry.Path) < 0)) {
							addManifest = true;
							break;
						}
					}
				}

				if (Settings.SignatureKind == 1) {
					cadesSignature = FContainer.AddCAdESSignature ();
					// AddSignatureEntry returns the new signer's index in CMSMessage, which is
					// used to set that signer's digest algorithm.
					signatureIndex = cadesSignature.AddSignatureEntry (SigningCertificateEntry.NativeCertificate, FNativeSigningChain);
					cadesSignature.CMSMessage [signatureIndex].DigestAlgorithm = hashAlgorithm;
					if (UseExtendedSignature && addManifest) {
						manifest = FContainer.AddManifest (SBASiCContainer.TSBASiCSignatureType.astCAdES);
						manifest.HashAlgorithm = refHashAlgorithm;
						entryCount = FContainer.Directory.EntriesCount;
						for (int k = 0; k < entryCount; k++) {
							entry = FContainer.Directory [k];
							if (!SBStrUtils.__Global.StringEquals (entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals (entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith (entry.Path, "META-INF")) {
								// In "always" or "auto" mode every data entry goes into the new
								// manifest; in other modes only the entries no existing manifest
								// references.
								if (ValueUtilities.EqualsIgnoreCase (ManifestHandlingMode, "always") || ValueUtilities.EqualsIgnoreCase (ManifestHandlingMode, "auto") || (referencedPaths.IndexOf (entry.Path) < 0)) {
									NotifyNotification ("AddReference", entry.Path);
									manifest.AddReference (entry, RefMimeType);
								}
							}
						}

						manifest.Signature = cadesSignature;
					}
				} else if (Settings.SignatureKind == 2) {
					// The signature method is derived from the certificate and hashAlgorithm. The
					// entry just created is the last one in the XAdES signature.
					xadesSignature = FContainer.AddXAdESSignature (SigningCertificateEntry.NativeCertificate, FNativeSigningChain, XmlSignatureHelper.GetSignatureMethodBasedOnCertificate (SigningCertificateEntry.NativeCertificate, hashAlgorithm, false), refHashAlgorithm);
					xadesEntry = xadesSignature [xadesSignature.SignatureEntryCount - 1];
					if (UseExtendedSignature) {
						if (addManifest) {
							manifest = FContainer.AddManifest (SBASiCContainer.TSBASiCSignatureType.astXAdES);
							manifest.HashAlgorithm = refHashAlgorithm;
						}

						entryCount = FContainer.Directory.EntriesCount;
						for (int k = 0; k < entryCount; k++) {
							entry = FContainer.Directory [k];
							if (!SBStrUtils.__Global.StringEquals (entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals (entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith (entry.Path, "META-INF")) {
								if ((manifest != null) && (ValueUtilities.EqualsIgnoreCase (ManifestHandlingMode, "always") || ValueUtilities.EqualsIgnoreCase (ManifestHandlingMode, "auto") || (referencedPaths.IndexOf (entry.Path) < 0))) {
									NotifyNotification ("AddReference", entry.Path);
									manifest.AddReference (entry, RefMimeType);
								}

								// With UseExtendedSignature, each data entry is also referenced
								// directly by the XAdES entry, whether or not a manifest was
								// created.
								xadesEntry.AddReference (entry);
							}
						}

						if (manifest != null) {
							manifest.Signature = xadesSignature;
						}
					}
				} else if ((Settings.SignatureKind == 3) && (!ValueUtilities.IsNullOrEmptyString (TimestampHashOid))) {
					timestamp = FContainer.AddTimestamp (GetTSPClient ());
					if (UseExtendedSignature && addManifest) {
						manifest = FContainer.AddManifest ();
						manifest.HashAlgorithm = refHashAlgorithm;
						entryCount = FContainer.Directory.EntriesCount;
						for (int k = 0; k < entryCount; k++) {
							entry = FContainer.Directory [k];
							if (!SBStrUtils.__Global.StringEquals (entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals (entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith (entry.Path, "META-INF")) {
								if (ValueUtilities.EqualsIgnoreCase (ManifestHandlingMode, "always") || ValueUtilities.EqualsIgnoreCase (ManifestHandlingMode, "auto") || (referencedPaths.IndexOf (entry.Path) < 0)) {
									NotifyNotification ("AddReference", entry.Path);
									manifest.AddReference (entry, RefMimeType);
								}
							}
						}

						manifest.Signature = timestamp;
					}
				}
			} finally {
				object disposable = referencedPaths;
				ValueUtilities.DisposeAndNull (ref disposable);
				referencedPaths = (SBStringList.TElStringList) disposable;
			}
		}

		/// <summary>
		/// Timestamp requests are forwarded to the listener when one is set, and otherwise ignored.
		/// </summary>
		protected internal override void RequestTimestampFromServer (string requestId, string requestData, string[] responseData, bool[] handled) {
			if (Listener != null) {
				((Listener as IXmlSigningEvents)).FireTimestampRequest (requestId, requestData, responseData, handled);
			}
		}

		/// <summary>
		/// Forwards external-sign data to the listener, which writes its answer into signedData.
		/// </summary>
		protected internal override void NotifyContainerInfo (string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
			if (Listener != null) {
				((Listener as IXmlSigningEvents)).FireExternalSign (operationId, hashAlgorithm, parameters, data, signedData);
			}
		}

		/// <summary>
		/// While a processor is active, the validator gets this signer's settings and is attached
		/// to ChainValidator. Otherwise the base handling applies.
		/// </summary>
		protected internal override void HandleCertValidatorPrepared (SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert) {
			if (ProcessorActive) {
				ApplyCertValidatorSettings (CertValidator);
				ChainValidator.Attach (CertValidator);
			} else {
				base.HandleCertValidatorPrepared (CertValidator, Cert);
			}
		}

		/// <summary>
		/// While a processor is active, the result goes to ActiveNewSignature, which the timestamp
		/// and upgrade paths point at the record being worked on, and the validator is detached.
		/// </summary>
		protected internal override void HandleCertValidatorFinished (SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason) {
			if (ProcessorActive) {
				ActiveNewSignature.UpdateChainValidationResult (CertValidator, Validity, Reason);
				ChainValidator.Detach (CertValidator);
			} else {
				base.HandleCertValidatorFinished (CertValidator, Cert, Validity, Reason);
			}
		}

		/// <summary>
		/// Produces a signature value for a hash through the listener's external-sign event. The
		/// parameter string records whether the input is a hash and which padding scheme applies.
		/// </summary>
		protected internal byte[] DoExternalSign (SBCAdES.TElCAdESSignatureProcessor Processor, byte[] Hash) {
			try {
				string[] signedData;
				string parameters = "";
				string hashAlgorithm = "";
				if (Processor != null) {
					hashAlgorithm = NewSignature.DigestAlgorithm;
					// Example: ExternalHashCalculation false and no PSS give
					// "InputIsHash=1;Scheme=PKCS1". A null processor leaves both the parameters
					// and the hash algorithm empty.
					if (Processor.RemoteSigningParams.ExternalHashCalculation) {
						parameters = "InputIsHash=0";
					} else {
						parameters = "InputIsHash=1";
					}

					if (Processor.Signature.UsePSS) {
						parameters += ";Scheme=PSS";
						parameters += CryptoHelpers.GetPSSSchemeParamsFromCert (SigningCertificateEntry.NativeCertificate);
					} else {
						parameters += ";Scheme=PKCS1";
					}
				}

				string requestData;
				// Version 3 or 4 wraps the hash in an async sign request and unwraps the reply.
				// Any other version passes the encoded hash and decodes the reply directly.
				if ((AsyncDocumentState.Version == 3) || (AsyncDocumentState.Version == 4)) {
					requestData = CryptoHelpers.BuildAsyncSignRequest (AsyncDocumentState, "", hashAlgorithm, parameters, ValueUtilities._k8b (Hash, 0, (Hash == null ? 0 : Hash.Length)));
				} else {
					requestData = ValueUtilities._k8b (Hash, 0, (Hash == null ? 0 : Hash.Length));
				}

				// signedData is a one-slot array that starts empty and is filled by the listener.
				signedData = ValueUtilities.PackString ("");
				NotifyContainerInfo ("", hashAlgorithm, parameters, requestData, signedData);
				if ((AsyncDocumentState.Version == 3) || (AsyncDocumentState.Version == 4)) {
					return TspHelpers.DecodeBinaryValue (CryptoHelpers.ProcessAsyncSignResponse (AsyncDocumentState, ValueUtilities.UnpackString (signedData)));
				} else {
					return TspHelpers.DecodeBinaryValue (ValueUtilities.UnpackString (signedData));
				}
			} catch (Exception ex) {
				// DefaultExceptionHandler chooses between rethrowing and returning an empty
				// signature value.
				if (SBBaseClasses.__Global.DefaultExceptionHandler (ex, "")) {
					throw;
				}

				return ValueUtilities.EmptyBytes ();
			}
		}

		/// <summary>
		/// Runs before the container's XML signer is used. It sets up remote signing when required,
		/// reports each reference and applies XmlRefId to them. It then rebuilds the chain,
		/// refreshes storages and configures the XAdES signer, with intercepts before and after.
		/// </summary>
		protected internal void tsbASiCXAdESPrepareSignatureEventCallback (object Sender, SBXMLSig.TElXMLSigner Signer, SBXMLAdESIntf.TElXAdESSigner XAdESSigner) {
			if (RemoteSign) {
				// XML remote signing supports only priority 0 (PKCS#1); any other value throws.
				if (AsyncDocument.Priority == 0) {
					Signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				} else {
					ValueUtilities.ThrowWithCode (1048578, "Unsupported async sign method");
				}

				Signer.RemoteSigningParams.ExternalHashCalculation = AsyncDocumentState.Enabled;
				Signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent (HandleRemoteSign);
			}

			int referenceCount = Signer.References.Count;
			for (int i = 0; i < referenceCount; i++) {
				NotifyNotification ("AddXMLReference", Signer.References[i].URI);
				if ((XmlRefId != null ? XmlRefId.Length : 0) > 0) {
					Signer.References[i].ID = XmlRefId;
				}
			}

			RaiseIntercept (0, Label + ".BeforeSign.XMLSigner", Signer);
			NewSignature.ResetChainState ();
			// The XAdES version is fixed at 3 before the chain and the signer are set up,
			// replacing whatever Settings held.
			Settings.XAdESVersionEnum = 3;
			RebuildSigningChain (true);
			CopyStoragesToNative ();
			SetupXAdESSigner (XAdESSigner, Settings.DigestAlgorithmName);
			RaiseIntercept (0, Label + ".BeforeSign.XAdESSigner", XAdESSigner);
		}

		/// <summary>
		/// Just before XML signing: optionally switches the signer to async generation, applies the
		/// common pre-sign steps and adds a data object format per reference.
		/// </summary>
		protected internal void TSBASiCXAdESBeforeSignEventCallback (object Sender, SBXMLSig.TElXMLSigner Signer, SBXMLAdESIntf.TElXAdESSigner XAdESSigner) {
			if (InitiateAsync) {
				Signer.GenerateSignatureAsync ();
			}

			BeforeXMLSign (Signer);
			SetupSignedPropsRef (Signer);
			AsicSignature signatureSettings = (AsicSignature) (ActiveNewSignature);
			// Formats are generated only when a XAdES signer exists, the record has none
			// configured, and its level passes IsCodeSetA. A reference without an ID gets
			// "Reference-" plus a random number, so the format's ObjectReference "#id" can point
			// at it.
			if (XAdESSigner != null && (signatureSettings.FDataObjectFormats.Count == 0) && TspHelpers.IsCodeSetA (signatureSettings.SignatureLevelValue)) {
				SBXMLSec.TElXMLReference reference;
				SBXMLAdES.TElXMLDataObjectFormat format;
				int referenceCount = Signer.References.Count;
				for (int i = 0; i < referenceCount; i++) {
					reference = Signer.References [i];
					if (ValueUtilities.IsNullOrEmptyString (reference.ID)) {
						reference.ID = "Reference-" + ValueUtilities.LongToString ((long) (ulong) SBRandom.__Global.SBRndGenerate (0x7FFFFFFF));
					}

					format = new SBXMLAdES.TElXMLDataObjectFormat (XAdESSigner.XAdESVersion);
					XAdESSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add (format);
					format.ObjectReference = "#" + reference.ID;
					NotifyNotification ("AddDataObjectFormat", reference.URI);
					if (!ValueUtilities.IsNullOrEmptyString (RefMimeType)) {
						format.MimeType = SBXMLUtils.__Global.StringToXMLString (RefMimeType);
					} else {
						format.MimeType = "application/octet-stream";
					}
				}
			}
		}

		/// <summary>
		/// Starts an asynchronous XAdES signature: it builds request parameters and an
		/// authentication handler from AsyncDocumentState and stores the returned state in
		/// FAsyncState. Only priority 0 is accepted.
		/// </summary>
		protected internal void tsbASiCXAdESExternalSignEventCallback (object Sender, SBXMLSig.TElXMLSigner Signer, SBXMLAdESIntf.TElXAdESSigner XAdESSigner, SBXMLCore.TElXMLDOMElement ParentElement) {
			SBDCSec.TElDCParameters parameters;
			SBDCSec.TElDCClientPSKRequestSignatureHandler handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler ();
			parameters = new SBDCSec.TElDCParameters ();
			try {
				Messaging.TSBDCAsyncSignMethod method;
				if (AsyncDocumentState.Priority == 0) {
					method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
				} else {
					ValueUtilities.ThrowWithCode (1048578, "Unsupported async sign method");
					method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
				}

				// Tag is added as an extra request parameter only when it is non-empty.
				if ((AsyncDocumentState.Tag != null ? AsyncDocumentState.Tag.Length : 0) > 0) {
					parameters.Parameters.Add (SBStrUtils.__Global.StrToUTF8 ("neocps"), SBStrUtils.__Global.StrToUTF8 (AsyncDocumentState.Tag), 0);
				}

				handler.KeyID = AsyncDocumentState.Title;
				handler.KeySecret = AsyncDocumentState.Url;
				parameters.AsyncSignMethod = method;
				parameters.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
				parameters.SecurityParameters.SignatureHandler = handler;
				parameters.SecurityParameters.UseAuthenticatedRequests = true;
				parameters.SecurityParameters.HashAlgorithm = AsyncDocumentState.CodePage;
				parameters.PublicKeyAlgorithm = AsyncDocumentState.Code;
				parameters.DocumentID = AsyncDocumentState.Notes;
				Signer.SignatureType = 4;
				SBXMLCore.TElXMLDOMNode parentNode = ParentElement;
				// The state is kept for ExportAsyncState. Parameters and handler are disposed in
				// the finally whether or not initiation succeeded.
				FAsyncState = Signer.InitiateAsyncSign (parameters, ref parentNode, SBStrUtils.__Global.StrToUTF8 (AsyncDocumentState.Description));
			} finally {
				object disposable = parameters;
				ValueUtilities.DisposeAndNull (ref disposable);
				parameters = (SBDCSec.TElDCParameters) disposable;
				disposable = handler;
				ValueUtilities.DisposeAndNull (ref disposable);
				handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler) disposable;
			}
		}

		/// <summary>
		/// Creates the CAdES signature when the container asks for it. The processor is prepared,
		/// then a create call is chosen by Settings.SignatureLevelValue: an async variant that
		/// stores FAsyncState, or a synchronous one. Processor, parameters and handler are released
		/// in the finally; parameters and handler are only allocated on the async path.
		/// </summary>
		protected internal void tsbASiCCAdESExternalSignEventCallback (object Sender, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate SigningCertificate, SBCustomCertStorage.TElCustomCertStorage Chain) {
			SBCAdES.TElCAdESSignatureProcessor processor;
			byte[] contentType, policyId;
			SBTSPClient.TElCustomTSPClient tspClient;
			AsicSignature signatureSettings = (AsicSignature) (NewSignature);
			SBDCSec.TElDCParameters parameters;
			SBDCSec.TElDCClientPSKRequestSignatureHandler handler = null;
			parameters = null;
			processor = new SBCAdES.TElCAdESSignatureProcessor (Signature);
			try {
				PrepareProcessorForSigning (processor, RemoteSign);
				// The signing time comes from Settings.CreationDate, not the current clock.
				Signature.SigningTime = Settings.CreationDate;
				if (!ValueUtilities.IsNullOrEmptyString (TimestampHashOid)) {
					tspClient = GetTSPClient ();
				} else {
					tspClient = null;
				}

				RaiseIntercept (0, Label + ".BeforeSign.SignatureProcessor", processor);
				RaiseIntercept (0, Label + ".BeforeSign.CMSSignature", Signature);
				// Empty ContentType or policy id become empty byte arrays; otherwise they are
				// converted from OID text.
				if (SBStrUtils.__Global.StringIsEmpty (ContentType)) {
					contentType = SBUtils.__Global.EmptyArray ();
				} else {
					contentType = SBStrUtils.__Global.StrToOID (ContentType);
				}

				if (SBStrUtils.__Global.StringIsEmpty (signatureSettings.SigPolicyId)) {
					policyId = SBUtils.__Global.EmptyArray ();
				} else {
					policyId = SBStrUtils.__Global.StrToOID (signatureSettings.SigPolicyId);
				}

				// The async path maps priority 1 to PKCS#7 and 0 to PKCS#1, and any other value
				// throws.
				if (InitiateAsync) {
					Messaging.TSBDCAsyncSignMethod method;
					if (AsyncDocumentState.Priority == 1) {
						method = Messaging.TSBDCAsyncSignMethod.asmPKCS7;
					} else if (AsyncDocumentState.Priority == 0) {
						method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
					} else {
						ValueUtilities.ThrowWithCode (1048578, "Unsupported async sign method");
						method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
					}

					handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler ();
					parameters = new SBDCSec.TElDCParameters ();
					if ((AsyncDocumentState.Tag != null ? AsyncDocumentState.Tag.Length : 0) > 0) {
						parameters.Parameters.Add (SBStrUtils.__Global.StrToUTF8 ("neocps"), SBStrUtils.__Global.StrToUTF8 (AsyncDocumentState.Tag), 0);
					}

					handler.KeyID = AsyncDocumentState.Title;
					handler.KeySecret = AsyncDocumentState.Url;
					parameters.AsyncSignMethod = method;
					parameters.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
					parameters.SecurityParameters.SignatureHandler = handler;
					parameters.SecurityParameters.UseAuthenticatedRequests = true;
					parameters.SecurityParameters.HashAlgorithm = AsyncDocumentState.CodePage;
					parameters.PublicKeyAlgorithm = AsyncDocumentState.Code;
					parameters.DocumentID = AsyncDocumentState.Notes;
					// Only levels 6, 7, 2, 17 and 18 can be started asynchronously, the same set
					// CompleteAsyncSign accepts for CAdES.
					switch (Settings.SignatureLevelValue) {
						case 6:
						FAsyncState = processor.CreateBESAsync (SigningCertificate, Chain, contentType, parameters, SBStrUtils.__Global.StrToUTF8 (AsyncDocumentState.Description));
						break;
						case 7:
						FAsyncState = processor.CreateEPESAsync (SigningCertificate, Chain, policyId, CryptoHelpers.GetHashAlgorithmId (signatureSettings.PolicyHashAlgorithmName), signatureSettings.PolicyHashBytes, signatureSettings.SigPolicyUriText, signatureSettings.PolicyUnOrganization, signatureSettings.PolicyNoticeNumbers, signatureSettings.PolicyExplicitText, contentType, parameters, SBStrUtils.__Global.StrToUTF8 (AsyncDocumentState.Description));
						break;
						case 2:
						FAsyncState = processor.CreateBaselineBAsync (SigningCertificate, Chain, contentType, parameters, SBStrUtils.__Global.StrToUTF8 (AsyncDocumentState.Description));
						break;
						case 17:
						FAsyncState = processor.CreateExtendedBESAsync (SigningCertificate, Chain, contentType, parameters, SBStrUtils.__Global.StrToUTF8 (AsyncDocumentState.Description));
						break;
						case 18:
						FAsyncState = processor.CreateExtendedEPESAsync (SigningCertificate, Chain, policyId, CryptoHelpers.GetHashAlgorithmId (signatureSettings.PolicyHashAlgorithmName), signatureSettings.PolicyHashBytes, signatureSettings.SigPolicyUriText, signatureSettings.PolicyUnOrganization, signatureSettings.PolicyNoticeNumbers, signatureSettings.PolicyExplicitText, contentType, parameters, SBStrUtils.__Global.StrToUTF8 (AsyncDocumentState.Description));
						break;
						default:
						ValueUtilities.ThrowWithCode (28311567, "Unsupported signature level");
						break;
					}
				} else {
					// Each supported level value selects one create call. Unlisted values, for
					// example 10, throw "Unsupported level".
					switch (Settings.SignatureLevelValue) {
						case 2:
						processor.CreateBaselineB (SigningCertificate, Chain, contentType);
						break;
						case 3:
						processor.CreateBaselineT (SigningCertificate, Chain, contentType, tspClient);
						break;
						case 4:
						processor.CreateBaselineLT (SigningCertificate, Chain, contentType, tspClient);
						break;
						case 5:
						processor.CreateBaselineLTA (SigningCertificate, null, tspClient, tspClient);
						break;
						case 6:
						processor.CreateBES (SigningCertificate, Chain, contentType);
						break;
						case 7:
						processor.CreateEPES (SigningCertificate, Chain, contentType, policyId, CryptoHelpers.GetHashAlgorithmId (signatureSettings.PolicyHashAlgorithmName), signatureSettings.PolicyHashBytes, signatureSettings.SigPolicyUriText, signatureSettings.PolicyUnOrganization, signatureSettings.PolicyNoticeNumbers, signatureSettings.PolicyExplicitText);
						break;
						case 8:
						processor.CreateT (SigningCertificate, Chain, contentType, tspClient);
						break;
						case 9:
						processor.CreateC (SigningCertificate, Chain, contentType, tspClient, true);
						break;
						case 11:
						processor.CreateXType1 (SigningCertificate, Chain, contentType, tspClient, tspClient);
						break;
						case 12:
						processor.CreateXType2 (SigningCertificate, Chain, contentType, tspClient, tspClient);
						break;
						case 14:
						processor.CreateXLType1 (SigningCertificate, Chain, contentType, tspClient, tspClient);
						break;
						case 15:
						processor.CreateXLType2 (SigningCertificate, Chain, contentType, tspClient, tspClient);
						break;
						case 17:
						processor.CreateExtendedBES (SigningCertificate, Chain, contentType);
						break;
						case 18:
						processor.CreateExtendedEPES (SigningCertificate, Chain, contentType, policyId, CryptoHelpers.GetHashAlgorithmId (signatureSettings.PolicyHashAlgorithmName), signatureSettings.PolicyHashBytes, signatureSettings.SigPolicyUriText, signatureSettings.PolicyUnOrganization, signatureSettings.PolicyNoticeNumbers, signatureSettings.PolicyExplicitText);
						break;
						case 19:
						processor.CreateExtendedT (SigningCertificate, Chain, contentType, tspClient);
						break;
						case 20:
						processor.CreateExtendedC (SigningCertificate, Chain, contentType, tspClient, true);
						break;
						case 22:
						processor.CreateExtendedXType1 (SigningCertificate, Chain, contentType, tspClient, tspClient);
						break;
						case 23:
						processor.CreateExtendedXType2 (SigningCertificate, Chain, contentType, tspClient, tspClient);
						break;
						case 26:
						processor.CreateExtendedXLType1 (SigningCertificate, Chain, contentType, tspClient, tspClient);
						break;
						case 27:
						processor.CreateExtendedXLType2 (SigningCertificate, Chain, contentType, tspClient, tspClient);
						break;
						case 28:
						processor.CreateExtendedA (SigningCertificate, Chain, tspClient, tspClient);
						break;
						default:
						ValueUtilities.ThrowWithCode (16777217, "Unsupported level");
						break;
					}
				}
			} finally {
				// Finalizing clears ProcessorActive before disposal, so validator events stop
				// going to ActiveNewSignature.
				FinalizeProcessorSigning (processor);
				object disposable = processor;
				ValueUtilities.DisposeAndNull (ref disposable);
				processor = (SBCAdES.TElCAdESSignatureProcessor) disposable;
				disposable = parameters;
				ValueUtilities.DisposeAndNull (ref disposable);
				parameters = (SBDCSec.TElDCParameters) disposable;
				disposable = handler;
				ValueUtilities.DisposeAndNull (ref disposable);
				handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler) disposable;
			}
		}

		/// <summary>
		/// Bundles the signer and the CMS signature for ApplySigningOption.
		/// </summary>
		internal struct SigningOptionsContext {
			public AsicSigner Signer;
			public SBCMS.TElCMSSignature Signature;
		}

		/// <summary>
		/// Applies one option mask in the enabled direction first. Example with option 4: if
		/// OptionFlags has bit 4, it is set even when DisabledOptionFlags also has it. If only
		/// DisabledOptionFlags has it, it is cleared. If neither has it, the signature keeps its
		/// value.
		/// </summary>
		internal static void ApplySigningOption (ref SigningOptionsContext context, int option) {
			if ((context.Signer.Settings.OptionFlags & option) == option) {
				context.Signature.SigningOptions = context.Signature.SigningOptions | option;
			} else if ((context.Signer.Settings.DisabledOptionFlags & option) == option) {
				context.Signature.SigningOptions = context.Signature.SigningOptions & ~option;
			}
		}

		/// <summary>
		/// Runs before each CMS signature is signed. A null signature is skipped.
		/// </summary>
		protected internal void tsbCAdESBeforeSignEventCallback (object Sender, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain) {
			SigningOptionsContext context = default(SigningOptionsContext);
			context.Signer = this;
			context.Signature = Signature;
			if (context.Signature == null) {
				return;
			}

			// Each single bit from 1 (2^0) to 262144 (2^18) is applied in turn, 19 calls in all;
			// higher bits are left as the signature has them.
			ApplySigningOption (ref context, 1);
			ApplySigningOption (ref context, 2);
			ApplySigningOption (ref context, 4);
			ApplySigningOption (ref context, 8);
			ApplySigningOption (ref context, 16);
			ApplySigningOption (ref context, 32);
			ApplySigningOption (ref context, 64);
			ApplySigningOption (ref context, 128);
			ApplySigningOption (ref context, 256);
			ApplySigningOption (ref context, 512);
			ApplySigningOption (ref context, 1024);
			ApplySigningOption (ref context, 2048);
			ApplySigningOption (ref context, 4096);
			ApplySigningOption (ref context, 8192);
			ApplySigningOption (ref context, 16384);
			ApplySigningOption (ref context, 32768);
			ApplySigningOption (ref context, 65536);
			ApplySigningOption (ref context, 131072);
			ApplySigningOption (ref context, 262144);
		}

		/// <summary>
		/// The processor is passed on only when the sender is one; otherwise DoExternalSign builds
		/// empty parameters.
		/// </summary>
		protected internal void HandleRemoteSign2 (object sender, byte[] hash, ref byte[] signedHash) {
			SBCAdES.TElCAdESSignatureProcessor processor;
			if (sender is SBCAdES.TElCAdESSignatureProcessor) {
				processor = sender as SBCAdES.TElCAdESSignatureProcessor;
			} else {
				processor = null;
			}

			signedHash = DoExternalSign (processor, hash);
		}

		public string GetSourceFilesText () {
			string result = FSourceFiles.Text;
			return result;
		}

		public void SetSourceFilesText (string value) {
			FSourceFiles.Text = value;
		}

		public Stream GetInputStream3 () {
			Stream result = InputStream5;
			return result;
		}

		public void SetInputStream3 (Stream value) {
			InputStream5 = value;
		}

		public byte[] GetInputData () {
			byte[] result = InputData;
			return result;
		}

		public void SetInputData (byte[] value) {
			InputData = ValueUtilities.CloneBytes (value);
		}

		public string GetInputStreamName () {
			string result = InputStreamName;
			return result;
		}

		public void SetInputStreamName (string value) {
			InputStreamName = value;
		}

		/// <summary>
		/// Names are matched case-insensitively, and unknown names go to the base class.
		/// ASiCOptions is turned from its bit value into text by SignatureOptionsConverter.
		/// </summary>
		protected internal override string GetConfig (string name) {
			string result;
			if (ValueUtilities.EqualsIgnoreCase (name, "ContentType")) {
				result = GetConverter ().FormatString (ContentType);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "GenerateMetaInfEntry")) {
				result = GetConverter ().FormatBool (GenerateMetaInfEntry);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "ASiCOptions")) {
				result = GetConverter ().FormatString (SignatureOptionsConverter.FormatSignatureOptions (AsicOptions));
			} else if (ValueUtilities.EqualsIgnoreCase (name, "RefMimeType")) {
				result = GetConverter ().FormatString (RefMimeType);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "RefHashAlgorithm")) {
				result = GetConverter ().FormatString (RefHashAlgorithm);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "XmlRefID")) {
				result = GetConverter ().FormatString (XmlRefId);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "ManifestHandlingMode")) {
				result = GetConverter ().FormatString (ManifestHandlingMode);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "UseArchivalTimestampV3")) {
				result = GetConverter ().FormatBool (UseArchivalTimestampV3);
			} else {
				result = base.GetConfig (name);
			}

			return result;
		}

		/// <summary>
		/// Mirror of GetConfig. ASiCOptions text is parsed back into bits, and unknown names go to
		/// the base class.
		/// </summary>
		protected internal override void SetConfig (string name, string value) {
			if (ValueUtilities.EqualsIgnoreCase (name, "ContentType")) {
				ContentType = GetConverter ().FormatRaw (value);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "GenerateMetaInfEntry")) {
				GenerateMetaInfEntry = GetConverter ().ParseBoolValue (value);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "ASiCOptions")) {
				AsicOptions = SignatureOptionsConverter.ParseSignatureOptions (GetConverter ().FormatRaw (value));
			} else if (ValueUtilities.EqualsIgnoreCase (name, "RefMimeType")) {
				RefMimeType = GetConverter ().FormatRaw (value);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "RefHashAlgorithm")) {
				RefHashAlgorithm = GetConverter ().FormatRaw (value);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "XmlRefID")) {
				XmlRefId = GetConverter ().FormatRaw (value);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "ManifestHandlingMode")) {
				ManifestHandlingMode = GetConverter ().FormatRaw (value);
			} else if (ValueUtilities.EqualsIgnoreCase (name, "UseArchivalTimestampV3")) {
				UseArchivalTimestampV3 = GetConverter ().ParseBoolValue (value);
			} else {
				base.SetConfig (name, value);
			}
		}

		/// <summary>
		/// Base state is cleared before this class's own signing fields.
		/// </summary>
		protected internal override void ClearState () {
			base.ClearState ();
			ClearSigningState ();
		}

		public AsicSignature GetSettings () {
			// Settings and GetSettings cast NewSignature to AsicSignature, so NewSignature must be
			// of that type.
			AsicSignature result = (AsicSignature) (NewSignature);
			return result;
		}

		public void SetSettings (AsicSignature value) {
			// NewSignature itself is kept; the given value is passed to its CopyFrom.
			NewSignature.CopyFrom ((CloneableItem) (value));
		}

		public AsicSigner (object owner, object parameter) :
			base (owner, parameter) {
			// The listener is set only when the owner implements IXmlSigningEvents.
			if (owner is IXmlSigningEvents) {
				Listener = owner as ISignatureValidationEvents2;
			}

			Label = "ASiCSigner";
			Closing = false;
			// FSourceFiles is created before ClearSigningState, which calls Clear on it.
			FSourceFiles = new SBStringList.TElStringList ();
			FAsyncState = null;
			ClearSigningState ();
		}

		public override void DisposeManaged () {
			object disposable = FSourceFiles;
			ValueUtilities.DisposeAndNull (ref disposable);
			FSourceFiles = (SBStringList.TElStringList) disposable;
			base.DisposeManaged ();
		}

		/// <summary>
		/// Starts an editing session on a new container. It refuses to start while ServerUrl,
		/// CertificateStream or RawCertificate supplies input, passes UseExtendedSignature to
		/// CreateOrOpenContainer, and sets IsEditing only after that succeeds.
		/// </summary>
		public void OpenDocument () {
			bool hasInput;
			if (((ValueUtilities.IsNullOrEmptyString (ServerUrl) == false) || (CertificateStream != null)) || ((RawCertificate == null ? 0 : RawCertificate.Length) > 0)) {
				hasInput = true;
			} else {
				hasInput = false;
			}

			if (hasInput) {
				ValueUtilities.ThrowWithCode (1048578, "Either input filename or input stream should be specified, but not both");
			}

			CreateOrOpenContainer (UseExtendedSignature);
			IsEditing = true;
		}

		/// <summary>
		/// Adds a timestamp to the entry named signatureId, in the open container while editing, or
		/// otherwise in a one-shot open and close. TimestampHashAlgorithm must be set.
		/// </summary>
		public void AddDocumentTimestamp (string signatureId, int timestampType) {
			TimestampRequest2 request = default(TimestampRequest2);
			request.Signer = this;
			request.SignatureId = signatureId;
			request.TimestampType = timestampType;
			if (ValueUtilities.IsNullOrEmptyString (TimestampHashAlgorithm)) {
				ValueUtilities.ThrowWithCode (1048578, "No timestamp server specified");
			}

			if (IsEditing) {
				TimestampOpenDocument (ref request);
			} else {
				TimestampContainer (ref request);
			}
		}

		/// <summary>
		/// Local signing, in the open container while editing or as a one-shot run otherwise.
		/// </summary>
		public void Sign () {
			if (IsEditing) {
				SignOpenedDocument (false);
			} else {
				SignDocument (false, false);
			}
		}

		/// <summary>
		/// Remote signing: the signature value is obtained through DoExternalSign instead of a
		/// local private key.
		/// </summary>
		public void SignRemotely () {
			if (IsEditing) {
				SignOpenedDocument (true);
			} else {
				SignDocument (true, false);
			}
		}

		/// <summary>
		/// Runs a one-shot async sign, then saves the state captured by a callback. Version 4
		/// selects JSON encoding, other versions XML, and the result is the UTF-8 text. FAsyncState
		/// is disposed in the finally, so each export needs a new sign run. Errors outside the
		/// library type are wrapped as "Failed to sign data".
		/// </summary>
		public string ExportAsyncState () {
			System.IO.MemoryStream stream;
			string result = null;
			try {
				object disposable;
				try {
					SignDocument (false, true);
					stream = new System.IO.MemoryStream ();
					try {
						if (AsyncDocumentState.Version == 4) {
							FAsyncState.SaveToStream (stream, SBDCJSONEnc.__Global.DCJSONEncoding ());
						} else {
							FAsyncState.SaveToStream (stream, SBDCXMLEnc.__Global.DCXMLEncoding ());
						}

						result = SBStrUtils.__Global.UTF8ToStr (SBStreams.__Global.StreamReadAll (stream));
					} finally {
						disposable = stream;
						ValueUtilities.DisposeAndNull (ref disposable);
						stream = (System.IO.MemoryStream) disposable;
					}
				} finally {
					disposable = FAsyncState;
					ValueUtilities.DisposeAndNull (ref disposable);
					FAsyncState = (SBDC.TElDCAsyncState) disposable;
				}
			} catch (SecureBlackboxErrorBase) {
				throw;
			} catch (Exception ex) {
				StreamUtils.ThrowWithMessage (ex, "Failed to sign data");
			}

			return result;
		}

		/// <summary>
		/// Finishes an async signature from the reply text by reopening the container and
		/// completing only its last signature. Not available in editing mode.
		/// </summary>
		public void CompleteAsyncSign (string asyncReply) {
			SBASiCContainer.TElASiCContainer container;
			SBDC.TElDCAsyncState state;
			SBASiCContainer.TElASiCSignature signature;
			AsicSignature signatureSettings = (AsicSignature) (NewSignature);
			// SignedDataBytes and chain state are reset before the edit-mode check, so they are
			// cleared even when the call is refused.
			signatureSettings.SignedDataBytes = ValueUtilities.EmptyBytes ();
			signatureSettings.ResetChainState ();
			if (IsEditing) {
				ValueUtilities.ThrowError ("Method not supported in edit mode");
			}

			try {
				// The reply is searched for the state whose document ID equals
				// AsyncDocumentState.Notes, the same value set as DocumentID when the async sign
				// started. The flag is the Version 4 test that picks JSON in ExportAsyncState.
				state = AsyncStateReplyHelper.FindStateByDocumentID (asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
				container = PrepareContainer ();
				SBASiCContainer.TElASiCCAdESSignature cadesSignature;
				SBASiCContainer.TElASiCXAdESSignature xadesSignature;
				SBCMS.TElCMSSignature cmsSignature;
				SBXMLSig.TElXMLSigner xmlSigner;
				SBXMLAdESIntf.TElXAdESSigner xadesSigner;
				SBXMLSec.TElXMLKeyInfoX509Data keyData;
				SBX509.TElX509Certificate signerCertificate;
				object disposable;
				try {
					InternalOpenContainer (container);
					if (container.ASiCSignatureCount <= 0) {
						ValueUtilities.ThrowError ("No signature found to complete the asynchronous signing");
					}

					signature = container.get_ASiCSignatures (container.ASiCSignatureCount - 1);
					if (signature is SBASiCContainer.TElASiCCAdESSignature) {
						// CAdES completion accepts levels 6, 7, 17, 18 and 2, matching the levels
						// the async CAdES branch can start.
						if ((signatureSettings.SignatureLevelValue != 6) && (signatureSettings.SignatureLevelValue != 7) && (signatureSettings.SignatureLevelValue != 17) && (signatureSettings.SignatureLevelValue != 18) && (signatureSettings.SignatureLevelValue != 2)) {
							ValueUtilities.ThrowWithCode (28311567, "Unsupported signature level");
						}

						cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						cmsSignature = cadesSignature [cadesSignature.SignatureEntryCount - 1].Signature;
						RaiseIntercept (0, Label + ".BeforeCompleteSign.CMSSignature", cmsSignature);
						cmsSignature.CompleteAsyncSign (state);
						RaiseIntercept (0, Label + ".AfterCompleteSign.CMSSignature", cmsSignature);
						cadesSignature.UpdateSignature ();
					} else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
						// XAdES completion rejects levels 5, 16 and 28 and accepts every other
						// level.
						if ((signatureSettings.SignatureLevelValue == 5) || (signatureSettings.SignatureLevelValue == 16) || (signatureSettings.SignatureLevelValue == 28)) {
							ValueUtilities.ThrowWithCode (28311567, "Unsupported signature level");
						}

						xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						signerCertificate = null;
						keyData = null;
						// A fresh XML signer and XAdES signer are set up with the same chain,
						// storages and digest as at signing. The certificate from the state
						// becomes the key data when one is present. Everything is disposed in the
						// finally.
						xmlSigner = new SBXMLSig.TElXMLSigner ((SBBaseClasses.Component) null);
						xadesSigner = new SBXMLAdESIntf.TElXAdESSigner ((SBBaseClasses.Component) null);
						try {
							xmlSigner.XAdESProcessor = xadesSigner;
							RebuildSigningChain (true);
							CopyStoragesToNative ();
							SetupXAdESSigner (xadesSigner, Settings.DigestAlgorithmName);
							signerCertificate = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState (state);
							if (signerCertificate != null) {
								keyData = new SBXMLSec.TElXMLKeyInfoX509Data (false);
								keyData.IncludeKeyValue = false;
								keyData.Certificate = signerCertificate;
								xmlSigner.KeyData = keyData;
							}

							RaiseIntercept (0, Label + ".BeforeCompleteAsyncSign.XMLSigner", xmlSigner);
							xmlSigner.CompleteAsyncSign (xadesSignature.XMLDocument, state);
							// The signature value from the completed XML signature is copied into
							// the settings record.
							signatureSettings.SignedDataBytes = SBBufferUtils.__Global.CloneArray (xmlSigner.Signature.SignatureValue.Value);
						} finally {
							disposable = xadesSigner;
							ValueUtilities.DisposeAndNull (ref disposable);
							xadesSigner = (SBXMLAdESIntf.TElXAdESSigner) disposable;
							disposable = xmlSigner;
							ValueUtilities.DisposeAndNull (ref disposable);
							xmlSigner = (SBXMLSig.TElXMLSigner) disposable;
							disposable = keyData;
							ValueUtilities.DisposeAndNull (ref disposable);
							keyData = (SBXMLSec.TElXMLKeyInfoX509Data) disposable;
							disposable = signerCertificate;
							ValueUtilities.DisposeAndNull (ref disposable);
							signerCertificate = (SBX509.TElX509Certificate) disposable;
						}

						xadesSignature.UpdateSignature ();
					} else {
						ValueUtilities.ThrowError ("No signature found to complete the asynchronous signing");
					}

					// The container is compressed and closed directly. The finally clears native
					// storages and disposes the state and the container on every exit.
					InternalCompressContainer (container, false);
					container.Close ();
				} finally {
					ClearNativeStorages ();
					disposable = state;
					ValueUtilities.DisposeAndNull (ref disposable);
					state = (SBDC.TElDCAsyncState) disposable;
					disposable = container;
					ValueUtilities.DisposeAndNull (ref disposable);
					container = (SBASiCContainer.TElASiCContainer) disposable;
				}
			} catch (SecureBlackboxErrorBase) {
				throw;
			} catch (Exception ex) {
				StreamUtils.ThrowWithMessage (ex, "Failed to sign data");
			}
		}

		/// <summary>
		/// Returns the additional data carried in the matching async state as UTF-8 text, and
		/// disposes the state afterwards. Not available in editing mode.
		/// </summary>
		public string GetAsyncAdditionalData (string asyncReply) {
			if (IsEditing) {
				ValueUtilities.ThrowError ("Method not supported in edit mode");
			}

			SBDC.TElDCAsyncState state = AsyncStateReplyHelper.FindStateByDocumentID (asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
			try {
				RaiseIntercept (0, Label + ".BeforeExtractAsyncData.AsyncState", state);
				byte[] additionalData = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState (state);
				return SBStrUtils.__Global.UTF8ToStr (additionalData);
			} finally {
				object disposable = state;
				ValueUtilities.DisposeAndNull (ref disposable);
				state = (SBDC.TElDCAsyncState) disposable;
			}
		}

		/// <summary>
		/// Upgrades the entry named signatureId, in the open container while editing or with a
		/// one-shot open and close otherwise.
		/// </summary>
		public void UpgradeSignature (string signatureId, int upgradeKind) {
			UpgradeRequest request = default(UpgradeRequest);
			request.Signer = this;
			request.SignatureId = signatureId;
			request.UpgradeKind = upgradeKind;
			if (IsEditing) {
				UpgradeOpenDocument (ref request);
			} else {
				UpgradeContainer (ref request);
			}
		}

		/// <summary>
		/// Adds the pending sources to the open container. The sources are cleared only after the
		/// add succeeds, so a later Sign in the same session, which collects sources again, does
		/// not add them twice.
		/// </summary>
		public void CommitSourceFiles () {
			if (IsEditing == false) {
				ValueUtilities.ThrowWithCode (1048579, "The document is not opened");
			}

			bool allowEmpty;
			if (((ValueUtilities.IsNullOrEmptyString (ServerUrl) == false) || (CertificateStream != null)) || ((RawCertificate == null ? 0 : RawCertificate.Length) > 0)) {
				allowEmpty = true;
			} else {
				allowEmpty = false;
			}

			SBStringList.TElStringList fileList = CheckAndSetupFileList (allowEmpty);
			try {
				try {
					AddFilesToContainer (fileList);
				} catch (SecureBlackboxErrorBase) {
					throw;
				} catch (Exception ex) {
					StreamUtils.RethrowIfError (ex);
				}

				FSourceFiles.Clear ();
				InputStream5 = null;
				InputData = ValueUtilities.EmptyBytes ();
				InputStreamName = "";
			} finally {
				object disposable = fileList;
				ValueUtilities.DisposeAndNull (ref disposable);
				fileList = (SBStringList.TElStringList) disposable;
			}
		}

		public AsicSignature Settings {
			get {
				return GetSettings ();
			}
		}

		/// <summary>
		/// The factory singleton acts as the value converter for all config get and set calls.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter () {
			return SignerFactory.Instance63;
		}
	}
}
