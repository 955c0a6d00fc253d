using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Asn1Support;

namespace CertificateTools {
	/* Tls implementation details */
	internal class KeyShareEntry {
		/// <summary>
		/// -1 until a group is read.
		/// </summary>
		public int Group = -1; // [Named Group + key] pair
		public byte[] KeyExchange = new byte[0];
	}

	internal class TlsExtension
	{
		public int Type; // Extension type
		public byte[] Data; // Extension Content

		public TlsExtension() {
			Data = new byte[0];
		}
		public TlsExtension(int type, byte[] data) {
			Type = type;
			Data = data;
		}
		public TlsExtension(int type, byte[] data, int prefixLength) {
			Type = type;
			SetPrefixedData(data, prefixLength);
		}
		public string GetName() {
			switch (Type) {
				case SupportedVersions: return "SupportedVersions";
				case SupportedGroups: return "SupportedGroups";
				case KeyShare: return "KeyShare"; // TLS 1.3
				case Cookie: return "Cookie"; // TLS 1.3
				case ServerName: return "ServerName";
				case SignatureAlgorithms: return "SignatureAlgorithm";
				case Alpn: return "ALPN";
				case QuicTransportParameters: return "QUICTransportsParameter";
				case ExtendedMasterSecret: return "ExtendedMasterSecret";
				case PreSharedKey: return "PreSharedKey"; // TLS 1.3
				case SessionTicket: return "SessionTicket";
			}
			return "Unknown(" + Type.ToString() + ")";
		}

		/* Supported versions - list offered by the client */
		public int[] ReadVersionList() {
			if (Type == SupportedVersions) {
				FrameBuffer reader = new FrameBuffer(Data);
				// The one-byte list length holds bytes, and each version takes two, so a length of
				// 4 yields 2 versions.
				int[] versions = new int[reader._ACc() / 2];
				for (int index = 0; index < versions.Length; index++) {
					versions[index] = reader._gBE() & 0xFFFF;
				}
				return versions;
			}
			return new int[0];
		}
		public void SetVersionList(ObjectList versions) {
			FrameBuffer writer = new FrameBuffer();
			for (int index = 0; index < versions.Count; index++) {
				writer._USd((int)versions[index]);
			}
			Type = SupportedVersions;
			// The client form has a one-byte list length. SetVersion writes the server form with
			// no prefix.
			SetPrefixedData(writer._u7I(), 1);
		}
		public void SetVersion(int version) {
			FrameBuffer writer = new FrameBuffer();
			writer._USd(version);
			Type = SupportedVersions;
			Data = writer._u7I();
		}

		/* Server_Hello_Version extension */
		public int GetSelectedVersion() {
			if (Type == SupportedVersions) {
				// Big-endian pair. The bytes 0x03 0x04 give 772 (TLS 1.3). Data needs at least two
				// bytes.
				return ((int)Data[0] & 0xFF) << 8 | (int)Data[1];
			}
			return 0;
		}

		/* ALPN - labels */
		public string ReadAlpnProtocols() {
			if (Type == Alpn) {
				string protocols = "";
				FrameBuffer reader = new FrameBuffer(Data);
				int remaining = reader._I8i();
				while (remaining>0) {
					int length = reader._ACc();
					if (protocols.Length > 0) {
						protocols += ",";
					}
					protocols += StringUtil._JMG(reader._WE(length));
					// Each label costs its length plus one length byte. "h2" and "http/1.1" give 3
					// + 9 = 12.
					remaining = remaining - length - 1;
				}
				return protocols;
			}
			return "";
		}
		public void SetAlpnProtocols(string label) {
			// RFC 7301
			string[] labels = StringUtil._JUe(label, ",");
			FrameBuffer writer = new FrameBuffer();
			for (int index = 0; index < labels.Length;index++) {
				// The label length must fit in one byte, so longer labels are dropped silently.
				if (labels[index].Length <= 255) {
					writer._Oyj((byte)(labels[index].Length & 0xFF));
					writer._7ph(StringUtil._eXH(labels[index]));
				}
			}
			Type = Alpn;
			SetPrefixedData(writer._u7I(), 2);
		}

		/* SupportedGroups - list of short: Client or server hello extension */
		public void SetSupportedGroups(ObjectList groups) {
			FrameBuffer writer = new FrameBuffer();
			for (int index = 0; index < groups.Count; index++) {
				writer._USd((int)groups[index]);
			}
			Type = SupportedGroups;
			SetPrefixedData(writer._u7I(), 2);
		}
		public ObjectList ReadSupportedGroups() {
			ObjectList groups = new ObjectList();
			FrameBuffer reader = new FrameBuffer(ReadPrefixedData(Data, 2));
			while (reader._Scf() > 0) {
				groups.Add((int)(reader._gBE()));
			}
			return groups;
		}
		
		/* Client/Server Key Share */
		public void SetKeyShareList(ObjectList groups, ObjectList keys) {
			FrameBuffer writer = new FrameBuffer();
			for (int index = 0; index < groups.Count; index++) {
				writer._USd((int)groups[index]);
				writer._USd(((byte[])keys[index]).Length);
				writer._7ph((byte[])keys[index]);
			}
			Type = KeyShare;
			SetPrefixedData(writer._u7I(), 2);
		}
		/// <summary>
		/// A single entry with no list prefix, as the server sends it. A zero-length key writes
		/// only the group and a zero length.
		/// </summary>
		public void SetKeyShare(int group, byte[] key) {
			FrameBuffer writer = new FrameBuffer();
			writer._USd(group); // Client reports compatible group, or server sends group. Can be 0
			writer._USd(key.Length);
			if (key.Length != 0) {
				writer._7ph(key);
			}
			Type = KeyShare;
			Data = writer._u7I();
		}
		/* TLS 1.3 Cookie */
		public void SetCookie(byte[] cookie) {
			Type = Cookie; // TLS 1.3 Cookie
			SetPrefixedData(cookie, 2);
		}
		public byte[] GetCookie() { // Cookie 
			return ReadPrefixedData(Data, 2);
		}
		/* SERVER NAME EXTENSION - RFC 4366 - labels */
		public void SetServerName(string hostName) {
			byte[] nameBytes = StringUtil._sWE(hostName);
			FrameBuffer writer = new FrameBuffer();
			// The list length covers one name-type byte, the two-byte name length and the name.
			// "example.com" (11 bytes) gives 14.
			writer._USd(nameBytes.Length + 1 + 2);
			writer._YEB(0);
			writer._USd(nameBytes.Length);
			writer._7ph(nameBytes);
			Type = ServerName; // Server_Name
			Data = writer._u7I();
		}

		/* SIGNATURE ALGORITHM - convert comma separated names to a list of two byte values - label */
		public void SetSignatureAlgorithms(string algorithms) {
			string[] names = StringUtil._Eee(algorithms, ",", true, false);
			FrameBuffer writer = new FrameBuffer();
			for (int index = 0; index < names.Length; index++) {
				writer._USd(BitLength._mQc(names[index])); // two bytes
			}
			Type = SignatureAlgorithms; // Signature Algorithm
			SetPrefixedData(writer._u7I(), 2);
		}

		public ObjectList ReadUInt16List() {
			ObjectList values = new ObjectList();
			FrameBuffer reader = new FrameBuffer(Data);
			// The two-byte prefix counts bytes, so half of it is the number of entries.
			for (int count = reader._gBE() / 2, index = 0; index < count; index++) {
				values.Add((int)(reader._gBE()));
			}
			return values;
		}
		// Convert Signature Algorithms to String
		public string ReadSignatureAlgorithms() {
			string algorithms = "";
			FrameBuffer reader = new FrameBuffer(Data);
			for (int count = reader._gBE() / 2, index = 0; index < count; index++) {
				algorithms = algorithms + BitLength._ieB(reader._gBE()) + ",";
			}
			// Drops the trailing comma added after every name.
			if (algorithms.Length != 0) {
				return StringUtil._kUA(algorithms, 0, algorithms.Length - 1);
			}
			return "";
		}

		/* TLS 1.3 PSK EXTENSION - selected identity */
		public void SetTicketAge(int value) {
			FrameBuffer writer = new FrameBuffer();
			writer._USd(value);
			Type = PreSharedKey; // Pre-Shared Key
			Data = writer._u7I();
		}
		public int ReadTicketAge() {
			FrameBuffer reader = new FrameBuffer(Data);
			return reader._gBE();
		}

		/* Server_KeyShare to external */
		public KeyShareEntry ReadKeyShareEntry() {
			KeyShareEntry entry = new KeyShareEntry();
			FrameBuffer reader = new FrameBuffer(Data);
			entry.Group = reader._gBE();
			entry.KeyExchange = reader._WE(reader._gBE());
			return entry;
		}
		public List<KeyShareEntry> ReadKeyShareEntries() {
			List<KeyShareEntry> entries = new List<KeyShareEntry>();
			FrameBuffer reader = new FrameBuffer(Data);
			// The loop runs on the remaining bytes and does not use this value.
			int listLength = reader._gBE(); // List length
			while (reader._Scf() > 0) {
				KeyShareEntry entry = new KeyShareEntry();
				entry.Group = reader._gBE();
				entry.KeyExchange = reader._WE(reader._gBE());
				entries.Add(entry);
			}
			return entries;
		}
		public int ReadKeyShareGroup() {
			FrameBuffer reader = new FrameBuffer(Data);
			return reader._gBE();
		}

		/* Early data - maximum early data size */
		public void SetMaxEarlyData(int value) {
			FrameBuffer writer = new FrameBuffer();
			writer._SdB(value);
			Type = EarlyData;
			Data = writer._u7I();
		}
		public int ReadMaxEarlyData() {
			FrameBuffer reader = new FrameBuffer(Data);
			return reader._HnH();
		}
		// Store data with a length prefix of 1 or 2 bytes
		private void SetPrefixedData(byte[] data, int prefixLength)
		{
			FrameBuffer writer = new FrameBuffer();
			if (prefixLength == 1) {
				writer._YEB(data.Length);
			}
			if (prefixLength == 2) {
				writer._USd(data.Length);
			}
			writer._7ph(data);
			Data = writer._u7I();
		}
		private byte[] ReadPrefixedData(byte[] data, int prefixLength) {
			FrameBuffer reader = new FrameBuffer(data);
			if (prefixLength == 1) {
				return reader._WE(reader._ACc());
			}
			if (prefixLength == 2) {
					return reader._WE(reader._gBE());
				}
			// Returned for any prefixLength other than 1 or 2.
			return new byte[0];
		}

		public override string ToString() {
			return this.GetName();
		}
		#region Label Values
		public const int ServerName = 0; // Server name
		public const int MaxFragmentLength = 1;
		public const int SupportedGroups = 10;
		public const int EcPointFormats = 11;
		public const int SignatureAlgorithms = 13; // Signature Algorithm
		public const int UseSrtp = 14;
		public const int Heartbeat = 15;
		public const int Alpn = 16; // ALPN
		public const int ClientCertificateType = 19;
		public const int ServerCertificateType = 20;
		public const int ExtendedMasterSecret = 23; // extended master secret
		public const int SessionTicket = 35; // session ticket
		public const int PreSharedKey = 41; // TLS 1.3
		public const int EarlyData = 42; // TLS 1.3
		public const int SupportedVersions = 43; // TLS 1.3
		public const int Cookie = 44; // TLS 1.3
		public const int PskKeyExchangeModes = 45;
		public const int CertificateAuthorities = 47;
		public const int OidFilters = 48;
		public const int PostHandshakeAuth = 49;
		public const int SignatureAlgorithmsCert = 50;
		public const int KeyShare = 51; // TLS 1.3 Key Share
		public const int RenegotiationInfo = 65281;
		public const int QuicTransportParameters = 57; // QUIC transport parameters
		#endregion
	}

	/* ClientHello and ServerHello message parsing */
	internal class ExtensionCollection {
		public void Add(TlsExtension extension) {
			Items.Add(extension);
		}
		public int ExtensionCount() { // Extension count
			return Items.Count;
		}
		public TlsExtension ExtensionAt(int index) { // Extension
			return (TlsExtension)Items[index];
		}
		public TlsExtension Find(int type) { // return based on extension type or null
			for (int index = 0; index < Items.Count; index++) {
				TlsExtension extension = (TlsExtension)Items[index];
				if (extension.Type == type) {
					return extension;
				}
			}
			return null;
		}
		/// <summary>
		/// The new entry starts with Type 0 and empty Data. It is found by the requested type only
		/// after the caller sets Type, as SetMaxEarlyData does.
		/// </summary>
		public TlsExtension GetOrAdd(int type, bool create) { // return based on extension type
			TlsExtension extension = Find(type);
			if (extension == null && create) {
				Items.Add(new TlsExtension());
				extension = (TlsExtension)Items[Items.Count - 1];
			}
			return extension;
		}
		public bool Contains(int type) {
			return Find(type) != null;
		}
		/* Read from the server extension array */
		public void ReadExtensions(FrameBuffer reader) {
			int remaining = reader._I8i(); // Total extension length
			while (remaining > 0) {
				TlsExtension extension = new TlsExtension();
				extension.Type = reader._I8i();
				extension.Data = reader._WE(reader._I8i());
				Items.Add(extension);
				// Each entry costs 2 type bytes, 2 length bytes and its data. A 5-byte extension
				// lowers the count by 9.
				remaining = remaining - 2 - 2 - extension.Data.Length;
			}
		}
		public byte[] Serialize() {
			FrameBuffer writer = new FrameBuffer();
			writer._USd(0);
			for (int index = 0; index < Items.Count; index++) {
				TlsExtension extension = (TlsExtension)Items[index];
				writer._USd(extension.Type);
				writer._USd(extension.Data.Length);
				if (extension.Data.Length != 0) {
					writer._7ph(extension.Data);
				}
			}
			// The leading zero is a placeholder. The value written at offset 0 is the full size
			// minus those two bytes, so one extension with 3 data bytes gives 2 + 2 + 3 = 7.
			writer._qri(0,writer._cEf() - 2);
			return writer._u7I();
		}
		public ObjectList Items = new ObjectList(); // Extensions
	}

	/* Client Hello message */
	internal class ClientHello {
		public int LegacyVersion; // Protocol version
		public byte[] Random = new byte[0];	// Random 32
		public byte[] SessionId = new byte[0];	// Session ID, 32 bytes max
		/* Ciphersuites - 2 bytes / ciphersuite  */
		public int[] CipherSuites = new int[0];
		/* Compression Methods - 1 byte each */
		public byte[] CompressionMethods = new byte[0];

		public ExtensionCollection Extensions = new ExtensionCollection();
		public byte[] RawBytes = new byte[0];
			
		/* Populate from saved buffer + offset */
		public void Parse(byte[] buffer, int[] offset) {
			FrameBuffer reader = new FrameBuffer(buffer, offset[0], buffer.Length - offset[0]);
			LegacyVersion = reader._I8i(); // Protocol version
			Random = reader._WE(32);
			SessionId = reader._WE(reader._ACc());
			/* Ciphersuites - 2 bytes / ciphersuite  */
			CipherSuites = new int[reader._I8i() / 2];
			for (int index = 0; index < CipherSuites.Length; index++)
			{
				CipherSuites[index] = reader._I8i();
			}
			/* Compression Methods - 1 byte each */
			CompressionMethods = new byte[reader._ACc()];
			for (int index = 0; index < CompressionMethods.Length; index++)
			{
				CompressionMethods[index] = reader._ACc();
			}
			/* Extensions is optional */
			if (reader._Scf() >= 2)
			{
				Extensions.ReadExtensions(reader);
			}
			// Callers pass offset in a one-element array so they see how far parsing advanced.
			offset[0] += reader._2ej();
		}

		/* Return populated byte array */
		public byte[] Serialize() {
			FrameBuffer writer = new FrameBuffer();
			/* Protocol version */
			writer._USd(LegacyVersion);
			writer._7ph(Random);
			/* Session ID */
			if (SessionId != null && SessionId.Length > 0) {
				writer._YEB(SessionId.Length);
				writer._7ph(SessionId);
			}
			else {
				writer._YEB(0);
			}
			/* Ciphersuites - 2 bytes / ciphersuite  */
			writer._USd(CipherSuites.Length * 2);
			for (int index = 0; index < CipherSuites.Length; index++)
			{
				writer._USd(CipherSuites[index]);
			}
			/* Compression Methods - 1 byte each */
			writer._YEB(CompressionMethods.Length);
			for (int index = 0; index < CompressionMethods.Length; index++)
			{
				writer._Oyj(CompressionMethods[index]);
			}
			/* Extensions */
			writer._7ph(Extensions.Serialize());
			return writer._u7I();
		}
		/* Find extension of the given type in a list, or null */
		public static TlsExtension FindExtension(ObjectList extensions, int type) {
			for (int index = 0; index < extensions.Count; index++) {
				TlsExtension extension = (TlsExtension)extensions[index];
				if (extension.Type == type) {
					return extension;
				}
			}
			return null;
		}
		public int[] GetOfferedVersions() { // From supported versions extension
				TlsExtension versions = Extensions.Find(TlsExtension.SupportedVersions);
				if (versions != null) {
					return versions.ReadVersionList();
				}
				// Versions extension missing, derive the list from the legacy version
				else if (LegacyVersion >= 771) {
					return new int[]{771, 770, 769, 768};
				}
				else if (LegacyVersion == 770) {
					return new int[]{770, 769, 768};
				}
				else if (LegacyVersion == 769) {
					return new int[]{769, 768};
				}
				else if (LegacyVersion == 768) {
					return new int[]{768};
				}
				return new int[0];
		}
	}

	/* Server Hello message */
	internal class ServerHello {
		public int Version; // legacy protocol version
		public int CipherSuite; // ciphersuite
		public byte CompressionMethod; // Compression type
		public byte[] Random = new byte[0];
		public byte[] SessionId = new byte[0];
		public ExtensionCollection Extensions = new ExtensionCollection();
		public void Parse(byte[] buffer, int[] offset) {
			FrameBuffer reader = new FrameBuffer(buffer, offset[0], buffer.Length - offset[0]);
			/* Protocol version */ Version = reader._I8i();
			/* Random */ Random = reader._WE(32);
			/* Session ID */ SessionId = reader._WE(reader._ACc());
			/* Ciphersuites */ CipherSuite = reader._I8i();
			/* Compression Method */ CompressionMethod = reader._ACc();
			/* Extensions is optional */
			if (reader._Scf() >= 2) {
				Extensions.ReadExtensions(reader);
			}
			offset[0] += reader._2ej(); // return offset beyond the Server Hello
		}
		public byte[] Serialize() {
			FrameBuffer writer = new FrameBuffer();
			/* Protocol version */
			writer._USd(Version);
			/* Random */
			writer._7ph(Random);
			/* Session ID */
			if (SessionId != null && SessionId.Length >  0) {
				writer._YEB(SessionId.Length);
				writer._7ph(SessionId);
			}
			else {
				writer._YEB(0);
			}
			/* Ciphersuites */
			writer._USd(CipherSuite);
			/* Compression Method */
			writer._Oyj(CompressionMethod);
			/* Extensions */
			writer._7ph( Extensions.Serialize());
			return writer._u7I();
		}
		//-----------EXTRACT DATA-----------/
		
		public bool HasExtension(int type) { // Exists
			return Extensions.Contains(type);
		}
		public int GetNegotiatedVersion() { // Negotiated version, from supported versions extension
			TlsExtension extension = Extensions.Find(TlsExtension.SupportedVersions);
			if (extension != null) {
				// In TLS 1.3 the legacy version field stays at 771, and the real choice is in
				// supported_versions.
				return extension.GetSelectedVersion();
			}
			return Version;
		}
		// Convert Param to String
		public string GetVersionName() {
			int version = GetNegotiatedVersion();

			switch (version) {
				case 772: return "TLS1.3";
				case 771: return "TLS1.2";
				case 770: return "TLS1.1";
				case 769: return "TLS1.0";
				case 768: return "SSL3.0";
			}
			return "Unknown (" + (GetNegotiatedVersion()).ToString() + ")";
		}
		public string GetCipherSuiteName() { // Get negotiated cipher
			return CipherSuiteNames._JWE(CipherSuite);
		}
		public string GetAlpnProtocol() { // Get negotiated ALPN
			TlsExtension alpn = Extensions.Find(TlsExtension.Alpn);
			if (alpn != null) {
				return alpn.ReadAlpnProtocols();
			}
			return "";
		}
		public int GetSelectedPskIdentity() {
			TlsExtension psk = Extensions.Find(TlsExtension.PreSharedKey);
			if (psk != null) {
				return psk.ReadTicketAge();
			}
			// -1 signals that no pre-shared key was selected. Identity indexes start at 0.
			return -1;
		}
		public int GetKeyShareGroup() { // Group for keyshare
			TlsExtension extension = Extensions.Find(TlsExtension.KeyShare);
			if (extension != null) {
				return extension.ReadKeyShareGroup();
			}
			// -1 when there is no key share. A value of 0 can be a real group here.
			return -1;
		}
		public KeyShareEntry GetKeyShareEntry() { // External
			TlsExtension extension = Extensions.Find(TlsExtension.KeyShare);
			if (extension != null) {
				return extension.ReadKeyShareEntry();
			}
			return null;
		}
		public byte[] GetServerCookie() { // Cookie
			TlsExtension extension = Extensions.Find(TlsExtension.Cookie);
			if (extension != null) {
				return extension.GetCookie();
			}
			return new byte[0];
		}
	}// End of Server_Hello

	/* Certificate message */
	internal class CertificateMessage2 {
		public bool IsTls13 = true; // TLS 1.3 format
		public byte[] RequestContext = new byte[0]; // TLS1.3 - Request Context
		public ObjectList Certificates = new ObjectList(); // [Content] // list of ASN.1 DER byte[] encoded content
		public ObjectList CertificateExtensions = new ObjectList(); // [Extension] // list of extension 
			
		public CertificateMessage2(bool isTls13) {
			IsTls13 = isTls13;
		}
		//Order - Content, Extension
		public void Parse(byte[] buffer, int[] offset) {
			FrameBuffer reader = new FrameBuffer(buffer, offset[0], buffer.Length - offset[0]);
			if (IsTls13) {
				RequestContext = reader._WE(reader._ACc());
			}
			int length = reader._9RH(); // Length in 3 bytes - Read
			if (length == 0) {
				offset[0] = reader._2ej();
				return; // Empty certificate message is possible... 
			}
			byte[] content = reader._WE(length); // Content+Extensions
			offset[0] = reader._2ej();
			// From here on only the certificate list is read. The outer offset has already been
			// moved past it.
			reader = new FrameBuffer(content); // Done with Certificate Messages
			while (reader._Scf() > 0) {
				int entryLength = reader._9RH();
				// A zero-length entry is skipped and no extension block is read for it.
				if (entryLength > 0) {
					Certificates.Add(reader._WE(entryLength));
					if (IsTls13 && reader._Scf() > 0) {
						ExtensionCollection extensions = new ExtensionCollection();
						extensions.ReadExtensions(reader);
						CertificateExtensions.Add(extensions);
					}
				}
			}
		}
		// Order Request (1.3) content extensions
		public byte[] Serialize() {
			FrameBuffer writer = new FrameBuffer();
			if (IsTls13) {
				writer._YEB(RequestContext.Length); // 1 byte length
				if (RequestContext.Length != 0) {
					writer._7ph(RequestContext);
				}
			}
			//Make content, then add length, then add content	
			FrameBuffer content = new FrameBuffer();
			for (int index = 0; index < Certificates.Count; index++) {
				byte[] certificate = (byte[])Certificates[index];
				content._fnc(certificate.Length);
				content._7ph(certificate);
				if (IsTls13) {
					// Every TLS 1.3 certificate gets an extension block, empty when
					// CertificateExtensions is shorter, so extensions stay aligned with their
					// certificates by index.
					ExtensionCollection extensions = index < CertificateExtensions.Count ? (ExtensionCollection) CertificateExtensions[index] : new ExtensionCollection();
					content._7ph(extensions.Serialize());
				}
			}
			writer._fnc(content._cEf());
			if (content._cEf() > 0) {
				writer._7ph(content._u7I());
			}
			return writer._u7I();
		}
	}

/* Certificate Request message */
	internal class CertificateRequest
	{
		public void Parse(byte[] buffer, int[] offset) {
			FrameBuffer reader = new FrameBuffer(buffer, offset[0], buffer.Length - offset[0]);
			/* Request context */
			Context = reader._WE(reader._ACc());
			/* Extensions */
			Extensions.ReadExtensions(reader);
			offset[0] = reader._2ej();
		}
		/* Return populated buffer of the object payload */
		public byte[] Serialize() {
			FrameBuffer writer = new FrameBuffer();
			/* Request context */
			writer._YEB(Context.Length);
			if (Context.Length != 0) {
				writer._7ph(Context);
			}
			writer._7ph(Extensions.Serialize());
			return writer._u7I();
		}
		
		public byte[] Context = new byte[0];
		public ExtensionCollection Extensions = new ExtensionCollection();
	}

	/* Pre-shared key identity */
	internal class PskIdentity {
		public int ObfuscatedTicketAge; // Obfuscated ticket age
		public bool IsClient = true; // Sent flag
		public byte[] Identity = new byte[0];
		
		public PskIdentity(bool isClient) {
			IsClient = isClient;
		}
		public void Parse(byte[] buffer, int[] offset) {
			FrameBuffer reader = new FrameBuffer(buffer,offset[0], buffer.Length - offset[0]);
			ObfuscatedTicketAge = reader._gBE();
			Identity = reader._WE(reader._gBE());
			offset[0] = reader._2ej();
		}
		public byte[] Serialize() {
			FrameBuffer writer = new FrameBuffer();
			writer._USd(ObfuscatedTicketAge);
			writer._USd(Identity.Length); // Encode len
			if (Identity.Length != 0) {
				writer._7ph(Identity);
			}
			return writer._u7I();
		}
	}

	/* New Session Ticket message */
	internal class NewSessionTicket
	{
		public long AgeAdd; // Ticket age add
		public bool IsTls13 = true;
		/// <summary>
		/// 604800 seconds is 7 × 24 × 3600, one week.
		/// </summary>
		public long Lifetime = 604800L; // 7 Day default
		public byte[] Nonce = new byte[0];
		public byte[] Ticket = new byte[0];
		public ExtensionCollection Extensions = new ExtensionCollection();
		public NewSessionTicket(bool isTls13) {
			IsTls13 = isTls13;
			AgeAdd = StringUtil._sHb(CryptoFacade.GetRandomBytes(4),0,4);
		}
		/// <summary>
		/// The entry is reused when present, so repeated calls replace the value instead of adding
		/// duplicates.
		/// </summary>
		public void SetMaxEarlyData(int size) { // Add max early data size extension - ONLY FOR TLS 1.3
			TlsExtension extension = Extensions.GetOrAdd(TlsExtension.EarlyData,true);
			extension.SetMaxEarlyData(size); // One extension, no length
		}
		public int GetMaxEarlyData() {
			TlsExtension extension = Extensions.Find(TlsExtension.EarlyData); // Get max early data size extension
			if (extension != null) {
				return extension.ReadMaxEarlyData();
			}
			// Zero when the ticket carries no early-data extension.
			return 0;
		}

		public void Parse(byte[] buffer, int[] offset) {
			int length = 0;
			FrameBuffer reader = new FrameBuffer(buffer,offset[0], buffer.Length - offset[0]);
			// Only the TLS 1.3 layout is read. Otherwise nothing is consumed and the offset does
			// not move.
			if (IsTls13) {
				Lifetime = reader._HDJ(4);
				AgeAdd = reader._HDJ(4);
				length = reader._ACc();
				if (length > 0) {
					Nonce = reader._WE(length);
				}
				length = reader._gBE();
				Ticket = reader._WE(length);
				Extensions.ReadExtensions(reader);
			}
			offset[0] += reader._2ej();
		}
		public byte[] Serialize() {
			FrameBuffer writer = new FrameBuffer();
			if (IsTls13) {
				/* Lifetime */
				writer._MKF(Lifetime);
				/* Age add */
				writer._MKF(AgeAdd);
				/* Nonce */
				writer._YEB(Nonce.Length);
				if (Nonce.Length != 0) {
					writer._7ph(Nonce);
				}
				/* Ticket */
				writer._USd(Ticket.Length);
				writer._7ph(Ticket);
				/* Extension list */
				writer._7ph(Extensions.Serialize());
			}
			return writer._u7I();
		}
	}

	/* Session ticket contents, encrypted and authenticated by the server */
	internal class SessionTicketState {
		private const string KeyLabel = "TLS13 Ticket Key";
		private const CipherMode TicketCipherMode = (CipherMode)6;
		/// <summary>
		/// Generated once per process and shared by every ticket. Bytes 0-15 are the encryption key
		/// and bytes 16-31 the MAC key, so tickets from another process run fail the MAC check.
		/// </summary>
		private static byte[] _ticketKey = CryptoFacade.GetRandomBytes(32); // Encryption key, MAC key

		public int Version;
		public int CipherSuite;
		public byte[] MasterSecret;
		public int CreatedAt; // Anti replay measure - timestamp
		public int AgeAdd;

		public SessionTicketState() {
			Version = 0x0304;
			CreatedAt = (int)StringUtil._OEF();
			AgeAdd = 0;
		}
		public SessionTicketState(int version, int cipherSuite, byte[] masterSecret) : this() { // Version, Cipher, Master Secret
			Version = version;
			CipherSuite = cipherSuite;
			MasterSecret = masterSecret;
		}
		public byte[] Protect() {
			/* Keys */
			byte[] encryptionKey = StringUtil._cQj(_ticketKey, 0, 16);
			byte[] macKey = StringUtil._cQj(_ticketKey, 16, 16);

			byte[] iv = CryptoFacade.GetRandomBytes(16); // IV
			
			/* Protected section */
			FrameBuffer plain = new FrameBuffer();
			plain._USd(Version);
			plain._USd(CipherSuite);
			plain._USd(MasterSecret.Length);
			plain._7ph(MasterSecret);
			plain._SdB(CreatedAt); // 4
			plain._SdB(AgeAdd); // 4
			CryptoFacade encryptor = new CryptoFacade();
			encryptor.CreateSymmetricAlgorithm("AES", encryptionKey, iv, false, TicketCipherMode, PaddingMode.None);
			byte[] encrypted = encryptor.DecryptSymmetric(plain._u7I(), 0, plain._cEf(), true);
			
			// Unprotected Section
			FrameBuffer ticket = new FrameBuffer();
			ticket._7ph(StringUtil._eXH(KeyLabel));
			ticket._7ph(iv);
			ticket._USd(encrypted.Length);
			ticket._7ph(encrypted);
			
			/* Authenticate */
			CryptoFacade hmac = new CryptoFacade();
			hmac.StartHmac("HMACSHA256", macKey);
			hmac.AppendHmacData(ticket._u7I(), true);
			ticket._7ph(hmac.FinishHmac()); // append MACed bytes
			return ticket._u7I();
		}
		public void Unprotect(byte[] ticket) { // Decrypt, populate
			byte[] encryptionKey = StringUtil._cQj(_ticketKey, 0, 16);
			byte[] macKey = StringUtil._cQj(_ticketKey, 16, 16);

			/* Substring the constituent bytes */
			FrameBuffer reader = new FrameBuffer(ticket, 0, ticket.Length);
			// Skipped without comparison. Its 16 bytes match the 16 characters of KeyLabel.
			reader._WE(16); // label
			byte[] iv = reader._WE(16);
			byte[] encrypted = reader._WE(reader._gBE());
			byte[] mac = reader._WE(32);

			/* Authenticate */
			byte[] authenticated = StringUtil._cQj(ticket, 0, 34 + encrypted.Length);
			CryptoFacade hmac = new CryptoFacade();
			hmac.StartHmac("HMACSHA256", macKey);
			hmac.AppendHmacData(authenticated, true);
			if(!StringUtil._zOC(hmac.FinishHmac(), mac)){ // Invalid ticket
				throw new NativeException("Invalid ticket mac");
			}
			/* Decrypt the bytes */
			CryptoFacade decryptor = new CryptoFacade();
			decryptor.CreateSymmetricAlgorithm("AES", encryptionKey, iv, false, TicketCipherMode, PaddingMode.None);

			reader = new FrameBuffer(decryptor.DecryptSymmetric(encrypted, 0, encrypted.Length, true));

			/* Populate */
			Version = reader._gBE();
			CipherSuite = reader._gBE();
			MasterSecret = reader._WE(reader._gBE());
			CreatedAt = reader._HnH();
			AgeAdd = reader._HnH();
		}
	}

	/* Holds changeable cipher suite details, including the handshake hash */
	internal class RecordCipherState {
		public CipherSuiteNames Cipher; // Cipher used during this session (client/server accordingly)
		private int _level;
		private bool _activated = false;
		private long _sequenceNumber; // Sequence number, increased for each record
					
		public void SetCipherSuite(int cipherSuite) {
			Cipher = CipherSuiteNames._q2G(cipherSuite);
		}
		public void CopyCipherFrom(CipherSuiteNames source) { // Duplicate cipher
			Cipher = source._5ZD();
		}
		public int GetLevel() {
			return _level;
		}
		public void SetLevel(int level) {
			_level = level;
		}
		public void Activate() {
			_activated = true;
			// The sequence restarts at 0 on every activation.
			_sequenceNumber = 0;
		}
		public bool IsActivated() {
			return _activated;
		}
		public long NextSequence() {
			// Returns the current number and then increments it, so the first record after
			// Activate uses 0.
			return _sequenceNumber++;
		}
		public void Update(byte[] data) {
			Cipher._46(data);
		}
		public void UpdateWithNonce(byte[] data, byte[] nonce) {
			Cipher._uoD(data, nonce);
		}
		public void Finish(byte[] data) {
			Cipher._Neh(data);
		}
		public byte[] GetDigest() {
			return Cipher._7Ad();
		}
	}

	/* Session State data - server uses this to index the session id */
	internal class SessionEntry
	{
		/// <summary>
		/// 36,000,000 ms is 10 hours. It applies only to entries without a ticket.
		/// </summary>
		public const long DefaultLifetime = 36000000L; // Default lifetime in ms
		
		private byte[] _sessionId; // Session ID
		private byte[] _masterSecret; // Master secret
		private long _issuedAt; // issue time in ms - for expiration
		private byte[] _pskNonce = new byte[0]; // Ticket nonce - TLS 1.3
		private byte[] _ticket = new byte[0]; // Ticket received or generated - TLS 1.3
		private string _serverName = null;
		private long _lifetime; // Ticket lifetime in seconds - TLS 1.3
		private long _ticketAgeAdd; // Obfuscated age of ticket - TLS 1.3

		private int _flags;
			
		public SessionEntry(byte[] sessionId, byte[] masterSecret) {
			_sessionId = sessionId;
			_masterSecret = masterSecret;
			_issuedAt = ArrayUtil._Ykc(); // time stamp issued..
		}
		public void SetSession(byte[] sessionId, byte[] masterSecret, byte[] ticket, long lifetime, string serverName) {
			SetSessionDetails(sessionId, masterSecret, ticket, lifetime, 0, new byte[0], serverName, 0);
		}
		// TLS 1.3
		public void SetSessionDetails(byte[] sessionId, byte[] masterSecret, byte[] ticket, long lifetime, long ticketAgeAdd, byte[] pskNonce, string serverName, int flags) {
			_sessionId = sessionId;
			_masterSecret = masterSecret;
			// The issue time is reset here, so re-storing an entry restarts its lifetime.
			_issuedAt = ArrayUtil._Ykc(); // time stamp issued..

			_serverName = serverName;
			
			_lifetime = lifetime;
			_ticketAgeAdd = ticketAgeAdd;
			_pskNonce = pskNonce;
			_ticket = ticket; // Ticket Identifier
			_flags = flags;
		}

		public byte[] GetSessionId() { // Getters
			return _sessionId;
		}
		public byte[] GetMasterSecret() {
			return _masterSecret;
		}
		public bool IsPskSession() { // Using PSK extension?
			// Either a positive age add or a nonce marks a TLS 1.3 resumption. SetSession sets
			// neither.
			return _ticketAgeAdd > 0 || _pskNonce.Length > 0; // TLS 1.3
		}
		public byte[] GetTicket() { // Ticket ID
			return _ticket;
		}
		public byte[] GetPskNonce() { // Ticket Nonce
			return _pskNonce;
		}
		public long GetTicketAge() { // Get Current Age as milliseconds
			// Elapsed milliseconds plus the age-add value. An entry issued 2,000 ms ago with age
			// add 500 reports 2,500.
			return ArrayUtil._Ykc() - _issuedAt + _ticketAgeAdd;
		}
		public int GetFlags() {
			return _flags;
		}
		public void SetServerName(string serverName) {
			_serverName = serverName;
		}
		public bool MatchesServerName(string serverName) {
			// A null argument never matches, even when no server name is stored.
			return serverName != null && serverName.Equals(_serverName);
		}
		public string GetCacheKey() { // String representation
			return ComputeCacheKey(_sessionId);
		}
		public bool IsValid() { // Check ticket lifetime
			if (_ticket.Length > 0)
			{
				// Ticket lifetimes are in seconds and are scaled to milliseconds. For example,
				// 604800 s becomes 604,800,000 ms after issue.
				return ArrayUtil._Ykc() < _issuedAt + _lifetime * 1000;
			}
			// Without a ticket, an entry needs a non-empty session ID to be resumable.
			if (_sessionId == null || _sessionId.Length == 0)
			{
				return false; // Empty session ID - not created by server
			}
			// DefaultLifetime is 36,000,000 ms, which is 10 hours.
			return ArrayUtil._Ykc() < _issuedAt + DefaultLifetime;
		}
		public bool IsOlderThan(SessionEntry other) { // Is this entry older than the argument?
			if (other == null) {
				return true;
			}
			return _issuedAt < other._issuedAt;
		}
		public static string ComputeCacheKey(byte[] sessionId) { // Static version of GetCacheKey
			return StringUtil._TDH(AuthBuffer._SEF(sessionId,true));
		}
		public bool MatchesSessionId(byte[] sessionId) { // Valid session id
			if (sessionId.Length != _sessionId.Length) {
				return false;
			}
			for (int index = 0; index < sessionId.Length; index++) {
				if (sessionId[index] != _sessionId[index]) {
					return false;
				}
			}
			return true;
		}
	} // ID

	/* Hash Table of session objects received during process */
	internal class SessionCache // SESSION ID CONTAINER - time stamp based
	{
		public const int MaxCapacity = 200;
		private Hashtable _sessions = new Hashtable();
		private object _lock = new object();
		private int _capacity = MaxCapacity; // Maximum elements to keep in hash table
			
		public int GetCapacity() {
			return _capacity;
		}
		public void SetCapacity(int capacity) {
			_capacity = capacity;
		}
		/* Add session to current pool */
		public void Add(SessionEntry entry) {
			lock(_lock){
				ThreadWaiter._oFI(_sessions,entry.GetCacheKey(),entry);
				// Purge runs only after the count exceeds the capacity, so the table can briefly
				// hold capacity + 1 entries.
				if (ThreadWaiter._FWg(_sessions) > _capacity) {
					Purge(); // Purge 
				}
			}
		}

		/* Return the session, removing it if expired */
		public SessionEntry Get(byte[] sessionId) {
			lock(_lock){
				string key = SessionEntry.ComputeCacheKey(sessionId);
				SessionEntry entry = (SessionEntry)ThreadWaiter._d4g(_sessions, key);
				// An expired entry is dropped from the table and reported as absent, so callers
				// never see a stale session.
				if (entry != null && !entry.IsValid()) {
					ThreadWaiter._oFI(_sessions,key,null); // delete client-provided session id
					entry = null;
				}
				return entry;
			}
		}
		// Remove expired sessions and the oldest one
		private void Purge() {
			SessionEntry oldest = null; // save oldest remainder, if any
			IEnumerator keys = ThreadWaiter._eqD(_sessions);
			// Expired keys are collected first and removed after the loop, so the table is not
			// changed while it is being enumerated.
			List <string> expired = new List<string>();
			while(keys.MoveNext()){
				string key = (string)keys.Current; // key
				SessionEntry entry = (SessionEntry)ThreadWaiter._d4g(_sessions, key);
				if (entry != null) {
					if (!entry.IsValid()) {
						expired.Add(key); // expired
					}
					// IsOlderThan(null) is true, so the first entry seen starts the search for the
					// oldest.
					if (entry.IsOlderThan(oldest)) { // Keep track of oldest session ID
						oldest = entry;
					}
				}
			}
			// The oldest entry is removed even when it is still valid, so an over-capacity Add
			// always frees at least one slot when the table is not empty.
			if (oldest != null) {
				ThreadWaiter._oFI(_sessions,oldest.GetCacheKey(),null);
			}
			for (int index = 0; index < expired.Count; index++) {
				ThreadWaiter._oFI(_sessions,(string)(expired[index]),null);
			}
		}
	} // End of ID cache

	/* State machine tracker */
	internal class ObjectStack
	{
		public void Push(object item) {
			_items.Add(item);
		}
		public object Pop() {
			// Popping an empty stack throws with StackEmptyCode (3501) instead of returning null.
			if (IsEmpty()) {
				throw new NativeException(StackEmptyCode,"Stack is empty.");
			}
			object item = _items[Depth() - 1];
			_items.RemoveAt(Depth() - 1);
			return item;
		}
		public object Peek() { // Peek
			if (IsEmpty()) {
				throw new NativeException(StackEmptyCode,"Stack is empty.");
			}
			return _items[Depth() - 1];
		}
		public int Depth() {
			return _items.Count;
		}
		public bool IsEmpty() {
			return Depth() == 0;
		}
		public void Clear() {
			_items.Clear();
		}
		public const int StackEmptyCode = 3501;
		public object PeekAt(int index) { // Index from top of stack
			// Index 0 is the top of the stack. Index Depth() - 1 is the bottom, and anything
			// larger is out of range.
			return _items[(Depth() - index - 1)];
		}
		private ObjectList _items = new ObjectList();
	}
}
