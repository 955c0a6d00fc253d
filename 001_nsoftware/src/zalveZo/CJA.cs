/*
 * Reads, edits and writes RSS documents held as raw bytes in data. Text, files and HTTP downloads
 * go into data and are decoded by Parse into a channel element, a list of item elements and a
 * namespace list. l() and GM rebuild the XML through Assemble only when the modified flag or any
 * item's x flag is set. Property names such as "item[2]/title@href" are resolved through SplitPath
 * and GetElement. HTTP work goes through the base class and the zh connection, and network and
 * OPML callbacks are passed on to the owner when it is a CSS. Parse calls km first, so loading a
 * document discards all earlier edits.
 */
namespace zalveZo {
	using System;
	using System.Collections;
	using System.IO;
	using System.Globalization;
	using System.Threading.Tasks;
	
	sealed class CJA : uX, CYz, CAE {
	    /// <summary>
	    /// Indexed by rssVersion. Index 0 holds an empty string, so Assemble writes no version
	    /// attribute for it. Parse matches the document's version attribute against these entries,
	    /// so "2.0" gives 3.
	    /// </summary>
	    static string[] versions = {"", "0.91", "0.92", "2.0"};
	    static int[] versionFlags = {0, 1, 2, 4};

	    static Hashtable channelTypes = new Hashtable(); //channel level element type
	    static Hashtable imageTypes = new Hashtable(); //image level
	    static Hashtable textInputTypes = new Hashtable(); //textInput level
	    static Hashtable itemTypes = new Hashtable(); //item level
		
	    /// <summary>
	    /// Runs once per type. The image and textInput entries go into channelTypes under
	    /// "image/..." and "textInput/..." keys, matching the "channel/image/..." names that
	    /// l(name) and V(name, value) build.
	    /// </summary>
	    static CJA() {
			//channel elements
			JK.e(channelTypes, "title", new CJS(1, 1));
			JK.e(channelTypes, "link", new CJS(1, 1));
			JK.e(channelTypes, "description", new CJS(1, 1));
			JK.e(channelTypes, "language", new CJS(1, 1));
			JK.e(channelTypes, "copyright", new CJS(1, 0));
			JK.e(channelTypes, "managingEditor", new CJS(1, 0));
			JK.e(channelTypes, "webMaster", new CJS(1, 0));
			JK.e(channelTypes, "pubDate", new CJS(1, 0));
			JK.e(channelTypes, "lastBuildDate", new CJS(1, 0));
			JK.e(channelTypes, "docs", new CJS(1, 0));
			JK.e(channelTypes, "ttl", new CJS(4, 0));
			JK.e(channelTypes, "generator", new CJS(4, 0));
			JK.e(channelTypes, "rating", new CJS(1, 0));
			JK.e(channelTypes, "skipHours", new CJS(1, 0));
			JK.e(channelTypes, "skipDays", new CJS(1, 0));
			JK.e(channelTypes, "category", new CJS(4, 0)); //Yes, 4
			JK.e(channelTypes, "cloud", new CJS(2, 0));
			
			//image level
			JK.e(channelTypes, "image/description", new CJS(1, 1));
			JK.e(channelTypes, "image/url", new CJS(1, 1));
			JK.e(channelTypes, "image/title", new CJS(1, 1));
			JK.e(channelTypes, "image/link", new CJS(1, 1));
			JK.e(channelTypes, "image/width", new CJS(1, 0));
			JK.e(channelTypes, "image/height", new CJS(1, 0));
			
			//textInput Level
			JK.e(channelTypes, "textInput/title", new CJS(1, 1));
			JK.e(channelTypes, "textInput/description", new CJS(1, 1));
			JK.e(channelTypes, "textInput/name", new CJS(1, 1));
			JK.e(channelTypes, "textInput/link", new CJS(1, 1));
			
			//item Level
			JK.e(itemTypes, "title", new CJS(1, 1));
			JK.e(itemTypes, "description", new CJS(1, 1));
			JK.e(itemTypes, "link", new CJS(1, 0));
			JK.e(itemTypes, "author", new CJS(4, 0));
			JK.e(itemTypes, "comments", new CJS(4, 0));
			JK.e(itemTypes, "pubDate", new CJS(4, 0));
			JK.e(itemTypes, "source", new CJS(2, 0));
			JK.e(itemTypes, "category", new CJS(2, 0));
			JK.e(itemTypes, "guid", new CJS(4, 0));
			JK.e(itemTypes, "enclosure", new CJS(2, 0));
		}
		
		//data members
		private CJE channel = new CJE();
		private Cpm namespaces = new Cpm();
		private Cpm items = new Cpm();
		/// <summary>
		/// -1 means no limit. Otherwise HandleLevel keeps an item only while fewer than maxItems
		/// are stored.
		/// </summary>
		private int maxItems = -1;
		/// <summary>
		/// Holds 0 to 3, an index into versions. km and Parse start it at 3.
		/// </summary>
		private int rssVersion = 0; //How the RSS component will read & write rss.
		private string xmlProlog = "";
		/// <summary>
		/// Holds the last loaded or assembled bytes. Parse decodes it, and l() returns it once any
		/// pending edits are assembled.
		/// </summary>
		private byte[] data = JJ.biy;
		/// <summary>
		/// Set by every edit made through this class. Cleared by Assemble, Parse and km.
		/// </summary>
		private bool modified = false;
		private CbK document = null;
		private zh connection = null;
		private bool checkContentType = true;
		private CSS events = null; // Used to fire events directly.
		
		/// <summary>
		/// Set only through p(int), which accepts just 0 or 1. Assemble hands it to each changed
		/// item through CX before writing that item.
		/// </summary>
		public int ihy = 0; // how the values of the items are represented: 0 or 1

	    /// <summary>
	    /// events is set only when the owner is a CSS, so the forwarding methods below do nothing
	    /// for other owners. km runs synchronously through COd.u, and any CpJ it throws is
	    /// swallowed.
	    /// </summary>
	    public CJA(object owner, object context) : base(owner, context) {

			if (owner is CSS) {
				events = (CSS) owner;
			}
			pv(0L);
			
			document = new CbK(this, context);
			bjj.F("UTF-8");
			
			connection = new zh(this, context);
			
			try {
				COd.u(km());
			}
			catch (CpJ) {}
		}
		
		/// <summary>
		/// Disposes the document parser and the connection before the base class runs its own
		/// cleanup.
		/// </summary>
		public override void h(bool disposing) {
			if(document != null)
				document.Dispose();
			if(connection != null)
				connection.Dispose();
			
			base.h(disposing);
		}
		
		/// <summary>
		/// Converts the text to bytes and parses them at once, replacing the channel, items,
		/// namespaces and version.
		/// </summary>
		public void V(string text) {
			data = CpX.se(text);
			Parse();
		}
		
		/// <summary>
		/// Reassembles only when IsDirty reports a change. If Assemble throws a CpJ, its message
		/// becomes data, so the caller gets that text back instead of an exception.
		/// </summary>
		public string l() {
			if (IsDirty()) {
				try {
					Assemble();
				}
				catch (CpJ ex) {
					data = CpX.se(ex.X());
				}
			}
			
			return bjj.D(data);
		}
		
		// Returns true if there are uncommitted changes to the document.
		private bool IsDirty() {
			if (modified) return true;
			for (int i = 0; i < items.Count; i++) {
				// An item's x flag is set when one of its properties is changed through V(name,
				// value).
				if(GetItem(i).x) return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// The range 0..3 matches the versions array. Version 0 writes the rss element with no
		/// version attribute.
		/// </summary>
		public void M(int version) {
			if (version < 0 || version > 3) {
				throw new CpJ(230, "Invalid RSS version.");
			}
			rssVersion = version;
			modified = true;
		}
		
		public int y() {
			return rssVersion;
		}
	
		public CbJ T(int index) {
			Q(index);
			return (CbJ) namespaces[index];
		}
		
		/// <summary>
		/// Fills an empty slot with a new CbJ, so T never returns null for a valid index.
		/// </summary>
		internal void Q(int index) {
			if (index < 0 || index >= namespaces.Count) {
				throw new CpJ(232, "Invalid array index.");
			}
			
			if (namespaces[index] == null) {
				namespaces.fr(new CbJ(), index);
			}
		}
		
		public Cpm p() {
			return namespaces;
		}
		
		public CJE n() {
			return channel;
		}

		public void y(CJE value) {
			channel = value;
		}
				
		public Cpm H() {
			return items;
		}
		
		public int s() {
			return items.Count;
		}
		
		private void CheckItemIndex(int index) {
			if (index < 0 || index >= items.Count) {
				throw new CpJ(232, "Invalid array index.");
			}
		}
		
		private CJv GetItem(int index) {
			CheckItemIndex(index);
			return (CJv) items[index];
		}
		
		public void p(int format) {
			if (format == 0 || format == 1) {
				ihy = format;
			}
			else {
				throw new CpJ(202, "Invalid value for ValueFormat.");
			}
		}
		
		public int o() {
			return ihy;
		}
        
		/// <summary>
		/// For each named setting, setting.y() true reads the current value and false writes it.
		/// ItemAdditionalData is handled only on writes: an out-of-range index is ignored, and
		/// reads fall through to the base class.
		/// </summary>
		protected internal override async Task<string> Y(Chn setting) {
			string result;
			
			if (setting.Uj("ValueFormat")) {
				if (setting.y()) {
					result = o().ToString() ?? "";
				}
				else {
					p(setting.o());
					result = "";
				}
				return result;
			}
			
			if (setting.Uj("GetPropertyCount")) {
				result = GetConfigValue(setting.H());
				return result;
			}
			
			if (setting.Uj("MaxItems")) {
				if (setting.y()) {
					result = maxItems.ToString() ?? "";
				}
				else {
					// Stored without range checks; any value other than -1 acts as a cap in
					// HandleLevel.
					maxItems = setting.o();
					result = "";
				}
				return result;
			}
			
			if (setting.Uj("XMLProlog")) {
				if (setting.y()) {
					result = xmlProlog;
				}
				else {
					xmlProlog = setting.n();
					// Marks the document modified so the next l() rebuilds it with the new prolog.
					modified = true;
					result = "";
				}
				return result;
			}
			
			if (setting.Uj("ItemAdditionalData")) {
				if (!setting.y()) {
					int index = setting.l();
					
					if (index >= 0 && index < items.Count) {
						((CJv) items[index]).eS(setting.n());
					}
					result = "";
					return result;
				}
			}
			
			if (setting.Uj("CheckContentType")) {
				if (setting.y()) {
					result = checkContentType.ToString() ?? "";
				}
				else {
					checkContentType = setting.s();
					result = "";
				}
				return result;
			}
	
			return await base.Y(setting);
		}
		
		private string GetConfigValue(string path) {
			string[] parts = SplitPath(path);
			CJI element = GetElement(parts[0]);
			return element.X(parts[1]);
		}
		
		/// <summary>
		/// Returns {element, property, attribute}. "item[2]/title@href" gives {"item[2]", "title",
		/// "href"}, and "title" gives {"channel", "title", ""}. A path that starts with "/" also
		/// falls into the channel branch and keeps its leading slash in the property part.
		/// </summary>
		private string[] SplitPath(string path) {
			string[] parts = new string[3];
			int position = path.IndexOf("/", StringComparison.Ordinal);
			
			if (position <= 0) {
				parts[0] = "channel";
				position = 0;
			} else if (position > 0) {
				parts[0] = CpX.Z(path, 0, position);
				path = CpX.sp(path, position + 1);
			}
			
			position = path.IndexOf("@", StringComparison.Ordinal);
			if (position < 0) {
				parts[1] = path;
				parts[2] = "";
			}
			else {
				parts[1] = CpX.Z(path, 0, position);
				parts[2] = CpX.sp(path, position + 1);
			}
			
			return parts;
		}
        
		/// <summary>
		/// Names starting with image or textInput, in any case, get "channel/" in front. So
		/// "image/url" becomes the element "channel" with the property "image/url". An unknown
		/// property or attribute throws error 233.
		/// </summary>
		public async Task<string> l(string name) {
			
			if (name.ToLower(CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) ||
				name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal)) {
				name = "channel/" + name;
			}
			
			string[] parts = SplitPath(name);
			CJI element = GetElement(parts[0]);
			CJI property = element.l(parts[1]);
			string attribute;
			
			if (property == null) {
				throw new CpJ(233, "Invalid property name (" + name + ").");
			}
			
			if (parts[2].Length > 0) {
				attribute = property.Q(parts[2]);
				
				if (attribute == null) {
					throw new CpJ(233, "Invalid attribute name (" + name + ").");
				}
				
				return attribute;
			}
			
			return property.X();
		}
		
		/// <summary>
		/// Resolves the name the same way as l(name). Setting element.x makes Assemble rebuild that
		/// element instead of copying its stored text.
		/// </summary>
		public async Task V(string name, string value) {

			if (name.ToLower(CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) ||
				name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal)) {
				name = "channel/" + name;
			}
			
			string[] parts = SplitPath(name);
			CJI element = GetElement(parts[0]);
			CJI property = element.l(parts[1]);
			
			if (property == null) {
				throw new CpJ(233, "Invalid property name (" + name + ").");
			}
			
			if (parts[2].Length > 0) {
				property.R(parts[2], value);
			}
			else {
				property.K(value);
			}
			
			modified = true;
			element.x = true;
		}
		
		/// <summary>
		/// Downloads into data through qf but does not parse; B does the parsing.
		/// </summary>
		public async Task D(string url) {
			await qf(url);
			data = CpX.V(JA());
		}
		
		/// <summary>
		/// Hands the bytes of the current document to hF before the base request runs, then stores
		/// the reply from JA() in data without parsing it.
		/// </summary>
		public override async Task qU(string address) {
			hF(bjj.w(l()));
			await base.qU(address);
			data = CpX.V(JA());
		}
		
		/// <summary>
		/// Rejects an Atom content type only while CheckContentType is on; otherwise the downloaded
		/// bytes are parsed as RSS.
		/// </summary>
		public async Task B(string url) {
			await D(url);
			
			if (checkContentType && CpX.sG(Cg(), "application/atom+xml")) {
				throw new CpJ(230, "Cannot parse Atom data.");
			}
			
			Parse();
		}
		
		public async Task Z(string title) {
			await p(0, title, "", "");
		}

		public async Task e(string title, string link, string description) {
			await p(0, title, link, description);
		}
		
		/// <summary>
		/// With 3 items, indexes 0 to 2 are accepted. With no items, any non-negative index passes.
		/// Z and e always insert at 0, so the newest item comes first.
		/// </summary>
		public async Task p(int index, string title, string link, string description) {
			if (index < 0 || (s() > 0 && index >= s())) {
				throw new CpJ(202, "Index must be between 0 and ItemCount.");
			}
			
			items.z(new CJv(title, link, description), index);
			modified = true;
		}
		
		/// <summary>
		/// Adds the namespace without checking for an existing prefix; J is the method that updates
		/// an existing one.
		/// </summary>
		public async Task M(string prefix, string uri) {
			namespaces.Add(new CbJ(uri, prefix));
			modified = true;
		}
				
		/// <summary>
		/// Linear search by exact prefix that returns -1 when nothing matches. It goes through T,
		/// so empty slots are filled as they are visited.
		/// </summary>
		internal int GV(string prefix) {
			for (int i = 0; i < namespaces.Count; i++) {
				if(T(i).p().Equals(prefix)) return i;
			}
			return -1;
		}
		
		/// <summary>
		/// An empty prefix changes the URI in slot 0, and T(0) throws 232 when no namespace exists.
		/// A known prefix has its URI updated, and an unknown one is added.
		/// </summary>
		public async Task J(string prefix, string uri) {
			
			if (prefix.Length == 0) {
				T(0).H(uri);
			}
			else {
				int index = GV(prefix);
				
				if (index >= 0) {
					T(index).H(uri);
				}
				else {
					await M(prefix, uri);
				}
			}
			modified = true;
		}
		
		/// <summary>
		/// Resets to the starting state: version index 3, which writes "2.0", ValueFormat 0, an
		/// empty prolog and no namespaces. The connection is reset too. Parse depends on this
		/// clearing xmlProlog before the document loads.
		/// </summary>
		public override async Task km() {
			channel.vt();
			items.Clear();
			data = JJ.biy;
			rssVersion = 3;
			namespaces.Clear();
			
			await document.CE();
			
			document.Yz(true);
			xmlProlog = "";
			modified = false;
			p(0);
			connection.vI();
			
			mW(60);
		}
		
		public async Task<string> GG(string text) {
			return connection.D(text);
		}
		
		public async Task Gk(string text) {
			await connection.F(text);
		}
		
		/// <summary>
		/// Reads the file in 16 KB chunks. An IOException while reading becomes error 305. The
		/// stream is closed in finally, and errors while closing are ignored. The whole file is
		/// parsed only after it is fully read.
		/// </summary>
		public async Task Gr(string path) {
			Cpb buffer = new Cpb();
			COS stream = null;
			
			try {
				stream = new COC(new COI(path));
				byte[] chunk = new byte[16384];
				int count;
				while ((count = await stream.qq(chunk, 0, chunk.Length)) > 0) {
					buffer.c(chunk, 0, count);
				}
			}
			catch (IOException) {
				throw new CpJ(305, "Can't read file \"" + path + "\".");
			}
			finally {
				if (stream != null) {
					try {
						stream.St();
					}
					catch (IOException) {}
				}
			}
			
			data = buffer.X();
			Parse();
		}
		
		/// <summary>
		/// Writes the output of l(), assembled if dirty and encoded with bjj, and turns IOException
		/// into error 304.
		/// </summary>
		public async Task GM(string path) {
			COS stream = null;
			
			try {
				stream = new COJ(new COg(path));
				byte[] bytes = bjj.w(l());
				await stream.qm(bytes, 0, bytes.Length);
			}
			catch (IOException) {
				throw new CpJ(304, "Can't write to file \"" + path + "\".");
			}
			finally {
				if (stream != null) {
					try {
						stream.St();
					}
					catch (IOException) {}
				}
			}
		}
		
		/// <summary>
		/// "channel" returns the channel. "item[n]" is 1-based: for "item[2]", the text between '['
		/// and ']' is "2", giving index 1. A bare "item" throws 232, and text after "item" that
		/// does not start with '[' throws 233.
		/// </summary>
		private CJI GetElement(string path) {

			if (CpX.sG(path, "channel")) {
				return channel;
			} else if (!path.ToLower(CultureInfo.InvariantCulture).StartsWith("item", StringComparison.Ordinal)) {
				throw new CpJ(233, "Invalid property name (" + path + ").");
			}

			int index = -1;

			if (path.Length > 4) {
				if (path[4] != '[') {
					throw new CpJ(233, "Invalid property name (" + path + ").");
				}

				index = path.IndexOf("]", 4, StringComparison.Ordinal);
			}

			if (index > -1) {
				index = int.Parse(CpX.Z(path, 5, index)) - 1;
			}
			else {
				throw new CpJ(232, "Invalid array index.");
			}

			return (CJI)items[index];
		}
		
		/// <summary>
		/// Writes, in this order: the prolog or a default UTF-8 declaration, the rss start tag with
		/// version and xmlns attributes, the opening parts of the channel, the items, the channel
		/// close and "&lt;/rss&gt;". An empty value read by channel.e() is first replaced with a
		/// fixed default string.
		/// </summary>
		private void Assemble() {
			string version = (rssVersion != 0) ? ("version=\"" + versions[rssVersion] + "\"") : ""; //0 is not a legal version number
			
			if (channel.e().Equals("")) {
				channel.n("BribeNex Version 7.0 RSS Component");
			}
			
			COY builder = new COY();
			
			// A supplied prolog is written as it stands, with CRLF added when it is missing.
			if (xmlProlog != null && xmlProlog.Length > 0) { //With "<?xml..."?
				builder.Uj(xmlProlog);
				if(!xmlProlog.EndsWith("\r\n", StringComparison.Ordinal))
					builder.Uj("\r\n");
			} else { //Without, inject
				builder.Uj("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			}
			
			builder.Uj("<rss " + version);
			
			for (int i = 0; i < namespaces.Count; i++) {
				CbJ ns = T(i);
				builder.Uj(" xmlns");
				// An empty prefix produces a plain xmlns attribute for the default namespace.
				if (ns.p().Length > 0) {
					builder.Uj(":");
					builder.Uj(ns.p());
				}
				builder.Uj("=\"");
				builder.Uj(ns.o());
				builder.Uj("\"");
			}
			
			builder.Uj(">\r\n");
			
			channel.p(builder);
			channel.vU(builder);
			channel.sB(builder);
			channel.sM(builder);
			
			for (int i = 0; i < items.Count; i++) {
				// An unchanged item is copied from its stored text s(), which keeps its original
				// markup. Only changed items are regenerated.
				if (GetItem(i).x) {
					((CJI) items[i]).CX(o());
					((CJI) items[i]).CC(builder);
				}
				else {
					builder.Uj(GetItem(i).s());
				}
			}
			
			channel.n(builder);
			builder.Uj("</rss>\r\n");
			
			data = CpX.se(builder.K());
			modified = false;
		}
		
		/// <summary>
		/// The data is first decoded with the current encoding to look for an encoding attribute.
		/// The attribute must come before the first '&gt;' after "&lt;?xml". For example,
		/// encoding="iso-8859-1" switches bjj to that encoding and the data is decoded again.
		/// </summary>
		private void Parse() {
			string text;
			int declaration, encodingStart;
			byte[] saved;

			text = bjj.D(data);
			declaration = text.IndexOf("<?xml", StringComparison.Ordinal);
			   
			encodingStart = text.IndexOf("encoding=\"", StringComparison.Ordinal);
			encodingStart = (encodingStart > 0) ? (encodingStart + 10) : encodingStart;
			if (declaration >= 0 && encodingStart > 0 && encodingStart < text.IndexOf(">", declaration, StringComparison.Ordinal)) {
				string encoding = CpX.Z(text, encodingStart, text.IndexOf("\"", encodingStart, StringComparison.Ordinal));
				
				bjj.F(encoding);
				text = bjj.D(data);
			}
			
			// km clears data, so a copy is taken first and restored afterwards.
			saved = CpX.V(data);
			COd.u(km());
			data = saved;
			
			if (text != null && text.Length > 0) {
				// A fixed three-character prefix, when present, is removed before the text goes to
				// the XML loader.
				if (text.StartsWith("ȹƇƑ", StringComparison.Ordinal)) {
					text = CpX.sp(text, "ȹƇƑ".Length);
				}
				
				document.Yn(text);
				rssVersion = 3;
				document.pV("/");
				namespaces = document.Ct();
				
				string versionText = document.YD("version");
				// Without a break the last match wins. A version value not in the array leaves the
				// index at 3.
				for (int i = 0; i < versions.Length; i++) {
					if (versions[i].Equals(versionText)) {
						rssVersion = i;
					}
				}
				
				HandleLevel(null, document.kma);
			}
			
			modified = false;
		}
		
		/// <summary>
		/// Walks the tree recursively. Children of image and textInput are attached to the channel.
		/// Items beyond maxItems are still walked but never stored. Any other element becomes a CJI
		/// added to the current parent, and such elements at the top level, where the parent is
		/// null, are dropped.
		/// </summary>
		private void HandleLevel(CJI parent, CbC node) {
			for (CbC child = node.e(); child != null; child = child.n()) {
				string name = child.a();
				CJI element = null;
				
				if (CpX.sG(name, "channel")) {
					channel.H(document, child, false);
					HandleLevel(channel, child);
				} else if (CpX.sG(name, "image")) {
					HandleLevel(channel, child);
				} else if (CpX.sG(name, "textInput")) {
					HandleLevel(channel, child);
				} else if (CpX.sG(name, "item")) {
					element = new CJv(document, child, false);
					if (maxItems == -1 || items.Count < maxItems) {
						items.Add(element);
					}
					HandleLevel(element, child);
				} else {
					element = new CJI(document, child, true);
					if (parent != null) {
						parent.Add(element);
					}
				}
			}
		}

		/// <summary>
		/// Each callback from here on passes its arguments straight to the matching Fire method on
		/// the owner and does nothing when the owner is not a CSS.
		/// </summary>
		public override async Task A(int statusCode, string description) {
		
			if (events != null) {
				events.FireConnected(statusCode, description);
			}
		}

		public override void L(string connectionEvent, int statusCode, string description, string extra) {
		
			if (events != null) {
				events.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		
		public override async Task j(int statusCode, string description) {
		
			if (events != null) {
				events.FireDisconnected(statusCode, description);
			}
		}
		
		public override void kO(int direction) {
		
			if (events != null) {
				events.FireStartTransfer(direction);
			}
		}

		/// <summary>
		/// The third argument comes from the gfc entry for this direction, computed from the byte
		/// count.
		/// </summary>
		public override void A(int direction, long bytesTransferred, byte[] text) {
		
			if (events != null) {
				events.FireTransfer(direction, bytesTransferred, gfc[direction].e(bytesTransferred), text);
			}
		}
		
		public override void kb(int direction) {
		
			if (events != null) {
				events.FireEndTransfer(direction);
			}
		}
		
		public override void m(int errorCode, string description) {
		
			if (events != null) {
				events.FireError(errorCode, description);
			}
		}
		
		public override void O(string field, string value) {
		
			if (events != null) {
				events.FireHeader(field, value);
			}
		}
		
		public override void b(string location, bool[] accept) {
			if (events != null) {
				events.FireRedirect(location, accept);
			}
		}
		
		public override void I(string name, string value, string expires, string domain, string path, bool secure) {
		
			if (events != null) {
				events.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}
		
		public override void G(string httpVersion, int statusCode, string description) {
		
			if (events != null) {
				events.FireStatus(httpVersion, statusCode, description);
			}
		}

		public override void N(int logLevel, string message, string logType) {
		
			if (events != null) {
				events.FireLog(logLevel, message, logType);
			}
		}

		/// <summary>
		/// OPML header and outline callbacks are passed on to the owner's events in the same way.
		/// </summary>
		public void II(string name, string value) {
		
			if (events != null) {
				events.FireOPMLHeader(name, value);
			}
		}

		public void E(int level, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string
			created, string description, string other) {
			
			if (events != null) {
				events.FireOPMLOutline(level, text, type, title, url, xmlUrl, htmlUrl, created, description, other);
			}
		}
		
		/// <summary>
		/// The callbacks below, apart from qk, ignore their input.
		/// </summary>
		public void qE(string text) {
		}

		public void qS(string text) {
		}

		public void W(string first, string second, string third, bool flag) {
		}

		public void qm(string text) {
		}

		public void mx(string name, string[] values) {
		}

		public void qI(string text) {
		}

		public void qq(string text) {
		}

		/// <summary>
		/// Each call appends one processing instruction followed by CRLF. Since km clears the
		/// prolog before Parse loads the document, Assemble then writes these instructions in place
		/// of the default declaration.
		/// </summary>
		public void qk(string instruction) {
			
			xmlProlog = xmlProlog + "<?" + instruction + "?>\r\n";
		}

		public void mL(string first, string second) {
		}

		public void j(string first, string second, string third, bool flag) {
		}

		public void mU(string first, string second) {
		}
	} //End class
} //End namespace
