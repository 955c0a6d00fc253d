/*
 * Lists the MIME actions, with idle at zero and reset at five.
 */
namespace nsoftware.IPWorks {

	public enum MimeActions {
		mimeIdle = 0,
		mimeDecodeFromFile = 1,
		mimeDecodeFromString = 2,
		mimeEncodeToFile = 3,
		mimeEncodeToString = 4,
		mimeResetData = 5
	}

}
