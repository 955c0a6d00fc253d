 /*
  * Pairs an elliptic-curve secret value with its domain parameters. A null for either one throws
  * NullReferenceException before anything is stored.
  */
 using System;
 using CertificateTools;

 namespace CertificateTools
 {
   class EcPrivateKey : IKeyParameters
   {
    private BigIntValue secret;
    private EcDomainParameters domainParameters;

    public EcPrivateKey( BigIntValue secret, EcDomainParameters domainParameters)
    {
        if (secret == null ) throw new NullReferenceException("S is null");
        if (domainParameters == null) throw new NullReferenceException("Params is null");

        this.secret = secret;
        this.domainParameters = domainParameters;
    }

    public BigIntValue GetSecret()
    {
        return secret;
    }

    public EcDomainParameters GetDomainParameters()
    {
        return domainParameters;
    }
   }
 }
