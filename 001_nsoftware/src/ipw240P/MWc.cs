/*
 * Sends a request through the base class, then parses the response body as XML with whx or as JSON
 * with jsonParser, chosen by content type. O records which parser holds the current document, and
 * most accessors dispatch on it; XML-only ones return empty values in JSON mode. When xPath is
 * set, parsing ends by moving to that path and throwing an euS with code 0 that carries the
 * current text. Transfer events and parser callbacks are forwarded to owner when it is an MgV.
 */
using System;
using ipworks;
namespace ipw240P {
internal sealed class MWc : MNJ , MLV , Mck { 
protected internal MIy whx;
private Moc jsonParser;
private MgV owner;
private string xPath;
/// <summary>
/// True after g (XML parse) and false after X (JSON parse).
/// </summary>
protected internal bool O = true;
/// <summary>
/// Kept in 0..3 by g(int). The XML parser gets 0 for values up to 1 and 1 above that; the JSON
/// parser gets the raw value.
/// </summary>
private int stringProcessingOptions = 0;
public MWc(object af, object ai) : base(af, ai) { 
  if (af is MgV) owner = (MgV)af;
  whx = new MIy(this, xtx); 
  jsonParser = new Moc(this, xtx); 
// Errors from the initial reset are ignored during construction.
try { TC(); } catch (euS ) {} }
public override void WE(bool af) { if (whx != null) whx.Dispose(); if (jsonParser != null) jsonParser.Dispose(); base.WE(af); }
/// <summary>
/// Looks up a setting by name: af.h() true means read and return the value, otherwise it sets it
/// and "" is returned. "ParseJSON" acts only on set. Unknown names go to the base class.
/// </summary>
protected internal override string WB(euk af) {
  if (af.P("From")) {
    if (af.h()) return JL() ?? "";
    IC(af.g());
  }
else if (af.P("CacheContent")) {
    if (af.h()) return whx.LU().ToString() ?? "";
    whx.HL(af.J());
  }
else if (af.P("ParseJSON")) {
    if (!af.h()) this.X();
  }
else if (af.P("AttachedFile")) {
    if (af.h()) return ((Moo)this).V();
    ((Moo)this).X(af.R());
  }
else if (af.P("StringProcessingOptions")) {
    if (af.h()) return V().ToString() ?? "";
    this.g(af.P());
  }
  else return base.WB(af);
  return "";
}

public override void TC() { this.IQ(-1); xPath = ""; stringProcessingOptions = 0;  gp(euP.xtg);
  base.SL(4); this.go("text/xml");
  Wp(60); whx.LD(); jsonParser.SS(); }
public override void Sv(string af) { Dp(af, 1); }
public override void SG(string af) { Dp(af, 2); }
public override void Sr(string af) { Dp(af, 5); }
/// <summary>
/// Any error from the request itself is held in aj so the body still gets parsed. A parse error is
/// thrown only if the request succeeded; otherwise the request error is thrown afterwards.
/// </summary>
private void Dp(string af, int ai) {
euS aj = null;
this.WS(af);
try { this.SL(ai); }
  catch (euS ap) { aj = ap; }
try { 
    // The match is ordinal and case-sensitive, so "text/xml" selects XML, "application/json"
    // selects JSON, and "Application/JSON" falls through to the raw-text branch.
    if (this.Jw().IndexOf("xml", StringComparison.Ordinal) >= 0) {
      this.g();
    }
    else if (this.Jw().IndexOf("json", StringComparison.Ordinal) >= 0) {
      this.X();
    }
    else { this.SQ(euT.JX(this.JZ(), this.SW())); }
  }
  catch (euS av) {
    if (aj == null) throw av;
  }
if (aj != null) throw aj;
}
protected internal void g() {
O = true;
whx.LD(); 
whx.HN(this.stringProcessingOptions <= 1 ? 0 : 1);
whx.HH(euT.Jk(JZ()));
if (this.xPath.Length > 0) {
  // A path that GQ does not report as present is ignored, and no exception is thrown.
  if (whx.GQ(this.xPath)) {
    whx.GC(this.xPath);
    throw new euS(0, whx.Wc());
  }
}
}
private void X() {
O = false;
jsonParser.SS();
jsonParser.xp(this.stringProcessingOptions);
jsonParser.xr(euT.Jk(JZ()));
if (this.xPath.Length > 0) {
  if (jsonParser.xv(this.xPath)) {
    jsonParser.xH(this.xPath);
    throw(new euS(0, jsonParser.OT()));
  }
}
}
public string b(string af) { return this.O ? whx.Hv(af) : ""; }
public bool X(string af) { return this.O ? whx.Hf(af) : jsonParser.xv(af); }
public bool h(string af) { return this.O ? whx.HI(af) : jsonParser.xG(af); }
public bool Y() { return whx.Lt(); }
public void m(bool af) { whx.Gp(af); }
public bool m() { return O ? whx.Lq() : jsonParser.SH(); }
/// <summary>
/// Applied to both parsers, so it holds whichever one is used next.
/// </summary>
public void R(bool af) { whx.GB(af); jsonParser.xN(af); }
public int V() { return this.stringProcessingOptions; }
  public void g(int af) { if (af < 0 || af > 3) throw new euS(202, "StringProcessingOptions may be set to 0, 1, 2, or 3."); this.stringProcessingOptions = af; }
public eaa s() { return (this.O ? whx.Ln() : new eaa()); }
/// <summary>
/// In JSON mode, each child becomes a new MIB whose name is child.V() and whose content is set from
/// child.LW().
/// </summary>
public eaa t() { 
  if (this.O) { return whx.Lj(); }
else {
  eaa children = jsonParser.Oy(); eaa result = new eaa();
  for (int i = 0; i < children.Count; i++) {
    MoI child = (MoI)children[i];
    MIB element = new MIB(null, "", child.V(), "", "", new eaa(), new eaa(), 0, 0);
    element.QY(child.LW()); result.Add(element);
  }
  return result;
}
}
public string o() { return (this.O ? whx.WR() : jsonParser.OB()); }
public string A() { return (this.O ? whx.WV() : ""); }
public string z() { return (this.O ? whx.Ws() : jsonParser.Op()); }
public string gf() { return (this.O ? whx.Wo() : jsonParser.OQ()); }
public void J(string af) { if (this.O) { whx.GC(af); } else { jsonParser.xH(af); } }
public string gg() { return (this.O ? whx.Wn() : ""); }
public string gI() { return (this.O ? whx.LH() : jsonParser.OC()); }
public string gU() { return (this.O ? whx.Wc() : jsonParser.OT()); }
public eaa gj() { return (this.O ? whx.Li() : new eaa()); }
public string gL() { return this.xPath; }
public void P(string af) { this.xPath = af; }

  public override void QB(int af, string ai) { if (owner != null) { owner.FireConnected(af, ai); } }
  public override void WT(int af) { if (owner != null) { owner.FireStartTransfer(af); } }
  public override void NB(int af, long ai, int aj, byte[] ap) { if (owner != null) { owner.FireTransfer(af, ai, aj, ap); } }
  public override void WW(int af) { if (owner != null) { owner.FireEndTransfer(af); } }
  public override void NN(string af, int ai, string aj, string ap) { if (owner != null) { owner.FireConnectionStatus(af, ai, aj); } }
  public override void QE(string af, bool[] ai) { if (owner != null) owner.FireRedirect(af, ai); }
  public override void QQ(int af, string ai) { if (owner != null) { owner.FireDisconnected(af, ai); } }
  /// <summary>
  /// Header and cookie events are suppressed once an error is recorded in xtt.
  /// </summary>
  public override void Qp(string af, string ai) { if (owner != null && xtt == null) { owner.FireHeader(af, ai); } }
  public override void jM(string af, string ai, string aj, string ap, string @as, bool at) { if (owner != null && xtt == null) { owner.FireSetCookie(af, ai, aj, ap, @as, at); } }
  
  public override void FireError(int af, string ai) { if (owner != null) { owner.FireError(af, ai); } }
  public override void BW(string af, int ai, string aj) { if (owner != null) { owner.FireStatus(af, ai, aj); } }
  public override void BS(int af, string ai, string aj) { if (owner != null) { owner.FireLog(af, ai, aj); } }
  public void SQ(string af) { if (owner != null) { owner.FireCharacters(af); } }
  public void SW(string af) { if (owner != null) { owner.FireComment(af); } }
  public void NE(string af, string ai, string aj, bool ap) { if (owner != null) { owner.FireEndElement(af, ai, aj, ap); } }
  /// <summary>
  /// The single-name form fires EndElement with empty strings and false for the other arguments.
  /// </summary>
  public void OL(string af) { if (owner != null) { owner.FireEndElement("", af, "", false); } }
  public void SD(string af) { if (owner != null) { owner.FireEndPrefixMapping(af); } }
  public void QO(string af, string[] ai) { if (owner != null) { owner.FireEvalEntity(af, ai); } }
  public void SC(string af) { if (owner != null) { owner.FireIgnorableWhitespace(af); } }
  public void SS(string af) { if (owner != null) { owner.FireMeta(af); } }
  public void ST(string af) { if (owner != null) { owner.FirePI(af); } }
  public void Qx(string af, string ai) { if (owner != null) { owner.FireSpecialSection(af, ai); } }
  public void Np(string af, string ai, string aj, bool ap) { if (owner != null) { owner.FireStartElement(af, ai, aj, ap); } }
  public void OZ(string af) { if (owner != null) { owner.FireStartElement("", af, "", false); } }
  public void QS(string af, string ai) { if (owner != null) { owner.FireStartPrefixMapping(af, ai); } }
public void SC() {}
public void ST() {}
}
}
