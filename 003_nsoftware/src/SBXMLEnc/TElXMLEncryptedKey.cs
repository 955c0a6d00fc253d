/*
 * Holds the data an XML Encryption EncryptedKey element adds on top of the shared encrypted-type
 * base: an optional Recipient attribute and an optional CarriedKeyName child element. LoadFromXML
 * and SaveToXML call the base first and then read or write these two values. Clear, IsEmpty and
 * Destroy also first defer to the base and then handle the same two fields.
 */
using System;

namespace SBXMLEnc
{
	
	public class TElXMLEncryptedKey : TElXMLEncryptedType
	{
		protected internal String FCarriedKeyName;
		protected internal String FRecipient;

		public TElXMLEncryptedKey() : base()
		{
			FName = "EncryptedKey";
			FRecipient = SBXMLDefs.__Global.EmptyXMLString;
			FCarriedKeyName = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FRecipient);
			SBUtils.__Global.ReleaseString(ref FCarriedKeyName);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FRecipient = SBXMLDefs.__Global.EmptyXMLString;
			FCarriedKeyName = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override bool IsEmpty()
		{
			bool result;
			// The key counts as empty only when the base is empty and both strings are null or
			// zero length, so null and "" are treated alike.
			result = (base.IsEmpty() && ((FRecipient != null ? FRecipient.Length : 0) == 0) && 
			          ((FCarriedKeyName != null ? FCarriedKeyName.Length : 0) == 0));
			return result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMElement cnEl;
			base.LoadFromXML(Element);
			// Recipient is overwritten on every load, while CarriedKeyName keeps its previous
			// value when the child element is absent; a found value is trimmed before it is
			// stored.
			FRecipient = Element["Recipient"];
			cnEl = SBXMLSec.__Global.FindChildElementEnc(Element, "CarriedKeyName");

			if (cnEl != null)
				FCarriedKeyName = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(cnEl));
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement cnEl;
			
			SBXMLCore.TElXMLDOMElement result;
			result = base.SaveToXML(Document, Formatter);
			// Each value is written only when it is non-empty, so an empty Recipient or
			// CarriedKeyName is left out of the XML rather than written blank. CarriedKeyName is
			// created in the xmlenc namespace and appended after whatever the base has already
			// written.
			if ((FRecipient != null ? FRecipient.Length : 0) > 0)
				result["Recipient"] = FRecipient;

			if ((FCarriedKeyName != null ? FCarriedKeyName.Length : 0) > 0) {
				cnEl = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "CarriedKeyName");
				result.AppendChild(cnEl);
				SBXMLUtils.__Global.AddTextToXMLElement(FCarriedKeyName, cnEl);
			}

			return result;
		}

		public String CarriedKeyName {
			get {
			    return this.FCarriedKeyName;
			}
			set {
			    this.FCarriedKeyName = value;
			}
		}

		public String Recipient {
			get {
			    return this.FRecipient;
			}
			set {
			    this.FRecipient = value;
			}
		}
	}
}
