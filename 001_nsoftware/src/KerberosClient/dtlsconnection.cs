/*
 * Ties one DTLS peer, identified by host, port, path and label, to its own DtlsRecordLayer. Events
 * from the record layer are passed to an IDtlsListener together with this connection. Outgoing
 * records go through SendOrQueue, which sends them at once or holds them while sending is paused.
 * All queue and flag changes lock the shared syncRoot.
 */
using System;
using System.Collections;
namespace KerberosClient {
internal class DtlsConnection : ICloneable, IDtlsConnection {
private int _epoch;
private int _port;
private object _syncRoot;
private DtlsRecordLayer _recordLayer;
private IDtlsListener _listener;
private string _host = "";
private string _label = "";
private string _path = "";
private bool _sending = true;
private ArrayList _pendingRecords = new ArrayList();
public DtlsConnection(IDtlsListener listener, object syncRoot) {
_listener = listener;
_syncRoot = syncRoot;
_recordLayer = new DtlsRecordLayer(this, syncRoot);
}
/// <summary>
/// Clears all addressing state, empties the queue and builds a new record layer, so any reference
/// taken earlier from GetRecordLayer no longer belongs to this connection.
/// </summary>
public void Reset() {
_host = "";
_label = "";
_epoch = 0;
_path = "";
_port = 0;
_sending = true;
_pendingRecords = new ArrayList();
_recordLayer = new DtlsRecordLayer(this, _syncRoot);
}
public void SetHost(string host) {
_host = host;
}
public void SetPath(string path) {
_path = path;
}
public void SetPort(int port) {
_port = port;
}
public void SetLabel(string label) {
_label = label;
}
public void SetEpoch(int epoch) {
_epoch = epoch;
}
public DtlsRecordLayer GetRecordLayer() {
return _recordLayer;
}
public string GetHost() {
return _host;
}
public string GetPath() {
return _path;
}
public int GetPort() {
return _port;
}
public string GetLabel() {
return _label;
}
public int GetEpoch() {
return _epoch;
}
public void SendAlert(int code, string description) {
_listener.OnAlert(this, code, description);
}
public void SendWarning(int code, string description) {
_listener.OnWarning(this, code, description);
}
public void SendApplicationData(byte[] data) {
_listener.OnSendData(this, data);
}
public void ReceiveRecord(byte[] record) {
_listener.OnReceiveRecord(this, record);
}
public void Shutdown() {
_listener.OnShutdown();
}
public void NotifyHandshakeError(int code, string description, string detail) {
_listener.OnHandshakeError(this, code, description, detail);
}
public void NotifyPeerMessage(string message) {
_listener.OnPeerMessage(this, message);
}
public void VerifyPeerCertificate(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
_listener.OnVerifyPeerCertificate(this, certEncoded, certSubject, certIssuer, status, accept);
}
public void SendOrQueue(byte[] record) {
lock (_syncRoot) {
if (_sending) {
_recordLayer.Send(record);
return;
}
_pendingRecords.Add(record);
}
}
/// <summary>
/// Resuming sends queued records in order while the layer stays connected, then clears the queue,
/// so records left unsent by a disconnect are discarded. Pausing requires a connected layer;
/// otherwise the listener gets error 402 and sending stays on.
/// </summary>
public void SetSending(bool sending) {
lock (_syncRoot) {
if (sending == _sending) {
return;
}
if (sending) {
_sending = true;
int i=0;
for (; i < _pendingRecords.Count && _recordLayer.IsConnected(); i++) {
_recordLayer.Send((byte[])_pendingRecords[i]);
}
_pendingRecords.Clear();
return;
}
if (!_recordLayer.IsConnected()) {
_listener.OnError(this, 402, "Not connect");
return;
}
_sending = false;
}
}
public bool IsSending() {
return _sending;
}
/// <summary>
/// Always throws a MailException with code 702.
/// </summary>
public virtual object Clone() {
throw new MailException(702, "Clone is not supported by DTLSConnection.");
}
}
}
