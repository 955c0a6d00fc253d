/*
 * Represents an attribute that is stored encrypted and owns a TElSAMLEncryptedElement for its
 * ciphertext. LoadFromXML wraps the given XML element, and SaveToXML writes the encrypted form
 * back out. Decrypt loads the plain attribute into the base class once decryption succeeds. Clear
 * and Destroy free the owned element through Cleanup.
 */
using SBXMLCore;
using SBUtils;

namespace SBXMLSAMLCore
{
	public class TElSAMLEncryptedAttributeElement : TElSAMLAttributeElement
	{
		protected internal TElSAMLEncryptedElement FEncryptedElement;

		/// <summary>
		/// Frees the encrypted element and sets the field to null. This includes an element
		/// assigned through the EncryptedElement setter.
		/// </summary>
		internal void Cleanup()
		{
			object tempRefVar_FEncryptedElement = FEncryptedElement;
			SBUtils.__Global.FreeAndNil(ref tempRefVar_FEncryptedElement);
			FEncryptedElement = (TElSAMLEncryptedElement) tempRefVar_FEncryptedElement;
		}

		public override void Destroy()
		{
			TElSAMLEncryptedAttributeElement _TElSAMLEncryptedAttributeElement = this;
			_TElSAMLEncryptedAttributeElement.Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			TElSAMLEncryptedAttributeElement _TElSAMLEncryptedAttributeElement = this;
			_TElSAMLEncryptedAttributeElement.Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// Frees any earlier encrypted element and resets the base state before the new element
			// is wrapped.
			Clear();

			FXMLElement = Element;

			FEncryptedElement = new TElSAMLEncryptedElement();

			// Sets the element name to "EncryptedAttribute" before loading, so that the encrypted
			// element is read under that name.
			FEncryptedElement.ElementName = "EncryptedAttribute";

			FEncryptedElement.LoadFromXML(Element);
        }

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			// Only the encrypted form is written, so decrypted attribute values never reach the
			// saved XML.
			SBXMLCore.TElXMLDOMElement RetVal = FEncryptedElement.SaveToXML(Document, Formatter);
			
			return RetVal;

		}

		public void Decrypt()
		{

            if (FEncryptedElement == null)
                throw new EElSAMLError(0xB1011, "Invalid XML element.");

            FEncryptedElement.Decrypt();

            // If decryption does not succeed, the base attribute fields are left as they were.
            if (FEncryptedElement.Decrypted)
            {
                base.LoadFromXML(FEncryptedElement.XMLElement);
            }
        }


		public TElSAMLEncryptedElement EncryptedElement
		{ 
            get { return FEncryptedElement; }
            set { FEncryptedElement = value; }
        }
    }
}
