/*
 * Internal sink that takes byte ranges by offset and count, synchronously or asynchronously.
 */
using System.Threading.Tasks;

namespace TlsHandshake {
internal interface IByteSink {
	void WriteChunk(byte[] buffer, int offset, int count);
	Task WriteChunkAsync(byte[] buffer, int offset, int count);
}
}
