/*
 * Names the three TFTP actions: idle, get file and put file.
 */
namespace nsoftware.IPWorks {

	public enum TftpActions {
		tftpIdle = 0,
		tftpGetFile = 1,
		tftpPutFile = 2
	}

}
