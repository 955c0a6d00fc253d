/*
 * Models one RSS item as path-keyed values on `MTM`. It also keeps `itemXml`, the item's XML text,
 * which is either rebuilt or reused. While `wiq` is true, `b()` serializes the elements again.
 * After `k` or the parsing constructor, `itemXml` holds the text as loaded, and `MWz.BuildFeed`
 * writes it verbatim for items whose `wiq` is false. The guid's isPermaLink attribute is kept in
 * step with the local `isPermaLink` flag. `additionalData` is raw text appended after the item's
 * element output.
 */
using System;
namespace ipw240P {
internal sealed class MTd : MTM {
	public MTd() : this("", "", "") {
	}
	public MTd(String title, String description) : this(title, description, "") {
	}
	public MTd(String title, String description, String link) : base("item", "") {
		base.wiq = true;
		kB(title);
		i(description);
		c(link);
	}
	/// <summary>
	/// `itemXml` caches the serialized item. `additionalData` is written unescaped by `xD`.
	/// `isPermaLink` starts as true, so a guid set through `u` is marked "true" unless `t(false)`
	/// ran first.
	/// </summary>
	private String itemXml = "";
	private String additionalData = "";
	private Boolean isPermaLink = true;
	/// <summary>
	/// When `wiq` is set, this serializes the item through `SV` into a fresh buffer and caches the
	/// result. Otherwise it returns the cached text. It does not clear `wiq`, so every call on a
	/// changed item serializes it again.
	/// </summary>
	public String b() {
		if(wiq) {
			eaT output = new eaT();
			SV(output);
			this.itemXml = output.Y();
		}
		return itemXml;
	}
	/// <summary>
	/// Resets through `SZ` first. When `euT.JD(xml)` holds, the string is stored without parsing.
	/// Otherwise it is parsed: the root is applied to this item and each top-level child becomes an
	/// `MTM`. In both cases `wiq` ends false, so `b()` returns `xml` unchanged until the item is
	/// modified.
	/// </summary>
	public void k(String xml) {
		SZ();
		if(euT.JD(xml)) {
			this.itemXml = xml;
			this.wiq = false;
		}
		else {
			MIy reader = new MIy(this, new Object());
			reader.X(xml, true);
			MIB root = reader.xbx;
			i(reader, root, false);
			for(MIB child = root.e(); child != null; child = child.l()) {
				MTM element = new MTM(reader, child, true);
				if(element != null)
					this.Add(element);
			}
			this.itemXml = xml;
			this.wiq = false;
		}
	}
	/// <summary>
	/// Used by `MWz.ParseElements`. It rebuilds the `&lt;item` start tag with the node's namespace
	/// declarations, then adds the inner content from `reader.k` and a closing tag. For example,
	/// prefix "dc" with URI u gives ` xmlns:dc="u"`, and an empty prefix gives ` xmlns="u"`.
	/// </summary>
	internal MTd(MIy reader, MIB node, Boolean flag) : base(reader, node, flag) {
		eaT output = new eaT("<item");
		eaa namespaces = node.Q;
		for(int i = 0; i < namespaces.Count; i++) {
			MIr ns = (MIr)namespaces[i];
			if(ns.X().Length > 0) {
				output.aj(" xmlns:" + ns.X() + "=\"" + ns.V() + "\"");
			}
			else {
				output.aj(" xmlns=\"" + ns.V() + "\"");
			}
		}
		output.aj(">" + reader.k(node.xbj, node.I) + "</item>");
		itemXml = output.Y();
	}
	public String X() {
		return base.X("author");
	}
	public String h() {
		return base.X("category");
	}
	public String m() {
		return base.X("category@domain");
	}
	public String R() {
		return base.X("comments");
	}
	public String g() {
		return base.X("description");
	}
	public String J() {
		return base.X("enclosure@length");
	}
	public String P() {
		return base.X("enclosure@type");
	}
	public String k() {
		return base.X("enclosure@url");
	}
	public String s() {
		return base.X("guid");
	}
	/// <summary>
	/// A non-empty attribute overrides the stored flag and is saved back into it. Only the exact
	/// text "true" yields true, so "True" or "1" gives false.
	/// </summary>
	public Boolean e() {
		if(base.X("guid@isPermaLink").Length > 0) {
			this.isPermaLink = base.X("guid@isPermaLink").Equals("true");
		}
		return isPermaLink;
	}
	public String l() {
		return base.X("link");
	}
	public String z() {
		return base.X("pubDate");
	}
	public String fb() {
		return base.X("source");
	}
	public String ff() {
		return base.X("source@url");
	}
	public String fX() {
		return base.X("title");
	}
	public void e(String value) {
		this.g("author", value);
	}
	public void V(String value) {
		this.g("category", value);
	}
	public void q(String value) {
		this.g("category@domain", value);
	}
	public void w(String value) {
		this.g("comments", value);
	}
	public void i(String value) {
		this.g("description", value);
	}
	public void X(String value) {
		this.g("enclosure@length", value);
	}
	public void A(String value) {
		this.g("enclosure@type", value);
	}
	public void g(String value) {
		this.g("enclosure@url", value);
	}
	/// <summary>
	/// An empty guid clears the attribute. Any other guid writes the current flag, so `t(false)`
	/// called earlier produces "false" here.
	/// </summary>
	public void u(String value) {
		this.g("guid", value);
		if(value.Length == 0) {
			this.g("guid@isPermaLink", "");
		}
		else {
			this.g("guid@isPermaLink", isPermaLink ? "true" : "false");
		}
	}
	/// <summary>
	/// The attribute is written only when a guid already exists. Without one, the flag is simply
	/// stored until `u` is called.
	/// </summary>
	public void t(Boolean value) {
		this.isPermaLink = value;
		if(s().Length > 0)
			this.g("guid@isPermaLink", value ? "true" : "false");
	}
	public void c(String value) {
		this.g("link", value);
	}
	public void R(String value) {
		this.g("pubDate", value);
	}
	public void kO(String value) {
		this.g("source", value);
	}
	public void kk(String value) {
		this.g("source@url", value);
	}
	public void kB(String value) {
		this.g("title", value);
	}
	/// <summary>
	/// Raises `wiq` so that `MWz.BuildFeed` serializes the item again instead of reusing its cached
	/// XML.
	/// </summary>
	public void ke(String value) {
		this.additionalData = value;
		base.wiq = true;
	}
	/// <summary>
	/// After the children are copied, `ke` passes on the additional data and also marks the clone
	/// as changed.
	/// </summary>
	public override object Clone() {
		MTd copy = new MTd();
		for(int i = 0; i < this.F(); i++) {
			if(ay(i) is System.ICloneable) {
				copy.Add(((MTM)ay(i)).Clone());
			}
			else {
				copy.Add(ay(i));
			}
		}
		copy.ke(this.additionalData);
		return copy;
	}
	/// <summary>
	/// The additional data follows the base element output verbatim, with CRLF appended, and only
	/// when it is non-empty.
	/// </summary>
	public override void xD(eaT output) {
		base.xD(output);
		if(this.additionalData.Length > 0)
			output.aj(this.additionalData + "\r\n");
	}
}
}
