/*
 * Wraps Office document signing and verification in three evaluation components built on
 * TElOfficeDocumentBase. _LogicSignCore opens the document and picks a signature handler from
 * whichever document view FOffice exposes: binary, OpenXML, OpenXPS or OpenDocument. It configures
 * that handler from the shared TSBOfficeOperationContext, then either signs at once or starts a
 * remote asynchronous signature; sign_async_begin serializes that state, and sign_async_end later
 * reopens the document and completes the last handler with it. TElOfficeSigner adds XAdES support,
 * timestamping and upgrading, while TElOfficeVerifier validates every signature and removes
 * signatures. Public methods rethrow EBaseError unchanged and send any other exception through
 * ErrorHandler.
 */
using System;

namespace sbx240M 
{
	/// <summary>
	/// Quick signer: makes one signature per call through sign, sign_external or the
	/// sign_async_begin / sign_async_end pair, with no XAdES processor, since its CreateXAdESSigner
	/// returns null.
	/// </summary>
	[EvalClass("OfficeQuickSigner", 4359, "")]
	public class TElOfficeQuickSigner : TElOfficeDocumentBase
	{
		#region Implementation

		/// <summary>
		/// Event sink filled by CheckAssignIntf when the owner is a TOfficeQuickSigner; the _fire_*
		/// methods use it only when FEventIntfI is null.
		/// </summary>
		protected TOfficeQuickSigner FEventHandler;
		/// <summary>
		/// Set at the start of every _LogicSignCore call from asExternal.
		/// XMLSigner_OnPrepareSignature reads it later from inside a handler's Sign call, so it
		/// decides whether that XML signer is switched to remote signing.
		/// </summary>
		protected bool FExternalSign;

		/// <summary>
		/// Called from the constructor with the owner. Because the method is virtual, that call
		/// reaches the TElOfficeSigner override when the object is a TElOfficeSigner. An owner that
		/// is not a TOfficeQuickSigner leaves FEventHandler unset.
		/// </summary>
		protected virtual void CheckAssignIntf(object fa)
		{
			if (fa is TOfficeQuickSigner) FEventHandler = (TOfficeQuickSigner)fa;
		}

        /// <summary>
        /// Shared engine for every signing entry point. Both flags false gives a local signature,
        /// and asExternal alone gives sign_external. async builds PSK-authenticated remote-signing
        /// parameters from FColl and makes the handler return a state instead of finishing. The
        /// result is non-null only on async paths and is null for synchronous calls. The document
        /// is opened here, and FinishSignOperation and EndOperation run in this method's finally
        /// block.
        /// </summary>
        protected SBDC.TElDCAsyncState _LogicSignCore(bool asExternal, bool async)
		{
			TElOfficeQuickSigner _this = this;
			
			SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler handler = null; 
			
			SBDC.TElDCAsyncState resState = null;			
			
			// Both the component's error and the context's error are cleared, so a result left by
			// an earlier call is not reported for this one.
			FLastError = SBHelpers.EmptyError();
			
			TSBOfficeOperationContext LContext = ((TSBOfficeOperationContext)(object)FOperationContext);
		    
			// Clear context data before the operation
			LContext.Clear();
			LContext.LastError = SBHelpers.EmptyError();
		    
			// Reset notification events state
			ResetNotifications();
			
			// Must be stored before any handler's Sign runs, because the OnPrepareSignature hook
			// reads this field and not a parameter.
			FExternalSign = asExternal;
			
			// Sanity checks
		    if (!FExternalSign && !async)
		    {
		    	// Must have signing certificate prepared
				if ((FCertPar == null) || (FCertPar.GetCertificate() == null)) SBHelpers.Raise(1048578, "No signing certificate is provided");
				
				// ... and cert must have a private key
				if (!FCertPar.GetCertificate().PrivateKeyExists) SBHelpers.Raise(1048581, "The certificate does not have an associated private key");		    	
		    }
		    
		    // Created only on the async path; otherwise both stay null, and the finally block
		    // releases them either way.
		    SBDCSec.TElDCClientPSKRequestSignatureHandler pskSignatureHandler = null;
        	SBDCSec.TElDCParameters dcParameters = null;
        	bool success = false;
        	// The open happens before the try, so a failure here skips the finally block with its
        	// FinishSignOperation and EndOperation calls.
        	_this.OpenDocument(true);
        	
			if (!(_this.FOffice.Signable)) 
			{ 
				// The document is closed here directly, because the finally block that would
				// normally finish the operation has not been entered yet.
				_this.CloseDocument(false);
				SBHelpers.Raise(24117251, "The document cannot be signed"); 
			}
			try 
			{
				
				// Compares the context's SignatureStandard with the opened document's format;
				// ValidateSignature holds the mapping.
				if (!_this.ValidateSignature())
				{
					SBHelpers.Raise(1048578, "Selected signature type cannot be used with the document format");
				}
				
				
				if (async) 
				{  
					SBDC.TSBDCAsyncSignMethod asyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
		  	  		// Only cloud service type 0 is accepted and maps to a PKCS#1 remote method;
		  	  		// any other type raises before any handler is created.
		  	  		if (FColl.GetServiceType() == 0) asyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1; else
		  	  			SBHelpers.Raise(1048578, "Unsupported async sign method");
		  	  		// The PSK handler authenticates requests with the key ID and secret from
		  	  		// FColl. dcParameters carries it together with the hash and public-key
		  	  		// algorithms, the document ID and a request for the full certificate chain.
		  	  		pskSignatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					dcParameters = new SBDCSec.TElDCParameters();
						
					string userName = FColl._client_name;
					// The client name is added as a UTF-8 parameter only when it is non-empty; a
					// null name counts as length 0.
					if ((userName != null ? userName.Length : 0) > 0) dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(FColl._client_name), 0);
					pskSignatureHandler.KeyID = FColl.GetKeyID();
					pskSignatureHandler.KeySecret = FColl.GetKeySecret();
					dcParameters.AsyncSignMethod = asyncSignMethod;
					dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					dcParameters.SecurityParameters.SignatureHandler = pskSignatureHandler;
					dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
					dcParameters.SecurityParameters.HashAlgorithm = FColl._hash_algorithm;
					dcParameters.PublicKeyAlgorithm = FColl._public_key_algorithm;
					dcParameters.DocumentID = FColl.GetDocumentID();
			  }
			  
			  // initial sanity checks completed, operation can  be performed
			  // in corresponding mode
		      try
				{
                  _this.BeginOperation(true);
					
					// The first non-null view among BinaryDocument, OpenXMLDocument,
					// OpenXPSDocument and OpenDocument picks the handler branch; if none is
					// present the call raises Unsupported document format.
					if (_this.FOffice.BinaryDocument != null)
						if (LContext.Encryption == 1)
						{
							
							// On binary documents an Encryption value of 1 selects the CryptoAPI
							// handler, which gets no OnPrepareSignature hook, so external signing
							// is refused for it. Any other value uses the XML handler below.
							if (FExternalSign) SBHelpers.Raise(1048578, "The operation is not supported for this signature type");
							
							// The handler is added to the document first, and its properties are
							// set afterwards. The BeforeSign notifications then let listeners
							// adjust it before signing starts.
							SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler sigHandler = new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler((SBBaseClasses.TSBComponentBase)null);
							
							_this.FOffice.AddSignature(sigHandler, true);
							
							sigHandler.SignTime = LContext.SignatureTime;
							sigHandler.ExpireTime = LContext.ExpireTime;
							// The certificate comes from FCertPar, and the intermediate
							// certificates are copied into the handler's own storage.
							sigHandler.Certificate = FCertPar.GetCertificate();
							TSBUtils.StorageToCertStorage(FIntermediateCertificates, sigHandler.IntermediateCertificatesStorage, false);
							
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OfficeDocument", _this.FOffice);
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OfficeBinaryCryptoAPISignatureHandler", sigHandler);
							
							// ...and signing procedure itself
							if (async) 
								resState = sigHandler.InitiateAsyncSign(dcParameters, SBStrUtils.__Global.StrToUTF8(FColl.GetDocumentPSK()));
							else sigHandler.Sign();
						}
						else
						{
							// Binary documents with any other Encryption value get an XML
							// signature; its OnPrepareSignature hook is what makes sign_external
							// work remotely.
							SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler
								sigHandler = new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
							
							_this.FOffice.AddSignature(sigHandler, true);
							
							sigHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(_this.XMLSigner_OnPrepareSignature);
							// The digest method is derived in two steps: the context's hash
							// algorithm becomes a library digest id, and that id becomes the XML
							// digest method value.
							sigHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(TSBTypes.SBHashAlgToSBDigest(LContext.HashAlgorithm));
							
							_this.FillSignatureProperties(sigHandler.SignatureInfoV1);
							
							// The processor from CreateXAdESSigner is handed to the handler; in
							// the quick signer it is null.
							sigHandler.OwnXAdESProcessor = true;
							sigHandler.XAdESProcessor = _this.CreateXAdESSigner();
							
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OfficeDocument", _this.FOffice);
							// After the notifications, a one-certificate FSigningChain is passed
							// as a single certificate: FSigningChain[0] when async, FCertPar's
							// certificate when synchronous. A longer chain, for example a leaf
							// plus two CAs (Count 3), goes through the storage overload as a
							// whole.
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OfficeBinaryXMLSignatureHandler", sigHandler);
							
							// ...and signing procedure itself
							if (async) 
								if (FSigningChain.Count == 1)
									resState = sigHandler.InitiateAsyncSign(
										dcParameters, FSigningChain[0], true, SBStrUtils.__Global.StrToUTF8(FColl.GetDocumentPSK())
										);
						   		else
									resState = sigHandler.InitiateAsyncSign(
										dcParameters, (SBCustomCertStorage.TElCustomCertStorage)FSigningChain, SBStrUtils.__Global.StrToUTF8(FColl.GetDocumentPSK())
									);
							else if (FSigningChain.Count == 1)
									sigHandler.Sign((SBX509.TElX509Certificate)FCertPar.GetCertificate());
						   		else
									sigHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)FSigningChain);
							
						}
					else if (_this.FOffice.OpenXMLDocument != null)
						{
							
							// Check signature position parameter validity
							if (LContext.SignatureLineIndex >= 0 ? LContext.SignatureLineIndex < _this.FOffice.OpenXMLDocument.SignatureLineCount ? _this.FOffice.OpenXMLDocument[LContext.SignatureLineIndex].SignatureHandler != null : true : false)
							{
								SBHelpers.Raise(1048578, "Signature line index is out of bounds");
							}
							
							// The calculation mode is changed only while FOffice reports no
							// existing signature, and before the new handler is added.
							if (!_this.FOffice.IsSigned 
								&& (int)_this.FOffice.OpenXMLDocument.DocumentType == 3
								&& (int)_this.FOffice.OpenXMLDocument.WorkbookCalculationMode != 1)
								// automatic workbook calculation mode is not supported for signing by MS Excel,
								// so selecting manual mode by default
								_this.FOffice.OpenXMLDocument.WorkbookCalculationMode = SBOffice.TSBOfficeWorkbookCalculationMode.Manual;
							
							handler = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
							_this.FOffice.AddSignature(handler, true);
							
							handler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(_this.XMLSigner_OnPrepareSignature);
							handler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(TSBTypes.SBHashAlgToSBDigest(LContext.HashAlgorithm));
							
							// Set signed object
							if (LContext.IncludeDocument) handler.AddDocument(); else handler.AddPart(_this.FOffice.OpenXMLDocument.OfficeDocumentPart);
							// IncludeDocument references the whole package; otherwise only the
							// main office document part is signed. Core properties are added
							// separately from that choice.
							if (LContext.IncludeCoreProperties) handler.AddCoreProperties();
							_this.FillSignatureProperties(handler.SignatureInfoV1);
							
							// The literal #auto keeps the handler's own id; an empty
							// SignaturePartName likewise keeps the handler's default.
							if (LContext.SignatureId != "#auto") handler.SignatureId = LContext.SignatureId;
							if (!SBHelpers.IsStringEmpty(LContext.SignaturePartName)) handler.SignaturePartName = LContext.SignaturePartName;
							// Binding the handler to the signature line is what the earlier index
							// check guards: the line must exist and must not already be bound.
							if (LContext.SignatureLineIndex >= 0) _this.FOffice.OpenXMLDocument[LContext.SignatureLineIndex].SignatureHandler = handler;
							
							handler.OwnXAdESProcessor = true;
							handler.XAdESProcessor = _this.CreateXAdESSigner();
							
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OfficeDocument", _this.FOffice);
							// The OpenXML branch embeds the certificate in the signature, while
							// the XPS branch below uses a separate certificate part.
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OfficeOpenXMLSignatureHandler", handler);
							
							// ...and signing procedure itself
							if (async) 
								if (FSigningChain.Count == 1)
									resState = handler.InitiateAsyncSign(
										dcParameters, FSigningChain[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(FColl.GetDocumentPSK())
										);
						   		else
									resState = handler.InitiateAsyncSign(
										dcParameters, (SBCustomCertStorage.TElCustomCertStorage)FSigningChain, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(FColl.GetDocumentPSK())
									);
							else if (FSigningChain.Count == 1) handler.Sign((SBX509.TElX509Certificate)FCertPar.GetCertificate());
						   		else handler.Sign((SBCustomCertStorage.TElCustomCertStorage)FSigningChain);
						}
					else if (_this.FOffice.OpenXPSDocument != null)
						{ // xps part
							
							// XPS always signs the whole document. Core properties and signature
							// origin are optional context flags, and there is no signature-line
							// handling.
							SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler xpsSigHandler = new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler((SBBaseClasses.TSBComponentBase)null);
							_this.FOffice.AddSignature(xpsSigHandler, true);
							
							xpsSigHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(_this.XMLSigner_OnPrepareSignature);
							xpsSigHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(TSBTypes.SBHashAlgToSBDigest(LContext.HashAlgorithm));
							
							// Set signed object
							xpsSigHandler.AddDocument();
														
							if (LContext.GetXPSIncludeCoreProperties())
								xpsSigHandler.AddCoreProperties();
							
							if (LContext.GetXPSIncludeSignatureOrigin())
								xpsSigHandler.AddSignatureOrigin();
							
							if (LContext.SignatureId != "#auto") xpsSigHandler.SignatureId = LContext.SignatureId;
							if (!SBHelpers.IsStringEmpty(LContext.SignaturePartName)) xpsSigHandler.SignaturePartName = LContext.SignaturePartName;
							
							xpsSigHandler.OwnXAdESProcessor = true;
							xpsSigHandler.XAdESProcessor = _this.CreateXAdESSigner();
							
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OfficeDocument", _this.FOffice);
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OfficeOpenXPSSignatureHandler", xpsSigHandler);
							
							// ...and signing procedure itself
							if (async) 
								if (FSigningChain.Count == 1)
									resState = xpsSigHandler.InitiateAsyncSign(
										dcParameters, FSigningChain[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(FColl.GetDocumentPSK())
									);
						   		else
									resState = xpsSigHandler.InitiateAsyncSign(
										dcParameters, (SBCustomCertStorage.TElCustomCertStorage)FSigningChain, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(FColl.GetDocumentPSK())
									);
							else if (FSigningChain.Count == 1) xpsSigHandler.Sign((SBX509.TElX509Certificate)FCertPar.GetCertificate());
						   		else xpsSigHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)FSigningChain);
						}
					else if (_this.FOffice.OpenDocument != null)
						{
							
							// OpenDocument files always sign the whole document and take only a
							// custom SignatureId; no part name, core-property or embed option is
							// passed.
							SBOfficeSecurity.TElOpenOfficeSignatureHandler oOfficeSigHandler = new SBOfficeSecurity.TElOpenOfficeSignatureHandler((SBBaseClasses.TSBComponentBase)null);
							_this.FOffice.AddSignature(oOfficeSigHandler, true);
							
							oOfficeSigHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(_this.XMLSigner_OnPrepareSignature);
							oOfficeSigHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(TSBTypes.SBHashAlgToSBDigest(LContext.HashAlgorithm));
							
							// Set signed object
							oOfficeSigHandler.AddDocument();
							
							if (LContext.SignatureId != "#auto") oOfficeSigHandler.SignatureId = LContext.SignatureId;
							
							oOfficeSigHandler.OwnXAdESProcessor = true;
							oOfficeSigHandler.XAdESProcessor = _this.CreateXAdESSigner();
							
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OfficeDocument", _this.FOffice);
							_this.FireNotification(0, _this.FEventClassName + ".BeforeSign.OpenOfficeSignatureHandler", oOfficeSigHandler);
							
							// ...and signing procedure itself
							if (async) 
								if (FSigningChain.Count == 1)
									resState = oOfficeSigHandler.InitiateAsyncSign(
										dcParameters, FSigningChain[0], SBStrUtils.__Global.StrToUTF8(FColl.GetDocumentPSK())
									);
						   		else
									resState = oOfficeSigHandler.InitiateAsyncSign(
										dcParameters, (SBCustomCertStorage.TElCustomCertStorage)FSigningChain, SBStrUtils.__Global.StrToUTF8(FColl.GetDocumentPSK())
									);
							else if (FSigningChain.Count == 1)
									oOfficeSigHandler.Sign((SBX509.TElX509Certificate)FCertPar.GetCertificate());
						   		else
									oOfficeSigHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)FSigningChain);
						}
						else
						{
							// Reached when none of the four document views is present.
							SBHelpers.Raise(24117250, "Unsupported document format");					
						}
				
					// Fired only when the selected branch returns without raising.
					_this.FireNotification(0, _this.FEventClassName + ".AfterSign.OfficeDocument", _this.FOffice);
					
				} catch (System.Exception ex) {
					// Any exception from the branches goes through ErrorHandler with a fixed
					// message. success below is set only after this try/catch completes.
					ErrorHandler.HandleException(ex, "Failed to sign data");
				}
				
				success = true;
			} finally {
				// The async helpers are released whether or not they were created.
				// FinishSignOperation then gets false whenever an exception left the try early,
				// and EndOperation follows.
				object tempObj = dcParameters;
				SBHelpers.FreeAndNil(ref tempObj);
				dcParameters = (SBDCSec.TElDCParameters)tempObj;
				
				tempObj = pskSignatureHandler;
				SBHelpers.FreeAndNil(ref tempObj);
				pskSignatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)tempObj;
				
				_this.FinishSignOperation(success);
				_this.EndOperation();
			}
			// Null for every synchronous call; sign_async_begin serializes and frees a non-null
			// state.
			return resState;
		}

		/// <summary>
		/// Hook for XAdES support. The quick signer returns null, so its handlers produce plain XML
		/// signatures.
		/// </summary>
		protected virtual SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner()
		{
			return null;
		}
		
		
        /// <summary>
        /// Each SignatureStandard is allowed with one DocumentFormat: 1 and 2 need format 1, 3
        /// needs 2, 4 needs 3, and 5 needs 4. Any other value, including 0, is accepted for every
        /// format. Example: standard 4 on a format-2 document returns false, and _LogicSignCore
        /// raises.
        /// </summary>
        protected bool ValidateSignature()
		{
            switch (((TSBOfficeOperationContext)(object)FOperationContext).SignatureStandard) {
                case 1:
                case 2: return ((int)FOffice.DocumentFormat == 1);
                case 3: return ((int)FOffice.DocumentFormat == 2);
                case 4: return ((int)FOffice.DocumentFormat == 3);
                case 5: return ((int)FOffice.DocumentFormat == 4);
                default: return true;
            }
		}


		/// <summary>
		/// Passes the context's SignatureInfo into the handler's SignatureInfoV1 through Assign.
		/// The sign paths call it before the BeforeSign notifications, so listeners see the filled
		/// values.
		/// </summary>
		protected void FillSignatureProperties(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 fSignatureInfoV1)
		{
			fSignatureInfoV1.Assign(((TSBOfficeOperationContext)(object)FOperationContext).SignatureInfo);
		}


		// Sets up remote signing parameters for external signing before XMLDSig signing.
		protected void XMLSigner_OnPrepareSignature(object fSender, SBXMLSig.TElXMLSigner fE)
		{
			TElOfficeQuickSigner _this = this;

			if (FExternalSign)
			// setting up client authentication parameters
			{
				// Only service type 0 is supported, mapped to a PKCS#1 remote signature.
				// ExternalHashCalculation follows FColl, and OnRemoteSign routes the signing step
				// to XMLSigner_OnRemoteSign. When FExternalSign is false the signer is left
				// unchanged and signs locally.
				if (_this.GetCloudSettings().GetServiceType() == 0) fE.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; else
				SBHelpers.Raise(1048578, "Unsupported async sign method");
				fE.RemoteSigningParams.ExternalHashCalculation = FColl.NeedsExternalHashCalculation();
				fE.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(this.XMLSigner_OnRemoteSign);
			}
		}
		
	    /// <summary>
	    /// Uses the interface set by TElOfficeSigner.CheckAssignIntf first and falls back to
	    /// FEventHandler; with neither set, nothing is fired.
	    /// </summary>
	    protected override void _fire_external_sign(string operation, string doc_id, string alg, string ext_hash, string[] backend_data) 
		{
            if (FEventIntfI != null)
                (FEventIntfI as TOfficeSigner).FireExternalSign(operation, doc_id, alg, ext_hash, backend_data);
            else if (FEventHandler != null)
                FEventHandler.FireExternalSign(operation, doc_id, alg, ext_hash, backend_data);
		}
		

	    /// <summary>
	    /// Same dispatch order as _fire_external_sign: interface first, then FEventHandler.
	    /// </summary>
	    protected override void _fire_notification(string category, string status) 
		{
		    if (FEventIntfI != null)
		    	FEventIntfI.FireNotification(category, status);
		    else if (FEventHandler != null)
		    	FEventHandler.FireNotification(category, status);
		}
				
	    /// <summary>
	    /// Same dispatch order as _fire_external_sign.
	    /// </summary>
	    protected override void _fire_error(int code, string message) 
		{
		    if (FEventIntfI != null)
		    	FEventIntfI.FireError(code, message);
		    else if (FEventHandler != null)
		    	FEventHandler.FireError(code, message);
		}
		
		#endregion

		/// <summary>
		/// Encryption is stored in the operation context; in _LogicSignCore a value of 1 selects
		/// the binary CryptoAPI handler, and signature_type exposes it.
		/// </summary>
		public int GetEncryption() { return ((TSBOfficeOperationContext)(object)FOperationContext).Encryption; }

		public void SetEncryption(int value) { ((TSBOfficeOperationContext)(object)FOperationContext).Encryption = value; }

		/// <summary>
		/// These accessors forward to the shared operation context, so they affect the next sign
		/// call read from it, not a signature already made.
		/// </summary>
		public string GetOptionText() { return ((TSBOfficeOperationContext)(object)FOperationContext).GetOptionText(); }

		public void SetOptionText(string value) { ((TSBOfficeOperationContext)(object)FOperationContext).SetOptionText(value); }

		public bool GetOptionFlag() { return ((TSBOfficeOperationContext)(object)FOperationContext).GetOptionFlag(); }

		public void SetOptionFlag(bool value) { ((TSBOfficeOperationContext)(object)FOperationContext).SetOptionFlag(value); }

		/// <summary>
		/// Read only by the XPS branch of _LogicSignCore.
		/// </summary>
		public bool GetXPSIncludeSignatureOrigin() { return ((TSBOfficeOperationContext)(object)FOperationContext).GetXPSIncludeSignatureOrigin(); }

		public void SetXPSIncludeSignatureOrigin(bool value) { ((TSBOfficeOperationContext)(object)FOperationContext).SetXPSIncludeSignatureOrigin(value); }

		public bool GetXPSIncludeCoreProperties() { return ((TSBOfficeOperationContext)(object)FOperationContext).GetXPSIncludeCoreProperties(); }

		public void SetXPSIncludeCoreProperties(bool value) { ((TSBOfficeOperationContext)(object)FOperationContext).SetXPSIncludeCoreProperties(value); }

		/// <summary>
		/// CheckAssignIntf runs after the base constructor. OperationMode 1 set here is replaced by
		/// TElOfficeSigner's own constructor.
		/// </summary>
		public TElOfficeQuickSigner(object owner, object def) : 
			base(owner, def)
		{
			CheckAssignIntf(owner);
			FEventClassName = "OfficeSigner";
			((TSBOfficeOperationContext)(object)FOperationContext).OperationMode = 1;
		}
		
		
		public override void Dispose()
		{
			base.Dispose();
		}

        /// <summary>
        /// Local synchronous signing. It needs a signing certificate with a private key, checked at
        /// the start of _LogicSignCore. EBaseError passes through unchanged, and any other
        /// exception is wrapped by ErrorHandler.
        /// </summary>
        [EvalMethod("Sign")]
		public void sign()
		{
			TElOfficeQuickSigner _this = this;
  			try 
			{
				_this._LogicSignCore(false, false); 
			} catch(EBaseError) {
			    throw;
		  	} catch (System.Exception _ex) {
				ErrorHandler.HandleException(_ex, "Failed to sign data");
            }
		}

		/// <summary>
		/// Signs with FExternalSign set, so the private-key check is skipped and the XML handlers
		/// route the signing step through XMLSigner_OnRemoteSign. Binary CryptoAPI signatures raise
		/// instead.
		/// </summary>
		[EvalMethod("SignExternal")]
		public void sign_external()
		{
			TElOfficeQuickSigner _this = this;
  			try 
			{
				_this._LogicSignCore(true, false); 
			} catch(EBaseError) {
			    throw;
		  	} catch (System.Exception _ex) {
				ErrorHandler.HandleException(_ex, "Failed to sign data");
			}
		}

		/// <summary>
		/// Starts a remote signature. The async state from _LogicSignCore is serialized as JSON
		/// when the state encoding is 4 and as XML otherwise, decoded from UTF-8 into the returned
		/// string, and freed. sign_async_end and extract_async_data later parse that string with
		/// the same FColl document ID and encoding.
		/// </summary>
		[EvalMethod("SignAsyncBegin")]
		public string sign_async_begin()
		{
			TElOfficeQuickSigner _this = this;

            SBDC.TElDCAsyncState asyncState;
            System.IO.MemoryStream memStream;

            string _res_ = default(string);

  			try 
			{
                asyncState = null;
                object tempObj;
                try
                {
			        // The handler added to the document during this call is the one sign_async_end
			        // later completes as the last handler.
			        asyncState = _this._LogicSignCore(false, true);
                    memStream = new System.IO.MemoryStream();
                    try
                    {
                        if (_this.FColl.GetStateEncoding() == 4)
                        {
                            asyncState.SaveToStream(memStream, SBDCJSONEnc.__Global.DCJSONEncoding());
                        }
                        else asyncState.SaveToStream(memStream, SBDCXMLEnc.__Global.DCXMLEncoding());
                        _res_ = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(memStream));
                    }
                    finally
                    {
                        // The stream and the state are released in nested finally blocks, so the
                        // state is freed even when serialization fails.
                        tempObj = memStream;
                        SBHelpers.FreeAndNil(ref tempObj);
                        memStream = (System.IO.MemoryStream)tempObj;
                    }
                }
			    finally
                {
                    tempObj = asyncState;
                    SBHelpers.FreeAndNil(ref tempObj);
                    asyncState = (SBDC.TElDCAsyncState)tempObj;
                }
            } catch(EBaseError) {
			    throw;
		  	} catch (System.Exception _ex) {
				ErrorHandler.HandleException(_ex, "Failed to sign data");
            }
			
			return _res_;
		}

		/// <summary>
		/// Completes a signature started by sign_async_begin. It reopens the document, parses the
		/// state string with FColl's document ID and encoding, and completes the last signature
		/// handler; a document with no handlers raises. Example: after a begin on a document that
		/// already had one signature, SignatureHandlerCount is 2 and handler 1 is completed.
		/// </summary>
		[EvalMethod("SignAsyncEnd")]
		public void sign_async_end(string a_state_data)
		{
			TElOfficeQuickSigner _this = this;
			
			bool success;
			SBDC.TElDCAsyncState LAsyncState;
			SBOffice.TElOfficeCustomSignatureHandler LSigHandler;
			
  			try 
			{
				success = false;
				_this.OpenDocument(true);
				try
				{
					LAsyncState = TSBDCTools.DCAsyncStateFromFormattedData(a_state_data, _this.FColl.GetDocumentID(), _this.FColl.GetStateEncoding() == 4);
					try
					{
						if (_this.FOffice.SignatureHandlerCount <= 0) SBHelpers.Raise(24117258, "No signature found to complete the asynchronous signing");
						try
						{
							LSigHandler = _this.FOffice[_this.FOffice.SignatureHandlerCount - 1];
							// Listeners receive the handler before any XAdES processor is attached
							// to it.
							_this.FireNotification(0, _this.FEventClassName + ".BeforeCompleteAsyncSign.SignatureHandler", LSigHandler);
							
							// Building of the package part name is not provided by the built-in signature handlers,
							// so the handler specific setup is done here.
						    if (LSigHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
						    {
								// Each of the three recognized handler types receives a fresh
								// processor from CreateXAdESSigner, which is null for the quick
								// signer; any other handler type completes without one.
								SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler oxmlSigHandler = LSigHandler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
								oxmlSigHandler.OwnXAdESProcessor = true;
								oxmlSigHandler.XAdESProcessor = _this.CreateXAdESSigner();
						    }
							else if (LSigHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
							{
								SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler bSigHandler = LSigHandler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
								bSigHandler.OwnXAdESProcessor = true;
								bSigHandler.XAdESProcessor = _this.CreateXAdESSigner();
							}
							else if (LSigHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
							{
								SBOfficeSecurity.TElOpenOfficeSignatureHandler od1xSigHandler = LSigHandler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
								od1xSigHandler.OwnXAdESProcessor = true;
								od1xSigHandler.XAdESProcessor = _this.CreateXAdESSigner();
							}
							
							// Failures during completion go through ErrorHandler. The state is
							// freed and EndOperation is called in the finally block below either
							// way.
							_this.FOffice.CompleteAsyncSign(LSigHandler, LAsyncState);
						}
						catch(System.Exception ex2)
						{
							ErrorHandler.HandleException(ex2, "Failed to sign data");
						}
																
					}
					finally
					{
						object tempObj = LAsyncState;
						SBHelpers.FreeAndNil(ref tempObj);
						LAsyncState = (SBDC.TElDCAsyncState)tempObj;
						_this.EndOperation();
					}
					// CloseDocument receives true only when completion returned normally.
					success = true;
				} finally {
					_this.CloseDocument(success);
				}
			} catch(EBaseError) {
			    throw;
		  	} catch (System.Exception _ex) {
				ErrorHandler.HandleException(_ex, "Operation failed");
            }
		}

   		/// <summary>
   		/// Reads the additional data carried in a serialized async state and returns it as a UTF-8
   		/// decoded string. It does not open the document, and the state is parsed with the same
   		/// document ID and encoding rules as sign_async_end.
   		/// </summary>
   		[EvalMethod("ExtractAsyncData")]
		public string extract_async_data(string a_state_data)
		{
		    TElOfficeQuickSigner _this = this;
			SBDC.TElDCAsyncState dc_async_state;
            byte[] additionalData;
            string _res_ = default(string);
  			try 
			{
                dc_async_state = TSBDCTools.DCAsyncStateFromFormattedData(a_state_data, FColl.GetDocumentID(), FColl.GetStateEncoding() == 4);
                try
                {
                    _this.FireNotification(0, _this.FEventClassName + ".BeforeExtractAsyncData.AsyncState", dc_async_state);

                    additionalData = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(dc_async_state);
                    _res_ = SBStrUtils.__Global.UTF8ToStr(additionalData);
                }
                finally
                {
                    object tempObj = dc_async_state;
                    SBHelpers.FreeAndNil(ref tempObj);
                    dc_async_state = (SBDC.TElDCAsyncState)tempObj;
                }
            } catch(EBaseError) {
			    throw;
		  	} catch (System.Exception _ex) {
				ErrorHandler.HandleException(_ex, "Operation failed");
            }

            return _res_;
		}
		
		/// <summary>
		/// Project-data alias for the context's Encryption value.
		/// </summary>
		[ProjectData("OfficeSignatureType")]
		public int signature_type { get { TElOfficeQuickSigner _this = this; return _this.GetEncryption(); } set { TElOfficeQuickSigner _this = this; _this.SetEncryption(value); } }

		public override TEvalClassInfo eval_class_info() { return TElOfficeQuickSigner_Info.FInstance; }

		/// <summary>
		/// Class descriptor with one static instance created by the static constructor; it reports
		/// the component type and builds new components through Instantiate.
		/// </summary>
		public class TElOfficeQuickSigner_Info : TElOfficeDocumentBase_Info
		{
            internal static readonly TElOfficeQuickSigner_Info FInstance;

            public TElOfficeQuickSigner_Info()
            {
            }
            public override System.Type get_eval_comp_intf() { return typeof(TElOfficeQuickSigner); }
            static TElOfficeQuickSigner_Info() { FInstance = new TElOfficeQuickSigner_Info(); }
            public override object Instantiate(object owner, object def) { return new TElOfficeQuickSigner(owner, def); }
		}
	}

	/// <summary>
	/// Full signer: adds XAdES signatures built from the context's XAdES level, and can timestamp
	/// and upgrade signatures already in the document.
	/// </summary>
	[EvalClass("OfficeSigner", 4355, "")]
	public class TElOfficeSigner : TElOfficeQuickSigner
	{
		#region Implementation

		/// <summary>
		/// Clears FEventHandler and keeps FEventIntfI, so the _fire_* methods dispatch through the
		/// TOfficeSigner interface when the owner implements it.
		/// </summary>
		protected override void CheckAssignIntf(object fa)
		{
			FEventHandler = null;
			if (fa is TOfficeSigner) FEventIntfI = (TOfficeSigner)fa;
		}
		
		
		/// <summary>
		/// Returns null when no XAdES level is set, which leaves a plain XML signature; a level
		/// that is set but invalid raises first. Otherwise a new signer is configured with the
		/// context's hash algorithm and returned for the caller to assign to a signature handler.
		/// </summary>
		protected override SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner()
		{
		    TElOfficeSigner _this = this;
			
			TSBOfficeOperationContext LContext = (TSBOfficeOperationContext)(object)FOperationContext;

			// Check XAdES parameters validity. We cannot perform a validation at the
			// parameters assignment time, because they can be assigned
			// separately from class to format parameter with no intermediate check.
			if (!OfficeHelpers.IsXAdESLevelEmpty(LContext.XAdESLevel) && !OfficeHelpers.IsXAdESLevelValid(LContext.XAdESLevel))
				SBHelpers.Raise(1048578, "Invalid XAdES level");
			
			SBXMLAdESIntf.TElXAdESSigner xadesSigner;
			if (OfficeHelpers.IsXAdESLevelEmpty(LContext.XAdESLevel))
			{
				xadesSigner = null;
				return xadesSigner;
			}
			
			_this.BeginOperation(true);
			_this.BeginOperation();
			
			xadesSigner = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
			try
			{
	            // Set internal properties
	            _this.SetupXAdESSigner(xadesSigner, LContext.HashAlgorithm);
			}
			catch(System.Exception)
			{
			    // If setup fails, the partly configured signer is freed before the exception
			    // propagates, since no handler has received it yet.
			    object tempObj = xadesSigner;
	            SBHelpers.FreeAndNil(ref tempObj);
	            xadesSigner = (SBXMLAdESIntf.TElXAdESSigner)tempObj;
				throw;
			}
			
			// Listeners can adjust the configured signer through this notification before it is
			// returned.
			_this.FireNotification(0, FEventClassName + ".AfterPrepareSigner.XAdESSigner", xadesSigner);
			
			return xadesSigner;
		}

		/// <summary>
		/// Only the interface path is used here; FEventHandler is not consulted for these events.
		/// </summary>
		protected override void _fire_document_loaded(bool[] accept)
		{
			if (FEventIntfI != null)
				(FEventIntfI as TOfficeSigner).FireDocumentLoaded(accept);
		}

		
		protected override void _fire_timestamp_request(string timestampURL, string alg, string[] requestData, bool[] accept)
		{
			if (FEventIntfI != null) (FEventIntfI as TOfficeSigner).FireTimestampRequest(timestampURL, alg, requestData, accept);
		}

		
		#endregion

		/// <summary>
		/// Exposes the same context object that the sign methods read.
		/// </summary>
		public TSBOfficeOperationContext GetOperationContext() { return (TSBOfficeOperationContext)(object)FOperationContext; }

		/// <summary>
		/// OperationMode 6 replaces the 1 set by the base constructor.
		/// </summary>
		public TElOfficeSigner(object owner, object def) : 
			base(owner, def)
		{
			FEventClassName = "OfficeSigner";
			((TSBOfficeOperationContext)(object)FOperationContext).OperationMode = 6;
		}
		
		
		public override void Dispose()
		{
			base.Dispose();
		}
		
		[EvalMethod("Open")]
		public void open() { TElOfficeSigner _this = this; _this.OpenDocument(true); }
		
		
		[EvalMethod("Close")]
		public void close(bool abandon) { TElOfficeSigner _this = this; _this.CloseDocument(abandon); }
		
		
		/// <summary>
		/// Adds a timestamp to an existing XAdES signature found by signature_id. The TSA URL check
		/// runs before the try, so its error is raised directly and not through ErrorHandler.
		/// Modified is reset first, so only a change made by LogicTimestamp leads to
		/// UpdateOfficeDocument and a CloseDocument(true).
		/// </summary>
		[EvalMethod("Timestamp")]
		public void timestamp(string signature_id, int flags)
		{
			TElOfficeSigner _this = this;

			if (SBHelpers.IsStringEmpty(EventTSAURL)) SBHelpers.Raise(1048578, "No timestamp server specified");
			
  			try 
			{
				FLastError = SBHelpers.EmptyError();
				ResetNotifications();
				Modified = false;
				bool success_0 = false;
				_this.OpenDocument(true);
				try
				{
		            // lookup for signature object first
		            int index = FSignaturesList.IndexOf(OfficeHelpers.NormalizeSignatureId(signature_id));
		            // SignatureNotFound reports a missing id. The next check raises when the index
		            // has no matching handler in FOffice, for example index 2 with 2 handlers.
		            if (index < 0) OfficeHelpers.SignatureNotFound();
		            if (index >= 0 ? index >= FOffice.SignatureHandlerCount : true) SBHelpers.Raise("Failed to load signature data");
		            
		            // The signature's own context is current for the rest of the call and is reset
		            // to FOperationContext in the finally block.
		            FCurrentContext = FSignaturesList.Items(index);
		            
		            TSBOfficeOperationContext lOperationContext = ((TSBOfficeOperationContext)(object)FCurrentContext);
					
					SBOffice.TElOfficeCustomSignatureHandler sigHandler = FOffice[index];
				
					// A handler without a XAdES processor yields null and is rejected; the
					// signature's recorded XAdES level must also be valid.
					SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = _this.GetXAdESProcessor(sigHandler);
					if (xadesVerifier == null) SBHelpers.Raise("Unsupported signature type");
					
					if (!OfficeHelpers.IsXAdESLevelValid(lOperationContext.XAdESLevel)) SBHelpers.Raise(1048579, "The signature is not a XAdES signature");
					
					_this.InitializeVerifier(xadesVerifier);
					
					_this.LogicTimestamp(xadesVerifier, (TSBSignatureContext)lOperationContext, flags);
					
					if (Modified) { _this.UpdateOfficeDocument(sigHandler); success_0 = true; }
	                // When FOwnCount exceeds 1, the properties of the signature at this index are
	                // set again.
	                if (FOwnCount > 1) _this.SetSignatureProperties(index);
				}
				finally
				{
					_this.CloseDocument(success_0);
		            FCurrentContext = FOperationContext;
				}
			} catch(EBaseError) {
			    throw;
		  	} catch (System.Exception _ex) {
				ErrorHandler.HandleException(_ex, "Operation failed");
            }
		}
		
		/// <summary>
		/// Same lookup and checks as timestamp, but calls LogicUpgrade with the requested level
		/// inside its own BeginOperation/EndOperation pair. No TSA URL precondition is checked.
		/// </summary>
		[EvalMethod("Upgrade")]
		public void upgrade(string signature_id, int level)
		{
			TElOfficeSigner _this = this;

  			try 
			{
				FLastError = SBHelpers.EmptyError();
				ResetNotifications();
				Modified = false;
				bool success_0 = false;
				_this.OpenDocument(true);
				try
				{
		            // lookup for signature object first
		            int index = FSignaturesList.IndexOf(OfficeHelpers.NormalizeSignatureId(signature_id));
		            if (index < 0) OfficeHelpers.SignatureNotFound();
		            if (index >= 0 ? index >= FOffice.SignatureHandlerCount : true) SBHelpers.Raise("Failed to load signature data");
		            
		            FCurrentContext = FSignaturesList.Items(index);
		            
		            TSBOfficeOperationContext lOperationContext = ((TSBOfficeOperationContext)(object)FCurrentContext);
					
					SBOffice.TElOfficeCustomSignatureHandler sigHandler = FOffice[index];
				
					SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = _this.GetXAdESProcessor(sigHandler);
					if (xadesVerifier == null) SBHelpers.Raise("Unsupported signature type");
					
					if (!OfficeHelpers.IsXAdESLevelValid(lOperationContext.XAdESLevel)) SBHelpers.Raise(1048579, "The signature is not a XAdES signature");
					
					_this.InitializeVerifier(xadesVerifier);
					
		            _this.BeginOperation();
		            try
		            {
		                _this.LogicUpgrade(xadesVerifier, (TSBSignatureContext)lOperationContext, level);
		            }
		            finally
		            {
		                _this.EndOperation();
		            }
					
					if (Modified) { _this.UpdateOfficeDocument(sigHandler); success_0 = true; }
	                if (FOwnCount > 1) _this.SetSignatureProperties(index);
				}
				finally
				{
					_this.CloseDocument(success_0);
		            FCurrentContext = FOperationContext;
				}
			} catch(EBaseError) {
			    throw;
		  	} catch (System.Exception _ex) {
				ErrorHandler.HandleException(_ex, "Operation failed");
            }
		}
		
		public override TEvalClassInfo eval_class_info() { return TElOfficeSigner_Info.FInstance; }

		public class TElOfficeSigner_Info : TElOfficeQuickSigner_Info
		{
            internal static new readonly TElOfficeSigner_Info FInstance;

            public TElOfficeSigner_Info()
            {
            }
            public override System.Type get_eval_comp_intf() { return typeof(TElOfficeSigner); }
            static TElOfficeSigner_Info() { FInstance = new TElOfficeSigner_Info(); }
            public override object Instantiate(object owner, object def) { return new TElOfficeSigner(owner, def); }
		}
	}

	/// <summary>
	/// Verifier: validates the signatures in a document and removes signatures; validation is off
	/// by default and is forced only inside verify.
	/// </summary>
	[EvalClass("OfficeVerifier", 4356, "")]
	public class TElOfficeVerifier : TElOfficeDocumentBase
	{
		#region Implementation		

		protected override void _fire_document_loaded(bool[] accept)
		{
			if (FEventIntfI != null)
				(FEventIntfI as TOfficeVerifier).FireDocumentLoaded(accept);
		}
		
		#endregion
						
		public TElOfficeVerifier(object owner, object def) : 
			base(owner, def)
		{
			if (owner is TOfficeVerifier) FEventIntfI = (TOfficeVerifier)owner;
			FEventClassName = "OfficeVerifier";
			// FDoNotValidate starts true; verify lifts it only around its own OpenDocument call.
			FDoNotValidate = true;
		}
		
		
		public override void Dispose()
		{
			base.Dispose();
		}
		
        [EvalMethod("Open")]
		public void open(bool validate) { OpenDocument(validate); }
		
        [EvalMethod("Close")]
		public void close(bool abandon) { CloseDocument(abandon); }
		
        /// <summary>
        /// Verifies every signature by index through LogicVerify. FDoNotValidate is cleared only
        /// for the OpenDocument call and restored in a finally, even on failure. Afterwards the
        /// last signature's context becomes current and its status drives the component's status
        /// flags. With no signatures, FComponentSigned stays false and no context is selected; the
        /// document is closed with false.
        /// </summary>
        [EvalMethod("Verify")]
		public void verify()
		{
			TElOfficeVerifier _this = this;
            try {
			
                FComponentSigned = false;
                ResetNotifications();
                bool lDoNotValidate = FDoNotValidate;
                FDoNotValidate = false;
                try { _this.OpenDocument(false); } finally { FDoNotValidate = lDoNotValidate; }
            
                try
                {
                    FComponentSigned = FOffice.SignatureHandlerCount > 0;
                    int count = FOffice.SignatureHandlerCount;
                    for (int i = 0; i < count; i++)
                    {
                        _this.LogicVerify(i);
                    }
                    if (FSignaturesList.Count > 0)
                    {
                        // Example: with three signatures, the context at index 2 becomes current.
                        FCurrentContext = FSignaturesList.Items(FSignaturesList.Count - 1);
                        ResetNotifications();
                        _this.UpdateStatusFlags(FCurrentContext.GetStatus(), 262144);
                    }
                }
                finally
                {
                    _this.CloseDocument(false);
                    _this.EndOperation();
                }
            } catch(EBaseError) {
			    throw;
		  	} catch (System.Exception _ex) {
				ErrorHandler.HandleException(_ex, "Operation failed");
            }
		}
		
        /// <summary>
        /// Removes a signature found by its normalized id. FinishSignOperation gets true only after
        /// the removal call or loop completes without raising.
        /// </summary>
        [EvalMethod("Unsign")]
		public void unsign(string signature_id)
		{
		    TElOfficeVerifier _this = this;
			
            try
            {
                FLastError = SBHelpers.EmptyError();
                ResetNotifications();
                bool success = false;
                _this.OpenDocument(true);

                try
                {
                    // lookup for signature object first
                    int index = FSignaturesList.IndexOf(OfficeHelpers.NormalizeSignatureId(signature_id));
                    if (index < 0) OfficeHelpers.SignatureNotFound();
                    if (index >= -1 ? index >= FOffice.SignatureHandlerCount : true) SBHelpers.Raise("Failed to load signature data");

                    // a negative index removes all signatures
                    if (index >= 0) FOffice.RemoveSignature(index);
                    else
                        while (FOffice.SignatureHandlerCount > 0)
                            FOffice.RemoveSignature(FOffice.SignatureHandlerCount - 1);

                    success = true;
                }
                finally
                {
                    _this.FinishSignOperation(success);
                }
			} catch(EBaseError) {
			    throw;
		  	} catch (System.Exception _ex) {
				ErrorHandler.HandleException(_ex, "Operation failed");
            }
		}

		public override TEvalClassInfo eval_class_info() { return TElOfficeVerifier_Info.FInstance; }

		public class TElOfficeVerifier_Info : TElOfficeDocumentBase_Info
		{
            internal static readonly TElOfficeVerifier_Info FInstance;

            public TElOfficeVerifier_Info()
            {
            }
            public override System.Type get_eval_comp_intf() { return typeof(TElOfficeVerifier); }
            static TElOfficeVerifier_Info() { FInstance = new TElOfficeVerifier_Info(); }
            public override object Instantiate(object owner, object def) { return new TElOfficeVerifier(owner, def); }
		}
    }
}
