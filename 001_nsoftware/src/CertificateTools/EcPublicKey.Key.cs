namespace CertificateTools
{
  /// <summary>
  /// The EC public key as KeyCodec.ImportPublicKey returns it (an AsymmetricKey the certificate code
  /// reads through IConnectionHandler: the point, the domain and the SubjectPublicKeyInfo DER).
  /// </summary>
  partial class EcPublicKey : IConnectionHandler
  {
    public EcPoint GetHandler() { return point; }

    public EcDomainParameters GetStateHolder() { return domainParameters; }

    /// <summary>SubjectPublicKeyInfo: { { id-ecPublicKey, namedCurve }, BIT STRING 04||X||Y }.</summary>
    public byte[] ReadAllBytes()
    {
      CurveParameters curve = new CurveParameters();
      curve.Curve = CurveRegistry.FindCurve(domainParameters);
      curve.X = CurveParameters.Pad(CurveRegistry.ToUnsigned(point.GetAffineXCoord()), curve.GetFieldLength());
      curve.Y = CurveParameters.Pad(CurveRegistry.ToUnsigned(point.GetAffineYCoord()), curve.GetFieldLength());
      DerWriter algorithmWriter = new DerWriter();
      algorithmWriter._DUE("1.2.840.10045.2.1");
      algorithmWriter._DUE(curve.GetCurveOid());
      DerWriter writer = new DerWriter();
      writer._fji(algorithmWriter._Bag(), 48);
      writer.WriteBitString(curve.Encode(false), 3);
      writer._hRi();
      return writer._Bag();
    }
  }
}
