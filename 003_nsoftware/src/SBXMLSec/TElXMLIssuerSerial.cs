/*
 * Models an element that names a certificate by its issuer's distinguished name and its binary
 * serial number, and converts it to and from XML DOM elements. The element name, namespace and
 * prefix are set at construction and are used both to check incoming elements and to name the
 * element that is created. LoadFromXML clears the state, checks the element, then fills the serial
 * number and issuer name from child elements. SaveToXML writes the issuer name first and then the
 * serial number, in the form chosen by HexSerialNumber.
 */
using SBUtils;
using SBXMLCore;
using SBASN1Tree;
using SBRDN;
using SBX509;

namespace SBXMLSec
{
	public class TElXMLIssuerSerial : TElXMLCustomElement
	{
		protected internal string FName;
		protected internal string FNamespaceURI;
		protected internal string FPrefix;

		/// <summary>
		/// Created in both constructors and freed in Destroy; IssuerRDN exposes it with no setter,
		/// so callers fill it in place, for example with Assign.
		/// </summary>
		protected internal TElRelativeDistinguishedName FIssuerRDN;
		protected internal byte[] FSerialNumber;
		protected internal bool FHexSerialNumber;

		public TElXMLIssuerSerial()
			: base()
		{
			FIssuerRDN = new TElRelativeDistinguishedName();
			FName = "X509IssuerSerial";
			FNamespaceURI = "http://www.w3.org/2000/09/xmldsig#";
			FPrefix = "ds";
			SBUtils.__Global.SetLength(ref FSerialNumber, 0);
			FHexSerialNumber = false;
		}

		public TElXMLIssuerSerial(string AName, string ANamespaceURI, string APrefix)
			: base()
		{
			FIssuerRDN = new TElRelativeDistinguishedName();
			FName = AName;
			FNamespaceURI = ANamespaceURI;
			FPrefix = APrefix;
			SBUtils.__Global.SetLength(ref FSerialNumber, 0);
			FHexSerialNumber = false;
		}

		public override void Destroy()
		{
			object Tmp = FIssuerRDN;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FIssuerRDN = (TElRelativeDistinguishedName)Tmp;
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FNamespaceURI);
			SBUtils.__Global.ReleaseString(ref FPrefix);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FIssuerRDN.Clear();
			SBUtils.__Global.SetLength(ref FSerialNumber, 0);
		}

		public bool IsEmpty()
		{
			// True only when the RDN has no entries and the serial is null or has zero length; a
			// serial number on its own makes the element non-empty.
			bool Result = (FIssuerRDN.Count == 0) && ((FSerialNumber == null ? 0 : FSerialNumber.Length) == 0);
			return Result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMElement C;

			// Clear runs before any check, so a call that throws still wipes the previous issuer
			// and serial number.
			Clear();

			if (Element == null)
				throw new SBXMLDefs.EElXMLSecurityError(725003, "No XML element available.");

			// The local name must match exactly, but either the namespace URI or the prefix
			// matching is enough.
			if (!(Element is TElXMLDOMElement) || (Element.LocalName != FName) || (Element.NamespaceURI != FNamespaceURI && Element.Prefix != FPrefix))
				throw new SBXMLDefs.EElXMLSecurityError(725009, "Invalid XML element: expected {0}:{1} element", FPrefix, FName);

		
			FXMLElement = Element;

			C = __Global.FindChildElementSig(Element, "X509SerialNumber");
			// Each child is optional: if it is absent, that part stays empty from Clear and no
			// error is raised.
			if (C != null)
				FSerialNumber = SBXMLUtils.__Global.ConvertBigIntToBinary(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(C)), true);

			C = __Global.FindChildElementSig(Element, "X509IssuerName");
			if (C != null)
				__Global.ExtractRDN(SBXMLUtils.__Global.GetStrictTextFromXMLElement(C), FIssuerRDN);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result, C;
			string Str = null;

			if (Document == null)
				throw new SBXMLDefs.EElXMLError(725002, "No XML document available.");

			// The outer element takes this instance's namespace and name, while both children are
			// always created in the xmldsig namespace.
			Result = Document.CreateElementNS(FNamespaceURI, FName);
			FXMLElement = Result;

			try
			{
				C = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509IssuerName");
				TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, C, __Global.FormatRDN(FIssuerRDN), 0);
				C = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509SerialNumber");
				// With HexSerialNumber set, the raw bytes go through BinaryToString; otherwise
				// they become big-integer text.
				if (HexSerialNumber)
					Str = SBBufferUtils.__Global.BinaryToString(FSerialNumber, 0, FSerialNumber == null ? 0 : FSerialNumber.Length);
				else
					Str = SBXMLUtils.__Global.ConvertBinaryToBigInt(FSerialNumber, true);
				TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, C, Str, 0);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Str);
			}

			return Result;
		}

		/// <summary>
		///  Name of the issuer of X.509 certificates
		/// </summary>
		public TElRelativeDistinguishedName IssuerRDN
		{
			get { return FIssuerRDN; }
		}

		/// <summary>
		///  Binary serial number of an X.509 certificate
		/// </summary>
		public byte[] SerialNumber
		{
			get { return FSerialNumber; }
			set { FSerialNumber = value; }
		}

		/// <summary>
		///  Indicates that the serial number should be treated as a hex string
		/// </summary>
		public bool HexSerialNumber
		{
			get { return FHexSerialNumber; }
			set { FHexSerialNumber = value; }
		}

	}
}
