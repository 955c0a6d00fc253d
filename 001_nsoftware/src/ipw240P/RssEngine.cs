/*
 * Holds one RSS document both as raw bytes and as a parsed model made of one RssChannel and a list
 * of RssItem objects. Input arrives through ParseText, ReadFile or GetFeed, which store bytes in
 * data and call Parse; Parse resets state through YL, picks the encoding named in the XML
 * declaration, and walks the parser's node tree into the channel and items through ParseNodes.
 * Output goes through GetText, WriteFile and Pd. These run Build to regenerate the bytes only when
 * the engine's modified flag or some item's u flag is set; otherwise the stored bytes come back
 * unchanged. Path names such as "item[2]/enclosure@url" are resolved by SplitPath and FindElement,
 * and transport and OPML callbacks are forwarded to the owner when it is a Jkl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Net.Cache;
using System.Net.Sockets;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace ipw240p {
	internal sealed class RssEngine : JMx, JkG, JfB {
		/// <summary>
		/// Indexed by the version field: Parse maps the feed's version attribute to its position
		/// here, Build writes the name at that position back out, and Build omits the attribute
		/// entirely when version is 0.
		/// </summary>
		private static string[] versionNames;
		private static Hashtable channelElements;
		private static Hashtable itemElements;

		/// <summary>
		/// Fills both tables once per process; keys use the same "parent/child" path syntax as the
		/// property names, each mapped to a Jre built from two numbers.
		/// </summary>
		static RssEngine() {
			versionNames = new string[] { "", "0.91", "0.92", "2.0" };
			channelElements = new Hashtable();
			itemElements = new Hashtable();
			dqd.c((IDictionary)channelElements, (object)"title", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"link", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"description", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"language", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"copyright", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"managingEditor", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"webMaster", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"pubDate", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"lastBuildDate", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"docs", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"ttl", (object)new Jre(4, 0));
			dqd.c((IDictionary)channelElements, (object)"generator", (object)new Jre(4, 0));
			dqd.c((IDictionary)channelElements, (object)"rating", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"skipHours", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"skipDays", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"category", (object)new Jre(4, 0));
			dqd.c((IDictionary)channelElements, (object)"cloud", (object)new Jre(2, 0));
			dqd.c((IDictionary)channelElements, (object)"image/description", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"image/url", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"image/title", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"image/link", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"image/width", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"image/height", (object)new Jre(1, 0));
			dqd.c((IDictionary)channelElements, (object)"textInput/title", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"textInput/description", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"textInput/name", (object)new Jre(1, 1));
			dqd.c((IDictionary)channelElements, (object)"textInput/link", (object)new Jre(1, 1));
			dqd.c((IDictionary)itemElements, (object)"title", (object)new Jre(1, 1));
			dqd.c((IDictionary)itemElements, (object)"description", (object)new Jre(1, 1));
			dqd.c((IDictionary)itemElements, (object)"link", (object)new Jre(1, 0));
			dqd.c((IDictionary)itemElements, (object)"author", (object)new Jre(4, 0));
			dqd.c((IDictionary)itemElements, (object)"comments", (object)new Jre(4, 0));
			dqd.c((IDictionary)itemElements, (object)"pubDate", (object)new Jre(4, 0));
			dqd.c((IDictionary)itemElements, (object)"source", (object)new Jre(2, 0));
			dqd.c((IDictionary)itemElements, (object)"category", (object)new Jre(2, 0));
			dqd.c((IDictionary)itemElements, (object)"guid", (object)new Jre(4, 0));
			dqd.c((IDictionary)itemElements, (object)"enclosure", (object)new Jre(2, 0));
		}

		/// <summary>
		/// Root for every "channel" path that FindElement resolves; image and textInput values live
		/// on it under slash keys.
		/// </summary>
		private RssChannel channel = new RssChannel();
		/// <summary>
		/// Parse replaces this list with the parser's list, and AddNamespace appends to it; Build
		/// writes each entry as an xmlns attribute on the rss element.
		/// </summary>
		private dqi namespaces = new dqi();
		/// <summary>
		/// Kept in document order; property paths address entries 1-based, so "item[1]" resolves to
		/// index 0.
		/// </summary>
		private dqi items = new dqi();
		/// <summary>
		/// -1 means no cap; ParseNodes stops adding items once the count reaches this value, but it
		/// still builds and walks the extra items.
		/// </summary>
		private int maxItems = -1;
		private int version = 0;
		private string xmlProlog = "";
		private byte[] data = dof.l;
		/// <summary>
		/// Set by setters that change document-level output and cleared by Build, Parse and YL;
		/// together with each item's u flag it decides whether GetText rebuilds.
		/// </summary>
		private bool modified = false;
		private Jaw xmlParser = null;
		private Jik opmlParser = null;
		private bool checkContentType = true;
		private Jkl owner = null;

		/// <summary>
		/// Only 0 or 1 passes SetValueFormat; Build hands this value to every item it regenerates.
		/// </summary>
		public int valueFormat = 0;

		/// <summary>
		/// The parsers must exist before YL runs, because YL resets both of them; a dqJ thrown by
		/// YL is swallowed so construction still completes.
		/// </summary>
		public RssEngine(object ownerObject, object context) : base(ownerObject, context) {
			if (ownerObject is Jkl) {
				owner = (Jkl)ownerObject;
			}

			this.ox(0L);
			xmlParser = new Jaw(this, context);
			abgn.p("UTF-8");
			opmlParser = new Jik(this, context);

			try {
				YL();
			} catch (dqJ) {
			}
		}

		/// <summary>
		/// Releases both parsers before the base cleanup; each is skipped if it is null.
		/// </summary>
		public override void KC(bool disposing) {
			if (xmlParser != null)
				xmlParser.Dispose();

			if (opmlParser != null)
				opmlParser.Dispose();

			base.KC(disposing);
		}

		/// <summary>
		/// Replaces the whole model: Parse calls YL first, so earlier channel data, items and
		/// namespaces are discarded.
		/// </summary>
		public void ParseText(string text) {
			this.data = dqp.Cw(text);
			this.Parse();
		}

		/// <summary>
		/// Regenerates lazily. If Build throws dqJ, the exception's D() text is stored as the
		/// document, so the caller receives that message text instead of an exception.
		/// </summary>
		public string GetText() {
			if (this.NeedsRebuild()) {
				try {
					Build();
				} catch (dqJ ex) {
					this.data = dqp.Cw(ex.D());
				}
			}

			return abgn.A(this.data);
		}

		/// <summary>
		/// Only the engine flag and the item flags are checked; SetProperty also sets the engine
		/// flag, so channel edits made through it still trigger a rebuild.
		/// </summary>
		private bool NeedsRebuild() {
			if (modified) {
				return true;
			} else {
				for (int i = 0; i < items.Count; i++) {
					if (GetItem(i).u) return true;
				}

				return false;
			}
		}

		/// <summary>
		/// The accepted range 0..3 matches the four entries of versionNames; anything else throws
		/// 230.
		/// </summary>
		public void SetVersion(int value) {
			if (value < 0 || value > 3) {
				throw new dqJ(230, "Invalid RSS version.");
			}

			version = value;
			modified = true;
		}

		public int GetVersion() {
			return version;
		}

		/// <summary>
		/// Never returns null for a valid index, because EnsureNamespace fills an empty slot first.
		/// </summary>
		public Jaa GetNamespace(int index) {
			this.EnsureNamespace(index);
			return (Jaa)namespaces[index];
		}

		/// <summary>
		/// The index must lie in 0..Count-1 (with Count 2, index 2 throws 232); a null slot at a
		/// valid index is replaced in place by an empty Jaa.
		/// </summary>
		internal void EnsureNamespace(int index) {
			if (index < 0 || !(index < namespaces.Count)) {
				throw new dqJ(232, "Invalid array index.");
			}

			if (namespaces[index] == null) {
				namespaces.y(new Jaa(), index);
			}
		}

		public dqi GetNamespaces() {
			return namespaces;
		}

		public RssChannel GetChannel() {
			return channel;
		}

		public void SetChannel(RssChannel value) {
			channel = value;
		}

		public dqi GetItems() {
			return items;
		}

		public int GetItemCount() {
			return items.Count;
		}

		private void CheckItemIndex(int index) {
			if (index < 0 || !(index < items.Count)) {
				throw new dqJ(232, "Invalid array index.");
			}
		}

		private RssItem GetItem(int index) {
			CheckItemIndex(index);
			return (RssItem)items[index];
		}

		/// <summary>
		/// Any value other than 0 or 1 throws 202 and leaves the current format unchanged.
		/// </summary>
		public void SetValueFormat(int value) {
			if (value == 0 || value == 1) {
				valueFormat = value;
			} else {
				throw new dqJ(202, "Invalid value for ValueFormat.");
			}
		}

		public int GetValueFormat() {
			return valueFormat;
		}

		/// <summary>
		/// Dispatches named settings. When setting.l() is true a branch returns the current value
		/// as text; otherwise it applies the setting and falls through to return "". Unknown names
		/// go to base.KX.
		/// </summary>
		protected internal override string KX(doT setting) {
			if (setting.GN("ValueFormat")) {
				if (setting.l()) {
					return GetValueFormat() + "";
				}

				SetValueFormat(setting.w());
			} else if (setting.GN("GetPropertyCount")) {
				return GetPropertyCount(setting.r());
			} else if (setting.GN("MaxItems")) {
				if (setting.l()) {
					return maxItems + "";
				}

				// Unlike XMLProlog, this does not set modified; it only affects the next Parse.
				maxItems = setting.w();
			} else if (setting.GN("XMLProlog")) {
				if (setting.l()) {
					return xmlProlog;
				}

				xmlProlog = setting.v();
				modified = true;
			} else if (setting.GN("ItemAdditionalData") && !setting.l()) {
				int index = setting.M();
				if (index >= 0 && index < items.Count) {
					((RssItem)items[index]).SetAdditionalData(setting.v());
				}
			} else if (setting.GN("CheckContentType")) {
				if (setting.l()) {
					return checkContentType + "";
				}

				checkContentType = setting.c();
			} else {
				return base.KX(setting);
			}

			return "";
		}

		/// <summary>
		/// Example: "item[1]/category" splits to {"item[1]", "category", ""}, so items[0] is asked
		/// about "category".
		/// </summary>
		private string GetPropertyCount(string path) {
			string[] parts = SplitPath(path);
			JrV element = FindElement(parts[0]);
			return element.l(parts[1]);
		}

		/// <summary>
		/// Splits a path into element, child path and attribute. "item[2]/enclosure@url" gives
		/// {"item[2]", "enclosure", "url"}, and "title" gives {"channel", "title", ""}. Only the
		/// first slash splits, so "channel/image/url" keeps "image/url" as the child path.
		/// </summary>
		private string[] SplitPath(string path) {
			string[] parts = new string[3];
			int pos = path.IndexOf("/", StringComparison.Ordinal);
			if (pos <= 0) {
				parts[0] = "channel";
				pos = 0;
			} else if (pos > 0) {
				parts[0] = dqp.s(path, 0, pos);
				path = dqp.qL(path, pos + 1);
			}

			pos = path.IndexOf("@", StringComparison.Ordinal);
			if (pos < 0) {
				parts[1] = path;
				parts[2] = "";
			} else {
				parts[1] = dqp.s(path, 0, pos);
				parts[2] = dqp.qL(path, pos + 1);
			}

			return parts;
		}

		/// <summary>
		/// Names starting with image or textinput, in any case, get a "channel/" prefix:
		/// "image/url" becomes "channel/image/url" and then {"channel", "image/url", ""}, matching
		/// the channel's slash keys. A missing child or a null attribute throws 233.
		/// </summary>
		public string GetProperty(string name) {
			if (name.ToLower(CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal)) {
				name = "channel/" + name;
			}

			string[] parts = SplitPath(name);
			JrV parent = FindElement(parts[0]);
			JrV element = parent.c(parts[1]);
			if (element == null) {
				throw new dqJ(233, "Invalid property name (" + name + ").");
			}

			if (parts[2].Length > 0) {
				string attribute = element.g(parts[2]);
				if (attribute == null) {
					throw new dqJ(233, "Invalid attribute name (" + name + ").");
				}

				return attribute;
			} else {
				return element.k();
			}
		}

		/// <summary>
		/// Resolves the name exactly as GetProperty does. It then flags both the engine and the
		/// parent element; the parent's u flag is what makes Build regenerate an item instead of
		/// reusing its cached XML.
		/// </summary>
		public void SetProperty(string name, string value) {
			if (name.ToLower(CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal)) {
				name = "channel/" + name;
			}

			string[] parts = SplitPath(name);
			JrV parent = FindElement(parts[0]);
			JrV element = parent.c(parts[1]);
			if (element == null) {
				throw new dqJ(233, "Invalid property name (" + name + ").");
			}

			if (parts[2].Length > 0) {
				element.H(parts[2], value);
			} else {
				element.Q(value);
			}

			modified = true;
			parent.u = true;
		}

		/// <summary>
		/// Only replaces data and does not parse, so the model keeps its previous contents; GetFeed
		/// adds the parse step.
		/// </summary>
		public void Get(string url) {
			PP(url);
			this.data = dqp.D(bz());
		}

		/// <summary>
		/// Serializes the current document first, rebuilding through GetText if needed, and passes
		/// the bytes to Ap before base.Pd. Afterwards data holds the bz() result, and the model is
		/// not re-parsed.
		/// </summary>
		public override void Pd(string url) {
			Ap(abgn.t(this.GetText()));
			base.Pd(url);
			this.data = dqp.D(bz());
		}

		public void GetFeed(string url) {
			Get(url);

			// When CheckContentType is off, this test is skipped and the data goes to Parse
			// regardless of its media type.
			if (checkContentType && dqp.qi(bJ(), "application/atom+xml")) {
				throw new dqJ(230, "Cannot parse Atom data.");
			}

			this.Parse();
		}

		/// <summary>
		/// Inserts at position 0, so each added item becomes the first item in the feed.
		/// </summary>
		public void AddItem(string title, string description, string link) {
			InsertItem(0, title, description, link);
		}

		public void InsertItem(int index, string title, string description, string link) {
			// On a non-empty list the index must be below ItemCount (with 3 items, 0..2 is
			// allowed); on an empty list only a negative index is rejected.
			if (index < 0 || (GetItemCount() > 0 && !(index < GetItemCount()))) {
				throw new dqJ(202, "Index must be between 0 and ItemCount.");
			}

			items.r(new RssItem(title, description, link), index);
			modified = true;
		}

		/// <summary>
		/// Appended after any namespaces that came from parsing; an empty prefix is written by
		/// Build as a default xmlns declaration.
		/// </summary>
		public void AddNamespace(string prefix, string uri) {
			namespaces.Add(new Jaa(uri, prefix));
			modified = true;
		}

		/// <summary>
		/// Returns the engine to an empty version-3 document with empty bytes, no items or
		/// namespaces, an empty prolog and ValueFormat 0. Parse runs this before every parse, so
		/// nothing from an earlier document survives.
		/// </summary>
		public override void YL() {
			channel.Pi();
			items.Clear();
			this.data = dof.l;
			version = 3;
			namespaces.Clear();
			xmlParser.Ck();
			xmlParser.Mc(true);
			xmlProlog = "";
			modified = false;
			SetValueFormat(0);
			opmlParser.M();
			KJ(60);
		}

		public string GetOpmlAttribute(string name) {
			return opmlParser.D(name);
		}

		/// <summary>
		/// Outline results come back through the mC and J callbacks below, which forward them to
		/// the owner.
		/// </summary>
		public void GetOpml(string source) {
			opmlParser.l(source);
		}

		/// <summary>
		/// Reads in 16 KB chunks until LG returns zero or less. An IOException becomes error 305,
		/// and errors while closing are ignored. Parse runs only after a complete read.
		/// </summary>
		public void ReadFile(string fileName) {
			dqC buffer = new dqC();
			dCh stream = null;

			try {
				try {
					stream = new dqw(new dCq(fileName));
					byte[] chunk = new byte[16384];
					int count = 0;

					while ((count = stream.LG(chunk, 0, chunk.Length)) > 0) {
						buffer.l(chunk, 0, count);
					}
				} catch (IOException) {
					throw new dqJ(305, "Can't read file \"" + fileName + "\".");
				}
			} finally {
				if (stream != null) {
					try {
						stream.KG();
					} catch (IOException) {
					}
				}
			}

			this.data = buffer.s();
			this.Parse();
		}

		/// <summary>
		/// GetText may rebuild first, so the file receives the current model. A write IOException
		/// becomes error 304.
		/// </summary>
		public void WriteFile(string fileName) {
			dCh stream = null;

			try {
				try {
					stream = new dqk(new dCC(fileName));
					byte[] bytes = abgn.t(this.GetText());
					stream.fX(bytes, 0, bytes.Length);
				} catch (IOException) {
					throw new dqJ(304, "Can't write to file \"" + fileName + "\".");
				}
			} finally {
				if (stream != null) {
					try {
						stream.KG();
					} catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// "channel" returns the channel. Otherwise the name must start with "item" followed by
		/// "[n]" with a 1-based n: "item[3]" resolves to items[2]. A bare "item" or a missing ']'
		/// throws 232, and another character after "item" throws 233.
		/// </summary>
		private JrV FindElement(string name) {
			if (dqp.qi(name, "channel")) {
				return channel;
			} else {
				if (!name.ToLower(CultureInfo.InvariantCulture).StartsWith("item", StringComparison.Ordinal)) {
					throw new dqJ(233, "Invalid property name (" + name + ").");
				}

				int index = -1;
				if (name.Length > 4) {
					if (!(name[4] == '[')) {
						throw new dqJ(233, "Invalid property name (" + name + ").");
					}

					index = name.IndexOf("]", 4, StringComparison.Ordinal);
				}

				if (index > -1) {
					index = int.Parse(dqp.s(name, 5, index)) - 1;
				} else {
					throw new dqJ(232, "Invalid array index.");
				}

				return (JrV)items[index];
			}
		}

		/// <summary>
		/// Writes the prolog or a default UTF-8 declaration, then the rss tag with its version and
		/// xmlns attributes, the channel content, the image and textInput blocks, and the items. It
		/// then stores the result as data and clears modified.
		/// </summary>
		private void Build() {
			string versionAttribute = version != 0 ? "version=\"" + versionNames[version] + "\"" : "";
			// An empty generator is filled with a fixed string before output, so a regenerated
			// feed always has a generator element value.
			if (channel.GetGenerator().Equals("")) {
				channel.SetGenerator("IPWorks Version 7.0 RSS Component");
			}


			dCp builder = new dCp();
			if (xmlProlog != null && xmlProlog.Length > 0) {
				builder.GN(xmlProlog);

				// A CRLF is added when missing, so the rss tag always starts on its own line.
				if (!xmlProlog.EndsWith("\r\n", StringComparison.Ordinal)) {
					builder.GN("\r\n");
				}
			} else {
				builder.GN("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			}

			builder.GN("<rss " + versionAttribute);
			// Example: prefix "dc" with URI U gives ' xmlns:dc="U"'; an empty prefix gives '
			// xmlns="U"'.
			for(int i = 0; i < namespaces.Count; i++) {
				Jaa ns = this.GetNamespace(i);
				builder.GN(" xmlns");
				if(ns.A().Length > 0) {
					builder.GN(":");
					builder.GN(ns.A());
				}
				builder.GN("=\"");
				builder.GN(ns.g());
				builder.GN("\"");
			}
			builder.GN(">\r\n");
			channel.k(builder);
			channel.ef(builder);
			channel.WriteImage(builder);
			channel.WriteTextInput(builder);
			for (int i = 0; i < items.Count; i++) {
				// Items whose u flag is set are regenerated with the current ValueFormat. Others
				// reuse their cached markup from ToXml, so unchanged parsed items keep their
				// original text.
				if (GetItem(i).u) {
					((JrV)items[i]).I(GetValueFormat());
					((JrV)items[i]).U(builder);
				} else {
					builder.GN(GetItem(i).ToXml());
				}
			}

			channel.s(builder);
			builder.GN("");
			this.data = dqp.Cw(builder.v());
			modified = false;
		}

		/// <summary>
		/// Decodes with the current encoding first. If an encoding="..." attribute appears before
		/// the declaration's closing '&gt;', it switches to that encoding and decodes again. For
		/// `encoding="iso-8859-1"`, encodingStart points just past the quote, and the name runs to
		/// the next quote.
		/// </summary>
		private void Parse() {
			string text = abgn.A(this.data);
			int declarationStart = text.IndexOf("<?xml", StringComparison.Ordinal);
			int encodingStart = text.IndexOf("encoding=\"", StringComparison.Ordinal);
			encodingStart = encodingStart > 0 ? encodingStart + 10 : encodingStart;
			if (declarationStart >= 0 && encodingStart > 0 && encodingStart < text.IndexOf(">", declarationStart, StringComparison.Ordinal)) {
				string encoding = dqp.s(text, encodingStart, text.IndexOf("\"", encodingStart, StringComparison.Ordinal));
				abgn.p(encoding);
				text = abgn.A(this.data);
			}

			// A copy is needed because YL resets data to empty.
			byte[] saved = dqp.D(this.data);
			YL();
			this.data = saved;
			if (text != null && text.Length > 0) {
				// A leading three-character marker is removed so the XML parser sees the markup
				// from its first character.
				if (text.StartsWith("ȹƇƑ", StringComparison.Ordinal)) {
					text = dqp.qL(text, "ȹƇƑ".Length);
				}

				xmlParser.en(text);
				// Stays 3 when the version attribute is missing or unknown; otherwise the matching
				// index wins, so "0.92" sets version to 2.
				version = 3;
				xmlParser.MS("/");
				namespaces = xmlParser.Ct();
				string versionText = xmlParser.eH("version");

				for (int i = 0; i < versionNames.Length; i++) {
					if (versionNames[i].Equals(versionText)) {
						version = i;
					}
				}

				this.ParseNodes(null, xmlParser.aaoc);
			}

			// Clearing the flag means GetText returns the original bytes until something changes,
			// unless an item's u flag is set.
			modified = false;
		}

		/// <summary>
		/// Walks child nodes recursively. channel loads its attributes and then recurses. image and
		/// textInput children are added straight to the channel. Each item becomes an RssItem that
		/// is walked even when maxItems excludes it. Any other node becomes a JrV added to its
		/// parent, or is dropped at top level.
		/// </summary>
		private void ParseNodes(JrV parent, Jay node) {
			for (Jay child = node.A(); child != null; child = child.t()) {
				string name = child.l();
				JrV element = null;
				if (dqp.qi(name, "channel")) {
					channel.c(xmlParser, child, false);
					ParseNodes(channel, child);
				} else if (dqp.qi(name, "image")) {
					this.ParseNodes(channel, child);
				} else if (dqp.qi(name, "textInput")) {
					this.ParseNodes(channel, child);
				} else if (dqp.qi(name, "item")) {
					element = new RssItem(xmlParser, child, false);
					if (maxItems == -1 || items.Count < maxItems) {
						items.Add(element);
					}

					this.ParseNodes(element, child);
				} else {
					element = new JrV(xmlParser, child, true);
					if (parent != null) {
						parent.Add(element);
					}
				}
			}
		}

		/// <summary>
		/// Every transport callback below forwards to the owner only when the owner is a Jkl;
		/// otherwise the event is dropped.
		/// </summary>
		public override void WJ(int statusCode, string description) {
			if(owner != null) owner.FireConnected(statusCode, description);
		}
		public override void JX(string connectionEvent, int statusCode, string description, string detail) {
			if(owner != null) {
				owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		public override void Wf(int statusCode, string description) {
			if(owner != null) {
				owner.FireDisconnected(statusCode, description);
			}
		}
		public override void KW(int direction) {
			if(owner != null) {
				owner.FireStartTransfer(direction);
			}
		}
        public override void LY(int direction, long bytesTransferred, byte[] text) {
			if(owner != null) {
				// The byte count is passed through as is, along with the value yvl for that
				// direction computes from it.
				owner.FireTransfer(direction, bytesTransferred, yvl[direction].D(bytesTransferred), text);
			}
		}
		public override void Km(int direction) {
			if(owner != null) {
				owner.FireEndTransfer(direction);
			}
		}
		public override void WX(int errorCode, string description) {
			if(owner != null) {
				owner.FireError(errorCode, description);
			}
		}
		public override void WC(string field, string value) {
			if(owner != null) {
				owner.FireHeader(field, value);
			}
		}
		public override void WL(string location, bool[] cancel) {
			if(owner != null) {
				owner.FireRedirect(location, cancel);
			}
		}
		public override void TX(string domain, string name, string value, string path, string expiration, bool secure) {
			if(owner != null) {
				owner.FireSetCookie(domain, name, value, path, expiration, secure);
			}
		}
		public override void LK(string item, int progress, string description) {
			if(owner != null) {
				owner.FireStatus(item, progress, description);
			}
		}
		public override void LP(int logLevel, string message, string logType) {
			if(owner != null) {
				owner.FireLog(logLevel, message, logType);
			}
		}

		/// <summary>
		/// These OPML callbacks come from opmlParser and forward header and outline values to the
		/// owner.
		/// </summary>
		public void mC(string name, string value) {
			if(owner != null) {
				owner.FireOPMLHeader(name, value);
			}
		}
		public void J(int level, string text, string description, string type, string isComment, string created, string category, string htmlUrl, string xmlUrl, string language) {
			if(owner != null) {
				owner.FireOPMLOutline(level, text, description, type, isComment, created, category, htmlUrl, xmlUrl, language);
			}
		}
		/// <summary>
		/// These parser callbacks have no effect on the document.
		/// </summary>
		public void PL(string text) {
		}

		public void Pm(string text) {
		}

		public void Jf(string element, string namespaceUri, string qualifiedName, bool isEmpty) {
		}

		public void Pf(string text) {
		}

		public void WK(string element, string[] attributes) {
		}

		public void Ph(string text) {
		}

		public void PS(string text) {
		}

		/// <summary>
		/// Collects each processing instruction met during parsing into the prolog, with a CRLF
		/// after each; Build writes the prolog back verbatim. YL clears it before each parse, so
		/// instructions do not accumulate across documents.
		/// </summary>
		public void PW(string instruction) {
			xmlProlog = xmlProlog + "<?" + instruction + "?>\r\n";
		}

		public void WP(string prefix, string uri) {
		}

		public void JL(string element, string namespaceUri, string qualifiedName, bool isEmpty) {
		}

		public void WY(string prefix, string uri) {
		}
	}

	/// <summary>
	/// Channel element with typed accessors over path keys. Nested values use "parent/child" keys
	/// and attributes use "name@attribute", the same syntax SplitPath produces.
	/// </summary>
	internal sealed class RssChannel : JrV {
		public RssChannel() : this("", "") {
		}

		/// <summary>
		/// Pi runs before the title and description are set, and u is true, so a freshly built
		/// channel counts as changed.
		/// </summary>
		public RssChannel(string title, string description) : base("channel", "") {
			Pi();
			u = true;
			SetTitle(title);
			SetDescription(description);
		}

		/// <summary>
		/// After the base reset, the generator and docs values are filled in again, so a reset
		/// channel is never empty of those two.
		/// </summary>
		public override void Pi() {
			base.Pi();
			SetGenerator("IPWorks Version 8.0 RSS Component");
			SetDocs("http://backend.userland.com/rss2");
		}
		public string GetCategory() {
			return base.A("category");
		}

		public string GetCategoryDomain() {
			return base.A("category@domain");
		}

		public string GetCopyright() {
			return base.A("copyright");
		}

		public string GetDescription() {
			return base.A("description");
		}

		public string GetDocs() {
			return base.A("docs");
		}

		public string GetGenerator() {
			return base.A("generator");
		}

		public string GetImageDescription() {
			return base.A("image/description");
		}

		public string GetImageHeight() {
			return base.A("image/height");
		}
		public string GetImageLink() {
			return base.A("image/link");
		}

		public string GetImageTitle() {
			return base.A("image/title");
		}

		public string GetImageUrl() {
			return base.A("image/url");
		}

		public string GetImageWidth() {
			return base.A("image/width");
		}

		public string GetLanguage() {
			return base.A("language");
		}

		public string GetLastBuildDate() {
			return base.A("lastBuildDate");
		}

		public string GetLink() {
			return base.A("link");
		}

		public string GetManagingEditor() {
			return base.A("managingEditor");
		}

		public string GetPubDate() {
			return base.A("pubDate");
		}

		public string GetSkipDays() {
			return base.A("skipDays");
		}

		public string GetSkipHours() {
			return base.A("skipHours");
		}

		public string GetTextInputDescription() {
			return base.A("textInput/description");
		}

		public string GetTextInputLink() {
			return base.A("textInput/link");
		}

		public string GetTextInputName() {
			return base.A("textInput/name");
		}

		public string GetTextInputTitle() {
			return base.A("textInput/title");
		}

		public string GetTitle() {
			return base.A("title");
		}

		public string GetTtl() {
			return base.A("ttl");
		}

		public string GetWebMaster() {
			return base.A("webMaster");
		}

		public void SetCategory(string value) {
			l("category", value);
		}

		public void SetCategoryDomain(string value) {
			l("category@domain", value);
		}

		public void SetCopyright(string value) {
			l("copyright", value);
		}

		public void SetDescription(string value) {
			l("description", value);
		}

		public void SetDocs(string value) {
			l("docs", value);
		}

		public void SetGenerator(string value) {
			l("generator", value);
		}

		public void SetImageDescription(string value) {
			l("image/description", value);
		}

		public void SetImageHeight(string value) {
			l("image/height", value);
		}

		public void SetImageLink(string value) {
			l("image/link", value);
		}

		public void SetImageTitle(string value) {
			l("image/title", value);
		}

		public void SetImageUrl(string value) {
			l("image/url", value);
		}

		public void SetImageWidth(string value) {
			l("image/width", value);
		}

		public void SetLanguage(string value) {
			l("language", value);
		}

		public void SetLastBuildDate(string value) {
			l("lastBuildDate", value);
		}

		public void SetLink(string value) {
			l("link", value);
		}

		public void SetManagingEditor(string value) {
			l("managingEditor", value);
		}

		public void SetPubDate(string value) {
			l("pubDate", value);
		}

		public void SetSkipDays(string value) {
			l("skipDays", value);
		}

		public void SetSkipHours(string value) {
			l("skipHours", value);
		}

		public void SetTitle(string value) {
			l("title", value);
		}

		public void SetTtl(string value) {
			l("ttl", value);
		}

		public void SetWebMaster(string value) {
			l("webMaster", value);
		}

		/// <summary>
		/// Writes nothing unless title, url and link are all non-empty; description, height and
		/// width are optional. Height and width are written without escaping.
		/// </summary>
		public void WriteImage(dCp builder) {
			if (!(GetImageTitle().Length != 0 && GetImageUrl().Length != 0) || GetImageLink().Length == 0) return;
			builder.GN("<image>\r\n<title>" + EscapeText(GetImageTitle()) + "</title>\r\n");
			builder.GN("<url>" + EscapeText(GetImageUrl()) + "</url>\r\n");
			builder.GN("<link>" + EscapeText(GetImageLink()) + "</link>\r\n");
			if (GetImageDescription().Length > 0) builder.GN("<description>" + EscapeText(GetImageDescription()) + "</description>\r\n");
			if (GetImageHeight().Length > 0) builder.GN("<height>" + GetImageHeight() + "</height>\r\n");
			if (GetImageWidth().Length > 0) builder.GN("<width>" + GetImageWidth() + "</width>\r\n");
			builder.GN("</image>\r\n");
		}

		/// <summary>
		/// All four values must be non-empty; otherwise the block is omitted entirely.
		/// </summary>
		public void WriteTextInput(dCp builder) {
			if (!(GetTextInputDescription().Length != 0 && GetTextInputLink().Length != 0 && GetTextInputName().Length != 0) || GetTextInputTitle().Length == 0) return;
			builder.GN("<textinput>\r\n<description>" + EscapeText(GetTextInputDescription()) + "</description>\r\n");
			builder.GN("<link>" + EscapeText(GetTextInputLink()) + "</link>\r\n");
			builder.GN("<name>" + EscapeText(GetTextInputName()) + "</name>\r\n");
			builder.GN("<title>" + EscapeText(GetTextInputTitle()) + "</title>\r\n</textinput>\r\n");
		}

		// Same rule as element text (JrV.ef): level 0 escapes, any other level writes verbatim.
		private string EscapeText(string value) {
			return zti == 0 ? value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") : value;
		}

		/// <summary>
		/// The new channel starts with Pi's defaults and then receives every child. Children that
		/// implement ICloneable are deep-cloned; the rest are shared by reference with the source.
		/// </summary>
		public override Object Clone() {
			RssChannel copy = new RssChannel();
			for (int i = 0; i < l(); ++i) {
				if (w(i) is ICloneable) {
					copy.Add(((JrV)w(i)).Clone());
				} else {
					copy.Add(this.w(i));
				}
			}


			return copy;
		}
	}

	/// <summary>
	/// Item element that caches its XML text. Parsed items reuse that cache when Build finds them
	/// unchanged, and changed ones are regenerated.
	/// </summary>
	internal sealed class RssItem : JrV {
		public RssItem() : this("", "", "") {
		}

		public RssItem(string title, string description) : this(title, description, "") {
		}

		/// <summary>
		/// The cache is filled by the parsing constructor, LoadXml and ToXml. additionalData is raw
		/// text written after the item's elements.
		/// </summary>
		private string xml = "";
		private string additionalData = "";

		/// <summary>
		/// u is set so a newly created item is always regenerated by Build.
		/// </summary>
		public RssItem(string title, string description, string link) : base("item", "") {
			u = true;
			this.SetTitle(title);
			SetDescription(description);
			this.SetLink(link);
		}

		/// <summary>
		/// Remembered separately from the guid attribute, so a value chosen before any guid exists
		/// can still be applied by SetGuid later.
		/// </summary>
		private bool isPermaLink = true;

		/// <summary>
		/// Wraps the node's inner markup in a new "&lt;item&gt;" tag that repeats the node's own
		/// namespace declarations, so the cached fragment still resolves its prefixes when written
		/// back on its own.
		/// </summary>
		internal RssItem(Jaw parser, Jay node, bool flag) : base(parser, node, flag) {
			dCp builder = new dCp("<item");
			dqi nodeNamespaces = node.aang;
			for (int i = 0; i < nodeNamespaces.Count; i++) {
				Jaa ns = (Jaa)nodeNamespaces[i];
				if (ns.A().Length > 0) {
					builder.GN(" xmlns:" + ns.A() + "=\"" + ns.g() + "\"");
				} else {
					builder.GN(" xmlns=\"" + ns.g() + "\"");
				}
			}

			builder.GN(">" + parser.w(node.aanj, node.L) + "</item>");
			xml = builder.v();
		}

		/// <summary>
		/// When u is set, the markup is regenerated and the cache refreshed; otherwise the cached
		/// text is returned untouched.
		/// </summary>
		public string ToXml() {
			if (u) {
				dCp builder = new dCp();
				U(builder);
				xml = builder.v();
			}

			return xml;
		}

		/// <summary>
		/// Resets the item, parses the text with its own parser, and loads the root's attributes
		/// plus one element per child. It keeps the text as the cache and clears u, so Build emits
		/// this text exactly.
		/// </summary>
		public void LoadXml(string text) {
			Pi();
			Jaw parser = new Jaw(this, new Object());
			parser.Q(text, true);
			Jay root = parser.aaoc;
			c(parser, root, false);
			for (Jay node = root.A(); node != null; node = node.t()) {
				JrV element = new JrV(parser, node, true);
				if (element != null) Add(element);
			}

			xml = text;
			u = false;
		}

		public string GetAuthor() {
			return A("author");
		}

		public string GetCategory() {
			return A("category");
		}

		public string GetCategoryDomain() {
			return A("category@domain");
		}

		public string GetComments() {
			return A("comments");
		}

		public string GetDescription() {
			return A("description");
		}

		public string GetEnclosureLength() {
			return A("enclosure@length");
		}

		public string GetEnclosureType() {
			return A("enclosure@type");
		}

		public string GetEnclosureUrl() {
			return A("enclosure@url");
		}

		public string GetGuid() {
			return A("guid");
		}

		/// <summary>
		/// A non-empty attribute wins and is copied into the field, but only the exact string
		/// "true" counts, so "TRUE" yields false. Without the attribute, the last stored flag is
		/// returned.
		/// </summary>
		public bool GetGuidIsPermaLink() {
			if (A("guid@isPermaLink").Length > 0) isPermaLink = A("guid@isPermaLink").Equals("true");
			return isPermaLink;
		}

		public string GetLink() {
			return A("link");
		}

		public string GetPubDate() {
			return A("pubDate");
		}

		public string GetSource() {
			return A("source");
		}

		public string GetSourceUrl() {
			return A("source@url");
		}

		public string GetTitle() {
			return A("title");
		}

		public void SetAuthor(string value) {
			l("author", value);
		}

		public void SetCategory(string value) {
			l("category", value);
		}

		public void SetCategoryDomain(string value) {
			l("category@domain", value);
		}

		public void SetComments(string value) {
			l("comments", value);
		}

		public void SetDescription(string value) {
			l("description", value);
		}

		public void SetEnclosureLength(string value) {
			l("enclosure@length", value);
		}

		public void SetEnclosureType(string value) {
			l("enclosure@type", value);
		}

		public void SetEnclosureUrl(string value) {
			l("enclosure@url", value);
		}

		/// <summary>
		/// Clearing the guid also clears isPermaLink; a non-empty guid gets the currently
		/// remembered flag written as "true" or "false".
		/// </summary>
		public void SetGuid(string value) {
			l("guid", value);
			if (value.Length == 0) {
				l("guid@isPermaLink", "");
			} else {
				l("guid@isPermaLink", isPermaLink ? "true" : "false");
			}
		}

		/// <summary>
		/// The attribute is written only while a guid exists; otherwise the value waits in the
		/// field until SetGuid.
		/// </summary>
		public void SetGuidIsPermaLink(bool value) {
			isPermaLink = value;
			if (GetGuid().Length > 0) l("guid@isPermaLink", value ? "true" : "false");
		}

		public void SetLink(string value) {
			l("link", value);
		}

		public void SetPubDate(string value) {
			l("pubDate", value);
		}

		public void SetSource(string value) {
			l("source", value);
		}

		public void SetSourceUrl(string value) {
			l("source@url", value);
		}

		public void SetTitle(string value) {
			l("title", value);
		}

        /// <summary>
        /// Setting u makes Build regenerate the item, since the cached XML would not contain the
        /// new data.
        /// </summary>
        public void SetAdditionalData(string value) {
            additionalData = value;
            u = true;
        }

		/// <summary>
		/// The copy gets every child, deep-cloned where ICloneable, plus the additional data;
		/// SetAdditionalData leaves the copy flagged for regeneration.
		/// </summary>
		public override Object Clone() {
			RssItem copy = new RssItem();
			for (int i = 0; i < base.l(); ++i) {
				if (w(i) is ICloneable) {
					copy.Add(((JrV)w(i)).Clone());
				} else {
					copy.Add(this.w(i));
				}
			}
            copy.SetAdditionalData(this.additionalData);
			return copy;
		}

        /// <summary>
        /// Appends additionalData verbatim, followed by a CRLF, after whatever base.ef writes;
        /// nothing extra is written when it is empty.
        /// </summary>
        public override void ef(dCp builder) {
            base.ef(builder);
            if (additionalData.Length > 0)
                builder.GN(additionalData + "\r\n");
        }
	}
}
