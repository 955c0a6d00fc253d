using System;

namespace CertificateTools {
  // One message reported by ImapClient's FETCH handling (MessageInfo event and list), with the Gmail
  // fields its settings read. Absent here, written from ImapClient and the IMAP component's wrapper.
  internal class MessageInfo2 : ICloneable {
    private string messageId = "", subject = "", date = "", from = "", flags = "";
    private long size;
    private string gmailId = "", gmailThreadId = "", gmailLabels = "";

    public MessageInfo2() { }

    public MessageInfo2(string messageId, string subject, string date, string from, string flags, long size,
                        string gmailId, string gmailThreadId, string gmailLabels) {
      this.messageId = messageId;
      this.subject = subject;
      this.date = date;
      this.from = from;
      this.flags = flags;
      this.size = size;
      this.gmailId = gmailId;
      this.gmailThreadId = gmailThreadId;
      this.gmailLabels = gmailLabels;
    }

    public string GetMessageId() { return messageId; }
    public string GetSubject() { return subject; }
    public string GetDate() { return date; }
    public string GetFrom() { return from; }
    public string GetFlags() { return flags; }
    public long GetSize() { return size; }
    public string _vmH() { return gmailId; }
    public string _xrh() { return gmailThreadId; }
    public string _gaJ() { return gmailLabels; }

    public object Clone() { return MemberwiseClone(); }
  }
}
