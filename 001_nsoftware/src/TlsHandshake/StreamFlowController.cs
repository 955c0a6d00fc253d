/*
 * Enforces flow control for one stream on top of the base FlowController while charging every byte
 * to the connection's ConnectionFlowController. Received offsets are checked for consistency once
 * a final offset arrives, and only growth past the highest received offset counts against the
 * windows. Reads and sends are passed on to the connection controller as well. The usable send
 * window is the smaller of the two. After a final offset, receive window updates stop.
 */
using Common;
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal class StreamFlowController : FlowController {
		private ConnectionFlowController _connectionFlowController;
		private long _streamId;
		private bool _finalOffsetReceived;
		public StreamFlowController(QuicConnection connection, long streamId, long receiveWindow, long maxReceiveWindowSize, long sendWindow) : base(connection) {
			_connectionFlowController = connection.GetFlowController();
			_streamId = streamId;
			_finalOffsetReceived = false;
			ReceiveWindow3 = receiveWindow;
			ReceiveWindowSize3 = receiveWindow;
			MaxReceiveWindowSize = maxReceiveWindowSize;
			SendWindow3 = sendWindow;
		}
		public void UpdateReceivedOffset(long offset, bool isFinal) {
			long increment;
			// Once a final offset is known, a different final offset or any offset past it is a
			// protocol error with code 1003.
			if (_finalOffsetReceived) {
				if (isFinal && offset != HighestReceived) {
					string inconsistentMessage = "Received inconsistent final offset for stream " + _streamId.ToString() + ", old: " + HighestReceived.ToString() + ", new: " + offset.ToString() + " bytes";
					throw new MailException(1003, inconsistentMessage);
				}
				if (offset > HighestReceived) {
					string beyondFinalMessage = "received offset " + offset.ToString() + " for stream " + _streamId.ToString() + ", but final offset was already received at " + HighestReceived.ToString();
					throw new MailException(1003, beyondFinalMessage);
				}
			}
			if (isFinal) {
				_finalOffsetReceived = true;
			}
			if (offset == HighestReceived) {
				return;
			}
			// Lower offsets are retransmitted or reordered data and change nothing, but a final
			// offset below data already received is an error.
			if (offset <= HighestReceived) {
				if (isFinal) {
					string belowReceivedMessage = "received final offset " + offset.ToString() + " for stream " + _streamId.ToString() + ", but already received offset " + HighestReceived.ToString() + " before";
					throw new MailException(1003, belowReceivedMessage);
				}
				return;
			}
			// Example: with 1000 bytes received, offset 1500 adds 500 to the stream and then to
			// the connection, unless the stream window is exceeded (error 1004).
			increment = offset - HighestReceived;
			HighestReceived = offset;
			if (IsReceiveWindowExceeded()) {
				string exceededMessage = "received " + offset.ToString() + " bytes on stream " + _streamId.ToString() + ", allowed " + ReceiveWindow3.ToString() + " bytes";
				throw new MailException(1004, exceededMessage);
			}
			_connectionFlowController.AddReceivedBytes(increment);
		}
		public async override Task AddBytesReadAsync(long count) {
			await base.AddBytesReadAsync(count).ConfigureAwait(false);
			if (ShouldUpdateReceiveWindow()) {
				await LogAsync("On should update receive window").ConfigureAwait(false);
				Connection.ResetStream(true, _streamId);
			}
			await _connectionFlowController.AddBytesReadAsync(count).ConfigureAwait(false);
		}
		public async Task FlushCreditAsync() {
			// Credits bytes received but not yet read to the connection controller only, for
			// example 800 received and 500 read gives 300; the stream's own read count is left
			// unchanged.
			long unread = HighestReceived - BytesRead3;
			if (unread <= 0L) {
				return;
			}
			await _connectionFlowController.AddBytesReadAsync(unread).ConfigureAwait(false);
		}
		public override void AddBytesSent(long count) {
			base.AddBytesSent(count);
			_connectionFlowController.AddBytesSent(count);
		}
		public override long GetAvailableSendWindow() {
			// Sending is limited by whichever of the stream and connection windows has less room.
			return Math.Min(base.GetAvailableSendWindow(), _connectionFlowController.GetAvailableSendWindow());
		}
		public override bool ShouldUpdateReceiveWindow() {
			return !_finalOffsetReceived && base.ShouldUpdateReceiveWindow();
		}
		public override long UpdateReceiveWindow() {
			if (_finalOffsetReceived) {
				return 0L;
			}
			long previousSize = ReceiveWindowSize3;
			long result = base.UpdateReceiveWindow();
			// When the base grows the stream window, the connection window is raised to 1.5 times
			// the new size, so 2000 bytes becomes 3000.
			if (ReceiveWindowSize3 > previousSize) {
				_connectionFlowController.IncreaseReceiveWindow((long)(1.5 * ReceiveWindowSize3));
			}
			return result;
		}
		public override string ToString() {
			return "StreamID(" + _streamId.ToString() + "), " + base.ToString();
		}
	}
}
