/*
 * Models QUIC frames: Frame2 holds the frame type constants and a factory, and one subclass per
 * frame type reads and writes its own fields. ParseFrames reads one type byte at a time, lets
 * CreateFrame pick the subclass, and has it consume its fields with ReadPayload, so ReadPayload
 * always starts just after the type byte. WritePayload goes the other way and, in most subclasses,
 * writes the type byte first, so GetEncodedLength counts that byte. AckFrame also supplies the
 * range arithmetic and size estimate used when building ACKs, and ConnectionCloseFrame turns error
 * codes into text.
 */
using System;
using System.ComponentModel;

namespace CertificateTools
{
  /// <summary>
  /// Base frame. An unrecognised type gets an instance of this class itself, which reads and writes
  /// nothing and counts as ack-eliciting.
  /// </summary>
  internal class Frame2
  {

    public const int PaddingFrameType = 0x00;
    public const int PingFrameType = 0x01;
    public const int AckFrameType = 0x02;
    public const int AckEcnFrameType = 0x03;
    public const int ResetStreamFrameType = 0x04;
    public const int StopSendingFrameType = 0x05;
    public const int CryptoFrameType = 0x06;
    public const int NewTokenFrameType = 0x07;
    public const int StreamFrameType = 0x08;
    public const int MaxDataFrameType = 0x10;
    public const int MaxStreamDataFrameType = 0x11;
    public const int MaxStreamsBidiFrameType = 0x12;
    public const int MaxStreamsUniFrameType = 0x13;
    public const int DataBlockedFrameType = 0x14;
    public const int StreamDataBlockedFrameType = 0x15;
    public const int StreamsBlockedBidiFrameType = 0x16;
    public const int StreamsBlockedUniFrameType = 0x17;
    public const int NewConnectionIdFrameType = 0x18;
    public const int RetireConnectionIdFrameType = 0x19;
    public const int PathChallengeFrameType = 0x1a;
    public const int PathResponseFrameType = 0x1b;
    public const int QuicConnectionCloseFrameType = 0x1c;
    public const int ApplicationConnectionCloseFrameType = 0x1d;
    public const int HandshakeDoneFrameType = 0x1e;

    public int GetWireType() { return WireType; }
    /// <summary>
    /// Every frame is ack-eliciting unless a subclass overrides this; padding, ACK and
    /// connection-close frames return false.
    /// </summary>
    public virtual bool IsAckEliciting() { return true; }
    public virtual void ReadPayload(PacketBuffer data) {}
    public virtual void WritePayload(PacketBuffer data) {}
    public virtual string ToLogString() { return ""; }

    /// <summary>
    /// Measures a frame by encoding it into a scratch buffer; for subclasses that write their type
    /// byte, that byte is included.
    /// </summary>
    public virtual int GetEncodedLength() 
    {
      PacketBuffer data = new PacketBuffer();
      WritePayload(data);
      return data.GetLength();
    }

    // This is without frame type
    public static Frame2 CreateFrame(int type)
    {
      // Every listed type maps to a subclass, and any other value gets a bare Frame2.
      Frame2 frame = null;
      switch (type)
      {
      case PaddingFrameType:  frame = new PaddingFrame();  break;
      case PingFrameType:     frame = new PingFrame();     break;
      case AckFrameType:
      case AckEcnFrameType:  frame = new AckFrame();   break;
      case ResetStreamFrameType:  frame = new ResetStreamFrame();  break;
      case StopSendingFrameType:  frame = new StopSendingFrame();  break;
      case CryptoFrameType:        frame = new CryptoFrame();  break;
      case NewTokenFrameType:     frame = new NewTokenFrame();  break;
      // Types 0x08 to 0x0f are all STREAM frames; the low three bits are flags that StreamFrame
      // reads back from WireType.
      case StreamFrameType:
      case 0x09:
      case 0x0a:
      case 0x0b:
      case 0x0c:
      case 0x0d:
      case 0x0e:
      case 0x0f:
                      frame = new StreamFrame();  break;
      case MaxDataFrameType:    frame = new MaxDataFrame();    break;
      case MaxStreamDataFrameType:	frame = new MaxStreamDataFrame();    break;
      case MaxStreamsBidiFrameType:
      case MaxStreamsUniFrameType:
                           frame = new MaxStreamsFrame();     break;
      case DataBlockedFrameType:    frame = new DataBlockedFrame();    break;
      case StreamDataBlockedFrameType:  frame = new StreamDataBlockedFrame();       break;
      case StreamsBlockedBidiFrameType:
      case StreamsBlockedUniFrameType:
                                  frame = new StreamsBlockedFrame();        break;
      case NewConnectionIdFrameType:    frame = new NewConnectionIdFrame();      break;
      case RetireConnectionIdFrameType: frame = new RetireConnectionIdFrame();      break;
      case PathChallengeFrameType:	   frame = new PathChallengeFrame();      break;
      case PathResponseFrameType:	   frame = new PathResponseFrame();      break;
      case ApplicationConnectionCloseFrameType: frame = new ConnectionCloseFrame(ApplicationConnectionCloseFrameType);  break;
      case QuicConnectionCloseFrameType:     frame = new ConnectionCloseFrame(QuicConnectionCloseFrameType);      break;
      case HandshakeDoneFrameType:       frame = new HandshakeDoneFrame();                         break;
      default:
        frame = new Frame2();  break;  // Base class, just in case there are unrecognized frame types.
      }

      // Overwrites whatever type the constructor set, so the STREAM flag bits, the unidirectional
      // MAX_STREAMS and STREAMS_BLOCKED variants, and ACK with ECN (0x03) survive for ReadPayload
      // to act on.
      frame.WireType = type;
      return frame;
    }

    public static Asn1Support.ObjectList ParseFrames(byte[] dataBytes)
    {
      Asn1Support.ObjectList frames = new Asn1Support.ObjectList();
      PacketBuffer data = new PacketBuffer(dataBytes);
      // Reads until the buffer is empty, and an empty array yields an empty list. A bare Frame2
      // consumes no payload, so after an unknown type the next byte is read as another frame type.
      while (data.GetRemaining() > 0)
      {
        // Only one byte is read for the type, so only single-byte types can be parsed.
        int frameType = data.ReadByte();
        Frame2 frame = CreateFrame(frameType);
        frame.ReadPayload(data);
        frames.Add(frame);
      }
      return frames;
    }
    /// <summary>
    /// Stays -1 until a constructor or CreateFrame assigns it.
    /// </summary>
    protected internal int WireType = -1;
  }


  internal class PaddingFrame : Frame2
  {
    public PaddingFrame() 
    {
      PaddingLength = 1;
      WireType = PaddingFrameType;
    }
    public PaddingFrame(int count) 
    {
      PaddingLength = count;
      WireType = PaddingFrameType;
    }

    public override bool IsAckEliciting() { return false; }
    public override void ReadPayload(PacketBuffer data)
    {
      // Called after ParseFrames has consumed the first zero as the type byte, so only the zeros
      // after it are counted. Example: four zeros followed by 0x01 give PaddingLength 3 and leave
      // the position on 0x01.
      int index = data.GetPosition();
      int topIndex = index;
      for (; topIndex < data.GetLength() && data.GetByteAt(topIndex) == 0; ++topIndex){}
      data.SetPosition(topIndex);
      PaddingLength = topIndex - index;
    }
    public override void WritePayload(PacketBuffer data)
    {
      // Writes PaddingLength zero bytes with no separate type byte, since the padding type is
      // itself zero.
      byte[] zeroes = new byte[PaddingLength];
      for (int i = 0; i < zeroes.Length; ++i)
        zeroes[i] = 0;
      data.WriteBytes(zeroes);
    }

    public override string ToLogString() { return "PADDING: (" + PaddingLength + ")"; }

    public int PaddingLength;
  }


  internal class PingFrame : Frame2
  {
    /// <summary>
    /// A PING carries no fields, so reading relies on the base ReadPayload consuming nothing.
    /// </summary>
    public PingFrame() { WireType = PingFrameType; }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
    }
    public override string ToLogString() { return "PING:"; }
  }


  /// <summary>
  /// AckRanges holds [low, high] pairs with the highest pair first, so AckRanges[1] is the largest
  /// acknowledged number and the last pair holds the smallest.
  /// </summary>
  internal class AckFrame : Frame2
  {
    public AckFrame() { WireType = AckFrameType; }
    public override bool IsAckEliciting() { return false; }
    public override void ReadPayload(PacketBuffer data)
    {
      long largestPN = data.ReadVarInt();
      AckDelay = (int)data.ReadVarInt();
      // The range count excludes the first range, which is read separately just below.
      long rangeCount = data.ReadVarInt();
      // Each additional range takes at least two bytes (gap and range length)
      if (rangeCount < 0 || rangeCount > data.GetRemaining() / 2)
        throw new NativeException(-1, "Invalid ACK range count: " + rangeCount);
      int ackRangeCount = (int)rangeCount;
      int firstRange = (int)data.ReadVarInt();
      AckRanges = new long[2 + ackRangeCount * 2];

      // Example: largest 100 and first range 5 give the pair [95, 100].
      long packetNumCursor = largestPN - firstRange;
      AckRanges[0] = packetNumCursor;
      AckRanges[1] = largestPN;
      for (int i = 1; i <= ackRangeCount; i++)
      {
        int gap = (int)data.ReadVarInt();
        int ackRange = (int)data.ReadVarInt();
        // Each gap and range are relative to the low end of the previous pair. Example: after
        // [95,100], gap 3 and range 4 give largest 95-3-2 = 90 and the pair [86, 90], leaving 91
        // to 94 unacknowledged.
        largestPN = packetNumCursor - gap - 2;
        packetNumCursor = largestPN - ackRange;
        AckRanges[i * 2]     = packetNumCursor;
        AckRanges[i * 2 + 1] = largestPN;
      }
      // ACK with ECN carries three extra counts; they are read only to advance the position and
      // are then discarded.
      if (WireType == AckEcnFrameType)
      {
        data.ReadVarInt();
        data.ReadVarInt();
        data.ReadVarInt();
      }
    }

    public override void WritePayload(PacketBuffer data)
    {
      // Always writes type 0x02, even for a frame parsed as ACK with ECN, so no ECN counts are
      // written. AckRanges must hold at least one pair.
      data.WriteUInt8(AckFrameType);
      data.WriteVarInt(this.AckRanges[1]);
      data.WriteVarInt(AckDelay);
      // The count excludes the first pair, which is encoded as the largest number minus its low
      // end.
      data.WriteVarInt(AckRanges.Length / 2 - 1);
      data.WriteVarInt((int)(this.AckRanges[1] - this.AckRanges[0]));
      for (int i = 2; i < this.AckRanges.Length; i += 2)
      {
        // Inverse of ReadPayload: for [95,100] then [86,90], the gap is 95 - 90 - 2 = 3 and the
        // range is 90 - 86 = 4.
        long gap = this.AckRanges[i-2] - this.AckRanges[i+1] - 2;
        long ackRange = this.AckRanges[i+1] - this.AckRanges[i+0];
        data.WriteVarInt(gap);
        data.WriteVarInt(ackRange);
      }
    }

    public override string ToLogString() 
    {
      string strRanges = "";
      if (AckRanges.Length > 0)
      {
        for (int i = 0; i < AckRanges.Length; i += 2)
          strRanges += "[" + this.AckRanges[i] + "," + this.AckRanges[i + 1] + "] ";
      }
      return "ACK: (AckDelay: " + AckDelay + ", AckRangeCount:" + (this.AckRanges.Length / 2) + ", AckRanges:" + strRanges + ")";
    }

    /// <summary>
    /// Estimates the encoded size pair by pair and returns how many leading pairs fit before the
    /// estimate reaches 1200 bytes; the first pair always counts. Example: largest 100, delay 625
    /// and first range 5 start at 1 + 2 + 2 + 8 + 1 = 14 bytes.
    /// </summary>
    public static int CountFittingRanges(long[] ackRanges, long ackDelay)
    {
      int ackSize = 1 // Frame type
                  + PacketBuffer.GetVarIntLength(ackRanges[1]) // Largest Ack
                  + PacketBuffer.GetVarIntLength(ackDelay)
                  + 8 // Some initial space for count, first range, etc.
                  + PacketBuffer.GetVarIntLength((int)(ackRanges[1] - ackRanges[0])); // First Ack Range
      int ranges = 1;

      for (int i = 2; i < ackRanges.Length; i += 2)
      {
        long gap = ackRanges[i - 2] - ackRanges[i + 1] - 2;
        long ackRange = ackRanges[i + 1] - ackRanges[i + 0];
        ackSize += PacketBuffer.GetVarIntLength(gap);
        ackSize += PacketBuffer.GetVarIntLength(ackRange);
        // The pair that pushes the total to 1200 or more is left out, so the result runs from 1 up
        // to the number of pairs.
        if (ackSize >= 1200) break;
        ranges++;
      }

      return ranges;
    }

    // Returns the largest Packet Number
    public long GetLargestAcked() { return AckRanges[1]; }

    // Returns the lowest Packet Number
    public long GetSmallestAcked() { return AckRanges[AckRanges.Length - 2]; }

    // A delay MUST be multiplied by 2^ack_delay_exponent to obtain microseconds.
    public static long DecodeAckDelay(long delay, int ackDelayExponent) { return delay * 1000 / (1 << ackDelayExponent); }

    /// <summary>
    /// Inverse scaling of DecodeAckDelay: with exponent 3, 625 gives 625 * 8 / 1000 = 5, and
    /// integer division truncates in both directions.
    /// </summary>
    public static long EncodeAckDelay(long micro, int ackDelayExponent) { return micro * (1 << ackDelayExponent) / 1000; }

    public bool ContainsPacket(long pn)
    {
      // Pairs run highest first, so once pn is above a pair's high end, no later pair can hold it.
      // Example: with [95,100] and [86,90], 92 returns false at the second pair.
      for (int i = 0; i < AckRanges.Length; i += 2)
      {
        long min = AckRanges[i];
        long max = AckRanges[i + 1];
        if (pn >= min && pn <= max) return true;
        if (pn > max) return false;
      }
      return false;
    }

    public int AckDelay;
    public long[] AckRanges;
  }


  internal class ResetStreamFrame : Frame2 // RESET_STREAM
  {
    public ResetStreamFrame() { WireType = ResetStreamFrameType; }
    /// <summary>
    /// Used for sending; the fields are written in this order after the type byte.
    /// </summary>
    public ResetStreamFrame(long streamID, long err, long finalSz) 
    {
      WireType = ResetStreamFrameType;
      StreamId = streamID;
      AppErrorCode = err;
      FinalSize = finalSz;
    }
    /// <summary>
    /// Fields are read in the same order WritePayload writes them.
    /// </summary>
    public override void ReadPayload(PacketBuffer data)
    {
      StreamId = data.ReadVarInt();
      AppErrorCode = data.ReadVarInt();
      FinalSize = data.ReadVarInt();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.StreamId);
      data.WriteVarInt(this.AppErrorCode);
      data.WriteVarInt(this.FinalSize);
    }
    public override string ToLogString() { return "RESET_STREAM: (StreamId: " + StreamId + ", AppErrorCode: " + AppErrorCode + ", FinalSize: " + FinalSize + ")"; }

    public long StreamId;
    public long AppErrorCode;
    public long FinalSize;
  }


  internal class StopSendingFrame : Frame2 // STOP_SENDING
  {
    public StopSendingFrame() { WireType = StopSendingFrameType; }
    public StopSendingFrame(long streamID, long err) 
    {
      WireType = StopSendingFrameType;
      StreamId = streamID;
      AppErrorCode = err;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      StreamId = data.ReadVarInt();
      AppErrorCode = data.ReadVarInt();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.StreamId);
      data.WriteVarInt(this.AppErrorCode);
    }
    public override string ToLogString() { return "STOP_SENDING: (StreamId: " + StreamId + ", AppErrorCode: " + AppErrorCode + ")"; }

    public long StreamId;
    public long AppErrorCode;
  }


  internal class CryptoFrame : Frame2 // CRYPTO
  {
    public CryptoFrame() { WireType = CryptoFrameType; }
    public CryptoFrame(long offset, byte[] dat) 
    {
      WireType = CryptoFrameType;
      Offset = offset;
      Data = dat;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      Offset = data.ReadVarInt();
      long length = data.ReadVarInt();
      // The varint length is cast to int before reading. WritePayload uses WriteBytesWithLength,
      // which produces this same length-then-bytes layout.
      Data = data.ReadBytes((int)length);
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.Offset);
      data.WriteBytesWithLength(this.Data);
    }
    public override string ToLogString() { return "CRYPTO: (Offset: " + Offset + ", Length: " + Data.Length + ")"; }

    public long Offset;
    public byte[] Data;
  }


  internal class NewTokenFrame : Frame2 // NEW_TOKEN
  {
    public NewTokenFrame() { WireType = NewTokenFrameType; }
    public NewTokenFrame(byte[] tk) 
    {
      WireType = NewTokenFrameType;
      Token = tk;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      // The token length is a varint cast to int, matching the prefix WriteBytesWithLength writes.
      int tkLen = (int)data.ReadVarInt();
      Token = data.ReadBytes(tkLen);
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteBytesWithLength(this.Token);
    }
    /// <summary>
    /// Logs the whole token as hex.
    /// </summary>
    public override string ToLogString() { return "NEW_TOKEN: (TokenLen: " + Token.Length + ", Token: " + CodecHelpers.BytesToHex(Token) + ")"; }

    public byte[] Token;
  }


  internal class StreamFrame : Frame2 // STREAM
  {
    public StreamFrame() { WireType = StreamFrameType; }
    public StreamFrame(long streamID, byte[] dat)
    {
      // With no offset or length flags and both fields at -1, WritePayload writes neither,
      // matching the plain 0x08 type.
      WireType = StreamFrameType;
      StreamId = streamID;
      Offset = -1;
      length = -1;
      Data = dat;
    }
    public StreamFrame(long streamID, long offset, int len, byte[] dat, bool fin) 
    {
      StreamId = streamID;
      WireType = StreamFrameType;
      // Flag bits follow the arguments: offset >= 0 adds 0x04, len >= 0 adds 0x02, and fin adds
      // 0x01. For example, offset 0, len 10 and fin give 0x0f.
      if (offset >= 0) WireType |= 0x04;
      if (len >= 0) WireType |= 0x02;
      if (fin) WireType |= 0x01;
      Offset = offset;
      length = len;
      Data = dat;
    }
    public bool HasOffset() { return (WireType & 0x04) > 0; }
    public bool HasLength() { return (WireType & 0x02) > 0; }
    public bool IsFinished() { return (WireType & 0x01) > 0; }
    public void SetFinished(bool flag) 
    { 
      // Sets or clears only the FIN bit, leaving the offset and length flags as they are.
      if (flag)
        WireType |= 0x01;
      else
        WireType &= ~0x01;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      StreamId = data.ReadVarInt();
      // Without the offset flag, the offset is taken as 0. Without the length flag, length is -1
      // and the data runs to the end of the buffer, so such a frame must come last.
      Offset = HasOffset() ? data.ReadVarInt() : 0;
      length = HasLength() ? (int)data.ReadVarInt() : -1;
      if (length >= 0)
        Data = data.ReadBytes(length);
      else 
        Data = data.ReadRemaining();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.StreamId);
      // What is written depends on the Offset and length values, not on the flag bits in WireType,
      // so the two must agree for the output to parse back.
      if (Offset >= 0) data.WriteVarInt(this.Offset);
      if (length >= 0) data.WriteVarInt(this.length);
      data.WriteBytes(this.Data);
    }
    public override string ToLogString() 
    { 
      return "STREAM: (" + 
        "StreamID: " + StreamId + 
        ((Offset >= 0) ? ", Offset: " + Offset : "") +
        ", Length: " + Data.Length +
        (IsFinished() ? ", Finished" : "") + ")";
    }

    public long StreamId;
    /// <summary>
    /// -1 means no offset field is written.
    /// </summary>
    public long Offset;
    /// <summary>
    /// -1 means no length field; the data then extends to the end of the packet.
    /// </summary>
    public int length;
    public byte[] Data;
  }


  internal class MaxDataFrame : Frame2 // MAX_DATA
  {
    public MaxDataFrame() { WireType = MaxDataFrameType; }
    public MaxDataFrame(long maxData) 
    {
      WireType = MaxDataFrameType;
      MaxData = maxData;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      MaxData = data.ReadVarInt();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.MaxData);
    }
    public override string ToLogString() { return "MAX_DATA: (MaxData: " + MaxData + ")"; }

    public long MaxData;
  }


  internal class MaxStreamDataFrame : Frame2 // MAX_STREAM_DATA
  {
    public MaxStreamDataFrame() { WireType = MaxStreamDataFrameType; }
    public MaxStreamDataFrame(long streamID, long maxData) 
    {
      WireType = MaxStreamDataFrameType;
      StreamId = streamID;
      MaxStreamData = maxData;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      StreamId = data.ReadVarInt();
      MaxStreamData = data.ReadVarInt();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.StreamId);
      data.WriteVarInt(this.MaxStreamData);
    }
    public override string ToLogString() { return "MAX_STREAM_DATA: (StreamID: " + StreamId + ", MaxStreamData: " + MaxStreamData + ")"; }

    public long StreamId;
    public long MaxStreamData;
  }


  internal class MaxStreamsFrame : Frame2 // MAX_STREAMS
  {
    /// <summary>
    /// Defaults to the bidirectional type; CreateFrame overwrites it with the type actually read.
    /// </summary>
    public MaxStreamsFrame() { WireType = MaxStreamsBidiFrameType; }
    public MaxStreamsFrame(int maxStreams, bool bidirectional)
    {
      WireType = bidirectional ? MaxStreamsBidiFrameType : MaxStreamsUniFrameType;
      MaxStreams = maxStreams;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      MaxStreams = data.ReadVarInt();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.MaxStreams);
    }
    public override string ToLogString() { return "MAX_STREAMS: (MaxStreams: " + MaxStreams + ")"; }

    public long MaxStreams;
  }


  internal class DataBlockedFrame : Frame2 // DATA_BLOCKED
  {
    public DataBlockedFrame() { WireType = DataBlockedFrameType; }
    public DataBlockedFrame(long maximumData) 
    {
      WireType = DataBlockedFrameType;
      MaximumData = maximumData;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      MaximumData = data.ReadVarInt();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.MaximumData);
    }
    public override string ToLogString() { return "DATA_BLOCKED: (Maximum Data: " + MaximumData + ")"; }

    public long MaximumData;
  }


  internal class StreamDataBlockedFrame : Frame2 // STREAM_DATA_BLOCKED
  {
    public StreamDataBlockedFrame() { WireType = StreamDataBlockedFrameType; }
    public StreamDataBlockedFrame(long streamID, long maximumStreamData) 
    {
      WireType = StreamDataBlockedFrameType;
      StreamId = streamID;
      MaxStreamData = maximumStreamData;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      StreamId = data.ReadVarInt();
      MaxStreamData = data.ReadVarInt();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.StreamId);
      data.WriteVarInt(this.MaxStreamData);
    }
    public override string ToLogString() { return "STREAM_DATA_BLOCKED: (StreamID: " + StreamId + ", MaxStreamData: " + MaxStreamData + ")"; }

    public long StreamId;
    public long MaxStreamData;
  }


  internal class StreamsBlockedFrame : Frame2 // STREAMS_BLOCKED
  {
    /// <summary>
    /// Defaults to the bidirectional type; CreateFrame overwrites it with the type actually read.
    /// </summary>
    public StreamsBlockedFrame() { WireType = StreamsBlockedBidiFrameType; }
    public StreamsBlockedFrame(int maxStreams, bool bidirectional)
    {
      WireType = bidirectional ? StreamsBlockedBidiFrameType : StreamsBlockedUniFrameType;
      MaxStreams = maxStreams;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      MaxStreams = data.ReadVarInt();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.MaxStreams);
    }
    /// <summary>
    /// Direction is derived from WireType, so it reflects the type set by the constructor or by
    /// CreateFrame.
    /// </summary>
    public override string ToLogString() { return "STREAMS_BLOCKED: (MaxStreams: " + MaxStreams + ", Bidirectional: " + (WireType == StreamsBlockedBidiFrameType) + ")"; }

    public long MaxStreams;
  }


  internal class NewConnectionIdFrame : Frame2 // NEW_CONNECTION_ID
  {
    /// <summary>
    /// Fixed size of the stateless reset token read after the connection ID.
    /// </summary>
    private const int TOK_LEN = 16;
    public NewConnectionIdFrame() { WireType = NewConnectionIdFrameType; }
    public override void ReadPayload(PacketBuffer data)
    {
      SequenceNumber = data.ReadVarInt();
      RetirePriorTo = data.ReadVarInt();
      // The connection ID length is a single byte, not a varint, mirroring WriteUInt8 in
      // WritePayload.
      int connIdLen = data.ReadByte() & 0xff;
      ConnectionId = data.ReadBytes(connIdLen);
      StatelessResetToken = data.ReadBytes(TOK_LEN);
    }
    /// <summary>
    /// No constructor sets ConnectionId or StatelessResetToken, so both must be assigned before
    /// writing. The token is written as is, without a length prefix.
    /// </summary>
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.SequenceNumber);
      data.WriteVarInt(this.RetirePriorTo);
      data.WriteUInt8(ConnectionId.Length);
      data.WriteBytes(this.ConnectionId);
      data.WriteBytes(this.StatelessResetToken);
    }
    public override string ToLogString() { return "NEW_CONN_ID: (SeqNum: " + SequenceNumber + ", RetirePriorTo: " + RetirePriorTo + ", ConnId: " + CodecHelpers.BytesToHex(ConnectionId) + ")"; }

    public long SequenceNumber;
    public long RetirePriorTo;
    public byte[] ConnectionId;
    public byte[] StatelessResetToken;
  }


  internal class RetireConnectionIdFrame : Frame2 // RETIRE_CONNECTION_ID
  {
    public RetireConnectionIdFrame() { WireType = RetireConnectionIdFrameType; }
    public RetireConnectionIdFrame(long seqNum) 
    {
      WireType = RetireConnectionIdFrameType;
      SequenceNumber = seqNum;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      SequenceNumber = data.ReadVarInt();
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteVarInt(this.SequenceNumber);
    }
    public override string ToLogString() { return "RETIRE_CONN_ID: (PkNum: " + SequenceNumber + ")"; }

    public long SequenceNumber;
  }


  internal class PathChallengeFrame : Frame2 // PATH_CHALLENGE
  {
    public PathChallengeFrame() { WireType = PathChallengeFrameType; }
    public PathChallengeFrame(byte[] dat) 
    {
      WireType = PathChallengeFrameType;
      Data = dat;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      // Always reads exactly 8 bytes. WritePayload writes whatever Data holds, with no length
      // prefix.
      Data = data.ReadBytes(8);
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteBytes(this.Data);
    }
    public override string ToLogString() { return "PATH_CHALLENGE: (Data: " + CodecHelpers.BytesToHex(Data) + ")"; }

    public byte[] Data;
  }


  internal class PathResponseFrame : Frame2 // PATH_RESPONSE
  {
    public PathResponseFrame() { WireType = PathResponseFrameType; }
    public PathResponseFrame(byte[] dat) 
    {
      WireType = PathResponseFrameType;
      Data = dat;
    }
    public override void ReadPayload(PacketBuffer data)
    {
      // Same fixed 8 bytes as PATH_CHALLENGE; the two layouts differ only in the type byte.
      Data = data.ReadBytes(8);
    }
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
      data.WriteBytes(this.Data);
    }
    public override string ToLogString() { return "PATH_RESPONSE: (Data: " + CodecHelpers.BytesToHex(Data) + ")"; }

    public byte[] Data;
  }


  /// <summary>
  /// Covers both close types: the transport variant (0x1c) carries the type of the frame that
  /// triggered it, and the application variant (0x1d) does not.
  /// </summary>
  internal class ConnectionCloseFrame : Frame2 // CONNECTION_CLOSE
  {
    public const long NoError = 0x00;
    public const long InternalError = 0x01;
    public const long ConnectionRefused = 0x02;
    public const long FlowControlError = 0x03;
    public const long StreamLimitError = 0x04;
    public const long StreamStateError = 0x05;
    public const long FinalSizeError = 0x06;
    public const long FrameEncodingError = 0x07;
    public const long TransportParameterError = 0x08;
    public const long ConnectionIdLimitError = 0x09;
    public const long ProtocolViolation = 0x0a;
    public const long InvalidToken = 0x0b;
    public const long ApplicationError = 0x0c;
    public const long CryptoBufferExceeded = 0x0d;
    public const long KeyUpdateError = 0x0e;
    public const long AeadLimitReached = 0x0f;
    public const long NoViablePath = 0x10;
    /// <summary>
    /// Codes from CryptoErrorBase to CryptoErrorMax carry an alert value as their offset from
    /// CryptoErrorBase.
    /// </summary>
    public const long CryptoErrorBase = 0x100;
    public const long CryptoErrorMax = 0x1ff;

    public ConnectionCloseFrame(int tp) { WireType = tp; }
    /// <summary>
    /// The reason string is stored as bytes through StringUtil.ToBytes.
    /// </summary>
    public ConnectionCloseFrame(int tp, long err, string er, int fType) 
    {
      WireType = tp;
      ErrorCode = err;
      TriggeringFrameType = fType;
      ReasonPhrase = StringUtil.ToBytes(er);
    }
    public override void ReadPayload(PacketBuffer data)
    {
      ErrorCode = data.ReadVarInt();
      // Only the transport variant carries a triggering frame type; for the application variant it
      // stays 0.
      if (WireType == QuicConnectionCloseFrameType)
        TriggeringFrameType = (int)data.ReadVarInt();
      long strLen = data.ReadVarInt();
      ReasonPhrase = data.ReadBytes((int)strLen);
    }
    public override void WritePayload(PacketBuffer data)
    {
      // Application close omits the triggering frame type, and any other WireType is written as
      // the transport variant.
      if (WireType == ApplicationConnectionCloseFrameType)
      {
        data.WriteUInt8(ApplicationConnectionCloseFrameType);
        data.WriteVarInt(ErrorCode);
        data.WriteBytesWithLength(ReasonPhrase);
        return;
      }

      data.WriteUInt8(QuicConnectionCloseFrameType);
      data.WriteVarInt(ErrorCode);
      data.WriteVarInt(TriggeringFrameType);
      data.WriteBytesWithLength(ReasonPhrase);
    }
    /// <summary>
    /// Connection-close frames never elicit an ACK.
    /// </summary>
    public override bool IsAckEliciting() { return false; }
    public string GetErrorDescription() 
    { 
      // A reason phrase, when present, takes precedence over any text derived from the code.
      if (ReasonPhrase != null && ReasonPhrase.Length > 0)
        return StringUtil.FromBytes(ReasonPhrase);

      // Application codes are left undescribed. For transport codes, 0x100 to 0x1ff pass their
      // offset from CryptoErrorBase to BitLength.GetAlertDescription (0x12a passes 0x2a), and the
      // rest map one by one below.
      if (WireType != QuicConnectionCloseFrameType) 
        return "No error description";

      // See <https://www.rfc-editor.org/rfc/rfc9000.html#name-error-codes> for details
      if (ErrorCode >= CryptoErrorBase && ErrorCode <= CryptoErrorMax)
        return BitLength.GetAlertDescription((int)(ErrorCode - CryptoErrorBase));
      
      if (ErrorCode == NoError) return "No error";
      if (ErrorCode == InternalError) return "Implementation error";
      if (ErrorCode == ConnectionRefused) return "Server refuses a connection";
      if (ErrorCode == FlowControlError) return "Flow control error";
      if (ErrorCode == StreamLimitError) return "Too many streams opened";
      if (ErrorCode == StreamStateError) return "Frame received in invalid stream state";
      if (ErrorCode == FinalSizeError) return "Change to final size";
      if (ErrorCode == FrameEncodingError) return "Frame encoding error";
      if (ErrorCode == TransportParameterError) return "Error in transport parameters";
      if (ErrorCode == ConnectionIdLimitError) return "Too many connection IDs received";
      if (ErrorCode == ProtocolViolation) return "Generic protocol violation";
      if (ErrorCode == InvalidToken) return "Invalid Token received";
      if (ErrorCode == ApplicationError) return "Application error";
      if (ErrorCode == CryptoBufferExceeded) return "CRYPTO data buffer overflowed";
      if (ErrorCode == KeyUpdateError) return "Invalid packet protection update";
      if (ErrorCode == AeadLimitReached) return "Excessive use of packet protection keys";
      if (ErrorCode == NoViablePath) return "No viable network path exists";

      // Codes not listed above, such as values past 0x10 outside the crypto range, end up here.
      return "Unknown QUIC error";
    }
    public override string ToLogString() { 
      string str = "CONN_CLOSE(" + (WireType == QuicConnectionCloseFrameType ? "QUIC" : "Application") + "): (ErrCode: " + ErrorCode;

      // A triggering frame type of 0, which is also what the application variant holds, is left
      // out of the log.
      if (TriggeringFrameType > 0)
        str += ", FrameType: " + TriggeringFrameType;

      // Without a reason phrase, GetErrorDescription supplies text from the code instead.
      if (ReasonPhrase != null && ReasonPhrase.Length > 0)
        str += ", Reason: " + StringUtil.FromBytes(ReasonPhrase);
      else 
        str += " Description: " + GetErrorDescription();

      str += ")";
      return str;
    }

    public long ErrorCode;
    public int TriggeringFrameType;
    public byte[] ReasonPhrase;
  }


  internal class HandshakeDoneFrame : Frame2 // HANDSHAKE_DONE
  {
    public HandshakeDoneFrame() { WireType = HandshakeDoneFrameType; }
    /// <summary>
    /// HANDSHAKE_DONE has no fields, so only its type byte is written.
    /// </summary>
    public override void WritePayload(PacketBuffer data)
    {
      data.WriteUInt8(WireType);
    }
    public override string ToLogString() { return "HANDSHAKE_DONE: "; }
  }
}
