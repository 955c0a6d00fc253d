/*
 * Wraps one OData entry read either from a parsed JSON tree (the constructor that sets isJson) or,
 * through the base class, from an XML element, and gives both the same accessors. Most public
 * methods branch on isJson and fall back to base-class or XML helpers otherwise. Properties and
 * links are gathered lazily into cached lists on first request. WN and QN reset those caches so
 * the next read rebuilds them. ToJson and ToXml both serialize the cached property list; ToXml
 * also writes Atom id, title, summary, author, optional links and category around it.
 */
using System;
using System.Text;

namespace ipw240P {
	internal sealed class EntryData : MQd {
		//ODataEntity
		private eaa properties = null;
		/// <summary>
		/// Cached link list, null until GetJsonLinks or GetXmlLinks first builds it.
		/// </summary>
		private eaa links = null;

		// ODataEntity
		private string editLink = null;
		/// <summary>
		/// Null means not looked up yet. GetETag and GetEditLink set these to empty before scanning
		/// links, so null and empty mean different things.
		/// </summary>
		private string etag = null;
		private string pathPrefix = null;
		private bool isJson = false;
		/// <summary>
		/// Root JSON node of this entry; stays null for XML entries, and the JSON collectors skip
		/// their scans when it is null.
		/// </summary>
		private MoI jsonRoot = null;
		/// <summary>
		/// Used only as the key placed in parentheses by BuildIdFromContext.
		/// </summary>
		private int index = 0;
		private string entryValue = "";
		/// <summary>
		/// Holds one of the three metadata constants; only MetadataFull changes behaviour, in CZ.
		/// </summary>
		private int metadataLevel = MetadataMinimal;
		private string metadataContext = null;

		// ODataEntity
		internal EntryData(MoI root, int entryIndex, string value, string prefix, int level, string context, string link) {
			// Only this constructor sets isJson to true, and every JSON branch below reads the
			// values stored here.
			pathPrefix = prefix;
			jsonRoot = root;
			index = entryIndex;
			entryValue = value;
			metadataLevel = level;
			metadataContext = context;
			editLink = link;
			isJson = true;
		}

		// detect metadata level
		public static int GetMetadataLevel (string format) {
			// Full is tested before none, so a format naming both counts as full. Anything else,
			// including no odata.metadata parameter, is minimal; for example
			// 'application/json;odata.metadata=full' gives MetadataFull. A null format throws on
			// IndexOf.
			if (format.IndexOf("odata.metadata=full", StringComparison.Ordinal) >= 0)
				return MetadataFull;
			if (format.IndexOf("odata.metadata=none", StringComparison.Ordinal) >= 0)
				return MetadataNone;

			return MetadataMinimal;
		}

		// ODataEntity
		public bool IsJson () {
			return isJson;
		}

		// ODataEntity
		public override string WM (string name) {
			// JSON entries go through GetJsonValue, which yields an empty string when no node is
			// found; XML entries use the base class.
			if (isJson)
				return GetJsonValue(name);
			return base.WM(name);
		}

		// ODataEntity
		public override string CZ () {
			// Under full metadata the @odata.id annotation is read directly; under minimal or none
			// an id is built from the context text and the entry index.
			if (isJson) {
				if (metadataLevel == MetadataFull)
					return GetJsonValue(IdAnnotation);
				return BuildIdFromContext();
			}
			return base.CZ();
		}

		// ODataEntity
		public override string TU () {
			if (isJson)
				return GetJsonValue(TitleKey);
			return base.TU();
		}

		// ODataEntity
		public override string Tj () {
			// JSON entries return the value text given to the constructor rather than anything
			// read from the tree.
			if (isJson)
				return entryValue;
			return base.Tj();
		}

		// ODataEntity
		public override string CL () {
			// The JSON @odata.type text is returned as stored, possibly with a leading '#', which
			// ToXml strips before writing the category.
			if (isJson)
				return GetJsonValue(TypeAnnotation);
			return base.CL();
		}

		// ODataEntity single
		public eaa GetLinks () {
			// Both branches fill the shared links cache and may set editLink and etag as a side
			// effect, which GetETag and GetEditLink rely on.
			if (isJson)
				return GetJsonLinks();
			return GetXmlLinks();
		}

		// Odata
		public eaa GetProperties () {
			// ToJson and ToXml call this first so the properties cache is filled before they read
			// it.
			if (isJson)
				return GetJsonProperties();
			return GetXmlProperties();
		}
		//ODataEntity
		public eaa GetJsonProperties () {
			// With no JSON root the cache stays null and null is returned.
			if (properties == null && jsonRoot != null) {
				properties = new eaa();

				if (jsonRoot != null) {
					// Starting with an empty path gives top-level names no leading slash.
					CollectJsonProperties(jsonRoot, "");
				}
			}
			return properties;
		}

		//ODataEntity
		public eaa GetJsonLinks () {
			// Scans only the root's direct children whose names start with '@'. An etag comes from
			// @odata.etag, from an etag after @odata.editLink, or from @odata.mediaEtag after
			// @odata.mediaEditLink. Each is taken only when the found value fails Myg.XH and etag
			// still passes it, so the first qualifying one in child order wins.
			if (links == null) {
				links = new eaa();

				if (jsonRoot != null) {
					for (MoI node = jsonRoot.o(); node != null; node = node.q()) {
						string name = node.V();
						string value = node.LW();
						if (!euT.JD(name) && name[0] == '@') {
							if (name.Equals(EtagAnnotation)) {
								if (!Myg.XH(value) && Myg.XH(etag)) {
									etag = value;
								}
							} else if (name.Equals(EditLinkAnnotation)) {
								editLink = value;
								// FindSiblingValue walks forward from this node, so the etag is
								// found only if it comes after the edit link among the siblings.
								string tag = FindSiblingValue(node, EtagAnnotation);
								if (!Myg.XH(tag) && Myg.XH(etag)) {
									etag = tag;
								}
							} else if (name.Equals(MediaEditLinkAnnotation)) {
								string mediaTag = FindSiblingValue(node, MediaEtagAnnotation);
								if (!Myg.XH(mediaTag) && Myg.XH(etag)) {
									etag = mediaTag;
								}
							} else {
								// do nothing.
							}
						}
					}
				}
			}
			return links;
		}

		//ODataEntity
		private string FindSiblingValue (MoI start, string name) {
			// Walks forward from start itself; returns null, not empty, when no node has the name.
			for (MoI node = start; node != null; node = node.q()) {
				if (node.V().Equals(name))
					return node.LW();
			}
			return null;
		}

		// ODataEntity
		private string BuildIdFromContext () {
			// Returns empty when there is no context or the context lacks the $metadata# marker.
			if (euT.JD(metadataContext))
				return "";

			// start is where the marker begins. end is the first '/' after it, or the text length
			// when there is none.
			int start = metadataContext.IndexOf(MetadataMarker, System.StringComparison.Ordinal);
			if (start >= 0) {
				int end = metadataContext.IndexOf('/', start);
				if (end < 0)
					end = metadataContext.Length;

				// The id joins euT.Sy(context, 0, start), then euT.Sy from just past the marker up
				// to end, then the entry index in parentheses, then euT.JC(context, end).
				System.Text.StringBuilder id = new System.Text.StringBuilder();
				id.Append(euT.Sy(metadataContext, 0, start));
				id.Append(euT.Sy(metadataContext, start + MetadataMarker.Length, end));
				id.Append('(');
				id.Append(index);
				id.Append(')');
				id.Append(euT.JC(metadataContext, end));

				return id.ToString();
			}

			return "";
		}

		// ODataEntity
		private string GetJsonValue (string name) {
			// A missing name gives an empty string rather than null, so callers cannot tell absent
			// from empty.
			MoI node = jsonRoot.c(name);
			if (node == null)
				return "";

			return node.LW();
		}

		// ODataEntity
		private void CollectJsonProperties (MoI parent, string path) {
			// Recursively flattens the JSON tree into EntryProperty items named by slash-separated
			// paths. Children with a positive z() are descended into, and other children become
			// properties unless they are annotations.
			if (parent == null)
				return;

			int arrayIndex = 0;
			string current = path;
			// A path that fails Myg.XH gets a separator: an array parent appends '/[1]', and any
			// other parent gets a trailing '/' unless one is already there. For example, path
			// 'Address' on an object becomes 'Address/', so child 'City' is named 'Address/City'.
			if (!Myg.XH(current)) {
				if (parent.m() == (int)Odata_PC_NodeType.ntArray) {
					current += "/[" + (++arrayIndex) + "]";
				} else if (!path.EndsWith("/", System.StringComparison.Ordinal)) {
					current += "/";
				}
			}

			MoI child = parent.o();
			string annotatedName = null;
			string annotatedType = null;
			string typeName = null;

			while (child != null) {
				if (child.z() > 0) {
					CollectJsonProperties(child, current + child.V());
				} else {
					string name = child.V();
					// Names starting with '@' are annotations on the entry itself and are not
					// turned into properties.
					if (!euT.JD(name) && name[0] == '@') {
						child = child.q();
						continue;
					}

					int at = name.IndexOf('@');
					if (at > 0) {
						if (euT.JC(name, at).Equals(TypeAnnotation)) {
							annotatedName = euT.Sy(name, 0, at);
							annotatedType = child.LW();
						}

						child = child.q();
						continue;
					}

					if (annotatedName != null && name.Equals(annotatedName)) {
						typeName = annotatedType;
						// '#Edm.Decimal' becomes 'Edm.Decimal'.
						if (typeName != null && typeName.StartsWith("#", System.StringComparison.Ordinal))
							typeName = euT.JC(typeName, 1);
						annotatedName = null;
						annotatedType = null;
					} else {
						// Without an annotation the type is guessed from the JSON node kind;
						// integers are labelled Edm.Int32.
						switch (child.m()) {
							case (int)Odata_PC_NodeType.ntInt64:
								typeName = "Edm.Int32";
								break;
							case (int)Odata_PC_NodeType.ntBoolean:
								typeName = "Edm.Boolean";
								break;
							default:
								typeName = null;
								break;
						}
					}

					string value = child.LW();
					EntryProperty property = new EntryProperty();
					property.SetName(current + name);
					property.SetValue(value);
					// Called after SetValue, this sets the final null flag: a value equal to
					// 'null' by Myg.k marks the property null, and SetNull(true) also clears the
					// value.
					property.SetNull(Myg.k(value, "null"));
					property.SetTypeName(typeName);
					// The XPath is the same relative name with pathPrefix in front.
					property.SetXPath(pathPrefix + current + name);
					property.SetAttributes(null);
					properties.Add(property);
				}
				// arrayIndex is positive only under an array parent, so the following children get
				// '[2]', '[3]' and so on in order. An array whose path passes Myg.XH is not
				// numbered.
				if (arrayIndex > 0) {
					current = path + "/[" + (++arrayIndex) + "]";
				}
				child = child.q();
			}
		}

		internal EntryData() {
		}

		// ODataEntity
		internal EntryData(MIB root, MIB entry, int method, string url, string prefix) : base(root, entry, method, url) {
			// XML constructor: isJson stays false, so every dispatch uses the base class or the
			// XML helpers. prefix is later put in front of each property XPath.
			pathPrefix = prefix;
		}

		// ODataEntity single
		public string GetETag () {
			// Setting empty before GetLinks marks the lookup done, so a later call returns empty
			// without looking again unless a link scan stored a value.
			if (etag == null) {
				etag = "";
				GetLinks();
			}
			return etag;
		}
		/// <summary>
		/// Setting null makes the next GetETag look the value up again.
		/// </summary>
		public void SetETag (string value) {
			etag = value;
		}

		//ODataEntity single
		public string GetEditLink () {
			// Uses the same empty-marker scheme as GetETag.
			if (editLink == null) {
				editLink = "";
				GetLinks();
			}
			return editLink;
		}

		// ODataEntity
		public override void WN (string value) {
			// After the base call, all four caches are reset to null so properties, links, ETag
			// and edit link are rebuilt on next access.
			base.WN(value);
			properties = null;
			links = null;
			etag = null;
			editLink = null;
		}

		// ODataEntity xml
		public string GetAuthor (int part) {
			// Part 0 joins e() and base.k() as 'A <B>', leaving out either piece that passes
			// Myg.XH. Part 1 and part 2 return the two pieces separately, and any other part gives
			// empty.
			if (part == 0) {
				string author = "";
				string name = e();
				string email = base.k();
				if (!Myg.XH(name)) {
					author += name;
				}
				if (!Myg.XH(email)) {
					author += " <";
					author += email;
					author += ">";
				}
				return author;
			}
			else if (part == 1) {
				return e();
			}
			else if (part == 2) {
				return base.k();
			}
			return "";
		}

		// ODataEntity xml
		public void SetAuthor (int part, string value) {
			// Part 0 splits on the first ' <' and the first '>'. When either is missing, the whole
			// value goes to q and F receives empty. A null value with part 0 throws.
			if (part == 0) {
				int start = value.IndexOf(" <", System.StringComparison.Ordinal);
				int end = value.IndexOf(">", System.StringComparison.Ordinal);
				if (start == -1 || end == -1) {
					q(value);
					F("");
				} else {
					q(euT.Sy(value, 0, start));
					// start + 2 skips the two characters of ' <'.
					F(euT.Sy(value, start + 2, end));
				}
			} else if (part == 1) {
				q(value);
			} else if (part == 2) {
				F(value);
			}
		}
	//xml
		public eaa GetXmlLinks () {
			// Walks the children of base.f and looks only at 'link' elements. A rel starting with
			// the checked schema URL prefix becomes an EntryLink. 'edit' sets editLink and may
			// supply the etag; 'edit-media' only supplies an etag. The first non-empty etag is
			// kept.
			if (links == null) {
				links = new eaa();

				if (base.f != null) {
					for (MIB node = base.f.e(); node != null; node = node.l()) {
						if (Myg.k("link", node.b())) {
							string rel = GetAttributeValue(node, "rel");
							string href = GetAttributeValue(node, "href");
							if (rel != null) {
								if (rel.StartsWith("http://schemas.microsoft.com", System.StringComparison.Ordinal)) {
									links.Add(new EntryLink(GetAttributeValue(node, "title"), href, rel));
								} else if (rel.Equals("edit")) {
									editLink = href;
									if (!Myg.XH(GetAttributeValue(node, "etag")) && Myg.XH(etag)) {
										etag = GetAttributeValue(node, "etag");
									}
								} else if (rel.Equals("edit-media")) {
									if (!Myg.XH(GetAttributeValue(node, "etag")) && Myg.XH(etag)) {
										etag = GetAttributeValue(node, "etag");
									}
								} else {
									// do nothing.
								}
							}
						}
					}
				}
			}
			return links;
		}

		//Json
		public byte[] ToJson () {
			// Each cached property becomes a JsonField carrying its name as path, its value and
			// the kind from GetValueType; JsonBuilder then sorts and nests the fields by path.
			JsonBuilder builder = new JsonBuilder();

			// Fills properties from the JSON tree or the XML when needed.
			GetProperties();

			eaa fields = new eaa();
			for (int i = 0; i < properties.Count; i++) {
				EntryProperty property = (EntryProperty)properties[i];
				JsonField field = new JsonField(property.GetName(), property.GetValue(), property.GetValueType());
				fields.Add(field);
			}

			return builder.Write(fields);
		}

		//xml
		public byte[] ToXml (eaa namespaces, bool writeLinks, int version) {
			// Writes an Atom entry: the root element from base.f, namespace declarations, id,
			// title, optional summary, author, optional links, optional category, then
			// content/properties with nested data elements for each property path.
			MIT writer = new MIT(null, new object());
			writer.e(" ");

			// Version 2 selects the version-2 namespace URLs; any other value selects the
			// dataservices ones.
			string metadataNs = GetMetadataNamespace(version);
			string dataNs = GetDataNamespace(version);
			if (namespaces == null)
				namespaces = new eaa();
			// A null or empty list is filled with Atom as default, data as 'd' and metadata as
			// 'm'. A caller's non-null empty list is filled in place.
			if (namespaces.Count <= 0) {
				namespaces.Add(new MIr("http://www.w3.org/2005/Atom", ""));
				namespaces.Add(new MIr(dataNs, "d"));
				namespaces.Add(new MIr(metadataNs, "m"));
			}

			string atomPrefix = "";
			string dataPrefix = "";
			string metadataPrefix = "";

			writer.q("1.0", true, true);
			// When base.f.g() passes Myg.XH, the Atom URL is handed to base.f.h before the root
			// element is started.
			if (Myg.XH(base.f.g()))
				base.f.h("http://www.w3.org/2005/Atom");
			writer.g(base.f.A(), base.f.g());

			for (int i = 0; i < namespaces.Count; i++) {
				MIr ns = (MIr)namespaces[i];
				string attribute = "xmlns";
				if (!Myg.XH(ns.X())) {
					attribute = attribute + ":" + ns.X();
				}
				writer.u(attribute, "", ns.V());
				// Each known namespace's prefix is recorded and later gets ':' appended, so names
				// become 'prefix:name', or stay bare for a default namespace.
				if (Myg.k(ns.V(), "http://www.w3.org/2005/Atom")) {
					atomPrefix = ns.X();
				} else if (Myg.k(ns.V(), dataNs)) {
					dataPrefix = ns.X();
				} else if (Myg.k(ns.V(), metadataNs)) {
					metadataPrefix = ns.X();
				} else {
					// do nothing.
				}
			}

			if (!Myg.XH(atomPrefix))
				atomPrefix += ":";
			if (!Myg.XH(dataPrefix))
				dataPrefix += ":";
			if (!Myg.XH(metadataPrefix))
				metadataPrefix += ":";

			// write fields
			string text = CZ();
			if (!Myg.XH(text)) {
				writer.F(atomPrefix + "id", "http://www.w3.org/2005/Atom", text);
			}

			writer.g(atomPrefix + "title", "http://www.w3.org/2005/Atom");
			writer.u("type", "http://www.w3.org/2005/Atom", "text");
			writer.g(TU());
			writer.n();

			text = base.q();
			if (!Myg.XH(text)) {
				writer.g(atomPrefix + "summary", "http://www.w3.org/2005/Atom");
				writer.u("type", "http://www.w3.org/2005/Atom", "text");
				writer.g(text);
				writer.n();
			}

			text = base.k();
			writer.g(atomPrefix + "author", "http://www.w3.org/2005/Atom");
			writer.F(atomPrefix + "name", "http://www.w3.org/2005/Atom", e());
			if (!Myg.XH(text)) {
				writer.F(atomPrefix + "email", "http://www.w3.org/2005/Atom", text);
			}
			writer.n();

			// Only cached EntryLink items are written, each typed as an Atom entry; GetXmlLinks
			// keeps edit and edit-media rels out of that list.
			if (writeLinks) {
				GetLinks();

				for (int i = 0; i < links.Count; i++) {
					EntryLink link = (EntryLink)links[i];

					writer.g(atomPrefix + "link", "http://www.w3.org/2005/Atom");
					writer.u("rel", "http://www.w3.org/2005/Atom", link.GetRel());
					writer.u("title", "http://www.w3.org/2005/Atom", link.GetTitle());
					writer.u("href", "http://www.w3.org/2005/Atom", link.GetHref());
					writer.u("type", "http://www.w3.org/2005/Atom", "application/atom+xml;type=entry");
					writer.n();
				}
			}

			text = CL();
			// A leading '#', as carried by JSON @odata.type values, is dropped before the text
			// becomes the category term.
			if (!Myg.XH(text) && text[0] == '#')
				text = euT.JC(text, 1);
			if (!Myg.XH(text)) {
				writer.g(atomPrefix + "category", "http://www.w3.org/2005/Atom");
				writer.u("term", "http://www.w3.org/2005/Atom", text);
				writer.u("scheme", "http://www.w3.org/2005/Atom", GetSchemeNamespace(version));
				writer.n();
			}

			writer.g(atomPrefix + "content", "http://www.w3.org/2005/Atom");
			writer.u("type", "http://www.w3.org/2005/Atom", "application/xml");

			writer.g(metadataPrefix + "properties", metadataNs);

			// Sorting reorders the cached list in place by ordinal name, which puts shared path
			// prefixes next to each other so WriteElementPath can reuse open elements.
			GetProperties();
			if (properties.Count > 0) {
				SortProperties(properties);

				// openElements mirrors the stack of data elements currently started; it is drained
				// with one writer.n() per entry before the final calls.
				eaa openElements = new eaa();
				for (int i = 0; i < properties.Count; i++) {
					EntryProperty property = (EntryProperty)properties[i];
					WriteElementPath(writer, dataPrefix, property.GetName(), openElements, version);
					if (!Myg.XH(property.GetTypeName())) {
						writer.u(metadataPrefix + "type", metadataNs, property.GetTypeName());
					}
					// Null properties get a metadata null='true' attribute and no text; all others
					// get their value as text.
					if (property.IsNull()) {
						writer.u(metadataPrefix + "null", metadataNs, "true");
					} else {
						writer.g(property.GetValue());
					}
				}

				while (openElements.Count > 0) {
					writer.n();
					openElements.RemoveAt(openElements.Count - 1);
				}
			}
			writer.n();
			writer.n();
			writer.n();

			return writer.s();
		}

		//xml
		private void WriteElementPath (MIT writer, string prefix, string name, eaa openElements, int version) {
			// depth counts the leading parts of name that equal the open elements. The rest of the
			// stack is popped with one writer.n() each, and the remaining parts are started.
			// Example: open [Address, City] and name 'Address/Zip' give depth 1, so City is popped
			// and Zip is started.
			if (Myg.XH(name)) {
				throw new euS(906, "Name cannot be empty.");
			}

			string[] parts = euT.Cm(name, "/");

			int depth = 0;
			for (depth = 0; depth < openElements.Count && depth < parts.Length; depth++) {
				if (!Myg.k(parts[depth], (string)openElements[depth])) {
					break;
				}
			}

			// A name that fully matches the open stack (a repeated name) drops depth by one, so
			// its last element is popped and started again rather than reused; open [A, B] with
			// 'A/B' pops B and starts B.
			if (depth == parts.Length && depth > 0) depth--;
			while (openElements.Count > depth) {
				writer.n();
				openElements.RemoveAt(openElements.Count - 1);
			}

			for (; depth < parts.Length; depth++) {
				writer.g(prefix + parts[depth], GetDataNamespace(version));
				openElements.Add(parts[depth]);
			}
		}
		// sort by name
		private void SortProperties (eaa list) {
			// Bubble sort by ordinal name that moves smaller items toward the front. It stops
			// after a pass with no swap, and because it swaps only on strictly less, equal names
			// keep their order.
			if (list == null || list.Count <= 1)
				return;

			int last = list.Count - 1;
			bool swapped = false;

			for (int i = 0; i < last; i++) {
				swapped = false;
				for (int j = last; j > i; j--) {
					string current = ((EntryProperty)list[j]).GetName();
					string previous = ((EntryProperty)list[j - 1]).GetName();
					if (string.Compare(current, previous, System.StringComparison.Ordinal) < 0) {
						object item = list[j];
						list.RemoveAt(j);
						list.s(item, j - 1);
						swapped = true;
					}
				}
				if (!swapped)
					return;
			}
		}

		//Entity values
		public override void QN (string name, string value) {
			// For JSON, walks the slash-separated name from the root. For each part that
			// node.V(part) does not find, a new MoI is given the part through R, passed to node.g
			// and then looked up again. The value is stored on the last node. Only the properties
			// cache is reset afterwards, in both branches; links and etag are kept.
			if (isJson) {
				string[] parts = euT.Cm(name, "/");
				MoI node = jsonRoot;
				for (int i = 0; i < parts.Length; i++) {
					string part = parts[i];
					if (node.V(part) != null) {
						node = node.V(part);
					} else {
						MoI child = new MoI();
						child.R(part);
						node.g(child);
						node = node.V(part);
					}
				}
				node.t(value);
				S = true;
			} else {
				base.QN(name, value);
			}

			properties = null;
		}

		//Entity values
		public eaa GetXmlProperties () {
			// Uses the first child of base.f that is either 'content', only when base.V() equals
			// method_POST (its 'properties' child is read), or 'properties'. Each case has its own
			// XPath base, and only that one element is collected.
			if (properties == null && base.f != null) {
				properties = new eaa();

				if (base.f != null) {
					for (MIB node = base.f.e(); node != null; node = node.l()) {
						if (Myg.k("content", node.b()) && base.V() == (int)Odata_PC_HttpMethod.method_POST) {
							CollectXmlProperties(node.QX("properties"), "", "/content/properties/");
							break;
						} else if (Myg.k("properties", node.b())) {
							CollectXmlProperties(node, "", "/properties/");
							break;
						}
					}
				}
			}
			return properties;
		}

		// xml
		private void CollectXmlProperties (MIB parent, string path, string xpathBase) {
			// Children with a positive s() are descended into with the path extended. Others
			// become properties carrying type, value, null flag, all attributes as text, and an
			// XPath of pathPrefix, xpathBase and the relative name.
			if (parent == null)
				return;

			if (!Myg.XH(path) && !path.EndsWith("/", System.StringComparison.Ordinal))
				path += "/";

			for (MIB child = parent.e(); child != null; child = child.l()) {
				if (child.s() > 0) {
					CollectXmlProperties(child, path + child.b(), xpathBase);
				} else {
					EntryProperty property = new EntryProperty();
					property.SetName(path + child.b());
					property.SetTypeName(GetAttributeValue(child, "type"));
					property.SetValue(child.k());
					// SetNull runs after SetValue and replaces the null flag SetValue derived, so
					// only null='true' marks the property null, and it also clears any text.
					property.SetNull(Myg.k(GetAttributeValue(child, "null"), "true"));
					property.SetAttributes(GetAttributes(child));
					property.SetXPath(pathPrefix + xpathBase + path + child.b());
					properties.Add(property);
				}
			}
		}

		// xml
		private string GetAttributeValue (MIB node, string name) {
			// An absent attribute yields empty, never null.
			MIu attribute = h(node.xbe, name);
			if (attribute == null)
				return "";

			return attribute.q();
		}

		// xml
		private string GetAttributes (MIB node) {
			// Example: attributes a=1 and b=2 give 'a="1" b="2"'; Trim removes the trailing space.
			string result = "";
			for (int i = 0; i < node.xbe.Count; i++) {
				MIu attribute = (MIu)node.xbe[i];

				result = result + attribute.V() + "=\"" + attribute.q() + "\" ";
			}
			return result.Trim();
		}

		// xml
		private string GetDataNamespace (int version) {
			// Version 2 gives the version-2 URL; every other value, including 0 and 1, gives the
			// dataservices URL. The two functions below follow the same rule.
			return (version == 2) ?
				"http://docs.oasis-open.org/odata/ns/data" :
				"http://schemas.microsoft.com/ado/2007/08/dataservices";
		}

		// xml
		private string GetMetadataNamespace (int version) {
			return (version == 2) ?
				"http://docs.oasis-open.org/odata/ns/metadata" :
				"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
		}

		// xml
		private string GetSchemeNamespace (int version) {
			return (version == 2) ?
				"http://docs.oasis-open.org/odata/ns/scheme" :
				"http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
		}

		/// <summary>
		/// These are the values GetMetadataLevel returns and metadataLevel holds.
		/// </summary>
		private static int MetadataMinimal = 0;
		private static int MetadataFull = 1;
		private static int MetadataNone = 2;

		// Title
		private static string TitleKey = "title";
		/// <summary>
		/// BuildIdFromContext searches for this and skips its length to reach the text after it.
		/// </summary>
		private static string MetadataMarker = "$metadata#";

		// Item URL
		private static string IdAnnotation = "@odata.id";

		// Item type
		private static string TypeAnnotation = "@odata.type";

		// edit link
		private static string EtagAnnotation = "@odata.etag";
		/// <summary>
		/// Matched with ordinal Equals in GetJsonLinks, so case must match exactly.
		/// </summary>
		private static string EditLinkAnnotation = "@odata.editLink";
		private static string MediaEtagAnnotation = "@odata.mediaEtag";
		private static string MediaEditLinkAnnotation = "@odata.mediaEditLink";
	}
}
