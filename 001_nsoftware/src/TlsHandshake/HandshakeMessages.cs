/*
 * Builds and parses TLS handshake messages and runs the key exchanges whose shares they carry. The
 * message classes (ClientHello, ServerHello, CertificateMessage, CertificateRequest,
 * SessionTicketMessage, PreSharedKeyIdentity) read big-endian fields from a byte array through
 * ByteBuffer2 and write them back the same way. Most of them keep their extensions in an
 * ExtensionList2 of TlsExtension objects, each holding a type and an already encoded body. The
 * ECDH and ML-KEM exchanges each produce a public share and a shared secret, and HybridKeyExchange
 * joins one of each into a single share and secret in an order chosen by the group id.
 * SessionTicketKey seals and opens tickets with a per-process random key, and RecordProtection
 * keeps the cipher state, epoch and sequence counter for one direction of records.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Common;

namespace TlsHandshake {
	/// <summary>
	/// Note the field roles as the code uses them: ownKey holds the key pair this side generates or
	/// is given, and peerKey holds the curve choice and the peer's public value. GetSecret needs
	/// both to be filled.
	/// </summary>
	class EcdhKeyExchange : KeyAgreement {
		private AlgorithmParameters ownKey;
		private AlgorithmParameters peerKey;
		/// <summary>
		/// A raw key is returned as its bytes; otherwise the point is encoded with
		/// EncodePoint(false).
		/// </summary>
		public override byte[] GetPublicPart() {
			if (ownKey.IsRawKey()) {
				return ownKey.RawKey;
			}
			return ownKey.EncodePoint(false);
		}
		public override byte[] GetPaddedPublicPart() {
			return GetPublicPart();
		}
		public override void SetPublicPart(BigNumber value) {
		}
		public override void SetPeerPart(BigNumber value) {
		}
		public override void ComputeSecret() {
		}
		/// <summary>
		/// keyBits is ignored, because the curve already chosen in peerKey fixes the key size.
		/// </summary>
		public override void GenerateKeyPair(int keyBits) {
			GeneratePeerKeyPair();
		}
		public override byte[] GetSecret() {
			return CryptoProvider.DeriveSharedSecret(ownKey, peerKey);
		}
		public override byte[] GetPaddedSecret() {
			return GetSecret();
		}
		/// <summary>
		/// Precondition: SetGroup, SetNamedGroup or SetLocalKeyPair must have run first, because
		/// the curve is read from peerKey and peerKey is null until one of them creates it.
		/// </summary>
		public void GeneratePeerKeyPair() {
			ownKey = CryptoProvider.GenerateEdDsaKey(peerKey.Curve);
		}
		/// <summary>
		/// Unlike its name suggests, this replaces ownKey, the key later used with peerKey in
		/// GetSecret.
		/// </summary>
		public void SetPeerKeyPair(AlgorithmParameters keyPair) {
			ownKey = keyPair;
		}
		/// <summary>
		/// Sets KeySize from the share's length. For example, a 32-byte raw key gives 256. A
		/// decoded point uses its X coordinate length, and a point with no X gives 0.
		/// </summary>
		public override void SetPeerPublicKey(byte[] publicKey) {
			if (peerKey.IsRawKey()) {
				peerKey.RawKey = publicKey;
				KeySize = publicKey.Length * 8;
			} else {
				peerKey.DecodePoint(publicKey);
				KeySize = ((peerKey.PointX != null) ? (peerKey.PointX.Length * 8) : 0);
			}
		}
		/// <summary>
		/// CopyFrom is called with false and peerKey is created on demand, so the curve and key
		/// material from keyPair land in the object that GeneratePeerKeyPair and GetCurveId read.
		/// </summary>
		public void SetLocalKeyPair(AlgorithmParameters keyPair) {
			if (peerKey == null) {
				peerKey = new AlgorithmParameters();
			}
			peerKey.CopyFrom(keyPair, false);
			KeySize = peerKey.GetKeyBits();
		}
		public void SetGroup(int curve) {
			if (peerKey == null) {
				peerKey = new AlgorithmParameters();
			}
			peerKey.Curve = curve;
		}
		/// <summary>
		/// RequestedSize holds the TLS group id only when asked, so callers can keep a size they
		/// set earlier.
		/// </summary>
		public void SetNamedGroup(int tlsCurveId, bool setRequestedSize) {
			int curve = MapFromTlsCurveId(tlsCurveId);
			SetGroup(curve);
			if (setRequestedSize) {
				RequestedSize = tlsCurveId;
			}
		}
		public int GetCurveId() {
			return MapToCurveAlgorithm(peerKey.Curve);
		}
		/// <summary>
		/// The mapping is many-to-one, so it does not invert MapFromTlsCurveId exactly. Internal 3
		/// and 5 both give 29, and 4 and 6 both give 30, while 29 maps back only to 5 and 30 only
		/// to 6. Any other value throws.
		/// </summary>
		public static int MapToCurveAlgorithm(int curve) {
			return curve switch {
				0 => 23, 
				1 => 24, 
				2 => 25, 
				3 => 29, 
				5 => 29, 
				4 => 30, 
				6 => 30, 
				_ => throw new MailException("Unknown ECC curve algorithm."), 
			};
		}
		public static int MapFromTlsCurveId(int tlsCurveId) {
			return tlsCurveId switch {
				23 => 0, 
				24 => 1, 
				25 => 2, 
				29 => 5, 
				30 => 6, 
				_ => throw new MailException("Unknown TLS ECC curve id."), 
			};
		}
	}
	/// <summary>
	/// The instance holding the decapsulation key is the side that generated the key pair. The
	/// other side encapsulates against the received key, so the meaning of the peer data and of the
	/// public part depends on HasPrivateKey.
	/// </summary>
	class MlKemKeyExchange : KeyAgreement {
		private int parameterSet;
		private byte[] decapsulationKey;
		private byte[] encapsulationKey;
		private byte[] ciphertext;
		private byte[] sharedSecret;
		/// <summary>
		/// Key holder: returns its encapsulation key. Encapsulating side: SetPeerPublicKey must
		/// already have stored the peer's key. The call then encapsulates, caches the shared secret
		/// from result[1] and returns the ciphertext from result[0], so each call creates a new
		/// secret.
		/// </summary>
		public override byte[] GetPublicPart() {
			if (HasPrivateKey()) {
				return encapsulationKey;
			}
			try {
				byte[][] result = CryptoProvider.EncapsulateMlKem(encapsulationKey);
				sharedSecret = result[1];
				return result[0];
			} catch (CryptographicException ex) {
				throw new MailException(ex);
			}
		}
		public override byte[] GetPaddedPublicPart() {
			return GetPublicPart();
		}
		public override void SetPublicPart(BigNumber value) {
		}
		public override void SetPeerPart(BigNumber value) {
		}
		public override void ComputeSecret() {
		}
		/// <summary>
		/// Key holder: decapsulates the stored ciphertext again on every call. Other side: returns
		/// the secret cached by GetPublicPart, which is null until that call.
		/// </summary>
		public override byte[] GetSecret() {
			if (HasPrivateKey()) {
				try {
					return CryptoProvider.DecapsulateMlKem(decapsulationKey, ciphertext);
				} catch (CryptographicException ex) {
					throw new MailException(ex);
				}
			}
			return sharedSecret;
		}
		public override byte[] GetPaddedSecret() {
			return GetSecret();
		}
		/// <summary>
		/// The received bytes are a ciphertext for the key holder and an encapsulation key for the
		/// other side.
		/// </summary>
		public override void SetPeerPublicKey(byte[] publicKey) {
			if (HasPrivateKey()) {
				ciphertext = publicKey;
			} else {
				encapsulationKey = publicKey;
			}
		}
		public void SetParameterSet(int value) {
			parameterSet = value;
		}
		/// <summary>
		/// Maps 512 to 512, 513 to 768 and 514 to DefaultKeyBits, and throws for anything else. The
		/// group id, not the parameter set, is stored in RequestedSize.
		/// </summary>
		public void SetNamedGroup(int groupId) {
			if (groupId == 512) {
				parameterSet = 512;
			} else if (groupId == 513) {
				parameterSet = 768;
			} else {
				if (groupId != 514) {
					throw new MailException("Unknown ML-KEM group id.");
				}
				parameterSet = DefaultKeyBits;
			}
			RequestedSize = groupId;
		}
		/// <summary>
		/// Must follow SetNamedGroup or SetParameterSet, since parameterSet starts at 0. After it,
		/// HasPrivateKey is true and the object acts as the key holder.
		/// </summary>
		public void GenerateKeyPair() {
			byte[][] keyPair = CryptoProvider.GenerateMlKemKey(parameterSet);
			decapsulationKey = keyPair[0];
			encapsulationKey = keyPair[1];
		}
		public bool HasPrivateKey() {
			return decapsulationKey != null;
		}
	}
	/// <summary>
	/// Share and secret are concatenations of the two parts. Group 4588 puts the ML-KEM part first,
	/// and groups 4587 and 4589 put the ECDH part first. SetNamedGroup must run first, because the
	/// order and expected sizes come from RequestedSize.
	/// </summary>
	class HybridKeyExchange : KeyAgreement {
		internal EcdhKeyExchange EcdhComponent = new EcdhKeyExchange();
		internal MlKemKeyExchange MlKemComponent = new MlKemKeyExchange();
		public override void SetPublicPart(BigNumber value) {
		}
		public override void SetPeerPart(BigNumber value) {
		}
		public override void ComputeSecret() {
		}
		public override byte[] GetPublicPart() {
			ByteBuffer buffer = new ByteBuffer();
			if (RequestedSize == 4588) {
				buffer.AppendBytes(MlKemComponent.GetPublicPart());
				buffer.AppendBytes(EcdhComponent.GetPublicPart());
			} else {
				buffer.AppendBytes(EcdhComponent.GetPublicPart());
				buffer.AppendBytes(MlKemComponent.GetPublicPart());
			}
			return buffer.ToArray();
		}
		public override byte[] GetPaddedPublicPart() {
			return GetPublicPart();
		}
		/// <summary>
		/// Splits the peer share by fixed sizes chosen from the group and from which ML-KEM role
		/// this side holds. For example, group 4588 on the key-holder side expects 1088 + 32 = 1120
		/// bytes, with ML-KEM first. If RequestedSize matches no listed group, both sizes stay 0
		/// and only an empty array passes the length check.
		/// </summary>
		public override void SetPeerPublicKey(byte[] publicKey) {
			int ecdhSize = 0;
			int mlKemSize = 0;
			if (RequestedSize == 4588) {
				ecdhSize = 32;
				mlKemSize = (MlKemComponent.HasPrivateKey() ? 1088 : 1184);
			} else if (RequestedSize == 4587) {
				ecdhSize = 65;
				mlKemSize = (MlKemComponent.HasPrivateKey() ? 1088 : 1184);
			} else if (RequestedSize == 4589) {
				ecdhSize = 97;
				mlKemSize = (MlKemComponent.HasPrivateKey() ? 1568 : 1568);
			}
			if (publicKey.Length != ecdhSize + mlKemSize) {
				throw new MailException("Invalid share size.");
			}
			byte[] ecdhShare = new byte[ecdhSize];
			byte[] mlKemShare = new byte[mlKemSize];
			if (RequestedSize == 4588) {
				Array.Copy(publicKey, 0, mlKemShare, 0, mlKemSize);
				Array.Copy(publicKey, mlKemSize, ecdhShare, 0, ecdhSize);
			} else {
				Array.Copy(publicKey, 0, ecdhShare, 0, ecdhSize);
				Array.Copy(publicKey, ecdhSize, mlKemShare, 0, mlKemSize);
			}
			EcdhComponent.SetPeerPublicKey(ecdhShare);
			MlKemComponent.SetPeerPublicKey(mlKemShare);
		}
		public override byte[] GetSecret() {
			ByteBuffer buffer = new ByteBuffer();
			if (RequestedSize == 4588) {
				buffer.AppendBytes(MlKemComponent.GetSecret());
				buffer.AppendBytes(EcdhComponent.GetSecret());
			} else {
				buffer.AppendBytes(EcdhComponent.GetSecret());
				buffer.AppendBytes(MlKemComponent.GetSecret());
			}
			return buffer.ToArray();
		}
		public override byte[] GetPaddedSecret() {
			return GetSecret();
		}
		/// <summary>
		/// Each hybrid group fixes both the ECDH curve and the ML-KEM parameter set. Group 4589
		/// takes DefaultKeyBits, and unknown ids throw before RequestedSize changes.
		/// </summary>
		public void SetNamedGroup(int groupId) {
			if (groupId == 4588) {
				EcdhComponent.SetGroup(5);
				MlKemComponent.SetParameterSet(768);
			} else if (groupId == 4587) {
				EcdhComponent.SetGroup(0);
				MlKemComponent.SetParameterSet(768);
			} else {
				if (groupId != 4589) {
					throw new MailException("Unknown hybrid group id.");
				}
				EcdhComponent.SetGroup(1);
				MlKemComponent.SetParameterSet(DefaultKeyBits);
			}
			RequestedSize = groupId;
		}
		/// <summary>
		/// Makes this side the key holder for ML-KEM as well as generating an ECDH key.
		/// </summary>
		public void GenerateKeyPairs() {
			EcdhComponent.GeneratePeerKeyPair();
			MlKemComponent.GenerateKeyPair();
		}
		/// <summary>
		/// Generates only the ECDH key, leaving ML-KEM without a decapsulation key. This side
		/// therefore encapsulates against the peer's ML-KEM key once SetPeerPublicKey has run.
		/// </summary>
		public void GeneratePeerKeyPair() {
			EcdhComponent.GeneratePeerKeyPair();
		}
	}
	/// <summary>
	/// Group stays -1 and data stays empty until a parser fills them.
	/// </summary>
	class KeyShareEntry {
		public int Group = -1;
		public byte[] KeyExchangeData = LicenseChecker.Empty;
	}
	/// <summary>
	/// Data holds the extension body without its type and length header, which
	/// ExtensionList2.WriteExtensions adds.
	/// </summary>
	class TlsExtension {
		public const int ServerName = 0;
		public const int MaxFragmentLength = 1;
		public const int SupportedGroups = 10;
		public const int EcPointFormats = 11;
		public const int SignatureAlgorithms = 13;
		public const int UseSrtp = 14;
		public const int Heartbeat = 15;
		public const int Alpn = 16;
		public const int ClientCertificateType = 19;
		public const int ServerCertificateType = 20;
		public const int ExtendedMasterSecret = 23;
		public const int SessionTicket = 35;
		public const int PreSharedKey = 41;
		public const int EarlyData = 42;
		public const int SupportedVersions = 43;
		public const int Cookie = 44;
		public const int PskKeyExchangeModes = 45;
		public const int CertificateAuthorities = 47;
		public const int OidFilters = 48;
		public const int PostHandshakeAuth = 49;
		public const int SignatureAlgorithmsCert = 50;
		public const int KeyShare = 51;
		public const int RenegotiationInfo = 65281;
		public const int QuicTransportParameters = 57;
		public int Type;
		public byte[] Data = LicenseChecker.Empty;
		public TlsExtension() {
		}
		public TlsExtension(int type, byte[] data) {
			Type = type;
			Data = data;
		}
		/// <summary>
		/// lengthPrefixSize 1 or 2 adds a length field in front of data, and any other value stores
		/// the bytes unprefixed.
		/// </summary>
		public TlsExtension(int type, byte[] data, int lengthPrefixSize) {
			Type = type;
			SetData(data, lengthPrefixSize);
		}
		public string GetExtensionName() {
			return Type switch {
				43 => "SupportedVersions", 
				10 => "SupportedGroups", 
				51 => "KeyShare", 
				44 => "Cookie", 
				0 => "ServerName", 
				13 => "SignatureAlgorithm", 
				16 => "ALPN", 
				57 => "QUICTransportsParameter", 
				23 => "ExtendedMasterSecret", 
				41 => "PreSharedKey", 
				35 => "SessionTicket", 
				_ => "Unknown(" + Type.ToString() + ")", 
			};
		}
		/// <summary>
		/// Decodes only a supported_versions body: a 1-byte byte count, then 2-byte entries. A
		/// count of 6 gives three versions. Any other type yields an empty array.
		/// </summary>
		public int[] ParseGroupList() {
			if (Type == SupportedVersions) {
				ByteBuffer2 buffer = new ByteBuffer2(Data);
				int[] versions = new int[buffer.ReadByte() / 2];
				for (int i = 0; i < versions.Length; i++) {
					versions[i] = buffer.ReadInt16() & 0xFFFF;
				}
				return versions;
			}
			return new int[0];
		}
		public void SetSupportedVersions(ObjectList versions) {
			ByteBuffer2 buffer = new ByteBuffer2();
			for (int i = 0; i < versions.Count; i++) {
				buffer.WriteUInt16((int)versions[i]);
			}
			Type = 43;
			SetData(buffer.ToArray(), 1);
		}
		public void SetSelectedVersion(int version) {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteUInt16(version);
			Type = 43;
			Data = buffer.ToArray();
		}
		/// <summary>
		/// Reads the first two bytes as a big-endian version. This matches the unprefixed body that
		/// SetSelectedVersion writes, not the prefixed list written by SetSupportedVersions.
		/// </summary>
		public int GetSelectedVersion() {
			if (Type == SupportedVersions) {
				return (Data[0] & 0xFF) << 8 | Data[1];
			}
			return 0;
		}
		/// <summary>
		/// The body is a 2-byte list length, then entries of one length byte plus the name. The
		/// loop subtracts length + 1 per entry: for "h2" alone the list length is 3, one pass reads
		/// 2 bytes and leaves 0. Names are joined with commas.
		/// </summary>
		public string GetAlpnProtocols() {
			if (Type == Alpn) {
				string protocols = "";
				ByteBuffer2 buffer = new ByteBuffer2(Data);
				int remaining = buffer.ReadUInt16();
				while (remaining > 0) {
					int length = buffer.ReadByte();
					if (protocols.Length > 0) {
						protocols += ",";
					}
					protocols += StringUtil.BytesToString(buffer.ReadBytes(length));
					remaining = remaining - length - 1;
				}
				return protocols;
			}
			return "";
		}
		/// <summary>
		/// Names longer than 255 characters are skipped because the per-name length is a single
		/// byte.
		/// </summary>
		public void SetAlpnProtocols(string protocols) {
			string[] names = StringUtil.Split(protocols, ",");
			ByteBuffer2 buffer = new ByteBuffer2();
			for (int i = 0; i < names.Length; i++) {
				if (names[i].Length <= 255) {
					buffer.WriteByte((byte)(names[i].Length & 0xFF));
					buffer.WriteBytes(StringUtil.EncodeLabel(names[i]));
				}
			}
			Type = 16;
			SetData(buffer.ToArray(), 2);
		}
		public void SetSupportedGroups(ObjectList groups) {
			ByteBuffer2 buffer = new ByteBuffer2();
			for (int i = 0; i < groups.Count; i++) {
				buffer.WriteUInt16((int)groups[i]);
			}
			Type = 10;
			SetData(buffer.ToArray(), 2);
		}
		/// <summary>
		/// Reverses SetSupportedGroups: strips the 2-byte prefix and reads 2-byte ids until the
		/// inner bytes run out.
		/// </summary>
		public ObjectList GetSupportedGroups() {
			ObjectList groups = new ObjectList();
			ByteBuffer2 buffer = new ByteBuffer2(ReadPrefixed(Data, 2));
			while (buffer.Remaining() > 0) {
				groups.Add((int)buffer.ReadInt16());
			}
			return groups;
		}
		/// <summary>
		/// groups and shares are parallel lists, so shares must have at least as many entries as
		/// groups. Each entry is group, 2-byte length and bytes, and the whole list gets one 2-byte
		/// prefix.
		/// </summary>
		public void SetKeyShareList(ObjectList groups, ObjectList shares) {
			ByteBuffer2 buffer = new ByteBuffer2();
			for (int i = 0; i < groups.Count; i++) {
				buffer.WriteUInt16((int)groups[i]);
				buffer.WriteUInt16(((byte[])shares[i]).Length);
				buffer.WriteBytes((byte[])shares[i]);
			}
			Type = 51;
			SetData(buffer.ToArray(), 2);
		}
		/// <summary>
		/// Writes a single entry with no outer list length. This is the form GetKeyShareEntry and
		/// GetKeyShareGroup read from offset 0.
		/// </summary>
		public void SetKeyShareEntry(int group, byte[] share) {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteUInt16(group);
			buffer.WriteUInt16(share.Length);
			if (share.Length != 0) {
				buffer.WriteBytes(share);
			}
			Type = 51;
			Data = buffer.ToArray();
		}
		public void SetCookie(byte[] cookie) {
			Type = 44;
			SetData(cookie, 2);
		}
		public byte[] GetCookie() {
			return ReadPrefixed(Data, 2);
		}
		/// <summary>
		/// The outer length counts one name-type byte and a 2-byte name length plus the name. For
		/// an 11-byte name it is 14, followed by type 0, then 11 and the bytes.
		/// </summary>
		public void SetServerName(string name) {
			byte[] nameBytes = StringUtil.GetBytes(name);
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteUInt16(nameBytes.Length + 1 + 2);
			buffer.WriteUInt8(0);
			buffer.WriteUInt16(nameBytes.Length);
			buffer.WriteBytes(nameBytes);
			Type = 0;
			Data = buffer.ToArray();
		}
		public void SetSignatureAlgorithms(string algorithms) {
			string[] names = StringUtil.SplitList(algorithms, ",", true, false);
			ByteBuffer2 buffer = new ByteBuffer2();
			for (int i = 0; i < names.Length; i++) {
				buffer.WriteUInt16(TlsConstants.GetSignatureAlgorithmId(names[i]));
			}
			Type = 13;
			SetData(buffer.ToArray(), 2);
		}
		/// <summary>
		/// The first 2-byte field is a byte count, so it is halved to get the entry count; a count
		/// of 8 reads four values.
		/// </summary>
		public ObjectList ParseUShortList() {
			ObjectList values = new ObjectList();
			ByteBuffer2 buffer = new ByteBuffer2(Data);
			int count = buffer.ReadInt16() / 2;
			for (int i = 0; i < count; i++) {
				values.Add((int)buffer.ReadInt16());
			}
			return values;
		}
		/// <summary>
		/// Appends a comma after every name and trims the last one, so two entries give "a,b" and
		/// an empty list gives "".
		/// </summary>
		public string GetSignatureAlgorithmNames() {
			string names = "";
			ByteBuffer2 buffer = new ByteBuffer2(Data);
			int count = buffer.ReadInt16() / 2;
			for (int i = 0; i < count; i++) {
				names = names + TlsConstants.GetSignatureAlgorithmName(buffer.ReadInt16()) + ",";
			}
			if (names.Length != 0) {
				return StringUtil.Substring(names, 0, names.Length - 1);
			}
			return "";
		}
		public void SetSelectedPskIdentity(int identity) {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteUInt16(identity);
			Type = 41;
			Data = buffer.ToArray();
		}
		public int GetPskIdentityAge() {
			ByteBuffer2 buffer = new ByteBuffer2(Data);
			return buffer.ReadInt16();
		}
		/// <summary>
		/// The leading 2-byte list length is read and discarded, and entries are read until the
		/// buffer ends. Each entry is a group id and a 2-byte-length-prefixed share.
		/// </summary>
		public List<KeyShareEntry> ParseKeyShareEntries() {
			List<KeyShareEntry> entries = new List<KeyShareEntry>();
			ByteBuffer2 buffer = new ByteBuffer2(Data);
			buffer.ReadInt16();
			while (buffer.Remaining() > 0) {
				KeyShareEntry item = new KeyShareEntry {
					Group = buffer.ReadInt16(),
					KeyExchangeData = buffer.ReadBytes(buffer.ReadInt16())
				};
				entries.Add(item);
			}
			return entries;
		}
		public int GetKeyShareGroup() {
			ByteBuffer2 buffer = new ByteBuffer2(Data);
			return buffer.ReadInt16();
		}
		public KeyShareEntry GetKeyShareEntry() {
			KeyShareEntry entry = new KeyShareEntry();
			ByteBuffer2 buffer = new ByteBuffer2(Data);
			entry.Group = buffer.ReadInt16();
			entry.KeyExchangeData = buffer.ReadBytes(buffer.ReadInt16());
			return entry;
		}
		public void SetMaxEarlyData(int maxEarlyData) {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteInt32(maxEarlyData);
			Type = 42;
			Data = buffer.ToArray();
		}
		public int GetMaxEarlyData() {
			ByteBuffer2 buffer = new ByteBuffer2(Data);
			return buffer.ReadInt32();
		}
		/// <summary>
		/// Length fields are written big-endian through ByteBuffer2 before the data, so the stored
		/// body is ready to embed in an extension.
		/// </summary>
		private void SetData(byte[] data, int lengthPrefixSize) {
			ByteBuffer2 buffer = new ByteBuffer2();
			if (lengthPrefixSize == 1) {
				buffer.WriteUInt8(data.Length);
			}
			if (lengthPrefixSize == 2) {
				buffer.WriteUInt16(data.Length);
			}
			buffer.WriteBytes(data);
			Data = buffer.ToArray();
		}
		/// <summary>
		/// Inverse of SetData for prefix sizes 1 and 2. Other sizes return an empty array without
		/// reading.
		/// </summary>
		private byte[] ReadPrefixed(byte[] data, int lengthPrefixSize) {
			ByteBuffer2 buffer = new ByteBuffer2(data);
			return lengthPrefixSize switch {
				1 => buffer.ReadBytes(buffer.ReadByte()), 
				2 => buffer.ReadBytes(buffer.ReadInt16()), 
				_ => LicenseChecker.Empty, 
			};
		}
		public override string ToString() {
			return GetExtensionName();
		}
	}
	class ExtensionList2 {
		public ObjectList Extensions = new ObjectList();
		public void Add(TlsExtension extension) {
			Extensions.Add(extension);
		}
		public int GetCount() {
			return Extensions.Count;
		}
		public TlsExtension GetAt(int index) {
			return (TlsExtension)Extensions[index];
		}
		/// <summary>
		/// Returns the first match only, so a duplicate type later in the list is never found.
		/// </summary>
		public TlsExtension Find(int type) {
			for (int i = 0; i < Extensions.Count; i++) {
				TlsExtension extension = (TlsExtension)Extensions[i];
				if (extension.Type == type) {
					return extension;
				}
			}
			return null;
		}
		/// <summary>
		/// A created extension has Type 0 until the caller's setter assigns its real type. Until
		/// then, Find with the intended type will not see it.
		/// </summary>
		public TlsExtension GetOrAdd(int type, bool create) {
			TlsExtension extension = Find(type);
			if (extension == null && create) {
				Extensions.Add(new TlsExtension());
				extension = (TlsExtension)Extensions[Extensions.Count - 1];
			}
			return extension;
		}
		public bool Contains(int type) {
			return Find(type) != null;
		}
		/// <summary>
		/// Reads the 2-byte total length, then type/length/body triples, subtracting 4 header bytes
		/// plus the body length per extension. A total of 7 holding one 3-byte body stops after one
		/// pass.
		/// </summary>
		public void ReadExtensions(ByteBuffer2 buffer) {
			int remaining = buffer.ReadUInt16();
			while (remaining > 0) {
				TlsExtension extension = new TlsExtension {
					Type = buffer.ReadUInt16(),
					Data = buffer.ReadBytes(buffer.ReadUInt16())
				};
				Extensions.Add(extension);
				remaining = remaining - 2 - 2 - extension.Data.Length;
			}
		}
		/// <summary>
		/// A 2-byte placeholder is written first and patched at the end with the buffer length
		/// minus those 2 bytes. One extension with a 3-byte body gives 9 bytes in all and a length
		/// field of 7, and an empty list still writes a 0 length.
		/// </summary>
		public byte[] WriteExtensions() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteUInt16(0);
			for (int i = 0; i < Extensions.Count; i++) {
				TlsExtension extension = (TlsExtension)Extensions[i];
				buffer.WriteUInt16(extension.Type);
				buffer.WriteUInt16(extension.Data.Length);
				if (extension.Data.Length != 0) {
					buffer.WriteBytes(extension.Data);
				}
			}
			buffer.SetUInt16At(0, buffer.GetLength() - 2);
			return buffer.ToArray();
		}
	}
	class ClientHello {
		public byte[] RawBytes = LicenseChecker.Empty;
		public int LegacyVersion;
		public byte[] ClientRandom = LicenseChecker.Empty;
		public byte[] SessionId = LicenseChecker.Empty;
		public int[] CipherSuites = new int[0];
		public byte[] CompressionMethods = new byte[0];
		public ExtensionList2 Extensions = new ExtensionList2();
		/// <summary>
		/// offset is a one-element array used as an in/out position. It is advanced by the buffer
		/// position after parsing, so the caller can continue with the next message. Extensions are
		/// read only when at least 2 bytes remain, which allows a hello that has none.
		/// </summary>
		public void ReadFrom(byte[] data, int[] offset) {
			ByteBuffer2 buffer = new ByteBuffer2(data, offset[0], data.Length - offset[0]);
			LegacyVersion = buffer.ReadUInt16();
			ClientRandom = buffer.ReadBytes(32);
			SessionId = buffer.ReadBytes(buffer.ReadByte());
			CipherSuites = new int[buffer.ReadUInt16() / 2];
			for (int i = 0; i < CipherSuites.Length; i++) {
				CipherSuites[i] = buffer.ReadUInt16();
			}
			CompressionMethods = new byte[buffer.ReadByte()];
			for (int j = 0; j < CompressionMethods.Length; j++) {
				CompressionMethods[j] = buffer.ReadByte();
			}
			if (buffer.Remaining() >= 2) {
				Extensions.ReadExtensions(buffer);
			}
			offset[0] += buffer.GetPosition();
		}
		/// <summary>
		/// Always writes the extensions length field, even when there are no extensions, so a
		/// parsed hello without extensions does not serialize back to identical bytes.
		/// </summary>
		public byte[] ToBytes() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteUInt16(LegacyVersion);
			buffer.WriteBytes(ClientRandom);
			if (SessionId != null && SessionId.Length != 0) {
				buffer.WriteUInt8(SessionId.Length);
				buffer.WriteBytes(SessionId);
			} else {
				buffer.WriteUInt8(0);
			}
			buffer.WriteUInt16(CipherSuites.Length * 2);
			for (int i = 0; i < CipherSuites.Length; i++) {
				buffer.WriteUInt16(CipherSuites[i]);
			}
			buffer.WriteUInt8(CompressionMethods.Length);
			for (int j = 0; j < CompressionMethods.Length; j++) {
				buffer.WriteByte(CompressionMethods[j]);
			}
			buffer.WriteBytes(Extensions.WriteExtensions());
			return buffer.ToArray();
		}
		public static TlsExtension FindExtension(ObjectList extensions, int type) {
			for (int i = 0; i < extensions.Count; i++) {
				TlsExtension extension = (TlsExtension)extensions[i];
				if (extension.Type == type) {
					return extension;
				}
			}
			return null;
		}
		/// <summary>
		/// Without a supported_versions extension, the list is derived from LegacyVersion. 771 or
		/// higher gives 771, 770, 769 and 768, and each lower value lists itself and everything
		/// below down to 768. Below 768 the result is empty.
		/// </summary>
		public int[] GetSupportedVersions() {
			TlsExtension extension = Extensions.Find(TlsExtension.SupportedVersions);
			if (extension != null) {
				return extension.ParseGroupList();
			}
			if (LegacyVersion >= 771) {
				return new int[4] { 771, 770, 769, 768 };
			}
			if (LegacyVersion == 770) {
				return new int[3] { 770, 769, 768 };
			}
			if (LegacyVersion == 769) {
				return new int[2] { 769, 768 };
			}
			if (LegacyVersion == 768) {
				return new int[1] { 768 };
			}
			return new int[0];
		}
	}
	class ServerHello {
		public int LegacyVersion;
		public byte[] ServerRandom = LicenseChecker.Empty;
		public byte[] SessionId = LicenseChecker.Empty;
		public int SelectedCipherSuite;
		public byte CompressionMethod;
		public ExtensionList2 Extensions = new ExtensionList2();
		/// <summary>
		/// Same field order as a client hello, except for one cipher suite and one compression byte
		/// instead of lists. offset[0] advances by the buffer position.
		/// </summary>
		public void Parse(byte[] data, int[] offset) {
			ByteBuffer2 buffer = new ByteBuffer2(data, offset[0], data.Length - offset[0]);
			LegacyVersion = buffer.ReadUInt16();
			ServerRandom = buffer.ReadBytes(32);
			SessionId = buffer.ReadBytes(buffer.ReadByte());
			SelectedCipherSuite = buffer.ReadUInt16();
			CompressionMethod = buffer.ReadByte();
			if (buffer.Remaining() >= 2) {
				Extensions.ReadExtensions(buffer);
			}
			offset[0] += buffer.GetPosition();
		}
		public byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteUInt16(LegacyVersion);
			buffer.WriteBytes(ServerRandom);
			if (SessionId != null && SessionId.Length != 0) {
				buffer.WriteUInt8(SessionId.Length);
				buffer.WriteBytes(SessionId);
			} else {
				buffer.WriteUInt8(0);
			}
			buffer.WriteUInt16(SelectedCipherSuite);
			buffer.WriteByte(CompressionMethod);
			buffer.WriteBytes(Extensions.WriteExtensions());
			return buffer.ToArray();
		}
		public bool HasExtension(int type) {
			return Extensions.Contains(type);
		}
		/// <summary>
		/// The selected version in supported_versions takes precedence over the legacy field, so a
		/// hello with legacy 771 and a selected 772 reports 772.
		/// </summary>
		public int GetNegotiatedVersion() {
			TlsExtension extension = Extensions.Find(TlsExtension.SupportedVersions);
			if (extension != null) {
				return extension.GetSelectedVersion();
			}
			return LegacyVersion;
		}
		public string GetVersionName() {
			return GetNegotiatedVersion() switch {
				772 => "TLS1.3", 
				771 => "TLS1.2", 
				770 => "TLS1.1", 
				769 => "TLS1.0", 
				768 => "SSL3.0", 
				_ => "Unknown (" + GetNegotiatedVersion().ToString() + ")", 
			};
		}
		public string GetCipherSuiteName() {
			return CipherSuite.GetName(SelectedCipherSuite);
		}
		public string GetAlpnProtocol() {
			TlsExtension extension = Extensions.Find(TlsExtension.Alpn);
			if (extension != null) {
				return extension.GetAlpnProtocols();
			}
			return "";
		}
		/// <summary>
		/// Returns -1 when there is no pre_shared_key extension. Otherwise it returns the 2-byte
		/// value written by SetSelectedPskIdentity.
		/// </summary>
		public int GetPskIdentity() {
			TlsExtension extension = Extensions.Find(TlsExtension.PreSharedKey);
			if (extension != null) {
				return extension.GetPskIdentityAge();
			}
			return -1;
		}
		public int GetKeyShareGroup() {
			TlsExtension extension = Extensions.Find(TlsExtension.KeyShare);
			if (extension != null) {
				return extension.GetKeyShareGroup();
			}
			return -1;
		}
		public KeyShareEntry GetKeyShareEntry() {
			TlsExtension extension = Extensions.Find(TlsExtension.KeyShare);
			if (extension != null) {
				return extension.GetKeyShareEntry();
			}
			return null;
		}
		public byte[] GetCookie() {
			TlsExtension extension = Extensions.Find(TlsExtension.Cookie);
			if (extension != null) {
				return extension.GetCookie();
			}
			return LicenseChecker.Empty;
		}
	}
	/// <summary>
	/// IncludesExtensions switches between the form with a request context and per-certificate
	/// extensions and the form with neither. Parse and Serialize must use the same setting.
	/// </summary>
	class CertificateMessage {
		public bool IncludesExtensions = true;
		public byte[] RequestContext = LicenseChecker.Empty;
		public ObjectList CertificateList = new ObjectList();
		public ObjectList ExtensionLists = new ObjectList();
		public CertificateMessage(bool includesExtensions) {
			IncludesExtensions = includesExtensions;
		}
		/// <summary>
		/// An empty certificate list returns early, leaving offset[0] unchanged. Zero-length
		/// entries are skipped and add nothing. An extension list is read only when bytes remain
		/// after a certificate, so ExtensionLists can be shorter than CertificateList.
		/// </summary>
		public void Parse(byte[] data, int[] offset) {
			ByteBuffer2 buffer = new ByteBuffer2(data, offset[0], data.Length - offset[0]);
			if (IncludesExtensions) {
				RequestContext = buffer.ReadBytes(buffer.ReadByte());
			}
			int listLength = buffer.ReadUInt24();
			if (listLength == 0) {
				return;
			}
			byte[] list = buffer.ReadBytes(listLength);
			offset[0] = buffer.GetPosition();
			buffer = new ByteBuffer2(list);
			while (buffer.Remaining() > 0) {
				int certificateLength = buffer.ReadUInt24();
				if (certificateLength > 0) {
					CertificateList.Add(buffer.ReadBytes(certificateLength));
					if (IncludesExtensions && buffer.Remaining() > 0) {
						ExtensionList2 extensions = new ExtensionList2();
						extensions.ReadExtensions(buffer);
						ExtensionLists.Add(extensions);
					}
				}
			}
		}
		public byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			if (IncludesExtensions) {
				buffer.WriteUInt8(RequestContext.Length);
				if (RequestContext.Length != 0) {
					buffer.WriteBytes(RequestContext);
				}
			}
			ByteBuffer2 listBuffer = new ByteBuffer2();
			for (int i = 0; i < CertificateList.Count; i++) {
				byte[] certificate = (byte[])CertificateList[i];
				listBuffer.WriteUInt24(certificate.Length);
				listBuffer.WriteBytes(certificate);
				if (IncludesExtensions) {
					// Certificates without a parsed extension list get an empty one, which writes
					// only a zero length, so the entries stay aligned.
					ExtensionList2 extensions = ((i < ExtensionLists.Count) ? ((ExtensionList2)ExtensionLists[i]) : new ExtensionList2());
					listBuffer.WriteBytes(extensions.WriteExtensions());
				}
			}
			buffer.WriteUInt24(listBuffer.GetLength());
			if (listBuffer.GetLength() > 0) {
				buffer.WriteBytes(listBuffer.ToArray());
			}
			return buffer.ToArray();
		}
	}
	class CertificateRequest {
		public byte[] RequestContext = LicenseChecker.Empty;
		public ExtensionList2 Extensions = new ExtensionList2();
		/// <summary>
		/// Extensions are read unconditionally, so the data must contain the 2-byte extensions
		/// length even when it is empty.
		/// </summary>
		public void Parse(byte[] data, int[] offset) {
			ByteBuffer2 buffer = new ByteBuffer2(data, offset[0], data.Length - offset[0]);
			RequestContext = buffer.ReadBytes(buffer.ReadByte());
			Extensions.ReadExtensions(buffer);
			offset[0] = buffer.GetPosition();
		}
		public byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteUInt8(RequestContext.Length);
			if (RequestContext.Length != 0) {
				buffer.WriteBytes(RequestContext);
			}
			buffer.WriteBytes(Extensions.WriteExtensions());
			return buffer.ToArray();
		}
	}
	class PreSharedKeyIdentity {
		public int ObfuscatedTicketAge;
		public bool IsClientFormat = true;
		public byte[] Identity = LicenseChecker.Empty;
		public PreSharedKeyIdentity(bool isClientFormat) {
			IsClientFormat = isClientFormat;
		}
		/// <summary>
		/// Reads a 2-byte age field and a 2-byte-length identity, which mirrors Serialize's layout.
		/// </summary>
		public void Parse(byte[] data, int[] offset) {
			ByteBuffer2 buffer = new ByteBuffer2(data, offset[0], data.Length - offset[0]);
			ObfuscatedTicketAge = buffer.ReadInt16();
			Identity = buffer.ReadBytes(buffer.ReadInt16());
			offset[0] = buffer.GetPosition();
		}
		public byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteUInt16(ObfuscatedTicketAge);
			buffer.WriteUInt16(Identity.Length);
			if (Identity.Length != 0) {
				buffer.WriteBytes(Identity);
			}
			return buffer.ToArray();
		}
	}
	class SessionTicketMessage {
		public long TicketAgeAdd;
		public bool IncludesFields = true;
		public long TicketLifetime = 604800L;
		public byte[] TicketNonce = LicenseChecker.Empty;
		public byte[] Ticket = LicenseChecker.Empty;
		public ExtensionList2 Extensions = new ExtensionList2();
		/// <summary>
		/// TicketAgeAdd starts as a random 32-bit value read from 4 fresh random bytes. Parse
		/// overwrites it with the received value.
		/// </summary>
		public SessionTicketMessage(bool includesFields) {
			IncludesFields = includesFields;
			TicketAgeAdd = StringUtil.ToUInt32(CryptoProvider.GenerateRandomBytes(4), 0, 4);
		}
		/// <summary>
		/// GetOrAdd creates an untyped extension when none has type 42, and SetMaxEarlyData then
		/// sets its type and 4-byte body.
		/// </summary>
		public void SetMaxEarlyData(int maxEarlyData) {
			Extensions.GetOrAdd(42, true).SetMaxEarlyData(maxEarlyData);
		}
		public int GetMaxEarlyData() {
			TlsExtension extension = Extensions.Find(TlsExtension.EarlyData);
			if (extension != null) {
				return extension.GetMaxEarlyData();
			}
			return 0;
		}
		/// <summary>
		/// With IncludesFields false nothing is read and offset[0] does not move. Otherwise the
		/// fields are lifetime, age-add, a 1-byte-length nonce, a 2-byte-length ticket and
		/// extensions, in that order.
		/// </summary>
		public void Parse(byte[] data, int[] offset) {
			int length = 0;
			ByteBuffer2 buffer = new ByteBuffer2(data, offset[0], data.Length - offset[0]);
			if (IncludesFields) {
				TicketLifetime = buffer.ReadNumber(4);
				TicketAgeAdd = buffer.ReadNumber(4);
				length = buffer.ReadByte();
				if (length > 0) {
					TicketNonce = buffer.ReadBytes(length);
				}
				length = buffer.ReadInt16();
				Ticket = buffer.ReadBytes(length);
				Extensions.ReadExtensions(buffer);
			}
			offset[0] += buffer.GetPosition();
		}
		public byte[] Serialize() {
			ByteBuffer2 buffer = new ByteBuffer2();
			if (IncludesFields) {
				buffer.WriteUInt32(TicketLifetime);
				buffer.WriteUInt32(TicketAgeAdd);
				buffer.WriteUInt8(TicketNonce.Length);
				if (TicketNonce.Length != 0) {
					buffer.WriteBytes(TicketNonce);
				}
				buffer.WriteUInt16(Ticket.Length);
				buffer.WriteBytes(Ticket);
				buffer.WriteBytes(Extensions.WriteExtensions());
			}
			return buffer.ToArray();
		}
	}
	/// <summary>
	/// TicketKey is random and static, so it is created once per process and shared by all
	/// instances. Its first 16 bytes are the cipher key and its last 16 the MAC key, and tickets
	/// made before a restart fail the MAC check.
	/// </summary>
	class SessionTicketKey {
		private const string TicketLabel = "TLS13 Ticket Key";
		private static byte[] TicketKey = CryptoProvider.GenerateRandomBytes(32);
		public int ProtocolVersion;
		public int CipherSuite;
		public byte[] CertificateBytes;
		public int CreationTime;
		public int Flags;
		public SessionTicketKey() {
			ProtocolVersion = 772;
			CreationTime = (int)StringUtil.CurrentTimeSeconds();
			Flags = 0;
		}
		public SessionTicketKey(int protocolVersion, int cipherSuite, byte[] certificateBytes)
			: this() {
			ProtocolVersion = protocolVersion;
			CipherSuite = cipherSuite;
			CertificateBytes = certificateBytes;
		}
		/// <summary>
		/// The plaintext holds version, suite, a 2-byte certificate length and the certificate,
		/// then creation time and flags. The ticket is the label, a fresh 16-byte IV, a 2-byte
		/// ciphertext length and the ciphertext, followed by an HMAC-SHA256 over all of those
		/// bytes.
		/// </summary>
		public byte[] Encrypt() {
			byte[] encryptionKey = StringUtil.CopyRange(TicketKey, 0, 16);
			byte[] macKey = StringUtil.CopyRange(TicketKey, 16, 16);
			byte[] iv = CryptoProvider.GenerateRandomBytes(16);
			ByteBuffer2 plain = new ByteBuffer2();
			plain.WriteUInt16(ProtocolVersion);
			plain.WriteUInt16(CipherSuite);
			plain.WriteUInt16(CertificateBytes.Length);
			plain.WriteBytes(CertificateBytes);
			plain.WriteInt32(CreationTime);
			plain.WriteInt32(Flags);
			CryptoProvider cipher = new CryptoProvider();
			cipher.InitializeSymmetric("AES", encryptionKey, iv, false, (CipherMode)6, PaddingMode.None);
			byte[] encrypted = cipher.DecryptSymmetric(plain.ToArray(), 0, plain.GetLength(), true);
			ByteBuffer2 ticket = new ByteBuffer2();
			ticket.WriteBytes(StringUtil.EncodeLabel(TicketLabel));
			ticket.WriteBytes(iv);
			ticket.WriteUInt16(encrypted.Length);
			ticket.WriteBytes(encrypted);
			CryptoProvider hmac = new CryptoProvider();
			hmac.SetHmacAlgorithm("HMACSHA256", macKey);
			hmac.AppendHmacData(ticket.ToArray(), true);
			ticket.WriteBytes(hmac.FinalizeHmac());
			return ticket.ToArray();
		}
		/// <summary>
		/// Skips the 16 label bytes and reads the IV, the ciphertext and the 32-byte MAC. The MAC
		/// input is the first 34 bytes (16 label, 16 IV, 2 length) plus the ciphertext. The MAC is
		/// checked before any decryption, and a mismatch throws MailException with no fields
		/// changed.
		/// </summary>
		public void Decrypt(byte[] ticket) {
			byte[] encryptionKey = StringUtil.CopyRange(TicketKey, 0, 16);
			byte[] macKey = StringUtil.CopyRange(TicketKey, 16, 16);
			ByteBuffer2 buffer = new ByteBuffer2(ticket, 0, ticket.Length);
			buffer.ReadBytes(16);
			byte[] iv = buffer.ReadBytes(16);
			byte[] encrypted = buffer.ReadBytes(buffer.ReadInt16());
			byte[] receivedMac = buffer.ReadBytes(32);
			byte[] macInput = StringUtil.CopyRange(ticket, 0, 34 + encrypted.Length);
			CryptoProvider hmac = new CryptoProvider();
			hmac.SetHmacAlgorithm("HMACSHA256", macKey);
			hmac.AppendHmacData(macInput, true);
			byte[] computedMac = hmac.FinalizeHmac();
			if (!StringUtil.BytesEqual(computedMac, receivedMac)) {
				throw new MailException("Invalid ticket mac");
			}
			CryptoProvider cipher = new CryptoProvider();
			cipher.InitializeSymmetric("AES", encryptionKey, iv, false, (CipherMode)6, PaddingMode.None);
			buffer = new ByteBuffer2(cipher.DecryptSymmetric(encrypted, 0, encrypted.Length, true));
			ProtocolVersion = buffer.ReadInt16();
			CipherSuite = buffer.ReadInt16();
			CertificateBytes = buffer.ReadBytes(buffer.ReadInt16());
			CreationTime = buffer.ReadInt32();
			Flags = buffer.ReadInt32();
		}
	}
	/// <summary>
	/// Holds the cipher state and counters for one direction of protected records. ResetSequence
	/// must be called before IsInitialized reports true.
	/// </summary>
	class RecordProtection {
		public CipherSuite CipherState;
		private int epoch;
		private bool initialized;
		private long sequenceNumber;
		public void SetCipherSuite(int cipherSuite) {
			CipherState = CipherSuite.Create(cipherSuite);
		}
		/// <summary>
		/// Stores a Clone of the given suite rather than the instance passed in.
		/// </summary>
		public void SetCipherState(CipherSuite cipherSuite) {
			CipherState = cipherSuite.Clone();
		}
		public int GetEpoch() {
			return epoch;
		}
		public void SetEpoch(int value) {
			epoch = value;
		}
		public void ResetSequence() {
			initialized = true;
			sequenceNumber = 0L;
		}
		public bool IsInitialized() {
			return initialized;
		}
		/// <summary>
		/// Post-increment: the first call after ResetSequence returns 0, the next returns 1.
		/// </summary>
		public long NextSequenceNumber() {
			return sequenceNumber++;
		}
		public void UpdateKey(byte[] key) {
			CipherState.UpdateKey(key);
		}
		public void SetKeys(byte[] key, byte[] iv) {
			CipherState.SetKeys(key, iv);
		}
		public void SetTrafficSecret(byte[] secret) {
			CipherState.SetTrafficSecret(secret);
		}
		public byte[] GetCurrentKey() {
			return CipherState.GetKey();
		}
	}
}
