/*
 * Names the three web upload actions: idle, upload and reset.
 */
namespace nsoftware.IPWorks {

	public enum WebuploadActions {
		webuploadIdle = 0,
		webuploadUpload = 1,
		webuploadReset = 2
	}

}
