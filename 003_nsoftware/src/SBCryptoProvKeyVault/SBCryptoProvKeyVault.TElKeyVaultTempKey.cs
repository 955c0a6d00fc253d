/*
 * Holds a key's algorithm, size or curve, and raw bytes. One constructor is for KeyAlgorithmRsa
 * keys: it takes a bit count and sets an empty curve. The other is for KeyAlgorithmEc keys: it
 * takes a curve name and sets zero bits.
 */
using SBBufferUtils;
using SBStrUtils;
using SBUtils;

namespace SBCryptoProvKeyVault
{
	internal class TElKeyVaultTempKey
	{
		private const int KeyAlgorithmRsa = 29697;

		private const int KeyAlgorithmEc = 29701;

		protected internal int FAlgorithm;

		protected internal int FBits;

		protected internal string FCurve;

		protected internal byte[] FData;

		public TElKeyVaultTempKey(int Bits, byte[] Data)
		{
			FAlgorithm = KeyAlgorithmRsa;
			FBits = Bits;
			FCurve = SBStrUtils.__Global.EmptyString;
			FData = SBBufferUtils.__Global.CloneArray(Data);
		}

		public TElKeyVaultTempKey(string Curve, byte[] Data)
		{
			FAlgorithm = KeyAlgorithmEc;
			FBits = 0;
			FCurve = Curve;
			FData = SBBufferUtils.__Global.CloneArray(Data);
		}
		
		/// <summary>
		/// Releases the curve and the data; Algorithm and Bits keep their values.
		/// </summary>
		public void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FCurve);
			SBUtils.__Global.ReleaseArray(ref FData);
		}
		
		public int Algorithm
		{
			get
			{
				return FAlgorithm;
			}
		}
		
		public int Bits
		{
			get
			{
				return FBits;
			}
		}

		public string Curve
		{
			get
			{
				return FCurve;
			}
		}
		
		public byte[] Data
		{
			get
			{
				return FData;
			}
		}
	}
}
