namespace SBUniversalCertStorageEx
{
	/// <summary>
	/// Messages used by the extended certificate storage unit.
	/// </summary>
	public class __Global
	{
		/// <summary>
		///  Unsupported certificate algorithm.
		/// </summary>
		public const string SUnsupportedCertAlgorithm = @"Unsupported certificate algorithm";

	}

	/// <summary>
	/// Empty subclass that lets callers import these messages with a static using.
	/// </summary>
	public class Unit : __Global
	{
		// zero-length unit
	}
}
