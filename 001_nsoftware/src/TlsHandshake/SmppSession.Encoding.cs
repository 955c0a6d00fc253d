/*
 * Turns message text into outgoing payload bytes for the session and splits payloads that are too
 * long into numbered parts. It also holds helpers that write optional frame parameters, build and
 * parse flag bytes, mask bytes in copies of frames, and hand out sequence and reference numbers.
 * BuildPartsString calls GetPayloadBytes to pick an encoding and size. Long text then goes either
 * to AppendConcatenatedParts, which encodes part by part, or to fixed-size byte slicing. The
 * UseSegmentedEncoding and UseGsm7Packing flags, shared with ResetModem and ClearSession, choose
 * which path runs.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace TlsHandshake
{
	internal partial class SmppSession : ProxyTunnel
	{
		/// <summary>
		/// Packs 7-bit values into bytes, starting bitOffset bits into the first byte, and stops
		/// before a value that would overrun maxBytes (zero or less means no limit). consumed[0]
		/// counts only non-0x1B values, because an 0x1B is not counted as a source character on its
		/// own. An 0x1B needs 14 bits of room so it is never split from the value that follows it.
		/// With bitOffset 0, eight values fill exactly seven bytes: the first is only held in
		/// carry, and each later one completes a byte.
		/// </summary>
		private static byte[] PackSeptets(byte[] septets, int bitOffset, int maxBytes, int[] consumed)
		{
			byte[] packed = new byte[septets.Length];
			int length = 0;
			consumed[0] = 0;
			int bitBudget = ((maxBytes * 8) - bitOffset);
			if (maxBytes <= 0)
			{
				bitBudget = Int32.MaxValue;
			}
			int bitsUsed = 0;
			int shift = bitOffset;
			byte carry = 0;
			int pendingBits = 0;
			for (int i = 0; i < septets.Length; i++)
			{
				byte current = septets[i];
				// pendingBits are carried bits not yet written, so they already use up part of the
				// budget.
				int remaining = (bitBudget - bitsUsed - pendingBits);
				if (current == 0x1B)
				{
					if (remaining < 14)
					{
						break;
					}
				}
				else
				{
					if (remaining < 7)
					{
						break;
					}
					consumed[0]++;
				}
				// shift 0 means the last byte was filled completely, so this value starts a new
				// byte and is only held.
				if (shift == 0)
				{
					carry = current;
					shift = 7;
					pendingBits = 7;
				}
				else
				{
					int s = shift;
					byte value = (byte)(((byte)((current << s) & 0xFF)) | carry);
					packed[length] = (byte)(value & 0xFF);
					length++;
					// The bits that did not fit shift down into carry for the next byte; after s
					// reaches 1 nothing is left, and shift drops to 0.
					carry = (byte)((current >> (8 - s)) & 0xFF);
					pendingBits = (s - 1);
					shift--;
					// On the first value the bitOffset fill bits are already in the byte, so only
					// 8 - bitOffset bits are counted.
					if (i == 0)
					{
						bitsUsed = (bitsUsed + (8 - bitOffset));
					}
					else
					{
						bitsUsed = (bitsUsed + 8);
					}
				}
			}
			// Writes out leftover carry bits so a partial last byte is not lost.
			if (pendingBits > 0)
			{
				byte last = (byte)((0 | carry) & 0xFF);
				packed[length] = (byte)(last & 0xFF);
				length++;
			}
			return StringUtil.Slice(packed, 0, length);
		}
		/// <summary>
		/// Encodes text[start..end) one character at a time. Each character listed below is
		/// replaced by a fixed sequence starting with an underscore, some of them longer than
		/// others. Every other character is written as a single byte through AppendByte.
		/// </summary>
		private byte[] EncodeGsmText(string text, int start, int end)
		{
			TextBuffer buffer = new TextBuffer();
			for (int i = start; i < end; i++)
			{
				char ch = text[i];
				int code = (int)ch;
				switch (code)
				{
					case 64:
					{
						buffer.Append("_\x004f\x0061");
						continue;
					}
					case 163:
					{
						buffer.Append("_\x004c\x002d");
						continue;
					}
					case 165:
					{
						buffer.Append("_\x0059\x002d");
						continue;
					}
					case 232:
					{
						buffer.Append("_\x0065\x0060");
						continue;
					}
					case 233:
					{
						buffer.Append("_\x0065\x0027");
						continue;
					}
					case 249:
					{
						buffer.Append("_\x0075\x0060");
						continue;
					}
					case 236:
					{
						buffer.Append("_\x0069\x0060");
						continue;
					}
					case 242:
					{
						buffer.Append("_\x006F\x0060");
						continue;
					}
					case 199:
					{
						buffer.Append("_\x0043\x002C");
						continue;
					}
					case 216:
					{
						buffer.Append("_\x004F\x002F");
						continue;
					}
					case 248:
					{
						buffer.Append("_\x006F\x002F");
						continue;
					}
					case 197:
					{
						buffer.Append("_\x0041\x002a");
						continue;
					}
					case 229:
					{
						buffer.Append("_\x0061\x002a");
						continue;
					}
					case 0x394:
					{
						buffer.Append("_\x0067\x0064");
						continue;
					}
					case 95:
					{
						buffer.Append("_\x002d\x002d");
						continue;
					}
					case 0x3A6:
					{
						buffer.Append("_\x0067\x0066");
						continue;
					}
					case 0x393:
					{
						buffer.Append("_\x0067\x0067");
						continue;
					}
					case 0x39B:
					{
						buffer.Append("_\x0067\x006C");
						continue;
					}
					case 0x3A9:
					{
						buffer.Append("_\x0067\x006F");
						continue;
					}
					case 0x3A0:
					{
						buffer.Append("_\x0067\x0070");
						continue;
					}
					case 0x3A8:
					{
						buffer.Append("_\x0067\x0069");
						continue;
					}
					case 0x3A3:
					{
						buffer.Append("_\x0067\x0073");
						continue;
					}
					case 0x398:
					{
						buffer.Append("_\x0067\x0074");
						continue;
					}
					case 0x39E:
					{
						buffer.Append("_\x0067\x0078");
						continue;
					}
					case 0x1B:
					{
						buffer.Append("_\x0058\x0058");
						continue;
					}
					case 0xC6:
					{
						buffer.Append("_\x0041\x0045");
						continue;
					}
					case 0xE6:
					{
						buffer.Append("_\x0061\x0065");
						continue;
					}
					case 0xDF:
					{
						buffer.Append("_\x0073\x0073");
						continue;
					}
					case 0xC9:
					{
						buffer.Append("_\x0045\x0027");
						continue;
					}
					case 34:
					{
						buffer.Append("_\x0071\x0071");
						continue;
					}
					case 0x00A4:
					{
						buffer.Append("_\x006F\x0078");
						continue;
					}
					case 0x00A1:
					{
						buffer.Append("_\x0021\x0021");
						continue;
					}
					case 0xC4:
					{
						buffer.Append("_\x0041\x0022");
						continue;
					}
					case 0xD6:
					{
						buffer.Append("_\x004F\x0022");
						continue;
					}
					case 0xD1:
					{
						buffer.Append("_\x004E\x007E");
						continue;
					}
					case 0xDC:
					{
						buffer.Append("_\x0055\x0022");
						continue;
					}
					case 0xA7:
					{
						buffer.Append("_\x0073\x006F");
						continue;
					}
					case 0xBF:
					{
						buffer.Append("_\x003F\x003F");
						continue;
					}
					case 0xE4:
					{
						buffer.Append("_\x0061\x0022");
						continue;
					}
					case 0xF6:
					{
						buffer.Append("_\x006F\x0022");
						continue;
					}
					case 0xF1:
					{
						buffer.Append("_\x006E\x007E");
						continue;
					}
					case 0xFC:
					{
						buffer.Append("_\x0075\x0022");
						continue;
					}
					case 0xE0:
					{
						buffer.Append("_\x0061\x0060");
						continue;
					}
					case 94:
					{
						buffer.Append("_\x0058\x0058\x005F\x0067\x006C");
						continue;
					}
					case 123:
					{
						buffer.Append("_\x0058\x0058\x0028");
						continue;
					}
					case 124:
					{
						buffer.Append("_\x0058\x0058\x005F\x0021\x0021");
						continue;
					}
					case 125:
					{
						buffer.Append("_\x0058\x0058\x0029");
						continue;
					}
					case 92:
					{
						buffer.Append("_\x0058\x0058\x002F");
						continue;
					}
					case 91:
					{
						buffer.Append("_\x0058\x0058\x003C");
						continue;
					}
					case 126:
					{
						buffer.Append("_\x0058\x0058\x003D");
						continue;
					}
					case 93:
					{
						buffer.Append("_\x0058\x0058\x003E");
						continue;
					}
					case 0x20AC:
					{
						buffer.Append("_\x0058\x0058\x0065");
						continue;
					}
				}
				buffer.AppendByte((int)ch);
			}
			return buffer.ToArray();
		}
		/// <summary>
		/// The checks run in a fixed order: segmented encoding wins, then the Protocol 1 text form
		/// unless raw is set, then UTF-16BE when EncodingCode is 8, then StringUtil.ToBytes.
		/// </summary>
		private byte[] GetPayloadBytes(bool raw, string text)
		{
			if (UseSegmentedEncoding)
			{
				int[] consumed = new int[1];
				// Encodes the whole text with no fill bits and a zero byte limit.
				return EncodeGsm7(text, 0, text.Length, 0, 0, consumed, UseGsm7Packing);
			}
			else if (Protocol == 1 && !raw)
			{
				return EncodeGsmText(text, 0, text.Length);
			}
			else if (EncodingCode == 8)
			{
				return StringUtil.GetBytes(text, "UTF-16BE");
			}
			else
			{
				return StringUtil.ToBytes(text);
			}
		}
		/// <summary>
		/// Returns an empty string when the encoded payload fits in one part. Otherwise it returns
		/// the parts as "header,body" pairs joined by ";", each half encoded through
		/// StringUtil.EncodeBytes with mode 8. When no header is used the header half is empty.
		/// </summary>
		private string BuildPartsString(string text)
		{
			byte[] payload = GetPayloadBytes(false, text);
			int maxLength = (Protocol == 1 ? MaxPartLengthText : MaxPartLengthPdu);
			if (payload.Length <= maxLength)
			{
				return "";
			}
			// One reference is drawn per message so that every part shares it.
			byte reference = (byte)NextSequenceNumber();
			Common.ObjectList parts = new Common.ObjectList();
			// The 6-byte header is the concatenation element: 0x05 length, identifier 0x00, length
			// 3, reference, total, index.
			bool useHeader = (Protocol == 1 || ConcatMode == 0);
			int headerLength = (useHeader ? 6 : 0);
			if (UseSegmentedEncoding)
			{
				AppendConcatenatedParts(text, maxLength, reference, useHeader, UseGsm7Packing, parts);
			}
			else
			{
				int partLength = (maxLength - headerLength);
				// Example: a 300-byte payload with maxLength 140 gives partLength 134, so
				// ceil(300/134) = 3 parts of 134, 134 and 32 bytes.
				int partCount = (int)System.Math.Ceiling(((double)payload.Length) / partLength);
				// The total and index are one byte each, so more than 255 parts cannot be
				// numbered.
				if (partCount > 255)
				{
					throw new MailException(ErrorBindFailed, "Message part count cannot be longer than 0x0FF.");
				}
				int offset = 0;
				for (int i = 0; i < partCount; i++)
				{
					int chunk = System.Math.Min(payload.Length - offset, maxLength - headerLength);
					byte[] part = new byte[headerLength + chunk];
					if (headerLength > 0)
					{
						part[0] = 0x05;
						part[1] = 0x00;
						part[2] = 0x03;
						part[3] = reference;
						part[4] = (byte)(partCount);
						part[5] = (byte)(i + 1);
					}
					System.Array.Copy(payload, offset, part, headerLength, chunk);
					offset = (offset + chunk);
					parts.Add(part);
				}
			}
			TextBuffer result = new TextBuffer();
			for (int i = 0; i < parts.Count; i++)
			{
				byte[] part = (byte[])(parts[i]);
				string header = StringUtil.BytesToString(StringUtil.EncodeBytes(8, part, 0, headerLength));
				string body = StringUtil.BytesToString(StringUtil.EncodeBytes(8, part, headerLength, (part.Length - headerLength)));
				result.Append(header + "," + body);
				if (i != (parts.Count - 1))
				{
					result.Append(";");
				}
			}
			return result.GetText();
		}
		/// <summary>
		/// The text is encoded part by part so that no part's septets go past maxLength, which the
		/// fixed byte slicing cannot guarantee for packed 7-bit data. position advances by the
		/// characters consumed in each pass.
		/// </summary>
		private static void AppendConcatenatedParts(string text, int maxLength, byte reference, bool useHeader, bool packed, Common.ObjectList parts)
		{
			int headerLength = (useHeader ? 6 : 0);
			// The fill bits align the septets after the header: 48 header bits % 7 = 6, so 1 fill
			// bit is used.
			int fillBits = (useHeader ? (7 - ((headerLength * 8) % 7)) : 0);
			int position = 0;
			int partNumber = 1;
			while (position < text.Length)
			{
				int[] consumed = new int[1];
				byte[] encoded = EncodeGsm7(text, position, (text.Length - position), fillBits, (maxLength - headerLength), consumed, packed);
				position = (position + consumed[0]);
				byte[] part = new byte[headerLength + encoded.Length];
				if (headerLength > 0)
				{
					part[0] = 0x05;
					part[1] = 0x00;
					part[2] = 0x03;
					part[3] = reference;
					// The total count is not known yet; it is patched into byte 4 of every part
					// after the loop.
					part[4] = 0;
					part[5] = (byte)(partNumber);
				}
				partNumber++;
				System.Array.Copy(encoded, 0, part, headerLength, encoded.Length);
				parts.Add(part);
				if (parts.Count > 255)
				{
					throw new MailException(ErrorBindFailed, "Message part count cannot be longer than 0x0FF.");
				}
			}
			if (useHeader)
			{
				for (int i = 0; i < parts.Count; i++)
				{
					((byte[])(parts[i]))[4] = (byte)(parts.Count & 0xFF);
				}
			}
		}
		/// <summary>
		/// Locked on syncRoot so concurrent callers get distinct values. The counter runs 1 to 255
		/// and then 0, so it always fits the one-byte reference.
		/// </summary>
		private int NextSequenceNumber()
		{
			lock (syncRoot)
			{
				SequenceCounter++;
				if (SequenceCounter > 255)
				{
					SequenceCounter = 0;
				}
				return SequenceCounter;
			}
		}
		/// <summary>
		/// Restores the session's defaults and empties both part lists, leaving it ready for the
		/// next message.
		/// </summary>
		private void ResetModem()
		{
			SetOutboundData(LicenseChecker.Empty);
			SetTimeout8(10);
			SetBindAddress("");
			SetTimeout6(2775);
			SetTimeout8(ResetCommand);
			receivedParts.Clear();
			UseSegmentedEncoding = false;
			UseGsm7Packing = true;
			IsReady = true;
			pendingParts.Clear();
			lastResponse = "";
		}
		/// <summary>
		/// Reports an error with a null argument, records activity, and drops the part state while
		/// keeping IsReady and lastResponse as they are.
		/// </summary>
		private void ClearSession()
		{
			OnError(null);
			RecordActivity();
			receivedParts.Clear();
			UseSegmentedEncoding = false;
			UseGsm7Packing = true;
			pendingParts.Clear();
		}
		/// <summary>
		/// Blocks until the handler's asynchronous FireError completes. Nothing happens when no
		/// handler is set.
		/// </summary>
		public override void OnProxyError(int code, string message)
		{
			if (ErrorHandler != null)
			{
				Common.SyncExtensions.WaitSync(ErrorHandler.FireError(code, message, GetCancellationToken()));
			}
		}
		/// <summary>
		/// CheckState runs first, so a bad session state is reported before a missing response. A
		/// response with an error is rejected only when checkError is set.
		/// </summary>
		private void ValidateResponse(CimdFrame response, bool checkError)
		{
			CheckState();
			if (response == null)
			{
				throw new MailException(ErrorNoResponse, "No response from server.");
			}
			if (checkError && response.HasError())
			{
				throw new MailException(ErrorNoResponse, response.GetErrorCode().ToString() + ": " + response.GetErrorText());
			}
		}
		/// <summary>
		/// Writes the validity period, not a sender. Null or empty writes nothing, values up to 3
		/// characters use ShortFrameCode, and longer ones use LongFrameCode.
		/// </summary>
		private void WriteSenderField(CimdFrame frame)
		{
			if (GetValidityPeriod() == null || GetValidityPeriod().Length <= 0)
			{
				return;
			}
			if (GetValidityPeriod().Length <= 3)
			{
				frame.AddParameter(ShortFrameCode, GetValidityPeriod());
				return;
			}
			frame.AddParameter(LongFrameCode, GetValidityPeriod());
		}
		/// <summary>
		/// Writes the schedule delivery time the same way: nothing when empty, ShortSubjectCode for
		/// 3 characters or fewer, and code 51 otherwise.
		/// </summary>
		private void WriteSubjectField(CimdFrame frame)
		{
			if (GetScheduleDeliveryTime() == null || GetScheduleDeliveryTime().Length <= 0)
			{
				return;
			}
			if (GetScheduleDeliveryTime().Length <= 3)
			{
				frame.AddParameter(ShortSubjectCode, GetScheduleDeliveryTime());
				return;
			}
			frame.AddParameter(51, GetScheduleDeliveryTime());
		}
		private void WriteStatusFlags(CimdFrame frame)
		{
			// Only priorities 0, 2 and 3 set parameter 67. Any other value, such as 1, leaves the
			// frame untouched.
			switch (GetPriority2())
			{
				case 0:
					frame.SetIntParameter(67, 9);
					break;
				case 2:
					frame.SetIntParameter(67, 3);
					break;
				case 3:
					frame.SetIntParameter(67, 1);
					break;
			}
		}
		/// <summary>
		/// Works on a copy, so the caller's array is unchanged, and overwrites every byte before
		/// the first zero byte with 42. The zero byte itself is kept.
		/// </summary>
		private byte[] MaskEscapedBytes(byte[] data)
		{
			byte[] copy = new byte[data.Length];
			System.Array.Copy(data, 0, copy, 0, copy.Length);
			PacketBuffer buffer = new PacketBuffer(copy);
			buffer.Begin();
			while (buffer.ReadByte() != 0)
			{
				copy[buffer.GetPosition() - 1] = 42;
			}
			return copy;
		}
		/// <summary>
		/// Checks the byte after the first three. If it is 58, the bytes that follow are
		/// overwritten with 42 up to, but not including, the next byte 9.
		/// </summary>
		private byte[] MaskHeaderBytes(byte[] data)
		{
			byte[] copy = new byte[data.Length];
			System.Array.Copy(data, 0, copy, 0, copy.Length);
			CimdFrame frame = new CimdFrame(copy);
			frame.Rewind();
			frame.Skip(3);
			if (frame.ReadByte() == 58)
			{
				while (frame.ReadByte() != 9)
				{
					copy[frame.GetPosition() - 1] = 42;
				}
			}
			return copy;
		}
		/// <summary>
		/// Returns odd numbers 1, 3, ..., 255. When the counter is 128 the call returns 255 and
		/// leaves 129, which is reset to 1 on the next call.
		/// </summary>
		private int NextReference()
		{
			if (ReferenceCounter > 128 || ReferenceCounter < 1)
			{
				ReferenceCounter = 1;
			}
			return ReferenceCounter++ * 2 - 1;
		}
		/// <summary>
		/// Protocol must lie in -1..1. Passing -1 accepts any valid protocol, and any other
		/// argument must match Protocol exactly.
		/// </summary>
		private void EnsureProtocol(int protocol)
		{
			if (Protocol < -1 || Protocol >= 2)
			{
				throw new MailException(ErrorInvalidProtocol, "Invalid protocol.");
			}
			if (protocol == -1)
			{
				return;
			}
			if (Protocol != protocol)
			{
				throw new MailException(ErrorInvalidProtocol, "This feature is not supported for current protocol.");
			}
		}
		private int BuildTypeByte()
		{
			return BuildTypeByteFor(0);
		}
		/// <summary>
		/// A positive replyPath overrides the stored ReplyPathBits. In C#, &lt;&lt; binds tighter
		/// than |, so each field is shifted into place before the OR: reply path in bits 6-7,
		/// validity format from bit 3, TypeBits in the low bits.
		/// </summary>
		private int BuildTypeByteFor(int replyPath)
		{
			int bits = (replyPath > 0 ? replyPath : ReplyPathBits);
			return TypeBits | DefaultModes[ValidityIndex] | ValidityFormat << 3 | bits << 6;
		}
		/// <summary>
		/// Reverses BuildTypeByteFor. If the masked mode matches no entry in DefaultModes,
		/// ValidityIndex keeps its previous value.
		/// </summary>
		private void ParseTypeByte(int value)
		{
			ReplyPathBits = (value & 192) >> 6;
			ValidityFormat = (value & MaxAnsiFeatures) >> 3;
			int mode = value & MaxMessageType;
			for (int i = 0; i < DefaultModes.Length; i++)
			{
				if (mode == DefaultModes[i])
				{
					ValidityIndex = i;
					break;
				}
			}
			TypeBits = value & 3;
		}
		/// <summary>
		/// Example: Alphabet 2, MessageClass 1 and a user data header give 2 | 4 | 16 = 22. Each
		/// field is masked to 2 bits so that it cannot spill into its neighbour.
		/// </summary>
		private byte BuildDataCodingByte()
		{
			return (byte)((Alphabet & 3) | ((MessageClass & 3) << 2) | ((HasUserDataHeader ? 1 : 0) << 4));
		}
	}
}
