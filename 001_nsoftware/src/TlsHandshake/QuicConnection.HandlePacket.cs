/*
 * Handles one received QUIC packet in two stages. First it checks the packet kind. Initial,
 * Handshake, Retry and version-negotiation packets can update connectionState, the peer connection
 * id or the chosen version, or be dropped by an early return. Packets that get past this stage
 * have their frames walked in order, with a switch on the numeric frame type. Each frame is routed
 * to the matching part of the connection: stream lookup and creation in requestTracker,
 * acknowledgement handling in packetNumbers, crypto reassembly, or the connection and stream flow
 * controllers. At the end, connectionGate is notified and the receive timestamps are refreshed.
 */
using System;
using System.Threading.Tasks;
using Common;

#pragma warning disable CS1591, CS8597, CS0168
namespace TlsHandshake {
internal partial class QuicConnection : AsyncDataChannel {
	internal async Task HandlePacketAsync(QuicPacket packet)
	{
		// The packet text is passed to SendHandshakeDoneAsync only when GetLogLevel() is 2 or
		// higher.
		if (GetLogLevel() >= 2) {
			await SendHandshakeDoneAsync("<==" + packet.ToString()).ConfigureAwait(false);
		}
		if (packet is InitialPacket) {
			if (packet.GetFrameCount() == 0) {
				await SendHandshakeDoneAsync("Receive Initial packet without any frames, drop it").ConfigureAwait(false);
				return;
			}
			// Once isReading is set, Initial packets are dropped before their source connection id
			// can replace the peer id.
			if (isReading) {
				await SendHandshakeDoneAsync("Receive Initial packet after the InitialKey has been discarded, drop it").ConfigureAwait(false);
				return;
			}
			InitialPacket initial = (InitialPacket)packet;
			bufferPool.SetPeerConnectionId(initial.GetSourceConnectionId());
		} else if (packet is RetryPacket) {
			RetryPacket retry = (RetryPacket)packet;
			// A Retry is accepted only in state 1. Any later Retry closes the connection through
			// CloseWithErrorAsync instead of being processed again.
			if (connectionState != 1) {
				await CloseWithErrorAsync(ErrorStreamLimit, "Ignore duplicated RETRY packet.").ConfigureAwait(false);
				return;
			}
			bufferPool.SetPeerConnectionId(retry.GetSourceConnectionId());
			byte[] originalId = retry.GetOriginalDestinationId();
			byte[] integrityTag = retry.GetIntegrityTag();
			byte[] initialId = bufferPool.GetInitialConnectionId();
			// The expected tag is computed from the initial connection id and the original
			// destination id carried in the Retry. A mismatch returns without changing any state.
			byte[] expectedTag = connectionIds.ComputeRetryIntegrityTag(initialId, originalId);
			if (!ByteBuffer.ArrayEquals(integrityTag, expectedTag)) {
				LogMessage("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
				return;
			}
			// After a valid Retry, loss detection restarts with a fresh LossDetector2. The Retry
			// token is kept in emptyBuffer, and ProcessDatagramAsync(null) runs with
			// connectionState set to 2.
			packetNumbers = new LossDetector2(this);
			emptyBuffer = retry.GetToken();
			connectionState = 2;
			await ProcessDatagramAsync(null).ConfigureAwait(false);
			return;
		} else if (packet is HandshakePacket) {
			// Once isWriting is set, Handshake packets are dropped. Otherwise state moves to 3 and
			// the packet's frames are processed.
			if (isWriting) {
				await SendHandshakeDoneAsync("Receive Handshake packet after the HandshakeKey has been discarded, drop it").ConfigureAwait(false);
				return;
			}
			connectionState = 3;
		} else if (!(packet is AppDataPacket) && packet is VersionNegotiationPacket) {
			long[] versions = ((VersionNegotiationPacket)packet).GetSupportedVersions();
			long version = SelectCommonVersion(versions);
			// A negative result from SelectCommonVersion means no shared version. A result equal
			// to the version already in maxStreamsBidi is also rejected, because reconnecting with
			// it would change nothing.
			if (version < 0) {
				throw new MailException(ErrorUnknown, "Unsupported QUIC version");
			}
			if (version == maxStreamsBidi) {
				throw new MailException(ErrorUnknown, "Invalid supported versions in VersionNegotiation packet");
			}
			await SendHandshakeDoneAsync("Current QUIC version is not supported by the server: " + maxStreamsBidi.ToString()).ConfigureAwait(false);
			await SendHandshakeDoneAsync("Reconnect to the server with a different version: " + version.ToString()).ConfigureAwait(false);
			// The new version is stored and state becomes 8. The return skips frame processing and
			// the connectionGate notification at the end.
			SetMaxStreamsBidi((int)version);
			connectionState = 8;
			return;
		}

		ObjectList frames = packet.GetFrames();
		// A break inside the switch leaves only the switch. Frames after one that triggered
		// CloseWithErrorAsync are still processed.
		for (int i = 0; i < frames.Count; i++) {
			Frame frame = (Frame)frames[i];
			switch (frame.GetFrameType()) {
			case 2:
				// GetTokenLength() is passed as the first argument to SendOnSpaceAsync together
				// with the ACK frame and the current timestamp. When it equals 1,
				// handshakeConfirmed is set first.
				if (packet.GetTokenLength() == 1) {
					handshakeConfirmed = true;
				}
				await packetNumbers.SendOnSpaceAsync(packet.GetTokenLength(), (TlsHandshake.AckFrame)frame, Clock.GetTimestamp()).ConfigureAwait(false);
				break;
			case 3:
				await CloseWithErrorAsync(ErrorUnknown, "Receive unsupported frame: ACK_ECN").ConfigureAwait(false);
				break;
			case 4:
				ResetStreamFrame resetFrame = (ResetStreamFrame)frame;
				QuicStream resetStream = requestTracker.GetStream(resetFrame.StreamId);
				if (resetStream == null) {
					await CloseWithErrorAsync(ErrorFlowControl, "Received a RESET_STREAM for an unknown stream: " + resetFrame.StreamId.ToString()).ConfigureAwait(false);
					break;
				}
				resetStream.OnResetStream(resetFrame);
				break;
			case 5:
				StopSendingFrame stopFrame = (StopSendingFrame)frame;
				// Lost packets are fetched before the stream lookup, so the fetch happens even for
				// an unknown stream. They are processed only when the stream exists.
				ObjectList lostPackets = packetNumbers.GetLostPacketsBefore(stopFrame.StreamId);
				QuicStream stopStream = requestTracker.GetStream(stopFrame.StreamId);
				if (stopStream == null) {
					await CloseWithErrorAsync(ErrorFlowControl, "Received a STOP_SENDING for an unknown stream: " + stopFrame.StreamId.ToString()).ConfigureAwait(false);
					break;
				}
				await ProcessFramesAsync(lostPackets).ConfigureAwait(false);
				stopStream.OnStopSending(stopFrame);
				// The stream is removed from pendingFrames and from the first matching entry in
				// bidiStreams.
				pendingFrames.Remove(stopStream.GetStreamId());
				for (int j = 0; j < bidiStreams.Count; j++) {
					if (((QuicStream)bidiStreams[j]).GetStreamId() == stopStream.GetStreamId()) {
						bidiStreams.RemoveAt(j);
						break;
					}
				}
				break;
			case 6:
				CryptoFrame cryptoFrame = (CryptoFrame)frame;
				if (packet is InitialPacket || packet is HandshakePacket) {
					// Initial-packet crypto data goes to sendQueue and Handshake-packet crypto
					// data goes to receiveQueue. Receive returns -1 for a duplicate, 1 for
					// out-of-order data, and any other value when data is ready.
					StreamReassembler reassembler = packet is InitialPacket ? sendQueue : receiveQueue;
					int received = reassembler.Receive(cryptoFrame.Offset, cryptoFrame.Data);
					if (received == -1) {
						await SendHandshakeDoneAsync("Duplicated Crypto frame: " + cryptoFrame.ToString()).ConfigureAwait(false);
					} else if (received == 1) {
						await SendHandshakeDoneAsync("Out of order Crypto frame: " + cryptoFrame.ToString()).ConfigureAwait(false);
					} else {
						byte[] payload = reassembler.GetReadyData();
						await connectionIds.ProcessCryptoDataAsync(payload).ConfigureAwait(false);
						// SendAsync(1) runs only when the next offset of sendQueue equals the
						// length of the data just returned. For example, a first frame at offset 0
						// holding 300 bytes gives 300 == 300.
						if (packet is InitialPacket && sendQueue.GetNextOffset() == payload.Length) {
							await SendAsync(1).ConfigureAwait(false);
						}
						if (packet is HandshakePacket) {
							await DisposeAsync().ConfigureAwait(false);
						}
					}
				}
				// This check is separate from the Initial/Handshake branch above and applies only
				// to 0-RTT packets.
				if (packet is ZeroRttPacket) {
					await SendPageAsync(ErrorFlowControl, "Ignore CRYPTO frame in the 0RTT packet.", GetCancellationToken()).ConfigureAwait(false);
				}
				break;
			case 7:
				if (IsBidiStreamAllowed()) {
					await SendHandshakeDoneAsync("Receive NEW_TOKEN frame, ignore it").ConfigureAwait(false);
				} else {
					await SendPageAsync(ErrorFlowControl, "Ignore NEW_TOKEN frame sent by the client.", GetCancellationToken()).ConfigureAwait(false);
				}
				break;
			// Frame types 8 through 15 are all handled as STREAM frames.
			case 8:
			case 9:
			case 10:
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				TlsHandshake.StreamFrame streamFrame = (TlsHandshake.StreamFrame)frame;
				QuicStream stream = requestTracker.GetStream(streamFrame.StreamId);
				if (stream == null) {
					// STREAM frames for an unknown stream either are ignored, when the id belongs
					// to a closed stream, or open a new stream. A failed creation skips the frame.
					if (requestTracker.IsClosedStream(streamFrame.StreamId)) {
						await SendHandshakeDoneAsync("Recv STREAM frame for an old stream: " + streamFrame.StreamId.ToString() + ", ignore it").ConfigureAwait(false);
						break;
					}
					await SendHandshakeDoneAsync("Open stream: " + streamFrame.StreamId.ToString()).ConfigureAwait(false);
					stream = requestTracker.CreateStream(streamFrame.StreamId);
					if (stream == null) {
						await SendHandshakeDoneAsync("Cannot create the stream for '" + streamFrame.StreamId.ToString() + "'").ConfigureAwait(false);
						break;
					}
				}
				// A frame with no offset, or with offset 0, triggers SetPositionAsync before any
				// data is read.
				if (!streamFrame.HasOffset() || streamFrame.Offset == 0) {
					await SetPositionAsync(streamFrame.StreamId).ConfigureAwait(false);
				}
				if (streamFrame.Data.Length != 0) {
					byte[] data = await stream.ReadFrameAsync(streamFrame).ConfigureAwait(false);
					if (data != null) {
						await WriteBlockAsync(streamFrame.StreamId, data, 0, data.Length).ConfigureAwait(false);
					}
					// Flow-control credit is consumed by the frame's data length, even when
					// ReadFrameAsync returned null.
					await stream.GetFlowController().ConsumeAsync(streamFrame.Data.Length).ConfigureAwait(false);
				}
				// On FIN, only streams of type 3 are flushed and removed from requestTracker.
				if (streamFrame.IsFinished() && stream.GetStreamType() == 3) {
					await FlushRequestAsync(streamFrame.StreamId).ConfigureAwait(false);
					requestTracker.RemoveStream(streamFrame.StreamId);
				}
				break;
			case 16:
				MaxDataFrame maxDataFrame = (MaxDataFrame)frame;
				await flowController.UpdateMaxDataAsync(maxDataFrame.MaximumData).ConfigureAwait(false);
				break;
			case 17:
				MaxStreamDataFrame maxStreamDataFrame = (MaxStreamDataFrame)frame;
				QuicStream maxDataStream = requestTracker.GetStream(maxStreamDataFrame.StreamId);
				if (maxDataStream == null) {
					await CloseWithErrorAsync(ErrorFlowControl, "Received a MAX_STREAM_DATA for an unknown stream: " + maxStreamDataFrame.StreamId.ToString()).ConfigureAwait(false);
					break;
				}
				await maxDataStream.GetFlowController().UpdateMaxDataAsync(maxStreamDataFrame.MaximumStreamData).ConfigureAwait(false);
				break;
			case 18:
				MaxStreamsFrame maxBidiFrame = (MaxStreamsFrame)frame;
				// The limit only ever increases. With a current limit of 100, a frame carrying 100
				// or less is ignored.
				if (maxBidiFrame.MaximumStreams > requestTracker.GetMaxBidiStreams()) {
					requestTracker.SetMaxBidiStreams(maxBidiFrame.MaximumStreams);
					break;
				}
				await SendHandshakeDoneAsync("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it").ConfigureAwait(false);
				break;
			case 19:
				MaxStreamsFrame maxUniFrame = (MaxStreamsFrame)frame;
				if (maxUniFrame.MaximumStreams > requestTracker.GetMaxUniStreams()) {
					requestTracker.SetMaxUniStreams(maxUniFrame.MaximumStreams);
					break;
				}
				await SendHandshakeDoneAsync("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it").ConfigureAwait(false);
				break;
			case 20:
				// ResetStream(false, -1) runs for the connection-level window, and
				// ResetStream(true, id) runs for a single stream. Both happen only when the
				// controller reports that it needs a window update.
				if (flowController.NeedsWindowUpdate()) {
					ResetStream(false, -1);
					break;
				}
				await SendHandshakeDoneAsync("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it").ConfigureAwait(false);
				break;
			case 21:
				StreamDataBlockedFrame blockedFrame = (StreamDataBlockedFrame)frame;
				QuicStream blockedStream = requestTracker.GetStream(blockedFrame.StreamId);
				if (blockedStream == null) {
					await CloseWithErrorAsync(ErrorFlowControl, "Received a STREAM_DATA_BLOCKED for an unknown stream: " + blockedFrame.StreamId.ToString()).ConfigureAwait(false);
					break;
				}
				if (blockedStream.GetFlowController().NeedsWindowUpdate()) {
					ResetStream(true, blockedFrame.StreamId);
					break;
				}
				await SendHandshakeDoneAsync("Received a STREAM_DATA_BLOCKED frame for stream: " + blockedFrame.StreamId.ToString() + ", but the receive window is large enough, ignore it").ConfigureAwait(false);
				break;
			case 22:
			case 23:
				// Frame types 22 and 23 are both answered with the same SendPageAsync call.
				await SendPageAsync(ErrorUnknown, "Received STREAMS_BLOCKED frame", GetCancellationToken()).ConfigureAwait(false);
				break;
			case 24:
				NewConnectionIdFrame newIdFrame = (NewConnectionIdFrame)frame;
				bufferPool.AddConnectionId(newIdFrame.ConnectionId, newIdFrame.SequenceNumber);
				break;
			case 25:
				await CloseWithErrorAsync(ErrorUnknown, "Receive unsupported frame: RETIRE_CONN_ID").ConfigureAwait(false);
				break;
			case 26:
				await CloseWithErrorAsync(ErrorUnknown, "Receive unsupported frame: PATH_CHALLENGE").ConfigureAwait(false);
				break;
			case 27:
				await CloseWithErrorAsync(ErrorUnknown, "Receive unsupported frame: PATH_RESPONSE").ConfigureAwait(false);
				break;
			case 28:
			case 29:
				ConnectionCloseFrame closeFrame = (ConnectionCloseFrame)frame;
				// Frame types 28 and 29 both go to ProcessHandshakeAsync with false as the first
				// argument.
				await ProcessHandshakeAsync(false, closeFrame).ConfigureAwait(false);
				break;
			case 30:
				// HANDSHAKE_DONE is acted on only when IsBidiStreamAllowed() is true. In that case
				// the connection is drained, state moves to 4, and OpenAsync(0, "OK") follows.
				if (IsBidiStreamAllowed()) {
					await DrainAsync().ConfigureAwait(false);
					connectionState = 4;
					await OpenAsync(0, "OK").ConfigureAwait(false);
				} else {
					await SendPageAsync(ErrorFlowControl, "Ignore HANDSHAKE_DONE frame sent by the client.", GetCancellationToken()).ConfigureAwait(false);
				}
				break;
			// Frame type numbers not listed above are skipped without any action.
			default:
				break;
			}
		}
		// Every packet that reaches this point is passed to connectionGate, including packets
		// whose frames caused a close.
		await connectionGate.OnPacketProcessedAsync(packet).ConfigureAwait(false);
		// lastReceivedPacket and lastAckSequence are set to the same timestamp, and only when
		// lastAckedPacket is positive.
		if (lastAckedPacket > 0) {
			lastReceivedPacket = Clock.GetTimestamp();
			lastAckSequence = lastReceivedPacket;
		}
	}
}
}
