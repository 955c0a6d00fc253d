// Written from its caller (SBPKCS12's password-to-key derivation): a member of the SBMath unit's absent __Global.
namespace SBMath
{
	public partial class __Global
	{
		/// <summary>Shifts A left by Digits whole 32-bit digits (A * 2^(32*Digits)).</summary>
		public static void LShiftLeft(ref TLInt A, uint Digits)
		{
			int n = (int)Digits;
			System.Array.Copy(A.Digits, 0, A.Digits, n, A.Length);
			System.Array.Clear(A.Digits, 0, n);
			A.Length += n;
		}
	}
}
