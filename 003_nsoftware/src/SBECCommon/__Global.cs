// Written from its callers (the built-in EC and GOST 34.10-2001 keys, SBECDSA): the SBECCommon unit's __Global is absent from
// the first commit. Only the members called: field elements from buffers, the SEC 1 point encodings (uncompressed 04, compressed
// 02/03, hybrid 06/07) with the callers' two-pass size convention, and key validation, over BouncyCastle's curve arithmetic.
using Org.BouncyCastle.Math.EC;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBECCommon
{
	public class __Global
	{
		/// <summary>The SB curve code of a named-curve OID; 25088 (custom) when it names no known curve.</summary>
		public static int GetCurveByOID(byte[] OID)
		{
			return TElECDomainParameters.CurveByOID(OID);
		}

		/// <summary>The OID of an SB curve code (its content bytes); empty when the code names no known curve.</summary>
		public static byte[] GetOIDByCurve(int Curve)
		{
			string Name = TElECDomainParameters.BcCurveName(Curve);
			if (Name == null)
				return new byte[0];
			byte[] Der = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetOid(Name).GetEncoded();
			return SBBufferUtils.__Global.CloneArray(Der, 2, Der.Length - 2);
		}

		/// <summary>Loads the big-endian field element in Buffer into A (reduced modulo P for a prime field).</summary>
		public static void BufferToFieldElement(byte[] Buffer, ref SBMath.TLInt A, SBMath.TLInt P)
		{
			SBMath.__Global.PointerToLInt(ref A, Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>
		/// Encodes the point (X, Y) of the curve: compressed (02/03 || X) when Compress, hybrid (06/07 || X || Y) when Hybrid,
		/// otherwise 04 || X || Y, coordinates padded to the field length. When Size is too small, only Size is set.
		/// </summary>
		public static bool PointToBuffer(byte[] X, byte[] Y, TElECDomainParameters DomainParams, ref byte[] Buffer, ref int Size, bool Compress, bool Hybrid)
		{
			int Len = DomainParams.FieldLength;
			int Need = Compress && !Hybrid ? 1 + Len : 1 + 2 * Len;
			if (Size < Need)
			{
				Size = Need;
				return false;
			}
			byte[] XP = TElECDomainParameters.Pad(SBBufferUtils.__Global.TrimLeadingZeros(X), Len);
			byte[] YP = TElECDomainParameters.Pad(SBBufferUtils.__Global.TrimLeadingZeros(Y), Len);
			byte Prefix = 4;
			if (Compress || Hybrid)
			{
				ECPoint Pt = DomainParams.BcCurve().CreatePoint(new BigInteger(1, XP), new BigInteger(1, YP));
				byte[] Enc = Pt.GetEncoded(true);
				Prefix = (byte)(Enc[0] + (Hybrid ? 4 : 0));
			}
			Buffer[0] = Prefix;
			System.Array.Copy(XP, 0, Buffer, 1, Len);
			if (Need > 1 + Len)
				System.Array.Copy(YP, 0, Buffer, 1 + Len, Len);
			Size = Need;
			return true;
		}

		/// <summary>
		/// Decodes a point encoding into its coordinates, each the field length. When XSize or YSize is too small, only the
		/// sizes are set; both are 0 when Buffer is no point of the curve.
		/// </summary>
		public static bool BufferToPoint(byte[] Buffer, TElECDomainParameters DomainParams, ref byte[] X, ref int XSize, ref byte[] Y, ref int YSize)
		{
			ECPoint Pt;
			try
			{
				ECCurve C = DomainParams.BcCurve();
				byte[] Enc = SBBufferUtils.__Global.CloneArray(Buffer);
				if (Enc.Length > 0 && (Enc[0] == 6 || Enc[0] == 7))
					Enc[0] = 4;
				Pt = C.DecodePoint(Enc).Normalize();
			}
			catch (System.Exception)
			{
				XSize = 0;
				YSize = 0;
				return false;
			}
			int Len = DomainParams.FieldLength;
			if (XSize < Len || YSize < Len)
			{
				XSize = Len;
				YSize = Len;
				return false;
			}
			System.Array.Copy(TElECDomainParameters.Pad(Pt.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), Len), X, Len);
			System.Array.Copy(TElECDomainParameters.Pad(Pt.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), Len), Y, Len);
			XSize = Len;
			YSize = Len;
			return true;
		}

		/// <summary>
		/// True when Q = (QX, QY) is a point of the curve of order N and, when a private key D is given, Q = D*G.
		/// </summary>
		public static bool ValidateKey(TElECDomainParameters DomainParams, byte[] D, byte[] QX, byte[] QY)
		{
			try
			{
				ECCurve C = DomainParams.BcCurve();
				ECPoint Q = C.ValidatePoint(new BigInteger(1, QX), new BigInteger(1, QY));
				BigInteger N = new BigInteger(1, DomainParams.N);
				if (!Q.Multiply(N).IsInfinity)
					return false;
				if (D != null && D.Length > 0)
				{
					BigInteger d = new BigInteger(1, D);
					if (d.SignValue <= 0 || d.CompareTo(N) >= 0)
						return false;
					ECPoint G = C.ValidatePoint(new BigInteger(1, DomainParams.X), new BigInteger(1, DomainParams.Y));
					return G.Multiply(d).Normalize().Equals(Q);
				}
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
	}
}
