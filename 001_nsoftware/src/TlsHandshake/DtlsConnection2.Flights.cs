/*
 * Manages DTLS handshake flights and their retransmission. Each sent flight is copied into
 * pendingFragments along with a deadline. Incoming handshake records are compared by message
 * sequence against fragmentCount, which tells a repeated peer flight apart from the next one. A
 * repeated peer flight makes this side resend its stored flight with a doubled delay. The file
 * also builds single records for alerts, heartbeat requests and responses, and the ClientHello,
 * and all of them go out through SendRecordsAsync.
 */
using System;
using Common;

namespace TlsHandshake
{
	internal partial class DtlsConnection2 : ExpectSession, IAsyncSender
	{
		async System.Threading.Tasks.Task HandlePendingRecordAsync(TlsRecord record)
		{
			// The record is only inspected while a sent flight is still stored, and records of
			// content type 20 are ignored here.
			if (this.pendingFragments.Count != 0 && record.ContentType != 20)
			{
				ByteBuffer2 reader = new ByteBuffer2(record.Fragment);
				int messageType = reader.ReadByte();
				// Skips three bytes after the message type to reach the two-byte message sequence.
				reader.Skip(3);
				int messageSequence = reader.ReadShort();
				switch (messageType)
				{
				// Any other message type falls through with no effect.
				case 1:
				case 3:
				case 14:
				case 20:
					if (messageType == 20)
					{
						this.ClearPendingFragments();
					}
					else if (messageSequence < this.fragmentCount)
					{
						// A sequence below fragmentCount means the peer repeated an earlier
						// flight, so the stored flight is resent; for example, fragmentCount 3
						// with sequence 2.
						await this.LogAsync("Read a retransmitted flight from the peer", "Retransmission").ConfigureAwait(false);
						await this.ProcessHandshakeAsync().ConfigureAwait(false);
					}
					else if (messageSequence == this.fragmentCount)
					{
						await this.LogAsync("Receives the next flight of messages", "Retransmission").ConfigureAwait(false);
						// The peer has moved on, so the stored flight is dropped and both the
						// deadline and the delay go back to their starting values.
						this.pendingFragments.Clear();
						this.pendingBytes = 0L;
						this.retransmitDelayMs = 1000L;
					}
					else
					{
						await this.LogAsync(string.Concat("Expected next peer message sequence is: ", this.fragmentCount.ToString(), " but is: ", messageSequence.ToString()), "Retransmission").ConfigureAwait(false);
					}
					break;
				}
			}
		}

		private async System.Threading.Tasks.Task ProcessFlightAsync(ObjectList messages)
		{
			this.CopyMessages(messages, this.pendingFragments);
			// pendingBytes holds an absolute deadline in milliseconds, not a byte count; for
			// example, a clock of 5000 plus a delay of 1000 gives 6000.
			this.pendingBytes = Clock.CurrentTimeMillis() + this.retransmitDelayMs;
			await this.LogAsync("Messages are sent, transmission will expire at: " + this.pendingBytes.ToString() + ", timeout is: " + (this.retransmitDelayMs / 1000L).ToString() + "s", "Retransmission").ConfigureAwait(false);
		}

		async System.Threading.Tasks.Task ProcessHandshakeAsync()
		{
			// The delay doubles on each resend: 1000, 2000, 4000, then 8000 ms. With a 5-second
			// handshake timeout, the third resend (8000 > 5000) throws.
			this.retransmitDelayMs *= 2L;
			if (this.retransmitDelayMs > this.handshakeTimeoutSeconds * 1000)
			{
				throw new MailException(201, "Timeout");
			}
			// Each stored record gets a fresh sequence number and sequenceNumber advances, so
			// resent records do not reuse numbers already sent.
			for (int index = 0; index < this.pendingFragments.Count; index++)
			{
				TlsRecord pending = (TlsRecord)this.pendingFragments[index];
				pending.SequenceNumber = this.sequenceNumber++;
			}
			ObjectList messages = new ObjectList();
			this.CopyMessages(this.pendingFragments, messages);
			await this.SendRecordsAsync(messages, true).ConfigureAwait(false);
		}

		internal async System.Threading.Tasks.Task WaitForRetransmitAsync(int level, int description)
		{
			// The two-byte alert body is the level followed by the description; it is sent without
			// flushing and without advancing sequenceNumber.
			ByteBuffer2 buffer = new ByteBuffer2(2);
			buffer.WriteByte(level);
			buffer.WriteByte(description);
			TlsRecord record = new TlsRecord(ContentTypeAlert, this.epoch, this.sequenceNumber, buffer.ToArray());
			await this.SendRecordAsync(record, false).ConfigureAwait(false);
		}

		private async System.Threading.Tasks.Task SendHeartbeatRequestAsync()
		{
			SessionTicket heartbeat = new SessionTicket();
			// The request uses hint 1 with no ticket, while the response uses 2.
			heartbeat.LifetimeHint = 1;
			TlsRecord record = new TlsRecord(ContentTypeHeartbeat, this.epoch, this.sequenceNumber, heartbeat.Encode());
			await this.SendRecordAsync(record, false).ConfigureAwait(false);
		}

		private async System.Threading.Tasks.Task SendHeartbeatResponseAsync(byte[] payload)
		{
			SessionTicket heartbeat = new SessionTicket();
			heartbeat.LifetimeHint = 2;
			// The response returns the received payload unchanged.
			heartbeat.Ticket = payload;
			TlsRecord record = new TlsRecord(ContentTypeHeartbeat, this.epoch, this.sequenceNumber, heartbeat.Encode());
			await this.SendRecordAsync(record, false).ConfigureAwait(false);
		}

		internal async System.Threading.Tasks.Task SendRecordAsync(TlsRecord record, bool flush)
		{
			ObjectList records = new ObjectList();
			records.Add(record);
			await this.SendRecordsAsync(records, flush).ConfigureAwait(false);
		}

		private async System.Threading.Tasks.Task SendClientHelloAsync(byte[] cookie)
		{
			// A fresh handshake buffer is started for every ClientHello, including a resend that
			// carries a cookie.
			this.handshakeBuffer = new ByteBuffer2();
			this.pendingSecurityContext.RecordVersion = this.pendingSecurityContext.ProtocolVersion;
			this.supportedGroups = CipherSuite.SelectGroups(this.expectedHostName, 771, this.sessionResumed, 771, LicenseChecker.Settings);
			byte[] clientHello = this.BuildClientHello(cookie);
			if (this.readyToSend)
			{
				await this.LogHandshakeAsync("ClientHello", clientHello).ConfigureAwait(false);
			}
			ObjectList messages = new ObjectList();
			// Message type 1 is split into fragments that are appended to messages and then
			// flushed together.
			this.SendFragmentedMessage(1, clientHello, messages);
			await this.SendRecordsAsync(messages, true).ConfigureAwait(false);
			// With a non-empty cookie the method returns early and skips the group and heartbeat
			// logging.
			if (cookie != null && cookie.Length != 0)
			{
				await this.LogStatusAsync("ClientHello message sent (with cookie)", "SSL").ConfigureAwait(false);
				return;
			}
			await this.LogAsync(ClientHandshake.DescribeGroups(this.supportedGroups), "SSL").ConfigureAwait(false);
			if (this.heartbeatEnabled)
			{
				await this.LogAsync("ClientHello, KeepAliveMode:" + this.heartbeatMode.ToString(), "Heartbeat").ConfigureAwait(false);
			}
			await this.LogStatusAsync("ClientHello message sent", "SSL").ConfigureAwait(false);
		}

		async System.Threading.Tasks.Task TrySendCloseNotifyAsync()
		{
			// Any exception from sending the alert is swallowed, so this method does not throw.
			try
			{
				await this.WaitForRetransmitAsync(1, 0).ConfigureAwait(false);
			}
			catch (Exception)
			{
			}
		}
	}
}
