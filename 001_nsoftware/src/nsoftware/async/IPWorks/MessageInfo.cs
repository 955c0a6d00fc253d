/*
 * Gives a read-only view of one message's summary fields by forwarding each property getter to a
 * wrapped RecordEntry and rethrowing any MailException as IPWorksException. An instance either
 * owns a fresh RecordEntry or, through the internal constructor, wraps one that MessageInfoList
 * already stores, and Unwrap hands that same record back. Each property maps to one fixed inner
 * getter with a different name; for example, Date reads GetDestination and Subject reads
 * GetSource.
 */
using System;
using System.ComponentModel;

using TlsHandshake;
namespace nsoftware.async.IPWorks {
  public class MessageInfo: IDisposable, ICloneable, TlsHandshake.IDescriptor{
    /// <summary>
    /// The wrapped record. A constructor sets it and only Dispose clears it.
    /// </summary>
    private RecordEntry obj;

    public MessageInfo() {
      obj = new RecordEntry();
    }

    internal MessageInfo(RecordEntry obj) {
        // Keeps the caller's reference, so this wrapper and the list that stored the record read
        // the same data.
        this.obj = obj;
    }

    internal RecordEntry Unwrap() {
        return (RecordEntry) obj;
    }

    /// <summary>
    ///   The string representation of the original sender's date and time.
    /// </summary>
    [DefaultValue("")]
    public string Date {
      get {
        try {
          return obj.GetDestination();
        }
        catch (MailException ex) {
          // Only MailException is converted; any other exception from the inner getter reaches the
          // caller unchanged.
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   Flags of the message.
    /// </summary>
    [DefaultValue("")]
    public string Flags {
      get {
        try {
          return obj.GetDescription();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The original sender's user name and domain.
    /// </summary>
    [DefaultValue("")]
    public string From {
      get {
        try {
          return obj.GetCategory();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The ID of the message.
    /// </summary>
    [DefaultValue("")]
    public string MessageId {
      get {
        try {
          return obj.GetIdentifier();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The size of the message.
    /// </summary>
    [DefaultValue(0)]
    public long Size {
      get {
        try {
          return obj.GetSize();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The subject of the message.
    /// </summary>
    [DefaultValue("")]
    public string Subject {
      get {
        try {
          return obj.GetSource();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    public void Dispose() {
        if (obj != null && obj is IDisposable) {
            ((IDisposable)obj).Dispose();
        }
        // The field is cleared even when the record is not disposable, so the instance is not
        // meant to be read after this.
        obj = null;
    }

      /// <summary>
      ///   Deep copy this object.
      /// </summary>
      public object Clone() {
          // The new wrapper holds the result of RecordEntry.Clone rather than this instance's
          // record.
          return new MessageInfo((RecordEntry) obj.Clone());
      }

      [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps() {
          IDescriptor o = obj as IDescriptor;
          // An inner record that is not an IDescriptor yields an empty array. GetShouldSerialize
          // below yields false in the same case.
          return (o != null) ? o.GetDescriptiveProps() : new string[]{};
      }

      [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize() {
          IDescriptor o = obj as IDescriptor;
          return (o != null) && o.GetShouldSerialize();
      }
  }
}
