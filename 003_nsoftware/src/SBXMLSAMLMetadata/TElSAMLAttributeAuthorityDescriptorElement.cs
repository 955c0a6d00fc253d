/*
 * Reads and writes the SAML 2.0 metadata AttributeAuthorityDescriptor element on top of the role
 * descriptor base class. LoadFromXML lets the base parse the shared part, then collects child
 * AttributeService, AssertionIDRequestService, NameIDFormat, AttributeProfile and SAML assertion
 * Attribute elements into five lists. Service and attribute nodes become their own element
 * objects, while format and profile entries are kept as text. SaveToXML appends those lists back
 * as children, in the same order, under the element the base creates. Both directions require at
 * least one AttributeService and throw error 725009 otherwise.
 */
namespace SBXMLSAMLMetadata
{
	using System;
	using System.Linq;
	using System.IO.Pipes;
	using SBUtils;
	using SBStrUtils;
	using SBEncoding;
	using SBRandom;
	using SBMD;
	using SBDSA;
	using SBMath;
	using SBBLAKE2;
	using SBSHA3;
	using SBAES;
	using SBDES;
	using SBPKCS12;
	using SBRSA;
	using SBConstants;
	using SBGOSTCommon;
	using SBOCSPCommon;
	using SBX509;
	using System.Runtime.Versioning;
	using SBASN1Tree;
	using SBPublicKeyCrypto;
	using SBWinCertStorage;
	using SBXMLDefs;
	using SBXMLSec;
	using SBXMLCore;
	using SBXMLEnc;
	using SBXMLSAMLCore;

	/// <summary>
	/// Holds data and processes AttributeAuthorityDescriptor element.
	/// </summary>
	public class TElSAMLAttributeAuthorityDescriptorElement : TElSAMLRoleDescriptorElement
	{
		/// <summary>
		/// Holds TElSAMLAttributeServiceElement objects built by LoadFromXML; SaveToXML casts every
		/// entry to TElSAMLElement, so anything added through AttributeServices must be one.
		/// </summary>
		protected internal SBLists.ArrayList FAttributeServices;

		protected internal SBLists.ArrayList FAssertionIDRequestServices;

		/// <summary>
		/// Plain text of each NameIDFormat child, in document order.
		/// </summary>
		protected internal SBStringList.TElStringList FNameIDFormats;

		protected internal SBStringList.TElStringList FAttributeProfiles;

		protected internal SBLists.ArrayList FAttributes;

		/// <summary>
		/// Shared by Clear and Destroy. The object lists go through FreeList and the string lists
		/// are cleared, but the list objects stay allocated, so Clear leaves the element ready for
		/// another load.
		/// </summary>
		internal void Cleanup()
		{
			SBXMLSAMLCore.__Global.FreeList(this.FAttributeServices);
			SBXMLSAMLCore.__Global.FreeList(this.FAssertionIDRequestServices);
			this.FNameIDFormats.Clear();
			this.FAttributeProfiles.Clear();
			SBXMLSAMLCore.__Global.FreeList(this.FAttributes);
		}

		public TElSAMLAttributeAuthorityDescriptorElement() : base()
		{
			this.FElementName = "AttributeAuthorityDescriptor";
			this.FAttributeServices = new SBLists.ArrayList();
			this.FAssertionIDRequestServices = new SBLists.ArrayList();
			this.FNameIDFormats = new SBStringList.TElStringList();
			this.FAttributeProfiles = new SBStringList.TElStringList();
			this.FAttributes = new SBLists.ArrayList();
		}

		/// <summary>
		/// Cleanup runs first to deal with list contents; then each list object is freed and its
		/// field set to nil, and base.Destroy runs last.
		/// </summary>
		public override void Destroy()
		{
			TElSAMLAttributeAuthorityDescriptorElement @self = this;
			@self.Cleanup();
			{
				object __temp_object = @self.FAttributeServices;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				@self.FAttributeServices = (SBLists.ArrayList)__temp_object;
			}
			{
				object __temp_object = @self.FAssertionIDRequestServices;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				@self.FAssertionIDRequestServices = (SBLists.ArrayList)__temp_object;
			}
			{
				object __temp_object = @self.FNameIDFormats;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				@self.FNameIDFormats = (SBStringList.TElStringList)__temp_object;
			}
			{
				object __temp_object = @self.FAttributeProfiles;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				@self.FAttributeProfiles = (SBStringList.TElStringList)__temp_object;
			}
			{
				object __temp_object = @self.FAttributes;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				@self.FAttributes = (SBLists.ArrayList)__temp_object;
			}
			base.Destroy();
		}

		public override void Clear()
		{
			TElSAMLAttributeAuthorityDescriptorElement @self = this;
			@self.Cleanup();
			base.Clear();
		}

		/// <summary>
		/// The base part is parsed first. Matches are appended to the existing lists without
		/// emptying them, so a repeat load without Clear adds to the earlier contents.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			SBXMLCore.TElXMLNamespaceMap Map = new SBXMLCore.TElXMLNamespaceMap();
			SBXMLCore.TElXMLNodeSet SSONodes = default(SBXMLCore.TElXMLNodeSet);
			SBXMLSAMLCore.TElSAMLElement E;
			int I;
			int C;
			try
			{
				Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				// A relative path with the md prefix selects direct child elements in the SAML 2.0
				// metadata namespace; the prefix has to be in the map before the query.
				SSONodes = Element.SelectNodes("md:AttributeService", Map);
				if (SSONodes != null)
				{
					C = SSONodes.Count - 1;
					I = 0;
					if (I <= C)
					{
						C++;
						do
						{
							E = new TElSAMLAttributeServiceElement();
							// Each node is cast to TElXMLDOMElement and parsed by the new service
							// object before the object is stored.
							E.LoadFromXML((SBXMLCore.TElXMLDOMElement)(SSONodes.get_NodeDefault(I)));
							this.FAttributeServices.Add(E);
							I++;
						}
						while (I != C);
					}
				}

			}
			finally
			{
				// The node set and namespace map are freed even if a child parse throws, which is
				// why each later block creates a fresh map.
				object __temp_object = SSONodes;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				SSONodes = (SBXMLCore.TElXMLNodeSet)__temp_object;
				__temp_object = Map;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				Map = (SBXMLCore.TElXMLNamespaceMap)__temp_object;
			}

			// Checked after the first block has freed its node set and map; when it throws, the
			// remaining lists are not read.
			if (this.FAttributeServices.Count < 1)
			{
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			}

			Map = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				SSONodes = Element.SelectNodes("md:AssertionIDRequestService", Map);
				if (SSONodes != null)
				{
					C = SSONodes.Count - 1;
					I = 0;
					if (I <= C)
					{
						C++;
						do
						{
							E = new TElSAMLAssertionIDRequestServiceElement();
							E.LoadFromXML((SBXMLCore.TElXMLDOMElement)(SSONodes.get_NodeDefault(I)));
							this.FAssertionIDRequestServices.Add(E);
							I++;
						}
						while (I != C);
					}
				}

			}
			finally
			{
				object __temp_object = SSONodes;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				SSONodes = (SBXMLCore.TElXMLNodeSet)__temp_object;
				__temp_object = Map;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				Map = (SBXMLCore.TElXMLNamespaceMap)__temp_object;
			}

			Map = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				SSONodes = Element.SelectNodes("md:NameIDFormat", Map);
				if (SSONodes != null)
				{
					C = SSONodes.Count - 1;
					I = 0;
					if (I <= C)
					{
						C++;
						do
						{
							// Only the text content is kept; any attributes on NameIDFormat are
							// not read.
							this.FNameIDFormats.Add(((SBXMLCore.TElXMLDOMElement)(SSONodes.get_NodeDefault(I))).TextContent);
							I++;
						}
						while (I != C);
					}
				}

			}
			finally
			{
				object __temp_object = SSONodes;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				SSONodes = (SBXMLCore.TElXMLNodeSet)__temp_object;
				__temp_object = Map;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				Map = (SBXMLCore.TElXMLNamespaceMap)__temp_object;
			}

			Map = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				SSONodes = Element.SelectNodes("md:AttributeProfile", Map);
				if (SSONodes != null)
				{
					C = SSONodes.Count - 1;
					I = 0;
					if (I <= C)
					{
						C++;
						do
						{
							this.FAttributeProfiles.Add(((SBXMLCore.TElXMLDOMElement)(SSONodes.get_NodeDefault(I))).TextContent);
							I++;
						}
						while (I != C);
					}
				}

			}
			finally
			{
				object __temp_object = SSONodes;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				SSONodes = (SBXMLCore.TElXMLNodeSet)__temp_object;
				__temp_object = Map;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				Map = (SBXMLCore.TElXMLNamespaceMap)__temp_object;
			}

			Map = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				// Attributes are in the SAML assertion namespace, not the metadata one, so this
				// block binds its own prefix.
				Map.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
				SSONodes = Element.SelectNodes("saml:Attribute", Map);
				if (SSONodes != null)
				{
					C = SSONodes.Count - 1;
					I = 0;
					if (I <= C)
					{
						C++;
						do
						{
							E = new SBXMLSAMLCore.TElSAMLAttributeElement();
							E.LoadFromXML((SBXMLCore.TElXMLDOMElement)(SSONodes.get_NodeDefault(I)));
							this.FAttributes.Add(E);
							I++;
						}
						while (I != C);
					}
				}

			}
			finally
			{
				object __temp_object = SSONodes;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				SSONodes = (SBXMLCore.TElXMLNodeSet)__temp_object;
				__temp_object = Map;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				Map = (SBXMLCore.TElXMLNamespaceMap)__temp_object;
			}

		}

		/// <summary>
		/// The base creates the element and writes the shared part; this class then appends its
		/// children in a fixed order.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Temp;
			int I;
			int C;
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			// Validation happens after base.SaveToXML, so on failure the element has already been
			// created in Document but nothing from this class has been appended.
			if (this.FAttributeServices.Count < 1)
			{
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			}

			C = this.FAttributeServices.Count - 1;
			I = 0;
			if (I <= C)
			{
				C++;
				do
				{
					// Child objects are saved through their one-argument SaveToXML, so Formatter
					// is not passed down.
					Temp = ((SBXMLSAMLCore.TElSAMLElement)this.FAttributeServices[I]).SaveToXML(Document);
					Result.AppendChild(Temp);
					I++;
				}
				while (I != C);
			}

			C = this.FAssertionIDRequestServices.Count - 1;
			I = 0;
			if (I <= C)
			{
				C++;
				do
				{
					Temp = ((SBXMLSAMLCore.TElSAMLElement)this.FAssertionIDRequestServices[I]).SaveToXML(Document);
					Result.AppendChild(Temp);
					I++;
				}
				while (I != C);
			}

			C = this.FNameIDFormats.Count - 1;
			I = 0;
			if (I <= C)
			{
				C++;
				do
				{
					// Created in the SAML 2.0 metadata namespace with FCustomPrefix, with the
					// stored string as its text.
					Temp = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "NameIDFormat", this.FCustomPrefix);
					Temp.TextContent = this.FNameIDFormats[I];
					Result.AppendChild(Temp);
					I++;
				}
				while (I != C);
			}

			C = this.FAttributeProfiles.Count - 1;
			I = 0;
			if (I <= C)
			{
				C++;
				do
				{
					Temp = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AttributeProfile", this.FCustomPrefix);
					Temp.TextContent = this.FAttributeProfiles[I];
					Result.AppendChild(Temp);
					I++;
				}
				while (I != C);
			}

			C = this.FAttributes.Count - 1;
			I = 0;
			if (I <= C)
			{
				C++;
				do
				{
					Temp = ((SBXMLSAMLCore.TElSAMLElement)this.FAttributes[I]).SaveToXML(Document);
					Result.AppendChild(Temp);
					I++;
				}
				while (I != C);
			}

			// The produced XML is traced only when a dumper exists and its level is not ddlNone.
			if (SBDumper.__Global.Dumper() != null && !SBDumper.__Global.Dumper().Level.Equals(SBDumper.TSBDumperDetailLevel.ddlNone) && Result != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAttributeAuthorityDescriptorElement", "SaveToXML", "Result: " + Result.InnerXML);
			}

			return Result;
		}

		public SBLists.ArrayList AttributeServices
		{
			get
			{
				return this.FAttributeServices;
			}
		}

		public SBLists.ArrayList AssertionIDRequestServices
		{
			get
			{
				return this.FAssertionIDRequestServices;
			}
		}

		public SBStringList.TElStringList NameIDFormats
		{
			get
			{
				return this.FNameIDFormats;
			}
		}

		public SBStringList.TElStringList AttributeProfiles
		{
			get
			{
				return this.FAttributeProfiles;
			}
		}

		public SBLists.ArrayList Attributes
		{
			get
			{
				return this.FAttributes;
			}
		}
	}
}
