/*
 * Encodes and decodes QUIC frames and routes acknowledgement work across three packet-number
 * spaces. Frame.ParseAll reads a one-byte type code and builds the matching subclass through
 * CreateForType. It then lets that subclass Read its own fields from the same VarIntBuffer, so
 * each Read must consume exactly its frame's bytes or the next frame is misparsed. Each Write
 * passes the type code to _1Ed and then writes its fields, mostly as QUIC variable-length integers
 * produced by VarIntBuffer. PacketSpaceScheduler owns one AckManager per space index and forwards
 * packets, ACK frames and timer queries to the manager at that index.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Authentication;

namespace TlsHandshake
{
		/// <summary>
		/// Keeps three AckManagers side by side, one for each space index from 0 to 2, and picks
		/// one by the index each caller passes in.
		/// </summary>
		internal class PacketSpaceScheduler
	{
				internal QuicConnection ActiveConnection;
		/// <summary>
		/// Always holds exactly three slots, and the constructor fills every one. Any index outside
		/// 0–2 throws IndexOutOfRangeException instead of being ignored.
		/// </summary>
		private AckManager[] ackManagers = new AckManager[3]
		{ null, null, null };

				public PacketSpaceScheduler(QuicConnection connection)
		{
			ActiveConnection = connection;
			// Each manager gets a back-reference to this scheduler, so every manager shares the
			// same ActiveConnection.
			ackManagers[0] = new AckManager(this);
			ackManagers[1] = new AckManager(this);
			ackManagers[2] = new AckManager(this);
		}

				public async System.Threading.Tasks.Task SendOutgoingAsync(QuicPacket packet)
		{
			// A negative value has no manager slot, so the packet is dropped without being
			// processed or reported.
			if (packet.GetTokenLength() < 0)
			{
				return;
			}

			await ackManagers[packet.GetTokenLength()].ProcessPacketAsync(packet).ConfigureAwait(false);
			// Runs only after ProcessPacketAsync has completed, so the LargestPacketNum read here
			// reflects any update that call made for this packet.
			ActiveConnection.GetConnectionIds()._bRB(packet.GetTokenLength(), false, ackManagers[packet.GetTokenLength()].LargestPacketNum);
		}

				public async System.Threading.Tasks.Task<AckFrame> ReceiveFrameAsync(int spaceIndex, bool urgent)
		{
			return await ackManagers[spaceIndex].SendAckAsync(urgent).ConfigureAwait(false);
		}

				/// <summary>
				/// Returns the earliest AckAlarm that is greater than zero across the three
				/// managers, or 0 when none is set. For example, alarms 0, 500 and 300 give 300;
				/// alarms 0, 0 and 0 give 0.
				/// </summary>
				public long NextTimerDeadline()
		{
			long first = ackManagers[0].AckAlarm;
			long second = ackManagers[1].AckAlarm;
			long third = ackManagers[2].AckAlarm;
			// long.MaxValue serves as the "nothing found yet" marker, so any positive alarm
			// replaces it.
			long earliest = long.MaxValue;
			if (first > 0 && first < earliest)
			{
				earliest = first;
			}

			if (second > 0 && second < earliest)
			{
				earliest = second;
			}

			if (third > 0 && third < earliest)
			{
				earliest = third;
			}

			if (earliest != long.MaxValue)
			{
				return earliest;
			}

			return 0L;
		}

				public async System.Threading.Tasks.Task SendAckAsync(int spaceIndex, AckFrame ackFrame)
		{
			// Hands only the frame's AckRanges to the manager for that space. AckDelay is not
			// passed on here.
			await ackManagers[spaceIndex].AckPacketsAsync(ackFrame.AckRanges).ConfigureAwait(false);
		}

				public async System.Threading.Tasks.Task LogAsync(string message)
		{
			await ActiveConnection.SendPingAsync("[Receive Manager] " + message).ConfigureAwait(false);
		}
	}

		/// <summary>
		/// Base frame type. It has no fields of its own, and its Read and Write do nothing, so an
		/// unrecognised type code produces a Frame that consumes no payload bytes.
		/// </summary>
		internal class Frame
	{
				public int GetFrameType()
		{
			return FrameType;
		}

				public virtual bool IsAckEliciting()
		{
			return true;
		}

				public virtual void Read(VarIntBuffer buffer)
		{
		}

				public virtual void Write(VarIntBuffer buffer)
		{
		}

				/// <summary>
				/// Measures the size by writing the whole frame into a scratch buffer and returning
				/// _8yC() of that buffer. Any change to Write therefore changes this result too.
				/// </summary>
				public virtual int GetEncodedLength()
		{
			VarIntBuffer buffer = new VarIntBuffer();
			Write(buffer);
			return buffer._8yC();
		}

		/// <summary>
		/// Several codes map to one class: 2–3 to ACK, 8–15 to STREAM, 18–19 and 22–23 to the
		/// stream-count frames, and 28–29 to connection close.
		/// </summary>
		public static Frame CreateForType(int type)
		{
			Frame frame = null;
			switch (type)
			{
			case 0:
				frame = new PaddingFrame();
				break;
			case 1:
				frame = new PingFrame();
				break;
			case 2:
			case 3:
				frame = new AckFrame();
				break;
			case 4:
				frame = new ResetStreamFrame();
				break;
			case 5:
				frame = new StopSendingFrame();
				break;
			case 6:
				frame = new CryptoFrame();
				break;
			case 7:
				frame = new NewTokenFrame();
				break;
			case 8:
			case 9:
			case 10:
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				frame = new StreamFrame();
				break;
			case 16:
				frame = new MaxDataFrame();
				break;
			case 17:
				frame = new MaxStreamDataFrame();
				break;
			case 18:
			case 19:
				frame = new MaxStreamsFrame();
				break;
			case 20:
				frame = new DataBlockedFrame();
				break;
			case 21:
				frame = new StreamDataBlockedFrame();
				break;
			case 22:
			case 23:
				frame = new StreamsBlockedFrame();
				break;
			case 24:
				frame = new NewConnectionIdFrame();
				break;
			case 25:
				frame = new RetireConnectionIdFrame();
				break;
			case 26:
				frame = new PathChallengeFrame();
				break;
			case 27:
				frame = new PathResponseFrame();
				break;
			// The close frame's constructor is given the close-type constant, so one class serves
			// both the application (29) and transport (28) variants.
			case 29:
				frame = new ConnectionCloseFrame(ApplicationCloseType);
				break;
			case 28:
				frame = new ConnectionCloseFrame(TransportCloseType);
				break;
			case 30:
				frame = new HandshakeDoneFrame();
				break;
			default:
				frame = new Frame();
				break;
			}

			// Overwrites whatever type the constructor set, so the exact code read from the wire
			// survives. An ACK read as 3 keeps its ECN flag, and a STREAM read as 13 keeps its
			// offset and FIN bits.
			frame.FrameType = type;
			return frame;
		}

				/// <summary>
				/// Keeps parsing while _xlf() reports bytes left, and takes each type code from a
				/// single _XmD() call. A frame whose Read leaves bytes unconsumed makes those bytes
				/// be treated as the next type code.
				/// </summary>
				public static Common.ObjectList ParseAll(byte[] data)
		{
			Common.ObjectList frames = new Common.ObjectList();
			VarIntBuffer buffer = new VarIntBuffer(data);
			while (buffer._xlf() > 0)
			{
				Frame frame = CreateForType(buffer._XmD());
				frame.Read(buffer);
				frames.Add(frame);
			}

			return frames;
		}

				/// <summary>
				/// Wire type codes. Only the base value is listed for the STREAM range 8–15, whose
				/// low three bits are flags.
				/// </summary>
				public const int PaddingType = 0;

				public const int PingType = 1;

				public const int AckType = 2;

				public const int AckEcnType = 3;

				public const int ResetStreamType = 4;

				public const int StopSendingType = 5;

				public const int CryptoType = 6;

				public const int NewTokenType = 7;

				public const int StreamType = 8;

				public const int MaxDataType = 16;

				public const int MaxStreamDataType = 17;

				public const int MaxStreamsBidiType = 18;

				public const int MaxStreamsUniType = 19;

				public const int DataBlockedType = 20;

				public const int StreamDataBlockedType = 21;

				public const int StreamsBlockedBidiType = 22;

				public const int StreamsBlockedUniType = 23;

				public const int NewConnectionIdType = 24;

				public const int RetireConnectionIdType = 25;

				public const int PathChallengeType = 26;

				public const int PathResponseType = 27;

				public const int TransportCloseType = 28;

				public const int ApplicationCloseType = 29;

				public const int HandshakeDoneType = 30;

				/// <summary>
				/// Stays -1 until a constructor or CreateForType assigns a code.
				/// </summary>
				protected internal int FrameType = -1;
	}

		internal class PaddingFrame : Frame
	{
				/// <summary>
				/// Counts zero bytes. The default of 1 applies to frames created without a length.
				/// </summary>
				public int PaddingLength;

				public PaddingFrame()
		{
			PaddingLength = 1;
			FrameType = 0;
		}

				public PaddingFrame(int length)
		{
			PaddingLength = length;
			FrameType = 0;
		}

				public override bool IsAckEliciting()
		{
			return false;
		}

				/// <summary>
				/// Counts the run of zero bytes from the current _7hf() position up to the first
				/// non-zero byte or the buffer end, then moves to that point with _nKG. The type
				/// byte that ParseAll has already consumed is not counted.
				/// </summary>
				public override void Read(VarIntBuffer buffer)
		{
			int start = buffer._7hf();
			int position = start;
			for (; position < buffer._8yC() && buffer._fOB(position) == 0; position++)
			{
			}

			buffer._nKG(position);
			PaddingLength = position - start;
		}

				public override void Write(VarIntBuffer buffer)
		{
			// A new byte array is already all zeros, so the loop below changes nothing.
			byte[] array = new byte[PaddingLength];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = 0;
			}

			buffer._IhC(array);
		}

				public override string ToString()
		{
			return "PADDING: (" + PaddingLength + ")";
		}
	}

		internal class PingFrame : Frame
	{
				public PingFrame()
		{
			FrameType = 1;
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(1);
		}

				public override string ToString()
		{
			return "PING:";
		}
	}

		internal class AckFrame : Frame
	{
				/// <summary>
				/// Holds the raw value read from or written to the wire. DecodeAckDelay and
				/// EncodeAckDelay convert it.
				/// </summary>
				public int AckDelay;

				/// <summary>
				/// Holds flat [smallest, largest] pairs in descending order, pair 0 being the
				/// highest range. Write, ContainsPacketNumber and the getters all rely on this
				/// order.
				/// </summary>
				public long[] AckRanges;

				public AckFrame()
		{
			FrameType = 2;
		}

				public override bool IsAckEliciting()
		{
			return false;
		}

				public override void Read(VarIntBuffer buffer)
		{
			long largest = buffer.ReadVarInt();
			AckDelay = (int)buffer.ReadVarInt();
			long rangeCountValue = buffer.ReadVarInt();
			// Every extra range needs at least two one-byte varints, so a count above half the
			// remaining bytes cannot be satisfied and is rejected before the array is allocated.
			if (rangeCountValue < 0 || rangeCountValue > buffer._xlf() / 2)
			{
				throw new MailException(-1, "Invalid ACK range count: " + rangeCountValue);
			}

			int rangeCount = (int)rangeCountValue;
			int firstRange = (int)buffer.ReadVarInt();
			AckRanges = new long[2 + rangeCount * 2];
			// The first range covers firstRange + 1 packet numbers: largest 10 with firstRange 2
			// gives [8,10].
			long smallest = largest - firstRange;
			AckRanges[0] = smallest;
			AckRanges[1] = largest;
			for (int i = 1; i <= rangeCount; i++)
			{
				int gap = (int)buffer.ReadVarInt();
				int rangeLength = (int)buffer.ReadVarInt();
				// The gap is stored as unacknowledged numbers minus one. From [8,10], gap 1 and
				// length 3 give largest 8-1-2=5 and smallest 2, so the next range is [2,5].
				largest = smallest - gap - 2;
				smallest = largest - rangeLength;
				AckRanges[i * 2] = smallest;
				AckRanges[i * 2 + 1] = largest;
			}
			// An ACK read as type 3 carries three trailing counts. They are read only to move past
			// them and are not stored.
			if (FrameType == AckEcnType)
			{
				buffer.ReadVarInt();
				buffer.ReadVarInt();
				buffer.ReadVarInt();
			}
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(2);
			buffer.WriteVarInt(AckRanges[1]);
			buffer.WriteVarInt(AckDelay);
			// The range count is the number of pairs minus the first one, mirroring how Read sizes
			// AckRanges.
			buffer.WriteVarInt(AckRanges.Length / 2 - 1);
			buffer.WriteVarInt((int)(AckRanges[1] - AckRanges[0]));
			for (int i = 2; i < AckRanges.Length; i += 2)
			{
				// Inverts Read's gap arithmetic: for [8,10] followed by [2,5], this writes
				// 8-5-2=1.
				long gap = AckRanges[i - 2] - AckRanges[i + 1] - 2;
				long rangeLength = AckRanges[i + 1] - AckRanges[i];
				buffer.WriteVarInt(gap);
				buffer.WriteVarInt(rangeLength);
			}
		}

				public override string ToString()
		{
			string text = "";
			if (AckRanges.Length != 0)
			{
				for (int i = 0; i < AckRanges.Length; i += 2)
				{
					text = text + "[" + AckRanges[i] + "," + AckRanges[i + 1] + "] ";
				}
			}

			return "ACK: (AckDelay: " + AckDelay + ", AckRangeCount:" + AckRanges.Length / 2 + ", AckRanges:" + text + ")";
		}

				/// <summary>
				/// Estimates the encoded size pair by pair and returns how many leading ranges, the
				/// first always included, fit before the running total reaches 1200. The fixed part
				/// counts one type byte, the largest number, the delay, a flat 8, and the first
				/// range length. ranges must use the same descending pair layout as AckRanges.
				/// </summary>
				public static int CountRangesFitting(long[] ranges, long ackDelay)
		{
			int length = 1 + VarIntBuffer.GetVarIntLength(ranges[1]) + VarIntBuffer.GetVarIntLength(ackDelay) + 8 + VarIntBuffer.GetVarIntLength((int)(ranges[1] - ranges[0]));
			int count = 1;
			for (int i = 2; i < ranges.Length; i += 2)
			{
				long gap = ranges[i - 2] - ranges[i + 1] - 2;
				long rangeLength = ranges[i + 1] - ranges[i];
				length += VarIntBuffer.GetVarIntLength(gap);
				length += VarIntBuffer.GetVarIntLength(rangeLength);
				if (length >= 1200)
				{
					break;
				}

				count++;
			}

			return count;
		}

				public long GetLargestAcknowledged()
		{
			return AckRanges[1];
		}

				public long GetSmallestAcknowledged()
		{
			// Given the descending layout, the low end of the last pair is the smallest
			// acknowledged number.
			return AckRanges[AckRanges.Length - 2];
		}

				/// <summary>
				/// Converts with integer arithmetic, so the result truncates: value 8 with exponent
				/// 3 gives 8*1000/8 = 1000, and EncodeAckDelay(1000, 3) gives back 8.
				/// </summary>
				public static long DecodeAckDelay(long value, int exponent)
		{
			return value * 1000 / (1 << exponent);
		}

				public static long EncodeAckDelay(long value, int exponent)
		{
			return value * (1 << exponent) / 1000;
		}

				public bool ContainsPacketNumber(long packetNumber)
		{
			for (int i = 0; i < AckRanges.Length; i += 2)
			{
				long low = AckRanges[i];
				long high = AckRanges[i + 1];
				if (packetNumber >= low && packetNumber <= high)
				{
					return true;
				}

				// Ranges go down in value, so once the number is above a range's high end, no
				// later range can contain it.
				if (packetNumber > high)
				{
					return false;
				}
			}

			return false;
		}
	}

		internal class ResetStreamFrame : Frame
	{
				public long StreamId;

				public long ErrorCode;

				public long FinalSize;

				public ResetStreamFrame()
		{
			FrameType = 4;
		}

				public ResetStreamFrame(long streamId, long errorCode, long finalSize)
		{
			FrameType = 4;
			StreamId = streamId;
			ErrorCode = errorCode;
			FinalSize = finalSize;
		}

				public override void Read(VarIntBuffer buffer)
		{
			StreamId = buffer.ReadVarInt();
			ErrorCode = buffer.ReadVarInt();
			FinalSize = buffer.ReadVarInt();
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(4);
			buffer.WriteVarInt(StreamId);
			buffer.WriteVarInt(ErrorCode);
			buffer.WriteVarInt(FinalSize);
		}

				public override string ToString()
		{
			return "RESET_STREAM: (StreamId: " + StreamId + ", AppErrorCode: " + ErrorCode + ", FinalSize: " + FinalSize + ")";
		}
	}

		internal class StopSendingFrame : Frame
	{
				public long StreamId;

				public long ErrorCode;

				public StopSendingFrame()
		{
			FrameType = 5;
		}

				public StopSendingFrame(long streamId, long errorCode)
		{
			FrameType = 5;
			StreamId = streamId;
			ErrorCode = errorCode;
		}

				public override void Read(VarIntBuffer buffer)
		{
			StreamId = buffer.ReadVarInt();
			ErrorCode = buffer.ReadVarInt();
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(5);
			buffer.WriteVarInt(StreamId);
			buffer.WriteVarInt(ErrorCode);
		}

				public override string ToString()
		{
			return "STOP_SENDING: (StreamId: " + StreamId + ", AppErrorCode: " + ErrorCode + ")";
		}
	}

		internal class CryptoFrame : Frame
	{
				public long Offset;

				public byte[] Data;

				public CryptoFrame()
		{
			FrameType = 6;
		}

				public CryptoFrame(long offset, byte[] data)
		{
			FrameType = 6;
			Offset = offset;
			Data = data;
		}

				public override void Read(VarIntBuffer buffer)
		{
			Offset = buffer.ReadVarInt();
			long length = buffer.ReadVarInt();
			// The varint length is cast to int before _dLf takes that many bytes.
			Data = buffer._dLf((int)length);
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(6);
			buffer.WriteVarInt(Offset);
			buffer.WriteBytesWithLength(Data);
		}

				public override string ToString()
		{
			return "CRYPTO: (Offset: " + Offset + ", Length: " + Data.Length + ")";
		}
	}

		internal class NewTokenFrame : Frame
	{
				public byte[] Token;

				public NewTokenFrame()
		{
			FrameType = 7;
		}

				public NewTokenFrame(byte[] token)
		{
			FrameType = 7;
			Token = token;
		}

				public override void Read(VarIntBuffer buffer)
		{
			int length = (int)buffer.ReadVarInt();
			Token = buffer._dLf(length);
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(7);
			buffer.WriteBytesWithLength(Token);
		}

				public override string ToString()
		{
			return "NEW_TOKEN: (TokenLen: " + Token.Length + ", Token: " + Codec.ToHex(Token) + ")";
		}
	}

		internal class StreamFrame : Frame
	{
				public long StreamId;

				public long Offset;

				/// <summary>
				/// A value of -1 means no length field is written, and the data then runs to the
				/// end of the packet.
				/// </summary>
				public int DataLength;

				public byte[] Data;

				public StreamFrame()
		{
			FrameType = 8;
		}

				public StreamFrame(long streamId, byte[] data)
		{
			StreamId = streamId;
			FrameType = 8;
			// Setting both to -1 with type 8 leaves out the offset and length fields on write, so
			// Data must be the last thing in its packet.
			Offset = -1L;
			DataLength = -1;
			Data = data;
		}

				public StreamFrame(long streamId, long offset, int dataLength, byte[] data, bool finished)
		{
			StreamId = streamId;
			FrameType = 8;
			// The flag bits are OR-ed onto 8: offset 0, length 5 and finished give 8|4|2|1 = 15.
			if (offset >= 0)
			{
				FrameType |= 4;
			}

			if (dataLength >= 0)
			{
				FrameType |= 2;
			}

			if (finished)
			{
				FrameType |= 1;
			}

			Offset = offset;
			DataLength = dataLength;
			Data = data;
		}

				public bool HasOffset()
		{
			return (FrameType & 4) > 0;
		}

				public bool HasLength()
		{
			return (FrameType & 2) > 0;
		}

				public bool IsFinished()
		{
			return (FrameType & 1) > 0;
		}

				public void SetFinished(bool finished)
		{
			if (finished)
			{
				FrameType |= 1;
			}
			else
			{
				// -2 is every bit except bit 0, so only the FIN flag is cleared.
				FrameType &= -2;
			}
		}

				public override void Read(VarIntBuffer buffer)
		{
			StreamId = buffer.ReadVarInt();
			// A missing offset is read as 0, not -1.
			Offset = (HasOffset() ? buffer.ReadVarInt() : 0);
			DataLength = ((!HasLength()) ? (-1) : ((int)buffer.ReadVarInt()));
			if (DataLength >= 0)
			{
				Data = buffer._dLf(DataLength);
			}
			else
			{
				// With no length flag, the frame takes everything _tqC returns.
				Data = buffer._tqC();
			}
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(FrameType);
			buffer.WriteVarInt(StreamId);
			// These checks look at the field values, not the flag bits, so fields and FrameType
			// stay consistent only when they were set together by a constructor.
			if (Offset >= 0)
			{
				buffer.WriteVarInt(Offset);
			}

			if (DataLength >= 0)
			{
				buffer.WriteVarInt(DataLength);
			}

			buffer._IhC(Data);
		}

				public override string ToString()
		{
			return "STREAM: (StreamID: " + StreamId + ((StreamId + Offset >= 0) ? (", Offset: " + Offset) : "") + ", Length: " + Data.Length + (IsFinished() ? ", Finished" : "") + ")";
		}
	}

		internal class MaxDataFrame : Frame
	{
				public long MaximumData;

				public MaxDataFrame()
		{
			FrameType = 16;
		}

				public MaxDataFrame(long maximumData)
		{
			FrameType = 16;
			MaximumData = maximumData;
		}

				public override void Read(VarIntBuffer buffer)
		{
			MaximumData = buffer.ReadVarInt();
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(16);
			buffer.WriteVarInt(MaximumData);
		}

				public override string ToString()
		{
			return "MAX_DATA: (MaxData: " + MaximumData + ")";
		}
	}

		internal class MaxStreamDataFrame : Frame
	{
				public long StreamId;

				public long MaximumStreamData;

				public MaxStreamDataFrame()
		{
			FrameType = 17;
		}

				public MaxStreamDataFrame(long streamId, long maximumStreamData)
		{
			FrameType = 17;
			StreamId = streamId;
			MaximumStreamData = maximumStreamData;
		}

				public override void Read(VarIntBuffer buffer)
		{
			StreamId = buffer.ReadVarInt();
			MaximumStreamData = buffer.ReadVarInt();
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(17);
			buffer.WriteVarInt(StreamId);
			buffer.WriteVarInt(MaximumStreamData);
		}

				public override string ToString()
		{
			return "MAX_STREAM_DATA: (StreamID: " + StreamId + ", MaxStreamData: " + MaximumStreamData + ")";
		}
	}

		internal class MaxStreamsFrame : Frame
	{
				public long MaximumStreams;

				public MaxStreamsFrame()
		{
			FrameType = 18;
		}

				public MaxStreamsFrame(int maximumStreams, bool bidirectional)
		{
			// Bidirectional limits use 18 and unidirectional ones use 19. Write sends whichever
			// code FrameType holds.
			FrameType = ((!bidirectional) ? 19 : 18);
			MaximumStreams = maximumStreams;
		}

				public override void Read(VarIntBuffer buffer)
		{
			MaximumStreams = buffer.ReadVarInt();
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(FrameType);
			buffer.WriteVarInt(MaximumStreams);
		}

				public override string ToString()
		{
			return "MAX_STREAMS: (MaxStreams: " + MaximumStreams + ")";
		}
	}

		internal class DataBlockedFrame : Frame
	{
				public long MaximumData;

				public DataBlockedFrame()
		{
			FrameType = 20;
		}

				public DataBlockedFrame(long maximumData)
		{
			FrameType = 20;
			MaximumData = maximumData;
		}

				public override void Read(VarIntBuffer buffer)
		{
			MaximumData = buffer.ReadVarInt();
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(20);
			buffer.WriteVarInt(MaximumData);
		}

				public override string ToString()
		{
			return "DATA_BLOCKED: (Maximum Data: " + MaximumData + ")";
		}
	}

		internal class StreamDataBlockedFrame : Frame
	{
				public long StreamId;

				public long MaximumStreamData;

				public StreamDataBlockedFrame()
		{
			FrameType = 21;
		}

				public StreamDataBlockedFrame(long streamId, long maximumStreamData)
		{
			FrameType = 21;
			StreamId = streamId;
			MaximumStreamData = maximumStreamData;
		}

				public override void Read(VarIntBuffer buffer)
		{
			StreamId = buffer.ReadVarInt();
			MaximumStreamData = buffer.ReadVarInt();
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(21);
			buffer.WriteVarInt(StreamId);
			buffer.WriteVarInt(MaximumStreamData);
		}

				public override string ToString()
		{
			return "STREAM_DATA_BLOCKED: (StreamID: " + StreamId + ", MaxStreamData: " + MaximumStreamData + ")";
		}
	}

		internal class StreamsBlockedFrame : Frame
	{
				public long MaximumStreams;

				public StreamsBlockedFrame()
		{
			FrameType = 22;
		}

				public StreamsBlockedFrame(int maximumStreams, bool bidirectional)
		{
			// Uses the same split as MaxStreamsFrame, 22 for bidirectional and 23 for
			// unidirectional, and ToString reports the direction from that code.
			FrameType = ((!bidirectional) ? 23 : 22);
			MaximumStreams = maximumStreams;
		}

				public override void Read(VarIntBuffer buffer)
		{
			MaximumStreams = buffer.ReadVarInt();
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(FrameType);
			buffer.WriteVarInt(MaximumStreams);
		}

				public override string ToString()
		{
			return "STREAMS_BLOCKED: (MaxStreams: " + MaximumStreams + ", Bidirectional: " + (FrameType == 22) + ")";
		}
	}

		internal class NewConnectionIdFrame : Frame
	{
				public long SequenceNumber;

				public long RetirePriorTo;

				public byte[] ConnectionId;

				public byte[] StatelessResetToken;

				public NewConnectionIdFrame()
		{
			FrameType = 24;
		}

				public override void Read(VarIntBuffer buffer)
		{
			SequenceNumber = buffer.ReadVarInt();
			RetirePriorTo = buffer.ReadVarInt();
			// The connection-ID length is a single byte masked to 0–255, while the reset token
			// that follows is always a fixed 16 bytes.
			int length = buffer._XmD() & 0xFF;
			ConnectionId = buffer._dLf(length);
			StatelessResetToken = buffer._dLf(16);
		}

				public override void Write(VarIntBuffer buffer)
		{
			buffer._1Ed(24);
			buffer.WriteVarInt(SequenceNumber);
			buffer.WriteVarInt(RetirePriorTo);
			buffer._1Ed(ConnectionId.Length);
			buffer._IhC(ConnectionId);
			buffer._IhC(StatelessResetToken);
		}

				public override string ToString()
		{
			return "NEW_CONN_ID: (SeqNum: " + SequenceNumber + ", RetirePriorTo: " + RetirePriorTo + ", ConnId: " + Codec.ToHex(ConnectionId) + ")";
		}
	}

		internal class VarIntBuffer : ByteBuffer2
	{
		public VarIntBuffer()
		{
		}

		public VarIntBuffer(byte[] data)
			: base(data)
		{
		}

		/// <summary>
		/// Returns the encoded size: 1 byte up to 63, 2 up to 16383, 4 up to 1073741823, and 8 up
		/// to 2^62-1. Negative values throw, and anything larger gives -1.
		/// </summary>
		public static int GetVarIntLength(long value)
		{
			if (value < 0)
			{
				throw new MailException(-1, "Failed to write variable length integer: " + value);
			}

			if (value <= 63)
			{
				return 1;
			}

			if (value <= 16383)
			{
				return 2;
			}

			if (value <= 1073741823)
			{
				return 4;
			}

			if (value <= 4611686018427387903L)
			{
				return 8;
			}

			return -1;
		}

				/// <summary>
				/// The top two bits of the first byte hold the size, 00, 01, 10 or 11 for 1, 2, 4
				/// or 8 bytes, and the rest is written big-endian. For example, 300 becomes 0x41
				/// 0x2C. Values outside 0 to 2^62-1 throw.
				/// </summary>
				public void WriteVarInt(long value)
		{
			if (value >= 0 && value <= 63)
			{
				_UMc((byte)value);
			}
			else if (value >= 0 && value <= 16383)
			{
				_1Ed((int)value >> 8 | 0x40);
				_1Ed((int)(value & 0xFF));
			}
			else if (value >= 0 && value <= 1073741823)
			{
				_1Ed((int)(((value >> 24) & 0xFF) | 0x80));
				_1Ed((int)((value >> 16) & 0xFF));
				_1Ed((int)((value >> 8) & 0xFF));
				_1Ed((int)(value & 0xFF));
			}
			else if (value >= 0 && value <= 4611686018427387903L)
			{
				_1Ed((int)(((value >> 56) & 0xFF) | 0xC0));
				_1Ed((int)((value >> 48) & 0xFF));
				_1Ed((int)((value >> 40) & 0xFF));
				_1Ed((int)((value >> 32) & 0xFF));
				_1Ed((int)((value >> 24) & 0xFF));
				_1Ed((int)((value >> 16) & 0xFF));
				_1Ed((int)((value >> 8) & 0xFF));
				_1Ed((int)(value & 0xFF));
			}
			else
			{
				throw new MailException(-1, "Failed to write variable length integer.");
			}
		}

				/// <summary>
				/// Writes the encoding width (1, 2, 4 or 8) as its own varint and then the value,
				/// so ReadVarIntChecked can verify the width. 300 becomes 0x02 0x41 0x2C.
				/// </summary>
				public void WriteVarIntWithPrefix(long value)
		{
			int length = 8;
			if (value >= 0 && value <= 63)
			{
				length = 1;
			}
			else if (value >= 0 && value <= 16383)
			{
				length = 2;
			}
			else if (value >= 0 && value <= 1073741823)
			{
				length = 4;
			}
			else if (value >= 0 && value <= 4611686018427387903L)
			{
				length = 8;
			}
			else
			{
				throw new MailException(-1, "Invalid variable length integer.");
			}

			WriteVarInt(length);
			WriteVarInt(value);
		}

				/// <summary>
				/// Reads the width from the first byte's top two bits, keeps the low six bits, and
				/// then appends the remaining bytes: 0x7B 0xBD gives 0x3B&lt;&lt;8 | 0xBD = 15293.
				/// When lengthOut has room, it receives the width.
				/// </summary>
				public long ReadVarInt(int[] lengthOut)
		{
			long value = _XmD() & 0xFF;
			int length = 1 << ((int)(value & 0xC0) >> 6);
			value &= 0x3F;
			if (lengthOut != null && lengthOut.Length != 0)
			{
				lengthOut[0] = length;
			}

			if (length == 1)
			{
				return value;
			}

			if (length == 2)
			{
				return (value << 8) | (_XmD() & 0xFF);
			}

			if (length == 4)
			{
				// The six prefix-free bits are shifted above the value from _wxA, which makes up a
				// 4-byte encoding. The 8-byte case below does the same with _4Fb(7).
				return (value << 24) | _wxA();
			}

			if (length == 8)
			{
				return (value << 56) | _4Fb(7);
			}

			throw new MailException(-1, "Failed to decode variable length integer.");
		}

				public long ReadVarInt()
		{
			return ReadVarInt(null);
		}

				/// <summary>
				/// Reads the prefix written by WriteVarIntWithPrefix and throws when the value's
				/// actual width differs from it. For example, a prefix of 2 followed by a one-byte
				/// value fails.
				/// </summary>
				public long ReadVarIntChecked()
		{
			int lengthLength = (int)ReadVarInt();
			int[] actualLength = new int[1];
			long result = ReadVarInt(actualLength);
			if (lengthLength != actualLength[0])
			{
				throw new MailException(-1, "Failed to decode length and variable length integer.");
			}

			return result;
		}

				/// <summary>
				/// Only the second value gets a width prefix, and the first is written plain.
				/// </summary>
				public void WriteVarIntPair(long first, long second)
		{
			WriteVarInt(first);
			WriteVarIntWithPrefix(second);
		}

				public void WriteBytesWithLength(byte[] data)
		{
			WriteVarInt(data.Length);
			// An empty array writes just the single zero length byte.
			if (data.Length != 0)
			{
				_IhC(data);
			}
		}

				public void WriteStringWithLength(string text)
		{
			// When _Hch accepts the text, a zero length is written with no payload.
			if (StringUtil._Hch(text))
			{
				WriteVarInt(0L);
				return;
			}

			// The length written is the character count of text, and it is followed by the bytes
			// _SE produces.
			WriteVarInt(text.Length);
			_IhC(StringUtil._SE(text));
		}

				/// <summary>
				/// Walks back from index _IvH-1 over zero bytes in _JPh and shrinks _IvH to just
				/// after the last non-zero byte. When every byte is zero, or the last byte is
				/// already non-zero, _IvH is unchanged.
				/// </summary>
				public void TrimTrailingZeros()
		{
			int i;
			for (i = _IvH - 1; i >= 0 && _JPh[i] == 0; i--)
			{
			}

			if (i >= 0 && i < _IvH - 1)
			{
				_IvH = i + 1;
			}
		}

				/// <summary>
				/// Only _Bsj and _IvH are set to zero, so the contents of _JPh are left in place.
				/// </summary>
				public override void Reset()
		{
			_Bsj = 0;
			_IvH = 0;
		}
	}

}
