namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Same three names and values as AuthenticodeSignerStatementTypes.
	/// </summary>
	public enum AuthenticodeStatementTypes {
		acsUnknown,
		acsIndividual,
		acsCommercial
	}
}
