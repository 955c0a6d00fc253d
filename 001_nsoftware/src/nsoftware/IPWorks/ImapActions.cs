/*
 * Lists the IMAP actions as members numbered 0 to 25, with idle at zero.
 */
namespace nsoftware.IPWorks {

	public enum ImapActions {
		/// <summary>
		/// Each value is explicit, so any code that keeps these as ints depends on the numbers
		/// staying fixed, not on the order in which they are declared.
		/// </summary>
		imapIdle = 0,
		imapNoop = 1,
		imapConnect = 2,
		imapDisconnect = 3,
		imapSelectMailbox = 4,
		imapExamineMailbox = 5,
		imapCreateMailbox = 6,
		imapDeleteMailbox = 7,
		imapRenameMailbox = 8,
		imapSearchMailbox = 9,
		imapAppendToMailbox = 10,
		imapCopyToMailbox = 11,
		imapCheckMailbox = 12,
		imapExpungeMailbox = 13,
		imapCloseMailbox = 14,
		imapListMailboxes = 15,
		imapListSubscribedMailboxes = 16,
		imapSubscribeMailbox = 17,
		imapUnsubscribeMailbox = 18,
		imapGetMessageInfo = 19,
		imapGetMessageHeaders = 20,
		imapGetMessageText = 21,
		imapGetMessagePart = 22,
		/// <summary>
		/// The three flag actions sit together at 23, 24 and 25.
		/// </summary>
		imapResetMessageFlags = 23,
		imapSetMessageFlags = 24,
		imapUnsetMessageFlags = 25
	}

}
