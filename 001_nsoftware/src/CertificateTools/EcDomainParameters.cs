 /*
  * Bundles the curve, generator point, order and cofactor that describe an elliptic-curve group.
  * The constructor rejects null arguments, an order the sign check reports as not positive, and a
  * cofactor of zero or less.
  */
 using System;
 using CertificateTools;

 namespace CertificateTools
 {
   internal class EcDomainParameters
   {
    private EllipticCurve curve;
    private EcPoint generator;
    private BigIntValue order;
    private int cofactor;
    public EcDomainParameters( EllipticCurve curve, EcPoint generator, BigIntValue order, int cofactor)
    {
        // Null arguments throw NullReferenceException, not ArgumentNullException, so callers that
        // catch by exception type must expect it.
        if ( curve == null ) throw new NullReferenceException("Curve is null");
        if ( generator == null ) throw new NullReferenceException("G is null");
        if ( order == null ) throw new NullReferenceException("N is null");
        if (order._3yE() != 1) throw new System.ArgumentException("N is not positive");
        // A cofactor of 0 or -1 throws here, while 1 and larger values pass.
        if (cofactor <= 0) throw new System.ArgumentException("H is not positive");

        this.curve = curve;
        this.generator = generator;
        this.order = order;
        this.cofactor = cofactor;
    }

    public EllipticCurve GetCurve() {
        return curve;
    }

    public EcPoint GetGenerator() {
        return generator;
    }

    public BigIntValue GetOrder() {
        return order;
    }

    public int GetCofactor()
    {
        return cofactor;
    }
   }
 }
