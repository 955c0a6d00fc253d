/*
 * Holds HMAC key material for XML key info, and signs or reads SOAP messages by placing an XML
 * signature inside a SOAP-SEC:Signature element in the envelope header. Each class has a singleton
 * MetaClass that acts as its factory; Initialize registers the handler's MetaClass with the SOAP
 * security handler registry. Signing runs CreateSOAPSignatureElement, then the base Sign with that
 * element as the parent, and removes the element again if signing throws. Actor, MustUnderstand
 * and ID stay in fields until the signature is calculated; after that they are read and written as
 * attributes of the wrapper element.
 */
using System;
#pragma warning disable CS1591

namespace SBXMLSec
{
public class
  TElXMLKeyInfoHMACData : TElXMLKeyInfoData
{
	/// <summary>
	/// Owned by this object: Destroy frees it. Assigning through the Key setter replaces the
	/// reference without freeing the object it held before.
	/// </summary>
	protected internal SBHashFunction.TElHMACKeyMaterial FKey;
	/// <summary>
	/// Builds the key material with no crypto provider, while the other constructor passes the
	/// given manager and provider through.
	/// </summary>
	public TElXMLKeyInfoHMACData(bool OwnResources) : base(OwnResources)
	{
		FKey = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
	}
	
	public TElXMLKeyInfoHMACData(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(AOwnResources, Manager, Prov)
	{
		FKey = new SBHashFunction.TElHMACKeyMaterial(Manager, Prov);
	}
	
	public override void Destroy()
	{
		// The value goes through an object-typed temporary because a ref argument must match the
		// parameter type exactly. Whatever the call leaves in the temporary is copied back into
		// FKey before the base class is destroyed.
		object TempObj = FKey;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FKey = (SBHashFunction.TElHMACKeyMaterial)TempObj;
		base.Destroy();
	}
	
	public SBHashFunction.TElHMACKeyMaterial Key
	{
		get
		{
			return FKey;
		} 
		set
		{
			FKey = value;
		} 
	}
	
	public new class
	  MetaClass : TElXMLKeyInfoData.MetaClass
	{
		/// <summary>
		/// Created once by the static constructor, and handed out by GetMetaClass as this type's
		/// factory and type descriptor.
		/// </summary>
		public static readonly MetaClass Instance;
		protected internal MetaClass() : base()
		{
		}
		static MetaClass()
		{
			Instance = new MetaClass();
		}
		
		public override Type ActualType()
		{
			Type result;
			result = typeof(TElXMLKeyInfoHMACData);
			return result;
		}
		
		/// <summary>
		/// Factory overloads that match the two constructors, so code holding only the metaclass
		/// can create instances of this concrete type.
		/// </summary>
		public override object @new(bool OwnResources)
		{
			object result;
			result = new TElXMLKeyInfoHMACData(OwnResources);
			return result;
		}
		
		public override object @new(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			object result;
			result = new TElXMLKeyInfoHMACData(AOwnResources, Manager, Prov);
			return result;
		}
		
	}
	
	public override TElXMLKeyInfoData.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}
}

} // SBXMLSec

namespace SBXMLSOAPSecurity
{
public class
  __Global
{
	/// <summary>
	/// Constants that alias the TSBXMLWSSEmbedCertificate members, so callers can name them without
	/// the enum prefix.
	/// </summary>
	public const TSBXMLWSSEmbedCertificate
	  InSignature = TSBXMLWSSEmbedCertificate.InSignature, InBinarySecurityToken = TSBXMLWSSEmbedCertificate.InBinarySecurityToken, InSignedBinarySecurityToken = TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken, InBinarySecurityTokenAndSignature = TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature, None = TSBXMLWSSEmbedCertificate.None;
	public const string SSOAPSignatureHandlerNotAttached = "The signature handler is not attached to the envelope";
	public const string SSOAPFailedToModifySignatureElement = "Failed to modify signature element";
	public const string SSOAPInvalidParametersCombination = "This combination of parameters could not be used for this signature handler";
	public const string SSOAPFailedToChangeSecurityHeaderBlock = "Failed to change security header block for calculated signature";
	/// <summary>
	/// Set by Initialize before registration runs, so repeated Initialize calls register the two
	/// handler metaclasses only once.
	/// </summary>
	internal static bool Initialized = false;
	public __Global()
	{
	}
	
	/// <summary>
	/// Registration is what makes the SOAP and WSS signature handlers available to the SOAP layer,
	/// through their singleton metaclasses.
	/// </summary>
	internal static void InternalInitialize()
	{
		SBXMLSOAP.__Global.RegisterSecurityHandler(TElXMLSOAPSignatureHandler.MetaClass.Instance);
		SBXMLSOAP.__Global.RegisterSecurityHandler(TElXMLWSSSignatureHandler.MetaClass.Instance);
	}
	
	internal static void InternalFinalize()
	{
		// Removes the same two metaclass instances that InternalInitialize registered.
		SBXMLSOAP.__Global.UnregisterSecurityHandler(TElXMLSOAPSignatureHandler.MetaClass.Instance);
		SBXMLSOAP.__Global.UnregisterSecurityHandler(TElXMLWSSSignatureHandler.MetaClass.Instance);
	}
	
	public static void Initialize()
	{
		if (!Initialized)
		{
			Initialized = true;
			InternalInitialize();
		}
	}
} // __Global

public class 
  TElXMLSOAPSignatureHandler : SBXMLSOAP.TElXMLSOAPBaseSignatureHandler
{
	/// <summary>
	/// The three fields are used only while FCalculated is false. CreateSOAPSignatureElement copies
	/// the non-empty ones onto the wrapper element; once signed, the accessors work on the
	/// element's attributes instead.
	/// </summary>
	protected internal string FActor;
	protected internal string FMustUnderstand;
	protected internal string FID;
	/// <summary>
	/// Element ids are read and written through the SOAP security helpers instead of the base
	/// class's default id handling.
	/// </summary>
	protected internal override string GetStandardElementId(SBXMLCore.TElXMLDOMElement Element)
	{
		string Result = null;
		Result = SBXMLSOAPCore.__Global.SOAPSecGetElementId(Element);
		return Result;
	}
	
	protected internal override void SetStandardElementId(SBXMLCore.TElXMLDOMElement Element, string Value)
	{
		SBXMLSOAPCore.__Global.SOAPSecSetElementId(Element, Value);
	}
	
	/// <summary>
	/// Each standard reference gets a canonicalization transform added after whatever transforms
	/// the base reference already carries.
	/// </summary>
	protected internal override SBXMLSec.TElXMLReference CreateStandardReference()
	{
		SBXMLSec.TElXMLReference Result = null;
		Result = base.CreateStandardReference();
		Result.TransformChain.Add(new SBXMLTransform.TElXMLC14NTransform(1));
		return Result;
	}
	
	/// <summary>
	/// Runs the base resolution first, then fills in a node only for references that are still
	/// unresolved.
	/// </summary>
	protected internal override void ResolveReferences()
	{
		SBXMLSec.TElXMLReferenceList refs = null;
		SBXMLSec.TElXMLReference r = null;
		string cid = null;
		base.ResolveReferences();
		refs = References;
		if (refs == null)
		{
			return;
		}
		
		int i = 0;
		int stop = refs.Count - 1;
		if (i <= stop)
		{
			do
			{
				r = refs[i];
				// "Solving" standard xml cryptography reference
				if ((!r.IsURIResolved()))
				{
					// A URI attribute that is present but empty points at the whole document, so
					// the document's root element becomes the referenced node.
					if (string.IsNullOrEmpty(r.URI) && r.HasURI)
					{
						r.URINode = FXMLElement.OwnerDocument.DocumentElement;
					}
					else
					{
						// Only a local URI that yields a non-empty id is searched for. Other URIs
						// stay unresolved here.
						if (SBXMLUtils.__Global.ExtractIdFromLocalURI(r.URI, out cid) && !String.IsNullOrEmpty(cid))
						{
							// The search starts inside the signature wrapper (FXMLElement) and
							// falls back to the whole envelope. If the same id exists in both, the
							// element inside the wrapper wins.
							r.URINode = SBXMLUtils.__Global.FindElementById(FXMLElement, cid, "http://schemas.xmlsoap.org/soap/security/2000-12");
							if (r.URINode == null)
							{
								r.URINode = SBXMLUtils.__Global.FindElementById(FSOAPMessage.Envelope.XMLElement, cid, "http://schemas.xmlsoap.org/soap/security/2000-12");
							}
						}
					}
				}
			i++;
			} while(i <= stop);
		}
		SBUtils.__Global.ReleaseString(ref cid);
	}
	
	protected internal SBXMLCore.TElXMLDOMElement CreateSOAPSignatureElement()
	{
		SBXMLCore.TElXMLDOMElement Result = null;
		// Without an attached message and envelope there is no header to hold the signature, so
		// signing stops here with a security error.
		if (FSOAPMessage == null || FSOAPMessage.Envelope == null)
		{
			throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B2202, "The signature handler is not attached to the envelope");
		}
		
		// Creates the header on demand, so signing works on an envelope that has no header yet.
		if (FSOAPMessage.Envelope.Header == null)
		{
			FSOAPMessage.Envelope.CreateHeader();
		}
		
		Result = FSOAPMessage.Envelope.XMLElement.OwnerDocument.CreateElementNS("http://schemas.xmlsoap.org/soap/security/2000-12", "SOAP-SEC:Signature");
		// The wrapper is attached to the header before attributes are set, so on failure the Sign
		// methods can detach it through ParentNode.
		FSOAPMessage.Envelope.Header.XMLElement.AppendChild(Result);

		string ddata = FActor;
		if (!string.IsNullOrEmpty(ddata))
		{
			// Actor and mustUnderstand are qualified with the envelope's own namespace, while id
			// is written as an unqualified attribute. Empty values are not written, so with the
			// constructor defaults only mustUnderstand="1" appears.
			Result.SetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "actor", FActor);
		}

		ddata = FMustUnderstand;
		if (!string.IsNullOrEmpty(ddata))
		{
			Result.SetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "mustUnderstand", FMustUnderstand);
		}

		ddata = FID;
		if (!string.IsNullOrEmpty(ddata))
		{
			Result.SetAttribute("id", FID);
		}

		return Result;
	}
	
	/// <summary>
	/// Uses the same element test that the registered metaclass applies when choosing a handler for
	/// an incoming signature.
	/// </summary>
	protected internal static bool IsSignatureSupported(SBXMLCore.TElXMLDOMElement SignatureElement)
	{
		bool Result = false;
		Result = IsSignatureElementValid(MetaClass.Instance, SignatureElement);
		return Result;
	}
	
	protected internal string GetActor()
	{
		string Result = null;
		// Before calculation the value comes from the field. Afterwards it is read from the
		// wrapper element, which needs both the element and the envelope namespace; a missing
		// piece raises the "Failed to modify" error.
		if (!FCalculated)
		{
			Result = FActor;
		}
		else if (FXMLElement == null || FSOAPMessage == null || FSOAPMessage.Envelope == null)
		{
			throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220B, "Failed to modify signature element");
		}
		else
		{
			Result = FXMLElement.GetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "actor");
		}
		
		return Result;
	}
	
	protected internal string GetMustUnderstand()
	{
		string Result = null;
		if (!FCalculated)
		{
			Result = FMustUnderstand;
		}
		else if (FXMLElement == null || FSOAPMessage == null || FSOAPMessage.Envelope == null)
		{
			throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220B, "Failed to modify signature element");
		}
		else
		{
			Result = FXMLElement.GetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "mustUnderstand");
		}
		
		return Result;
	}
	
	protected internal string GetID()
	{
		string Result = null;
		if (!FCalculated)
		{
			Result = FID;
		}
		else if (FXMLElement == null)
		{
			throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220B, "Failed to modify signature element");
		}
		else
		{
			Result = FXMLElement.GetAttribute("id");
		}
		
		return Result;
	}
	
	/// <summary>
	/// Setting after calculation writes straight into the signed wrapper element instead of the
	/// field, so the change appears in the XML at once.
	/// </summary>
	protected internal void SetActor(string Value)
	{
		if (!FCalculated)
		{
			FActor = Value;
		}
		else if (FXMLElement == null || FSOAPMessage == null || FSOAPMessage.Envelope == null)
		{
			throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220B, "Failed to modify signature element");
		}
		else
		{
			FXMLElement.SetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "actor", Value);
		}
		
	}
	
	protected internal void SetMustUnderstand(string Value)
	{
		if (!FCalculated)
		{
			FMustUnderstand = Value;
		}
		else if (FXMLElement == null || FSOAPMessage == null || FSOAPMessage.Envelope == null)
		{
			throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220B, "Failed to modify signature element");
		}
		else
		{
			FXMLElement.SetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "mustUnderstand", Value);
		}
		
	}
	
	protected internal void SetID(string Value)
	{
		if (!FCalculated)
		{
			FID = Value;
		}
		else if (FXMLElement == null)
		{
			throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220B, "Failed to modify signature element");
		}
		else
		{
			FXMLElement.SetAttribute("id", Value);
		}
		
	}
	
	public TElXMLSOAPSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
	{
		FActor = SBXMLDefs.__Global.EmptyXMLString;
		FID = SBXMLDefs.__Global.EmptyXMLString;
		// mustUnderstand defaults to the one-character string "1", while actor and id start empty
		// and are therefore not written to the wrapper.
		FMustUnderstand = new string('1',1);
	}
	
	public TElXMLSOAPSignatureHandler() : this((SBBaseClasses.TSBComponentBase)null)
	{
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FActor);
		SBUtils.__Global.ReleaseString(ref FID);
		base.Destroy();
	}
	
	public static string GetName()
	{
		string Result = "";
		Result = GetDisplayName(MetaClass.Instance);
		return Result;
	}
	
	/// <summary>
	/// Accepts either the SOAP-SEC:Signature wrapper or the inner signature element, and leaves
	/// FXMLElement pointing at the wrapper so that the accessors read its attributes.
	/// </summary>
	public override void LoadFromXML(SBXMLCore.TElXMLDOMElement SignatureElement, SBXMLSOAP.TElXMLSOAPMessage Msg)
	{
		SBXMLCore.TElXMLDOMNode child = null;
		if (SignatureElement == null)
		{
			throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B100B, "No XML element available.");
		}
		
		// For the wrapper, its children are walked from the first one. If the walk stops on a
		// node, that node is used as the signature element given to the base loader.
		if ((SignatureElement.LocalName == "Signature") && (SignatureElement.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))
		{
			child = SignatureElement.FirstChild;
			while ((child != null) && (child.NodeType != 1) && (child.LocalName != "Signature") && (child.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#"))
			{
				child = child.NextSibling;
			};
			if (child != null)
			{
				SignatureElement = (SBXMLCore.TElXMLDOMElement)child;
			}
		}
		
		base.LoadFromXML(SignatureElement, Msg);
		// The base loader sets FXMLElement to the element it was given. Moving one level up to the
		// parent element makes it refer to the wrapper when the inner signature was loaded.
		if (FXMLElement != null && FXMLElement.ParentNode is SBXMLCore.TElXMLDOMElement)
		{
			FXMLElement = FXMLElement.ParentNode as SBXMLCore.TElXMLDOMElement;
		}
	}
	
	public override void Reset()
	{
		// Restores the same field defaults as the constructor after the base state is cleared, so
		// a reused handler again writes mustUnderstand="1" and no actor or id.
		base.Reset();
		FActor = SBXMLDefs.__Global.EmptyXMLString;
		FID = SBXMLDefs.__Global.EmptyXMLString;
		FMustUnderstand = new string('1',1);
	}
	
	/// <summary>
	/// The overloads pass defaults down in a chain. With no certificate they use (null, false,
	/// false, 0). A certificate alone adds IncludeKey = true, and then IncludeKeyValue = true and
	/// IncludeDataParams = 8 are filled in.
	/// </summary>
	public SBDC.TElDCAsyncState InitiateAsyncSign()
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign((SBX509.TElX509Certificate)null, false, false, 0);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate)
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign(Certificate, true);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, bool IncludeKey)
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign(Certificate, IncludeKey, true, 8);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		SBDC.TElDCAsyncState Result = null;
		// Begins the async operation with no parameters and an empty additional-data array, runs
		// the normal Sign path, and returns the state from EndAsyncOperation.
		BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
		try
		{
			Sign(Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage)
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign(CertStorage, true);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey)
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign(CertStorage, IncludeKey, true, 8);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
		try
		{
			Sign(CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
		try
		{
			Sign(KeyData, SignatureMethod, IncludeKey);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	/// <summary>
	/// Overloads that take a caller-chosen parent element are rejected, because this handler always
	/// creates its own wrapper in the header as the parent.
	/// </summary>
	public override SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220C, "This combination of parameters could not be used for this signature handler");
	}
	
	public override SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220C, "This combination of parameters could not be used for this signature handler");
	}
	
	public override SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
	{
		throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220C, "This combination of parameters could not be used for this signature handler");
	}
	
	/// <summary>
	/// Same default chain as the overloads without Pars, but Pars is handed to BeginAsyncOperation.
	/// </summary>
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars)
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign(Pars, (SBX509.TElX509Certificate)null, false, false, 0);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBX509.TElX509Certificate Certificate)
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign(Pars, Certificate, true);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBX509.TElX509Certificate Certificate, bool IncludeKey)
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign(Pars, Certificate, IncludeKey, true, 8);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
		try
		{
			Sign(Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage)
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign(Pars, CertStorage, true);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey)
	{
		SBDC.TElDCAsyncState Result = null;
		Result = InitiateAsyncSign(Pars, CertStorage, IncludeKey, true, 8);
		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
		try
		{
			Sign(CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
		try
		{
			Sign(KeyData, SignatureMethod, IncludeKey);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public override SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220C, "This combination of parameters could not be used for this signature handler");
	}
	
	public override SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220C, "This combination of parameters could not be used for this signature handler");
	}
	
	public override SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
	{
		throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220C, "This combination of parameters could not be used for this signature handler");
	}
	
	/// <summary>
	/// Variants that pass caller-supplied AdditionalData to BeginAsyncOperation instead of an empty
	/// array. The signing itself is the same.
	/// </summary>
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(null, AdditionalData);
		try
		{
			Sign(Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(null, AdditionalData);
		try
		{
			Sign(CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey, byte[] AdditionalData)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(null, AdditionalData);
		try
		{
			Sign(KeyData, SignatureMethod, IncludeKey);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(Pars, AdditionalData);
		try
		{
			Sign(Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(Pars, AdditionalData);
		try
		{
			Sign(CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey, byte[] AdditionalData)
	{
		SBDC.TElDCAsyncState Result = null;
		BeginAsyncOperation(Pars, AdditionalData);
		try
		{
			Sign(KeyData, SignatureMethod, IncludeKey);
		}
		finally
		{
			Result = EndAsyncOperation();
		}

		return Result;
	}
	
	public void Sign(SBX509.TElX509Certificate Certificate)
	{
		Sign(Certificate, true);
	}
	
	public void Sign(SBX509.TElX509Certificate Certificate, bool IncludeKey)
	{
		Sign(Certificate, IncludeKey, true, 8);
	}
	
	/// <summary>
	/// The wrapper is created and attached to the header first, then used as the parent for the
	/// base signature. If the base Sign throws, the wrapper is detached before rethrowing, so the
	/// header is not left holding an empty SOAP-SEC:Signature.
	/// </summary>
	public void Sign(SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{

		SBXMLCore.TElXMLDOMElement elem = CreateSOAPSignatureElement();
		try
		{
			base.Sign(elem, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		catch (System.Exception)
		{
			elem.ParentNode.RemoveChild(elem);
			throw;
		}

	}
	
	public void Sign(SBCustomCertStorage.TElCustomCertStorage CertStorage)
	{
		Sign(CertStorage, true);
	}
	
	public void Sign(SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey)
	{
		Sign(CertStorage, IncludeKey, true, 8);
	}
	
	public void Sign(SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{

		SBXMLCore.TElXMLDOMElement elem = CreateSOAPSignatureElement();
		try
		{
			base.Sign(elem, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}
		catch (System.Exception)
		{
			elem.ParentNode.RemoveChild(elem);
			throw;
		}

	}
	
	/// <summary>
	/// Key-data variant of the same create, sign, and remove-on-failure sequence. The signature
	/// method is passed through unchanged.
	/// </summary>
	public void Sign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
	{

		SBXMLCore.TElXMLDOMElement elem = CreateSOAPSignatureElement();
		try
		{
			base.Sign(elem, KeyData, SignatureMethod, IncludeKey);
		}
		catch (System.Exception)
		{
			elem.ParentNode.RemoveChild(elem);
			throw;
		}

	}
	
	public override void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220C, "This combination of parameters could not be used for this signature handler");
	}
	
	public override void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
	{
		throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220C, "This combination of parameters could not be used for this signature handler");
	}
	
	public override void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
	{
		throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(0x000B220C, "This combination of parameters could not be used for this signature handler");
	}
	

	/// <summary>
	/// Goes through GetID and SetID, so the meaning depends on FCalculated: the stored field before
	/// signing, the wrapper's id attribute after.
	/// </summary>
	public string ID
	{
		get
		{
			return GetID();
		} 
		set
		{
			SetID(value);
		} 
	}

	public string Actor
	{
		get
		{
			return GetActor();
		} 
		set
		{
			SetActor(value);
		} 
	}

	public string MustUnderstand
	{
		get
		{
			return GetMustUnderstand();
		} 
		set
		{
			SetMustUnderstand(value);
		} 
	}
	
	/// <summary>
	/// True when the element's parent is a SOAP-SEC:Signature element, meaning it is the inner
	/// signature, or when the element is itself a SOAP-SEC:Signature.
	/// </summary>
	protected internal static bool IsSignatureElementValid(SBXMLSOAP.TElXMLSOAPCustomSignatureHandler.MetaClass metaClass, SBXMLCore.TElXMLDOMElement SignatureElement)
	{
		bool Result = false;
		Result =
          ((SignatureElement != null) && (((SignatureElement.ParentNode is SBXMLCore.TElXMLDOMElement) && (SignatureElement.ParentNode.LocalName == "Signature")) && (SignatureElement.ParentNode.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))) || ((SignatureElement.LocalName == "Signature") && (SignatureElement.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"));
		return Result;
	}
	
	/// <summary>
	/// Returns a fixed display name for any metaclass argument. GetName and MetaClass.GetName both
	/// rely on it.
	/// </summary>
	public static string GetDisplayName(SBXMLSOAP.TElXMLSOAPCustomSignatureHandler.MetaClass metaClass)
	{
		string Result = "SOAP Signature Handler";
		return Result;
	}
	
	public new class
	  MetaClass : SBXMLSOAP.TElXMLSOAPBaseSignatureHandler.MetaClass
	{
		/// <summary>
		/// Single instance created by the static constructor. It is the object that Initialize
		/// registers and InternalFinalize unregisters, so all three must refer to it.
		/// </summary>
		public static readonly MetaClass Instance;
		protected internal MetaClass() : base()
		{
		}
		static MetaClass()
		{
			Instance = new MetaClass();
		}
		
		public override Type ActualType()
		{
			Type result;
			result = typeof(TElXMLSOAPSignatureHandler);
			return result;
		}
		
		/// <summary>
		/// The registry asks the metaclass whether an incoming signature element belongs to this
		/// handler. The answer comes from the shared static element test.
		/// </summary>
		protected internal override bool IsSignatureSupported(SBXMLCore.TElXMLDOMElement SignatureElement)
		{
			bool result;
			result = TElXMLSOAPSignatureHandler.IsSignatureElementValid(this, SignatureElement);
			return result;
		}
		
		/// <summary>
		/// Factory used by the registry to create a handler for a component owner. Create gives one
		/// with no owner.
		/// </summary>
		public override object CreateWithOwner(SBBaseClasses.TSBComponentBase Owner)
		{
			object result;
			result = new TElXMLSOAPSignatureHandler(Owner);
			return result;
		}
		
		public override object Create()
		{
			object result;
			result = new TElXMLSOAPSignatureHandler();
			return result;
		}
		
		public override string GetName()
		{
			string result = "";
			result = TElXMLSOAPSignatureHandler.GetDisplayName(this);
			return result;
		}
		
	}
	
	public override SBXMLSOAP.TElXMLSOAPCustomSignatureHandler.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}
}
} // SBXMLSOAPSecurity
