/*
 * Async wrappers that forward line, byte, file and stream sends, flushes and shutdowns to
 * inherited helpers; only receiving checks connection state, and only opening a file turns IO
 * errors into handshake errors.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Buffers;

namespace TlsHandshake {
	internal partial class LineClient : DialerBase, ISslEvents {
		async Task RunSessionAsync() {
			await _o4h(_oND(), _3db());
		}

		async Task SendLineAsync(string text, int sequence) {
			_C4b(text);
			_PKe(sequence);
			await _dEA(true);
		}

		async Task CloseAsync() {
			await _dEA(false);
		}

		async Task<string> ReceiveAsync() {
			string line;
			// Only state value 2 allows a receive; any other value throws before the read starts.
			if (_zIA != 2) {
				throw new HandshakeException(_S0C, "Action impossible while not connected.");
			}

			_Ohg();

			try {
				line = await _xTb();
			} finally {
				// Sits in finally, so this check runs whether the read returned or threw.
				if (_qi) {
					_I3D();
				}
			}

			return line;
		}

		async Task DisconnectAsync() {
			try {
				// Handshake errors from this first step are swallowed so the second call always
				// runs.
				await _nye(false, false);
			} catch (HandshakeException) {}

			await _LwB();
		}

		async Task FlushAsync() {
			await _y4c(false);
		}

		async Task FlushAndWaitAsync() {
			await _y4c(true);
		}

		async Task StopAsync() {
			_3og();
		}

		async Task WriteBytesAsync(byte[] data) {
			await _n9D(data);
		}

		async Task WriteBytesRawAsync(byte[] data) {
			await _n9D(data);
		}

		async Task WriteRangeAsync(byte[] data, int offset, int count) {
			await _uWd(data, offset, count);
		}

		async Task OpenFileAsync(string filePath) {
			try {
				// Set true here but false in SetConnectionAsync, so later code can tell a file
				// source from a supplied stream.
				_5cb = true;

				_FmE = 0;
				await _VZB(ContentStream._Gqc(new MessageEnvelope(ContentStream._q3B(new FileChunkReader(filePath)))), true);
			} catch(IOException ex) {
				// IO failures become code 303 with the exception's text appended.
				string message = ("Could not open file: " + HandshakeException._pTg(ex)); throw new HandshakeException(303, message);
			}
		}

		async Task WriteLineAsync(string text) {
			// CRLF is appended before encoding, so each call sends one terminated line.
			await _n9D(_Vee._U8e(text + "\r\n"));
		}

		async Task SendFormattedAsync(string format) {
			await _n9D(ByteArrayUtil._Vff(format, _ej()));
		}

		async Task AssignStateAsync(ContentStream value) {
			_n2A = value;
		}

		async Task SetConnectionAsync(ContentStream message) {
			_5cb = false;
			await _VZB(message, _wag);
		}

		async Task ShutdownAsync() {
			await _2LE();
		}

	}
}
