namespace SBPGPUtils
{
	/// <summary>Kind of a PGP signature in a message.</summary>
	public enum TSBPGPSignatureType
	{
		stNormal,
		stOnePass,
		stDetached,
		stCleartext
	}
}
