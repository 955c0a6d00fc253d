/*
 * Wraps an encrypted SAML assertion: the assertion fields live in the base class, while
 * FEncryptedElement holds the encrypted form. LoadFromXML parses the EncryptedAssertion through
 * that wrapper and fills the base fields from the decrypted XML once the wrapper reports
 * Decrypted. Decrypt does the same on demand. SaveToXML goes the other way: it renders the plain
 * assertion through the base class and hands it to the wrapper, which produces the element that is
 * returned.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using SBUtils;
using SBXMLSAMLCore;
using SBX509;
using SBXMLDefs;
using SBXMLCore;
using SBCustomCertStorage;
using SBStrUtils;
using SBMessages;
using SBMath;
using System.Security.Cryptography;






namespace SBXMLSAMLCore
{	/// <summary>
	/// SAML EncryptedAssertion element type implementation.
	/// </summary>
	public class TElSAMLEncryptedAssertionElement : TElSAMLAssertionElement
	{

		
		
		
		
		/// <summary>
		/// Owned by this object: created in LoadFromXML or lazily in SaveToXML, and freed by
		/// Cleanup. It stays null until one of those runs.
		/// </summary>
		protected internal TElSAMLEncryptedElement FEncryptedElement;
		
		internal void  Cleanup()
		{
			if (SBUtils.__Global.IsAlive(FEncryptedElement))
			{
				// FreeAndNil takes an object by ref, so the field is copied to a local of type
				// object and the nulled result is cast back.
				object tempObject_EncryptedElement = FEncryptedElement;
				SBUtils.__Global.FreeAndNil(ref tempObject_EncryptedElement);
				FEncryptedElement = (TElSAMLEncryptedElement) tempObject_EncryptedElement;
			}
		}
		
		protected internal bool GetDecrypted()
		{
			bool Result = FEncryptedElement != null && FEncryptedElement.Decrypted;
			return Result;
		} // GetDecrypted

		public TElSAMLEncryptedAssertionElement()
		{
		}

		public override void  Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void  Clear()
		{
			Cleanup();
			base.Clear();
		}
		
		public override void  LoadFromXML(TElXMLDOMElement Element)
		{
            if (Element == null)
            {
                throw new EElSAMLError(725003, "No XML element available.");
            }
			
			// Clear frees any previous wrapper before a new one is made, so reloading does not
			// keep the old encrypted element alive.
			Clear();
			
			FXMLElement = Element;
			FEncryptedElement = new TElSAMLEncryptedElement();
			try
			{
				FEncryptedElement.ElementName = "EncryptedAssertion";
				FEncryptedElement.LoadFromXML(Element);
			}
			catch (System.Exception)
			{
				// On a parse failure the new wrapper is freed and the field ends up null.
				// Decrypted then reports false and Decrypt throws instead of working on a
				// half-loaded element.
				object tempObject_EncryptedElement = FEncryptedElement;
				SBUtils.__Global.FreeAndNil(ref tempObject_EncryptedElement);
				FEncryptedElement = (TElSAMLEncryptedElement) tempObject_EncryptedElement;
				throw ;
			}
			
			// An element that is already decrypted after loading is parsed at once through the
			// two-argument overload. Otherwise the base fields stay cleared until Decrypt
			// succeeds.
			if (FEncryptedElement != null && FEncryptedElement.Decrypted)
            {
                LoadFromXML(FEncryptedElement.XMLElement, false);
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement EncryptedData;
			
			TElXMLDOMElement XMLEncElem = base.SaveToXML(Document, Formatter);
			
			// Handler is assigned only to a wrapper created here; a wrapper made by LoadFromXML is
			// reused as it is.
			if (FEncryptedElement == null)
			{
				FEncryptedElement = new TElSAMLEncryptedElement();
				FEncryptedElement.ElementName = "EncryptedAssertion";
				FEncryptedElement.Handler = FHandler;
			}
			// The wrapper's XMLElement is replaced with the freshly rendered plain assertion on
			// each call, so the output reflects the current base fields rather than the loaded
			// XML.
			FEncryptedElement.XMLElement = XMLEncElem;
			EncryptedData = FEncryptedElement.SaveToXML(Document, Formatter);
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && EncryptedData != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedAssertionElement", "SaveToXML", "Result: " + EncryptedData.InnerXML);
			
			return EncryptedData;
		}

		public void Decrypt()
        {
            // Decrypt needs a wrapper, so it throws 725009 until LoadFromXML has succeeded or
            // SaveToXML has created one.
            if (FEncryptedElement == null)
            {
                throw new EElSAMLError(725009, "Invalid XML element.");
            }
			
			FEncryptedElement.Decrypt();
			
			// If decryption leaves Decrypted false, nothing is reloaded and no error is raised
			// here.
			if (FEncryptedElement.Decrypted)
            {
                LoadFromXML(FEncryptedElement.XMLElement, false);
			}
		}

		public bool Decrypted
		{
			get
			{
				return GetDecrypted();
			}
			
		}

		
		public TElSAMLEncryptedElement EncryptedElement
		{
			get
			{
				return FEncryptedElement;
			}
			
		}
	}
}
