/*
 * Names the three web form actions: idle, submit and reset.
 */
namespace nsoftware.IPWorks {

	public enum WebformActions {
		webformIdle = 0,
		webformSubmit = 1,
		webformReset = 2
	}

}
