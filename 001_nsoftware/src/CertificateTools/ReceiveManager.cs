/*
 * Routes received packets to one AckHandler per packet type (0, 1 and 2) and exposes their ACK
 * generation, alarm deadlines and post-send cleanup to the connection. After each packet, that
 * handler's largest received number is passed to the TLS session.
 */
using System.Security.Cryptography;

namespace CertificateTools
{
  internal class ReceiveManager
  {
    public ReceiveManager(QuicConnection connection) 
    {
      Context = connection;
      handlers[0] = new AckHandler(this);
      handlers[1] = new AckHandler(this);
      handlers[2] = new AckHandler(this);
    }

    public void ReceivePacket(Packet packet)
    {
      // Packets with a negative type are dropped without being recorded.
      if (packet.GetPacketType() < 0) return;

      handlers[packet.GetPacketType()].OnPacketReceived(packet);
      Context.GetTlsSession().UpdateLargestReceived(packet.GetPacketType(), false, handlers[packet.GetPacketType()].LargestReceivedPacket);
    }

    public AckFrame GenerateAck(int level, bool checkTimer) { return handlers[level].GenerateAck(checkTimer); }

    /// <summary>
    /// Returns the earliest nonzero alarm across the three handlers, or 0 when none is armed; for
    /// example, 0, 1500 and 1200 give 1200.
    /// </summary>
    public long GetEarliestAckDeadline() 
    {
      long initial = handlers[0].AckAlarmTime;
      long handshake = handlers[1].AckAlarmTime;
      long application = handlers[2].AckAlarmTime;
      long min = long.MaxValue;
      if (initial > 0 && initial < min)    min = initial;
      if (handshake > 0 && handshake < min)  min = handshake;
      if (application > 0 && application < min) min = application;
      if (min != long.MaxValue) return min;
      return 0;
    }

    /// <summary>
    /// Follows GenerateAck for the same level: the ranges just sent are removed from that handler's
    /// record.
    /// </summary>
    public void OnAckSent(int level, AckFrame ack)
    {
      handlers[level].LogAckedRanges(ack.AckRanges);
    }

    public void LogReceive(string s) { Context.LogDebug("[Receive Manager] " + s); }
    internal QuicConnection Context;

    AckHandler[] handlers = new AckHandler[3];
  }
}
