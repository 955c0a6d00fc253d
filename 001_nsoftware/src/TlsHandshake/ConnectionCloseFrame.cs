/*
 * Holds a connection-close frame of type 28 or 29, writes it to and reads it from a VarIntBuffer,
 * and renders it as text. Read fills ErrorCode, then FrameType2 (for type 28 only), then Reason.
 * Write emits the same fields in the same order after the type value. GetErrorDescription first
 * uses the reason bytes and otherwise falls back to a code table that applies only to type 28.
 * Describe builds its log string from these same fields.
 */
using System;
using System.Security.Cryptography;

namespace TlsHandshake {
	// Connection Close Frame
	internal class ConnectionCloseFrame : Frame {
		// Error codes.
		public const long NoError = 0x00,
			InternalError = 0x01,
			ConnectionRefused = 0x02,
			FlowControlError = 0x03,
			StreamLimitError = 0x04,
			StreamStateError = 0x05,
			FinalSizeError = 0x06,
			FrameEncodingError = 0x07,
			TransportParameterError = 0x08,
			ConnectionIdLimitError = 0x09,
			ProtocolViolation = 0x0A,
			InvalidToken = 0x0B,
			ApplicationError = 0x0C,
			CryptoBufferExceeded = 0x0D,
			KeyUpdateError = 0x0E,
			AeadLimitReached = 0x0F,
			NoViablePath = 0x10,
			CryptoErrorBase = 0x00000100,
			CryptoErrorLimit = 0x000001FF;

		// Members
		public long ErrorCode;
		/// <summary>
		/// Frame type that triggered the close. It goes on the wire only for type 28, and Write
		/// leaves it out for type 29 even when the constructor has set it.
		/// </summary>
		public int FrameType2;
		public byte[] Reason;

		// Constructors
		public ConnectionCloseFrame(int type) {
			this.FrameType = type;
		}

		public ConnectionCloseFrame(int type, long code, string reason, int frameType) {
			this.FrameType = type;
			ErrorCode = code;
			FrameType2 = frameType;
			Reason = StringUtil._SE(reason);
		}

		public override void Read(VarIntBuffer buf) {
			ErrorCode = buf.ReadVarInt();
			if (FrameType == 28) {
				FrameType2 = (int)buf.ReadVarInt();
			}
			long reasonLen = buf.ReadVarInt();
			// The declared length is checked against buf._xlf() before it is narrowed to int, so a
			// negative or larger value throws MailException instead of reaching the cast.
			if (reasonLen < 0 || reasonLen > buf._xlf()) {
				throw new MailException("Invalid reason phrase length: " + reasonLen.ToString());
			}
			Reason = buf._dLf((int)reasonLen);
		}

		public override void Write(VarIntBuffer buf) {
			// Only 29 takes the short form. Any other FrameType, not just 28, is written as a type
			// 28 frame that includes FrameType2.
			if (FrameType == 29) {
				buf._1Ed(29);
				buf.WriteVarInt(ErrorCode);
				buf.WriteBytesWithLength(Reason);
				return;
			}
			buf._1Ed(28);
			buf.WriteVarInt(ErrorCode);
			buf.WriteVarInt(FrameType2);
			buf.WriteBytesWithLength(Reason);
		}

		/// <summary>
		/// Close frames never report ack-eliciting, so a packet holding only this frame gives false
		/// from ContainsAckEliciting.
		/// </summary>
		public override bool IsAckEliciting() {
			return false;
		}

		public string GetErrorDescription() {
			if (Reason != null && Reason.Length > 0) {
				return StringUtil._JM(Reason);
			}
			// With no reason, only type 28 codes are looked up. For example, type 29 with code 5
			// returns "No error description".
			if (FrameType != 28) {
				return "No error description";
			}
			// Codes 0x100 to 0x1FF become an index by subtracting the base. For example, 0x12A
			// passes 0x2A to TlsConstants._kDc.
			if (ErrorCode >= CryptoErrorBase && ErrorCode <= CryptoErrorLimit) {
				return TlsConstants._kDc((int)(ErrorCode - CryptoErrorBase));
			}
			switch (ErrorCode) {
				case 0x00: return "No error";
				case 0x01: return "Implementation error";
				case 0x02: return "Server refuses a connection";
				case 0x03: return "Flow control error";
				case 0x04: return "Too many streams opened";
				case 0x05: return "Frame received in invalid stream state";
				case 0x06: return "Change to final size";
				case 0x07: return "Frame encoding error";
				case 0x08: return "Error in transport parameters";
				case 0x09: return "Too many connection IDs received";
				case 0x0A: return "Generic protocol violation";
				case 0x0B: return "Invalid Token received";
				case 0x0C: return "Application error";
				case 0x0D: return "CRYPTO data buffer overflowed";
				case 0x0E: return "Invalid packet protection update";
				case 0x0F: return "Excessive use of packet protection keys";
				case 0x10: return "No viable network path exists";
				default: return "Unknown QUIC error";
			}
		}

		public override String Describe() {
			String s = "CONN_CLOSE(" + (FrameType == 28 ? "QUIC" : "Application") + "): (ErrCode: " + ErrorCode.ToString();
			// Added only when positive, so a type 29 frame built with FrameType2 0 omits it.
			if (FrameType2 > 0) {
				s += ", FrameType: " + FrameType2.ToString();
			}
			if (Reason != null && Reason.Length > 0) {
				s += ", Reason: " + StringUtil._JM(Reason);
			} else {
				s += " Description: " + GetErrorDescription();
			}
			s += ")";
			return s;
		}
	}
}
