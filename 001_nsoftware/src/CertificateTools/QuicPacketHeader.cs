/*
 * Parses and builds protected QUIC packets and tracks the byte limits and congestion state used
 * when sending them. ParsePacket reads the first byte and the 32-bit version to pick a packet
 * class. That class's ReadFrom reads its header, strips header protection to recover the flags and
 * packet number, then decrypts the payload into Frames. WriteTo runs the same steps in reverse:
 * header, truncated packet number, sealed payload, then header masking. Keys come from the
 * TlsSession passed to each call, and the short-header path can rotate them when the key phase bit
 * changes. FlowController subclasses enforce stream and connection byte limits, with each stream
 * reporting to its connection's controller, while CongestionController and RttStats size the
 * congestion window from acknowledgements, losses and RTT samples.
 */
using System;
using Asn1Support;
namespace CertificateTools {
	/// <summary>
	/// Holds the fields that every packet kind shares: the first byte, the packet number and the
	/// decoded frames. It also holds the header-protection, packet-number and payload-sealing steps
	/// that subclasses call from ReadFrom and WriteTo.
	/// </summary>
	class Packet {
		public const int MaxPacketSize = 1500;
		public const int LongHeaderBit = 128;
		/// <summary>
		/// These first-byte values are compared against firstByte &amp; 0xF0, which keeps the
		/// long-header bit, the fixed bit and the two type bits. The low nibble is excluded because
		/// header protection masks it.
		/// </summary>
		public const int InitialMask = 192;
		public const int ZeroRttMask = 208;
		public const int HandshakeMask = 224;
		public const int RetryMask = 240;
		public const int ZeroRttVersionMask = 208;
		public const int HandshakeVersionMask = 224;
		public const int RetryVersionMask = 240;
		public const int ShortHeaderMask = 192;
		public const int ShortHeaderType = 64;
		/// <summary>
		/// First byte of the packet. After header protection is removed, its low two bits hold the
		/// packet number length minus one. Subclass constructors or ReadFrom replace this default.
		/// </summary>
		protected internal int Flags = 0x80;
		protected internal long PacketNumber;
		protected internal ObjectList Frames;
		/// <summary>
		/// Bytes consumed or written by the last ReadFrom or WriteTo, or -1 before either has run.
		/// </summary>
		protected internal int ParsedLength = -1;
		public int GetFlags() {
			return Flags;
		}
		public long GetPacketNumber() {
			return PacketNumber;
		}
		public void SetPacketNumber(long packetNumber) {
			PacketNumber = packetNumber;
		}
		public int GetFrameCount() {
			if (Frames != null)
				return Frames.Count;
			return 0;
		}
		public int GetParsedLength() {
			return ParsedLength;
		}
		public ObjectList GetFrames() {
			return Frames;
		}
		public bool IsLongHeader() {
			return ((Flags & LongHeaderBit) == LongHeaderBit);
		}
		public void AddFrame(Frame2 frame) {
			if (Frames == null)
				Frames = new ObjectList();
			Frames.Add(frame);
		}
		/// <summary>
		/// Overridden to return 0 for Initial, 1 for Handshake, and 2 for both 0-RTT and
		/// short-header packets. Retry and version negotiation packets keep -1.
		/// </summary>
		public virtual int GetPacketType() {
			return -1;
		}
		public bool HasAckElicitingFrame() {
			if (Frames != null) {
				for (int i = 0; i < Frames.Count; i++) {
					Frame2 p = (Frame2)Frames[i];
					if (p.IsAckEliciting())
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns true as soon as one frame is neither an AckFrame nor a ConnectionCloseFrame. A
		/// null or empty frame list gives false.
		/// </summary>
		public virtual bool HasPayloadFrames() {
			if (Frames != null) {
				for (int i = 0; i < Frames.Count; i++) {
					Frame2 p = (Frame2)Frames[i];
					if (p is AckFrame || p is ConnectionCloseFrame)
						continue;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Classifies a packet from its first byte without building it. Version 0 yields
		/// LongHeaderBit and a short header yields ShortHeaderType. Any other long header yields
		/// the mask constant matching its top nibble, whatever the version. A long header whose
		/// fixed bit 0x40 is clear gives -1.
		/// </summary>
		public static int ReadPacketType(PacketBuffer buffer) {
			int position = buffer.GetPosition();
			int firstByte = buffer.GetByte(position) & 0xff;
			if ((firstByte & LongHeaderBit) == LongHeaderBit) {
				// The 32-bit version follows the first byte and is read by explicit offset from
				// the packet start.
				long version = buffer.PeekInt(position + 1);
				if (version == 0) {
					return LongHeaderBit;
				} else {
					if ((firstByte & 0xF0) == ShortHeaderMask)
						return ShortHeaderMask;
					else if ((firstByte & 0xF0) == ZeroRttVersionMask)
						return ZeroRttVersionMask;
					else if ((firstByte & 0xF0) == HandshakeVersionMask)
						return HandshakeVersionMask;
					else if ((firstByte & 0xF0) == RetryVersionMask)
						return RetryVersionMask;
				}
			} else {
				return ShortHeaderType;
			}
			return -1;
		}
		/// <summary>
		/// Picks the packet class from the long-header bit and the version, then lets that class
		/// read the whole packet using keys from the session. Version 0 is always version
		/// negotiation, and a clear high bit is always a short header.
		/// </summary>
		public static Packet ParsePacket(PacketBuffer buffer, TlsSession session) {
			int position = buffer.GetPosition();
			int firstByte = buffer.GetByte(position) & 0xff;
			if ((firstByte & LongHeaderBit) == LongHeaderBit) {
				long version = buffer.PeekInt(position + 1);
				if (version == 0) {
					VersionNegotiationPacket versionPacket = new VersionNegotiationPacket();
					versionPacket.ReadFrom(buffer, session);
					return versionPacket;
				}
				LongHeaderPacket p = null;
				// For version 1, the top nibbles 0xC0, 0xD0, 0xE0 and 0xF0 select Initial, 0-RTT,
				// Handshake and Retry. The constant names do not match these packet kinds; only
				// their values matter.
				if (version == 1L) { 
					if ((firstByte & 0xF0) == ShortHeaderMask) 
						p = new InitialPacket(version);
					else if ((firstByte & 0xF0) == ZeroRttVersionMask)
						p = new ZeroRttPacket(version);
					else if ((firstByte & 0xF0) == HandshakeVersionMask)
						p = new HandshakePacket(version);
					else if ((firstByte & 0xF0) == RetryVersionMask)
						p = new RetryPacket(version);
					p.ReadFrom(buffer, session);
				}
				else if (version == 1798521807L) {
					// For this version the same four values are rotated: 0xD0 is Initial, 0xE0 is
					// 0-RTT, 0xF0 is Handshake and 0xC0 is Retry. The constructors use the same
					// table, so WriteTo emits a first byte that this branch accepts.
					if ((firstByte & 0xF0) == ZeroRttVersionMask) 
						p = new InitialPacket(version);
					else if ((firstByte & 0xF0) == HandshakeVersionMask)
						p = new ZeroRttPacket(version);
					else if ((firstByte & 0xF0) == RetryVersionMask)
						p = new HandshakePacket(version);
					else if ((firstByte & 0xF0) == ShortHeaderMask)
						p = new RetryPacket(version);
					p.ReadFrom(buffer, session);
				}
				else {
					// Any other nonzero version is rejected with code 1001 before the payload is
					// read.
					throw new NativeException(1001, "Unsupported QUIC Version: " + version);
				}
				return p;				
			} else {
				ShortHeaderPacket shortPacket = new ShortHeaderPacket();
				shortPacket.ReadFrom(buffer, session);
				return shortPacket;
			}			
		}
		/// <summary>
		/// The base versions do nothing; each concrete packet kind overrides both methods.
		/// </summary>
		public virtual void ReadFrom(PacketBuffer buffer, TlsSession session) {
		}
		public virtual void WriteTo(PacketBuffer buffer, TlsSession session) {
		}
		/// <summary>
		/// Used by long-header packets. It reads the Length varint, which covers the packet number,
		/// the ciphertext and the 16-byte tag, and checks that it fits in the rest of the buffer.
		/// It then removes header protection and opens the payload. Any inner failure is rethrown
		/// as a NativeException carrying the inner message.
		/// </summary>
		protected internal void ReadProtectedPayload(PacketBuffer buffer, int headerStart, PacketKeys keys) {
			long payloadLen = buffer.ReadVarInt();
			if (payloadLen < 0 || payloadLen > buffer.Remaining())
				throw new NativeException("Invalid payload length: " + payloadLen);
			int pktNumLen = (int)payloadLen;
			try {
				ReadAndDecryptPayload(buffer, headerStart, pktNumLen, keys);
			}
			catch (Exception ex) {
				throw new NativeException("Failed to parse payload: " + NativeException.GetErrorMessage(ex));
			}
		}
		/// <summary>
		/// First half of the short-header read. It unmasks the flags and packet number so the
		/// caller can inspect the key phase bit before choosing keys for DecryptPayload.
		/// </summary>
		protected internal void ReadPacketNumber(PacketBuffer buffer, int headerStart, PacketKeys keys) {
			PacketNumber = RemoveHeaderProtection(buffer, headerStart, keys);
		}
		/// <summary>
		/// Second half of the short-header read. It expects ReadPacketNumber to have unmasked Flags
		/// and PacketNumber and left the buffer just past the packet number. The additional data is
		/// every header byte from headerStart up to that position, now unmasked.
		/// </summary>
		protected internal void DecryptPayload(PacketBuffer buffer, int headerStart, int length, PacketKeys keys) {			
			int pktNumLen = (Flags & 0x3) + 1;			
			CheckPayloadLength(buffer, length, pktNumLen);
			byte[] headerAAD = buffer.GetBytes(headerStart, buffer.GetPosition() - headerStart);
			byte[] nonce = ComputeNonce(keys.iv, PacketNumber);
			// length includes both the packet number bytes and the tag, so both are subtracted.
			// For example, length 50 with a 2-byte packet number leaves 32 bytes of ciphertext
			// followed by 16 bytes of tag.
			byte[] cipherText = buffer.ReadBytes(length - pktNumLen - 16); // Include AuthTag length			
			byte[] tag = buffer.ReadBytes(16);

			byte[] payload = keys.EncryptPayload(cipherText, headerAAD, nonce, tag);
			Frames = Frame2.ParseFrames(payload);
		}
		/// <summary>
		/// Writes the Length varint that long headers carry, then the protected payload. Length
		/// counts the serialized frames, the packet number bytes and the 16-byte tag; for example,
		/// 100 bytes of frames and a 2-byte packet number give 118. The packet number length is
		/// computed here and again in WriteProtectedPayload, so both calls must see the same
		/// PacketNumber and keys.
		/// </summary>
		protected internal void WriteWithPadding(PacketBuffer buffer, int headerStart, PacketKeys keys) {
			byte[] plainText = SerializeFrames();
			int payloadLen = plainText.Length + GetPacketNumberLength(PacketNumber, keys) + 16; // Payload Length + PktNumLen + Auth Tag Length
			buffer.WriteVarInt(payloadLen);
			try {
				WriteProtectedPayload(buffer, headerStart, plainText, keys);
			}
			catch (Exception ex) {
				throw new NativeException(ex);
			}
		}
		/// <summary>
		/// Short-header form: there is no Length field, so ReadFrom treats every remaining byte as
		/// packet number, ciphertext and tag.
		/// </summary>
		protected internal void WriteWithoutPadding(PacketBuffer buffer, int headerStart, PacketKeys keys) {
			byte[] plainText = SerializeFrames();
			try {
				WriteProtectedPayload(buffer, headerStart, plainText, keys);
			}
			catch (Exception ex) {
				throw new NativeException(ex);
			}
		}
		protected internal void AppendFramesDescription(System.Text.StringBuilder builder) {
			if (Frames != null && Frames.Count > 0) {
				for (int i = 0; i < Frames.Count; i++) {
					Frame2 p = (Frame2)Frames[i];
					builder.Append(" " + p.ToString());
				}
			}
		}
		/// <summary>
		/// Long-header read path: unmasks the header, then checks and opens the payload in one step
		/// with the keys the caller chose.
		/// </summary>
		void ReadAndDecryptPayload(PacketBuffer buffer, int headerStart, int length, PacketKeys keys) {
			PacketNumber = RemoveHeaderProtection(buffer, headerStart, keys);
			int pktNumLen = (Flags & 0x3) + 1;			
			CheckPayloadLength(buffer, length, pktNumLen);
			byte[] headerAAD = buffer.GetBytes(headerStart, buffer.GetPosition() - headerStart);
			byte[] nonce = ComputeNonce(keys.iv, PacketNumber);
			byte[] cipherText = buffer.ReadBytes(length - pktNumLen - 16); // Include AuthTag length			
			byte[] tag = buffer.ReadBytes(16);

			byte[] payload = keys.EncryptPayload(cipherText, headerAAD, nonce, tag);
			Frames = Frame2.ParseFrames(payload);
		}
		void WriteProtectedPayload(PacketBuffer buffer, int headerStart, byte[] plainText, PacketKeys keys) {
			// pos marks where the packet number starts; header protection later samples from pos +
			// 4.
			int pos = buffer.GetPosition();
			int numBytes = GetPacketNumberLength(PacketNumber, keys);
			if (numBytes == 1) {
				buffer.WriteByte((int)(PacketNumber & 0xff));
			}
			else if (numBytes == 2) {
				buffer.WriteShort((int)(PacketNumber & 0xffff));
			}
			else if (numBytes == 3) {
				buffer.WriteInt24((int)(PacketNumber & 0xffffff));
			}
			else if (numBytes == 4) {
				buffer.WriteInt(PacketNumber);
			}
			// The low two bits of the first byte encode the packet number length minus one. Only
			// the buffer byte changes here; Flags keeps its previous value.
			int val = Flags | (byte)((numBytes - 1));
			buffer.SetByte(headerStart, (byte)(val & 0xff));
			// The additional data is the unprotected header up to the end of the packet number.
			// Header protection must therefore be applied after sealing, not before.
			byte[] headerAAD = buffer.GetBytes(headerStart, buffer.GetPosition() - headerStart);
			byte[] nonce = ComputeNonce(keys.iv, PacketNumber);			
			byte[] cipherAndTag = keys.DecryptPayload(plainText, headerAAD, nonce);
			buffer.WriteBytes(cipherAndTag);
			// This step needs the sealed bytes already in place, because the mask comes from 16
			// bytes starting 4 bytes past the packet number's start.
			ApplyHeaderProtection(buffer, headerStart, pos, keys);
		}
		/// <summary>
		/// Throws when the declared length cannot hold the packet number plus a 16-byte tag. It
		/// also throws when ciphertext plus tag would overrun the bytes left after the packet
		/// number.
		/// </summary>
		void CheckPayloadLength(PacketBuffer buffer, int length, int pktNumLen) {
			int cipherLen = length - pktNumLen - 16;
			if (cipherLen < 0 || cipherLen + 16 > buffer.Remaining())
				throw new NativeException("Invalid payload length: " + length);
		}
		/// <summary>
		/// Expects the buffer to be positioned at the packet number. The sample is taken as if the
		/// packet number were 4 bytes long, so at least 20 bytes must remain.
		/// </summary>
		long RemoveHeaderProtection(PacketBuffer buffer, int headerStart, PacketKeys keys) {
			int pos = buffer.GetPosition();
			if (buffer.Remaining() < 20)
				throw new NativeException("Packet too short for header protection sample");
			byte[] pktNumSample = buffer.GetBytes(pos + 4, 16);
			byte[] mask = keys.ProtectHeader(pktNumSample);
			// Long headers protect the low 4 bits of the first byte. Short headers protect the low
			// 5 bits, which include the key phase bit 0x04.
			if (IsLongHeader())
				Flags = (byte)(Flags ^ mask[0] & 0x0f);
			else
				Flags = (byte)(Flags ^ mask[0] & 0x1f);
			// Both the first byte and the packet number bytes are written back unmasked, because
			// the payload's additional data is later read from the buffer.
			buffer.SetByte(headerStart, (byte)(Flags & 0xff));
			int pktNumLen = (Flags & 0x3);
			pos = buffer.GetPosition();
			// pktNumLen is the length minus one here, so the loop unmasks 1 to 4 bytes using
			// mask[1] onward.
			for (int i = 0; i <= pktNumLen; i++) {
				buffer.SetByte(pos + i, (byte)((buffer.GetByte(pos + i) ^ mask[1 + i]) & 0xff));
			}
			long num = 0;
			if (pktNumLen == 0) {
				num = (buffer.ReadByte() & 0xff);
			}
			else if (pktNumLen == 1) {
				num = (buffer.ReadShort() & 0xffff);
			}
			else if (pktNumLen == 2) {
				num = buffer.ReadInt24();
			}
			else if (pktNumLen == 3) {
				num = buffer.ReadInt();
			}
			// The read value holds only the low bytes; DecodePacketNumber widens it against the
			// last number stored in the keys.
			return DecodePacketNumber(num, pktNumLen + 1, keys);
		}
		/// <summary>
		/// Reverse of RemoveHeaderProtection, used when writing. It reads the packet number length
		/// from the first byte while that byte is still unmasked, since masking hides those bits.
		/// </summary>
		void ApplyHeaderProtection(PacketBuffer buffer, int headerStart, int packetNumberOffset, PacketKeys keys) {			
			int val = buffer.GetByte(headerStart);
			int pktNumLen = val & 3;

			byte[] pktNumSample = buffer.GetBytes(packetNumberOffset + 4, 16);
			byte[] mask = keys.ProtectHeader(pktNumSample);
			if (IsLongHeader())
				val = val ^ (mask[0] & 0x0f);
			else
				val = val ^ (mask[0] & 0x1f);
			buffer.SetByte(headerStart, (byte)(val & 0xff));

			for (int i = 0; i <= pktNumLen; i++) {
				buffer.SetByte(packetNumberOffset + i, (byte)((buffer.GetByte(packetNumberOffset + i) ^ mask[1 + i]) & 0xff));
			}
		}
		/// <summary>
		/// Chooses how many bytes to send the packet number in. The distance is measured from
		/// keys.packetNumber, or is packetNumber + 1 when that is negative, and the loop counts the
		/// distance's bit length. For example, distance 300 gives 9 bits and (9 + 7) / 8 = 2 bytes,
		/// while distance 200 gives 8 bits and 1 byte.
		/// </summary>
		int GetPacketNumberLength(long packetNumber, PacketKeys keys) {
			long numUnacked = (keys.packetNumber >= 0) ? packetNumber - keys.packetNumber : packetNumber + 1; // Assume no ack received yet as per QUIC spec

			int numBits = 1;
			while (numUnacked > 1) {
				numUnacked >>= 1;
				numBits++;
			}
			// The extra bit is necessary to make sure that the midpoint of the range falls between the first and the last packet number in the range. 			
			return (numBits + 7) / 8;
		}
		/// <summary>
		/// Rebuilds the full packet number from its truncated bytes by picking the value nearest
		/// keys.packetNumber + 1 within a window of 2^(8 × length). For example, keys.packetNumber
		/// 0xa82f30ea with a 2-byte truncated value 0x9b32 gives candidate 0xa82f9b32. That
		/// candidate lies within half a window of the expected value, so it is returned unchanged.
		/// </summary>
		long DecodePacketNumber(long truncated, int length, PacketKeys keys) {
			int numBits = length * 8;
			long expected = keys.packetNumber + 1;
			long win = 1L << numBits;
			long hwin = win / 2;
			long mask = win - 1;
			long candidate = (expected & ~mask) | truncated;

			// A candidate too far below the expected value moves up one window unless that would
			// pass the upper bound. A candidate too far above moves down one window when it is at
			// least one window in size.
			if (candidate <= expected - hwin && candidate < (4611686018427387904L - win))
				return candidate + win;
			if (candidate > expected + hwin && candidate >= win)
				return candidate - win;
			return candidate;
		}
		/// <summary>
		/// Places the packet number in the last 8 bytes of an IV-sized array and XORs the whole
		/// array with the IV, so iv must be at least 8 bytes long.
		/// </summary>
		byte[] ComputeNonce(byte[] iv, long packetNumber) {
			byte[] bn = new byte[iv.Length];
			StringUtil.PutLong(packetNumber, bn, bn.Length-8, 8);
			for (int i = 0; i < bn.Length; i++) {
				bn[i] = (byte)((bn[i] ^ iv[i]) & 0xff);
			}
			return bn;
		}
		/// <summary>
		/// Gives the smallest byte count, 1 to 4, that holds PacketNumber, and -1 above 32 bits.
		/// </summary>
		int GetEncodedPacketNumberLength() {
			if (PacketNumber <= 0xff)
				return 1;
			else if (PacketNumber <= 0xffff)
				return 2;
			else if (PacketNumber <= 0xffffff)
				return 3;
			else if (PacketNumber <= 0xffffffff)
				return 4;
			return -1;
		}
		/// <summary>
		/// Expects Frames to have been filled through AddFrame; frames are written in insertion
		/// order.
		/// </summary>
		byte[] SerializeFrames() {
			PacketBuffer s = new PacketBuffer();
			for (int i = 0; i < Frames.Count; i++) {
				Frame2 f = (Frame2)Frames[i];
				f.WritePayload(s);
			}
			return s.ToArray();
		}
		protected internal void ReportInfo(string str) {
		}
	}
	/// <summary>
	/// Adds the version and the two connection IDs that every long-header kind carries.
	/// </summary>
	class LongHeaderPacket : Packet {
		protected internal long Version;
		protected internal byte[] DestinationConnectionId = ByteConstants.EmptyBytes;
		protected internal byte[] SourceConnectionId = ByteConstants.EmptyBytes;
		public long GetVersion() {
			return Version;
		}
		public byte[] GetSourceConnectionId() {
			return SourceConnectionId;
		}
		public byte[] GetDestinationConnectionId() {
			return DestinationConnectionId;
		}
		public void SetVersion(long version) {
			Version = version;
		}
		public void SetSourceConnectionId(byte[] id) {
			SourceConnectionId = id;
		}
		public void SetDestinationConnectionId(byte[] id) {
			DestinationConnectionId = id;
		}
		/// <summary>
		/// Reads the first byte, the version as an unsigned 32-bit value, then two length-prefixed
		/// connection IDs. Each length is checked against the remaining bytes, and a zero length
		/// yields the shared empty array.
		/// </summary>
		protected internal void ReadLongHeader(PacketBuffer buffer) {
			Flags = (buffer.ReadByte() & 0xff);
			Version = (buffer.ReadInt() & 0xffffffff);
			int destConnIdLen = (buffer.ReadByte() & 0xff);
			if (destConnIdLen > buffer.Remaining())
				throw new NativeException("Invalid connection ID length: " + destConnIdLen);
			if (destConnIdLen == 0)
				DestinationConnectionId = ByteConstants.EmptyBytes;
			else
				DestinationConnectionId = buffer.ReadBytes(destConnIdLen);
			int srcConnIdLen = (buffer.ReadByte() & 0xff);
			if (srcConnIdLen > buffer.Remaining())
				throw new NativeException("Invalid connection ID length: " + srcConnIdLen);
			if (srcConnIdLen == 0)
				SourceConnectionId = ByteConstants.EmptyBytes;
			else
				SourceConnectionId = buffer.ReadBytes(srcConnIdLen);
		}
		/// <summary>
		/// Writes Flags as currently held. The packet number length bits and header protection are
		/// added later by WriteProtectedPayload.
		/// </summary>
		protected internal void WriteLongHeader(PacketBuffer buffer) {
			buffer.WriteByte(Flags);
			buffer.WriteInt(Version);
			buffer.WriteByte(DestinationConnectionId.Length);
			buffer.WriteBytes(DestinationConnectionId);
			buffer.WriteByte(SourceConnectionId.Length);
			buffer.WriteBytes(SourceConnectionId);
		}
		protected internal void AppendHeaderDescription(System.Text.StringBuilder builder) {
			builder.Append("Ver(0x" + StringUtil.ToHex(Version, 4) + "), " + "Src(" + CodecHelpers.BytesToHex(SourceConnectionId) + "), Dest(" + CodecHelpers.BytesToHex(DestinationConnectionId) + ")");
		}
	}
	class VersionNegotiationPacket : LongHeaderPacket {
		long[] supportedVersions;
		public VersionNegotiationPacket() {
		}
		/// <summary>
		/// Sets only the long-header bit; version 0 is what identifies this kind on parsing.
		/// </summary>
		public VersionNegotiationPacket(long[] versions) {
			Flags = 0x80;
			supportedVersions = versions;
		}
		public long[] GetSupportedVersions() {
			return supportedVersions;
		}
		public override void WriteTo(PacketBuffer buffer, TlsSession session) {
			WriteLongHeader(buffer);
			for (int i = 0; i < supportedVersions.Length; i++) {
				buffer.WriteInt(supportedVersions[i]);
			}
			ParsedLength = buffer.GetPosition();
		}
		public override void ReadFrom(PacketBuffer buffer, TlsSession session) {
			ReadLongHeader(buffer);
			// Each whole 4-byte group after the header is read as a version; 1 to 3 trailing bytes
			// stay unread.
			supportedVersions = new long[buffer.Remaining() / 4];
			for (int i = 0; i < supportedVersions.Length; i++) {
				supportedVersions[i] = buffer.ReadInt() & 0xffffffff;
			}
			ParsedLength = buffer.GetPosition();
		}
		public override string ToString() {
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			str.Append("[VERSION_NEG] ");
			AppendHeaderDescription(str);
			str.Append(", SupportedVers(");
			for (int i = 0; i < supportedVersions.Length; i++) {
				str.Append((i > 0) ? ", " : "");
				str.Append(StringUtil.ToHex(supportedVersions[i], 4));
			}
			str.Append(")");
			return str.ToString();
		}
	}
	class InitialPacket : LongHeaderPacket {
		byte[] token = ByteConstants.EmptyBytes;
		public InitialPacket(long version) {
			// Chooses the first byte from the same version table that ParsePacket uses.
			Flags = (version == 1798521807L ? ZeroRttVersionMask : ShortHeaderMask);
			SetVersion(version);
		}
		public byte[] GetToken() {
			return token;
		}
		public void SetToken(byte[] value) {
			token = value;
		}
		public override int GetPacketType() {
			return 0; // Initial
		}
		/// <summary>
		/// Writes the header, the token with its length, then Length and the protected payload.
		/// Writing uses the session's client handshake keys, while ReadFrom opens with the server
		/// handshake keys.
		/// </summary>
		public override void WriteTo(PacketBuffer buffer, TlsSession session) {
			int posn = buffer.GetPosition();
			WriteLongHeader(buffer); 
			buffer.WriteBytesWithLength(token);
			WriteWithPadding(buffer, posn, session.GetClientHandshakeKeys()); // Initial Pkt
			ParsedLength = buffer.GetPosition() - posn;
		}
		public override void ReadFrom(PacketBuffer buffer, TlsSession session) {
			int posn = buffer.GetPosition();
			ReadLongHeader(buffer);
			// The token length is a varint checked against the remaining bytes before the token is
			// read.
			long tokenLen = buffer.ReadVarInt();
			if (tokenLen < 0 || tokenLen > buffer.Remaining())
				throw new NativeException("Invalid token length: " + tokenLen);
			token = buffer.ReadBytes((int)tokenLen);
			ReadProtectedPayload(buffer, posn, session.GetServerHandshakeKeys()); // Initial Pkt
			ParsedLength = buffer.GetPosition() - posn;
		}
		public override string ToString() {
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			str.Append("[INITIAL    ] ");
			AppendHeaderDescription(str);
			str.Append(", Token(" + CodecHelpers.BytesToHex(token) + ")");
			str.Append(", PkNum(" + PacketNumber + ")");
			AppendFramesDescription(str);
			return str.ToString();
		}
	}
	/// <summary>
	/// Carries no encrypted payload: the body is the token followed by a 16-byte integrity tag.
	/// </summary>
	class RetryPacket : LongHeaderPacket {
		byte[] headerBytes = ByteConstants.EmptyBytes;
		byte[] retryToken = ByteConstants.EmptyBytes;
		byte[] integrityTag = ByteConstants.EmptyBytes;
		public RetryPacket(long version) {
			Flags = (version == 1798521807L ? ShortHeaderMask : RetryVersionMask);
			SetVersion(version);
		}
		public byte[] GetHeaderBytes() {
			return headerBytes;
		}
		public byte[] GetRetryToken() {
			return retryToken;
		}
		public void SetRetryToken(byte[] value) {
			retryToken = value;
		}
		public byte[] GetIntegrityTag() {
			return integrityTag;
		}
		public void SetIntegrityTag(byte[] value) {
			integrityTag = value;
		}
		public override void WriteTo(PacketBuffer buffer, TlsSession session) {
			WriteLongHeader(buffer);
			buffer.WriteBytes(retryToken);
			buffer.WriteBytes(integrityTag);
			ParsedLength = buffer.GetPosition();
		}
		/// <summary>
		/// Everything after the header except the last 16 bytes is the token, and those 16 bytes
		/// are the integrity tag. headerBytes keeps the header and token, which is every byte
		/// before the tag. Fewer than 16 bytes after the header throws.
		/// </summary>
		public override void ReadFrom(PacketBuffer buffer, TlsSession session) {
			int posn = buffer.GetPosition();
			ReadLongHeader(buffer);
			if (buffer.Remaining() < 16)
				throw new NativeException("Retry packet too short");
			retryToken = buffer.ReadBytes(buffer.Remaining() - 16);
			headerBytes = buffer.GetBytes(posn, buffer.GetPosition()-posn);
			integrityTag = buffer.ReadRemaining();
			ParsedLength = buffer.GetPosition() - posn;
		}
		public override string ToString() {
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			str.Append("[RETRY      ] ");
			AppendHeaderDescription(str);
			str.Append(", Token(" + CodecHelpers.BytesToHex(retryToken) + ")");
			return str.ToString();
		}
	}
	/// <summary>
	/// Written with the session's client first keys and read with its server first keys.
	/// </summary>
	class HandshakePacket : LongHeaderPacket {
		public HandshakePacket(long version) {
			Flags = (version == 1798521807L ? RetryVersionMask : HandshakeVersionMask);
			SetVersion(version);
		}
		public override int GetPacketType() {
			return 1; // Handshake			
		}
		public override void WriteTo(PacketBuffer buffer, TlsSession session) {
			int posn = buffer.GetPosition();
			WriteLongHeader(buffer);
			WriteWithPadding(buffer, posn, session.GetClientFirstKeys());
			ParsedLength = buffer.GetPosition() - posn;
		}
		public override void ReadFrom(PacketBuffer buffer, TlsSession session) {
			int posn = buffer.GetPosition();
			ReadLongHeader(buffer);
			// DeriveFirstKeys runs before the payload is touched; its failure aborts the read with
			// a NativeException.
			try { session.DeriveFirstKeys(); }
			catch (Exception ex) { throw new NativeException("Failed to compute handshake keys: " + NativeException.GetErrorMessage(ex)); }
			ReadProtectedPayload(buffer, posn, session.GetServerFirstKeys());
			ParsedLength = buffer.GetPosition() - posn;
		}
		public override string ToString() {
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			str.Append("[HANDSHAKE  ] ");
			AppendHeaderDescription(str);
			str.Append(", PkNum(" + PacketNumber + ")");
			AppendFramesDescription(str);
			return str.ToString();
		}
	}
	class ZeroRttPacket : LongHeaderPacket {
		public ZeroRttPacket(long version) {
			Flags = (version == 1798521807L ? HandshakeVersionMask : ZeroRttVersionMask);
			SetVersion(version);
		}
		public override int GetPacketType() {
			return 2; // 0-RTT
		}
		public override void WriteTo(PacketBuffer buffer, TlsSession session) {
			int posn = buffer.GetPosition();
			WriteLongHeader(buffer);
			// Written with GetInitialKeys but read with GetInitialSendKeys, so the two directions
			// use different key objects.
			WriteWithPadding(buffer, posn, session.GetInitialKeys()); // 0-RTT Pkt
			ParsedLength = buffer.GetPosition() - posn;
		}
		public override void ReadFrom(PacketBuffer buffer, TlsSession session) {
			int posn = buffer.GetPosition();
			ReadLongHeader(buffer);
			ReadProtectedPayload(buffer, posn, session.GetInitialSendKeys()); // 0-RTT Pkt
			ParsedLength = buffer.GetPosition() - posn;
		}
		public override string ToString() {
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			str.Append("[0-RTT      ] ");
			AppendHeaderDescription(str);
			str.Append(", PkNum(" + PacketNumber + ")");
			AppendFramesDescription(str);
			return str.ToString();
		}
	}
	/// <summary>
	/// Has no version or length field; the payload runs to the end of the buffer and the
	/// destination ID has a fixed 8-byte length when read.
	/// </summary>
	class ShortHeaderPacket : Packet {
		protected internal byte[] DestinationId = ByteConstants.EmptyBytes;
		public ShortHeaderPacket() {
			// 0x40 is the fixed bit with the long-header bit clear.
			Flags = 0x40;
		}
		public override int GetPacketType() {
			return 2;
		}
		public byte[] GetDestinationId() {
			return DestinationId;
		}
		public void SetDestinationId(byte[] id) {
			DestinationId = id;
		}
		public override void WriteTo(PacketBuffer buffer, TlsSession session) {
			int posn = buffer.GetPosition();
			// The key phase goes into bit 0x04 of the first byte. A failure in DeriveNextKeys is
			// ignored here, whereas ReadFrom treats it as an error.
			Flags = Flags | (session.GetKeyPhase() << 2);
			buffer.WriteByte(Flags);
			// The destination ID is written without a length prefix; ReadFrom takes exactly 8
			// bytes back.
			buffer.WriteBytes(DestinationId);
			try { session.DeriveNextKeys(); }
			catch (System.Exception) { }
			WriteWithoutPadding(buffer, posn, session.GetClientNextKeys());
			ParsedLength = buffer.GetPosition() - posn;
		}
		public override void ReadFrom(PacketBuffer buffer, TlsSession session) {
			int posn = buffer.GetPosition();
			Flags = (buffer.ReadByte() & 0xff);
			DestinationId = buffer.ReadBytes(8);
			try { session.DeriveNextKeys(); }
			catch (System.Exception ex) { throw new NativeException("Failed to compute app keys: " + NativeException.GetErrorMessage(ex)); }
			
			PacketKeys keys = session.GetServerNextKeys();
			// Measured before the packet number is read, so it counts the packet number,
			// ciphertext and tag, which matches what DecryptPayload subtracts.
			int payloadLen = buffer.Remaining();
			try {
				// The key phase bit is header protected and only readable after this call, which
				// is why keys are chosen afterwards.
				ReadPacketNumber(buffer, posn, keys);
				// During a key update, packets numbered below the one that started it are opened
				// with the previous keys. Once the deadline passes, the update ends and the
				// current keys are used.
				if (session.IsKeyUpdating()) {
					if (ArrayUtil.CurrentTimeMillis() >= session.GetKeyUpdateDeadline())
						session.EndKeyUpdate();
					else
						keys = (PacketNumber < session.GetKeyUpdatePacketNumber()) ? session.GetPreviousKeys() : keys;
				}
				else if ((((Flags & 0x04) >> 2) != session.GetKeyPhase())) {
					session.UpdateKeys();
					session.StartKeyUpdate(PacketNumber, ((Flags & 0x04) >> 2));
					keys = session.GetServerNextKeys();
				}
				DecryptPayload(buffer, posn, payloadLen, keys);
			}
			catch (System.Exception ex) {
				throw new NativeException(ex);
			}
			ParsedLength = buffer.GetPosition() - posn;
		}
		public override string ToString() {
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			str.Append("[APP        ] ");			
			str.Append("PkNum(" + PacketNumber + ") ");
			str.Append("KeyPhaseBit(" + ((Flags & 0x04) >> 2) + ")");
			AppendFramesDescription(str);
			return str.ToString();
		}
	}
	class EmptyPacket {
		public EmptyPacket() {
		}
	}
	/// <summary>
	/// Tracks one flow-control scope in absolute byte offsets. The send side compares the peer's
	/// limit, SendWindow2, with BytesSent2. The receive side compares the limit advertised to the
	/// peer, ReceiveWindow2, with bytes read, and ReceiveWindowSize2 is the credit granted on each
	/// update.
	/// </summary>
	class FlowController {
		private const string LogPrefix = "[FLOW CONTROL] ";
		protected internal long BytesSent2 = 0;
		protected internal long SendWindow2 = 0;
		protected internal long LastBlockedOffset = 0;
		protected internal long BytesRead2 = 0;
		protected internal long HighestReceivedOffset = 0;
		protected internal long ReceiveWindow2 = 0;
		protected internal long ReceiveWindowSize2 = 0;
		protected internal long MaxReceiveWindowSize;
		protected internal long LastWindowUpdateTime = 0;
		protected internal long BytesReadAtLastUpdate = 0;
		protected internal QuicConnection Connection;
		protected internal RttStats RttStats;
		public FlowController(QuicConnection connection) {
			Connection = connection;
			RttStats = Connection.GetRtt();
		}
		public bool IsSendWindowExhausted() {
			return GetSendWindowAvailable() == 0;
		}
		public long GetBlockedOffset() {
			return LastBlockedOffset;
		}
		/// <summary>
		/// Returns true only once per limit value: when the send window is used up and that limit
		/// has not been reported yet. For example, a fully used window of 1000 gives true, and a
		/// second call gives false until UpdateSendWindow raises the limit and it is used up again.
		/// </summary>
		public bool TryUpdateBlockedOffset() {
			if (GetSendWindowAvailable() != 0 || SendWindow2 == LastBlockedOffset)
				return false;
			LastBlockedOffset = SendWindow2;
			return true;
		}
		/// <summary>
		/// Clamped to 0 when more was sent than allowed.
		/// </summary>
		public virtual long GetSendWindowAvailable() {
			if (BytesSent2 > SendWindow2)
				return 0;
			return SendWindow2 - BytesSent2;
		}
		/// <summary>
		/// Only raises the limit; a smaller or equal offset is ignored.
		/// </summary>
		public void UpdateSendWindow(long offset) {
			if (offset > SendWindow2) {
				SendWindow2 = offset;
				LogFlowControl("On update send window");
			}
		}
		public virtual void AddBytesSent(long count) {
			BytesSent2 += count;
		}
		/// <summary>
		/// The first read, while BytesRead2 is still 0, stamps the start time and baseline that
		/// AutoTuneReceiveWindow uses.
		/// </summary>
		public virtual void AddBytesRead(long count) {
			if (BytesRead2 == 0) //  Start the autotuning timer
				RecordWindowUpdate(ArrayUtil.CurrentTimeMillis());
			BytesRead2 += count;
		}
		/// <summary>
		/// Returns 0 when no update is due. Otherwise it returns the new absolute limit: bytes read
		/// plus the window size, after auto-tuning may have grown it. For example, size 1000, limit
		/// 1000 and 760 bytes read leave 240, at most a quarter of 1000, so the new limit is 1760.
		/// </summary>
		public virtual long GetReceiveWindowUpdate() {
			if (!ShouldUpdateReceiveWindow())
				return 0;
			AutoTuneReceiveWindow();
			ReceiveWindow2 = BytesRead2 + ReceiveWindowSize2;
			return ReceiveWindow2;
		}
		public virtual bool ShouldUpdateReceiveWindow() {
			return (ReceiveWindow2 - BytesRead2 <= (long)(ReceiveWindowSize2 * 0.25));
		}
		/// <summary>
		/// Grows the window only when more than half of it was read since the last update and that
		/// happened quickly: the elapsed time must be under 4 × fillRatio × smoothed RTT. For
		/// example, size 1000, 800 bytes read and RTT 100 give fillRatio 0.8 and a threshold of
		/// 320. If only 200 has elapsed, the size doubles to 2000, capped at MaxReceiveWindowSize.
		/// </summary>
		protected internal void AutoTuneReceiveWindow() {
			long bytesSinceUpdate = (BytesRead2 - BytesReadAtLastUpdate);
			if (bytesSinceUpdate <= (ReceiveWindowSize2 / 2))
				return;
			int smoothedRtt = RttStats.GetSmoothedRtt();
			if (smoothedRtt == 0)
				return;
			float fillRatio = (float)bytesSinceUpdate / (float)ReceiveWindowSize2;
			long now = ArrayUtil.CurrentTimeMillis();
			if ((now - LastWindowUpdateTime) < (4 * fillRatio * smoothedRtt)) { // window is full (or almost full) at some point between rtt / 4
				ReceiveWindowSize2 = Math.Min(2 * ReceiveWindowSize2, MaxReceiveWindowSize);
			}
			// The baseline resets whenever the half-window check passes, whether or not the size
			// grew.
			RecordWindowUpdate(now);
		}
		protected internal void RecordWindowUpdate(long time) {
			LastWindowUpdateTime = time;
			BytesReadAtLastUpdate = BytesRead2;
		}
		/// <summary>
		/// Exceeded only when the highest received offset goes strictly past the advertised limit.
		/// </summary>
		protected internal bool IsReceiveWindowExceeded() {
			return (HighestReceivedOffset > ReceiveWindow2);
		}
		public void LogFlowControl(string msg) {
			if (Connection.ShouldLogFlowControl())
				Connection.LogDebug(LogPrefix + msg + ", " + ToString());
		}
		public override string ToString() {
			return "BytesSent(" + BytesSent2 + "), SendWindow(" + SendWindow2 + "), BlockedOffset(" + LastBlockedOffset + "), BytesRead(" + BytesRead2 + "), ReceiveWindow(" + ReceiveWindow2 + "), ReceiveWindowSize(" + ReceiveWindowSize2 + ")";
		}
	}
	/// <summary>
	/// Connection scope. It starts with the given receive window as both limit and size, and stream
	/// controllers feed it received deltas, read counts and sent counts.
	/// </summary>
	class ConnectionFlowController : FlowController {
		public ConnectionFlowController(QuicConnection connection, long receiveWindow, long maxReceiveWindow) : base(connection) {
			ReceiveWindow2 = receiveWindow;
			ReceiveWindowSize2 = receiveWindow;
			MaxReceiveWindowSize = maxReceiveWindow;
		}
		/// <summary>
		/// Takes a delta rather than an offset, as passed from
		/// StreamFlowController.UpdateReceivedOffset. Going past the limit throws code 1004.
		/// </summary>
		public void RecordReceivedBytes(long count) {
			// Only update the highest offset received for connection-level flow control
			HighestReceivedOffset += count;
			if (IsReceiveWindowExceeded())
				throw new NativeException(1004, "Received " + HighestReceivedOffset + " bytes for the connection, allowed " + ReceiveWindow2 + " bytes");
		}
		/// <summary>
		/// When the connection credit has dropped to a quarter of its size, it calls
		/// SendFlowControlBlocked(false, -1). The stream version passes true and its stream ID
		/// instead.
		/// </summary>
		public override void AddBytesRead(long count) {
			base.AddBytesRead(count);
			if (ShouldUpdateReceiveWindow()) {
				LogFlowControl("On should update receive window");
				Connection.SendFlowControlBlocked(false, -1);
			}
		}
		public override long GetReceiveWindowUpdate() {
			long fin = base.GetReceiveWindowUpdate();
			return fin;
		}
		/// <summary>
		/// Only grows, capped at MaxReceiveWindowSize.
		/// </summary>
		public void IncreaseReceiveWindow(long size) {
			if (size > ReceiveWindowSize2) {
				ReceiveWindowSize2 = System.Math.Min(size, MaxReceiveWindowSize);
				RecordWindowUpdate(ArrayUtil.CurrentTimeMillis()); // temporarily suspend growing the window
			}
		}
		public override string ToString() {
			return "Connection " + base.ToString();
		}
	}
	/// <summary>
	/// Per-stream limits that also charge every received, read and sent byte to the connection's
	/// controller, taken from the connection at construction. A stream is therefore bounded by both
	/// scopes.
	/// </summary>
	class StreamFlowController : FlowController {
		ConnectionFlowController connectionFlowController;
		long streamId;
		bool finalOffsetReceived;
		public StreamFlowController(QuicConnection connection, long streamId, long receiveWindow, long maxReceiveWindow, long sendWindow) : base(connection) {
			connectionFlowController = connection.GetFlowControl();
			this.streamId = streamId;
			finalOffsetReceived = false;
			ReceiveWindow2 = receiveWindow;
			ReceiveWindowSize2 = receiveWindow;
			MaxReceiveWindowSize = maxReceiveWindow;
			SendWindow2 = sendWindow;
		}
		/// <summary>
		/// Accepts the highest offset seen in a frame for this stream. Once a final offset is
		/// known, a different final offset or any larger offset fails with 1003. A smaller
		/// non-final offset is ignored, while a smaller final offset fails with 1003.
		/// </summary>
		public void UpdateReceivedOffset(long offset, bool isFinal) {
			if (finalOffsetReceived) {
				if (isFinal && offset != HighestReceivedOffset) {
					string errStr = "Received inconsistent final offset for stream " + streamId + ", old: " + HighestReceivedOffset + ", new: " + offset + " bytes";
					throw new NativeException(1003, errStr);
				}
				else if (offset > HighestReceivedOffset) {
					string errStr = "received offset " + offset + " for stream " + streamId + ", but final offset was already received at " + HighestReceivedOffset;
					throw new NativeException(1003, errStr);
				}
			}
			if (isFinal)
				finalOffsetReceived = true;
			if (offset == HighestReceivedOffset)
				return;
			else if (offset <= HighestReceivedOffset) {
				if (isFinal) {
					string errStr = "received final offset " + offset + " for stream " + streamId + ", but already received offset " + HighestReceivedOffset + " before";
					throw new NativeException(1003, errStr);
				}
				else {
					return;
				}
			}
			// Only the growth is charged to the connection; for example, highest 100 and new
			// offset 150 charge 50. The stream check runs first, so a stream overflow throws
			// before the connection is charged.
			long dlt = offset - HighestReceivedOffset;
			HighestReceivedOffset = offset;
			if (IsReceiveWindowExceeded()) {
				string errStr = "received " + offset + " bytes on stream " + streamId + ", allowed " + ReceiveWindow2 + " bytes";
				throw new NativeException(1004, errStr);
			}
			connectionFlowController.RecordReceivedBytes(dlt);
		}
		public override void AddBytesRead(long count) {
			base.AddBytesRead(count); // Stream
			if (ShouldUpdateReceiveWindow()) {
				LogFlowControl("On should update receive window");
				Connection.SendFlowControlBlocked(true, streamId);
			}
			connectionFlowController.AddBytesRead(count);
		}
		/// <summary>
		/// Credits the connection for bytes received on this stream but not yet read, which is
		/// HighestReceivedOffset minus BytesRead2. Nothing happens when that value is zero or
		/// negative, and the stream's own BytesRead2 is left unchanged.
		/// </summary>
		public void SyncConnectionCredit() {
			long dlt = HighestReceivedOffset - BytesRead2;
			if (dlt > 0)
				connectionFlowController.AddBytesRead(dlt); // Conn
		}
		public override void AddBytesSent(long count) {
			base.AddBytesSent(count);
			connectionFlowController.AddBytesSent(count);
		}
		/// <summary>
		/// The usable send credit is the smaller of the stream and connection remainders.
		/// </summary>
		public override long GetSendWindowAvailable() {
			return System.Math.Min(base.GetSendWindowAvailable(), connectionFlowController.GetSendWindowAvailable());
		}
		/// <summary>
		/// No updates are sent after the final offset, since UpdateReceivedOffset then rejects any
		/// larger offset.
		/// </summary>
		public override bool ShouldUpdateReceiveWindow() {
			if (finalOffsetReceived)
				return false;
			return base.ShouldUpdateReceiveWindow();
		}
		/// <summary>
		/// When auto-tuning grew this stream's window, the connection window is asked to grow to
		/// 1.5 times the new stream size. For example, a stream growing from 1000 to 2000 requests
		/// 3000, which applies only if it exceeds the connection's current size.
		/// </summary>
		public override long GetReceiveWindowUpdate() {
			if (finalOffsetReceived)
				return 0;
			long oldWindowSize = ReceiveWindowSize2;
			long fin = base.GetReceiveWindowUpdate();
			if (ReceiveWindowSize2 > oldWindowSize)
				connectionFlowController.IncreaseReceiveWindow((long)(1.5 * ReceiveWindowSize2));
			return fin;
		}
		public override string ToString() {
			return "StreamID(" + streamId + "), " + base.ToString();
		}
	}
	/// <summary>
	/// Byte-counted congestion control with a 1200-byte datagram. Slow start grows the window by
	/// each acknowledged packet's size, congestion avoidance grows it by one datagram per window of
	/// acknowledged bytes, and a congestion event halves it. Only ack-eliciting packets are removed
	/// from bytesInFlight on ack, loss or discard.
	/// </summary>
	class CongestionController {
		private const string SlowStart = "Slow Start";
		private const string Recovery = "Recovery";
		private const string CongestionAvoidance = "Congestion Avoidance";
		private const string LogPrefix = "[CONGESTION CONTROL] ";
		private long bytesInFlight = 0;
		private long congestionWindow = 0;
		private long recoveryStartTime = 0;
		private long bytesAcked = 0;
		private QuicConnection connection;
		private RttStats rttStats;
		private int maxDatagramSize = 1200;
		private long slowStartThreshold = long.MaxValue;
		private string state = SlowStart;
		public CongestionController(QuicConnection connection) {
			this.connection = connection;
			rttStats = this.connection.GetRtt();
			// The initial window is 10 datagrams, which is 12000 bytes.
			congestionWindow = InitialWindow();
		}
		/// <summary>
		/// Can be negative when more is in flight than the window allows, for example right after
		/// the window shrinks.
		/// </summary>
		public long GetAvailableCongestionWindow() {
			return congestionWindow - bytesInFlight; // congestion window limited space
		}
		public void OnPacketSent(int size) {
			if (bytesInFlight == 0)
				LogCongestion("on congestion controller initialized");
			bytesInFlight += size;
		}
		public void OnPacketsAcked(ObjectList packets) {
			for (int i = 0; i < packets.Count; i++) {
				OnPacketAcked((SentPacket)packets[i]);
			}
		}
		/// <summary>
		/// After a zero-RTT rejection, and for packets sent at or before the current recovery
		/// start, bytes still leave flight but the window does not grow.
		/// </summary>
		public void OnPacketAcked(SentPacket packet) {
			if (!packet.IsAckEliciting)
				return;
			bytesInFlight -= packet.PacketSize;
			if (connection.ZeroRttRejected())
				return;
			if (InCongestionRecovery(packet.SendTime)) // Discard packets sent prior to last congestion event
				return;
			if (congestionWindow < slowStartThreshold) {
				state = SlowStart;
				congestionWindow += packet.PacketSize;
			}
			else {
				state = CongestionAvoidance;
				bytesAcked += packet.PacketSize;
				// For example, a window of 24000 grows to 25200 once 24000 bytes have been
				// acknowledged in avoidance, and any excess carries over.
				if (bytesAcked >= congestionWindow) {
					bytesAcked -= congestionWindow;
					congestionWindow += maxDatagramSize;
				}
			}
			LogCongestion("On packet acked");
		}
		/// <summary>
		/// Reduces the window at most once per recovery period; events for packets sent at or
		/// before recoveryStartTime are ignored. For example, a window of 12000 gives threshold
		/// 6000 and window 6000. A window of 4000 would give 2000, which is raised to the 2400
		/// minimum.
		/// </summary>
		public void OnCongestionEvent(long sentTime) {
			if (InCongestionRecovery(sentTime))
				return;
			state = Recovery;
			recoveryStartTime = ArrayUtil.CurrentTimeMillis();
			slowStartThreshold = congestionWindow / 2;
			congestionWindow = System.Math.Max(slowStartThreshold, (long)MinimumWindow());
			connection.OnSendTimer();
			LogCongestion("on congestion event");
		}
		/// <summary>
		/// Removes lost ack-eliciting bytes from flight and reports one congestion event, using the
		/// latest send time among them.
		/// </summary>
		public void OnPacketsLost(ObjectList packets) {
			long lastSentTime = 0;
			for (int i = 0; i < packets.Count; i++) {
				SentPacket packet = (SentPacket)packets[i];
				if (packet.IsAckEliciting) {
					bytesInFlight -= packet.PacketSize;
					lastSentTime = System.Math.Max(lastSentTime, packet.SendTime);
				}
			}
			// Do not reduce congestion window if packet sent during recovery period.
			if (lastSentTime != 0)
				OnCongestionEvent(lastSentTime);
			if (rttStats.GetFirstRttSampleTime() == 0) // If we have no RTT samples yet, we cannot detect persistent congestion
				return;
			// Only packets sent after the first RTT sample are considered. If they show persistent
			// congestion, the window falls to the 2400-byte minimum, recovery is cleared and slow
			// start restarts.
			ObjectList candidates = new ObjectList();
			for (int i = 0; i < packets.Count; i++) {
				SentPacket packet = (SentPacket)packets[i];
				if (packet.SendTime > rttStats.GetFirstRttSampleTime())
					candidates.Add(packet);
			}
			if (IsPersistentCongestion(candidates)) {
				congestionWindow = MinimumWindow();
				recoveryStartTime = 0;
				state = SlowStart;
				LogCongestion("on packet lost (Persistent congestion is detected)");
			}
		}
		public void OnPacketsDiscarded(ObjectList packets) {
			for (int i = 0; i < packets.Count; i++) {
				SentPacket packet = (SentPacket)packets[i];
				if (packet.IsAckEliciting)
					bytesInFlight -= packet.PacketSize;
			}
		}
		bool InCongestionRecovery(long sentTime) {
			return (sentTime <= recoveryStartTime);
		}
		/// <summary>
		/// Walks the list backwards, expecting it ordered by packet number, and sums send-time gaps
		/// between neighbours whose numbers differ by exactly one. A break in the numbering ends
		/// the check with false, and fewer than two packets never qualify.
		/// </summary>
		bool IsPersistentCongestion(ObjectList packets) {
			if (rttStats.GetFirstRttSampleTime() == 0)
				return false;
			if (packets.Count < 2)
				return false;
			long duration = PersistentCongestionDuration();
			long lostPeriod = 0;
			SentPacket latestPacket = (SentPacket)packets[packets.Count-1];
			for (int i = packets.Count - 2; i >= 0; i--) {
				SentPacket previous = (SentPacket)packets[i];
				if (latestPacket.PacketNumber == previous.PacketNumber + 1) {
					lostPeriod += latestPacket.SendTime - previous.SendTime;
					if (lostPeriod > duration)
						return true;
				}
				else 
					return false;
				latestPacket = previous;
			}
			return false;
		}
		int InitialWindow() {
			return 10 * maxDatagramSize;
		}
		int MinimumWindow() {
			return 2 * maxDatagramSize;
		}
		/// <summary>
		/// Three probe timeouts. For example, smoothed 100, variation 20 and a peer max ack delay
		/// of 25 give 100 + 80 + 25 = 205, so the duration is 615.
		/// </summary>
		long PersistentCongestionDuration() {
			return (rttStats.GetProbeTimeout(connection.GetPeerParameters().MaxAckDelay) * 3);
		}
		public void LogCongestion(string msg) {
			if (connection.ShouldLogCongestionControl())
				connection.LogDebug(LogPrefix + msg + ", " + ToString());
		}
		public override string ToString() {
			return "State(" + state + "), BytesInFlight(" + bytesInFlight + "), CongestionWindow(" + congestionWindow + "), SlowStartThresh(" + slowStartThreshold + "), CongestionRecoveryStartTime(" + recoveryStartTime + ")";
		}
	}
	/// <summary>
	/// Keeps the minimum, smoothed, variation and latest RTT from samples passed to UpdateRtt,
	/// using integer arithmetic throughout.
	/// </summary>
	class RttStats {
		int minRtt = int.MaxValue;
		int smoothedRtt = 0;
		int rttVariation = 0;
		int latestRtt = 0; //Latest seen RTT
		long firstSampleTime = 0; // Time of first rtt sample
		const int InitialRtt = 333; // initial RTT for computation purposes only			
		/// <summary>
		/// The first sample sets smoothed to the sample and variation to half of it. Later samples
		/// drop ackDelay only when the result stays above minRtt, then blend 1/8 into smoothed and
		/// 1/4 of the deviation from the new smoothed value into variation. For example, smoothed
		/// 100, variation 50, min 90 and sample 140 with delay 10 give 130, smoothed 103, deviation
		/// 27 and variation 44.
		/// </summary>
		public void UpdateRtt(int rtt, int ackDelay) {
			if (firstSampleTime == 0)
				firstSampleTime = ArrayUtil.CurrentTimeMillis();
			latestRtt = rtt;
			if (rtt < minRtt)
				minRtt = rtt;
			// minRtt has already been updated with the raw sample before this check.
			if (smoothedRtt == 0) {
				smoothedRtt = rtt;
				rttVariation = rtt / 2;
			}
			else {
				if (minRtt + ackDelay < latestRtt)
					rtt = latestRtt - ackDelay;
				smoothedRtt = (7 * smoothedRtt + rtt) / 8;
				int deviation = System.Math.Abs(smoothedRtt - rtt);
				rttVariation = (3 * rttVariation + deviation) / 4;
			}
		}
		/// <summary>
		/// Smoothed RTT plus four times the variation (at least 1) plus maxAckDelay. Before any
		/// sample this is 333 + 664 + maxAckDelay.
		/// </summary>
		public long GetProbeTimeout(long maxAckDelay) {
			return (GetSmoothedRtt() + System.Math.Max(4 * GetRttVariation(), 1) + maxAckDelay);
		}
		/// <summary>
		/// smoothedRtt stays 0 until the first sample, so the defaults 333 here and 166 below are
		/// reported until then.
		/// </summary>
		public int GetSmoothedRtt() {
			if (smoothedRtt == 0)
				return InitialRtt;
			return smoothedRtt;
		}
		public int GetRttVariation() {
			if (smoothedRtt == 0)
				return 166;
			return rttVariation;
		}
		public int GetLatestRtt() {
			return latestRtt;
		}
		/// <summary>
		/// Stays 0 until the first UpdateRtt; CongestionController treats 0 as meaning no sample
		/// yet.
		/// </summary>
		public long GetFirstRttSampleTime() {
			return firstSampleTime;
		}
		public override string ToString() {
			return "[RTT]: min_rtt(" + minRtt + "), smoothed_rtt(" + smoothedRtt + "), rttvar(" + rttVariation + "), latest_rtt(" + latestRtt + ")";
		}
	}
}
