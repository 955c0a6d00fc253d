using System;

namespace CertificateTools {
  // One MIME part reported by ImapClient's BODYSTRUCTURE handling (MessagePart event and list). Absent
  // here, written from ImapClient and the IMAP component's wrapper.
  internal class MessagePart2 : ICloneable {
    private string id = "", contentType = "", fileName = "", contentEncoding = "", parameters = "";
    private string multipartMode = "", contentId = "", contentDisposition = "";
    private long size;

    public MessagePart2() { }

    public MessagePart2(string id, long size, string contentType, string fileName, string contentEncoding,
                        string parameters, string multipartMode, string contentId, string contentDisposition) {
      this.id = id;
      this.size = size;
      this.contentType = contentType;
      this.fileName = fileName;
      this.contentEncoding = contentEncoding;
      this.parameters = parameters;
      this.multipartMode = multipartMode;
      this.contentId = contentId;
      this.contentDisposition = contentDisposition;
    }

    public string GetId() { return id; }
    public long GetSize() { return size; }
    public string GetContentType() { return contentType; }
    public string GetFileName() { return fileName; }
    public string GetContentEncoding() { return contentEncoding; }
    public string GetParameters() { return parameters; }
    public string GetMultipartMode() { return multipartMode; }
    public string GetContentId() { return contentId; }
    public string GetContentDisposition() { return contentDisposition; }

    public object Clone() { return MemberwiseClone(); }
  }
}
