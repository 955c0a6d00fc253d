/*
 * Encodes and parses the key parameters and signature of a server key exchange. The layout depends
 * on the KeyExchangeType passed to the constructor. It is either RsaModulus and RsaExponent, or
 * DhP, DhG and DhYs, or CurveType, NamedCurve and EcPoint. ToBytes writes the parameters, then a
 * two-byte SignatureAlgorithm and the signature behind a two-byte length. Parse reads the same
 * shape and keeps the raw parameter bytes in Params.
 */
namespace CertificateTools {
internal class ServerKeyExchange {
  public int KeyExchangeType;
  public byte[] Params = ByteConstants.EmptyBytes;
  public int SignatureAlgorithm;
  public byte[] Signature = ByteConstants.EmptyBytes;
  public byte[] DhP = ByteConstants.EmptyBytes;
  public byte[] DhG = ByteConstants.EmptyBytes;
  public byte[] DhYs = ByteConstants.EmptyBytes;
  // ECC
  public int CurveType;
  public int NamedCurve;
  public byte[] EcPoint = ByteConstants.EmptyBytes;
  public byte[] RsaModulus = ByteConstants.EmptyBytes;
  public byte[] RsaExponent = ByteConstants.EmptyBytes;

  public ServerKeyExchange(int keyExchange) {
    KeyExchangeType = keyExchange;
  }

  public byte[] EncodeParameters() {
    FrameBuffer keyData = new FrameBuffer();
    switch (KeyExchangeType) {
      case 1:
      case 2:
        keyData.WriteUInt16(RsaModulus.Length);
        keyData.WriteBytes(RsaModulus);
        keyData.WriteUInt16(RsaExponent.Length);
        keyData.WriteBytes(RsaExponent);
        break;
      case 5:
      case 6:
      case 7:
      case 8:
      case 9:
      case 10:
        keyData.WriteUInt16(DhP.Length);
        keyData.WriteBytes(DhP);
        keyData.WriteUInt16(DhG.Length);
        keyData.WriteBytes(DhG);
        keyData.WriteUInt16(DhYs.Length);
        keyData.WriteBytes(DhYs);
        break;
      case 11:
      case 12:
      case 15:
        keyData.WriteUInt8(CurveType);    // curve type (1)
        keyData.WriteUInt16(NamedCurve);   // curveName (2)
        // The point takes a one-byte length, while the other values take two-byte lengths.
        keyData.WriteUInt8(EcPoint.Length);
        keyData.WriteBytes(EcPoint);
        break;
      default:
        break;
    }
    return keyData.ToArray();
  }

  public byte[] ToBytes() {
    FrameBuffer keyBytes = new FrameBuffer();
    keyBytes.WriteBytes(EncodeParameters());
    keyBytes.WriteUInt16(SignatureAlgorithm);
    keyBytes.WriteUInt16(Signature.Length);
    keyBytes.WriteBytes(Signature);
    return keyBytes.ToArray();
  }

  // Parses Server Key Exchange Message for for different Key Exchange payload types
  public void Parse(FrameBuffer serverKeyMessage) {
    int keyStart = serverKeyMessage.GetPosition();
    // Parse does not mirror EncodeParameters exactly: types 13 and 14 read no parameters, and any
    // type not listed, including 5 to 10, falls to the DhP, DhG and DhYs layout.
    switch (KeyExchangeType) {
      case 1:
      case 2:
        RsaModulus = serverKeyMessage.ReadBytes(serverKeyMessage.ReadUInt16());
        RsaExponent = serverKeyMessage.ReadBytes(serverKeyMessage.ReadUInt16());
        break;
      case 11:
      case 12:
      case 15:
        CurveType = serverKeyMessage.ReadByte();
        // Only curve type 3 is accepted; any other value throws before the curve is read.
        if (CurveType != 3) {
          throw new NativeException("Unsupported curve type: " + CurveType);
        }
        NamedCurve = serverKeyMessage.ReadUInt16() & 65535;
        EcPoint = serverKeyMessage.ReadBytes(serverKeyMessage.ReadByte() & 255);
        break;
      case 13:
      case 14:
        break;
      default:
        DhP = serverKeyMessage.ReadBytes(serverKeyMessage.ReadUInt16());
        DhG = serverKeyMessage.ReadBytes(serverKeyMessage.ReadUInt16());
        DhYs = serverKeyMessage.ReadBytes(serverKeyMessage.ReadUInt16());
        break;
    }
    // Params holds the exact bytes as received, from keyStart up to the signature algorithm.
    Params = serverKeyMessage.GetRange(keyStart, serverKeyMessage.GetPosition() - keyStart);
    // The signature algorithm and signature are read for every type, including those with no
    // parameters.
    SignatureAlgorithm = serverKeyMessage.ReadUInt16();
    Signature = serverKeyMessage.ReadBytes(serverKeyMessage.ReadUInt16());
  }
}
}
