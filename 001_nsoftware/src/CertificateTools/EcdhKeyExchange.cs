/*
 * Wraps an elliptic-curve key agreement behind the DiffieHellman interface. A curve id is first
 * stored on the peer key object through SetCurveId or SelectGroup. GenerateLocalKeyPair then
 * builds the local key on that curve, and ImportPeerPublicKey or LoadPeerKey fills in the peer
 * key. ExportSharedSecret combines the local and peer keys through CryptoFacade. The BigIntValue
 * setters and ComputeSharedSecret do nothing, so only the byte-array methods carry data. Static
 * helpers translate between internal curve ids and TLS curve ids.
 */
using Asn1Support;

namespace CertificateTools{
  internal class EcdhKeyExchange : DiffieHellman {
    private CurveParameters localKey;
    /// <summary>
    /// Holds both the peer's public key and the curve id. It is created only by SetCurveId or
    /// LoadPeerKey, so one of them must run before GenerateLocalKeyPair, ImportPeerPublicKey or
    /// GetCurveTlsId dereference it.
    /// </summary>
    private CurveParameters peerKey;

    #region Public Methods

    public override byte[] ExportPublicKey() {
      // When _5IE holds, the stored raw bytes in _iVf are returned as they are; otherwise
      // _lBd(false) produces the encoding.
      if (localKey._5IE()) return localKey._iVf;
      return localKey._lBd(false);
    }

    public override byte[] ExportPaddedPublicKey() {
      return ExportPublicKey();
    }

    public override void SetPublicKey(BigIntValue e) { }

    public override void SetPeerPublicKey(BigIntValue e) { }

    public override void ComputeSharedSecret() { }

    /// <summary>
    /// The size argument is ignored; the curve comes from the id already stored in peerKey._FdD.
    /// </summary>
    public override void CreateKeyPair(int e) {
      GenerateLocalKeyPair();
    }

    public override byte[] ExportSharedSecret() {
      return CryptoFacade.DeriveEdDsaKey(localKey, peerKey);
    }
    public override byte[] ExportPaddedSharedSecret() {
      return ExportSharedSecret();
    }

    public void GenerateLocalKeyPair() {
      localKey = CryptoFacade.GenerateEdDsaKey(peerKey._FdD);
    }

    public void SetLocalKey(CurveParameters e) { localKey = e; }

    public override void ImportPeerPublicKey(byte[] e) {
      if (peerKey._5IE()) {
        peerKey._iVf = e;
        // KeySizeBits follows the raw length, so a 32-byte key gives 256.
        KeySizeBits = e.Length * 8;
        return;
      }
      peerKey._8EI(e);
      // Otherwise the bytes are parsed by _8EI, and the size is taken from _spF, or 0 when that is
      // null.
      KeySizeBits = peerKey._spF == null ? 0 : peerKey._spF.Length * 8;
    }

    public void LoadPeerKey(CurveParameters e) {
      if (peerKey == null) peerKey = new CurveParameters();
      // Copies the supplied parameters into the existing peer key, or into a new one when none
      // exists yet.
      peerKey._FZD(e, false);
      KeySizeBits = peerKey._hlD();
    }
    #endregion

    #region Public ECC Helpers

    public void SetCurveId(int e) {
      if (peerKey == null) peerKey = new CurveParameters();
      peerKey._FdD = e;
    }

    public void SelectGroup(int e, bool o) {
      int @as = FromTlsCurveId(e);
      SetCurveId(@as);
      // The curve is set in every case, but the TLS id is recorded in RequestedSize only when o is
      // true.
      if (o) RequestedSize = e;
    }

    public int GetCurveTlsId() { return ToTlsCurveId(peerKey._FdD); }

    public static int ToTlsCurveId(int e) {
      switch (e) {
        case 0: return 23;
        case 1: return 24;
        case 2: return 25;
        // The mapping is not one-to-one: 3 and 5 both give 29, and 4 and 6 both give 30.
        // FromTlsCurveId returns 5 and 6 for these, so a round trip of 3 ends at 5.
        case 3:
        case 5: return 29;
        case 4:
        case 6: return 30;
        default: throw new NativeException("Unknown ECC curve algorithm.");
      }
    }

    public static int FromTlsCurveId(int e) {
      switch (e) {
        case 23: return 0;
        case 24: return 1;
        case 25: return 2;
        case 29: return 5;
        case 30: return 6;
      // Each of these ids reaches the same exception as default; only the five ids above map to a
      // curve.
      case 1:
      case 2:
      case 3:
      case 4:
      case 5:
      case 6:
      case 7:
      case 8:
      case 9:
      case 10:
      case 11:
      case 12:
      case 13:
      case 14:
      case 15:
      case 16:
      case 17:
      case 18:
      case 19:
      case 20:
      case 21:
      case 22:
      case 26:
      case 27:
      case 28:
      case 0xFF01:
      case 0xFF02:
      default: throw new NativeException("Unknown TLS ECC curve id.");
      }
    }
    #endregion
  }
}
