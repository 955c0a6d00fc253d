/*
 * Wraps a native SalesTaxItemRef and exposes its item id and item name as string properties that
 * forward to the native getter and setter. An instance either creates its own native object or
 * shares one passed to the internal constructor, so edits reach whoever holds that object. Dispose
 * releases and clears it, and other members may not be used afterwards.
 */
using System;



#pragma warning disable 1591

namespace nsoftware.ZenviRio {
  
/// <summary>
///   The SalesTaxItem type.
/// </summary>
[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class SalesTaxItem : System.ICloneable, System.IDisposable, App.Transactions.IDescriptiveProps {
  private App.Transactions.SalesTaxItemRef obj = null;

  public SalesTaxItem() {
    obj = new App.Transactions.SalesTaxItemRef();
  } // SalesTaxItem ctor
  
	/// <summary>
	/// The native object is stored as given, not copied.
	/// </summary>
	internal SalesTaxItem(App.Transactions.SalesTaxItemRef obj) {
		this.obj = obj;
  }

  internal App.Transactions.SalesTaxItemRef Unwrap() 
  {
    return obj;
  }

  [System.ComponentModel.DefaultValue("")]
  public string ItemId {
    get {
      // Native failures surface as ZenviRioException, the only exception type this class lets escape
      // from its properties.
      try {
        return obj.GetItemId();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetItemId(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string ItemName {
    get {
      try {
        return obj.GetItemName();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetItemName(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }


  public void Dispose() {
    // Disposal reaches the native object only if it implements IDisposable; the field is cleared
    // regardless.
    if (obj != null && obj is System.IDisposable)
    {
      ((System.IDisposable)(object)obj).Dispose();
    }
    obj = null;
  } // Dispose

  public object Clone() 
  {
    // The native object's Clone result is wrapped in a new SalesTaxItem, which therefore does not
    // share state with this one.
    return new SalesTaxItem((App.Transactions.SalesTaxItemRef)obj.Clone());
  } // Clone

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() 
  {
    // Without native support for descriptive properties, this returns an empty array, and
    // GetShouldSerialize returns false.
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
