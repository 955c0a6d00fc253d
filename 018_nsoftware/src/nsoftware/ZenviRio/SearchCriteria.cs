/*
 * Wraps one App.Transactions.AccountRecord2 and exposes its fields as editable search filters.
 * Each property reads or writes a single record field through a getter and setter pair, and most
 * filters live in fields whose names differ from the property: for example NameContains is kept in
 * Description and the five RefNumber filters occupy Extra1 to Extra5. Enum properties are stored
 * as integers, while dates and balances are plain strings passed through without parsing on this
 * side.
 */
using System;
using System.ComponentModel;
using App.Transactions;
namespace nsoftware.ZenviRio {
  /// <summary>
  /// Editable search criteria over one internal AccountRecord2. Every getter and setter turns
  /// NativeException into ZenviRioException, so callers see one exception type.
  /// </summary>
  [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))] public class SearchCriteria: System.ICloneable, System.IDisposable, IDescriptiveProps {
    /// <summary>
    /// Set by a constructor and cleared by Dispose; the property accessors and Clone dereference it
    /// without a null check.
    /// </summary>
    private App.Transactions.AccountRecord2 obj = null;

    /// <summary>
    /// The public constructor starts from a new AccountRecord2 of its own.
    /// </summary>
    public SearchCriteria() { this.obj = new App.Transactions.AccountRecord2(); }
    /// <summary>
    /// Keeps the given record by reference, so edits through this wrapper change the caller's
    /// record too.
    /// </summary>
    internal SearchCriteria(App.Transactions.AccountRecord2 obj) {
      this.obj = obj;
    }
    /// <summary>
    /// Lets the list wrapper store the inner record itself rather than the SearchCriteria.
    /// </summary>
    internal App.Transactions.AccountRecord2 Unwrap() {
      return obj;
    }


    /*AccountId*/
    [DefaultValue("")]
    public string AccountId {
      // AccountId is kept in the record's SecondRefId field. The DefaultValue attribute above only
      // tells designers and serializers what counts as unset; it assigns nothing.
      get {
        try {
          return obj.GetSecondRefId();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      // The string is passed on as given, including null or empty; no trimming or validation
      // happens here.
      set {
        try {
          obj.SetSecondRefId(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*AccountName*/
    [DefaultValue("")]
    public string AccountName {
      // AccountName is kept in the record's SecondRefName field.
      get {
        try {
          return obj.GetSecondRefName();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetSecondRefName(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*AccountType*/
    [DefaultValue(AccountTypeTypes.atNotSet)]
    public AccountTypeTypes AccountType {
      get {
        try {
          // The stored integer is cast back to AccountTypeTypes as is, so a value with no named
          // member still comes back, just without a name.
          return (AccountTypeTypes)obj.GetAccountType();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          // No range check here: an out-of-range value such as (AccountTypeTypes)99 reaches
          // SetAccountType as the integer 99.
          obj.SetAccountType((int)value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*ActiveStatus*/
    [DefaultValue(TActiveStatus.asUnspecified)]
    public TActiveStatus ActiveStatus {
      // Same integer round trip as AccountType, using TActiveStatus.
      get {
        try {
          return (TActiveStatus)obj.GetActiveStatus();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetActiveStatus((int)value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*EntityId*/
    [DefaultValue("")]
    public string EntityId {
      // EntityId maps to the record's RefId, and EntityName below to RefName.
      get {
        try {
          return obj.GetRefId();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetRefId(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*EntityName*/
    [DefaultValue("")]
    public string EntityName {
      get {
        try {
          return obj.GetRefName();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetRefName(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*ItemType*/
    [DefaultValue(SearchItemTypes.sitAll)]
    public SearchItemTypes ItemType {
      // ItemType is stored as an integer the same way as AccountType, and SearchItemTypes.sitAll
      // is only the designer default.
      get {
        try {
          return (SearchItemTypes)obj.GetItemType();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetItemType((int)value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*ModifiedDateEnd*/
    [DefaultValue("")]
    public string ModifiedDateEnd {
      // ModifiedDateEnd is held in TimeModified and ModifiedDateStart below in TimeCreated; both
      // are strings, so any date format problem surfaces only if the record's setter raises a
      // NativeException.
      get {
        try {
          return obj.GetTimeModified();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetTimeModified(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*ModifiedDateStart*/
    [DefaultValue("")]
    public string ModifiedDateStart {
      get {
        try {
          return obj.GetTimeCreated();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetTimeCreated(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*NameContains*/
    [DefaultValue("")]
    public string NameContains {
      // NameContains is stored in the record's Description field.
      get {
        try {
          return obj.GetDescription();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetDescription(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*NameEndsWith*/
    [DefaultValue("")]
    public string NameEndsWith {
      // NameEndsWith is stored in the record's ParentName field.
      get {
        try {
          return obj.GetParentName();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetParentName(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*NameRangeEnd*/
    [DefaultValue("")]
    public string NameRangeEnd {
      // The name range keeps its end in FullName and its start, below, in Name.
      get {
        try {
          return obj.GetFullName();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetFullName(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*NameRangeStart*/
    [DefaultValue("")]
    public string NameRangeStart {
      get {
        try {
          return obj.GetName();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetName(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*NameStartsWith*/
    [DefaultValue("")]
    public string NameStartsWith {
      // NameStartsWith is stored in the record's Number field.
      get {
        try {
          return obj.GetNumber();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetNumber(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*PaidStatus*/
    [DefaultValue(TPaidStatus.psUnspecified)]
    public TPaidStatus PaidStatus {
      // PaidStatus uses the same integer round trip as AccountType, with no range check on set.
      get {
        try {
          return (TPaidStatus)obj.GetPaidStatus();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetPaidStatus((int)value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*RefNumber*/
    [DefaultValue("")]
    public string RefNumber {
      // RefNumber is stored in the record's Memo field.
      get {
        try {
          return obj.GetMemo();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetMemo(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*RefNumberContains*/
    [DefaultValue("")]
    public string RefNumberContains {
      // RefNumberContains, RefNumberEndsWith, RefNumberRangeEnd, RefNumberRangeStart and
      // RefNumberStartsWith occupy Extra1 through Extra5 in that order.
      get {
        try {
          return obj.GetExtra1();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetExtra1(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*RefNumberEndsWith*/
    [DefaultValue("")]
    public string RefNumberEndsWith {
      get {
        try {
          return obj.GetExtra2();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetExtra2(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*RefNumberRangeEnd*/
    [DefaultValue("")]
    public string RefNumberRangeEnd {
      get {
        try {
          return obj.GetExtra3();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetExtra3(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*RefNumberRangeStart*/
    [DefaultValue("")]
    public string RefNumberRangeStart {
      get {
        try {
          return obj.GetExtra4();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetExtra4(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*RefNumberStartsWith*/
    [DefaultValue("")]
    public string RefNumberStartsWith {
      get {
        try {
          return obj.GetExtra5();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetExtra5(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*TotalBalanceMaximum*/
    [DefaultValue("")]
    public string TotalBalanceMaximum {
      // TotalBalanceMaximum is stored in SubLevelName and TotalBalanceMinimum below in
      // ParentFullName; amounts stay strings and are not parsed or compared here.
      get {
        try {
          return obj.GetSubLevelName();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetSubLevelName(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*TotalBalanceMinimum*/
    [DefaultValue("")]
    public string TotalBalanceMinimum {
      get {
        try {
          return obj.GetParentFullName();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetParentFullName(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*TransactionDateEnd*/
    [DefaultValue("")]
    public string TransactionDateEnd {
      // TransactionDateEnd is stored in Date and TransactionDateStart below in AccountNumber.
      get {
        try {
          return obj.GetDate();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetDate(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*TransactionDateStart*/
    [DefaultValue("")]
    public string TransactionDateStart {
      get {
        try {
          return obj.GetAccountNumber();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
      set {
        try {
          obj.SetAccountNumber(value);
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*idispose*/
    public void Dispose() {
      // Disposes the record only when it implements IDisposable, then clears the reference; later
      // property access or Clone throws NullReferenceException rather than ZenviRioException.
      if (obj != null && obj is System.IDisposable)
        ((System.IDisposable)(object)obj).Dispose();
      this.obj = null;
    }

    /*iclonable*/
    public object Clone() {
      // The copy holds the object returned by the record's own Clone, not this wrapper's record.
      return new SearchCriteria((App.Transactions.AccountRecord2)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public String[] GetDescriptiveProps() {
      // Forwards only when the record implements IDescriptiveProps; otherwise it returns an empty
      // array, and GetShouldSerialize below returns false in the same case.
      if (obj is IDescriptiveProps)
        return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if (obj is IDescriptiveProps)
        return ((IDescriptiveProps)(object)obj).GetShouldSerialize();
      return false;
    }

  }
}
