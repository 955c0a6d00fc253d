/*
 * A content part with attachment disposition that maps its constructor arguments onto ContentPart.
 * The fourth argument sets the source path, the first becomes the source name through
 * SetContentName, and the second becomes the file name. A stream is attached through
 * SetContentStream. The base content name is copied from the source name or file name only while a
 * stream is attached.
 */
namespace CertificateTools {
internal class MimeAttachment : ContentPart {
  public MimeAttachment()
    : this("", "", null, "") {
  }
  
  public MimeAttachment(string filePathOrName)
    : this(filePathOrName, "", null, "") {
  }

  public MimeAttachment(string fileName, string filePath)
    : this(filePath, fileName, null, "") {
  }

  public MimeAttachment(string fileName, Asn1Support.ByteStream dataStream)
    : this("", fileName, dataStream, "") {
  }

  public MimeAttachment(string fileName, Asn1Support.ByteStream dataStream, string filePath)
    : this("", fileName, dataStream, filePath) {
  }

  public MimeAttachment(string fileName, string filePath, Asn1Support.ByteStream dataStream, string filePathOrName) {
    if (filePathOrName.Length > 0) {
      SetSourcePath(filePathOrName);
    }
    if (fileName.Length > 0) {
      SetContentName(fileName);
    }
    if (filePath.Length > 0) {
      SetFileName(filePath);
    }
    // The stream is attached last so SetContentStream can copy the source name set above into the
    // base content name.
    if (dataStream != null) {
      SetContentStream(dataStream);
    }
    SetDisposition("attachment");
  }

  public override string GetContentType() {
    return contentType;
  }

  public byte[] GetContentBytes() {
    return GetBytes();
  }

  public Asn1Support.ByteStream GetContentStream() {
    return GetStream();
  }

  public override void SetFileName(string value) {
    base.SetFileName(value);
    // With a stream attached, the file name also becomes the base content name.
    if (GetContentStream() != null) {
      base.SetContentName(value);
    }
  }

  public override void SetContentName(string value) {
    // Only the source name is set here; the base content name follows later when a stream is
    // attached.
    SetSourceName(value);
  }

  public void SetContentStream(Asn1Support.ByteStream value) {
    if (value != null) {
      base.SetContentName(GetSourceName());
    }
    AttachStream(value);
  }

  public void SetContentBytes(byte[] value) {
    AttachBytes(value);
  }

  public void SetContentBytesRange(byte[] buffer, int offset, int length) {
    AttachBytesRange(buffer, offset, length);
  }

  public override object Clone() {
    // MemberwiseClone is shallow, so the clone shares its stream and other references with the
    // original.
    return this.MemberwiseClone();
  }
}
}
