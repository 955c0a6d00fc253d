using System;
using Buffers;

namespace TlsHandshake {
	/// <summary>
	/// An implementation for <see href="https://www.rfc-editor.org/rfc/rfc9002#name-congestion-control">RFC 9002 Section 7</see>.
	/// </summary>
	internal class CongestionController
	{
		#region Constants

		/// <summary>
		/// The slow start state.
		/// </summary>
		private const string SlowStartState = "Slow Start";

		/// <summary>
		/// The recovery state.
		/// </summary>
		private const string RecoveryState = "Recovery";

		/// <summary>
		/// The congestion avoidance state.
		/// </summary>
		private const string CongestionAvoidanceState = "Congestion Avoidance";

		/// <summary>
		/// Congestion control logging title.
		/// </summary>
		private const string LogTitle = "[CONGESTION CONTROL] ";

		#endregion
		#region Variables

		/// <summary>
		/// The number of bytes in flight.
		/// </summary>
		private long _bytesInFlight;

		/// <summary>
		/// The congestion window.
		/// </summary>
		private long _congestionWindow;

		/// <summary>
		/// The start of the recovery period.
		/// </summary>
		private long _recoveryStartTime;

		/// <summary>
		/// The acknowledged bytes.
		/// </summary>
		private long _ackedBytes;

		/// <summary>
		/// The slow start threshold.
		/// </summary>
		private long _slowStartThreshold = System.Int64.MaxValue;

		/// <summary>
		/// The maximum datagram size.
		/// </summary>
		private int _maxDatagramSize = 1200;

		/// <summary>
		/// The current state.
		/// </summary>
		private string _state = SlowStartState;

		/// <summary>
		/// The QUIC connection, used for getting some parameters.
		/// </summary>
		private ConnectionBase _connection;

		/// <summary>
		/// The RTT estimator.
		/// </summary>
		private RttEstimator _rttEstimator;

		#endregion
		#region Initializtion

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="quicConnection">The QUIC connection.</param>
		public CongestionController(ConnectionBase quicConnection)
		{
			_connection = quicConnection;
			// The estimator comes from the connection, so RTT samples taken elsewhere on the
			// connection feed the persistent-congestion checks here.
			_rttEstimator = _connection._ZbG();
			// Starts at ten datagrams: 10 * 1200 = 12000 bytes before any acknowledgment arrives.
			_congestionWindow = GetInitialWindow();
		}

		/// <summary>
		/// Determines the number of bytes that can be sent.
		/// </summary>
		/// <returns>The number of bytes that can be sent.</returns>
		public long GetAvailableWindow()
		{
			// Can go negative when bytes in flight exceed a window that was just reduced by a
			// congestion event; callers must treat a value at or below zero as no room.
			return _congestionWindow - _bytesInFlight;
		}

		/// <summary>
		/// Called when sending a packet.
		/// </summary>
		/// <param name="packetSize">The size of a packet.</param>
		public void OnPacketSent(int packetSize)
		{
			// Bytes in flight being zero only means the pipe is empty, so this message can also be
			// logged after every packet has been acknowledged or declared lost.
			if (_bytesInFlight == 0)
			{
				Log("on congestion controller initialized");
			}
			_bytesInFlight += packetSize;
		}

		#endregion
		#region Congestion Events

		/// <summary>
		/// Called when packets are acknowledged.
		/// </summary>
		/// <param name="acknowledgedPackets">The acknowledged packets.</param>
		public void OnPacketsAcked(ObjectList acknowledgedPackets)
		{
			for (int i = 0; i < acknowledgedPackets.Count; ++i)
			{
				OnPacketAcked((_VLb)acknowledgedPackets[i]);
			}
		}

		/// <summary>
		/// Called when a packet is acknowledged.
		/// </summary>
		/// <param name="acknowledgedPacket">The acknowledged pakcet.</param>
		public void OnPacketAcked(_VLb acknowledgedPacket)
		{
			// Packets whose flag is false were never added to bytes in flight, so they must
			// neither reduce it nor grow the window.
			if (!acknowledgedPacket._xID)
			{
				return;
			}

			// Bytes in flight drop before the early returns below so that the count stays right
			// even when window growth is skipped.
			_bytesInFlight -= acknowledgedPacket._JU;

			// When this check holds, the window is not grown, though the acknowledged bytes still
			// leave the in-flight count.
			if (_connection._8fA())
			{
				return;
			}

			// Don't increase congestion window if the packet sent in congestion recovery period.
			if (IsInRecovery(acknowledgedPacket._FWc))
			{
				return;
			}

			// Slow start grows the window by every acknowledged byte, about doubling it each round
			// trip.
			if (_congestionWindow < _slowStartThreshold)
			{
				_state = SlowStartState;
				_congestionWindow += acknowledgedPacket._JU;
			}
			else
			{
				_state = CongestionAvoidanceState;
				// Implementations that do not wish to maintain fractions of the congestion window MAY instead maintain a packet-based ack counter
				_ackedBytes += acknowledgedPacket._JU;
				// Grows one datagram per window of acknowledged bytes; with a 12000-byte window,
				// 12000 acknowledged bytes add 1200 and leave 0 in the counter.
				if (_ackedBytes >= _congestionWindow)
				{
					_ackedBytes -= _congestionWindow;
					_congestionWindow += _maxDatagramSize;
				}
			}

			Log("On packet acked");
		}

		/// <summary>
		/// Called when a congestion event occured.
		/// </summary>
		/// <param name="sentTime">The packet sent time of the congestion event.</param>
		public void OnCongestionEvent(long sentTime)
		{
			// Don't count the congestion event multiple times in a single recovery period.
			if (IsInRecovery(sentTime))
			{
				return;
			}

			// Entering recovery means later acknowledgments of packets sent before the recovery
			// start do not grow the window.
			_state = RecoveryState;

			// Reset the congestion recovery period to start from now.
			_recoveryStartTime = Buffers.ArrayHelper._Fub();

			// Collapse the congestion window and set slow start threshold to half of its previous value.
			_slowStartThreshold = _congestionWindow / 2;
			// The floor keeps the window at two datagrams or more; for example a 3000-byte window
			// halves to 1500 but is held at 2400.
			_congestionWindow = System.Math.Max(_slowStartThreshold, GetMinimumWindow());

			// Runs only on a new congestion event, after the window has been cut.
			_connection._JiF();

			Log("on congestion event");
		}

		/// <summary>
		/// Called when packets are lost or considered lost.
		/// </summary>
		/// <param name="lostPackets">The lost packets.</param>
		public void OnPacketsLost(ObjectList lostPackets)
		{
			// Zero means no counted packet was lost, and then no congestion event is raised.
			long lostPacketsLargestSentTime = 0;
			for (int i = 0; i < lostPackets.Count; ++i)
			{
				_VLb lostPacket = (_VLb)lostPackets[i];
				if (lostPacket._xID)
				{
					_bytesInFlight -= lostPacket._JU;
					// Only the latest send time matters, so a batch of losses counts as a single
					// congestion event.
					lostPacketsLargestSentTime = System.Math.Max(lostPacketsLargestSentTime, lostPacket._FWc);
				}
			}

			if (lostPacketsLargestSentTime != 0)
			{
				OnCongestionEvent(lostPacketsLargestSentTime);
			}

			// Persistent congestion is only considered once an RTT sample is available.
			if (_rttEstimator.GetFirstRttSampleTime() == 0)
			{
				return;
			}

			// Only packets sent after the first RTT sample are taken into account.
			ObjectList packetsAfterFirstSample = new ObjectList();
			for (int i = 0; i < lostPackets.Count; ++i)
			{
				_VLb lostPacket = (_VLb)lostPackets[i];
				// A packet sent at the exact time of the first sample is left out, as the
				// comparison is strict.
				if (lostPacket._FWc > _rttEstimator.GetFirstRttSampleTime())
				{
					packetsAfterFirstSample.Add(lostPacket);
				}
			}

			if (IsPersistentCongestion(packetsAfterFirstSample))
			{
				// When persistent congestion is established, the sender's congestion window
				// is reduced to the minimum congestion window.
				_congestionWindow = GetMinimumWindow();

				// Resetting the recovery start to zero lets the next loss start a new recovery
				// period at once.
				_recoveryStartTime = 0;
				_state = SlowStartState;

				Log("on packet lost (Persistent congestion is detected)");
			}
		}

		/// <summary>
		/// Processes packets for which an acknowledgment will never be received.
		/// </summary>
		/// <param name="discardedPackets">The discarded packets.</param>
		public void OnPacketsDiscarded(ObjectList discardedPackets)
		{
			for (int i = 0; i < discardedPackets.Count; ++i)
			{
				_VLb discardedPacket = (_VLb)discardedPackets[i];
				if (discardedPacket._xID)
				{
					// Discarded packets only leave the in-flight count; the window and state stay
					// as they are.
					_bytesInFlight -= discardedPacket._JU;
				}
			}
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Determines whether the packet sent time is less or equal to the congestion recovery starting time.
		/// </summary>
		/// <param name="packetSentTime">The packet sent time.</param>
		/// <returns>true if the packet sent time is less or equal to the congestion recovery starting time; otherwise, false.</returns>
		private bool IsInRecovery(long packetSentTime)
		{
			// Packets sent at the same instant as the recovery start count as inside recovery.
			return packetSentTime <= _recoveryStartTime;
		}

		/// <summary>
		/// Determines whether persistent congestion occurs.
		/// </summary>
		/// <param name="packets">The packets.</param>
		/// <returns>true if the congestion occurs; otherwise, false.</returns>
		private bool IsPersistentCongestion(ObjectList packets)
		{
			if (_rttEstimator.GetFirstRttSampleTime() == 0)
			{
				// Persistent congestion SHOULD NOT be considered established if no RTT sample is available
				// from the current connection.
				return false;
			}

			// Persistent congestion needs a span of time, which takes two or more lost packets.
			if (packets.Count < 2)
			{
				return false;
			}

			long maxDuration = GetPersistentCongestionDuration();
			long pduration = 0;

			// Walks backward from the last packet, so the list is expected in ascending
			// packet-number order.
			_VLb last = (_VLb)packets[packets.Count - 1];
			for (int i = packets.Count - 2; i >= 0; --i)
			{
				_VLb current = (_VLb)packets[i];
				// A gap in packet numbers ends the check at once, even when an earlier run would
				// have been long enough.
				if (last._yed == current._yed + 1)
				{
					// Adds the send-time gap between neighbours, so the total is the span from the
					// last packet back to the current one.
					pduration += last._FWc - current._FWc;
					if (pduration > maxDuration)
					{
						return true;
					}
				}
				else
				{
					// Need an unbroken series of consecutive packets.
					return false;
				}
				last = current;
			}
			return false;
		}

		/// <summary>
		/// Determines the initial value of the congestion window.
		/// </summary>
		/// <returns>The initial value of the congestion window.</returns>
		private int GetInitialWindow()
		{
			int initialWindow = 10 * _maxDatagramSize;
			return initialWindow;
		}

		/// <summary>
		/// Determines the minimum value of the congestion window.
		/// </summary>
		/// <returns>The minimum value of the congestion window.</returns>
		private int GetMinimumWindow()
		{
			int minimumWindow = 2 * _maxDatagramSize;
			return minimumWindow;
		}

		/// <summary>
		/// Determines the duration for persistent congestion.
		/// </summary>
		/// <returns>The duration.</returns>
		private long GetPersistentCongestionDuration()
		{
			// The persistent congestion threshold is three probe timeouts.
			long maxPersistentCongestionPeriod = _rttEstimator.GetProbeTimeout(_connection._tTH()._VrD) * 3;
			// With the default 333 smoothed RTT, 166 variation and an ack delay of 25, the timeout
			// is 333 + 664 + 25 = 1022, and this returns 3066.
			return maxPersistentCongestionPeriod;
		}

		#endregion
		#region Overridden Channel Items

		/// <summary>
		/// To log the corresponded QUIC connection context.
		/// </summary>
		/// <param name="message">The message.</param>
		public void Log(string message)
		{
			// Building the message calls ToString, so this check keeps that formatting cost off
			// the path when logging is off.
			if (this._connection._Ywe())
			{
				this._connection._8rH($"{LogTitle}{message}, {this.ToString()}");
			}
		}

		/// <summary>
		/// Gets a string that represents this instance.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			return $"State({_state}), BytesInFlight({_bytesInFlight}), CongestionWindow({_congestionWindow}), SlowStartThresh({_slowStartThreshold}), CongestionRecoveryStartTime({_recoveryStartTime})";
		}

		#endregion
	}

	/// <summary>
	/// The RTT estimation described in <see href="https://www.rfc-editor.org/rfc/rfc9002#name-tracking-sent-packets-and-de">RFC 9002</see>.
	/// </summary>
	internal class RttEstimator
	{
		/// <summary>
		/// Used only until the first sample arrives, in the same time unit as the RTT values.
		/// </summary>
		const int InitialRtt = 333;

		private int _minRtt = System.Int32.MaxValue;
		private int _smoothedRtt;
		private int _rttVariation;
		private int _latestRtt;
		private long _firstSampleTime;

		/// <summary>
		/// Updates the RTT metrics.
		/// </summary>
		/// <param name="latestRTT">The latest RTT.</param>
		/// <param name="ackDelay">The ack delay.</param>
		public void UpdateRtt(int latestRTT, int ackDelay)
		{
			if (_firstSampleTime == 0)
			{
				// The first sample time is set once and never cleared; zero means no sample yet,
				// which the persistent-congestion code relies on.
				_firstSampleTime = Buffers.ArrayHelper._Fub();
			}

			_latestRtt = latestRTT;
			// The minimum comes from the raw sample before any ack-delay adjustment.
			_minRtt = (latestRTT < _minRtt) ? latestRTT : _minRtt;
			// A smoothed value of zero stands for no prior sample, so a measured RTT of zero would
			// re-seed the estimate next time.
			if (_smoothedRtt == 0)
			{
				_smoothedRtt = latestRTT;
				_rttVariation = latestRTT / 2;
			}
			else
			{
				// The ack delay is subtracted only when the sample stays above the minimum RTT
				// afterwards, so an adjusted sample never falls below min RTT.
				if (_minRtt + ackDelay < _latestRtt)
				{
					latestRTT = _latestRtt - ackDelay;
				}
				// Smoothing uses integer arithmetic, so fractions are dropped; for example (7 *
				// 100 + 180) / 8 = 110.
				_smoothedRtt = (7 * _smoothedRtt + latestRTT) / 8;
				// The variation sample uses the newly updated smoothed value, not the value before
				// this sample.
				int rttVar_sample = System.Math.Abs(_smoothedRtt - latestRTT);
				_rttVariation = (3 * _rttVariation + rttVar_sample) / 4;
			}
		}

		/// <summary>
		/// Determines the probe timeout period.
		/// </summary>
		/// <param name="maxAckDelay">The maximum acknowledgement delay.</param>
		/// <returns>The probe timeout.</returns>
		public long GetProbeTimeout(long maxAckDelay)
		{
			// The floor of 1 keeps the timeout above smoothed RTT plus ack delay even when the
			// variation is zero.
			return GetSmoothedRtt() + System.Math.Max(4 * GetRttVariation(), 1) + maxAckDelay;
		}

		/// <summary>
		/// Gets the smoothed RTT.
		/// </summary>
		/// <returns>The smoothed RTT.</returns>
		public int GetSmoothedRtt()
		{
			// Assume the initial RTT until a sample is taken.
			return _smoothedRtt == 0 ? InitialRtt : _smoothedRtt;
		}

		/// <summary>
		/// Gets the smoothed RTT variation.
		/// </summary>
		/// <returns>The RTT variation.</returns>
		public int GetRttVariation()
		{
			// Half of the initial RTT until a sample is taken.
			return _smoothedRtt == 0 ? InitialRtt / 2 : _rttVariation;
		}

		/// <summary>
		/// The latest RTT.
		/// </summary>
		/// <returns>The latest RTT.</returns>
		public int GetLatestRtt()
		{
			return _latestRtt;
		}

		/// <summary>
		/// Gets the time of the first RTT sample, zero if no RTT measurements were acquired.
		/// </summary>
		/// <returns>The time.</returns>
		public long GetFirstRttSampleTime()
		{
			return _firstSampleTime;
		}

		/// <summary>
		/// Gets a string that represents this instance.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			return $"[RTT]: min_rtt({_minRtt}), smoothed_rtt({_smoothedRtt}), rttvar({_rttVariation}), latest_rtt({_latestRtt})";
		}
	}
}
