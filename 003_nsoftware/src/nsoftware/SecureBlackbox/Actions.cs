namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Six action names valued 0 to 5; default(Actions) is atAdd.
	/// </summary>
	public enum Actions {
		atAdd,
		atKeep,
		atUpdate,
		atDelete,
		atExtract,
		atSkip
	}
}
