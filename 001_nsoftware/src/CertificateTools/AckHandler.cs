/*
 * Tracks the packet numbers received in one packet-number space and decides when to send an ACK
 * frame for them. OnPacketReceived records each packet. For ack-eliciting packets, ScheduleAck
 * either queues an ACK at once or arms an alarm. GenerateAck later turns the recorded ranges into
 * an AckFrame and resets the counters. The last sent AckFrame is kept so later arrivals can be
 * checked for landing in its holes or opening a new gap, and LogAckedRanges drops ranges once an
 * ACK for them has gone out.
 */
namespace CertificateTools
{
  internal class AckHandler
  {
    public AckHandler(ReceiveManager receiveManager) { manager = receiveManager; }

    public void OnPacketReceived(Packet p)
    {
      long packetNumber = p.GetPacketNumber();
      // Packets below LowestTrackedPacket are ignored entirely: they are neither recorded nor
      // acknowledged.
      if (packetNumber < LowestTrackedPacket)
      {
        return;
      }
      // This is checked before the ranges change, so it compares against what the last sent ACK
      // reported.
      bool outOfOrder = IsMissingFromLastAck(packetNumber);
      // Using >= lets a repeat of the largest number refresh LargestReceivedTime, which the ACK
      // delay is measured from.
      if (packetNumber >= LargestReceivedPacket)
      {
        LargestReceivedPacket = packetNumber;
        LargestReceivedTime = Asn1Support.ArrayUtil.CurrentTimeMillis();
      }
      bool added = ReceivedRanges.AddPacketNumber(packetNumber);
      bool ackEliciting = p.HasAckElicitingFrame();
      // Only a packet newly added to the ranges makes an ACK needed, yet ScheduleAck still runs
      // for a repeated ack-eliciting packet.
      if (added && ackEliciting) AckNeeded = true;
      if (ackEliciting)
        ScheduleAck(LargestReceivedTime, outOfOrder);
    }

    public void LogAckedRanges(long[] acks) 
    {
      // Ranges are removed even when logging is off; the logging branch only reads the returned
      // list as start,end pairs.
      Asn1Support.ObjectList removed = ReceivedRanges.RemoveRanges(acks);

      if (manager.Context.ShouldLogReceivedPackets())
      {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("Acked Packets: ");
        for (int i = 0; i < removed.Count; i += 2)
        {
          sb.Append("[" + removed[i] + ", " + removed[i + 1] + "]");
        }
        LogState(sb.ToString());
      }
    }

    private void ScheduleAck(long receivedTime, bool outOfOrder)
    {
      // Until one ACK has been sent, every ack-eliciting packet queues one, without counting
      // packets or arming the alarm.
      if (LastSentAck == null)
      {
        // 1nd time, always send ACK
        if (!AckQueued) manager.LogReceive("Queueing ACK because the first packet should be acknowledged.");
        AckQueued = true;
        return;
      }

      if (AckQueued) return;

      // Counts ack-eliciting packets since the last ACK; the second one queues an ACK.
      UnackedPacketCount++;
      if (outOfOrder) 
      {
        // Packet arrived out of order, send ACK immediately
        AckQueued = true;
      }

      if (UnackedPacketCount >= 2)
      {
        manager.LogReceive("Queueing ACK because we have " + UnackedPacketCount + " received after the last ACK");
        AckQueued = true;
      }
      else if (AckAlarmTime == 0)
      {
        // Example: a packet received at 1000 with AckAlarmDelay 25 arms the alarm for 1025, and it
        // stays armed until an ACK goes out.
        AckAlarmTime = receivedTime + AckAlarmDelay;
        manager.LogReceive("Set ACK Alarm to " + AckAlarmTime);
      }

      // A gap appeared after the last ACK
      if (HasNewGap())
      {
        AckQueued = true;
      }

      // A queued ACK makes the alarm unnecessary, so the alarm is cleared even if it was set just
      // above.
      if (AckQueued)
      {
        AckAlarmTime = 0;
      }
    }

    public AckFrame GenerateAck(bool checkTimer)
    {
      if (!AckNeeded) return null;

      long now = Asn1Support.ArrayUtil.CurrentTimeMillis();
      if (checkTimer)
      {
        // With the timer checked, an unqueued ACK goes out only once its alarm is set and has
        // passed, and only that case is logged as a timer expiry. Without checkTimer, any needed
        // ACK is built.
        if (!AckQueued)
        {
          if (AckAlarmTime == 0 || AckAlarmTime > now) return null;
        }

        if (!AckQueued && AckAlarmTime != 0) manager.LogReceive("Sending ACK because the ACK timer expired");
      }

      AckFrame ack = new AckFrame();
      // The time elapsed since the largest packet goes through DecodeAckDelay; for example, 5
      // elapsed with exponent 3 gives 5*1000/8 = 625.
      ack.AckDelay = (int)AckFrame.DecodeAckDelay(now - LargestReceivedTime, AckDelayExponent);
      ack.AckRanges = BuildAckRanges(ack.AckDelay);
      // Kept so IsMissingFromLastAck and HasNewGap can compare later packets against it.
      LastSentAck = ack;

      AckAlarmTime = 0;
      AckQueued = false;
      AckNeeded = false;
      UnackedPacketCount = 0;

      return ack;
    }

    private bool IsMissingFromLastAck(long pn)
    {
      if (LastSentAck == null || pn < LowestTrackedPacket) return false;
      // Example: if the last ACK covered [95,100] and [86,90], packet 92 counts as missing, while
      // 101 does not.
      return pn < LastSentAck.GetLargestAcked() && !LastSentAck.ContainsPacket(pn);
    }

    private bool HasNewGap()
    {
      if (LastSentAck == null) return false;

      PacketRange last = ReceivedRanges.Last();
      if (last == null) return false;

      // The range at the end of ToList is the one BuildAckRanges puts first as the largest.
      // Example: with a last ACK largest of 10, a newest range [12,12] is a new gap, while [11,11]
      // is not, since it continues from 10.
      return last.Start > LastSentAck.GetLargestAcked() + 1 && last.Length() == 1;
    }

    private long[] BuildAckRanges(long ackDelay) 
    {
      if (ReceivedRanges.IsEmpty()) return new long[0];

      Asn1Support.ObjectList ranges = ReceivedRanges.ToList();
      long[] acks = new long[ranges.Count * 2];

      int ind = 0;
      // Walks ToList backwards so the first pair holds the largest packet number, as AckFrame
      // expects.
      for (int i = ranges.Count - 1; i >= 0; --i) 
      {
        PacketRange ran = (PacketRange)ranges[i];
        acks[ind++] = ran.Start;
        acks[ind++] = ran.End;
      }

      int lim = AckFrame.CountFittingRanges(acks, ackDelay);
      // When not every range fits, the lower ranges past the limit are removed from ReceivedRanges
      // so they are not reported again. Example: 5 ranges with a limit of 3 keep 6 values and drop
      // 4, and rest[1] is the top of the highest dropped range.
      if (lim * 2 == acks.Length) return acks;

      long[] ack_ = new long[lim * 2];
      long[] rest = new long[acks.Length - 2 * lim];

      Asn1Support.ArrayUtil.Copy(acks, 0, ack_, 0, lim * 2);
      Asn1Support.ArrayUtil.Copy(acks, lim * 2, rest, 0, acks.Length - lim * 2);
      ReceivedRanges.RemoveRanges(rest);

      manager.LogReceive("The number of Ack ranges are too large, drop the Ack ranges below " + rest[1]);
      return ack_;
    }

    private void LogState(string header) 
    {
      // Avoid string concatenation if not logging
      if (!manager.Context.ShouldLogReceivedPackets()) return;

      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      // An empty header adds no prefix.
      if (header.Length > 0) sb.Append(header + ", ");
      sb.Append("LargestPacketNum: " + LargestReceivedPacket + ", ");
      sb.Append("LargestPacketRecvTime: " + LargestReceivedTime + ", ");

      sb.Append("Packet Num Ranges: ");
      Asn1Support.ObjectList ranges = ReceivedRanges.ToList();
      for (int i = 0; i < ranges.Count; ++i)
      {
        PacketRange val = (PacketRange)ranges[i];
        sb.Append("[" + val.Start + ", " + val.End + "]");
      }

      sb.Append(",");
      manager.LogReceive(sb.ToString());
    }

    internal long AckAlarmDelay;
    internal long LargestReceivedPacket;
    internal long LargestReceivedTime;
    internal long LowestTrackedPacket;
    internal bool AckNeeded;
    internal bool AckQueued;
    internal int UnackedPacketCount;
    /// <summary>
    /// Zero means no alarm is armed; ReceiveManager compares the nonzero values across handlers.
    /// </summary>
    internal long AckAlarmTime;
    internal AckFrame LastSentAck;
    private ReceiveManager manager;
    internal PacketRangeSet ReceivedRanges = new PacketRangeSet();
    /// <summary>
    /// Default exponent used to scale the ACK delay in GenerateAck.
    /// </summary>
    internal int AckDelayExponent = 3;
  }
}
