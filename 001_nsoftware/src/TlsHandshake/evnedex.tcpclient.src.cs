/*
 * Connects to a host and port, reads lines and writes text or bytes over the session's transport.
 * Text is encoded with StringUtil._3hh and the encoding from _fiE() before it reaches WriteAsync2.
 * Reads need state 2 and reset the session first. Local files and caller-supplied streams are both
 * passed into LoginWithOptionsAsync.
 */
namespace TlsHandshake
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Common;

	internal partial class ProxyTunnel : ExpectSession, ISslEvents {

		public virtual async Task SetValueAsync(string address, int port) {
			SetRemoteHost(address);
			SetRemotePort(port);
			// Host and port are set before the connect call that follows.
			await ConnectAsync(true).ConfigureAwait(false);
		}

		public virtual async Task CloseAsync4() {
			// The disconnect notice is sent before ConnectAsync(false) runs.
			await SendRequestAsync2(1, "Disconnecting TCP client", "Info", _NRH()).ConfigureAwait(false);

			await ConnectAsync(false).ConfigureAwait(false);
		}

		public virtual async Task<string> ReadStringAsync() {
			// Only state 2 allows a read; any other value throws error 1117.
			if (state != 2)
				throw new MailException(ErrorCode1117, "Action impossible while not connected.");

			ResetSession();
			try {
				return await ReadLineAsync().ConfigureAwait(false);
			} finally {
				// OnStarting runs whether the read returns or throws, but only when
				// SynchronizeEvents is set.
				if (SynchronizeEvents) OnStarting();
			}
		}

		public async Task SendLineAsync(string text) {
			// CRLF is appended before encoding, so "QUIT" is sent as "QUIT\r\n".
			await WriteAsync2(StringUtil._3hh(text + "\r\n", _fiE())).ConfigureAwait(false);
		}

		private async Task SendTextAsync(string text) {
			await WriteAsync2(StringUtil._3hh(text, _fiE())).ConfigureAwait(false);
		}

		private async Task LoadFileAsync(string path) {
			try {
				// Unlike LoginAsync, which clears hasCachedValue, a file load sets it to true with
				// a value of 0.
				hasCachedValue = true;
				cachedValue = 0;
				await LoginWithOptionsAsync(StreamAdapter.Wrap(new ReadAheadStream(StreamAdapter.GetStream(new FileReadAdapter(path)))), true).ConfigureAwait(false);
			} catch (IOException ce) {
				string message = "Could not open file: " + MailException.GetMessage(ce);
				// An IOException is rethrown as MailException 303, with the original message
				// appended.
				throw new MailException(303, message);
			}
		}

		public virtual async Task SendBytesAsync(byte[] bytes) {
			await WriteAsync2(bytes).ConfigureAwait(false);
		}

		private async Task SendBufferAsync(byte[] bytes) {
			// An empty array skips the write entirely.
			if (bytes.Length > 0)
				await WriteAsync2(bytes).ConfigureAwait(false);
		}

		private async Task SendBufferRangeAsync(byte[] bytes, int offset, int count) {
			await WriteBufferAsync(bytes, offset, count).ConfigureAwait(false);
		}

		private async Task SetTransportAsync(StreamAdapter transport) {
			ClientConfig = transport;
		}

		private async Task DisableSecurityAsync() {
			await ChangeSecurityAsync(false).ConfigureAwait(false);
		}

		private async Task EnableSecurityAsync() {
			await ChangeSecurityAsync(true).ConfigureAwait(false);
		}

		private async Task CloseAsync() {
			// The interrupt runs before and after closing, and a MailException from the close is
			// swallowed so the second interrupt still runs.
			await InterruptInternalAsync().ConfigureAwait(false);
			try {
				await ConnectInternalAsync(false, false).ConfigureAwait(false);
			} catch (MailException) { }
			await InterruptInternalAsync().ConfigureAwait(false);
		}

		public virtual async Task ConnectAsync() {
			Reset5();
		}

		public async Task LoginAsync(StreamAdapter message) {
			hasCachedValue = false;
			await LoginWithOptionsAsync(message, useBlocking).ConfigureAwait(false);
		}
	}
}
