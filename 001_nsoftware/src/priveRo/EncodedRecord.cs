/*
 * Turns two integers, two byte arrays and a trailer into one byte array via YSw, giving each
 * array's length to ml before its bytes.
 */
namespace priveRo
{
	internal sealed class EncodedRecord
	{
		#region Properties

		public byte[] FirstData;
		public byte[] SecondData;
		public int FirstValue = 0;
		public int SecondValue = 0;
		public byte[] Trailer;
		#endregion Properties

		#region Methods

		public byte[] ToBytes()
		{
			YSw obsInc0 = new YSw();
			obsInc0.ml(FirstValue);
			// A null array counts as length zero, so a zero length still goes to ml and no bytes
			// follow.
			int intLen0 = FirstData == null ? 0 : FirstData.Length;
			obsInc0.ml(intLen0);
			if (intLen0 > 0)
			{
				obsInc0.J(FirstData);
			}
			obsInc0.ml(SecondValue);
			int intLen1 = SecondData == null ? 0 : SecondData.Length;
			obsInc0.ml(intLen1);
			if (intLen1 > 0)
			{
				obsInc0.J(SecondData);
			}
			int intLen2 = Trailer == null ? 0 : Trailer.Length;
			obsInc0.ml(intLen2);
			if (intLen2 > 0)
			{
				obsInc0.J(Trailer);
			}
			return obsInc0.u();
		}

		#endregion Methods
	}
}
