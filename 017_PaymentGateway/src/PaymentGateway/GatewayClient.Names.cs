namespace PaymentGateway {
  // GatewayClient's members under the names the Echeck component calls them.
  internal sealed partial class GatewayClient {
    public int IC() { return Debit(); }
    public int v(string referenceId, string amount) { return Credit(referenceId, amount); }
    public int QT(string referenceId) { return VoidTransaction(referenceId); }
    public int Iu() { return ResetSpecialFields(); }
    public int B(bool value) { return SetTestMode(value); }
    public int C(string value) { return SetTransactionAmount(value); }
    public int L(string value) { return SetCompanyName(value); }
    public string a() { return GetCompanyName(); }
    public int T(string value) { return SetCheckNumber(value); }
    public new string T() { return GetTransactionDesc(); }
    public int S(int value) { return SetPaymentType(value); }
    public new int i(string value) { return SetTransactionId(value); }
    public int o(string value) { return SetDateOfBirth(value); }
    public string d() { return GetDateOfBirth(); }
    public int v(string value) { return SetDriversLicenseNumber(value); }
    public int h(string value) { return SetDriversLicenseState(value); }
    public new string P() { return GetDriversLicenseState(); }
    public string F() { return GetSsn(); }
    public string G() { return GetInvoiceNumber(); }
    public Account aZ() { return GetAccount(); }
    public void QA(Account value) { SetAccount(value); }
    public Customer IX() { return GetCustomer(); }
    public void Qe(Customer value) { SetCustomer(value); }
    public Submission Ia() { return GetResponse(); }
  }

  internal partial class GatewayTransaction2 {
    /// <summary>A response value by name or path, "" when there is none.</summary>
    protected internal string BI(string pathOrName) { return GetPropertySafe(pathOrName); }
  }
}
