/*
 * Internal stream wrapper contract: blocking and timeout settings, synchronous and asynchronous
 * writes, an asynchronous read without arguments, flush, reset, setting and testing a name, an
 * open check and Dispose.
 */
namespace TlsHandshake{
internal interface IStreamWrapper{void SetBlocking(bool blocking);void Write(byte[] buffer ,int offset ,int count);System.Threading.Tasks.Task WriteAsync(byte[] buffer ,int offset ,int count);void SetTimeout
(int timeout);void Reset();System.Threading.Tasks.Task ReadAsync();void Flush();void SetName(string name);bool HasName(string name);void Dispose();bool IsOpen();}}
