using System;
using System.Globalization;
using SBXMLCore;

namespace SBOfficeXMLCore
{
	/// <summary>An error in an office XML part (absent from the first commit; named by the XPS document).</summary>
	public class EElOfficeXMLError : SBOfficeCommon.EElOfficeError
	{
		public EElOfficeXMLError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElOfficeXMLError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}

	/// <summary>An office XML part that does not parse as its element (absent from the first commit; named by the XPS
	/// fixed document/sequence/page readers).</summary>
	public class EElOfficeXMLParseError : EElOfficeXMLError
	{
		public EElOfficeXMLParseError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	/// <summary>A namespace an XPS part may use in its Microsoft XPS or OpenXPS (ECMA-388) form (absent from the first
	/// commit; named by the XPS document): new elements take the default form, either is read.</summary>
	public class TElOfficeXMLNamespace
	{
		public readonly string DefaultVersion;
		public readonly string OtherVersion;

		public TElOfficeXMLNamespace(string ADefaultVersion, string AOtherVersion)
		{
			DefaultVersion = ADefaultVersion;
			OtherVersion = AOtherVersion;
		}

		public bool IsEqual(string NamespaceURI)
		{
			return NamespaceURI == DefaultVersion || NamespaceURI == OtherVersion;
		}
	}

	/// <summary>The spot of a signature definition: the page and the position on it.</summary>
	public class TElOfficeXMLSpotLocation
	{
		public string PageURI = "";
		public double StartX;
		public double StartY;
	}

	/// <summary>
	/// A SignatureDefinition element of an XPS signature definitions part (absent from the first commit), written from
	/// the XPS document that reads and adds them: SpotID and SignerName attributes, SpotLocation (PageURI, StartX,
	/// StartY), Intent, SignBy (xs:dateTime) and SigningLocation.
	/// </summary>
	public class TElOfficeXMLSignatureDefinition : TElXMLCustomElement
	{
		public string SpotID = "";
		public string SignerName = "";
		public string Intent = "";
		public string SignBy = "";
		public string SigningLocation = "";
		public readonly TElOfficeXMLSpotLocation SpotLocation = new TElOfficeXMLSpotLocation();

		static string Text(TElXMLDOMElement Element, string Name)
		{
			TElXMLDOMElement E = SBXMLUtils.__Global.FindChildElementByLocalName(Element, Name);
			return E == null ? "" : E.TextContent;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			FXMLElement = Element;
			SpotID = Element.GetAttribute("SpotID");
			SignerName = Element.GetAttribute("SignerName");
			TElXMLDOMElement Spot = SBXMLUtils.__Global.FindChildElementByLocalName(Element, "SpotLocation");
			if (Spot != null)
			{
				SpotLocation.PageURI = Spot.GetAttribute("PageURI");
				double.TryParse(Spot.GetAttribute("StartX"), NumberStyles.Float, CultureInfo.InvariantCulture, out SpotLocation.StartX);
				double.TryParse(Spot.GetAttribute("StartY"), NumberStyles.Float, CultureInfo.InvariantCulture, out SpotLocation.StartY);
			}
			Intent = Text(Element, "Intent");
			SignBy = Text(Element, "SignBy");
			SigningLocation = Text(Element, "SigningLocation");
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			string Ns = __Global.oxpsSignatureDefinitionsNamespace.DefaultVersion;
			TElXMLDOMElement Result = Document.CreateElementNS(Ns, "SignatureDefinition");
			Result.SetAttribute("SpotID", SpotID);
			if (!string.IsNullOrEmpty(SignerName))
				Result.SetAttribute("SignerName", SignerName);
			TElXMLDOMElement Spot = Document.CreateElementNS(Ns, "SpotLocation");
			Spot.SetAttribute("PageURI", SpotLocation.PageURI);
			Spot.SetAttribute("StartX", SpotLocation.StartX.ToString(CultureInfo.InvariantCulture));
			Spot.SetAttribute("StartY", SpotLocation.StartY.ToString(CultureInfo.InvariantCulture));
			Result.AppendChild(Spot);
			foreach (string[] Child in new[] { new[] { "Intent", Intent }, new[] { "SignBy", SignBy }, new[] { "SigningLocation", SigningLocation } })
				if (!string.IsNullOrEmpty(Child[1]))
				{
					TElXMLDOMElement E = Document.CreateElementNS(Ns, Child[0]);
					E.AppendChild(Document.CreateTextNode(Child[1]));
					Result.AppendChild(E);
				}
			FXMLElement = Result;
			return Result;
		}
	}

	public partial class __Global
	{
		public static readonly TElOfficeXMLNamespace oxpsNamespace = new TElOfficeXMLNamespace("http://schemas.microsoft.com/xps/2005/06", "http://schemas.openxps.org/oxps/v1.0");

		public static readonly TElOfficeXMLNamespace oxpsSignatureDefinitionsNamespace = new TElOfficeXMLNamespace("http://schemas.microsoft.com/xps/2005/06/signature-definitions", "http://schemas.openxps.org/oxps/v1.0/signature-definitions");

		/// <summary>A signature definition's SpotID as an XML Id (XML name encoding, _xHHHH_ for characters a name
		/// cannot hold), and back.</summary>
		public static string EncodeXMLNameSimple(string Name)
		{
			return System.Xml.XmlConvert.EncodeName(Name ?? "");
		}

		public static string DecodeXMLName(string Name)
		{
			return System.Xml.XmlConvert.DecodeName(Name ?? "");
		}
	}
}
