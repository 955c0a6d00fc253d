/*
 * Signs and verifies XML-DSIG signatures inside SOAP messages. Before signing, callers add
 * references to elements or streams, and the handler keeps them in its own list. Sign or
 * InitiateAsyncSign then builds a temporary signer, writes the Signature element under a parent
 * element, and passes that element to LoadFromXML. From then on the handler works from a verifier,
 * and the References and KeyName getters read from it. Validation tries certificates gathered from
 * the signature's KeyInfo, then non-X509 key data, then optional caller-supplied certificates.
 * Reset returns the handler to its unsigned state so references can be added again.
 */
using System;
using System.IO;
using System.Collections.Generic;

using SBConstants;
using SBUtils;
using SBStrUtils;
using SBRandom;
using SBTypes;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBPEM;
using SBX509Ext;
using SBPKCS7;
using SBCustomCertStorage;
using SBXMLDefs;
using SBPDF;
using SBCRLStorage;
using SBRDN;
using SBTSPClient;
using SBPDFCore;
using SBOCSPCommon;
using SBOCSPClient;
using SBPDFSecurity;
using SBSHA;
using SBHashFunction;
using SBRSA;
using SBXMLUtils;
using SBCryptoProv;
using SBDC;
using SBDCSec;
using SBXMLSec;
using SBXMLCore;
using SBXMLAdESIntf;
using SBXMLSig;
namespace SBXMLSOAP
{
	/// <summary>
	/// Works in two phases. While unsigned, it collects references and signing settings. Once a
	/// signature is calculated or loaded, it owns a verifier, and the guarded setters reject
	/// further changes.
	/// </summary>
	public class TElXMLSOAPBaseSignatureHandler : TElXMLSOAPCustomSignatureHandler 
	{
		
		/// <summary>
		/// Created only by LoadFromXML and freed by Reset, so it is null until a signature has been
		/// produced or loaded.
		/// </summary>
		protected internal SBXMLSig.TElXMLVerifier FVerifier;
		
		/// <summary>
		/// Pending references, created lazily by GetReferences. Reset frees the list, which happens
		/// inside LoadFromXML after signing, and the verifier's list takes its place.
		/// </summary>
		protected internal SBXMLSec.TElXMLReferenceList FReferences;
		
		/// <summary>
		/// Memory storage filled by LoadCertificates from the signature's X509 KeyInfo. Reset
		/// clears it and Destroy frees it.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertificates;
		
		/// <summary>
		/// Set by the Validate overloads to the verifier's signer certificate when a validation
		/// result is anything other than InvalidSignature.
		/// </summary>
		protected internal SBX509.TElX509Certificate FSignerCertificate;
		
		/// <summary>
		/// Set when a validation succeeds through non-X509 key data rather than a certificate.
		/// </summary>
		protected internal SBXMLSec.TElXMLKeyInfoData FSignerKeyData;
		
		/// <summary>
		/// Handed to the signer as its KeyName. After calculation the KeyName getter returns the
		/// verifier's value instead.
		/// </summary>
		protected internal string FKeyName;
		
		/// <summary>
		/// Digest method given to every new reference and used to choose the signature method from
		/// a certificate's key algorithm. The constructor starts it at 1.
		/// </summary>
		protected internal short FReferencesDigestMethod;
		
		/// <summary>
		/// Raised in InternalSign before GenerateSignature, so handlers can still adjust the
		/// signer's settings.
		/// </summary>
		protected internal TSBXMLSOAPPrepareSignatureEvent FOnPrepareSignature;
		
		/// <summary>
		/// Raised after the signature is generated but before it is saved into the document.
		/// </summary>
		protected internal TSBXMLSOAPBeforeSignEvent FOnBeforeSign;
		
		/// <summary>
		/// Raised after the signature has been saved or the async sign has been initiated, while
		/// the signer still exists.
		/// </summary>
		protected internal TSBXMLSOAPAfterSignEvent FOnAfterSign;
		
		/// <summary>
		/// Passed to the signer only when it is a TElXAdESSigner. LoadFromXML replaces it with a
		/// TElXAdESVerifier that the handler owns.
		/// </summary>
		protected internal SBXMLAdESIntf.TElXAdESProcessor FXAdESProcessor;
		
		/// <summary>
		/// When true, Reset and SetXAdESProcessor free the current processor instead of only
		/// dropping the reference to it.
		/// </summary>
		protected internal bool FOwnXAdESProcessor;
		
		/// <summary>
		/// Captured from the signer's InitiateAsyncSign and handed back by EndAsyncOperation.
		/// </summary>
		protected internal SBDC.TElDCAsyncState FAsyncState;
		
		/// <summary>
		/// True between BeginAsyncOperation and EndAsyncOperation, or until Reset. It switches
		/// InternalSign to the async path and lets the certificate Sign overload run without a
		/// certificate.
		/// </summary>
		protected internal bool FAsyncMode;
		
		protected internal SBDCSec.TElDCParameters FAsyncPars;
		
		protected internal byte[] FAsyncData;
		
		/// <summary>
		/// The library FreeAndNil takes a ref object, so the value is copied into a local. Value is
		/// cleared here because nulling the local does not reach the caller's variable.
		/// </summary>
		private static void FreeAndNil<T>(ref T Value) where T : class
		{
			object Obj = Value;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Value = null;
		}
		
		/// <summary>
		/// Virtual factory used by InternalAddReference so subclasses can customise element
		/// references. The stream AddReference overload builds its own reference with the same
		/// digest method.
		/// </summary>
		protected internal virtual SBXMLSec.TElXMLReference CreateStandardReference()
		{
			SBXMLSec.TElXMLReference Result = new SBXMLSec.TElXMLReference();
			Result.DigestMethod = FReferencesDigestMethod;
			return Result;
		}
		
		protected internal virtual string GetStandardElementId(SBXMLCore.TElXMLDOMElement Element)
		{
			string Result = SBXMLUtils.__Global.GetElementId(Element);
			return Result;
		}
		
		/// <summary>
		/// Writes the plain "Id" attribute. InternalAddReference calls this when it has to assign
		/// an identifier, so the "#id" URI it builds can be resolved.
		/// </summary>
		protected internal virtual void SetStandardElementId(SBXMLCore.TElXMLDOMElement Element, string Value)
		{
			if (Element == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");
			}
			Element.SetAttribute("Id", Value);
		}
		
		/// <summary>
		/// Each X509 KeyInfo entry adds its single certificate, if present, and the contents of its
		/// storage, if present. Other KeyInfo kinds are left for the last phase of Validate().
		/// </summary>
		protected internal virtual void LoadCertificates()
		{
			SBXMLSec.TElXMLKeyInfoX509Data Data;
			int i = 0;
			// Count-1 is the last index. When Count is 0 the guard skips the loop. Otherwise stop
			// is raised to Count, so the do-while visits indices 0 through Count-1, for example 0,
			// 1, 2 for three entries.
			int stop = FVerifier.Signature.KeyInfo.Count - 1;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (FVerifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						Data = FVerifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
						if (Data.Certificate != null)
						{
							FCertificates.Add(Data.Certificate, true);
						}
						if (Data.CertStorage != null)
						{
							Data.CertStorage.ExportTo(FCertificates);
						}
					}
					i++;
				}
				while (i != stop);
			}
		}
		
		/// <summary>
		/// Empty hook, called after DoBeforeSign during signing and at the end of LoadFromXML.
		/// </summary>
		protected internal virtual void ResolveReferences()
		{
		}
		
		protected internal virtual void DoPrepareSignature(SBXMLSig.TElXMLSigner Signer)
		{
			if (FOnPrepareSignature != null)
			{
				FOnPrepareSignature(this, Signer);
			}
		}
		
		protected internal virtual void DoBeforeSign(SBXMLSig.TElXMLSigner Signer)
		{
			if (FOnBeforeSign != null)
			{
				FOnBeforeSign(this, Signer);
			}
		}
		
		protected internal virtual void DoAfterSign(SBXMLSig.TElXMLSigner Signer)
		{
			if (FOnAfterSign != null)
			{
				FOnAfterSign(this, Signer);
			}
		}
		
		/// <summary>
		/// Builds a reference whose URI points at Element and returns its index in References.
		/// Throws once a signature is calculated, or when Element is null.
		/// </summary>
		protected internal int InternalAddReference(SBXMLCore.TElXMLDOMElement Element, string CustomId, bool AutoGenerateId)
		{
			int Result;
			string ElementId;
			SBXMLSec.TElXMLReference Reference;
			if (IsCalculated)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
			}
			if (Element == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");
			}
			// The document root gets an empty URI, which in XML-DSIG stands for the whole
			// document, so no Id is read or written.
			if (Element.ParentNode is SBXMLCore.TElXMLDOMDocument)
			{
				ElementId = "";
			}
			else
			{
				ElementId = GetStandardElementId(Element);
				// An existing Id always wins. Otherwise CustomId is used, then a generated Id if
				// allowed. If neither applies, the call throws 729606.
				if (ElementId == null || ElementId.Length <= 0)
				{
					if (CustomId != null && CustomId.Length > 0)
					{
						ElementId = CustomId;
					}
					else if (AutoGenerateId)
					{
						// Builds "id-" followed by the decimal random number. For example, a draw
						// of 12345 gives Id "id-12345" and URI "#id-12345".
						ElementId = "id-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647u));
					}
					else
					{
						throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729606, "The target element doesn't have an Id");
					}
					SetStandardElementId(Element, ElementId);
				}
				// The "#" prefix makes it a same-document fragment reference.
				ElementId = "#" + ElementId;
			}
			Reference = CreateStandardReference();
			Reference.URI = ElementId;
			Reference.URINode = Element;
			// References holds the pending list here, because the IsCalculated check above has
			// already rejected a calculated signature.
			Result = References.Add(Reference);
			return Result;
		}
		
		/// <summary>
		/// Configures a short-lived signer and runs it, writing the signature under ParentElement
		/// or starting an async sign. Returns the new Signature element, which is read before the
		/// finally block frees the signer.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMElement InternalSign(SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			SBXMLCore.TElXMLDOMElement Result;
			SBXMLSig.TElXMLSigner Signer = new SBXMLSig.TElXMLSigner();
			try
			{
				// Do some operations before actual signing.
				Signer.CryptoProviderManager = CryptoProviderManager;
				// Only a signing XAdES processor applies. It generates its qualifying properties
				// here if the caller has not done so.
				if (FXAdESProcessor is SBXMLAdESIntf.TElXAdESSigner)
				{
					Signer.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner;
					if (Signer.XAdESProcessor.QualifyingProperties == null)
					{
						Signer.XAdESProcessor.Generate();
					}
				}
				// The signer uses the handler's list itself, so the references added beforehand
				// are the ones that get signed.
				Signer.References = References;
				Signer.SignatureType = 4;
				Signer.CanonicalizationMethod = 1;
				Signer.SignatureMethod = SignatureMethod;
				Signer.IncludeKey = IncludeKey;
				Signer.KeyData = KeyData;
				Signer.KeyName = FKeyName;
				// Do the actual signing.
				DoPrepareSignature(Signer);
				if (FAsyncMode)
				{
					Signer.GenerateSignatureAsync();
				}
				else
				{
					Signer.GenerateSignature();
				}
				DoBeforeSign(Signer);
				ResolveReferences();
				// Save and InitiateAsyncSign take the node by ref, so a local copy of
				// ParentElement is passed.
				SBXMLCore.TElXMLDOMNode Node = ParentElement;
				if (FAsyncMode)
				{
					// The async state is stored so the calling InitiateAsyncSign overload can
					// return it through EndAsyncOperation.
					FAsyncState = Signer.InitiateAsyncSign(FAsyncPars,  ref Node, FAsyncData);
				}
				else
				{
					Signer.Save( ref Node);
				}
				DoAfterSign(Signer);
				Result = Signer.Signature.XMLElement;
			}
			finally
			{
				FreeAndNil(ref Signer);
			}
			return Result;
		}
		
		/// <summary>
		/// Uses whatever KeyData is currently set on the verifier. If the signature value checks
		/// out, each reference digest is checked and the first mismatch gives
		/// InvalidReferenceDigest. With no references the result stays Valid. A failed signature
		/// gives NoKey when the verifier reports it still needs key data, otherwise
		/// InvalidSignature.
		/// </summary>
		protected internal TSBXMLSOAPSignatureValidationStatus InternalValidate()
		{
			int i;
			TSBXMLSOAPSignatureValidationStatus Result;
			if (FVerifier.ValidateSignature())
			{
				Result = TSBXMLSOAPSignatureValidationStatus.Valid;
				int stop = FVerifier.References.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						if (!(FVerifier.ValidateReference(FVerifier.References[i])))
						{
							Result = TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest;
							break;
						}
						i++;
					}
					while (i != stop);
				}
			}
			else if (FVerifier.KeyDataNeeded)
			{
				Result = TSBXMLSOAPSignatureValidationStatus.NoKey;
			}
			else
			{
				Result = TSBXMLSOAPSignatureValidationStatus.InvalidSignature;
			}
			return Result;
		}
		
		/// <summary>
		/// Before calculation, or without a verifier, returns the configured name. Afterwards it
		/// returns the name parsed by the verifier.
		/// </summary>
		protected internal string GetKeyName()
		{
			string Result;
			if (!IsCalculated || FVerifier == null)
			{
				Result = FKeyName;
			}
			else
			{
				Result = FVerifier.KeyName;
			}
			return Result;
		}
		
		/// <summary>
		/// After calculation this returns the verifier's references, so callers see what the loaded
		/// signature contains. Before that it returns the pending list, created on first use.
		/// </summary>
		protected internal SBXMLSec.TElXMLReferenceList GetReferences()
		{
			SBXMLSec.TElXMLReferenceList Result;
			if (FCalculated && FVerifier != null)
			{
				Result = FVerifier.References;
			}
			else
			{
				if (FReferences == null)
				{
					FReferences = new SBXMLSec.TElXMLReferenceList();
				}
				Result = FReferences;
			}
			return Result;
		}
		
		protected internal void SetKeyName(string Value)
		{
			if (IsCalculated)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
			}
			FKeyName = Value;
		}
		
		/// <summary>
		/// Assigning the current value again returns early, so an owned processor is not freed and
		/// then kept. The ownership flag is not changed, so it applies to the new value too.
		/// </summary>
		protected internal void SetXAdESProcessor(SBXMLAdESIntf.TElXAdESProcessor Value)
		{
			if (Value == FXAdESProcessor)
			{
				return;
			}
			if (FOwnXAdESProcessor)
			{
				FreeAndNil( ref FXAdESProcessor);
			}
			FXAdESProcessor = Value;
		}
		
		/// <summary>
		/// AdditionalData is cloned so later changes by the caller do not alter the data passed to
		/// the signer. FAsyncMode is cleared by EndAsyncOperation and by Reset.
		/// </summary>
		protected internal void BeginAsyncOperation(SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			FAsyncMode = true;
			FAsyncPars = Pars;
			// Cleared so that if Sign throws before reaching the signer, EndAsyncOperation returns
			// null rather than state from an earlier call.
			FAsyncState = null;
			FAsyncData = SBBufferUtils.__Global.CloneArray(AdditionalData);
		}
		
		/// <summary>
		/// Clears async mode and parameters and returns whatever state InternalSign captured. The
		/// Initiate overloads call this from finally, so async mode ends even when Sign throws.
		/// </summary>
		protected internal SBDC.TElDCAsyncState EndAsyncOperation()
		{
			SBDC.TElDCAsyncState Result;
			FAsyncPars = null;
			FAsyncMode = false;
			Result = FAsyncState;
			return Result;
		}
		
		public TElXMLSOAPBaseSignatureHandler() : this((SBBaseClasses.TSBComponentBase)null)
		{
		}
		
		public TElXMLSOAPBaseSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
			// The storage outlives Reset, which only clears it. Destroy is what frees it.
			FCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
			FReferencesDigestMethod = 1;
			FAsyncMode = false;
		}
		
		/// <summary>
		/// Reset runs first so the verifier, pending references and an owned XAdES processor are
		/// released before the certificate storage is freed.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			FreeAndNil( ref FCertificates);
			SBUtils.__Global.ReleaseString( ref FKeyName);
			base.Destroy();
		}
		
		public static new string GetName()
		{
			return GetHandlerDescription(MetaClass.Instance);
		}
		
		/// <summary>
		/// Puts the handler into its calculated state. It attaches the message and element, creates
		/// a verifier with an owned XAdES verifier, parses the signature and gathers its
		/// certificates. Sign calls this on the element it just produced, so a freshly signed
		/// handler looks the same as one that loaded a signature.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement SignatureElement, TElXMLSOAPMessage Msg)
		{
			Reset();
			FSOAPMessage = Msg;
			FXMLElement = SignatureElement;
			// Set after Reset, so the state cleared by Reset does not undo it.
			FCalculated = true;
			FVerifier = new SBXMLSig.TElXMLVerifier();
			FOwnXAdESProcessor = true;
			FXAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier();
			FVerifier.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier;
			FVerifier.Load(SignatureElement);
			LoadCertificates();
			ResolveReferences();
		}
		
		/// <summary>
		/// Leaves FAsyncState alone, which matters because LoadFromXML calls Reset during an async
		/// Sign before EndAsyncOperation reads the state.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FreeAndNil( ref FReferences);
			FreeAndNil( ref FVerifier);
			FCertificates.Clear();
			FSignerCertificate = null;
			FSignerKeyData = null;
			FAsyncMode = false;
			if (FOwnXAdESProcessor)
			{
				FreeAndNil( ref FXAdESProcessor);
			}
			else
			{
				// A processor the handler does not own is only dropped, never freed.
				FXAdESProcessor = null;
			}
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement)
		{
			SBDC.TElDCAsyncState Result;
			// A null certificate is allowed because, in async mode, the certificate Sign overload
			// signs with method 2 and no key data.
			Result = InitiateAsyncSign(ParentElement, (SBX509.TElX509Certificate)null, false, false, 0);
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate)
		{
			SBDC.TElDCAsyncState Result;
			Result = InitiateAsyncSign(ParentElement, Certificate, true);
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey)
		{
			SBDC.TElDCAsyncState Result;
			Result = InitiateAsyncSign(ParentElement, Certificate, IncludeKey, true, 8);
			return Result;
		}
		
		/// <summary>
		/// Each InitiateAsyncSign overload follows the same pattern: BeginAsyncOperation, then the
		/// matching Sign, then EndAsyncOperation in finally. If Sign throws, the exception
		/// propagates and no state is returned.
		/// </summary>
		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			SBDC.TElDCAsyncState Result;
			// Overloads without AdditionalData pass an empty array. Those without Pars pass null
			// parameters.
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			SBDC.TElDCAsyncState Result;
			Result = InitiateAsyncSign(ParentElement, CertStorage, true);
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey)
		{
			SBDC.TElDCAsyncState Result;
			Result = InitiateAsyncSign(ParentElement, CertStorage, IncludeKey, true, 8);
			return Result;
		}
		
		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement)
		{
			SBDC.TElDCAsyncState Result;
			Result = InitiateAsyncSign(Pars, ParentElement, (SBX509.TElX509Certificate)null, false, false, 0);
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate)
		{
			SBDC.TElDCAsyncState Result;
			Result = InitiateAsyncSign(Pars, ParentElement, Certificate, true);
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey)
		{
			SBDC.TElDCAsyncState Result;
			Result = InitiateAsyncSign(Pars, ParentElement, Certificate, IncludeKey, true, 8);
			return Result;
		}
		
		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			SBDC.TElDCAsyncState Result;
			Result = InitiateAsyncSign(Pars, ParentElement, CertStorage, true);
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey)
		{
			SBDC.TElDCAsyncState Result;
			Result = InitiateAsyncSign(Pars, ParentElement, CertStorage, IncludeKey, true, 8);
			return Result;
		}
		
		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		/// <summary>
		/// Overloads that take AdditionalData give it to BeginAsyncOperation, which clones it
		/// before the signer's InitiateAsyncSign receives it.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(ParentElement, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(ParentElement, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(ParentElement, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(ParentElement, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		/// <summary>
		/// Needs the signature element left by the async Sign's LoadFromXML, and that element must
		/// still belong to a document. A new signer finishes the signature in that document using
		/// State, and the element is then reloaded so the verifier sees the completed signature.
		/// </summary>
		public override void CompleteAsyncSign(SBDC.TElDCAsyncState State)
		{
			SBXMLSig.TElXMLSigner Signer;
			if (FXMLElement == null || FXMLElement.OwnerDocument == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729605, "Cannot complete async sign (no signature)");
			}
			
			Signer = new SBXMLSig.TElXMLSigner();
			try
			{
				Signer.CryptoProviderManager = CryptoProviderManager;
				Signer.CompleteAsyncSign(FXMLElement.OwnerDocument, State);
				LoadFromXML(FXMLElement, FSOAPMessage);
			}
			finally
			{
				FreeAndNil(ref Signer);
			}
		}
		
		/// <summary>
		/// Defaults to IncludeKey true. The three-argument overload then adds IncludeKeyValue true
		/// and IncludeDataParams 8.
		/// </summary>
		public void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate)
		{
			Sign(ParentElement, Certificate, true);
		}
		
		public void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey)
		{
			Sign(ParentElement, Certificate, IncludeKey, true, 8);
		}
		
		/// <summary>
		/// Checks run in a fixed order: not yet calculated, attached to a message, at least one
		/// reference, then a certificate unless in async mode. The temporary key data is freed once
		/// InternalSign returns, and the resulting element is then reloaded.
		/// </summary>
		public virtual void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			SBXMLSec.TElXMLKeyInfoX509Data KeyData;
			short SignatureMethod;
			SBXMLCore.TElXMLDOMElement Element;
			if (IsCalculated)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
			}
			if (FSOAPMessage == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729602, "The signature handler is not attached to the envelope");
			}
			if (References.Count == 0)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729607, "Nothing to sign");
			}
			if (!SBUtils.__Global.IsAlive(Certificate) && !FAsyncMode)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729608, "No certificate");
			}
			if (SBUtils.__Global.IsAlive(Certificate))
			{
				KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
				try
				{
					KeyData.Certificate = Certificate;
					KeyData.IncludeDataParams = IncludeDataParams;
					KeyData.IncludeKeyValue = IncludeKeyValue;
					// The signature method follows from the certificate's public key algorithm
					// combined with the reference digest method.
					SignatureMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(Certificate.PublicKeyAlgorithm, FReferencesDigestMethod, false);
					Element = InternalSign(ParentElement, KeyData, SignatureMethod, IncludeKey);
				}
				finally
				{
					FreeAndNil(ref KeyData);
				}
			}
			else
			{
				// Reached only in async mode without a certificate. No key data is passed and the
				// signature method is 2.
				Element = InternalSign(ParentElement, null, 2, IncludeKey);
			}
			LoadFromXML(Element, FSOAPMessage);
		}
		
		public void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			Sign(ParentElement, CertStorage, true);
		}
		
		public void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey)
		{
			Sign(ParentElement, CertStorage, IncludeKey, true, 8);
		}
		
		/// <summary>
		/// Same preconditions as the certificate overload, but a storage is always required, even
		/// in async mode. The signature method is chosen from the first certificate in the storage.
		/// LoadFromXML runs before the finally block frees the key data.
		/// </summary>
		public virtual void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			SBXMLSec.TElXMLKeyInfoX509Data KeyData;
			short SignatureMethod;

			if (IsCalculated)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
			}
			if (FSOAPMessage == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729602, "The signature handler is not attached to the envelope");
			}
			if (References.Count == 0)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729607, "Nothing to sign");
			}
			if (!SBUtils.__Global.IsAlive(CertStorage) || CertStorage.Count == 0)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729608, "No certificate");
			}
			KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
			try
			{
				KeyData.CertStorage = CertStorage;
				KeyData.IncludeDataParams = IncludeDataParams;
				KeyData.IncludeKeyValue = IncludeKeyValue;
				if (CertStorage.Count > 0)
				{
					SignatureMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(CertStorage[0].PublicKeyAlgorithm, FReferencesDigestMethod, false);
				}
				else
				{
					throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729608, "No certificate");
				}
				SBXMLCore.TElXMLDOMElement Element = InternalSign(ParentElement, KeyData, SignatureMethod, IncludeKey);

				LoadFromXML(Element, FSOAPMessage);

			}
			finally
			{
				FreeAndNil( ref KeyData );
			}
		}
		
		/// <summary>
		/// The caller owns KeyData and it is not freed here. SignatureMethod is used as given
		/// rather than derived.
		/// </summary>
		public virtual void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			if (IsCalculated)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
			}
			if (FSOAPMessage == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729602, "The signature handler is not attached to the envelope");
			}
			if (References.Count == 0)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729607, "Nothing to sign");
			}
			if (KeyData == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729609, "No key data");
			}
			SBXMLCore.TElXMLDOMElement Element = InternalSign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			LoadFromXML(Element, FSOAPMessage);
		}
		
		/// <summary>
		/// Tries candidate keys in turn and stops at the first result other than InvalidSignature.
		/// The order is the certificate at get_Chains(0), then every other stored certificate, then
		/// each non-X509 KeyInfo entry. Returns NoKey if nothing was tried, or the last failure
		/// otherwise.
		/// </summary>
		public TSBXMLSOAPSignatureValidationStatus Validate()
		{
			int i;
			SBXMLSec.TElXMLKeyInfoX509Data Data;
			SBX509.TElX509Certificate UsedCert;
			TSBXMLSOAPSignatureValidationStatus Result = TSBXMLSOAPSignatureValidationStatus.NoKey;
			SBUtils.__Global.CheckLicenseKey();
			// License gate. It throws only when a key is set and that key lacks the queried
			// package.
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			// Earlier signer results are cleared before any check, so a failed or throwing call
			// leaves both properties null.
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (!IsCalculated || FVerifier == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729604, "Cannot validate (signature is not calculated)");
			}
			Data = new SBXMLSec.TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			FVerifier.KeyData = Data;
			try
			{
				if (FCertificates.ChainCount > 0)
				{
					UsedCert = FCertificates[FCertificates.get_Chains(0)];
					Data.Certificate = UsedCert;
					Result = InternalValidate();
					if (Result != TSBXMLSOAPSignatureValidationStatus.InvalidSignature)
					{
						FSignerCertificate = FVerifier.SignerCertificate;
						return Result;
					}
				}
				else
				{
					UsedCert = null;
				}
				int stop = FCertificates.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						// Skips the certificate already tried in the first phase.
						if (!ReferenceEquals(FCertificates[i], UsedCert))
						{
							Data.Certificate = FCertificates[i];
							Result = InternalValidate();
							if (Result != TSBXMLSOAPSignatureValidationStatus.InvalidSignature)
							{
								FSignerCertificate = FVerifier.SignerCertificate;
								return Result;
							}
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally
			{
				// Runs on the early returns too, so the temporary key data is always freed and
				// detached from the verifier.
				FreeAndNil( ref Data);
				FVerifier.KeyData = null;
			}
			int stop_2 = FVerifier.Signature.KeyInfo.Count - 1;
			i = 0;
			if (i <= stop_2)
			{
				stop_2++;
				do
				{
					// X509 entries are skipped because their certificates were already tried
					// through FCertificates.
					if (FVerifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoData && !(FVerifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data))
					{
						FVerifier.KeyData = FVerifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoData;
						Result = InternalValidate();
						// Detached before returning, because this key data belongs to the parsed
						// signature and not to the handler.
						FVerifier.KeyData = null;
						if (Result != TSBXMLSOAPSignatureValidationStatus.InvalidSignature)
						{
							FSignerKeyData = FVerifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoData;
							return Result;
						}
					}
					i++;
				}
				while (i != stop_2);
			}
			return Result;
		}
		
		/// <summary>
		/// Validates with exactly this certificate. On any result other than InvalidSignature, the
		/// verifier's signer certificate is recorded.
		/// </summary>
		public TSBXMLSOAPSignatureValidationStatus Validate(SBX509.TElX509Certificate Certificate)
		{
			TSBXMLSOAPSignatureValidationStatus Result;
			SBXMLSec.TElXMLKeyInfoX509Data Data;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (!SBUtils.__Global.IsAlive(Certificate))
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729608, "No certificate");
			}
			if (!IsCalculated || FVerifier == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729604, "Cannot validate (signature is not calculated)");
			}
			Data = new SBXMLSec.TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			Data.Certificate = Certificate;
			FVerifier.KeyData = Data;
			try
			{
				Result = InternalValidate();
			}
			finally
			{
				FreeAndNil( ref Data );
			}
			if (Result != TSBXMLSOAPSignatureValidationStatus.InvalidSignature)
			{
				FSignerCertificate = FVerifier.SignerCertificate;
			}
			return Result;
		}
		
		/// <summary>
		/// The caller's key data stays attached to the verifier and is recorded as the signer key
		/// on success. It is not freed here.
		/// </summary>
		public TSBXMLSOAPSignatureValidationStatus Validate(SBXMLSec.TElXMLKeyInfoData KeyData)
		{
			TSBXMLSOAPSignatureValidationStatus Result;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (KeyData == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729609, "No key data");
			}
			if (!IsCalculated || FVerifier == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729604, "Cannot validate (signature is not calculated)");
			}
			FVerifier.KeyData = KeyData;
			Result = InternalValidate();
			if (Result != TSBXMLSOAPSignatureValidationStatus.InvalidSignature)
			{
				FSignerKeyData = KeyData;
			}
			return Result;
		}
		
		/// <summary>
		/// Falls back to the caller's certificates only when the embedded material gives
		/// InvalidSignature or NoKey. For example, if Validate() returns NoKey and the third known
		/// certificate matches, that certificate's result and signer certificate are returned.
		/// </summary>
		public TSBXMLSOAPSignatureValidationStatus Validate(SBCustomCertStorage.TElCustomCertStorage KnownCertificates)
		{
			int i;
			SBXMLSec.TElXMLKeyInfoX509Data Data;
			TSBXMLSOAPSignatureValidationStatus Result;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			Result = Validate();
			if (Result != TSBXMLSOAPSignatureValidationStatus.InvalidSignature && Result != TSBXMLSOAPSignatureValidationStatus.NoKey)
			{
				return Result;
			}
			Data = new SBXMLSec.TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			FVerifier.KeyData = Data;
			try
			{
				int stop = KnownCertificates.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						Data.Certificate = KnownCertificates[i];
						Result = InternalValidate();
						if (Result != TSBXMLSOAPSignatureValidationStatus.InvalidSignature)
						{
							FSignerCertificate = FVerifier.SignerCertificate;
							return Result;
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally
			{
				FreeAndNil( ref Data);
				FVerifier.KeyData = null;
			}
			return Result;
		}
		
		public int AddReference(SBXMLCore.TElXMLDOMElement Element)
		{
			int Result;
			Result = InternalAddReference(Element, "", false);
			return Result;
		}
		
		public int AddReference(SBXMLCore.TElXMLDOMElement Element, bool AutoGenerateId)
		{
			int Result;
			Result = InternalAddReference(Element, "", AutoGenerateId);
			return Result;
		}
		
		public int AddReference(SBXMLCore.TElXMLDOMElement Element, string CustomId)
		{
			int Result;
			Result = InternalAddReference(Element, CustomId, false);
			return Result;
		}
		
		public int AddReference(SBXMLCore.TElXMLCustomElement Element)
		{
			int Result;
			if (Element == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");
			}
			// The wrapper's XMLElement is what gets referenced, so the Id is read from or written
			// to that DOM element.
			Result = InternalAddReference(Element.XMLElement, "", false);
			return Result;
		}
		
		public int AddReference(SBXMLCore.TElXMLCustomElement Element, bool AutoGenerateId)
		{
			int Result;
			if (Element == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");
			}
			Result = InternalAddReference(Element.XMLElement, "", AutoGenerateId);
			return Result;
		}
		
		public int AddReference(SBXMLCore.TElXMLCustomElement Element, string CustomId)
		{
			int Result;
			if (Element == null)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");
			}
			Result = InternalAddReference(Element.XMLElement, CustomId, false);
			return Result;
		}
		
		/// <summary>
		/// Adds a reference whose URI is FileNameURI as given, with no "#" prefix, and whose data
		/// comes from Stream. The stream is stored on the reference, not read here.
		/// </summary>
		public int AddReference(Stream Stream, string FileNameURI)
		{
			int Result;
			SBXMLSec.TElXMLReference Reference;
			if (IsCalculated)
			{
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
			}
			Reference = new SBXMLSec.TElXMLReference();
			Reference.DigestMethod = FReferencesDigestMethod;
			Reference.URI = FileNameURI;
			Reference.URIStream = Stream;
			Result = References.Add(Reference);
			return Result;
		}
		
		public SBXMLSig.TElXMLVerifier Verifier
		{
			// Null until a signature is calculated or loaded.
			get { return FVerifier; }
		}
		
		public SBXMLSec.TElXMLReferenceList References
		{
			get { return GetReferences(); }
		}
		
		public SBCustomCertStorage.TElCustomCertStorage Certificates
		{
			get { return FCertificates; }
		}
		
		public string KeyName
		{
			get { return GetKeyName(); }
			set { SetKeyName(value); }
		}
		
		public SBX509.TElX509Certificate SignerCertificate
		{
			get { return FSignerCertificate; }
		}
		
		public SBXMLSec.TElXMLKeyInfoData SignerKeyData
		{
			get { return FSignerKeyData; }
		}
		
		/// <summary>
		/// Not guarded by IsCalculated. A change affects only references created afterwards and
		/// later choices of signature method.
		/// </summary>
		public short ReferencesDigestMethod
		{
			get { return FReferencesDigestMethod; }
			set { FReferencesDigestMethod = value; }
		}
		
		public SBXMLAdESIntf.TElXAdESProcessor XAdESProcessor
		{
			get { return FXAdESProcessor; }
			set { SetXAdESProcessor(value); }
		}
		
		public bool OwnXAdESProcessor
		{
			get { return FOwnXAdESProcessor; }
			set { FOwnXAdESProcessor = value; }
		}
		
		public event TSBXMLSOAPPrepareSignatureEvent OnPrepareSignature
		{
			// Multicast: each add combines with the existing handlers, and DoPrepareSignature
			// invokes all of them.
			add { FOnPrepareSignature = (TSBXMLSOAPPrepareSignatureEvent)(Delegate.Combine(FOnPrepareSignature, value)); }
			remove { FOnPrepareSignature = (TSBXMLSOAPPrepareSignatureEvent)(Delegate.Remove(FOnPrepareSignature, value)); }
		}
		
		public event TSBXMLSOAPBeforeSignEvent OnBeforeSign
		{
			add { FOnBeforeSign = (TSBXMLSOAPBeforeSignEvent)(Delegate.Combine(FOnBeforeSign, value)); }
			remove { FOnBeforeSign = (TSBXMLSOAPBeforeSignEvent)(Delegate.Remove(FOnBeforeSign, value)); }
		}
		
		public event TSBXMLSOAPAfterSignEvent OnAfterSign
		{
			add { FOnAfterSign = (TSBXMLSOAPAfterSignEvent)(Delegate.Combine(FOnAfterSign, value)); }
			remove { FOnAfterSign = (TSBXMLSOAPAfterSignEvent)(Delegate.Remove(FOnAfterSign, value)); }
		}
		
		public override TElXMLSOAPCustomSignatureHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		/// <summary>
		/// Returns the same description whatever Meta is passed.
		/// </summary>
		public static new string GetHandlerDescription(TElXMLSOAPCustomSignatureHandler.MetaClass Meta)
		{
			string Result = "XML-DSIG Signature Handler";
			return Result;
		}
		
		/// <summary>
		/// Singleton factory that lets code holding only the metaclass create handlers of this type
		/// and obtain their description.
		/// </summary>
		public new class MetaClass : TElXMLSOAPCustomSignatureHandler.MetaClass
		{
			
			public static readonly TElXMLSOAPBaseSignatureHandler.MetaClass Instance;
			
			protected internal MetaClass() : base()
			{
			}
			
			/// <summary>
			/// The static constructor creates Instance once, before first use.
			/// </summary>
			static MetaClass()
			{
				Instance = new TElXMLSOAPBaseSignatureHandler.MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElXMLSOAPBaseSignatureHandler);
			}
			
			public override object CreateWithOwner(SBBaseClasses.TSBComponentBase Owner)
			{
				return new TElXMLSOAPBaseSignatureHandler(Owner);
			}
			
			public override object Create()
			{
				return new TElXMLSOAPBaseSignatureHandler();
			}
			
			public override string GetName()
			{
				return GetHandlerDescription(this);
			}
		} // class MetaClass
	} // class TElXMLSOAPBaseSignatureHandler
} // namespace SBXMLSOAP
