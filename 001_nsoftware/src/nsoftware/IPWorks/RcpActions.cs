/*
 * Names the three RCP actions: idle, get file and put file.
 */
namespace nsoftware.IPWorks {

	public enum RcpActions {
		rcpIdle = 0,
		rcpGetFile = 1,
		rcpPutFile = 2
	}

}
