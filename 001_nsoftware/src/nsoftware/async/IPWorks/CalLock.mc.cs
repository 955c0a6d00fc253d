/*
 * Exposes a calendar lock as five properties held in a TlsHandshake.ComponentBinding: LockType,
 * Owner, Scope, Timeout and Token are read and written through the binding's category, location,
 * description, priority and summary accessors. Every accessor rethrows a
 * TlsHandshake.MailException as an IPWorksException. CalLockList keeps the bare binding in its
 * inner list and builds a CalLock around it again through the internal constructor and Unwrap.
 */
using TlsHandshake;
using System;
using System.ComponentModel;

using System.Threading;
namespace nsoftware.@async.IPWorks{
/// <summary>
/// Stores information about a calendar object's lock.
/// </summary>
/// <remarks>
/// Used with the ICal component.
/// </remarks>
public class CalLock : ICloneable, IDisposable, TlsHandshake.IDescriptor {

//Initialization.
  /// <exclude/>
  private TlsHandshake.ComponentBinding obj;
  /// <exclude/>
  public CalLock() {
    obj = new TlsHandshake.ComponentBinding();
  }
  /// <summary>
  /// Keeps a reference to the given binding rather than copying it, so edits made through this
  /// wrapper change the object a CalLockList holds.
  /// </summary>
  internal CalLock(TlsHandshake.ComponentBinding obj) {
    this.obj = obj;
  }
  /// <summary>
  /// Returns the very binding this wrapper uses, which CalLockList stores in place of the wrapper
  /// itself.
  /// </summary>
  internal TlsHandshake.ComponentBinding Unwrap() {
    return obj;
  }
//Properties.
  /// <summary>The type of the lock.</summary>

  [DefaultValue("write")]
  public string LockType {
    get {
      try {
        return obj.GetCategory();
      } catch (TlsHandshake.MailException e) {
        // Converts the binding's exception so callers catch only IPWorksException; each getter and
        // setter below follows the same pattern.
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetCategory(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>URL of the resource owner, if applicable.</summary>

  [DefaultValue("")]
  public string Owner {
    get {
      try {
        return obj.GetLocation();
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetLocation(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>The scope of the lock.</summary>

  [DefaultValue("")]
  public string Scope {
    get {
      try {
        return obj.GetDescription();
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetDescription(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>The timeout for the lock.</summary>

  [DefaultValue(0)]
  public int Timeout {
    get {
      try {
        // The timeout lives in the binding's integer priority accessor, so the value passes
        // through with no parsing or range check here.
        return obj.GetPriority();
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetPriority(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>The lock token.</summary>

  [DefaultValue("")]
  public string Token {
    get {
      try {
        return obj.GetSummary();
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetSummary(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>Releases resources used by this CalLock instance.</summary>
  public void Dispose() {
    // The binding is disposed only if it implements IDisposable; a second call finds obj null and
    // does nothing.
    if (obj != null && obj is System.IDisposable) {
      ((IDisposable)obj).Dispose();
    }
    obj = null;
  }

  /// <summary>Returns a deep copy of this object.</summary>
  public object Clone()
  {
    // The cast back to ComponentBinding throws InvalidCastException if the binding's Clone returns
    // another type; the new CalLock wraps that result, not the original binding.
    return new CalLock((TlsHandshake.ComponentBinding)obj.Clone());
  }

  //Methods.
  [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
    // After Dispose has set obj to null this test is false, so an empty array is returned instead
    // of throwing.
    if (obj is TlsHandshake.IDescriptor) {
      return ((TlsHandshake.IDescriptor)obj).GetDescriptiveProps();
    } else {
      return new string[0];
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
    // Yields false when obj is null or not an IDescriptor, so the cast after && never runs on an
    // unsuitable object.
    return obj is TlsHandshake.IDescriptor && ((TlsHandshake.IDescriptor)obj).GetShouldSerialize();
  }

}
}
