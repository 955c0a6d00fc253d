/*
 * Extends SmtpMailer with MIME attachments. Part 0 of a MimeEngine holds the message text. Before
 * a send, BuildMessage appends the attachments as further parts and encodes them either to a
 * temporary file or to memory. It then passes the resulting headers and body to the base mailer.
 * SendMessage marks the mailer busy under syncRoot, builds and executes, and always clears the
 * prepared flag, deletes any temporary file and returns to idle. Callbacks are forwarded to the
 * owner when it implements ITransferEventListener.
 */
using System;

namespace CertificateTools {
internal class MimeMailer : SmtpMailer {
  private ITransferEventListener listener = null;

  internal const int StateIdle = 0;
  internal const int StateBusy = 1;
  private int state;
  private MimeEngine mimeEngine;
  private bool prepared;
  private string mimeHeaders = "";
  private Asn1Support.ExpiryInfo tempFile = null;
  private Asn1Support.ObjectList attachments = new Asn1Support.ObjectList();
  private bool encodeAttachments = false;
  private int messageTextEncoding = 1;

  public MimeMailer(object pcc, object pPropController) : base(pcc, pPropController) {
    if (pcc is ITransferEventListener) {
      listener = (ITransferEventListener)pcc;
    }
    Initialize();
  }

  private void Initialize() {
    SetTimeout(60);
    state = 0;
    mimeHeaders = "";
    prepared = false;
    tempFile = null;
    attachments = new Asn1Support.ObjectList();
    messageTextEncoding = 1;
    encodeAttachments = false;
    // A fresh engine gets one empty part to serve as part 0 for the message text; an error while
    // adding it is ignored.
    mimeEngine = new MimeEngine(null, syncRoot);
    mimeEngine.SetOptions(mimeOptions);
    try {
      mimeEngine.GetParts().Add((Object)new ContentPart());
    } catch (NativeException) {
    }
  }

  public override void ResetState() {
    Initialize();
  }

  public override void Dispose(bool disposing) {
    if (mimeEngine != null) mimeEngine.Dispose();
    base.Dispose(disposing);
  }

  protected internal override string GetOrSetProperty(PropertyRequest request) {
    if (request.IsProperty("MessageTextEncoding")) {
      if (request.IsGet()) {
        return messageTextEncoding.ToString();
      } else {
        messageTextEncoding = request.GetIntValue();
      }
    } else if (request.IsProperty("OverrideFilename")) {
      // OverrideFilename reads and writes encodeAttachments, which BuildMessage uses to set each
      // attachment's display name from its source name.
      if (request.IsGet()) {
        return GetEncodeAttachments().ToString();
      } else {
        SetEncodeAttachments(request.GetBoolValue());
      }
    } else if (request.IsProperty("AttachmentType")) {
      // Indexed attachment properties cast the list entry directly without EnsureAttachment, so
      // the index must already be valid.
      int idx = request.GetIndex();
      if (request.IsGet()) {
        return ((MimeAttachment)attachments[idx]).GetMediaType();
      } else {
        ((MimeAttachment)attachments[idx]).SetMediaType(request.GetValue());
      }
    } else if (request.IsProperty("AttachmentEncoding")) {
      int idx = request.GetIndex();
      if (request.IsGet()) {
        return ((MimeAttachment)attachments[idx]).GetEncoding().ToString();
      } else {
        ((MimeAttachment)attachments[idx]).SetEncoding(request.GetIntValue());
      }
    } else {
      return base.GetOrSetProperty(request);
    }
    return "";
  }

  public void AttachFile(string msg) {
    if (prepared) {
      throw new NativeException(166, "Busy performing current action.");
    }
    AddAttachment(new MimeAttachment(msg, "", (Asn1Support.ByteStream)null, ""));
  }
  /// <summary>
  /// SendMessage performs the full send, while Send maps to StateIdle and only processes pending
  /// events.
  /// </summary>
  public override void SendMessage() { PerformAction(StateBusy); }
  public override void Send() { PerformAction(StateIdle); }

  public override bool IsIdle() {
    return state == StateIdle;
  }
  public override int GetCurrentAction() {
    return state;
  }

  protected internal override void ResetProperties() {
    if (attachments != null) attachments.Clear();
    base.ResetProperties();
  }

  /// <summary>
  /// Returning true makes PrepareSend encode through a temporary file; an override returning false
  /// encodes in memory instead.
  /// </summary>
  protected internal virtual bool IsReadyToSend() {
    return true;
  }

  protected internal void PrepareSend() {
    // A build that is still in effect is reused rather than repeated.
    if (!prepared) {
      BuildMessage(IsReadyToSend());
    }
  }

  public void AddHeader(string headers) {
    mimeEngine.AddHeaders(headers);
  }

  private void BuildMessage(bool useTempFile) {
    if (prepared) {
      throw new NativeException(166, "Busy performing current action.");
    }
    mimeEngine.SetMode(StateBusy);
    Asn1Support.ObjectList attachs = mimeEngine.GetParts();
    // Parts after part 0 from an earlier build are dropped before this build appends its own.
    while (attachs.Count > 1) attachs.RemoveAt(attachs.Count - 1);
    for (int i = 0; i < GetAttachmentCount(); i++) {
      MimeAttachment fi = (MimeAttachment)attachments[i];

      // With the flag set, each attachment's display name is overwritten with its source name
      // before it is added.
      if (encodeAttachments) {
        fi.SetDisplayName(fi.GetSourceName());
      }

      attachs.Add((Object)fi);

    }

    if (GetAttachmentCount() > 0) {
      // The temporary file becomes the message file after a fixed preamble text; PerformAction
      // deletes it once the send ends.
      if (useTempFile) {
        tempFile = Asn1Support.ExpiryInfo.CreateTemp("ipw", "tmp");
        mimeEngine.SetOutputFile(StringUtil.ToFileSpec(tempFile.GetFullPath()));
        mimeEngine.DoAction(3);
        mimeHeaders = mimeEngine.GetHeaders();
        base.SetMessageText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
        SetMessageFile(tempFile.GetFullPath());
      } else {
        // In memory, the encoded message is decoded with the current charset and appended to the
        // same preamble.
        mimeEngine.EncodeToMemory();
        mimeHeaders = mimeEngine.GetHeaders();
        base.SetMessageText("\r\nThis is a message encoded in MIME format.\r\n\r\n" + StringUtil.DecodeString(mimeEngine.GetMessage(), TextEncoder.GetCharset()));
      }
    } else {
      // Without attachments no MIME headers are added, the part 0 text is passed to the base as
      // is, and the message file is cleared.
      mimeHeaders = "";
      base.SetMessageText(GetMessageText());
      SetMessageFile("");
    }
    prepared = true;
  }

  private void PerformAction(int action) {
    switch (action) {
      case StateIdle:
        ProcessEvents();
        break;

      case StateBusy:
        // The busy check and the state change happen together under syncRoot, so a second
        // concurrent send gets error 166 instead of also passing.
        lock (syncRoot) {
          if (state != StateIdle) {
            throw new NativeException(166, "Busy performing current action.");
          }
          ResetPending();
          state = action;
        }

        // The finally block runs even when building or sending fails, so the mailer always returns
        // to idle and the next send rebuilds.
        try {
          PrepareSend();
          ExecuteAction(3);
        } finally {
          prepared = false;
          if (tempFile != null) {
            try {
              tempFile.Delete();
            } catch (Exception) {
              // A failed delete is reported through ReportError rather than thrown, so it does not
              // replace an exception already leaving the try block.
              ReportError(new NativeException(FileErrorCode, "Could not delete temporary file \"" + tempFile.GetName() + "\"."));
            }
            tempFile = null;
          }
          lock (syncRoot) {
            state = StateIdle;
          }
        }
        break;
    }
  }

  /// <summary>
  /// MIME headers from the last build are appended to the base headers; they are empty when there
  /// were no attachments.
  /// </summary>
  public override string GetOtherHeaders() {
    return base.GetOtherHeaders() + mimeHeaders;
  }

  public MimeAttachment GetAttachment(int index) {
    EnsureAttachment(index);
    return (MimeAttachment)attachments[index];
  }

  internal void EnsureAttachment(int index) {
    // Valid indexes run from 0 to Count - 1; a null slot is filled with a new empty attachment, so
    // GetAttachment does not return null.
    if (index < 0 || index >= attachments.Count) {
      throw new NativeException(202, "Invalid FileAttachmentIndex.");
    }

    if (attachments[index] == null) {
      attachments.SetAt(new MimeAttachment(), index);
    }
  }

  public Asn1Support.ObjectList GetAttachments() {
    return attachments;
  }

  public int GetAttachmentCount() {
    return attachments.Count;
  }

  public bool GetEncodeAttachments() {
    return encodeAttachments;
  }

  public void SetEncodeAttachments(bool value) {
    encodeAttachments = value;
  }

  public void AddAttachment(MimeAttachment attachment) {
    attachments.Add((Object)attachment);
  }

  public void RemoveAttachment(int index) {
    attachments.RemoveAt(index);
  }

  public override string GetMessageText() {
    try {
      // The text is read from part 0 and decoded with the current charset; an engine error yields
      // an empty string.
      return StringUtil.DecodeString(mimeEngine.GetPart(0).GetBody(), TextEncoder.GetCharset());
    } catch (NativeException) {
      return "";
    }
  }

  public override void SetMessageText(string text) {
    if (prepared) {
      throw new NativeException(166, "Busy performing current action.");
    }

    // With ISO-2022-JP, the part encoding is set to 0 and MessageTextEncoding is ignored; other
    // charsets use MessageTextEncoding and add a charset attribute only when a charset is set.
    if (StringUtil.EqualsIgnoreCase("ISO-2022-JP", TextEncoder.GetCharset())) {
      mimeEngine.SetPartEncoding(0, 0);
      mimeEngine.SetPartContentTypeAttr(0, "charset=\"" + TextEncoder.GetCharset() + "\"");
    } else {
      if (TextEncoder.GetCharset().Length > 0) {
        mimeEngine.SetPartContentTypeAttr(0, "charset=\"" + TextEncoder.GetCharset() + "\"");
      }
      mimeEngine.SetPartEncoding(0, messageTextEncoding);
    }

    mimeEngine.SetPartContentType(0, "text/plain");
    // Null text is stored as an empty body.
    mimeEngine.SetPartBody(0, text == null ? ByteConstants.EmptyBytes : TextEncoder.GetBytes(text));
  }

  public override void OnConnectionStatus(string connectionString, int state, string helpURL, string eventState) {
    if (listener != null) {
      listener.FireConnectionStatus(connectionString, state, helpURL);
    }
  }

  public override void OnPiTrail(int direction, string message) {
    if (listener != null) {
      listener.FirePITrail(direction, message);
    }
  }

  public override void OnStartTransfer(int direction) {
    if (listener != null) {
      listener.FireStartTransfer(direction);
    }
  }

  public override void OnTransfer(int direction, long bytesTransferred, byte[] data) {
    // The data is kept in transferBytes before the event fires, and the percent done comes from
    // the counter for this direction.
    transferBytes = data;
    if (listener != null) {
      listener.FireTransfer(direction, bytesTransferred, transferCounters[direction].GetPercentDone(bytesTransferred), data);
    }
  }

  public override void OnEndTransfer(int direction) {
    if (listener != null) {
      listener.FireEndTransfer(direction);
    }
  }

  public override void OnError2(int errorCode, string description) {
    if (listener != null) {
      listener.FireError(errorCode, description);
    }
  }
}
}
