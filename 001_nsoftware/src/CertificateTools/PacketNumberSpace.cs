/*
 * Keeps the sent but unacknowledged packets of one packet number space in packet-number order and
 * applies ACKs and loss rules to them. OnPacketSent records each packet. OnAckReceived pulls
 * acknowledged packets out through ExtractAckedPackets, takes an RTT sample, then runs
 * DetectLostPackets. DetectLostPackets declares packets lost by packet count or elapsed time and
 * sets LossTime2 for the rest. LossDetector reads LossTime2, LastAckElicitingSendTime and the
 * unacked chain to schedule its timer.
 */
using System;
using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// 一个PKT(Packet Num Space)对应的数据管理管理，用来处理丢失的包和PTO
	/// </summary>
	internal class PacketNumberSpace {
		/// <summary>
		/// Time threshold as a multiple of the larger of the latest and smoothed RTT.
		/// </summary>
		public static double TimeThresholdFactor = 1.125;

		public const int SpaceHandshake = 1;
		public const int SpaceApplication = 3;

		/// <summary>
		/// Earliest time at which a still-unacked packet at or below largestAcked would pass the
		/// time threshold; 0 when there is none.
		/// </summary>
		internal long LossTime2;

		internal long LastAckElicitingSendTime;

		private LossDetector lossDetector;
		internal OrderedChain sentPackets = new OrderedChain();
		internal long largestAcked = -1;
		internal long largestSent = -1;

		private ObjectList ackedPackets = new ObjectList();
		private ObjectList lostPackets = new ObjectList();
		public PacketNumberSpace(LossDetector lossDetector) {
			this.lossDetector = lossDetector;
		}

		/// <summary>
		/// 记录发送数据
		/// </summary>
		public void OnPacketSent(Packet packet) {
			long packetNumber = packet.GetPacketNumber();
			SentPacket sent = new SentPacket(packet, ArrayUtil.CurrentTimeMillis());
			// Sorted insertion by packet number, which the ACK and loss scans below depend on.
			this.sentPackets.InsertSorted(packetNumber, sent);
			if (packetNumber > this.largestSent) {
				this.largestSent = packetNumber;
			}

			if (sent.IsAckEliciting) {
				if (sent.IsInFlight) {
					this.LastAckElicitingSendTime = sent.SendTime;
				}

				this.lossDetector.connection.MarkPacketSent(sent);
			}
		}

		public bool OnAckReceived(AckFrame ack, long receiveTime) {
			long largest = ack.GetLargestAcked();
			// Updated before extraction so that DetectLostPackets below sees the new value.
			if (largest > largestAcked) {
				largestAcked = largest;
			}
			ObjectList acked = this.ExtractAckedPackets(ack);
			if (acked.Count == 0) {
				return false;
			}
			SentPacket lastAcked = (SentPacket)acked[ acked.Count - 1 ];
			// An RTT sample is taken only when the ACK's largest number is among the newly acked
			// packets and at least one of them was in flight.
			if (lastAcked.PacketNumber == ack.GetLargestAcked() && this.ContainsInFlight(acked)) {
				int ackDelay = 0;
				if (lastAcked.IsStreamPacket()) {
					// Ack delay is applied only to short-header packets and is capped at the
					// peer's max_ack_delay.
					ackDelay = (int)Math.Min(AckFrame.EncodeAckDelay(ack.AckDelay, this.lossDetector.connection.GetMaxAckDelay()), this.lossDetector.connection.GetPeerParameters().MaxAckDelay);
				}
				this.lossDetector.rttEstimator.UpdateRtt((int)(receiveTime - lastAcked.SendTime), ackDelay);
				if (this.lossDetector.connection.ShouldLogRtt()) {
					this.lossDetector.connection.LogDebug(this.lossDetector.rttEstimator.ToString());
				}
			}
			ObjectList lossPackets = this.DetectLostPackets();
			if (lossPackets.Count > 0) {
				this.lossDetector.connection.HandleLostPackets(lossPackets);
			}
			this.lossDetector.connection.ProcessAcks(acked);
			this.LogAckResult("On receive ACK", acked, lossPackets);
			// Always true here, since an empty result returned earlier.
			return acked.Count > 0;
		}

		public bool IsNewPacketNumber(long packetNumber) {
			// Returns false only when the number is above largestAcked and still in the unacked
			// chain. The sorted order lets the scan stop at the first larger number.
			if (packetNumber <= this.largestAcked)
				return true;
			NodeList.Node node = this.sentPackets.FirstNode();
			while (node != null) {
				SentPacket sent = (SentPacket)node.Value;
				long sentNumber = sent.PacketNumber;
				if (sentNumber == packetNumber)
					// found
					return false;
				else if (sentNumber > packetNumber)
					//Not Found
					return true;

				node = node.next;
			}
			return true;
		}

		/// <summary>
		/// Detaches and returns the lowest-numbered in-flight packet, or null if there is none.
		/// </summary>
		public SentPacket DequeueInFlightPacket() {
			NodeList.Node node = this.sentPackets.FirstNode();
			while (node != null) {
				SentPacket sent = (SentPacket)node.Value;
				if (!sent.IsInFlight) {
					node = node.next;
					continue;
				}
				this.sentPackets.DetachNode(node);
				return sent;
			}
			return null;
		}

		public ObjectList ExtractAckedPackets(AckFrame ack) {
			// The returned list is a reused field, so its contents change on the next call.
			this.ackedPackets.Clear();
			NodeList.Node node = this.sentPackets.FirstNode();
			if (node == null) {
				return this.ackedPackets;
			}
			SentPacket sent = (SentPacket)node.Value;
			// AckRanges holds low/high pairs, and reading from the last pair walks the ranges
			// upward in step with the ascending packet chain. For packets 3, 4, 5, 7, 8 and ranges
			// [7, 8, 3, 4], pair (3, 4) collects 3 and 4, packet 5 is skipped as below 7, then
			// pair (7, 8) collects 7 and 8.
			int index = ack.AckRanges.Length - 2;
			while (node != null && index >= 0) {
				long low = ack.AckRanges[ index ];
				long high = ack.AckRanges[ index + 1 ];
				if (sent.PacketNumber <= high && sent.PacketNumber >= low) {
					NodeList.Node firstNode = node;
					NodeList.Node lastNode = node;
					while (node != null && sent.PacketNumber <= high) {
						this.ackedPackets.Add(sent);
						lastNode = node;
						node = node.next;
						if (node != null) {
							sent = (SentPacket)node.Value;
						}
					}
					this.sentPackets.InsertBefore(firstNode, lastNode);
					index -= 2;
				}
				else if (sent.PacketNumber <= high) {
					// The packet is below this range, so skip forward to the first packet at or
					// above low.
					while (node != null && sent.PacketNumber < low) {
						node = node.next;
						if (node != null) {
							sent = (SentPacket)node.Value;
						}
					}
				}
				else {
					// The packet is above this range, so move to the next higher range.
					index -= 2;
				}
			}
			return this.ackedPackets;
		}


		// 检测两种要素1：时间2：收到的大于丢包计数阈值的
		public ObjectList DetectLostPackets() {
			this.lostPackets.Clear();
			this.LossTime2 = 0;
			// For example, a larger RTT of 80 gives a threshold of 90 and a loss time of now minus
			// 90; the threshold is kept at least 1.
			long threshold = (long)(PacketNumberSpace.TimeThresholdFactor * Math.Max(this.lossDetector.rttEstimator.GetLatestRtt(), this.lossDetector.rttEstimator.GetSmoothedRtt()));
			threshold = Math.Max(threshold, 1);
			long lossTime = ArrayUtil.CurrentTimeMillis() - threshold;
			NodeList.Node node = this.sentPackets.FirstNode();
			while (node != null) {
				NodeList.Node current = node;
				SentPacket sent = (SentPacket)current.Value;
				node = node.next;

				// 后面不可能存在丢包了
				if (sent.PacketNumber > this.largestAcked) {
					break;
				}
				// A packet is lost by time if it was sent at or before lossTime, or by count if
				// largestAcked is at least three higher. With largestAcked 10, packet 7 is lost,
				// and 8 is lost only if old enough.
				if (sent.SendTime <= lossTime || this.largestAcked >= sent.PacketNumber + 3) {
					this.sentPackets.DetachNode(current);
					this.lostPackets.Add(sent);


					if (sent.SendTime <= lossTime) {
						if (this.lossDetector.connection.ShouldLogLossDetection())
							this.lossDetector.LogSend("Packet lost detected: PktNum(" + sent.PacketNumber + "), Reason: Time threshold exceed. SendTime(" + sent.SendTime + "), LossTime(" + lossTime + ")");
					}
					else {
						if (this.lossDetector.connection.ShouldLogLossDetection())
							this.lossDetector.LogSend("Packet lost detected: PktNum(" + sent.PacketNumber + "), Reason: Packet threshold exceed. CurrentAckedPacketNum(" + this.largestAcked + ")");
					}
				}
				else if (this.LossTime2 == 0) {
					this.LossTime2 = sent.SendTime + threshold;
				}
				else {
					this.LossTime2 = Math.Min(this.LossTime2, sent.SendTime + threshold);
				}
			}
			return this.lostPackets;
		}
		public bool HasUnackedPackets() {
			// True when any packet remains in the chain, whatever its flags.
			return this.sentPackets.FirstNode() != null;
		}

		/// <summary>
		/// Detaches each packet with a stream frame for streamId and returns them. A packet is
		/// added once even if it has several matching frames.
		/// </summary>
		public ObjectList RemovePacketsWithFrame(long streamId) {
			ObjectList removed = new ObjectList();
			NodeList.Node node = this.sentPackets.FirstNode();
			while (node != null) {
				NodeList.Node current = node;
				node = node.next;
				SentPacket sent = (SentPacket)current.Value;
				ObjectList frames = sent.GetPacket().GetFrames();
				for (int i = 0; i < frames.Count; i++) {
					Frame2 frame = (Frame2)frames[ i ];
					if (frame is StreamFrame) {
						StreamFrame streamFrame = (StreamFrame)frame;
						if (streamFrame.StreamId == streamId) {
							removed.Add(sent);
							this.sentPackets.DetachNode(current);
							break;
						}
					}
				}
			}
			return removed;
		}

		private bool ContainsInFlight(ObjectList packets) {
			for (int i = 0; i < packets.Count; i++) {
				if (((SentPacket)packets[ i ]).IsInFlight) {
					return true;
				}
			}
			return false;
		}

		private void LogAckResult(string title, ObjectList acked, ObjectList lost) {
			if (!this.lossDetector.connection.ShouldLogLossDetection())
				return;
			string message = title;
			message = message + ", Acked Packets: [" + this.FormatPacketNumbers(acked) + "]";
			message = message + ", Loss Packets: [" + this.FormatPacketNumbers(lost) + "]";
			message = message + ", UnAcked Packets: [" + this.FormatPacketNumbers(this.sentPackets.GetSource()) + "]";
			this.lossDetector.LogSend(message);
		}
		private string FormatPacketNumbers(ObjectList packets) {
			if (packets == null || packets.Count == 0) {
				return "EMPTY";
			}
			string text = "";
			for (int i = 0; i < packets.Count; i++) {
				SentPacket sent = (SentPacket)packets[ i ];
				if (i > 0) {
					text += ",";
				}
				text += sent.PacketNumber;
			}
			return text;
		}
	}
}
