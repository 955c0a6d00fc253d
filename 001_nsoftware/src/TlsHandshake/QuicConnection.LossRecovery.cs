/*
 * Runs the connection's loss recovery for queued, sent, acknowledged and lost packets. For sent,
 * acknowledged and lost packets, rateLimiter is told first, before any frame is handled.
 * Acknowledged stream frames go back to their QuicStream, and acknowledged ack frames go to
 * connectionGate. Lost Initial and Handshake packets are renumbered and re-added whole to
 * completedPackets, while lost application data is split into requeued stream frames and other
 * frames. Ack frames taken from connectionGate are wrapped in packets or enqueued, and
 * CheckLossTimerAsync triggers packetNumbers' timeout once its deadline has passed.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Common;
using Annotations;
using TlsHandshake;

namespace TlsHandshake
{
	internal partial class QuicConnection : AsyncDataChannel
	{
		/// <summary>
		/// Flag 1 selects sendQueue2 and flag 2 selects receiveQueue2; any other value does
		/// nothing. Each queued byte array is sent, in order, to the remote host and port.
		/// </summary>
		private async System.Threading.Tasks.Task ProcessPendingPacketsAsync(int flags)
		{
			if (flags == 1)
			{
				await SendPingAsync("Handshake key is available").ConfigureAwait(continueOnCapturedContext: false);
				if (sendQueue2.Count > 0)
				{
					await SendPingAsync("Pending Handshake packets count: " + sendQueue2.Count + ", try to decrypt them").ConfigureAwait(continueOnCapturedContext: false);
					for (int i = 0; i < sendQueue2.Count; i++)
					{
						// A failure closes the connection with the exception's error code but does
						// not stop the loop, so later entries are still attempted.
						try
						{
							await SendDatagramAsync((byte[])sendQueue2[i], GetRemoteHostAddress(), GetRemotePort(), GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
							OnPacketProcessed();
						}
						catch (Exception ex)
						{
							await CloseWithErrorAsync(MailException.ErrorCodeOf(ex), "Failed to parse the queued handshake packet: " + MailException.GetMessage(ex)).ConfigureAwait(continueOnCapturedContext: false);
						}
					}
					// The queue is cleared only after every entry has been tried once, so failed
					// entries are not retried here.
					sendQueue2.Clear();
				}
			}
			else if (flags == 2)
			{
				await SendPingAsync("App key is available").ConfigureAwait(continueOnCapturedContext: false);
				if (receiveQueue2.Count <= 0)
				{
					// An empty queue returns before the count message is sent.
					return;
				}
				await SendPingAsync("Pending App packets count: " + receiveQueue2.Count + ", try to decrypt them").ConfigureAwait(continueOnCapturedContext: false);
				for (int j = 0; j < receiveQueue2.Count; j++)
				{
					try
					{
						await SendDatagramAsync((byte[])receiveQueue2[j], GetRemoteHostAddress(), GetRemotePort(), GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
						OnPacketProcessed();
					}
					catch (Exception ex)
					{
						await CloseWithErrorAsync(MailException.ErrorCodeOf(ex), "Failed to parse the queued App packet: " + MailException.GetMessage(ex)).ConfigureAwait(continueOnCapturedContext: false);
					}
				}
				receiveQueue2.Clear();
			}
		}

		private async System.Threading.Tasks.Task RegisterSentPacketAsync(SentPacket packet)
		{
			// Only the packet's size reaches the rate limiter.
			await rateLimiter.OnPacketSentAsync(packet.Size).ConfigureAwait(continueOnCapturedContext: false);
		}

		private async System.Threading.Tasks.Task ProcessAckedPacketsAsync(Common.ObjectList ackedPackets)
		{
			// The rate limiter sees the whole acknowledged batch before any frame is handled.
			await rateLimiter.OnPacketsAckedAsync(ackedPackets).ConfigureAwait(continueOnCapturedContext: false);
			for (int i = 0; i < ackedPackets.Count; i++)
			{
				SentPacket sentPacket = (SentPacket)ackedPackets[i];
				QuicPacket packet = sentPacket.GetPacket();
				// Only application data packets have their frames examined; acknowledged Initial
				// and Handshake packets end here after the rate limiter update.
				if (!(packet is AppDataPacket))
				{
					continue;
				}
				Common.ObjectList frames = packet.GetFrames();
				for (int j = 0; j < frames.Count; j++)
				{
					Frame frame = (Frame)frames[j];
					if (frame is StreamFrame streamFrame)
					{
						QuicStream stream = requestTracker.GetStream(streamFrame.StreamId);
						if (stream != null)
						{
							await stream.AcknowledgeFrameAsync(streamFrame).ConfigureAwait(continueOnCapturedContext: false);
							continue;
						}
						// A stream frame whose stream is no longer tracked is only reported
						// through SendHandshakeDoneAsync.
						await SendHandshakeDoneAsync("Discard Ack Frames: " + streamFrame.ToString()).ConfigureAwait(continueOnCapturedContext: false);
					}
					else if (frame is AckFrame ackFrame)
					{
						// The ack frame is passed along with the packet's GetTokenLength value;
						// frame types other than stream and ack frames are ignored.
						await connectionGate.OnAckFrameAckedAsync(packet.GetTokenLength(), ackFrame).ConfigureAwait(continueOnCapturedContext: false);
					}
				}
			}
		}

		private async System.Threading.Tasks.Task RetransmitLostPacketsAsync(Common.ObjectList lostPackets)
		{
			await rateLimiter.OnPacketsLostAsync(lostPackets).ConfigureAwait(continueOnCapturedContext: false);
			for (int i = 0; i < lostPackets.Count; i++)
			{
				QuicPacket packet = ((SentPacket)lostPackets[i]).GetPacket();
				long num = packet.GetPacketNumber();
				if (packet is InitialPacket)
				{
					// The post-increment takes the counter's current value and then advances it: a
					// counter at 7 gives the packet number 7 and leaves 8. The same packet object
					// is re-added rather than a copy being built.
					packet.SetPacketNumber(packetNumbers.SmoothedRttTicks++);
					completedPackets.Add(packet);
					await SendHandshakeDoneAsync("Retransmit packet: OldPkNum(" + num + "), NewPkNum(" + packet.GetPacketNumber() + ")").ConfigureAwait(continueOnCapturedContext: false);
					continue;
				}
				if (packet is HandshakePacket)
				{
					packet.SetPacketNumber(packetNumbers.MinRttTicks++);
					completedPackets.Add(packet);
					await SendHandshakeDoneAsync("Retransmit packet: OldPkNum(" + num + "), NewPkNum(" + packet.GetPacketNumber() + ")").ConfigureAwait(continueOnCapturedContext: false);
					continue;
				}
				if (!(packet is AppDataPacket))
				{
					// Any other packet type closes the connection with code -1, and the loop
					// continues with the remaining packets.
					await CloseWithErrorAsync(-1, "Unhandled loss packet for: " + packet.GetHeaderFlags()).ConfigureAwait(continueOnCapturedContext: false);
					continue;
				}
				Common.ObjectList frames = packet.GetFrames();
				for (int j = 0; j < frames.Count; j++)
				{
					Frame frame = (Frame)frames[j];
					if (frame is StreamFrame streamFrame)
					{
						QuicStream stream = requestTracker.GetStream(streamFrame.StreamId);
						if (stream != null)
						{
							// The frame goes back to its stream and the stream is registered again
							// through TrackRequest; frames for an unknown stream are dropped.
							stream.RequeueFrame(streamFrame);
							TrackRequest(stream);
						}
					}
					else
					{
						// All other frames are queued one by one in outboundPackets rather than as
						// a packet.
						outboundPackets.Add(frame);
					}
				}
			}
		}

		private async System.Threading.Tasks.Task SendPendingAcksAsync()
		{
			// Values 0 and 1 are taken only before handshakeComplete is set, while value 2 is
			// taken on every call.
			if (!handshakeComplete)
			{
				AckFrame ackFrame = await connectionGate.TakeAckFrameAsync(0, applyDelay: true).ConfigureAwait(continueOnCapturedContext: false);
				if (ackFrame != null)
				{
					// The value 0 frame is wrapped in an Initial packet and the value 1 frame in a
					// Handshake packet, both placed directly in completedPackets; the value 2
					// frame goes through Enqueue instead.
					completedPackets.Add(CreateInitialPacket(ackFrame));
				}
				ackFrame = await connectionGate.TakeAckFrameAsync(1, applyDelay: true).ConfigureAwait(continueOnCapturedContext: false);
				if (ackFrame != null)
				{
					completedPackets.Add(CreateHandshakePacket(ackFrame));
				}
			}
			AckFrame appAckFrame = await connectionGate.TakeAckFrameAsync(2, applyDelay: true).ConfigureAwait(continueOnCapturedContext: false);
			if (appAckFrame != null)
			{
				Enqueue(appAckFrame);
			}
		}

		private async System.Threading.Tasks.Task CheckLossTimerAsync()
		{
			long num = packetNumbers.LossTimerDeadline;
			// A deadline of zero or less means no timer is armed, and the timeout runs only once
			// the clock strictly exceeds the deadline.
			if (num > 0 && Clock.GetTicks() > num)
			{
				await packetNumbers.OnLossDetectionTimeoutAsync().ConfigureAwait(continueOnCapturedContext: false);
			}
		}
	}
}
