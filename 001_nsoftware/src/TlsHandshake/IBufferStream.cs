/*
 * Synchronous buffer contract: send text or byte ranges, flush, read bytes back, and duplicate.
 */
namespace TlsHandshake {
public interface IBufferStream {
	void SendText(string text);
	void SendBytes(byte[] buffer, int offset, int count, bool final);
	void Flush();
	byte[] ReadBytes();
	IBufferStream Duplicate();
}
}
