/*
 * Builds RSS-style XML from tables of named fields and checks that the fields each version
 * requires are present. Each ips61s holds one element's text in vw, its attribute pairs in e and
 * f, and two bitmasks: the versions that support it and the versions that require it. Classes
 * derived from ips61cp keep an ordered field table in vz plus extra fields in wa. Their a(version,
 * includeExtras) walks that table, writes indented element lines, and throws ips61cw with code 234
 * when a required field is empty. ips61c0 tracks element depth and passes pairs read at the
 * outermost element to its owner.
 */
namespace nsoftware.core
{
#pragma warning disable 1591

	// helper classes to hold rss sections
	internal class ips61s
	{
		/// <summary>
		/// vt is the bitmask of versions that may emit this field and vu is the bitmask of versions
		/// that require it; a mask of 0 means no version requires the field.
		/// </summary>
		public int vt=0, vu=0;
		public j2cs.ips61n vv = j2cs.ips61n.a("");
		public j2cs.ips61n vw = j2cs.ips61n.a("");
		public j2cs.ips61l e = new j2cs.ips61l(), f = new j2cs.ips61l();

		public ips61s(j2cs.ips61n name, int versions, int requiredVersions) 
		{
			vv=name;
			vt=versions;
			vu=requiredVersions;
		}

		/// <summary>
		/// Keeps e (names) and f (values) index-aligned, because b() pairs them by the same index.
		/// A name already present has its value replaced in place instead of being added a second
		/// time.
		/// </summary>
		public void a(j2cs.ips61n attrName, j2cs.ips61n attrValue) {
			int index = e.d(attrName);
			if (index < 0) {
				e.a(attrName);
				f.a(attrValue);
			} else {
				f.a(attrValue, index);
			}
		}

		/// <summary>
		/// An unknown name yields an empty string rather than null, so callers can concatenate the
		/// result directly.
		/// </summary>
		public j2cs.ips61n b(j2cs.ips61n attrName) {
			int index = e.d(attrName);
			j2cs.ips61n value;
			if (index < 0) {
				value = j2cs.ips61n.a("");
			} else {
				value = (j2cs.ips61n)f.b(index);
			}
			return value;
		}

		/// <summary>
		/// Version 0 matches every field. Otherwise all bits of version must be in vt: with vt=0x6,
		/// version 0x2 gives (6&amp;2)==2, so true, while version 0x1 gives 0, so false.
		/// </summary>
		public bool a(int version) {
			bool supported;
			if (version == 0) {
				supported = true;
			} else {
				supported = (vt & version) == version;
			}
			return supported;
		}

		/// <summary>
		/// Unlike a(int), version 0 is never required. With vu=0x1, version 0x1 is required but
		/// version 0x4 gives (1&amp;4)=0, so it is not.
		/// </summary>
		public bool b(int version) {
			bool required;
			if (vu == 0 || version == 0) {
				required = false;
			} else {
				required = (vu & version) == version;
			}
			return required;
		}

		/// <summary>
		/// Attributes alone count as content, so an element with no text but with attributes is
		/// still written.
		/// </summary>
		public bool d() {
			bool hasContent = vw.d() > 0 || e.c() > 0;
			return hasContent;
		}

		/// <summary>
		/// Writes the element as "&lt;name attrs&gt;text&lt;/name&gt;", or "&lt;name attrs/&gt;"
		/// when the text is empty. For example, vv "link" with text "a&amp;b" gives
		/// "&lt;link&gt;a&amp;amp;b&lt;/link&gt;".
		/// </summary>
		public j2cs.ips61n c() {
			j2cs.ips61s builder = new j2cs.ips61s(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("<"), vv)));
			builder.a(j2cs.ips61n.a(b()));
			builder.a(j2cs.ips61n.a(vw.d() > 0 ? j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(">"), EscapeXml(vw)), j2cs.ips61n.a("</")), vv), j2cs.ips61n.a(">")) : j2cs.ips61n.a("/>")));
			j2cs.ips61n result = builder.b();
			return result;
		}

		/// <summary>
		/// Each pair becomes a leading space plus name="value"; only the value is escaped. With no
		/// attributes the result is an empty string.
		/// </summary>
		public j2cs.ips61n b() {
			j2cs.ips61s builder = new j2cs.ips61s("");
			int i;
			j2cs.ips61n result;
			for (i = 0; i < e.c(); i++) {
				builder.a(" " + e.b(i) + "=\"" + EscapeXml((j2cs.ips61n)f.b(i)) + "\"");
			}
			result = builder.b();
			return result;
		}

		/// <summary>
		/// Builds text that is safe inside both element content and quoted attribute values.
		/// </summary>
		private static j2cs.ips61n EscapeXml(j2cs.ips61n text) {
			j2cs.ips61s builder = new j2cs.ips61s(text.d());
			int i;
			char ch;
			j2cs.ips61n result;
			for (i = 0; i < text.d(); i++) {
				ch = text.b(i);
				// Characters above 127 become numeric references, so 'é' (233) is written as
				// "&#233;".
				if (ch > 127) {						// 127 is highest ASCII character
					// A valid surrogate pair is merged into one code point and consumes both
					// chars, so U+1F600 becomes "&#128512;" instead of two separate references. A
					// lone surrogate is written by its own value.
					builder.a("&#" + (char.IsHighSurrogate(ch) && i + 1 < text.d() && char.IsLowSurrogate(text.b(i + 1)) ? char.ConvertToUtf32(ch, text.b(++i)) : (int)ch) + ";");		// &#number; will represent the character
				} else if (ch < 32) {				// special characters in range 0-31 not valid in XML
					// Any other control character is dropped silently rather than escaped.
					if (ch == '\t' || ch == '\n' || ch == '\r') {
						builder.a(ch);						// these 3 are allowed
					}
				} else switch (ch) {
					case '<': builder.a("&lt;"); break;
					case '>': builder.a("&gt;"); break;
					case '\'': builder.a("&apos;"); break;
					case '\"': builder.a("&quot;"); break;
					case '&': builder.a("&amp;"); break;
					default: builder.a(ch); break;
				};
			}
			result = builder.b();
			return result;
		}

		public override int GetHashCode() {
			int hash = base.GetHashCode();
			return hash;
		}
	}

	internal class ips61c0 : ips61cm
	{
		private ips61db owner;
		/// <summary>
		/// depth counts open elements, so zero means the parser is at the outermost element.
		/// </summary>
		private int depth=0;

		public ips61c0(ips61db owner, object context) : base(null, context) 
		{
			this.owner=owner;
		}

		/// <summary>
		/// After base processing, any exception stored in jb is rethrown so that the character feed
		/// stops at once.
		/// </summary>
		protected internal override void a(char ch) {
			base.a(ch);
			if (jb != null) {
				throw jb;
			}
		}

		/// <summary>
		/// Resets depth before the base reset so that a reused parser starts again at the outermost
		/// level.
		/// </summary>
		public override void a() {
			depth = 0;
			base.a();
		}
	
		public override void a(j2cs.ips61n nsUri, j2cs.ips61n localName, j2cs.ips61n qualifiedName, bool isEmpty) {
			// Only the outermost element's pairs, indexed from 1 to n(), are handed to owner.a. An
			// ips61a7 raised there is swallowed so that parsing continues.
			try {
				if (depth == 0) {
					for (int i=1; i <= n(); i++) {
						owner.a(b(i), e(i));
					}
				}
			}
			catch (ips61a7)
			{
			}
			// depth is raised even when the try block fails, so that it stays balanced with the
			// decrement in b.
			depth++;
		}

		public override void b(j2cs.ips61n nsUri, j2cs.ips61n localName, j2cs.ips61n qualifiedName, bool isEmpty) {
			depth--;
		}
	}
	
	internal class ips61cp
	{
		public ips61s[] vz = new ips61s[0];
		public j2cs.ips61l wa = new j2cs.ips61l();

		/// <summary>
		/// Clears every field's text and calls c(0) on the extras and on each field's pair lists,
		/// so that the same object can be filled and written again.
		/// </summary>
		public void a() {
			wa.c(0);
			for (int i=0; i < vz.Length; i++) {
				vz[i].e.c(0);
				vz[i].f.c(0);
				vz[i].vw = j2cs.ips61n.a("");
			}
		}

		public bool b() {
			for (int i=0; i < vz.Length; i++) {
				if (vz[i].d()) {
					return true;
				}
			}
			// Reached only when no fixed field has content; the extras then decide the result.
			return wa.c() > 0;
		}

		/// <summary>
		/// Fixed fields are searched before extras, so a fixed field shadows an extra field with
		/// the same name. Returns null when neither matches.
		/// </summary>
		public ips61s a(j2cs.ips61n name) {
			for (int i=0; i < vz.Length; i++) {
				if (vz[i].vv.e(j2cs.ips61n.a(name))) {
					return vz[i];
				}
			}
			for (int i=0; i < wa.c(); i++) {
				ips61s extra = (ips61s)wa.b(i);
				if (extra.vv.e(j2cs.ips61n.a(name))) {
					return extra;
				}
			}
			return null;
		}

		/// <summary>
		/// A field is written only when it has content and the version supports it. An empty field
		/// whose vu mask covers the version throws instead. In this base version, extras are
		/// appended with no indent or line break.
		/// </summary>
		public virtual j2cs.ips61n a(int version, bool includeExtras) {
			j2cs.ips61s builder = new j2cs.ips61s();
			int i;
			for (i=0; i < vz.Length; i++) {
				if (vz[i].d() && vz[i].a(version)) {
					builder.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("      "), vz[i].c()), j2cs.ips61n.a("\r\n"))));
				} else if (vz[i].b(version)) {
					throw new ips61cw(234, j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("Required field ("), vz[i].vv), j2cs.ips61n.a(").")));
				}
			}
			int j;
			if (includeExtras) {
				for (j = 0; j < wa.c(); j++) {
					builder.a(j2cs.ips61n.a(((ips61s)wa.b(j)).c()));
				}
			}
			j2cs.ips61n result = builder.b();
			return result;
		}
	}

	internal class ips61a4 : ips61cp
	{
		internal ips61a4() 
		{
			// Entry 0 is the enclosing element, with both masks 0; the a override skips it by
			// starting at index 1.
			ips61s[] fields = new ips61s[] { new ips61s(j2cs.ips61n.a("channel"), 0x0, 0x0), new ips61s(j2cs.ips61n.a("title"), 0x7, 0x7), new ips61s(j2cs.ips61n.a("link"), 0x7, 0x7), new ips61s(j2cs.ips61n.a("description"), 0x7, 0x7), new ips61s(j2cs.ips61n.a("language"), 0x7, 0x1), new ips61s(j2cs.ips61n.a("copyright"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("managingEditor"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("webMaster"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("pubDate"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("lastBuildDate"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("docs"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("ttl"), 0x4, 0x0), new ips61s(j2cs.ips61n.a("generator"), 0x4, 0x0), new ips61s(j2cs.ips61n.a("rating"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("skipHours"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("skipDays"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("category"), 0x4, 0x0), new ips61s(j2cs.ips61n.a("cloud"), 0x6, 0x0) };
			vz = fields;
		}

		/// <summary>
		/// Same checks as the base class but with a four-space indent. Error text names the field
		/// as "channel/name", for example "Required field (channel/title).".
		/// </summary>
		public override j2cs.ips61n a(int version, bool includeExtras) {
			j2cs.ips61s builder = new j2cs.ips61s();
			int i;
			j2cs.ips61n path;
			for (i=1; i < vz.Length; i++) {
				if (vz[i].d() && vz[i].a(version)) {
					builder.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("    "), vz[i].c()), j2cs.ips61n.a("\r\n"))));
				} else if (vz[i].b(version)) {
					path = j2cs.ips61n.a(j2cs.ips61n.a("channel/"), vz[i].vv);
					throw new ips61cw(234, j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("Required field ("), path), j2cs.ips61n.a(").")));
				}
			}
			int j;
			if (includeExtras) {
				for (j = 0; j < wa.c(); j++) {
					builder.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("    "), ((ips61s)wa.b(j)).c()), j2cs.ips61n.a("\r\n"))));
				}
			}
			j2cs.ips61n result = builder.b();
			return result;
		}

	}


	internal class ips61eh : ips61cp
	{
		internal ips61eh() 
		{
			// Entry 0 names the wrapper element; its attributes go into the opening tag and its
			// text is never written.
			ips61s[] fields = new ips61s[] { new ips61s(j2cs.ips61n.a("image"), 0x0, 0x0), new ips61s(j2cs.ips61n.a("url"), 0x7, 0x7), new ips61s(j2cs.ips61n.a("title"), 0x7, 0x7), new ips61s(j2cs.ips61n.a("link"), 0x7, 0x7), new ips61s(j2cs.ips61n.a("width"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("height"), 0x7, 0x0) };
			vz = fields;
		}

		public override j2cs.ips61n a(int version, bool includeExtras) {
			j2cs.ips61s builder;
			int i;
			j2cs.ips61n path;
			int j;
			j2cs.ips61n result;
			// With nothing set, versions 1 and 2 fail outright and any other version writes
			// nothing. Once any field has content, the per-field required checks apply.
			if (!b()) {
				if (version == 1 || version == 2) {
					throw new ips61cw(234, j2cs.ips61n.a("Required field (Image)."));
				}
				result = j2cs.ips61n.a("");
			} else {
				// The wrapper tag is written with four spaces of indent and its children with six.
				builder = new j2cs.ips61s(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("    <image"), vz[0].b()), j2cs.ips61n.a(">\r\n"))));
				for (i = 1; i < vz.Length; i++) {
					if (vz[i].d() && vz[i].a(version)) {
						builder.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("      "), vz[i].c()), j2cs.ips61n.a("\r\n"))));
					} else if (vz[i].b(version)) {
						path = j2cs.ips61n.a(j2cs.ips61n.a("image/"), vz[i].vv);
						throw new ips61cw(234, j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("Required field ("), path), j2cs.ips61n.a(").")));
					}
				}
				if (includeExtras) {
					for (j = 0; j < wa.c(); j++) {
						builder.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("      "), ((ips61s)wa.b(j)).c()), j2cs.ips61n.a("\r\n"))));
					}
				}
				builder.a("    </image>\r\n");
				result = builder.b();
			}
			return result;
		}

	}

	internal class ips61bj : ips61cp
	{
		internal ips61bj() 
		{
			ips61s[] fields = new ips61s[] { new ips61s(j2cs.ips61n.a("textInput"), 0x0, 0x0), new ips61s(j2cs.ips61n.a("title"), 0x7, 0x7), new ips61s(j2cs.ips61n.a("description"), 0x7, 0x7), new ips61s(j2cs.ips61n.a("name"), 0x7, 0x7), new ips61s(j2cs.ips61n.a("link"), 0x7, 0x7) };
			vz = fields;
		}

		public override j2cs.ips61n a(int version, bool includeExtras) {
			j2cs.ips61s builder;
			int i;
			j2cs.ips61n path;
			int j;
			j2cs.ips61n result;
			// An empty textInput writes nothing for every version. Only a partly filled one is
			// checked for its required children.
			if (!b()) {
				result = j2cs.ips61n.a("");
			} else {
				builder = new j2cs.ips61s(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("    <textInput"), vz[0].b()), j2cs.ips61n.a(">\r\n"))));
				for (i = 1; i < vz.Length; i++) {
					if (vz[i].d() && vz[i].a(version)) {
						builder.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("      "), vz[i].c()), j2cs.ips61n.a("\r\n"))));
					} else if (vz[i].b(version)) {
						// Error paths use the "textinput/" prefix, for example "Required field
						// (textinput/name).".
						path = j2cs.ips61n.a(j2cs.ips61n.a("textinput/"), vz[i].vv);
						throw new ips61cw(234, j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("Required field ("), path), j2cs.ips61n.a(").")));
					}
				}
				if (includeExtras) {
					for (j = 0; j < wa.c(); j++) {
						builder.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("      "), ((ips61s)wa.b(j)).c()), j2cs.ips61n.a("\r\n"))));
					}
				}
				builder.a("    </textInput>\r\n");
				result = builder.b();
			}
			return result;
		}
	}


	internal class ips61ec : ips61cp
	{
		internal ips61ec() 
		{
			ips61s[] fields = new ips61s[] { new ips61s(j2cs.ips61n.a("item"), 0x0, 0x0), new ips61s(j2cs.ips61n.a("title"), 0x7, 0x1), new ips61s(j2cs.ips61n.a("description"), 0x7, 0x1), new ips61s(j2cs.ips61n.a("link"), 0x7, 0x0), new ips61s(j2cs.ips61n.a("author"), 0x4, 0x0), new ips61s(j2cs.ips61n.a("comments"), 0x4, 0x0), new ips61s(j2cs.ips61n.a("pubDate"), 0x4, 0x0), new ips61s(j2cs.ips61n.a("source"), 0x6, 0x0), new ips61s(j2cs.ips61n.a("category"), 0x6, 0x0), new ips61s(j2cs.ips61n.a("guid"), 0x4, 0x0), new ips61s(j2cs.ips61n.a("enclosure"), 0x6, 0x0) };
			vz = fields;
		}

		public override j2cs.ips61n a(int version, bool includeExtras) {
			j2cs.ips61n message;
			// For versions above 1, at least one of title (vz[1]) or description (vz[2]) must be
			// set. For version 1 the per-field loop covers it instead, because both have vu=0x1: a
			// missing title there throws "Required field (item/title).".
			if (version > 1 && !vz[1].d() && !vz[2].d()) {
				message = j2cs.ips61n.a("item/title or item/description must be defined.");
				throw new ips61cw(234, j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("Required field ("), message), j2cs.ips61n.a(").")));
			}
			// Unlike image and textInput, an item is always written with its wrapper, even when
			// every field is empty.
			j2cs.ips61s builder = new j2cs.ips61s(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("    <item"), vz[0].b()), j2cs.ips61n.a(">\r\n"))));
			int i;
			j2cs.ips61n path;
			for (i=1; i < vz.Length; i++) {
				if (vz[i].d() && vz[i].a(version)) {
					builder.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("      "), vz[i].c()), j2cs.ips61n.a("\r\n"))));
				} else if (vz[i].b(version)) {
					path = j2cs.ips61n.a(j2cs.ips61n.a("item/"), vz[i].vv);
					throw new ips61cw(234, j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("Required field ("), path), j2cs.ips61n.a(").")));
				}
			}
			int j;
			if (includeExtras) {
				for (j = 0; j < wa.c(); j++) {
					builder.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a(j2cs.ips61n.a("      "), ((ips61s)wa.b(j)).c()), j2cs.ips61n.a("\r\n"))));
				}
			}
			builder.a("    </item>\r\n");
			j2cs.ips61n result = builder.b();
			return result;
		}
	}
	#pragma warning restore 1591
}
