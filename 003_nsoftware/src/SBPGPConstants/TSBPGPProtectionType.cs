namespace SBPGPConstants
{
	/// <summary>
	/// Protection levels the unit's constants name (absent from the first commit, written from SBPGPConstants/Unit.cs).
	/// </summary>
	public enum TSBPGPProtectionType
	{
		ptNone,
		ptLow,
		ptNormal,
		ptHigh
	}
}
