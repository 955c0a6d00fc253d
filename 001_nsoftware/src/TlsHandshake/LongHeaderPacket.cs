/*
 * Adds the long-header fields used by Initial, version negotiation and the other long-header
 * packet classes: version, destination ID and source ID, each with accessors. ParseHeader and
 * WriteHeader handle these fields in the same order: flags, version, destination ID, source ID.
 * Each ID is preceded by a one-byte-masked length, so one method reads what the other writes.
 */
using System;
using System.Text;

namespace TlsHandshake {
	// QUIC long header packet.
	internal class LongHeaderPacket : QuicPacket {
		// Members
		protected internal long Version;

		// Properties
		public long GetVersion() {
			return Version;
		}

		public byte[] GetSourceConnectionId() {
			return SourceConnectionId;
		}

		public byte[] GetDestinationConnectionId() {
			return DestinationConnectionId;
		}

		public void SetVersion(long ver) {
			Version = ver;
		}

		public void SetSourceConnectionId(byte[] src) {
			SourceConnectionId = src;
		}

		public void SetDestinationConnectionId(byte[] dest) {
			DestinationConnectionId = dest;
		}

		// Utility
		protected internal void ParseHeader(VarIntBuffer buf) {
			HeaderFlags = (int)(buf._XmD() & 0xFF);
			// The mask keeps the version as an unsigned 32-bit value inside the long, so it cannot
			// come out negative.
			Version = buf._OJd() & 0xFFFFFFFF;
			int l = (int)(buf._XmD() & 0xFF);
			// A zero length stores LicenseChecker.Empty without calling buf._dLf, so the ID field
			// is never left null by parsing.
			if (l == 0) {
				DestinationConnectionId = LicenseChecker.Empty;
			}
			else {
				DestinationConnectionId = buf._dLf(l);
			}
			l = (int)(buf._XmD() & 0xFF);
			if (l == 0) {
				SourceConnectionId = LicenseChecker.Empty;
			}
			else {
				SourceConnectionId = buf._dLf(l);
			}
		}

		protected internal void WriteHeader(VarIntBuffer buf) {
			buf._1Ed(HeaderFlags);
			buf._bCB(Version);
			buf._1Ed(DestinationConnectionId.Length);
			buf._IhC(DestinationConnectionId);
			buf._1Ed(SourceConnectionId.Length);
			buf._IhC(SourceConnectionId);
		}

		protected internal void AppendHeader(StringBuilder sb) {
			sb.Append("Ver(0x" + StringUtil._vld(Version, 4) + "), Src(" + Codec.ToHex(SourceConnectionId) + "), Dest(" + Codec.ToHex(DestinationConnectionId) + ")");
		}

		// Members.
		protected internal byte[] DestinationConnectionId = LicenseChecker.Empty;
		protected internal byte[] SourceConnectionId = LicenseChecker.Empty;
	}
}
