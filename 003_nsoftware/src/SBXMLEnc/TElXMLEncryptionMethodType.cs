/*
 * Holds the contents of an XML encryption EncryptionMethod element: an algorithm name, an optional
 * key size, OAEP parameters and a digest algorithm. LoadFromXML clears the object, then fills it
 * from an element's attribute and children. SaveToXML builds a new element from the current values
 * and omits each empty one. Both record the element they last used in FXMLElement.
 */
using System;
using SBUtils;
namespace SBXMLEnc
{
	using TBytes = System.Byte[];
	using TSBBoolean = System.Boolean;
	using TSBInteger = System.Int32;
	
	using SBXMLCore;
	
	public class TElXMLEncryptionMethodType : SBXMLCore.TElXMLCustomElement
	{
		protected internal string FAlgorithm;
		protected internal int FKeySize;
		/// <summary>
		/// Raw bytes, which appear as base64 only in XML. The setter stores a copy, but the getter
		/// returns the stored array itself.
		/// </summary>
		protected internal TBytes FOAEPparams;
		protected internal string FDigestMethod;
		
		/// <summary>
		/// Cloning keeps later changes to the caller's array from altering the stored parameters.
		/// </summary>
		protected internal void SetOAEPparams(TBytes Value)
		{
			FOAEPparams = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		public TElXMLEncryptionMethodType() : base()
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
		/// True only when all four parts are unset. A zero or negative key size counts as unset,
		/// matching SaveToXML, which writes KeySize only when it is positive.
		/// </summary>
		public bool IsEmpty()
		{
			bool result;
			result = (((FAlgorithm == null || FAlgorithm.Length == 0) && FKeySize <= 0) && (FOAEPparams == null || ((System.Array)FOAEPparams).Length == 0)) && (FDigestMethod == null || FDigestMethod.Length == 0);
			return result;
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMElement child;
			
			// Clearing first means absent children stay at their defaults, and a rejected element
			// leaves the object empty rather than holding old values.
			Clear();
			if (Element == null)
			{
				throw new SBXMLDefs.EElXMLEncryptedDataStructureError(725003, "No XML element available.");
			}
			// The element is accepted when the local name matches and either the namespace is the
			// XML encryption one or the prefix is xenc.
			if (Element.LocalName != "EncryptionMethod" || (Element.NamespaceURI != "http://www.w3.org/2001/04/xmlenc#" && Element.Prefix != "xenc"))
			{
				throw new SBXMLDefs.EElXMLEncryptedDataStructureError(725009, "Invalid XML element.");
			}
			FXMLElement = Element;
			FAlgorithm = Element["Algorithm"];
			child = SBXMLSec.__Global.FindChildElementEnc(Element, "KeySize");
			if (child != null)
			{
				// Surrounding whitespace is trimmed before parsing, so text such as " 256 " gives
				// 256.
				FKeySize = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(child)));
			}
			child = SBXMLSec.__Global.FindChildElementEnc(Element, "OAEPparams");
			if (child != null)
			{
				FOAEPparams = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(child));
			}
			// DigestMethod is searched for with the signature-namespace helper, and only its
			// Algorithm attribute is kept.
			child = SBXMLSec.__Global.FindChildElementSig(Element, "DigestMethod");
			if (child != null)
			{
				FDigestMethod = child["Algorithm"];
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result;
			SBXMLCore.TElXMLDOMElement el;
			SBXMLCore.TElXMLDOMElement child;
			string S = null;
			
			if (Document == null)
			{
				throw new SBXMLDefs.EElXMLEncryptionError(725002, "No XML document available.");
			}
			// Children are appended in a fixed order: KeySize, then OAEPparams, then DigestMethod,
			// each only when set. For example, KeySize 128 with nothing else gives an
			// EncryptionMethod whose only child is a KeySize with text 128.
			el = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "EncryptionMethod");
			FXMLElement = el;
			if (FAlgorithm != null && FAlgorithm.Length > 0)
			{
				el["Algorithm"] = FAlgorithm;
			}
			try
			{
				{
					if (FKeySize > 0)
					{
						child = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "KeySize");
						S = SBStrUtils.__Global.IntToStr(FKeySize);
						SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, el, child, S, 0);
					}
					if (FOAEPparams != null && ((System.Array)FOAEPparams).Length > 0)
					{
						child = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "OAEPparams");
						S = SBXMLUtils.__Global.ConvertToBase64String(FOAEPparams);
						SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, el, child, S, 1);
					}
					if (FDigestMethod != null && FDigestMethod.Length > 0)
					{
						// DigestMethod belongs to the XML signature namespace, not the encryption
						// one.
						child = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
						child["Algorithm"] = FDigestMethod;
						SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, el, child);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref S);
			}
			result = el;
			return result;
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
		
		public TBytes OAEPparams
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
