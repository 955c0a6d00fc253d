/*
 * Holds one customer record as a fixed table of typed fields that requests are built from and
 * responses are parsed into, with typed get and set wrappers over those fields. ResetState creates
 * every field, sets per-field version and mode options, and places each field in Fields by
 * explicit index. The constructor calls ResetState, so a new object always has a full table.
 * Repeating parts (ship-to addresses, additional notes, additional contact refs and returned
 * contacts) live in list objects whose lines are filled in OnParsed. GetOrSetField routes named
 * properties that have no plain field mapping and passes every other name to the base class.
 */
using System;

namespace App.Transactions      {
internal sealed class CustomerRecord : ListQueryBase {
  internal TextField ListId;
  internal TextField TimeCreated;
  internal TextField TimeModified;
  internal TextField EditSequence;
  internal TextField CustomerName;
  internal TextField FullName;
  internal TextField CompanyName;
  internal TextField Salutation;
  internal TextField FirstName;
  internal TextField MiddleInitial;
  internal TextField LastName;
  internal TextField JobDescription;
  internal TextField Notes;
  internal TextField Phone;
  internal TextField AltPhone;
  internal TextField Fax;
  internal TextField Email;
  internal TextField Cc;
  internal TextField SeparateContact;
  internal TextField AltContactName;
  internal TextField ResaleNumber;
  internal TextField AccountNumber;
  internal TextField PrintAs;
  internal AmountField NonInclusiveBalance;
  internal AmountField OpeningBalance;
  internal AmountField TotalBalance;
  internal AmountField CreditLimit;
  internal DateField JobStartDate;
  internal DateField JobProjectedEndDate;
  internal DateField JobEndDate;
  internal DateField OpeningBalanceDate;
  internal AddressBlock BillingAddress;
  internal AddressBlock ShippingAddress;
  internal AddressBlock BillingAddressBlock;
  internal AddressBlock ShippingAddressBlock;
  internal ReferenceField JobTypeRef;
  internal ReferenceField PriceLevelRef;
  internal ReferenceField SalesTaxCodeRef;
  internal ReferenceField ItemSalesTaxRef;
  internal ReferenceField ParentRef;
  internal ReferenceField CustomerTypeRef;
  internal ReferenceField TermsRef;
  internal ReferenceField SalesRepRef;
  internal ReferenceField PreferredPaymentMethodRef;
  internal ReferenceField ClassRef;
  internal BoolField2 IsActive;
  internal EnumField JobStatus;
  internal EnumField PreferredDeliveryMethod;
  /// <summary>
  /// Typed CreditCardInfo despite its name; it occupies slot 42 of Fields, and SetDataExtensions
  /// keeps that slot pointing at the current object.
  /// </summary>
  internal CreditCardInfo DataExtensions;
  /// <summary>
  /// Not placed in Fields; it is reached through field index -1, which ThrowInvalidFieldIndex
  /// routes to it and InvalidFieldName reports as ContactName.
  /// </summary>
  internal ContactFieldGroup ContactNameBlock;
  internal IntField Sublevel;
  internal TextField SalesTaxCountry;
  internal TextField ExternalGuid;
  internal ReferenceField CurrencyRef;
  internal ShipToAddressList ShipToAddresses;
  internal AdditionalNotesList AdditionalNotes;
  internal AdditionalContactRefList AdditionalContactRefs;
  internal ContactsRetList ContactsRet;

  /// <summary>
  /// Kept in step with the pending mark on PreferredDeliveryMethod. It starts false, which matches
  /// the MarkPending call in ResetState.
  /// </summary>
  internal bool IncludePreferredDelivery;




  internal override string ObjectName() {
    return "Customer";
  }




  /// <summary>
  /// Rebuilds every field from scratch, so values held before the call are dropped and all fields
  /// return to their defaults. Fields gets 57 slots and FieldCount is set to 57 up front, because
  /// slots are later filled by explicit index rather than appended; each index from 0 to 56
  /// receives exactly one field. The steps run in order: create the fields, name the enum values,
  /// set version and mode options, then place the fields in the table.
  /// </summary>
  protected internal override void ResetState() {
    Fields = new QbField[57];
    FieldCount = 57;
    ListId = new TextField(this, "", "Id", "ListID", 2, 0, 2);
    this.TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
    TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
    EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
    CustomerName = new TextField(this, "", "CustomerName", "Name", 0, 1, 2, 41);
    ParentRef = new ReferenceField(this, "", "Parent", "ParentRef", 1, 1, 2);
    this.FullName = new TextField(this, "", "FullName", "FullName", 2, 2, 0, 209);
    this.IsActive = new BoolField2(this, true, "IsActive", "IsActive", 1, 1, 2);
    ClassRef = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
    Sublevel = new IntField(this, 0, "Sublevel", "Sublevel", 2, 2, 0);
    CompanyName = new TextField(this, "", "CompanyName", "CompanyName", 1, 1, 2, 41);
    Salutation = new TextField(this, "", "Salutation", "Salutation", 1, 1, 2, 15);
    FirstName = new TextField(this, "", "FirstName", "FirstName", 1, 1, 2, 41);
    this.MiddleInitial = new TextField(this, "", "MiddleInitial", "MiddleName", 1, 1, 2, 41);
    LastName = new TextField(this, "", "LastName", "LastName", 1, 1, 2, 41);
    BillingAddress = new AddressBlock(this, "", "BillingAddress", "BillAddress", 1, 1, 2);
    ShippingAddress = new AddressBlock(this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);
    PrintAs = new TextField(this, "", "PrintAs", "PrintAs", 1, 1, 2, 110);
    Phone = new TextField(this, "", "Phone", "Phone", 1, 1, 2, 21);
    AltPhone = new TextField(this, "", "AltPhone", "AltPhone", 1, 1, 2, 21);
    Fax = new TextField(this, "", "Fax", "Fax", 1, 1, 2, 21);
    Email = new TextField(this, "", "Email", "Email", 1, 1, 2, 99);
    Cc = new TextField(this, "", "Cc", "Cc", 1, 1, 2, 1023);
    this.SeparateContact = new TextField(this, "", "SeparateContact", "Contact", 1, 1, 2, 41);
    AltContactName = new TextField(this, "", "AltContactName", "AltContact", 1, 1, 2, 41);
    AdditionalContactRefs = new AdditionalContactRefList(this, "AdditionalContactRef", "", "AdditionalContactRef", "", 1, 1, 2);
    ContactsRet = new ContactsRetList(this, "ContactsRet", "", "ContactsRet", "", 1, 1, 2);
    CustomerTypeRef = new ReferenceField(this, "", "CustomerType", "CustomerTypeRef", 1, 1, 2);
    TermsRef = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
    SalesRepRef = new ReferenceField(this, "", "SalesRep", "SalesRepRef", 1, 1, 2);
    // The string Balance appears twice: as the fourth argument of NonInclusiveBalance and as the
    // third argument of TotalBalance. Anything matching on these names must respect which argument
    // position it reads.
    NonInclusiveBalance = new AmountField(this, "", "NonInclusiveBalance", "Balance", 2, 2, 2);
    OpeningBalance = new AmountField(this, "", "OpeningBalance", "OpenBalance", 1, 2, 2);
    OpeningBalanceDate = new DateField(this, "", "OpeningBalanceDate", "OpenBalanceDate", 1, 2, 2);
    TotalBalance = new AmountField(this, "", "Balance", "TotalBalance", 2, 2, 2);
    SalesTaxCodeRef = new ReferenceField(this, "", "TaxCode", "SalesTaxCodeRef", 1, 1, 2);
    ItemSalesTaxRef = new ReferenceField(this, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
    ResaleNumber = new TextField(this, "", "ResaleNumber", "ResaleNumber", 1, 1, 2, 15);
    AccountNumber = new TextField(this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 99);
    CreditLimit = new AmountField(this, "", "CreditLimit", "CreditLimit", 1, 1, 2);
    PriceLevelRef = new ReferenceField(this, "", "PriceLevel", "PriceLevelRef", 1, 1, 2);
    // The last argument, 6, equals the number of value names registered for JobStatus below.
    // PreferredDeliveryMethod likewise gets 4 and has four names.
    JobStatus = new EnumField(this, 0, "JobStatus", "JobStatus", 1, 1, 2, 6);
    Notes = new TextField(this, "", "Notes", "Notes", 1, 1, 2);
    // Created without the owner reference that every other field here receives.
    DataExtensions = new CreditCardInfo();
    PreferredPaymentMethodRef = new ReferenceField(this, "", "PreferredPaymentMethod", "PreferredPaymentMethodRef", 1, 1, 2);
    JobStartDate = new DateField(this, "", "JobStartDate", "JobStartDate", 1, 1, 2);
    JobProjectedEndDate = new DateField(this, "", "JobProjectedEndDate", "JobProjectedEndDate", 1, 1, 2);
    JobEndDate = new DateField(this, "", "JobEndDate", "JobEndDate", 1, 1, 2);
    JobDescription = new TextField(this, "", "JobDescription", "JobDesc", 1, 1, 2, 99);
    JobTypeRef = new ReferenceField(this, "", "JobType", "JobTypeRef", 1, 1, 2);
    // The group is built from the SeparateContact and name fields, so they must exist before this
    // line. SetContactName parses into them and GetContactName joins them back.
    ContactNameBlock = new ContactFieldGroup(this.SeparateContact, Salutation, FirstName, this.MiddleInitial, LastName);
    // These two address-block fields are distinct from BillingAddress and ShippingAddress and sit
    // at slots 55 and 56.
    ShippingAddressBlock = new AddressBlock(this, "", "ShippingAddressBlock", "ShipAddressBlock", 2, 2, 2);
    BillingAddressBlock = new AddressBlock(this, "", "BillingAddressBlock", "BillAddressBlock", 2, 2, 2);
    SalesTaxCountry = new TextField(this, "", "SalesTaxCountry", "SalesTaxCountry", 1, 1, 2);
    CurrencyRef = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
    ExternalGuid = new TextField(this, "", "ExternalGUID", "ExternalGUID", 1, 2, 2);
    PreferredDeliveryMethod = new EnumField(this, 0, "PreferredDeliveryMethod", "PreferredDeliveryMethod", 1, 1, 2, 4);
    ShipToAddresses = new ShipToAddressList(this, "", "ShipToAddress", "ShipToAddress", "ShipToAddress", 1, 1, 2);
    AdditionalNotes = new AdditionalNotesList(this, "", "AdditionalNotes", "AdditionalNotesRet", "AdditionalNotesRet", 1, 1, 2);

    // Names pair with values starting at 1, for example Awarded with 3. The initial value 0,
    // passed to the constructor, has no name registered here.
    JobStatus.SetValueName("None", 1);
    JobStatus.SetValueName("Pending", 2);
    JobStatus.SetValueName("Awarded", 3);
    JobStatus.SetValueName("InProgress", 4);
    JobStatus.SetValueName("Closed", 5);
    JobStatus.SetValueName("NotAwarded", 6);
    PreferredDeliveryMethod.SetValueName("None", 1);
    PreferredDeliveryMethod.SetValueName("Email", 2);
    PreferredDeliveryMethod.SetValueName("Fax", 3);
    PreferredDeliveryMethod.SetValueName("Mail", 4);
    // Each field gets its own version string. Cc, PreferredDeliveryMethod, ShipToAddresses,
    // ClassRef and AdditionalContactRefs share 12.0, and ContactsRet alone has 13.0. The same
    // strings recur for these fields in the SetOptionalVersion calls below.
    PriceLevelRef.SetRequiredVersion("4.0");
    Notes.SetRequiredVersion("3.0");
    PreferredPaymentMethodRef.SetRequiredVersion("3.0");
    ((QbField) DataExtensions).SetRequiredVersion("3.0");
    SalesTaxCountry.SetRequiredVersion("6.0");
    CurrencyRef.SetRequiredVersion("8.0");
    ExternalGuid.SetRequiredVersion("8.0");
    Cc.SetRequiredVersion("12.0");
    PreferredDeliveryMethod.SetRequiredVersion("12.0");
    ShipToAddresses.SetRequiredVersion("12.0");
    AdditionalNotes.SetRequiredVersion("12.0");
    ClassRef.SetRequiredVersion("12.0");
    AdditionalContactRefs.SetRequiredVersion("12.0");
    ContactsRet.SetRequiredVersion("13.0");
    // Flag is applied to a chosen subset of fields only; TermsRef, ResaleNumber, Phone and the
    // name fields are not among them.
    PriceLevelRef.Flag();
    Notes.Flag();
    ((QbField) DataExtensions).Flag();
    JobStatus.Flag();
    this.JobStartDate.Flag();
    this.JobProjectedEndDate.Flag();
    this.JobEndDate.Flag();
    JobDescription.Flag();
    JobTypeRef.Flag();
    AccountNumber.Flag();
    PreferredPaymentMethodRef.Flag();
    CreditLimit.Flag();
    SalesTaxCountry.Flag();
    this.ItemSalesTaxRef.Flag();
    this.SalesTaxCodeRef.Flag();
    this.SalesRepRef.Flag();
    CustomerTypeRef.Flag();
    this.SeparateContact.Flag();
    this.AltContactName.Flag();
    IsActive.Flag();
    this.CurrencyRef.Flag();
    this.ExternalGuid.Flag();
    PreferredDeliveryMethod.Flag();
    // PreferredDeliveryMethod starts pending, and only SetIncludePreferredDelivery(true) clears
    // that mark. PrintAs is marked pending the same way, and no call in this class clears it.
    PreferredDeliveryMethod.MarkPending();
    ParentRef.Lock();
    PrintAs.MarkPending();
    ((QbField) this.SalesTaxCodeRef).SetIncludeMode("TaxCodeRef");
    ((QbField) this.ItemSalesTaxRef).SetIncludeMode("EXCLUDEOLD");
    ((QbField) this.PriceLevelRef).SetIncludeMode("EXCLUDEOLD");
    // Most optional versions are 3.0. The fields that need 12.0 or 13.0 repeat their required
    // version here.
    ParentRef.SetOptionalVersion("3.0");
    IsActive.SetOptionalVersion("3.0");
    CustomerTypeRef.SetOptionalVersion("3.0");
    this.TermsRef.SetOptionalVersion("3.0");
    this.SalesRepRef.SetOptionalVersion("3.0");
    this.SalesTaxCodeRef.SetOptionalVersion("3.0");
    this.ItemSalesTaxRef.SetOptionalVersion("3.0");
    this.ResaleNumber.SetOptionalVersion("3.0");
    JobStatus.SetOptionalVersion("3.0");
    this.JobStartDate.SetOptionalVersion("3.0");
    this.JobProjectedEndDate.SetOptionalVersion("3.0");
    this.JobEndDate.SetOptionalVersion("3.0");
    JobDescription.SetOptionalVersion("3.0");
    JobTypeRef.SetOptionalVersion("3.0");
    Cc.SetOptionalVersion("12.0");
    PreferredDeliveryMethod.SetOptionalVersion("12.0");
    ShipToAddresses.SetOptionalVersion("12.0");
    ClassRef.SetOptionalVersion("12.0");
    AdditionalContactRefs.SetOptionalVersion("12.0");
    ContactsRet.SetOptionalVersion("13.0");
    // The index, not the order of these statements, fixes each field's position. For example,
    // ShipToAddresses is assigned near the end but sits at 17, between ShippingAddress at 16 and
    // PrintAs at 18. Index 42 must stay DataExtensions, because SetDataExtensions writes to that
    // slot directly.
    Fields[0] = ListId;
    Fields[1] = TimeCreated;
    Fields[2] = TimeModified;
    Fields[3] = EditSequence;
    Fields[4] = CustomerName;
    Fields[8] = ParentRef;
    Fields[5] = FullName;
    Fields[6] = IsActive;
    Fields[7] = ClassRef;
    Fields[9] = Sublevel;
    Fields[10] = CompanyName;
    Fields[11] = Salutation;
    Fields[12] = FirstName;
    Fields[13] = MiddleInitial;
    Fields[14] = LastName;
    Fields[15] = BillingAddress;
    Fields[16] = ShippingAddress;
    Fields[18] = PrintAs;
    Fields[19] = Phone;
    Fields[20] = AltPhone;
    Fields[21] = Fax;
    Fields[22] = Email;
    Fields[23] = Cc;
    Fields[24] = SeparateContact;
    Fields[25] = AltContactName;
    Fields[26] = AdditionalContactRefs;
    Fields[27] = ContactsRet;
    Fields[28] = CustomerTypeRef;
    Fields[29] = TermsRef;
    Fields[30] = SalesRepRef;
    Fields[31] = NonInclusiveBalance;
    Fields[32] = OpeningBalance;
    Fields[33] = OpeningBalanceDate;
    Fields[34] = TotalBalance;
    Fields[35] = SalesTaxCodeRef;
    Fields[36] = ItemSalesTaxRef;
    Fields[38] = ResaleNumber;
    Fields[39] = AccountNumber;
    Fields[40] = CreditLimit;
    Fields[52] = PriceLevelRef;
    Fields[44] = JobStartDate;
    Fields[43] = JobStatus;
    Fields[45] = JobProjectedEndDate;
    Fields[46] = JobEndDate;
    Fields[47] = JobDescription;
    Fields[48] = JobTypeRef;
    Fields[49] = Notes;
    Fields[41] = PreferredPaymentMethodRef;
    Fields[42] = DataExtensions;
    Fields[55] = ShippingAddressBlock;
    Fields[56] = BillingAddressBlock;
    Fields[37] = SalesTaxCountry;
    Fields[53] = ExternalGuid;
    Fields[54] = CurrencyRef;
    Fields[17] = ShipToAddresses;
    Fields[50] = AdditionalNotes;
    Fields[51] = PreferredDeliveryMethod;
  }








  public CustomerRecord(object aa, object ab)
    : base(ab) {
    // Events is set only when the first argument is an IDataReceiver; any other object leaves the
    // base value untouched.
    if (aa is IDataReceiver)
      base.Events = (IDataReceiver) aa;
    // ResetState marks PreferredDeliveryMethod pending and the flag below is set to false, so the
    // field and IncludePreferredDelivery agree on a new object.
    ResetState();
    IncludePreferredDelivery = false;
  }





  public CreditCardInfo GetDataExtensions() {
    return DataExtensions;
  }





  /// <summary>
  /// Null is replaced by a new empty CreditCardInfo, so neither DataExtensions nor Fields[42] is
  /// null after this call. The slot is rewritten because it still held the previous object.
  /// </summary>
  public void SetDataExtensions(CreditCardInfo aa) {
    DataExtensions = aa;
    if (DataExtensions == null)
      DataExtensions = new CreditCardInfo();
    Fields[42] = DataExtensions;
  }




  public string GetListId() {
    return ListId.GetText();
  }




  public string GetName() {
    return CustomerName.GetText();
  }




  public bool GetIsActive() {
    return IsActive.GetFlag();
  }




  public string GetParentFullName() {
    return ParentRef.GetFullName();
  }




  public string GetParentListId() {
    return ParentRef.GetListId();
  }




  public string GetCompanyName() {
    return CompanyName.GetText();
  }




  public string GetClassListId() {
    return ClassRef.GetListId();
  }




  public string GetClassFullName() {
    return ClassRef.GetFullName();
  }




  public void SetName(string aa) {
    CustomerName.AssignValue(aa);
  }




  public void SetIsActive(bool aa) {
    IsActive.SetFlag(aa);
  }




  public void SetParentFullName(string aa) {
    ParentRef.SetFullName(aa);
  }




  public void SetParentListId(string aa) {
    ParentRef.SetListId(aa);
  }




  public void SetCompanyName(string aa) {
    CompanyName.AssignValue(aa);
  }




  public void SetClassListId(string aa) {
    ClassRef.SetListId(aa);
  }




  public void SetClassFullName(string aa) {
    ClassRef.SetFullName(aa);
  }




  /// <summary>
  /// Reads the contact name through the group, which joins the separate contact and name fields,
  /// rather than from any single field.
  /// </summary>
  public string GetContactName() {
    return ContactNameBlock.BuildFullValue();
  }




  public string GetAltContactName() {
    return AltContactName.GetText();
  }




  public void SetContactName(string aa) {
    ContactNameBlock.ClearAndParse(aa);
  }




  public void SetAltContactName(string aa) {
    AltContactName.AssignValue(aa);
  }




  public string GetBillingAddress() {
    return BillingAddress.GetAddressXml();
  }




  public string GetShippingAddress() {
    return ShippingAddress.GetAddressXml();
  }




  public string GetPhone() {
    return Phone.GetText();
  }




  public string GetAltPhone() {
    return AltPhone.GetText();
  }




  public string GetFax() {
    return Fax.GetText();
  }




  public string GetEmail() {
    return Email.GetText();
  }




  public string GetCc() {
    return Cc.GetText();
  }




  public string GetSalesTaxCodeFullName() {
    return SalesTaxCodeRef.GetFullName();
  }




  public string GetSalesTaxCodeListId() {
    return SalesTaxCodeRef.GetListId();
  }




  public string GetItemSalesTaxFullName() {
    return ItemSalesTaxRef.GetFullName();
  }




  public string GetItemSalesTaxListId() {
    return ItemSalesTaxRef.GetListId();
  }




  public string GetResaleNumber() {
    return ResaleNumber.GetText();
  }




  public string GetTotalBalance() {
    return TotalBalance.GetText();
  }




  public string GetCreditLimit() {
    return CreditLimit.GetText();
  }




  public string GetAccountNumber() {
    return AccountNumber.GetText();
  }




  public string GetCustomerTypeFullName() {
    return CustomerTypeRef.GetFullName();
  }




  public string GetCustomerTypeListId() {
    return CustomerTypeRef.GetListId();
  }




  public string GetTermsFullName() {
    return TermsRef.GetFullName();
  }




  public string GetTermsListId() {
    return TermsRef.GetListId();
  }




  public string GetSalesRepFullName() {
    return SalesRepRef.GetFullName();
  }




  public string GetSalesRepListId() {
    return SalesRepRef.GetListId();
  }




  public string GetNotes() {
    return Notes.GetText();
  }




  public string GetPreferredDeliveryMethod() {
    return PreferredDeliveryMethod.GetFormattedValue();
  }




  public int GetShipToAddressCount() {
    return ShipToAddresses.GetAddressCount();
  }




  /// <summary>
  /// Any index outside the bound checked below, including negative values, returns an empty string
  /// instead of throwing. Inside the bound, the line is cast to AddressBlock and its body is built
  /// with TryBuildBody.
  /// </summary>
  public string GetShipToAddress(int aa) {
    if (aa < 0 || aa >= ShipToAddresses.GetLines().L())
      return "";

    AddressBlock ab = (AddressBlock) ShipToAddresses.GetLines().i(aa);

    return ab.TryBuildBody();
  }




  public int GetAdditionalNotesCount() {
    return this.AdditionalNotes.GetNoteCount();
  }




  /// <summary>
  /// Uses the same guard as GetShipToAddress. Each line is cast to the AdditionalNotes type, which
  /// shares its name with the list field, and is rendered with BuildNoteXml.
  /// </summary>
  public string GetAdditionalNote(int aa) {
    if (aa < 0 || aa >= this.AdditionalNotes.GetLines().L())
      return "";

    AdditionalNotes ab = (AdditionalNotes) this.AdditionalNotes.GetLines().i(aa);

    return ab.BuildNoteXml();
  }




  public int GetAdditionalContactRefCount() {
    return AdditionalContactRefs.Count();
  }




  /// <summary>
  /// No bounds check is made here. GetOrSetField checks the index against
  /// GetAdditionalContactRefCount before calling this getter and the matching value getter.
  /// </summary>
  public string GetAdditionalContactRefName(int aa) {
    return AdditionalContactRefs.GetContactName(aa);
  }




  public string GetAdditionalContactRefValue(int aa) {
    return AdditionalContactRefs.GetContactValue(aa);
  }




  public int GetContactsRetCount() {
    return ContactsRet.Count();
  }




  public string GetContactsRet(int aa) {
    return ContactsRet.GetText(aa);
  }




  public void SetBillingAddress(string aa) {
    BillingAddress.SetAddress(aa);
  }




  public void SetShippingAddress(string aa) {
    ShippingAddress.SetAddress(aa);
  }




  public void SetPhone(string aa) {
    Phone.AssignValue(aa);
  }




  public void SetAltPhone(string aa) {
    AltPhone.AssignValue(aa);
  }




  public void SetFax(string aa) {
    Fax.AssignValue(aa);
  }




  public void SetEmail(string aa) {
    Email.AssignValue(aa);
  }




  public void SetCc(string aa) {
    Cc.AssignValue(aa);
  }




  public void SetSalesTaxCodeFullName(string aa) {
    SalesTaxCodeRef.SetFullName(aa);
  }




  public void SetSalesTaxCodeListId(string aa) {
    SalesTaxCodeRef.SetListId(aa);
  }




  public void SetItemSalesTaxFullName(string aa) {
    ItemSalesTaxRef.SetFullName(aa);
  }




  public void SetItemSalesTaxListId(string aa) {
    ItemSalesTaxRef.SetListId(aa);
  }




  public void SetResaleNumber(string aa) {
    ResaleNumber.AssignValue(aa);
  }




  /// <summary>
  /// CreditLimit is parsed as an amount, unlike the text setters around it, which assign the value
  /// directly.
  /// </summary>
  public void SetCreditLimit(string aa) {
    CreditLimit.ParseAmount(aa);
  }




  public void SetAccountNumber(string aa) {
    AccountNumber.AssignValue(aa);
  }




  public void SetCustomerTypeFullName(string aa) {
    CustomerTypeRef.SetFullName(aa);
  }




  public void SetCustomerTypeListId(string aa) {
    CustomerTypeRef.SetListId(aa);
  }




  public void SetTermsFullName(string aa) {
    TermsRef.SetFullName(aa);
  }




  public void SetTermsListId(string aa) {
    TermsRef.SetListId(aa);
  }




  public void SetSalesRepFullName(string aa) {
    SalesRepRef.SetFullName(aa);
  }




  public void SetSalesRepListId(string aa) {
    SalesRepRef.SetListId(aa);
  }




  public void SetNotes(string aa) {
    Notes.AssignValue(aa);
  }




  /// <summary>
  /// Setting a value leaves the field's pending mark as it is; only SetIncludePreferredDelivery
  /// changes that mark.
  /// </summary>
  public void SetPreferredDeliveryMethod(string aa) {
    PreferredDeliveryMethod.SetValue(aa);
  }




  /// <summary>
  /// Sets the number of ship-to lines. SetShipToAddressItem only accepts indexes below the
  /// resulting count.
  /// </summary>
  public void SetShipToAddressCount(int aa) {
    ShipToAddresses.SetAddressCount(aa);
  }




  /// <summary>
  /// Checks against GetAddressCount, while GetShipToAddress checks against the line list. An
  /// out-of-range index is ignored without error.
  /// </summary>
  public void SetShipToAddressItem(int aa, string ab) {
    if (aa < 0 || aa >= ShipToAddresses.GetAddressCount())
      return;

    AddressBlock ac = (AddressBlock) ShipToAddresses.GetLines().i(aa);

    ac.ApplyXml(ab);
  }




  public void SetAdditionalNotesCount(int aa) {
    this.AdditionalNotes.SetNoteCount(aa);
  }




  /// <summary>
  /// Stores the text and then marks the note included. Out-of-range indexes, checked against
  /// GetNoteCount, are ignored.
  /// </summary>
  public void SetAdditionalNoteItem(int aa, string ab) {
    if (aa < 0 || aa >= this.AdditionalNotes.GetNoteCount())
      return;

    AdditionalNotes ac = (AdditionalNotes) this.AdditionalNotes.GetLines().i(aa);

    ac.SetCachedValue(ab);
    ac.SetIncluded(true);
  }




  /// <summary>
  /// Resize takes the new count, and the name and value setters address entries within it.
  /// </summary>
  public void SetAdditionalContactRefCount(int aa) {
    AdditionalContactRefs.Resize(aa);
  }




  public void SetAdditionalContactRefName(int aa, string ab) {
    AdditionalContactRefs.SetContactName(aa, ab);
  }




  public void SetAdditionalContactRefValue(int aa, string ab) {
    AdditionalContactRefs.SetContactValue(aa, ab);
  }




  /// <summary>
  /// ContactsRet entries are plain text items, addressed by index within the size given here.
  /// </summary>
  public void SetContactsRetCount(int aa) {
    ContactsRet.Resize(aa);
  }




  public void SetContactsRetItem(int aa, string ab) {
    ContactsRet.SetText(aa, ab);
  }




  /// <summary>
  /// A true value clears the pending mark on PreferredDeliveryMethod and a false value sets it
  /// again, keeping the field in step with the bool.
  /// </summary>
  public void SetIncludePreferredDelivery(bool aa) {
    IncludePreferredDelivery = aa;
    if (IncludePreferredDelivery)
      PreferredDeliveryMethod.ClearPending();
    else
      PreferredDeliveryMethod.MarkPending();
  }




  public bool GetIncludePreferredDelivery() {
    return IncludePreferredDelivery;
  }





  /// <summary>
  /// Index -1 is the contact-name pseudo field, so the second argument is handed to
  /// ContactNameBlock.SetLevelAndId. Any other index throws QbStatus 902, with the index in the
  /// message.
  /// </summary>
  protected internal override void ThrowInvalidFieldIndex(int aa, int ab) {
    switch (aa) {
      case -1: ContactNameBlock.SetLevelAndId(ab); break;
      default: throw new QbStatus(902, "Invalid field index " + aa);
    }
  }





  /// <summary>
  /// Fills each of the four repeating lists from the parsed request in turn; the plain fields are
  /// not touched here.
  /// </summary>
  protected internal override void OnParsed(QbXmlRequest aa) {
    ShipToAddresses.ParseLines(aa);
    this.AdditionalNotes.ParseLines(aa);
    AdditionalContactRefs.ParseLines(aa);
    ContactsRet.ParseLines(aa);
  }




  /// <summary>
  /// Pairs with ThrowInvalidFieldIndex: -1 is named ContactName, and every other index yields
  /// Unknown.
  /// </summary>
  protected internal override string InvalidFieldName(int aa) {
    switch (aa) {
      case -1: return "ContactName";
    }
    return "Unknown";
  }





  /// <summary>
  /// Each branch matches a property name with aa.G. When aa.Q() is true the branch returns the
  /// current value as text; otherwise it applies a value taken from aa (aa.F, aa.A or aa.M) and
  /// returns an empty string. Names not listed fall through to the base implementation.
  /// </summary>
  protected internal override string GetOrSetField(ConnectorSettings aa) {
    int ab;
    if (aa.G("PrintAs")) {
      if (aa.Q())
        return PrintAs.GetText();
      else {
        PrintAs.AssignValue(aa.F());
        return "";
      }
    } else if (aa.G("PreferredDeliveryMethod")) {
      if (aa.Q())
        return this.GetPreferredDeliveryMethod();
      else {
        SetPreferredDeliveryMethod(aa.F());
        return "";
      }
    } else if (aa.G("ShipToAddressCount")) {
      // Counts are turned into text by concatenation with an empty string, so a count of 3 comes
      // back as "3".
      if (aa.Q())
        return "" + GetShipToAddressCount();
      else {
        SetShipToAddressCount(aa.A());
        return "";
      }
    } else if (aa.G("ShipToAddressAggregate")) {
      // The index from aa.U() is not checked in this branch, because GetShipToAddress returns an
      // empty string and SetShipToAddressItem does nothing for out-of-range values.
      ab = aa.U();
      if (aa.Q()) {
        return GetShipToAddress(ab);
      }
      else {
        SetShipToAddressItem(ab, aa.F());
        return "";
      }
    } else if (aa.G("AdditionalNotesCount")) {
      if (aa.Q())
        return "" + GetAdditionalNotesCount();
      else {
        SetAdditionalNotesCount(aa.A());
        return "";
      }
    } else if (aa.G("AdditionalNotesAggregate")) {
      ab = aa.U();
      if (aa.Q()) {
        return this.GetAdditionalNote(ab);
      }
      else {
        this.SetAdditionalNoteItem(ab, aa.F());
        return "";
      }
    } else if (aa.G("Cc")) {
      if (aa.Q()) {
        return this.GetCc();
      }
      else {
        SetCc(aa.F());
        return "";
      }
    } else if (aa.G("IncludePreferredDeliveryMethod")) {
      // The bool becomes text through concatenation, giving the .NET forms True or False.
      if (aa.Q())
        return "" + GetIncludePreferredDelivery();
      else {
        SetIncludePreferredDelivery(aa.M());
        return "";
      }
    } else if (aa.G("ClassId")) {
      if (aa.Q())
        return this.GetClassListId();
      else {
        SetClassListId(aa.F());
        return "";
      }
    } else if (aa.G("ClassName")) {
      if (aa.Q())
        return this.GetClassFullName();
      else {
        SetClassFullName(aa.F());
        return "";
      }
    } else if (aa.G("AdditionalContactRefCount")) {
      if (aa.Q())
        return "" + this.GetAdditionalContactRefCount();
      else {
        SetAdditionalContactRefCount(aa.A());
        return "";
      }
    } else if (aa.G("AdditionalContactRefContactName")) {
      // These contact-ref branches, and the ContactsRetAggregate branch, check the index
      // themselves. An out-of-range index gives an empty string on both the get and the set path
      // before the list is touched.
      ab = aa.U();
      if (!(ab >= 0 && ab < GetAdditionalContactRefCount()))
        return "";

      if (aa.Q()) {
        return this.GetAdditionalContactRefName(ab);
      }
      else {
        this.SetAdditionalContactRefName(ab, aa.F());
        return "";
      }
    } else if (aa.G("AdditionalContactRefContactValue")) {
      ab = aa.U();
      if (!(ab >= 0 && ab < GetAdditionalContactRefCount()))
        return "";

      if (aa.Q()) {
        return this.GetAdditionalContactRefValue(ab);
      }
      else {
        this.SetAdditionalContactRefValue(ab, aa.F());
        return "";
      }
    } else if (aa.G("ContactsRetCount")) {
      if (aa.Q())
        return "" + GetContactsRetCount();
      else {
        SetContactsRetCount(aa.A());
        return "";
      }
    } else if (aa.G("ContactsRetAggregate")) {
      ab = aa.U();
      if (!(ab >= 0 && ab < GetContactsRetCount()))
        return "";

      if (aa.Q())
        return this.GetContactsRet(ab);
      else {
        SetContactsRetItem(ab, aa.F());
        return "";
      }
    } else if (aa.G("SendContactsRet")) {
      if (aa.Q())
        return "" + ContactsRet.IsIncluded();
      else {
        // Toggles whether the ContactsRet list is included, independently of its count and items.
        ContactsRet.SetIncluded(aa.M());
        return "";
      }
    } else
      return base.GetOrSetField(aa);
  }
}

}
