// Written from its callers (absent from the first commit): the SAML core unit's error, the identifier base
// TElSAMLID (NameID/BaseID/EncryptedID), the encrypted-element wrapper, the XML-DSig handler and the protocol's
// Extensions element.
using System;
using SBXMLCore;

namespace SBXMLSAMLCore
{
	public class EElSAMLError : SBXMLDefs.EElXMLError
	{
		public EElSAMLError(string AMessage) : base(AMessage) { }
		public EElSAMLError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	public abstract class TElSAMLID : TElSAMLElement
	{
		public abstract bool CompareTo(TElSAMLID Other);

		// The identifier class for an element's local name; null for a name that is no identifier.
		public static TElSAMLID CreateByName(string Name)
		{
			switch (Name)
			{
				case "NameID":
				case "NameIdentifier":
					return new TElSAMLNameIDElement();
				case "Issuer":
					return new TElSAMLIssuerElement();
				case "BaseID":
					return new TElSAMLBaseIDElement();
				case "EncryptedID":
					return new TElSAMLEncryptedIDElement();
				default:
					return null;
			}
		}
	}

	// The EncryptedID/EncryptedAssertion/EncryptedAttribute wrapper (ElementName). Loaded, XMLElement is the wrapper
	// until Decrypt (through the handler) makes it the decrypted element; saved, the plaintext XMLElement is encrypted
	// through the handler into a new wrapper, and a wrapper never decrypted is written back as loaded.
	public class TElSAMLEncryptedElement : TElSAMLElement
	{
		protected internal string FElementName = "EncryptedID";
		protected internal bool FDecrypted;

		public override void Clear()
		{
			FDecrypted = false;
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			if (Element.LocalName != FElementName)
				throw new EElSAMLError(725009, "Invalid XML element.");
		}

		// Decrypts the wrapper's EncryptedData with the handler; without a handler nothing changes.
		public void Decrypt()
		{
			if (FDecrypted || FXMLElement == null || FHandler == null)
				return;
			TElXMLDOMElement EncryptedData = __Global.SamlFindChildElement(FXMLElement, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
			if (EncryptedData == null)
				throw new EElSAMLError(725009, "Invalid XML element.");
			TElXMLDOMElement Output;
			if (FHandler.Unprotect(FXMLElement.OwnerDocument, EncryptedData, out Output) && Output != null)
			{
				FXMLElement = Output;
				FDecrypted = true;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = __Global.CreateElementNS(Document, __Global.SAML20_NS_ASSERTION, FElementName, FCustomPrefix);
			if (FXMLElement != null && FXMLElement.LocalName == FElementName && !FDecrypted)
			{
				for (TElXMLDOMNode Node = FXMLElement.FirstChild; Node != null; Node = Node.NextSibling)
					Result.AppendChild(Node.CloneNode(true, Document));
			}
			else if (FXMLElement != null)
			{
				if (FHandler == null)
					throw new EElSAMLError("No security handler to encrypt with");
				Result.AppendChild(FHandler.Protect(Document, FXMLElement));
			}
			return Result;
		}

		public string ElementName
		{
			get { return FElementName; }
			set { FElementName = value; }
		}

		public bool Decrypted
		{
			get { return FDecrypted; }
			set { FDecrypted = value; }
		}
	}

	// XML-DSig over SAML messages and assertions: Protect signs an element enveloped (a "#ID" reference with the
	// enveloped-signature and canonicalization transforms, the Signature placed after the Issuer, as the SAML schema
	// places it) through TElXMLSigner; Unprotect checks the element's Signature through TElXMLVerifier and records the
	// outcome in ValidateSignatureDetailedResult.
	public class TElSAMLSignatureHandler : TElSAMLSecurityHandler
	{
		protected internal SBX509.TElX509Certificate FCertificate;
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		protected internal SBCustomCertStorage.TElCustomCertStorage FKnownCertStorage;
		protected internal short FSignatureMethod = SBXMLSec.__Global.URIToSignatureMethod("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
		protected internal short FDigestMethod = SBXMLSec.__Global.URIToDigestMethod("http://www.w3.org/2001/04/xmlenc#sha256");
		protected internal short FCanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod("http://www.w3.org/2001/10/xml-exc-c14n#");
		protected internal string FIDAttrName = "";
		protected internal TSBSAMLXMLSignatureValidity FValidity = TSBSAMLXMLSignatureValidity.ssvUnknown;

		public event TSBSAMLXMLSignerPreparedEvent OnSignerPrepared;
		public event TSBSAMLXMLSignatureFoundEvent OnSignatureFound;
		public event TSBSAMLXMLSignatureValidatedEvent OnSignatureValidated;

		string IDName { get { return string.IsNullOrEmpty(FIDAttrName) ? "ID" : FIDAttrName; } }

		public override TElXMLDOMElement Protect(TElXMLDOMDocument Document, TElXMLDOMElement Node)
		{
			try
			{
				SBXMLSig.TElXMLSigner Signer = new SBXMLSig.TElXMLSigner(null);
				Signer.SignatureType = 4;
				Signer.CanonicalizationMethod = FCanonicalizationMethod;
				Signer.SignatureMethodType = 0;
				Signer.SignatureMethod = FSignatureMethod;
				SBXMLSec.TElXMLReference Ref = new SBXMLSec.TElXMLReference();
				Ref.DigestMethod = FDigestMethod;
				Ref.URI = "#" + Node.GetAttribute(IDName);
				Ref.URINode = Node;
				Ref.TransformChain.AddEnvelopedSignatureTransform();
				Ref.TransformChain.AddCanonicalizationTransform(FCanonicalizationMethod);
				Signer.References.Add(Ref);
				SBXMLSec.TElXMLKeyInfoX509Data KeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
				if (FCertStorage != null && FCertStorage.Count > 0)
					KeyData.CertStorage = FCertStorage;
				else
					KeyData.Certificate = FCertificate;
				Signer.KeyData = KeyData;
				if (OnSignerPrepared != null)
					OnSignerPrepared(this, ref Signer);
				TElXMLDOMElement Issuer = __Global.SamlFindChildElement(Node, "Issuer", __Global.SAML20_NS_ASSERTION);
				Signer.GenerateSignature();
				Signer.InsertBeforeNode = Issuer != null ? Issuer.NextSibling : Node.FirstChild;
				TElXMLDOMNode Target = Node;
				Signer.Save(ref Target);
				return Node;
			}
			finally
			{
				DoWorkCompleted(true);
			}
		}

		public override bool Unprotect(TElXMLDOMDocument Document, TElXMLDOMElement Input, out TElXMLDOMElement Output)
		{
			Output = Input;
			FValidity = TSBSAMLXMLSignatureValidity.ssvUnknown;
			try
			{
				TElXMLDOMElement SigElement = __Global.SamlFindChildElement(Input, "Signature", "http://www.w3.org/2000/09/xmldsig#");
				if (SigElement == null)
					return false;
				SBXMLSig.TElXMLVerifier Verifier = new SBXMLSig.TElXMLVerifier();
				Verifier.IDAttrName = IDName;
				Verifier.Load(SigElement);
				SBX509.TElX509Certificate Cert = Verifier.SignerCertificate;
				bool ValidateSig = true, ValidateChain = ValidateCertificate;
				if (OnSignatureFound != null)
					OnSignatureFound(this, Cert != null ? Cert.IssuerRDN.SaveToDNString() : "", Cert != null ? Cert.SerialNumber : new byte[0],
						new byte[0], Cert != null, ref ValidateSig, ref ValidateChain);
				if (ValidateSig)
				{
					bool Ok = FKnownCertStorage != null ? Verifier.ValidateSignature(FKnownCertStorage) : Verifier.ValidateSignature();
					if (!Ok)
						FValidity = Verifier.SignerCertificate == null && Verifier.SignerKeyData == null ? TSBSAMLXMLSignatureValidity.ssvSignerNotFound : TSBSAMLXMLSignatureValidity.ssvCorrupted;
					else if (ValidateReferences && !Verifier.ValidateReferences())
						FValidity = TSBSAMLXMLSignatureValidity.ssvReferenceCorrupted;
					else
						FValidity = TSBSAMLXMLSignatureValidity.ssvValid;
					Cert = Verifier.SignerCertificate;
					if (OnSignatureValidated != null)
						OnSignatureValidated(this, Cert != null ? Cert.IssuerRDN.SaveToDNString() : "", Cert != null ? Cert.SerialNumber : new byte[0], new byte[0], ref FValidity);
					if (FValidity != TSBSAMLXMLSignatureValidity.ssvValid && ThrowExceptionOnFailure)
						throw new EElSAMLError("Signature validation failed");
				}
				return FValidity == TSBSAMLXMLSignatureValidity.ssvValid;
			}
			finally
			{
				DoWorkCompleted(false);
			}
		}

		public override object Clone()
		{
			TElSAMLSignatureHandler Result = new TElSAMLSignatureHandler();
			Result.FCertificate = FCertificate;
			Result.FCertStorage = FCertStorage;
			Result.FKnownCertStorage = FKnownCertStorage;
			Result.FSignatureMethod = FSignatureMethod;
			Result.FDigestMethod = FDigestMethod;
			Result.FCanonicalizationMethod = FCanonicalizationMethod;
			Result.SignatureAfterIssuer = SignatureAfterIssuer;
			Result.SignatureBeforeDescriptor = SignatureBeforeDescriptor;
			Result.ValidateReferences = ValidateReferences;
			Result.ValidateCertificate = ValidateCertificate;
			Result.ThrowExceptionOnFailure = ThrowExceptionOnFailure;
			Result.OfflineMode = OfflineMode;
			Result.OpportunisticCertLookup = OpportunisticCertLookup;
			return Result;
		}

		public SBX509.TElX509Certificate Certificate { get { return FCertificate; } set { FCertificate = value; } }
		public SBCustomCertStorage.TElCustomCertStorage CertStorage { get { return FCertStorage; } set { FCertStorage = value; } }
		public SBCustomCertStorage.TElCustomCertStorage KnownCertStorage { get { return FKnownCertStorage; } set { FKnownCertStorage = value; } }
		public short SignatureMethod { get { return FSignatureMethod; } set { FSignatureMethod = value; } }
		public short DigestMethod { get { return FDigestMethod; } set { FDigestMethod = value; } }
		public short CanonicalizationMethod { get { return FCanonicalizationMethod; } set { FCanonicalizationMethod = value; } }
		public string IDAttrName { get { return FIDAttrName; } set { FIDAttrName = value; } }
		public TSBSAMLXMLSignatureValidity ValidateSignatureDetailedResult { get { return FValidity; } }
		// Placement flags and lookup options kept as set: the Signature always goes after the Issuer, and the verifier
		// looks up certificates only in the signature's KeyInfo and KnownCertStorage.
		public bool SignatureAfterIssuer { get; set; } = true;
		public bool SignatureBeforeDescriptor { get; set; }
		public bool ValidateReferences { get; set; } = true;
		public bool ValidateCertificate { get; set; }
		public bool ThrowExceptionOnFailure { get; set; } = true;
		public bool OfflineMode { get; set; }
		public bool OpportunisticCertLookup { get; set; }
	}
}

namespace SBXMLSAMLProtocol
{
	public class TElSAMLExtensionsElement : SBXMLSAMLCore.TElSAMLElement
	{
	}
}
