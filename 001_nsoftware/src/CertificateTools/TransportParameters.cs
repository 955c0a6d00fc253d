/*
 * Holds QUIC transport parameters and converts them to and from the id, length, value encoding.
 * Encode writes a reserved parameter with random content first, then the numeric limits, and adds
 * optional parameters only when set or different from their defaults. Decode reads until the
 * buffer is empty and first resets several limits, so absent parameters fall back to 0 or a
 * payload size of 65527. It checks ack_delay_exponent, max_ack_delay and disable_active_migration,
 * and skips preferred_address and unknown ids by their length. SetDefaults restores most fields to
 * their initial values.
 */
using CertificateTools;
using Asn1Support;

namespace CertificateTools {
internal class TransportParameters {
		/// <summary>
		/// Parameter identifiers from RFC 9000, with 0x11 used for version_information.
		/// </summary>
		public const int OriginalDestinationIdParam = 0x0;
		public const int MaxIdleTimeoutParam = 0x1;
		public const int StatelessResetTokenParam = 0x2;
		public const int MaxUdpPayloadSizeParam = 0x3;
		public const int InitialMaxDataParam = 0x4;
		public const int InitialMaxStreamDataBidiLocalParam = 0x5;
		public const int InitialMaxStreamDataBidiRemoteParam = 0x6;
		public const int InitialMaxStreamDataUniParam = 0x7;
		public const int InitialMaxStreamsBidiParam = 0x8;
		public const int InitialMaxStreamsUniParam = 0x9;
		public const int AckDelayExponentParam = 0xA;
		public const int MaxAckDelayParam = 0xB;
		public const int DisableActiveMigrationParam = 0xC;
		public const int PreferredAddressParam = 0xD;
		public const int ActiveConnectionIdLimitParam = 0xE;
		public const int InitialSourceConnectionIdParam = 0xF;
		public const int RetrySourceConnectionIdParam = 0x10;
		public const int VersionInformationParam = 0x11;

		public const int DefaultAckDelayExponent = 3;
		public const int DefaultMaxAckDelay = 25;

		public bool DisableActiveMigration;
		public int ExtraValue;
		public byte[] Encode() {
			PacketBuffer buffer = new PacketBuffer();
			// Reserved id of the 31*N+27 form, which receivers ignore. Its random value is
			// GetVarIntLength(0x10) bytes long.
			int reservedId = 27 + 31 * CodecHelpers.GetVarIntLength(100);
			int reservedLength = CodecHelpers.GetVarIntLength(RetrySourceConnectionIdParam);
			buffer.WriteVarInt(reservedId);
			buffer.WriteVarInt(reservedLength);
			buffer.WriteBytes(CryptoFacade.GetRandomBytes(reservedLength));

			buffer.WriteVarIntPair(InitialMaxStreamDataBidiLocalParam, this.InitialMaxStreamDataBidiLocal);
			buffer.WriteVarIntPair(InitialMaxStreamDataBidiRemoteParam, this.InitialMaxStreamDataBidiRemote);
			buffer.WriteVarIntPair(InitialMaxStreamDataUniParam, this.InitialMaxStreamDataUni);
			buffer.WriteVarIntPair(InitialMaxDataParam, this.InitialMaxData);
			buffer.WriteVarIntPair(InitialMaxStreamsBidiParam, this.InitialMaxStreamsBidi);
			buffer.WriteVarIntPair(InitialMaxStreamsUniParam, this.InitialMaxStreamsUni);
			buffer.WriteVarIntPair(MaxIdleTimeoutParam, this.MaxIdleTimeout);
			buffer.WriteVarIntPair(MaxUdpPayloadSizeParam, this.MaxUdpPayloadSize);
			// Written only when it differs from DefaultMaxAckDelay.
			if (MaxAckDelay != DefaultMaxAckDelay) {
				buffer.WriteVarIntPair(MaxAckDelayParam, this.MaxAckDelay);
			}
			// An exponent of 3 is left out.
			if (AckDelayExponent != 3) {
				buffer.WriteVarIntPair(AckDelayExponentParam, this.AckDelayExponent);
			}
			if (DisableActiveMigration) {
				// Zero-length parameter: its presence alone means true.
				buffer.WriteVarInt(DisableActiveMigrationParam);
				buffer.WriteVarInt(0);
			}
			// Only a token whose length equals 0x10 (16) is written, with 16 as its length.
			if (StatelessResetToken.Length == RetrySourceConnectionIdParam) {
				buffer.WriteVarInt(StatelessResetTokenParam);
				buffer.WriteVarInt(RetrySourceConnectionIdParam);
				buffer.WriteBytes(StatelessResetToken);
			}
			if (OriginalDestinationConnectionId.Length != 0) {
				// Id 0 is original_destination_connection_id.
				buffer.WriteVarInt(0);
				buffer.WriteBytesWithLength(OriginalDestinationConnectionId);
			}
			buffer.WriteVarIntPair(ActiveConnectionIdLimitParam, this.ActiveConnectionIdLimit);
			if (InitialSourceConnectionId.Length != 0) {
				buffer.WriteVarInt(InitialSourceConnectionIdParam);
				buffer.WriteBytesWithLength(InitialSourceConnectionId);
			}

			// Written only with a chosen version and at least two other versions. The length is 4
			// bytes per other version plus 4 for the chosen one, so three others give 16.
			if (ChosenVersion > 0 && OtherVersions.Length > 1) {
				buffer.WriteVarInt(VersionInformationParam);
				buffer.WriteVarInt(4 * OtherVersions.Length + 4);
				buffer.WriteUInt32(ChosenVersion);
				for (int i = 0; i < OtherVersions.Length; i++) {
					buffer.WriteUInt32(OtherVersions[i]);
				}
			}
			return buffer.ToArray();
		}
		public void Decode(byte[] data) {
			PacketBuffer reader = new PacketBuffer(data);
			// Reset before parsing so that parameters the peer omits read as 0, or as 0xFFF7
			// (65527) for the payload size.
			this.MaxIdleTimeout = 0;
			this.MaxUdpPayloadSize = 0xFFF7;
			this.InitialMaxData = 0;
			this.InitialMaxStreamDataBidiLocal = 0;
			this.InitialMaxStreamDataBidiRemote = 0;
			this.InitialMaxStreamDataUni = 0;
			this.InitialMaxStreamsBidi = 0;
			this.InitialMaxStreamsUni = 0;
			this.ActiveConnectionIdLimit = 0;
			while (reader.Remaining() > 0) {
				// Each parameter is an id, a varint length, then the value; numeric values are
				// read through ReadLengthPrefixedVarInt.
				int id = (int)reader.ReadVarInt();
				switch (id) {
					case (int)OriginalDestinationIdParam:
						OriginalDestinationConnectionId = ReadParameterValue(reader);
						break;
					case (int)MaxIdleTimeoutParam:
						MaxIdleTimeout = (int)reader.ReadLengthPrefixedVarInt();
						break;
					case (int)StatelessResetTokenParam:
						StatelessResetToken = ReadParameterValue(reader);
						break;
					case (int)MaxUdpPayloadSizeParam:
						MaxUdpPayloadSize = (int)reader.ReadLengthPrefixedVarInt();
						break;
					case (int)InitialMaxDataParam:
						InitialMaxData = (int)reader.ReadLengthPrefixedVarInt();
						break;
					case (int)InitialMaxStreamDataBidiLocalParam:
						InitialMaxStreamDataBidiLocal = (int)reader.ReadLengthPrefixedVarInt();
						break;
					case (int)InitialMaxStreamDataBidiRemoteParam:
						InitialMaxStreamDataBidiRemote = (int)reader.ReadLengthPrefixedVarInt();
						break;

					case (int)InitialMaxStreamDataUniParam:
						InitialMaxStreamDataUni = (int)reader.ReadLengthPrefixedVarInt();
						break;
					case (int)InitialMaxStreamsBidiParam:
						InitialMaxStreamsBidi = (int)reader.ReadLengthPrefixedVarInt();
						break;
					case (int)InitialMaxStreamsUniParam:
						InitialMaxStreamsUni = (int)reader.ReadLengthPrefixedVarInt();
						break;
					case (int)AckDelayExponentParam:
						long exponent = (long)reader.ReadLengthPrefixedVarInt();
						// RFC 9000 caps ack_delay_exponent at 20.
						if (exponent < 0 || exponent > 20) {
							throw new NativeException(-1, "invalid ack_delay_exponent");
						}
						AckDelayExponent = (int)exponent;
						break;
					case (int)MaxAckDelayParam:
						long maxAckDelay = (long)reader.ReadLengthPrefixedVarInt();
						// Values of 2^14 (16384) or more are rejected.
						if (maxAckDelay < 0 || maxAckDelay >= (1 << 14)) {
							throw new NativeException(-1, "invalid max_ack_delay");
						}
						MaxAckDelay = (int)maxAckDelay;
						break;
					case (int)DisableActiveMigrationParam:
						// The length must be zero.
						if (reader.ReadVarInt() != 0) {
							throw new NativeException(-1, "wrong length for disable_active_migration");
						}
						DisableActiveMigration = true;
						break;
					case (int)PreferredAddressParam:
						ReadParameterValue(reader);
						break;
					case (int)ActiveConnectionIdLimitParam:
						ActiveConnectionIdLimit = (int)reader.ReadLengthPrefixedVarInt();
						break;
					case (int)VersionInformationParam:
						PacketBuffer versionReader = new PacketBuffer(ReadParameterValue(reader));
						ChosenVersion = versionReader.ReadUInt32();
						// Bytes after the chosen version are read as 4-byte versions; a trailing
						// partial version is left unread.
						OtherVersions = new long[versionReader.Remaining() / 4];
						for (int i = 0; i < OtherVersions.Length; i++) {
							OtherVersions[i] = versionReader.ReadUInt32();
						}
						break;
					case (int)InitialSourceConnectionIdParam:
						InitialSourceConnectionId = ReadParameterValue(reader);
						break;
					case (int)RetrySourceConnectionIdParam:
						RetrySourceConnectionId = ReadParameterValue(reader);
						break;
					default:
						// Unknown ids, including reserved ones, are skipped by their length.
						ReadParameterValue(reader);
						break;
				}
			}
		}
		private static byte[] ReadParameterValue(PacketBuffer reader) {
			long length = (long)reader.ReadVarInt();
			// The length is checked against the remaining bytes before reading.
			if (length < 0 || length > reader.Remaining()) {
				throw new NativeException(-1, "transport parameter length exceeds remaining data");
			}
			return reader.ReadBytes((int)length);
		}
		/// <summary>
		/// Sets the same values as the field initializers; RetrySourceConnectionId, ChosenVersion
		/// and OtherVersions are left as they are.
		/// </summary>
		public void SetDefaults() {
			this.OriginalDestinationConnectionId = ByteConstants.Empty;
			this.MaxIdleTimeout = 30000;
			this.StatelessResetToken = ByteConstants.Empty;
			this.MaxUdpPayloadSize = 1252;
			// 786432, and 524288 for the stream limits below.
			this.InitialMaxData = 3 * 256 * 1024;
			this.InitialMaxStreamDataBidiLocal = 2 * 256 * 1024;
			this.InitialMaxStreamDataBidiRemote = 2 * 256 * 1024;
			this.InitialMaxStreamDataUni = 2 * 256 * 1024;
			this.InitialMaxStreamsBidi = 100;
			this.InitialMaxStreamsUni = 100;
			this.AckDelayExponent = 3;
			this.MaxAckDelay = 26;
			this.DisableActiveMigration = false;
			this.ExtraValue = 0;
			this.ActiveConnectionIdLimit = 4;
			this.InitialSourceConnectionId = ByteConstants.Empty;
		}
		/// <summary>
		/// One-line text form of every field; preferred_address is not stored, so it prints as a
		/// placeholder.
		/// </summary>
		public override string ToString() {
			return "original_destination_connection_id(" + CodecHelpers.BytesToHex(OriginalDestinationConnectionId) + ")"
				 + " max_idle_timeout(" + MaxIdleTimeout.ToString() + ")"
				 + " stateless_reset_token(" + CodecHelpers.BytesToHex(StatelessResetToken) + ")"
				 + " max_udp_payload_size(" + MaxUdpPayloadSize.ToString() + ")"
				 + " initial_max_data(" + InitialMaxData.ToString() + ")"
				 + " initial_max_stream_data_bidi_local(" + InitialMaxStreamDataBidiLocal.ToString() + ")"
				 + " initial_max_stream_data_bidi_remote(" + InitialMaxStreamDataBidiRemote.ToString() + ")"
				 + " initial_max_stream_data_uni(" + InitialMaxStreamDataUni.ToString() + ")"
				 + " initial_max_streams_bidi(" + InitialMaxStreamsBidi.ToString() + ")"
				 + " initial_max_streams_uni(" + InitialMaxStreamsUni.ToString() + ")"
				 + " ack_delay_exponent(" + AckDelayExponent.ToString() + ")"
				 + " max_ack_delay(" + MaxAckDelay.ToString() + ")"
				 + " disable_active_migration(" + DisableActiveMigration.ToString() + ")"
				 + " preferred_address(...)"
				 + " active_connection_id_limit(" + ActiveConnectionIdLimit.ToString() + ")"
				 + " initial_source_connection_id(" + CodecHelpers.BytesToHex(InitialSourceConnectionId) + ")"
				 + " retry_source_connection_id(" + CodecHelpers.BytesToHex(RetrySourceConnectionId) + ")"
				 + " version_information(" + ChosenVersion.ToString() + ", " + CodecHelpers.LongArrayToString(OtherVersions) + ")";
		}

		public byte[] OriginalDestinationConnectionId = ByteConstants.Empty;
		public int  MaxIdleTimeout = 30000;
		public byte[] StatelessResetToken = ByteConstants.Empty;
		public int  MaxUdpPayloadSize = 1252;
		public int  InitialMaxData = 3 * 256 * 1024;
		public int  InitialMaxStreamDataBidiLocal = 2 * 256 * 1024;
		public int  InitialMaxStreamDataBidiRemote = 2 * 256 * 1024;
		public int  InitialMaxStreamDataUni = 2 * 256 * 1024;
		public int  InitialMaxStreamsBidi = 100;
		public int  InitialMaxStreamsUni = 100;
		public int  AckDelayExponent = 3;
		public int  MaxAckDelay = 26;
		public int  ActiveConnectionIdLimit = 4;
		public byte[] InitialSourceConnectionId = ByteConstants.Empty;
		public byte[] RetrySourceConnectionId = ByteConstants.Empty;
		/// <summary>
		/// -1 marks no version information; Encode needs a positive value.
		/// </summary>
		public long ChosenVersion = -1L;
		public long[] OtherVersions = new long[0];
}
}
