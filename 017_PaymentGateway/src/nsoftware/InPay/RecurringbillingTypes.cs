using System;
using System.ComponentModel;
using PaymentGateway;

namespace nsoftware.InPay {
  /// <summary>The SEC code of an eCheck payment (the index of the engine's SEC code list; WEB first).</summary>
  public enum RecurringbillingECheckPaymentTypes { ptWEB = 0 }

  /// <summary>A payment card (the engine's card record).</summary>
  public class CCCard {
    private readonly CardData obj;
    public CCCard() : this(new EpCardRecord()) {}
    internal CCCard(CardData obj) { this.obj = obj; }
    internal CardData Unwrap() { return obj; }
    public string Number { get { return obj.X(); } set { obj.a(value); } }
    public int ExpMonth { get { return obj.i(); } set { obj.X(value); } }
    public int ExpYear { get { return obj.R(); } set { obj.i(value); } }
    public string CVVData { get { return obj.W(); } set { obj.v(value); } }
    public int CVVPresence { get { return obj.u(); } set { obj.R(value); } }
    public int CardType { get { return obj.m(); } set { obj.h(value); } }
    public string MagneticStripe { get { return obj.S(); } set { obj.B(value); } }
    /// <summary>0 track 1 read, 1 track 2 read, 4 keyed in, 5 and 6 contactless.</summary>
    public int EntryDataSource { get { return obj.d(); } set { obj.q(value); } }
  }

  /// <summary>The payment schedule of a subscription (the record the engine sends as the schedule fields).</summary>
  public class EPPaymentSchedule {
    private readonly LedgerEntry obj;
    public EPPaymentSchedule() : this(new LedgerEntry()) {}
    internal EPPaymentSchedule(LedgerEntry obj) { this.obj = obj; }
    internal LedgerEntry Unwrap() { return obj; }
    public string Frequency { get { return obj.GetFrequency(); } set { obj.SetFrequency(value); } }
    public string FrequencyUnit { get { return obj.GetFrequencyUnit(); } set { obj.SetFrequencyUnit(value); } }
    public string RecurringAmount { get { return obj.GetRecurringAmount(); } set { obj.SetRecurringAmount(value); } }
    public int TotalPayments { get { return obj.GetTotalPayments(); } set { obj.SetTotalPayments(value); } }
    public string StartDate { get { return obj.GetStartDate(); } set { obj.SetStartDate(value); } }
    public string EndDate { get { return obj.GetEndDate(); } set { obj.SetEndDate(value); } }
    public string TrialAmount { get { return obj.GetTrialAmount(); } set { obj.SetTrialAmount(value); } }
    public int TrialPayments { get { return obj.GetTrialPayments(); } set { obj.SetTrialPayments(value); } }
  }

  /// <summary>The gateway's reply (the engine's ContactDetails).</summary>
  public class EPRecurringResponse {
    private readonly ContactDetails obj;
    internal EPRecurringResponse(ContactDetails obj) { this.obj = obj; }
    public bool Approved { get { return obj.IsApproved(); } }
    public string Code { get { return obj.GetCode(); } }
    public string Text { get { return obj.GetText(); } }
    public string ApprovalCode { get { return obj.GetApprovalCode(); } }
    public string TransactionId { get { return obj.GetTransactionId(); } }
    public string CVVResult { get { return obj.GetCVVResult(); } }
    public string AVSResult { get { return obj.GetAVSResult(); } }
    public string InvoiceNumber { get { return obj.GetInvoiceNumber(); } }
    public string ProcessorCode { get { return obj.GetProcessorCode(); } }
    public string ErrorCode { get { return obj.GetErrorCode(); } }
    public string ErrorText { get { return obj.GetErrorText(); } }
    public string SubscriptionId { get { return obj.GetSubscriptionId(); } }
    public string Data { get { return obj.GetData(); } }
  }

  /// <summary>Where the goods are shipped (the engine's shipping record).</summary>
  public class EPShipInfo {
    private readonly Subscription obj;
    public EPShipInfo() : this(new Subscription()) {}
    internal EPShipInfo(Subscription obj) { this.obj = obj; }
    internal Subscription Unwrap() { return obj; }
    public string FirstName { get { return obj.GetFirstName(); } set { obj.SetFirstName(value); } }
    public string LastName { get { return obj.GetLastName(); } set { obj.SetLastName(value); } }
    public string Address { get { return obj.GetAddress(); } set { obj.SetAddress(value); } }
    public string Address2 { get { return obj.GetAddress2(); } set { obj.SetAddress2(value); } }
    public string City { get { return obj.GetCity(); } set { obj.SetCity(value); } }
    public string State { get { return obj.GetState(); } set { obj.SetState(value); } }
    public string Zip { get { return obj.GetZip(); } set { obj.SetZip(value); } }
    public string Country { get { return obj.GetCountry(); } set { obj.SetCountry(value); } }
    public string Email { get { return obj.GetEmail(); } set { obj.SetEmail(value); } }
    public string Phone { get { return obj.GetPhone(); } set { obj.SetPhone(value); } }
  }

  /// <summary>A subscription as the gateway reports it (GetSubscriptionStatus; the engine's Dimensions).</summary>
  public class EPSubscriptionDetails {
    private readonly Dimensions obj;
    internal EPSubscriptionDetails(Dimensions obj) { this.obj = obj; }
    public string Status { get { return obj.GetStatus(); } }
    public string SubscriptionId { get { return obj.GetSubscriptionId(); } }
    public string RecurringAmount { get { return obj.GetRecurringAmount(); } }
    public string FrequencyUnit { get { return obj.GetFrequencyUnit(); } }
    public string Frequency { get { return obj.GetFrequency(); } }
    public int TotalPayments { get { return obj.GetTotalPayments(); } }
    public string StartDate { get { return obj.GetStartDate(); } }
    public string EndDate { get { return obj.GetEndDate(); } }
    public string CardNumber { get { return obj.GetCardNumber(); } }
    public int CardExpMonth { get { return obj.GetCardExpMonth(); } }
    public int CardExpYear { get { return obj.GetCardExpYear(); } }
    public string Name { get { return obj.GetName(); } }
    public int PaymentsRemaining { get { return obj.GetPaymentsRemaining(); } }
  }

  /// <summary>Licence of Recurringbilling: a saved runtime key, else the development key (which the helper refuses).</summary>
  internal sealed class RecurringbillingExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string saved = null;
        try { saved = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) {}
        if (saved != null) {
          ((Recurringbilling)instance).RuntimeLicense = saved;
          return new ByteLicense(System.Text.Encoding.Default.GetBytes(saved + "\0"));
        }
      }
      string key = null;
      int result = 0;
      try { key = LicenseHelper.K(27, type, ref result); } catch (Exception) {}
      if (key != null) context.SetSavedLicenseKey(type, key);
      return new ByteLicense(null);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutRecurringbillingTypeEditor : TypeEditorBase {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return h(27, context, provider, value);
    }
  }
}
