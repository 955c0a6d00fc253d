namespace TlsHandshake {
	/// <summary>
	/// Tracks received packet numbers for one packet space and decides when to build an ACK frame,
	/// from a packet count, a delay alarm and gap detection.
	/// </summary>
	internal class AckManager {
		private PacketSpaceScheduler scheduler;
		internal long AckDelay;
		internal long LargestPacketNum;
		internal long LargestPacketRecvTime;
		internal long LowestValidPacketNum;
		internal bool AckNeeded;
		internal bool AckImmediate;
		internal ReceivedPacketHistory receivedPackets = new ReceivedPacketHistory();
		internal int PacketsSinceAck;
		/// <summary>
		/// Zero means no alarm is armed; otherwise it is the clock time at which a delayed ACK
		/// becomes due.
		/// </summary>
		internal long AckAlarm;
		internal int AckDelayExponent = 3;
		internal AckFrame LastAckFrame;
		public AckManager(PacketSpaceScheduler scheduler) {
            this.scheduler = scheduler;
        }
		public async System.Threading.Tasks.Task ProcessPacketAsync(QuicPacket packet) {
			long packetNum = packet.GetPacketNumber();
			// Packets numbered below LowestValidPacketNum are ignored entirely.
			if (packetNum >= LowestValidPacketNum) {
				// Checked before the history changes, so it compares against the last ACK that was
				// sent.
				bool wasMissing = IsPreviouslyMissing(packetNum);
				if (packetNum >= LargestPacketNum) {
					LargestPacketNum = packetNum;
					LargestPacketRecvTime = Common.Clock.Now();
				}
				bool isNew = receivedPackets.Add(packetNum);
				bool ackEliciting = packet.ContainsAckEliciting();
				// A duplicate ack-eliciting packet does not set AckNeeded, but it still goes
				// through QueueAckAsync below.
				if (isNew && ackEliciting) {
					AckNeeded = true;
				}
				if (ackEliciting) {
					await QueueAckAsync(LargestPacketRecvTime, wasMissing).ConfigureAwait(false);
				}
			}
		}
		public async System.Threading.Tasks.Task AckPacketsAsync(long[] packets) {
			// RemoveRanges returns flat start/end pairs, which is why the loop steps by two.
			Common.ObjectList removed = receivedPackets.RemoveRanges(packets);
			if (scheduler.ActiveConnection.IsLogEnabled()) {
				System.Text.StringBuilder message = new System.Text.StringBuilder();
				message.Append("Acked Packets: ");
				for (int i = 0; i < removed.Count; i += 2) {
					message.Append("[" + removed[i]?.ToString() + ", " + removed[i + 1]?.ToString() + "]");
				}
				await LogAckAsync(message.ToString()).ConfigureAwait(false);
			}
		}
		private async System.Threading.Tasks.Task QueueAckAsync(long receiveTime, bool immediateAck) {
			// Before any ACK has been sent, the first ack-eliciting packet always makes the ACK
			// immediate.
			if (LastAckFrame == null) {
				if (!AckImmediate) {
					await scheduler.LogAsync("Queueing ACK because the first packet should be acknowledged.").ConfigureAwait(false);
				}
				AckImmediate = true;
			} else {
				// Once immediate, nothing more can change the decision until SendAckAsync resets
				// the state.
				if (AckImmediate) {
					return;
				}
				PacketsSinceAck++;
				if (immediateAck) {
					AckImmediate = true;
				}
				// For example, the first packet after an ACK arms the alarm, and the second forces
				// an immediate ACK.
				if (PacketsSinceAck >= 2) {
					await scheduler.LogAsync("Queueing ACK because we have " + PacketsSinceAck.ToString() + " received after the last ACK").ConfigureAwait(false);
					AckImmediate = true;
				} else if (AckAlarm == 0) {
					// The alarm is armed only once per ACK cycle, so later packets do not push it
					// back.
					AckAlarm = receiveTime + AckDelay;
					await scheduler.LogAsync("Set ACK Alarm to " + AckAlarm.ToString()).ConfigureAwait(false);
				}
				if (HasNewMissingPackets()) {
					AckImmediate = true;
				}
				// An immediate ACK does not need the delay alarm, so it is cleared.
				if (AckImmediate) {
					AckAlarm = 0;
				}
			}
		}
		public async System.Threading.Tasks.Task<AckFrame> SendAckAsync(bool waitForTimer) {
			AckFrame result;
			if (!AckNeeded) {
				result = null;
			} else {
				long now = Common.Clock.Now();
				// Without waitForTimer a pending ACK is sent at once; with it, the ACK is sent
				// only when immediate or when the armed alarm has passed.
				if (!waitForTimer || AckImmediate || AckAlarm != 0 && AckAlarm <= now) {
					if (waitForTimer && !AckImmediate && AckAlarm != 0) {
						await scheduler.LogAsync("Sending ACK because the ACK timer expired").ConfigureAwait(false);
					}
					AckFrame frame = new AckFrame();
					// The time since the largest packet arrived goes through
					// AckFrame.DecodeAckDelay with AckDelayExponent (3 by default), and the result
					// is truncated to int.
					frame.AckDelay = (int) AckFrame.DecodeAckDelay(now - LargestPacketRecvTime, AckDelayExponent);
					AckFrame pending = frame;
					long[] ranges = await GetAckRangesAsync(frame.AckDelay).ConfigureAwait(false);
					pending.AckRanges = ranges;
					// Every ACK trigger is reset here, and the new frame becomes the baseline for
					// the gap checks.
					LastAckFrame = frame;
					AckAlarm = 0;
					AckImmediate = false;
					AckNeeded = false;
					PacketsSinceAck = 0;
					result = frame;
				} else {
					result = null;
				}
			}
			return result;
		}
		private bool IsPreviouslyMissing(long packetNum) {
			if (LastAckFrame == null || packetNum < LowestValidPacketNum) {
				return false;
			}
			// For example, if the last ACK's largest number was 10 and 7 was not in it, a late 7
			// returns true.
			return packetNum < LastAckFrame.GetLargestAcknowledged() && !LastAckFrame.ContainsPacketNumber(packetNum);
		}
		private bool HasNewMissingPackets() {
			if (LastAckFrame == null) {
				return false;
			}
			AckRange range = receivedPackets.GetLastRange();
			// A lone new range past the last ACK signals a gap. For example, if 10 was last acked
			// and the newest range is [12,12], then 11 is missing.
			return range != null && range.Start > LastAckFrame.GetLargestAcknowledged() + 1 && range.GetLength() == 1;
		}
		private async System.Threading.Tasks.Task<long[]> GetAckRangesAsync(long budget) {
			long[] result;
			if (receivedPackets.IsEmpty()) {
				result = new long[0];
			} else {
				Common.ObjectList ranges = receivedPackets.GetRanges();
				long[] allRanges = new long[ranges.Count * 2];
				int position = 0;
				// The ranges are walked from the last to the first, which reverses the order
				// GetRanges returns.
				for (int i = ranges.Count - 1; i >= 0; i--) {
					AckRange range = (AckRange) ranges[i];
					allRanges[position++] = range.Start;
					allRanges[position++] = range.End;
				}
				// The encoded ACK delay is passed as the budget that limits how many ranges fit.
				int fitting = AckFrame.CountRangesFitting(allRanges, budget);
				if (fitting * 2 == allRanges.Length) {
					result = allRanges;
				} else {
					long[] kept = new long[fitting * 2];
					long[] dropped = new long[allRanges.Length - 2 * fitting];
					System.Array.Copy(allRanges, 0, kept, 0, fitting * 2);
					System.Array.Copy(allRanges, fitting * 2, dropped, 0, allRanges.Length - fitting * 2);
					// Ranges that do not fit are removed from the history, so they are not
					// reported in later ACKs. dropped[1] is the end of the first dropped range.
					receivedPackets.RemoveRanges(dropped);
					await scheduler.LogAsync("The number of Ack ranges are too large, drop the Ack ranges below " + dropped[1].ToString()).ConfigureAwait(false);
					result = kept;
				}
			}
			return result;
		}
		private async System.Threading.Tasks.Task LogAckAsync(string prefix) {
			if (scheduler.ActiveConnection.IsLogEnabled()) {
				System.Text.StringBuilder message = new System.Text.StringBuilder();
				// An empty prefix adds no leading separator.
				if (prefix.Length > 0) {
					message.Append(prefix + ", ");
				}
				message.Append("LargestPacketNum: " + LargestPacketNum.ToString() + ", ");
				message.Append("LargestPacketRecvTime: " + LargestPacketRecvTime.ToString() + ", ");
				message.Append("Packet Num Ranges: ");
				Common.ObjectList ranges = receivedPackets.GetRanges();
				for (int i = 0; i < ranges.Count; i++) {
					AckRange range = (AckRange) ranges[i];
					message.Append("[" + range.Start.ToString() + ", " + range.End.ToString() + "]");
				}
				message.Append(",");
				await scheduler.LogAsync(message.ToString()).ConfigureAwait(false);
			}
		}
	}
}
