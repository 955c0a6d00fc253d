namespace App.Items
{
	/// <summary>Describes types of PAdES signatures denoted by the PDF file format.</summary>
	[FormatDescriptor("PAdESSignatureLevels")]
	public class PAdESSignatureLevels
	{
		/// <summary>
		/// Values 5 to 8 have only generic names. The named baseline levels run from 0 to 4.
		/// </summary>
		public const int Baseline = 0;
		public const int BaselineB = 1;
		public const int BaselineT = 2;
		public const int BaselineLt = 3;
		public const int BaselineLta = 4;
		public const int Level5 = 5;
		public const int Level6 = 6;
		public const int Level7 = 7;
		public const int Level8 = 8;
	}
}
