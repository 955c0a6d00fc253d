/*
 * Models an Initial long-header packet. The constructor picks type bits by version. WriteContent
 * emits the header, the token and a payload protected with the connection's client initial secret.
 * ParseContentAsync reads the same layout back using the server initial secret. Both set
 * EncodedLength to the difference in buf._7hf() before and after.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace TlsHandshake {
	// QUIC Initial packet.
	internal class InitialPacket : LongHeaderPacket {
		// Members
		private byte[] token = LicenseChecker.Empty;

		// Properties
		public byte[] GetToken() {
			return token;
		}

		public void SetToken(byte[] token) {
			this.token = token;
		}

		// Constructors
		public InitialPacket(long version) {
			// Version 1798521807, which ParseAsync treats as QUIC version 2, gets 0xD0. Every
			// other version gets 0xC0.
			HeaderFlags = (version == 1798521807) ? InitialTypeBitsV2 /*0xD0*/ : InitialTypeBits /*0xC0*/;
			SetVersion(version);
		}

		public override int GetTokenLength() {
			return 0;
		}

		public override void WriteContent(VarIntBuffer buf, TlsConnection conn) {
			int pos = buf._7hf();

			WriteHeader(buf);
			buf.WriteBytesWithLength(token);
			WriteLengthPrefixedPayload(buf, pos, conn.GetClientInitialSecret());
			EncodedLength = buf._7hf() - pos;
		}

		public override async Task ParseContentAsync(VarIntBuffer buf, TlsConnection conn) {
			int pos = buf._7hf();
			ParseHeader(buf);
			long tokLen = buf.ReadVarInt();
			// The token length is bounded by buf._xlf() before the cast, just as the reason length
			// is in ConnectionCloseFrame.
			if (tokLen < 0 || tokLen > buf._xlf()) {
				throw new MailException("Invalid token length: " + tokLen.ToString());
			}
			token = buf._dLf((int)tokLen);
			ParsePayload(buf, pos, conn.GetServerInitialSecret());
			EncodedLength = buf._7hf() - pos;
		}

		public String Describe() {
			StringBuilder sb = new StringBuilder();
			sb.Append("[INITIAL    ] ");
			AppendHeader(sb);
			sb.Append(", Token(" + Codec.ToHex(token) + ")");
			sb.Append(", PkNum(" + PacketNumber.ToString() + ")");
			AppendFrames(sb);
			return sb.ToString();
		}
	}
}
