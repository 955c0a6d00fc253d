/*
 * Exposes calendar recurrence data as five string properties held in a TlsHandshake.PostalAddress:
 * Dates, ExceptionDates, ExceptionRule, RecurrenceId and Rule are read and written through its
 * PoBox, ExtendedAddress, Street, Locality and Region accessors. Every accessor turns a
 * TlsHandshake.MailException into an IPWorksException. CalRecurrenceList stores only the bare
 * PostalAddress and wraps it again on each read through the internal constructor and Unwrap.
 */
using TlsHandshake;
using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorks{
/// <summary>
/// Used to set or get recurrence information.
/// </summary>
public class CalRecurrence : ICloneable, IDisposable, TlsHandshake.IDescriptor {

//Initialization.
  /// <exclude/>
  private TlsHandshake.PostalAddress obj;
  /// <exclude/>
  public CalRecurrence() {
    obj = new TlsHandshake.PostalAddress();
  }
  /// <summary>
  /// Wraps an existing PostalAddress without copying it, so changes through this instance reach the
  /// object kept in a CalRecurrenceList.
  /// </summary>
  internal CalRecurrence(TlsHandshake.PostalAddress obj) {
    this.obj = obj;
  }
  /// <summary>
  /// Returns the same PostalAddress instance; CalRecurrenceList puts this into its inner list
  /// instead of the wrapper.
  /// </summary>
  internal TlsHandshake.PostalAddress Unwrap() {
    return obj;
  }
//Properties.
  /// <summary>The dates to add or remove.</summary>

  [DefaultValue("")]
  public string Dates {
    get {
      try {
        return obj.GetPoBox();
      } catch (TlsHandshake.MailException e) {
        // Rethrows as IPWorksException so that callers see one exception type; the other accessors
        // do the same.
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetPoBox(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>Comma-delimited list of exceptions to the recurrence rule.</summary>

  [DefaultValue("")]
  public string ExceptionDates {
    get {
      try {
        return obj.GetExtendedAddress();
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        // The comma-delimited text is passed through as one string; splitting or validating it is
        // left to the PostalAddress.
        obj.SetExtendedAddress(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>The rule(s) limiting the specified recurrences.</summary>

  [DefaultValue("")]
  public string ExceptionRule {
    get {
      try {
        return obj.GetStreet();
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetStreet(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>The original date/time when the recurrence instance would occur.</summary>

  [DefaultValue("")]
  public string RecurrenceId {
    get {
      try {
        return obj.GetLocality();
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetLocality(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>The rule to follow for recurring events.</summary>

  [DefaultValue("")]
  public string Rule {
    get {
      try {
        return obj.GetRegion();
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetRegion(value);
      } catch (TlsHandshake.MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>Releases resources used by this CalRecurrence instance.</summary>
  public void Dispose() {
    // Disposes the PostalAddress only when it implements IDisposable; once obj is null, calling
    // Dispose again has no effect.
    if (obj != null && obj is System.IDisposable) {
      ((IDisposable)obj).Dispose();
    }
    obj = null;
  }

  /// <summary>Returns a deep copy of this object.</summary>
  public object Clone()
  {
    // Wraps whatever PostalAddress.Clone returns; the cast throws InvalidCastException if that
    // result is of another type.
    return new CalRecurrence((TlsHandshake.PostalAddress)obj.Clone());
  }

  //Methods.
  [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
    // A disposed instance has obj null, which fails this test, so the method returns an empty
    // array rather than throwing.
    if (obj is TlsHandshake.IDescriptor) {
      return ((TlsHandshake.IDescriptor)obj).GetDescriptiveProps();
    } else {
      return new string[0];
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
    // The && stops at a null or non-IDescriptor obj and returns false, so the cast runs only on a
    // valid descriptor.
    return obj is TlsHandshake.IDescriptor && ((TlsHandshake.IDescriptor)obj).GetShouldSerialize();
  }

}
}
