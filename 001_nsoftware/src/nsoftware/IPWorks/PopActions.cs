/*
 * Lists the POP actions as members numbered 0 to 5, with idle at zero.
 */
namespace nsoftware.IPWorks {

	public enum PopActions {
		popIdle = 0,
		popConnect = 1,
		popDisconnect = 2,
		popRetrieve = 3,
		popDelete = 4,
		popReset = 5
	}

}
