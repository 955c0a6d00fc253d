/*
 * Models OData service metadata and single OData entries. The metadata classes derive from Jiw,
 * whose constructor reads the element's Name, and below version 2 its documentation, from a Jaw
 * reader. Subclass constructors then probe numbered child paths such as Property[1], Property[2],
 * build child objects from the same reader, and finish by calling reader.MS with the path they
 * captured at the start. JiV wraps one entry parsed from Atom XML or JSON. It lazily collects the
 * entry's properties (Jis) and links (Jin) into cached lists that edits clear. It writes the entry
 * back either as Atom XML, nesting elements through OpenElements, or as a JSON object through JiB,
 * which nests slash-separated names after sorting them.
 */
namespace ipw240p {
   /// <summary>
   /// Metadata element whose constructor gathers its numbered Property children into a list of Jia
   /// objects; JiG builds on it to add keys and navigation properties.
   /// </summary>
   internal class Jie : Jiw {
      public dqi c() {
         return this.properties;
      }

      private dqi properties = new dqi();

      /// <summary>
      /// Child positions are 1-based, so the loop asks for Property[1], Property[2] and so on, and
      /// stops at the first index for which reader.Mo returns false; a gap in the numbering
      /// therefore ends collection early.
      /// </summary>
      public Jie(string schemaNamespace, Jaw reader, int version) : base(schemaNamespace, reader, version) {
         string path = reader.et();
         int index = 1;
         while (reader.Mo(path + "/Property[" + index.ToString() + "]")) {
            // base.c() is used because Jie's own c() hides the base member and returns the
            // property list, while each Jia needs the schema namespace string from Jiw.
            this.properties.Add(new Jia(base.c(), reader, version));
            index++;
         }

         // Passes back the path captured before the loop once every Property child has been read;
         // JiG's constructor, which runs after this one, captures reader.et() again for its own
         // loops.
         reader.MS(path);
      }
   }

   /// <summary>
   /// Extends Jie with the key property names from Key/PropertyRef and a list of Jir navigation
   /// properties, read in that order after the base constructor has finished.
   /// </summary>
   internal sealed class JiG : Jie {
      public string[] l() {
         return this.keys;
      }

      public dqi A() {
         return navigationProperties;
      }

      /// <summary>
      /// Stays null when the element has no Key/PropertyRef children, so l() yields null rather
      /// than an empty array.
      /// </summary>
      private string[] keys = null;
      private dqi navigationProperties = new dqi();

      public JiG(string schemaNamespace, Jaw reader, int version) : base(schemaNamespace, reader, version) {
         string path = reader.et();
         int index = 1;
         dqi keyNames = new dqi();
         while (reader.Mo(path + "/Key/PropertyRef[" + index.ToString() + "]")) {
            keyNames.Add(reader.ey("Name"));
            index++;
         }

         // Copies the collected names in document order; two PropertyRef entries with Name "A"
         // then "B" give keys {"A", "B"}.
         if (keyNames.Count > 0) {
            this.keys = new string[keyNames.Count];
            for (int k = 0; k < keyNames.Count; k++) this.keys[k] = (string) keyNames[k];
         }

         // Reset because NavigationProperty children are numbered from 1 independently of the
         // PropertyRef children.
         index = 1;
         while (reader.Mo(path + "/NavigationProperty[" + index.ToString() + "]")) {
            // The cast picks Jiw.c(), the schema namespace; without it the call would bind to
            // Jie.c(), which returns the property list instead.
            navigationProperties.Add(new Jir(((Jiw) this).c(), reader, version));
            index++;
         }

         reader.MS(path);
      }
   }

   /// <summary>
   /// Association with exactly two ends, End[1] and End[2], each read into a JiM that shares this
   /// element's schema namespace.
   /// </summary>
   internal sealed class Jix : Jiw {
      private JiM end1;
      private JiM end2;

      /// <summary>
      /// The base is always given version 1, so documentation children are read for associations
      /// whatever version the caller uses.
      /// </summary>
      public Jix(string schemaNamespace, Jaw reader) : base(schemaNamespace, reader, 1) {
         string path = reader.et();
         reader.MS(path + "/End[1]");
         end1 = new JiM(c(), reader);
         reader.MS(path + "/End[2]");
         this.end2 = new JiM(c(), reader);
         reader.MS(path);
      }

      /// <summary>
      /// Returns the end whose role matches under JiC.l, checking end1 first, so when both ends
      /// carry the same role end1 wins; null when neither matches.
      /// </summary>
      public JiM r(string role) {
         if (JiC.l(role, end1.c())) return end1;
         else if (JiC.l(role, this.end2.c())) return this.end2;
         else return null;
      }
   }

   /// <summary>
   /// One end of an association, keeping its role, type, a multiplicity code and an on-delete code
   /// decoded from the element's attributes.
   /// </summary>
   internal sealed class JiM : Jiw {
      public string c() {
         return role;
      }

      /// <summary>
      /// Strips the schema namespace through Jiw.l; with namespace "NS", Type "NS.Order" becomes
      /// "Order", while a type from another namespace is returned unchanged.
      /// </summary>
      public string k() {
         return l(this.type);
      }

      public int n() {
         return multiplicity;
      }

      public int w() {
         return onDeleteAction;
      }

      private string role = "";
      private string type = "";
      private int multiplicity = 0;
      private int onDeleteAction = 0;

      public JiM(string schemaNamespace, Jaw reader) : base(schemaNamespace, reader, 1) {
         string path = reader.et();
         role = reader.ey("Role");
         this.type = reader.ey("Type");
         // Multiplicity "1" maps to 1 and "*" maps to 2; anything else, including "0..1" or a
         // missing attribute, maps to 0.
         string multiplicityText = reader.ey("Multiplicity");
         if (JiC.l(multiplicityText, "1")) {
            multiplicity = 1;
         } else if (JiC.l(multiplicityText, "*")) {
            multiplicity = 2;
         } else {
            multiplicity = 0;
         }

         // Action is read only when an OnDelete child is found; "Cascade" gives 1, any other
         // action gives 0, and without the child the field keeps its default 0.
         if (reader.Mo(reader.et() + "/OnDelete")) {
            string action = reader.ey("Action");
            if (JiC.l(action, "Cascade")) {
               onDeleteAction = 1;
            } else {
               onDeleteAction = 0;
            }
         }

         reader.MS(path);
      }
   }

   /// <summary>
   /// One OData entry in either format: the JSON constructor sets isJson and each overridden getter
   /// checks it, using the JSON node when set and deferring to the JeM base otherwise.
   /// </summary>
   internal sealed class JiV : JeM {
      /// <summary>
      /// Null means not built yet. D or t fill properties, and H or w fill links. Ku clears both
      /// caches, while WT clears only properties.
      /// </summary>
      private dqi properties = null;
      private dqi links = null;
      /// <summary>
      /// Null means not looked up yet; O() and r() store "" before triggering the link scan, so a
      /// value that is absent is searched for only once.
      /// </summary>
      private string editLink = null;
      private string etag = null;
      /// <summary>
      /// Prepended to every collected property's xPath, ahead of the format-specific part.
      /// </summary>
      private string xPathPrefix = null;
      private bool isJson = false;

      private JBo jsonEntry = null;

      /// <summary>
      /// Supplies the number placed in parentheses when BuildEntityId derives an id from the
      /// context URL.
      /// </summary>
      private int entryIndex = 0;
      private string updated = "";
      private int metadataLevel = MetadataMinimal;
      private string contextUrl = null;

      /// <summary>
      /// The edit link passed here is stored directly, so r() returns it without scanning links
      /// unless it is null.
      /// </summary>
      internal JiV(JBo entry, int index, string updatedValue, string prefix, int level, string context, string link) {
         this.xPathPrefix = prefix;
         jsonEntry = entry;
         entryIndex = index;
         updated = updatedValue;
         metadataLevel = level;
         contextUrl = context;
         editLink = link;
         this.isJson = true;
      }

      /// <summary>
      /// Ordinal, case-sensitive substring checks, with full tested first; a content type naming
      /// neither full nor none, such as odata.metadata=minimal, gives MetadataMinimal.
      /// </summary>
      public static int H(string contentType) {
         if (contentType.IndexOf("odata.metadata=full", System.StringComparison.Ordinal) != -1) return MetadataFull;
         else if (contentType.IndexOf("odata.metadata=none", System.StringComparison.Ordinal) != -1) return MetadataNone;
         else return MetadataMinimal;
      }

      public bool s() {
         return this.isJson;
      }

      public override string Yz(string key) {
         if (this.isJson) return JsonValue(key);
         else return base.Yz(key);
      }

      public override string Si() {
         if (this.isJson) {
            if (metadataLevel == MetadataFull) return JsonValue(IdAnnotation);
            else return this.BuildEntityId();
         } else return base.Si();
      }

      public override string So() {
         if (this.isJson) return JsonValue(TitleKey);
         else return base.So();
      }

      /// <summary>
      /// In JSON mode the updated text is the value handed to the constructor, not a member of the
      /// JSON entry.
      /// </summary>
      public override string Sa() {
         if (this.isJson) return updated;
         else return base.Sa();
      }

      public override string SG() {
         if (this.isJson) return JsonValue(TypeAnnotation);
         else return base.SG();
      }

      public dqi x() {
         if (this.isJson) return this.H();
         else return this.w();
      }

      public dqi B() {
         if (this.isJson) return D();
         else return t();
      }

      /// <summary>
      /// Builds the flat JSON property list once and caches it; when there is no JSON entry nothing
      /// is built and the field stays null.
      /// </summary>
      public dqi D() {
         if (this.properties == null && jsonEntry != null) {
            this.properties = new dqi();
            if (jsonEntry != null) {
               this.CollectJsonProperties(jsonEntry, "");
            }
         }

         return this.properties;
      }

      public dqi H() {
         if (links == null) {
            links = new dqi();
            if (jsonEntry != null) {
               for (JBo node = jsonEntry.r(); node != null; node = node.w()) {
                  string name = node.B();
                  string value = node.qs();
                  if (!dqp.KH(name) && name[0] == '@') {
                     if (name.Equals(EditLinkAnnotation)) {
                        editLink = value;
                        // FindValue starts at this annotation node and follows the same w() chain
                        // as the outer loop, so an @odata.etag member placed before
                        // @odata.editLink is not found.
                        string linkEtag = this.FindValue(node, EtagAnnotation);
                        if (!JiC.dJ(linkEtag) && JiC.dJ(etag)) {
                           etag = linkEtag;
                        }
                     } else if (name.Equals(MediaEditLinkAnnotation)) {
                        string mediaEtag = this.FindValue(node, MediaEtagAnnotation);
                        if (!JiC.dJ(mediaEtag) && JiC.dJ(etag)) {
                           etag = mediaEtag;
                        }
                     }
                  }
               }
            }
         }

         return links;
      }

      /// <summary>
      /// Returns qs() of the first node, starting with start itself, whose name matches exactly;
      /// null when the chain ends without a match.
      /// </summary>
      private string FindValue(JBo start, string name) {
         for (JBo node = start; node != null; node = node.w()) {
            if (node.B().Equals(name)) return node.qs();
         }

         return null;
      }

      private string BuildEntityId() {
         if (dqp.KH(contextUrl)) return "";
         else {
            // For the context "a/$metadata#E", start is 2 and there is no '/' after it, so end is
            // the length 13; the id is then assembled from dqp.s(context, 0, 2), dqp.s(context,
            // 12, 13), "(" index ")" and dqp.qL(context, 13).
            int start = contextUrl.IndexOf(MetadataMarker, System.StringComparison.Ordinal);
            if (start != -1) {
               int end = contextUrl.IndexOf('/', start);
               if (end == -1) end = contextUrl.Length;
               System.Text.StringBuilder id = new System.Text.StringBuilder();
               id.Append(dqp.s(contextUrl, 0, start));
               id.Append(dqp.s(contextUrl, start + MetadataMarker.Length, end));
               id.Append('(');
               id.Append(entryIndex);
               id.Append(')');
               id.Append(dqp.qL(contextUrl, end));
               return id.ToString();
            } else return "";
         }
      }

      /// <summary>
      /// Returns "" when the member is missing, so callers cannot tell a missing member from an
      /// empty value.
      /// </summary>
      private string JsonValue(string key) {
         JBo node = jsonEntry.g(key);
         if (node == null) return "";
         else return node.qs();
      }

      /// <summary>
      /// Flattens nested JSON into Jis entries whose names join member names with '/'. A child
      /// named "Address" whose t() is positive, holding a leaf "City", yields the property
      /// "Address/City". Children of a node with x() equal to 1 get positional segments "[1]",
      /// "[2]" and so on.
      /// </summary>
      private void CollectJsonProperties(JBo node, string path) {
         if (node == null) return;
         int arrayIndex = 0;
         string prefix = path;
         // The top-level call passes "", so the entry itself gets no prefix and no array segment
         // even when its x() is 1.
         if (!JiC.dJ(prefix)) {
            if (node.x() == 1) {
               prefix += "/[" + (++arrayIndex) + "]";
            } else if (!path.EndsWith("/", System.StringComparison.Ordinal)) {
               prefix += "/";
            }
         }

         JBo child = node.r();
         string annotatedName = null;
         string annotatedType = null;
         string type = null;
         while (child != null) {
            if (child.t() > 0) {
               this.CollectJsonProperties(child, prefix + child.B());
            } else {
               string name = child.B();
               // Names beginning with '@' are annotations on the entry itself and produce no
               // property.
               if (!dqp.KH(name) && name[0] == '@') {
                  child = child.w();
                  continue;
               }

               int at = name.IndexOf('@');
               if (at > 0) {
                  if (dqp.qL(name, at).Equals("@odata.type")) {
                     annotatedName = dqp.s(name, 0, at);
                     annotatedType = child.qs();
                  }

                  child = child.w();
                  continue;
               }

               // The annotated type wins over the inferred one, with a leading '#' removed, so
               // "#Edm.Decimal" becomes "Edm.Decimal"; the pending annotation is then cleared so
               // it cannot apply to a later member.
               if (annotatedName != null && name.Equals(annotatedName)) {
                  type = annotatedType;
                  if (type != null && type.StartsWith("#", System.StringComparison.Ordinal)) type = dqp.qL(type, 1);
                  annotatedName = null;
                  annotatedType = null;
               } else {
                  // Without an annotation, kind code 3 from x() maps to Edm.Int32 and code 4 to
                  // Edm.Boolean; any other code leaves the type null, which Jis.Pq later treats as
                  // a quoted string.
                  switch (child.x()) {
                     case 3:
                        type = "Edm.Int32";
                        break;
                     case 4:
                        type = "Edm.Boolean";
                        break;
                     default:
                        type = null;
                        break;
                  }
               }

               string value = child.qs();
               Jis property = new Jis();
               property.D(prefix + name);
               property.y(value);
               // Must run after y: y sets the null flag from its own check, and x then replaces it
               // from the literal text "null", blanking the value when true.
               property.x(JiC.l(value, "null"));
               property.M(type);
               property.k(this.xPathPrefix + prefix + name);
               property.l(null);
               this.properties.Add(property);
            }

            // Moves to the next positional segment after each child, but annotation members skip
            // this through continue, so they do not consume an array index.
            if (arrayIndex > 0) prefix = path + "/[" + (++arrayIndex) + "]";
            child = child.w();
         }
      }

      internal JiV() {
      }

      internal JiV(Jay entry, Jay parent, int format, string source, string prefix) : base(entry, parent, format, source) {
         this.xPathPrefix = prefix;
      }

      /// <summary>
      /// When the links were already built before this call, x() returns the cached list without
      /// scanning again, and the etag stays "".
      /// </summary>
      public string O() {
         if (etag == null) {
            etag = "";
            this.x();
         }

         return etag;
      }

      public void Q(string value) {
         etag = value;
      }

      /// <summary>
      /// Same pattern as O(): "" marks the lookup as done before x() scans links, which may
      /// overwrite it from an edit link.
      /// </summary>
      public string r() {
         if (editLink == null) {
            editLink = "";
            this.x();
         }

         return editLink;
      }

      /// <summary>
      /// After the base content changes, both caches are dropped so the next read rebuilds them
      /// from the new content.
      /// </summary>
      public override void Ku(string value) {
         base.Ku(value);
         this.properties = null;
         links = null;
      }

      /// <summary>
      /// Part 0 combines the two base values as name followed by " &lt;email&gt;"; with name "N"
      /// and email "E" it gives "N &lt;E&gt;", and with an empty name it gives " &lt;E&gt;". Parts
      /// 1 and 2 return the single values, and any other part returns "".
      /// </summary>
      public string s(int part) {
         if (part == 0) {
            string author = "";
            string name = base.x();
            string email = base.s();
            if (!JiC.dJ(name)) {
               author += name;
            }

            if (!JiC.dJ(email)) {
               author += " <";
               author += email;
               author += ">";
            }

            return author;
         } else if (part == 1) {
            return base.x();
         } else if (part == 2) {
            return base.s();
         } else return "";
      }

      /// <summary>
      /// Reverses s(0): both " &lt;" and "&gt;" are located by ordinal search from the start of the
      /// value, and without either one the whole value goes through y while x receives "". Parts 1
      /// and 2 write through y and x, mirroring the reads in s.
      /// </summary>
      public void B(int part, string value) {
         if (part == 0) {
            int open = value.IndexOf(" <", System.StringComparison.Ordinal);
            int close = value.IndexOf(">", System.StringComparison.Ordinal);
            if (open == -1 || close == -1) {
               this.y(value);
               this.x("");
            } else {
               this.y(dqp.s(value, 0, open));
               this.x(dqp.s(value, open + 2, close));
            }
         } else if (part == 1) {
            this.y(value);
         } else if (part == 2) {
            this.x(value);
         }
      }

      /// <summary>
      /// Atom counterpart of H: walks the children of ydd, considering only elements named "link".
      /// </summary>
      public dqi w() {
         if (links == null) {
            links = new dqi();
            if (ydd != null) {
               for (Jay node = ydd.A(); node != null; node = node.t()) {
                  if (JiC.l("link", node.k())) {
                     string rel = AttributeValue(node, "rel");
                     string href = AttributeValue(node, "href");
                     if (rel != null) {
                        // Only links whose rel starts with the data-services schema prefix are
                        // kept in the list. An "edit" link sets editLink, while "edit-media" links
                        // contribute only an etag, and only when none is set yet; any other rel is
                        // ignored.
                        if (rel.StartsWith("http://schemas.microsoft.com", System.StringComparison.Ordinal)) {
                           links.Add(new Jin(AttributeValue(node, "title"), href, rel));
                        } else if (rel.Equals("edit")) {
                           editLink = href;
                           if (!JiC.dJ(AttributeValue(node, "etag")) && JiC.dJ(etag)) {
                              etag = AttributeValue(node, "etag");
                           }
                        } else if (rel.Equals("edit-media")) {
                           if (!JiC.dJ(AttributeValue(node, "etag")) && JiC.dJ(etag)) {
                              etag = AttributeValue(node, "etag");
                           }
                        }
                     }
                  }
               }
            }
         }

         return links;
      }

      /// <summary>
      /// Serializes the properties as one JSON object through JiB. Each Jis becomes a Jii carrying
      /// its name, value and the kind code from Pq, so numeric and boolean types are written
      /// without quotes.
      /// </summary>
      public byte[] y() {
         JiB writer = new JiB();
         D();
         dqi values = new dqi();
         for (int k = 0; k < this.properties.Count; k++) {
            Jis property = (Jis) this.properties[k];
            Jii value = new Jii(property.PK(), property.PP(), property.Pq());
            values.Add(value);
         }

         return writer.l(values);
      }

      /// <summary>
      /// Writes the entry as an Atom XML element: id, title, summary, author, optional links,
      /// category, then content holding the properties. The version argument chooses the data and
      /// metadata namespaces for both the prefixes and the element names.
      /// </summary>
      public byte[] l(dqi namespaces, bool includeLinks, int version) {
         JaZ writer = new JaZ(null, new object());
         writer.p(" ");
         string metadataNs = this.MetadataNamespace(version);
         string dataNs = this.DataNamespace(version);
         // With no namespaces given, Atom becomes the default namespace and the data and metadata
         // namespaces get the prefixes "d" and "m".
         if (namespaces == null) namespaces = new dqi();
         if (namespaces == null || namespaces.Count <= 0) {
            namespaces.Add(new Jaa("http://www.w3.org/2005/Atom", ""));
            namespaces.Add(new Jaa(dataNs, "d"));
            namespaces.Add(new Jaa(metadataNs, "m"));
         }

         string atomPrefix = "";
         string dataPrefix = "";
         string metadataPrefix = "";
         writer.l("1.0", true, true);
         if (JiC.dJ(ydd.D())) ydd.w("http://www.w3.org/2005/Atom");
         writer.M(ydd.l(), ydd.D());
         for (int k = 0; k < namespaces.Count; k++) {
            Jaa ns = (Jaa) namespaces[k];
            string attribute = "xmlns";
            if (!JiC.dJ(ns.A())) {
               attribute = attribute + ":" + ns.A();
            }

            writer.p(attribute, "", ns.g());
            if (JiC.l(ns.g(), "http://www.w3.org/2005/Atom")) {
               atomPrefix = ns.A();
            } else if (JiC.l(ns.g(), dataNs)) {
               dataPrefix = ns.A();
            } else if (JiC.l(ns.g(), metadataNs)) {
               metadataPrefix = ns.A();
            }
         }

         // Prefixes are known only after the namespace loop; an empty prefix stays empty so names
         // are written unqualified, as with Atom under the defaults.
         if (!JiC.dJ(atomPrefix)) atomPrefix += ":";
         if (!JiC.dJ(dataPrefix)) dataPrefix += ":";
         if (!JiC.dJ(metadataPrefix)) metadataPrefix += ":";
         string text;
         text = Si();
         if (!JiC.dJ(text)) {
            writer.M(atomPrefix + "id", "http://www.w3.org/2005/Atom", text);
         }

         writer.M(atomPrefix + "title", "http://www.w3.org/2005/Atom");
         writer.p("type", "http://www.w3.org/2005/Atom", "text");
         writer.c(So());
         writer.w();
         text = base.D();
         if (!JiC.dJ(text)) {
            writer.M(atomPrefix + "summary", "http://www.w3.org/2005/Atom");
            writer.p("type", "http://www.w3.org/2005/Atom", "text");
            writer.c(text);
            writer.w();
         }

         text = base.s();
         writer.M(atomPrefix + "author", "http://www.w3.org/2005/Atom");
         writer.M(atomPrefix + "name", "http://www.w3.org/2005/Atom", base.x());
         if (!JiC.dJ(text)) {
            writer.M(atomPrefix + "email", "http://www.w3.org/2005/Atom", text);
         }

         writer.w();
         if (includeLinks) {
            this.x();
            for (int k = 0; k < links.Count; k++) {
               Jin link = (Jin) links[k];
               writer.M(atomPrefix + "link", "http://www.w3.org/2005/Atom");
               writer.p("rel", "http://www.w3.org/2005/Atom", link.Q());
               writer.p("title", "http://www.w3.org/2005/Atom", link.A());
               writer.p("href", "http://www.w3.org/2005/Atom", link.l());
               writer.p("type", "http://www.w3.org/2005/Atom", "application/atom+xml;type=entry");
               writer.w();
            }
         }

         text = SG();
         // Drops a leading '#' from the type, so "#NS.Order" is written as the term "NS.Order"; no
         // category is written when the type is empty.
         if (!JiC.dJ(text) && text[0] == '#') text = dqp.qL(text, 1);
         if (!JiC.dJ(text)) {
            writer.M(atomPrefix + "category", "http://www.w3.org/2005/Atom");
            writer.p("term", "http://www.w3.org/2005/Atom", text);
            writer.p("scheme", "http://www.w3.org/2005/Atom", SchemeNamespace(version));
            writer.w();
         }

         writer.M(atomPrefix + "content", "http://www.w3.org/2005/Atom");
         writer.p("type", "http://www.w3.org/2005/Atom", "application/xml");
         writer.M(metadataPrefix + "properties", metadataNs);
         // B() fills the property cache for whichever format this entry uses before its count is
         // read.
         B();
         if (this.properties.Count > 0) {
            // Sorts the cached list in place, so later readers of the cache see the sorted order.
            // Sorting keeps names that share a path prefix next to each other, which lets
            // OpenElements reuse open parent elements.
            this.SortByName(this.properties);
            dqi openElements = new dqi();
            for (int k = 0; k < this.properties.Count; k++) {
               Jis property = (Jis) this.properties[k];
               OpenElements(writer, dataPrefix, property.PK(), openElements, version);
               if (!JiC.dJ(property.Pd())) {
                  writer.p(metadataPrefix + "type", metadataNs, property.Pd());
               }

               if (property.Pe()) {
                  writer.p(metadataPrefix + "null", metadataNs, "true");
               } else {
                  writer.c(property.PP());
               }
            }

            // Closes the elements left open by the last property, from the deepest outwards.
            while (openElements.Count > 0) {
               writer.w();
               openElements.RemoveAt(openElements.Count - 1);
            }
         }

         // These three calls pair with the three two-argument M calls still unmatched: properties,
         // content and the root element.
         writer.w();
         writer.w();
         writer.w();
         return writer.v();
      }

      /// <summary>
      /// Keeps a stack of open element names and moves it from the previous property's path to this
      /// one's. It closes the levels that differ and opens the new ones, so the type, null flag or
      /// text written next land on the deepest element. An empty name throws dqJ 906.
      /// </summary>
      private void OpenElements(JaZ writer, string prefix, string name, dqi open, int version) {
         if (JiC.dJ(name)) {
            throw new dqJ(906, "Name cannot be empty.");
         }

         string[] parts = dqp.qK(name, "/");
         int level = 0;
         level = 0;
         // Counts the leading parts shared with the open stack; with open [Address, City] and
         // parts [Address, Zip], level stops at 1.
         for (; level < open.Count && level < parts.Length; level++) {
            if (!JiC.l(parts[level], (string) open[level])) {
               break;
            }
         }

         // Closes every deeper open element; in the example City is closed and Address stays open.
         while (open.Count > level) {
            writer.w();
            open.RemoveAt(open.Count - 1);
         }

         // Opens the remaining parts in the data namespace, Zip in the example. A name repeated
         // exactly opens nothing, so its text goes into the element still open.
         for (; level < parts.Length; level++) {
            writer.M(prefix + parts[level], this.DataNamespace(version));
            open.Add(parts[level]);
         }
      }

      /// <summary>
      /// Bubble sort by ordinal name comparison. Each pass walks from the end towards start and
      /// moves a name one place forward when it compares strictly lower, so equal names keep their
      /// order. A pass with no move ends the sort early. Ordinal order puts "Zip" before "city"
      /// because uppercase letters sort first.
      /// </summary>
      private void SortByName(dqi list) {
         int last;
         if (list == null || list.Count <= 1) return;
         last = list.Count - 1;
         bool swapped = false;
         string current;
         string previous;
         int start = 0;
         for (; start < last; start++) {
            swapped = false;
            for (int k = last; k > start; k--) {
               current = ((Jis) list[k]).PK();
               previous = ((Jis) list[k - 1]).PK();
               if (string.Compare(current, previous, System.StringComparison.Ordinal) < 0) {
                  object item = list[k];
                  list.RemoveAt(k);
                  list.r(item, k - 1);
                  swapped = true;
               }
            }

            if (!swapped) return;
         }
      }

      /// <summary>
      /// In JSON mode walks the path one '/' segment at a time from the entry node, creating any
      /// missing member, so "Address/City" creates Address and then City when they are absent; the
      /// value is stored on the last node and base.l is set. Atom entries defer to the base.
      /// </summary>
      public override void WT(string path, string value) {
         if (this.isJson) {
            string[] parts = dqp.qK(path, "/");
            JBo node = jsonEntry;
            for (int k = 0; k < parts.Length; k++) {
               string part = parts[k];
               if (node.dT(part) != null) {
                  node = node.dT(part);
               } else {
                  JBo child = new JBo();
                  child.A(part);
                  node.s(child);
                  node = node.dT(part);
               }
            }

            node.@do(value);
            base.l = true;
         } else {
            base.WT(path, value);
         }

         // Only the property cache is dropped here; the link cache and cached etag are kept.
         this.properties = null;
      }

      /// <summary>
      /// Atom counterpart of D: the first child that matches ends the search, either a content
      /// element when base.B() is 3 or a direct properties element.
      /// </summary>
      public dqi t() {
         if (this.properties == null && ydd != null) {
            this.properties = new dqi();
            if (ydd != null) {
               for (Jay node = ydd.A(); node != null; node = node.t()) {
                  // The xPath stem records which layout was found, "/content/properties/" or
                  // "/properties/", so each property's xPath points back into the source document.
                  if (JiC.l("content", node.k()) && base.B() == 3) {
                     CollectAtomProperties(node.B("properties"), "", "/content/properties/");
                     break;
                  } else if (JiC.l("properties", node.k())) {
                     CollectAtomProperties(node, "", "/properties/");
                     break;
                  }
               }
            }
         }

         return this.properties;
      }

      /// <summary>
      /// Recurses into child elements that have children, appending their names with '/'; each leaf
      /// becomes one Jis. The element properties/Address/City yields the name "Address/City" and an
      /// xPath ending in the stem plus "Address/City".
      /// </summary>
      private void CollectAtomProperties(Jay node, string path, string xPath) {
         if (node == null) return;
         if (!JiC.dJ(path) && !path.EndsWith("/", System.StringComparison.Ordinal)) path += "/";
         for (Jay child = node.A(); child != null; child = child.t()) {
            if (child.I() > 0) {
               CollectAtomProperties(child, path + child.k(), xPath);
            } else {
               Jis property = new Jis();
               property.D(path + child.k());
               property.M(AttributeValue(child, "type"));
               property.y(child.w());
               // Runs after y, so the flag y derived is always replaced: an empty element without
               // null="true" ends up not null, because x(false) overrides it.
               property.x(JiC.l(AttributeValue(child, "null"), "true"));
               property.l(AttributeText(child));
               property.k(this.xPathPrefix + xPath + path + child.k());
               this.properties.Add(property);
            }
         }
      }

      /// <summary>
      /// Returns "" rather than null for a missing attribute, so callers can compare the result
      /// without a null check.
      /// </summary>
      private string AttributeValue(Jay node, string name) {
         Jai attribute = this.s(node.aanh, name);
         if (attribute == null) return "";
         else return attribute.t();
      }

      /// <summary>
      /// Joins every attribute as name="value" separated by single spaces, then trims the trailing
      /// space; two attributes give type="Edm.Int32" null="true".
      /// </summary>
      private string AttributeText(Jay node) {
         string text = "";
         for (int k = 0; k < node.aanh.Count; k++) {
            Jai attribute = (Jai) node.aanh[k];
            text = text + attribute.l() + "=\"" + attribute.t() + "\" ";
         }

         return text.Trim();
      }

      /// <summary>
      /// Version 2 selects the newer namespace set; every other version value, including 0 and 1,
      /// selects the older data-services namespace. The two methods below follow the same rule.
      /// </summary>
      private string DataNamespace(int version) {
         return version == 2 ? "http://docs.oasis-open.org/odata/ns/data" : "http://schemas.microsoft.com/ado/2007/08/dataservices";
      }

      private string MetadataNamespace(int version) {
         return version == 2 ? "http://docs.oasis-open.org/odata/ns/metadata" : "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
      }

      private string SchemeNamespace(int version) {
         return version == 2 ? "http://docs.oasis-open.org/odata/ns/scheme" : "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
      }

      /// <summary>
      /// Metadata level codes returned by H(contentType) and compared against metadataLevel.
      /// </summary>
      private static int MetadataMinimal = 0;
      private static int MetadataFull = 1;
      private static int MetadataNone = 2;
      private static string TitleKey = "title";
      private static string MetadataMarker = "$metadata#";
      private static string IdAnnotation = "@odata.id";
      private static string TypeAnnotation = "@odata.type";
      private static string EtagAnnotation = "@odata.etag";
      private static string EditLinkAnnotation = "@odata.editLink";
      private static string MediaEtagAnnotation = "@odata.mediaEtag";
      private static string MediaEditLinkAnnotation = "@odata.mediaEditLink";
   }

   /// <summary>
   /// Minimal JSON text writer. needsComma records that a value or a closed container was just
   /// written, so the next value, key or opening bracket is preceded by a comma. Writing a key
   /// clears the flag, so the value that follows gets no comma.
   /// </summary>
   internal sealed class JiB : dos {
      public byte[] M() {
         return dqp.Ct(buffer.dX());
      }

      public void p() {
         if (this.needsComma) buffer.M(',');
         buffer.M('{');
         this.needsComma = false;
      }

      public void l() {
         buffer.M('}');
         this.needsComma = true;
      }

      public void H() {
         if (this.needsComma) buffer.M(',');
         buffer.M('[');
         this.needsComma = false;
      }

      public void v() {
         buffer.M(']');
         this.needsComma = true;
      }

      public void M(string name) {
         if (this.needsComma) buffer.M(',');
         this.needsComma = false;
         buffer.M('"');
         buffer.l(name);
         buffer.l("\":");
      }

      public void p(string value) {
         c(value, true);
      }

      public void c(string value, bool quoted) {
         if (this.needsComma) buffer.M(',');
         if (quoted) buffer.M('"');
         buffer.l(value);
         if (quoted) buffer.M('"');
         this.needsComma = true;
      }

      /// <summary>
      /// Writes the values as one object, nesting slash-separated names. With "A" of kind 3 and
      /// value 1, and "B/C" of kind 2 and value x, the sorted output is {"A":1,"B":{"C":"x"}}: B's
      /// key is written, and then the '{' is written before C's key.
      /// </summary>
      public byte[] l(dqi values) {
         this.p();
         if (values.Count > 0) {
            SortByName(values);
            dqi path = new dqi();
            for (int k = 0; k < values.Count; k++) {
               Jii value = (Jii) values[k];
               this.OpenPath(value.u, path);
               int kind = value.c;
               // Kind codes 0, 1, 3, 4 and 5 are written raw; any other code, including 2 from Pq
               // for strings and untyped values, is quoted.
               if (kind == 0 || kind == 1 || kind == 3 || kind == 4 || kind == 5) {
                  c(value.T, false);
               } else {
                  this.p(value.T);
               }
            }

            // Closing an entry at index i closes the container that holds segment i. Index 0 sits
            // in the root object, which the final l() closes, so the loop stops at one entry.
            while (path.Count > 1) {
               Jil last = (Jil) path[path.Count - 1];
               if (last.p()) {
                  v();
               } else if (last.l()) this.l();
               path.RemoveAt(path.Count - 1);
            }
         }

         this.l();
         return M();
      }

      private void SortByName(dqi list) {
         if (list == null || list.Count <= 1) return;
         int last = list.Count - 1;
         bool swapped = false;
         string current;
         string previous;
         int start = 0;
         for (; start < last; start++) {
            swapped = false;
            for (int k = last; k > start; k--) {
               current = ((Jii) list[k]).u;
               previous = ((Jii) list[k - 1]).u;
               if (string.Compare(current, previous, System.StringComparison.Ordinal) < 0) {
                  object item = list[k];
                  list.RemoveAt(k);
                  list.r(item, k - 1);
                  swapped = true;
               }
            }

            if (!swapped) return;
         }
      }

      /// <summary>
      /// Moves the open path from the previous name to this one, closing containers that are no
      /// longer shared and opening new ones. An empty name throws dqJ 906.
      /// </summary>
      private void OpenPath(string name, dqi path) {
         if (JiC.dJ(name)) {
            throw new dqJ(906, "Name cannot be empty.");
         }

         // A leading "/json" segment, in any letter case, is dropped through dqp.qL(name, 5), but
         // only when it is the whole name or is followed by '/'; a name like "/jsonData" keeps it.
         if (name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("/json", System.StringComparison.Ordinal) && (name.Length == 5 || name[5] == '/')) name = dqp.qL(name, 5);
         string[] parts = dqp.qK(name, "/");
         int level = 0;
         for (; level < path.Count && level < parts.Length; level++) {
            if (!JiC.l(parts[level], ((Jil) path[level]).M())) {
               break;
            }
         }

         int opened;
         bool continueArray = false;
         // Containers deeper than the first differing level are closed. The entry at that level is
         // only popped, because its container is still shared; continueArray records whether it
         // was an array element, so the next element joins the same array.
         while (path.Count > level) {
            Jil last = (Jil) path[path.Count - 1];
            if (path.Count - level > 1) {
               if (last.p()) {
                  v();
               } else if (last.l()) this.l();
            } else {
               continueArray = last.p();
            }

            path.RemoveAt(path.Count - 1);
         }

         opened = 0;
         // nested is true when the name has more than one part, so a top-level name gets kind 2
         // and writes only its key.
         for (; level < parts.Length; level++) {
            Jil segment = new Jil(parts[level], (parts.Length > 1));
            if (segment.p()) {
               // '[' is written unless this is the first segment opened here and the previous
               // sibling was also an array element; "Tags/[1]" followed by "Tags/[2]" therefore
               // shares one array.
               if (opened > 0 || !continueArray) H();
            } else {
               // The first segment opened lives in a container that is already open; deeper object
               // segments get a '{' before their key.
               if (opened > 0) this.p();
               M(segment.M());
            }

            opened++;
            path.Add(segment);
         }
      }

      private bool needsComma = false;
      private dor buffer = new dor();

      public JiB() {
      }
   }

   /// <summary>
   /// One segment of a JSON property path, classified as an array element (1), an object member (0)
   /// or a top-level key (2).
   /// </summary>
   internal sealed class Jil : dos {
      private string name = "";
      private int kind = 5;

      public Jil(string segment, bool nested) {
         name = segment;
         kind = Classify(segment, nested);
      }

      public string M() {
         return name;
      }

      public bool p() {
         return kind == 1;
      }

      public bool l() {
         return kind == 0;
      }

      /// <summary>
      /// A segment counts as an array element when it starts with '[' and contains a ']' after it,
      /// so "[2]" qualifies and "[" alone does not.
      /// </summary>
      private static int Classify(string segment, bool nested) {
         if (!dqp.KH(segment) && segment[0] == '[') {
            int close = segment.IndexOf(']');
            if (close > 0) return 1;
         }

         return nested ? 0 : 2;
      }
   }

   /// <summary>
   /// Name, text and kind code of one value passed to JiB.l; the kind decides whether the text is
   /// quoted.
   /// </summary>
   internal sealed class Jii : dos {
      public string u;
      public string T;
      public int c;
      public Jii(string name, string value, int kind) {
         this.u = name;
         this.T = value;
         c = kind;
      }
   }

   /// <summary>
   /// A navigation link kept from an Atom entry: title, href and rel. Clone is a shallow
   /// member-wise copy.
   /// </summary>
   internal sealed class Jin : dos {
      private string title;
      private string href;
      private string rel;

      public Jin() {
      }

      public Jin(string linkTitle, string linkHref, string linkRel) {
         title = linkTitle;
         href = linkHref;
         this.rel = linkRel;
      }

      public string l() {
         return href;
      }

      public string A() {
         return title;
      }

      public string Q() {
         return this.rel;
      }

      public override object Clone() {
         return this.MemberwiseClone();
      }
   }

   /// <summary>
   /// One flat entry property: slash-joined name, text value, null flag, type name, attribute text
   /// and the xPath back into its source.
   /// </summary>
   internal sealed class Jis : dos {
      private string attributes;
      private string name;
      private string value;
      private string xPath;
      private bool isNull;
      private string type;

      public Jis() {
      }

      public Jis(string propertyName, string propertyValue) {
         D(propertyName);
         this.y(propertyValue);
      }

      public Jis(string propertyName, string propertyValue, string propertyType) {
         D(propertyName);
         this.y(propertyValue);
         M(propertyType);
      }

      public string PY() {
         return attributes;
      }

      public void l(string text) {
         attributes = text;
      }

      public string PK() {
         return name;
      }

      public void D(string text) {
         name = text;
      }

      public string PP() {
         return value;
      }

      /// <summary>
      /// Every assignment of a value also resets the null flag from that value, so a later call to
      /// x is needed to force a different flag.
      /// </summary>
      public void y(string text) {
         value = text;
         isNull = JiC.dJ(text);
      }

      public string Pb() {
         return xPath;
      }

      internal void k(string text) {
         xPath = text;
      }

      public bool Pe() {
         return isNull;
      }

      /// <summary>
      /// Marking a property null also empties its value, so the text "null" read from JSON is
      /// stored as "".
      /// </summary>
      public void x(bool flag) {
         isNull = flag;
         if (flag) value = "";
      }

      public string Pd() {
         return this.type;
      }

      public void M(string text) {
         this.type = text;
      }

      /// <summary>
      /// Substring tests, so "Edm.Int64" and "Collection(Edm.Int32)" both give 3 and are written
      /// unquoted. Edm.Boolean gives 4. Other types, such as "Edm.Decimal", and an empty or null
      /// type give 2, which is quoted.
      /// </summary>
      public int Pq() {
         if (!dqp.KH(this.type)) {
            if (this.type.IndexOf("Edm.Double", System.StringComparison.Ordinal) != -1 || this.type.IndexOf("Edm.Float", System.StringComparison.Ordinal) != -1 || this.type.IndexOf("Edm.Int", System.StringComparison.Ordinal) != -1) return 3;
            if (this.type.IndexOf("Edm.Boolean", System.StringComparison.Ordinal) != -1) return 4;
         }

         return 2;
      }

      public override object Clone() {
         return this.MemberwiseClone();
      }
   }

   /// <summary>
   /// Navigation property read from either metadata layout: version 2 reads Type, Partner,
   /// Nullable, ContainsTarget, OnDelete and referential constraints, while other versions read
   /// Relationship, FromRole and ToRole. Association, set and target fields are never read by the
   /// constructor; they keep their defaults until their setters are called.
   /// </summary>
   internal sealed class Jir : Jiw {
      private string relationship = "";
      private string fromRole = "";
      private string association = "";
      private string associationSet = "";
      private int associationFlags = 0;
      private string targetSet = "";
      private int onDeleteAction = 0;
      private string toRole = "";
      private string sourceSet = "";
      private string targetEntity = "";
      private int targetMultiplicity = 0;
      private string targetPath = "";
      private string type = "";
      private string partner = "";
      private dqi constraints = new dqi();
      private int constraintIndex = 0;
      private bool nullable = true;
      private bool containsTarget = false;

      public Jir() {
      }

      public string l() {
         return this.fromRole;
      }

      public string A() {
         return association;
      }

      public void l(string value) {
         association = value;
      }

      public string Q() {
         return associationSet;
      }

      public void A(string value) {
         associationSet = value;
      }

      public int g() {
         return this.associationFlags;
      }

      public void Q(int value) {
         this.associationFlags = value;
      }

      public string x() {
         return targetSet;
      }

      public void g(string value) {
         targetSet = value;
      }

      public int v() {
         return onDeleteAction;
      }

      public void x(int value) {
         onDeleteAction = value;
      }

      /// <summary>
      /// Returns the relationship with the schema namespace stripped by Jiw.l; dh() returns it
      /// unchanged.
      /// </summary>
      public string c() {
         return base.l(relationship);
      }

      public string k() {
         return toRole;
      }

      public string M() {
         return sourceSet;
      }

      public void v(string value) {
         sourceSet = value;
      }

      public string s() {
         return targetEntity;
      }

      public void c(string value) {
         targetEntity = value;
      }

      public int I() {
         return this.targetMultiplicity;
      }

      public void k(int value) {
         this.targetMultiplicity = value;
      }

      public string U() {
         return targetPath;
      }

      public void M(string value) {
         targetPath = value;
      }

      public bool dT() {
         return containsTarget;
      }

      public bool dd() {
         return nullable;
      }

      public string @do() {
         return this.partner;
      }

      public int dl() {
         return constraints.Count;
      }

      /// <summary>
      /// Cursor over the constraint list: s(int) selects which constraint dQ and dg report.
      /// </summary>
      public int dA() {
         return constraintIndex;
      }

      public void s(int value) {
         constraintIndex = value;
      }

      /// <summary>
      /// Returns "" once the cursor reaches the count; with two constraints, a cursor of 1 reads
      /// the second Property and a cursor of 2 gives "".
      /// </summary>
      public string dQ() {
         if (constraintIndex >= constraints.Count) return "";
         Jiu constraint = (Jiu) constraints[constraintIndex];
         return constraint.s();
      }

      public string dg() {
         if (constraintIndex >= constraints.Count) return "";
         Jiu constraint = (Jiu) constraints[constraintIndex];
         return constraint.x();
      }

      public string db() {
         return type;
      }

      /// <summary>
      /// The version-2 branch skips the documentation read that Jiw performs only below version 2.
      /// </summary>
      public Jir(string schemaNamespace, Jaw reader, int version) : base(schemaNamespace, reader, version) {
         int index;
         if (version == 2) {
            type = reader.ey("Type");
            this.partner = reader.ey("Partner");
            // Nullable defaults to true and becomes false only for the exact text "false".
            // ContainsTarget is true only for the exact text "true".
            nullable = !reader.ey("Nullable").Equals("false");
            containsTarget = reader.ey("ContainsTarget").Equals("true");
            // Each probe through MT that succeeds is followed by MS(".."), so later reads start
            // from the navigation property element again. Action codes: Cascade 1, SetNull 2,
            // SetDefault 3, anything else 0.
            if (reader.MT("OnDelete")) {
               string action = reader.ey("Action");
               if (JiC.l(action, "Cascade")) {
                  onDeleteAction = 1;
               } else if (JiC.l(action, "SetNull")) {
                  onDeleteAction = 2;
               } else if (JiC.l(action, "SetDefault")) {
                  onDeleteAction = 3;
               } else {
                  onDeleteAction = 0;
               }

               reader.MS("..");
            }

            // Constraints are numbered from 1 and read until the first missing
            // ReferentialConstraint index; each one pairs Property with ReferencedProperty.
            constraints.Clear();
            for (index = 1; reader.MT("ReferentialConstraint[" + index.ToString() + "]"); index++) {
               Jiu constraint = new Jiu(reader.ey("Property"), reader.ey("ReferencedProperty"));
               constraints.Add(constraint);
               reader.MS("..");
            }
         } else {
            relationship = reader.ey("Relationship");
            this.fromRole = reader.ey("FromRole");
            toRole = reader.ey("ToRole");
         }
      }

      public string dh() {
         return relationship;
      }

      public override object Clone() {
         return this.MemberwiseClone();
      }
   }

   /// <summary>
   /// One referential constraint: the local property and the property it references.
   /// </summary>
   internal sealed class Jiu : dos {
      private string property = "";
      private string referencedProperty = "";

      public Jiu(string propertyName, string referencedName) {
         property = propertyName;
         this.referencedProperty = referencedName;
      }

      public string s() {
         return property;
      }

      public string x() {
         return this.referencedProperty;
      }

      public override object Clone() {
         return this.MemberwiseClone();
      }
   }

   /// <summary>
   /// Metadata element that keeps the EntityType attribute it names, read after the base Name.
   /// </summary>
   internal sealed class Jiy : Jiw {
      private string entityType = "";

      public Jiy() {
      }

      public Jiy(string schemaNamespace, Jaw reader, int version) : base(schemaNamespace, reader, version) {
         entityType = reader.ey("EntityType");
      }

      public string s() {
         return entityType;
      }

      public override object Clone() {
         return this.MemberwiseClone();
      }
   }

   /// <summary>
   /// Property definition keeping all of its attributes as text, plus its Type and Nullable values.
   /// </summary>
   internal sealed class Jia : Jiw {
      private string attributes = "";
      private bool nullable = true;
      private string type = "";

      public Jia() {
      }

      public string c() {
         return this.attributes;
      }

      public bool k() {
         return nullable;
      }

      public string n() {
         return this.type;
      }

      /// <summary>
      /// True for any type not starting with "Edm.", including an empty type when no Type attribute
      /// was read.
      /// </summary>
      public bool w() {
         return !this.type.StartsWith("Edm.", System.StringComparison.Ordinal);
      }

      /// <summary>
      /// Attributes are visited in reader order for indices below reader.CD() and joined with
      /// single spaces, giving text such as Name="Id" Type="Edm.Int32" Nullable="false". Nullable
      /// becomes false for any value other than "true" and stays true when the attribute is absent.
      /// </summary>
      public Jia(string schemaNamespace, Jaw reader, int version) : base(schemaNamespace, reader, version) {
         for (int count = reader.CD(), i = 0; i < count; i++) {
            string name = reader.ex(i);
            string value = reader.el(i);
            this.attributes = this.attributes + name + "=\"" + value + "\"";
            if (i < count - 1) this.attributes += " ";
            if (JiC.l(name, "Type")) {
               this.type = value;
            } else if (JiC.l(name, "Nullable")) {
               nullable = JiC.l(value, "true");
            }
         }
      }

      public override object Clone() {
         return this.MemberwiseClone();
      }
   }

   /// <summary>
   /// Common base for metadata elements, holding the schema namespace, name, summary and long
   /// description.
   /// </summary>
   internal abstract class Jiw : dos {
      private string schemaNamespace = "";
      private string name = "";
      private string longDescription = "";
      private string summary = "";

      /// <summary>
      /// Metadata version passed to the constructor; 1 for objects built with the parameterless
      /// constructor.
      /// </summary>
      protected internal int u = 1;

      public Jiw() {
      }

      public Jiw(string ns, Jaw reader, int version) {
         schemaNamespace = ns;
         name = reader.ey("Name");
         // Documentation is read only below version 2; version-2 elements keep an empty summary
         // and long description unless set later.
         if (version < 2) {
            string path = reader.et();
            if (reader.Mo(path + "/Documentation/Summary")) {
               summary = reader.eA();
            }

            if (reader.Mo(path + "/Documentation/LongDescription")) {
               this.longDescription = reader.eA();
            }

            reader.MS(path);
         }

         this.u = version;
      }

      public string c() {
         return schemaNamespace;
      }

      public string k() {
         return name;
      }

      public string n() {
         return this.longDescription;
      }

      public void M(string value) {
         this.longDescription = value;
      }

      public string w() {
         return summary;
      }

      public void p(string value) {
         summary = value;
      }

      /// <summary>
      /// Strips the namespace only when it is followed by '.'. With namespace "NS", "NS.Order"
      /// becomes "Order", "NSX.Order" stays as it is because the character after "NS" is 'X', and
      /// "NS" alone stays because it is not longer than the namespace.
      /// </summary>
      protected internal string l(string qualifiedName) {
         if (!JiC.dJ(qualifiedName) && !JiC.dJ(schemaNamespace)
            && qualifiedName.Length > schemaNamespace.Length && qualifiedName[schemaNamespace.Length] == '.'
            && qualifiedName.StartsWith(schemaNamespace, System.StringComparison.Ordinal)) {
            qualifiedName = dqp.qL(qualifiedName, schemaNamespace.Length + 1);
         }

         return qualifiedName;
      }
   }
}
