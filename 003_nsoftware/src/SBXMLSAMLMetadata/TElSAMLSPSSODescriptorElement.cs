using System;
#if CHROME || WEBKIT || UNDERLYING_XAMARIN
using System.Linq;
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
using SBLists;
#pragma warning disable 219, 1717

namespace SBXMLSAMLMetadata {
	public class TElSAMLSPSSODescriptorElement : TElSAMLSSODescriptorType 
	{
		protected internal bool FAuthnRequestsSigned;
		protected internal bool FUseAuthnRequestsSigned;
		protected internal bool FWantAssertionsSigned;
		protected internal bool FUseWantAssertionsSigned;
		protected internal ArrayList FAssertionConsumerServices;
		protected internal ArrayList FAttributeConsumingServices;
		internal void Cleanup()
		{
			FAuthnRequestsSigned = false;
			FUseAuthnRequestsSigned = false;
			FWantAssertionsSigned = false;
			FUseWantAssertionsSigned = false;
			SBXMLSAMLCore.__Global.FreeList(FAssertionConsumerServices);
			SBXMLSAMLCore.__Global.FreeList(FAttributeConsumingServices);
		}
		
		public TElSAMLSPSSODescriptorElement() : base()
		{
			FElementName = "SPSSODescriptor";
			FAuthnRequestsSigned = false;
			FUseAuthnRequestsSigned = false;
			FWantAssertionsSigned = false;
			FUseWantAssertionsSigned = false;
			FAssertionConsumerServices = new ArrayList();
			FAttributeConsumingServices = new ArrayList();
		}

		public override void Destroy()
		{
			TElSAMLSPSSODescriptorElement __self = this;
			__self.Cleanup();
			object Tmp = FAssertionConsumerServices;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FAssertionConsumerServices = (ArrayList)Tmp;
			Tmp = FAttributeConsumingServices;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FAttributeConsumingServices = (ArrayList)Tmp;
			SBUtils.__Global.ReleaseString(ref FElementName);
			base.Destroy();
		}
		
		public override void Clear()
		{
			TElSAMLSPSSODescriptorElement __self = this;
			__self.Cleanup();
			base.Clear();
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			SBXMLCore.TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("AuthnRequestsSigned");
			if (Attr != null)
			{
				FAuthnRequestsSigned = SBXMLSAMLCore.__Global.XMLStrToBool(((SBXMLCore.TElXMLDOMAttr)Attr).Value); 
				FUseAuthnRequestsSigned = true;
			}
			Attr = Element.Attributes.GetNamedItem("WantAssertionsSigned");
			if (Attr != null)
			{
				FWantAssertionsSigned = SBXMLSAMLCore.__Global.XMLStrToBool(((SBXMLCore.TElXMLDOMAttr)Attr).Value); 
				FUseWantAssertionsSigned = true;
			}
			do 
			{
				SBXMLSAMLCore.TElSAMLElement Item;
				SBXMLCore.TElXMLNamespaceMap NSMap = new SBXMLCore.TElXMLNamespaceMap();
				SBXMLCore.TElXMLNodeSet NodeSet = null;
				try
				{
					NSMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
					NodeSet = Element.SelectNodes("md:AssertionConsumerService", NSMap);
					if (NodeSet != null)
					{
						for (int i = 0; i <= NodeSet.Count - 1; i++)
						{
							Item = new TElSAMLAssertionConsumerServiceElement();
							Item.LoadFromXML((SBXMLCore.TElXMLDOMElement)NodeSet[i]);
							FAssertionConsumerServices.Add(Item);
						}
					}
				}
				finally
				{
					object Tmp = NodeSet;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					NodeSet = (SBXMLCore.TElXMLNodeSet)Tmp;
					Tmp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					NSMap = (SBXMLCore.TElXMLNamespaceMap)Tmp;
				}
			}
			while (false);
			if (FAssertionConsumerServices.Count < 1)
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			do 
			{
				SBXMLSAMLCore.TElSAMLElement Item;
				SBXMLCore.TElXMLNamespaceMap NSMap = new SBXMLCore.TElXMLNamespaceMap();
				SBXMLCore.TElXMLNodeSet NodeSet = null;
				try
				{
					NSMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
					NodeSet = Element.SelectNodes("md:AttributeConsumingService", NSMap);
					if (NodeSet != null)
					{
						for (int i = 0; i <= NodeSet.Count - 1; i++)
						{
							Item = new TElSAMLAttributeConsumingServiceElement();
							Item.LoadFromXML((SBXMLCore.TElXMLDOMElement)NodeSet[i]);
							FAttributeConsumingServices.Add(Item);
						}
					}
				}
				finally
				{
					object Tmp = NodeSet;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					NodeSet = (SBXMLCore.TElXMLNodeSet)Tmp;
					Tmp = NSMap;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					NSMap = (SBXMLCore.TElXMLNamespaceMap)Tmp;
				}
			}
			while (false);
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Item;
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if (FUseAuthnRequestsSigned)
				Result.SetAttribute("AuthnRequestsSigned", SBXMLSAMLCore.__Global.BoolToXMLStr(FAuthnRequestsSigned));
			if (FUseWantAssertionsSigned)
				Result.SetAttribute("WantAssertionsSigned", SBXMLSAMLCore.__Global.BoolToXMLStr(FWantAssertionsSigned));
			if (FAssertionConsumerServices.Count < 1)
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			for (int i = 0; i <= FAssertionConsumerServices.Count - 1; i++)
			{
				if (this.FAutoAssignIndexes && !((TElSAMLAssertionConsumerServiceElement)FAssertionConsumerServices[i]).ExplicitIndex)
					((TElSAMLAssertionConsumerServiceElement)FAssertionConsumerServices[i])._Index = i+1;
				Item = ((SBXMLSAMLCore.TElSAMLElement)FAssertionConsumerServices[i]).SaveToXML(Document);
				Result.AppendChild(Item);
			}
			for (int i = 0; i <= FAttributeConsumingServices.Count - 1; i++)
			{
				Item = ((SBXMLSAMLCore.TElSAMLElement)FAttributeConsumingServices[i]).SaveToXML(Document);
				Result.AppendChild(Item);
			}
			//dbg
            // Check if dumper is enabled
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && (Result != null)) SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, String.Empty, "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLSPSSODescriptorElement", "SaveToXML", "Result: " + Result.InnerXML);
			//end-dbg
			return Result;
		}
		public bool AuthnRequestsSigned { get { return FAuthnRequestsSigned; } set { FAuthnRequestsSigned = value; } }
		public bool UseAuthnRequestsSigned { get { return FUseAuthnRequestsSigned; } set { FUseAuthnRequestsSigned = value; } }
		public bool WantAssertionsSigned { get { return FWantAssertionsSigned; } set { FWantAssertionsSigned = value; } }
		public bool UseWantAssertionsSigned { get { return FUseWantAssertionsSigned; } set { FUseWantAssertionsSigned = value; } }
		public ArrayList AssertionConsumerServices { get { return FAssertionConsumerServices; } }
		public ArrayList AttributeConsumingServices { get { return FAttributeConsumingServices; } }
	}
}
