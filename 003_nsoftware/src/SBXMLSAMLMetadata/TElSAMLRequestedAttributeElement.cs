using System;
#if CHROME || WEBKIT || UNDERLYING_XAMARIN
#endif
#if !BUILDER_NO_WEAKREF
#endif
#if !BUILDER_NO_DUMPER
using SBDumper;
#endif
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBX509;
using SBPKCS7;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBCAdES;
using SBPEM;
using SBCRLStorage;
using SBOCSPClient;
using SBHTTPSClient;
using SBXMLDefs;
using SBXMLCore;
using SBXMLUtils;
using SBXMLEnc;
using SBWinCertStorage;
using SBRandom;
using SBHashFunction;
using SBJSON;
using SBCustomCertStorage;
using SBSharedResource;
using SBASN1;
using SBASN1Tree;
using SBMIME;
using SBPDFSecurity;
#pragma warning disable 219, 1717

namespace SBXMLSAMLMetadata {
	public class TElSAMLRequestedAttributeElement : SBXMLSAMLCore.TElSAMLAttributeType 
	{
		protected internal bool FIsRequired;
		protected internal bool FUseIsRequired;
		protected internal string FName;
		protected internal string FFriendlyName;
		protected internal string FNameFormat;
		internal void Cleanup()
		{
			FIsRequired = false;
			FUseIsRequired = false;
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FNameFormat);
			SBUtils.__Global.ReleaseString(ref FFriendlyName);
		}
		
		public TElSAMLRequestedAttributeElement() : base()
		{
			FIsRequired = false;
			FUseIsRequired = false;
			FName = SBStrUtils.__Global.EmptyString;
			FNameFormat = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			TElSAMLRequestedAttributeElement __self = this;
			__self.Cleanup();
			base.Destroy();
		}
		
		public override void Clear()
		{
			TElSAMLRequestedAttributeElement __self = this;
			__self.Cleanup();
			base.Clear();
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			//dbg
            // Check if dumper is enabled
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && (Element != null)) SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, String.Empty, "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRequestedAttributeElement", "LoadFromXML", "Element: " + Element.InnerXML);
			//end-dbg
			if (Element == null)
				throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "RequestedAttribute")
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			Clear();
			this.FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("isRequired");
			if (Attr != null)
			{
				FIsRequired = SBXMLSAMLCore.__Global.XMLStrToBool(((SBXMLCore.TElXMLDOMAttr)Attr).Value);
				FUseIsRequired = true;
			}
			Attr = Element.Attributes.GetNamedItem("Name");
			if (Attr != null)
				FName = ((SBXMLCore.TElXMLDOMAttr)Attr).Value;
			Attr = Element.Attributes.GetNamedItem("NameFormat");
			if (Attr != null)
				FNameFormat = ((SBXMLCore.TElXMLDOMAttr)Attr).Value;
			Attr = Element.Attributes.GetNamedItem("FriendlyName");
			if (Attr != null)
				FFriendlyName = ((SBXMLCore.TElXMLDOMAttr)Attr).Value;
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			//dbg
            // Check if dumper is enabled
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && (Document != null)) SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, String.Empty, "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRequestedAttributeElement", "SaveToXML", "Document: " + Document.InnerXML);
			//end-dbg
			SBXMLCore.TElXMLDOMElement Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "RequestedAttribute", this.FCustomPrefix);
			if (FUseIsRequired)
				Result.SetAttribute("isRequired", SBXMLSAMLCore.__Global.BoolToXMLStr(FIsRequired));
			if (!String.IsNullOrEmpty(FName))
				Result.SetAttribute("Name", FName);
			if (!String.IsNullOrEmpty(FNameFormat))
				Result.SetAttribute("NameFormat", FNameFormat);
			if (!String.IsNullOrEmpty(FFriendlyName))
				Result.SetAttribute("FriendlyName", FFriendlyName);
			//dbg
            // Check if dumper is enabled
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && (Result != null)) SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, String.Empty, "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRequestedAttributeElement", "SaveToXML", "Result: " + Result.InnerXML);
			//end-dbg
			return Result;
		}
		public bool IsRequired { get { return FIsRequired; } set { FIsRequired = value; } }
		public bool UseIsRequired { get { return FUseIsRequired; } set { FUseIsRequired = value; } }
		public string Name { get { return FName; } set { FName = value; } }
		public string FriendlyName { get { return FFriendlyName; } set { FFriendlyName = value; } }
		public string NameFormat { get { return FNameFormat; } set { FNameFormat = value; } }
	}
}
