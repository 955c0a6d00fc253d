/*
 * Contract for writing named entries and byte blocks, finishing, and reading back a buffer.
 */
namespace TlsHandshake {
public interface IStreamAdapter {
	void WriteEntry(string name, byte[] data);
	void WriteBlock(byte[] buffer, int offset, int count, bool final);
	void Finish();
	byte[] ReadBuffer();
}
}
