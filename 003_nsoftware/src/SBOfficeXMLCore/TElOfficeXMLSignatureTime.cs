using System;
using System.Globalization;
using SBXMLCore;

namespace SBOfficeXMLCore
{
	/// <summary>
	/// The signing time of an Open XML package signature (absent from the first commit), written from the signature
	/// handler that stores it in the package Object's idSignatureTime property and reads it back: an mdssi:SignatureTime
	/// element holding Format and Value (the W3C date-time form "YYYY-MM-DDThh:mm:ssTZD", UTC as "Z").
	/// </summary>
	public class TElOfficeXMLSignatureTime : TElXMLCustomElement
	{
		public const string DigitalSignatureNamespace = "http://schemas.openxmlformats.org/package/2006/digital-signature";
		const string DefaultFormat = "YYYY-MM-DDThh:mm:ssTZD";

		public string Format = DefaultFormat;
		public string Value = "";

		public DateTime ValueUTC
		{
			get
			{
				DateTime Result;
				if (!DateTime.TryParse(Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out Result))
					return DateTime.MinValue;
				return Result;
			}
			set
			{
				Format = DefaultFormat;
				Value = value.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
			}
		}

		public override void Clear()
		{
			base.Clear();
			Format = DefaultFormat;
			Value = "";
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			FXMLElement = Element;
			TElXMLDOMElement E = SBXMLUtils.__Global.FindChildElement(Element, "Format", DigitalSignatureNamespace, "");
			if (E != null)
				Format = E.TextContent;
			E = SBXMLUtils.__Global.FindChildElement(Element, "Value", DigitalSignatureNamespace, "");
			if (E != null)
				Value = E.TextContent;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Root = Document.CreateElementNS(DigitalSignatureNamespace, "mdssi:SignatureTime");
			TElXMLDOMElement E = Document.CreateElementNS(DigitalSignatureNamespace, "mdssi:Format");
			E.AppendChild(Document.CreateTextNode(Format));
			Root.AppendChild(E);
			E = Document.CreateElementNS(DigitalSignatureNamespace, "mdssi:Value");
			E.AppendChild(Document.CreateTextNode(Value));
			Root.AppendChild(E);
			FXMLElement = Root;
			return Root;
		}
	}
}
