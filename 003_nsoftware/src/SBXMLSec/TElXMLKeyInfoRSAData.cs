/*
 * Maps an RSA public key to and from the XML-DSig KeyValue/RSAKeyValue element. LoadFromXML checks
 * the element, decodes the base64 Modulus and Exponent into byte arrays, encodes them as a public
 * key with the RSA encryption OID and loads that into the owned key material. SaveToXML writes
 * from the stored byte arrays only, so after the key material changes, Update must copy the
 * modulus and exponent back before saving. A nested MetaClass singleton lets code holding only a
 * class reference create instances through either constructor.
 */
using System;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;
using SBConstants;

using SBPublicKeyCrypto;
using SBRSA;
using SBCryptoProv;

namespace SBXMLSec
{
	public class TElXMLKeyInfoRSAData : TElXMLKeyInfoAsymmetricData
	{
		/// <summary>
		/// Created in each constructor and freed in Destroy; LoadFromXML fills it and Update reads
		/// from it.
		/// </summary>
		protected internal SBPublicKeyCrypto.TElRSAKeyMaterial FRSAKeyMaterial;
		
		/// <summary>
		/// Raw bytes decoded from the Exponent element or copied by Update; empty until one of
		/// those runs.
		/// </summary>
		protected internal byte[] FExponent;
		
		protected internal byte[] FModulus;
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMNode Element)
		{
			SBXMLCore.TElXMLDOMElement mainChild = default;
			SBXMLCore.TElXMLDOMNode child = default;
			byte[] publicKey = null;
			// Both arrays are emptied before any check, so an earlier key's values do not survive
			// a failed load, though values parsed before a later failure do.
			SBUtils.__Global.SetLength(ref FModulus, 0);
			SBUtils.__Global.SetLength(ref FExponent, 0);
			if (Element == null)
			{
				throw new SBXMLDefs.EElXMLError(725003, "No XML element available.");
			}
			if (!(Element is SBXMLCore.TElXMLDOMElement) || Element.LocalName != "KeyValue")
			{
				throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "KeyValue");
			}
			// Rejects only when neither the XML-DSig namespace nor the ds prefix matches, so
			// either one alone is accepted.
			if ((Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#") && Element.Prefix != "ds")
			{
				throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "KeyValue");
			}
			mainChild = __Global.FindChildElementSig(Element as SBXMLCore.TElXMLDOMElement, "RSAKeyValue");
			if (mainChild == null)
			{
				throw new SBXMLDefs.EElXMLError(725010, "XML element '{0}' not found.", "RSAKeyValue");
			}
			try
			{
				// Children must be ds Modulus or Exponent elements (DOM node type 1), text (3) or
				// comments (8); anything else throws. A repeated Modulus or Exponent overwrites
				// the earlier value.
				for (child = mainChild.FirstChild; child != null; child = child.NextSibling)
				{
					if (child.NodeType == 1)
					{
						if (((child.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#") || child.Prefix == "ds"))
						{
							if (child.LocalName == "Modulus")
							{
								FModulus = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(child as SBXMLCore.TElXMLDOMElement));
							}
							else
							{
								if (child.LocalName == "Exponent")
								{
									FExponent = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(child as SBXMLCore.TElXMLDOMElement));
								}
								else
								{
									throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element.");
								}
							}
						}
						else
						{
							throw new SBXMLDefs.EElXMLError(725008, "Invalid XML node.");
						}
					}
					else
					{
						if (child.NodeType != 3 && child.NodeType != 8)
						{
							throw new SBXMLDefs.EElXMLError(725008, "Invalid XML node.");
						}
					}
				}
				// Both values must decode to at least one byte, which also rejects a missing
				// Modulus or Exponent.
				if ((FModulus != null ? FModulus.Length : 0) <= 0 || (FExponent != null ? FExponent.Length : 0) <= 0)
				{
					throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element.");
				}
				// The first call, with a null buffer and length 0, only obtains the needed size in
				// publicKeyLen and its result is ignored; the second writes into the sized buffer,
				// and its failure raises 725761.
				System.Int32 publicKeyLen = 0;
				SBRSA.__Global.EncodePublicKey(FModulus, FExponent, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref publicKey, ref publicKeyLen, false);
				SBUtils.__Global.SetLength(ref publicKey, publicKeyLen);
				if (!SBRSA.__Global.EncodePublicKey(FModulus, FExponent, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref publicKey, ref publicKeyLen, false))
				{
					throw new SBPublicKeyCrypto.EElPublicKeyCryptoError(725761, "Invalid public key");
				}
				// PEM encoding is turned off before LoadPublic reads the encoded bytes.
				FRSAKeyMaterial.PEMEncode = false;
				FRSAKeyMaterial.LoadPublic(publicKey, 0, publicKeyLen);
			}
			finally
			{
				// The temporary encoding is released on success and on failure.
				SBUtils.__Global.ReleaseArray(ref publicKey);
			}
		}
		
		/// <summary>
		/// Serialises FModulus and FExponent, not the key material; both pass through
		/// ToCryptoBinary before base64, and Modulus precedes Exponent as XML-DSig defines.
		/// </summary>
		public override SBXMLCore.TElXMLDOMNode SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter = null)
		{
			SBXMLCore.TElXMLDOMNode result = default;
			SBXMLCore.TElXMLDOMElement rsaElement = default;
			SBXMLCore.TElXMLDOMElement el = default;
			string modulusBase64 = default;
			string exponentBase64 = default;
			if (Document == null)
			{
				throw new SBXMLDefs.EElXMLError(725002, "No XML document available.");
			}
			try
			{
				modulusBase64 = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FModulus));
				exponentBase64 = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FExponent));
				result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyValue");
				rsaElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "RSAKeyValue");
				// Push and Pop bracket the children written through the formatter; RSAKeyValue is
				// attached to KeyValue only after Pop.
				SBXMLCore.TElXMLCustomFormatter.Push(Formatter, result as SBXMLCore.TElXMLDOMElement);
				el = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Modulus");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, rsaElement, el, modulusBase64, 1);
				el = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Exponent");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, rsaElement, el, exponentBase64, 1);
				SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result as SBXMLCore.TElXMLDOMElement, rsaElement);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref modulusBase64);
				SBUtils.__Global.ReleaseString(ref exponentBase64);
			}
			return result;
		}
		
		public TElXMLKeyInfoRSAData(bool OwnResources) : base(OwnResources)
		{
			FRSAKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
			SBUtils.__Global.SetLength(ref FModulus, 0);
			SBUtils.__Global.SetLength(ref FExponent, 0);
		}
		
		/// <summary>
		/// Manager and Prov go to both the base class and the key material, so both use the same
		/// provider.
		/// </summary>
		public TElXMLKeyInfoRSAData(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(AOwnResources, Manager, Prov)
		{
			FRSAKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(Manager, Prov);
			SBUtils.__Global.SetLength(ref FModulus, 0);
			SBUtils.__Global.SetLength(ref FExponent, 0);
		}
		
		/// <summary>
		/// Frees the key material and both arrays before the base class tears down.
		/// </summary>
		public override void Destroy()
		{
			object freed = FRSAKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref freed);
			FRSAKeyMaterial = freed as SBPublicKeyCrypto.TElRSAKeyMaterial;
			SBUtils.__Global.ReleaseArray(ref FModulus);
			SBUtils.__Global.ReleaseArray(ref FExponent);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies modulus and exponent out of the key material so SaveToXML and the properties
		/// reflect it; if reading either throws, both arrays are emptied and the exception
		/// rethrown, so they are never left half updated.
		/// </summary>
		public void Update()
		{
			try
			{
				FModulus = SBBufferUtils.__Global.CloneArray(FRSAKeyMaterial.PublicModulus);
				FExponent = SBBufferUtils.__Global.CloneArray(FRSAKeyMaterial.PublicExponent);
			}
			catch (System.Exception)
			{
				SBUtils.__Global.SetLength(ref FModulus, 0);
				SBUtils.__Global.SetLength(ref FExponent, 0);
				throw;
			}
		}
		
		public SBPublicKeyCrypto.TElRSAKeyMaterial RSAKeyMaterial
		{
			get
			{
				return FRSAKeyMaterial;
			}
		}
		
		/// <summary>
		/// Returns the stored array itself, not a copy.
		/// </summary>
		public byte[] Exponent
		{
			get
			{
				return FExponent;
			}
		}
		
		public byte[] Modulus
		{
			get
			{
				return FModulus;
			}
		}
		
		public class MetaClass : TElXMLKeyInfoAsymmetricData.MetaClass
		{
			public static readonly TElXMLKeyInfoRSAData.MetaClass Instance;
			
			protected internal MetaClass() : base ()
			{
				
			}
			
			/// <summary>
			/// Instance is created once here; GetMetaClass returns it.
			/// </summary>
			static MetaClass()
			{
				Instance = new TElXMLKeyInfoRSAData.MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElXMLKeyInfoRSAData);
			}
			
			public override object @new(bool OwnResources)
			{
				return new TElXMLKeyInfoRSAData(OwnResources);
			}
			
			public override object @new(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoRSAData(AOwnResources, Manager, Prov);
			}
		}
		
		public override TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return TElXMLKeyInfoRSAData.MetaClass.Instance;
		}
	}
}
