/*
 * Base for QUIC packets: holds the flags, packet number and frame list, picks a packet class for
 * incoming bytes, and applies packet and header protection. ParseAsync inspects the first byte
 * and, for long headers, the version after it, then creates the matching subclass and awaits its
 * ParseContentAsync. On receipt, ParsePayload reads the length, removes header protection to
 * recover the packet number, derives the nonce, hands ciphertext and tag to the protector, and
 * parses the frames. On sending, frames are serialized, the packet number is written with its
 * length patched into the first byte, the payload is protected, and header protection comes last.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace TlsHandshake {
	// QUIC packet.
	internal class QuicPacket {
		// Defines.
		public const int MaxPacketSize = 1500; // Max size of whole UDP datagram payload.
		public const int LongHeaderFlag = 0x80; // Long Header.
		public const int InitialTypeBits = 0xC0; // Long Header, Initial Packet Type.
		public const int ZeroRttTypeBits = 0xD0; // Long Header, 0-RTT Packet Type.
		public const int HandshakeTypeBits = 0xE0; // Long Header, Handshake Packet Type.
		public const int RetryTypeBits = 0xF0; // Long Header, Retry Packet Type.
		public const int InitialTypeBitsV2 = 0xD0; // Long Header, Initial Packet Type (version 2).
		public const int ZeroRttTypeBitsV2 = 0xE0; // Long Header, 0-RTT Packet Type (version 2).
		public const int HandshakeTypeBitsV2 = 0xF0; // Long Header, Handshake Packet Type (version 2).
		public const int RetryTypeBitsV2 = 0xC0; // Long Header, Retry Packet Type (version 2).
		public const int ShortHeaderType = 0x40; // Short Header.

		// Members.
		protected internal long PacketNumber = 0;
		/// <summary>
		/// Stays null until AddFrame or a parse sets it. GetFrameCount and both acknowledgement
		/// checks treat null as an empty list.
		/// </summary>
		protected internal Common.ObjectList Frames = null;

		public int GetHeaderFlags() {
			return HeaderFlags;
		}

		public long GetPacketNumber() {
			return PacketNumber;
		}

		public void SetPacketNumber(long pn) {
			PacketNumber = pn;
		}

		public int GetFrameCount() {
			if (null != Frames) {
				return Frames.Count;
			}
			return 0;
		}

		public int GetEncodedLength() {
			return EncodedLength;
		}

		public Common.ObjectList GetFrames() {
			return Frames;
		}

		public bool IsLongHeader() {
			return ((HeaderFlags & QuicPacket.LongHeaderFlag) == QuicPacket.LongHeaderFlag);
		}

		public void AddFrame(Frame f) {
			if (null == Frames) {
				Frames = new Common.ObjectList();
			}
			Frames.Add(f);
		}

		/// <summary>
		/// The base returns -1, and InitialPacket overrides it to return 0.
		/// </summary>
		public virtual int GetTokenLength() {
			return -1;
		}

		public bool ContainsAckEliciting() {
			// Stops at the first frame whose IsAckEliciting is true. A null or empty list gives
			// false.
			for (int i = 0; null != Frames && i < Frames.Count; i++) {
				Frame f = (Frame)Frames[i];
				if (f.IsAckEliciting()) {
					return true;
				}
			}
			return false;
		}

		public virtual bool RequiresAcknowledgement() {
			// Looks only at the frame class: any frame other than AckFrame or ConnectionCloseFrame
			// makes this true. For example, [Ack, HandshakeDone] gives true, while [Ack,
			// ConnectionClose] gives false.
			for (int i = 0; null != Frames && i < Frames.Count; i++) {
				Frame f = (Frame)Frames[i];
				if (f is AckFrame) continue;
				if (f is ConnectionCloseFrame) continue;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Classifies by the first byte and, for long headers, by the value buf._qqj reads at
		/// offset + 1. A version of 0 returns 0x80, which marks version negotiation.
		/// </summary>
		public static int PeekPacketType(VarIntBuffer buf) {
			int offset = buf._7hf();
			int hdrVal = buf._fOB(offset) & 0xFF;
			if ((hdrVal & QuicPacket.LongHeaderFlag) == QuicPacket.LongHeaderFlag) { // Long header form.
				long ver = buf._qqj(offset + 1);
				if (0 == ver) {
					return QuicPacket.LongHeaderFlag; // Version negotiation packet.
				}
				if ((hdrVal & 0xF0) == QuicPacket.InitialTypeBits /*0xC0*/) {
					return QuicPacket.InitialTypeBits;
				}
				else if ((hdrVal & 0xF0) == QuicPacket.ZeroRttTypeBits /*0xD0*/) {
					return QuicPacket.ZeroRttTypeBits;
				}
				else if ((hdrVal & 0xF0) == QuicPacket.HandshakeTypeBits /*0xE0*/) {
					return QuicPacket.HandshakeTypeBits;
				}
				else if ((hdrVal & 0xF0) == QuicPacket.RetryTypeBits /*0xF0*/) {
					return QuicPacket.RetryTypeBits;
				}
			}
			else { // Short header form.
				return QuicPacket.ShortHeaderType;
			}
			// Reached for long headers whose top nibble matches none of the four values. For
			// example, first byte 0x85 with a nonzero version masks to 0x80 and returns -1.
			return -1;
		}

		public static async Task<QuicPacket> ParseAsync(VarIntBuffer buf, TlsConnection conn) {
			int offset = buf._7hf();
			int hdrVal = buf._fOB(offset) & 0xFF;
			if ((hdrVal & QuicPacket.LongHeaderFlag) == QuicPacket.LongHeaderFlag) { // Long header form.
				// Version 0 is checked before the type bits, so any long-header byte with that
				// version goes to VersionNegotiationPacket.
				long ver = buf._qqj(offset + 1);
				if (0 == ver) {
					VersionNegotiationPacket s = new VersionNegotiationPacket();
					await s.ParseContentAsync(buf, conn).ConfigureAwait(false);
					return s;
				}
				LongHeaderPacket pkt = null;
				// Versions 1 and 2 map the same four type values to different classes. For
				// example, 0xD0 means 0-RTT under version 1 but Initial under version 2.
				if (1 == ver) { // QUIC version 1.
					if ((hdrVal & 0xF0) == QuicPacket.InitialTypeBits /*0xC0*/) { // Initial Packet.
						pkt = new InitialPacket(ver);
					}
					else if ((hdrVal & 0xF0) == QuicPacket.ZeroRttTypeBits /*0xD0*/) { // 0-RTT Packet.
						pkt = new ZeroRttPacket(ver);
					}
					else if ((hdrVal & 0xF0) == QuicPacket.HandshakeTypeBits /*0xE0*/) { // Handshake Packet.
						pkt = new HandshakePacket(ver);
					}
					else if ((hdrVal & 0xF0) == QuicPacket.RetryTypeBits /*0xF0*/) { // Retry Packet.
						pkt = new RetryPacket(ver);
					}
					// Type nibbles 0x80 to 0xB0 match no branch and throw here.
					if (null == pkt) {
						throw new MailException("Invalid QUIC packet type: " + hdrVal.ToString());
					}
					await pkt.ParseContentAsync(buf, conn).ConfigureAwait(false);
					return pkt;
				}
				else if (1798521807 == ver) { // QUIC version 2.
					if ((hdrVal & 0xF0) == QuicPacket.InitialTypeBitsV2 /*0xD0*/) { // Initial Packet.
						pkt = new InitialPacket(ver);
					}
					else if ((hdrVal & 0xF0) == QuicPacket.ZeroRttTypeBitsV2 /*0xE0*/) { // 0-RTT Packet.
						pkt = new ZeroRttPacket(ver);
					}
					else if ((hdrVal & 0xF0) == QuicPacket.HandshakeTypeBitsV2 /*0xF0*/) { // Handshake Packet.
						pkt = new HandshakePacket(ver);
					}
					else if ((hdrVal & 0xF0) == QuicPacket.RetryTypeBitsV2 /*0xC0*/) { // Retry Packet.
						pkt = new RetryPacket(ver);
					}
					if (null == pkt) {
						throw new MailException("Invalid QUIC packet type: " + hdrVal.ToString());
					}
					await pkt.ParseContentAsync(buf, conn).ConfigureAwait(false);
					return pkt;
				}
				// Any other nonzero version throws MailException with code 1001.
				throw new MailException(1001, "Unsupported QUIC Version: " + ver.ToString());
			}
			else { // Short header form.
				// Without the long-header bit, the packet is always parsed as AppDataPacket.
				AppDataPacket pkt = new AppDataPacket();
				await pkt.ParseContentAsync(buf, conn).ConfigureAwait(false);
				return pkt;
			}
		}

		/// <summary>
		/// The base implementations do nothing. Subclasses override them to read or write their own
		/// layout.
		/// </summary>
		public virtual Task ParseContentAsync(VarIntBuffer buf, TlsConnection conn) {
			return Task.CompletedTask;
		}

		public virtual void WriteContent(VarIntBuffer buf, TlsConnection conn) {
			// Virtual function.
		}

		// Utility.
		protected internal void ParsePayload(VarIntBuffer buf, int oldPos, PacketProtector protector) {
			// The length covers the packet number, the ciphertext and the 16-byte tag, matching
			// what WriteLengthPrefixedPayload writes.
			long payloadLen = buf.ReadVarInt();
			if (payloadLen < 0 || payloadLen > buf._xlf()) {
				throw new MailException("Failed to parse payload: invalid length " + payloadLen.ToString());
			}
			try {
				ParseProtectedPayload(buf, oldPos, (int)payloadLen, protector);
			}
			catch (Exception ex) {
				throw new MailException("Failed to parse payload: " + MailException.GetMessage(ex));
			}
		}

		protected internal void ParsePacketNumber(VarIntBuffer buf, int pos, PacketProtector protector) {
			PacketNumber = RemoveHeaderProtection(buf, pos, protector);
		}

		protected internal void DecryptPayload(VarIntBuffer buf, int pos, int pktLen, PacketProtector protector) {
			// Expects ParsePacketNumber to have run first, so HeaderFlags and PacketNumber are
			// already unprotected. The low two flag bits hold the length minus one; for example,
			// bits 01 mean 2 bytes.
			int pnLen = (HeaderFlags & 3) + 1;
			byte[] raw = buf._JFg(pos, buf._7hf() - pos);
			byte[] iv = BuildNonce(protector.Iv, PacketNumber);
			// Ciphertext is pktLen minus the packet number and the 16-byte tag. For example,
			// pktLen 50 with a 2-byte number leaves 32.
			byte[] data = buf._dLf(pktLen - pnLen - 16);
			byte[] hashTag = buf._dLf(16);
			byte[] payload = protector.Seal(data, raw, iv, hashTag);
			Frames = Frame.ParseAll(payload);
		}

		protected internal void WriteLengthPrefixedPayload(VarIntBuffer buf, int pos, PacketProtector protector) {
			byte[] payload = SerializeFrames();
			// The length is the frame bytes plus the packet number plus 16; for example, 40 frame
			// bytes with a 1-byte number give 57. WriteProtectedPayload recomputes the packet
			// number length from the same inputs, so protector.LastPacketNumber must not change
			// between the two calls.
			int pktLen = payload.Length + GetPacketNumberLength(PacketNumber, protector) + 16;
			buf.WriteVarInt(pktLen);
			try {
				WriteProtectedPayload(buf, pos, payload, protector);
			}
			catch (Exception ex) {
				throw new MailException(ex);
			}
		}

		protected internal void WriteEncryptedPayload(VarIntBuffer buf, int pos, PacketProtector protector) {
			// Same sequence as WriteLengthPrefixedPayload, but no length field is written before
			// the protected data.
			byte[] payload = SerializeFrames();
			try {
				WriteProtectedPayload(buf, pos, payload, protector);
			}
			catch (Exception ex) {
				throw new MailException(ex);
			}
		}

		protected internal void AppendFrames(StringBuilder sb) {
			if (null != Frames) {
				if (Frames.Count > 0) {
					for (int i = 0; i < Frames.Count; i++) {
						Frame f = (Frame)Frames[i];
						sb.Append(" " + f.ToString());
					}
				}
			}
		}

		private void ParseProtectedPayload(VarIntBuffer buf, int pos, int pktLen, PacketProtector protector) {
			// Header protection must come off first, because the packet number length bits and
			// bytes stay masked until then.
			PacketNumber = RemoveHeaderProtection(buf, pos, protector);
			int pnLen = (HeaderFlags & 3) + 1;
			byte[] raw = buf._JFg(pos, buf._7hf() - pos);
			byte[] iv = BuildNonce(protector.Iv, PacketNumber);
			byte[] data = buf._dLf(pktLen - pnLen - 16);
			byte[] hashTag = buf._dLf(16);
			byte[] payload = protector.Seal(data, raw, iv, hashTag);
			Frames = Frame.ParseAll(payload);
		}

		private void WriteProtectedPayload(VarIntBuffer buf, int pos, byte[] payload, PacketProtector protector) {
			// Marks where the packet number begins. ApplyHeaderProtection samples relative to this
			// point.
			int dataStart = buf._7hf();
			// Encode the packet number next.
			int pnLen = GetPacketNumberLength(PacketNumber, protector);
			if (1 == pnLen) {
				buf._1Ed((int)(PacketNumber & 0xFF));
			}
			else if (2 == pnLen) {
				buf._AeF((int)(PacketNumber & 0xFFFF));
			}
			else if (3 == pnLen) {
				buf._s1h((int)(PacketNumber & 0xFFFFFF));
			}
			else if (4 == pnLen) {
				buf._bCB(PacketNumber);
			}
			// The length code goes into the low two bits of the byte at pos, while HeaderFlags
			// itself is left unchanged. For example, 0xC0 with a 2-byte number is written as 0xC1.
			int newHdr = HeaderFlags | (pnLen - 1);
			buf._Izi(pos, (byte)(newHdr & 0xFF));
			byte[] raw = buf._JFg(pos, buf._7hf() - pos);
			byte[] iv = BuildNonce(protector.Iv, PacketNumber);
			// The nonce comes from the same packet number just written. The header bytes from pos
			// onward, including that number, go along as the second argument.
			byte[] ct = protector.Open(payload, raw, iv);
			buf._IhC(ct);
			// Must run last, because its sample is taken from the bytes appended after the packet
			// number.
			ApplyHeaderProtection(buf, pos, dataStart, protector);
		}

		private long RemoveHeaderProtection(VarIntBuffer buf, int pos, PacketProtector protector) {
			int dataStart = buf._7hf();
			// The sample starts 4 bytes past the packet number start, since the real number length
			// is still masked at this point.
			byte[] sample = buf._JFg(dataStart + 4, 16);
			byte[] headerProtMask = protector.ComputeHeaderMask(sample);
			// Long headers unmask the low 4 flag bits and short headers the low 5, which include
			// the length bits.
			if (IsLongHeader()) {
				HeaderFlags ^= headerProtMask[0] & 0xF; // Long header.
			}
			else {
				HeaderFlags ^= headerProtMask[0] & 0x1F; // Short header.
			}
			buf._Izi(pos, (byte)(HeaderFlags & 0xFF));
			// Holds the length minus one, so the loop unmasks between 1 and 4 bytes.
			int pnLen = (HeaderFlags & 3);
			dataStart = buf._7hf();
			for (int i = 0; i <= pnLen; i++) {
				buf._Izi(dataStart + i, (byte)((buf._fOB(dataStart + i) ^ headerProtMask[1 + i]) & 0xFF));
			}
			long pn = 0;
			if (0 == pnLen) {
				pn = buf._XmD() & 0xFF;
			}
			else if (1 == pnLen) {
				pn = (int)(buf._RgJ() & 0xFFFF);
			}
			else if (2 == pnLen) {
				pn = (int)(buf._wxA());
			}
			else if (3 == pnLen) {
				pn = (long)(buf._OJd());
			}
			return DecodePacketNumber(pn, pnLen + 1, protector);
		}

		private void ApplyHeaderProtection(VarIntBuffer buf, int pos, int dataStart, PacketProtector protector) {
			// Read before masking, so pnLen comes from the clear length bits that
			// WriteProtectedPayload stored.
			int oldHdr = buf._fOB(pos);
			int pnLen = oldHdr & 3;
			byte[] sample = buf._JFg(dataStart + 4, 16);
			byte[] headerProtMask = protector.ComputeHeaderMask(sample);
			if (IsLongHeader()) {
				oldHdr ^= headerProtMask[0] & 0xF; // Long header.
			}
			else {
				oldHdr ^= headerProtMask[0] & 0x1F; // Short header.
			}
			buf._Izi(pos, (byte)(oldHdr & 0xFF));
			for (int i = 0; i <= pnLen; i++) {
				buf._Izi(dataStart + i, (byte)((buf._fOB(dataStart + i) ^ headerProtMask[1 + i]) & 0xFF));
			}
		}

		/// <summary>
		/// Counts the bits needed for the distance from protector.LastPacketNumber, or fullPn + 1
		/// when that is negative, and rounds up to bytes. For example, fullPn 300 with last 10
		/// gives distance 290. Eight halvings make ret 9, and (9 + 7) / 8 gives 2 bytes.
		/// </summary>
		private int GetPacketNumberLength(long fullPn, PacketProtector protector) {
			long num_unacked;
			if (protector.LastPacketNumber >= 0) {
				num_unacked = fullPn - protector.LastPacketNumber;
			}
			else {
				num_unacked = fullPn + 1;
			}
			int ret = 1;
			while (num_unacked > 1) {
				num_unacked >>= 1;
				ret++;
			}
			return (ret + 7) / 8;
		}

		/// <summary>
		/// Rebuilds the full packet number from its truncated tpn by choosing the value closest to
		/// protector.LastPacketNumber + 1 within a window of 2^(8·nbytes).
		/// </summary>
		private long DecodePacketNumber(long tpn, int nbytes, PacketProtector protector) {
			int nbits = nbytes * 8;
			/* The expected packet number is one more than the largest received packet number. */
			long expPn = protector.LastPacketNumber + 1;
			// For 1 byte, the window is 256 and the half window is 128.
			long pnWin = 1L << nbits;
			long pnHwin = pnWin / 2;
			long pnMask = pnWin - 1;
			/*
			 * The incoming packet number should be greater than expPn - pnHwin and less than or equal to expPn + pnHwin
			 *
			 * This means we can't just strip the trailing bits from expPn since we could end up with pn which is less
			 * than expPn - pnHwin or greater than expPn + pnHwin. We must backup/advance on a bit basis to this.
			 *
			 * In addition, we must make sure that we do not accidentally wrap backwards past the initial connection.
			 */
			long cpn = (expPn & ~pnMask) | tpn;
			// For example, last 0x2FD with one byte 0x01: expPn is 0x2FE and cpn is 0x201. Since
			// 0x201 is at most 0x27E, the result is 0x301. The upper bound keeps a step forward
			// from passing 2^62.
			if (cpn <= expPn - pnHwin && cpn < ((long)1 << 62) - pnWin) {
				return cpn + pnWin;
			}
			else if (cpn > expPn + pnHwin && cpn >= pnWin) {
				return cpn - pnWin;
			}
			else {
				return cpn;
			}
		}

		/// <summary>
		/// Passes pn to StringUtil._OFd with offset temp.Length - 8 and count 8, then XORs every
		/// byte with iv. The result is the same length as iv.
		/// </summary>
		private byte[] BuildNonce(byte[] iv, long pn) {
			byte[] temp = new byte[iv.Length];
			StringUtil._OFd(pn, temp, temp.Length - 8, 8);
			for (int i = 0; i < temp.Length; i++) {
				temp[i] ^= iv[i];
			}
			return temp;
		}

		private int GetPacketNumberSize() {
			if (PacketNumber <= 0xFF) {
				return 1;
			}
			if (PacketNumber <= 0xFFFF) {
				return 2;
			}
			if (PacketNumber <= 0xFFFFFF) {
				return 3;
			}
			if (PacketNumber <= 0xFFFFFFFF) {
				return 4;
			}
			return -1;
		}

		private byte[] SerializeFrames() {
			VarIntBuffer frame_buffer = new VarIntBuffer();
			// Precondition: Frames is non-null, meaning AddFrame or a parse has run. Frames are
			// written in list order into a fresh buffer.
			for (int i = 0; i < Frames.Count; i++) {
				Frame f = (Frame)Frames[i];
				f.Write(frame_buffer);
			}
			return frame_buffer._9RC();
		}

		protected internal void SetDescription(string s) {
		}

		// Members.
		protected internal int HeaderFlags = LongHeaderFlag;
		/// <summary>
		/// Stays -1 until a WriteContent or ParseContentAsync override records the size.
		/// </summary>
		protected internal int EncodedLength = -1;
	}
}
