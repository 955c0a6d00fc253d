namespace SBOfficeCommon
{
	/// <summary>
	/// The office units' error codes (absent from the first commit; named by the DataSpaces version record): the codes
	/// of SBOfficeConstants' binary-core error descriptions, which begin at 733953 ("Output buffer too small").
	/// </summary>
	public enum TSBOfficeError : int
	{
		FailedToReadValue = 733954,
		NoStream = 733956,
		IndexOutOfBounds = 733187,
		InvalidPersistDirectoryEntry = 733211,
		InvalidDataSpacesFeatureIdentifier = 733958,
		InvalidDataSpacesReaderVersion = 733959,
	}
}
