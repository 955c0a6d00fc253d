using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace PaymentGateway {
  // Members of the text, list, encoder, document and HTTP classes under the names the Retail and Recurringbilling
  // engines (GatewayTransaction, CardFieldResolver) call them; most stand for a member of the class under another name.
  internal partial class TextBuffer {
    public int Assign(string value) { return P(value); }
    public void Clear() { a(); }
    public int Length() { return o(); }
    public int GetLength() { return o(); }
    public string Value() { return K(); }
    public byte[] ToResultString() { return i(); }
    public byte[] GetBytes() { return i(); }
    public byte[] ToBytes() { return i(); }
    /// <summary>The character at index, or 0 past the end.</summary>
    public char CharAt(int index) { return index >= 0 && index < o() ? Vd(index) : (char)0; }
    public bool EqualsText(string value) { return Vh(value); }
    public bool TextEquals(string value) { return Vh(value); }
    public bool TextEqualsIgnoreCase(string value) { return VV(value); }
    public bool Matches(string value) { return VV(value); }
    public bool Contains(string value) { return Vt(value); }
    public bool EndsWith(string value) { return Vm(value); }
    public bool Vn(string value) { return StartsWith(value); }
    public void AppendInt(int value) { y(value); }
    public void AppendNumber(int value) { y(value); }
    public void AppendChar(char value) { o(value); }
    public void AppendTransformed(string value) { AppendEscaped(value); }
    public int IndexOfChar(char value) { return Vb(value); }
    public int IndexOf(char value) { return Vb(value); }
    public int IndexOf(char value, int start) { return T(value, start); }
    public void KeepFrom(int start) { R(start); }
    public void KeepRange(int start, int end) { F(start, end); }
    public void Slice(int start, int end) { F(start, end); }
    public void Substring(int start, int end) { F(start, end); }
    public void RemoveAll(char value) { Vf(value); }
    public void RemoveLeading(int count) { Va(count); }
    public void RemoveStart(int count) { Va(count); }
    public void Replace(string oldValue, string newValue) { E(oldValue, newValue); }
    public void ToUpper() { d(); }
    public void Trim() { m(); }
    /// <summary>Decodes URL encoding in the text.</summary>
    public void h() { P(HttpUtility.UrlDecode(K())); }
  }

  internal sealed partial class TokenResolver {
    /// <summary>The digest text in lower case.</summary>
    public void Finish() { q(); }
  }

  internal partial class StringList {
    public new int Count() { return Size(); }
    public int GetCount() { return Size(); }
    public string Get(int index) { return G(index); }
    public string GetItem(int index) { return G(index); }
    public string GetName(int index) { return G(index); }
    public int SetValue(int index, string value) { return SetAt(index, value); }
    public int d(int index, string value) { return SetAt(index, value); }
    /// <summary>Appends text to the last item.</summary>
    public int a(string value) { this[base.Count - 1] = G(base.Count - 1) + value; return 0; }
  }

  internal partial class LineItemList {
    public int GetCount() { return Size(); }
    public object GetItem(int index) { return GetAt(index); }
  }

  internal partial class ValueEncoder {
    public int AppendElement(TextBuffer buffer, string name, string value) { return E(buffer, name, value); }
    public int AddElement(TextBuffer buffer, string name, string value) { return E(buffer, name, value); }
    public int AddBufferElement(TextBuffer buffer, string name, TextBuffer value) { return E(buffer, name, value.K()); }
    public int T(TextBuffer buffer, string name, TextBuffer value) { return E(buffer, name, value.K()); }
    public int AppendNumberElement(TextBuffer buffer, string name, int value) { return a(buffer, name, value); }
    /// <summary>An element around the value as it is (not escaped).</summary>
    public int AddRawElement(TextBuffer buffer, string name, string value, bool writeEmpty) { return l(buffer, name, value, false, "", "", writeEmpty); }
    public int AppendBlock(TextBuffer buffer, string name, string content, bool escape, string attribute, string attributeValue, bool writeEmpty) {
      return l(buffer, name, content, escape, attribute, attributeValue, writeEmpty);
    }
    /// <summary>An element whose start tag carries the attribute text given; an empty value writes nothing.</summary>
    public int d(TextBuffer buffer, string name, string value, bool escape, string attributes) {
      if (string.IsNullOrEmpty(value)) return 0;
      buffer.h("<" + name + (string.IsNullOrEmpty(attributes) ? "" : " " + attributes) + ">");
      if (escape) buffer.AppendEscaped(value); else buffer.h(value);
      buffer.h("</" + name + ">");
      return 0;
    }
    /// <summary>An element in the namespace prefix given; an empty value writes nothing.</summary>
    public int S(TextBuffer buffer, string name, string value, bool escape, string attributes, string prefix) {
      return d(buffer, string.IsNullOrEmpty(prefix) ? name : prefix + ":" + name, value, escape, attributes);
    }
    /// <summary>A JSON member with a string value.</summary>
    public int y(TextBuffer json, string name, string value) { return V(json, name, value, true, false); }
    /// <summary>A JSON member: quote writes the value as a string, else as it is (number, boolean, object); skipEmpty
    /// leaves an empty value out.</summary>
    public int V(TextBuffer json, string name, string value, bool quote, bool skipEmpty) {
      if (skipEmpty && string.IsNullOrEmpty(value)) return 0;
      string text = json.K().TrimEnd();
      if (text.Length > 0 && "{[,".IndexOf(text[text.Length - 1]) < 0) json.h(",");
      json.h(JsonWriter.Quote(name) + ":" + (quote ? JsonWriter.Quote(value) : (string.IsNullOrEmpty(value) ? "null" : value)));
      return 0;
    }
    /// <summary>The value right-aligned with leading zeros in a field of width.</summary>
    public int F(OutputWriter record, string value, int width) { return t(record, value, width, '0', 2); }
    /// <summary>The card type, from the number when none is set.</summary>
    public int E(CardData card) { return card.m() != 0 ? card.m() : CardTypeResolver.J(card.X()); }
    public int GetCardTypeIndex(CardData card) { return E(card); }
    public bool IsInteger(string value) { int n; return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n); }
    public bool IsNumeric(string value) { return !string.IsNullOrEmpty(value) && value.All(char.IsDigit); }
    public bool i(string value) { return IsNumeric(value); }
    public void SetEscaping(bool value) { SetEscapeXml(value); }
    public void Unescape(TextBuffer text) { u(text); }
  }

  internal static partial class ByteTransform {
    public static byte[] ToText(string value) { return ao(value); }
    /// <summary>Mode 9: character references and entities replaced by the characters.</summary>
    public static string Transform(int mode, string value) { return a(mode, value); }
    /// <summary>Mode 8: the bytes a hex text (given as its bytes) encodes.</summary>
    public static byte[] L(int mode, byte[] data) {
      if (mode != 8) throw new GatewayException(-1, "Unsupported byte transform " + mode + ".");
      string hex = @as(data);
      byte[] result = new byte[hex.Length / 2];
      for (int i = 0; i < result.Length; i++) result[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber);
      return result;
    }
    /// <summary>Mode 3: base64 text of a Latin-1 text.</summary>
    public static string m(int mode, string value) {
      if (mode == 3) return Convert.ToBase64String(ao(value));
      throw new GatewayException(-1, "Unsupported text transform " + mode + ".");
    }
    /// <summary>The bytes of a text, one byte a character.</summary>
    public static byte[] aP(string value) { return ao(value); }
    /// <summary>The text from start on.</summary>
    public static string aK(string value, int start) { return value.Substring(start); }
    /// <summary>A copy of the bytes.</summary>
    public static byte[] C(byte[] data) { return data == null ? new byte[0] : (byte[])data.Clone(); }
    /// <summary>The hex digits of a number.</summary>
    public static string aN(int value) { return value.ToString("x"); }
    /// <summary>Ordinal comparison (the sort order of request parameters).</summary>
    public static int aQ(string a, string b) { return string.CompareOrdinal(a, b); }
  }

  /// <summary>Keyed digests of the engines: m(algorithm, key, data) with "hmacsha1" or "hmacsha256".</summary>
  internal static class CryptoUtil {
    public static byte[] m(string algorithm, byte[] key, byte[] data) {
      HMAC hmac;
      switch ((algorithm ?? "").ToLowerInvariant()) {
        case "hmacsha1": hmac = new HMACSHA1(key); break;
        case "hmacsha256": hmac = new HMACSHA256(key); break;
        default: throw new GatewayException(-1, "Unsupported algorithm " + algorithm + ".");
      }
      using (hmac) return hmac.ComputeHash(data);
    }
    /// <summary>count random bytes.</summary>
    public static byte[] y(int count) { byte[] b = new byte[count]; using (RandomNumberGenerator r = RandomNumberGenerator.Create()) r.GetBytes(b); return b; }
  }

  /// <summary>AES of the engines: X(iv) and L(key) set the IV and key, d(data) the input; X() encrypts, N() decrypts and
  /// C() gives the output. F(mode) 0 CBC, 1 ECB; h(padding) 0 PKCS #7, 1 none; E and i set key and block sizes; J(true)
  /// puts the IV in front of the ciphertext (and takes it from there when decrypting).</summary>
  internal sealed class AesCipher {
    private byte[] iv = new byte[16], key = new byte[16], input = new byte[0], output = new byte[0];
    private int mode, padding, keySize = 128;
    private bool ivInData;
    public AesCipher(object owner, object syncRoot) {}
    public void X(byte[] value) { iv = value; }
    public void L(byte[] value) { key = value; }
    public void d(byte[] value) { input = value ?? new byte[0]; }
    public void F(int value) { mode = value; }
    public void E(int bits) { keySize = bits; }
    public void h(int value) { padding = value; }
    public void i(int bits) {}
    public void J(bool value) { ivInData = value; }
    public byte[] C() { return output; }
    public void X() { output = Run(true); }
    public void N() { output = Run(false); }
    private byte[] Run(bool encrypt) {
      try {
        using (Aes aes = Aes.Create()) {
          aes.Mode = mode == 1 ? CipherMode.ECB : CipherMode.CBC;
          aes.Padding = padding == 1 ? PaddingMode.None : PaddingMode.PKCS7;
          byte[] k = key; Array.Resize(ref k, keySize / 8);
          byte[] data = input, vector = iv;
          if (!encrypt && ivInData) { vector = data.Take(16).ToArray(); data = data.Skip(16).ToArray(); }
          using (ICryptoTransform t = encrypt ? aes.CreateEncryptor(k, vector) : aes.CreateDecryptor(k, vector)) {
            byte[] result = t.TransformFinalBlock(data, 0, data.Length);
            return encrypt && ivInData ? vector.Concat(result).ToArray() : result;
          }
        }
      } catch (CryptographicException e) { throw new GatewayException(e, 602, e.Message); }
    }
  }

  /// <summary>Reads a date in one format and writes it in another (.NET date format strings).</summary>
  internal sealed class DateConverter {
    private DateTime value;
    public void Parse(string text, string format) { value = DateTime.ParseExact(text, format, CultureInfo.InvariantCulture); }
    public void Format(TextBuffer output, string format) { output.P(value.ToString(format, CultureInfo.InvariantCulture)); }
  }

  internal sealed partial class CurrentDateParts {
    public CurrentDateParts() : this(DateTime.Now) {}
    /// <summary>Takes the current time again.</summary>
    public void a() { time = DateTime.Now; }
    public string a(string format) { return X(format); }
  }

  internal sealed partial class FieldRequest {
    public bool IsGet() { return K(); }
    public string StringValue() { return h(); }
    public int IntValue() { return i(); }
    public bool BoolValue() { return N(); }
  }

  internal partial class StringHelper {
    public int GetLength(string value) { return N(value); }
    public int LengthOf(string value) { return N(value); }
  }

  internal partial class FormContentBase {
    public string GetName() { return J(); }
    public string S() { return J(); }
    public void L(string value) { P(value); }
  }

  internal partial class OutputWriter {
    /// <summary>Hex digits in upper case.</summary>
    public void v() { K(ByteTransform.ao(K().ToUpperInvariant())); }
    /// <summary>Cuts the data to count bytes or pads it with zero bytes.</summary>
    public void v(int count) { byte[] b = R(); Array.Resize(ref b, count); K(b); }
    public int S(byte[] bytes, int count) { return a(bytes, count); }
    /// <summary>Replaces base64 text by the bytes it encodes.</summary>
    public void W() { K(Convert.FromBase64String(K())); }
  }

  internal sealed partial class ResultNode {
    public string GetName() { return F(); }
    public string GetValue() { return o(); }
  }

  internal sealed partial class QueryScanner {
    /// <summary>Skips a token.</summary>
    public void F() { q(); }
  }

  internal partial class XmlResponseReader {
    public void Load(string xml) { Parse(xml); }
    public void SetInput(string xml) { Parse(xml); }
    public void Initialize() { T(); }
    public void SetIgnoreNamespaces(bool value) { if (value) ns(); }
    public void SetRelaxed(bool value) { cO(!value); }
    public bool HasPath(string path) { return HasXPath(path); }
    public void SelectPath(string path) { SetXPath(path); }
    public bool TrySetXPath(string path) { if (!HasXPath(path)) return false; SetXPath(path); return true; }
    public int ChildCount() { return GetChildCount(); }
    public string GetValue() { return GetElementText(); }
    public string GetText() { return GetElementText(); }
    public string GetNodeText() { return GetElementText(); }
    public string GetInnerXml() { return current.InnerXml; }
    public LineItemList GetChildren() { return z(); }
    /// <summary>The attribute count of the current element, and an attribute's name (K gives its value).</summary>
    public int G() { return current.Attributes.Count; }
    public string i(int index) { return current.Attributes[index].Name; }
  }

  internal sealed partial class JsonNavigator {
    public bool C() { return root != null; }
    public bool IsParsed() { return C(); }
    public void Load(string json) { aI(json); }
    public void Reset() { L(); }
    public void SetBuildDom(bool value) { o(value); }
    public void SetRelaxed(bool value) { C(!value); }
    public void SetXPath(string path) { aX(path); }
    public bool MoveTo(string path) { if (!L(path)) return false; aX(path); return true; }
    public string ReadValue() { return IR(); }
    public bool HasElement(string path) { return L(path); }
    public bool HasValue(string path) { return L(path) && Find(path).Text.Length > 0; }
    public void SetRawOutput(bool value) { K(value); }
    public string GetSubtree() { return IR(); }
    /// <summary>The JSON text of the current value.</summary>
    public string If() { return current.Raw; }
  }

  internal sealed partial class JsonWriter {
    private readonly JsonNavigator reader = new JsonNavigator(null, null);
    private string input = "";
    public void BeginObject() { F(); }
    public void EndObject() { d(); }
    /// <summary>Opens an array; T() closes it.</summary>
    public void R() { Separator(); text.Append('['); first.Push(true); }
    public void T() { text.Append(']'); if (first.Count > 0) first.Pop(); }
    public void BeginArray() { R(); }
    public void EndArray() { T(); }
    /// <summary>A member name; the value written next (an object, an array) is its value.</summary>
    public void m(string name) { Separator(); text.Append(Quote(name)).Append(':'); afterName = true; }
    public void WritePropertyName(string name) { m(name); }
    public void WriteField(string name, string value, int type) { d(name, value, type); }
    /// <summary>An array item: type 2 a string, else as it is.</summary>
    public void h(string value, int type) { Separator(); text.Append(type == 2 ? Quote(value) : (string.IsNullOrEmpty(value) ? "null" : value)); }
    public string GetOutput() { return P(); }
    // The text read back: L sets it, G parses it, a(path) chooses a value, B() and C() give its name and text.
    public void L(string json) { input = json ?? ""; }
    public void J(bool buildDom) { reader.o(buildDom); }
    public void G() { reader.aI(input); }
    public void a(string path) { reader.aX(path); }
    public string B() { return reader.IB(); }
    public string C() { return reader.IR(); }
  }

  internal sealed partial class CustomerProfile {
    /// <summary>Reads a Level2Aggregate (as ToXml writes it); an empty text clears the data.</summary>
    public int Load(string xml) {
      Clear();
      if (N(xml) == 0) return 0;
      XmlResponseReader reader = new XmlResponseReader(this, new object());
      try { reader.Parse(xml); } catch (GatewayException) { throw new GatewayException(592, "Error parsing Level2 aggregate."); }
      reader.SetXPath("/");
      foreach (ResultNode n in reader.z()) {
        switch (n.F()) {
          case "DutyAmount": SetDutyAmount(n.o()); break;
          case "FreightAmount": SetFreightAmount(n.o()); break;
          case "PONumber": SetPONumber(n.o()); break;
          case "ShipFromZip": SetShipFromZip(n.o()); break;
          case "ShipToZip": SetShipToZip(n.o()); break;
          case "TaxAmount": SetTaxAmount(n.o()); break;
          case "TaxExempt": SetTaxExempt(string.Equals(n.o(), "True", StringComparison.OrdinalIgnoreCase) ? 1 : string.Equals(n.o(), "False", StringComparison.OrdinalIgnoreCase) ? 2 : 0); break;
        }
      }
      if (reader.HasXPath("/Level2Aggregate/SpecialFields")) {
        reader.SetXPath("/Level2Aggregate/SpecialFields");
        foreach (ResultNode n in reader.z()) SetSpecialField(n.F().TrimStart('_'), n.o());
      }
      return 0;
    }
    public int L(string xml) { return Load(xml); }
    public void Clear() { dutyAmount = freightAmount = poNumber = shipFromZip = shipToZip = taxAmount = ""; taxExempt = 0; specialFields.Clear(); }
    public void eW() { Clear(); }
    // The Level 2 values in the order of the engine's Level 2 field slots (0 PO number, 1 tax, 2 tax exemption,
    // 3 ship-from ZIP, 4 ship-to ZIP, 5 duty, 6 freight).
    public string q() { return GetPONumber(); }
    public string ee() { return GetTaxAmount(); }
    public string F() { return GetShipFromZip(); }
    public string ec() { return GetShipToZip(); }
    public string y() { return GetDutyAmount(); }
    public new string W() { return GetFreightAmount(); }
    public new int N() { return GetTaxExempt(); }
    public int GetTaxStatus() { return GetTaxExempt(); }
    public int es() { return specialFields.Count; }
    public new int Count() { return specialFields.Count; }
    public string a(int index) { return ((CodedValue)specialFields[index]).GetCode(); }
    public string y(int index) { return ((CodedValue)specialFields[index]).GetDescription(); }
    public string GetName(int index) { return a(index); }
    public string GetValue(int index) { return y(index); }
    /// <summary>The value of the special field of that name, "" when there is none.</summary>
    public string W(string name) {
      foreach (CodedValue f in specialFields) if (f.GetCode() == name) return f.GetDescription();
      return "";
    }
    public string GetValue(string name) { return W(name); }
  }

  /// <summary>A header of an HTTP reply: i(name) tells whether it has that name, T() gives its value.</summary>
  internal sealed class HttpHeader {
    private readonly string name, value;
    public HttpHeader(string name, string value) { this.name = name; this.value = value; }
    public bool i(string other) { return string.Equals(name, other, StringComparison.OrdinalIgnoreCase); }
    public string T() { return value; }
  }

  /// <summary>Finds a header of an HTTP reply by name.</summary>
  internal static class HttpHeaders {
    public static string W(LineItemList headers, string name) {
      foreach (HttpHeader h in headers) if (h.i(name)) return h.T();
      return "";
    }
    public static string GetValue(LineItemList headers, string name) { return W(headers, name); }
  }

  internal partial class ApiRequest {
    /// <summary>The headers of the last reply (HttpHeader items) and their count.</summary>
    public LineItemList vL() {
      LineItemList list = new LineItemList();
      foreach (string line in vK().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)) {
        int colon = line.IndexOf(':');
        if (colon > 0) list.Add(new HttpHeader(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
      }
      return list;
    }
    public int vD() { return vL().Count; }
    public LineItemList ResponseHeaders() { return vL(); }
    /// <summary>Posts the body set with SD to the URL given; pr gets the URL.</summary>
    public void pn(string url) { Sw(url); SO(2); }
    public void Post(string url) { pn(url); }
    public void pr(string url) { Sw(url); SO(1); }
    /// <summary>Clears the request settings.</summary>
    public void rZ() { K(0); }
    public void SetAuthorization(string user) { Sy(user); }
    public void SetHeaders(string password) { Sx(password); }
    public override string m(string configuration) {
      // The body of the last reply.
      if (configuration == "TransferredData") return ByteTransform.@as(vv());
      return base.m(configuration);
    }
  }

  internal partial class GatewayBase {
    /// <summary>The name/value pairs the connection reports (Notify), kept in order.</summary>
    protected internal readonly LineItemList NotifiedValues = new LineItemList();
    public void L(string name, string value) { NotifiedValues.Add(new CodedValue(name, value)); }
    public void SetParameter(string name, string value) { S(name, value); }
    public void SetFormField(string name, string value) { S(name, value); }
    public void SetRequestField(string name, string value) { S(name, value); }
    public FormDataPart GetRequestField(int index) { return q(index); }
    public FormDataPart GetPart(int index) { return q(index); }
    public List<FormDataPart> GetRequestFieldList() { return fields; }
    public int GetRequestFieldCount() { return fields.Count; }
    public int GetPartCount() { return fields.Count; }
    /// <summary>The request body; with a text, the URL.</summary>
    public void SetPostData(byte[] data) { SD(data); }
    public void SetPostData(string url) { Sw(url); }
    public void SetRequestBody(byte[] data) { SD(data); }
    public void SetContentType(string value) { Su(value); }
    public void SetUser(string value) { Sy(value); }
    public void SetPassword(string value) { Sx(value); }
    public void SetRequestHeaders(string value) { Ac(value); }
    public void SetOtherHeaders(string value) { Ac(value); }
    public void SetHttpMethod(string value) { AT(value); }
    public void SetAuthMode(int value) { Sz(value); }
    public int CompareNoCase(string a, string b) { return R(a, b); }
    public int CompareExact(string a, string b) { return o(a, b); }
    public int CompareStrings(string a, string b) { return o(a, b); }
    public int CompareValues(string a, string b) { return o(a, b); }
    public int CompareStart(string a, string b, int count) { return G(a, b, count); }
    /// <summary>Sends the request: 1 a GET, 2 a POST of the body set.</summary>
    public void SendHttpRequest(int action) { SO(action); }
    public void SendGetRequest() { SO(1); }
    // The request settings of a new transaction (the names GatewayTransaction gives P, DT, K, Ac, C and AF).
    public void SetResultCode(int count) { P(count); }
    public string GetTargetUrl() { return DT(); }
    public void SetTargetUrl(string value) { AF(value); }
    public void SetRequestMode(int level) { K(level); }
    public void SetRequestCurrency(string headers) { Ac(headers); }
    public void SetRetryCount(int value) { C(value); }
    public int ToInt(string value) { return i(value); }
  }
}

namespace PaymentGateway {
  // The card under the names the Retail and Recurringbilling engines call its members. Entry data sources as the
  // engines read them: 0 track 1 read, 1 track 2 read, 4 keyed in, 5 and 6 contactless (6 from track 2).
  internal partial class CardData {
    private bool encrypted;
    /// <summary>Set while the engine writes a key block into the stripe field.</summary>
    internal bool bpm;
    public int GetCardType() { return m(); }
    public void SetCardType(int value) { h(value); }
    public string GetNumber() { return X(); }
    public int GetExpMonth() { return i(); }
    public int GetExpYear() { return R(); }
    public string GetCvv() { return W(); }
    public string GetCvvData() { return W(); }
    public int GetCvvIndicator() { return u(); }
    public int GetCvvPresence() { return u(); }
    public int GetEntryDataSource() { return d(); }
    public int GetEntryMode() { return d(); }
    public string GetMagneticStripe() { return S(); }
    public string GetRawData() { return S(); }
    public void SetRawData(string value) { B(value); }
    /// <summary>Track 1 and track 2 reads.</summary>
    public bool K() { return d() == 0; }
    public bool cj() { return d() == 1 || d() == 6; }
    public bool HasSecurityCode() { return K(); }
    public bool HasAlternateCode() { return cj(); }
    /// <summary>Keyed in: no track was read.</summary>
    public bool v() { return !K() && !cj() && d() != 5; }
    public bool IsKeyed() { return v(); }
    /// <summary>The number is encrypted (so it is not checked).</summary>
    public bool y() { return encrypted; }
    public void d(bool value) { encrypted = value; }
    public bool IsValidationDisabled() { return y(); }
    public void SetValidationDisabled(bool value) { d(value); }
    /// <summary>Clears the number and the CVV data.</summary>
    public void q() { L.a(); bph.a(); }
    /// <summary>The expiry as MMYY, "" when it is not set.</summary>
    public string cm() { return bpk < 0 || bpl < 0 ? "" : bpk.ToString("00") + bpl.ToString("00"); }
    public string GetExpirationDate() { return cm(); }
    /// <summary>Reads the number and expiry from the stripe: track 1 "%B number^name^YYMM…", track 2 ";number=YYMM…".</summary>
    public void cc() {
      string track = S().Trim().TrimStart('%', ';');
      if (track.Length > 0 && (track[0] == 'B' || track[0] == 'b')) track = track.Substring(1);
      int separator = track.IndexOfAny(new[] { '^', '=' });
      if (separator <= 0) return;
      a(track.Substring(0, separator));
      string rest = track.Substring(separator + 1);
      if (track[separator] == '^') { int second = rest.IndexOf('^'); rest = second >= 0 ? rest.Substring(second + 1) : ""; }
      int yy, mm;
      if (rest.Length >= 4 && int.TryParse(rest.Substring(0, 2), out yy) && int.TryParse(rest.Substring(2, 2), out mm) && mm >= 1 && mm <= 12) { X(mm); i(yy); }
    }
  }
}

namespace PaymentGateway {
  /// <summary>The shared empty byte array of the records.</summary>
  internal static class Buffers {
    public static readonly byte[] Empty = new byte[0];
  }

  /// <summary>A text the regular-expression replacer appends to: fs appends, h() gives the text.</summary>
  internal sealed class TextSink {
    private readonly StringBuilder text = new StringBuilder();
    public void fs(string value) { text.Append(value); }
    public string h() { return text.ToString(); }
  }
}
