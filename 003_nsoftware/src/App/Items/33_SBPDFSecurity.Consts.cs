namespace App.Items
{
	/// <summary>Specifies the initial size estimation strategy.</summary>
	[FormatDescriptor("PDFSignatureSizeEstimationStrategy")]
	public class PdfSignatureSizeEstimationStrategy
	{
		/// <summary>
		/// These are plain codes starting at 0.
		/// </summary>
		public const int Fixed = 0;
		public const int Estimated = 1;
		/// <summary>Generate a test signature upon the estimation and measure its actual size.</summary>
		public const int Measured = 2;
		public const int Adaptive = 3;
	}
}
