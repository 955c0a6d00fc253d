/*
 * Exposes a native ItemPurchaseInfo2 record as string properties for three accounts (asset, cost
 * of goods, expense), the purchase cost, date and description, and a preferred vendor. Each getter
 * and setter forwards straight to one native accessor, with no conversion. The wrapper keeps no
 * state of its own beyond that native object, which it either creates or shares with the list that
 * built it. Dispose clears the object, so no member may be used afterwards.
 */
using System;



#pragma warning disable 1591

namespace nsoftware.ZenviRio {
  
/// <summary>
///   The ItemPurchaseInfo type.
/// </summary>
[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class ItemPurchaseInfo : System.ICloneable, System.IDisposable, App.Transactions.IDescriptiveProps {
  private App.Transactions.ItemPurchaseInfo2 obj = null;

  public ItemPurchaseInfo() {
    obj = new App.Transactions.ItemPurchaseInfo2();
  } // ItemPurchaseInfo ctor
  
	/// <summary>
	/// The native object is shared, not copied, so setting a property here changes the element held
	/// by the list that passed it in.
	/// </summary>
	internal ItemPurchaseInfo(App.Transactions.ItemPurchaseInfo2 obj) {
		this.obj = obj;
  }

  internal App.Transactions.ItemPurchaseInfo2 Unwrap() 
  {
    return obj;
  }

  /// <summary>
  /// Each property maps native failures to ZenviRioException, so only that exception type leaves this
  /// class.
  /// </summary>
  [System.ComponentModel.DefaultValue("")]
  public string AssetAccountId {
    get {
      try {
        // Each account's Id property maps to the native ListId accessor and its Name property to
        // the FullName accessor; AssetAccountName below uses the same split.
        return obj.GetAssetAccountListId();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetAssetAccountListId(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string AssetAccountName {
    get {
      try {
        return obj.GetAssetAccountFullName();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetAssetAccountFullName(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string COGSAccountId {
    get {
      try {
        // The COGS pair follows the same ListId and FullName split, using the native Cogs
        // accessors.
        return obj.GetCogsAccountListId();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetCogsAccountListId(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string COGSAccountName {
    get {
      try {
        return obj.GetCogsAccountFullName();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetCogsAccountFullName(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  /// <summary>
  /// Cost and Date are passed as strings; their format is checked, if at all, by the inner object,
  /// which may throw, surfacing as ZenviRioException.
  /// </summary>
  [System.ComponentModel.DefaultValue("")]
  public string Cost {
    get {
      try {
        // Cost reads the native purchase cost, and Date below reads the purchase date.
        return obj.GetPurchaseCost();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetPurchaseCost(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string Date {
    get {
      try {
        return obj.GetPurchaseDate();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetPurchaseDate(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string Description {
    get {
      try {
        // Description maps to the native purchase description, not to a general item description.
        return obj.GetPurchaseDescription();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetPurchaseDescription(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string ExpenseAccountId {
    get {
      try {
        // The expense account follows the same ListId and FullName split as the asset and COGS
        // accounts.
        return obj.GetExpenseAccountListId();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetExpenseAccountListId(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string ExpenseAccountName {
    get {
      try {
        return obj.GetExpenseAccountFullName();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetExpenseAccountFullName(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string PreferredVendorId {
    get {
      try {
        // The preferred vendor properties drop the Preferred prefix on the native side and use the
        // Vendor ListId and FullName accessors.
        return obj.GetVendorListId();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetVendorListId(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string PreferredVendorName {
    get {
      try {
        return obj.GetVendorFullName();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetVendorFullName(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }


  public void Dispose() {
    // Only a native object that implements IDisposable is disposed; obj is set to null either way,
    // so a second Dispose does nothing.
    if (obj != null && obj is System.IDisposable)
    {
      ((System.IDisposable)(object)obj).Dispose();
    }
    obj = null;
  } // Dispose

  public object Clone() 
  {
    // A new wrapper is built around the native object's own Clone. Because obj is used directly,
    // calling this after Dispose fails.
    return new ItemPurchaseInfo((App.Transactions.ItemPurchaseInfo2)obj.Clone());
  } // Clone

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() 
  {
    // Descriptive properties come from the native object if it provides them; otherwise the result
    // is an empty array, and GetShouldSerialize below returns false.
    if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetDescriptiveProps();
    return new string[0];
  } // GetDescriptiveProps

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public bool GetShouldSerialize() 
  {
    if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetShouldSerialize();
    return false;
  } // GetShouldSerialize
}
}
