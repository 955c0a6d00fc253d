/*
 * Holds the settings for one payment-gateway transaction and turns gateway responses into indexed
 * field values. Typed setters check ranges and store values, ResetState restores the defaults, and
 * ProcessSetting lets callers read or write those same values by name. The parse methods fill one
 * of three shared stores: ParsedNames/ParsedValues for name=value text, DelimitedValues for
 * character-separated text, or the XmlDocument/JsonDocument readers. For each requested field they
 * report results through the virtual OnFieldValue, and GetProperty looks values up afterwards in
 * those same stores. Request pairs are kept both as the parallel RequestKeys/RequestValues lists
 * and as ParameterPairs, and RebuildPairs and LoadPairs copy between the two forms.
 */
using System;
using System.Text;
namespace PaymentGateway {
internal partial class GatewayTransaction2 : GatewayBase { 

 public GatewayTransaction2(object payParameter, object payCaller) : base(payParameter, payCaller) {
  SP(false);
  SN(true);
 }
/// <summary>
/// Index of the selected gateway; SetGatewayId keeps it within 0 to 116.
/// </summary>
protected internal int GatewayId;
public int GetGatewayId() {
 return this.GatewayId;
}
private TextBuffer gatewayUrl = new TextBuffer();
public string GetGatewayURL() {
 return this.gatewayUrl.K();
}
private TextBuffer merchantLogin = new TextBuffer();
public string GetMerchantLogin() {
 return this.merchantLogin.K();
}
private TextBuffer merchantPassword = new TextBuffer();
public string GetMerchantPassword() {
 return this.merchantPassword.K();
}
/// <summary>
/// Parallel to RequestValues: the key at each index belongs to the value at the same index in that
/// list.
/// </summary>
protected internal StringList RequestKeys = new StringList();
public int GetRequestKeyCount() {
 return this.RequestKeys.L();
}
public string GetRequestKey(int B) {
 return this.RequestKeys.G(B);
}
protected internal StringList RequestValues = new StringList();
public string GetRequestValue(int B) {
 return this.RequestValues.G(B);
}
/// <summary>
/// Scans keys in order and returns the value of the first key that matches metadataName; returns an
/// empty string when none match, so a missing key and an empty value look the same.
/// </summary>
public string FindRequestValue(string metadataName) {
 for (int i = 0; i < this.RequestKeys.L(); ++i) if (this.o(this.RequestKeys.G(i),metadataName) == 0) return this.RequestValues.G(i);
 return "";
}
/// <summary>
/// Key/value pairs used when building the request; AddPair replaces an entry with the same key
/// instead of adding a second one.
/// </summary>
protected internal LineItemList ParameterPairs = new LineItemList();
/// <summary>
/// ResetState sets the default to '=', '&amp;', newline and character 28. ParseResponseFields only
/// treats a character as a separator when it appears here.
/// </summary>
private TextBuffer respDelimiters = new TextBuffer();
public string GetRespDelimiters() {
 return this.respDelimiters.K();
}
/// <summary>
/// Starts false, but ResetState sets it to true, so after a reset the default is true.
/// </summary>
private bool escapeXml = false;
public bool GetEscapeXml() {
 return this.escapeXml;
}
/// <summary>
/// 0 leaves amounts unchanged, 1 and 2 choose the two rewrite modes in FormatAmount;
/// SetAmountFormat rejects any other value.
/// </summary>
private int amountFormat = 0;
public int GetAmountFormat() {
 return this.amountFormat;
}
private TextBuffer version = new TextBuffer();
public string GetVersion() {
 return this.version.K();
}
private TextBuffer reference = new TextBuffer();
public string GetReference() {
 return this.reference.K();
}
private TextBuffer currencyCode = new TextBuffer();
public string GetCurrencyCode() {
 return this.currencyCode.K();
}
/// <summary>
/// ResetState sets this to "2", not empty.
/// </summary>
private TextBuffer currencyExponent = new TextBuffer();
public string GetCurrencyExponent() {
 return this.currencyExponent.K();
}
private TextBuffer hashSecret = new TextBuffer();
public string GetHashSecret() {
 return this.hashSecret.K();
}
/// <summary>
/// Picks the branch BuildRequestString takes after appending the secret; only 0 and 1 are accepted.
/// </summary>
private int hashAlgorithm = 0;
public int GetHashAlgorithm() {
 return this.hashAlgorithm;
}
private TextBuffer merchantAlias = new TextBuffer();
public string GetMerchantAlias() {
 return this.merchantAlias.K();
}
private TextBuffer payerIp = new TextBuffer();
public string GetPayerIp() {
 return this.payerIp.K();
}
private TextBuffer terminalId = new TextBuffer();
public string GetTerminalId() {
 return this.terminalId.K();
}
private TextBuffer authNetOpaqueDescriptor = new TextBuffer();
public string GetAuthNetOpaqueDescriptor() {
 return this.authNetOpaqueDescriptor.K();
}
private TextBuffer authNetOpaqueValue = new TextBuffer();
public string GetAuthNetOpaqueValue() {
 return this.authNetOpaqueValue.K();
}
private TextBuffer heartlandDeveloperId = new TextBuffer();
public string GetHeartlandDeveloperId() {
 return this.heartlandDeveloperId.K();
}
private TextBuffer heartlandDeviceId = new TextBuffer();
public string GetHeartlandDeviceId() {
 return this.heartlandDeviceId.K();
}
private TextBuffer heartlandLicenseId = new TextBuffer();
public string GetHeartlandLicenseId() {
 return this.heartlandLicenseId.K();
}
private TextBuffer heartlandSecretApiKey = new TextBuffer();
public string GetHeartlandSecretApiKey() {
 return this.heartlandSecretApiKey.K();
}
private TextBuffer heartlandSiteId = new TextBuffer();
public string GetHeartlandSiteId() {
 return this.heartlandSiteId.K();
}
private TextBuffer heartlandSiteTrace = new TextBuffer();
public string GetHeartlandSiteTrace() {
 return this.heartlandSiteTrace.K();
}
private TextBuffer heartlandVersionNumber = new TextBuffer();
public string GetHeartlandVersionNumber() {
 return this.heartlandVersionNumber.K();
}
private TextBuffer mitType = new TextBuffer();
public string GetMitType() {
 return this.mitType.K();
}
private bool mitFlag = false;
public bool GetMitFlag() {
 return this.mitFlag;
}
private TextBuffer mitPriorTransId = new TextBuffer();
public string GetMitPriorTransId() {
 return this.mitPriorTransId.K();
}
private TextBuffer recurringIndicator = new TextBuffer();
public string GetRecurringIndicator() {
 return this.recurringIndicator.K();
}
private bool storeCardOnFile = false;
public bool GetStoreCardOnFile() {
 return this.storeCardOnFile;
}
private bool useCardOnFile = false;
public bool GetUseCardOnFile() {
 return this.useCardOnFile;
}
protected internal ValueEncoder Encoder = new ValueEncoder();
/// <summary>
/// Filled by SplitDelimitedFields and read by index in GetProperty, which checks it only when
/// ParsedNames is empty.
/// </summary>
protected internal StringList DelimitedValues = new StringList();
/// <summary>
/// Filled by ParseResponseFields together with ParsedValues; when it has entries, GetProperty looks
/// values up here before checking any other store.
/// </summary>
protected internal StringList ParsedNames = new StringList();
protected internal StringList ParsedValues = new StringList();
protected internal TextBuffer RawRequestData = new TextBuffer();
protected internal TextBuffer UnencryptedRequestData = new TextBuffer();
public LineItemList GetParameterPairs() {
 return this.ParameterPairs;
}
/// <summary>
/// Accepts 0 through 116 inclusive; for example 117 or -1 throws error 503 and leaves the current
/// id unchanged.
/// </summary>
public virtual int SetGatewayId(int val) {
  if(!(val >= 0 && val < 117))
      throw new GatewayException(503, "Invalid Gateway (Please see help file for valid values).");
  {
this.GatewayId = val;
return 0;
  }
}
public int SetGatewayURL(string val) {
 return this.gatewayUrl.P(val);
}
public int SetMerchantLogin(string val) {
 return this.merchantLogin.P(val);
}
public int SetMerchantPassword(string val) {
 return this.merchantPassword.P(val);
}
public int SetRespDelimiters(string val) {
 return this.respDelimiters.P(val);
}
public int SetEscapeXml(bool val) {
 this.escapeXml = val;
 return 0;
}
/// <summary>
/// Valid formats are 0, 1 and 2; anything else throws 159 before the field changes.
/// </summary>
public int SetAmountFormat(int val) {
  if(!(val >= 0 && val <= 2))
      throw new GatewayException(159, "Invalid amount format.");
  {
this.amountFormat = val;
return 0;
  }
}
public int SetReference(string val) {
 return this.reference.P(val);
}
public int SetVersion(string val) {
 return this.version.P(val);
}
public int SetCurrencyCode(string val) {
 return this.currencyCode.P(val);
}
public int SetCurrencyExponent(string val) {
 return this.currencyExponent.P(val);
}
public int SetHashSecret(string val) {
 return this.hashSecret.P(val);
}
/// <summary>
/// Only 0 and 1 are valid; 2 throws 159 and leaves the current algorithm unchanged.
/// </summary>
public int SetHashAlgorithm(int val) {
  if(!(val >= 0 && val <= 1))
      throw new GatewayException(159, "Invalid hash algorithm value.");
  {
this.hashAlgorithm = val;
return 0;
  }
}
public int SetMerchantAlias(string val) {
 return this.merchantAlias.P(val);
}
public int SetPayerIp(string val) {
 return this.payerIp.P(val);
}
public int SetTerminalId(string val) {
 return this.terminalId.P(val);
}
public int SetAuthNetOpaqueDescriptor(string val) {
 return this.authNetOpaqueDescriptor.P(val);
}
public int SetAuthNetOpaqueValue(string val) {
 return this.authNetOpaqueValue.P(val);
}
public int SetHeartlandDeveloperId(string val) {
 return this.heartlandDeveloperId.P(val);
}
public int SetHeartlandDeviceId(string val) {
 return this.heartlandDeviceId.P(val);
}
public int SetHeartlandLicenseId(string val) {
 return this.heartlandLicenseId.P(val);
}
public int SetHeartlandSecretApiKey(string val) {
 return this.heartlandSecretApiKey.P(val);
}
public int SetHeartlandSiteId(string val) {
 return this.heartlandSiteId.P(val);
}
public int SetHeartlandSiteTrace(string val) {
 return this.heartlandSiteTrace.P(val);
}
public int SetHeartlandVersionNumber(string val) {
 return this.heartlandVersionNumber.P(val);
}
public int SetMitType(string val) {
 return this.mitType.P(val);
}
public int SetMitFlag(bool val) {
 this.mitFlag = val;
 return 0;
}
public int SetMitPriorTransId(string val) {
 return this.mitPriorTransId.P(val);
}
public int SetRecurringIndicator(string val) {
 return this.recurringIndicator.P(val);
}
public int SetStoreCardOnFile(bool val) {
 this.storeCardOnFile = val;
 return 0;
}
public int SetUseCardOnFile(bool val) {
 this.useCardOnFile = val;
 return 0;
}
/// <summary>
/// Clears every parsed store and both document readers so that a later GetProperty cannot return
/// data from an earlier response, then restores each setting to its default.
/// </summary>
public virtual void ResetState() {
  P(0);
 // Runs after P(0) and before the fields of this class are cleared.
 base.ResetState();
 this.DelimitedValues.C();
 this.ParsedNames.C();
 this.ParsedValues.C();
 this.XmlDocument.T();
 this.JsonDocument.L();
 this.RawRequestData.a();
 this.UnencryptedRequestData.a();
 this.escapeXml = true;
 this.amountFormat = 0;
 this.reference.a();
 this.version.a();
 this.currencyCode.a();
 this.currencyExponent.P("2");
 this.hashAlgorithm = 0;
 this.hashSecret.a();
 this.merchantAlias.a();
 this.payerIp.a();
 this.terminalId.a();
 this.respDelimiters.P("=&\n");
 this.respDelimiters.o((char)28);
 this.authNetOpaqueDescriptor.a();
 this.authNetOpaqueValue.a();
 this.heartlandDeveloperId.a();
 this.heartlandDeviceId.a();
 this.heartlandLicenseId.a();
 this.heartlandSecretApiKey.a();
 this.heartlandSiteId.a();
 this.heartlandSiteTrace.a();
 this.heartlandVersionNumber.a();
 this.mitType.a();
 this.mitFlag = false;
 this.mitPriorTransId.a();
 this.recurringIndicator.a();
 this.storeCardOnFile = false;
 this.useCardOnFile = false;
}
/// <summary>
/// Matches the setting name against each known name in turn. In each pair of branches, the first
/// returns the current value and the second stores the supplied one and returns an empty string. A
/// branch that doesn't return, such as storing AllowedRespDelimiters or storing FullRequest,
/// RawResponse or TransferredHeaders, falls through to base.ProcessSetting at the end, as do all
/// names not listed here.
/// </summary>
protected internal override string ProcessSetting(FieldRequest paramName) {
  if(paramName.P("AllowedRespDelimiters")) {
   if(paramName.K())
    return this.GetRespDelimiters();
   else
    this.SetRespDelimiters(paramName.h());
  }
  else if(paramName.P("EscapeXML")) {
   if(paramName.K())
    return GetEscapeXml() ? "True" : "False";
   else {
    this.SetEscapeXml(paramName.N());
    return "";
   }
  }
  else if(paramName.P("FullRequest")) {
   // A null aib is replaced with an empty byte array before conversion, so FullRequest doesn't
   // fail before anything has been sent.
   if(paramName.K())
    return ByteTransform.@as(aib == null ? new byte[0] : aib) + DB();
  }
  else if(paramName.P("FullResponse")) {
   // Returned for both read and write, with three parts joined by CRLF; the last part is the same
   // raw bytes that RawResponse returns.
   return Dn() + "\r\n" + this.vK() + "\r\n" + ByteTransform.@as(vv());
  }
  else if(paramName.P("RawRequest")) {
   if(paramName.K())
    return ByteTransform.@as(Dg());
   else {
    this.RawRequestData.P(paramName.h());
    return "";
   }
  }
  else if(paramName.P("RawResponse")) {
   if(paramName.K())
    return ByteTransform.@as(vv());
  }
  else if(paramName.P("UnencryptedRequest")) {
   // The stored text is only returned when reading; writing is ignored and returns an empty
   // string.
   if(paramName.K())
    return this.UnencryptedRequestData.K();
   return "";
  }
  else if(paramName.P("TransferredHeaders")) {
   if(paramName.K())
    return this.vK();
  }
  else if(paramName.P("AmountFormat")) {
   if(paramName.K())
    return GetAmountFormat().ToString();
   else {
    // Goes through SetAmountFormat, so an out-of-range value throws 159 here too.
    this.SetAmountFormat(paramName.i());
    return "";
   }
  }
  else if(paramName.P("CurrencyCode")) {
   if(paramName.K())
    return this.GetCurrencyCode();
   else {
    this.SetCurrencyCode(paramName.h());
    return "";
   }
  }
  else if(paramName.P("CurrencyExponent")) {
   if(paramName.K())
    return GetCurrencyExponent();
   else {
    this.SetCurrencyExponent(paramName.h());
    return "";
   }
  }
  else if(paramName.P("HashAlgorithm")) {
   if(paramName.K())
    return this.GetHashAlgorithm().ToString();
   else {
    this.SetHashAlgorithm(paramName.i());
    return "";
   }
  }
  else if(paramName.P("HashSecret")) {
   if(paramName.K())
    return GetHashSecret();
   else {
    this.SetHashSecret(paramName.h());
    return "";
   }
  }
  else if(paramName.P("MerchantAlias")) {
   if(paramName.K())
    return this.GetMerchantAlias();
   else {
    this.SetMerchantAlias(paramName.h());
    return "";
   }
  }
  else if(paramName.P("PayerIP")) {
   if(paramName.K())
    return this.GetPayerIp();
   else {
    this.SetPayerIp(paramName.h());
    return "";
   }
  }
  else if(paramName.P("TerminalID")) {
   if(paramName.K())
    return this.GetTerminalId();
   else {
    this.SetTerminalId(paramName.h());
    return "";
   }
  }
  else if(paramName.P("AuthNetOpaqueDescriptor")) {
   if(paramName.K())
    return GetAuthNetOpaqueDescriptor();
   else {
    this.SetAuthNetOpaqueDescriptor(paramName.h());
    return "";
   }
  }
  else if(paramName.P("AuthNetOpaqueValue")) {
   if(paramName.K())
    return this.GetAuthNetOpaqueValue();
   else {
    this.SetAuthNetOpaqueValue(paramName.h());
    return "";
   }
  }
  else if(paramName.P("HeartlandDeveloperId")) {
   if(paramName.K())
    return this.GetHeartlandDeveloperId();
   else {
    this.SetHeartlandDeveloperId(paramName.h());
    return "";
   }
  }
  else if(paramName.P("HeartlandDeviceId")) {
   if(paramName.K())
    return GetHeartlandDeviceId();
   else {
    this.SetHeartlandDeviceId(paramName.h());
    return "";
   }
  }
  else if(paramName.P("HeartlandLicenseId")) {
   if(paramName.K())
    return this.GetHeartlandLicenseId();
   else {
    this.SetHeartlandLicenseId(paramName.h());
    return "";
   }
  }
  else if(paramName.P("HeartlandSecretAPIKey")) {
   if(paramName.K())
    return this.GetHeartlandSecretApiKey();
   else {
    this.SetHeartlandSecretApiKey(paramName.h());
    return "";
   }
  }
  else if(paramName.P("HeartlandSiteId")) {
   if(paramName.K())
    return this.GetHeartlandSiteId();
   else {
    this.SetHeartlandSiteId(paramName.h());
    return "";
   }
  }
  else if(paramName.P("HeartlandSiteTrace")) {
   if(paramName.K())
    return this.GetHeartlandSiteTrace();
   else {
    this.SetHeartlandSiteTrace(paramName.h());
    return "";
   }
  }
  else if(paramName.P("HeartlandVersionNumber")) {
   if(paramName.K())
    return this.GetHeartlandVersionNumber();
   else {
    this.SetHeartlandVersionNumber(paramName.h());
    return "";
   }
  }
  else if(paramName.P("MITType")) {
   if(paramName.K())
    return GetMitType();
   else {
    this.SetMitType(paramName.h());
    return "";
   }
  }
  else if(paramName.P("MITFlag")) {
   if(paramName.K())
    return GetMitFlag().ToString();
   else {
    this.SetMitFlag(paramName.N());
    return "";
   }
  }
  else if(paramName.P("MITPriorTransId")) {
   if(paramName.K())
    return this.GetMitPriorTransId();
   else {
    this.SetMitPriorTransId(paramName.h());
    return "";
   }
  }
  else if(paramName.P("RecurringIndicator")) {
   if(paramName.K())
    return this.GetRecurringIndicator();
   else {
    this.SetRecurringIndicator(paramName.h());
    return "";
   }
  }
  else if(paramName.P("StoreCardOnFile")) {
   if(paramName.K())
    return GetStoreCardOnFile().ToString();
   else {
    this.SetStoreCardOnFile(paramName.N());
    return "";
   }
  }
  else if(paramName.P("UseCardOnFile")) {
   if(paramName.K())
    return GetUseCardOnFile().ToString();
   else {
    this.SetUseCardOnFile(paramName.N());
    return "";
   }
  }
  else if(paramName.P("XPath")) {
   if(paramName.K()) {
    // The JSON reader is used whenever it reports a root; otherwise the XML reader is used. The
    // same choice is made in each X* setting below, so after a JSON parse XPath moves through
    // JSON.
    if(this.JsonDocument.L("/"))
     return this.JsonDocument.IC();
    else
     return this.XmlDocument.Wu();
   }
   else {
    if(this.JsonDocument.L("/"))
     this.JsonDocument.aX(paramName.m());
    else
     this.XmlDocument.cg(paramName.m());
    return "";
   }
  }
  else if(paramName.P("XText")) {
   if(paramName.K()) {
    if(this.JsonDocument.L("/"))
     return this.JsonDocument.IR();
    else
     return this.XmlDocument.Wm();
   }
  }
  else if(paramName.P("XElement")) {
   if(paramName.K()) {
    if(this.JsonDocument.L("/"))
     return this.JsonDocument.IB();
    else
     return this.XmlDocument.Wi();
   }
  }
  else if(paramName.P("XChildrenCount")) {
   if(paramName.K()) {
    if(this.JsonDocument.L("/"))
     return this.JsonDocument.Im().ToString();
    else
     return this.XmlDocument.Wb().ToString();
   }
  }
  else if(paramName.P("XChildrenName")) {
   if(paramName.K()) {
    // Child index taken from the setting request, then used to pick that child from whichever
    // document is active.
    int i = paramName.E();
    if(this.JsonDocument.L("/"))
     return ((XElementNode)this.JsonDocument.Ia().B(i)).T();
    else
     return ((ResultNode)this.XmlDocument.z().B(i)).F();
   }
  }
  else if(paramName.P("XChildrenXText")) {
   if(paramName.K()) {
    int i = paramName.E();
    if(this.JsonDocument.L("/"))
     return ((XElementNode)this.JsonDocument.Ia().B(i)).F();
    else
     return ((ResultNode)this.XmlDocument.z().B(i)).o();
   }
  }
  // Reached for unknown names and for branches that don't return; the base class handles these.
  return base.ProcessSetting(paramName);
 }
/// <summary>
/// Finds an existing entry by building a CodedValue with key m and an empty description. A match is
/// overwritten in place, which keeps its position; a new key is added. Always returns 0.
/// </summary>
public int AddPair(string m, string e) {
 int ret_code = 0;
 // Recreates the list if it has been nulled, so adding still works.
 if(this.ParameterPairs == null)
  this.ParameterPairs = new LineItemList();
 int i = this.ParameterPairs.IndexOf(new CodedValue(m, ""));
 if(i >= 0)
  this.ParameterPairs.F(new CodedValue(m, e), i);
 else
  this.ParameterPairs.W(new CodedValue(m, e));
 return ret_code;
}
/// <summary>
/// Same lookup as GetProperty, but every exception, including 593 and 599, becomes an empty string.
/// </summary>
public string GetPropertySafe(string pathOrName) {
 try {
  return this.GetProperty(pathOrName);
 } catch(Exception) {
  return "";
 }
}
/// <summary>
/// Checks the stores in fixed order: name=value results, then delimited values (pathOrName turned
/// into an index), then the XML reader, then the JSON reader. The first non-empty store wins, so a
/// stale store left from an earlier parse can mask a later XML or JSON result until ResetState
/// clears it.
/// </summary>
public string GetProperty(string pathOrName) {
 if(this.ParsedNames != null && this.ParsedNames.L() > 0)
  return this.ParsedValues.G(this.ParsedNames.C(pathOrName));
 if(this.DelimitedValues != null && this.DelimitedValues.L() > 0)
  return this.DelimitedValues.G(this.i(pathOrName));
 // Neither reader has a root, so there is no response to search, which gives error 593.
 if(!this.XmlDocument.cD("/") && !this.JsonDocument.L("/"))
  throw new GatewayException(593, "Empty response or this feature is has not available for this gateway.");
 if(this.XmlDocument.cD("/")) {
  TextBuffer name = new TextBuffer();
  TextBuffer ns = new TextBuffer();
  ns.P(pathOrName);
  // A path such as "/a/b@id" is split into the element path "/a/b" and the attribute name "id".
  // The '@' must be past position 0, so a name that begins with '@' is treated as a plain path.
  int pos = ns.Vy("@");
  if(pos > 0) {
   ns.R(pos + 1);
   name.P(ns.K());
   ns.P(pathOrName);
   ns.F(0, pos);
  }
  try {
   this.XmlDocument.cg(ns.K());
   if(name.o() > 0)
    return this.XmlDocument.v(name.K());
   else
    return this.XmlDocument.Wm();
  } catch (Exception) {
   // Any failure while moving to the node or reading it is reported as error 599, whatever caused
   // it.
   throw new GatewayException(599, "Invalid property name");
  }
 } else {
  try {
   TextBuffer path = new TextBuffer();
   // Prefixes "/json" and a slash when they are missing, so "a/b" becomes "/json/a/b" and "/a/b"
   // becomes "/json/a/b".
   if(this.G(pathOrName, "/json", 5) != 0)
    path.h("/json");
   if(this.G(pathOrName, "/", 1) != 0)
    path.h("/");
   path.h(pathOrName);
   this.JsonDocument.aX(path.K());
   return this.JsonDocument.IR();
  } catch (Exception) {
   throw new GatewayException(599, "Invalid property name");
  }
 }
}
/// <summary>
/// Fills parts with pieces of the current time and returns 0. Without addUUID, a formatted date
/// string is split into a 4-character first piece and then 2-character pieces, and any odd last
/// character is dropped. With addUUID, six numbers go in the order day, year, month, hour, minute,
/// second. With addHashes as well, each field after the day is added as two digits built from /10
/// and %10.
/// </summary>
protected internal int WriteTokens(StringList parts, bool addUUID, bool addHashes) {
 int ret_code = 0;
 CurrentDateParts tm = CurrentDateParts.X();
 int y = tm.P();
 int m = tm.C();
 int d = tm.N();
 int h = tm.G();
 int i = tm.o();
 int s = tm.d();
 if(!addUUID) {
  string data = tm.X("");
  // The list is cleared in every branch, so parts never keeps earlier contents.
  parts.C();
  int i1 = 0;
  parts.o(ByteTransform.y(data, i1, i1 + 4));
  for(i1 += 4; i1 + 2 <= data.Length; i1 += 2)
      parts.o(ByteTransform.y(data, i1, i1 + 2));
  return 0;
 }
 parts.C();
 if(!addHashes) {
  parts.L(d);
  parts.L(y);
  parts.L(m);
  parts.L(h);
  parts.L(i);
  parts.L(s);
 } else {
  TextBuffer timestamp = new TextBuffer();
  parts.L(d);
  timestamp.a();
  // The two digits are value / 10 and value % 10; for example minute 7 gives 0 and 7, so "07". A
  // four-digit year divided by 10 gives more than one digit, so the year piece is longer than two.
  timestamp.y(y / 10);
  timestamp.y(y % 10);
  parts.o(timestamp.K());
  timestamp.a();
  timestamp.y(m / 10);
  timestamp.y(m % 10);
  parts.o(timestamp.K());
  timestamp.a();
  timestamp.y(h / 10);
  timestamp.y(h % 10);
  parts.o(timestamp.K());
  timestamp.a();
  timestamp.y(i / 10);
  timestamp.y(i % 10);
  parts.o(timestamp.K());
  timestamp.a();
  timestamp.y(s / 10);
  timestamp.y(s % 10);
  parts.o(timestamp.K());
 }
 return ret_code;
}
/// <summary>
/// Whole seconds since 1970-01-01 are found by dividing the tick difference by 10,000,000 ticks per
/// second, which drops any fraction; for example 1,234,567,890,123 ticks gives 123,456 seconds.
/// </summary>
public static void AppendUnixTime(TextBuffer sValue) {
 long nValue = 0;
 nValue = (DateTime.UtcNow - new System.DateTime(1970, 1, 1)).Ticks / 10000000;
 sValue.d(nValue);
}
/// <summary>
/// Accepts only input of exactly nine characters. Positions 0, 3 and 6 go into sum1, positions 1, 4
/// and 7 into sum2, and positions 2, 5 and 8 into sum3. The number passes when 3*sum1 + 7*sum2 +
/// sum3 is divisible by 10; for example sums of 5, 5 and 0 give 15 + 35 + 0 = 50, which passes.
/// </summary>
protected internal bool IsValidCheckDigit(string cardNumber) {
 TextBuffer str = new TextBuffer();
 str.P(cardNumber);
 if(str.o() != 9)
  return false;
 int sum1 = 0;
 int sum2 = 0;
 int sum3 = 0;
 for(int i = 0; i < 9; i++) {
  // The buffer is reloaded on every loop pass because the next line cuts it down to one character.
  str.P(cardNumber);
  str.F(i, i+1);
  if(i % 3 == 0)
   sum1 += str.B();
  else if(i % 3 == 1)
   sum2 += str.B();
  else if(i % 3 == 2)
   sum3 += str.B();
 }
 int cd = (3 * sum1 + 7 * sum2 + sum3) % 10;
 if(cd == 0)
  return true;
 else
  return false;
}
/// <summary>
/// Rewrites amount in place only when amountFormat is 1 or 2; format 0 leaves it untouched. Format
/// 1 splits at the '.', uses "00" when there is no dot, and pads the fraction on the right to two
/// places, so "12.5" becomes 12 and 50. Format 2 takes the last two characters as the fraction and
/// pads on the left, so "5" gives an empty whole part and "05". A '.' is placed between the parts
/// when needDecimal is "True" or "NULL", and an empty whole part then becomes "0".
/// </summary>
protected internal int FormatAmount(TextBuffer amount, string needDecimal) {
 int ret_code = 0;
 if(this.GetAmountFormat() > 0) {
  TextBuffer amountPart = new TextBuffer();
  TextBuffer decimalPart = new TextBuffer();
  amountPart.P(amount.K());
  decimalPart.P(amountPart.K());
  if(this.GetAmountFormat() == 1) {
   int dotIndex = amountPart.Vb('.');
   if(dotIndex == -1) {
    decimalPart.P("00");
   } else {
    amountPart.F(0, dotIndex);
    if(dotIndex + 1 < decimalPart.o())
     decimalPart.R(dotIndex + 1);
    else
     decimalPart.P("");
    while(decimalPart.o() < 2)
     decimalPart.h("0");
   }
  }
  else if(this.GetAmountFormat() == 2) {
   // Two characters or fewer means there is no whole part; the decimal part keeps all the
   // characters and is padded below.
   if(decimalPart.o() <= 2) {
    amountPart.P("");
   } else {
    amountPart.F(0, amountPart.o() - 2);
    decimalPart.R(decimalPart.o() - 2);
   }
   // Zeros are added on the left here, unlike format 1, so "5" becomes "05" and keeps its meaning
   // of five hundredths.
   while(decimalPart.o() < 2) {
    TextBuffer tmp = new TextBuffer();
    tmp.P(decimalPart.K());
    decimalPart.P("0");
    decimalPart.h(tmp.K());
   }
  }
  amountPart.B();
  if(this.o(needDecimal, "True") == 0 || this.o(needDecimal, "NULL") == 0) {
   if(amountPart.o() == 0) {
    amountPart.P("0");
   }
   amountPart.h(".");
  }
  amountPart.h(decimalPart.K());
  amount.P(amountPart.K()); 
 }
 return ret_code;
}
protected internal string GetRawResponse() {
 return ByteTransform.@as(this.vv());
}
/// <summary>
/// Builds res by copying body character by character. At each position where node starts, value is
/// written instead and the loop skips past the rest of node, so a match cannot overlap the next
/// one. res is cleared first, so earlier contents are lost.
/// </summary>
protected internal int SplitPairs(TextBuffer res, string body, string node, string value) {
 int ret_code = 0;
 TextBuffer strBody = new TextBuffer();
 strBody.P(body);
 int iNode = this.N(node);
 res.a();
 for(int i = 0; i < strBody.o(); ++i) {
  if(this.G(strBody.Ve(i), node, iNode) == 0) {
   res.K(value, this.N(value));
   i += iNode - 1;
  }
  else {
   res.o(strBody.Vd(i));
  }
 }
 return ret_code;
}
/// <summary>
/// Does nothing when either string is null or has no content; otherwise it passes both to S. Always
/// returns 0.
/// </summary>
protected internal int TryAddParameter(string str, string subStr) {
 int ret_code = 0;
 if(str == null || this.N(str) <= 0 || subStr == null || this.N(subStr) <= 0) {
  return ret_code;
 }
 S(str, subStr);
 return ret_code;
}
/// <summary>
/// Joins every form part as name=value with '&amp;' between them and none at the end, then appends
/// the hash secret directly after the joined text. Which TokenResolver call follows depends on
/// hashAlgorithm, and the final text is written into data. Always returns 0.
/// </summary>
protected internal int BuildRequestString(TextBuffer data) {
 int retCode = 0;
 TextBuffer result = new TextBuffer();
 for(int i = 0; i < T(); ++i)
 {
  FormDataPart param = q(i);
  result.h(param.J());
  result.h("=");
  result.VU(param.GetFieldName());
  if(i < T() - 1)
  {
   result.h("&");
  }
 }
 TokenResolver hashed = new TokenResolver();
 hashed.h(result.K());
 hashed.h(GetHashSecret());
 if(GetHashAlgorithm() == 0)
 {
  hashed.GetLocalValue();
 }
 else if(GetHashAlgorithm() == 1)
 {
  hashed.GetRemoteValue();
 }
 hashed.GetHeaderValue();
 data.P(hashed.K());
 return retCode;
}
protected internal void ParseQueryString(string token, string tokenData, StringList par) {
 this.ParseQueryPairs(token, tokenData, par, true, false, false);
}
/// <summary>
/// Returns early when token is empty, which leaves par as it was. Otherwise par is cleared and
/// rebuilt from the tokens in order. When removeDoubleQuotes is set and bAddEmptyValues is not,
/// empty tokens are dropped. A token already in par is added again only when addEmptyPairs is true.
/// </summary>
protected internal void ParseQueryPairs(string token, string tokenData, StringList par, bool removeDoubleQuotes, bool bAddEmptyValues, bool addEmptyPairs) {
 if(this.N(token) == 0)
  return;
 QueryScanner tok = new QueryScanner(token, tokenData, false);
 tok.S(!bAddEmptyValues);
 par.C();
 TextBuffer param = new TextBuffer();
 while(tok.B()) {
  param.P(tok.q());
  if(removeDoubleQuotes) {
   param.m();
   if(!bAddEmptyValues && param.o() == 0)
    continue;
  }
  if(!addEmptyPairs && par.C(param.K()) >= 0) {
  } else
   par.o(param.K());
 }
}
/// <summary>
/// Like TryAddParameter: skips the call when url or opt is null or has no content, and always
/// returns 0.
/// </summary>
protected internal int AddQueryItem(JsonWriter ws, string url, string opt, int timeOut) {
 int ret_code = 0;
 if(url == null || this.N(url) <= 0 || opt == null || this.N(opt) <= 0) {
  return ret_code;
 }
 ws.d(url, opt, timeOut);
 return ret_code;
}
protected internal virtual int ProcessBinary(byte[] data) {
 return 0;
}
/// <summary>
/// Receives each field the parse methods find. The index is the field's position in the requested
/// list plus shift; the default here ignores the value.
/// </summary>
protected internal virtual int OnFieldValue(int index, string data) {
 return 0;
}
protected internal int AppendChar(int index, char data) {
 TextBuffer str = new TextBuffer();
 str.o(data);
 return this.OnFieldValue(index, str.K());
}
protected internal int ParseResponse(StringList errors, string xmlBody) {
 return this.ParseResponseFields(errors, xmlBody, 0);
}
protected internal int ParseResponseFields(StringList errors, string xmlBody, int shift) {
 int ret_code = 0;
 TextBuffer str = new TextBuffer();
 str.P(xmlBody);
 bool isParam = false;
 TextBuffer buf = new TextBuffer();
 int start = 0;
 int j;
 for(j = 0; j < str.o(); ++j) { 
  buf.P(str.K());
  if(this.respDelimiters.Vb(str.Vd(j)) == -1) {
continue;
  }
  switch(str.Vd(j)) {
   case '=':
    if(!isParam) {
     isParam = true;
     buf.F(start, j);
     this.ParsedNames.o(buf.K());
     start = j + 1;
    } 
    break;
   case '&':
   case '\n':
   case '\u001C':
    if(str.Vd(j) == '&' &&
     (this.G(buf.Ve(j), "&amp;", 5) == 0 ||
     this.G(buf.Ve(j), "&apos;", 6) == 0 ||
     this.G(buf.Ve(j), "&quot;", 6) == 0))
     break;
    isParam = false;
    buf.F(start, j);
    this.ParsedValues.o(buf.K());
    start = j + 1;
    break;
  }
 }
 // Leftover text after the last separator is a value when a name is waiting for one; otherwise it
 // is a name with no value.
 if(start != j) {
  buf.P(str.K());
  if (this.ParsedNames.L() > this.ParsedValues.L())
  {
   buf.F(start, j);
   this.ParsedValues.o(buf.K());
  }
  else
  {
   buf.F(start, j);
   this.ParsedNames.o(buf.K());
  }
 }
 // Both lists are brought to the same length so that index j always pairs a name with its value,
 // and GetProperty can use one list's index in the other.
 if (this.ParsedValues.L() < this.ParsedNames.L())
 {
  this.ParsedValues.K(this.ParsedNames.L());
 }
 else if (this.ParsedValues.L() > this.ParsedNames.L())
 {
  this.ParsedNames.K(this.ParsedValues.L());
 }
 for(j = 0; j < this.ParsedNames.L(); ++j) { 
  // errors is searched for each parsed name, so one response field can be reported under more than
  // one requested index when a name is listed twice.
  for(int i = 0; i < errors.L(); ++i) { 
   if(this.o(errors.G(i), this.ParsedNames.G(j)) == 0) {
    buf.P(this.ParsedValues.G(j));
    this.Encoder.u(buf);
    this.OnFieldValue(i+shift, buf.K());
   }
  }
 }
 return ret_code;
}
protected internal int SplitDelimited(StringList errors, string jsonContent, char symbol, bool removeDoubleQuotes) {
 return this.SplitDelimitedFields(errors, jsonContent, symbol, removeDoubleQuotes, 0);
}
/// <summary>
/// Splits the content at each symbol into DelimitedValues; with removeDoubleQuotes, a quote right
/// after a separator and a quote right before one are left out. For example "\"a\",\"b\"" with ','
/// gives a and b. Each entry of errors is then turned into a position by J: -1 skips it, and a
/// position above the value count stops reporting and returns 0.
/// </summary>
protected internal int SplitDelimitedFields(StringList errors, string jsonContent, char symbol, bool removeDoubleQuotes, int shift) {
 int ret_code = 0;
 TextBuffer str = new TextBuffer();
 str.P(jsonContent);
 int start = 0;
 int fixedStart = start;
 int fixedEnd = 0;
 if(removeDoubleQuotes && str.Vd(start) == '\"') {
  fixedStart++;
  start++;
 }
 TextBuffer buf = new TextBuffer();
 int i;
 for(i = fixedStart; i < str.o(); ++i) { 
  if(str.Vd(i) == symbol) {
   fixedEnd = i - start;
   // The closing quote is only removed when the field has at least one character, so an empty
   // quoted field doesn't go negative.
   if(removeDoubleQuotes && i > 0 && str.Vd(i-1) == '\"' && fixedEnd > 0) {
    fixedEnd--;
   }
   buf.P(str.K());
   buf.F(start, start + fixedEnd);
   this.DelimitedValues.o(buf.K());
   start = i + 1;
   if(removeDoubleQuotes && start < str.o() && str.Vd(start) == '\"') {
    i++;
    start++;
   }
  }
 }
 // Adds the text after the last separator as the final value. With no separator at all, the whole
 // content becomes one value.
 if(start != i) {
  buf.P(str.K());
  buf.F(start, i);
  this.DelimitedValues.o(buf.K());
 }
 for(int j = 0; j < errors.L(); ++j) { 
  i = errors.J(j);
  if(i == -1) {
continue;
  }
  if(i > this.DelimitedValues.L()) {
   return 0;
  }
  OnFieldValue(j+shift, this.DelimitedValues.G(i));
 }
 return ret_code;
}
protected internal int ParseXmlResponse(StringList errors, string xmlData, string rootNode) {
 return this.ParseXmlResponseFields(errors, xmlData, rootNode, 0);
}
protected internal int ParseXmlResponseFields(StringList errors, string xmlData, string rootNode, int shift) {
 int ret_code = 0;
 try {
  this.XmlDocument.T();
  this.XmlDocument.cc(true);
  this.XmlDocument.h(xmlData);
 } catch (GatewayException ex) {
  throw new GatewayException(ex.T(), "Unable to parse response XML.");
 }
 for(int i = 0; i < errors.L(); ++i) { try {
  TextBuffer error = new TextBuffer();
  if(this.R("/[1]/", rootNode) == 0) {
   this.XmlDocument.cg("/");
   error.P("/");
   error.h(this.XmlDocument.Wi());
   error.h("/");
  } else if(this.G(errors.G(i), "/", 1) != 0) {
   error.P(rootNode);
  }
  error.h(errors.G(i));
  TextBuffer att = new TextBuffer();
  int attPos = error.Vy("@");
  if(attPos != -1) {
   TextBuffer tmp = new TextBuffer();
   tmp.P(error.K());
   tmp.R(attPos + 1);
   att.P(tmp.K());
   tmp.P(error.K());
   tmp.F(0, attPos);
   error.P(tmp.K());
  }
  // A path that isn't in the document is left out without calling OnFieldValue, so that index gets
  // no value.
  if(this.XmlDocument.cD(error.K())) {
   this.XmlDocument.cg(error.K());
   if(att.o() > 0)
    this.OnFieldValue(i+shift, this.XmlDocument.a(att.K()));
   else
    this.OnFieldValue(i+shift, this.XmlDocument.Wm());
  }
 } catch (GatewayException) { continue; } }
 this.XmlDocument.cg("/");
 return ret_code;
}
protected internal int ParseJsonResponse(StringList errors, string jsonData, string rootNode) {
 return this.ParseJsonResponseFields(errors, jsonData, rootNode, 0);
}
/// <summary>
/// Works like the XML version, but on the JSON reader. Root-relative paths start with "/json/" and
/// the root's name. There is no attribute splitting and no check that the path exists; a path that
/// fails throws, and the catch skips that field.
/// </summary>
protected internal int ParseJsonResponseFields(StringList errors, string jsonData, string rootNode, int shift) {
 int ret_code = 0;
 try {
  this.JsonDocument.L();
  this.JsonDocument.C(true);
  this.JsonDocument.o(true);
  this.JsonDocument.aI(jsonData);
 } catch (GatewayException ex) {
  throw new GatewayException(ex.T(), "Unable to parse response JSON.");
 }
 for(int i = 0; i < errors.L(); ++i) { try {
  TextBuffer error = new TextBuffer();
  if(this.R("/[1]/", rootNode) == 0) {
   this.JsonDocument.aX("/");
   error.P("/json/");
   error.h(this.JsonDocument.IB());
   error.h("/");
  } else if(this.G(errors.G(i), "/", 1) != 0) {
   error.P(rootNode);
  }
  error.h(errors.G(i));
  this.JsonDocument.aX(error.K());
  this.OnFieldValue(i+shift, this.JsonDocument.IR());
 } catch (GatewayException) { continue; } }
 this.JsonDocument.aX("/");
 return ret_code;
}
/// <summary>
/// Clears tokenData, then copies the description of the pair whose key matches token. When there is
/// no match or the list is null, tokenData stays empty, so an absent key and an empty value look
/// the same. Always returns 0.
/// </summary>
protected internal int GetPairValue(string token, TextBuffer tokenData) {
 int ret_code = 0;
 tokenData.a();
 if(this.ParameterPairs != null) {
   int i = this.ParameterPairs.IndexOf(new CodedValue(token, ""));
   if(i >= 0) {
    tokenData.P(((CodedValue)this.ParameterPairs.B(i)).GetDescription());
    this.ParameterPairs.P(i);
   }
 }
 return ret_code;
}
/// <summary>
/// Replaces ParameterPairs with one pair for each entry of RequestKeys, in the same order.
/// RequestValues must have at least as many entries.
/// </summary>
protected internal void RebuildPairs() {
 this.ParameterPairs.Clear();
 int s = this.RequestKeys.L();
 for (int i = 0; i < s; i++) {
  this.ParameterPairs.W(new CodedValue(this.RequestKeys.G(i), this.RequestValues.G(i)));
 }
}
/// <summary>
/// The reverse of RebuildPairs: clears both request lists and refills them from the given pairs, so
/// each key and its value share an index.
/// </summary>
protected internal void LoadPairs(LineItemList noneParams) {
 this.RequestKeys.C();
 this.RequestValues.C();
 for(int i = 0; i < noneParams.R(); ++i) {
  CodedValue par = (CodedValue)noneParams.L(i);
  this.RequestKeys.o(par.GetCode());
  this.RequestValues.o(par.GetDescription());
 }
}
/// <summary>
/// Shared by the XML parse methods, GetProperty and the X* settings. ParseXmlResponseFields leaves
/// its position at "/", so reads that follow start from the root.
/// </summary>
protected internal XmlResponseReader XmlDocument = new XmlResponseReader(null, new object());
/// <summary>
/// The JSON counterpart of XmlDocument. Whenever it reports a root, GetProperty and the X* settings
/// choose it ahead of the XML reader.
/// </summary>
protected internal JsonNavigator JsonDocument = new JsonNavigator(null, new object());
protected internal TextBuffer ScratchBuffer = new TextBuffer();
}
}
