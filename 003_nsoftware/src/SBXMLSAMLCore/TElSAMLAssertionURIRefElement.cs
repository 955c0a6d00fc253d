/*
 * Represents a SAML AssertionURIRef element as a single string. LoadFromXML copies the element's
 * text into FValue, and SaveToXML writes FValue back as the text of a new AssertionURIRef element
 * in the SAML 2.0 assertion namespace. Clear and Destroy release that string before passing
 * control to the base class.
 */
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
	/// SAML AssertionURIRef element type implementation.
	/// </summary>
	public class TElSAMLAssertionURIRefElement : TElSAMLAssertionType
	{

		
		
		
		
		/// <summary>
		/// Text content of the element. It is set by LoadFromXML or by the Value setter, and
		/// released by Cleanup.
		/// </summary>
		protected internal string FValue;

		internal void  Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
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
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionURIRefElement", "LoadFromXML", "Element: " + Element.InnerXML);
			
            if (Element == null)
            {
                throw new EElSAMLError(725003, "No XML element available.");
            }
			
            // Only the local name is compared, so an AssertionURIRef with any namespace or prefix
            // is accepted.
            if (Element.LocalName != "AssertionURIRef")
            {
                throw new EElSAMLError(725009, "Invalid XML element.");
			}
			// Clear runs only after both checks pass, so a rejected element leaves the earlier
			// value and base state as they were. It then resets both before the new element is
			// recorded.
			Clear();
			
			FXMLElement = Element;
			FValue = Element.TextContent;
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionURIRefElement", "SaveToXML", "Document: " + Document.InnerXML);
			
			// The output always uses the SAML 2.0 assertion namespace, whatever namespace the
			// loaded element had, with FCustomPrefix as its prefix.
			TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AssertionURIRef", FCustomPrefix);
			
			Result.TextContent = FValue;
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionURIRefElement", "SaveToXML", "Result: " + Result.InnerXML);
			
			return Result;
		}

		public string Value
		{
			get
			{
				return FValue;
			}

			set
			{
				FValue = value;
			}
			
		}

		public TElSAMLAssertionURIRefElement()
		{
		}
	}
}
