/*
 * Encodes and decodes a hello message for either side, with IsClient selecting the layout. The
 * client layout carries a cookie, a cipher suite list and a compression list. The server layout
 * carries one cipher suite and one compression byte. Extensions sit in a flat StringList of
 * alternating type and text value, which AddExtension appends to and GetExtension scans. ToBytes
 * turns each text value into wire bytes through the Encode helper chosen by type, and Parse turns
 * wire extensions back into text values through the Decode helpers.
 */
using System;

namespace CertificateTools {
internal class HelloMessage {
  public int Version;
  public byte[] Random = ByteConstants.EmptyBytes;
  public byte[] SessionId = ByteConstants.EmptyBytes;
  public byte[] Cookie = ByteConstants.EmptyBytes;
  public int[] CipherSuites = new int[0];
  public byte CompressionMethod;
  public StringList Extensions = new StringList();
  public bool IsClient = true;

  internal HelloMessage(bool isClient) {
    IsClient = isClient;
  }
  public string GetExtension(int lType) {
    // Steps by two because even slots hold types and odd slots hold values; the first match wins,
    // and a missing type returns an empty string.
    for (int i = 0; i < Extensions.GetCount(); i += 2) {
      if (Extensions.GetInt(i) == lType) {
        return Extensions.GetString(i + 1);
      }
    }
    return "";
  }

  public void AddExtension(int lType, string lValue) {
    Extensions.AddInt(lType);
    Extensions.AddString(lValue);
  }

  public byte[] ToBytes() {
    FrameBuffer cBytes = new FrameBuffer();
    // ClientVersion
    cBytes.WriteUInt16(Version);
    // Client random
    cBytes.WriteBytes(Random);
    // A null or empty session ID is written as a single zero length byte.
    if (SessionId != null && SessionId.Length > 0) {
      cBytes.WriteUInt8(SessionId.Length);
      cBytes.WriteBytes(SessionId);
    } else {
      cBytes.WriteUInt8(0);
    }
    if (IsClient) {
      if (Cookie != null && Cookie.Length > 0) {
        cBytes.WriteUInt8(Cookie.Length);
        cBytes.WriteBytes(Cookie);
      } else {
        cBytes.WriteUInt8(0);
      }
      // Cipher_Suites
      cBytes.WriteUInt16(CipherSuites.Length * 2);
      for (int i = 0; i < CipherSuites.Length; i++) {
        cBytes.WriteUInt16(CipherSuites[i]);
      }
      // Compression methods
      cBytes.WriteUInt8(1);
      cBytes.WriteByte(CompressionMethod);
    } else {
      // The server layout needs at least one cipher suite and writes only the first.
      cBytes.WriteUInt16(CipherSuites[0]);
      cBytes.WriteByte(CompressionMethod);
    }
    // Extensions
    FrameBuffer extData = new FrameBuffer();
    for (int i = 0; i < Extensions.GetCount(); i += 2) {
      int extType = Extensions.GetInt(i);
      string extValue = Extensions.GetString(i + 1);
      switch (extType) {
        case 0: // host name
          extData.WriteBytes(EncodeServerName(extValue));
          break;
        case 10: // supported groups
          extData.WriteBytes(EncodeSupportedGroups(extValue));
          break;
        case 11: // EC point formats
          extData.WriteBytes(EncodeEcPointFormats(extValue));
          break;
        case 13: // signature algorithms
          extData.WriteBytes(EncodeSignatureAlgorithmsExtension(extValue));
          break;
        case 16: // ALPN
          extData.WriteBytes(EncodeAlpn(extValue));
          break;
        case 65281: // renegotiation info
          // The stored value is hex text, and EncodeExtension adds a one-byte inner length before
          // it.
          extData.WriteBytes(EncodeExtension(65281, StringUtil.FromHex(extValue), 1));
          break;
        case 15: // heartbeat
          extData.WriteBytes(EncodeHeartbeat(extValue));
          break;
        case 19: // client certificate type
        case 20: // server certificate type
          extData.WriteBytes(EncodeCertificateType(extType, extValue));
          break;
        default:
          // Unknown types are written as the type followed by the hex-decoded value, so that hex
          // must already include the two-byte extension length; Parse's default branch stores
          // exactly that form.
          extData.WriteUInt16(extType);
          extData.WriteBytes(StringUtil.FromHex(extValue));
          break;
      }
    }
    // The two-byte extensions length is written even when it is zero.
    cBytes.WriteUInt16(extData.GetLength());
    if (extData.GetLength() > 0) {
      cBytes.WriteBytes(extData.ToArray());
    }
    return cBytes.ToArray();
  }

  public void Parse(FrameBuffer serverHello) {
    Version = serverHello.ReadUInt16();
    // Only 65277 is accepted; any other version ends the parse with error 276.
    if ((Version & 65535) != 65277) {
      throw new NativeException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
    }
    Random = serverHello.ReadBytes(32);
    // The session ID and the cookie each follow a one-byte length.
    SessionId = serverHello.ReadBytes(serverHello.ReadByte());
    if (IsClient) {
      Cookie = serverHello.ReadBytes(serverHello.ReadByte());
      int cipher_len = (serverHello.ReadUInt16() & 65535) / 2;
      CipherSuites = new int[cipher_len];
      for (int i = 0; i < cipher_len; i ++) {
        CipherSuites[i] = serverHello.ReadUInt16() & 65535;
      }
      // A count above one raises error 702; otherwise a single method byte is read.
      if (serverHello.ReadByte() > 1) {
        throw new NativeException(702, "More than one compression methods, does not supported yet");
      }

      CompressionMethod = serverHello.ReadByte();
    } else {
      int setsecnCipher = serverHello.ReadUInt16() & 65535;
      CipherSuites = new int[] { setsecnCipher };
      CompressionMethod = serverHello.ReadByte();
    }

    string extVal = "";
    // With no bytes left after the fixed fields there is no extensions block, and the loop is
    // skipped.
    int end = serverHello.GetRemaining()!=0 ? serverHello.ReadUInt16() : 0;
    // i holds the bytes left in the block; each pass subtracts the 4-byte type and length header
    // plus exLength, so a 9-byte block holding one 5-byte extension ends at 0.
    for (int i = end; i > 0;) {
      int extType = serverHello.ReadUInt16();
      // extIndex marks the start of the length field, so the default branch can keep the length
      // together with the data.
      int extIndex = serverHello.GetPosition();
      int exLength = serverHello.ReadUInt16();
      Extensions.AddInt(extType);
      switch (extType) {
        case 16:
          // ALPN reads its inner two-byte list length, then each protocol name behind a one-byte
          // length, and joins the names with commas; these reads do not use exLength, so the list
          // must fill the extension.
          int extLen = serverHello.ReadUInt16();
          while (extLen > 0) {
            int length1 = serverHello.ReadByte();
            if (extVal.Length > 0) {
              extVal += ",";
            }
            extVal += StringUtil.BytesToString(serverHello.ReadBytes(length1));
            extLen -= 1 + length1;
          }
          Extensions.AddString(extVal);
          break;
        case 10:
          Extensions.AddString(DecodeSupportedGroups(serverHello.ReadBytes(exLength)));
          break;
        case 13:
          Extensions.AddString(DecodeSignatureAlgorithms(serverHello.ReadBytes(exLength)));
          break;
        case 15:
          // Heartbeat reads a single mode byte and stores it as a decimal string.
          int hbMode = serverHello.ReadByte();
          Extensions.AddString(hbMode.ToString() ?? "");
          break;
        case 65281:
          // Only the value behind the one-byte inner length is kept, as hex text, which is the form
          // ToBytes expects.
          byte[] riData = serverHello.ReadBytes(exLength);
          // The first byte of the value is the one-byte inner length and is dropped before
          // conversion to hex.
          Extensions.AddString(StringUtil.ToHex(StringUtil.SubArray(riData, 1, riData.Length - 1)));
          break;
        case 19:
        case 20:
          Extensions.AddString(DecodeCertificateType(serverHello.ReadBytes(exLength)));
          break;
        default:
          // The value is read only to advance the position; the range from extIndex is then copied
          // out, so the stored hex holds the length field plus the data.
          serverHello.ReadBytes(exLength);
          Extensions.AddString(StringUtil.ToHex(StringUtil.CopyBytes(serverHello.GetRange(extIndex, serverHello.GetPosition() - extIndex))));
          break;
      }
      i -= 4 + exLength;
    }
  }

  private byte[] EncodeHeartbeat(string hbValue) {
    FrameBuffer hbBytes = new FrameBuffer();
    hbBytes.WriteUInt16(15);
    hbBytes.WriteUInt16(1);
    // The mode is decimal text; text outside 0–255 makes Byte.Parse throw.
    byte hbMode = Byte.Parse(hbValue);
    hbBytes.WriteByte(hbMode);
    return hbBytes.ToArray();
  }

  // RFC6066, Section 3.  Server Name Indication, Page 6
  // http://tools.ietf.org/html/rfc6066
  private byte[] EncodeServerName(string host) {
    FrameBuffer sniBytes = new FrameBuffer();
    sniBytes.WriteUInt16(0x0000);  // ExtensionType: server_name(0)
    byte[] hostBytes = StringUtil.HostToBytes(host);
    // The lengths nest; for an 11-byte host the extension length is 11 + 5 = 16 and the list
    // length is 11 + 3 = 14, which covers the name type byte and the two-byte name length.
    sniBytes.WriteUInt16(hostBytes.Length + 1 + 2 + 2); // Extension Length
    sniBytes.WriteUInt16(hostBytes.Length + 1 + 2); // ServerNameList length
    sniBytes.WriteUInt8(0x00);                 // NameType(1): type of host name (where 0x00 is host_name)
    sniBytes.WriteUInt16(hostBytes.Length);       // HostName length(2)
    sniBytes.WriteBytes(hostBytes);             // HostName
    return sniBytes.ToArray();
  }

  // RFC 4492, Elliptic Curve Cryptography (ECC) Support for Transport Layer Security (TLS)
  // 5.2. Elliptic Curve Extensions, Page 16
  // http://tools.ietf.org/html/rfc4492
  private byte[] EncodeSupportedGroups(string curveNames) {
    FrameBuffer curvesBytes = new FrameBuffer();
    string[] curves = StringUtil.SplitTrim(curveNames, ",", true, false);
    for (int i = 0; i < curves.Length; i ++) {
      // Each comma-separated curve name is written as its two-byte ID, and EncodeExtension adds a
      // two-byte list length.
      curvesBytes.WriteUInt16(BitLength.GetCurveId(curves[i]));
    }
    return EncodeExtension(10, curvesBytes.ToArray(), 2);
  }

  private byte[] EncodeEcPointFormats(string formatNames) {
    FrameBuffer formatBytes = new FrameBuffer();
    string[] formats = StringUtil.Split(formatNames, ",");
    for (int i = 0; i < formats.Length; i ++) {
      // Each comma-separated entry is a decimal number written as one byte, and the list gets a
      // one-byte length.
      formatBytes.WriteByte((byte)StringUtil.ToInt(formats[i]));
    }
    return EncodeExtension(11, formatBytes.ToArray(), 1);
  }

  // 5.4.1 Signature Algorithms Extension, Page 26
  // http://tools.ietf.org/html/rfc5246
  // 2.1 Signature Algorithms Extension, Page 5
  // http://tools.ietf.org/html/rfc4492
  private byte[] EncodeSignatureAlgorithmsExtension(string saNames) {
    byte[] encoded = TlsConnection.EncodeSignatureAlgorithms(saNames);
    return EncodeExtension(13, encoded, 2);
  }

  // RFC 7301, Transport Layer Security (TLS) Application-Layer Protocol Negotiation Extension
  // http://tools.ietf.org/html/rfc7301
  private byte[] EncodeAlpn(string alnames) {
    string[] alns = StringUtil.Split(alnames, ",");
    FrameBuffer alnBytes = new FrameBuffer();
    for (int i = 0; i < alns.Length; i ++) {
      // Names longer than 255 characters are left out because each name carries a one-byte length
      // prefix.
      if (alns[i].Length <= 255){
        alnBytes.WriteByte((byte)(alns[i].Length & 0xff));
        alnBytes.WriteBytes(StringUtil.GetBytes(alns[i]));
      }
    }
    return EncodeExtension(16, alnBytes.ToArray(), 2);
  }

  // RFC 7250 4.2.  Negotiation
  private byte[] EncodeCertificateType(int type, string types) {
    byte[] typeBytes = StringUtil.FromHex(types);
    FrameBuffer certTypeBytes = new FrameBuffer();
    certTypeBytes.WriteUInt16(type);
    // A single type byte is written bare with a length of 1; for several types a count byte comes
    // first, so two types give a length of 3, then a count of 2, then the types.
    if (typeBytes.Length == 1) {
      // Client
      certTypeBytes.WriteUInt16(1);
    } else {
      // Server
      certTypeBytes.WriteUInt16(1 + typeBytes.Length);
      certTypeBytes.WriteUInt8(typeBytes.Length);
    }
    certTypeBytes.WriteBytes(typeBytes);
    return certTypeBytes.ToArray();
  }

  // Writes the extension type, the extension length and the length-prefixed value.
  private byte[] EncodeExtension(int extType, byte[] extValue, int offSet) {
    FrameBuffer hsBytes = new FrameBuffer();
    hsBytes.WriteUInt16(extType);
    // offSet is the size of the inner length prefix, so a 6-byte value with offSet 2 gets an outer
    // length of 8; any offSet other than 1 writes a two-byte prefix.
    hsBytes.WriteUInt16(extValue.Length + offSet);
    if (offSet == 1) {
      hsBytes.WriteUInt8(extValue.Length);
    } else {
      hsBytes.WriteUInt16(extValue.Length);
    }
    hsBytes.WriteBytes(extValue);
    return hsBytes.ToArray();
  }

  private string DecodeSupportedGroups(byte[] cur) {
    string curves = "";
    FrameBuffer list = new FrameBuffer(cur);
    // The first two bytes give the list length in bytes, which is halved to get the number of
    // two-byte curve IDs.
    int len = list.ReadUInt16();
    for (int i = 0; i < len / 2; i ++) {
      if (curves.Length > 0) {
        curves += ",";
      }
      curves += BitLength.GetCurveName(list.ReadUInt16());
    }
    return curves;
  }

  private string DecodeSignatureAlgorithms(byte[] ap) {
    string algorithms = "";
    FrameBuffer p = new FrameBuffer(ap);
    int len = p.ReadUInt16();
    // Same layout as the supported groups list: a two-byte byte length, then two-byte codes turned
    // into names and joined with commas.
    for (int i = 0; i < len / 2; i ++) {
      if (algorithms.Length > 0) {
        algorithms += ",";
      }
      algorithms += TlsConnection.GetHashNameFromScheme(p.ReadUInt16());
    }
    return algorithms;
  }

  // RFC 7250 4.2.  Negotiation
  private string DecodeCertificateType(byte[] types){
    // A single byte is a bare type; longer data starts with a count byte that is dropped,
    // mirroring EncodeCertificateType.
    if (types.Length == 1) {
      return StringUtil.ToHex(types);
    }
    return StringUtil.ToHex(StringUtil.SubArray(types, 1, types.Length - 1));
  }
}
}
