/*
 * Keeps an RSS feed as a channel (`MTJ`), an item list of `MTd`, namespace declarations and raw
 * bytes in `rssData`. Input goes through `A`, `QA` or `Y` into `rssData` and then `ParseFeed`,
 * which picks the declared encoding, resets all state through `TC` and rebuilds the channel and
 * items. Output goes through `h()`, which calls `BuildFeed` only when `dirty` is set or an item
 * has `wiq` raised, then decodes `rssData`. Path names such as "item[2]/guid@isPermaLink" are
 * resolved by `SplitPath` and `ResolveElement`. Connection, transfer and OPML events are relayed
 * to the owning `Mgu` when one is present.
 */
using System;
using ipw240P;
using System.Collections;
using System.Windows.Forms;
using nsoftware.IPWorks;

namespace ipw240P {
internal sealed class MWz : MNJ, MgJ, MLV {
  /// <summary>
  /// `Versions` is indexed by `rssVersion`. `ParseFeed` matches the root's version attribute
  /// against it, and `BuildFeed` writes `Versions[rssVersion]`. Index 0 is the empty string, which
  /// leaves the version attribute out.
  /// </summary>
  static MWz() {
    Versions = new String[]{"", "0.91", "0.92", "2.0"};
versionFlags = new int[]{0, 1, 2, 4};
channelElementRules = new Hashtable();
channelAttributeRules = new Hashtable();
itemAttributeRules = new Hashtable();
itemElementRules = new Hashtable();
euI.V(channelElementRules, "title", (Object)new MWL(1, 1));
euI.V(channelElementRules, "link", (Object)new MWL(1, 1));
euI.V(channelElementRules, "description", (Object)new MWL(1, 1));
euI.V(channelElementRules, "language", (Object)new MWL(1, 1));
euI.V(channelElementRules, "copyright", (Object)new MWL(1, 0));
euI.V(channelElementRules, "managingEditor", (Object)new MWL(1, 0));
euI.V(channelElementRules, "webMaster", (Object)new MWL(1, 0));
euI.V(channelElementRules, "pubDate", (Object)new MWL(1, 0));
euI.V(channelElementRules, "lastBuildDate", (Object)new MWL(1, 0));
euI.V(channelElementRules, "docs", (Object)new MWL(1, 0));
euI.V(channelElementRules, "ttl", (Object)new MWL(4, 0));
euI.V(channelElementRules, "generator", (Object)new MWL(4, 0));
euI.V(channelElementRules, "rating", (Object)new MWL(1, 0));
euI.V(channelElementRules, "skipHours", (Object)new MWL(1, 0));
euI.V(channelElementRules, "skipDays", (Object)new MWL(1, 0));
euI.V(channelElementRules, "category", (Object)new MWL(4, 0));
euI.V(channelElementRules, "cloud", (Object)new MWL(2, 0));
euI.V(channelElementRules, "image/description", (Object)new MWL(1, 1));
euI.V(channelElementRules, "image/url", (Object)new MWL(1, 1));
euI.V(channelElementRules, "image/title", (Object)new MWL(1, 1));
euI.V(channelElementRules, "image/link", (Object)new MWL(1, 1));
euI.V(channelElementRules, "image/width", (Object)new MWL(1, 0));
euI.V(channelElementRules, "image/height", (Object)new MWL(1, 0));
euI.V(channelElementRules, "textInput/title", (Object)new MWL(1, 1));
euI.V(channelElementRules, "textInput/description", (Object)new MWL(1, 1));
euI.V(channelElementRules, "textInput/name", (Object)new MWL(1, 1));
euI.V(channelElementRules, "textInput/link", (Object)new MWL(1, 1));
euI.V(itemElementRules, "title", (Object)new MWL(1, 1));
euI.V(itemElementRules, "description", (Object)new MWL(1, 1));
euI.V(itemElementRules, "link", (Object)new MWL(1, 0));
euI.V(itemElementRules, "author", (Object)new MWL(4, 0));
euI.V(itemElementRules, "comments", (Object)new MWL(4, 0));
euI.V(itemElementRules, "pubDate", (Object)new MWL(4, 0));
euI.V(itemElementRules, "source", (Object)new MWL(2, 0));
euI.V(itemElementRules, "category", (Object)new MWL(2, 0));
euI.V(itemElementRules, "guid", (Object)new MWL(4, 0));
euI.V(itemElementRules, "enclosure", (Object)new MWL(2, 0));
  }
	private static String[] Versions;
	private static int[] versionFlags;
	private static Hashtable channelElementRules;
	private static Hashtable channelAttributeRules;
	private static Hashtable itemAttributeRules;
	private static Hashtable itemElementRules;
	private MTJ channel = new MTJ();
	private eaa namespaces = new eaa();
	private eaa items = new eaa();
	/// <summary>
	/// -1 means no limit. Otherwise `ParseElements` keeps only the first `maxItems` items it meets.
	/// </summary>
	private int maxItems = -1;
	private int rssVersion = 0;
	private String xmlProlog = "";
	private byte[] rssData = euP.xtg;
	/// <summary>
	/// Raised by setters that change the feed, and cleared by `BuildFeed`, `ParseFeed` and `TC`.
	/// Items track their own changes through `wiq`, which `IsDirty` checks as well.
	/// </summary>
	private bool dirty = false;
	private MIy xmlReader = null;
	private MPr opmlParser = null;
	private bool checkContentType = true;
	public Int32 W = 0;
	private Mgu owner = null;
	/// <summary>
	/// Events are relayed only when the owner is an `Mgu`. UTF-8 is set as the starting encoding,
	/// and `TC` then puts every field into its reset state. An `euS` thrown by that reset is
	/// swallowed.
	/// </summary>
	public MWz(Object owner, Object context) : base(owner, context) {
		if( owner is Mgu) {
			this.owner = (Mgu) owner;
		}
		base.IQ((long)(0));
		this.xmlReader = new MIy(this, context);
		xts.X("UTF-8");
		this.opmlParser = new MPr(this, context);
		try {
			TC();
		}
		catch(euS) {

		}
	}
	public override void WE(bool disposing) {
		if(this.xmlReader != null)
			this.xmlReader.Dispose();
		if(this.opmlParser != null)
			this.opmlParser.Dispose();
		base.WE(disposing);
	}
	public void A(String data) {
		this.rssData = euT.JL(data);
		ParseFeed();
	}
	/// <summary>
	/// If rebuilding throws `euS`, the exception's text replaces `rssData`, so the returned string
	/// is that message rather than a feed.
	/// </summary>
	public String h() {
		if(IsDirty()) {
			try {
				BuildFeed();
			}
			catch(euS ex) {
				this.rssData = euT.JL(ex.X());
			}
		}
		return xts.c(this.rssData);
	}
	/// <summary>
	/// Any item with `wiq` raised counts. Newly added items raise it in their constructor, so
	/// adding an item always triggers a rebuild.
	/// </summary>
	private Boolean IsDirty() {
		if(dirty)
			return true;
		for(int i = 0; i < items.Count; i++) {
			if(this.GetItem(i).wiq)
				return true;
		}
		return false;
	}
	/// <summary>
	/// Accepts 0 to 3, matching the indexes of `Versions`. For example, 3 writes version "2.0", and
	/// 0 leaves the attribute out.
	/// </summary>
	public void g(int version) {
		if(version < 0 || version > 3)
			throw new euS(230, "Invalid RSS version.");
		rssVersion = version;
		dirty = true;
	}
	public int Y() {
		return rssVersion;
	}
	public MIr J(int index) {
		b(index);
		return (MIr)namespaces[index];
	}
	/// <summary>
	/// Throws for an out-of-range index. A null slot is filled with a new `MIr`, so `J` never
	/// returns null.
	/// </summary>
	internal void b(int index) {
		if(index < 0 || index >= namespaces.Count)
			throw new euS(232, "Invalid array index.");
		if(namespaces[index] == null) {
			namespaces.l(new MIr(), index);
		}
	}
	public eaa g() {
		return namespaces;
	}
	public MTJ i() {
		return this.channel;
	}
	public void R(MTJ value) {
		this.channel = value;
	}
	public eaa m() {
		return items;
	}
	public int s() {
		return items.Count;
	}
	private void CheckItemIndex(int index) {
		if(index < 0 || index >= items.Count)
			throw new euS(232, "Invalid array index.");
	}
	private MTd GetItem(int index) {
		CheckItemIndex(index);
		return (MTd)items[index];
	}
	public void l(int format) {
		if(format == 0 || format == 1) {
			W = format;
		}
		else {
			throw new euS(202, "Invalid value for ValueFormat.");
		}
	}
	public int b() {
		return W;
	}
	/// <summary>
	/// `setting.h()` selects a read; a write returns "". Unrecognized names fall through to the
	/// base class. A read of "ItemAdditionalData" also falls through, because that branch requires
	/// a write. Out-of-range item indexes are silently ignored.
	/// </summary>
	protected internal override String WB(euk setting) {
		if(setting.P("ValueFormat")) {
			if(setting.h()) {
				return b().ToString();
			}
			else {
				l(setting.P());
			}
		}
		else if(setting.P("GetPropertyCount")) {
			return CountProperties(setting.g());
		}
		else if(setting.P("MaxItems")) {
			if(setting.h()) {
				return maxItems.ToString();
			}
			else {
				this.maxItems = setting.P();
			}
		}
		else if(setting.P("XMLProlog")) {
			if(setting.h()) {
				return this.xmlProlog;
			}
			else {
				this.xmlProlog = setting.R();
				this.dirty = true;
			}
		}
		else if(setting.P("ItemAdditionalData") && !setting.h()) {
			int index = setting.b();
			if(index >= 0 && index < items.Count) {
				((MTd)items[index]).ke(setting.R());
			}
		}
		else if(setting.P("CheckContentType")) {
			if(setting.h()) {
				return this.checkContentType.ToString();
			}
			else {
				this.checkContentType = setting.J();
			}
		}
		else {
			return base.WB(setting);
		}
		return "";
	}
	private String CountProperties(String path) {
		String[] parts = SplitPath(path);
		MTM element = ResolveElement(parts[0]);
		return element.V(parts[1]);
	}
	/// <summary>
	/// Returns the owner, the element and the attribute. "item[2]/enclosure@url" gives "item[2]",
	/// "enclosure" and "url". "title" gives "channel", "title" and "". A slash at position 0 also
	/// selects "channel" and keeps the whole path.
	/// </summary>
	private String[] SplitPath(String path) {
		String[] parts = new String[3];
		int pos = path.IndexOf("/", StringComparison.Ordinal);
		if(pos <= 0) {
			parts[0] = "channel";
			pos = 0;
		}
		else if(pos > 0) {
			parts[0] = euT.Sy(path, 0, pos);
			path = euT.JC(path, pos + 1);
		}
		pos = path.IndexOf("@", StringComparison.Ordinal);
		if(pos < 0) {
			parts[1] = path;
			parts[2] = "";
		}
		else {
			parts[1] = euT.Sy(path, 0, pos);
			parts[2] = euT.JC(path, pos + 1);
		}
		return parts;
	}
	/// <summary>
	/// Names starting with "image" or "textinput", in any case, get a "channel/" prefix. For
	/// example, "image/url" becomes owner "channel" with element key "image/url". Error 233 is
	/// thrown when the element or the attribute is missing.
	/// </summary>
	public String s(String name) {
		if(name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) || name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal)) {
			name = "channel/" + name;
		}
		String[] parts = SplitPath(name);
		MTM parent = ResolveElement(parts[0]);
		MTM element = parent.d(parts[1]);
		if(element == null) {
			throw new euS(233, "Invalid property name (" + name + ").");
		}
		if(parts[2].Length > 0) {
			String attribute = element.q(parts[2]);
			if(attribute == null) {
				throw new euS(233, "Invalid attribute name (" + name + ").");
			}
			return attribute;
		}
		else {
			return element.t();
		}
	}
	/// <summary>
	/// Resolves the name the same way as the getter. Setting `wiq` on the parent makes an item
	/// serialize again instead of reusing its cached XML.
	/// </summary>
	public void R(String name, String value) {
		if(name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) || name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal)) {
			name = "channel/" + name;
		}
		String[] parts = SplitPath(name);
		MTM parent = ResolveElement(parts[0]);
		MTM element = parent.d(parts[1]);
		if(element == null) {
			throw new euS(233, "Invalid property name (" + name + ").");
		}
		if(parts[2].Length > 0) {
			element.X(parts[2], value);
		}
		else {
			element.k(value);
		}
		dirty = true;
		parent.wiq = true;
	}
	public void i(String url) {
		Sv(url);
		this.rssData = euT.V(JZ());
	}
	public override void Sr(String url) {
		gp(xts.i(h()));
		base.Sr(url);
		this.rssData = euT.V(JZ());
	}
	/// <summary>
	/// The Atom check runs after the download and before any parsing, so a rejected response leaves
	/// the fetched bytes in `rssData` but leaves the parsed state unchanged.
	/// </summary>
	public void Y(String url) {
		i(url);
		if(checkContentType && euT.JJ(Jw(), "application/atom+xml")) {
			throw new euS(230, "Cannot parse Atom data.");
		}
		ParseFeed();
	}
	public void s(String title, String description, String link) {
		h(0, title, description, link);
	}
	/// <summary>
	/// An empty list accepts only index 0. Otherwise the index must be between 0 and the count
	/// minus 1. For example, with 3 items index 3 is rejected, so this call cannot insert at the
	/// end of a non-empty list.
	/// </summary>
	public void h(int index, String title, String description, String link) {
		if(index < 0 || (this.s() > 0 && index >= this.s()))
			throw new euS(202, "Index must be between 0 and ItemCount.");
		items.s(new MTd(title, description, link), index);
		dirty = true;
	}
	/// <summary>
	/// The arguments reach `MIr` in the order (second, first).
	/// </summary>
	public void m(String first, String second) {
		this.namespaces.Add(new MIr(second, first));
		dirty = true;
	}
	/// <summary>
	/// Version 3 means "2.0". `ValueFormat` returns to 0, the reader and the OPML parser are reset,
	/// the prolog is emptied and `Wp(60)` is applied.
	/// </summary>
	public override void TC() {
		this.channel.SZ();
		this.items.Clear();
		this.rssData = euP.xtg;
		this.rssVersion = 3;
		this.namespaces.Clear();
		this.xmlReader.LD();
		this.xmlReader.GB(true);
		this.xmlProlog = "";
		this.dirty = false;
		l(0);
		this.opmlParser.h();
		base.Wp(60);
	}
	public String k(String source) {
		return this.opmlParser.R(source);
	}
	public void z(String source) {
		this.opmlParser.u(source);
	}
	/// <summary>
	/// Reads the file in 16 KB chunks. A read failure becomes error 305, while failures on close
	/// are ignored. Parsing runs only after the whole file has been read.
	/// </summary>
	public void QA(String fileName) {
		euL content = new euL();
		eax stream = null;
		try {
			stream = (eax)(new ear((System.IO.Stream)(new eag(fileName))));
			byte[] buffer = new byte[16384];
			int count = 0;
			while((count = stream.Br(buffer, 0, buffer.Length)) > 0) {
				content.V(buffer, 0, count);
			}
		}
		catch(System.IO.IOException) {
			throw new euS(305, "Can't read file \"" + fileName + "\".");
		}
		finally {
			if(stream != null) {
				try {
					stream.WL();
				}
				catch(System.IO.IOException) {
				}
			}
		}
		this.rssData = content.Y();
		ParseFeed();
	}
	/// <summary>
	/// Writes the same encoded text that `h()` returns, which rebuilds the feed first if needed. A
	/// write failure becomes error 304.
	/// </summary>
	public void Qg(String fileName) {
		eax stream = null;
		try {
			stream = (eax)(new eay((System.IO.Stream)(new eaL(fileName))));
			byte[] data = xts.i(h());
			stream.pM(data, 0, data.Length);
		}
		catch(System.IO.IOException) {
			throw new euS(304, "Can't write to file \"" + fileName + "\".");
		}
		finally {
			if(stream != null) {
				try {
					stream.WL();
				}
				catch(System.IO.IOException) {
				}
			}
		}
	}
	/// <summary>
	/// "channel" selects the channel. Any other name must be "item" followed directly by "[n]",
	/// with n counted from 1, so "item[1]" is index 0. A bare "item" throws 232, and "itemX" throws
	/// 233.
	/// </summary>
	private MTM ResolveElement(String name) {
		if(euT.JJ(name, "channel")) {
			return channel;
		}
		else if(!name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("item", StringComparison.Ordinal)) {
			throw new euS(233, "Invalid property name (" + name + ").");
		}
		else {
			int index = -1;
			if(name.Length > 4) {
				if(name[4] != '[') {
					throw new euS(233, "Invalid property name (" + name + ").");
				}
				index = name.IndexOf("]", 4, StringComparison.Ordinal);
			}
			if(index > -1) {
				index = int.Parse(euT.Sy(name, 5, index)) - 1;
			}
			else {
				throw new euS(232, "Invalid array index.");
			}
			return (MTM)items[index];
		}
	}
	/// <summary>
	/// Output order is: the prolog (the custom one with CRLF ensured, or the default UTF-8
	/// declaration), the `&lt;rss` tag with version and namespace attributes, the channel's `c`,
	/// `xD`, `LD` and `LU`, the items, and finally `channel.b`. A changed item gets the current
	/// `ValueFormat` through `z` and is serialized again; an unchanged item contributes its cached
	/// XML. An empty generator is filled in first.
	/// </summary>
	private void BuildFeed() {
		String versionAttribute = rssVersion != 0 ? "version=\"" + Versions[rssVersion] + "\"" : "";
		if(channel.OB().Equals("")) {
			channel.n("IPWorks Version 7.0 RSS Component");
		}
		eaT output = new eaT();
		if(xmlProlog != null && xmlProlog.Length > 0) {
			output.aj(xmlProlog);
			if(!xmlProlog.EndsWith("\r\n", StringComparison.Ordinal)) {
				output.aj("\r\n");
			}
		}
		else {
			output.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
		}
		output.aj("<rss " + versionAttribute);
		for(int i = 0; i < namespaces.Count; i++) {
			MIr ns = J(i);
			output.aj(" xmlns");
			if(ns.X().Length > 0) {
				output.aj(":");
				output.aj(ns.X());
			}
			output.aj("=\"");
			output.aj(ns.V());
			output.aj("\"");
		}
		output.aj(">\r\n");
		channel.c(output);
		channel.xD(output);
		channel.LD(output);
		channel.LU(output);
		for(int i = 0; i < items.Count; i++) {
			if(GetItem(i).wiq) {
				((MTM)items[i]).z(b());
				((MTM)items[i]).SV(output);
			}
			else {
				output.aj(GetItem(i).b());
			}
		}
		channel.b(output);
		output.aj("");
		this.rssData = euT.JL(output.Y());
		dirty = false;
	}
	/// <summary>
	/// Only an encoding attribute that lies inside the `&lt;?xml` declaration, before its first
	/// '&gt;', is used. For example, with encoding="iso-8859-1" the value is read up to the next
	/// quote, `xts` switches to it, and the bytes are decoded again. `TC` empties `rssData`, so the
	/// raw bytes are saved before the reset and restored after it. A fixed three-character prefix
	/// is stripped before parsing.
	/// </summary>
	private void ParseFeed() {
		String text = xts.c(rssData);
		int prologStart = text.IndexOf("<?xml", StringComparison.Ordinal);
		int encodingStart = text.IndexOf("encoding=\"", StringComparison.Ordinal);
		encodingStart = encodingStart > 0 ? encodingStart + 10 : encodingStart;
		if(prologStart >= 0 && encodingStart > 0 && encodingStart < text.IndexOf(">", prologStart, StringComparison.Ordinal)) {
			String encoding = euT.Sy(text, encodingStart, text.IndexOf("\"", encodingStart, StringComparison.Ordinal));
			xts.X(encoding);
			text = xts.c(rssData);
		}
		byte[] raw = euT.V(rssData);
		TC();
		rssData = raw;
		if(text != null && text.Length > 0) {
			if(text.StartsWith("ȹƇƑ", StringComparison.Ordinal))
				text = euT.JC(text, "ȹƇƑ".Length);
			xmlReader.HH(text);
			rssVersion = 3;
			xmlReader.GC("/");
			namespaces = xmlReader.Ln();
			String version = xmlReader.Hv("version");
			for(int i = 0; i < Versions.Length; i++) {
				if(Versions[i].Equals(version)) {
					rssVersion = i;
				}
			}
			// `rssVersion` stays at 3 when no entry in `Versions` matches the version attribute.
			ParseElements(null, xmlReader.xbx);
		}
		dirty = false;
	}
	/// <summary>
	/// Children of image and textInput are added to the channel as well, which yields keys such as
	/// "image/url". An item beyond `maxItems` is still built and parsed but not stored. Unknown
	/// elements join their parent; at the top level the parent is null, so they are dropped.
	/// </summary>
	private void ParseElements(MTM parent, MIB node) {
		for(MIB child = node.e(); child != null; child = child.l()) {
			String name = child.A();
			MTM element = null;
			if(euT.JJ(name, "channel")) {
				channel.i(xmlReader, child, false);
				ParseElements((MTM)(channel), child);
			}
			else if(euT.JJ(name, "image")) {
				ParseElements((MTM)(channel), child);
			}
			else if(euT.JJ(name, "textInput")) {
				ParseElements((MTM)(channel), child);
			}
			else if(euT.JJ(name, "item")) {
				element = new MTd(xmlReader, child, false);

				if(maxItems == -1 || items.Count < maxItems) {
					items.Add((Object)element);
				}
				ParseElements(element, child);
			}
			else {
				element = new MTM(xmlReader, child, true);
				if(parent != null) {
					parent.Add(element);
				}
			}
		}
	}
	/// <summary>
	/// This handler and the ones after it pass the call on to the owner when there is one;
	/// otherwise the call has no effect.
	/// </summary>
	public override void QB(int statusCode, String description) {
		if(this.owner != null)
			this.owner.FireConnected(statusCode, description);
	}
	public override void NN(String connectionEvent, int statusCode, String description, String extra) {
		if(this.owner != null) {
			this.owner.FireConnectionStatus(connectionEvent, statusCode, description);
		}
	}
	public override void QQ(int statusCode, String description) {
		if(this.owner != null) {
			this.owner.FireDisconnected(statusCode, description);
		}
	}
	public override void WT(int direction) {
		if(this.owner != null) {
			this.owner.FireStartTransfer(direction);
		}
	}
	public override void BT(int direction, long bytesTransferred, byte[] text) {
		if(this.owner != null) {
			// The value passed on is computed as `vnm[direction].X(bytesTransferred)`.
			this.owner.FireTransfer(direction, bytesTransferred, this.vnm[direction].X(bytesTransferred), text);
		}
	}
	public override void WW(int direction) {
		if(this.owner != null) {
			this.owner.FireEndTransfer(direction);
		}
	}
	public override void FireError(int errorCode, String description) {
		if(this.owner != null) {
			this.owner.FireError(errorCode, description);
		}
	}
	public override void Qp(String field, String value) {
		if(this.owner != null) {
			this.owner.FireHeader(field, value);
		}
	}
	public override void QE(String location, Boolean[] accept) {
		if(this.owner != null) {
			this.owner.FireRedirect(location, accept);
		}
	}
	public override void jM(String name, String value, String expires, String domain, String path, Boolean secure) {
		if(this.owner != null) {
			this.owner.FireSetCookie(name, value, expires, domain, path, secure);
		}
	}
	public override void BW(String httpVersion, int statusCode, String description) {
		if(this.owner != null) {
			this.owner.FireStatus(httpVersion, statusCode, description);
		}
	}
	public override void BS(int logLevel, String message, String logType) {
		if(this.owner != null) {
			this.owner.FireLog(logLevel, message, logType);
		}
	}
	public void Dp(String field, String value) {
		if(this.owner != null) {
			this.owner.FireOPMLHeader(field, value);
		}
	}
	public void N(int level, String value1, String value2, String value3, String value4, String value5, String value6, String value7, String value8, String value9) {
		if(this.owner != null) {
			this.owner.FireOPMLOutline(level, value1, value2, value3, value4, value5, value6, value7, value8, value9);
		}
	}
	/// <summary>
	/// These callbacks are accepted and ignored.
	/// </summary>
	public void SQ(String value) { }
	public void SW(String value) { }
	public void NE(String value1, String value2, String value3, Boolean flag) { }
	public void SD(String value) { }
	public void QO(String value, String[] values) { }
	public void SC(String value) { }
	public void SS(String value) { }
	/// <summary>
	/// Each instruction is added to `xmlProlog` as `&lt;?...?&gt;` plus CRLF. Because the prolog is
	/// then non-empty, `BuildFeed` writes it in place of the default declaration.
	/// </summary>
	public void ST(String instruction) {
		xmlProlog += ("<?" + instruction + "?>\r\n");
	}
	public void Qx(String value1, String value2) { }
	public void Np(String value1, String value2, String value3, Boolean flag) { }
	public void QS(String value1, String value2) { }
}
}
