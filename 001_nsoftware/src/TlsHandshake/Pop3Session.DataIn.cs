/*
 * Handles each incoming chunk of a mail session by branching on pendingCount. State 0 forwards the
 * data to BaseWriteAsync. State 1 treats complete lines as message headers, collects To and Cc
 * addresses and tracks Content-Type. State 2 treats lines as body text, removing a leading stuffed
 * dot and counting bytes. States 3 and 4 parse "number size" and "number uid" lines. Header lines
 * go through SendHeadersAsync, which keeps the messages list, currentRecipientIndex and extraText
 * across calls so that continuation lines join the header before them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Security;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
namespace TlsHandshake {
internal partial class Pop3Session : TransferSession, IMailSession {
  protected async Task OnDataInAsync(byte[] data, bool flag) {
   // A complete line that is just "." in header state calls ReadDataAsync first. The checks below
   // then run on the same chunk with whatever pendingCount holds afterwards.
   if (pendingCount == 1 && flag && data.Length == 1 && data[0] == (byte)46) {
    await ReadDataAsync().ConfigureAwait(false);
   }
   if (pendingCount == 0) {
    await BaseWriteAsync(data, flag).ConfigureAwait(false); // send data
    return;
   }
   if (pendingCount == 1) {
    // fire DataIn Event
    if (isSecure) {
     try {
      await this.WriteBlockAsync(data, (flag ? LicenseChecker._lAe : LicenseChecker.Empty)).ConfigureAwait(false);
     }
     catch (MailException ex) {
      OnError(ex);
      await this._waf(ex).ConfigureAwait(false);
     }
     if (messageBuffer != null) {
      if (isReady) {
       messageBuffer._Nnc(data)._NmE((flag ? LicenseChecker._lAe : LicenseChecker.Empty));
      }
     }
    }
    if (!flag) {
     return;
    }
    // An empty complete line ends the header block. Segments[1]._C0D is lowered only when it would
    // not go below zero.
    if (data.Length == 0) {
     if (Segments[1]._C0D >= GetOutboundData().Length) {
      Segments[1]._C0D -= GetOutboundData().Length;
     }
     await this.ReadDataAsync().ConfigureAwait(false);
     return;
    }
    // Same guard as above. For example, with _C0D 100, a 20-byte line and 2 outbound bytes, _C0D
    // becomes 78; with _C0D 10 it stays 10.
    if (Segments[1]._C0D >= data.Length + GetOutboundData().Length) {
     Segments[1]._C0D -= data.Length + GetOutboundData().Length;
    }
    string line = StringUtil._PQG(data);
    string header = HeaderBlock.ExtractName(line);
    string footer = HeaderBlock.ExtractValue(line);
    // rawValue keeps the value before _IqG._7ZC runs. SendHeadersAsync uses it to check for
    // adjacent encoded words.
    string rawValue = footer;
    if (isEnabled) {
     footer = _IqG._7ZC(footer);
    }
    await this.SendHeadersAsync(header, footer, rawValue).ConfigureAwait(false);
    if (header.Length > 0) {
     if (StringUtil._f4b(header, ToHeaderName)) {
      AddressFormatter._j1c(recipients, footer, 0);
     }
     else if (StringUtil._f4b(header, CcHeaderName)) {
      AddressFormatter._j1c(recipients, footer, 1);
     }
    }
    else if (footer.Length > 0 && currentRecipientIndex > -1) {
     try {
      Directive last = (Directive)messages[currentRecipientIndex];
      if (StringUtil._f4b(ToHeaderName, last.GetName11())) {
       AddressFormatter._j1c(recipients, footer, 0);
      }
      else if (StringUtil._f4b(CcHeaderName, last.GetName11())) {
       AddressFormatter._j1c(recipients, footer, 1);
      }
     }
     catch (MailException ex) {
      OnError(ex);
      await this._waf(ex).ConfigureAwait(false);
     }
    }
    // rawHeaders keeps the last named header, so continuation lines of a Content-Type header also
    // reach _IqG._3pf.
    if (header.Length > 0) {
     rawHeaders = header;
    }
    if (StringUtil._f4b(rawHeaders, "Content-Type")) {
     _IqG._3pf(footer);
     if (messageBuffer != null) {
      messageBuffer._bnB(_IqG._d7B());
     }
    }
    return;
   }
   if (pendingCount == 2) {
    byte[] original = data;
    int length = data.Length;
    // A dot counts as stuffing only when the previous chunk ended a line (see isConnected below).
    // For example, "..abc" becomes ".abc" with length 4.
    if (isConnected && (length > 0) && (original[0] == (byte)46)) {
     // decode '..' to '.'
     length--;
     // When the dot leaves no bytes and isClosed && Transport2._NNd() holds, the end branch is
     // skipped and data keeps its original byte, while length counts 0.
     if ((length != 0) || (isClosed && Transport2._NNd())) {
      if (!isClosed || length > 0) {
       data = new byte[length];
       Array.Copy(original, 1, data, 0, length);
      }
     }
     else {
      // handle '.' end of document transmission
      CloseOutputs();
      await this.CloseAsync(1, this._NRH()).ConfigureAwait(false);
      pendingCount = 0;
      return;
     }
    }
    // Records whether this chunk ended a line, for the dot check on the next chunk.
    isConnected = flag;
    byteCount += length;
    if (flag) {
     byteCount += 2; // account for CRLF
    }
    // fire DataIn Event
    try {
     await this.WriteBlockAsync(data, (flag ? LicenseChecker._lAe : LicenseChecker.Empty)).ConfigureAwait(false);
    }
    catch (MailException ex) {
     OnError(ex);
     await this._waf(ex).ConfigureAwait(false);
    }
    if (messageBuffer != null) {
     if (isReady) {
      messageBuffer._Nnc(data)._NmE((flag ? LicenseChecker._lAe : LicenseChecker.Empty));
     }
    }
    // Only the data passed to WriteChunkAsync is transformed; WriteBlockAsync and messageBuffer
    // received the untransformed bytes above.
    if (_IqG._d7B().Length > 0) {
     data = StringUtil._1wG(_IqG._LzA(data));
    }
    // shall we fire Transfer/EndTransfer events
    await this.WriteChunkAsync(1, byteCount, data, flag).ConfigureAwait(false);
    return;
   }
   if (pendingCount == 3) {
    // For example, "3 1200" gives SendRangeAsync(3, 1200). Any parse exception sets pendingCount
    // to 0, so later chunks go to BaseWriteAsync.
    string line = _IqG._LzA(data);
    int space = line.IndexOf(' ');
    try {
     int messageNumber = Int32.Parse(StringUtil._Cad(line, 0, space));
     int size = Int32.Parse(StringUtil._05G(line, space+1));
     await this.SendRangeAsync(messageNumber, size).ConfigureAwait(false);
     return;
    }
    catch(Exception) {
     pendingCount = 0;
    }
    return;
   }
   else if (pendingCount == 4) {
    // For example, "2 abc" gives SendTaggedAsync(2, "abc"). A parse failure resets pendingCount to
    // 0.
    string line = _IqG._LzA(data);
    int space = line.IndexOf(' ');
    try {
     int messageNumber = Int32.Parse(StringUtil._Cad(line, 0, space));
     string uid = StringUtil._05G(line, space+1);
     await this.SendTaggedAsync(messageNumber, uid).ConfigureAwait(false);
    }
    catch(Exception) {
     pendingCount = 0;
    }
   }
  }

  protected async Task OnDisconnectedAsync(int isFaulted) {
   // Zero reports progress; any other value is reported as an error through _waf.
   if (isFaulted == 0) {
    await this.NotifyProgressAsync(2, "Disconnected.", this._NRH()).ConfigureAwait(false);
   }
   else {
    await this._waf(new MailException(ResponseCode172, "Error communicating with server.")).ConfigureAwait(false);
   }
  }

  protected override async Task CloseAsync(int transferId, CancellationToken cancellationToken) {
   // Does nothing when no listener is attached.
   if (listener!=null)
    await listener.FireEndTransfer(transferId, cancellationToken).ConfigureAwait(false);
  }

  protected async Task RaiseErrorAsync(int errorCode, string errorMessage, CancellationToken cancellationToken) {
   if (listener!=null)
    await listener.FireError(errorCode, errorMessage, cancellationToken).ConfigureAwait(false);
  }

  internal async Task SendHeadersAsync(string headerName, string headerValue, string foldedValue) {
   Directive last;
   if ((headerName.Length == 0) && (currentRecipientIndex > -1)) {
    last = (Directive)Common.ArrayHelper.GetLastObject(messages);
    foldedValue = foldedValue.Trim();
    // When the previous line's trimmed raw value ended with "?=" and this one starts with "=?",
    // the value is joined directly with SetValue instead of through AppendValue.
    if (isEnabled && extraText.EndsWith("?=", StringComparison.Ordinal) && foldedValue.StartsWith("=?", StringComparison.Ordinal)) {
     last.SetValue(last.GetValue() + headerValue);
    }
    else {
     last.AppendValue(headerValue);
    }
   }
   else if ((headerName.Length > 0) && ((recipientIndex == -1) || (messages.Count < recipientIndex))) {
    messages.Add((object)(new Directive(headerName, headerValue)));
    currentRecipientIndex = messages.Count - 1;
   }
   else if (headerName.Length > 0) {
    currentRecipientIndex = -1;
   }
   // Saves this line's raw value, trimmed only for continuation lines, for the "?=" check on the
   // next call.
   extraText = foldedValue;
   if (listener!=null)
    await listener.FireHeader(headerName, headerValue, this._NRH()).ConfigureAwait(false);
  }

  internal async Task SendRangeAsync(int startIndex, int count) {
   // The second argument passed to FireMessageList is always an empty string.
   if (listener!=null)
    await listener.FireMessageList(startIndex, "", count, this._NRH()).ConfigureAwait(false);
  }

}

} // end namespace TlsHandshake
