/*
 * Signs Office documents (legacy binary, OpenXML, OpenXPS or OpenDocument) in one of three modes:
 * directly, through an external remote-sign callback, or in two asynchronous steps. Sign,
 * SignExternal and SignAsyncBegin all run InternalSign. InternalSign validates the input, builds a
 * format-specific handler from the settings held in NewSignature, attaches it to FDocument, and
 * then either signs at once or returns an async state. SignAsyncBegin serializes that state to
 * JSON or XML. SignAsyncEnd later locates the reply by the same document ID and completes the last
 * handler on FDocument. The RemoteSign flag set by InternalSign is read by the prepare-signature
 * callback while the handler signs, and events go to Listener first, otherwise to an owner
 * implementing IExternalSignEvents.
 */
namespace Core
{
	using System;
	using SBBaseClasses;
	using Messaging;
	using SBDCJSONEnc;
	using SBDCSec;
	using SBDCXMLEnc;
	using SBMessages;
	using SBOffice;
	using SBOfficeCommon;
	using SBOfficeSecurity;
	using SBOfficeXMLCore;
	using SBPublicKeyCrypto;
	using SBStreams;
	using SBStrUtils;
	using SBX509;
	using SBXMLSec;
	using SBXMLSig;

	/// <summary>
	/// Component whose property setters write straight into the OfficeSignatureCore behind
	/// NewSignature, so those values are what InternalSign reads when it builds a handler.
	/// </summary>
	[TypeInfoAttribute("OfficeQuickSigner", 4359, "")]
	public class OfficeSigner3 : OfficeSignatureComponent
	{
		/// <summary>
		/// Fallback event target, set by AssignSigner only when the owner implements
		/// IExternalSignEvents; it stays null otherwise, and the Notify methods then skip it.
		/// </summary>
		protected internal IExternalSignEvents ExternalSigner;
		/// <summary>
		/// Set at the start of every InternalSign call and read later by
		/// tsbOfficeXMLPrepareSignatureEventCallback while the handler signs, so it must be
		/// assigned before any handler is created.
		/// </summary>
		protected internal bool RemoteSign;

		/// <summary>
		/// Virtual so a derived component can bind a different signer; this version silently
		/// ignores owners that do not implement the interface.
		/// </summary>
		protected internal virtual void AssignSigner(object owner)
		{
			if (owner is IExternalSignEvents)
			{
				ExternalSigner = (IExternalSignEvents)owner;
			}
		}

		/// <summary>
		/// Shared core of all signing modes. ARemoteSign selects signing through the OnRemoteSign
		/// event; AAsyncSign returns a DC async state instead of a finished signature, and null is
		/// returned whenever AAsyncSign is false. Handler selection goes by whichever of
		/// FDocument's BinaryDocument, OpenXMLDocument, OpenXPSDocument or OpenDocument is
		/// non-null, checked in that order.
		/// </summary>
		protected internal SBDC.TElDCAsyncState InternalSign(bool ARemoteSign, bool AAsyncSign)
		{
			SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler;
			SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
			// Only this handler variable is initialised; every other handler is assigned on the
			// one branch that uses it.
			SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler openXmlHandler = null;
			SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler xpsHandler;
			SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
			SBDCSec.TElDCParameters dcParameters;
			SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler;
			OfficeSignatureCore signature;
			Messaging.TSBDCAsyncSignMethod asyncMethod;
			bool succeeded;
			SBDC.TElDCAsyncState asyncState = null;

			// Clears output left over from a previous signing so that a failed run does not leave
			// stale bytes behind.
			SigningData = ValueUtilities.EmptyBytes();
			signature = (OfficeSignatureCore)(object)NewSignature;
			signature.ResetChainState();
			signature.SignedDataBytes = ValueUtilities.EmptyBytes();
			((OfficeSignatureComponent)this).BindActiveStores();
			// Stored in the field, not just kept as a parameter, because the prepare-signature
			// callback runs inside the handler's Sign call and has no other way to see the mode.
			RemoteSign = ARemoteSign;
			// A local certificate with a private key is required only for direct signing; remote
			// and async signing take the key operation elsewhere, so the checks are skipped for
			// them.
			if (!RemoteSign && !AAsyncSign)
			{
				if (!StreamUtils.IsNotNull(SigningCertificateEntry) || !StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate))
				{
					ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
				}
				if (!SigningCertificateEntry.NativeCertificate.PrivateKeyExists)
				{
					ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
				}
			}
			pskHandler = null;
			dcParameters = null;
			succeeded = false;
			// The session opens before the try block below. The Signable check that follows
			// therefore has to close it itself with EndSession(false) before throwing, or the
			// session would stay open.
			BeginComponentSession(true);
			if (!FDocument.Signable)
			{
				EndSession(false);
				ValueUtilities.ThrowWithCode(24117251, "The document cannot be signed");
			}
			try
			{
				// See IsSignatureTypeSupported: a signature kind that does not match the loaded
				// document format stops signing before any handler is added.
				if (!IsSignatureTypeSupported())
				{
					ValueUtilities.ThrowWithCode(1048578, "Selected signature type cannot be used with the document format");
				}
				if (AAsyncSign)
				{
					asyncMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
					// Only priority 0 is accepted and it maps to PKCS#1; any other value throws,
					// so asmPKCS1 is the only async method ever used.
					if (AsyncDocumentState.Priority == 0)
					{
						asyncMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
					}
					else
					{
						ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
					}
					// The PSK handler and DC parameters are created only for async signing and are
					// disposed in the finally block whatever the outcome; in sync mode both stay
					// null.
					pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					dcParameters = new SBDCSec.TElDCParameters();
					if (!string.IsNullOrEmpty(AsyncDocumentState.Tag))
					{
						// The extra parameter is added only when Tag has text; an empty or null
						// Tag sends no entry at all.
						dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Tag), 0);
					}
					// The request is authenticated with a key ID and secret taken from
					// AsyncDocumentState.Title and AsyncDocumentState.Url.
					pskHandler.KeyID = AsyncDocumentState.Title;
					pskHandler.KeySecret = AsyncDocumentState.Url;
					dcParameters.AsyncSignMethod = asyncMethod;
					// Asks the service to return the full certificate chain rather than just the
					// signing certificate.
					dcParameters.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
					dcParameters.SecurityParameters.SignatureHandler = pskHandler;
					dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
					dcParameters.SecurityParameters.HashAlgorithm = AsyncDocumentState.CodePage;
					dcParameters.PublicKeyAlgorithm = AsyncDocumentState.Code;
					// DocumentID is later the lookup key in SignAsyncEnd and ExtractAsyncData,
					// which search the reply by AsyncDocumentState.Notes, so Notes must not change
					// between the begin and end calls.
					dcParameters.DocumentID = AsyncDocumentState.Notes;
				}
				try
				{
					// Fills FNativeSigningChain, whose Count decides below whether a single
					// certificate or a whole storage is handed to the handler.
					RebuildSigningChain(true);
					if (StreamUtils.IsNotNull(FDocument.BinaryDocument))
					{
						// SignatureType 1 selects the CryptoAPI handler for binary documents; any
						// other value uses the XML-based binary handler.
						if (signature.SignatureType == 1)
						{
							// The CryptoAPI handler has no remote-sign hook, so SignExternal is
							// rejected for this signature type.
							if (RemoteSign)
							{
								ValueUtilities.ThrowWithCode(1048578, "The operation is not supported for this signature type");
							}
							cryptoApiHandler = new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler((SBBaseClasses.TSBComponentBase)null);
							FDocument.AddSignature((SBOffice.TElOfficeCustomSignatureHandler)cryptoApiHandler, true);
							cryptoApiHandler.SignTime = signature.CreationDate;
							cryptoApiHandler.ExpireTime = signature.ExpireDate;
							cryptoApiHandler.Certificate = SigningCertificateEntry.NativeCertificate;
							// Copies the extra certificates in SigningCertificateList into the
							// handler, so the chain travels with the signature.
							StorageCopier.CopyCertificates(SigningCertificateList, cryptoApiHandler.IntermediateCertificatesStorage, false);
							// Intercepts fire after the handler is fully configured but before
							// signing, so an interceptor can still adjust the document or the
							// handler.
							RaiseIntercept(0, Label + ".BeforeSign.OfficeDocument", FDocument);
							RaiseIntercept(0, Label + ".BeforeSign.OfficeBinaryCryptoAPISignatureHandler", cryptoApiHandler);
							if (AAsyncSign)
							{
								asyncState = cryptoApiHandler.InitiateAsyncSign(dcParameters, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
							}
							else
							{
								cryptoApiHandler.Sign();
							}
						}
						else
						{
							binaryXmlHandler = new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
							FDocument.AddSignature((SBOffice.TElOfficeCustomSignatureHandler)binaryXmlHandler, true);
							// Subscribes the callback that switches the XML signer to remote
							// signing when SignExternal is used.
							binaryXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(tsbOfficeXMLPrepareSignatureEventCallback);
							// The configured digest name is turned into an algorithm ID and then
							// into an XML-DSig digest method URI.
							binaryXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(signature.DigestAlgorithmName));
							SetSignatureInfo(binaryXmlHandler.SignatureInfoV1);
							binaryXmlHandler.OwnXAdESProcessor = true;
							binaryXmlHandler.XAdESProcessor = PrepareXAdESSigner();
							RaiseIntercept(0, Label + ".BeforeSign.OfficeDocument", FDocument);
							RaiseIntercept(0, Label + ".BeforeSign.OfficeBinaryXMLSignatureHandler", binaryXmlHandler);
							if (AAsyncSign)
							{
								// With a chain of exactly one certificate, that certificate is
								// passed by itself; with two or more, the whole storage is passed
								// so the intermediates are included.
								if (FNativeSigningChain.Count == 1)
								{
									asyncState = binaryXmlHandler.InitiateAsyncSign(dcParameters, FNativeSigningChain[0], true, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
								}
								else
								{
									asyncState = binaryXmlHandler.InitiateAsyncSign(dcParameters, (SBCustomCertStorage.TElCustomCertStorage)FNativeSigningChain, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
								}
							}
							else if (FNativeSigningChain.Count == 1)
							{
								binaryXmlHandler.Sign((SBX509.TElX509Certificate)SigningCertificateEntry.NativeCertificate);
							}
							else
							{
								binaryXmlHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)FNativeSigningChain);
							}
						}
					}
					else if (StreamUtils.IsNotNull(FDocument.OpenXMLDocument))
					{
						if (signature.SignatureLineIndex >= 0 && (signature.SignatureLineIndex >= FDocument.OpenXMLDocument.SignatureLineCount || StreamUtils.IsNotNull(FDocument.OpenXMLDocument[signature.SignatureLineIndex].SignatureHandler)))
						{
							ValueUtilities.ThrowWithCode(1048578, "Signature line index is out of bounds");
						}
						// Before the first signature on a spreadsheet, workbook calculation is
						// switched to Manual; if the document is already signed, or the mode is
						// already Manual, nothing changes.
						if (!FDocument.IsSigned && FDocument.OpenXMLDocument.DocumentType == SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Spreadsheet && FDocument.OpenXMLDocument.WorkbookCalculationMode != SBOffice.TSBOfficeWorkbookCalculationMode.Manual)
						{
							FDocument.OpenXMLDocument.WorkbookCalculationMode = SBOffice.TSBOfficeWorkbookCalculationMode.Manual;
						}
						openXmlHandler = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
						FDocument.AddSignature((SBOffice.TElOfficeCustomSignatureHandler)openXmlHandler, true);
						openXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(tsbOfficeXMLPrepareSignatureEventCallback);
						openXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(signature.DigestAlgorithmName));
						// Covers either the whole package or only the main office document part,
						// depending on the IsDocumentSigned setting.
						if (signature.IsDocumentSigned)
						{
							openXmlHandler.AddDocument();
						}
						else
						{
							openXmlHandler.AddPart(FDocument.OpenXMLDocument.OfficeDocumentPart);
						}
						if (signature.IsCorePropertiesSigned)
						{
							openXmlHandler.AddCoreProperties();
						}
						SetSignatureInfo(openXmlHandler.SignatureInfoV1);
						// The literal "#auto" leaves the handler's own signature ID in place; any
						// other value, including an empty string, overrides it.
						if (signature.SignatureId2 != "#auto")
						{
							openXmlHandler.SignatureId = signature.SignatureId2;
						}
						if (!ValueUtilities.IsNullOrEmptyString(signature.SignaturePartName))
						{
							openXmlHandler.SignaturePartName = signature.SignaturePartName;
						}
						if (signature.SignatureLineIndex >= 0)
						{
							// Binds the handler to the chosen signature line; this is done only
							// after the bounds check above has passed.
							FDocument.OpenXMLDocument[signature.SignatureLineIndex].SignatureHandler = openXmlHandler;
						}
						openXmlHandler.OwnXAdESProcessor = true;
						openXmlHandler.XAdESProcessor = PrepareXAdESSigner();
						RaiseIntercept(0, Label + ".BeforeSign.OfficeDocument", FDocument);
						RaiseIntercept(0, Label + ".BeforeSign.OfficeOpenXMLSignatureHandler", openXmlHandler);
						if (AAsyncSign)
						{
							if (FNativeSigningChain.Count == 1)
							{
								// OpenXML embeds the signer certificates inside the signature XML,
								// while the XPS branch below stores them in a separate certificate
								// part.
								asyncState = openXmlHandler.InitiateAsyncSign(dcParameters, FNativeSigningChain[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
							}
							else
							{
								asyncState = openXmlHandler.InitiateAsyncSign(dcParameters, (SBCustomCertStorage.TElCustomCertStorage)FNativeSigningChain, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
							}
						}
						else if (FNativeSigningChain.Count == 1)
						{
							openXmlHandler.Sign((SBX509.TElX509Certificate)SigningCertificateEntry.NativeCertificate);
						}
						else
						{
							openXmlHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)FNativeSigningChain);
						}
					}
					else if (StreamUtils.IsNotNull(FDocument.OpenXPSDocument))
					{
						xpsHandler = new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler((SBBaseClasses.TSBComponentBase)null);
						FDocument.AddSignature((SBOffice.TElOfficeCustomSignatureHandler)xpsHandler, true);
						xpsHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(tsbOfficeXMLPrepareSignatureEventCallback);
						xpsHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(signature.DigestAlgorithmName));
						// XPS always signs the whole document; core properties and the signature
						// origin are added only when the corresponding flags are set.
						xpsHandler.AddDocument();
						if (signature.CorePropertiesSigned)
						{
							xpsHandler.AddCoreProperties();
						}
						if (signature.SignatureOriginSigned)
						{
							xpsHandler.AddSignatureOrigin();
						}
						if (signature.SignatureId2 != "#auto")
						{
							xpsHandler.SignatureId = signature.SignatureId2;
						}
						if (!ValueUtilities.IsNullOrEmptyString(signature.SignaturePartName))
						{
							xpsHandler.SignaturePartName = signature.SignaturePartName;
						}
						xpsHandler.OwnXAdESProcessor = true;
						xpsHandler.XAdESProcessor = PrepareXAdESSigner();
						RaiseIntercept(0, Label + ".BeforeSign.OfficeDocument", FDocument);
						RaiseIntercept(0, Label + ".BeforeSign.OfficeOpenXPSSignatureHandler", xpsHandler);
						if (AAsyncSign)
						{
							if (FNativeSigningChain.Count == 1)
							{
								asyncState = xpsHandler.InitiateAsyncSign(dcParameters, FNativeSigningChain[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
							}
							else
							{
								asyncState = xpsHandler.InitiateAsyncSign(dcParameters, (SBCustomCertStorage.TElCustomCertStorage)FNativeSigningChain, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
							}
						}
						else if (FNativeSigningChain.Count == 1)
						{
							xpsHandler.Sign((SBX509.TElX509Certificate)SigningCertificateEntry.NativeCertificate);
						}
						else
						{
							xpsHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)FNativeSigningChain);
						}
					}
					else if (StreamUtils.IsNotNull(FDocument.OpenDocument))
					{
						openOfficeHandler = new SBOfficeSecurity.TElOpenOfficeSignatureHandler((SBBaseClasses.TSBComponentBase)null);
						FDocument.AddSignature((SBOffice.TElOfficeCustomSignatureHandler)openOfficeHandler, true);
						openOfficeHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(tsbOfficeXMLPrepareSignatureEventCallback);
						openOfficeHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(signature.DigestAlgorithmName));
						// OpenDocument signatures always cover the whole document and have no
						// part-name or core-property options.
						openOfficeHandler.AddDocument();
						if (signature.SignatureId2 != "#auto")
						{
							openOfficeHandler.SignatureId = signature.SignatureId2;
						}
						openOfficeHandler.OwnXAdESProcessor = true;
						openOfficeHandler.XAdESProcessor = PrepareXAdESSigner();
						RaiseIntercept(0, Label + ".BeforeSign.OfficeDocument", FDocument);
						RaiseIntercept(0, Label + ".BeforeSign.OpenOfficeSignatureHandler", openOfficeHandler);
						if (AAsyncSign)
						{
							if (FNativeSigningChain.Count == 1)
							{
								asyncState = openOfficeHandler.InitiateAsyncSign(dcParameters, FNativeSigningChain[0], SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
							}
							else
							{
								asyncState = openOfficeHandler.InitiateAsyncSign(dcParameters, (SBCustomCertStorage.TElCustomCertStorage)FNativeSigningChain, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
							}
						}
						else if (FNativeSigningChain.Count == 1)
						{
							openOfficeHandler.Sign((SBX509.TElX509Certificate)SigningCertificateEntry.NativeCertificate);
						}
						else
						{
							openOfficeHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)FNativeSigningChain);
						}
					}
					else
					{
						// Reached when FDocument holds none of the four document kinds.
						ValueUtilities.ThrowWithCode(24117250, "Unsupported document format");
					}
					RaiseIntercept(0, Label + ".AfterSign.OfficeDocument", FDocument);
				}
				catch (System.Exception ex)
				{
					// Any failure inside signing, including the coded throws above, goes to
					// ThrowWithMessage with a generic message; succeeded is set only when this
					// block completes.
					StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
				}
				succeeded = true;
			}
			finally
			{
				// Disposal goes through object-typed temporaries because DisposeAndNull takes a
				// ref object; the results are cast back so the locals end up null.
				object toFree = dcParameters;
				ValueUtilities.DisposeAndNull(ref toFree);
				dcParameters = (SBDCSec.TElDCParameters)toFree;
				toFree = pskHandler;
				ValueUtilities.DisposeAndNull(ref toFree);
				pskHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)toFree;
				// Closes the session with the success flag, so a failed signing ends it as
				// unsuccessful; the native storages are cleared in every case.
				EndNestedSession(succeeded);
				ClearNativeStorages();
			}
			return asyncState;
		}

		/// <summary>
		/// Virtual hook called every time a handler gets its XAdES processor, in both InternalSign
		/// and SignAsyncEnd. This version returns null, and a derived component can override it.
		/// </summary>
		protected internal virtual SBXMLAdESIntf.TElXAdESSigner PrepareXAdESSigner()
		{
			SBXMLAdESIntf.TElXAdESSigner signer = null;
			return signer;
		}

		/// <summary>
		/// Matches the configured SignatureKind to the loaded format: kinds 1 and 2 need Binary, 3
		/// OpenXML, 4 OpenXPS and 5 OpenDocument, and any other kind, such as 0, is accepted for
		/// every format.
		/// </summary>
		protected internal bool IsSignatureTypeSupported()
		{
			bool supported;
			switch (((OfficeSignatureCore)(object)NewSignature).SignatureKind)
			{
				case 1:
				case 2:
					supported = FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary;
					break;
				case 3:
					supported = FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML;
					break;
				case 4:
					supported = FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXPS;
					break;
				case 5:
					supported = FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument;
					break;
				default:
					supported = true;
					break;
			}
			return supported;
		}

		protected internal void SetSignatureInfo(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 SignatureInfo)
		{
			// Copies the settings from the shared signature object into the handler's own
			// SignatureInfoV1 instance instead of sharing one object between them.
			SignatureInfo.Assign(((OfficeSignatureCore)(object)NewSignature).FSignatureInfoV1);
		}

		/// <summary>
		/// Raised by the XML-based handlers before they sign. It does nothing unless RemoteSign is
		/// set; in that case it configures PKCS#1 remote signing and routes the key operation to
		/// HandleRemoteSign.
		/// </summary>
		protected internal void tsbOfficeXMLPrepareSignatureEventCallback(object Sender, SBXMLSig.TElXMLSigner Signer)
		{
			if (RemoteSign)
			{
				// The priority check reads AsyncDocument, while the rest of the method reads
				// AsyncDocumentState; as in InternalSign, only 0 is accepted.
				if (AsyncDocument.Priority == 0)
				{
					Signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
				}
				// AsyncDocumentState.Enabled decides whether the hash is computed outside the
				// signer.
				Signer.RemoteSigningParams.ExternalHashCalculation = AsyncDocumentState.Enabled;
				Signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(HandleRemoteSign);
			}
		}

		/// <summary>
		/// Listener takes precedence over ExternalSigner; when both are null, the event is dropped
		/// without error.
		/// </summary>
		protected internal override void NotifyContainerInfo(string operationId, string hashAlgorithm, string pars, string data, string[] extraParams)
		{
			if (Listener != null)
			{
				((object)Listener as IDocumentSigningEvents).FireExternalSign(operationId, hashAlgorithm, pars, data, extraParams);
			}
			else if (ExternalSigner != null)
			{
				ExternalSigner.FireExternalSign(operationId, hashAlgorithm, pars, data, extraParams);
			}
		}

		/// <summary>
		/// Same routing as NotifyContainerInfo: Listener first, then ExternalSigner, otherwise
		/// nothing.
		/// </summary>
		protected internal override void NotifyNotification(string eventId, string eventParam)
		{
			if (Listener != null)
			{
				Listener.FireNotification(eventId, eventParam);
			}
			else if (ExternalSigner != null)
			{
				ExternalSigner.FireNotification(eventId, eventParam);
			}
		}

		/// <summary>
		/// Errors follow the same routing and are not raised as exceptions here.
		/// </summary>
		protected internal override void NotifyError(int errorCode, string description)
		{
			if (Listener != null)
			{
				Listener.FireError(errorCode, description);
			}
			else if (ExternalSigner != null)
			{
				ExternalSigner.FireError(errorCode, description);
			}
		}

		/// <summary>
		/// The accessors below read and write NewSignature directly, so a value takes effect at the
		/// next InternalSign call.
		/// </summary>
		public int GetSignatureType()
		{
			int result = ((OfficeSignatureCore)(object)NewSignature).SignatureType;
			return result;
		}

		public void SetSignatureType(int value)
		{
			((OfficeSignatureCore)(object)NewSignature).SignatureType = value;
		}

		/// <summary>
		/// Backed by the signature's DigestAlgorithm member.
		/// </summary>
		public string GetSignatureName()
		{
			string result = ((OfficeSignatureCore)(object)NewSignature).DigestAlgorithm;
			return result;
		}

		public void SetSignatureName(string value)
		{
			((OfficeSignatureCore)(object)NewSignature).DigestAlgorithm = value;
		}

		/// <summary>
		/// Backed by the signature's DocumentSigned member.
		/// </summary>
		public bool IsSignatureVisible()
		{
			bool result = ((OfficeSignatureCore)(object)NewSignature).DocumentSigned;
			return result;
		}

		public void SetSignatureVisible(bool value)
		{
			((OfficeSignatureCore)(object)NewSignature).DocumentSigned = value;
		}

		/// <summary>
		/// Read by the XPS branch, where it decides whether AddSignatureOrigin is called.
		/// </summary>
		public bool GetIncludeSignatureOrigin()
		{
			bool result = ((OfficeSignatureCore)(object)NewSignature).SignatureOriginSigned;
			return result;
		}

		public void SetIncludeSignatureOrigin(bool value)
		{
			((OfficeSignatureCore)(object)NewSignature).SignatureOriginSigned = value;
		}

		/// <summary>
		/// Read by the XPS branch through CorePropertiesSigned; the OpenXML branch reads
		/// IsCorePropertiesSigned instead.
		/// </summary>
		public bool GetIncludeCoreProperties()
		{
			bool result = ((OfficeSignatureCore)(object)NewSignature).CorePropertiesSigned;
			return result;
		}

		public void SetIncludeCoreProperties(bool value)
		{
			((OfficeSignatureCore)(object)NewSignature).CorePropertiesSigned = value;
		}

		/// <summary>
		/// The owner is checked for IExternalSignEvents before anything else, and the new signature
		/// starts at signature level 1.
		/// </summary>
		public OfficeSigner3(object owner, object settings) : base(owner, settings)
		{
			AssignSigner(owner);
			// Label prefixes every intercept name raised by this component, for example
			// "OfficeSigner.BeforeSign.OfficeDocument".
			Label = "OfficeSigner";
			((OfficeSignatureCore)(object)NewSignature).SignatureLevelValue = 1;
		}

		/// <summary>
		/// Adds no cleanup of its own; resources are released by the base class.
		/// </summary>
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		/// <summary>
		/// Signs the Office document.
		/// </summary>
		/// <remarks>
		/// <para>Fill in the signature settings and call this method to sign the Office document.</para>
		/// </remarks>
		[MethodInfoAttribute("Sign")]
		public void Sign()
		{
			// Library errors of type SecureBlackboxErrorBase pass through unchanged; every other
			// exception is handed to ThrowWithMessage with a generic message.
			try
			{
				InternalSign(false, false);
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
			}
		}

		/// <summary>
		/// Signs the Office document using an external source for the signature.
		/// </summary>
		[MethodInfoAttribute("SignExternal")]
		public void SignExternal()
		{
			try
			{
				// Remote mode: the certificate and private-key checks are skipped, and signing
				// goes through the OnRemoteSign event configured in the prepare-signature
				// callback.
				InternalSign(true, false);
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
			}
		}

		/// <summary>
		/// Initiates asynchronous signing of the Office document.
		/// </summary>
		[MethodInfoAttribute("SignAsyncBegin")]
		public string SignAsyncBegin()
		{
			SBDC.TElDCAsyncState asyncState;
			System.IO.MemoryStream stream;
			string result = default;

			try
			{
				asyncState = null;
				object toFree;
				try
				{
					// The async state is serialized and then disposed in the finally block below,
					// so only the returned string outlives this call.
					asyncState = InternalSign(false, true);
					stream = new System.IO.MemoryStream();
					try
					{
						// Version 4 selects JSON encoding and any other version selects XML;
						// SignAsyncEnd applies the same Version == 4 test when it parses the
						// reply.
						if (AsyncDocumentState.Version == 4)
						{
							asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						}
						else
						{
							asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						// The serialized state is read back from the memory stream and decoded as
						// UTF-8 text.
						result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
					}
					finally
					{
						toFree = stream;
						ValueUtilities.DisposeAndNull(ref toFree);
						stream = (System.IO.MemoryStream)toFree;
					}
				}
				finally
				{
					toFree = asyncState;
					ValueUtilities.DisposeAndNull(ref toFree);
					asyncState = (SBDC.TElDCAsyncState)toFree;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
			}
			return result;
		}

		/// <summary>
		/// Completes the async signing process started with SignAsyncBegin.
		/// </summary>
		/// <param name="asyncReply">The async reply received from the signing service.</param>
		[MethodInfoAttribute("SignAsyncEnd")]
		public void SignAsyncEnd(string asyncReply)
		{
			SBOffice.TElOfficeCustomSignatureHandler handler;
			SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
			SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
			SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
			Messaging.TElDCAsyncState asyncState;
			bool succeeded;

			try
			{
				succeeded = false;
				BeginComponentSession(true);
				try
				{
					// Finds the reply entry by the same Notes value that InternalSign stored as
					// DocumentID.
					asyncState = AsyncStateReplyHelper.FindStateByDocumentID(asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
					try
					{
						// Completion needs at least one signature handler on the document; with
						// none, it throws before touching the reply.
						if (FDocument.SignatureHandlerCount <= 0)
						{
							ValueUtilities.ThrowWithCode(24117258, "No signature found to complete the asynchronous signing");
						}
						try
						{
							// Takes the most recently added handler; for example, with 3 handlers
							// it uses index 2, which is where AddSignature placed the handler
							// during SignAsyncBegin.
							handler = FDocument[FDocument.SignatureHandlerCount - 1];
							RaiseIntercept(0, Label + ".BeforeCompleteAsyncSign.SignatureHandler", handler);
							// The XAdES processor is attached again before completion, just as it
							// was when signing started; handlers of other types are completed as
							// they are.
							if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
							{
								openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
								openXmlHandler.OwnXAdESProcessor = true;
								openXmlHandler.XAdESProcessor = PrepareXAdESSigner();
							}
							else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
							{
								binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
								binaryXmlHandler.OwnXAdESProcessor = true;
								binaryXmlHandler.XAdESProcessor = PrepareXAdESSigner();
							}
							else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
							{
								openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
								openOfficeHandler.OwnXAdESProcessor = true;
								openOfficeHandler.XAdESProcessor = PrepareXAdESSigner();
							}
							// Merges the service's result into the pending signature held by the
							// handler.
							FDocument.CompleteAsyncSign(handler, asyncState);
						}
						catch (System.Exception ex)
						{
							StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
						}
					}
					finally
					{
						object toFree = asyncState;
						ValueUtilities.DisposeAndNull(ref toFree);
						asyncState = (Messaging.TElDCAsyncState)toFree;
						// The reply state is disposed and the native storages are cleared even
						// when completion fails.
						ClearNativeStorages();
					}
					succeeded = true;
				}
				finally
				{
					// Closes the session begun at the top of this method with its outcome.
					EndSession(succeeded);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Extracts additional information from the server's async signature state.
		/// </summary>
		/// <returns>Additional data that was sent to the signing service.</returns>
		/// <param name="asyncReply">The async reply received from the signing service.</param>
		[MethodInfoAttribute("ExtractAsyncData")]
		public string ExtractAsyncData(string asyncReply)
		{
			Messaging.TElDCAsyncState asyncState;
			byte[] data;
			string result = default;

			try
			{
				asyncState = AsyncStateReplyHelper.FindStateByDocumentID(asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
				try
				{
					RaiseIntercept(0, Label + ".BeforeExtractAsyncData.AsyncState", asyncState);
					// The extraction is done by a static helper of the message signer, so it does
					// not depend on the document format.
					data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
					result = SBStrUtils.__Global.UTF8ToStr(data);
				}
				finally
				{
					object toFree = asyncState;
					ValueUtilities.DisposeAndNull(ref toFree);
					asyncState = (Messaging.TElDCAsyncState)toFree;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Specifies the type of the signature in the Microsoft Office document.
		/// </summary>
		[LabelAttribute("OfficeSignatureType")]
		public int SignatureType
		{
			get
			{
				return GetSignatureType();
			}
			set
			{
				SetSignatureType(value);
			}
		}

		/// <summary>
		/// Maps to the DigestAlgorithm member of the signature.
		/// </summary>
		public string SignatureName
		{
			get
			{
				return GetSignatureName();
			}
			set
			{
				SetSignatureName(value);
			}
		}

		/// <summary>
		/// Maps to the DocumentSigned member of the signature.
		/// </summary>
		public bool SignatureVisible
		{
			get
			{
				return IsSignatureVisible();
			}
			set
			{
				SetSignatureVisible(value);
			}
		}

		public bool IncludeSignatureOrigin
		{
			get
			{
				return GetIncludeSignatureOrigin();
			}
			set
			{
				SetIncludeSignatureOrigin(value);
			}
		}

		/// <summary>
		/// Includes documents' properties into the signature cover.
		/// </summary>
		public bool IncludeCoreProperties
		{
			get
			{
				return GetIncludeCoreProperties();
			}
			set
			{
				SetIncludeCoreProperties(value);
			}
		}

		/// <summary>
		/// Always returns the same shared factory instance.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return OfficeSigner3.OfficeSignerFactory.Instance60;
		}

		public class OfficeSignerFactory : OfficeSignatureComponent.DefaultComponentFactory
		{
			/// <summary>
			/// Single shared instance, built once by the static constructor and returned by
			/// GetConverter.
			/// </summary>
			public static readonly OfficeSigner3.OfficeSignerFactory Instance60;

			/// <summary>
			/// Protected so that instances come only from the static constructor or from derived
			/// factories.
			/// </summary>
			protected internal OfficeSignerFactory()
			{
			}

			static OfficeSignerFactory()
			{
				Instance60 = new OfficeSigner3.OfficeSignerFactory();
			}

			public override System.Type GetComponentType()
			{
				return typeof(OfficeSigner3);
			}

			/// <summary>
			/// Each call builds a new component, whose constructor binds the owner as
			/// ExternalSigner when it implements IExternalSignEvents.
			/// </summary>
			public override object CreateComponent(object owner, object settings)
			{
				return new OfficeSigner3(owner, settings);
			}
		}
	}
}
