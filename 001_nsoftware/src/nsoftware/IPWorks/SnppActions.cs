/*
 * Lists the SNPP actions as members numbered 0 to 4, with idle at zero.
 */
namespace nsoftware.IPWorks {

	public enum SnppActions {
		snppIdle = 0,
		snppConnect = 1,
		snppDisconnect = 2,
		snppSend = 3,
		snppReset = 4
	}

}
