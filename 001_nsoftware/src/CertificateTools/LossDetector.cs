/*
 * Drives loss detection and probe timeouts across three packet number spaces, indexed 0, 1 and 2
 * and handled here as initial, handshake and application. Sent packets are handed to the matching
 * PacketNumberSpace, and ACKs come back through OnAckReceived. After each change,
 * SetLossDetectionTimer recomputes lossDetectionDeadline, preferring a time-threshold loss time
 * over a probe timeout. OnLossDetectionTimeout handles that deadline: it either reports lost
 * packets to the connection or asks it to send probes, raising ptoCount so each further probe
 * interval doubles.
 */
using System.Collections.Generic;
using Asn1Support;
namespace CertificateTools {
	/// <summary>
	/// 数据发送管理,用来控制PTO和丢包处理
	/// </summary>
	internal class LossDetector {
		public long EarliestLossTime;
		public long LastLossCheckTime;
		public long LastSentTime;

		internal QuicConnection connection;

		/// <summary>
		/// 统计此连接的RTT等指标
		/// </summary>
		internal RttStats rttEstimator;

		/// <summary>
		/// PTO的数量
		/// </summary>
		internal int ptoCount;

		/// <summary>
		/// Absolute time the next timeout is due; 0 means no timer is armed.
		/// </summary>
		internal long lossDetectionDeadline;

		/// <summary>
		/// PKT(Packet Num Space) Send Queue Info
		/// </summary>
		private PacketNumberSpace[] packetSpaces = new PacketNumberSpace[3];
		public LossDetector(QuicConnection connection) {
			this.connection = connection;
			this.rttEstimator = this.connection.GetRtt();
			this.packetSpaces[ 0 ] = new PacketNumberSpace(this);
			this.packetSpaces[ 1 ] = new PacketNumberSpace(this);
			this.packetSpaces[ 2 ] = new PacketNumberSpace(this);
		}


		public void OnPacketSent(Packet packet) {
			// Packets that elicit no ACK are never tracked. The packet type is used directly as
			// the space index, so it must be 0, 1 or 2.
			if (!packet.HasAckElicitingFrame() || packet.GetPacketType() < 0) {
				return;
			}
			this.packetSpaces[ (int)packet.GetPacketType() ].OnPacketSent(packet);
			if (packet.HasPayloadFrames()) {
				this.SetLossDetectionTimer();
			}
		}

		public void OnAckReceived(int space, AckFrame ack, long receiveTime) {
			// false means the ACK acknowledged none of the tracked packets, so nothing else
			// changes.
			if (!this.packetSpaces[ space ].OnAckReceived(ack, receiveTime)) {
				return;
			}
			this.connection.GetTlsSession().UpdateAckedPacket(space, true, (long)this.packetSpaces[ space ].largestAcked);
			// The probe backoff is reset only once the connection is ready to send.
			if (this.connection.IsReadyToSend()) {
				this.ptoCount = 0;
			}
			this.SetLossDetectionTimer();
		}

		public bool IsNewPacketNumber(int space, long packetNumber) {
			return this.packetSpaces[ space ].IsNewPacketNumber(packetNumber);
		}

		public SentPacket DequeueProbePacket(int space) {
			return this.packetSpaces[ space ].DequeueInFlightPacket();
		}

		public void SetLossDetectionTimer() {
			long[] earliest = this.GetEarliestLossTime();
			long lossTime = earliest[ 0 ];
			// A pending time-threshold loss takes priority over the probe timeout.
			if (lossTime != 0) {
				this.lossDetectionDeadline = lossTime;
				if (this.connection.ShouldLogLossDetection())
					this.LogSend("Update the LossDetectionTimer to " + this.lossDetectionDeadline + "(Time Threshold Loss Detection)");
			}
			else {
				// With nothing outstanding and the connection ready to send, no timer is needed.
				if (!this.HasAckElicitingInFlight() && this.connection.IsReadyToSend()) {
					this.lossDetectionDeadline = 0;
					return;
				}
				long[] probe = this.GetProbeTimeoutAndSpace();
				this.lossDetectionDeadline = probe[ 0 ];
				if (this.connection.ShouldLogLossDetection())
					this.LogSend("Update the LossDetectionTimer to " + this.lossDetectionDeadline + "(PTO count(" + this.ptoCount + "))");
			}
		}

		public void OnLossDetectionTimeout() {
			long[] earliest = this.GetEarliestLossTime();
			long lossTime = earliest[ 0 ];
			int space = (int)earliest[ 1 ];
			// A loss time that has come due must yield at least one lost packet; an empty result
			// is treated as an internal error.
			if (lossTime != 0) {
				ObjectList lostPackets = this.packetSpaces[ space ].DetectLostPackets();
				if (lostPackets.Count == 0) {
					throw new NativeException("BUG: lossPackets.size() == 0");
				}
				this.connection.HandleLostPackets(lostPackets);
				if (this.connection.ShouldLogLossDetection())
					this.LogSend("Packets lost detected, Reason: Time threshold exceed.");
				this.SetLossDetectionTimer();
				return;
			}
			// With nothing in flight before the connection is ready, a non-probe send is
			// requested. It goes in the handshake space if handshake keys exist, otherwise in the
			// initial space.
			if (!this.HasAckElicitingInFlight()) {
				if (this.connection.IsReadyToSend()) {
					throw new NativeException("BUG: peerCompletedAddressValidation");
				}
				if (this.HasHandshakeKeys()) {
					this.connection.RequestSend(1, false);
				}
				else {
					this.connection.RequestSend(0, false);
				}
			}
			else {
				if (this.connection.ShouldLogLossDetection())
					this.LogSend("PTO timeout, Try to send one/two more packets");
				long[] probe = this.GetProbeTimeoutAndSpace();
				this.connection.RequestSend((int)probe[ 1 ], true);
			}
			// Each timeout doubles the next probe interval computed by GetProbeTimeoutAndSpace.
			this.ptoCount++;
			this.SetLossDetectionTimer();
		}
		public ObjectList DiscardPacketSpace(int space) {
			// The application space cannot be discarded. For other spaces, the unacked packets are
			// returned to the caller and the space's timers and the PTO count are cleared.
			if (space == 2) {
				throw new NativeException("BUG: discard APP Packet Number Space");
			}
			PacketNumberSpace packetSpace = this.packetSpaces[ space ];
			ObjectList result = packetSpace.sentPackets.GetSource();
			packetSpace.sentPackets = new OrderedChain();
			packetSpace.LastAckElicitingSendTime = 0;
			packetSpace.LossTime2 = 0;
			this.ptoCount = 0;
			this.SetLossDetectionTimer();
			return result;
		}
		/// <summary>
		/// Picks the smallest non-zero LossTime2, preferring the lower space on ties. For example,
		/// initial 0, handshake 500 and application 300 gives {300, 2}. The time is 0 when no space
		/// has one.
		/// </summary>
		private long[] GetEarliestLossTime() {
			int space = 0;
			long lossTime = this.packetSpaces[ 0 ].LossTime2;
			PacketNumberSpace handshakeSpace = this.packetSpaces[ 1 ];
			if (lossTime == 0 || (handshakeSpace.LossTime2 != 0 && handshakeSpace.LossTime2 < lossTime)) {
				space = 1;
				lossTime = handshakeSpace.LossTime2;
			}
			PacketNumberSpace applicationSpace = this.packetSpaces[ 2 ];
			if (lossTime == 0 || (applicationSpace.LossTime2 != 0 && applicationSpace.LossTime2 < lossTime)) {
				space = 2;
				lossTime = applicationSpace.LossTime2;
			}
			return new long[]
			{
				lossTime,
				space
			};
		}
		private long[] GetProbeTimeoutAndSpace() {
			PacketNumberSpace initialSpace = this.packetSpaces[ 0 ];
			PacketNumberSpace handshakeSpace = this.packetSpaces[ 1 ];
			PacketNumberSpace applicationSpace = this.packetSpaces[ 2 ];
			// Exponential backoff: a base probe timeout of 200 with ptoCount 2 gives 800.
			long duration = this.rttEstimator.GetProbeTimeout(0) * (1 << (int)this.ptoCount);
			// With no tracked packets, the deadline is counted from now. It uses the handshake
			// space once handshake keys exist, otherwise the initial space.
			if (!this.HasAckElicitingInFlight()) {
				if (this.connection.IsReadyToSend()) {
					throw new NativeException("BUG: peerCompletedAddressValidation");
				}
				if (this.HasHandshakeKeys()) {
					return new long[]
					{
						ArrayUtil.CurrentTimeMillis() + duration,
						1 /*Space ID*/
					};
				}
				return new long[]
				{
					ArrayUtil.CurrentTimeMillis() + duration,
					0 /*Space ID*/
				};
			}
			else {
				// Each space with unacked packets proposes its last ack-eliciting send time plus
				// the interval, and the earliest wins. {0, 0} is returned when no space qualifies.
				long timeout = 0;
				int space = 0;
				if (initialSpace.HasUnackedPackets()) {
					long initialTimeout = initialSpace.LastAckElicitingSendTime + duration;
					if (timeout == 0 || (initialTimeout > 0 && initialTimeout < timeout)) {
						timeout = initialTimeout;
						space = 0;
					}
				}
				if (handshakeSpace.HasUnackedPackets()) {
					long handshakeTimeout = handshakeSpace.LastAckElicitingSendTime + duration;
					if (timeout == 0 || (handshakeTimeout > 0 && handshakeTimeout < timeout)) {
						timeout = handshakeTimeout;
						space = 1;
					}
				}
				// The application space only counts after the handshake is confirmed, and it adds
				// the peer's max ack delay scaled by the same backoff.
				if (this.connection.GetHandshakeConfirmed() && applicationSpace.HasUnackedPackets()) {
					long applicationTimeout = applicationSpace.LastAckElicitingSendTime + duration + (long)(this.connection.GetPeerParameters().MaxAckDelay * (1 << (int)this.ptoCount));
					if (timeout == 0 || (applicationTimeout > 0 && applicationTimeout < timeout)) {
						timeout = applicationTimeout;
						space = 2;
					}
				}
				return new long[]
				{
					timeout,
					(long)space
				};
			}

		}
		/// <summary>
		/// Keys in either direction count.
		/// </summary>
		private bool HasHandshakeKeys() {
			return this.connection.GetTlsSession().GetHandshakeReadKeys() != null || this.connection.GetTlsSession().GetHandshakeWriteKeys() != null;
		}
		public bool HasAckElicitingInFlight() {
			return this.packetSpaces[0].HasUnackedPackets() ||
				this.packetSpaces[1].HasUnackedPackets() ||
				this.packetSpaces[2].HasUnackedPackets();
		}


		/// <summary>
		/// Detaches unacked application packets that carry a stream frame for this stream and
		/// returns them to the caller.
		/// </summary>
		public ObjectList RemoveApplicationPacketsWithFrame(long streamId) {
			return this.packetSpaces[ 2 ].RemovePacketsWithFrame(streamId);
		}

		public void LogSend(string message) {
			this.connection.LogDebug("[Send Manager] " + message);
		}
	}
}
