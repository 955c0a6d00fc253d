/*
 * A form-data content part built on ContentPart. The main constructor passes fileName to
 * SetContentName and name to SetFileName, attaches either a byte array or a stream, and always
 * sets the disposition to form-data. Byte data is wrapped in an ArrayStream that this part keeps
 * in bytesStream and closes before replacing it.
 */
using System;

namespace CertificateTools {
internal class FormDataPart : ContentPart {
  private string fieldName = "";
  
  public FormDataPart()
    : this("", "", null, null) {
  }

  public FormDataPart(string name, string value)
    : this(name, value, null, null) {
  }

  public FormDataPart(string name, Asn1Support.ByteStream dataStream)
    : this(name, "", dataStream, null) {
  }

  public FormDataPart(string name, byte[] data)
    : this(name, "", null, data) {
  }

  private Asn1Support.ArrayStream bytesStream = null;

  public FormDataPart(string name, string fileName, Asn1Support.ByteStream dataStream, byte[] data) {
    if (fileName.Length > 0) {
      SetContentName(fileName);
    }
    if (name.Length > 0) {
      SetFileName(name);
    }
    // Non-empty bytes take priority over a stream; a null or empty array falls through to the
    // stream.
    if (data != null && data.Length > 0) {
      SetBytes(data);
    } else if (dataStream != null) {
      SetStream(dataStream);
    }
    SetDisposition("form-data");
  }

  protected internal override string GetTransferEncoding() {
    return "";
  }

  public override string GetContentType() {
    return contentType;
  }

  public Asn1Support.ByteStream GetContentStream() {
    // A stream attached through SetStream is returned, but a part backed by bytes returns null
    // here.
    if (bytesStream == null) {
      return GetStream();
    }
    return null;
  }

  public override void SetContentName(string value) {
    SetSourceName(value);
    // The full value is kept as the source name, while only the name that ExpiryInfo extracts from
    // it becomes the base content name.
    Asn1Support.ExpiryInfo file = new Asn1Support.ExpiryInfo(value);
    base.SetContentName(file.GetName());
    SetDisposition("form-data");
  }

  public void SetStream(Asn1Support.ByteStream value) {
    AttachStream(value);
  }

  public void SetBytes(byte[] value) {
    // A null array becomes length 0, which SetBytesRange treats as clearing the old byte stream
    // without attaching a new one.
    SetBytesRange(value, 0, value != null ? value.Length : 0);
  }

  public void SetBytesRange(byte[] buffer, int offset, int length) {
    // The previous byte stream is closed first, with close errors swallowed so the replacement
    // still goes ahead.
    CloseBytesStream();
    if (buffer != null && length > 0) {
      bytesStream = new Asn1Support.ArrayStream(buffer, offset, length);
      AttachStream(bytesStream);
    }
  }


  private void CloseBytesStream() {
    if (bytesStream != null) {
      try {
        bytesStream.Close();
      } catch (Exception) {
      }
      bytesStream = null;
    }
  }

  public string GetFieldName() {
    return fieldName;
  }

  public void SetFieldName(string value) {
    // Null is stored as an empty string, so GetFieldName never returns null.
    if (value == null) {
      fieldName = "";
      return;
    }
    fieldName = value;
  }

  public override object Clone() {
    // MemberwiseClone is shallow, so the clone shares bytesStream and the other references with
    // the original.
    return this.MemberwiseClone();
  }
}
}
