namespace PaymentGateway {
  // GatewayTransaction2's members under the names the transaction engines call them.
  internal partial class GatewayTransaction2 {
    /// <summary>The gateway URL.</summary>
    public string K() { return GetGatewayURL(); }
    /// <summary>The merchant login.</summary>
    public string i() { return GetMerchantLogin(); }
    public int BB(string value) { return SetCurrencyCode(value); }
    /// <summary>CardToken (a stored card reference the gateways send instead of the number) and CardLast4Digits.</summary>
    public string m() { return GetReference(); }
    public int a(string value) { return SetReference(value); }
    public int q(string value) { return SetReference(value); }
    public string o() { return GetVersion(); }
    public int Bt(string value) { return SetVersion(value); }
    public int u(string value) { return SetGatewayURL(value); }
    public int BX(string value) { return SetCurrencyExponent(value); }
  }

  internal partial class GatewayConfigurator {
    /// <summary>The XML writer of the request builders (GatewayTransaction2's Encoder); as a non-invocable member it
    /// leaves t(host, port) for the connection.</summary>
    protected internal new ValueEncoder t { get { return Encoder; } }
  }

  // GatewayTransaction's members under the names its request builders call them. The fields are those of the
  // component's properties: handler008 TransactionId, handler002 the transaction a capture, refund or void refers to,
  // requestBuffer TransactionDesc, amount TransactionAmount, OrderType AuthCode, RequestFields Level2Aggregate,
  // ItemData Level3Aggregate, currentValue InvoiceNumber.
  internal partial class GatewayTransaction {
    public string u() { return GetHandler008(); }
    public int G(string value) { return SetHandler008(value); }
    public new string T() { return GetHandler002(); }
    public int T(string value) { return SetHandler002(value); }
    public new string P() { return GetRequestText(); }
    public new int N(string value) { return SetAmount(value); }

    // The Config values the builders read through getters of the Config switch (GatewayTransaction.Settings.cs).
    public string Sx() { return GetHandler054(); }
    public string Su() { return GetHandler055(); }
    public string Sw() { return GetHandler057(); }
    public string Sy() { return GetHandler058(); }
    public string Sz() { return GetHandler063(); }
    public string SH() { return GetHandler051(); }
    public string SO() { return GetHandler052(); }
    public int SN() { return GetCounter007(); }
    public new string HH() { return GetHandler089(); }

    // The same values under the names of the readable request builders.
    public string GetCardholderPresentCode() { return GetPendingValue(); }
    public string GetIssueNumber() { return GetHandler013(); }
    public string GetStartMonth() { return GetHandler014(); }
    public string GetStartYear() { return GetHandler015(); }
    public string GetMerchantCode() { return GetHandler090(); }
    public string GetClientCode() { return GetHandler088(); }
    public string GetLocationCode() { return GetHandler089(); }
    public string GetOtherHeaders() { return GetHandler019(); }
    public string GetCustomerProfileId() { return GetHandler030(); }
    public string GetPaymentProfileId() { return GetHandler029(); }
    public string GetShippingAddressId() { return GetHandler031(); }
    public string GetSolutionId() { return GetHandler034(); }
    public string GetPaymentToken() { return GetHandler010(); }
    public string GetDeviceType() { return GetShipToAddress(); }
    public string GetTerminalCapability() { return GetShipToCity(); }
    public string GetIntegratorId() { return GetHandler091(); }
    public string GetRequestToken() { return GetHandler042(); }
    public string GetSubscriptionId() { return GetHandler043(); }
    public bool GetTransformValues() { return GetFlag008(); }
    public bool HasAmountOverride() { return GetFlag022(); }
    public bool UseXmlRpc() { return !GetFlag023(); }
    public string GetShipToField1() { return GetHandler028(); }
    public string GetShipToField2() { return GetHandler027(); }
    public string GetMerchantId() { return GetMerchantAlias(); }
    public string GetProfile() { return base.FindRequestValue("profile"); }
    public int SetTransactionAmount(string value) { return SetAmount(value); }
    public int SetAmountValue(string value) { return SetAmount(value); }
    public int SetApprovalCode(string value) { return SetAuthCode(value); }
    public int SetConfigValue(string name, string value) { return AddPair(name, value); }
    public int SetMetadata(string value) { return SetHandler040(value); }
    public int SetProfileToken(string value) { return SetReference(value); }
    public int SetEndpoint(string value) { return SetRequestFields(value); }
    public int SetResultCode(string value) { return SetItemData(value); }
    public int SetStatusText(string value) { return SetHandler002(value); }

    private void ChunkString(string name, string value) { L(name, value); }

    // The members under the names the Retail component calls them.
    public EpCardRecord GetCardReader() { return GetCard(); }
    public int SetInvoiceNumber(string value) { return SetCurrentValue(value); }
    public int SetLevel2Aggregate(string value) { return SetRequestFields(value); }
    public int SetLevel3Aggregate(string value) { return SetItemData(value); }
    public string GetTransactionDesc() { return GetRequestText(); }
    public int SetTransactionDesc(string value) { return SetRequestText(value); }
    public string GetTransactionId() { return GetHandler008(); }
    public int SetTransactionId(string value) { return SetHandler008(value); }
    public ProxyData GetProxy() { return DC(); }
    public void SetProxy(ProxyData value) { SH(value); }
    public CertificateData GetSSLAcceptServerCert() { return tF(); }
    public void SetSSLAcceptServerCert(CertificateData value) { ct(value); }
    public CertificateData GetSSLCert() { return rA(); }
    public void SetSSLCert(CertificateData value) { rM(value); }
    public CertificateData GetSSLServerCert() { return tR(); }
    public void Interrupt() { rb(); }

    // The request builders ExecuteTransaction calls for these gateways are in no file of the repo; the gateways fail
    // here as an unsupported one does.
    private int Unsupported() { throw new GatewayException(593, "This gateway's request builder is not part of this build."); }
    private int Pz() { return Unsupported(); }
    private int Pv() { return Unsupported(); }
    private int Pk() { return Unsupported(); }
    private int Pj() { return Unsupported(); }
    private int Pg() { return Unsupported(); }
    private int PF() { return Unsupported(); }
    private int xr() { return Unsupported(); }
    private int xL() { return Unsupported(); }
    private int xT() { return Unsupported(); }
    private int xS() { return Unsupported(); }
    private int xI() { return Unsupported(); }
    private int xH() { return Unsupported(); }
    private int xO() { return Unsupported(); }
    private int xE() { return Unsupported(); }
    private int xN() { return Unsupported(); }
  }

  internal sealed partial class Submission {
    /// <summary>The transaction id of the reply.</summary>
    public string z() { return GetTransactionId(); }
  }
}
