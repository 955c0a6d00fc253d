/*
 * Joins an EcdhKeyExchange and an MlKemKeyExchange into a single key share. SelectHybridGroup must
 * be called first. It sets the curve and the ML-KEM parameter set, then stores the group id in
 * RequestedSize. That id decides the order and sizes of both parts. Exports concatenate the two
 * parts, with ML-KEM first for group 4588 and ECDH first otherwise. ImportPeerPublicKey splits an
 * incoming share by the same order and fixed lengths and hands each part to its component.
 */
using Asn1Support;

namespace CertificateTools{
  internal class HybridKeyExchange : DiffieHellman {
    internal EcdhKeyExchange Ecdh = new EcdhKeyExchange();
    internal MlKemKeyExchange MlKem = new MlKemKeyExchange();

    #region Public Methods

    public override void SetPublicKey(BigIntValue e) { }

    public override void SetPeerPublicKey(BigIntValue e) { }

    public override void ComputeSharedSecret() { }

    public override byte[] ExportPublicKey() {
      ByteBuffer2 e = new ByteBuffer2();
      // This order must match the split in ImportPeerPublicKey, or each component receives the
      // other's bytes.
      if (RequestedSize == 4588) {
        e._j6j(MlKem.ExportPublicKey());
        e._j6j(Ecdh.ExportPublicKey());
      } else {
        e._j6j(Ecdh.ExportPublicKey());
        e._j6j(MlKem.ExportPublicKey());
      }
      return e._abG();
    }

    public override byte[] ExportPaddedPublicKey() {
      return ExportPublicKey();
    }

    public override void ImportPeerPublicKey(byte[] e) {
      int @as = 0, by = 0;
      if (RequestedSize == 4588) {
        // The ML-KEM part is 1088 bytes when this side holds a key pair and 1184 when it does not.
        // For example, group 4587 on a side without a key pair expects 65 + 1184 = 1249 bytes.
        @as = 32;
        by = MlKem.HasKeyPair() ? 1088 : 1184;
      } else if (RequestedSize == 4587) {
        @as = 65;
        by = MlKem.HasKeyPair() ? 1088 : 1184;
      } else if (RequestedSize == 4589) {
        @as = 97;
        by = MlKem.HasKeyPair() ? 1568 : 1568;
      }
      // Any other RequestedSize leaves both lengths at 0, so only an empty share passes this
      // check.
      if (e.Length != @as + by) throw new NativeException("Invalid share size.");

      byte[] ce = new byte[@as], ef = new byte[by];
      if (RequestedSize == 4588) {
        ArrayUtil._V1e(e, 0, ef, 0, by);
        ArrayUtil._V1e(e, by, ce, 0, @as);
      }
      else {
        ArrayUtil._V1e(e, 0, ce, 0, @as);
        ArrayUtil._V1e(e, @as, ef, 0, by);
      }
      // The ECDH import relies on the curve id already set by SelectHybridGroup.
      Ecdh.ImportPeerPublicKey(ce);
      MlKem.ImportPeerPublicKey(ef);
    }

    public override byte[] ExportSharedSecret() {
      ByteBuffer2 e = new ByteBuffer2();
      if (RequestedSize == 4588) {
        e._j6j(MlKem.ExportSharedSecret());
        e._j6j(Ecdh.ExportSharedSecret());
      } else {
        e._j6j(Ecdh.ExportSharedSecret());
        e._j6j(MlKem.ExportSharedSecret());
      }
      return e._abG();
    }
    public override byte[] ExportPaddedSharedSecret() {
      return ExportSharedSecret();
    }

    public void SelectHybridGroup(int e) {
      if (e == 4588) {
        Ecdh.SetCurveId(5);
        MlKem.SetParameterSet(768);
      } else if (e == 4587) {
        Ecdh.SetCurveId(0);
        MlKem.SetParameterSet(768);
      } else if (e == 4589) {
        Ecdh.SetCurveId(1);
        // This group uses the inherited DefaultKeySize instead of a fixed parameter set.
        MlKem.SetParameterSet(DefaultKeySize);
      } else throw new NativeException("Unknown hybrid group id.");

      RequestedSize = e;
    }

    public void GenerateKeyPairs() {
      Ecdh.GenerateLocalKeyPair();
      MlKem.GenerateKeyPair();
    }

    /// <summary>
    /// Only the ECDH key is created, so MlKem has no key pair and encapsulates: its ExportPublicKey
    /// then returns a ciphertext.
    /// </summary>
    public void GenerateEcdhKeyPair() {
      Ecdh.GenerateLocalKeyPair();
    }

    #endregion
  }
}
