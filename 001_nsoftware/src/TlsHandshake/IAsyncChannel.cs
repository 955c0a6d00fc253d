/*
 * Internal channel contract: a ready flag, a reset, and asynchronous open, write and close.
 */
using System.Threading.Tasks;

namespace TlsHandshake {
internal interface IAsyncChannel {
	bool IsReady();
	void SetReady(bool ready);
	void Reset();
	Task OpenAsync();
	Task WriteAsync(byte[] data);
	Task CloseAsync();
}
}
