/*
 * Converts a SAML metadata Organization element to and from four lists: foreign-namespace
 * extensions, and the child elements OrganizationName, OrganizationDisplayName and
 * OrganizationURL. LoadFromXML clears the lists, loads each of the three child kinds through its
 * own element class, and requires at least one of each. SaveToXML writes Extensions first and then
 * the three lists in that order. On save, only the name list is required to be non-empty. The
 * lists are created in the constructor and only emptied by Cleanup, which lets one instance be
 * reloaded; Destroy frees the lists themselves.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using SBUtils;
using SBXMLCore;
using SBXMLSAMLCore;
using SBCustomCertStorage;
using SBStrUtils;
using SBAlgorithmIdentifier;

namespace SBXMLSAMLMetadata
{
	#pragma warning disable 1591

	public class TElSAMLOrganizationElement : TElSAMLElement
	{
	#pragma warning restore 1591

		/// <summary>
		/// Each of these lists holds element objects that are emptied through FreeList in Cleanup.
		/// The names list is filled with TElSAMLOrganizationNameElement items, the display names
		/// list with TElSAMLOrganizationDisplayNameElement items and the URLs list with
		/// TElSAMLOrganizationURLElement items.
		/// </summary>
		protected internal SBLists.ArrayList FExtensions;

		protected internal SBLists.ArrayList FOrganizationNames;

		protected internal SBLists.ArrayList FOrganizationDisplayNames;

		protected internal SBLists.ArrayList FOrganizationURLs;

		/// <summary>
		/// Empties all four lists but keeps the list objects. Clear and Destroy both call it.
		/// </summary>
		internal void Cleanup()
		{
			SBXMLSAMLCore.__Global.FreeList(this.FExtensions);
			SBXMLSAMLCore.__Global.FreeList(this.FOrganizationNames);
			SBXMLSAMLCore.__Global.FreeList(this.FOrganizationDisplayNames);
			SBXMLSAMLCore.__Global.FreeList(this.FOrganizationURLs);
		}

		public TElSAMLOrganizationElement()
		{
			this.FExtensions = new SBLists.ArrayList();
			this.FOrganizationNames = new SBLists.ArrayList();
			this.FOrganizationDisplayNames = new SBLists.ArrayList();
			this.FOrganizationURLs = new SBLists.ArrayList();
		}

		/// <summary>
		/// Cleanup releases the items before each list object is freed. Each list goes through an
		/// object temporary for the ref parameter, and the result is cast back into its field.
		/// </summary>
		public override void Destroy()
		{
			this.Cleanup();
			object obj = this.FExtensions;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FExtensions = (SBLists.ArrayList)obj;
			obj = this.FOrganizationNames;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FOrganizationNames = (SBLists.ArrayList)obj;
			obj = this.FOrganizationDisplayNames;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FOrganizationDisplayNames = (SBLists.ArrayList)obj;
			obj = this.FOrganizationURLs;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FOrganizationURLs = (SBLists.ArrayList)obj;
			base.Destroy();
		}

		public override void Clear()
		{
			this.Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Loading has three phases with the same shape: query the children by name, load each one,
		/// and then reject the element if none was found. A failure in a later phase leaves the
		/// lists filled by earlier phases in place.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLOrganizationElement", "LoadFromXML", "Element: " + Element.InnerXML);
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			// Only the local name is checked. The namespace of Element is not compared.
			if (Element.LocalName != "Organization")
				throw new EElSAMLError(725009, "Invalid XML element. (Organization tag expected)");
			this.Clear();
			this.FXMLElement = Element;
			// Only element nodes whose namespace is not the metadata namespace become generic
			// extension elements. Text and md-namespace nodes are skipped.
			SBXMLCore.TElXMLDOMElement extensionsElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (extensionsElement != null)
			{
				SBXMLCore.TElXMLDOMNode node = extensionsElement.FirstChild;
				while (node != null)
				{
					if ((node is SBXMLCore.TElXMLDOMElement) && (node.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:metadata"))
					{
						SBXMLSAMLCore.TElSAMLElement extension = new SBXMLSAMLCore.TElSAMLElement();
						extension.LoadFromXML((SBXMLCore.TElXMLDOMElement)node);
						this.FExtensions.Add(extension);
					}
					node = node.NextSibling;
				}
			}
			// The "md" prefix is bound to the metadata namespace, so the query finds
			// OrganizationName children whatever prefix the document uses.
			SBXMLCore.TElXMLNamespaceMap namespaceMap = new SBXMLCore.TElXMLNamespaceMap();
			SBXMLCore.TElXMLNodeSet nodeSet = default(SBXMLCore.TElXMLNodeSet);
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				nodeSet = Element.SelectNodes("md:OrganizationName", namespaceMap);
				SBXMLSAMLCore.TElSAMLElement nameElement;
				if (nodeSet != null)
				{
					// The loop covers indices 0 through Count-1. For example, Count 2 gives
					// lastIndex 1, raised to 2, so the body runs for 0 and 1. Count 0 skips the
					// loop.
					int lastIndex = nodeSet.Count - 1;
					int index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do
						{
							nameElement = new TElSAMLOrganizationNameElement();
							// Each child is loaded by its own element class, so an error in one
							// child stops the loop; the children already added stay in the list.
							nameElement.LoadFromXML((SBXMLCore.TElXMLDOMElement)nodeSet.get_NodeDefault(index));
							this.FOrganizationNames.Add(nameElement);
							index++;
						}
						while (!(index == lastIndex));
					}
				}
			}
			finally
			{
				// The node set and the map are freed even when a child load throws.
				object tmp = nodeSet;
				SBUtils.__Global.FreeAndNil(ref tmp);
				nodeSet = (SBXMLCore.TElXMLNodeSet)tmp;
				tmp = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tmp);
				namespaceMap = (SBXMLCore.TElXMLNamespaceMap)tmp;
			}
			// This check runs after the finally, so the query objects are already freed when the
			// error is thrown.
			if (this.FOrganizationNames.Count < 1)
				throw new EElSAMLError(725009, "Invalid XML element. (OrganizationNames is empty)");
			// A new map replaces the one freed above, and the same query pattern repeats for
			// display names.
			namespaceMap = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				nodeSet = Element.SelectNodes("md:OrganizationDisplayName", namespaceMap);
				SBXMLSAMLCore.TElSAMLElement displayNameElement;
				if (nodeSet != null)
				{
					int lastIndex = nodeSet.Count - 1;
					int index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do
						{
							displayNameElement = new TElSAMLOrganizationDisplayNameElement();
							displayNameElement.LoadFromXML((SBXMLCore.TElXMLDOMElement)nodeSet.get_NodeDefault(index));
							this.FOrganizationDisplayNames.Add(displayNameElement);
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
			// A document with names but no display names fails here, with the names list already
			// filled.
			if (this.FOrganizationDisplayNames.Count < 1)
				throw new EElSAMLError(725009, "Invalid XML element. (OrganizationDisplayNames is empty)");
			namespaceMap = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				nodeSet = Element.SelectNodes("md:OrganizationURL", namespaceMap);
				SBXMLSAMLCore.TElSAMLElement urlElement;
				if (nodeSet != null)
				{
					int lastIndex = nodeSet.Count - 1;
					int index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do
						{
							urlElement = new TElSAMLOrganizationURLElement();
							urlElement.LoadFromXML((SBXMLCore.TElXMLDOMElement)nodeSet.get_NodeDefault(index));
							this.FOrganizationURLs.Add(urlElement);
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
			// Loading requires at least one URL as well.
			if (this.FOrganizationURLs.Count < 1)
				throw new EElSAMLError(725009, "Invalid XML element. (OrganizationURLs is empty)");
		}

		/// <summary>
		/// Extensions are written first, then every name, display name and URL, each produced by
		/// the item's own SaveToXML and appended in list order.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLOrganizationElement", "SaveToXML", "Document: " + Document.InnerXML);
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Organization", this.FCustomPrefix);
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
			// Saving requires only a non-empty names list. Display names and URLs are written only
			// when present, so an object loaded successfully always passes, but one built in code
			// may save without them.
			if (this.FOrganizationNames.Count < 1)
				throw new EElSAMLError(725009, "Invalid XML element. (OrganizationNames)");
			int nameLast = this.FOrganizationNames.Count - 1;
			int nameIndex = 0;
			if (nameIndex <= nameLast)
			{
				nameLast++;
				do
				{
					SBXMLCore.TElXMLDOMElement nameElement = ((SBXMLSAMLCore.TElSAMLElement)this.FOrganizationNames[nameIndex]).SaveToXML(Document);
					result.AppendChild(nameElement);
					nameIndex++;
				}
				while (!(nameIndex == nameLast));
			}
			// The Count > 0 test and the loop guard both skip empty lists, so an empty list adds
			// no children.
			if (this.FOrganizationDisplayNames.Count > 0)
			{
				int displayNameLast = this.FOrganizationDisplayNames.Count - 1;
				int displayNameIndex = 0;
				if (displayNameIndex <= displayNameLast)
				{
					displayNameLast++;
					do
					{
						SBXMLCore.TElXMLDOMElement displayNameElement = ((SBXMLSAMLCore.TElSAMLElement)this.FOrganizationDisplayNames[displayNameIndex]).SaveToXML(Document);
						result.AppendChild(displayNameElement);
						displayNameIndex++;
					}
					while (!(displayNameIndex == displayNameLast));
				}
			}
			if (this.FOrganizationURLs.Count > 0)
			{
				int urlLast = this.FOrganizationURLs.Count - 1;
				int urlIndex = 0;
				if (urlIndex <= urlLast)
				{
					urlLast++;
					do
					{
						SBXMLCore.TElXMLDOMElement urlElement = ((SBXMLSAMLCore.TElSAMLElement)this.FOrganizationURLs[urlIndex]).SaveToXML(Document);
						result.AppendChild(urlElement);
						urlIndex++;
					}
					while (!(urlIndex == urlLast));
				}
			}
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (result != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLOrganizationElement", "SaveToXML", "Result: " + result.InnerXML);
			return result;
		}

		/// <summary>
		/// Each property returns its live list. Items added here are saved, and they are released
		/// by Cleanup like loaded items.
		/// </summary>
		public SBLists.ArrayList Extensions
		{
			get { return FExtensions; }
		}

		public SBLists.ArrayList OrganizationNames
		{
			get { return FOrganizationNames; }
		}

		public SBLists.ArrayList OrganizationDisplayNames
		{
			get { return FOrganizationDisplayNames; }
		}

		public SBLists.ArrayList OrganizationURLs
		{
			get { return FOrganizationURLs; }
		}
	}
}
