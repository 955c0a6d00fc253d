/*
 * Models a version negotiation packet: a long header followed by a list of 32-bit versions.
 * QuicPacket.ParseAsync creates one when the version field reads 0. ParseContentAsync reads the
 * header, then sizes the list as buf._xlf() / 4 (for example, 14 gives three entries) and reads
 * each version masked to unsigned. WriteContent writes the header followed by each version.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace TlsHandshake {
	// Version Negotiation Packet.
	internal class VersionNegotiationPacket : LongHeaderPacket {
		public long[] GetSupportedVersions() {
			return supportedVersions;
		}

		public VersionNegotiationPacket() {
		}

		public VersionNegotiationPacket(long[] versions) {
			// Only the long-header bit 0x80 is set, with no type bits.
			HeaderFlags = LongHeaderFlag;
			supportedVersions = versions;
		}

		public override void WriteContent(VarIntBuffer buf, TlsConnection conn) {
			WriteHeader(buf);
			for (int i = 0; i < supportedVersions.Length; i++) {
				buf._bCB(supportedVersions[i]);
			}
			// Takes buf._7hf() itself as EncodedLength, rather than a difference from a start
			// value as InitialPacket does.
			EncodedLength = buf._7hf();
		}

		public override async Task ParseContentAsync(VarIntBuffer buf, TlsConnection conn) {
			ParseHeader(buf);
			supportedVersions = new long[buf._xlf() / 4];
			for (int i = 0; i < supportedVersions.Length; i++) {
				supportedVersions[i] = buf._OJd() & 0xFFFFFFFF;
			}
			EncodedLength = buf._7hf();
		}

		public String Describe() {
			StringBuilder sb = new StringBuilder();
			sb.Append("[VERSION_NEG] ");
			AppendHeader(sb);
			sb.Append(", SupportedVers(");
			for (int i = 0; i < supportedVersions.Length; i++) {
				sb.Append(i > 0 ? ", " : "");
				sb.Append(StringUtil._vld(supportedVersions[i], 4));
			}
			sb.Append(")");
			return sb.ToString();
		}

		// Members.
		private long[] supportedVersions;
	}
}
