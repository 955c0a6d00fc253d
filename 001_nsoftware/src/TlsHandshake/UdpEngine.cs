using System.Threading.Tasks;

namespace TlsHandshake {
	// Absent engine of the asynchronous UDP component, written from its callers: the datagram channel
	// (AsyncDataChannel relays DataIn, Error and ReadyToSend to the component) under the names the
	// component calls.
	internal class UdpEngine : AsyncDataChannel {
		internal UdpEngine(object events, object owner) : base(events, owner) {
		}

		internal bool GetAcceptData() { return IsReceiving(); }
		internal bool GetActive() { return IsActive(); }
		internal string GetRemoteHost() { return GetRemoteHostName(); }

		public async Task PauseDataAsync() { await StopReceivingAsync(); }
		public async Task ProcessDataAsync() { await StartReceivingAsync(); }
		// Resolves RemoteHost now rather than at the next send.
		public async Task ResolveRemoteHostAsync() { await ResolveRemoteAsync(); }
		public async Task SendBytesAsync(byte[] data) { await SendAsync(data); }
		public async Task SendBytesAsync(byte[] data, int offset, int length) { await SendRangeAsync(data, offset, length); }

		// Closes the socket and puts every property back to its default.
		public async Task ResetAsync() {
			if (IsActive()) await SetActiveAsync(false);
			await ResetFieldsAsync();
		}

		public override void Dispose(bool disposing) {
			if (IsActive()) CloseSocket();
			base.Dispose(disposing);
		}
	}
}
