/*
 * Sends SMTP commands over the session's connection and routes configuration settings to the
 * session's fields. RetryAsync sends QUIT and then reconnects. The EXPN and VRFY helpers format
 * their command from GetTo() and lineWidth. WaitAsync builds the message and then sends it under
 * one of four verbs. ProcessOptionAsync answers or applies named settings, and hands unknown names
 * to the OAuth holder and then to the base class.
 */
using System;
using nsoftware.IPWorks;

namespace TlsHandshake {
internal partial class ActionRunner : TransferSession, IMailSession {
    /// <summary>
    /// Does nothing unless IsConnected3() is true. QUIT and ConnectAsync(false) sit in separate try
    /// blocks, so a failed QUIT still lets the reconnect run, and errors from either step are
    /// discarded.
    /// </summary>
    internal async System.Threading.Tasks.Task RetryAsync() {
      if (IsConnected3()) {
        try {
          await NotifyProgressAsync(2, "Forcing disconnection from SMTP server.", GetCancellationToken()).ConfigureAwait(false);
          await ReadCommandAsync("QUIT").ConfigureAwait(false);
        } catch (System.Exception) {
        }
        try {
          await ConnectAsync(false).ConfigureAwait(false);
        } catch (System.Exception) {
        }
      }
    }
    internal async System.Threading.Tasks.Task CloseConnectionAsync() {
      // The EXPN line is encoded by EncodingHelper.EncodeHeaderLine, which is given lineWidth, the
      // value read and set through the MaxHeaderLength setting.
      await ReadCommandAsync(EncodingHelper.EncodeHeaderLine("EXPN ", GetTo(), lineWidth)).ConfigureAwait(false);
    }
    internal async System.Threading.Tasks.Task SendCommandAsync4(string address) {
      // Clears recipientList and leaves a single entry holding the given address before
      // DelayAsync4(5) runs.
      recipientList.Clear();
      recipientList.Add(new NamedTag("", address, "", 0));
      await DelayAsync4(5).ConfigureAwait(false);
    }
    internal async System.Threading.Tasks.Task ReadGreetingAsync3() {
      await ReadCommandAsync(EncodingHelper.EncodeHeaderLine("VRFY ", GetTo(), lineWidth)).ConfigureAwait(false);
      // The list is cleared only after the VRFY command completes, so afterwards it holds just one
      // entry built from ResponseText.
      recipientList.Clear();
      recipientList.Add(new NamedTag("", ResponseText, "", 0));
    }
    internal async System.Threading.Tasks.Task WaitAsync(int command) {
      // BuildMessage(true) runs for every code. Codes 3, 7, 9 and 8 send MAIL, SAML, SEND and
      // SOML; any other code builds the message and sends nothing.
      BuildMessage(true);
      switch (command) {
        case 3:
          await WriteBodyAsync("MAIL").ConfigureAwait(false);
          break;
        case 7:
          await WriteBodyAsync("SAML").ConfigureAwait(false);
          break;
        case 9:
          await WriteBodyAsync("SEND").ConfigureAwait(false);
          break;
        case 8:
          await WriteBodyAsync("SOML").ConfigureAwait(false);
          break;
      }
    }
    protected internal override async System.Threading.Tasks.Task<string> ProcessOptionAsync(ConfigEntry args) {
      // Each setting follows one pattern: when IsFlag() is true the current value is returned as
      // text, otherwise the value is stored and an empty string is returned.
      if (args.KeyEquals("KeepQueue")) {
        if (args.IsFlag()) { return isConnected.ToString() ?? ""; } else { isConnected = args.GetBool(); return ""; }
      }
      if (args.KeyEquals("MaxHeaderLength")) {
        if (args.IsFlag()) { return GetLineWidth().ToString() ?? ""; } else { SetLineWidth(args.GetInt()); return ""; }
      }
      if (args.KeyEquals("AllowEmptyTo")) {
        if (args.IsFlag()) { return IsDraft().ToString() ?? ""; } else { SetDraft(args.GetBool()); return ""; }
      }
      if (args.KeyEquals("Hello")) {
        if (args.IsFlag()) { return GetCharset() ?? ""; } else { SetCharset(args.GetValue()); return ""; }
      }
      if (args.KeyEquals("StopOnBccErrors")) {
        if (args.IsFlag()) { return isAuthenticated.ToString() ?? ""; } else { isAuthenticated = args.GetBool(); return ""; }
      }
      if (args.KeyEquals("StopOnToErrors")) {
        if (args.IsFlag()) { return isAutoFlush.ToString() ?? ""; } else { isAutoFlush = args.GetBool(); return ""; }
      }
      if (args.KeyEquals("StopOnCcErrors")) {
        if (args.IsFlag()) { return keepAlive.ToString() ?? ""; } else { keepAlive = args.GetBool(); return ""; }
      }
      if (args.KeyEquals("OtherHeaders")) {
        // OtherHeaders and ReturnPath take GetRawValue() rather than GetValue().
        if (args.IsFlag()) { return GetBodyText(); } else { SetBodyText(args.GetRawValue()); return ""; }
      }
      if (args.KeyEquals("ReturnPath")) {
        if (args.IsFlag()) { return GetCustomHeader(); } else { SetCustomHeader(args.GetRawValue()); return ""; }
      }
      if (args.KeyEquals("FoldHeaders")) {
        if (args.IsFlag()) { return wrapLines.ToString() ?? ""; } else { wrapLines = args.GetBool(); return ""; }
      }
      if (args.KeyEquals("AuthorizationIdentity")) {
        if (args.IsFlag()) { return digestKey ?? ""; } else { digestKey = args.GetValue(); return ""; }
      }
      if (args.KeyEquals("MessageIdAlgorithm")) {
        if (args.IsFlag()) { return hashAlgorithm; } else { hashAlgorithm = args.GetValue(); return ""; }
      }
      if (args.KeyEquals("SendRSET")) {
        if (args.IsFlag()) { return encodeHeaders.ToString() ?? ""; } else { encodeHeaders = args.GetBool(); return ""; }
      }
      // MessageHeadersString and TransferText are read-only. A non-query call for either falls
      // through to the OAuth check and then to the base handler.
      if (args.KeyEquals("MessageHeadersString")) {
        if (args.IsFlag()) { return GetRawMessage(); }
      }
      if (args.KeyEquals("TransferText")) {
        if (args.IsFlag()) { return StringUtil.GetString(contentBytes); }
      }
      if (args.KeyEquals("AddBCcHeader")) {
        if (args.IsFlag()) { return isBccIncluded.ToString() ?? ""; } else { isBccIncluded = args.GetBool(); return ""; }
      }
      // Any name not matched above goes to syncHolder if it recognises it as an OAuth setting;
      // otherwise the base class handles it.
      if (syncHolder.IsOAuthSetting(args)) {
        return await syncHolder.HandleRequestAsync(args).ConfigureAwait(false);
      }
      return await base.ProcessOptionAsync(args).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task ShutdownAsync2() {
      await DelayAsync4(1).ConfigureAwait(false);
    }
    internal async System.Threading.Tasks.Task CloseAsync4() {
      await DelayAsync4(2).ConfigureAwait(false);
    }
  }
}
