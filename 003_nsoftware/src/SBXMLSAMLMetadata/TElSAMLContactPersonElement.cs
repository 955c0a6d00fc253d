/*
 * Converts a SAML metadata ContactPerson element between an XML DOM element and in-memory fields,
 * in both directions. LoadFromXML checks the element, calls Clear, and then reads the contactType
 * attribute, the foreign-namespace children of Extensions, the Company, GivenName and SurName
 * texts, and every EmailAddress and TelephoneNumber child. SaveToXML rebuilds the element from
 * those fields in a fixed child order. The extension list and the two string lists are created
 * once in the constructor. Cleanup only empties them, so one instance can be loaded many times;
 * Destroy frees the containers.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using SBUtils;
using SBXMLCore;
using SBCustomCertStorage;
using SBStrUtils;
using SBAlgorithmIdentifier;
using SBXMLSAMLCore;
namespace SBXMLSAMLMetadata
{
	#pragma warning disable 1591

	public class TElSAMLContactPersonElement : TElSAMLElement
	{
	#pragma warning restore 1591

		/// <summary>
		/// Parsed from the required contactType attribute by StrToContactType and written back with
		/// ContactTypeToStr. Cleanup does not reset it, so after Clear it keeps its old value until
		/// a load or the setter replaces it.
		/// </summary>
		protected internal TSBSAMLContactType FContactType;

		/// <summary>
		/// Holds one generic TElSAMLElement for each foreign-namespace element found under
		/// md:Extensions. Cleanup empties it through FreeList; the list object itself is freed only
		/// in Destroy.
		/// </summary>
		protected internal SBLists.ArrayList FExtensions;

		protected internal string FCompany;

		protected internal string FGivenName;

		protected internal string FSurName;

		/// <summary>
		/// EmailAddress texts, kept in the order the query returns them. Clear only empties this
		/// list; the list object lives until Destroy.
		/// </summary>
		protected internal SBStringList.TElStringList FEmailAddresses;

		protected internal SBStringList.TElStringList FTelephoneNumbers;

		/// <summary>
		/// Shared by Clear and Destroy. It releases the three strings and the extension items and
		/// empties both string lists, but keeps every container alive.
		/// </summary>
		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref this.FCompany);
			SBUtils.__Global.ReleaseString(ref this.FGivenName);
			SBUtils.__Global.ReleaseString(ref this.FSurName);
			SBXMLSAMLCore.__Global.FreeList(this.FExtensions);
			this.FEmailAddresses.Clear();
			this.FTelephoneNumbers.Clear();
		}

		public TElSAMLContactPersonElement()
		{
			this.FExtensions = new SBLists.ArrayList();
			this.FCompany = SBStrUtils.__Global.EmptyString;
			this.FGivenName = SBStrUtils.__Global.EmptyString;
			this.FSurName = SBStrUtils.__Global.EmptyString;
			this.FEmailAddresses = new SBStringList.TElStringList();
			this.FTelephoneNumbers = new SBStringList.TElStringList();
		}

		/// <summary>
		/// Cleanup runs first so the contents are released before their containers. Each container
		/// goes through an object temporary because FreeAndNil takes a ref object, and whatever it
		/// leaves there is cast back into the field.
		/// </summary>
		public override void Destroy()
		{
			this.Cleanup();
			object obj = this.FEmailAddresses;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FEmailAddresses = (SBStringList.TElStringList)obj;
			obj = this.FTelephoneNumbers;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FTelephoneNumbers = (SBStringList.TElStringList)obj;
			obj = this.FExtensions;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FExtensions = (SBLists.ArrayList)obj;
			base.Destroy();
		}

		public override void Clear()
		{
			this.Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Loading has no merge step: each call rebuilds every field from Element, so a second load
		/// does not add to the results of the first.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLContactPersonElement", "LoadFromXML", "Element: " + Element.InnerXML);
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			// Only the local name is compared. An element named ContactPerson in any namespace
			// passes this check.
			if (Element.LocalName != "ContactPerson")
				throw new EElSAMLError(725009, "Invalid XML element. (ContactPerson tag expected)");
			// Clearing before parsing keeps a reload from appending to the old lists. Any throw
			// after this point leaves the object cleared, with FXMLElement already pointing at
			// Element.
			this.Clear();
			this.FXMLElement = Element;
			// The attribute is looked up by its plain, unqualified name. If it is missing, loading
			// stops with an error.
			SBXMLCore.TElXMLDOMNode node = Element.Attributes.GetNamedItem("contactType");
			if (node != null)
				this.FContactType = __Global.StrToContactType(((SBXMLCore.TElXMLDOMAttr)node).Value);
			else
				throw new EElSAMLError(725009, "Invalid XML element. (contactType is empty)");
			SBXMLCore.TElXMLDOMElement child = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (child != null)
			{
				node = child.FirstChild;
				while (node != null)
				{
					// Only element nodes outside the metadata namespace become extensions. Text,
					// comments and md-namespace elements under Extensions are skipped.
					if ((node is SBXMLCore.TElXMLDOMElement) && (node.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:metadata"))
					{
						SBXMLSAMLCore.TElSAMLElement extension = new SBXMLSAMLCore.TElSAMLElement();
						extension.LoadFromXML((SBXMLCore.TElXMLDOMElement)node);
						this.FExtensions.Add(extension);
					}
					node = node.NextSibling;
				}
			}
			// When a child is absent, its field keeps whatever Cleanup left in it. When a child is
			// present, its TextContent is stored as is.
			child = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Company", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (child != null)
				this.FCompany = child.TextContent;
			child = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "GivenName", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (child != null)
				this.FGivenName = child.TextContent;
			child = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "SurName", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (child != null)
				this.FSurName = child.TextContent;
			// The map binds the "md" prefix to the metadata namespace URI, so the query matches
			// EmailAddress children whatever prefix the source document itself uses.
			SBXMLCore.TElXMLNamespaceMap namespaceMap = new SBXMLCore.TElXMLNamespaceMap();
			SBXMLCore.TElXMLNodeSet nodeSet = default(SBXMLCore.TElXMLNodeSet);
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				nodeSet = Element.SelectNodes("md:EmailAddress", namespaceMap);
				if (nodeSet != null)
				{
					// The do-while visits indices 0 through Count-1. For example, Count 3 gives
					// lastIndex 2, which becomes 3 after the increment, so the body runs for 0, 1
					// and 2. Count 0 fails the guard, so the body never runs.
					int lastIndex = nodeSet.Count - 1;
					int index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do
						{
							this.FEmailAddresses.Add(((SBXMLCore.TElXMLDOMElement)nodeSet.get_NodeDefault(index)).TextContent);
							index++;
						}
						while (!(index == lastIndex));
					}
				}
			}
			finally
			{
				// The finally frees the node set and the map even if a cast or an Add throws.
				object tmp = nodeSet;
				SBUtils.__Global.FreeAndNil(ref tmp);
				nodeSet = (SBXMLCore.TElXMLNodeSet)tmp;
				tmp = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tmp);
				namespaceMap = (SBXMLCore.TElXMLNamespaceMap)tmp;
			}
			// A new map is needed because the finally above has already freed the first one.
			namespaceMap = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				nodeSet = Element.SelectNodes("md:TelephoneNumber", namespaceMap);
				if (nodeSet != null)
				{
					int lastIndex = nodeSet.Count - 1;
					int index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do
						{
							this.FTelephoneNumbers.Add(((SBXMLCore.TElXMLDOMElement)nodeSet.get_NodeDefault(index)).TextContent);
							index++;
						}
						while (!(index == lastIndex));
					}
				}
			}
			finally
			{
				object tmp = nodeSet;
				SBUtils.__Global.FreeAndNil(ref tmp);
				nodeSet = (SBXMLCore.TElXMLNodeSet)tmp;
				tmp = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tmp);
				namespaceMap = (SBXMLCore.TElXMLNamespaceMap)tmp;
			}
		}

		/// <summary>
		/// Children are appended in the order Extensions, Company, GivenName, SurName,
		/// EmailAddress, TelephoneNumber, and that order is the child order of the output. Loading
		/// finds children by name, so it does not depend on this order.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLContactPersonElement", "SaveToXML", "Document: " + Document.InnerXML);
			// Every element created here uses the metadata namespace and the inherited
			// FCustomPrefix.
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "ContactPerson", this.FCustomPrefix);
			result.SetAttribute("contactType", __Global.ContactTypeToStr(this.FContactType));
			// The Extensions wrapper is written only when at least one extension exists, so an
			// empty list produces no empty Extensions element.
			if (this.FExtensions.Count > 0)
			{
				SBXMLCore.TElXMLDOMElement extensionsElement = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Extensions", this.FCustomPrefix);
				result.AppendChild(extensionsElement);
				int extLast = this.FExtensions.Count - 1;
				int extIndex = 0;
				if (extIndex <= extLast)
				{
					extLast++;
					do
					{
						SBXMLCore.TElXMLDOMElement extensionElement = ((SBXMLSAMLCore.TElSAMLElement)this.FExtensions[extIndex]).SaveToXML(Document);
						extensionsElement.AppendChild(extensionElement);
						extIndex++;
					}
					while (!(extIndex == extLast));
				}
			}
			// Null and empty strings are treated alike: both give length 0, and the Company
			// element is then omitted. GivenName and SurName below follow the same rule.
			string company = this.FCompany;
			int companyLength;
			if (company != null)
				companyLength = company.Length;
			else
				companyLength = 0;
			if (companyLength > 0)
			{
				SBXMLCore.TElXMLDOMElement companyElement = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Company", this.FCustomPrefix);
				companyElement.TextContent = this.FCompany;
				result.AppendChild(companyElement);
			}
			string givenName = this.FGivenName;
			int givenNameLength;
			if (givenName != null)
				givenNameLength = givenName.Length;
			else
				givenNameLength = 0;
			if (givenNameLength > 0)
			{
				SBXMLCore.TElXMLDOMElement givenNameElement = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "GivenName", this.FCustomPrefix);
				givenNameElement.TextContent = this.FGivenName;
				result.AppendChild(givenNameElement);
			}
			string surName = this.FSurName;
			int surNameLength;
			if (surName != null)
				surNameLength = surName.Length;
			else
				surNameLength = 0;
			if (surNameLength > 0)
			{
				SBXMLCore.TElXMLDOMElement surNameElement = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "SurName", this.FCustomPrefix);
				surNameElement.TextContent = this.FSurName;
				result.AppendChild(surNameElement);
			}
			// One EmailAddress element is written per list entry, using the same index loop as
			// loading. An empty list writes none.
			int emailLast = this.FEmailAddresses.Count - 1;
			int emailIndex = 0;
			if (emailIndex <= emailLast)
			{
				emailLast++;
				do
				{
					SBXMLCore.TElXMLDOMElement emailElement = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "EmailAddress", this.FCustomPrefix);
					emailElement.TextContent = this.FEmailAddresses[emailIndex];
					result.AppendChild(emailElement);
					emailIndex++;
				}
				while (!(emailIndex == emailLast));
			}
			int phoneLast = this.FTelephoneNumbers.Count - 1;
			int phoneIndex = 0;
			if (phoneIndex <= phoneLast)
			{
				phoneLast++;
				do
				{
					SBXMLCore.TElXMLDOMElement phoneElement = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "TelephoneNumber", this.FCustomPrefix);
					phoneElement.TextContent = this.FTelephoneNumbers[phoneIndex];
					result.AppendChild(phoneElement);
					phoneIndex++;
				}
				while (!(phoneIndex == phoneLast));
			}
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (result != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLContactPersonElement", "SaveToXML", "Result: " + result.InnerXML);
			return result;
		}

		public TSBSAMLContactType ContactType
		{
			get { return FContactType; }
			set { FContactType = value; }
		}

		/// <summary>
		/// Returns the live list. Items added here by callers are serialized by SaveToXML and
		/// released by the same FreeList call in Cleanup.
		/// </summary>
		public SBLists.ArrayList Extensions
		{
			get { return FExtensions; }
		}

		public string Company
		{
			get { return FCompany; }
			set { FCompany = value; }
		}

		public string GivenName
		{
			get { return FGivenName; }
			set { FGivenName = value; }
		}

		public string SurName
		{
			get { return FSurName; }
			set { FSurName = value; }
		}

		/// <summary>
		/// Returns the live list, not a copy, so edits made through it appear in the next
		/// SaveToXML.
		/// </summary>
		public SBStringList.TElStringList EmailAddresses
		{
			get { return FEmailAddresses; }
		}

		public SBStringList.TElStringList TelephoneNumbers
		{
			get { return FTelephoneNumbers; }
		}
	}
}
