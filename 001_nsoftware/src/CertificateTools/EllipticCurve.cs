 /*
  * Describes a curve by its field, its coefficients a and b, and an optional seed. The constructor
  * rejects a null field or null coefficients, then ValidateCoefficient range-checks each
  * coefficient, but only when the field is a PrimeField. The seed goes through StringUtil._npi
  * both when it is stored and when GetSeed returns it. Equals and GetHashCode both draw on all
  * four parts.
  */
 using System;
 using System.Collections;
 using CertificateTools;

 namespace CertificateTools
 {
   class EllipticCurve
   {
    private ICountProvider field;
    private BigIntValue coefficientA;
    private BigIntValue coefficientB;
    private byte[] seed;

     public EllipticCurve(ICountProvider field, BigIntValue coefficientA, BigIntValue coefficientB, byte[] seed)
     {
        if (field == null)
        {
            throw new NullReferenceException("field is null");
        }
        if (coefficientA == null)
        {
            throw new NullReferenceException("first coefficient is null");
        }
        if (coefficientB == null)
        {
            throw new NullReferenceException("second coefficient is null");
        }

        // Both coefficients are checked against the same field before any field is assigned, so a
        // failure leaves no partly built object.
        ValidateCoefficient(field, coefficientA, "first coefficient");
        ValidateCoefficient(field, coefficientB, "second coefficient");

        this.field = field;
        this.coefficientA = coefficientA;
        this.coefficientB = coefficientB;
        // A null seed stays null, and GetSeed then returns null.
        if (seed != null)
        {
            this.seed = StringUtil._npi(seed);
        }
     }

     public ICountProvider GetField()
     {
        return field;
     }

     public BigIntValue GetCoefficientA()
     {
        return coefficientA;
     }

     public BigIntValue GetCoefficientB()
     {
        return coefficientB;
     }

     public byte[] GetSeed()
     {
        return seed == null ? null : StringUtil._npi(seed);
     }

    public override bool Equals(object obj)
    {
            if (obj == null) return false;
            if (obj == this) return true;
            // The types must match exactly, so an instance of a subclass never equals a base
            // instance.
            if (obj.GetType() != this.GetType()) return false;
        EllipticCurve other = (EllipticCurve)obj;

        return field.Equals(other.field)
            && coefficientA.Equals(other.coefficientA)
            && coefficientB.Equals(other.coefficientB)
            && StructuralComparisons.StructuralEqualityComparer.Equals(seed, other.seed);
    }

    public override int GetHashCode()
    {
            // Only the seed's length enters the hash, so two curves that differ only in seed
            // contents hash alike, while equal curves still hash equally.
            return (field.GetHashCode() << 6)
                + (coefficientA.GetHashCode() << 4)
                + (coefficientB.GetHashCode() << 2)
                + (seed == null ? 0 : seed.Length);
    }

    /// <summary>
    /// For a PrimeField, the value fails with "too large" unless GetPrime()._lrc(value) is 1, and
    /// fails with "negative" when its sign check is below zero. Any other field type returns
    /// without a check.
    /// </summary>
    private static void ValidateCoefficient(ICountProvider field, BigIntValue value, string name)
    {
        if (field is PrimeField)
        {
            if (((PrimeField)field).GetPrime()._lrc(value) != 1)
                throw new System.ArgumentException(name + " is too large");
            if (value._3yE() < 0)
                throw new System.ArgumentException(name + " is negative");
        }
    }
   }
 }
