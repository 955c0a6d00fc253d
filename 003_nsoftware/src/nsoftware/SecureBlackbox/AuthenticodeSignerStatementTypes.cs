namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Statement types valued 0 to 2, with acsUnknown as zero.
	/// </summary>
	public enum AuthenticodeSignerStatementTypes {
		acsUnknown,
		acsIndividual,
		acsCommercial
	}
}
