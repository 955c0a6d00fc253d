/*
 * Holds the header strings, body bytes, an optional content stream and a temporary file name for
 * one message part, as a cloneable item. Header strings are read and written through Get/Set
 * method pairs, and the public properties forward to those pairs. Data, Extra, ContentStream,
 * OwnsStream and TempFile are properties that read and write their fields directly. ResetFields
 * and DisposeManaged follow one rule for the stream: it is disposed only when OwnsStream2 is true,
 * and the field is cleared in every case.
 */
#pragma warning disable
using System.IO;
using nsoftware.SecureBlackbox;

namespace Core {
  public class MessagePartData
    : CloneableItem {

    protected internal string Description2 = ValueUtilities.Empty();
    protected internal string Disposition = ValueUtilities.Empty();
    protected internal string ContentId2 = ValueUtilities.Empty();
    protected internal string TransferEncoding = ValueUtilities.Empty();
    protected internal string ContentType = ValueUtilities.Empty();
    /// <summary>
    /// Unlike the other strings, this field has no initializer, so it is null until
    /// SetCustomHeaders or CustomHeaders2 assigns it. ResetFields and CopyFrom never touch it.
    /// </summary>
    protected internal string CustomHeaders;
    protected internal string FieldName2 = ValueUtilities.Empty();
    protected internal string FieldValue2 = ValueUtilities.Empty();
    protected internal string FileName = ValueUtilities.Empty();
    protected internal byte[] Data = ValueUtilities.EmptyBytes();
    protected internal string Extra = ValueUtilities.Empty();
    protected internal Stream ContentStream2 = null;
    /// <summary>
    /// When true, ResetFields and DisposeManaged dispose ContentStream2. When false, they only drop
    /// the reference, and the stream stays the caller's to close.
    /// </summary>
    protected internal bool OwnsStream2 = false;
    /// <summary>
    /// DisposeManaged attempts to delete this file whenever the name is neither null nor empty.
    /// </summary>
    protected internal string TempFile = ValueUtilities.Empty();

    /// <summary>
    /// Sets the eight header strings and Extra to empty and releases the stream. CustomHeaders,
    /// Data, TempFile and OwnsStream2 keep their values.
    /// </summary>
    protected internal void ResetFields() {
      Description2 = ValueUtilities.Empty();
      Disposition = ValueUtilities.Empty();
      ContentId2 = ValueUtilities.Empty();
      TransferEncoding = ValueUtilities.Empty();
      ContentType = ValueUtilities.Empty();
      FieldName2 = ValueUtilities.Empty();
      FieldValue2 = ValueUtilities.Empty();
      FileName = ValueUtilities.Empty();
      Extra = ValueUtilities.Empty();
      if (ContentStream2 != null)
        if (OwnsStream2) {
          // The stream passes through an object local because a ref argument must match the
          // parameter type exactly, and DisposeAndNull takes ref object. The result is then cast
          // back into the field.
          object stream = ContentStream2;
          ValueUtilities.DisposeAndNull(ref stream);
          ContentStream2 = (Stream)stream;
        }
      // This line runs whether or not the stream was owned, so an unowned stream is forgotten but
      // not disposed.
      ContentStream2 = null;
    }

    public MessagePartData() {
    }

    /// <summary>
    /// Releases the stream under the same ownership rule as ResetFields and tries to delete the
    /// temporary file. The base class runs last.
    /// </summary>
    public override void DisposeManaged() {
      if (ContentStream2 != null)
        if (OwnsStream2) {
          object stream = ContentStream2;
          ValueUtilities.DisposeAndNull(ref stream);
          ContentStream2 = (Stream)stream;
        }
      ContentStream2 = null;
      if (!ValueUtilities.IsNullOrEmptyString(TempFile)) ValueUtilities.TryDeleteFile(TempFile);
      base.DisposeManaged();
    }

    /// <summary>
    /// A null source resets this part rather than failing, and a source of any other type goes to
    /// ThrowInvalidObjectType. Only the eight header strings are copied. CustomHeaders, Data,
    /// Extra, the stream, OwnsStream2 and TempFile keep this instance's values, so a copy never
    /// takes over the source's stream.
    /// </summary>
    public override void CopyFrom(CloneableItem _spFrom) {
      MessagePartData _p = this;
      if (_spFrom == null) {
        _p.ResetFields();
        return;
      }
      if (!(_spFrom is MessagePartData)) ValueUtilities.ThrowInvalidObjectType();
      Description2 = ((_spFrom) as MessagePartData).Description2;
      Disposition = ((_spFrom) as MessagePartData).Disposition;
      ContentId2 = ((_spFrom) as MessagePartData).ContentId2;
      TransferEncoding = ((_spFrom) as MessagePartData).TransferEncoding;
      ContentType = ((_spFrom) as MessagePartData).ContentType;
      FieldName2 = ((_spFrom) as MessagePartData).FieldName2;
      FieldValue2 = ((_spFrom) as MessagePartData).FieldValue2;
      FileName = ((_spFrom) as MessagePartData).FileName;
    }

    public override CloneableItem NewInstance() {
      CloneableItem _result = new MessagePartData();
      return _result;
    }

    public string GetDescription3() {
      string _result = Description2;
      return _result;
    }

    public string GetDisposition() {
      string _result = Disposition;
      return _result;
    }

    public string GetContentId() {
      string _result = ContentId2;
      return _result;
    }

    public string GetTransferEncoding() {
      string _result = TransferEncoding;
      return _result;
    }

    public string GetContentType() {
      string _result = ContentType;
      return _result;
    }

    public string GetCustomHeaders() {
      string _result = CustomHeaders;
      return _result;
    }

    public string GetFieldName() {
      string _result = FieldName2;
      return _result;
    }

    public string GetFieldValue() {
      string _result = FieldValue2;
      return _result;
    }

    public string GetFileName() {
      string _result = FileName;
      return _result;
    }

    public void SetDescription(string @value) {
      Description2 = @value;
    }

    public void SetDisposition(string @value) {
      Disposition = @value;
    }

    public void SetContentId(string @value) {
      ContentId2 = @value;
    }

    public void SetTransferEncoding(string @value) {
      TransferEncoding = @value;
    }

    public void SetContentType(string @value) {
      ContentType = @value;
    }

    public void SetCustomHeaders(string @value) {
      CustomHeaders = @value;
    }

    public void SetFieldName(string @value) {
      FieldName2 = @value;
    }

    public void SetFieldValue(string @value) {
      FieldValue2 = @value;
    }

    public void SetFileName(string @value) {
      FileName = @value;
    }

    /// <summary>
    /// Each public header property calls its Get/Set method, so a change made inside one of those
    /// methods applies to both ways of access.
    /// </summary>
    public string Description {
      get {
        MessagePartData _p = this;
        return _p.GetDescription3();
      }
      set {
        MessagePartData _p = this;
        _p.SetDescription(value);
      }
    }

    public string Disposition2 {
      get {
        MessagePartData _p = this;
        return _p.GetDisposition();
      }
      set {
        MessagePartData _p = this;
        _p.SetDisposition(value);
      }
    }

    public string ContentId {
      get {
        MessagePartData _p = this;
        return _p.GetContentId();
      }
      set {
        MessagePartData _p = this;
        _p.SetContentId(value);
      }
    }

    public string TransferEncoding2 {
      get {
        MessagePartData _p = this;
        return _p.GetTransferEncoding();
      }
      set {
        MessagePartData _p = this;
        _p.SetTransferEncoding(value);
      }
    }

    public string ContentType2 {
      get {
        MessagePartData _p = this;
        return _p.GetContentType();
      }
      set {
        MessagePartData _p = this;
        _p.SetContentType(value);
      }
    }

    public string CustomHeaders2 {
      get {
        MessagePartData _p = this;
        return _p.GetCustomHeaders();
      }
      set {
        MessagePartData _p = this;
        _p.SetCustomHeaders(value);
      }
    }

    public string FieldName {
      get {
        MessagePartData _p = this;
        return _p.GetFieldName();
      }
      set {
        MessagePartData _p = this;
        _p.SetFieldName(value);
      }
    }

    public string FieldValue {
      get {
        MessagePartData _p = this;
        return _p.GetFieldValue();
      }
      set {
        MessagePartData _p = this;
        _p.SetFieldValue(value);
      }
    }

    public string FileName2 {
      get {
        MessagePartData _p = this;
        return _p.GetFileName();
      }
      set {
        MessagePartData _p = this;
        _p.SetFileName(value);
      }
    }

    /// <summary>
    /// The array reference is stored and returned as is, so a caller that changes its elements
    /// changes this part.
    /// </summary>
    public byte[] Data2 {
      get {
        return (Data);
      }
      set {
        Data = value;
      }
    }

    public string Extra2 {
      get {
        return (Extra);
      }
      set {
        Extra = value;
      }
    }

    /// <summary>
    /// Assigning a new stream does not dispose the previous one. Only ResetFields and
    /// DisposeManaged release it, and only under OwnsStream2.
    /// </summary>
    public Stream ContentStream {
      get {
        return (ContentStream2);
      }
      set {
        ContentStream2 = value;
      }
    }

    public bool OwnsStream {
      get {
        return (OwnsStream2);
      }
      set {
        OwnsStream2 = value;
      }
    }

    public string TempFile2 {
      get {
        return (TempFile);
      }
      set {
        TempFile = value;
      }
    }
  } // MessagePartData
} // Core
