using System;
using System.ComponentModel;

using nsoftware.IPWorks;
using CertificateTools;

namespace nsoftware.IPWorks {
  /// <summary>
/// The XMPP Buddy Type.
/// </summary>
/// <remarks>
/// The XMPPBuddy type is a simple type which contains descriptive information about an XMPP <i>buddy</i> (e.g. a
/// roster item).
/// <br>
///
/// The <i>Subscription</i> field describes the current state of the subscription between this client and the
/// buddy.
/// </remarks>
[TypeConverter(typeof(ExpandableObjectConverter))]
  public class XMPPBuddy : System.ICloneable, System.IDisposable, IDescriptiveProps
 {
    /// <summary>
    /// All buddy data lives in this record. The wrapper only forwards to it and turns
    /// NativeException into IPWorksException.
    /// </summary>
    private BuddyRecord obj;

    public XMPPBuddy() {
      obj = new BuddyRecord();
    }

    /// <summary>
    /// Shares the given record without copying it, so changes through this wrapper are visible to
    /// other holders of the record.
    /// </summary>
    internal XMPPBuddy(BuddyRecord obj) {
      this.obj = obj;
    }

    internal BuddyRecord Unwrap() {
      return obj;
    }

    /// <summary>
    /// The group to which the buddy belongs (as reported by the server).
    /// </summary>
    [DefaultValue("")]
    public string Group {
      get {
        try {
          return obj.GetGroup();
        }
        catch(NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
    }

    /// <summary>
    /// The unique (within the roster) identifier of the roster item.
    /// </summary>
    [DefaultValue("")]
    public string Id {
      get {
        try {
          return obj.GetId();
        }
        catch(NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
    }

    /// <summary>
    /// The nickname of the buddy.
    /// </summary>
    [DefaultValue("")]
    public string NickName {
      get {
        try {
          return obj.GetNickName();
        }
        catch(NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
      // NickName is the only buddy field with a setter. Group, Id, RealName and Subscription are
      // read-only here.
      set {
        try {
          obj.SetNickName(value);
        }
        catch (NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
    }

    /// <summary>
    /// The real name of the buddy.
    /// </summary>
    [DefaultValue("")]
    public string RealName {
      get {
        try {
          return obj.GetRealName();
        }
        catch(NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
    }

    /// <summary>
    /// The state of the subscription with a buddy.
    /// </summary>
    [DefaultValue(XMPPBuddySubscriptions.stNone)]
    public XMPPBuddySubscriptions Subscription {
      get {
        try {
          // The record's value is cast straight to the enum with no range check. A number outside
          // the defined members comes back as an unnamed XMPPBuddySubscriptions value.
          return (XMPPBuddySubscriptions) obj.GetSubscription();
        }
        catch(NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
    }

    public void Dispose() {
      // After disposal the record is null, so properties and Clone throw NullReferenceException.
      if (obj != null && obj is System.IDisposable) ((System.IDisposable)(object)(obj)).Dispose();
      obj = null;
    }

    public object Clone() {
      // The new buddy wraps the copy returned by the record's own Clone, not this record.
      return new XMPPBuddy((BuddyRecord) (this.obj.Clone()));
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if(obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(object)(obj)).GetDescriptiveProps();
      }
      return new string[]{};
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns false when the record does not implement IDescriptiveProps.
      return (obj is IDescriptiveProps) && ((IDescriptiveProps)(object)(obj)).GetShouldSerialize();
    }

  }

}
