 /*
  * Pairs a curve point with its domain parameters as a public key spec, after checking that
  * neither is null.
  */
 using System;
 using CertificateTools;

 namespace CertificateTools
 {
  partial class EcPublicKey : IKeyParameters
  {
    private EcPoint point;
    private EcDomainParameters domainParameters;

    public EcPublicKey(EcPoint w, EcDomainParameters domainParameters)
    {
        if (w == null) throw new NullReferenceException("W is null");
        if (domainParameters == null) throw new NullReferenceException("Params is null");
        // w.Equals(EcPoint.Infinity) is true when w is the shared Infinity instance, so that
        // instance is refused here with an ArgumentException.
        if (w.Equals(EcPoint.Infinity))   throw new System.ArgumentException("W is ECPoint.POINT_INFINITY");

        this.point = w;
        this.domainParameters = domainParameters;
    }

    public EcPoint GetPoint()
    {
        return point;
    }

    public EcDomainParameters GetDomainParameters()
    {
        return domainParameters;
    }
  }
 }
