using System;
using App.Transactions;

namespace nsoftware.ZenviRio {/// <summary>A line item of a sales order. </summary>

/// <summary>
/// The expandable converter lets a property grid show the line item as a nested object that can be
/// expanded in place.
/// </summary>
[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class SalesOrderItem : System.ICloneable, System.IDisposable, IDescriptiveProps {
  /// <summary>
  /// This is the internal line object behind every property. It becomes null after Dispose, so any
  /// access after that fails.
  /// </summary>
  SalesOrderLine obj = null;
  public SalesOrderItem() {
    obj = new SalesOrderLine();
  }

  /// <summary>
  /// This wraps an existing line without copying it, so edits here change the caller's line object.
  /// </summary>
  internal SalesOrderItem(SalesOrderLine obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Unwrap returns the shared internal line, not a copy. The list type stores these internal lines
  /// directly.
  /// </summary>
  internal SalesOrderLine Unwrap() {
    return obj;
  }
/// <summary>The aggregate value of this Sales Order item.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string Aggregate {
    get {
      // Only NativeException is rethrown as ZenviRioException, and other exceptions pass through
      // unchanged. This holds for every accessor in this type.
      try { 
        return ((ValueField)obj).GetAggregate(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetCachedValue(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The amount of this Sales Order item.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string Amount {
    get {
      try { 
        return obj.GetAmount(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      ((ItemLine2)obj).SetAmount(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The QuickBooks Class Id of this Sales Order item.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string ClassId {
    get {
      try { 
        return obj.GetClassId(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetClassId(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The QuickBooks Class Name of this Sales Order item.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string ClassName {
    get {
      try { 
        return obj.GetClassName(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      ((ItemLine2)obj).SetClassName(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>A user-defined description for the sales order item.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string Description {
    get {
      try { 
        return obj.GetDescription(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetDescription(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The id of the item group the item is in.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string GroupId {
    get {
      try { 
        return obj.GetItemGroupId(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetItemGroupId(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The name of the item group the item is in.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string GroupName {
    get {
      try { 
        return obj.GetItemGroupName(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetItemGroupName(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The total amount of this item that has been invoiced to date.
/// 
/// </summary>
///  <remarks>This property is read-only.
///             </remarks>

  [System.ComponentModel.DefaultValue("")]
  public string InvoicedAmount {
    // There is no setter, so callers can only read this value.
    get {
      try { 
        return obj.GetInvoicedAmount(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
  }

/// <summary>The ID of the item in this line.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string ItemId {
    get {
      try { 
        return ((ItemLine2)obj).GetItemId(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetItemId(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The name identifying one item in the Sales Order.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string ItemName {
    get {
      try { 
        return ((ItemLine2)obj).GetItemName(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetItemName(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The id of this line.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string LineId {
    get {
      try { 
        return ((AddModField)obj).GetDateValue(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      ((AddModField)obj).SetDateValue(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>Whether this line is manually closed.
/// 
/// </summary>
///  <remarks>By default, the value is mcNotSet.
///             </remarks>

  [System.ComponentModel.DefaultValue(ManuallyCloseds.mcNotSet)]
  public ManuallyCloseds ManuallyClosed {
    get {
      try { 
        // The result is cast to the enum without a range check, so an undefined number comes back
        // as an unnamed enum value.
        return (ManuallyCloseds) obj.GetManuallyClosed(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      // The enum is stored as its underlying integer, so renumbering ManuallyCloseds changes the
      // stored value.
      obj.SetManuallyClosed((int) value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>A field you can use any way you want.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string Other1 {
    get {
      try { 
        return obj.GetOther1(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetOther1(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>A second field you can use any way you want.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string Other2 {
    get {
      try { 
        return ((ExtendedItemLine)obj).GetOther2(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetOther2(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The Id that identifies the Price Level that applies to the item for the current transaction.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string PriceLevelId {
    get {
      try { 
        return obj.GetPriceLevelId(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetPriceLevelFullName(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The name of the Price Level that applies to the item for the current transaction.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string PriceLevelName {
    get {
      try { 
        return obj.GetPriceLevelName(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetPriceLevelName(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The quantity of the item.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string Quantity {
    get {
      try { 
        return ((ItemLine2)obj).GetQuantity(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      ((ItemLine2)obj).SetQuantity(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The rate of the item.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string Rate {
    get {
      try { 
        return obj.GetRate(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetRateByAmount(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The rate of the item as a percentage.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string RatePercent {
    get {
      try { 
        return obj.GetRatePercent(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetRateByPercent(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The QuickBooks sales tax code Id of this item.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string TaxCodeId {
    get {
      try { 
        return obj.GetSalesTaxCodeId(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      ((ItemLine2)obj).SetSalesTaxCodeId(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The QuickBooks sales tax code name of this item.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string TaxCodeName {
    get {
      try { 
        return obj.GetSalesTaxCodeName(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetSalesTaxCodeName(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The unit of measure of the item.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue("")]
  public string UnitOfMeasure {
    get {
      try { 
        return ((ItemLine2)obj).GetUnitOfMeasure(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetUnitOfMeasure(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

  /// <summary>
  /// Dispose the object and release resources.
  /// </summary>
  public void Dispose() {
    // The internal line is disposed only if it implements IDisposable. The reference is then
    // cleared, so a repeated Dispose does nothing.
    if (!(obj==null) && (obj is System.IDisposable)) {
      ((System.IDisposable)(object) obj).Dispose();
    }
    obj=null;
  }

  /// <summary>
  /// Clone and return a copy of the SalesOrderItem object.
  /// </summary>
  /// <remarks>
  /// Use the Clone method to make a copy of the SalesOrderItem object.  
  /// </remarks>
  public object Clone() {
    // Clone copies the internal line into a new wrapper, so the two are independent. After
    // Dispose, obj is null and this throws.
    return new SalesOrderItem((SalesOrderLine)obj.Clone());
  }

  /// <summary>
  /// For internal use only.
  /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // An empty array, not null, comes back when the line has no descriptive properties.
      if (obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
    } else return new String[0];}

  /// <summary>
  /// For internal use only.
  /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // If the internal line cannot report this, the default is false, meaning it is not
      // serialized.
      if (obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(object)obj).GetShouldSerialize();
    } else return false;}

}
}
