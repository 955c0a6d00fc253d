/*
 * Lists the SMTP actions as members numbered 0 to 9, with idle at zero.
 */
namespace nsoftware.IPWorks {

	public enum SmtpActions {
		smtpIdle = 0,
		smtpConnect = 1,
		smtpDisconnect = 2,
		smtpSend = 3,
		smtpResetHeaders = 4,
		smtpExpand = 5,
		smtpVerify = 6,
		/// <summary>
		/// The three terminal-delivery variants take 7 to 9, after the general actions.
		/// </summary>
		smtpSendToTerminalAndEmail = 7,
		smtpSendToTerminalOrEmail = 8,
		smtpSendToTerminalOnly = 9
	}

}
