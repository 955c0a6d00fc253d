// Written from its callers (absent from the first commit): the XML-DSig object model the first-commit
// TElXMLVerifier (and TElXMLSigner) work on: the Signature element (SignedInfo with its canonicalization and signature
// methods and references, SignatureValue, KeyInfo, Object), read from XML by LoadFromXML, and the processor base with
// the state both share (signature/MAC method, key data and key material, canonical SignedInfo, references) and the
// HMAC and DSA/ECDSA helpers. KeyInfo reads KeyName, KeyValue (SBXMLSec.__Global.LoadKeyValueFromXML) and X509Data
// entries; other entries are skipped. DSA and ECDSA signature values are not verified here (no DSA/ECDSA XML key values
// are read either): they report "signature method not supported".
using System;
using SBXMLCore;
using SBXMLSec;
using SBXMLDefs;
using SBPublicKeyCrypto;

namespace SBBaseClasses
{
	// The owner a component-style object is created with (the callers pass it on or null).
	public class Component
	{
	}
}

namespace SBXMLSec
{
	public class TElXMLReferenceList : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.ArrayList FList = new SBLists.ArrayList();

		public int Count { get { return FList.Count; } }

		public TElXMLReference this[int Index] { get { return FList[Index] as TElXMLReference; } }

		public TElXMLReference get_ReferenceDefault(int Index) { return this[Index]; }

		public int Add(TElXMLReference Reference) { return FList.Add(Reference); }

		public void Insert(int Index, TElXMLReference Reference) { FList.Insert(Index, Reference); }

		// Removes (and frees) the reference at Index.
		public void Delete(int Index)
		{
			TElXMLReference r = FList[Index] as TElXMLReference;
			FList.RemoveAt(Index);
			if (r != null)
				r.Free();
		}

		public void Clear()
		{
			for (int i = 0; i < FList.Count; i++)
				(FList[i] as TElXMLReference).Free();
			FList.Clear();
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
	}

	// Minimal declaration: the HMAC key value (SBXMLSec_TElXMLKeyInfoHMACData.cs, the first-commit class, is a
	// file joined with the WS-Security units, which are not built): only the key material the processors and engines use.
	public class TElXMLKeyInfoHMACData : TElXMLKeyInfoData
	{
		public SBHashFunction.TElHMACKeyMaterial Key = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);

		public TElXMLKeyInfoHMACData(bool OwnResources) : base(OwnResources) { }
	}

	public class TElXMLKeyInfo : SBXMLCore.TElXMLCustomElement
	{
		protected internal string FKeyName = "";
		protected internal SBLists.ArrayList FItems = new SBLists.ArrayList();

		public string KeyName
		{
			get { return FKeyName; }
			set { FKeyName = value ?? ""; }
		}

		public int Count { get { return FItems.Count; } }

		public TElXMLKeyInfoItem get_ItemsDefault(int Index) { return FItems[Index] as TElXMLKeyInfoItem; }

		public TElXMLKeyInfoItem this[int Index] { get { return FItems[Index] as TElXMLKeyInfoItem; } }

		public string ID = "";

		public bool IsEmpty() { return FItems.Count == 0 && FKeyName.Length == 0 && FKeyData == null; }

		// The signer's key data (not owned: the signer's caller frees it), written before the items.
		protected internal TElXMLKeyInfoData FKeyData;

		// The KeyInfo element with its KeyName and items.
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyInfo");
			if (ID.Length > 0)
				Result["Id"] = ID;
			if (FKeyName.Length > 0)
			{
				TElXMLDOMElement kn = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyName");
				TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, kn, FKeyName, 0);
			}
			if (FKeyData != null)
			{
				TElXMLDOMNode kd = FKeyData.SaveToXML(Document, Formatter);
				if (kd != null)
					Result.AppendChild(kd);
			}
			for (int i = 0; i < FItems.Count; i++)
			{
				TElXMLDOMNode n = (FItems[i] as TElXMLKeyInfoItem).SaveToXML(Document, Formatter);
				if (n != null)
					Result.AppendChild(n);
			}
			FXMLElement = Result;
			return Result;
		}

		public int Add(TElXMLKeyInfoItem Item) { return FItems.Add(Item); }

		// The signer's key entry (KeyValue or X509Data from the key data), written with KeyInfo.
		public void SetKeyData(TElXMLKeyInfoData KeyData)
		{
			FKeyData = KeyData;
		}

		public override void Clear()
		{
			for (int i = 0; i < FItems.Count; i++)
				(FItems[i] as TElXMLKeyInfoItem).Free();
			FItems.Clear();
			FKeyName = "";
			FKeyData = null;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			FXMLElement = Element;
			for (TElXMLDOMNode n = Element.FirstChild; n != null; n = n.NextSibling)
			{
				if (n.NodeType != 1)
					continue;
				if (n.LocalName == "KeyName")
					FKeyName = SBXMLUtils.__Global.GetTextFromXMLElement((TElXMLDOMElement)n);
				else if (n.LocalName == "KeyValue")
					FItems.Add(SBXMLSec.__Global.LoadKeyValueFromXML((TElXMLDOMElement)n));
				else if (n.LocalName == "RetrievalMethod")
				{
					TElXMLKeyInfoRetrievalMethod r = new TElXMLKeyInfoRetrievalMethod(true);
					r.LoadFromXML(n);
					FItems.Add(r);
				}
				else if (n.LocalName == "X509Data")
				{
					TElXMLKeyInfoX509Data x = new TElXMLKeyInfoX509Data(true);
					x.LoadFromXML(n);
					FItems.Add(x);
				}
				else
				{
					// Any other entry (e.g. wsse:SecurityTokenReference) is kept as its node.
					TElXMLKeyInfoNode kn = new TElXMLKeyInfoNode(true);
					kn.LoadFromXML(n);
					FItems.Add(kn);
				}
			}
		}

		// Whether an X509Data entry holds Certificate.
		public bool IsCertificatePresent(SBX509.TElX509Certificate Certificate)
		{
			for (int i = 0; i < FItems.Count; i++)
			{
				TElXMLKeyInfoX509Data x = FItems[i] as TElXMLKeyInfoX509Data;
				if (x != null && x.Certificate != null && x.Certificate.Equals(Certificate))
					return true;
			}
			return false;
		}

		// Adds the certificates of the X509Data entries to Storage.
		public void ExtractAllCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			for (int i = 0; i < FItems.Count; i++)
			{
				TElXMLKeyInfoX509Data x = FItems[i] as TElXMLKeyInfoX509Data;
				if (x != null && x.Certificate != null)
					Storage.Add(x.Certificate, true);
			}
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
	}
}

namespace SBXMLSig
{
	public class TElXMLSignatureMethodType
	{
		public string Algorithm = "";
		public int HMACOutputLength;
		public TElXMLAlgorithmParameters Parameters;
	}

	public class TElXMLSignatureValue
	{
		protected internal byte[] FValue;
		protected internal TElXMLDOMElement FXMLElement;
		public string ID = "";

		public TElXMLDOMElement XMLElement { get { return FXMLElement; } }

		// The SignatureValue element (Id, base64 value).
		public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "SignatureValue");
			if (ID.Length > 0)
				Result["Id"] = ID;
			Result.AppendChild(Document.CreateTextNode(SBXMLUtils.__Global.ConvertToBase64String(FValue)));
			FXMLElement = Result;
			return Result;
		}

		public byte[] Value
		{
			get { return FValue; }
			set { FValue = value; }
		}
	}

	public class TElXMLSignedInfo : SBBaseClasses.TSBDisposableBase
	{
		public string CanonicalizationMethod = "";
		public string InclusiveNamespacesPrefixList = "";
		public TElXMLSignatureMethodType SignatureMethod = new TElXMLSignatureMethodType();
		public TElXMLReferenceList References = new TElXMLReferenceList();
		public string ID = "";
		public string ExclusiveCanonicalizationPrefix = "";
		// The reference to the XAdES SignedProperties (held for the XAdES signer, which is not built) and its index.
		protected internal TElXMLReference FSigPropRef;
		protected internal int FSigPropRefIndex;
		protected internal TElXMLDOMElement FXMLElement;

		public TElXMLReference SigPropRef { get { return FSigPropRef; } }
		public TElXMLDOMElement XMLElement { get { return FXMLElement; } }

		// The SignedInfo element: canonicalization and signature methods, then the references with the SignedProperties
		// reference at its index (at the end when the index is outside the list).
		public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			const string ds = "http://www.w3.org/2000/09/xmldsig#";
			TElXMLDOMElement Result = Document.CreateElementNS(ds, "SignedInfo");
			FXMLElement = Result;
			if (ID.Length > 0)
				Result["Id"] = ID;
			TElXMLDOMElement e = Document.CreateElementNS(ds, "CanonicalizationMethod");
			e["Algorithm"] = CanonicalizationMethod;
			if (InclusiveNamespacesPrefixList.Length > 0)
			{
				TElXMLDOMElement incl = Document.CreateElementNS("http://www.w3.org/2001/10/xml-exc-c14n#", "InclusiveNamespaces");
				incl["PrefixList"] = InclusiveNamespacesPrefixList;
				e.AppendChild(incl);
			}
			TElXMLCustomFormatter.AppendElement(Formatter, Result, e);
			e = Document.CreateElementNS(ds, "SignatureMethod");
			e["Algorithm"] = SignatureMethod.Algorithm;
			if (SignatureMethod.HMACOutputLength > 0)
				TElXMLCustomFormatter.AppendElementWithText(Formatter, e, Document.CreateElementNS(ds, "HMACOutputLength"), SBStrUtils.__Global.IntToStr(SignatureMethod.HMACOutputLength), 0);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, e);
			int n = References != null ? References.Count : 0;
			for (int i = 0; i < n; i++)
			{
				if (FSigPropRef != null && FSigPropRefIndex == i)
					TElXMLCustomFormatter.AppendElement(Formatter, Result, FSigPropRef, Document);
				TElXMLCustomFormatter.AppendElement(Formatter, Result, References[i], Document);
			}
			if (FSigPropRef != null && (FSigPropRefIndex < 0 || FSigPropRefIndex >= n))
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FSigPropRef, Document);
			return Result;
		}

		public void LoadFromXML(TElXMLDOMElement Element)
		{
			FXMLElement = Element;
			ID = Element["Id"];
			TElXMLDOMElement e = SBXMLSec.__Global.FindChildElementSig(Element, "CanonicalizationMethod");
			if (e == null)
				throw new EElXMLError(725010, "XML element '{0}' not found.", "SignedInfo\\CanonicalizationMethod");
			CanonicalizationMethod = e["Algorithm"];
			TElXMLDOMElement incl = SBXMLUtils.__Global.FindChildElement(e, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
			InclusiveNamespacesPrefixList = incl != null ? incl["PrefixList"] : "";
			e = SBXMLSec.__Global.FindChildElementSig(Element, "SignatureMethod");
			if (e == null)
				throw new EElXMLError(725010, "XML element '{0}' not found.", "SignedInfo\\SignatureMethod");
			SignatureMethod.Algorithm = e["Algorithm"];
			TElXMLDOMElement len = SBXMLSec.__Global.FindChildElementSig(e, "HMACOutputLength");
			if (len != null)
				SignatureMethod.HMACOutputLength = SBStrUtils.__Global.StrToInt(SBXMLUtils.__Global.GetTextFromXMLElement(len).Trim());
			References.Clear();
			for (TElXMLDOMNode n = Element.FirstChild; n != null; n = n.NextSibling)
				if (n.NodeType == 1 && n.LocalName == "Reference")
				{
					TElXMLReference r = new TElXMLReference();
					r.LoadFromXML((TElXMLDOMElement)n);
					References.Add(r);
				}
		}
	}

	public class TElXMLObject : SBBaseClasses.TSBDisposableBase
	{
		// The object's content nodes.
		public SBLists.ArrayList DataList = new SBLists.ArrayList();
		public string ID = "";
		public string MimeType = "";
		public string Encoding = "";
		protected internal TElXMLDOMElement FXMLElement;

		public TElXMLDOMElement XMLElement { get { return FXMLElement; } }

		public void LoadFromXML(TElXMLDOMElement Element)
		{
			FXMLElement = Element;
			ID = Element["Id"];
			MimeType = Element["MimeType"];
			Encoding = Element["Encoding"];
			DataList.Clear();
			for (TElXMLDOMNode n = Element.FirstChild; n != null; n = n.NextSibling)
			{
				// Manifest and SignatureProperties are kept in their object form (the form the signature objects
				// settings and the office signature handler look for); other nodes as they are.
				if (n.NodeType == 1 && n.LocalName == "Manifest" && n.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
				{
					TElXMLManifest m = new TElXMLManifest();
					m.LoadFromXML((TElXMLDOMElement)n);
					DataList.Add(m);
				}
				else if (n.NodeType == 1 && n.LocalName == "SignatureProperties" && n.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
				{
					TElXMLSignatureProperties p = new TElXMLSignatureProperties();
					p.LoadFromXML((TElXMLDOMElement)n);
					DataList.Add(p);
				}
				else
					DataList.Add(n);
			}
		}
	}

	public class TElXMLSignature : SBXMLCore.TElXMLCustomElement
	{
		public TElXMLSignedInfo SignedInfo = new TElXMLSignedInfo();
		public TElXMLSignatureValue SignatureValue = new TElXMLSignatureValue();
		public TElXMLKeyInfo KeyInfo = new TElXMLKeyInfo();
		public TElXMLObjectList Objects = new TElXMLObjectList();
		// Which signature syntax the element follows; 0: XML-DSig.
		public short SignatureCompliance;
		public string ID = "";
		public string SignaturePrefix = "ds";
		public string QualifyingPropertiesObjectID = "";
		// The XAdES qualifying properties (held: the XAdES units are declarations, nothing loads or writes them).
		protected internal SBXMLAdES.TElXMLQualifyingProperties FQualifyingProperties;
		public SBXMLAdES.TElXMLQualifyingPropertiesReferenceList QualifyingPropertiesReferences = new SBXMLAdES.TElXMLQualifyingPropertiesReferenceList();

		public SBXMLAdES.TElXMLQualifyingProperties QualifyingProperties
		{
			get { return FQualifyingProperties; }
			set { FQualifyingProperties = value; }
		}

		// The reference to the XAdES SignedProperties ("#Id", type SignedProperties), made when there are signed properties;
		// the properties get an Id when they have none.
		public void SetSignaturePropertiesReference()
		{
			if (FQualifyingProperties == null || FQualifyingProperties.SignedProperties.IsEmpty())
			{
				SignedInfo.FSigPropRef = null;
				return;
			}
			if (string.IsNullOrEmpty(FQualifyingProperties.SignedProperties.ID))
				FQualifyingProperties.SignedProperties.ID = "SignedProperties-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
			if (SignedInfo.FSigPropRef == null)
				SignedInfo.FSigPropRef = new TElXMLReference();
			SignedInfo.FSigPropRef.URI = "#" + FQualifyingProperties.SignedProperties.ID;
			SignedInfo.FSigPropRef.RefType = "http://uri.etsi.org/01903#SignedProperties";
		}

		// The Signature element: SignedInfo, SignatureValue, KeyInfo, the objects and, in an Object of its own, the XAdES
		// qualifying properties (the SignedProperties reference then points at the written SignedProperties).
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			const string ds = "http://www.w3.org/2000/09/xmldsig#";
			TElXMLDOMElement Result = Document.CreateElementNS(ds, "Signature");
			FXMLElement = Result;
			if (ID.Length > 0)
				Result["Id"] = ID;
			TElXMLCustomFormatter.AppendElement(Formatter, Result, SignedInfo.SaveToXML(Document, Formatter));
			TElXMLCustomFormatter.AppendElement(Formatter, Result, SignatureValue.SaveToXML(Document, Formatter));
			if (!KeyInfo.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Formatter, Result, KeyInfo, Document);
			for (int i = 0; i < Objects.Count; i++)
			{
				TElXMLObject o = Objects[i];
				TElXMLDOMElement oe = Document.CreateElementNS(ds, "Object");
				if (!string.IsNullOrEmpty(o.ID))
					oe["Id"] = o.ID;
				if (!string.IsNullOrEmpty(o.MimeType))
					oe["MimeType"] = o.MimeType;
				if (!string.IsNullOrEmpty(o.Encoding))
					oe["Encoding"] = o.Encoding;
				for (int j = 0; j < o.DataList.Count; j++)
					if (o.DataList[j] is TElXMLManifest)
						oe.AppendChild(((TElXMLManifest)o.DataList[j]).SaveToXML(Document));
					else if (o.DataList[j] is TElXMLSignatureProperties)
						oe.AppendChild(((TElXMLSignatureProperties)o.DataList[j]).SaveToXML(Document));
					else
						oe.AppendChild((TElXMLDOMNode)o.DataList[j]);
				o.FXMLElement = oe;
				TElXMLCustomFormatter.AppendElement(Formatter, Result, oe);
			}
			if (FQualifyingProperties != null && !FQualifyingProperties.IsEmpty())
			{
				TElXMLDOMElement oe = Document.CreateElementNS(ds, "Object");
				if (!string.IsNullOrEmpty(QualifyingPropertiesObjectID))
					oe["Id"] = QualifyingPropertiesObjectID;
				TElXMLCustomFormatter.AppendElement(Formatter, oe, FQualifyingProperties, Document);
				TElXMLCustomFormatter.AppendElement(Formatter, Result, oe);
				if (SignedInfo.FSigPropRef != null)
					SignedInfo.FSigPropRef.URINode = FQualifyingProperties.SignedProperties.XMLElement;
			}
			return Result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			FXMLElement = Element;
			ID = Element["Id"];
			TElXMLDOMElement e = SBXMLSec.__Global.FindChildElementSig(Element, "SignedInfo");
			if (e == null)
				throw new EElXMLError(725010, "XML element '{0}' not found.", "Signature\\SignedInfo");
			SignedInfo.LoadFromXML(e);
			e = SBXMLSec.__Global.FindChildElementSig(Element, "SignatureValue");
			if (e == null)
				throw new EElXMLError(725010, "XML element '{0}' not found.", "Signature\\SignatureValue");
			SignatureValue.FValue = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetTextFromXMLElement(e));
			SignatureValue.FXMLElement = e;
			SignatureValue.ID = e["Id"];
			e = SBXMLSec.__Global.FindChildElementSig(Element, "KeyInfo");
			if (e != null)
				KeyInfo.LoadFromXML(e);
			Objects.Clear();
			for (TElXMLDOMNode n = Element.FirstChild; n != null; n = n.NextSibling)
				if (n.NodeType == 1 && n.LocalName == "Object")
				{
					TElXMLObject o = new TElXMLObject();
					o.LoadFromXML((TElXMLDOMElement)n);
					Objects.Add(o);
					// XAdES: the qualifying properties an Object holds (version from the namespace: 1.1.1, 1.2.2, else 1.3.2).
					for (TElXMLDOMNode q = n.FirstChild; q != null && FQualifyingProperties == null; q = q.NextSibling)
						if (q.NodeType == 1 && q.LocalName == "QualifyingProperties" && q.NamespaceURI.StartsWith("http://uri.etsi.org/01903/v"))
						{
							short v = (short)(q.NamespaceURI == SBXMLAdES.__Global.XAdES111NamespaceURI ? 1 : q.NamespaceURI == SBXMLAdES.__Global.XAdES122NamespaceURI ? 2 : 3);
							FQualifyingProperties = new SBXMLAdES.TElXMLQualifyingProperties(v);
							FQualifyingProperties.LoadFromXML((TElXMLDOMElement)q);
							QualifyingPropertiesObjectID = o.ID;
						}
				}
		}

		public override void Destroy()
		{
			SignedInfo.References.Free();
			KeyInfo.Free();
			Objects.Free();
			base.Destroy();
		}
	}

	public class TElXMLSigProcessor : SBXMLSec.TElXMLProcessor
	{
		protected internal TElXMLReferenceList FReferences;
		protected internal bool FOwnReferences;
		protected internal string FKeyName = "";
		protected internal byte[] FSignedInfo;
		protected internal TElXMLSignature FSignature;
		protected internal short FSignatureMethodType;
		protected internal short FSignatureMethod;
		protected internal short FMACMethod;
		protected internal short FCanonicalizationMethod = 1;
		protected internal short FSignatureCompliance;
		protected internal string FInclNSPrefixList = "";
		protected internal TElXMLAlgorithmParameters FSignatureMethodParameters;
		protected internal bool FOwnSignatureMethodParameters;
		protected internal TElXMLKeyInfoData FKeyData;
		protected internal TElXMLKeyInfoData FSignerKeyData;
		protected internal TElPublicKeyMaterial FKeyMaterial;
		protected internal SBX509.TElX509Certificate FSignerCertificate;
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal TSBXMLResolveReferenceEvent FOnResolveReference;

		public TElXMLSigProcessor(SBBaseClasses.Component AOwner) : base(AOwner)
		{
		}

		public string InternalObjectID { get { return ""; } }

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}

		public TElXMLKeyInfoData KeyData
		{
			get { return FKeyData; }
			set { FKeyData = value; }
		}

		public TElXMLSignature Signature
		{
			get
			{
				if (FSignature == null)
					FSignature = new TElXMLSignature();
				return FSignature;
			}
		}

		public event TSBXMLResolveReferenceEvent OnResolveReference
		{
			add { FOnResolveReference = (TSBXMLResolveReferenceEvent)Delegate.Combine(FOnResolveReference, value); }
			remove { FOnResolveReference = (TSBXMLResolveReferenceEvent)Delegate.Remove(FOnResolveReference, value); }
		}

		protected internal void ClearSignatureMethodParameters()
		{
			if (FOwnSignatureMethodParameters && FSignatureMethodParameters != null)
				FSignatureMethodParameters.Free();
			FSignatureMethodParameters = null;
			FOwnSignatureMethodParameters = false;
		}

		// The key material of the current key data: the certificate's key for X.509 data, the key value's for RSA.
		protected internal void UpdateKeyMaterial(bool ForSigning, object Reserved)
		{
			FKeyMaterial = null;
			FSignerKeyData = FKeyData;
			if (FKeyData is TElXMLKeyInfoX509Data)
			{
				FSignerCertificate = ((TElXMLKeyInfoX509Data)FKeyData).Certificate;
				// Key data holding a certificate storage (the engines' form): its first certificate with a private key, else its first.
				SBCustomCertStorage.TElCustomCertStorage st = ((TElXMLKeyInfoX509Data)FKeyData).CertStorage;
				for (int i = 0; FSignerCertificate == null && st != null && i < st.Count; i++)
					if (st[i].PrivateKeyExists || i == st.Count - 1)
						FSignerCertificate = st[i].PrivateKeyExists ? st[i] : st[0];
				if (FSignerCertificate != null)
					FKeyMaterial = FSignerCertificate.KeyMaterial;
			}
			else if (FKeyData is TElXMLKeyInfoRSAData)
				FKeyMaterial = ((TElXMLKeyInfoRSAData)FKeyData).RSAKeyMaterial;
		}

		// The HMAC of Buf under Key with the MAC method's hash (HMAC-SHA1/224/256/384/512).
		protected internal byte[] CalculateHMAC(byte[] Buf, SBHashFunction.TElHMACKeyMaterial KeyMaterial, short MACMethod)
		{
			int alg;
			switch (MACMethod)
			{
				case 1: alg = SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA1; break;
				case 2: alg = SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA224; break;
				case 3: alg = SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA256; break;
				case 4: alg = SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA384; break;
				case 5: alg = SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA512; break;
				default: throw new EElXMLSecurityError(725778, "HMAC method not supported");
			}
			SBHashFunction.TElHashFunction f = new SBHashFunction.TElHashFunction(alg, KeyMaterial);
			try
			{
				f.Update(Buf, 0, Buf == null ? 0 : Buf.Length);
				return f.Finish();
			}
			finally
			{
				f.Free();
			}
		}

		protected internal TSBPublicKeyVerificationResult VerifyDsaSignature(byte[] Buf, byte[] Sig, TElDSAKeyMaterial KeyMaterial, short AMethod)
		{
			throw new EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
		}

		protected internal TSBPublicKeyVerificationResult VerifyEcdsaSignature(byte[] Buf, byte[] Sig, TElECKeyMaterial KeyMaterial, short AMethod)
		{
			throw new EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
		}

		protected internal byte[] ComputeDsaSignatureValue(byte[] Buf, TElDSAKeyMaterial KeyMaterial, short AMethod)
		{
			throw new EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
		}

		protected internal byte[] ComputeEcdsaSignatureValue(byte[] Buf, TElECKeyMaterial KeyMaterial, short AMethod)
		{
			throw new EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
		}

		// The hook references call for data they cannot resolve themselves; no external source: not handled.
		protected internal void HandleReferenceProcessData(object Sender, SBHashFunction.TElHashFunction HashFunc, short CanonicalizationMethod, ref bool Handled)
		{
		}

		public override void Destroy()
		{
			ClearSignatureMethodParameters();
			if (FSignature != null)
				FSignature.Free();
			base.Destroy();
		}
	}
}
