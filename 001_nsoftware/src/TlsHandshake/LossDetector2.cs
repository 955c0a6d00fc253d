using System;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
  internal class LossDetector2 {
    private const int InitialSpace = 0;
    private const int HandshakeSpace = 1;
    private const int AppSpace = 2;

    public long SmoothedRttTicks;
    public long MinRttTicks;
    public long LastSentTime;

    internal QuicConnection Connection;
    internal RttEstimator Rtt;
    internal int PtoCount = 0; // PTO回数-->PTO計算方式
    internal long LossTimerDeadline;
    private LossDetector[] lossDetectors = new LossDetector[3];

    public LossDetector2(QuicConnection conn) {
      this.Connection = conn;
      this.Rtt = Connection.GetCryptoState();
      this.lossDetectors[InitialSpace] = new LossDetector(this);
      this.lossDetectors[HandshakeSpace] = new LossDetector(this);
      this.lossDetectors[AppSpace] = new LossDetector(this);
    }

    // RFC9002 A.7. On Sending a Packet
    public async Task SendProbeAsync(QuicPacket space) {
      // The value from GetTokenLength indexes the three per-space detectors, so it must be 0, 1 or
      // 2. A negative value skips tracking entirely.
      if (space.ContainsAckEliciting() && space.GetTokenLength() >= 0) { // optimization
        await this.lossDetectors[space.GetTokenLength()].SendPacketAsync(space).ConfigureAwait(false);
        if (space.RequiresAcknowledgement()) { // optimization
          await this.SetLossTimerAsync().ConfigureAwait(false);
        }
      }
    }

    public async Task SendOnSpaceAsync(int pnSpaceId, AckFrame frame, long pnOffset) {
      // Only a true result from ProcessAckAsync notifies the connection ids and rearms the timer.
      if (await this.lossDetectors[pnSpaceId].ProcessAckAsync(frame, pnOffset).ConfigureAwait(false)) {
        this.Connection.GetConnectionIds().OnPacketAcked(pnSpaceId, true, lossDetectors[pnSpaceId].LargestAckedPacketNum);

        // RFC9002 A.6. On Receiving a Datagram --> Clear PTO count if any
        if (this.Connection.ShouldSendAck()) {
          // Clearing PtoCount drops the backoff multiplier back to 1.
          PtoCount = 0;
        }

        await this.SetLossTimerAsync().ConfigureAwait(false);
      }
    }

    public bool ContainsPacket(int pnSpaceId, long ackedPn) {
      return this.lossDetectors[pnSpaceId].ShouldAcceptPacket(ackedPn);
    }

    public SentPacket GetSentPackets(int pnspaceid) {
      return this.lossDetectors[pnspaceid].DequeueInFlight();
    }

    // 1RTT, anti-amp + PTO前にPackage送信可能

    // See RFC9002 A.8.  Setting the Loss Detection Timer
    public async Task SetLossTimerAsync() {
      long earliestLossTime = GetEarliestLossTime()[0];
      if (earliestLossTime != 0) { // If packets sent prior to the largest acknowledged packet cannot yet be declared lost, then the timer is set to expire when the earliest unacknowledged packet is expected to be declared lost. 
        this.LossTimerDeadline = earliestLossTime;
        if (this.Connection.CanSendKeyUpdate()) {
          await this.LogAsync($"Update the LossDetectionTimer to {this.LossTimerDeadline.ToString()}" + "(Time Threshold Loss Detection)").ConfigureAwait(false);
        }
        return;
      } else { // PTO Loss Detection

        // Returning here keeps GetPtoTimeAndSpace from being reached in the one state where it
        // throws.
        if (!this.HasPacketsInFlight() && this.Connection.ShouldSendAck()) {
          // Arm PTO from now when there are no inflight packets
          this.LossTimerDeadline = 0;
          return;
        }

        long[] ptoResult = this.GetPtoTimeAndSpace();
        this.LossTimerDeadline = ptoResult[0];
        if (this.Connection.CanSendKeyUpdate()) {
          await this.LogAsync($"Update the LossDetectionTimer to {this.LossTimerDeadline.ToString()}" + "(PTO count(" + PtoCount.ToString() + "))").ConfigureAwait(false);
        }
      }
    }

    // RFC9002 A.9 - On Timeout
    public async Task OnLossDetectionTimeoutAsync() {
      long[] getEarliestLossTimeResult = this.GetEarliestLossTime();
      long earliestLossTime = getEarliestLossTimeResult[0];
      int earliestLossPacketPNsapce = (int)getEarliestLossTimeResult[1];
      if (earliestLossTime != 0) {
        // Time threshold loss Detection - 送信済みパケットのロス時間スレッショルドが超えた場合
        ObjectList lossPackets = await this.lossDetectors[earliestLossPacketPNsapce].DetectLostPacketsAsync().ConfigureAwait(false);
        // A non-zero loss time means some packet was due to be declared lost, so an empty result
        // breaks that rule.
        if (lossPackets.Count == 0) {
          throw new MailException("BUG: lossPackets.size() == 0");
        }

        // 即时，loss packets -> Re-TX queue
        await this.Connection.SendFramesAsync(lossPackets).ConfigureAwait(false);
        if (this.Connection.CanSendKeyUpdate()) {
          await this.LogAsync($"Packets lost detected, Reason: Time threshold exceed.").ConfigureAwait(false);
        }

        // Time-threshold losses return before the PtoCount increment, so they never extend the
        // backoff.
        await this.SetLossTimerAsync().ConfigureAwait(false);
        return;
      } else if (!this.HasPacketsInFlight()) {
        // PTO時の対応
        if (this.Connection.ShouldSendAck()) {
          throw new MailException("BUG: peerCompletedAddressValidation");
        }

        // SendDataReq + 1 Packet
        if (this.IsHandshakeSpaceReady()) {
          await this.Connection.ScheduleRetransmitAsync(HandshakeSpace, false).ConfigureAwait(false);
        } else {
          await this.Connection.ScheduleRetransmitAsync(InitialSpace, false).ConfigureAwait(false);
        }
      } else {
        if (this.Connection.CanSendKeyUpdate()) {
          await this.LogAsync("PTO timeout, Try to send one/two more packets").ConfigureAwait(false);
        }
        long[] ptoResult = this.GetPtoTimeAndSpace();
        await this.Connection.ScheduleRetransmitAsync((int)ptoResult[1], true).ConfigureAwait(false);
      }

      // Set Alarm to TmWorker
      this.PtoCount = this.PtoCount + 1; // RFC9002 A.9 PTO加算
      await this.SetLossTimerAsync().ConfigureAwait(false); // 次のLossDetectionTimerを再度アラームする
    }

    public async Task<ObjectList> DiscardSpaceAsync(int pnSpaceId) {
      // The application space is never discarded; only Initial and Handshake can be.
      if (pnSpaceId == AppSpace) {
        throw new MailException("BUG: discard APP Packet Number Space");
      }
      LossDetector detector = this.lossDetectors[pnSpaceId];
      // The list is copied before being replaced, so the caller still receives the packets that
      // were dropped.
      ObjectList discarded = detector.sentPackets.ToList();
      detector.sentPackets = new OrderedList();
      // Zeroing both times keeps this space out of the loss-time and PTO calculations.
      detector.LastInFlightSendTime = 0;
      detector.EarliestLossTime = 0;
      // Discarding a space restarts backoff before the timer is rearmed.
      this.PtoCount = 0;
      await this.SetLossTimerAsync().ConfigureAwait(false);
      return discarded;
    }

    // RFC9002 Timer-Based Loss Detection
    private long[] GetEarliestLossTime() {
      int thePnSpaceId = 0;
      long lossTimeOfPnSpace_Initial = this.lossDetectors[InitialSpace].EarliestLossTime;
      LossDetector lossStateOf_Handshake = this.lossDetectors[HandshakeSpace];
      // minimum time over Handshake pn-space
      if (lossTimeOfPnSpace_Initial == 0 || (lossStateOf_Handshake.EarliestLossTime != 0 && lossStateOf_Handshake.EarliestLossTime < lossTimeOfPnSpace_Initial)) {
        thePnSpaceId = HandshakeSpace;
        lossTimeOfPnSpace_Initial = lossStateOf_Handshake.EarliestLossTime;
      }

      LossDetector lossStateOf_App = this.lossDetectors[AppSpace];
      // minimum time over App pn-space
      if (lossTimeOfPnSpace_Initial == 0 || (lossStateOf_App.EarliestLossTime != 0 && lossStateOf_App.EarliestLossTime < lossTimeOfPnSpace_Initial)) {
        thePnSpaceId = AppSpace;
        lossTimeOfPnSpace_Initial = lossStateOf_App.EarliestLossTime;
      }

      // The space id travels as a long in the pair and is cast back to int by callers.
      return new long[2] { lossTimeOfPnSpace_Initial, thePnSpaceId };
    }


    private long[] GetPtoTimeAndSpace() { // RFC9002 PTO計算
      LossDetector initialSpaceLoss = this.lossDetectors[InitialSpace];
      LossDetector handSpaceLoss = this.lossDetectors[HandshakeSpace];
      LossDetector appSpaceLoss = this.lossDetectors[AppSpace];

      // The probe timeout doubles with each consecutive PTO: a base of 250 with PtoCount 2 gives
      // 250 * 4 = 1000.
      long timeoutOffset = this.Rtt.GetProbeTimeout(0) * (1 << this.PtoCount);

      if (!this.HasPacketsInFlight()) {
        // Anti-Amp上限途中の場合
        //    Client:Send Initial Packet
        //    Server:1RTT Packet
        if (this.Connection.ShouldSendAck()) {
          throw new MailException("BUG: peerCompletedAddressValidation");
        };
        //    We need to arm the timer even though we don't know when anti amp came
        if (this.IsHandshakeSpaceReady()) {
          return new long[2] { Clock.Now() + timeoutOffset, HandshakeSpace };
        } else {
          return new long[2] { Clock.Now() + timeoutOffset, InitialSpace };
        }
      }

      // exist unacknowlaged RetransmitOf
      //      The PTO for an ACK-eliciting packet is computed by taking the PTO value
      // and adding the max_ack_delay to account for the maximum time by
      // which the data receiver can delay sending an ACK.//参照RFC9002 A.8
      long earliestPtoTime = 0;
      int theTimeoutOffsetPnSpace = 0;

      // Initial Packet Number Space
      if (initialSpaceLoss.HasSentPackets()) {
        // A space's PTO deadline is its last in-flight send plus the backed-off offset. A last
        // send of 1000 with an offset of 500 gives 1500.
        long thePtoTimeOfInitialPnSpace = initialSpaceLoss.LastInFlightSendTime + timeoutOffset;

        // Zero marks that no candidate is chosen yet. The strict comparison lets the earlier space
        // win ties.
        if (earliestPtoTime == 0 || (thePtoTimeOfInitialPnSpace > 0 && thePtoTimeOfInitialPnSpace < earliestPtoTime)) {
          earliestPtoTime = thePtoTimeOfInitialPnSpace;
          theTimeoutOffsetPnSpace = InitialSpace;
        }
      }

      // Handshake Packet Number Space
      if (handSpaceLoss.HasSentPackets()) {
        long thePtoTimeOfHandSpace = handSpaceLoss.LastInFlightSendTime + timeoutOffset;

        if (earliestPtoTime == 0 || (thePtoTimeOfHandSpace > 0 && thePtoTimeOfHandSpace < earliestPtoTime)) {
          earliestPtoTime = thePtoTimeOfHandSpace;
          theTimeoutOffsetPnSpace = HandshakeSpace;
        }
      }

      // Application Data Packet Number Space
      if (this.Connection.IsHandshakeComplete() && appSpaceLoss.HasSentPackets()) {
        // AppData space (also handshake-done confirmation)
        long thePtoTimeOfAppSpace = appSpaceLoss.LastInFlightSendTime + timeoutOffset + (this.Connection.GetLocalSettings().MaxAckDelay * (1 << this.PtoCount));

        if (earliestPtoTime == 0 || (thePtoTimeOfAppSpace > 0 && thePtoTimeOfAppSpace < earliestPtoTime)) {
          earliestPtoTime = thePtoTimeOfAppSpace;
          theTimeoutOffsetPnSpace = AppSpace;
        }
      }

      return new long[2] { earliestPtoTime, theTimeoutOffsetPnSpace };
    }

    // Anti-Amp上限に達した可能性がある
    // RFC9001 4.11. 処理中のクリプトデータがなくなったとき、Initialパケット番号空間とハンドシェイクパケット番号空間は破棄される
    // ServerSendするもの0の場合、Initial Package
    // クライアントが送信するものが存在しない場合(ハンドシェイク未完了)，Handshake Packageでanti-amp解除できるとPTO送信可能,anti-ampは<1522+Credit
    // SentQueueに何もない場合は、handshake Packageはすでに送信完了
    private bool IsHandshakeSpaceReady() {
      return this.Connection.GetConnectionIds().GetHandshakeReceiveKey() != null || this.Connection.GetConnectionIds().GetHandshakeSendKey() != null; // ---- HandShake Package送信済み
    }

    // has unacknowledged RetransmitOf in at least one pn space
    public bool HasPacketsInFlight() {
      return this.lossDetectors[InitialSpace].HasSentPackets() || this.lossDetectors[HandshakeSpace].HasSentPackets() || this.lossDetectors[AppSpace].HasSentPackets();
    }


    /// <summary>
    /// Only the application space is consulted here.
    /// </summary>
    public ObjectList GetLostPacketsBefore(long pn) {
      return this.lossDetectors[AppSpace].RemovePacketsWithStreamId(pn);
    }

    public async Task LogAsync(string msg) {
      await this.Connection.SendPingAsync($"[Send Manager] {msg}").ConfigureAwait(false);
    }

  }
}
