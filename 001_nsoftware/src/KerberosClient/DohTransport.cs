/*
 * Sends DNS queries to a server URL over HTTP and passes each reply to the owning DnsResolver.
 * SendQuery builds the request from the resolver's DoH mode and performs the transfer.
 * ProcessResponse gathers the reply per host and port and then drops the connection. Error and TLS
 * callbacks are forwarded to the owner only when it is a DohEventSink.
 */
using System;
namespace KerberosClient {
internal class DohTransport : Http2ChannelBase, IDnsTransport {
private DnsResolver _resolver;
private DohEventSink _eventSink;
private bool _active;
private System.Collections.Hashtable _responseBuffers = new System.Collections.Hashtable();
public DohTransport(object owner, object syncRoot, DnsResolver resolver) : base(null, syncRoot) {
SetKeepAlive(true);
_resolver = resolver;
if (owner is DohEventSink) {
_eventSink = (DohEventSink)owner;
}
}
public bool IsActive() {
return _active;
}
/// <summary>
/// Turning on an already active transport throws. Every call copies the resolver timeout and
/// discards any gathered replies.
/// </summary>
public void SetActive(bool active) {
if (IsActive() & active) {
throw new MailException(104, "Control is already Active.");
}
SetTimeout(_resolver.GetTimeout());
_active = active;
_responseBuffers = new System.Collections.Hashtable();
}
public void SendQuery(byte[] query) {
if (query == null || query.Length == 0) {
return;
}
int length = query.Length;
// Mode 0 sends the wire-format query as the request body. Mode 1 puts it base64url-encoded in a
// dns parameter, with trailing padding trimmed. Mode 2 asks by the resolver's query name and type
// in the URL.
if (_resolver.GetDohMode() == 0) {
SetUrl(_resolver.GetServerUrl());
SetPostData(query, 0, length);
SetContentType("application/dns-message");
SetAccept("application/dns-message");
SetRequestMethod(2);
}
else if (_resolver.GetDohMode() == 1) {
SetUrl(TextUtil.TrimEnd(_resolver.GetServerUrl() + "?dns=" + TextUtil.Base64UrlEncode(query), new char[]{'='}));
SetAccept("application/dns-message");
SetRequestMethod(1);
}
else if (_resolver.GetDohMode() == 2) {
 string url = _resolver.GetServerUrl() + "?name=" + _resolver.GetQueryName() + "&ct=application/dns-json&do=false&cd=false&type=" + _resolver.GetQueryType().ToString();
SetUrl(url);
SetRequestMethod(1);
}
ProcessResponse(Transfer(), GetRemoteHost(), GetRemotePort());
}
/// <summary>
/// The reply is appended to the host:port buffer and the whole buffer goes to the resolver. A
/// MailException from the disconnect is ignored, and the buffer is then emptied for the next query.
/// </summary>
private void ProcessResponse(byte[] data, string host, int port) {
string key = host + ":" + port.ToString();
ByteBuffer buffer = null;
if (!_responseBuffers.ContainsKey((object)key)) {
buffer = new ByteBuffer();
PlatformHelper.DictionarySet(_responseBuffers, key, buffer);
}
else {
 buffer = (ByteBuffer)PlatformHelper.DictionaryGet(_responseBuffers, key);
}
buffer.Append(data);
_resolver.HandleResponse(buffer.ToArray(), host, port);
try {
Disconnect(false, false);
}
catch (MailException) {
}
buffer.Reset();
}
public  override void RaiseError(int code, string description) {
 if (_eventSink != null) {
_eventSink.FireError(code, description);
}
}
public  override  void FireSSLStatus(string message) {
 if (_eventSink != null) {
_eventSink.FireSSLStatus(GetRemoteHost(), GetRemotePort(), message);
}
}
public  override  void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
 if (_eventSink != null) {
_eventSink.FireSSLServerAuthentication(GetRemoteHost(), GetRemotePort(), certEncoded, certSubject, certIssuer, status, accept);
}
}
public void RestartBase() {
base.Restart();
}
public void ShutdownBase() {
base.Shutdown();
}
public void FinishBase() {
base.Finish();
}
}
}
