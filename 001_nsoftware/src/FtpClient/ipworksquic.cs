/*
 * Tracks which QUIC packets have arrived in each of three packet number spaces, decides when to
 * acknowledge them, and defines how QUIC frames are written to and read from a buffer of
 * variable-length integers. ReceiveManager sends each received packet to the AckTracker chosen by
 * the packet's _b7A value. The tracker records the number, updates its queue flags and alarm, and
 * later turns its received ranges into an AckFrame when BuildAck is called. After sending,
 * LogSentAck passes the frame's ranges back to the same tracker. Frame.DecodeFrames reads a
 * payload one frame after another, and each frame type reads and writes its own fields through
 * QuicBuffer.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace FtpClient
{
	/// <summary>
	/// Tracks the packets received in one packet number space and decides when to acknowledge them.
	/// </summary>
	internal class AckTracker
	{
		// Delay added to the receive time before a pending ACK is sent.
		internal long AckDelayTicks = 0;

		// Largest packet number received.
		internal long LargestPacketNumber = 0;

		// Time at which the largest packet number was received.
		internal long LargestPacketRecvTime = 0;

		// Smallest packet expected.
		internal long IgnoreBelow = 0;

		// If a packet that must be acknowledged has been received.
		internal bool AckNeeded = false;

		// Should ACK.
		internal bool AckQueued = false;

		// Number of Packets received since last ACK
		internal int UnackedReceivedCount = 0;

		// Timestamp to send the ACK
		internal long AckAlarmTime = 0;

		/// <summary>
		/// The frame most recently returned by GenerateAck, null until the first one; while it is
		/// null, QueueAckIfNeeded queues an ACK for the first ack-eliciting packet at once.
		/// </summary>
		internal AckFrame LastSentAck = null;

		// Delay exponent.
		internal int AckDelayExponent = 3;

		/// <summary>
		/// Received packet numbers. BuildAckRanges reads its ranges from last to first so that the
		/// ACK it builds lists the highest range first.
		/// </summary>
		internal AckRangeSet ReceivedRanges = new AckRangeSet();

		/// <summary>
		/// Owner used for logging and to reach the connection's logging switch.
		/// </summary>
		private ReceiveManager Manager = null;

		/// <summary>
		/// Initializes a new instance of the AckTracker structure.
		/// </summary>
		/// <param name="manager">The receive manager that owns this tracker.</param>
		/// <returns>None</returns>
		public AckTracker(ReceiveManager manager)
		{
			Manager = manager;
		}

		/// <summary>
		/// Accepts a newly received Packet.
		/// </summary>
		/// <param name="packet">The newly received packet.</param>
		/// <returns>None</returns>
		public void OnPacketReceived(QuicPacket packet)
		{
			// The packet number comes from _lFH and drives every check below.
			long packetNumber = packet._lFH();
			// Numbers below IgnoreBelow are dropped before any state changes, so they neither
			// update the largest number nor trigger an ACK.
			if (packetNumber < IgnoreBelow)
			{
				return;
			}
			// Worked out before ReceivedRanges and LargestPacketNumber change, so the packet is
			// compared with the last ACK actually built. Example: after an ACK of [8, 10] and [2,
			// 5], packet 6 is out of order but 11 is not.
			bool outOfOrder = IsMissingFromLastAck(packetNumber);
			// Uses >= rather than > so that a repeat of the largest number refreshes its receive
			// time.
			if (packetNumber >= LargestPacketNumber)
			{
				LargestPacketNumber = packetNumber;
				LargestPacketRecvTime = FtpLogging.Clock._6eB();
			}
			// _9Sf records the number in ReceivedRanges, and its result decides whether AckNeeded
			// is raised.
			bool added = ReceivedRanges._9Sf(packetNumber);
			bool ackEliciting = packet._SEe();
			// The non-short-circuit & evaluates both sides; AckNeeded rises only for an
			// ack-eliciting packet that _9Sf reported as added.
			if (added & ackEliciting)
			{
				AckNeeded = true;
			}
			if (ackEliciting)
			{
				// Runs for every ack-eliciting packet, even one _9Sf did not add, and passes the
				// receive time of the largest packet rather than this packet's time.
				QueueAckIfNeeded(LargestPacketRecvTime, outOfOrder);
			}
		}

		/// <summary>
		/// Removes a set of acknowledged packet ranges from the received ranges.
		/// </summary>
		/// <param name="ranges">The start and end of each packet range.</param>
		/// <returns>None</returns>
		public void LogAckRanges(long[] ranges)
		{
			// _OcH gets the flat [start, end] pairs and returns a list that is also read in pairs;
			// that list is formatted only when received-packet logging is on.
			FtpLogging.ObjectList removed = ReceivedRanges._OcH(ranges);
			if (Manager.Connection.ShouldLogReceivedPackets())
			{
				StringBuilder text = new StringBuilder();
				text.Append("Acked Packets: ");
				// Steps by two because each range takes two consecutive entries.
				for (int i = 0; i < removed.Count; i = i + 2)
				{
					text.Append("[" + removed[i] + ", " + removed[i + 1] + "]");
				}
				// LogState checks the logging switch again and appends the current largest number
				// and the remaining ranges.
				LogState(text.ToString());
			}
		}

		/// <summary>
		/// Decide if we should queue an ACK.
		/// </summary>
		/// <param name="receiveTime">The time the packet is received.</param>
		/// <param name="outOfOrder">If the packet is out of order.</param>
		/// <returns>None</returns>
		private void QueueAckIfNeeded(long receiveTime, bool outOfOrder)
		{
			// Before any ACK has been built, every ack-eliciting packet queues one at once; the
			// log line is written only when the flag first turns on.
			if (LastSentAck == null)
			{
				if (!AckQueued)
				{
					Manager.Log("Queueing ACK because the first packet should be acknowledged.");
				}
				AckQueued = true;
				return;
			}
			// Once an ACK is queued, later packets change nothing until GenerateAck resets the
			// flags, so UnackedReceivedCount stops growing.
			if (AckQueued)
			{
				return;
			}
			// Example: after an ACK, the first in-order packet gives a count of 1 and arms the
			// alarm at receiveTime + AckDelayTicks; the second gives a count of 2 and queues the
			// ACK.
			UnackedReceivedCount++;
			// A packet that fills a hole below the last ACK's largest number is acknowledged
			// without delay.
			if (outOfOrder)
			{
				AckQueued = true;
			}
			if (UnackedReceivedCount >= 2)
			{
				Manager.Log("Queueing ACK because we have " + UnackedReceivedCount + " received after the last ACK");
				AckQueued = true;
			}
			else if (AckAlarmTime == 0L)
			{
				// The alarm is armed only if none is pending, so later packets cannot push an
				// existing deadline back.
				AckAlarmTime = receiveTime + AckDelayTicks;
				Manager.Log("Set ACK Alarm to " + AckAlarmTime);
			}
			// ShouldFastAck can queue the ACK even when the count is still below 2.
			if (ShouldFastAck())
			{
				AckQueued = true;
			}
			// Any queued ACK clears the alarm, even one armed a few lines above, so
			// GetNextAckTimer stops reporting it.
			if (AckQueued)
			{
				AckAlarmTime = 0L;
			}
		}

		/// <summary>
		/// Build an Ack frame to send.
		/// </summary>
		/// <param name="checkTimer">If true, an ACK is only built when one is queued or the ACK timer expired.</param>
		/// <returns>The Ack frame, or null if none should be sent.</returns>
		public AckFrame GenerateAck(bool checkTimer)
		{
			// Nothing new to acknowledge, so null is returned even if AckQueued is set.
			if (!AckNeeded)
			{
				return null;
			}
			long now = FtpLogging.Clock._6eB();
			// When checkTimer is false, the frame is built whenever AckNeeded is true, whatever
			// the queue flag and alarm say.
			if (checkTimer)
			{
				if (!AckQueued)
				{
					// Without a queued ACK, an alarm of 0 means none is armed and a later alarm is
					// not yet due. Example: with the alarm at 500, a clock of 499 returns null and
					// a clock of 500 builds the frame.
					if (AckAlarmTime == 0L || AckAlarmTime > now)
					{
						return null;
					}
				}
				// Only reached when an ACK is queued or the alarm is due, so this logs the alarm
				// case.
				if (!AckQueued && AckAlarmTime != 0L)
				{
					Manager.Log("Sending ACK because the ACK timer expired");
				}
			}
			AckFrame ack = new AckFrame();
			// The delay is the time since the largest packet arrived, scaled by DecodeAckDelay;
			// example: a difference of 16 with exponent 3 gives 16 × 1000 / 8 = 2000.
			ack.AckDelay = (int)AckFrame.DecodeAckDelay(now - LargestPacketRecvTime, AckDelayExponent);
			// The delay already computed is passed in because its encoded size counts toward the
			// range size limit.
			ack.AckRanges = BuildAckRanges(ack.AckDelay);
			// The stored frame becomes the reference for IsMissingFromLastAck and ShouldFastAck,
			// and once it exists QueueAckIfNeeded counts packets instead of queueing at once.
			LastSentAck = ack;
			// All scheduling state resets, so the next ack-eliciting packet starts a new count and
			// a new alarm.
			AckAlarmTime = 0L;
			AckQueued = false;
			AckNeeded = false;
			UnackedReceivedCount = 0;
			return ack;
		}

		// Determines if a packet was missing from the last ACK sent
		private bool IsMissingFromLastAck(long packetNumber)
		{
			// With no previous ACK, nothing can be out of order.
			if (LastSentAck == null || packetNumber < IgnoreBelow)
			{
				return false;
			}
			// ContainsPacket expects the highest range first, which is the order BuildAckRanges
			// and Decode produce.
			return packetNumber < LastSentAck.GetLargestAcked() && !LastSentAck.ContainsPacket(packetNumber);
		}

		// Determines fastack.
		private bool ShouldFastAck()
		{
			if (LastSentAck == null)
			{
				return false;
			}
			// _B9 yields one PacketNumberRange, possibly null; its _22F is the field
			// BuildAckRanges writes into the start slot of a pair.
			PacketNumberRange range = ReceivedRanges._B9();
			// True when that range starts more than one above the largest packet of the last ACK
			// and _3cD() is 1. Example: if the last ACK reached 10, a range starting at 12
			// qualifies and one starting at 11 does not.
			return range != null && range._22F > LastSentAck.GetLargestAcked() + 1 && range._3cD() == 1;
		}

		/// <summary>
		/// Flattens ReceivedRanges into [start, end] pairs, highest range first, and trims the list
		/// to what AckFrame.CountRangesThatFit allows; an empty set gives an empty array.
		/// </summary>
		private long[] BuildAckRanges(long ackDelay)
		{
			if (ReceivedRanges._Qhd())
			{
				return new long[0];
			}
			FtpLogging.ObjectList ranges = ReceivedRanges._y3();
			long[] all = new long[ranges.Count * 2];
			int index = 0;
			// Walks from the end so that the last entry of _y3 becomes the first pair of the
			// array.
			for (int i = ranges.Count - 1; i >= 0; i--)
			{
				PacketNumberRange range = (PacketNumberRange)ranges[i];
				all[index++] = range._22F;
				all[index++] = range._04A;
			}
			// The count includes the first range, so it is at least 1 for a non-empty array.
			int count = AckFrame.CountRangesThatFit(all, ackDelay);
			// If every range fits, the full array is returned without copying.
			if (count * 2 == all.Length)
			{
				return all;
			}
			// Example: 5 ranges with a count of 3 keep the first 6 entries and drop the last 4.
			long[] kept = new long[count * 2];
			long[] dropped = new long[all.Length - 2 * count];
			Array.Copy(all, 0, kept, 0, count * 2);
			Array.Copy(all, count * 2, dropped, 0, all.Length - count * 2);
			// Dropped ranges go to ReceivedRanges._OcH, the same call LogAckRanges makes with the
			// ranges of a sent ACK.
			ReceivedRanges._OcH(dropped);
			// dropped[1] is the end of the highest dropped range.
			Manager.Log("The number of Ack ranges are too large, drop the Ack ranges below " + dropped[1]);
			return kept;
		}

		/// <summary>
		/// Formats the largest number, its receive time and every range in _y3 order, and returns
		/// at once when received-packet logging is off.
		/// </summary>
		private void LogState(string prefix)
		{
			if (!Manager.Connection.ShouldLogReceivedPackets())
			{
				return;
			}
			StringBuilder text = new StringBuilder();
			// An empty prefix leaves out the leading separator.
			if (prefix.Length > 0)
			{
				text.Append(prefix + ", ");
			}
			text.Append("LargestPacketNum: " + LargestPacketNumber + ", ");
			text.Append("LargestPacketRecvTime: " + LargestPacketRecvTime + ", ");
			text.Append("Packet Num Ranges: ");
			FtpLogging.ObjectList ranges = ReceivedRanges._y3();
			for (int i = 0; i < ranges.Count; i++)
			{
				PacketNumberRange range = (PacketNumberRange)ranges[i];
				text.Append("[" + range._22F + ", " + range._04A + "]");
			}
			text.Append(",");
			Manager.Log(text.ToString());
		}
	}

	/// <summary>
	/// Tracks received packets and pending acknowledgements for each packet number space.
	/// </summary>
	internal class ReceiveManager
	{
		/// <summary>
		/// One tracker per packet number space, indexed by the packet's _b7A value; fixed at three,
		/// all created in the constructor.
		/// </summary>
		private AckTracker[] Trackers = new AckTracker[3];
		
		/// <summary>
		/// Gives access to the crypto session, the logging switch and the debug log.
		/// </summary>
		internal QuicConnection Connection;

		/// <summary>
		/// Initializes a new instance of the ReceiveManager structure.
		/// </summary>
		/// <param name="connection">The connection the packets are received on.</param>
		/// <returns>None</returns>
		public ReceiveManager(QuicConnection connection)
		{
			Connection = connection;
			Trackers[0] = new AckTracker(this);
			Trackers[1] = new AckTracker(this);
			Trackers[2] = new AckTracker(this);
		}

		/// <summary>
		/// Notify that a packet has been received.
		/// </summary>
		/// <param name="packet">The newly received packet.</param>
		/// <returns>None</returns>
		public void ProcessPacket(QuicPacket packet)
		{
			// Packets with a negative _b7A are skipped, so they reach no tracker and cause no
			// crypto session call.
			if (packet._b7A() < 0)
			{
				return;
			}
			Trackers[packet._b7A()].OnPacketReceived(packet);
			// Runs after the tracker update, so _2xE receives a largest packet number that
			// includes this packet when the tracker accepted it.
			Connection.GetCryptoSession()._2xE(packet._b7A(), false, Trackers[packet._b7A()].LargestPacketNumber);
		}

		/// <summary>
		/// Find an Ack frame to send.
		/// </summary>
		/// <param name="space">The type of packet number space</param>
		/// <param name="checkTimer">If true, an ACK is only built when one is queued or the ACK timer expired</param>
		/// <returns>The Ack frame, or null if none should be sent.</returns>
		public AckFrame BuildAck(int space, bool checkTimer)
		{
			// space must be 0, 1 or 2; any other value throws IndexOutOfRangeException from the
			// array access.
			return Trackers[space].GenerateAck(checkTimer);
		}

		/// <summary>
		/// Find the time at which the next Ack is scheduled to be sent.
		/// </summary>
		/// <returns>Time at which the next Ack is scheduled to be sent.</returns>
		public long GetNextAckTimer()
		{
			// Picks the earliest armed alarm of the three trackers, where 0 means unarmed.
			// Example: alarms of 0, 500 and 300 give 300, and all zeros give 0.
			long first = Trackers[0].AckAlarmTime;
			long second = Trackers[1].AckAlarmTime;
			long third = Trackers[2].AckAlarmTime;
			long earliest = long.MaxValue;
			if (first > 0L && first < earliest)
			{
				earliest = first;
			}
			if (second > 0L && second < earliest)
			{
				earliest = second;
			}
			if (third > 0L && third < earliest)
			{
				earliest = third;
			}
			if (earliest != long.MaxValue)
			{
				return earliest;
			}
			return 0L;
		}

		/// <summary>
		/// Acknowledge a set of received packets.
		/// </summary>
		/// <param name="space">Packet number space.</param>
		/// <param name="ack">The acknowledged packets.</param>
		/// <returns>None</returns>
		public void LogSentAck(int space, AckFrame ack)
		{
			// Passes the ranges of an ACK that was sent back to the tracker of that space.
			Trackers[space].LogAckRanges(ack.AckRanges);
		}

		public void Log(string message)
		{
			// Every tracker and manager message carries the same prefix in the connection's debug
			// log.
			Connection.LogDebug("[Receive Manager] " + message);
		}
	}

	/// <summary>
	/// ByteBuffer2 extended with QUIC variable-length integers: the top two bits of the first byte
	/// give a length of 1, 2, 4 or 8 bytes, and the remaining bits hold the value in big-endian
	/// order.
	/// </summary>
	internal class QuicBuffer : ByteBuffer2
	{
		public QuicBuffer()
			: base()
		{
		}

		public QuicBuffer(byte[] data)
			: base(data)
		{
		}

		/// <summary>
		/// Calculate the length for a given number when it is encoded as a variable length integer.
		/// </summary>
		/// <param name="value">The number to be encoded.</param>
		/// <returns>Length in bytes when the provided number is encoded; -1 if the number is too large.</returns>
		public static int GetVarIntLength(long value)
		{
			// Negative values throw, while values above 2^62 - 1 return -1 instead of throwing.
			// Example: 63 needs 1 byte, 64 needs 2, and 16384 needs 4.
			if (value < 0L)
			{
				throw new OAuthException(-1, "Failed to write variable length integer: " + value);
			}
			if (value <= 63L)
			{
				return 1;
			}
			if (value <= 16383L)
			{
				return 2;
			}
			if (value <= 1073741823L)
			{
				return 4;
			}
			if (value <= 4611686018427387903L)
			{
				return 8;
			}
			return -1;
		}

		///<summary>Write a number to the current buffer, encoding it as a variable length integer.</summary>
		///
		///<param name="value">The number to be encoded.</param>
		///<returns>None</returns>
		public void WriteVarInt(long value)
		{
			// Each branch writes the value big-endian with the length tag ORed into the top bits
			// of the first byte. Example: 300 becomes 0x41 0x2C, since 300 >> 8 = 1 ORed with 64
			// gives 0x41, and 300 & 255 = 44.
			if (value >= 0L && value <= 63L)
			{
				// _WvG writes the single byte; values up to 63 already have both top bits clear,
				// which is the 1-byte tag.
				_WvG((byte)value);
				return;
			}
			if (value >= 0L && value <= 16383L)
			{
				_Std((int)value >> 8 | 64);
				_Std((int)value & 255);
				return;
			}
			if (value >= 0L && value <= 1073741823L)
			{
				// Tag 128 marks four bytes; example: 1,000,000 is written as 0x80 0x0F 0x42 0x40.
				_Std((int)(value >> 24 & 255L) | 128);
				_Std((int)(value >> 16 & 255L));
				_Std((int)(value >> 8 & 255L));
				_Std((int)(value & 255L));
				return;
			}
			if (value >= 0L && value <= 4611686018427387903L)
			{
				// Tag 192 marks eight bytes; the 62-bit limit keeps the value's own top two bits
				// clear.
				_Std((int)(value >> 56 & 255L) | 192);
				_Std((int)(value >> 48 & 255L));
				_Std((int)(value >> 40 & 255L));
				_Std((int)(value >> 32 & 255L));
				_Std((int)(value >> 24 & 255L));
				_Std((int)(value >> 16 & 255L));
				_Std((int)(value >> 8 & 255L));
				_Std((int)(value & 255L));
				return;
			}
			// Negative values fail every range check and also end here.
			throw new OAuthException(-1, "Failed to write variable length integer.");
		}

		///<summary>Write a number to the current buffer, preceding the number with its encoded length and then encoding it as a variable length integer.</summary>
		///<param name="value">The number to be encoded and Written.</param>
		///<returns>None</returns>
		public void WriteVarIntWithLength(long value)
		{
			// The length prefix is itself a varint of at most 8, so it takes one byte before the
			// value; example: 300 writes 0x02 0x41 0x2C.
			int length = 8;
			if (value >= 0L && value <= 63L)
			{
				length = 1;
			}
			else if (value >= 0L && value <= 16383L)
			{
				length = 2;
			}
			else if (value >= 0L && value <= 1073741823L)
			{
				length = 4;
			}
			else if (value >= 0L && value <= 4611686018427387903L)
			{
				length = 8;
			}
			else
			{
				// Negative or out-of-range values throw before anything is written.
				throw new OAuthException(-1, "Invalid variable length integer.");
			}
			WriteVarInt(length);
			WriteVarInt(value);
		}

		/// <summary>
		/// This method decodes a number encoded as a variable length integer from a packet.
		/// </summary>
		/// <param name="encodedLength">If the caller needs the length of the number read, it is stored in encodedLength[0]; this is the number of bytes occupied by the number in the packet. Otherwise it can be null and is ignored.</param>
		/// <returns>The number decoded from the input packet.</returns>
		public long ReadVarIntValue(int[] encodedLength)
		{
			// _J4F reads the first byte; masking with 255 keeps only its low eight bits before the
			// tag is taken.
			long value = _J4F() & 255L;
			// The top two bits select 1 << 0..3 bytes. Example: a first byte of 0x41 gives 64 >> 6
			// = 1, so a length of 2, and the value keeps 0x41 & 63 = 1.
			int length = 1 << (((int)value & 192) >> 6);
			value &= 63L;
			// encodedLength is optional; a null or empty array skips the report.
			if (encodedLength != null && encodedLength.Length != 0)
			{
				encodedLength[0] = length;
			}
			if (length == 1)
			{
				return value;
			}
			if (length == 2)
			{
				// Continuing the example: 1 << 8 | 0x2C gives 300.
				return value << 8 | _J4F() & 255;
			}
			if (length == 4)
			{
				// The remaining 24 bits come from _zzd.
				return value << 24 | (long)_zzd();
			}
			if (length == 8)
			{
				// The remaining 56 bits come from _dyD(7).
				return value << 56 | _dyD(7);
			}
			throw new OAuthException(-1, "Failed to decode variable length integer.");
		}

		///<summary>Decode the next number from the current buffer; the number must have been encoded as a variable length integer.</summary>
		///<returns>The decoded number.</returns>
		public long ReadVarInt()
		{
			return ReadVarIntValue(null);
		}

		///<summary>Decodes a number from the current buffer; the number must have been written with its encoded length and been encoded as a variable length integer.</summary>
		///<returns>The decoded number.</returns>
		public long ReadLengthPrefixedVarInt()
		{
			// Reads the length written by WriteVarIntWithLength, then the value, and throws if the
			// value's own tag disagrees. Example: 0x02 0x41 0x2C gives 300, while 0x04 0x41 0x2C
			// fails.
			int expectedLength = (int)ReadVarInt();
			int[] actualLength = new int[1];
			long value = ReadVarIntValue(actualLength);
			if (expectedLength != actualLength[0])
			{
				throw new OAuthException(-1, "Failed to decode length and variable length integer.");
			}
			return value;
		}

		///<summary>Writes an offset as a variable length integer, followed by a length written with its encoded length.</summary>
		///<param name="offset">The offset of the data.</param>
		///<param name="length">The length of the data.</param>
		///<returns>None</returns>
		public void WriteVarIntPair(long offset, long length)
		{
			WriteVarInt(offset);
			// The length goes through WriteVarIntWithLength, so a reader must use ReadVarInt and
			// then ReadLengthPrefixedVarInt.
			WriteVarIntWithLength(length);
		}

		///<summary>Writes a byte array layed out according to RFC 9000 Section 16. This is to avoid confusion with ByteBuffer2._Ri which does not write the length and uses raw VarInts</summary>
		///<param name="data">The byte array to write</param>
		public void WriteLengthPrefixedBytes(byte[] data)
		{
			// data must not be null; an empty array writes only the 0 length prefix.
			WriteVarInt(data.Length);
			if (data.Length != 0)
			{
				_Ri(data);
			}
		}

		///<summary>Writes a string layed out according to RFC 9000 Section 16.</summary>
		///<param name="text">The string to write</param>
		public void WriteLengthPrefixedString(string text)
		{
			// Null or blank text writes a 0 length and no bytes; otherwise the prefix is
			// text.Length and the bytes come from StringUtil._aAB.
			if (StringUtil.IsBlank(text))
			{
				WriteVarInt(0L);
				return;
			}
			WriteVarInt(text.Length);
			_Ri(StringUtil._aAB(text));
		}

		/// <summary>
		/// Removes all trailing 0 bytes from the buffer.
		/// </summary>
		/// <returns>None</returns>
		public void TrimTrailingZeros()
		{
			int index;
			// Scans backward over _iFf from the last byte inside the length _2VF until it finds a
			// nonzero byte.
			for (index = _2VF - 1; index >= 0 && _iFf[index] == 0; index--) {}
			// The length shrinks only when a nonzero byte exists with at least one zero after it.
			// Example: bytes 1, 2, 0, 0 give a length of 2, while an all-zero buffer keeps its
			// length.
			if (index >= 0 && index < _2VF - 1)
			{
				_2VF = index + 1;
			}
		}

		/// <summary>
		/// Resets the length and the current read position to the beginning of the buffer, but does not modify or clear the contents of the buffer.
		/// </summary>
		public override void Clear()
		{
			// Only _LsC and _2VF are reset; the bytes in _iFf stay in place.
			_LsC = 0;
			_2VF = 0;
		}

	}

	/// <summary>
	/// Base for all frame types. FrameType holds the type byte written on the wire, and subclasses
	/// override Encode and Decode, plus IsAckEliciting for frames that do not elicit an ACK.
	/// </summary>
	internal class Frame
	{
		/// <summary>
		/// Type values on the wire: STREAM uses 8 through 15 with flag bits, ACK adds 3 for the ECN
		/// form, and MAX_STREAMS and STREAMS_BLOCKED use one value per direction.
		/// </summary>
		public const int PaddingFrameType = 0;
		public const int PingFrameType = 1;
		public const int AckFrameType = 2;
		public const int AckEcnFrameType = 3;
		public const int ResetStreamFrameType = 4;
		public const int StopSendingFrameType = 5;
		public const int CryptoFrameType = 6;
		public const int NewTokenFrameType = 7;
		public const int StreamFrameType = 8;
		public const int MaxDataFrameType = 16;
		public const int MaxStreamDataFrameType = 17;
		public const int MaxStreamsBidiFrameType = 18;
		public const int MaxStreamsUniFrameType = 19;
		public const int DataBlockedFrameType = 20;
		public const int StreamDataBlockedFrameType = 21;
		public const int StreamsBlockedBidiFrameType = 22;
		public const int StreamsBlockedUniFrameType = 23;
		public const int NewConnectionIdFrameType = 24;
		public const int RetireConnectionIdFrameType = 25;
		public const int PathChallengeFrameType = 26;
		public const int PathResponseFrameType = 27;
		public const int ConnectionCloseQuicFrameType = 28;
		public const int ConnectionCloseAppFrameType = 29;
		public const int HandshakeDoneFrameType = 30;
		/// <summary>
		/// Stays -1 until a subclass constructor or CreateFrame sets it.
		/// </summary>
		protected internal int FrameType = -1;
		public Frame()
		{
		}

		public int GetFrameType()
		{
			return FrameType;
		}

		/// <summary>
		/// Frames elicit an ACK by default; only PADDING, ACK and CONNECTION_CLOSE override this to
		/// false.
		/// </summary>
		public virtual bool IsAckEliciting()
		{
			return true;
		}

		/// <summary>
		/// The base Decode reads nothing, which is all that frames with no fields after the type,
		/// such as PING and HANDSHAKE_DONE, need.
		/// </summary>
		public virtual void Decode(QuicBuffer buffer)
		{
		}

		public virtual void Encode(QuicBuffer buffer)
		{
		}

		/// <summary>
		/// Measures size by actually encoding into a scratch buffer and reading its _FiG, the same
		/// bound PaddingFrame.Decode uses for positions; a plain Frame encodes nothing and measures
		/// 0.
		/// </summary>
		public virtual int GetEncodedLength()
		{
			QuicBuffer bufferOut = new QuicBuffer();
			Encode(bufferOut);
			return bufferOut._FiG();
		}

		/// <summary>
		/// Maps a type byte to a frame object without reading its body; the exact type is stored
		/// afterwards so that flag bits and variants are kept.
		/// </summary>
		public static Frame CreateFrame(int type)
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
			// ACK with ECN shares the class, and AckFrame.Decode checks FrameType to read the
			// extra counts.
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
			// Any type from 8 to 15 is STREAM; the low three bits are the offset, length and FIN
			// flags that StreamFrame reads back from FrameType.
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
			// The value passed to the constructor is overwritten below with the same value.
			case 29:
				frame = new ConnectionCloseFrame(ConnectionCloseAppFrameType);
				break;
			case 28:
				frame = new ConnectionCloseFrame(ConnectionCloseQuicFrameType);
				break;
			case 30:
				frame = new HandshakeDoneFrame();
				break;
			// Unknown types get a plain Frame whose Decode reads nothing.
			default:
				frame = new Frame();
				break;
			}
			// Overrides each constructor's default; for example, type 13 yields a StreamFrame with
			// FrameType 13 instead of 8.
			frame.FrameType = type;
			return frame;
		}

		public static FtpLogging.ObjectList DecodeFrames(byte[] data)
		{
			FtpLogging.ObjectList frames = new FtpLogging.ObjectList();
			QuicBuffer buffer = new QuicBuffer(data);
			// Loops while _i9e reports bytes left. Each Decode must read exactly its frame's body,
			// because the next byte is taken as the next frame type.
			while (buffer._i9e() > 0)
			{
				// The type is read as one byte through _J4F, not as a varint.
				int type = buffer._J4F();
				Frame frame = CreateFrame(type);
				frame.Decode(buffer);
				frames.Add(frame);
			}
			return frames;
		}
	}

	//Frames listed in the same order as the RFC

	//Padding Frame:
	// PADDING {
	//   Type (i) = 0x00,
	// }
	internal class PaddingFrame : Frame
	{
		/// <summary>
		/// Number of zero bytes the frame stands for; Encode writes exactly this many, and the
		/// first of them serves as the type byte.
		/// </summary>
		public int PaddingLength = 1;
		public PaddingFrame()
		{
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

		public override void Decode(QuicBuffer buffer)
		{
			// The type byte has already been read, so counting starts at the current position _Fqg
			// and peeks with _iPE until it finds a nonzero byte or reaches the end of the data.
			int start = buffer._Fqg();
			int position = start;
			while (position < buffer._FiG() && buffer._iPE(position) == 0)
			{
				position++;
			}
			// _S5 moves the position past the zeros; example: five zero bytes give one type byte
			// and a PaddingLength of 4.
			buffer._S5(position);
			PaddingLength = position - start;
		}

		public override void Encode(QuicBuffer buffer)
		{
			byte[] padding = new byte[PaddingLength];
			for (int i = 0; i < padding.Length; i++)
			{
				padding[i] = 0;
			}
			// No separate type byte is written because the PADDING type is itself 0.
			buffer._Ri(padding);
		}

		public string Describe()
		{
			return "PADDING: (" + PaddingLength + ")";
		}
	}

	//PING Frame:
	// PING {
	//   Type (i) = 0x01,
	// }

	internal class PingFrame : Frame
	{
		public PingFrame()
		{
			FrameType = 1;
		}

		public override void Encode(QuicBuffer buffer)
		{
			// Only the type byte is written through _Std, the same single-byte writer WriteVarInt
			// uses; there is no body to read.
			buffer._Std(1);
		}

		public string Describe()
		{
			return "PING:";
		}
	}

	//ACK Frame:
	// ACK Range {
	//   Gap (i),
	//   ACK Range Length (i),
	// }

	// ACK Frame {
	//   Type (i) = 0x02..0x03,
	//   Largest Acknowledged (i),
	//   ACK Delay (i),
	//   ACK Range Count (i),
	//   First ACK Range (i),
	//   ACK Range (..) ...,
	//   [ECN Counts (..)],
	// }
	internal class AckFrame : Frame
	{
		/// <summary>
		/// Always type 2 when built here; CreateFrame sets 3 on received frames that carry ECN
		/// counts.
		/// </summary>
		public AckFrame()
		{
			FrameType = 2;
		}

		public override bool IsAckEliciting()
		{
			return false;
		}

		public override void Decode(QuicBuffer buffer)
		{
			// Largest Acknowledged, ACK Delay, range count and first range are read in wire order.
			long largest = buffer.ReadVarInt();
			AckDelay = (int)buffer.ReadVarInt();
			long declaredRangeCount = buffer.ReadVarInt();
			int firstRange = (int)buffer.ReadVarInt();
			// Each ACK range occupies at least two bytes (gap and length).
			if (declaredRangeCount < 0L || declaredRangeCount > buffer._i9e() / 2)
			{
				// Rejecting here stops an array from being sized from a count the remaining bytes
				// cannot hold.
				throw new OAuthException(-1, "Invalid ACK range count: " + declaredRangeCount);
			}
			int rangeCount = (int)declaredRangeCount;
			// Two entries for the first range plus two for each further range.
			AckRanges = new long[2 + rangeCount * 2];
			// Example: a largest number of 10 with a first range of 2 gives [8, 10].
			long smallest = largest - firstRange;
			AckRanges[0] = smallest;
			AckRanges[1] = largest;
			for (int i = 1; i <= rangeCount; i++)
			{
				int gap = (int)buffer.ReadVarInt();
				int length = (int)buffer.ReadVarInt();
				// A gap of g means g + 1 numbers left out, hence the extra 2. Example: after [8,
				// 10], a gap of 1 and a length of 3 give [2, 5], leaving 6 and 7 out.
				largest = smallest - gap - 2;
				smallest = largest - length;
				AckRanges[i * 2] = smallest;
				AckRanges[i * 2 + 1] = largest;
			}
			if (FrameType == AckEcnFrameType)
			{
				// The three ECN counts are read and thrown away.
				buffer.ReadVarInt();
				buffer.ReadVarInt();
				buffer.ReadVarInt();
			}
		}

		public override void Encode(QuicBuffer buffer)
		{
			// Always written as type 2, so ECN counts are never sent.
			buffer._Std(2);
			buffer.WriteVarInt(AckRanges[1]);
			buffer.WriteVarInt(AckDelay);
			// The count leaves out the first range, which is written separately.
			buffer.WriteVarInt(AckRanges.Length / 2 - 1);
			buffer.WriteVarInt((int)(AckRanges[1] - AckRanges[0]));
			for (int i = 2; i < AckRanges.Length; i += 2)
			{
				// Inverse of Decode: [8, 10] followed by [2, 5] gives a gap of 8 − 5 − 2 = 1 and a
				// length of 5 − 2 = 3.
				long gap = AckRanges[i - 2] - AckRanges[i + 1] - 2;
				long length = AckRanges[i + 1] - AckRanges[i];
				buffer.WriteVarInt(gap);
				buffer.WriteVarInt(length);
			}
		}

		public string Describe()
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
		/// Estimates the encoded size range by range and returns how many leading ranges fit below
		/// 1200 bytes, always counting the first range as fitting.
		/// </summary>
		public static int CountRangesThatFit(long[] ranges, long ackDelay)
		{
			// Starts from one type byte, the largest number, the delay, a fixed 8 and the first
			// range length.
			int size = 1 + QuicBuffer.GetVarIntLength(ranges[1]) + QuicBuffer.GetVarIntLength(ackDelay) + 8 + QuicBuffer.GetVarIntLength((int)(ranges[1] - ranges[0]));
			int count = 1;
			for (int i = 2; i < ranges.Length; i += 2)
			{
				long gap = ranges[i - 2] - ranges[i + 1] - 2;
				long length = ranges[i + 1] - ranges[i];
				size += QuicBuffer.GetVarIntLength(gap);
				size += QuicBuffer.GetVarIntLength(length);
				// The range that reaches the limit is not counted; example: if the third range
				// pushes the size to 1200, the count stays 2.
				if (size >= 1200)
				{
					break;
				}
				count++;
			}
			return count;
		}

		public long GetLargestAcked()
		{
			// Index 1 is the end of the highest range.
			return AckRanges[1];
		}

		public long GetSmallestAcked()
		{
			// The second-to-last entry is the start of the lowest range.
			return AckRanges[AckRanges.Length - 2];
		}

		public static long DecodeAckDelay(long value, int exponent)
		{
			// Example: 16 with exponent 3 gives 16 × 1000 / 8 = 2000; integer division truncates.
			return value * 1000L / (1 << exponent);
		}

		public static long EncodeAckDelay(long value, int exponent)
		{
			// Inverse scaling: 2000 with exponent 3 gives 2000 × 8 / 1000 = 16.
			return value * (1 << exponent) / 1000L;
		}

		/// <summary>
		/// Walks the ranges from highest down and stops as soon as the number is above a range's
		/// end, since no lower range can hold it. Example: with [8, 10] and [2, 5], 7 returns false
		/// at the second range.
		/// </summary>
		public bool ContainsPacket(long packetNumber)
		{
			for (int i = 0; i < AckRanges.Length; i += 2)
			{
				long start = AckRanges[i];
				long end = AckRanges[i + 1];
				if (packetNumber >= start && packetNumber <= end)
				{
					return true;
				}
				if (packetNumber > end)
				{
					return false;
				}
			}
			return false;
		}

		public int AckDelay;
		/// <summary>
		/// Flat [smallest, largest] pairs with the highest range first; Encode, the getters and
		/// ContainsPacket rely on this order.
		/// </summary>
		public long[] AckRanges;
	}

	//RESET_STREAM Frame:
	// RESET_STREAM Frame {
	//   Type (i) = 0x04,
	//   Stream ID (i),
	//   Application Protocol Error Code (i),
	//   Final Size (i),
	// }
	internal class ResetStreamFrame : Frame
	{
		public long StreamId = 0L;

		public long AppErrorCode = 0L;

		public long FinalSize = 0L;

		public ResetStreamFrame()
		{
			FrameType = 4;
		}

		public ResetStreamFrame(long streamId, long appErrorCode, long finalSize)
		{
			FrameType = 4;
			StreamId = streamId;
			AppErrorCode = appErrorCode;
			FinalSize = finalSize;
		}

		/// <summary>
		/// Fields are read as varints in the same order Encode writes them.
		/// </summary>
		public override void Decode(QuicBuffer buffer)
		{
			StreamId = buffer.ReadVarInt();
			AppErrorCode = buffer.ReadVarInt();
			FinalSize = buffer.ReadVarInt();
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(4);
			buffer.WriteVarInt(StreamId);
			buffer.WriteVarInt(AppErrorCode);
			buffer.WriteVarInt(FinalSize);
		}

		public string Describe()
		{
			return "RESET_STREAM: (StreamId: " + StreamId + ", AppErrorCode: " + AppErrorCode + ", FinalSize: " + FinalSize + ")";
		}
	}


	//STOP_SENDING Frame:
	// STOP_SENDING Frame {
	//   Type (i) = 0x05,
	//   Stream ID (i),
	//   Application Protocol Error Code (i),
	// }
	internal class StopSendingFrame : Frame
	{
		public long StreamId = 0L;

		public long AppErrorCode = 0L;

		public StopSendingFrame()
		{
			FrameType = 5;
		}

		public StopSendingFrame(long streamId, long appErrorCode)
		{
			FrameType = 5;
			StreamId = streamId;
			AppErrorCode = appErrorCode;
		}

		/// <summary>
		/// Same layout as RESET_STREAM without the final size.
		/// </summary>
		public override void Decode(QuicBuffer buffer)
		{
			StreamId = buffer.ReadVarInt();
			AppErrorCode = buffer.ReadVarInt();
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(5);
			buffer.WriteVarInt(StreamId);
			buffer.WriteVarInt(AppErrorCode);
		}

		public string Describe()
		{
			return "STOP_SENDING: (StreamId: " + StreamId + ", AppErrorCode: " + AppErrorCode + ")";
		}
	}


	//CRYPTO Frame:
	// CRYPTO Frame {
	//   Type (i) = 0x06,
	//   Offset (i),
	//   Length (i),
	//   Crypto Data (..),
	// }
	internal class CryptoFrame : Frame
	{
		public long Offset = 0L;

		public byte[] Data = null;

		public CryptoFrame()
		{
			FrameType = 6;
		}

		public CryptoFrame(long offset, byte[] dataIn)
		{
			FrameType = 6;
			Offset = offset;
			Data = dataIn;
		}

		public override void Decode(QuicBuffer buffer)
		{
			Offset = buffer.ReadVarInt();
			long length = buffer.ReadVarInt();
			// _8Oc takes exactly the declared length, leaving the buffer at the next frame.
			Data = buffer._8Oc((int)length);
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(6);
			buffer.WriteVarInt(Offset);
			// WriteLengthPrefixedBytes writes the length and the data together, matching the two
			// separate reads in Decode.
			buffer.WriteLengthPrefixedBytes(Data);
		}

		public string Describe()
		{
			return "CRYPTO: (Offset: " + Offset + ", Length: " + Data.Length + ")";
		}
	}


	//NEW_TOKEN Frame:
	// NEW_TOKEN Frame {
	//   Type (i) = 0x07,
	//   Token Length (i),
	//   Token (..),
	// }
	internal class NewTokenFrame : Frame
	{
		public byte[] Token = null;

		public NewTokenFrame()
		{
			FrameType = 7;
		}

		public NewTokenFrame(byte[] buf)
		{
			FrameType = 7;
			Token = buf;
		}

		public override void Decode(QuicBuffer buffer)
		{
			int length = (int)buffer.ReadVarInt();
			// The token length is a varint, and _8Oc then reads that many bytes.
			Token = buffer._8Oc(length);
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(7);
			buffer.WriteLengthPrefixedBytes(Token);
		}

		public string Describe()
		{
			return "NEW_TOKEN: (TokenLen: " + Token.Length + ", Token: " + KeyDerivation._MYA(Token) + ")";
		}
	}


	//STREAM Frame:
	// STREAM Frame {
	//   Type (i) = 0x08..0x0f,
	//   Stream ID (i),
	//   [Offset (i)],
	//   [Length (i)],
	//   Stream Data (..),
	// }
	internal class StreamFrame : Frame
	{
		/// <summary>
		/// Stays -1 until set; the constructors that take an ID and Decode always assign it.
		/// </summary>
		public long StreamId = -1L;

		/// <summary>
		/// A negative offset means none is written; Decode sets 0 when the frame carries none.
		/// </summary>
		public long StreamOffset = 0L;

		/// <summary>
		/// -1 means no length field, in which case Decode takes the data from _57D instead of a
		/// counted read.
		/// </summary>
		public int DataLength = 0;

		public byte[] Data = null;

		public StreamFrame()
		{
			FrameType = 8;
		}

		/// <summary>
		/// Builds a frame of type 8 with no offset or length fields; Encode skips both because they
		/// are -1.
		/// </summary>
		public StreamFrame(long streamId, byte[] dataIn)
		{
			StreamId = streamId;
			FrameType = 8;
			StreamOffset = -1L;
			DataLength = -1;
			Data = dataIn;
		}

		/// <summary>
		/// Each part that is supplied sets its flag bit: offset 4, length 2, FIN 1. Example: offset
		/// 100, no length and finished give 8 | 4 | 1 = 13.
		/// </summary>
		public StreamFrame(long streamId, long offset, int length, byte[] dataIn, bool finished)
		{
			StreamId = streamId;
			FrameType = 8;
			if (offset >= 0L)
			{
				FrameType |= 4;
			}
			if (length >= 0)
			{
				FrameType |= 2;
			}
			if (finished)
			{
				FrameType |= 1;
			}
			StreamOffset = offset;
			DataLength = length;
			Data = dataIn;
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
				// -2 has every bit set except bit 0, so only the FIN flag is cleared.
				FrameType &= -2;
			}
		}

		public override void Decode(QuicBuffer buffer)
		{
			StreamId = buffer.ReadVarInt();
			// An absent offset reads as 0, while an absent length reads as -1.
			StreamOffset = (HasOffset() ? buffer.ReadVarInt() : 0);
			DataLength = (HasLength() ? ((int)buffer.ReadVarInt()) : (-1));
			if (DataLength >= 0)
			{
				Data = buffer._8Oc(DataLength);
				return;
			}
			Data = buffer._57D();
		}

		public override void Encode(QuicBuffer buffer)
		{
			// The whole FrameType, flags included, is the type byte, so the flags must match which
			// optional fields are written below.
			buffer._Std(FrameType);
			buffer.WriteVarInt(StreamId);
			if (StreamOffset >= 0L)
			{
				buffer.WriteVarInt(StreamOffset);
			}
			if (DataLength >= 0)
			{
				buffer.WriteVarInt(DataLength);
			}
			buffer._Ri(Data);
		}


		public string Describe()
		{
			return "STREAM: (StreamID: " + StreamId + ((StreamId + StreamOffset < 0) ? "" : (", Offset: " + StreamOffset)) + ", Length: " + Data.Length + (IsFinished() ? ", Finished" : "") + ")";
		}
	}


	//MAX_DATA Frame:
	// MAX_DATA Frame {
	//   Type (i) = 0x10,
	//   Maximum Data (i),
	// }
	internal class MaxDataFrame : Frame
	{
		public long MaxData = 0L;

		public MaxDataFrame()
		{
			FrameType = 16;
		}

		public MaxDataFrame(long maxData)
		{
			FrameType = 16;
			MaxData = maxData;
		}

		public override void Decode(QuicBuffer buffer)
		{
			// The only field is one varint.
			MaxData = buffer.ReadVarInt();
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(16);
			buffer.WriteVarInt(MaxData);
		}

		public string Describe()
		{
			return "MAX_DATA: (MaxData: " + MaxData + ")";
		}
	}


	//MAX_STREAM_DATA Frame:
	// MAX_STREAM_DATA Frame {
	//   Type (i) = 0x11,
	//   Stream ID (i),
	//   Maximum Stream Data (i),
	// }
	internal class MaxStreamDataFrame : Frame
	{
		public long StreamId = 0L;

		public long MaxStreamData = 0L;

		public MaxStreamDataFrame()
		{
			FrameType = 17;
		}

		public MaxStreamDataFrame(long streamId, long maxStreamData)
		{
			FrameType = 17;
			StreamId = streamId;
			MaxStreamData = maxStreamData;
		}

		public override void Decode(QuicBuffer buffer)
		{
			StreamId = buffer.ReadVarInt();
			// Stream ID then limit, each a varint, mirroring Encode.
			MaxStreamData = buffer.ReadVarInt();
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(17);
			buffer.WriteVarInt(StreamId);
			buffer.WriteVarInt(MaxStreamData);
		}

		public string Describe()
		{
			return "MAX_STREAM_DATA: (StreamID: " + StreamId + ", MaxStreamData: " + MaxStreamData + ")";
		}
	}


	//MAX_STREAMS Frames:
	// MAX_STREAMS Frame {
	//   Type (i) = 0x12..0x13,
	//   Maximum Streams (i),
	// }
	internal class MaxStreamsFrame : Frame
	{
		public long MaxStreams = 0L;

		public MaxStreamsFrame()
		{
			FrameType = 18;
		}

		public MaxStreamsFrame(int maxStreams, bool bidirectional)
		{
			// 18 is bidirectional and 19 unidirectional; Encode writes whichever is stored.
			FrameType = (bidirectional ? 18 : 19);
			MaxStreams = maxStreams;
		}

		public override void Decode(QuicBuffer buffer)
		{
			MaxStreams = buffer.ReadVarInt();
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(FrameType);
			buffer.WriteVarInt(MaxStreams);
		}

		public string Describe()
		{
			return "MAX_STREAMS: (MaxStreams: " + MaxStreams + ")";
		}
	}


	//DATA_BLOCKED Frame:
	// DATA_BLOCKED Frame {
	//   Type (i) = 0x14,
	//   Data Limit (i),
	// }
	internal class DataBlockedFrame : Frame
	{
		public long MaximumData = 0L;

		public DataBlockedFrame()
		{
			FrameType = 20;
		}

		public DataBlockedFrame(long maximumData)
		{
			FrameType = 20;
			MaximumData = maximumData;
		}

		public override void Decode(QuicBuffer buffer)
		{
			// The only field is one varint.
			MaximumData = buffer.ReadVarInt();
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(20);
			buffer.WriteVarInt(MaximumData);
		}

		public string Describe()
		{
			return "DATA_BLOCKED: (Maximum Data: " + MaximumData + ")";
		}
	}


	//STREAM_DATA_BLOCKED Frame:
	// STREAM_DATA_BLOCKED Frame {
	//   Type (i) = 0x15,
	//   Stream ID (i),
	//   Stream Data Limit (i),
	// }
	internal class StreamDataBlockedFrame : Frame
	{
		public long StreamId = 0L;

		public long MaxStreamData = 0L;

		public StreamDataBlockedFrame()
		{
			FrameType = 21;
		}

		public StreamDataBlockedFrame(long streamId, long maxStreamData)
		{
			FrameType = 21;
			StreamId = streamId;
			MaxStreamData = maxStreamData;
		}

		public override void Decode(QuicBuffer buffer)
		{
			// Stream ID then limit, each a varint, mirroring Encode.
			StreamId = buffer.ReadVarInt();
			MaxStreamData = buffer.ReadVarInt();
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(21);
			buffer.WriteVarInt(StreamId);
			buffer.WriteVarInt(MaxStreamData);
		}

		public string Describe()
		{
			return "STREAM_DATA_BLOCKED: (StreamID: " + StreamId + ", MaxStreamData: " + MaxStreamData + ")";
		}
	}


	//STREAMS_BLOCKED Frames:
	// STREAMS_BLOCKED Frame {
	//   Type (i) = 0x16..0x17,
	//   Stream Limit (i),
	// }
	internal class StreamsBlockedFrame : Frame
	{
		public long MaxStreams = 0L;

		public StreamsBlockedFrame()
		{
			FrameType = 22;
		}

		public StreamsBlockedFrame(int maxStreams, bool bidirectional)
		{
			// 22 is bidirectional and 23 unidirectional, which Describe reports.
			FrameType = (bidirectional ? 22 : 23);
			MaxStreams = maxStreams;
		}

		public override void Decode(QuicBuffer buffer)
		{
			MaxStreams = buffer.ReadVarInt();
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(FrameType);
			buffer.WriteVarInt(MaxStreams);
		}

		public string Describe()
		{
			return "STREAMS_BLOCKED: (MaxStreams: " + MaxStreams + ", Bidirectional: " + (FrameType == 22) + ")";
		}
	}


	//NEW_CONNECTION_ID Frame:
	// NEW_CONNECTION_ID Frame {
	//   Type (i) = 0x18,
	//   Sequence Number (i),
	//   Retire Prior To (i),
	//   Length (8),
	//   Connection ID (8..160),
	//   Stateless Reset Token (128),
	// }
	internal class NewConnectionIdFrame : Frame
	{
		public long SequenceNumber = 0L;

		public long RetirePriorTo = 0L;

		public byte[] ConnectionId = null;

		public byte[] StatelessResetToken = null;

		public NewConnectionIdFrame()
		{
			FrameType = 24;
		}

		public override void Decode(QuicBuffer buffer)
		{
			SequenceNumber = buffer.ReadVarInt();
			RetirePriorTo = buffer.ReadVarInt();
			// The connection ID length is a single byte, not a varint.
			int length = buffer._J4F() & 0xFF;
			ConnectionId = buffer._8Oc(length);
			// The reset token is a fixed 16 bytes with no length prefix.
			StatelessResetToken = buffer._8Oc(16);
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(24);
			buffer.WriteVarInt(SequenceNumber);
			buffer.WriteVarInt(RetirePriorTo);
			// Mirrors Decode's layout: a one-byte length, the ID, then the token as it is.
			buffer._Std(ConnectionId.Length);
			buffer._Ri(ConnectionId);
			buffer._Ri(StatelessResetToken);
		}

		public string Describe()
		{
			return "NEW_CONN_ID: (SeqNum: " + SequenceNumber + ", RetirePriorTo: " + RetirePriorTo + ", ConnId: " + KeyDerivation._MYA(ConnectionId) + ")";
		}
	}


	//RETIRE_CONNECTION_ID Frame:
	// RETIRE_CONNECTION_ID Frame {
	//   Type (i) = 0x19,
	//   Sequence Number (i),
	// }
	internal class RetireConnectionIdFrame : Frame
	{
		public long SequenceNumber = 0L;

		public RetireConnectionIdFrame()
		{
			FrameType = 25;
		}

		public RetireConnectionIdFrame(long sequenceNumber)
		{
			FrameType = 25;
			SequenceNumber = sequenceNumber;
		}

		public override void Decode(QuicBuffer buffer)
		{
			// The only field is one varint.
			SequenceNumber = buffer.ReadVarInt();
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(25);
			buffer.WriteVarInt(SequenceNumber);
		}

		public string Describe()
		{
			return "RETIRE_CONN_ID: (PkNum: " + SequenceNumber + ")";
		}
	}


	//PATH_CHALLENGE Frame:
	// PATH_CHALLENGE Frame {
	//   Type (i) = 0x1a,
	//   Data (64),
	// }
	internal class PathChallengeFrame : Frame
	{
		public byte[] Data = null;

		public PathChallengeFrame()
		{
			FrameType = 26;
		}

		public PathChallengeFrame(byte[] buf)
		{
			FrameType = 26;
			Data = buf;
		}

		public override void Decode(QuicBuffer buffer)
		{
			// The data is a fixed 8 bytes with no length prefix.
			Data = buffer._8Oc(8);
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(26);
			buffer._Ri(Data);
		}

		public string Describe()
		{
			return "PATH_CHALLENGE: (Data: " + KeyDerivation._MYA(Data) + ")";
		}
	}


	//PATH_RESPONSE Frame:
	// PATH_RESPONSE Frame {
	//   Type (i) = 0x1b,
	//   Data (64),
	// }
	internal class PathResponseFrame : Frame
	{
		public byte[] Data = null;

		public PathResponseFrame()
		{
			FrameType = 27;
		}

		public PathResponseFrame(byte[] buf)
		{
			FrameType = 27;
			Data = buf;
		}

		public override void Decode(QuicBuffer buffer)
		{
			// Same fixed 8-byte body as PATH_CHALLENGE; only the type differs.
			Data = buffer._8Oc(8);
		}

		public override void Encode(QuicBuffer buffer)
		{
			buffer._Std(27);
			buffer._Ri(Data);
		}

		public string Describe()
		{
			return "PATH_RESPONSE: (Data: " + KeyDerivation._MYA(Data) + ")";
		}
	}


	//CONNECTION_CLOSE Frame:
	// CONNECTION_CLOSE Frame {
	//   Type (i) = 0x1c..0x1d,
	//   Error Code (i),
	//   [Frame Type (i)],
	//   Reason Phrase Length (i),
	//   Reason Phrase (..),
	// }
	internal class ConnectionCloseFrame : Frame
	{
		/// <summary>
		/// Transport error codes that GetErrorDescription turns into text.
		/// </summary>
		public const long NoError = 0L;

		public const long InternalError = 1L;

		public const long ConnectionRefused = 2L;

		public const long FlowControlError = 3L;

		public const long StreamLimitError = 4L;

		public const long StreamStateError = 5L;

		public const long FinalSizeError = 6L;

		public const long FrameEncodingError = 7L;

		public const long TransportParameterError = 8L;

		public const long ConnectionIdLimitError = 9L;

		public const long ProtocolViolation = 10L;

		public const long InvalidTokenError = 11L;

		public const long ApplicationError = 12L;

		public const long CryptoBufferExceeded = 13L;

		public const long KeyUpdateError = 14L;

		public const long AeadLimitReached = 15L;

		public const long NoViablePathError = 16L;

		/// <summary>
		/// Codes from CryptoErrorStart to CryptoErrorEnd are passed on to TlsConstants._cHd after
		/// subtracting the start.
		/// </summary>
		public const long CryptoErrorStart = 256L;

		public const long CryptoErrorEnd = 511L;

		public long ErrorCode = 0L;

		/// <summary>
		/// The frame type carried inside the close frame; it is on the wire only for type 28.
		/// </summary>
		public int FrameType2 = 0;

		/// <summary>
		/// Made from text with StringUtil._aAB in the four-argument constructor and turned back
		/// with _o4G for display.
		/// </summary>
		public byte[] ReasonPhrase = null;

		/// <summary>
		/// CreateFrame calls this with 28 or 29, and Decode then fills in the rest.
		/// </summary>
		public ConnectionCloseFrame(int type)
		{
			FrameType = type;
		}

		public ConnectionCloseFrame(int type, long errorCode, string reason, int frameType)
		{
			FrameType = type;
			ErrorCode = errorCode;
			FrameType2 = frameType;
			ReasonPhrase = StringUtil._aAB(reason);
		}

		public override void Decode(QuicBuffer buffer)
		{
			ErrorCode = buffer.ReadVarInt();
			// Only type 28 carries the extra frame type; for 29, FrameType2 stays 0.
			if (FrameType == 28)
			{
				FrameType2 = (int)buffer.ReadVarInt();
			}
			long length = buffer.ReadVarInt();
			ReasonPhrase = buffer._8Oc((int)length);
		}

		public override void Encode(QuicBuffer buffer)
		{
			// Any type other than 29 is written as a type 28 frame with the frame type field.
			if (FrameType == 29)
			{
				buffer._Std(29);
				buffer.WriteVarInt(ErrorCode);
				buffer.WriteLengthPrefixedBytes(ReasonPhrase);
			}
			else
			{
				buffer._Std(28);
				buffer.WriteVarInt(ErrorCode);
				buffer.WriteVarInt(FrameType2);
				buffer.WriteLengthPrefixedBytes(ReasonPhrase);
			}
		}
		
		public override bool IsAckEliciting()
		{
			return false;
		}

		public string GetErrorDescription()
		{
			// A non-empty reason phrase takes priority over any code lookup.
			if (ReasonPhrase != null && ReasonPhrase.Length != 0)
			{
				return StringUtil._o4G(ReasonPhrase);
			}
			// Application closes (type 29) have no code table here.
			if (FrameType != 28)
			{
				return "No error description";
			}
			if (ErrorCode >= 256 && ErrorCode <= 511)
			{
				// Subtracting 256 gives the value passed to TlsConstants._cHd; example: 296 passes
				// 40.
				return TlsConstants._cHd((int)(ErrorCode - 256));
			}
			if (ErrorCode == 0L)
			{
				return "No error";
			}
			if (ErrorCode == 1L)
			{
				return "Implementation error";
			}
			if (ErrorCode == 2L)
			{
				return "Server refuses a connection";
			}
			if (ErrorCode == 3L)
			{
				return "Flow control error";
			}
			if (ErrorCode == 4L)
			{
				return "Too many streams opened";
			}
			if (ErrorCode == 5L)
			{
				return "Frame received in invalid stream state";
			}
			if (ErrorCode == 6L)
			{
				return "Change to final size";
			}
			if (ErrorCode == 7L)
			{
				return "Frame encoding error";
			}
			if (ErrorCode == 8L)
			{
				return "Error in transport parameters";
			}
			if (ErrorCode == 9L)
			{
				return "Too many connection IDs received";
			}
			if (ErrorCode == ProtocolViolation)
			{
				return "Generic protocol violation";
			}
			if (ErrorCode == InvalidTokenError)
			{
				return "Invalid Token received";
			}
			if (ErrorCode == ApplicationError)
			{
				return "Application error";
			}
			if (ErrorCode == CryptoBufferExceeded)
			{
				return "CRYPTO data buffer overflowed";
			}
			if (ErrorCode == KeyUpdateError)
			{
				return "Invalid packet protection update";
			}
			if (ErrorCode == AeadLimitReached)
			{
				return "Excessive use of packet protection keys";
			}
			if (ErrorCode == NoViablePathError)
			{
				return "No viable network path exists";
			}
			// Codes 17 to 255 and codes above 511 end here.
			return "Unknown QUIC error";
		}

		public string Describe()
		{
			string text = "CONN_CLOSE(" + ((FrameType == 28) ? "QUIC" : "Application") + "): (ErrCode: " + ErrorCode;
			// A frame type of zero is left out, so application closes never show one.
			if (FrameType2 > 0)
			{
				text = text + ", FrameType: " + FrameType2;
			}
			if (ReasonPhrase != null && ReasonPhrase.Length != 0)
			{
				text = text + ", Reason: " + StringUtil._o4G(ReasonPhrase);
			}
			else
			{
				// Without a reason phrase, the text comes from GetErrorDescription's code lookup.
				text = text + " Description: " + GetErrorDescription();
			}
			return text + ")";
		}
	}


	//HANDSHAKE_DONE Frame:
	// HANDSHAKE_DONE Frame {
	//   Type (i) = 0x1e,
	// }
	internal class HandshakeDoneFrame : Frame
	{
		public HandshakeDoneFrame()
		{
			FrameType = 30;
		}

		public override void Encode(QuicBuffer buffer)
		{
			// Only the type byte is written, and the base Decode reads nothing for this frame.
			buffer._Std(30);
		}

		public string Describe()
		{
			return "HANDSHAKE_DONE: ";
		}
	}
}
