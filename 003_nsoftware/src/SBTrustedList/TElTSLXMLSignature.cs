/*
 * Creates, signs and verifies the enveloped XML signature of a trust service status list. The
 * object keeps the loaded verifier, the certificates taken from the signature's KeyInfo, and the
 * signer that the last validation accepted. Signing builds a fresh signer over the list's document
 * element, optionally wired to an XAdES signer made by GenerateXAdES, then reloads the written
 * element into a new verifier. The InitiateAsyncSign overloads wrap Sign between
 * BeginAsyncOperation and EndAsyncOperation so that InternalSign starts a remote signing and
 * returns its state, and CompleteAsyncSign later finishes it on the same document and reloads.
 * Validation tries candidate keys in turn until one yields a status other than InvalidSignature.
 */
using System;
using SBDC;
using SBDCSec;
using SBBufferUtils;
using SBDateUtils;
using SBConstants;
using SBTSPClient;
using SBTrustedList;
using SBXMLAdES;
using SBXMLAdESIntf;
using SBCustomCertStorage;
using SBX509;
using SBXMLSec;
using SBXMLSig;
using SBXMLUtils;
using SBXMLCore;
using SBTrustedListCore;
using SBBaseClasses;
using SBUtils;

namespace SBTrustedList
{


	public class TElTSLXMLSignature : TSBDisposableBase
	{
		/// <summary>
		/// The list whose document is signed; its CryptoProviderManager is handed to every signer,
		/// verifier and key-info object created here. Reset clears it, so CompleteAsyncSign needs
		/// it still set from the signing step.
		/// </summary>
		protected internal TElTrustServiceStatusList FTSL;
		/// <summary>
		/// The Signature element, either written by signing or passed to LoadFromXML;
		/// ReloadSignature parses it again.
		/// </summary>
		protected internal TElXMLDOMElement FSignatureElement;
		protected internal TElXMLVerifier FVerifier;
		/// <summary>
		/// Certificates copied out of the signature's X.509 KeyInfo entries. The storage is created
		/// once in the constructor, emptied by Reset and freed only in Destroy.
		/// </summary>
		protected internal TElCustomCertStorage FCertificates;
		/// <summary>
		/// Set by validation to whichever certificate or key data gave a status other than
		/// InvalidSignature; every Validate overload clears both first.
		/// </summary>
		protected internal TElX509Certificate FSignerCertificate;
		protected internal TElXMLKeyInfoData FSignerKeyData;
		
		/// <summary>
		/// Digest for the signature reference and the XAdES digests. Reset restores 3, and loading
		/// takes it from the first reference.
		/// </summary>
		protected internal short FDigestMethod;
		
		/// <summary>
		/// True after loading or signing; the Sign overloads and SetDigestMethod refuse to run
		/// while set, and the Validate overloads refuse unless set.
		/// </summary>
		protected internal bool FCalculated;
		
		protected internal TSBTSLPrepareSignatureEvent FOnPrepareSignature;
		protected internal TSBTSLBeforeSignEvent FOnBeforeSign;
		protected internal TSBTSLAfterSignEvent FOnAfterSign;
		
		protected internal TElXAdESProcessor FXAdESProcessor;
		/// <summary>
		/// When true, Reset frees the processor; otherwise Reset only drops the reference.
		/// </summary>
		protected internal bool FOwnXAdESProcessor;
		
		/// <summary>
		/// Async fields are meaningful only between BeginAsyncOperation and EndAsyncOperation;
		/// FAsyncState receives whatever the signer's InitiateAsyncSign returns.
		/// </summary>
		protected internal TElDCAsyncState FAsyncState;
		protected internal bool FAsyncMode;
		protected internal TElDCParameters FAsyncPars;
		protected internal byte[] FAsyncData;
		
		/// <summary>
		/// Stores the parameters and a CloneArray copy of the extra data, and clears any earlier
		/// state so EndAsyncOperation returns null if signing never reaches initiation.
		/// </summary>
		protected internal void BeginAsyncOperation(TElDCParameters Pars, byte[] AdditionalData)
		{
			FAsyncMode = true;
			FAsyncPars = Pars;
			FAsyncState = null;
			FAsyncData = SBBufferUtils.__Global.CloneArray(AdditionalData);
		}
		
		/// <summary>
		/// Leaves FAsyncData in place until the next BeginAsyncOperation or Reset.
		/// </summary>
		protected internal TElDCAsyncState EndAsyncOperation()
		{
			TElDCAsyncState result;
			FAsyncPars = null;
			FAsyncMode = false;
			result = FAsyncState;
			return result;
		}
		
		/// <summary>
		/// Reset runs first and clears FTSL and FSignatureElement; ReloadSignature can still pass
		/// those fields because their values are already in the parameters. Each load creates a new
		/// owned verifier and XAdES verifier, so an owned XAdES signer used for signing is freed
		/// here. With no references, the digest method stays at the value Reset set.
		/// </summary>
		protected internal void LoadFromXML(TElXMLDOMElement ASignatureElement, TElTrustServiceStatusList ATSL)
		{
			Reset();

			FTSL = ATSL;
			FSignatureElement = ASignatureElement;
			FCalculated = true;
			
			FVerifier = new TElXMLVerifier( null);
			
			FOwnXAdESProcessor = true;
			FXAdESProcessor = new TElXAdESVerifier( null);
			FVerifier.XAdESProcessor = FXAdESProcessor as TElXAdESVerifier;
			
			FVerifier.Load(FSignatureElement);
			FVerifier.CryptoProviderManager = FTSL.CryptoProviderManager;
			
			if (FVerifier.References.Count > 0)
			{
				FDigestMethod = FVerifier.References[0].DigestMethod;
			}

			LoadCertificatesFromKeyInfo();
		}
		
		/// <summary>
		/// Only X.509 KeyInfo entries are copied, both single certificates and whole storages.
		/// Validate tries the other key-info kinds in its final pass. Needs FVerifier already
		/// loaded.
		/// </summary>
		internal void LoadCertificatesFromKeyInfo()
		{
			TElXMLKeyInfoX509Data data;
			int I;
			for (int stop = FVerifier.Signature.KeyInfo.Count - 1, I0 = 0; I0 <= stop; I0++)
			{
				I = I0;
				if (FVerifier.Signature.KeyInfo[I] is TElXMLKeyInfoX509Data)
				{
					data = FVerifier.Signature.KeyInfo[I] as TElXMLKeyInfoX509Data;
					
					if (data.Certificate !=  null)
					{
						FCertificates.Add(data.Certificate, true);
					}
					if (data.CertStorage !=  null)
					{
						data.CertStorage.ExportTo(FCertificates);
					}
				}
			}
		}
		
		/// <summary>
		/// The three Raise methods fire in the order InternalSign calls them: prepare before the
		/// signature is generated, before-sign after generation but before it is written or
		/// initiated, and after-sign once the element exists.
		/// </summary>
		internal void RaiseAfterSign(TElXMLSigner Signer)
		{
			if (FOnAfterSign !=  null)
			{
				FOnAfterSign(this, Signer);
			}
		}
		
		internal void RaiseBeforeSign(TElXMLSigner Signer)
		{
			if (FOnBeforeSign !=  null)
			{
				FOnBeforeSign(this, Signer);
			}
		}
		
		internal void RaisePrepareSignature(TElXMLSigner Signer)
		{
			if (FOnPrepareSignature !=  null)
			{
				FOnPrepareSignature(this, Signer);
			}
		}
		
		/// <summary>
		/// All Sign overloads end here. The result is a signature inserted into the list's document
		/// element, FCalculated set, and in synchronous mode a reloaded verifier.
		/// </summary>
		protected internal void InternalSign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			TElXMLSigner signer;
			TElXMLReference reference;
			TElXMLDOMNode nd = null;
			if (IsCalculated)
			{
				throw new EElTSLSecurityError(
					741654, 
                    	  "Cannot sign (signature already calculated)");
			}
			
			// The reference below points at the document element, so the list's XML is built on
			// demand if it has not been saved yet.
			if (FTSL.FXMLDocument == null)
			{
				FTSL.InternalSaveToXML();
			}
			
			signer = new TElXMLSigner( null);
			try
			{
				signer.CryptoProviderManager = FTSL.CryptoProviderManager;
				
				if (FXAdESProcessor is TElXAdESSigner)
				{
					signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
					
					// The DataObjectFormats check further down dereferences QualifyingProperties,
					// so properties are generated here when an XAdES signer has none.
					if (signer.XAdESProcessor.QualifyingProperties == null)
					{
						signer.XAdESProcessor.Generate();
					}
				}
				
				signer.SignatureType = 4;
				signer.CanonicalizationMethod = 3;
				signer.SignatureMethod = SignatureMethod;
				
				reference =  new TElXMLReference();
				// When an XAdES data object format exists, the reference takes its ID from the
				// first format's ObjectReference, so that format points at this reference. If no
				// ID can be extracted, the ID is left unset.
				if (FXAdESProcessor is TElXAdESSigner 
					&& (FXAdESProcessor as TElXAdESSigner).QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Count > 0)
				{
					string Id = "";
					if (SBXMLUtils.__Global.ExtractIdFromLocalURI((FXAdESProcessor as TElXAdESSigner).QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats[0].ObjectReference, out Id))
					{
						reference.ID = Id;
					}
				}
				reference.DigestMethod = FDigestMethod;
				
				// The signature is inserted inside the element this reference covers, so the
				// enveloped-signature transform is needed to leave the signature out of its own
				// digest.
				reference.TransformChain.AddEnvelopedSignatureTransform();
				reference.TransformChain.AddCanonicalizationTransform(3);
				// An empty URI together with URINode set to the document element makes the whole
				// list the signed content.
				reference.URI = "";
				
				reference.URINode = FTSL.FXMLDocument.DocumentElement;
				signer.References.Add(reference);
				
				signer.IncludeKey = IncludeKey;
				signer.KeyData = KeyData;
				
				// The list's own handlers format the elements and text the signer writes.
				signer.OnFormatElement += (FTSL.HandleFormatElement);
				signer.OnFormatText += (FTSL.HandleFormatText);
				RaisePrepareSignature(signer);
				// FAsyncMode is set only by BeginAsyncOperation, through the InitiateAsyncSign
				// overloads.
				if (FAsyncMode)
				{
					signer.GenerateSignatureAsync();
				}
				else
				{
					signer.GenerateSignature();
				}

				RaiseBeforeSign(signer);
				if (FAsyncMode)
				{
					// Enveloped, as SaveEnveloped below: nd is the parent, and the Signature element
					// written into it is taken from the signer.
					nd = FTSL.FXMLDocument.DocumentElement;
					// The returned state is stored for EndAsyncOperation to give back to the
					// caller.
					FAsyncState = signer.InitiateAsyncSign(FAsyncPars, ref nd, FAsyncData);
					FSignatureElement = signer.Signature.XMLElement;
				}
				else
				{
					FSignatureElement = signer.SaveEnveloped(FTSL.FXMLDocument.DocumentElement);
				}
				RaiseAfterSign(signer);
				// Set in async mode too, so a second Sign fails until Reset, even before
				// CompleteAsyncSign has run.
				FCalculated = true;
				
				// In async mode the reload is done by CompleteAsyncSign.
				if (!FAsyncMode)
				{
					// The reload frees an owned XAdES signer, loads the new element into a fresh
					// verifier and refills Certificates from the KeyInfo just written.
					ReloadSignature();
				}
			}
			finally
			{
				// The signer is freed whether or not signing succeeded.
				object signerObj = signer;
				SBUtils.__Global.FreeAndNil(ref signerObj);
				signer = (TElXMLSigner)signerObj;
			}
		}
		
		/// <summary>
		/// Valid requires three things: the signature value checks out, every reference digest
		/// checks out, and at least one reference has URI "" or "#" plus TSLId. Example: one
		/// reference "#abc" with a correct digest and TSLId "xyz" gives InvalidReferenceDigest. The
		/// loop does not stop at the first bad digest.
		/// </summary>
		protected internal TSBTSLXMLSignatureValidationStatus InternalValidate()
		{
			int I;
			bool found;
			TSBTSLXMLSignatureValidationStatus result;
			if (FVerifier.ValidateSignature())
			{
				result = TSBTSLXMLSignatureValidationStatus.Valid;
				found = false;
				for (int stop = FVerifier.References.Count - 1, I0 = 0; I0 <= stop; I0++)
				{
					I = I0;
					if (FVerifier.References[I].URI == "" 
						|| FVerifier.References[I].URI == "#" + FTSL.TSLId)
					{
						found = true;
					}
					if (!FVerifier.ValidateReference(FVerifier.References[I]))
					{
						result = TSBTSLXMLSignatureValidationStatus.InvalidReferenceDigest;
					}
				}
				if (!found)
				{
					result = TSBTSLXMLSignatureValidationStatus.InvalidReferenceDigest;
				}
			}
			else
			{
				// KeyDataNeeded separates "no key available" (NoCertificate) from "key did not
				// match" (InvalidSignature).
				if (FVerifier.KeyDataNeeded)
				{
					result = TSBTSLXMLSignatureValidationStatus.NoCertificate;
				}
				else
				{
					result = TSBTSLXMLSignatureValidationStatus.InvalidSignature;
				}
			}
			return result;
		}
		
		
		/// <summary>
		/// Rebuilds the verifier and certificate list from the current element.
		/// </summary>
		protected internal void ReloadSignature()
		{
			LoadFromXML(FSignatureElement, FTSL);
		}
		
		/// <summary>
		/// The digest can change only before signing.
		/// </summary>
		protected internal void SetDigestMethod(short Value)
		{
			if (IsCalculated)
			{
				throw new EElTSLSecurityError(
					741654, "Cannot sign (signature already calculated)");
			}

			FDigestMethod = Value;
		}
		
		public TElTSLXMLSignature(): base()
		{
			FTSL = null;
			FSignatureElement = null;
			FCalculated = false;
			
			// This storage lives for the whole object; Reset only clears it.
			FCertificates = new TElMemoryCertStorage( null);
			
			FDigestMethod = 3;
			FVerifier = null;
			
			FSignerCertificate = null;
			FSignerKeyData = null;
			
			FXAdESProcessor = null;
			FOwnXAdESProcessor = false;
			
			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Reset calls FCertificates.Clear, so the storage must be freed after Reset, not before.
		/// </summary>
		public override void Destroy()
		{
			Reset();

			object certificatesObj = FCertificates;
			SBUtils.__Global.FreeAndNil(ref certificatesObj);
			FCertificates = (TElCustomCertStorage)certificatesObj;
			
			base.Destroy();
		}
		
		/// <summary>
		/// Returns the object to the unsigned, unloaded state, but leaves event handlers and the
		/// OwnXAdESProcessor flag unchanged.
		/// </summary>
		public void Reset()
		{
			FSignatureElement = null;
			FTSL = null;
			FCalculated = false;
			
			FCertificates.Clear();
			FSignerCertificate = null;
			FSignerKeyData = null;
			
			FDigestMethod = 3;
			
			object verifierObj = FVerifier;
			SBUtils.__Global.FreeAndNil(ref verifierObj);
			FVerifier = (TElXMLVerifier)verifierObj;
			
			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = SBUtils.__Global.EmptyArray();
			
			if (FOwnXAdESProcessor)
			{
				object processorObj = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref processorObj);
				FXAdESProcessor = (TElXAdESProcessor)processorObj;
			}
			else
			{
				FXAdESProcessor = null;
			}
		}
		
		public void Sign(TElX509Certificate Certificate)
		{
			if (IsCalculated)
			{
				throw new EElTSLSecurityError(
					741654, "Cannot sign (signature already calculated)");
			}
			
			// A missing certificate is accepted only in async mode. That is how the
			// certificate-less InitiateAsyncSign overloads reach InternalSign with no key data.
			if (!SBUtils.__Global.IsAlive(Certificate) && !FAsyncMode)
			{
				throw new EElTSLSecurityError(
					741647, "No certificate");
			}
			
			if (SBUtils.__Global.IsAlive(Certificate))
			{
				TElXMLKeyInfoX509Data kd;
				short sm;
				kd =  new TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
				try
				{
					kd.Certificate = Certificate;
					kd.IncludeDataParams = 8;
					kd.IncludeKeyValue = true;
					
					// The signature method is derived from the certificate's public key algorithm
					// together with FDigestMethod.
					sm = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm
						(Certificate.PublicKeyAlgorithm, FDigestMethod, false);
					InternalSign(kd, sm, true);
				}
				finally
				{
					object kdObj = kd;
					SBUtils.__Global.FreeAndNil(ref kdObj);
					kd = (TElXMLKeyInfoX509Data)kdObj;
				}
			}
			else
			{
				// Async-only path: there is no key data, and the signature method is the fixed
				// value 3.
				InternalSign(null, 3, true);
			}
		}
		
		public void Sign(TElCustomCertStorage CertStorage)
		{
			if (IsCalculated)
			{
				throw new EElTSLSecurityError(
					741654, "Cannot sign (signature already calculated)");
			}
			
			// The storage's first certificate alone chooses the signature method.
			if (!SBUtils.__Global.IsAlive(CertStorage))
			{
				throw new EElTSLSecurityError(
					741647, "No certificate");
			}
			
			TElXMLKeyInfoX509Data kd;
			short sm;
			kd =  new TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
			try
			{
				kd.CertStorage = CertStorage;
				kd.IncludeDataParams = 8;
				kd.IncludeKeyValue = true;
				
				if (CertStorage.Count > 0)
				{
					sm = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm
						(CertStorage[0].PublicKeyAlgorithm, FDigestMethod, false);
				}
				else
				{
					// An empty storage throws here even in async mode; the throw is inside try, so
					// kd is still freed.
					throw new EElTSLSecurityError(
						741647, "No certificate");
				}
				
				InternalSign(kd, sm, true);
			}
			finally
			{
				object kdObj = kd;
				SBUtils.__Global.FreeAndNil(ref kdObj);
				kd = (TElXMLKeyInfoX509Data)kdObj;
			}
		}
		
		/// <summary>
		/// The caller's key data and signature method are used as given, with no derivation from a
		/// certificate.
		/// </summary>
		public void Sign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature)
		{
			if (IsCalculated)
			{
				throw new EElTSLSecurityError(
					741654, "Cannot sign (signature already calculated)");
			}
			
			if (KeyData == null)
			{
				throw new EElTSLSecurityError(
					741646, "No key data");
			}
			
			InternalSign(KeyData, SignatureMethod, EmbedKeyInSignature);
		}
		
		/// <summary>
		/// Candidates are tried in this order: the certificate at FCertificates.Chains[0], then
		/// every other stored certificate by index, then each non-X.509 KeyInfo entry. The first
		/// status other than InvalidSignature wins and records the signer; that includes
		/// InvalidReferenceDigest and NoCertificate. Example: certificates A, B with Chains[0]
		/// pointing at B gives the order B, then A. If no candidate exists, NoCertificate is
		/// returned; otherwise the last status.
		/// </summary>
		public TSBTSLXMLSignatureValidationStatus Validate()
		{
			FSignerCertificate = null;
			FSignerKeyData = null;
			
			if (!IsCalculated)
			{
				throw new EElTSLSecurityError(
					741655, "Cannot validate (signature is not calculated)");
			}
			
			if (FVerifier == null || FSignatureElement == null)
			{
				// A reload failure yields InvalidSignature unless DefaultExceptionHandler asks for
				// the exception to be rethrown.
				try
				{
					ReloadSignature();
				}
				catch (System.Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					{
						throw;
					}
					return TSBTSLXMLSignatureValidationStatus.InvalidSignature;
				}
			}
			
			TSBTSLXMLSignatureValidationStatus result;
			result = TSBTSLXMLSignatureValidationStatus.NoCertificate;
			
			TElXMLKeyInfoX509Data kd;
			kd =  new TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
			FVerifier.KeyData = kd;
			int I;
			TElX509Certificate cert;
			try
			{
				// With no chains, cert stays null, so the loop below skips no certificate.
				if (FCertificates.ChainCount > 0)
				{
					cert = FCertificates[FCertificates.Chains[0]];
					
					kd.Certificate = cert;
					
					result = InternalValidate();
					if (result != TSBTSLXMLSignatureValidationStatus.InvalidSignature)
					{
						FSignerCertificate = cert;
						return result;
					}
				}
				else
				{
					cert = null;
				}
				
				for (int stop = FCertificates.Count - 1, I0 = 0; I0 <= stop; I0++)
				{
					I = I0;
					if (FCertificates[I] != cert)
					{
						kd.Certificate = FCertificates[I];
						
						result = InternalValidate();
						if (result != TSBTSLXMLSignatureValidationStatus.InvalidSignature)
						{
							FSignerCertificate = FCertificates[I];
							return result;
						}
					}
				}
			}
			finally
			{
				// The temporary key info is freed and detached from the verifier before the
				// KeyInfo pass assigns other key data.
				object kdObj = kd;
				SBUtils.__Global.FreeAndNil(ref kdObj);
				kd = (TElXMLKeyInfoX509Data)kdObj;
				FVerifier.KeyData = null;
			}
			
			for (int stop = FVerifier.Signature.KeyInfo.Count - 1, I0 = 0; I0 <= stop; I0++)
			{
				I = I0;
				if (FVerifier.Signature.KeyInfo[I] is TElXMLKeyInfoData && !(FVerifier.Signature.KeyInfo[I] is TElXMLKeyInfoX509Data))
				{
					// Key data embedded in the signature itself is tried directly and detached
					// right after each attempt.
					FVerifier.KeyData = FVerifier.Signature.KeyInfo[I] as TElXMLKeyInfoData;
					result = InternalValidate();
					FVerifier.KeyData = null;
					
					if (result != TSBTSLXMLSignatureValidationStatus.InvalidSignature)
					{
						FSignerKeyData = FVerifier.Signature.KeyInfo[I] as TElXMLKeyInfoData;
						return result;
					}
				}
			}
			
			return result;
		}
		
		public TSBTSLXMLSignatureValidationStatus Validate(TElX509Certificate Certificate)
		{
			FSignerCertificate = null;
			FSignerKeyData = null;
			
			// The certificate is checked before IsCalculated, so a null certificate throws even on
			// an unsigned object.
			if (!SBUtils.__Global.IsAlive(Certificate))
			{
				throw new EElTSLSecurityError(
					741647, "No certificate");
			}
			
			if (!IsCalculated)
			{
				throw new EElTSLSecurityError(
					741655, "Cannot validate (signature is not calculated)");
			}
			
			if (FVerifier == null || FSignatureElement == null)
			{
				try
				{
					ReloadSignature();
				}
				catch (System.Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					{
						throw;
					}
					return TSBTSLXMLSignatureValidationStatus.InvalidSignature;
				}
			}
			
			TSBTSLXMLSignatureValidationStatus result;
			TElXMLKeyInfoX509Data kd;
			kd =  new TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
			kd.Certificate = Certificate;
			FVerifier.KeyData = kd;
			try
			{
				// There is only one attempt; no other stored certificate or KeyInfo entry is
				// tried.
				result = InternalValidate();
			}
			finally
			{
				object kdObj = kd;
				SBUtils.__Global.FreeAndNil(ref kdObj);
				kd = (TElXMLKeyInfoX509Data)kdObj;
			}
			
			if (result != TSBTSLXMLSignatureValidationStatus.InvalidSignature)
			{
				FSignerCertificate = Certificate;
			}
			
			return result;
		}
		
		public TSBTSLXMLSignatureValidationStatus Validate(TElXMLKeyInfoData KeyData)
		{
			FSignerCertificate = null;
			FSignerKeyData = null;
			
			if (KeyData == null)
			{
				throw new EElTSLSecurityError(
					741646, "No key data");
			}
			
			if (!IsCalculated)
			{
				throw new EElTSLSecurityError(
					741655, "Cannot validate (signature is not calculated)");
			}
			
			if (FVerifier == null || FSignatureElement == null)
			{
				try
				{
					ReloadSignature();
				}
				catch (System.Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					{
						throw;
					}
					return TSBTSLXMLSignatureValidationStatus.InvalidSignature;
				}
			}
			
			TSBTSLXMLSignatureValidationStatus result;
			// The caller's key data is assigned to the verifier directly, not wrapped in a new
			// key-info object.
			FVerifier.KeyData = KeyData;
			result = InternalValidate();
			
			if (result != TSBTSLXMLSignatureValidationStatus.InvalidSignature)
			{
				FSignerKeyData = KeyData;
			}
			
			return result;
		}
		
		/// <summary>
		/// Replaces the XAdES processor, freeing the previous one if owned; the new signer is
		/// owned, so Reset or the post-signing reload frees it. Must be called before Sign for the
		/// XAdES properties to be included. The data object format added at the end is what gives
		/// InternalSign's reference its ID.
		/// </summary>
		public void GenerateXAdES(short XAdESForm, TElX509Certificate SigningCertificate)
		{
			TElXAdESSigner xad;
			TElXMLDataObjectFormat df;
			if (FOwnXAdESProcessor)
			{
				object processorObj = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref processorObj);
				FXAdESProcessor = (TElXAdESProcessor)processorObj;
			}
			FOwnXAdESProcessor = true;
			
			xad = new TElXAdESSigner( null);
			FXAdESProcessor = xad;
			
			xad.XAdESVersion = 3;
			xad.IgnoreTimestampFailure = false;
			xad.SignedPropertiesReferenceDigestMethod = FDigestMethod;
			xad.SigningCertificatesDigestMethod = FDigestMethod;
			
			if (SigningCertificate !=  null)
			{
				// The signing certificate goes into a new storage that the XAdES signer owns.
				xad.SigningCertificates = new TElMemoryCertStorage( null);
				xad.OwnSigningCertificates = true;
				xad.SigningCertificates.Add(SigningCertificate, false);
			}
			// The signing time is the current UTC time when the properties are generated, not when
			// the signature is made.
			xad.SigningTime = SBDateUtils.__Global.UTCNow();
			xad.Generate(XAdESForm);
			
			df =  new TElXMLDataObjectFormat(xad.XAdESVersion);
			df.MimeType = "text/xml";
			df.ObjectReference = "#idReference";
			xad.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(df);
		}
		
		public void GenerateXAdES(short XAdESForm, 
			TElX509Certificate SigningCertificate, TElCustomTSPClient TSPClient)
		{
			// The TSP client is attached after Generate has already run.
			GenerateXAdES(XAdESForm, SigningCertificate);
			(FXAdESProcessor as TElXAdESSigner).TSPClient = TSPClient;
		}
		
		/// <summary>
		/// Every InitiateAsyncSign overload follows this pattern. EndAsyncOperation runs in
		/// finally, so async mode is switched off even when Sign throws. Overloads differ only in
		/// the parameters and extra data passed to BeginAsyncOperation and in which Sign overload
		/// runs.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign()
		{
			TElDCAsyncState result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				// A null certificate is accepted because async mode is on.
				Sign((TElX509Certificate)null);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(Certificate);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, 
			short SignatureMethod, bool EmbedKeyInSignature)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		/// <summary>
		/// Same as the first overload, but passes the caller's parameters on to the signer's
		/// InitiateAsyncSign.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign((TElX509Certificate)null);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, 
			TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		/// <summary>
		/// The extra data is copied at Begin and handed to the signer's InitiateAsyncSign.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(byte[] AdditionalData)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign((TElX509Certificate)null);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, 
			byte[] AdditionalData)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(Certificate);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, 
			byte[] AdditionalData)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, 
			short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, 
			byte[] AdditionalData)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign((TElX509Certificate)null);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, 
			TElCustomCertStorage CertStorage, byte[] AdditionalData)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, 
			TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature,
			byte[] AdditionalData)
		{
			TElDCAsyncState result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}
		
		/// <summary>
		/// The certificate is taken from the async state, embedded in the signature, and freed once
		/// completion finishes or fails.
		/// </summary>
		public void CompleteAsyncSign(TElDCAsyncState State)
		{
			TElX509Certificate cert = __Global.ExtractCertificateFromAsyncState(State);
			try
			{
				CompleteAsyncSign(State, cert, true);
			}
			finally
			{
				object certObj = cert;
				SBUtils.__Global.FreeAndNil(ref certObj);
				cert = (TElX509Certificate)certObj;
			}
		}
		
		/// <summary>
		/// A new signer is attached to the same XAdES signer and completes the signature in the
		/// list's document, embedding the certificate's key info only when a live certificate is
		/// given and EmbedCertificate is true. The reload afterwards replaces the verifier and
		/// certificate list. IsCalculated is not checked here.
		/// </summary>
		public void CompleteAsyncSign(TElDCAsyncState State, TElX509Certificate
			Certificate, bool EmbedCertificate)
		{
			TElXMLSigner signer = new TElXMLSigner( null);
			TElXMLKeyInfoX509Data ki;
			try
			{
				signer.CryptoProviderManager = FTSL.CryptoProviderManager;
				
				if (FXAdESProcessor is TElXAdESSigner)
				{
					signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
				}
				
				if (SBUtils.__Global.IsAlive(Certificate) && EmbedCertificate)
				{
					ki =  new TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
					try
					{
						ki.Certificate = Certificate;
						ki.IncludeDataParams = 8;
						ki.IncludeKeyValue = true;
						signer.KeyData = ki;
						signer.IncludeKey = true;
						
						signer.CompleteAsyncSign(FTSL.FXMLDocument, State);
					}
					finally
					{
						object kiObj = ki;
						SBUtils.__Global.FreeAndNil(ref kiObj);
						ki = (TElXMLKeyInfoX509Data)kiObj;
					}
				}
				else
				{
					signer.CompleteAsyncSign(FTSL.FXMLDocument, State);
				}
				
				ReloadSignature(); 
			}
			finally
			{
				object signerObj = signer;
				SBUtils.__Global.FreeAndNil(ref signerObj);
				signer = (TElXMLSigner)signerObj;
			}
		}
		
		/// <summary>
		/// Setting the property after signing or loading throws through SetDigestMethod.
		/// </summary>
		public short DigestMethod
		{
			get { return FDigestMethod; }
			set { SetDigestMethod(value); }
		}
		
		
		public bool IsCalculated
		{
			get { return FCalculated; }
		}
		
		public TElCustomCertStorage Certificates
		{
			get { return FCertificates; }
		}
		
		public TElX509Certificate SignerCertificate
		{
			get { return FSignerCertificate; }
		}
		
		public TElXMLKeyInfoData SignerKeyData
		{
			get { return FSignerKeyData; }
		}
		
		public TElXMLVerifier Verifier
		{
			get { return FVerifier; }
		}
		
		public TElXAdESProcessor XAdESProcessor
		{
			get { return FXAdESProcessor; }
			// Neither frees the old processor nor changes ownership, so set OwnXAdESProcessor to
			// match who should free it.
			set { FXAdESProcessor = value; }
		}
		
		public bool OwnXAdESProcessor
		{
			get { return FOwnXAdESProcessor; }
			set { FOwnXAdESProcessor = value; }
		}
		
		public event TSBTSLPrepareSignatureEvent OnPrepareSignature
		{
			// Handlers are combined as a multicast delegate; each Raise method calls them only
			// when at least one is attached.
			add { FOnPrepareSignature = (TSBTSLPrepareSignatureEvent)System.Delegate.Combine(FOnPrepareSignature, value); }
			remove { FOnPrepareSignature = (TSBTSLPrepareSignatureEvent)System.Delegate.Remove(FOnPrepareSignature, value); }
		}
		
		public event TSBTSLBeforeSignEvent OnBeforeSign
		{
			add { FOnBeforeSign = (TSBTSLBeforeSignEvent)System.Delegate.Combine(FOnBeforeSign, value); }
			remove { FOnBeforeSign = (TSBTSLBeforeSignEvent)System.Delegate.Remove(FOnBeforeSign, value); }
		}
		
		public event TSBTSLAfterSignEvent OnAfterSign
		{
			add { FOnAfterSign = (TSBTSLAfterSignEvent)System.Delegate.Combine(FOnAfterSign, value); }
			remove { FOnAfterSign = (TSBTSLAfterSignEvent)System.Delegate.Remove(FOnAfterSign, value); }
		}
	}
}
