/*
 * Wraps a UserInfoField that holds a field name and its value, forwarding each get and set to it
 * and rethrowing NativeException as IPWorksException. XMPPUserInfoMap and XMPPUserInfoList create
 * these wrappers around the fields they store and reach the inner object through the internal
 * Unwrap. After Dispose the inner reference is null, and the properties and Clone can no longer be
 * used.
 */
using System;
using System.ComponentModel;

using nsoftware.IPWorks;
using CertificateTools;

namespace nsoftware.IPWorks {
  /// <summary>
/// This type is used to set additional user information fields.
/// </summary>
/// <remarks>
/// XMPPUserInfo is a type in which the <i>Field</i> and <i>Value</i> can be set.
/// </remarks>
[TypeConverter(typeof(ExpandableObjectConverter))]
  public class XMPPUserInfo : System.ICloneable, System.IDisposable, IDescriptiveProps
  {
    /// <summary>
    /// The wrapped field, which is shared with any other wrapper built on the same object.
    /// </summary>
    private UserInfoField obj;

    public XMPPUserInfo() {
      obj = new UserInfoField();
    }

    /// <summary>
    /// The arguments are passed on in the same order, field name first and value second.
    /// </summary>
    public XMPPUserInfo(string field, string value) {
      obj = new UserInfoField(field, value);
    }

    /// <summary>
    /// Keeps the given object as is, so changes made through this wrapper reach every other holder
    /// of it.
    /// </summary>
    internal XMPPUserInfo(UserInfoField obj) {
      this.obj = obj;
    }

    internal UserInfoField Unwrap() {
      return obj;
    }

    /// <summary>
    /// The name of the additional field.
    /// </summary>
    [DefaultValue("")]
    public string Field {
      get {
        try {
          return obj.GetField();
        }
        catch(NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
      set {
        try {
          obj.SetField(value);
        }
        catch (NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
    }

    /// <summary>
    /// The value set for the additional field.
    /// </summary>
    [DefaultValue("")]
    public string Value {
      get {
        try {
          return obj.GetValue();
        }
        catch(NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
      set {
        try {
          obj.SetValue(value);
        }
        catch (NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
    }

    public void Dispose() {
      // Inner disposal runs only when the inner type implements IDisposable, and a second call
      // finds obj null and does nothing.
      if (obj != null && obj is System.IDisposable) ((System.IDisposable)(object)(obj)).Dispose();
      obj = null;
    }

    public object Clone() {
      // The copying is delegated to the inner object's Clone.
      return new XMPPUserInfo((UserInfoField) (this.obj.Clone()));
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if(obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(object)(obj)).GetDescriptiveProps();
      }
      // Returns an empty array, not null, when the inner object has no descriptive properties.
      return new string[]{};
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns true only when the inner object implements IDescriptiveProps and reports true
      // itself.
      return (obj is IDescriptiveProps) && ((IDescriptiveProps)(object)(obj)).GetShouldSerialize();
    }

  }

}
