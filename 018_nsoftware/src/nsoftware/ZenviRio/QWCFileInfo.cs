using System;
using App.Transactions;

namespace nsoftware.ZenviRio {/// <summary>The QWC file information to use when generating a QWC file.   </summary>

/// <summary>
/// The expandable converter lets a property grid show these settings as a nested object that can be
/// expanded in place, rather than as one opaque value.
/// </summary>
[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class QWCFileInfo : System.ICloneable, System.IDisposable, IDescriptiveProps {
  /// <summary>
  /// This is the internal object that holds all state. Every property reads and writes through it,
  /// and it becomes null after Dispose, so any member used after that fails when it touches obj.
  /// </summary>
  QwcFileInfo obj = null;
  /// <summary>
  /// A new wrapper starts with its own fresh internal object, so it shares no state with any other
  /// instance.
  /// </summary>
  public QWCFileInfo() {
    obj = new QwcFileInfo();
  }

  /// <summary>
  /// This wraps an existing internal object without copying it. Changes made through this wrapper
  /// are visible to every other holder of the same object, including the list that produced it.
  /// </summary>
  internal QWCFileInfo(QwcFileInfo obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Unwrap hands out the same internal object this wrapper uses, not a copy. The list types rely
  /// on this to store the internal objects directly.
  /// </summary>
  internal QwcFileInfo Unwrap() {
    return obj;
  }
/// <summary>Additional description of the application.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string AppDescription {
    get {
      // Every accessor follows this pattern: only NativeException is converted to ZenviRioException,
      // and any other exception passes through unchanged. Callers therefore need to catch
      // ZenviRioException for errors raised by the internal object.
      try { 
        return obj.GetAppDescription(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetAppDescription(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>A user-friendly name for your application.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string AppDisplayName {
    get {
      try { 
        return obj.GetAppDisplayName(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetAppDisplayName(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The application id.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string AppId {
    get {
      try { 
        return obj.GetAppId(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetAppId(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The name of your application.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string AppName {
    get {
      try { 
        return obj.GetAppName(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetAppName(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The support URL of your application.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string AppSupportURL {
    get {
      try { 
        return obj.GetAppSupportUrl(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetAppSupportUrl(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The unique name of the application.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string AppUniqueName {
    get {
      try { 
        return obj.GetAppUniqueName(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetAppUniqueName(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string AppURL {
    get {
      try { 
        return obj.GetAppUrl(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetAppUrl(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The flags that indicate which privileges your application requires to access a company file.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string AuthFlags {
    get {
      try { 
        return obj.GetAuthFlags(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetAuthFlags(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The URL of the certificate.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string CertURL {
    get {
      try { 
        return obj.GetCustomNote(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetCustomNote(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The file ID.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string FileId {
    get {
      try { 
        return obj.GetFileId(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetFileId(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>Set to true for read-only access to the company file.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue(false)]
  public bool IsReadOnly {
    get {
      try { 
        return obj.GetIsReadOnly(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetIsReadOnly(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>Whether the user is notified.
/// 
///  </summary>
///  <remarks>By default, the value of Notify is false.
///             </remarks>

  [System.ComponentModel.DefaultValue(false)]
  public bool Notify {
    get {
      try { 
        return obj.GetNotify(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetNotify(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>A GUID identifying the owner.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string OwnerId {
    get {
      try { 
        return obj.GetOwnerId(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetOwnerId(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>Specifies your application's preference for accessing personal data.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue(PersonalDataPrefTypes.pdpNotNeeded)]
  public PersonalDataPrefTypes PersonalDataPref {
    get {
      try { 
        // The enum is cast from the stored integer with no range check. A value outside the
        // declared members still comes back, just as an unnamed enum value.
        return (PersonalDataPrefTypes) obj.GetPersonalDataPref(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      // The enum is stored by its underlying integer value, so renumbering PersonalDataPrefTypes
      // changes what gets written.
      obj.SetPersonalDataPref((int) value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>Specifies your application's unattended mode preference.
/// 
/// </summary>

  [System.ComponentModel.DefaultValue(UnattendedModePrefTypes.umpOptional)]
  public UnattendedModePrefTypes UnattendedModePref {
    get {
      try { 
        // As with PersonalDataPref, this is a plain integer cast, so an undefined number
        // round-trips without any error.
        return (UnattendedModePrefTypes) obj.GetUnattendedModePref(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetUnattendedModePref((int) value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The interval at which the Web Connector runs your application.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue(0)]
  public int UpdateInterval {
    get {
      try { 
        // The interval is stored as a count of seconds.
        return obj.GetRunEveryNSeconds(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetRunEveryNSeconds(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

/// <summary>The user name that will be used to access the application.
/// 
///  </summary>

  [System.ComponentModel.DefaultValue("")]
  public string User {
    get {
      try { 
        return obj.GetUser(); 
      } catch (NativeException e) { throw new ZenviRioException(e); }
  }
    set {
      try { 
      obj.SetUser(value);
      } catch (NativeException e) { throw new ZenviRioException(e); }
    }
  }

  /// <summary>
  /// Dispose the object and release resources.
  /// </summary>
  public void Dispose() {
    // The internal object is disposed only if it implements IDisposable. Either way the reference
    // is dropped afterwards, so calling Dispose a second time does nothing.
    if (!(obj==null) && (obj is System.IDisposable)) {
      ((System.IDisposable)(object) obj).Dispose();
    }
    obj=null;
  }

  /// <summary>
  /// Clone and return a copy of the QWCFileInfo object.
  /// </summary>
  /// <remarks>
  /// Use the Clone method to make a copy of the QWCFileInfo object.  
  /// </remarks>
  public object Clone() {
    // Clone makes a new wrapper around a clone of the internal object, so edits to the copy do not
    // reach the original. After Dispose, obj is null and this call fails.
    return new QWCFileInfo((QwcFileInfo)obj.Clone());
  }

  /// <summary>
  /// For internal use only.
  /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // When the internal object does not provide descriptive properties, an empty array is
      // returned rather than null, so callers can iterate without a null check.
      if (obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
    } else return new String[0];}

  /// <summary>
  /// For internal use only.
  /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Without descriptive-property support, the answer is false, meaning the object is not
      // serialized.
      if (obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(object)obj).GetShouldSerialize();
    } else return false;}

}
}
