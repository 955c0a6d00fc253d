/*
 * Names the three network clock actions, from idle at zero to get-and-set at two.
 */
namespace nsoftware.IPWorks {

	public enum NetclockActions {
		netclockIdle = 0,
		netclockGetTime = 1,
		netclockGetAndSetTime = 2
	}

}
