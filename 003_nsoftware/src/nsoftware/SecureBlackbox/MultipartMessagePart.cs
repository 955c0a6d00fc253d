#pragma warning disable
using System;
using System.ComponentModel;
using Core;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  ///  This type represents one item (part) of a multipart MIME message. 
  /// 
  /// The MIME headers of the part are given as properties of MultipartMessagePart. These properties are used to get and set values of the associated headers.
  /// </summary>
  public class MultipartMessagePart : ICloneable, IDisposable, IDesignerProperties {
    /// <summary>
    /// Set to null by Dispose, so any property used after disposal fails on a null reference.
    /// </summary>
    private MessagePartData obj;

    public MultipartMessagePart() {
      obj = new MessagePartData();
    }

    /// <summary>
    /// Wraps an existing object without copying it, so changes made here are seen by every holder
    /// of that object.
    /// </summary>
    internal MultipartMessagePart(MessagePartData obj) {
      this.obj = obj;
    }

    internal MessagePartData Unwrap() {
      return obj;
    }

    /// <summary>
    ///  Populates the Content-Description header. 
    /// 
    /// This header contains a description of the message part.
    /// </summary>
    [DefaultValue("")]
    public string ContentDescription {
      get {
        try {
          // Errors from the inner layer are rethrown as the public SecureBlackboxException type;
          // every property below does the same.
          return (obj.GetDescription3());
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetDescription(value);
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///  Populates the Content-Disposition header. 
    /// 
    /// This header gives some additional information describing the part's content disposition (attachment, inline content, etc.).
    /// </summary>
    [DefaultValue("")]
    public string ContentDisposition {
      get {
        try {
          return (obj.GetDisposition());
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetDisposition(value);
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///  Populates the Content-ID header. 
    /// 
    /// This header contains a unique identifier of the message part.
    /// </summary>
    [DefaultValue("")]
    public string ContentID {
      get {
        try {
          return (obj.GetContentId());
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetContentId(value);
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///  Populates the Content-Transfer-Encoding header. 
    /// 
    /// This header specifies the encoding that should be used on message data transfer.
    /// </summary>
    [DefaultValue("")]
    public string ContentTransferEncoding {
      get {
        try {
          return (obj.GetTransferEncoding());
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetTransferEncoding(value);
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///  Populates the Content-Type header. 
    /// 
    /// This header specifies the type of data the message body contains.
    /// </summary>
    [DefaultValue("")]
    public string ContentType {
      get {
        try {
          return (obj.GetContentType());
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetContentType(value);
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///  Custom MIME message part headers. 
    /// 
    /// Use this property to specify custom MIME headers, delimited with sequences of CRLF characters.
    /// </summary>
    [DefaultValue("")]
    public string CustomHeaders {
      // The inner field starts as null rather than empty, unlike the other headers, so this
      // property can return null until it is set.
      get {
        try {
          return (obj.GetCustomHeaders());
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetCustomHeaders(value);
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///  Name of the item described by this message part. 
    /// </summary>
    [DefaultValue("")]
    public string FieldName {
      get {
        try {
          return (obj.GetFieldName());
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetFieldName(value);
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///  Contents of the message part. 
    /// </summary>
    [DefaultValue("")]
    public string FieldValue {
      get {
        try {
          return (obj.GetFieldValue());
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetFieldValue(value);
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///  File name attribute of the message part. 
    /// </summary>
    [DefaultValue("")]
    public string FileName {
      get {
        try {
          return (obj.GetFileName());
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetFileName(value);
        }
        catch (SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    public void Dispose() {
      // Disposing twice does nothing more, because obj is null after the first call.
      if (obj != null && obj is IDisposable) {
        ((IDisposable)obj).Dispose();
      }
      obj = null;
    }

    public object Clone() {
      // A copy is made through CloneObject, so the clone does not share state with this part.
      return new MultipartMessagePart((MessagePartData)obj.CloneObject());
    }

    /// <summary>
    /// Provides a list of descriptive properties for use in a PropertyGrid and similar controls.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // A plain array is returned when the inner object has no designer support, so callers never
      // get null.
      if ((object)obj is IDesignerProperties) {
        return ((IDesignerProperties)(object)obj).GetDescriptiveProps();
      }
      return new string[0];
    }

    /// <summary>
    /// Returns True if one or more props are set to non-default values, False otherwise.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if ((object)obj is IDesignerProperties) {
        return ((IDesignerProperties)(object)obj).GetShouldSerialize();
      }
      return false;
    }
  }
} // namespace nsoftware.SecureBlackbox
