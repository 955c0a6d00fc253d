/*
 * Turns OData service metadata and single feed entries into objects, and writes entries back out
 * as Atom XML or JSON. The metadata classes all build on XMLNSHandler and read from a shared
 * HandleXML cursor that the caller has already placed on the element. Each constructor saves that
 * cursor's XPath, probes child paths, and restores the XPath before it returns, so constructors
 * can be nested. ODataEntry wraps either a JSON node tree or an Atom element. It builds its flat
 * list of slash-named PropertyValue records and its links only when first asked, and caches them
 * until setEntryXml or setProperty clears them. toAtom and toJson sort that list by name and
 * rebuild nesting from the shared path segments, using ODataJsonWriter for the JSON output.
 */
using System;
using System.Globalization;
using System.Text;

namespace ipworksodata {
	/// <summary>
	/// Metadata element that owns Property children, such as an entity or complex type; each child
	/// becomes an ODataMProperty in document order.
	/// </summary>
	internal class ODataMHandler : XMLNSHandler {
		public ObjectList getProperties() {
			return this.properties;
		}

		private ObjectList properties = new ObjectList();

		/// <summary>
		/// Each ODataMProperty is built from the cursor as the exists probe leaves it. The saved
		/// xpath is set back afterwards so that callers and subclasses start again from this
		/// element.
		/// </summary>
		public ODataMHandler(string fullName, HandleXML xml, int version) : base(fullName, xml, version) {
			string xpath = xml.getXPath();
			int index = 1;
			// XPath positions start at 1, and the loop stops at the first missing index, so
			// Property[1] through Property[n] are read with no gaps.
			while (xml.exists(xpath + "/Property[" + index + "]")) {
				this.properties.Add((object)(new ODataMProperty(this.getFullName(), xml, version)));
				index++;
			}

			xml.setXPath(xpath);
		}
	}

	/// <summary>
	/// Adds the entity key, as a list of property names, and the navigation properties to the
	/// Property list that the base class reads.
	/// </summary>
	internal sealed class ODataMEntityType : ODataMHandler {
		public string[] getKeyProps() {
			return this.keyProps;
		}

		public ObjectList getNavProps() {
			return this.navProps;
		}

		/// <summary>
		/// Stays null, not an empty array, when the type has no Key/PropertyRef children, so
		/// callers of getKeyProps must check for null.
		/// </summary>
		private string[] keyProps = null;
		private ObjectList navProps = new ObjectList();

		/// <summary>
		/// The base constructor has already read the Property children and restored the cursor.
		/// That is why xpath read here is again this element.
		/// </summary>
		public ODataMEntityType(string fullName, HandleXML xml, int version) : base(fullName, xml, version) {
			string xpath = xml.getXPath();
			int index = 1;
			ObjectList keys = new ObjectList();
			while (xml.exists(xpath + "/Key/PropertyRef[" + index + "]")) {
				// Name is read at the cursor as the PropertyRef probe leaves it, so the keys are
				// gathered in PropertyRef[1..n] order.
				keys.Add((object)xml.getAttrValue("Name"));
				index++;
			}

			if (keys.Count > 0) {
				this.keyProps = new string[keys.Count];
				for (int t = 0; t < keys.Count; t++)
					this.keyProps[t] = (string)keys[t];
			}

			index = 1;
			// Same 1-based probing as for Property, this time for NavigationProperty children. The
			// element version is passed on, so each child picks its version-specific attributes.
			while (xml.exists(xpath + "/NavigationProperty[" + index + "]")) {
				this.navProps.Add((object)(new ODataMNavigationProperty(this.getFullName(), xml, version)));
				index++;
			}

			xml.setXPath(xpath);
		}
	}

	/// <summary>
	/// Version-1 association that holds exactly its first two End children. Any further End
	/// elements are not read.
	/// </summary>
	internal sealed class ODataMAssociation : XMLNSHandler {
		private ODataMAssociationEnd first;
		private ODataMAssociationEnd second;
		/// <summary>
		/// Version is fixed at 1, so the base constructor also reads the Documentation Summary and
		/// LongDescription of the association.
		/// </summary>
		public ODataMAssociation(string fullName, HandleXML xml) : base(fullName, xml, 1) {
			string xpath = xml.getXPath();
			xml.setXPath(xpath + "/End[1]");
			this.first = new ODataMAssociationEnd(this.getFullName(), xml);
			xml.setXPath(xpath + "/End[2]");
			this.second = new ODataMAssociationEnd(this.getFullName(), xml);
			xml.setXPath(xpath);
		}

		/// <summary>
		/// Compares role with the first end and then the second. If both ends carry the same role
		/// the first end wins, and a role matching neither gives null.
		/// </summary>
		public ODataMAssociationEnd getEnd(string role) {
			if (ODataUtils.compare(role, this.first.getRole()))
				return this.first;
			else if (ODataUtils.compare(role, this.second.getRole()))
				return this.second;
			else
				return null;
		}
	}

	internal sealed class ODataMAssociationEnd : XMLNSHandler {
		private string role = "";
		private string type = "";
		/// <summary>
		/// Multiplicity code: 1 for "1", 2 for "*", and 0 for anything else, such as "0..1" or a
		/// missing attribute.
		/// </summary>
		private int multiplicity = 0;
		/// <summary>
		/// Delete action code: 1 when OnDelete has Action "Cascade", otherwise 0. It also stays 0
		/// when there is no OnDelete child.
		/// </summary>
		private int action = 0;
		public ODataMAssociationEnd(string fullName, HandleXML xml) : base(fullName, xml, 1) {
			string xpath = xml.getXPath();
			this.role = xml.getAttrValue("Role");
			this.type = xml.getAttrValue("Type");
			string t = xml.getAttrValue("Multiplicity");
			if (ODataUtils.compare(t, "1")) {
				this.multiplicity = 1;
			}
			else if (ODataUtils.compare(t, "*")) {
				this.multiplicity = 2;
			}
			else {
				this.multiplicity = 0;
			}

			// Action is read at the cursor after the OnDelete probe, and the saved xpath is
			// restored below.
			if (xml.exists(xml.getXPath() + "/OnDelete")) {
				string j = xml.getAttrValue("Action");
				if (ODataUtils.compare(j, "Cascade")) {
					this.action = 1;
				}
				else {
					this.action = 0;
				}
			}

			xml.setXPath(xpath);
		}

		public string getRole() {
			return this.role;
		}

		/// <summary>
		/// Returns the stored Type with this end's fullName namespace prefix removed through
		/// extractTypeMetadata. A type in another namespace comes back unchanged.
		/// </summary>
		public string getType() {
			return this.extractTypeMetadata(this.type);
		}
		public int getMultiplicity() {
			return this.multiplicity;
		}
		public int getAction() {
			return this.action;
		}
	}

	/// <summary>
	/// Every getter below checks isJson first. JSON entries read jsonNode, and Atom entries fall
	/// back to the base class and entryNode, so one instance serves one format only.
	/// </summary>
	internal sealed class ODataEntry : ODataEntryBase {
		/// <summary>
		/// A null properties or links value means "not built yet". The lazy getters fill them in,
		/// and setEntryXml and setProperty set them back to null.
		/// </summary>
		private ObjectList properties = null;
		private ObjectList links = null;
		/// <summary>
		/// For editLink and etag, null means not looked up yet. getEditLink and getETag set ""
		/// before scanning links, so a missing value is not searched for again.
		/// </summary>
		private string editLink = null;
		private string etag = null;
		private string pathPrefix = null;
		private bool isJson = false;
		private JsonNode jsonNode = null;
		/// <summary>
		/// Number placed in parentheses when an id has to be made from the metadata context.
		/// </summary>
		private int entryIndex = 0;
		private string qualifiedName = "";
		private int metadataFormat = METADATA_MINIMAL;
		private string metadataContext = null;

		internal ODataEntry(JsonNode node, int index, string qualifiedName, string pathPrefix, int metadataFormat, string metadataContext, string editLink) {
			this.pathPrefix = pathPrefix;
			this.jsonNode = node;
			this.entryIndex = index;
			this.qualifiedName = qualifiedName;
			this.metadataFormat = metadataFormat;
			this.metadataContext = metadataContext;
			this.editLink = editLink;
			this.isJson = true;
		}

		/// <summary>
		/// Case-sensitive substring search in which "full" is checked before "none". For example,
		/// "application/json;odata.metadata=full" gives METADATA_FULL, while a type with no such
		/// parameter, or with "minimal", gives METADATA_MINIMAL.
		/// </summary>
		public static int getMetadataFormat(string contentType) {
			if (contentType.IndexOf("odata.metadata=full", StringComparison.Ordinal) >= 0) {
				return METADATA_FULL;
			}
			else if (contentType.IndexOf("odata.metadata=none", StringComparison.Ordinal) >= 0) {
				return METADATA_NONE;
			}
			else {
				return METADATA_MINIMAL;
			}
		}

		public bool isJsonFormat() {
			return this.isJson;
		}

		public override string getElementValue(string name) {
			if (this.isJson)
				return this.findValue(name);
			else
				return base.getElementValue(name);
		}

		public override string getId() {
			if (this.isJson) {
				if (this.metadataFormat == METADATA_FULL)
					return this.findValue(ODATA_ID);
				else
					return this.buildIdFromContext();
			}
			else
				return base.getId();
		}

		public override string getTitle() {
			if (this.isJson)
				return this.findValue(TITLE_NODE);
			else
				return base.getTitle();
		}

		public override string getQualifiedName() {
			if (this.isJson)
				return this.qualifiedName;
			else
				return base.getQualifiedName();
		}

		public override string getCategory() {
			if (this.isJson)
				return this.findValue(ODATA_TYPE);
			else
				return base.getCategory();
		}

		public ObjectList getLinks() {
			if (this.isJson)
				return this.getJsonLinks();
			else
				return this.getAtomLinks();
		}

		public ObjectList getProperties() {
			if (this.isJson)
				return this.getJsonProperties();
			else
				return this.getAtomProperties();
		}

		/// <summary>
		/// Built once from jsonNode. If jsonNode is null, nothing is built and the result is null
		/// rather than an empty list.
		/// </summary>
		public ObjectList getJsonProperties() {
			if (this.properties == null && this.jsonNode != null) {
				this.properties = new ObjectList();
				if (this.jsonNode != null) {
					this.createJsonValues(this.jsonNode, "");
				}
			}

			return this.properties;
		}

		public ObjectList getJsonLinks() {
			if (this.links == null) {
				this.links = new ObjectList();
				if (this.jsonNode != null) {
					for (JsonNode node = this.jsonNode.getFirstChild(); node != null; node = node.getNextSibling()) {
						string name = node.getName();
						string value = node.getValue();
						if (!TextUtils.isNullOrEmpty(name) && name[0] == '@') {
							if (name.Equals(ODATA_ETAG)) {
								// The first non-empty etag found wins. getETag sets etag to ""
								// before calling here, and that still counts as empty, so the
								// check lets the first value in.
								if (!ODataUtils.isNullOrEmpty(value) && ODataUtils.isNullOrEmpty(this.etag)) {
									this.etag = value;
								}
							}
							else if (name.Equals(ODATA_EDIT_LINK)) {
								this.editLink = value;
								// The etag is searched only from the edit-link annotation onward
								// through its later siblings. An @odata.etag that appears earlier
								// is caught by the first branch instead.
								string tag = this.findSiblingValue(node, ODATA_ETAG);
								if (!ODataUtils.isNullOrEmpty(tag) && ODataUtils.isNullOrEmpty(this.etag)) {
									this.etag = tag;
								}
							}
							else if (name.Equals(ODATA_MEDIA_EDIT_LINK)) {
								string tag = this.findSiblingValue(node, ODATA_MEDIA_ETAG);
								if (!ODataUtils.isNullOrEmpty(tag) && ODataUtils.isNullOrEmpty(this.etag)) {
									this.etag = tag;
								}
							}
						}
					}
				}
			}

			return this.links;
		}

		/// <summary>
		/// Scans forward from start itself. Earlier siblings are never seen, and null means there
		/// was no match.
		/// </summary>
		private string findSiblingValue(JsonNode start, string name) {
			for (JsonNode node = start; node != null; node = node.getNextSibling()) {
				if (node.getName().Equals(name))
					return node.getValue();
			}

			return null;
		}

		/// <summary>
		/// Example: with context "svc/$metadata#Orders/$entity" and entryIndex 3, the text before
		/// the marker "svc/" is kept, "Orders" runs up to the next '/', and "(3)" and the rest
		/// "/$entity" are appended, giving "svc/Orders(3)/$entity". If there is no '/' after the
		/// marker, the whole tail is the set name.
		/// </summary>
		private string buildIdFromContext() {
			if (TextUtils.isNullOrEmpty(this.metadataContext))
				return "";
			else {
				int start = this.metadataContext.IndexOf(METADATA_MARKER, StringComparison.Ordinal);
				if (start >= 0) {
					// The search for '/' starts at the marker, so slashes in the base part are not
					// found.
					int end = this.metadataContext.IndexOf('/', start);
					if (end < 0)
						end = this.metadataContext.Length;
					StringBuilder id = new StringBuilder();
					id.Append(TextUtils.substring(this.metadataContext, 0, start));
					id.Append(TextUtils.substring(this.metadataContext, start + METADATA_MARKER.Length, end));
					id.Append('(');
					id.Append(this.entryIndex);
					id.Append(')');
					id.Append(TextUtils.substringFrom(this.metadataContext, end));
					return id.ToString();
				}
				else
					return "";
			}
		}

		/// <summary>
		/// A missing node gives "", so the JSON getters never return null for a missing field.
		/// </summary>
		private string findValue(string name) {
			JsonNode node = this.jsonNode.findNode(name);
			if (node == null) return "";
			return node.getValue();
		}

		/// <summary>
		/// Walks the JSON tree depth-first and appends one PropertyValue per leaf, named by its
		/// slash-joined path. Nodes with children recurse and are not recorded themselves.
		/// </summary>
		private void createJsonValues(JsonNode parent, string path) {
			if (parent == null)
				return;
			int arrayIndex = 0;
			string prefix = path;
			if (!ODataUtils.isNullOrEmpty(prefix)) {
				// Children of a node whose type is 1 are numbered. The prefix becomes path +
				// "/[1]", and the step after each child moves it on to "/[2]", "/[3]" and so on.
				// At the root (empty path) no numbering happens.
				if (parent.getType() == 1) {
					arrayIndex = arrayIndex + 1;
					prefix = prefix + "/[" + arrayIndex + "]";
				}
				else if (!path.EndsWith("/", StringComparison.Ordinal)) {
					prefix += "/";
				}
			}

			JsonNode child = parent.getFirstChild();
			string annotatedName = null;
			string annotatedType = null;
			string typeName = null;
			while (child != null) {
				if (child.getChildCount() > 0) {
					this.createJsonValues(child, prefix + child.getName());
				}
				else {
					string name = child.getName();
					// Names that start with '@' are entry-level annotations and produce no
					// property.
					if (!TextUtils.isNullOrEmpty(name) && name[0] == '@') {
						child = child.getNextSibling();
						continue;
					}

					int at = name.IndexOf('@');
					// A "x@suffix" name is never a value. Only the exact suffix "@odata.type" is
					// kept, as the type of the next sibling named x, and other suffixes are
					// dropped.
					if (at > 0) {
						if (TextUtils.substringFrom(name, at).Equals("@odata.type")) {
							annotatedName = TextUtils.substring(name, 0, at);
							annotatedType = child.getValue();
						}

						child = child.getNextSibling();
						continue;
					}

					if (annotatedName != null && name.Equals(annotatedName)) {
						typeName = annotatedType;
						// Strips a leading '#', so "#Edm.Decimal" becomes "Edm.Decimal", which
						// matches the form getJsonType and toAtom expect.
						if (typeName != null && typeName.StartsWith("#", StringComparison.Ordinal))
							typeName = TextUtils.substringFrom(typeName, 1);
						annotatedName = null;
						annotatedType = null;
					}
					else {
						// With no annotation, the type comes from the node type: 3 maps to
						// Edm.Int32, 4 to Edm.Boolean, and any other node type gets no type.
						switch (child.getType()) {
						case 3:
							typeName = "Edm.Int32";
							break;
						case 4:
							typeName = "Edm.Boolean";
							break;
						default:
							typeName = null;
							break;
						}
					}

					string value = child.getValue();
					PropertyValue property = new PropertyValue();
					property.setName(prefix + name);
					property.setValue(value);
					// setValue marks an empty value as null, but this setNull call replaces that,
					// so only the literal "null" counts as null and an empty JSON string does not.
					// setNull(true) also blanks the value.
					property.setNull(ODataUtils.compare(value, "null"));
					property.setType(typeName);
					// C# treats a null pathPrefix as "" in this concatenation. For example, prefix
					// "e/" with name "Id" gives "e/Id".
					property.setPath(this.pathPrefix + prefix + name);
					property.setAttributes(null);
					this.properties.Add((object)property);
				}

				// arrayIndex is above 0 only for numbered children, so plain objects keep one
				// prefix for all their children.
				if (arrayIndex > 0) {
					arrayIndex = arrayIndex + 1;
					prefix = path + "/[" + arrayIndex + "]";
				}

				child = child.getNextSibling();
			}
		}

		internal ODataEntry() {
		}

		/// <summary>
		/// Atom form. The base class holds entryNode and the entry kind, and isJson stays false.
		/// </summary>
		internal ODataEntry(XMLElement node, XMLElement parent, int kind, string source, string pathPrefix) : base(node, parent, kind, source) {
			this.pathPrefix = pathPrefix;
		}

		/// <summary>
		/// The first call scans the links, and in JSON or Atom mode alike only the first non-empty
		/// etag found is kept.
		/// </summary>
		public string getETag() {
			if (this.etag == null) {
				this.etag = "";
				this.getLinks();
			}

			return this.etag;
		}

		public void setETag(string value) {
			this.etag = value;
		}

		public string getEditLink() {
			if (this.editLink == null) {
				this.editLink = "";
				this.getLinks();
			}

			return this.editLink;
		}

		/// <summary>
		/// The cached properties and links are dropped so that they are rebuilt from the new XML.
		/// Any etag or edit link already found is kept.
		/// </summary>
		public override void setEntryXml(string value) {
			base.setEntryXml(value);
			this.properties = null;
			this.links = null;
		}

		/// <summary>
		/// part 0 joins the name and email as "N &lt;E&gt;". When the name is empty it gives "
		/// &lt;E&gt;", and when the email is empty it gives just "N". Part 1 is the name, part 2
		/// the email, and any other part is "".
		/// </summary>
		public string getAuthor(int part) {
			if (part == 0) {
				string author = "";
				string name = this.getAuthorName();
				string email = this.getAuthorEmail();
				if (!ODataUtils.isNullOrEmpty(name)) {
					author += name;
				}

				if (!ODataUtils.isNullOrEmpty(email)) {
					author += " <";
					author += email;
					author += ">";
				}

				return author;
			}
			else if (part == 1) {
				return this.getAuthorName();
			}
			else if (part == 2) {
				return this.getAuthorEmail();
			}

			return "";
		}

		/// <summary>
		/// The reverse of getAuthor part 0. "N &lt;E&gt;" splits into name "N" and email "E". If
		/// either " &lt;" or "&gt;" is missing, the whole value becomes the name and the email is
		/// cleared.
		/// </summary>
		public void setAuthor(int part, string value) {
			if (part == 0) {
				int open = value.IndexOf(" <", StringComparison.Ordinal);
				int close = value.IndexOf(">", StringComparison.Ordinal);
				if (open == -1 || close == -1) {
					this.setAuthorName(value);
					base.setAuthorEmail("");
				}
				else {
					this.setAuthorName(TextUtils.substring(value, 0, open));
					base.setAuthorEmail(TextUtils.substring(value, open + 2, close));
				}
			}
			else if (part == 1) {
				this.setAuthorName(value);
			}
			else if (part == 2) {
				base.setAuthorEmail(value);
			}
		}

		/// <summary>
		/// Looks only at direct link children of the entry. Related links go into the list, "edit"
		/// gives the edit link, and "edit-media" only gives an etag when none was found before.
		/// Other rel values are ignored.
		/// </summary>
		public ObjectList getAtomLinks() {
			if (this.links == null) {
				this.links = new ObjectList();
				if (this.entryNode != null) {
					for (XMLElement node = this.entryNode.getFirstChild(); node != null; node = node.getNextSibling()) {
						if (ODataUtils.compare("link", node.getLocalName())) {
							string rel = this.getAttribute(node, "rel");
							string href = this.getAttribute(node, "href");
							if (rel != null) {
								// Only links whose rel starts with this namespace text are listed,
								// and each keeps its title, href and rel.
								if (rel.StartsWith("http://schemas.microsoft.com", StringComparison.Ordinal)) {
									this.links.Add((object)(new ODataLink(this.getAttribute(node, "title"), href, rel)));
								}
								else if (rel.Equals("edit")) {
									this.editLink = href;
									if (!ODataUtils.isNullOrEmpty(this.getAttribute(node, "etag")) && ODataUtils.isNullOrEmpty(this.etag)) {
										this.etag = this.getAttribute(node, "etag");
									}
								}
								else if (rel.Equals("edit-media") && !ODataUtils.isNullOrEmpty(this.getAttribute(node, "etag")) && ODataUtils.isNullOrEmpty(this.etag)) {
									this.etag = this.getAttribute(node, "etag");
								}
							}
						}
					}
				}
			}

			return this.links;
		}

		/// <summary>
		/// Example: properties "Address/City"="X" (no type) and "Id"="5" (Edm.Int32) become
		/// {"Address":{"City":"X"},"Id":5}. The writer sorts them, opens nested objects from the
		/// shared path segments, and leaves numbers and booleans unquoted.
		/// </summary>
		public byte[] toJson() {
			ODataJsonWriter writer = new ODataJsonWriter();
			this.getProperties();
			ObjectList values = new ObjectList();
			for (int n = 0; n < this.properties.Count; n++) {
				PropertyValue property = (PropertyValue)this.properties[n];
				JsonValue value = new JsonValue(property.getName(), property.getValue(), property.getJsonType());
				values.Add((object)value);
			}

			return writer.convertFlatModel(values);
		}

		/// <summary>
		/// Writes the entry as an Atom XML document. Its properties are nested under
		/// content/properties, and the prefixes follow the namespace list given.
		/// </summary>
		public byte[] toAtom(ObjectList namespaces, bool includeLinks, int version) {
			XMLWriter writer = new XMLWriter(null, new object());
			writer.setIndent(" ");
			string metaNs = getODataNsMeta(version);
			string dataNs = getODataNsData(version);
			// With no namespaces given, the Atom default namespace and the d and m prefixes are
			// used. An empty list from the caller is filled in place.
			if (namespaces == null || !(namespaces.Count > 0)) {
				if (namespaces == null)
					namespaces = new ObjectList();
				namespaces.Add((object)new Namespace("http://www.w3.org/2005/Atom", ""));
				namespaces.Add((object)new Namespace(dataNs, "d"));
				namespaces.Add((object)new Namespace(metaNs, "m"));
			}

			string atomPrefix = "";
			string dataPrefix = "";
			string metaPrefix = "";
			writer.startDocument("1.0", true, true);
			// Sets the Atom namespace on the cached entry node itself, so this change outlasts the
			// call.
			if (ODataUtils.isNullOrEmpty(this.entryNode.getNamespaceURI()))
				this.entryNode.setNamespaceURI("http://www.w3.org/2005/Atom");
			writer.startElement(this.entryNode.getQualifiedName(), this.entryNode.getNamespaceURI());
			string text;
			for (int n = 0; n < namespaces.Count; n++) {
				Namespace ns = (Namespace)namespaces[n];
				string attrName = "xmlns";
				if (!ODataUtils.isNullOrEmpty(ns.getPrefix())) {
					attrName = attrName + ":" + ns.getPrefix();
				}

				writer.addAttribute(attrName, "", ns.getURI());
				// Prefixes are remembered only for the three known URIs. If a URI appears twice,
				// the later prefix wins.
				if (ODataUtils.compare(ns.getURI(), "http://www.w3.org/2005/Atom"))
					atomPrefix = ns.getPrefix();
				else if (ODataUtils.compare(ns.getURI(), dataNs))
					dataPrefix = ns.getPrefix();
				else if (ODataUtils.compare(ns.getURI(), metaNs))
					metaPrefix = ns.getPrefix();
			}

			// The ':' is added only to non-empty prefixes, so elements in a default namespace are
			// written without a prefix.
			if (!ODataUtils.isNullOrEmpty(atomPrefix))
				atomPrefix = atomPrefix + ":";
			if (!ODataUtils.isNullOrEmpty(dataPrefix))
				dataPrefix = dataPrefix + ":";
			if (!ODataUtils.isNullOrEmpty(metaPrefix))
				metaPrefix = metaPrefix + ":";
			text = this.getId();
			if (!ODataUtils.isNullOrEmpty(text)) {
				writer.addElement(atomPrefix + "id", "http://www.w3.org/2005/Atom", text);
			}

			// Title is always written, even when empty. id and summary are written only when they
			// have text.
			writer.startElement(atomPrefix + "title", "http://www.w3.org/2005/Atom");
			writer.addAttribute("type", "http://www.w3.org/2005/Atom", "text");
			writer.addCData(this.getTitle());
			writer.endElement();
			text = this.getSummary();
			if (!ODataUtils.isNullOrEmpty(text)) {
				writer.startElement(atomPrefix + "summary", "http://www.w3.org/2005/Atom");
				writer.addAttribute("type", "http://www.w3.org/2005/Atom", "text");
				writer.addCData(text);
				writer.endElement();
			}

			text = this.getAuthorEmail();
			writer.startElement(atomPrefix + "author", "http://www.w3.org/2005/Atom");
			writer.addElement(atomPrefix + "name", "http://www.w3.org/2005/Atom", this.getAuthorName());
			if (!ODataUtils.isNullOrEmpty(text)) {
				writer.addElement(atomPrefix + "email", "http://www.w3.org/2005/Atom", text);
			}

			writer.endElement();
			// Only the related links collected by getLinks are written here. The edit and
			// edit-media links are not written as elements.
			if (includeLinks) {
				this.getLinks();
				for (int n = 0; n < this.links.Count; n++) {
					ODataLink link = (ODataLink)this.links[n];
					writer.startElement(atomPrefix + "link", "http://www.w3.org/2005/Atom");
					writer.addAttribute("rel", "http://www.w3.org/2005/Atom", link.getRel());
					writer.addAttribute("title", "http://www.w3.org/2005/Atom", link.getTitle());
					writer.addAttribute("href", "http://www.w3.org/2005/Atom", link.getHref());
					writer.addAttribute("type", "http://www.w3.org/2005/Atom", "application/atom+xml;type=entry");
					writer.endElement();
				}
			}

			text = this.getCategory();
			// Strips the '#' that JSON types carry, so "#NS.Order" is written as term "NS.Order".
			if (!ODataUtils.isNullOrEmpty(text) && text[0] == '#')
				text = TextUtils.substringFrom(text, 1);
			if (!ODataUtils.isNullOrEmpty(text)) {
				writer.startElement(atomPrefix + "category", "http://www.w3.org/2005/Atom");
				writer.addAttribute("term", "http://www.w3.org/2005/Atom", text);
				writer.addAttribute("scheme", "http://www.w3.org/2005/Atom", getODataScheme(version));
				writer.endElement();
			}

			writer.startElement(atomPrefix + "content", "http://www.w3.org/2005/Atom");
			writer.addAttribute("type", "http://www.w3.org/2005/Atom", "application/xml");
			writer.startElement(metaPrefix + "properties", metaNs);
			// Leaf elements are left open after addProperty so the type and null attributes can
			// still be added before the text. The next addProperty call, or the loop below, closes
			// them.
			this.getProperties();
			if (this.properties.Count > 0) {
				// Sorts the cached list in place. Ordinal order keeps all paths that share a
				// leading segment next to each other, which addProperty needs in order to reuse
				// open elements.
				this.sortProperties(this.properties);
				ObjectList open = new ObjectList();
				for (int n = 0; n < this.properties.Count; n++) {
					PropertyValue property = (PropertyValue)this.properties[n];
					this.addProperty(writer, dataPrefix, property.getName(), open, version);
					if (!ODataUtils.isNullOrEmpty(property.getType())) {
						writer.addAttribute(metaPrefix + "type", metaNs, property.getType());
					}

					if (property.isNull())
						writer.addAttribute(metaPrefix + "null", metaNs, "true");
					else
						writer.addCData(property.getValue());
				}

				while (open.Count > 0) {
					writer.endElement();
					open.removeAt(open.Count - 1);
				}
			}

			// Closes properties, content and the entry element, in that order.
			writer.endElement();
			writer.endElement();
			writer.endElement();
			return writer.endDocument();
		}

		/// <summary>
		/// open is a stack of element names now open. Example: with open [Address, City] and name
		/// "Address/Zip", the first segment matches, so City is closed, Zip is opened, and open
		/// becomes [Address, Zip].
		/// </summary>
		private void addProperty(XMLWriter writer, string prefix, string name, ObjectList open, int version) {
			if (ODataUtils.isNullOrEmpty(name)) {
				throw new ODataException(906, "Name cannot be empty.");
			}

			string[] parts = TextUtils.split(name, "/");
			int n = 0;
			for (n = 0; n < open.Count && n < parts.Length; n++) {
				if (!ODataUtils.compare(parts[n], (string)open[n])) {
					break;
				}
			}

			while (open.Count > n) {
				writer.endElement();
				open.removeAt(open.Count - 1);
			}

			for (; n < parts.Length; n++) {
				writer.startElement(prefix + parts[n], this.getODataNsData(version));
				open.Add((object)parts[n]);
			}
		}

		/// <summary>
		/// Bubble sort by ordinal name that carries smaller names toward the front on each pass. It
		/// stops early after a pass with no swaps, and it keeps the order of equal names because it
		/// swaps only on strictly less.
		/// </summary>
		private void sortProperties(ObjectList list) {
			if (list == null || !(list.Count > 1))
				return;
			int last = list.Count - 1;
			bool swapped = false;
			string current, previous;
			int n = 0;
			for (; n < last; n++) {
				swapped = false;
				for (int m = last; m > n; m--) {
					current = ((PropertyValue)list[m]).getName();
					previous = ((PropertyValue)list[m - 1]).getName();
					if (string.Compare(current, previous, StringComparison.Ordinal) < 0) {
						object item = list[m];
						list.removeAt(m);
						list.insertAt(item, m - 1);
						swapped = true;
					}
				}

				if (!swapped)
					return;
			}
		}

		/// <summary>
		/// In JSON mode each slash segment is found or created as a child, and the value is set on
		/// the last one. Either way the property cache is dropped, so getProperties shows the
		/// change.
		/// </summary>
		public override void setProperty(string path, string value) {
			if (this.isJson) {
				string[] parts = TextUtils.split(path, "/");
				JsonNode node = this.jsonNode;
				for (int n = 0; n < parts.Length; n++) {
					string part = parts[n];
					if (node.getChild(part) != null) {
						node = node.getChild(part);
					}
					else {
						JsonNode created = new JsonNode();
						created.setName(part);
						node.addChild(created);
						node = node.getChild(part);
					}
				}

				node.setValue(value);
				base.isDirty = true;
			}
			else {
				base.setProperty(path, value);
			}

			this.properties = null;
		}

		/// <summary>
		/// Reads the first matching child only: content/properties when the entry kind is 3, or a
		/// direct properties element. The base path recorded in each property path differs to
		/// match.
		/// </summary>
		public ObjectList getAtomProperties() {
			if (this.properties == null && this.entryNode != null) {
				this.properties = new ObjectList();
				if (this.entryNode != null) {
					for (XMLElement node = this.entryNode.getFirstChild(); node != null; node = node.getNextSibling()) {
						if (ODataUtils.compare("content", node.getLocalName()) && this.getEntryKind() == 3) {
							this.createAtomValues(node.getChild("properties"), "", "/content/properties/");
							break;
						}

						if (ODataUtils.compare("properties", node.getLocalName())) {
							this.createAtomValues(node, "", "/properties/");
							break;
						}
					}
				}
			}

			return this.properties;
		}

		/// <summary>
		/// The Atom version of createJsonValues. Element local names become slash paths, and type,
		/// null and the raw attribute text come from each leaf's attributes.
		/// </summary>
		private void createAtomValues(XMLElement parent, string path, string basePath) {
			if (parent == null)
				return;
			if (!ODataUtils.isNullOrEmpty(path) && !path.EndsWith("/", StringComparison.Ordinal))
				path += "/";
			for (XMLElement node = parent.getFirstChild(); node != null; node = node.getNextSibling()) {
				if (node.getChildCount() > 0) {
					this.createAtomValues(node, path + node.getLocalName(), basePath);
				}
				else {
					PropertyValue property = new PropertyValue();
					property.setName(path + node.getLocalName());
					property.setType(this.getAttribute(node, "type"));
					property.setValue(node.getText());
					// setValue marks empty text as null, and this call replaces that, so only
					// null="true" makes a property null. A leaf with empty text and no null
					// attribute is not null.
					property.setNull(ODataUtils.compare(this.getAttribute(node, "null"), "true"));
					property.setAttributes(this.getAttributesToString(node));
					property.setPath(this.pathPrefix + basePath + path + node.getLocalName());
					this.properties.Add((object)property);
				}
			}
		}

		/// <summary>
		/// A missing attribute gives "", so callers can test for emptiness without checking for
		/// null.
		/// </summary>
		private string getAttribute(XMLElement node, string name) {
			XMLAttribute attr = this.findAttribute(node.attributes, name);
			if (attr == null)
				return "";
			return attr.getValue();
		}

		/// <summary>
		/// Gives name="value" pairs separated by single spaces, with the trailing space removed.
		/// </summary>
		private string getAttributesToString(XMLElement node) {
			string result = "";
			for (int n = 0; n < node.attributes.Count; n++) {
				XMLAttribute attr = (XMLAttribute)node.attributes[n];
				result = result + attr.getName() + "=\"" + attr.getValue() + "\" ";
			}

			return result.Trim();
		}

		/// <summary>
		/// Version 2 selects one namespace set, and every other version value selects the other.
		/// </summary>
		private string getODataNsData(int version) {
			return version == 2 ? "http://docs.oasis-open.org/odata/ns/data" : "http://schemas.microsoft.com/ado/2007/08/dataservices";
		}
		private string getODataNsMeta(int version) {
			return version == 2 ? "http://docs.oasis-open.org/odata/ns/metadata" : "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
		}
		private string getODataScheme(int version) {
			return version == 2 ? "http://docs.oasis-open.org/odata/ns/scheme" : "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
		}
		private static int METADATA_MINIMAL = 0;
		private static int METADATA_FULL = 1;
		private static int METADATA_NONE = 2;
		private static string TITLE_NODE = "title";
		private static string METADATA_MARKER = "$metadata#";
		private static string ODATA_ID = "@odata.id";
		private static string ODATA_TYPE = "@odata.type";
		private static string ODATA_ETAG = "@odata.etag";
		private static string ODATA_EDIT_LINK = "@odata.editLink";
		private static string ODATA_MEDIA_ETAG = "@odata.mediaEtag";
		private static string ODATA_MEDIA_EDIT_LINK = "@odata.mediaEditLink";
	}

	/// <summary>
	/// Writes JSON text into a buffer. needComma is set after a value or a closed container and
	/// cleared after an opening bracket or a key, so commas appear only between siblings.
	/// </summary>
	internal sealed class ODataJsonWriter : ODataObject {
		public byte[] getJsonBytes() {
			return TextUtils.toUTF8(this.buffer.getText());
		}

		public void openObject() {
			if (this.needComma)
				this.buffer.appendChar(',');
			this.buffer.appendChar('{');
			this.needComma = false;
		}

		public void closeObject() {
			this.buffer.appendChar('}');
			this.needComma = true;
		}

		public void openArray() {
			if (this.needComma)
				this.buffer.appendChar(',');
			this.buffer.appendChar('[');
			this.needComma = false;
		}

		public void closeArray() {
			this.buffer.appendChar(']');
			this.needComma = true;
		}

		/// <summary>
		/// Writes the pending comma, then "key":, and clears needComma so the value that follows
		/// comes with no comma.
		/// </summary>
		public void addKey(string key) {
			if (this.needComma)
				this.buffer.appendChar(',');
			this.needComma = false;
			this.buffer.appendChar('"');
			this.buffer.appendString(key);
			this.buffer.appendString("\":");
		}

		public void addString(string value) {
			this.addRawString(value, true);
		}

		/// <summary>
		/// When quoted is false the value is written exactly as given, which is how numbers and
		/// booleans stay bare.
		/// </summary>
		public void addRawString(string value, bool quoted) {
			if (this.needComma)
				this.buffer.appendChar(',');
			if (quoted)
				this.buffer.appendChar('"');
			this.buffer.appendString(value);
			if (quoted)
				this.buffer.appendChar('"');
			this.needComma = true;
		}

		/// <summary>
		/// Each sorted value's path opens or reuses nesting through addProperty. At the end every
		/// open segment except the first is closed, and then the root object is closed.
		/// </summary>
		public byte[] convertFlatModel(ObjectList values) {
			this.openObject();
			if (values.Count > 0) {
				this.sortArray(values);
				ObjectList open = new ObjectList();
				for (int n = 0; n < values.Count; n++) {
					JsonValue item = (JsonValue)values[n];
					this.addProperty(item.path, open);
					// Type codes 0, 1, 3 (numeric), 4 (boolean) and 5 are written unquoted, and
					// all other codes are quoted. Values from PropertyValue.getJsonType are only
					// 2, 3 or 4.
					switch (item.type) {
					case 0:
					case 1:
					case PropertyValue.TYPE_NUMERIC:
					case PropertyValue.TYPE_BOOLEAN:
					case 5:
						this.addRawString(item.value, false);
						break;
					default:
						this.addString(item.value);
						break;
					}
				}

				// The segment at index 0 owns no brace, because its key sits directly in the root
				// object, so only the deeper segments are closed.
				while (open.Count > 1) {
					JsonSegment segment = (JsonSegment)open[open.Count - 1];
					if (segment.isArray()) {
						this.closeArray();
					}
					else if (segment.isObject())
						this.closeObject();
					open.removeAt(open.Count - 1);
				}
			}

			this.closeObject();
			return this.getJsonBytes();
		}

		private void sortArray(ObjectList list) {
			if (list == null || !(list.Count > 1))
				return;
			int last = list.Count - 1;
			bool swapped = false;
			string current, previous;
			int n = 0;
			for (; n < last; n++) {
				swapped = false;
				for (int m = last; m > n; m--) {
					current = ((JsonValue)list[m]).path;
					previous = ((JsonValue)list[m - 1]).path;
					if (string.Compare(current, previous, StringComparison.Ordinal) < 0) {
						object item = list[m];
						list.removeAt(m);
						list.insertAt(item, m - 1);
						swapped = true;
					}
				}

				if (!swapped)
					return;
			}
		}

		/// <summary>
		/// The segment at index k owns the container opened just before its key, which is the value
		/// of segment k-1. When the first n segments match, segment n is removed without closing,
		/// because its container stays open for the new key. Segments after it are closed.
		/// </summary>
		private void addProperty(string path, ObjectList open) {
			if (ODataUtils.isNullOrEmpty(path)) {
				throw new ODataException(906, "Name cannot be empty.");
			}

			// A leading "/json" segment is removed in any letter case, but only when it stands
			// alone. "/JSON/Id" becomes "/Id", while "/jsonx" is left as it is.
			if (path.ToLower(CultureInfo.InvariantCulture).StartsWith("/json", StringComparison.Ordinal) && (path.Length == 5 || path[5] == '/'))
				path = TextUtils.substringFrom(path, 5);
			string[] parts = TextUtils.split(path, "/");
			int n = 0;
			for (; n < open.Count && n < parts.Length; n++) {
				if (!ODataUtils.compare(parts[n], ((JsonSegment)open[n]).getName())) {
					break;
				}
			}

			bool continueArray = false;
			while (open.Count > n) {
				JsonSegment segment = (JsonSegment)open[open.Count - 1];
				if (open.Count - n > 1) {
					if (segment.isArray()) {
						this.closeArray();
					}
					else if (segment.isObject())
						this.closeObject();
				}
				else {
					// When the segment being replaced is an array item such as "[1]", the next
					// item "[2]" continues the same array and does not open a new one.
					continueArray = segment.isArray();
				}

				open.removeAt(open.Count - 1);
			}

			int added = 0;
			for (; n < parts.Length; n++) {
				JsonSegment segment = new JsonSegment(parts[n], (parts.Length > 1));
				if (segment.isArray()) {
					// An array segment opens a bracket unless it is the first new segment and
					// continues an array. For example, "Tags/[1]" then "Tags/[2]" gives
					// "Tags":["a","b"].
					if (added > 0 || !continueArray)
						this.openArray();
				}
				else {
					// The first new segment reuses the container already open. Each later one
					// opens an object that will hold its key.
					if (added > 0)
						this.openObject();
					this.addKey(segment.getName());
				}

				added++;
				open.Add((object)segment);
			}
		}

		private bool needComma = false;
		private TextBuffer buffer = new TextBuffer();

		public ODataJsonWriter() {
		}
	}

	/// <summary>
	/// One segment of a JSON path. A name such as "[2]" that starts with '[' and has a ']' is an
	/// array item. Otherwise it is an object when the path has more than one segment, and a plain
	/// value when it has only one.
	/// </summary>
	internal sealed class JsonSegment : ODataObject {
		private const int KIND_OBJECT = 0;
		private const int KIND_ARRAY = 1;
		private const int KIND_VALUE = 2;
		private const int KIND_NONE = 5;

		private string name = "";
		private int kind = KIND_NONE;
		public JsonSegment(string name, bool nested) {
			this.name = name;
			this.kind = checkType(name, nested);
		}

		public string getName() {
			return this.name;
		}

		public bool isArray() {
			return this.kind == KIND_ARRAY;
		}

		public bool isObject() {
			return this.kind == KIND_OBJECT;
		}

		private static int checkType(string name, bool nested) {
			if (!TextUtils.isNullOrEmpty(name) && name[0] == '[') {
				int end = name.IndexOf(']');
				if (end > 0)
					return KIND_ARRAY;
			}

			return nested ? KIND_OBJECT : KIND_VALUE;
		}
	}

	internal sealed class JsonValue : ODataObject {
		public string path;
		public string value;
		public int type;
		public JsonValue(string path, string value, int type) {
			this.path = path;
			this.value = value;
			this.type = type;
		}
	}

	internal sealed class ODataLink : ODataObject {
		private string title;
		private string href;
		private string rel;
		public ODataLink() {
		}

		public ODataLink(string title, string href, string rel) {
			this.title = title;
			this.href = href;
			this.rel = rel;
		}

		public string getHref() {
			return this.href;
		}

		public string getTitle() {
			return this.title;
		}

		public string getRel() {
			return this.rel;
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// One flattened property. name is the slash path inside the entry, path adds the entry's
	/// location prefix, and attributes keeps the raw Atom attribute text.
	/// </summary>
	internal sealed class PropertyValue : ODataObject {
		public const int TYPE_STRING = 2;
		public const int TYPE_NUMERIC = 3;
		public const int TYPE_BOOLEAN = 4;

		private string attributes;
		private string name;
		private string value;
		private string path;
		private bool nullValue;
		private string type;

		public PropertyValue() {
		}

		public PropertyValue(string name, string value) {
			this.setName(name);
			this.setValue(value);
		}

		public PropertyValue(string name, string value, string type) {
			this.setName(name);
			this.setValue(value);
			this.setType(type);
		}

		public string getAttributes() {
			return this.attributes;
		}

		public void setAttributes(string value) {
			this.attributes = value;
		}

		public string getName() {
			return this.name;
		}

		public void setName(string value) {
			this.name = value;
		}

		public string getValue() {
			return this.value;
		}

		/// <summary>
		/// Null or empty text marks the property as null. A setNull call afterwards replaces that
		/// flag.
		/// </summary>
		public void setValue(string value) {
			this.value = value;
			this.nullValue = ODataUtils.isNullOrEmpty(value);
		}

		public string getPath() {
			return this.path;
		}

		internal void setPath(string value) {
			this.path = value;
		}

		public bool isNull() {
			return this.nullValue;
		}

		/// <summary>
		/// Setting null also blanks the value, so a null property always reads as "".
		/// </summary>
		public void setNull(bool value) {
			this.nullValue = value;
			if (value)
				this.value = "";
		}

		public string getType() {
			return this.type;
		}

		public void setType(string value) {
			this.type = value;
		}

		/// <summary>
		/// Substring tests, so "Edm.Int64" and "Collection(Edm.Int32)" both give TYPE_NUMERIC.
		/// Types such as "Edm.Decimal", or no type at all, give TYPE_STRING and are quoted in JSON.
		/// </summary>
		public int getJsonType() {
			if (!TextUtils.isNullOrEmpty(this.type)) {
				if (this.type.IndexOf("Edm.Double", StringComparison.Ordinal) >= 0 ||
				    this.type.IndexOf("Edm.Float", StringComparison.Ordinal) >= 0 ||
				    this.type.IndexOf("Edm.Int", StringComparison.Ordinal) >= 0)
					return TYPE_NUMERIC;
				if (this.type.IndexOf("Edm.Boolean", StringComparison.Ordinal) >= 0)
					return TYPE_BOOLEAN;
			}

			return TYPE_STRING;
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// Navigation property. The version-2 constructor reads Type, Partner, nullability,
	/// containment, the delete action and referential constraints. Any other version reads only
	/// Relationship, FromRole and ToRole. The other from and to fields are set only through their
	/// setters.
	/// </summary>
	internal sealed class ODataMNavigationProperty : XMLNSHandler {
		private string relationship = "";
		private string fromRole = "";
		private string fromType = "";
		private string fromTypeName = "";
		private int fromMultiplicity = 0;
		private string toType = "";
		private int action = 0;
		private string toRole = "";
		private string toTypeName = "";
		private string targetName = "";
		private int toMultiplicity = 0;
		private string qualifiedType = "";
		private string type = "";
		private string partner = "";
		private ObjectList constraints = new ObjectList();
		/// <summary>
		/// Cursor into constraints that chooses which pair the two constraint getters return. An
		/// index at or past the count gives "".
		/// </summary>
		private int constraintIndex = 0;
		private bool nullable = true;
		private bool containment = false;

		public ODataMNavigationProperty() {
		}

		public string getFromRole() {
			return this.fromRole;
		}

		public string getFromType() {
			return this.fromType;
		}
		public void setFromType(string value) {
			this.fromType = value;
		}

		public string getFromTypeName() {
			return this.fromTypeName;
		}
		public void setFromTypeName(string value) {
			this.fromTypeName = value;
		}

		public int getFromMultiplicity() {
			return this.fromMultiplicity;
		}
		public void setFromMultiplicity(int value) {
			this.fromMultiplicity = value;
		}

		public string getToType() {
			return this.toType;
		}
		public void setToType(string value) {
			this.toType = value;
		}

		public int getAction() {
			return this.action;
		}
		public void setAction(int value) {
			this.action = value;
		}

		/// <summary>
		/// The Relationship name with this property's fullName namespace prefix removed.
		/// getNavRelationship returns it unchanged.
		/// </summary>
		public string getAssociation() {
			return this.extractTypeMetadata(this.relationship);
		}

		public string getToRole() {
			return this.toRole;
		}

		public string getToTypeName() {
			return this.toTypeName;
		}
		public void setToTypeName(string value) {
			this.toTypeName = value;
		}

		public string getTargetName() {
			return this.targetName;
		}
		public void setTargetName(string value) {
			this.targetName = value;
		}

		public int getToMultiplicity() {
			return this.toMultiplicity;
		}
		public void setToMultiplicity(int value) {
			this.toMultiplicity = value;
		}

		public string getQualifiedType() {
			return this.qualifiedType;
		}
		public void setQualifiedType(string value) {
			this.qualifiedType = value;
		}

		public bool containsTarget() {
			return this.containment;
		}

		public bool isNullable() {
			return this.nullable;
		}

		public string getPartner() {
			return this.partner;
		}

		public int getConstraintCount() {
			return this.constraints.Count;
		}

		public int getConstraintIndex() {
			return this.constraintIndex;
		}
		public void setConstraintIndex(int value) {
			this.constraintIndex = value;
		}

		public string getConstraintProperty() {
			if (this.constraintIndex >= this.constraints.Count)
				return "";
			else {
				ODataMPair pair = (ODataMPair)this.constraints[this.constraintIndex];
				return pair.getFirst();
			}
		}

		public string getConstraintReferencedProperty() {
			if (this.constraintIndex >= this.constraints.Count) {
				return "";
			}
			else {
				ODataMPair pair = (ODataMPair)this.constraints[this.constraintIndex];
				return pair.getSecond();
			}
		}

		public string getType() {
			return this.type;
		}

		public ODataMNavigationProperty(string fullName, HandleXML xml, int version) : base(fullName, xml, version) {
			if (version == 2) {
				this.type = xml.getAttrValue("Type");
				this.partner = xml.getAttrValue("Partner");
				// Exact, case-sensitive checks: nullable is true unless the value is exactly
				// "false", and containment is true only for exactly "true".
				this.nullable = !xml.getAttrValue("Nullable").Equals("false");
				this.containment = xml.getAttrValue("ContainsTarget").Equals("true");
				// After a successful tryXPath the cursor is inside OnDelete. setXPath("..") steps
				// back out so the constraint probes start from the navigation property.
				if (xml.tryXPath("OnDelete")) {
					string onDelete = xml.getAttrValue("Action");
					// Action code: 1 for Cascade, 2 for SetNull, 3 for SetDefault, and 0 for
					// anything else. It stays 0 when there is no OnDelete.
					if (ODataUtils.compare(onDelete, "Cascade")) {
						this.action = 1;
					}
					else if (ODataUtils.compare(onDelete, "SetNull")) {
						this.action = 2;
					}
					else if (ODataUtils.compare(onDelete, "SetDefault")) {
						this.action = 3;
					}
					else {
						this.action = 0;
					}

					xml.setXPath("..");
				}

				this.constraints.Clear();
				int index = 1;
				// The post-increment tries ReferentialConstraint[1], [2] and so on until one is
				// missing. Each match adds a (Property, ReferencedProperty) pair and steps back to
				// the parent.
				while (xml.tryXPath("ReferentialConstraint[" + index++ + "]")) {
					ODataMPair pair = new ODataMPair(xml.getAttrValue("Property"),
						xml.getAttrValue("ReferencedProperty"));
					this.constraints.Add((object)pair);
					xml.setXPath("..");
				}
			}
			else {
				this.relationship = xml.getAttrValue("Relationship");
				this.fromRole = xml.getAttrValue("FromRole");
				this.toRole = xml.getAttrValue("ToRole");
			}
		}

		public string getNavRelationship() {
			return this.relationship;
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}

	internal sealed class ODataMPair : ODataObject {
		private string first = "";
		private string second = "";
		public ODataMPair(string first, string second) {
			this.first = first;
			this.second = second;
		}

		public string getFirst() {
			return this.first;
		}

		public string getSecond() {
			return this.second;
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// Entity set entry. The EntityType attribute is kept as written, with no namespace prefix
	/// removed.
	/// </summary>
	internal sealed class ODataMEntity : XMLNSHandler {
		private string entityType = "";
		public ODataMEntity() {
		}

		public ODataMEntity(string fullName, HandleXML xml, int version) : base(fullName, xml, version) {
			this.entityType = xml.getAttrValue("EntityType");
		}

		public string getEntityType() {
			return this.entityType;
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// A Property element. All of its attributes are kept as text, and Type and Nullable are also
	/// pulled out for direct use.
	/// </summary>
	internal sealed class ODataMProperty : XMLNSHandler {
		private string attributes = "";
		private bool nullable = true;
		private string type = "";
		public ODataMProperty() {
		}

		public string getAttributes() {
			return this.attributes;
		}

		public bool isNullable() {
			return this.nullable;
		}

		public string getPropertyType() {
			return this.type;
		}

		/// <summary>
		/// Any type not beginning with "Edm." counts as complex here, including an empty type when
		/// there was no Type attribute.
		/// </summary>
		public bool isComplex() {
			return !this.type.StartsWith("Edm.", StringComparison.Ordinal);
		}

		public ODataMProperty(string fullName, HandleXML xml, int version) : base(fullName, xml, version) {
			for (int count = xml.getAttrCount(), n = 0; n < count; n++) {
				string attrName = xml.getAttrName(n);
				string attrValue = xml.getAttrValue(n);
				// The pairs are joined by single spaces with no trailing space. For example, Name
				// and Type give Name="Id" Type="Edm.Int32".
				this.attributes = this.attributes + attrName + "=\"" + attrValue + "\"";
				if (n < count - 1)
					this.attributes += " ";
				if (ODataUtils.compare(attrName, "Type")) {
					this.type = attrValue;
				}
				else if (ODataUtils.compare(attrName, "Nullable")) {
					// Nullable stays true when the attribute is absent. When it is present, any
					// value other than "true" makes it false.
					this.nullable = ODataUtils.compare(attrValue, "true");
				}
			}
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// Shared base for the metadata classes. It keeps the namespace fullName used to shorten
	/// qualified names, the element's Name, and, for versions below 2, its documentation text.
	/// </summary>
	internal abstract class XMLNSHandler : ODataObject {
		private string fullName = "";
		private string name = "";
		private string longDescription = "";
		private string summary = "";
		protected internal int version = 1;
		public XMLNSHandler() {
		}
		public XMLNSHandler(string fullName, HandleXML xml, int version) {
			this.fullName = fullName;
			this.name = xml.getAttrValue("Name");
			if (version < 2) {
				string xpath = xml.getXPath();
				// Documentation is read only for versions below 2. The text comes from the cursor
				// as the exists probe leaves it, and the saved xpath is then restored.
				if (xml.exists(xpath + "/Documentation/Summary")) {
					this.summary = xml.getFirstCValue();
				}

				if (xml.exists(xpath + "/Documentation/LongDescription")) {
					this.longDescription = xml.getFirstCValue();
				}

				xml.setXPath(xpath);
			}

			this.version = version;
		}

		public string getFullName() {
			return this.fullName;
		}

		public string getName() {
			return this.name;
		}

		public string getLongDescription() {
			return this.longDescription;
		}

		public void setLongDescription(string value) {
			this.longDescription = value;
		}

		public string getSummary() {
			return this.summary;
		}

		public void setSummary(string value) {
			this.summary = value;
		}

		/// <summary>
		/// Removes "fullName." from the front of a qualified name. Example: with fullName "NS",
		/// "NS.Order" becomes "Order". A name such as "NSX.Order" is left as it is.
		/// </summary>
		protected internal string extractTypeMetadata(string value) {
			// The length check comes before the index test so that value[fullName.Length] is
			// always in range. For example, "NS." with fullName "NS" becomes "".
			if (!ODataUtils.isNullOrEmpty(value) && !ODataUtils.isNullOrEmpty(this.fullName)
				&& value.Length > this.fullName.Length && value[this.fullName.Length] == '.'
				&& value.StartsWith(this.fullName, StringComparison.Ordinal)) {
				value = TextUtils.substringFrom(value, this.fullName.Length + 1);
			}

			return value;
		}
	}
}
