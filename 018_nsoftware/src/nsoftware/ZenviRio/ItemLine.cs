/*
 * Exposes a native ItemLine3 object through string properties for item id, item name and quantity,
 * each forwarding to the matching native getter or setter. An instance either creates its own
 * native object or, through the internal constructor, shares one handed in by a list, so property
 * edits reach that list's element. Dispose releases and clears the native object, so it must be
 * the last call on an instance.
 */
using System;



#pragma warning disable 1591

namespace nsoftware.ZenviRio {
  
/// <summary>
///   The ItemLine type.
/// </summary>
[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class ItemLine : System.ICloneable, System.IDisposable, App.Transactions.IDescriptiveProps {
  private App.Transactions.ItemLine3 obj = null;

  public ItemLine() {
    obj = new App.Transactions.ItemLine3();
  } // ItemLine ctor
  
	/// <summary>
	/// The object is stored, not copied. List wrappers create a new ItemLine on every read, so
	/// several ItemLine instances can share one ItemLine3.
	/// </summary>
	internal ItemLine(App.Transactions.ItemLine3 obj) {
		this.obj = obj;
  }

  internal App.Transactions.ItemLine3 Unwrap() 
  {
    return obj;
  }

  [System.ComponentModel.DefaultValue("")]
  public string ItemId {
    get {
      // Native failures are rethrown as ZenviRioException so callers only ever see the component's own
      // exception type.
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

  [System.ComponentModel.DefaultValue("")]
  public string Quantity {
    get {
      try {
        return obj.GetQuantity();
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
    set {
      try {
        obj.SetQuantity(value);
      }
      catch(App.Transactions.NativeException _ex) {
        throw new ZenviRioException(_ex);
      }
    }
  }


  public void Dispose() {
    // The native object is disposed only if it implements IDisposable, and the field is cleared in
    // either case.
    if (obj != null && obj is System.IDisposable)
    {
      ((System.IDisposable)(object)obj).Dispose();
    }
    obj = null;
  } // Dispose

  public object Clone() 
  {
    // The native object is cloned and the result is wrapped in a new ItemLine; Clone reads obj
    // directly, so it needs an instance that has not been disposed.
    return new ItemLine((App.Transactions.ItemLine3)obj.Clone());
  } // Clone

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() 
  {
    // When the native object does not supply descriptive properties, this returns an empty array,
    // and GetShouldSerialize below returns false in the same case.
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
