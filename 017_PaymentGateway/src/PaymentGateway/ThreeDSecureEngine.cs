using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using PaymentGateway;

namespace nsoftware.core {
  /// <summary>
  /// Engine of Threedsecure (3-D Secure 1.0.2 merchant plug-in): card range (CRReq/CRRes) and enrollment
  /// (VEReq/VERes) requests to the Directory Server, the PAReq packet for the ACS, and the check of the signed
  /// PARes the cardholder's browser brings back.
  /// </summary>
  internal class ThreeDSecureEngine : ibp50h5 {
    private readonly ibp50ch events;
    private readonly ibp50fl ssl;
    private readonly j2cs.ibp50s cardRanges = new j2cs.ibp50s();
    private ibp50u proxy;
    private ibp50jz acceptServerCert, sslCert, serverCert;
    private string authErrorUrl, acceptHeader, deviceCategory, userAgent, expMonth, expYear, cardNumber, currency, exponent,
      dsUrl, enrollErrorUrl, extension, bankId, countryCode, merchantName, merchantNumber, merchantPassword, merchantUrl,
      messageId, version, recurEnd, recurFrequency, recurInstallments, serial, amount, date, description, displayAmount, xid;
    private byte[] rootCert;
    // Results.
    private string acsUrl, cavv, cavvAlgorithm, eci, txStatus, txTime, enrolled, acctId, packetOut, errorPacket, response, vendorCode;
    private byte[] authCert;

    public ThreeDSecureEngine(ibp50ch events, ibp50fl ssl) : base(events) { this.events = events; this.ssl = ssl; Reset(); }

    // Settings (setter, getter).
    public void SetAuthenticationErrorURL(string v) { authErrorUrl = v; }     public string GetAuthenticationErrorURL() { return authErrorUrl; }
    public void SetBrowserAcceptHeader(string v) { acceptHeader = v; }        public string GetBrowserAcceptHeader() { return acceptHeader; }
    public void SetBrowserDeviceCategory(string v) { deviceCategory = v; }    public string GetBrowserDeviceCategory() { return deviceCategory; }
    public void SetBrowserUserAgentHeader(string v) { userAgent = v; }        public string GetBrowserUserAgentHeader() { return userAgent; }
    public void SetCardExpMonth(string v) { expMonth = v; }                   public string GetCardExpMonth() { return expMonth; }
    public void SetCardExpYear(string v) { expYear = v; }                     public string GetCardExpYear() { return expYear; }
    public void SetCardNumber(string v) { cardNumber = v; }                   public string GetCardNumber() { return cardNumber; }
    public void SetCurrencyCode(string v) { currency = v; }                   public string GetCurrencyCode() { return currency; }
    public void SetCurrencyExponent(string v) { exponent = v; }               public string GetCurrencyExponent() { return exponent; }
    public void SetDirectoryServerURL(string v) { dsUrl = v; }                public string GetDirectoryServerURL() { return dsUrl; }
    public void SetEnrollmentErrorURL(string v) { enrollErrorUrl = v; }       public string GetEnrollmentErrorURL() { return enrollErrorUrl; }
    public void SetExtension(string v) { extension = v; }                     public string GetExtension() { return extension; }
    public void SetMerchantBankId(string v) { bankId = v; }                   public string GetMerchantBankId() { return bankId; }
    public void SetMerchantCountryCode(string v) { countryCode = v; }         public string GetMerchantCountryCode() { return countryCode; }
    public void SetMerchantName(string v) { merchantName = v; }               public string GetMerchantName() { return merchantName; }
    public void SetMerchantNumber(string v) { merchantNumber = v; }           public string GetMerchantNumber() { return merchantNumber; }
    public void SetMerchantPassword(string v) { merchantPassword = v; }       public string GetMerchantPassword() { return merchantPassword; }
    public void SetMerchantURL(string v) { merchantUrl = v; }                 public string GetMerchantURL() { return merchantUrl; }
    public void SetMessageId(string v) { messageId = v; }                     public string GetMessageId() { return messageId; }
    public void SetProtocolVersion(string v) { version = v; }                 public string GetProtocolVersion() { return version; }
    public void SetRecurEndDate(string v) { recurEnd = v; }                   public string GetRecurEndDate() { return recurEnd; }
    public void SetRecurFrequency(string v) { recurFrequency = v; }           public string GetRecurFrequency() { return recurFrequency; }
    public void SetRecurInstallments(string v) { recurInstallments = v; }     public string GetRecurInstallments() { return recurInstallments; }
    public void SetSerialNumber(string v) { serial = v; }                     public string GetSerialNumber() { return serial; }
    public void SetTransactionAmount(string v) { amount = v; }                public string GetTransactionAmount() { return amount; }
    public void SetTransactionDate(string v) { date = v; }                    public string GetTransactionDate() { return date; }
    public void SetTransactionDescription(string v) { description = v; }      public string GetTransactionDescription() { return description; }
    public void SetTransactionDisplayAmount(string v) { displayAmount = v; }  public string GetTransactionDisplayAmount() { return displayAmount; }
    public void SetTransactionId(string v) { xid = v; }                       public string GetTransactionId() { return xid; }
    public void SetRootCertificate(byte[] v) { rootCert = v; }                public byte[] GetRootCertificate() { return rootCert; }
    public void SetProxy(ibp50u v) { proxy = v; }                             public ibp50u GetProxy() { return proxy; }
    public void SetSSLAcceptServerCert(ibp50jz v) { acceptServerCert = v; }   public ibp50jz GetSSLAcceptServerCert() { return acceptServerCert; }
    public void SetSSLCert(ibp50jz v) { sslCert = v; }                        public ibp50jz GetSSLCert() { return sslCert; }
    public ibp50jz GetSSLServerCert() { return serverCert; }
    public j2cs.ibp50s GetCardRanges() { return cardRanges; }

    // Results.
    public string GetACSURL() { return acsUrl; }
    public string GetAuthenticationCAVV() { return cavv; }
    public string GetAuthenticationCAVVAlgorithm() { return cavvAlgorithm; }
    public byte[] GetAuthenticationCertificate() { return authCert; }
    public string GetAuthenticationECI() { return eci; }
    public string GetAuthenticationStatus() { return txStatus; }
    public string GetAuthenticationTime() { return txTime; }
    public string GetCardEnrolled() { return enrolled; }
    public string GetDataPacketOut() { return packetOut; }
    public string GetErrorPacket() { return errorPacket; }
    public string GetResponsePacket() { return response; }
    public string GetVendorCode() { return vendorCode; }

    /// <summary>Config: the engine has no settings of its own.</summary>
    public string Config(string setting) { throw new ibp50gv(1, "Unknown configuration setting: " + setting); }

    /// <summary>Reset: every setting to its default, every result cleared.</summary>
    public void Reset() {
      authErrorUrl = acceptHeader = deviceCategory = userAgent = cardNumber = dsUrl = enrollErrorUrl = extension = merchantName =
        merchantNumber = merchantPassword = merchantUrl = messageId = recurEnd = recurFrequency = recurInstallments = serial =
        amount = date = description = displayAmount = xid = "";
      expMonth = "01"; expYear = "00"; currency = countryCode = "840"; exponent = "2"; bankId = "000000"; version = "1.0.2";
      rootCert = new byte[0]; timeout = 30; proxy = null; acceptServerCert = sslCert = serverCert = null;
      ClearResults(); cardRanges.Clear();
    }

    private void ClearResults() {
      acsUrl = cavv = cavvAlgorithm = eci = txStatus = txTime = enrolled = acctId = packetOut = errorPacket = response = vendorCode = "";
      authCert = new byte[0];
    }

    private string Merchant(bool withPassword) {
      return "<Merchant><acqBIN>" + Esc(bankId) + "</acqBIN><merID>" + Esc(merchantNumber) + "</merID>"
        + (withPassword ? "<password>" + Esc(merchantPassword) + "</password>" : "") + "</Merchant>";
    }

    /// <summary>RequestCardRanges: CRReq to the Directory Server; each range of the CRRes is reported and kept.</summary>
    public void RequestCardRanges() {
      ClearResults(); cardRanges.Clear();
      XmlElement res = Exchange("CRReq", "<version>" + Esc(version) + "</version>" + Merchant(true)
        + (serial.Length > 0 ? "<serialNumber>" + Esc(serial) + "</serialNumber>" : ""), "CRRes", enrollErrorUrl);
      foreach (XmlElement cr in res.SelectNodes("CR")) {
        string[] range = { Text(cr, "begin"), Text(cr, "end"), Text(cr, "action") };
        cardRanges.Add(range);
        events.a(range[0], range[1], range[2]);
        CheckHandler();
      }
      if (Text(res, "serialNumber").Length > 0) serial = Text(res, "serialNumber");
    }

    /// <summary>VerifyEnrollment: VEReq to the Directory Server; the VERes gives CardEnrolled and the ACS URL.</summary>
    public void VerifyEnrollment() {
      ClearResults();
      XmlElement res = Exchange("VEReq", "<version>" + Esc(version) + "</version><pan>" + Esc(cardNumber) + "</pan>" + Merchant(true)
        + "<Browser><deviceCategory>" + Esc(deviceCategory.Length == 0 ? "0" : deviceCategory) + "</deviceCategory><accept>"
        + Esc(acceptHeader) + "</accept><userAgent>" + Esc(userAgent) + "</userAgent></Browser>"
        + (extension.Length > 0 ? "<Extension>" + extension + "</Extension>" : ""), "VERes", enrollErrorUrl);
      enrolled = Text(res, "CH/enrolled");
      acctId = Text(res, "CH/acctID");
      acsUrl = Text(res, "url");
      if (enrolled.Length == 0) Invalid("VERes", "CH.enrolled", enrollErrorUrl);
    }

    /// <summary>GetAuthenticationPacket: the PAReq message, deflated (zlib) and base64-encoded, for the PaReq form field.</summary>
    public string GetAuthenticationPacket() {
      if (xid.Length == 0) { byte[] b = new byte[20]; new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(b); xid = Convert.ToBase64String(b); }
      if (date.Length == 0) date = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
      string recur = recurFrequency.Length > 0 ? "<Recur><frequency>" + Esc(recurFrequency) + "</frequency><endRecur>" + Esc(recurEnd) + "</endRecur></Recur>" : "";
      string packet = Message("PAReq", "<version>" + Esc(version) + "</version><Merchant><acqBIN>" + Esc(bankId) + "</acqBIN><merID>"
        + Esc(merchantNumber) + "</merID><name>" + Esc(merchantName) + "</name><country>" + Esc(countryCode) + "</country><url>"
        + Esc(merchantUrl) + "</url></Merchant><Purchase><xid>" + Esc(xid) + "</xid><date>" + Esc(date) + "</date><amount>"
        + Esc(displayAmount) + "</amount><purchAmount>" + Esc(amount) + "</purchAmount><currency>" + Esc(currency)
        + "</currency><exponent>" + Esc(exponent) + "</exponent><desc>" + Esc(description) + "</desc>" + recur
        + (recurInstallments.Length > 0 ? "<install>" + Esc(recurInstallments) + "</install>" : "") + "</Purchase><CH><acctID>"
        + Esc(acctId) + "</acctID><expiry>" + Esc(expYear + expMonth) + "</expiry></CH>"
        + (extension.Length > 0 ? "<Extension>" + extension + "</Extension>" : ""));
      packetOut = packet;
      return Convert.ToBase64String(Deflate(Encoding.UTF8.GetBytes(packet)));
    }

    /// <summary>CheckAuthenticationResponse: inflates the PARes, checks its signature (and the signer against
    /// RootCertificate when set) and its transaction id, and reads the TX results.</summary>
    public void CheckAuthenticationResponse(string responseData) {
      ClearResults();
      XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
      try {
        response = Encoding.UTF8.GetString(Inflate(Convert.FromBase64String(responseData.Trim())));
        doc.LoadXml(response);
      } catch (Exception e) { throw new ibp50gv(e, 5, "Invalid PARes: " + e.Message); }
      events.a(Encoding.UTF8.GetBytes(response)); CheckHandler();
      XmlElement res = (XmlElement)doc.SelectSingleNode("/ThreeDSecure/Message/PARes");
      if (res == null) Invalid("PARes", "PARes", authErrorUrl);
      XmlElement sig = (XmlElement)doc.SelectSingleNode("/ThreeDSecure/Message/*[local-name()='Signature']");
      if (sig == null) throw new ibp50gv(21, "The PARes message is not signed.");
      SignedXml signed = new SignedXml(doc);
      signed.LoadXml(sig);
      X509Certificate2 signer = null;
      X509Certificate2Collection chainCerts = new X509Certificate2Collection();
      foreach (object clause in signed.KeyInfo)
        if (clause is KeyInfoX509Data)
          foreach (X509Certificate c in ((KeyInfoX509Data)clause).Certificates) { chainCerts.Add(new X509Certificate2(c)); if (signer == null) signer = new X509Certificate2(c); }
      if (signer == null || !signed.CheckSignature(signer, true) || !SignsPares(signed, res))
        throw new ibp50gv(21, "The signature of the PARes message is invalid.");
      authCert = signer.RawData;
      if (rootCert != null && rootCert.Length > 0 && !Trusted(signer, chainCerts, new X509Certificate2(rootCert)))
        throw new ibp50gv(22, "The PARes signing certificate does not chain to RootCertificate.");
      if (xid.Length > 0 && Text(res, "Purchase/xid") != xid)
        throw new ibp50gv(23, "The PARes transaction id does not match TransactionId.");
      txTime = Text(res, "TX/time");
      txStatus = Text(res, "TX/status");
      cavv = Text(res, "TX/cavv");
      eci = Text(res, "TX/eci");
      cavvAlgorithm = Text(res, "TX/cavvAlgorithm");
      vendorCode = Text(res, "TX/vendorCode");
      if (txStatus.Length == 0) Invalid("PARes", "TX.status", authErrorUrl);
    }

    private static bool SignsPares(SignedXml signed, XmlElement res) {
      string id = res.GetAttribute("id");
      foreach (Reference r in signed.SignedInfo.References) if (id.Length > 0 && r.Uri == "#" + id) return true;
      return false;
    }

    private static bool Trusted(X509Certificate2 signer, X509Certificate2Collection extra, X509Certificate2 root) {
      if (signer.Thumbprint == root.Thumbprint) return true;
      X509Chain chain = new X509Chain();
      chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
      chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
      chain.ChainPolicy.ExtraStore.Add(root);
      chain.ChainPolicy.ExtraStore.AddRange(extra);
      if (!chain.Build(signer)) return false;
      return chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Thumbprint == root.Thumbprint;
    }

    private string Message(string type, string body) {
      string id = messageId.Length > 0 ? messageId : DateTime.UtcNow.Ticks.ToString();
      return "<ThreeDSecure><Message id=\"" + Esc(id) + "\"><" + type + ">" + body + "</" + type + "></Message></ThreeDSecure>";
    }

    /// <summary>Posts a request to the Directory Server and returns the expected response element; an Error message
    /// from the server or a response of another form is an error.</summary>
    private XmlElement Exchange(string type, string body, string expected, string errorUrl) {
      packetOut = Message(type, body);
      response = Post(dsUrl, packetOut);
      XmlDocument doc = new XmlDocument();
      try { doc.LoadXml(response); } catch (XmlException) { Invalid(expected, "ThreeDSecure", errorUrl); }
      XmlElement error = (XmlElement)doc.SelectSingleNode("/ThreeDSecure/Message/Error");
      if (error != null) {
        vendorCode = Text(error, "vendorCode");
        int code; int.TryParse(Text(error, "errorCode"), out code);
        throw new ibp50gv(code, "Server error: " + Text(error, "errorMessage") + " " + Text(error, "errorDetail"));
      }
      XmlElement res = (XmlElement)doc.SelectSingleNode("/ThreeDSecure/Message/" + expected);
      if (res == null) Invalid(expected, expected, errorUrl);
      return res;
    }

    /// <summary>An invalid response: the Error message is kept as ErrorPacket, posted to the error URL when one is set.</summary>
    private void Invalid(string type, string element, string errorUrl) {
      errorPacket = Message("Error", "<version>" + Esc(version) + "</version><errorCode>5</errorCode><errorMessage>Format of one or more elements is invalid according to the specification</errorMessage><errorDetail>"
        + Esc(element) + "</errorDetail>");
      if (errorUrl.Length > 0) { try { Post(errorUrl, errorPacket); } catch (ibp50gv) {} }
      throw new ibp50gv(5, "Invalid " + type + " message: " + element);
    }

    private string Post(string url, string packet) {
      byte[] data = Encoding.UTF8.GetBytes(packet);
      events.b(data); CheckHandler();
      try {
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
        req.Method = "POST";
        req.ContentType = "text/xml; charset=utf-8";
        req.Timeout = req.ReadWriteTimeout = timeout > 0 ? timeout * 1000 : System.Threading.Timeout.Infinite;
        req.ServerCertificateValidationCallback = CheckServerCert;
        running = req;
        using (Stream s = req.GetRequestStream()) s.Write(data, 0, data.Length);
        using (WebResponse resp = req.GetResponse())
        using (MemoryStream ms = new MemoryStream()) {
          resp.GetResponseStream().CopyTo(ms);
          events.a(ms.ToArray()); CheckHandler();
          return Encoding.UTF8.GetString(ms.ToArray());
        }
      } catch (WebException e) {
        throw new ibp50gv(e, 151, "HTTP error: " + e.Message);
      } finally { running = null; }
    }

    private bool CheckServerCert(object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
      byte[] raw = cert.GetRawCertData();
      serverCert = new CertificateData(raw);
      CertificateData accept = acceptServerCert as CertificateData;
      bool[] ok = { errors == System.Net.Security.SslPolicyErrors.None
        || (accept != null && accept.GetEncoded() != null && Convert.ToBase64String(accept.GetEncoded()) == Convert.ToBase64String(raw)) };
      ssl.t(raw, cert.Subject, cert.Issuer, ok[0] ? "OK" : errors.ToString(), ok);
      ssl.b7("Server certificate " + (ok[0] ? "accepted" : "rejected") + ": " + cert.Subject);
      return ok[0];
    }

    private static string Text(XmlElement e, string path) {
      XmlNode n = e.SelectSingleNode(path);
      return n == null ? "" : n.InnerText;
    }

    private static string Esc(string s) { return System.Security.SecurityElement.Escape(s ?? ""); }

    /// <summary>zlib (RFC 1950) stream: header, deflate data, Adler-32 of the input.</summary>
    internal static byte[] Deflate(byte[] data) {
      MemoryStream ms = new MemoryStream();
      ms.WriteByte(0x78); ms.WriteByte(0x9C);
      using (DeflateStream d = new DeflateStream(ms, CompressionMode.Compress, true)) d.Write(data, 0, data.Length);
      uint a = 1, b = 0;
      foreach (byte x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
      uint adler = (b << 16) | a;
      ms.WriteByte((byte)(adler >> 24)); ms.WriteByte((byte)(adler >> 16)); ms.WriteByte((byte)(adler >> 8)); ms.WriteByte((byte)adler);
      return ms.ToArray();
    }

    internal static byte[] Inflate(byte[] data) {
      using (DeflateStream d = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
      using (MemoryStream ms = new MemoryStream()) { d.CopyTo(ms); return ms.ToArray(); }
    }
  }
}
