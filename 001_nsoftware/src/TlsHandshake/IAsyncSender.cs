/*
 * Asynchronous send of a slice of a byte buffer given by offset and count.
 */
namespace TlsHandshake{
public interface IAsyncSender{System.Threading.Tasks.Task SendAsync(byte[] buffer ,int offset ,int count);}}
