using System;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
	
	internal class ReservedPacket {
		
		public ReservedPacket() {
		}
	}
	

	internal class FlowController {
		private const string LogPrefix = "[FLOW CONTROL] ";
		
		protected internal long BytesSent3;
		protected internal long SendWindow3;
		protected internal long BlockedOffset2;
		
		protected internal long BytesRead3;
		protected internal long HighestReceived;
		protected internal long ReceiveWindow3;
		protected internal long ReceiveWindowSize3;
		protected internal long MaxReceiveWindowSize;
		protected internal long LastAutoTuneTime = 0;
		protected internal long LastAutoTuneBytesRead = 0;
		
		protected internal QuicConnection Connection = null;
		protected internal RttEstimator RttEstimator = null;
		
		public FlowController(QuicConnection connection) {
			this.Connection = connection;
			this.RttEstimator = this.Connection.GetCryptoState();
		}


//		4. Flow Control
//		There are two levels of flow control in QUIC:
//		*  At the connection level, to limit the total buffering a receiver is
//			prepared to expend across all streams.
//		*  At the stream level, to limit the amount of buffering that could be used
//			by a single stream.

// 4.1. Data Flow Control
// First, to avoid unbounded buffering at the receiver, a sender MUST only
// send data up to a receiver's advertised flow control limit. Second, to
// avoid unnecessary connection blocking, a receiver SHOULD make
// additional connection flow control capacity available based on the
// current rate at which a sender is sending data.

		// Send Windows
		public bool IsSendBlocked() {
			// Also true when more has been sent than the window allows, since the available window
			// is clamped to 0.
			return this.GetAvailableSendWindow() == 0;
		}


		public long GetBlockedOffset() {
			return this.BlockedOffset2;
		}


		/// <summary>
		/// Returns true only once per send-window value, so each limit is reported as blocked at
		/// most once.
		/// </summary>
		public bool TryUpdateBlockedOffset() {
			if (this.GetAvailableSendWindow() == 0 && this.SendWindow3 != this.BlockedOffset2) {
				this.BlockedOffset2 = this.SendWindow3;
				return true;
			}
			return false;
		}


		public virtual long GetAvailableSendWindow() {
			// Clamped so that an overrun never yields a negative window.
			if (this.BytesSent3 > this.SendWindow3) {
				return 0;
			}
			return (this.SendWindow3 - this.BytesSent3);
		}


		public async Task UpdateSendWindowAsync(long limit) {
			// Send limits only grow. A smaller or equal limit is ignored and not logged.
			if (limit <= this.SendWindow3) {
				return;
			}
			this.SendWindow3 = limit;
			await this.LogAsync("On update send window").ConfigureAwait(false);
		}


		public virtual void AddBytesSent(long sendByte) {
			this.BytesSent3 += sendByte;
		}


		// Receive Windows
		public virtual async Task AddBytesReadAsync(long port) {
			// The first data read sets the auto-tune baseline of time and bytes.
			if (this.BytesRead3 == 0) {
				this.MarkAutoTune(Clock.GetTime());
			}
			this.BytesRead3 += port;
		}


		public virtual long UpdateReceiveWindow() {
			if (!this.ShouldUpdateReceiveWindow()) {
				// 0 means no new limit. Otherwise the result is the new absolute receive limit:
				// with 900 read and size 1000, the limit is 1900.
				return 0;
			}
			this.AutoTuneReceiveWindow();
			this.ReceiveWindow3 = this.BytesRead3 + this.ReceiveWindowSize3;
			return this.ReceiveWindow3;
		}


		public virtual bool ShouldUpdateReceiveWindow() {
			// Update once the remaining credit is at most a quarter of the window size: with
			// window 1000, size 1000 and 760 read, 240 ≤ 250.
			return (this.ReceiveWindow3 - this.BytesRead3) <= (this.ReceiveWindowSize3 * 0.25);
		}



// 4.3. Knowing When To Open More Stream
// The rate at which a receiver returns flow control credit for a stream
// (by sending MAX_STREAM_DATA frames) determines the maximum speed at
// which a peer can send. If the receiver withholds MAX_STREAM_DATA
// frames, the sender can become blocked, as in the connection Flow
// Control example in Section 4.2.
// In order to keep the sender unblocked, the receiver MUST send
// MAX_STREAM_DATA or MAX_DATA frames in a timely fashion. A receiver
// SHOULD send MAX_DATA or MAX_STREAM_DATA frames when it consumes data,
// while the amount of available flow control credit falls below some
// fraction of the maximum receive window size.
// A receiver could use the current receive rate as an estimate of the
// rate at which the sender is sending, and hence the amount of credit
// to provide in a single update. For example, if a receiver has a
// maximum stream receive window of 1 megabyte and it sees that over the
// last round trip time 512 kilobytes were received, it might increase
// the stream receive window by 1 megabyte. This results in granting the
// sender some flow control credit without blocking the sender on a
// round trip.

		protected internal void AutoTuneReceiveWindow() {
			long offSet = this.BytesRead3 - this.LastAutoTuneBytesRead;
			// Tune only after more than half a window has been consumed since the last baseline.
			if (offSet <= (this.ReceiveWindowSize3 / 2)) {
				return;
			}

			int readerCount = this.RttEstimator.GetSmoothedRtt();
			// A smoothed RTT of 0 means no sample yet, so the window is left unchanged.
			if (0 == readerCount) {
				return;
			}

			float offSetMaxConsumQ = ((float)offSet / (float)this.ReceiveWindowSize3);
			long clock = Clock.GetTime();
			// Double when that consumption took under 4 × fraction × RTT. With 800 of 1000
			// consumed and RTT 50, the threshold is 160 clock units. The result is capped at
			// MaxReceiveWindowSize.
			if ((clock - this.LastAutoTuneTime) < 4.0f * offSetMaxConsumQ * readerCount ) {
				this.ReceiveWindowSize3 = Math.Min(2 * this.ReceiveWindowSize3, this.MaxReceiveWindowSize);
			}

			// The baseline moves even when the size did not double.
			this.MarkAutoTune(clock);

			return;
		}

		
		protected internal void MarkAutoTune(long readTime) {
			this.LastAutoTuneTime = readTime;
			this.LastAutoTuneBytesRead = this.BytesRead3;
		}


		protected internal bool IsReceiveWindowExceeded() {
			// Strictly greater, so data up to exactly the window is accepted.
			return this.HighestReceived > this.ReceiveWindow3;
		}


		public async Task LogAsync(String reason) {
			// Nothing is logged unless the connection can send a datagram.
			if (this.Connection.CanSendDatagram()) {
				await this.Connection.SendPingAsync(LogPrefix + reason + ", " +this.ToString()).ConfigureAwait(false);
			}
		}


		public override string ToString() {
			return "BytesSent(" + this.BytesSent3.ToString() + "), " +
				"SendWindow(" + this.SendWindow3.ToString() + "), " +
				"BlockedOffset(" + this.BlockedOffset2.ToString() + "), " +
				"BytesRead(" + this.BytesRead3.ToString() + "), " +
				"ReceiveWindow(" + this.ReceiveWindow3.ToString() + "), " +
				"ReceiveWindowSize(" + this.ReceiveWindowSize3.ToString() + ")";
		}


	}
	

	
	internal class ConnectionFlowController : FlowController {
		
		
		public ConnectionFlowController(QuicConnection connection, long start, long max) : base(connection) {
			// The initial window and window size both start at the given value.
			this.ReceiveWindow3 = start;
			this.ReceiveWindowSize3 = start;
			this.MaxReceiveWindowSize = max;
		}


		public void AddReceivedBytes(long readByte) {
			// The bytes are counted before the check, so the total stays raised when the exception
			// (code 1004) is thrown.
			this.HighestReceived += readByte;
			if (this.IsReceiveWindowExceeded()) {
				throw new MailException(1004, "Received " + this.HighestReceived.ToString() + " bytes for the connection, allowed " + this.ReceiveWindow3.ToString() + " bytes");
			}
		}


		public override async Task AddBytesReadAsync(long port) {
			await base.AddBytesReadAsync(port).ConfigureAwait(false);
			if (this.ShouldUpdateReceiveWindow()) {
				// When credit runs low after a read, this logs and then calls ResetStream(false,
				// -1) on the connection.
				await this.LogAsync("On should update receive window").ConfigureAwait(false);
				this.Connection.ResetStream(false, -1);
			}
		}


		public override long UpdateReceiveWindow() {
			long reveiveWindow = base.UpdateReceiveWindow();
			return reveiveWindow;
		}


		public void IncreaseReceiveWindow(long windowSize) {
			// The size only grows and is capped at the maximum. The baseline is reset so the next
			// auto-tune measures from this point.
			if (windowSize > this.ReceiveWindowSize3) {
				this.ReceiveWindowSize3 = Math.Min(windowSize, this.MaxReceiveWindowSize);
				this.MarkAutoTune(Clock.GetTime());
			}
		}


		public override string ToString() {
			return "Connection " + base.ToString();
		}

	}


}
