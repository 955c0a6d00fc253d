/*
 * Lists the encode and decode actions, each aimed at a file or a string, with idle at zero.
 */
namespace nsoftware.IPWorks {

	public enum NetcodeActions {
		netcodeIdle = 0,
		netcodeDecodeToFile = 1,
		netcodeEncodeToFile = 2,
		netcodeDecodeToString = 3,
		netcodeEncodeToString = 4
	}

}
