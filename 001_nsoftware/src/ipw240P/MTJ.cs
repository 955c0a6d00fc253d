/*
 * Models the RSS channel element as string values stored under path keys: a slash reaches into a
 * nested element and `@` names an attribute. Getters read those keys through `X` and setters write
 * them through `g`. Construction resets to defaults through `SZ`, fills title and description, and
 * raises `wiq`. `LD` and `LU` write the image and textInput blocks into an `eaT` buffer, and only
 * when all of their required values are present. `Clone` produces a fresh channel that carries
 * this one's children.
 */
using System;
namespace ipw240P {
internal sealed class MTJ : MTM {
	public MTJ() : this("", "") {
	}
	/// <summary>
	/// `SZ` runs before title and description are written so that its reset cannot wipe them, and
	/// `wiq` is raised so the channel counts as changed. The empty constructor passes empty
	/// strings, so a default channel has a blank title and description.
	/// </summary>
	public MTJ(String title, String description) : base("channel", "") {
		this.SZ();
		base.wiq = true;
		Lx(title);
		s(description);
	}
	/// <summary>
	/// Resets through the base class and then puts generator and docs back. A channel reset this
	/// way, as `MWz.TC` does on every reset, therefore always carries those two values.
	/// </summary>
	public override void SZ() {
		base.SZ();
		n("IPWorks Version 8.0 RSS Component");
		i("http://backend.userland.com/rss2");
	}
	public String OU() {
		return X("category");
	}
	public String Oj() {
		return X("category@domain");
	}
	public String OM() {
		return X("copyright");
	}
	public String ON() {
		return X("description");
	}
	public String Oy() {
		return X("docs");
	}
	public String OB() {
		return X("generator");
	}
	public String Op() {
		return X("image/description");
	}
	public String OE() {
		return X("image/height");
	}
	public String OQ() {
		return X("image/link");
	}
	public String OD() {
		return X("image/title");
	}
	public String OC() {
		return X("image/url");
	}
	public String OT() {
		return X("image/width");
	}
	public String OW() {
		return X("language");
	}
	public String OS() {
		return X("lastBuildDate");
	}
	public String OO() {
		return X("link");
	}
	public String Ox() {
		return X("managingEditor");
	}
	public String Ov() {
		return X("pubDate");
	}
	public String OH() {
		return X("skipDays");
	}
	public String OG() {
		return X("skipHours");
	}
	public String Or() {
		return X("textInput/description");
	}
	public String Oa() {
		return X("textInput/link");
	}
	public String Of() {
		return X("textInput/name");
	}
	public String OI() {
		return X("textInput/title");
	}
	public String OK() {
		return X("title");
	}
	public String OL() {
		return X("ttl");
	}
	public String OZ() {
		return X("webMaster");
	}
	public void R(String value) {
		this.g("category", value);
	}
	public void m(String value) {
		this.g("category@domain", value);
	}
	public void V(String value) {
		this.g("copyright", value);
	}
	public void s(String value) {
		this.g("description", value);
	}
	public void i(String value) {
		this.g("docs", value);
	}
	public void n(String value) {
		this.g("generator", value);
	}
	public void c(String value) {
		this.g("image/description", value);
	}
	public void o(String value) {
		this.g("image/height", value);
	}
	public void q(String value) {
		this.g("image/link", value);
	}
	public void t(String value) {
		this.g("image/title", value);
	}
	public void z(String value) {
		this.g("image/url", value);
	}
	public void LR(String value) {
		this.g("image/width", value);
	}
	public void LL(String value) {
		this.g("language", value);
	}
	public void LW(String value) {
		this.g("lastBuildDate", value);
	}
	public void Lf(String value) {
		this.g("link", value);
	}
	public void Lm(String value) {
		this.g("managingEditor", value);
	}
	public void LG(String value) {
		this.g("pubDate", value);
	}
	public void LK(String value) {
		this.g("skipDays", value);
	}
	public void LV(String value) {
		this.g("skipHours", value);
	}
	public void Lx(String value) {
		this.g("title", value);
	}
	public void Ls(String value) {
		this.g("ttl", value);
	}
	public void La(String value) {
		this.g("webMaster", value);
	}
	/// <summary>
	/// Writes an `&lt;image&gt;` block only when title, url and link are all non-empty. For
	/// example, title "Logo" with url set but link empty writes nothing at all. Description, height
	/// and width are optional. Height and width are appended as they stand, without `EscapeText`.
	/// </summary>
	public void LD(eaT output) {
		if(OD().Length != 0 && OC().Length != 0 && this.OQ().Length != 0) {
			output.aj("<image>\r\n<title>" + EscapeText(this.OD()) + "</title>\r\n");
			output.aj("<url>" + EscapeText(this.OC()) + "</url>\r\n");
			output.aj("<link>" + EscapeText(this.OQ()) + "</link>\r\n");
			if(Op().Length > 0)
				output.aj("<description>" + EscapeText(this.Op()) + "</description>\r\n");
			if(this.OE().Length > 0)
				output.aj("<height>" + this.OE() + "</height>\r\n");
			if(this.OT().Length > 0)
				output.aj("<width>" + this.OT() + "</width>\r\n");
			output.aj("</image>\r\n");
		}
	}
	/// <summary>
	/// Writes the block only when all four textInput values are non-empty; if any one is empty,
	/// nothing is written. Each value goes through `EscapeText`.
	/// </summary>
	public void LU(eaT output) {
		if(Or().Length != 0 && Oa().Length != 0 && Of().Length != 0 && OI().Length != 0) {
			output.aj("<textinput>\r\n<description>" + EscapeText(this.Or()) + "</description>\r\n");
			output.aj("<link>" + EscapeText(this.Oa()) + "</link>\r\n");
			output.aj("<name>" + EscapeText(this.Of()) + "</name>\r\n");
			output.aj("<title>" + EscapeText(this.OI()) + "</title>\r\n</textinput>\r\n");
		}
	}
	// Same rule as element text (MTM.xD): level 0 escapes, any other level writes verbatim.
	private String EscapeText(String value) {
		return wis == 0 ? Escape(value, false) : value;
	}
	/// <summary>
	/// The copy starts from a default channel, so it carries the defaults that `SZ` set. Each child
	/// of this channel is then appended: cloneable children are cloned through the `MTM` cast, and
	/// other children are added as the same object.
	/// </summary>
	public override object Clone() {
		MTJ copy = new MTJ();
		for(int i = 0; i < this.F(); i++) {
			if(ay(i) is System.ICloneable) {
				copy.Add(((MTM)ay(i)).Clone());
			}
			else {
				copy.Add(ay(i));
			}
		}
		return copy;
	}
}
}
