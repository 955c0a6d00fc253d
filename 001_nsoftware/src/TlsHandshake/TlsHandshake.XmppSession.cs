/*
 * Async helpers for a session that sends bytes, writes markup and forwards incoming events.
 * Outgoing bytes pass through a write lock, are encrypted when a TLS state is present, then
 * encoded and written to the plain output stream. Each event method forwards to errorSink when it
 * is set, and message and presence senders are first split into node, domain and resource. Markup
 * writers pass closing tags, declarations, processing instructions and elements to digestOut.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Annotations;

namespace TlsHandshake {
internal partial class XmppSession : TransferSession, IRemoteCommands {
private async Task SendBytesAsync(byte[] buffer) {
		// The semaphore keeps concurrent senders from interleaving their writes, and the finally
		// block releases it on every exit path.
		await this.writeLock.WaitAsync().ConfigureAwait(false);
		try {
		// A disconnected session reports an error with a null exception and writes nothing.
		if (!this.IsConnected()) { this.OnError(null); return; }
		// Encryption runs before encoding, so when TLS is active the encoder receives ciphertext.
		if (this.tlsState != null) buffer = this.tlsState.Encrypt(buffer, 0, buffer.Length);
		await this.plainStreamOut.WriteAsync(this.encoder.Encode(buffer)).ConfigureAwait(false);
		}
		catch (MailException ex) {
			// Only MailException is reported here; any other exception propagates once the lock is
			// released.
			this.OnError(ex);
		}
		finally {
			this.writeLock.Release();
		}
	}

private async Task OnDisconnectedAsync(int code, string reason) {
		if (this.tlsState != null) {
			// Clearing tlsState after closing it means a later disconnect skips the close, and
			// SendBytesAsync stops encrypting.
			await this.tlsState.CloseAsync().ConfigureAwait(false);
			this.tlsState = null;
		}
		if (this.errorSink != null)
			await this.errorSink.FireDisconnected(code, reason, this.GetCancelToken()).ConfigureAwait(false);
	}

private async Task WriteEndTagAsync(string elementName) {
		// Closing a PRE element, in any letter case, turns whitespace preservation off.
		if (StringUtil.EqualsIgnoreCase(elementName, "PRE")) this.preserveWhitespace = false;
		AppendIfNotNull(this.digestOut, "</" + elementName + ">");
	}

private async Task NoOpAsync() {
		
	}

private async Task FireEndTransferAsync(int transferId, string from, string to, bool success) {
		if (this.errorSink != null)
			await this.errorSink.FireEndTransfer(transferId, from, to, success, this.GetCancelToken()).ConfigureAwait(false);
	}

private async Task FireErrorAsync(int errorCode, string errorText, CancellationToken token) {
		if (this.errorSink != null)
			await this.errorSink.FireError(errorCode, errorText, token).ConfigureAwait(false);
	}

private async Task MapEntityAsync(string name, string[] result) {
		// The name is compared case-insensitively and the mapped character goes into result[0];
		// for any other name, result[0] keeps its previous value.
		if (StringUtil.EqualsIgnoreCase(name, "lt")) result[0] = "\x01";
		else if (StringUtil.EqualsIgnoreCase(name, "gt")) result[0] = "\x02";
		else if (StringUtil.EqualsIgnoreCase(name, "amp")) result[0] = "\x03";
		else if (StringUtil.EqualsIgnoreCase(name, "nbsp")) result[0] = "\x04";
		else if (StringUtil.EqualsIgnoreCase(name, "quot")) result[0] = "\x05";
	}

private async Task FireIqAsync(string type, string id, string to, string from, bool[] flags) {
		if (this.errorSink != null)
			await this.errorSink.FireIQ(type, id, to, from, flags, this.GetCancelToken()).ConfigureAwait(false);
	}

private async Task WriteElementAsync(string markup) {
		// If proxyDigest is non-empty and its last character is neither a space nor a newline, a
		// space goes to digestIn before the markup goes to digestOut.
		if (this.proxyDigest.Length > 0) {
			char last = this.proxyDigest[this.proxyDigest.Length - 1];
			if (last != ' ' && last != '\n')
				AppendCharIfNotNull(this.digestIn, ' ');
		}
		AppendIfNotNull(this.digestOut, markup);
	}

private async Task FireMessageInAsync(string jidText, string messageType, int flags, string subject, string body, string thread, string language, string id) {
		if (this.errorSink != null) {
			Jid jid = new Jid(jidText);
			await this.errorSink.FireMessageIn(messageType, jid.Node, jid.Domain, jid.Resource, flags, subject, body, thread, language, id, this.GetCancelToken()).ConfigureAwait(false);
		}
	}

private async Task WriteDeclarationAsync(string declarationText) {
		AppendIfNotNull(this.digestOut, "<!" + declarationText + ">");
	}

private async Task WriteInstructionAsync(string instructionText) {
		AppendIfNotNull(this.digestOut, "<?" + instructionText + ">");
	}

private async Task FirePITrailAsync(int trailId, string target, CancellationToken token) {
		if (this.errorSink != null)
			await this.errorSink.FirePITrail(trailId, target, token).ConfigureAwait(false);
	}

private async Task FirePresenceAsync(string from, int show, string status) {
		if (this.errorSink != null) {
			Jid jid = new Jid(from);
			await this.errorSink.FirePresence(jid.Node, jid.Domain, jid.Resource, show, status, this.GetCancelToken()).ConfigureAwait(false);
		}
	}

private async Task FireReadyToSendAsync() {
		if (this.errorSink != null)
			await this.errorSink.FireReadyToSend(this.GetCancelToken()).ConfigureAwait(false);
	}
}
}
