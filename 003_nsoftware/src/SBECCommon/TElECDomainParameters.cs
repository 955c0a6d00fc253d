/*
 * Holds the state of an elliptic-curve domain-parameter object as byte-array values and integer
 * codes, open to subclasses and to code in the same assembly.
 */
using SBConstants;
using SBBaseClasses;

namespace SBECCommon
{
    public partial class TElECDomainParameters : TSBDisposableBase
    {
      		/// <summary>
      		/// Byte-array fields start as null until assigned.
      		/// </summary>
      		protected internal byte[] CoefficientA;
			protected internal byte[] CoefficientB;
            protected internal byte[] Prime;
			protected internal byte[] Order;
			protected internal int Cofactor;
			protected internal byte[] BasePointX;
			protected internal byte[] BasePointY;
			protected internal byte[] FSeed;
			protected internal int FCurve;
			protected internal byte[] FCurveOID;
			protected internal int FFieldType;
			protected internal int FField;
			/// <summary>
			/// Int fields start at 0 until assigned.
			/// </summary>
			protected internal int ReductionTerm1;
			protected internal int ReductionTerm2;
			protected internal int ReductionTerm3;
			protected internal int ReductionTerm4;
			protected internal int FieldDegree;
    }
}
