/*
 * Reads and writes an IDPSSODescriptor metadata element on top of the SSO descriptor base type.
 * LoadFromXML takes the metadata namespace from the element itself and reads the optional
 * WantAuthnRequestsSigned attribute. It then gathers SingleSignOnService,
 * AssertionIDRequestService, NameIDMappingService, AttributeProfile and SAML assertion Attribute
 * children into lists of element objects or strings. SaveToXML writes the attribute only when
 * FUseWantAuthnRequestsSigned is set and appends the children back in a fixed order. At least one
 * SingleSignOnService is required in both directions; otherwise error 725009 is thrown.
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
	/// Holds data and processes IDPSSODescriptor element.
	/// </summary>
	public class TElSAMLIDPSSODescriptorElement : TElSAMLSSODescriptorType
	{
		/// <summary>
		/// Value of WantAuthnRequestsSigned; it reaches the output only when
		/// FUseWantAuthnRequestsSigned is true.
		/// </summary>
		protected internal bool FWantAuthnRequestsSigned;

		/// <summary>
		/// Records whether the attribute is present. LoadFromXML sets it when the attribute is
		/// found, and SaveToXML checks it before writing the attribute.
		/// </summary>
		protected internal bool FUseWantAuthnRequestsSigned;

		protected internal SBLists.ArrayList FSingleSignOnServices;

		protected internal SBLists.ArrayList FNameIDMappingServices;

		protected internal SBLists.ArrayList FAssertionIDRequestServices;

		protected internal SBStringList.TElStringList FAttributeProfiles;

		protected internal SBLists.ArrayList FAttributes;

		/// <summary>
		/// Used by Clear and Destroy. It resets the presence flag, passes the object lists to
		/// FreeList and clears the profile strings, keeping every list object allocated for later
		/// loads. FWantAuthnRequestsSigned keeps its value, but it is not written while the flag is
		/// false.
		/// </summary>
		internal void Cleanup()
		{
			this.FUseWantAuthnRequestsSigned = false;
			this.FUseWantAuthnRequestsSigned = false;
			SBXMLSAMLCore.__Global.FreeList(this.FSingleSignOnServices);
			SBXMLSAMLCore.__Global.FreeList(this.FNameIDMappingServices);
			SBXMLSAMLCore.__Global.FreeList(this.FAssertionIDRequestServices);
			SBXMLSAMLCore.__Global.FreeList(this.FAttributes);
			this.FAttributeProfiles.Clear();
		}

		public TElSAMLIDPSSODescriptorElement() : base()
		{
			this.FElementName = "IDPSSODescriptor";
			this.FUseWantAuthnRequestsSigned = false;
			this.FUseWantAuthnRequestsSigned = false;
			this.FSingleSignOnServices = new SBLists.ArrayList();
			this.FNameIDMappingServices = new SBLists.ArrayList();
			this.FAssertionIDRequestServices = new SBLists.ArrayList();
			this.FAttributeProfiles = new SBStringList.TElStringList();
			this.FAttributes = new SBLists.ArrayList();
		}

		/// <summary>
		/// After Cleanup, each list is freed and set to nil, and the element name string is
		/// released before base.Destroy.
		/// </summary>
		public override void Destroy()
		{
			TElSAMLIDPSSODescriptorElement @self = this;
			@self.Cleanup();
			{
				object __temp_object = @self.FSingleSignOnServices;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				@self.FSingleSignOnServices = (SBLists.ArrayList)__temp_object;
			}
			{
				object __temp_object = @self.FNameIDMappingServices;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				@self.FNameIDMappingServices = (SBLists.ArrayList)__temp_object;
			}
			{
				object __temp_object = @self.FAssertionIDRequestServices;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				@self.FAssertionIDRequestServices = (SBLists.ArrayList)__temp_object;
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
			SBUtils.__Global.ReleaseString(ref @self.FElementName);
			base.Destroy();
		}

		public override void Clear()
		{
			TElSAMLIDPSSODescriptorElement @self = this;
			@self.Cleanup();
			base.Clear();
		}

		/// <summary>
		/// The base part is parsed first. Children are appended to the existing lists, which are
		/// not emptied here.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			string ns;
			// An element in the SAML 2.0 or 1.1 metadata namespace keeps its own namespace for
			// child lookups; any other namespace, or none, falls back to SAML 2.0. For an element
			// read in the 1.1 namespace, md below binds to 1.1, so children in that namespace are
			// found.
			if (Element.NamespaceURI != "")
			{
				if (SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:2.0:metadata") || SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:1.1:metadata"))
				{
					ns = Element.NamespaceURI;
				}
				else
				{
					ns = "urn:oasis:names:tc:SAML:2.0:metadata";
				}
			}
			else
			{
				ns = "urn:oasis:names:tc:SAML:2.0:metadata";
			}

			{
				// Looked up by its plain name; when the attribute is absent, neither field is
				// touched and earlier values remain.
				SBXMLCore.TElXMLDOMAttr One = (SBXMLCore.TElXMLDOMAttr)(Element.Attributes.GetNamedItem("WantAuthnRequestsSigned"));
				if (One != null)
				{
					// Parsed through XMLStrToBool; the presence flag records that the document
					// carried the attribute, so a later save writes it back.
					this.FWantAuthnRequestsSigned = SBXMLSAMLCore.__Global.XMLStrToBool(One.Value);
					this.FUseWantAuthnRequestsSigned = true;
				}

			}

			SBXMLCore.TElXMLNamespaceMap Map = new SBXMLCore.TElXMLNamespaceMap();
			SBXMLCore.TElXMLNodeSet SSONodes = default(SBXMLCore.TElXMLNodeSet);
			SBXMLSAMLCore.TElSAMLElement E;
			int I;
			int C;
			try
			{
				Map.AddNamespace("md", ns);
				SSONodes = Element.SelectNodes("md:SingleSignOnService", Map);
				if (SSONodes != null)
				{
					C = SSONodes.Count - 1;
					I = 0;
					if (I <= C)
					{
						C++;
						do
						{
							E = new TElSAMLSingleSignOnServiceElement();
							E.LoadFromXML((SBXMLCore.TElXMLDOMElement)(SSONodes.get_NodeDefault(I)));
							this.FSingleSignOnServices.Add(E);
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

			// Checked before any other child list is read; the finally block has already freed the
			// node set and map.
			if (this.FSingleSignOnServices.Count < 1)
			{
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			}

			Map = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				Map.AddNamespace("md", ns);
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
				Map.AddNamespace("md", ns);
				// Read after AssertionIDRequestService, and SaveToXML writes the two lists in the
				// same relative order.
				SSONodes = Element.SelectNodes("md:NameIDMappingService", Map);
				if (SSONodes != null)
				{
					C = SSONodes.Count - 1;
					I = 0;
					if (I <= C)
					{
						C++;
						do
						{
							E = new TElSAMLNameIDMappingServiceElement();
							E.LoadFromXML((SBXMLCore.TElXMLDOMElement)(SSONodes.get_NodeDefault(I)));
							this.FNameIDMappingServices.Add(E);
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
				Map.AddNamespace("md", ns);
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
				// Attribute children are always looked up in the SAML 2.0 assertion namespace,
				// whatever namespace was chosen for md.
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

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Temp;
			int I;
			int C;
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			// Setting WantAuthnRequestsSigned alone does not emit the attribute;
			// UseWantAuthnRequestsSigned must be true as well.
			if (this.FUseWantAuthnRequestsSigned)
			{
				Result.SetAttribute("WantAuthnRequestsSigned", SBXMLSAMLCore.__Global.BoolToXMLStr(this.FWantAuthnRequestsSigned));
			}

			// Checked after the base has built the element and the attribute is set, but before
			// any child is appended.
			if (this.FSingleSignOnServices.Count < 1)
			{
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			}

			C = this.FSingleSignOnServices.Count - 1;
			I = 0;
			if (I <= C)
			{
				C++;
				do
				{
					Temp = ((SBXMLSAMLCore.TElSAMLElement)this.FSingleSignOnServices[I]).SaveToXML(Document);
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

			C = this.FNameIDMappingServices.Count - 1;
			I = 0;
			if (I <= C)
			{
				C++;
				do
				{
					Temp = ((SBXMLSAMLCore.TElSAMLElement)this.FNameIDMappingServices[I]).SaveToXML(Document);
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
					// AttributeProfile output always uses the SAML 2.0 metadata namespace with
					// FCustomPrefix, even when the element was loaded from the 1.1 namespace.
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

			// The result is traced only when a dumper exists and its level is not ddlNone.
			if (SBDumper.__Global.Dumper() != null && !SBDumper.__Global.Dumper().Level.Equals(SBDumper.TSBDumperDetailLevel.ddlNone) && Result != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLIDPSSODescriptorElement", "SaveToXML", "Result: " + Result.InnerXML);
			}

			return Result;
		}

		public bool WantAuthnRequestsSigned
		{
			get
			{
				return this.FWantAuthnRequestsSigned;
			}

			set
			{
				this.FWantAuthnRequestsSigned = value;
			}
		}

		/// <summary>
		/// Controls whether SaveToXML writes WantAuthnRequestsSigned, so it has to be set together
		/// with WantAuthnRequestsSigned when metadata is built in code.
		/// </summary>
		public bool UseWantAuthnRequestsSigned
		{
			get
			{
				return this.FUseWantAuthnRequestsSigned;
			}

			set
			{
				this.FUseWantAuthnRequestsSigned = value;
			}
		}

		/// <summary>
		/// Returned by reference, so changes made through it are what SaveToXML writes. It must
		/// hold at least one entry for SaveToXML to succeed.
		/// </summary>
		public SBLists.ArrayList SingleSignOnServices
		{
			get
			{
				return this.FSingleSignOnServices;
			}
		}

		public SBLists.ArrayList NameIDMappingServices
		{
			get
			{
				return this.FNameIDMappingServices;
			}
		}

		public SBLists.ArrayList AssertionIDRequestServices
		{
			get
			{
				return this.FAssertionIDRequestServices;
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
