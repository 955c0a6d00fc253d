/*
 * Holds an EncryptionMethod description (an algorithm URI, a key size, OAEP parameters and a
 * digest algorithm) and converts it to and from a DOM element. LoadFromXML clears all four fields,
 * then fills each one only from the attribute or child element present in the source. SaveToXML
 * builds an EncryptionMethod element in the SAML metadata namespace and adds XML Encryption and
 * XML Signature children only for fields that hold a value. So an empty string, a zero or negative
 * key size, or an empty byte array all mean "absent", and IsEmpty tests exactly those conditions.
 */
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLMetadata
{
	public class TElSAMLEncryptionMethodType : TElSAMLElement
	{
		protected internal string FAlgorithm;
		/// <summary>
		/// Zero or negative means no KeySize child: SaveToXML writes the child only when this is
		/// above zero, and LoadFromXML leaves it at zero when the child is missing.
		/// </summary>
		protected internal int FKeySize;
		/// <summary>
		/// Kept as raw bytes; base64 appears only at the XML boundary, decoded in LoadFromXML and
		/// encoded in SaveToXML.
		/// </summary>
		protected internal byte[] FOAEPparams;
		protected internal string FDigestMethod;
		/// <summary>
		/// Unlike the other setters, passes the value through CloneArray instead of storing the
		/// caller's reference directly.
		/// </summary>
		protected internal void SetOAEPparams(byte[] Value)
		{
			FOAEPparams = SBBufferUtils.__Global.CloneArray(Value);
		}

		public TElSAMLEncryptionMethodType() : base()
		{
			FAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FDigestMethod = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FOAEPparams, 0);
			FKeySize = 0;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FOAEPparams);
			SBUtils.__Global.ReleaseString(ref FAlgorithm);
			SBUtils.__Global.ReleaseString(ref FDigestMethod);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FKeySize = 0;
			SBUtils.__Global.SetLength(ref FOAEPparams, 0);
			FDigestMethod = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// True only when every field is at its cleared state; null strings and arrays count as
		/// empty through the ?. and ?? 0 checks, and a negative key size counts as unset.
		/// </summary>
		public bool IsEmpty()
		{
			bool Result;
			Result = ((FAlgorithm?.Length ?? 0) == 0 && FKeySize <= 0 && (FOAEPparams?.Length ?? 0) == 0 && (FDigestMethod?.Length ?? 0) == 0);
			return Result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEncryptionMethodType", "LoadFromXML", "Element: " + Element.InnerXML);
			TElXMLDOMElement I;
			// Clear runs before the null and name checks, so a call that throws still leaves the
			// object emptied.
			Clear();
			if (Element == null)
				throw new SBXMLDefs.EElXMLEncryptedDataStructureError(725003, "No XML element available.");
			// Only the local name is compared; the element's namespace is not tested.
			if (Element.LocalName != "EncryptionMethod")
				throw new SBXMLDefs.EElXMLEncryptedDataStructureError(725009, "Invalid XML element.");
			FXMLElement = Element;
			FAlgorithm = Element["Algorithm"];
			I = SBXMLSec.__Global.FindChildElementEnc(Element, "KeySize");
			if (I != null)
			{
				// The text is trimmed before StrToInt, so whitespace around the number inside
				// KeySize is accepted.
				FKeySize = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(I)));
			}
			I = SBXMLSec.__Global.FindChildElementEnc(Element, "OAEPparams");
			if (I != null)
			{
				FOAEPparams = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(I));
			}
			// DigestMethod is found with the signature-namespace finder, while the other children
			// use the encryption one, and only its Algorithm attribute is kept.
			I = SBXMLSec.__Global.FindChildElementSig(Element, "DigestMethod");
			if (I != null)
			{
				FDigestMethod = I["Algorithm"];
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			TElXMLDOMElement I;
			string TempStr = null;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEncryptionMethodType", "SaveToXML", "Document: " + Document.InnerXML);
			if (Document == null)
				throw new SBXMLDefs.EElXMLEncryptionError(725002, "No XML document available.");
			// The element itself goes in the SAML metadata namespace; its children below are
			// created in the XML Encryption and XML Signature namespaces.
			Result = Document.CreateElementNS("urn:oasis:names:tc:SAML:2.0:metadata", "EncryptionMethod");
			FXMLElement = Result;
			if (FAlgorithm?.Length > 0)
			{
				Result["Algorithm"] = FAlgorithm;
			}

			// Children are appended in a fixed order: KeySize, OAEPparams, then DigestMethod.
			try
			{
				if (KeySize > 0)
				{
					I = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "KeySize");
					TempStr = SBStrUtils.__Global.IntToStr(FKeySize);
					SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, I, TempStr, 0);
				}

				if (FOAEPparams?.Length > 0)
				{
					I = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "OAEPparams");
					TempStr = SBXMLUtils.__Global.ConvertToBase64String(FOAEPparams);
					SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, I, TempStr, 1);
				}

				if (FDigestMethod?.Length > 0)
				{
					I = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
					I["Algorithm"] = FDigestMethod;
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, I);
				}
			}
			finally
			{
				// Runs even if appending a child throws, so the temporary string is always
				// released.
				SBUtils.__Global.ReleaseString(ref TempStr);
			}

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEncryptionMethodType", "SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		}

		public string Algorithm
		{
			get
			{
				return FAlgorithm;
			}
			set
			{
				FAlgorithm = value;
			}
		}

		public int KeySize
		{
			get
			{
				return FKeySize;
			}
			set
			{
				FKeySize = value;
			}
		}

		public byte[] OAEPparams
		{
			get
			{
				return FOAEPparams;
			}
			set
			{
				SetOAEPparams(value);
			}
		}

		public string DigestMethod
		{
			get
			{
				return FDigestMethod;
			}
			set
			{
				FDigestMethod = value;
			}
		}

	}

}
