/*
 * Exposes one native item line as an editable object for property grids and callers. Each property
 * reads or writes the native line at once, translating NativeException into ZenviRioException.
 * Some public names differ from the native members they call: GroupId uses the item-group
 * accessors, OverrideAccountId and OverrideAccountName use the override-item-account accessors,
 * and the TaxCode properties use the sales-tax-code accessors. Clone, Dispose and the
 * IDescriptiveProps members act on the held native line.
 */
namespace nsoftware.ZenviRio {
using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Editable wrapper around one native item line. Each property forwards to that line and rethrows
/// native errors as ZenviRioException.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class StandardItem : ICloneable, IDisposable, App.Transactions.IDescriptiveProps {
    #region Managed Implementation
    /// <summary>
    /// The wrapped native line. It is shared with whoever passed it to the internal constructor,
    /// and null after Dispose.
    /// </summary>
    App.Transactions.ItemLine2 obj = null;

  /// <summary>
  /// Starts with a new native line owned by this wrapper alone.
  /// </summary>
  public StandardItem() : base() {
    obj = new App.Transactions.ItemLine2();
  }

  /// <summary>
  /// Wraps an existing native line without copying, so edits through this object change that line.
  /// </summary>
  internal StandardItem(App.Transactions.ItemLine2 obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Hands out the held native line itself, not a copy.
  /// </summary>
  internal App.Transactions.ItemLine2 Unwrap() {
    return obj;
  }
  
  [DefaultValue("")]
  public String Aggregate {
    get {
      try {
      // This cast is not guarded by the catch below, so a failed cast escapes as
      // InvalidCastException, not ZenviRioException.
      return ((App.Transactions.ValueField)(obj)).GetAggregate();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    // The setter calls SetCachedValue, while the getter reads GetAggregate through a ValueField
    // cast; the two sides use different native members.
    set {
      try {
        obj.SetCachedValue(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String Amount {
    get {
      try {
      // Amount, like the other properties here, is a string passed through unchanged, so parsing
      // and formatting rest with the native line.
      return obj.GetAmount();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetAmount(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  /// <summary>
  /// bsEmpty is the reset value the property grid shows for this property.
  /// </summary>
  [DefaultValue(BillableStatus.bsEmpty)]
  public BillableStatus BillableStatus {
    get {
      try {
      // The native int is cast to BillableStatus without a range check, so an int that is not a
      // defined member is returned as that number.
      return (BillableStatus)(obj.GetBillableStatus());
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        // Passes the enum's underlying int to the native setter.
        obj.SetBillableStatus((int)value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String ClassId {
    get {
      try {
      return obj.GetClassId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetClassId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String ClassName {
    get {
      try {
      return obj.GetClassName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetClassName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String Cost {
    get {
      try {
      return obj.GetCost();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetCost(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String CustomerId {
    get {
      try {
      return obj.GetCustomerId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetCustomerId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String CustomerName {
    get {
      try {
      return obj.GetCustomerName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetCustomerName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String Description {
    get {
      try {
      return obj.GetDescription();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetDescription(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  /// <summary>
  /// Backed by the native item-group id, not the item id; ItemId below uses the separate item
  /// accessors.
  /// </summary>
  [DefaultValue("")]
  public String GroupId {
    get {
      try {
      return obj.GetItemGroupId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetItemGroupId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String GroupName {
    get {
      try {
      return obj.GetItemGroupName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetItemGroupName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String ItemId {
    get {
      try {
      return obj.GetItemId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetItemId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String ItemName {
    get {
      try {
      return obj.GetItemName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetItemName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String LineId {
    get {
      try {
      // The getter calls GetDateValue on the item line directly.
      return obj.GetDateValue();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    // The setter casts the line to AddModField first. A failed cast throws InvalidCastException,
    // which is not caught here.
    set {
      try {
        ((App.Transactions.AddModField)(obj)).SetDateValue(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  /// <summary>
  /// Maps to the native override-item-account id. The matching name has its own property and native
  /// setter.
  /// </summary>
  [DefaultValue("")]
  public String OverrideAccountId {
    get {
      try {
      return obj.GetOverrideItemAccountId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetOverrideItemAccountId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String OverrideAccountName {
    get {
      try {
      return obj.GetOverrideItemAccountName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetOverrideItemAccountName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  /// <summary>
  /// Quantity is a string, so no numeric check happens in this wrapper.
  /// </summary>
  [DefaultValue("")]
  public String Quantity {
    get {
      try {
      return obj.GetQuantity();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetQuantity(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  /// <summary>
  /// Backed by the native sales-tax-code id and name accessors.
  /// </summary>
  [DefaultValue("")]
  public String TaxCodeId {
    get {
      try {
      return obj.GetSalesTaxCodeId();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetSalesTaxCodeId(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String TaxCodeName {
    get {
      try {
      return obj.GetSalesTaxCodeName();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetSalesTaxCodeName(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }
  
  [DefaultValue("")]
  public String UnitOfMeasure {
    get {
      try {
      return obj.GetUnitOfMeasure();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
    set {
      try {
        obj.SetUnitOfMeasure(value);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioException(ex);
      }
    }
  }  
  /// <summary>
  /// Disposes the native line only when it implements IDisposable, then nulls the field. Later
  /// property reads throw NullReferenceException, which the catches do not turn into
  /// ZenviRioException.
  /// </summary>
  public void Dispose() {
    if (!(obj == null) && (obj is IDisposable)) {
      ((IDisposable)obj).Dispose();
    }
    
    obj = null;
  }

  /// <summary>
  /// The native Clone result is cast back to ItemLine2 and wrapped, so the new StandardItem holds
  /// that result.
  /// </summary>
  public Object Clone() {
    return new StandardItem((App.Transactions.ItemLine2)obj.Clone());
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public String[] GetDescriptiveProps() {
    // Delegates when the native line implements IDescriptiveProps; otherwise returns an empty
    // array.
    if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)obj).GetDescriptiveProps();
    else return new String[0];
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    // Returns false when the native line offers no answer.
    if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)obj).GetShouldSerialize();
    else return false;
  }
  #endregion
 }
}
