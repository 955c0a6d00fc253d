/*
 * Tracks how many bytes a connection has in flight against a congestion window and moves between
 * slow start, congestion avoidance and recovery. Senders add bytes through InitializeAsync, while
 * acknowledged, lost and discarded packets subtract them, and GetAvailableWindow reports the
 * remaining room. Acks grow the window unless the packet was sent at or before the current
 * recovery start. Losses start a congestion event that halves the window, and a run of
 * consecutively numbered losses longer than three probe timeouts cuts it to the minimum. Timing
 * comes from the RttEstimator taken from the connection.
 */
using Common;
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal class CongestionController {
		private const string SlowStart = "Slow Start";
		private const string Recovery = "Recovery";
		private const string CongestionAvoidance = "Congestion Avoidance";
		private const string LogPrefix = "[CONGESTION CONTROL] ";
		private long _bytesInFlight;
		private long _congestionWindow;
		private long _recoveryStartTime;
		private long _bytesAcked;
		private QuicConnection _connection;
		private RttEstimator _rttEstimator;
		private int _maxDatagramSize = 1200;
		/// <summary>
		/// Starts at long.MaxValue so acks grow the window in slow start until the first congestion
		/// event sets a real threshold.
		/// </summary>
		private long _slowStartThreshold = 9223372036854775807L;
		private string _state = "Slow Start";
		public CongestionController(QuicConnection connection) {
			_connection = connection;
			_rttEstimator = _connection.GetCryptoState();
			// With a 1200-byte datagram the initial window is 12000 bytes.
			_congestionWindow = GetInitialWindow();
		}
		public long GetAvailableWindow() {
			return _congestionWindow - _bytesInFlight;
		}
		public async Task InitializeAsync(int bytes) {
			// Logging happens only when the flight goes from empty to non-empty; the count is
			// added afterwards.
			if (_bytesInFlight == 0L) {
				await LogStateAsync("on congestion controller initialized").ConfigureAwait(false);
			}
			_bytesInFlight = _bytesInFlight + bytes;
		}
		public async Task OnPacketsAckedAsync(ObjectList packets) {
			for (int i = 0; i < packets.Count; i++) {
				await OnPacketAckedAsync((SentPacket)packets[i]).ConfigureAwait(false);
			}
		}
		public async Task OnPacketAckedAsync(SentPacket packet) {
			if (!packet.InFlight) {
				return;
			}
			_bytesInFlight = _bytesInFlight - packet.Size;
			if (_connection.IsIdle()) {
				return;
			}
			// Packets sent at or before the recovery start were part of the flight that caused the
			// last event, so they free bytes but do not grow the window.
			if (InCongestionRecovery(packet.TimeSent)) {
				return;
			}
			if (_congestionWindow < _slowStartThreshold) {
				_state = SlowStart;
				_congestionWindow = _congestionWindow + packet.Size;
			} else {
				_state = CongestionAvoidance;
				// In congestion avoidance the window grows one datagram per full window of acked
				// bytes: with a 6000-byte window and 1200-byte acks, the fifth ack reaches 6000,
				// leaves 0 carried over and raises the window to 7200.
				_bytesAcked = _bytesAcked + packet.Size;
				if (_bytesAcked >= _congestionWindow) {
					_bytesAcked = _bytesAcked - _congestionWindow;
					_congestionWindow = _congestionWindow + _maxDatagramSize;
				}
			}
			await LogStateAsync("On packet acked").ConfigureAwait(false);
		}
		public async Task OnCongestionEventAsync(long sentTime) {
			// Only one reduction happens per recovery period; losses of packets sent before it
			// started are ignored.
			if (InCongestionRecovery(sentTime)) {
				return;
			}
			_state = Recovery;
			_recoveryStartTime = Clock.GetTimestamp();
			_slowStartThreshold = _congestionWindow / 2L;
			// Example: a 12000-byte window gives a threshold of 6000 and a new window of max(6000,
			// 2400) = 6000; the floor is the 2400-byte minimum window.
			_congestionWindow = Math.Max(_slowStartThreshold, (long)GetMinimumWindow());
			_connection.OnConnectionClosed();
			await LogStateAsync("on congestion event").ConfigureAwait(false);
		}
		public async Task OnPacketsLostAsync(ObjectList packets) {
			long largestLostTime = 0L;
			for (int i = 0; i < packets.Count; i++) {
				SentPacket packet = (SentPacket)packets[i];
				if (!packet.InFlight) {
					continue;
				}
				_bytesInFlight = _bytesInFlight - packet.Size;
				largestLostTime = Math.Max(largestLostTime, packet.TimeSent);
			}
			// Stays 0 when none of the lost packets were in flight, and then no congestion event
			// is raised.
			if (largestLostTime != 0L) {
				await OnCongestionEventAsync(largestLostTime).ConfigureAwait(false);
			}
			if (_rttEstimator.GetFirstRttSampleTime() != 0L) {
				ObjectList sampledPackets = new ObjectList();
				for (int j = 0; j < packets.Count; j++) {
					SentPacket lostPacket = (SentPacket)packets[j];
					// Only losses sent after the first RTT sample count toward persistent
					// congestion, since earlier timing has no estimate behind it.
					if (lostPacket.TimeSent > _rttEstimator.GetFirstRttSampleTime()) {
						sampledPackets.Add(lostPacket);
					}
				}
				if (IsPersistentCongestion(sampledPackets)) {
					_congestionWindow = GetMinimumWindow();
					// Clearing the recovery start lets acks of any packet grow the window again
					// from the minimum.
					_recoveryStartTime = 0L;
					_state = SlowStart;
					await LogStateAsync("on packet lost (Persistent congestion is detected)").ConfigureAwait(false);
				}
			}
		}
		/// <summary>
		/// Frees the in-flight bytes of discarded packets without any window change or state
		/// update.
		/// </summary>
		public void OnPacketsDiscarded(ObjectList packets) {
			for (int i = 0; i < packets.Count; i++) {
				SentPacket packet = (SentPacket)packets[i];
				if (packet.InFlight) {
					_bytesInFlight -= packet.Size;
				}
			}
		}
		private bool InCongestionRecovery(long sentTime) {
			return sentTime <= _recoveryStartTime;
		}
		private bool IsPersistentCongestion(ObjectList packets) {
			if (_rttEstimator.GetFirstRttSampleTime() == 0L) {
				return false;
			}
			if (packets.Count < 2) {
				return false;
			}
			long duration = GetPersistentCongestionDuration();
			long elapsed = 0L;
			SentPacket later = (SentPacket)packets[packets.Count - 1];
			// Walks backward from the last packet and expects ascending packet numbers; any gap in
			// numbering ends the check with false. Example: packets 5, 6, 7 sent at 0, 100, 250
			// with duration 200 sum gaps 150 then 250, and 250 > 200 returns true.
			for (int i = packets.Count - 2; i >= 0; i--) {
				SentPacket earlier = (SentPacket)packets[i];
				if (later.PacketNumber == earlier.PacketNumber + 1L) {
					elapsed += later.TimeSent - earlier.TimeSent;
					if (elapsed > duration) {
						return true;
					}
				} else {
					return false;
				}
				later = earlier;
			}
			return false;
		}
		private int GetInitialWindow() {
			return 10 * _maxDatagramSize;
		}
		private int GetMinimumWindow() {
			return 2 * _maxDatagramSize;
		}
		private long GetPersistentCongestionDuration() {
			// Three probe timeouts, using the connection's local max ack delay.
			return _rttEstimator.GetProbeTimeout(_connection.GetLocalSettings().MaxAckDelay) * 3L;
		}
		public async Task LogStateAsync(string message) {
			// State is sent through the connection as a ping message, and only when the connection
			// reports it can send.
			if (!_connection.CanSendHandshake()) {
				return;
			}
			await _connection.SendPingAsync("[CONGESTION CONTROL] " + message + ", " + ToString()).ConfigureAwait(false);
		}
		public override string ToString() {
			return "State(" + _state + "), BytesInFlight(" + _bytesInFlight.ToString() + "), CongestionWindow(" + _congestionWindow.ToString() + "), SlowStartThresh(" + _slowStartThreshold.ToString() + "), CongestionRecoveryStartTime(" + _recoveryStartTime.ToString() + ")";
		}
	}
}
