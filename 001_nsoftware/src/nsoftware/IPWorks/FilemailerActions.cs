/*
 * Names the two states of a file mailer action: idle at zero and send at one.
 */
namespace nsoftware.IPWorks {

	public enum FilemailerActions {
		filemailerIdle = 0,
		filemailerSend = 1
	}

}
