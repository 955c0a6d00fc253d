using System;
using System.ComponentModel;

using TlsHandshake;
namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Read-only view over a TaggedRecord. Property names differ from the accessor names (ContentType
  /// reads GetDestination, ContentEncoding reads GetTitle, FileName reads GetCategory,
  /// MultipartMode reads GetComment), so keep this mapping when editing.
  /// </summary>
  public class MessagePart: IDisposable, ICloneable, TlsHandshake.IDescriptor{
    private TaggedRecord obj;

    public MessagePart() {
      obj = new TaggedRecord();
    }

    /// <summary>
    /// Holds the given record itself, not a copy, so a list and this wrapper share its state.
    /// </summary>
    internal MessagePart(TaggedRecord obj) {
        this.obj = obj;
    }

    internal TaggedRecord Unwrap() {
        return (TaggedRecord) obj;
    }

    /// <summary>
    ///   The value of the Content-Disposition header line.
    /// </summary>
    [DefaultValue("")]
    public string ContentDisposition {
      get {
        try {
          return obj.GetNote();
        }
        catch (MailException ex) {
          // Only MailException becomes IPWorksException; other exceptions pass through unchanged.
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The encoding for the message part.
    /// </summary>
    [DefaultValue("")]
    public string ContentEncoding {
      get {
        try {
          return obj.GetTitle();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The value of the Content-ID header line.
    /// </summary>
    [DefaultValue("")]
    public string ContentId {
      get {
        try {
          return obj.GetReference();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The type of content in the message.
    /// </summary>
    [DefaultValue("")]
    public string ContentType {
      get {
        try {
          return obj.GetDestination();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The file name for an attachment.
    /// </summary>
    [DefaultValue("")]
    public string FileName {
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
    ///   The ID of the part.
    /// </summary>
    [DefaultValue("")]
    public string Id {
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
    ///   The mode of the part.
    /// </summary>
    [DefaultValue("")]
    public string MultipartMode {
      get {
        try {
          return obj.GetComment();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   Any applicable parameters sent with the part's headers.
    /// </summary>
    [DefaultValue("")]
    public string Parameters {
      get {
        try {
          return obj.GetExtra();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The size of the part.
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
    /// obj is null after Dispose, so a repeated call does nothing. Property reads or Clone then
    /// throw NullReferenceException rather than IPWorksException.
    /// </summary>
    public void Dispose() {
        if (obj != null && obj is IDisposable) {
            ((IDisposable)obj).Dispose();
        }
        obj = null;
    }

      /// <summary>
      ///   Deep copy this object.
      /// </summary>
      public object Clone() {
          return new MessagePart((TaggedRecord) obj.Clone());
      }

      [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps() {
          // A record that is not an IDescriptor yields an empty array and is never marked for
          // serialization.
          IDescriptor o = obj as IDescriptor;
          return (o != null) ? o.GetDescriptiveProps() : new string[]{};
      }

      [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize() {
          IDescriptor o = obj as IDescriptor;
          return (o != null) && o.GetShouldSerialize();
      }
  }
}
