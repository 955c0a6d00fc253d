// Written from its caller (the SSH client's Diffie-Hellman key exchange): a random long integer.
namespace SBRandom
{
	public partial class __Global
	{
		/// <summary>A random value of Digits 32-bit digits.</summary>
		public static void SBRndGenerateLInt(ref SBMath.TLInt A, int Digits)
		{
			byte[] b = new byte[Digits * 4];
			SBRndGenerate(b, 0, b.Length);
			for (int i = 0; i < Digits; i++)
				A.Digits[i] = System.BitConverter.ToUInt32(b, i * 4);
			A.Length = Digits;
		}
	}
}
