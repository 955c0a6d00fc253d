/*
 * Internal contract for a configurable socket-like endpoint. It pairs getters and setters for
 * identity (name, path, size, offset) and connection options such as timeout, blocking,
 * keep-alive, no-delay, linger, address reuse, IPv6, ports, broadcast, buffer sizes, TTL, retries
 * and firewall use with asynchronous I/O: write, read with timeout, send, flush, shutdown,
 * disconnect, close, abort, fail and record sending. It can also attach and expose an
 * IAsyncStream.
 */
namespace TlsHandshake{
/// <summary>
/// SetOffset and SetPath return a Task and are asynchronous, while the other setters here return
/// void.
/// </summary>
internal interface IPropertyAccessor{System.Threading.Tasks.Task SetOffset(int offset);object GetValue();void SetValue(object value);string GetName();void SetName(string name);int GetSize();
/// <summary>
/// Options come as Get and Set pairs; position uses long, whereas timeout, port and linger time use
/// int.
/// </summary>
void SetSize(int size);string GetPath();System.Threading.Tasks.Task SetPath(string path);int GetTimeout();void SetTimeout(int value);bool IsConnected();bool GetBlocking();void SetBlocking(bool
 value);bool GetKeepAlive();void SetKeepAlive(bool value);long GetPosition();void SetPosition(long value);bool GetNoDelay();void SetNoDelay(bool value);bool GetLinger();void SetLinger(bool value);bool GetReuseAddress();void
 SetReuseAddress(bool value);int GetLingerTime();void SetLingerTime(int value);bool GetUseIPv6();void SetUseIPv6(bool value);int GetPort();void SetPort(int value);bool GetAcceptData();void SetAcceptData(bool value);bool GetBroadcast();
/// <summary>
/// SetError stores a HandshakeException synchronously, while AbortAsync and FailAsync take one and
/// return a Task; SendDataAsync pairs data with a last flag and SendRecordAsync with an int record
/// type.
/// </summary>
void SetBroadcast(bool value);int GetLocalPort();void SetLocalPort(int value);bool GetEnabled();void SetEnabled(bool value);bool GetSecure();void SetSecure(bool value);bool GetAutoFlush();void SetAutoFlush(bool value);int GetReceiveBufferSize
();void SetReceiveBufferSize(int value);int GetSendBufferSize();void SetSendBufferSize(int value);int GetMaxLineLength();void SetMaxLineLength(int value);int GetTtl();void SetTtl(int value);byte[] GetBytes();void SetBytes(byte[] value);int
 GetRetryCount();void SetRetryCount(int value);bool GetSingleLine();void SetSingleLine(bool value);bool GetDontRoute();void SetDontRoute(bool value);bool GetOutOfBandInline();void SetOutOfBandInline(bool value);bool GetCompression();void SetCompression(bool
 value);bool GetFirewallEnabled();void SetFirewallEnabled(bool value);System.Threading.Tasks.Task FlushAsync();System.Threading.Tasks.Task ShutdownAsync(bool force);System.Threading.Tasks.Task DisconnectAsync
(bool force ,bool notify);void SetBuffer(byte[] buffer);System.Threading.Tasks.Task WriteAsync(byte[] buffer ,int offset ,int count);System.Threading.Tasks.Task ReadAsync(byte[] buffer
 ,int offset ,int count ,int timeout);int GetAvailable();System.Threading.Tasks.Task SendAsync(byte[] data);System.Threading.Tasks.Task CloseAsync();System.Threading.Tasks.Task
 AttachAsync(IAsyncStream stream);IAsyncStream GetStream();System.Threading.Tasks.Task ReadAllAsync();System.Threading.Tasks.Task AbortAsync(HandshakeException error);System.Threading.Tasks.Task FailAsync(HandshakeException
 error);System.Threading.Tasks.Task SendDataAsync(byte[] data ,bool last);void SetError(HandshakeException error);System.Threading.Tasks.Task DisposeAsync();System.Threading.Tasks.Task SendRecordAsync
(int type ,byte[] data);}}
