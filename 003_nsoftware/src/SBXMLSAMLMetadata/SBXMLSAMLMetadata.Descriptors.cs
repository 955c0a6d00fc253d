// Written from the callers: the metadata descriptor classes absent from every file. TElSAMLMetadata makes
// TElSAMLEntitiesDescriptorElement for an EntitiesDescriptor root and the SP walks its Entities;
// TElSAMLEntityDescriptorElement loads/saves TElSAMLAffiliationDescriptorElement and creates the authn-authority and
// PDP role descriptors by their local names.
using SBXMLSAMLCore;

namespace SBXMLSAMLMetadata
{
	/// <summary>md:EntitiesDescriptor: a group of entity descriptors and nested groups.</summary>
	public class TElSAMLEntitiesDescriptorElement : TElSAMLMetadataRootElement
	{
		protected internal string FName = "";
		protected internal string FID = "";
		protected internal SBLists.ArrayList FEntities = new SBLists.ArrayList();

		public override void Clear()
		{
			SBXMLSAMLCore.__Global.FreeList(FEntities);
			FName = "";
			FID = "";
			base.Clear();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "EntitiesDescriptor")
				throw new EElSAMLError(725009, "Invalid XML element.");
			Clear();
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode node = Element.Attributes.GetNamedItem("Name");
			if (node != null)
				FName = ((SBXMLCore.TElXMLDOMAttr)node).Value;
			node = Element.Attributes.GetNamedItem("ID");
			if (node != null)
				FID = ((SBXMLCore.TElXMLDOMAttr)node).Value;
			node = Element.FirstChild;
			while (node != null)
			{
				SBXMLCore.TElXMLDOMElement el = node as SBXMLCore.TElXMLDOMElement;
				if (el != null)
				{
					TSBSAMLMetaRootElementType type = DetectType(el);
					TElSAMLMetadataRootElement entry = type == TSBSAMLMetaRootElementType.mretSingleEntity ? new TElSAMLEntityDescriptorElement()
						: type == TSBSAMLMetaRootElementType.mretMultipleEntities ? new TElSAMLEntitiesDescriptorElement() : null;
					if (entry != null)
					{
						entry.Handler = Handler;
						entry.LoadFromXML(el);
						FEntities.Add(entry);
					}
				}
				node = node.NextSibling;
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "EntitiesDescriptor", FCustomPrefix);
			if (!string.IsNullOrEmpty(FName))
				result.SetAttribute("Name", FName);
			if (!string.IsNullOrEmpty(FID))
				result.SetAttribute("ID", FID);
			for (int i = 0; i < FEntities.Count; i++)
				result.AppendChild(((TElSAMLElement)FEntities[i]).SaveToXML(Document));
			return result;
		}

		public SBLists.ArrayList Entities
		{
			get { return FEntities; }
		}
	}

	/// <summary>md:AffiliationDescriptor: the owner's ID and the member entity IDs.</summary>
	public class TElSAMLAffiliationDescriptorElement : TElSAMLElement
	{
		protected internal string FAffiliationOwnerID = "";
		protected internal SBStringList.TElStringList FMembers = new SBStringList.TElStringList();

		public override void Clear()
		{
			FAffiliationOwnerID = "";
			FMembers.Clear();
			base.Clear();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "AffiliationDescriptor")
				throw new EElSAMLError(725009, "Invalid XML element.");
			Clear();
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode node = Element.Attributes.GetNamedItem("affiliationOwnerID");
			if (node == null)
				throw new EElSAMLError(725009, "Invalid XML element.");
			FAffiliationOwnerID = ((SBXMLCore.TElXMLDOMAttr)node).Value;
			for (node = Element.FirstChild; node != null; node = node.NextSibling)
				if (node is SBXMLCore.TElXMLDOMElement && node.LocalName == "AffiliateMember")
					FMembers.Add(node.TextContent);
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AffiliationDescriptor", FCustomPrefix);
			result.SetAttribute("affiliationOwnerID", FAffiliationOwnerID);
			for (int i = 0; i < FMembers.Count; i++)
			{
				SBXMLCore.TElXMLDOMElement member = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AffiliateMember", FCustomPrefix);
				member.TextContent = FMembers[i];
				result.AppendChild(member);
			}
			return result;
		}
	}

	/// <summary>md:AuthnAuthorityDescriptor: read and written as its role descriptor part.</summary>
	public class TElSAMLAuthnAuthorityDescriptorElement : TElSAMLRoleDescriptorElement
	{
		public TElSAMLAuthnAuthorityDescriptorElement() : base()
		{
			FElementName = "AuthnAuthorityDescriptor";
		}
	}

	/// <summary>md:PDPDescriptor: read and written as its role descriptor part.</summary>
	public class TElSAMLPDPDescriptorElement : TElSAMLRoleDescriptorElement
	{
		public TElSAMLPDPDescriptorElement() : base()
		{
			FElementName = "PDPDescriptor";
		}
	}
}

namespace SBXMLSAMLMetadata
{
	// The service endpoints: the endpoint types of XMLSAMLMetadata.cs under their metadata element names.
	public class TElSAMLSingleSignOnServiceElement : TElSAMLEndpointType
	{
		public TElSAMLSingleSignOnServiceElement() : base() { FElementName = "SingleSignOnService"; }
	}

	public class TElSAMLSingleLogoutServiceElement : TElSAMLEndpointType
	{
		public TElSAMLSingleLogoutServiceElement() : base() { FElementName = "SingleLogoutService"; }
	}

	public class TElSAMLManageNameIDServiceElement : TElSAMLEndpointType
	{
		public TElSAMLManageNameIDServiceElement() : base() { FElementName = "ManageNameIDService"; }
	}

	public class TElSAMLNameIDMappingServiceElement : TElSAMLEndpointType
	{
		public TElSAMLNameIDMappingServiceElement() : base() { FElementName = "NameIDMappingService"; }
	}

	public class TElSAMLAssertionIDRequestServiceElement : TElSAMLEndpointType
	{
		public TElSAMLAssertionIDRequestServiceElement() : base() { FElementName = "AssertionIDRequestService"; }
	}

	public class TElSAMLAttributeServiceElement : TElSAMLEndpointType
	{
		public TElSAMLAttributeServiceElement() : base() { FElementName = "AttributeService"; }
	}

	public class TElSAMLArtifactResolutionServiceElement : TElSAMLIndexedEndpointType
	{
		public TElSAMLArtifactResolutionServiceElement() : base() { FElementName = "ArtifactResolutionService"; }
	}

	public class TElSAMLAssertionConsumerServiceElement : TElSAMLIndexedEndpointType
	{
		public TElSAMLAssertionConsumerServiceElement() : base() { FElementName = "AssertionConsumerService"; }
	}

	public class TElSAMLServiceNameElement : TElSAMLLocalizedNameType
	{
		public TElSAMLServiceNameElement() : base() { FElementName = "ServiceName"; }
	}

	public class TElSAMLServiceDescriptionElement : TElSAMLLocalizedNameType
	{
		public TElSAMLServiceDescriptionElement() : base() { FElementName = "ServiceDescription"; }
	}

	/// <summary>md:AdditionalMetadataLocation: a location URI and its namespace attribute.</summary>
	public class TElSAMLAdditionalMetadataLocationElement : TElSAMLElement
	{
		protected internal string FNamespace = "";
		protected internal string FLocation = "";

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "AdditionalMetadataLocation")
				throw new EElSAMLError(725009, "Invalid XML element.");
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode node = Element.Attributes.GetNamedItem("namespace");
			if (node == null)
				throw new EElSAMLError(725009, "Invalid XML element.");
			FNamespace = ((SBXMLCore.TElXMLDOMAttr)node).Value;
			FLocation = Element.TextContent;
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AdditionalMetadataLocation", FCustomPrefix);
			result.SetAttribute("namespace", FNamespace);
			result.TextContent = FLocation;
			return result;
		}
	}

	/// <summary>md:KeyDescriptor: a key's use and its ds:KeyInfo.</summary>
	public class TElSAMLKeyDescriptorElement : TElSAMLElement
	{
		protected internal TSBSAMLKeyUse FUse = TSBSAMLKeyUse.skuNone;
		protected internal SBXMLSec.TElXMLKeyInfo FKeyInfo = new SBXMLSec.TElXMLKeyInfo();

		/// <summary>Describes Certificate: an X509Data entry with the certificate.</summary>
		public void Init(SBX509.TElX509Certificate Certificate)
		{
			FKeyInfo.Clear();
			SBXMLSec.TElXMLKeyInfoX509Data data = new SBXMLSec.TElXMLKeyInfoX509Data(true);
			data.Certificate = Certificate;
			FKeyInfo.Add(data);
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "KeyDescriptor")
				throw new EElSAMLError(725009, "Invalid XML element.");
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode node = Element.Attributes.GetNamedItem("use");
			string use = node != null ? ((SBXMLCore.TElXMLDOMAttr)node).Value : "";
			FUse = use == "signing" ? TSBSAMLKeyUse.skuSigning : use == "encryption" ? TSBSAMLKeyUse.skuEncryption : TSBSAMLKeyUse.skuNone;
			FKeyInfo.Clear();
			for (node = Element.FirstChild; node != null; node = node.NextSibling)
				if (node is SBXMLCore.TElXMLDOMElement && node.LocalName == "KeyInfo")
					FKeyInfo.LoadFromXML((SBXMLCore.TElXMLDOMElement)node);
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "KeyDescriptor", FCustomPrefix);
			if (FUse == TSBSAMLKeyUse.skuSigning)
				result.SetAttribute("use", "signing");
			else if (FUse == TSBSAMLKeyUse.skuEncryption)
				result.SetAttribute("use", "encryption");
			result.AppendChild(FKeyInfo.SaveToXML(Document, Formatter));
			return result;
		}

		public TSBSAMLKeyUse Use
		{
			get { return FUse; }
			set { FUse = value; }
		}

		public SBXMLSec.TElXMLKeyInfo KeyInfo
		{
			get { return FKeyInfo; }
		}
	}
}
