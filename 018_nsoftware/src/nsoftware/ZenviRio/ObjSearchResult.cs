/*
 * Wraps one App.Transactions.TextTriple and exposes three of its text values as read-only
 * properties: Aggregate from GetIdentifier, ResultId from GetName and ResultName from
 * GetDescription.
 */
using System;
using System.ComponentModel;
using App.Transactions;
namespace nsoftware.ZenviRio {
  /// <summary>
  /// Read-only view over one internal TextTriple search result. Failures from the internal object
  /// come out as ZenviRioException.
  /// </summary>
  [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))] public class ObjSearchResult: System.ICloneable, System.IDisposable, IDescriptiveProps {
    private App.Transactions.TextTriple obj = null;

    public ObjSearchResult() { this.obj = new App.Transactions.TextTriple(); }
    /// <summary>
    /// Stores the given object without copying it, so this wrapper and its source share one
    /// TextTriple.
    /// </summary>
    internal ObjSearchResult(App.Transactions.TextTriple obj) {
      this.obj = obj;
    }
    internal App.Transactions.TextTriple Unwrap() {
      return obj;
    }


    /*Aggregate*/
    [DefaultValue("")]
    public string Aggregate {
      get {
        try {
          // Native errors are turned into the component's own exception type, so callers only
          // handle ZenviRioException.
          return obj.GetIdentifier();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*ResultId*/
    [DefaultValue("")]
    public string ResultId {
      get {
        try {
          return obj.GetName();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*ResultName*/
    [DefaultValue("")]
    public string ResultName {
      get {
        try {
          return obj.GetDescription();
        } catch (App.Transactions.NativeException ex) {
          throw new nsoftware.ZenviRio.ZenviRioException(ex);
        }
      }
    }

    /*idispose*/
    public void Dispose() {
      // Disposes the inner object only when it implements IDisposable, then drops the reference;
      // afterwards the property getters and Clone throw NullReferenceException, which the catch
      // blocks do not convert.
      if (obj != null && obj is System.IDisposable)
        ((System.IDisposable)(object)obj).Dispose();
      this.obj = null;
    }

    /*iclonable*/
    public object Clone() {
      // The new wrapper holds the object returned by the TextTriple's own Clone, not the original.
      return new ObjSearchResult((App.Transactions.TextTriple)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public String[] GetDescriptiveProps() {
      // Forwards to the inner object when it supports IDescriptiveProps; otherwise it reports no
      // properties, and GetShouldSerialize below likewise falls back to false.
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
