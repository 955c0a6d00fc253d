/*
 * Parses the text from bz() as XML with f or as JSON with jsonParser and forwards parser and
 * connection events to a JkB target. PP, Pe and Pd share doPut, which picks the parser from the
 * type that bJ() returns, and zsn records which parser ran last. Most queries read zsn and ask
 * that parser, giving empty strings or lists for XML-only data after a JSON parse. KX maps named
 * properties to these getters and setters.
 */
using System;
using ipw240p;

namespace ipw240p {
internal sealed class Jrq : JMx, JfB, JwT {
  protected internal bool zsn = true;

  protected internal Jaw f;
  private JBq jsonParser;

  private JkB eventTarget;

  private string tokenizeString;
  private int stringProcessingOptions = 0;

  /// <summary>
  /// f and jsonParser must exist before YL, which resets both; a dqJ from YL is ignored so
  /// construction still completes.
  /// </summary>
  public Jrq(object sender, object info) : base(sender, info) {
  if(sender is JkB) eventTarget = (JkB) sender;
  f = new Jaw(this, abgr);
  jsonParser = new JBq(this, abgr);
  try {
    YL();
  }
  catch (dqJ) {
  }
  }

  /// <summary>
  /// Both parsers are disposed before the base class.
  /// </summary>
  public override void KC(bool inFinalize) {
  if(f != null) f.Dispose();
  if(jsonParser != null) jsonParser.Dispose();
  base.KC(inFinalize);
  }

  // Private Methods.
  protected internal override string KX(doT propInfo) {
  // property dispatcher
  if(propInfo.GN("From")) {
    // propInfo.l() marks a read that returns the value as text; a write calls the setter and ends
    // with an empty return.
    if(propInfo.l()) {
    return base.bK() == null? "": base.bK();
    }
    else {
    base.oT(propInfo.r());
    }
  }
  else if(propInfo.GN("CacheContent")) {
    if(propInfo.l()) {
    return f.Cx().ToString() == null? "": f.Cx().ToString();
    }
    else {
    f.Mq(propInfo.c());
    }
  }
  else if(propInfo.GN("ParseJSON")) {
    // Reading ParseJSON returns empty; writing it, whatever the value, parses the current text as
    // JSON.
    if(propInfo.l()) {
    }
    else {
    parseJS();
    }
  }
  else if(propInfo.GN("AttachedFile")) {
    if(propInfo.l()) {
    return this.M();
    }
    else {
    D(propInfo.v());
    }
  }
  else if(propInfo.GN("StringProcessingOptions")) {
    if(propInfo.l()) {
    return r().ToString() == null? "": r().ToString();
    }
    else {
    j(propInfo.w());
    }
  }
  else return base.KX(propInfo);
  return "";
  }

  public override void YL() {
  this.ox(-1L);
  tokenizeString = "";
  this.stringProcessingOptions = 0;
  Ap(dof.l);
  base.Po(4);
  AB("text/xml");
  // set timeout default
  KJ(60);
  f.Ck();
  jsonParser.x();
  }

  // Public Methods.
  public override void PP(string requestType) {
  doPut(requestType, 1);
  }

  public override void Pe(string requestType) {
  doPut(requestType, 2);
  }

  public override void Pd(string requestType) {
  doPut(requestType, 5);
  }

  private void doPut(string requestType, int method) {
  dqJ e = null;
  KS(requestType);

  // A request error is held in e so the text is still parsed and its events fired; a parse error
  // is thrown only when the request succeeded, and the request error is thrown last.
  try {
    Po(method);
  }
  catch(dqJ ie) {
    e = ie;
  }
  try {
    // Ordinal, case-sensitive checks test xml before json; any other type sends the text built
    // from bz() to PL as one Characters event.
    if(bJ().IndexOf("xml", System.StringComparison.Ordinal) >= 0) {
    w();
    }
    else if(bJ().IndexOf("json", System.StringComparison.Ordinal) >= 0) {
    parseJS();
    }
    else {
    PL(dqp.qr(bz(), ((dof)this).Ph()));
    }
  }
  catch(dqJ ie) {
    if(e == null) throw ie;
  }
  if(e != null) throw e;
  }   // doPut

  // Methods for XML processing.
  protected internal void w() {
  zsn = true;
  f.Ck();
  // Options 0 and 1 pass 0 to the XML parser and 2 or 3 pass 1, while the JSON parser gets the
  // option value unchanged.
  f.H(this.stringProcessingOptions <= 1? 0: 1);
  f.en(dqp.Cp(bz()));
  // A true MG result leads to MS and a dqJ with code 0 carrying f.eA(); parseJS does the same with
  // RR, RH and qe.
  if(tokenizeString.Length > 0) {
    if(f.MG(tokenizeString)) {
    f.MS(tokenizeString);
    throw new dqJ(0, f.eA());
    }
  }
  }

  private void parseJS() {
  zsn = false;
  jsonParser.x();
  jsonParser.Q(this.stringProcessingOptions);
  jsonParser.Rs(dqp.Cp(bz()));
  if(tokenizeString.Length > 0) {
    if(jsonParser.RR(tokenizeString)) {
    jsonParser.RH(tokenizeString);
    throw new dqJ(0, jsonParser.qe());
    }
  }
  }

  public string l(string elementName) {
  return zsn? f.eH(elementName): "";
  }

  public bool H(string elementName) {
  return zsn? f.MM(elementName): jsonParser.RR(elementName);
  }

  public bool s(string elementName) {
  return zsn? f.MT(elementName): jsonParser.Rd(elementName);
  }

  public bool p() {
  return f.Cs();
  }

  public void t(bool v) {
  f.MA(v);
  }

  public bool x() {
  return zsn? f.Cw(): jsonParser.p();
  }

  public void B(bool v) {
  // Sets both parsers, unlike t(v), which sets only the XML one.
  f.Mc(v);
  jsonParser.t(v);
  }

  public int r() {
  return this.stringProcessingOptions;
  }

  public void j(int v) {
  // Values outside 0 to 3 throw 202 and keep the old setting; a new value applies from the next
  // parse.
  if(v < 0 || v > 3) throw new dqJ(202, "StringProcessingOptions may be set to 0, 1, 2, or 3.");
  this.stringProcessingOptions = v;
  }

  public dqi F() {
  return zsn? f.Ct(): new dqi();
  }

  public dqi H() {
  if(zsn) {
    return f.CA();
  }
  else {
    // Each JBo entry is wrapped in a Jay built from its B() value and given its qs() value, so
    // JSON callers get the same element type as XML callers.
    dqi list = jsonParser.qB();
    dqi chkList = new dqi();
    for(int i = 0; i < list.Count; i++) {
    JBo currEvent = (JBo)list[i];
    Jay uriEvent = new Jay((Jay)null, "", currEvent.B(), "", "", new dqi(), new dqi(), 0, 0);
    uriEvent.g(currEvent.qs());
    chkList.Add(uriEvent);
    }
    return chkList;
  }
  }

  public string c() {
  return zsn? f.ee(): jsonParser.qD();
  }

  public string E() {
  return zsn? f.ey(): "";
  }

  public string Z() {
  return zsn? f.ek(): jsonParser.qN();
  }

  public string wm() {
  return zsn? f.et(): jsonParser.qp();
  }

  public void Q(string literalEntity) {
  if(zsn) {
    f.MS(literalEntity);
  }
  else {
    jsonParser.RH(literalEntity);
  }
  }

  public string ww() {
  return zsn? f.eM(): "";
  }

  public string wY() {
  return zsn? f.el(): jsonParser.qi();
  }

  public string wi() {
  return zsn? f.eA(): jsonParser.qe();
  }

  public dqi wK() {
  return zsn? f.CM(): new dqi();
  }

  public string wt() {
  return tokenizeString;
  }

  public void O(string v) {
  tokenizeString = v;
  }

  //////
  // Events.
  //////
  public override void WJ(int statusCode, string description) {
  if(eventTarget != null) {
    eventTarget.FireConnected(statusCode, description);
  }
  }

  public override void KW(int direction) {
  if(eventTarget != null) {
    eventTarget.FireStartTransfer(direction);
  }
  }

  public override void JC(int direction, long bytesTransferred, int percentDone,
   byte[] text) {
  if(eventTarget != null) {
    eventTarget.FireTransfer(direction, bytesTransferred, percentDone, text);
  }
  }

  public override void Km(int direction) {
  if(eventTarget != null) {
    eventTarget.FireEndTransfer(direction);
  }
  }

  public override void JX(string connectionEvent, int statusCode,
   string description, string info) {
  if(eventTarget != null) {
    eventTarget.FireConnectionStatus(connectionEvent, statusCode, description);
  }
  }

  public override void WL(string location, bool[] accept) {
  if(eventTarget != null) eventTarget.FireRedirect(location, accept);
  }

  public override void Wf(int statusCode, string description) {
  if(eventTarget != null) {
    eventTarget.FireDisconnected(statusCode, description);
  }
  }

  public override void WC(string fieldName, string fieldValue) {
  // Header and SetCookie events are skipped while abgo is set; the other events go out whenever a
  // target exists.
  if(eventTarget != null && abgo == null) {
    eventTarget.FireHeader(fieldName, fieldValue);
  }
  }

  public override void TX(string name, string value, string expire, string path,
   string domain, bool secure) {
  if(eventTarget != null && abgo == null) {
    eventTarget.FireSetCookie(name, value, expire, path, domain, secure);
  }
  }

  public override void WX(int errorCode, string description) {
  if(eventTarget != null) {
    eventTarget.FireError(errorCode, description);
  }
  }

  public override void LK(string httpVersion, int statusCode, string description) {
  if(eventTarget != null) {
    eventTarget.FireStatus(httpVersion, statusCode, description);
  }
  }

  public override void LP(int messageType, string logType, string message) {
  if(eventTarget != null) {
    eventTarget.FireLog(messageType, logType, message);
  }
  }

  public void PL(string characters) {
  if(eventTarget != null) {
    eventTarget.FireCharacters(characters);
  }
  }

  public void Pm(string comment) {
  if(eventTarget != null) {
    eventTarget.FireComment(comment);
  }
  }

  public void Jf(string namespaceURI, string localName, string qName, bool breakFlag) {
  if(eventTarget != null) {
    eventTarget.FireEndElement(namespaceURI, localName, qName, breakFlag);
  }
  }

  /// <summary>
  /// Namespace and qualified name are passed empty and breakFlag false, as only a local name is
  /// known.
  /// </summary>
  public void bo(string localName) {
  if(eventTarget != null) {
    eventTarget.FireEndElement("", localName, "", false);
  }
  }

  public void Pf(string prefix) {
  if(eventTarget != null) {
    eventTarget.FireEndPrefixMapping(prefix);
  }
  }

  public void WK(string literalEntity, string[] resolvedEntity) {
  if(eventTarget != null) {
    eventTarget.FireEvalEntity(literalEntity, resolvedEntity);
  }
  }

  public void Ph(string whitespaceChars) {
  if(eventTarget != null) {
    eventTarget.FireIgnorableWhitespace(whitespaceChars);
  }
  }

  public void PS(string meta) {
  if(eventTarget != null) {
    eventTarget.FireMeta(meta);
  }
  }

  public void PW(string PI) {
  if(eventTarget != null) {
    eventTarget.FirePI(PI);
  }
  }

  public void WP(string section, string data) {
  if(eventTarget != null) {
    eventTarget.FireSpecialSection(section, data);
  }
  }

  public void JL(string namespaceURI, string localName, string qName,
   bool breakFlag) {
  if(eventTarget != null) {
    eventTarget.FireStartElement(namespaceURI, localName, qName, breakFlag);
  }
  }

  public void ba(string localName) {
  if(eventTarget != null) {
    eventTarget.FireStartElement("", localName, "", false);
  }
  }

  public void WY(string prefix, string namespaceURI) {
  if(eventTarget != null) {
    eventTarget.FireStartPrefixMapping(prefix, namespaceURI);
  }
  }

   /// <summary>
   /// These parameterless overloads do nothing.
   /// </summary>
   public void PL() { }
   public void Pf() { }
  } // class
} // end namespace
