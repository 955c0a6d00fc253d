/*
 * Keeps the sent packets in packet-number order, matches incoming ACK ranges against them, and
 * declares packets lost by a time threshold or a packet-count threshold. SendPacketAsync records
 * each packet and notifies the connection about in-flight ones. ProcessAckAsync removes the
 * acknowledged packets through GetAckedPackets and may take an RTT sample. It then runs
 * DetectLostPacketsAsync and reports lost packets before acked ones. GetAckedPackets and
 * DetectLostPacketsAsync return reused member lists, so each call clears what the previous call
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common;
namespace TlsHandshake
{
	internal class LossDetector
	{
		public const int InitialPacketSpace = 1;
		public const int PacketReorderThreshold = 3;
		private LossDetector2 recovery;
		internal OrderedList sentPackets = new OrderedList();
		/// <summary>
		/// -1 means nothing has been acknowledged yet, so every packet number, including 0,
		/// compares above it.
		/// </summary>
		internal long LargestAckedPacketNum = -1;
		internal long LastInFlightSendTime;
		/// <summary>
		/// Zero means no unacknowledged packet below the largest acknowledged one is waiting on the
		/// time threshold; DetectLostPacketsAsync resets and recomputes it.
		/// </summary>
		internal long EarliestLossTime;
		internal long LargestSentPacketNum = -1;
		private ObjectList ackedPackets = new ObjectList(), lostPackets = new ObjectList();
		public LossDetector(LossDetector2 owner)
		{
			recovery = owner;
		}
		public async Task SendPacketAsync(QuicPacket packet)
		{
			long packetNum = packet.GetPacketNumber();
			SentPacket sent = new SentPacket(packet, Clock.Now());
			sentPackets.Insert(packetNum, sent);
			if (packetNum > LargestSentPacketNum) LargestSentPacketNum = packetNum;
			if (sent.IsInFlight)
			{
				if (sent.IsAckEliciting) LastInFlightSendTime = sent.SendTime;
				await recovery.Connection.OnPacketSentAsync(sent).ConfigureAwait(false);
			}
		}
		public async Task<bool> ProcessAckAsync(AckFrame ack, long receiveTime)
		{
			long largestAcked = ack.GetLargestAcknowledged();
			if (largestAcked > LargestAckedPacketNum) LargestAckedPacketNum = largestAcked;
			ObjectList acked = GetAckedPackets(ack);
			if (acked.Count == 0) return false;
			SentPacket last = (SentPacket)acked[acked.Count - 1];
			// The acked list is in ascending order, so its last entry is the highest number. An
			// RTT sample is taken only when that entry is the frame's largest acknowledged packet
			// and the batch holds something ack-eliciting.
			if (last.PacketNumber == ack.GetLargestAcknowledged() && ContainsAckEliciting(acked))
			{
				int ackDelay = 0;
				if (last.IsApplicationData())
				{
					// The reported delay counts only for application-data packets and is capped at
					// the MaxAckDelay transport parameter.
					ackDelay = (int)Math.Min(AckFrame.EncodeAckDelay(ack.AckDelay, recovery.Connection.GetAckDelayExponent()), recovery.Connection.GetTransportParameters().MaxAckDelay);
				}
				// The RTT sample is the ACK's receive time minus the send time of the largest
				// acknowledged packet.
				recovery.Rtt.Update((int)(receiveTime - last.SendTime), ackDelay);
				if (recovery.Connection.IsRttLogEnabled())
				{
					await recovery.Connection.LogRttAsync(recovery.Rtt.ToString()).ConfigureAwait(false);
				}
			}
			// Loss detection runs after LargestAckedPacketNum has been raised, so the packet
			// threshold uses this ACK.
			ObjectList lost = await DetectLostPacketsAsync().ConfigureAwait(false);
			if (lost.Count > 0)
			{
				await recovery.Connection.OnPacketsLostAsync(lost).ConfigureAwait(false);
			}
			await recovery.Connection.OnPacketsAckedAsync(acked).ConfigureAwait(false);
			await LogAckAsync("On receive ACK", acked, lost).ConfigureAwait(false);
			return acked.Count > 0;
		}
		/// <summary>
		/// Returns false only for a number above the largest acknowledged that is still in
		/// sentPackets. With sent {5,7} and largest acked 3, 7 gives false, and 6 gives true on
		/// reaching 7, because the list is ordered.
		/// </summary>
		public bool ShouldAcceptPacket(long packetNum)
		{
			if (packetNum <= LargestAckedPacketNum) return true;
			for (DoubleLinkedList.Node node = sentPackets.First(); node != null; node = node.Next)
			{
				long sentNum = ((SentPacket)node.Value).PacketNumber;
				if (sentNum == packetNum) return false;
				if (sentNum > packetNum) return true;
			}
			return true;
		}
		/// <summary>
		/// Removes and returns the oldest ack-eliciting packet. Packets that are not ack-eliciting
		/// stay in the list, and null is returned when none qualify.
		/// </summary>
		public SentPacket DequeueInFlight()
		{
			DoubleLinkedList.Node node = sentPackets.First();
			while (node != null)
			{
				SentPacket sent = (SentPacket)node.Value;
				if (!sent.IsAckEliciting)
				{
					node = node.Next;
				}
				else
				{
					sentPackets.Remove(node);
					return sent;
				}
			}
			return null;
		}
		public ObjectList GetAckedPackets(AckFrame ack)
		{
			ackedPackets.Clear();
			DoubleLinkedList.Node node = sentPackets.First();
			if (node == null) return ackedPackets;
			SentPacket sent = (SentPacket)node.Value;
			// AckRanges is read as begin/end pairs from the end of the array, and the last pair
			// holds the lowest numbers. The loop climbs through the ranges and the sorted packets
			// together. With ranges [8,9,2,4] and sent 1,3,5,8, packet 1 is skipped, 3 is acked, 5
			// is skipped and 8 is acked.
			int i = ack.AckRanges.Length - 2;
			while (node != null && i >= 0)
			{
				long begin = ack.AckRanges[i], end = ack.AckRanges[i + 1];
				if (sent.PacketNumber <= end && sent.PacketNumber >= begin)
				{
					DoubleLinkedList.Node st = node, ed = node;
					// Every node up to end lies inside the range, so the whole run is removed as
					// one span from st to ed.
					while (node != null && sent.PacketNumber <= end)
					{
						ackedPackets.Add(sent);
						ed = node;
						if ((node = node.Next) != null)
						{
							sent = (SentPacket)node.Value;
						}
					}
					sentPackets.RemoveRange(st, ed);
					i -= 2;
					continue;
				}
				// The packet lies above this range, so the loop moves on to the next higher range.
				if (sent.PacketNumber > end)
				{
					i -= 2;
					continue;
				}
				// Packets below the range stay unacknowledged and remain in the list.
				while (node != null && sent.PacketNumber < begin)
				{
					node = node.Next;
					if (node != null)
					{
						sent = (SentPacket)node.Value;
					}
				}
			}
			return ackedPackets;
		}
		public static double TimeThresholdFactor = 1.125;
		public async Task<ObjectList> DetectLostPacketsAsync()
		{
			lostPackets.Clear();
			EarliestLossTime = 0;
			// For example, with a smoothed RTT of 80 and a latest RTT of 100, lossDelay is 1.125 ×
			// 100 = 112. The next line keeps it at least 1.
			long lossDelay = (long)(TimeThresholdFactor * Math.Max(recovery.Rtt.GetSmoothedRtt(), recovery.Rtt.GetLatestRtt()));
			lossDelay = Math.Max(lossDelay, 1);
			long lossTime = Clock.Now() - lossDelay;
			DoubleLinkedList.Node node = sentPackets.First();
			while (node != null)
			{
				DoubleLinkedList.Node current = node;
				node = node.Next;
				SentPacket sent = (SentPacket)current.Value;
				// Packets above the largest acknowledged number are never declared lost.
				if (sent.PacketNumber > LargestAckedPacketNum) break;
				// With a largest acknowledged number of 10, packet 7 is lost by count, while 8 is
				// lost only once it has been outstanding longer than lossDelay.
				if (sent.SendTime <= lossTime || LargestAckedPacketNum >= sent.PacketNumber + 3)
				{
					sentPackets.Remove(current);
					lostPackets.Add(sent);
					if (sent.SendTime <= lossTime)
					{
						if (recovery.Connection.IsRecoveryLogEnabled())
						{
							await recovery.LogAsync("Packet lost detected: PktNum(" + sent.PacketNumber.ToString() + "), Reason: Time threshold exceed. " + "SendTime(" + sent.SendTime.ToString() + "), LossTime(" + lossTime.ToString() + ")").ConfigureAwait(false);
						}
					}
					else if (recovery.Connection.IsRecoveryLogEnabled())
					{
						await recovery.LogAsync("Packet lost detected: PktNum(" + sent.PacketNumber.ToString() + "), Reason: Packet threshold exceed. " + "CurrentAckedPacketNum(" + LargestAckedPacketNum.ToString() + ")").ConfigureAwait(false);
					}
				}
				else
				{
					// A surviving packet sets the earliest moment it would pass the time
					// threshold.
					if (EarliestLossTime == 0)
					{
						EarliestLossTime = sent.SendTime + lossDelay;
					}
					else
					{
						EarliestLossTime = Math.Min(EarliestLossTime, sent.SendTime + lossDelay);
					}
				}
			}
			return lostPackets;
		}
		public bool HasSentPackets()
		{
			return sentPackets.First() != null;
		}
		/// <summary>
		/// Each matching packet is removed and returned once; the break stops scanning its frames
		/// after the first match.
		/// </summary>
		public ObjectList RemovePacketsWithStreamId(long streamId)
		{
			ObjectList removed = new ObjectList();
			DoubleLinkedList.Node node = sentPackets.First();
			while (node != null)
			{
				DoubleLinkedList.Node current = node;
				node = node.Next;
				SentPacket sent = (SentPacket)current.Value;
				Common.ObjectList frames = sent.GetPacket().GetFrames();
				for (int i = 0; i < frames.Count; i++)
				{
					Frame frame = (Frame)frames[i];
					if (frame is StreamFrame && ((StreamFrame)frame).StreamId == streamId)
					{
						removed.Add(sent);
						sentPackets.Remove(current);
						break;
					}
				}
			}
			return removed;
		}
		private bool ContainsAckEliciting(ObjectList packets)
		{
			for (int i = 0; i < packets.Count; ++i)
			{
				if (((SentPacket)packets[i]).IsAckEliciting) return true;
			}
			return false;
		}
		private async Task LogAckAsync(string header, ObjectList ackedList, ObjectList lostList)
		{
			// Skips building the message when recovery logging is off.
			if (!recovery.Connection.IsRecoveryLogEnabled()) return;
			string message = header;
			message += ", Acked Packets: [" + FormatPacketNumbers(ackedList) + "]";
			message += ", Loss Packets: [" + FormatPacketNumbers(lostList) + "]";
			message += ", UnAcked Packets: [" + FormatPacketNumbers(sentPackets.ToList()) + "]";
			await recovery.LogAsync(message).ConfigureAwait(false);
		}
		private string FormatPacketNumbers(ObjectList packets)
		{
			// Null and empty lists both print as EMPTY.
			if (packets == null || packets.Count == 0) return "EMPTY";
			string result = "";
			for (int i = 0; i < packets.Count; ++i)
			{
				SentPacket sent = (SentPacket)packets[i];
				if (i > 0) result += ",";
				result += sent.PacketNumber.ToString();
			}
			return result;
		}
	}
}
