/*
 * Names the two states of an HTML mailer action: idle at zero and send at one.
 */
namespace nsoftware.IPWorks {

	public enum HtmlmailerActions {
		htmlmailerIdle = 0,
		htmlmailerSend = 1
	}

}
