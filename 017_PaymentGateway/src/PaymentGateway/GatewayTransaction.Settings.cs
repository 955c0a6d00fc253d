namespace PaymentGateway {
  // The Config settings and card-reader values under the getter and setter names GatewayTransaction.ProcessSetting.cs
  // and the engine call them. Getters and setters keep the order of the fields, so each name stands for the field of
  // the same place in GatewayTransaction.cs (the order of ResetState and of CardReaderGateway's settings agrees).
  internal partial class GatewayTransaction {
    public int sA(bool value) { return SetFlag002(value); }
    public string F() { return GetHandler010(); }
    public int ss(string value) { return SetHandler010(value); }
    public int sX(string value) { return SetHandler009(value); }
    public string Lr() { return GetPendingValue(); }
    public int sT(string value) { return SetPendingValue(value); }
    public string LL() { return GetHandler013(); }
    public int sq(string value) { return SetHandler013(value); }
    public string LT() { return GetHandler014(); }
    public int sm(string value) { return SetHandler014(value); }
    public string LS() { return GetHandler015(); }
    public int sw(string value) { return SetHandler015(value); }
    public string LI() { return GetFirstAmount(); }
    public int sO(string value) { return SetFirstAmount(value); }
    public string LN() { return GetExtraValue(); }
    public int sj(string value) { return SetExtraValue(value); }
    public string LB() { return GetHandler018(); }
    public int sN(string value) { return SetHandler018(value); }
    public string LP() { return GetHandler019(); }
    public int sf(string value) { return SetHandler019(value); }
    public string LC() { return GetErrorBuffer(); }
    public int sK(string value) { return SetErrorBuffer(value); }
    public string Lx() { return GetResultBuffer2(); }
    public int sp(string value) { return SetResultBuffer2(value); }
    public string Lu() { return GetHandler021(); }
    public int sU(string value) { return SetHandler021(value); }
    public string Lw() { return GetHandler023(); }
    public int sG(string value) { return SetHandler023(value); }
    public string Ly() { return GetHandler024(); }
    public int sE(string value) { return SetHandler024(value); }
    public string La() { return GetHandler025(); }
    public int sr(string value) { return SetHandler025(value); }
    public string Ld() { return GetLogBuffer(); }
    public int sY(string value) { return SetLogBuffer(value); }
    public string Lv() { return GetHandler027(); }
    public int sL(string value) { return SetHandler027(value); }
    public string Lk() { return GetHandler028(); }
    public int sC(string value) { return SetHandler028(value); }
    public string Lj() { return GetHandler029(); }
    public int sZ(string value) { return SetHandler029(value); }
    public string Lg() { return GetHandler030(); }
    public int XA(string value) { return SetHandler030(value); }
    public string Lz() { return GetHandler032(); }
    public string LF() { return GetHandler031(); }
    public int XX(string value) { return SetHandler031(value); }
    public bool Tr() { return GetFlag003(); }
    public int XT(bool value) { return SetFlag003(value); }
    public string TL() { return GetHandler033(); }
    public int Xq(string value) { return SetHandler033(value); }
    public string TS() { return GetHandler034(); }
    public int Xw(string value) { return SetHandler034(value); }
    public string TI() { return GetHandler035(); }
    public int XO(string value) { return SetHandler035(value); }
    public string TH() { return GetHandler036(); }
    public int XV(string value) { return SetHandler036(value); }
    public string TO() { return GetHandler037(); }
    public int XI(string value) { return SetHandler037(value); }
    public bool Tq() { return GetFlag004(); }
    public int Xd(bool value) { return SetFlag004(value); }
    public bool TN() { return GetFlag005(); }
    public int Xh(bool value) { return SetFlag005(value); }
    public string TB() { return GetHandler039(); }
    public int Xj(string value) { return SetHandler039(value); }
    public string TP() { return GetHandler040(); }
    public int XN(string value) { return SetHandler040(value); }
    public string Tu() { return GetHandler041(); }
    public int Xp(string value) { return SetHandler041(value); }
    public string TC() { return GetHandler042(); }
    public int XU(string value) { return SetHandler042(value); }
    public string Tw() { return GetHandler043(); }
    public int XK(string value) { return SetHandler043(value); }
    public bool Ty() { return GetFlag008(); }
    public int XG(bool value) { return SetFlag008(value); }
    public bool Ta() { return GetFlag009(); }
    public int XE(bool value) { return SetFlag009(value); }
    public string Td() { return GetHandler044(); }
    public int Xr(string value) { return SetHandler044(value); }
    public string TM() { return GetHandler045(); }
    public string Tv() { return GetHandler046(); }
    public int Xb(string value) { return SetHandler046(value); }
    public string Tg() { return GetAuxValue1(); }
    public int XL(string value) { return SetAuxValue1(value); }
    public string TF() { return GetAuxValue2(); }
    public int XC(string value) { return SetAuxValue2(value); }
    public string Tz() { return GetHandler047(); }
    public string SL() { return GetHandler048(); }
    public int TX(string value) { return SetHandler048(value); }
    public bool ST() { return GetFlag010(); }
    public int TT(bool value) { return SetFlag010(value); }
    public string SS() { return GetHandler049(); }
    public int Tq(string value) { return SetHandler049(value); }
    public string SI() { return GetHandler050(); }
    public int Tm(string value) { return SetHandler050(value); }
    public int Tw(string value) { return SetHandler051(value); }
    public int TO(string value) { return SetHandler052(value); }
    public bool Sq() { return GetFlag012(); }
    public int TV(bool value) { return SetFlag012(value); }
    public string SE() { return GetHandler053(); }
    public int TI(string value) { return SetHandler053(value); }
    public int Td(int value) { return SetCounter007(value); }
    public int SB() { return GetCounter008(); }
    public int Th(int value) { return SetCounter008(value); }
    public int TN(string value) { return SetHandler054(value); }
    public int Tf(string value) { return SetHandler055(value); }
    public string SC() { return GetHandler056(); }
    public int Tp(string value) { return SetHandler056(value); }
    public int TU(string value) { return SetHandler057(value); }
    public int TK(string value) { return SetHandler058(value); }
    public string Sd() { return GetHandler059(); }
    public int TE(string value) { return SetHandler059(value); }
    public bool SM() { return GetFlag013(); }
    public int Tr(bool value) { return SetFlag013(value); }
    public bool Sv() { return GetFlag014(); }
    public int TY(bool value) { return SetFlag014(value); }
    public string Sk() { return GetHandler060(); }
    public int Tb(string value) { return SetHandler060(value); }
    public string Sj() { return GetHandler061(); }
    public int TL(string value) { return SetHandler061(value); }
    public bool Sg() { return GetFlag015(); }
    public int TC(bool value) { return SetFlag015(value); }
    public string SF() { return GetHandler062(); }
    public int TZ(string value) { return SetHandler062(value); }
    public int qA(string value) { return SetHandler063(value); }
    public bool Ir() { return GetFlag016(); }
    public int qs(bool value) { return SetFlag016(value); }
    public string IL() { return GetHandler064(); }
    public int qX(string value) { return SetHandler064(value); }
    public string IS() { return GetHandler065(); }
    public int qq(string value) { return SetHandler065(value); }
    public string II() { return GetHandler066(); }
    public int qm(string value) { return SetHandler066(value); }
    public string IH() { return GetHandler067(); }
    public int qw(string value) { return SetHandler067(value); }
    public string IO() { return GetHandler068(); }
    public int qO(string value) { return SetHandler068(value); }
    public string IE() { return GetHandler069(); }
    public int qI(string value) { return SetHandler069(value); }
    public bool IN() { return GetIsSubmitted(); }
    public int qd(bool value) { return SetIsSubmitted(value); }
    public string IB() { return GetHandler070(); }
    public int qh(string value) { return SetHandler070(value); }
    public bool IP() { return GetFlag018(); }
    public string Ix() { return GetHandler071(); }
    public int qN(string value) { return SetHandler071(value); }
    public string Iu() { return GetHandler072(); }
    public int qf(string value) { return SetHandler072(value); }
    public string IC() { return GetHandler073(); }
    public int qp(string value) { return SetHandler073(value); }
    public string Iw() { return GetHandler074(); }
    public int qU(string value) { return SetHandler074(value); }
    public bool Iy() { return GetFlag019(); }
    public int qK(bool value) { return SetFlag019(value); }
    public string Ia() { return GetConnectionPassword(); }
    public int qG(string value) { return SetConnectionPassword(value); }
    public string Id() { return GetConnectionUsername(); }
    public int qE(string value) { return SetConnectionUsername(value); }
    public string IM() { return GetHandler077(); }
    public int qr(string value) { return SetHandler077(value); }
    public string Iv() { return GetHandler078(); }
    public int qY(string value) { return SetHandler078(value); }
    public string Ik() { return GetHandler079(); }
    public int qb(string value) { return SetHandler079(value); }
    public string Ij() { return GetHandler080(); }
    public int qL(string value) { return SetHandler080(value); }
    public string Ig() { return GetHandler081(); }
    public int qC(string value) { return SetHandler081(value); }
    public string IF() { return GetHandler082(); }
    public int qZ(string value) { return SetHandler082(value); }
    public string Iz() { return GetHandler083(); }
    public int mA(string value) { return SetHandler083(value); }
    public string Hr() { return GetSecondAmount(); }
    public int ms(string value) { return SetSecondAmount(value); }
    public string HL() { return GetHandler085(); }
    public int mX(string value) { return SetHandler085(value); }
    public string HT() { return GetHandler086(); }
    public int mT(string value) { return SetHandler086(value); }
    public bool HS() { return GetFlag022(); }
    public int mq(bool value) { return SetFlag022(value); }
    public string HI() { return GetHandler088(); }
    public int mm(string value) { return SetHandler088(value); }
    public int mw(string value) { return SetHandler089(value); }
    public string HO() { return GetHandler090(); }
    public int mO(string value) { return SetHandler090(value); }
    public bool Hq() { return GetFlag023(); }
    public int mV(bool value) { return SetFlag023(value); }
    public string HE() { return GetHandler091(); }
    public int mI(string value) { return SetHandler091(value); }
    public string HN() { return GetHandler087(); }
    public int md(string value) { return SetHandler087(value); }
    public bool HB() { return GetFlag025(); }
    public int mh(bool value) { return SetFlag025(value); }
    public bool HP() { return GetFlag026(); }
    public int mj(bool value) { return SetFlag026(value); }
    public string HC() { return GetHandler092(); }
    public int mp(string value) { return SetHandler092(value); }
    public string Hw() { return GetHandler096(); }
    public int mU(string value) { return SetHandler096(value); }
    public string Hy() { return GetHandler094(); }
    public int mK(string value) { return SetHandler094(value); }
    public string Ha() { return GetHandler095(); }
    public int mG(string value) { return SetHandler095(value); }
    public string Hd() { return GetHandler097(); }
    public int mE(string value) { return SetHandler097(value); }
    public bool HM() { return GetFlag027(); }
    public int mr(bool value) { return SetFlag027(value); }
    public string Hv() { return GetHandler093(); }
    public int mY(string value) { return SetHandler093(value); }
    public string Hk() { return GetHandler098(); }
    public int mb(string value) { return SetHandler098(value); }
    public bool Hj() { return GetFlag028(); }
    public int mL(bool value) { return SetFlag028(value); }
    public bool Hg() { return GetFlag029(); }
    public int mC(bool value) { return SetFlag029(value); }
    public bool HF() { return GetFlag030(); }
    public int mZ(bool value) { return SetFlag030(value); }
    public bool Hz() { return GetFlag031(); }
    public int wA(bool value) { return SetFlag031(value); }
    public string OL() { return GetHandler099(); }
    public int ws(string value) { return SetHandler099(value); }
    public string OS() { return GetHandler100(); }
    public int wT(string value) { return SetHandler100(value); }
    public string Oq() { return GetHandler101(); }
    public int wq(string value) { return SetHandler101(value); }
    public string OE() { return GetHandler102(); }
    public int wm(string value) { return SetHandler102(value); }
    public string ON() { return GetHandler103(); }
    public int ww(string value) { return SetHandler103(value); }
    public string OB() { return GetHandler104(); }
    public int wO(string value) { return SetHandler104(value); }
    public string OP() { return GetHandler105(); }
    public int wV(string value) { return SetHandler105(value); }
    public string Ou() { return GetHandler106(); }
    public int wI(string value) { return SetHandler106(value); }
    public string OC() { return GetHandler107(); }
    public int wd(string value) { return SetHandler107(value); }
    public string Oy() { return GetHandler108(); }
    public int wh(string value) { return SetHandler108(value); }
    public string Oa() { return GetHandler109(); }
    public int wj(string value) { return SetHandler109(value); }
    public string Od() { return GetHandler110(); }
    public int wN(string value) { return SetHandler110(value); }
    public string Ov() { return GetHandler111(); }
    public int wf(string value) { return SetHandler111(value); }
    public string OF() { return GetHandler112(); }
    public int wp(string value) { return SetHandler112(value); }
    public string Oz() { return GetHandler113(); }
    public int wU(string value) { return SetHandler113(value); }
    public string qr() { return GetHandler114(); }
    public int wK(string value) { return SetHandler114(value); }
    public string qL() { return GetHandler115(); }
    public int wG(string value) { return SetHandler115(value); }
    public string qT() { return GetHandler116(); }
    public int wE(string value) { return SetHandler116(value); }
    public string qS() { return GetHandler117(); }
    public int wr(string value) { return SetHandler117(value); }
    public string qI() { return GetHandler118(); }
    public int wY(string value) { return SetHandler118(value); }
    public string qH() { return GetHandler119(); }
    public int wb(string value) { return SetHandler119(value); }
    public string qO() { return GetHandler120(); }
    public int wL(string value) { return SetHandler120(value); }
    public string qq() { return GetHandler121(); }
    public int wC(string value) { return SetHandler121(value); }
    public string qE() { return GetHandler011(); }
    public int wZ(string value) { return SetHandler011(value); }
    public bool OT() { return GetFlag032(); }
    public int wX(bool value) { return SetFlag032(value); }
    public string LE() { return GetBillingAddress(); }
    public string LH() { return GetOutputBuffer(); }
    public string LO() { return GetCardNumber(); }
    public string Lq() { return GetCustomerPhone(); }
    public string TE() { return GetHandler038(); }
    public int Tk() { return GetCounter005(); }
    public int TA(string value) { return SetHandler047(value); }
    public int XY(string value) { return SetHandler045(value); }
    public int Xs(string value) { return SetHandler032(value); }
    public int qj(bool value) { return SetFlag018(value); }
    public int sI(string value) { return SetCardNumber(value); }
    public int sV(string value) { return SetOutputBuffer(value); }
    public int sd(string value) { return SetCustomerPhone(value); }
    public int sh(string value) { return SetBillingAddress(value); }
    public string qg() { return GetShipToAddress(); }
    public string qF() { return GetShipToCity(); }
    public string qz() { return GetPrimaryHandler(); }
    public string Er() { return GetRequestBuffer(); }
    public string EL() { return GetShipToCountry(); }
    public int VX(string value) { return SetShipToAddress(value); }
    public int VT(string value) { return SetShipToCity(value); }
    public int Vq(string value) { return SetPrimaryHandler(value); }
    public int Vm(string value) { return SetRequestBuffer(value); }
    public int Vw(string value) { return SetShipToCountry(value); }

    // Settings whose fields GatewayTransaction.cs does not hold (3-D Secure values, the last Veritas and Worldpay ones).
    private TextBuffer threeDSDSTransactionId = new TextBuffer();
    public string qw() { return threeDSDSTransactionId.K(); }  public int OE(string value) { return threeDSDSTransactionId.P(value); }
    private TextBuffer threeDSEnrollmentStatus = new TextBuffer();
    public string qy() { return threeDSEnrollmentStatus.K(); }  public int OL(string value) { return threeDSEnrollmentStatus.P(value); }
    private TextBuffer threeDSVersion = new TextBuffer();
    public string qa() { return threeDSVersion.K(); }  public int OC(string value) { return threeDSVersion.P(value); }
    private TextBuffer threeDSAuthenticationStatus = new TextBuffer();
    public string qd() { return threeDSAuthenticationStatus.K(); }  public int ON(string value) { return threeDSAuthenticationStatus.P(value); }
    private TextBuffer threeDSCAVV = new TextBuffer();
    public string qM() { return threeDSCAVV.K(); }  public int OK(string value) { return threeDSCAVV.P(value); }
    private TextBuffer threeDSECI = new TextBuffer();
    public string qk() { return threeDSECI.K(); }  public int VA(string value) { return threeDSECI.P(value); }
    private TextBuffer threeDSXID = new TextBuffer();
    public string qj() { return threeDSXID.K(); }  public int Vs(string value) { return threeDSXID.P(value); }
    private TextBuffer cavvResponse = new TextBuffer();
    public string qv() { return cavvResponse.K(); }  public int OG(string value) { return cavvResponse.P(value); }
    private int worldpayOnlineTokenAction;
    public void IL(int value) { worldpayOnlineTokenAction = value; }
    private TextBuffer veritasToken = new TextBuffer();
    public string qN() { return veritasToken.K(); }  public int OX(string value) { return veritasToken.P(value); }
    private TextBuffer veritasEncryptionKey = new TextBuffer();
    public string qB() { return veritasEncryptionKey.K(); }  public int OT(string value) { return veritasEncryptionKey.P(value); }
    private TextBuffer worldpayOnlineToken = new TextBuffer();
    public string qx() { return worldpayOnlineToken.K(); }  public int Om(string value) { return worldpayOnlineToken.P(value); }
    private TextBuffer worldPayXMLInteractionType = new TextBuffer();
    public string qu() { return worldPayXMLInteractionType.K(); }  public int Od(string value) { return worldPayXMLInteractionType.P(value); }
    private TextBuffer worldPayXMLSession = new TextBuffer();
    public string qC() { return worldPayXMLSession.K(); }  public int Oh(string value) { return worldPayXMLSession.P(value); }
  }
}
