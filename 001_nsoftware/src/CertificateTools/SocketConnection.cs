/*
 * Wraps SecureServerBase as a server addressed by connection ID. The Item methods look up a
 * connection with GetConnectionById and send bytes, a byte slice or encoded text through its
 * transport, or close it. The Protocol methods switch the active and accepting flags. Each base
 * callback is forwarded to the owner when it implements ITcpServerEvents and is dropped otherwise.
 */
using System;

namespace CertificateTools {
internal class SocketConnection : SecureServerBase {
  private ITcpServerEvents events = null;

  public SocketConnection(Object pcc, Object pPropControlroller)
    : base(pcc, pPropControlroller, true, true) {
    if (pcc is ITcpServerEvents) {
      events = (ITcpServerEvents)pcc;
    }
    SetTimeout(60);
  }

  public void FinishItem(string connectionId) {
    GetConnectionById(connectionId, true).GetTransport().Close3();
  }

  public void EnableProtocol() {
    // Starting sets the server active before accepting; shutdown stops accepting before
    // deactivating, and DisableProtocol only stops accepting while keeping the server active.
    SetActive(true);
    SetAccepting(true);
  }

  public void DisableProtocol() {
    SetAccepting(false);
  }

  public void ShutdownProtocol() {
    SetAccepting(false);
    SetActive(false);
  }

  public void AddItemData(string connectionId, byte[] data) {
    GetConnectionById(connectionId, true).GetTransport().SendData(data);
  }

  public void AddItemDataRange(string connectionId, byte[] data, int offset, int length) {
    // Only the given slice is sent, copied out with SubArray.
    GetConnectionById(connectionId, true).GetTransport().SendData(StringUtil.SubArray(data, offset, length));
  }

  public void AddItemText(string connectionId, string text) {
    // Text is encoded with the charset from GetCharset before sending.
    GetConnectionById(connectionId, true).GetTransport().SendData(StringUtil.EncodeString(text, GetCharset()));
  }
  /// <summary>
  /// These only toggle the connection's send flag; nothing is sent or closed.
  /// </summary>
  public void DisableItemEncoding(string connectionId) { GetConnectionById(connectionId, true).SetSendEnabled(false); }
  public void EnableItemEncoding(string connectionId) { GetConnectionById(connectionId, true).SetSendEnabled(true); }

  // Events
  protected internal override void OnAcceptCheck(string connId, int direction, bool[] accept) {
    if (events != null) {
      // The bool array is passed on so the handler can change the decision in place; without a
      // handler the value the base passed in stands.
      events.FireConnectionRequest(connId, direction, accept);
    }
  }
  protected internal override void RaiseConnected(string connId, string localHost, int localPort, int remotePort, string remoteHost) {
    if (events != null) {
      events.FireConnected(connId, localHost, localPort, remotePort, remoteHost);
    }
  }
  protected internal override void RaiseDisconnected(string connId, int statusCode, string description) {
    if (events != null) {
      events.FireDisconnected(connId, statusCode, description);
    }
  }
  protected internal override void RaiseDataIn(string connId, string localHost, int direction, byte[] buffer) {
    if (events != null) {
      // localHost and direction are not passed on; the handler receives only the ID and the
      // buffer.
      events.FireDataIn(connId, buffer);
    }
  }
  protected internal override void RaiseError(string connId, int errorCode, string description) {
    if (events != null) {
      events.FireError(connId, errorCode, description);
    }
  }
  protected internal override void RaiseLog(string connId, int logLevel, string message, string logType) {
    if (events != null) {
      events.FireLog(connId, logLevel, message, logType);
    }
  }
  protected internal override void RaiseSslStatus(string connId, string message) {
    if (events != null) {
      events.FireSSLStatus(connId, message);
    }
  }
  protected internal override void RaiseAuthenticationRequest(string connId, byte[] certEncoded, string certSubject, string chainValidationResult, string chainValidationDetails, bool[] accept) {
    if (events != null) {
      // As with connection requests, the accept array carries the handler's decision back in
      // place.
      events.FireSSLClientAuthentication(connId, certEncoded, certSubject, chainValidationResult, chainValidationDetails, accept);
    }
  }
}
}
