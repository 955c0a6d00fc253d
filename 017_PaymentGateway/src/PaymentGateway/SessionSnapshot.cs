/*
 * Holds a flat set of mutable public fields as a RecordBase record, with Clone producing a copy.
 */
using System;
using nsoftware.InPay;

namespace PaymentGateway {
  sealed class SessionSnapshot : RecordBase {
    /// <summary>
    /// MemberwiseClone copies shallowly, so a clone shares the Payload, Signature and Checksum
    /// arrays and the Header and Footer lists with its source, and in-place changes show in both.
    /// </summary>
    public override Object Clone() { return this.MemberwiseClone(); }
    public String Title = "";
    public String Name = "";
    public int Priority = 0;
    public byte[] Payload = Buffers.Empty;
    public long CreatedTicks = 0;
    public long StartTicks = 0;
    public long EndTicks = 0;
    public long Flags = 0;
    public LineItemList Header = new LineItemList();
    public LineItemList Footer = new LineItemList();
    public bool IsLocked = false;
    public int RetryCount = 0;
    public byte[] Signature = Buffers.Empty;
    public byte[] Checksum = Buffers.Empty;
  }
}
