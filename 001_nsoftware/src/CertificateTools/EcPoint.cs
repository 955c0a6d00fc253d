 /*
  * An immutable pair of affine coordinates, plus one shared Infinity instance that the private
  * constructor creates with both coordinates null.
  */
 using System;
 using CertificateTools;

 namespace CertificateTools
 {
   class EcPoint
   {
    private BigIntValue affineX;
    private BigIntValue affineY;


     EcPoint()
     {
        affineX = affineY = null;
     }

     public EcPoint(BigIntValue x, BigIntValue y)
     {
         // If either coordinate is null, the constructor throws before it stores anything.
         if (x == null || y == null)
                 throw new NullReferenceException("Affine coordinate x or y is null");
         this.affineX = x;
         this.affineY = y;
     }

    /**
     * @return the affine x-coordinate
     */
     public BigIntValue GetAffineXCoord()
     {
         return (affineX);
     }

    /**
     * @return the affine y-coordinate
     */
     public BigIntValue GetAffineYCoord()
     {
         return (affineY);
     }

    public override bool Equals(object obj)
    {
            if (obj == null) return false;
            if (obj == this) return true;
            // This line is reached only when obj is a different object, so Infinity equals only
            // itself and its null coordinates are never read.
            if (this == Infinity) return false;
            if (obj.GetType() != this.GetType()) return false;
        EcPoint other = (EcPoint)obj;

        return affineX.Equals(other.affineX)
            && affineY.Equals(other.affineY);
    }

    public override int GetHashCode()
    {
            // Infinity hashes to 0 before its null coordinates could be touched.
            if (this.Equals(Infinity))
            return 0;

            // C# binds + tighter than <<, so this shifts the x hash left by 5 plus the y hash, and
            // the shift count is taken mod 32.
            return affineX.GetHashCode() << 5 + affineY.GetHashCode();
    }

        /** The point at infinity on this curve. */
        public static readonly EcPoint Infinity = new EcPoint();
   }
 }
