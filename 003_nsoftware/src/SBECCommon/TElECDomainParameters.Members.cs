// Written from its callers (the built-in EC and GOST 34.10-2001 keys, SBECDSA): the members of TElECDomainParameters are absent
// from the first commit (TElECDomainParameters.cs holds only the fields). Setting Curve (an SB curve code, Core.AlgorithmTables)
// or CurveOID loads the named curve's parameters from BouncyCastle's curve tables; 25088 (custom) keeps the parameters set one
// by one. FieldType is 24577 (prime field, P the prime) or 24578 (binary field, P the reduction polynomial x^M + x^K3 + x^K2 +
// x^K1 + 1 as a number); Field is 24832, the generic field arithmetic.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Math.EC;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBECCommon
{
	public partial class TElECDomainParameters
	{
		internal const int SB_CURVE_CUSTOM = 25088;
		internal const int SB_EC_FIELD_PRIME = 24577;
		internal const int SB_EC_FIELD_BINARY = 24578;
		internal const int SB_EC_FIELD_CUSTOM = 24832;

		public TElECDomainParameters()
		{
			Reset();
		}

		public void Reset()
		{
			CoefficientA = new byte[0]; CoefficientB = new byte[0]; Prime = new byte[0]; Order = new byte[0];
			BasePointX = new byte[0]; BasePointY = new byte[0]; FSeed = new byte[0]; FCurveOID = new byte[0];
			Cofactor = 1;
			FCurve = SB_CURVE_CUSTOM;
			FFieldType = SB_EC_FIELD_PRIME;
			FField = SB_EC_FIELD_CUSTOM;
			FieldDegree = 0;
			ReductionTerm1 = ReductionTerm2 = ReductionTerm3 = ReductionTerm4 = 0;
		}

		public byte[] A { get { return CoefficientA; } set { CoefficientA = SBBufferUtils.__Global.CloneArray(value); } }
		public byte[] B { get { return CoefficientB; } set { CoefficientB = SBBufferUtils.__Global.CloneArray(value); } }
		public byte[] P { get { return Prime; } set { Prime = SBBufferUtils.__Global.CloneArray(value); } }
		public byte[] N { get { return Order; } set { Order = SBBufferUtils.__Global.CloneArray(value); } }
		public byte[] X { get { return BasePointX; } set { BasePointX = SBBufferUtils.__Global.CloneArray(value); } }
		public byte[] Y { get { return BasePointY; } set { BasePointY = SBBufferUtils.__Global.CloneArray(value); } }
		public byte[] Seed { get { return FSeed; } set { FSeed = SBBufferUtils.__Global.CloneArray(value); } }
		public int H { get { return Cofactor; } set { Cofactor = value; } }
		public int FieldType { get { return FFieldType; } set { FFieldType = value; } }
		public int Field { get { return FField; } set { FField = value; } }
		public int M { get { return FieldDegree; } set { FieldDegree = value; UpdateBinaryPolynomial(); } }
		public int K1 { get { return ReductionTerm1; } set { ReductionTerm1 = value; UpdateBinaryPolynomial(); } }
		public int K2 { get { return ReductionTerm2; } set { ReductionTerm2 = value; UpdateBinaryPolynomial(); } }
		public int K3 { get { return ReductionTerm3; } set { ReductionTerm3 = value; UpdateBinaryPolynomial(); } }
		public int K4 { get { return ReductionTerm4; } set { ReductionTerm4 = value; } }

		/// <summary>The bit length of the subgroup order N.</summary>
		public int SubgroupBits { get { return SBBufferUtils.__Global.BufferBitCount(Order, 0, Order.Length); } }

		/// <summary>The bit length of a field element: of the prime, or M for a binary field.</summary>
		public int FieldBits { get { return FFieldType == SB_EC_FIELD_BINARY ? FieldDegree : SBBufferUtils.__Global.BufferBitCount(Prime, 0, Prime.Length); } }

		public int Curve
		{
			get { return FCurve; }
			set
			{
				if (value == SB_CURVE_CUSTOM)
				{
					FCurve = value;
					return;
				}
				string Name = BcCurveName(value);
				X9ECParameters Ps = Name == null ? null : ECNamedCurveTable.GetByName(Name);
				if (Ps == null)
					throw new EElECDomainParametersError("Unsupported curve");
				Load(Ps);
				FCurve = value;
				FCurveOID = ECNamedCurveTable.GetOid(Name).GetEncoded();
				FCurveOID = SBBufferUtils.__Global.CloneArray(FCurveOID, 2, FCurveOID.Length - 2);
			}
		}

		public byte[] CurveOID
		{
			get { return FCurveOID; }
			set
			{
				FCurveOID = SBBufferUtils.__Global.CloneArray(value);
				if (FCurveOID.Length == 0)
					return;
				int Id = CurveByOID(FCurveOID);
				if (Id != SB_CURVE_CUSTOM)
				{
					Load(ECNamedCurveTable.GetByOid(OidOf(FCurveOID)));
					FCurve = Id;
				}
			}
		}

		/// <summary>True when the parameters describe a curve whose base point lies on it and has order N.</summary>
		public bool Check()
		{
			try
			{
				ECCurve C = BcCurve();
				if (C == null)
					return false;
				ECPoint G = C.ValidatePoint(new BigInteger(1, BasePointX), new BigInteger(1, BasePointY));
				return G.Multiply(new BigInteger(1, Order)).IsInfinity;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		/// <summary>The curve as BouncyCastle's curve object; null when the parameters are incomplete.</summary>
		internal ECCurve BcCurve()
		{
			if (CoefficientA.Length == 0 && CoefficientB.Length == 0 || Order.Length == 0)
				return null;
			BigInteger a = new BigInteger(1, CoefficientA), b = new BigInteger(1, CoefficientB), n = new BigInteger(1, Order);
			BigInteger h = BigInteger.ValueOf(Cofactor);
			if (FFieldType == SB_EC_FIELD_BINARY)
				return ReductionTerm2 == 0
					? new F2mCurve(FieldDegree, ReductionTerm1, a, b, n, h)
					: new F2mCurve(FieldDegree, ReductionTerm1, ReductionTerm2, ReductionTerm3, a, b, n, h);
			if (Prime.Length == 0)
				return null;
			return new FpCurve(new BigInteger(1, Prime), a, b, n, h);
		}

		/// <summary>The byte length of a field element.</summary>
		internal int FieldLength { get { return (FieldBits + 7) >> 3; } }

		void Load(X9ECParameters Ps)
		{
			ECCurve C = Ps.Curve;
			int Len = (C.FieldSize + 7) >> 3;
			CoefficientA = C.A.ToBigInteger().ToByteArrayUnsigned();
			CoefficientB = C.B.ToBigInteger().ToByteArrayUnsigned();
			ECPoint G = Ps.G.Normalize();
			BasePointX = Pad(G.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), Len);
			BasePointY = Pad(G.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), Len);
			Order = Ps.N.ToByteArrayUnsigned();
			Cofactor = Ps.H.IntValue;
			FSeed = Ps.GetSeed() ?? new byte[0];
			FField = SB_EC_FIELD_CUSTOM;
			if (C is F2mCurve F)
			{
				FFieldType = SB_EC_FIELD_BINARY;
				FieldDegree = F.M; ReductionTerm1 = F.K1; ReductionTerm2 = F.K2; ReductionTerm3 = F.K3; ReductionTerm4 = 0;
				UpdateBinaryPolynomial();
			}
			else
			{
				FFieldType = SB_EC_FIELD_PRIME;
				Prime = C.Field.Characteristic.ToByteArrayUnsigned();
				FieldDegree = ReductionTerm1 = ReductionTerm2 = ReductionTerm3 = ReductionTerm4 = 0;
			}
		}

		void UpdateBinaryPolynomial()
		{
			if (FFieldType != SB_EC_FIELD_BINARY || FieldDegree <= 0)
				return;
			BigInteger Poly = BigInteger.One.ShiftLeft(FieldDegree).SetBit(0).SetBit(ReductionTerm1);
			if (ReductionTerm2 > 0) Poly = Poly.SetBit(ReductionTerm2);
			if (ReductionTerm3 > 0) Poly = Poly.SetBit(ReductionTerm3);
			Prime = Poly.ToByteArrayUnsigned();
		}

		internal static byte[] Pad(byte[] V, int Len)
		{
			if (V.Length >= Len)
				return V;
			byte[] r = new byte[Len];
			System.Array.Copy(V, 0, r, Len - V.Length, V.Length);
			return r;
		}

		static DerObjectIdentifier OidOf(byte[] Content)
		{
			byte[] Der = new byte[Content.Length + 2];
			Der[0] = 6; Der[1] = (byte)Content.Length;
			System.Array.Copy(Content, 0, Der, 2, Content.Length);
			return (DerObjectIdentifier)Asn1Object.FromByteArray(Der);
		}

		/// <summary>The SB curve code of a named-curve OID; 25088 (custom) when the OID names no known curve.</summary>
		internal static int CurveByOID(byte[] OID)
		{
			if (OID == null || OID.Length == 0 || OID.Length > 127)
				return SB_CURVE_CUSTOM;
			string Name;
			try { Name = ECNamedCurveTable.GetName(OidOf(OID)); }
			catch (System.Exception) { return SB_CURVE_CUSTOM; }
			if (Name == null)
				return SB_CURVE_CUSTOM;
			string Id = OidOf(OID).Id;
			for (int i = 0; i < Core.AlgorithmTables.SB_EC_CURVE_COUNT; i++)
			{
				string Bc = BcCurveName(Core.AlgorithmTables.SB_EC_CURVE_IDS[i]);
				if (Bc != null && ECNamedCurveTable.GetOid(Bc).Id == Id)
					return Core.AlgorithmTables.SB_EC_CURVE_IDS[i];
			}
			return SB_CURVE_CUSTOM;
		}

		/// <summary>BouncyCastle's name of an SB curve code (the first name Core.AlgorithmTables gives it); null when none.</summary>
		internal static string BcCurveName(int Curve)
		{
			int i = System.Array.IndexOf(Core.AlgorithmTables.SB_EC_CURVE_IDS, Curve);
			if (i < 0)
				return null;
			string S = Core.AlgorithmTables.SB_EC_CURVE_NAMES[i];
			string Bc;
			if (S.StartsWith("NIST"))
				Bc = S.Substring(4, 1) + "-" + S.Substring(5);
			else if (S.StartsWith("GOSTCP"))
				Bc = "GostR3410-2001-CryptoPro-" + (S.Substring(6).StartsWith("XCH") ? "Xch" + S.Substring(9) : S.Substring(6));
			else if (S.StartsWith("BRAINPOOL"))
				Bc = "brainpool" + S.Substring(9, 1) + S.Substring(10).ToLowerInvariant();
			else
				Bc = S.ToLowerInvariant();
			return ECNamedCurveTable.GetOid(Bc) != null ? Bc : null;
		}
	}

	public class EElECDomainParametersError : SBBaseClasses.ESecureBlackboxError
	{
		public EElECDomainParametersError(string AMessage) : base(AMessage) { }
	}
}
