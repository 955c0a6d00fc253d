/*
 * Mailbox-level IMAP operations for a partial client class. Most public methods first await
 * FetchMessageAsync with one or more stage values, store their arguments in shared properties such
 * as TransferFile, MessageSet and SearchCriteria, and then check those properties against the
 * current Action, throwing MailException on a disallowed combination. SearchMessagesAsync reads
 * the current mailbox option, selects it and hands a COPY or UID COPY command to RunSearchAsync.
 * SetProfile sets clientId and fetchItems, and a clientId containing "gmail" turns on the X-GM-*
 * handling in LoginAsync, ListFoldersAsync and AppendGmailArguments.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;

namespace TlsHandshake
{
internal partial class ImapClient : TransferSession, IMailSession
{

	/// <summary>
	/// Awaits the noop, capability and list stages in that order, then stores the arguments so the
	/// checks see the new values. An empty TransferFile fails only for the save-to-file and
	/// load-from-file actions, while an empty message set fails for every action.
	/// </summary>
	public virtual async Task AuthenticateAsync(string fileName, string messageSet)
	{
		await FetchMessageAsync(StageNoop).ConfigureAwait(false);
		await FetchMessageAsync(StageCapability).ConfigureAwait(false);
		await FetchMessageAsync(StageList).ConfigureAwait(false);
		TransferFile = fileName;
		MessageSet = messageSet;
		if (TransferFile == "" && (Action == ActionSaveToFile || Action == ActionLoadFromFile)) {
			throw new MailException(ErrorTransferFileRequired, "TransferFile must be set with this Action.");
		}
		if (MessageSet.Length == 0) {
			throw new MailException(FetchSizeReply, "MessageSet cannot be empty for this Action.");
		}
	}

	/// <summary>
	/// The single TransferFile and MessageSet must be empty here. Each file name is then checked
	/// against each message set, so two files and three sets run the inner body six times.
	/// </summary>
	public async System.Threading.Tasks.Task CopyMessagesAsync(string[] fileNames, string[] messageSets, System.Threading.CancellationToken cancellationToken)
	{
		await FetchMessageAsync(StageNoop).ConfigureAwait(false);
		await FetchMessageAsync(StageCapability).ConfigureAwait(false);
		await FetchMessageAsync(StageList).ConfigureAwait(false);
		TransferFiles = fileNames;
		MessageSets = messageSets;
		if (TransferFile.Length != 0) {
			throw new MailException(ErrorTransferFileNotAllowed, "TransferFile must be empty with this Action.");
		}
		if (MessageSet.Length != 0) {
			throw new MailException(ErrorMessageSetNotAllowed, "MessageSet must be empty with this Action.");
		}
		foreach (var transferImap in TransferFiles) {
			foreach (var iMap in MessageSets) {
				if (transferImap == "" && (Action == ActionSaveToFile || Action == ActionLoadFromFile)) {
					throw new MailException(ErrorTransferFileRequired, "TransferFile must be set with this Action.");
				}
				if (iMap.Length == 0) {
					throw new MailException(FetchSizeReply, "MessageSet cannot be empty for this Action.");
				}
			}
		}
	}

	/// <summary>
	/// Clearing MessageSet keeps a value from an earlier call from carrying over; only the data
	/// string is required.
	/// </summary>
	public async System.Threading.Tasks.Task SelectFolderAsync(string data, System.Threading.CancellationToken cancellationToken)
	{
		await FetchMessageAsync(StageNoop).ConfigureAwait(false);
		await FetchMessageAsync(StageCapability).ConfigureAwait(false);
		await FetchMessageAsync(StageList).ConfigureAwait(false);
		TransferData = data;
		MessageSet = "";
		if (TransferData == "") {
			throw new MailException(ErrorTransferDataRequired, "TransferData must not be empty for this Action.");
		}
	}

	/// <summary>
	/// Stores every argument without any validation once the three stages complete.
	/// </summary>
	public async Task AppendMessageAsync(byte[] data, string fetchedData, string messageSet, string destinations, bool[] flags, CancellationToken cancellationToken)
	{
		await FetchMessageAsync(StageNoop).ConfigureAwait(false);
		await FetchMessageAsync(StageCapability).ConfigureAwait(false);
		await FetchMessageAsync(StageList).ConfigureAwait(false);
		TransferDataB = data;
		FetchedData = fetchedData;
		MessageSet = messageSet;
		Destinations = destinations;
		TransferFlags = flags;
	}

	public async System.Threading.Tasks.Task StoreFlagsAsync(int mode, string field, string messageSet, System.Threading.CancellationToken cancellationToken)
	{
		await FetchMessageAsync(StageNoop).ConfigureAwait(false);
		await FetchMessageAsync(StageCapability).ConfigureAwait(false);
		await FetchMessageAsync(StageList).ConfigureAwait(false);
		FetchMode = mode;
		FetchSpecialField = field;
		MessageSet = messageSet;
	}

	/// <summary>
	/// Awaits only the noop stage before storing the count and field and clearing MessageSet.
	/// </summary>
	public async System.Threading.Tasks.Task FetchPartAsync(int count, string field, System.Threading.CancellationToken cancellationToken)
	{
		await FetchMessageAsync(StageNoop).ConfigureAwait(false);
		MessageCount = count;
		FetchSpecialField = field;
		MessageSet = "";
	}

	private async System.Threading.Tasks.Task SearchAsync(string flags, string messageSet, bool clearFlags)
	{
		await FetchMessageAsync(StageNoop).ConfigureAwait(false);
		FlagList = flags;
		MessageSet = messageSet;
		ClearFlagList = clearFlags;
	}

	/// <summary>
	/// Connects first; only connect and disconnect pass, and any other action throws with a name
	/// built by GetActionName.
	/// </summary>
	public override async System.Threading.Tasks.Task NotifyProgressAsync(int action, string actionName, CancellationToken cancellationToken)
	{
		await EnsureConnectedAsync().ConfigureAwait(false);
		switch (action) {
			case ActionConnect:
			case ActionDisconnect:
				break;
			default:
				throw new MailException(ErrorActionNotSupported, "The " + GetActionName(actionName) + " Action is not supported with STARTTLS.");
		}
	}

	public async System.Threading.Tasks.Task LoginAsync(string fileName, string messageSet, string criteria)
	{
		await FetchMessageAsync(StageSearch).ConfigureAwait(false);
		TransferFile = fileName;
		MessageSet = messageSet;
		SearchCriteria = criteria;
		// Under a gmail profile, a non-empty raw query together with non-empty criteria makes this call throw.
		if (clientId.Contains("gmail") && gmailRawQuery.Length > 0 && !string.IsNullOrEmpty(criteria)) {
			throw new MailException(ErrorConflictingCriteria, "Extended search criteria (X-GM-RAW) and criteria cannot be used at the same time.");
		}
	}

	public virtual async System.Threading.Tasks.Task ListFoldersAsync(string fileName, string messageSet, string criteria)
	{
		await FetchMessageAsync(StageSearch).ConfigureAwait(false);
		TransferFile = fileName;
		MessageSet = messageSet;
		SearchCriteria = criteria;
		if (clientId.Contains("gmail") && gmailRawQuery.Length > 0 && !string.IsNullOrEmpty(criteria)) {
			throw new MailException(ErrorConflictingCriteria, "Extended search criteria (X-GM-RAW) and criteria cannot be used at the same time.");
		}
		// Runs after the gmail conflict check, so the conflict error is reported when both
		// conditions hold.
		if (IsInvalidCriteria(criteria)) {
			throw new MailException(ErrorInvalidCriteria, "Invalid search criteria.");
		}
	}

	public virtual async System.Threading.Tasks.Task SearchMessagesAsync(string mailbox, string number, string subject, string from, string to, 
		long size, string folder, string sender, string recipient)
	{
		// Starts as COPY and becomes "UID COPY" when the current mailbox differs,
		// case-insensitively, from the argument: with current "INBOX", a mailbox of "inbox" keeps
		// COPY, while "Archive" gives UID COPY and, if SendReaderMode is set, sends "A1 READER"
		// before selecting.
		var cmd = "COPY";
		var currentMailbox = await base.ProcessOptionAsync(ConfigEntry.CurrentMailbox).ConfigureAwait(false);
		if (string.IsNullOrEmpty(currentMailbox)) {
			throw new MailException(ErrorNoMailbox, NoMailboxMessage);
		}
		try {
			if (!string.IsNullOrEmpty(currentMailbox)) {
				if (StringUtil.EqualsIgnoreCase(currentMailbox, mailbox)) {
					await SelectMailboxAsync().ConfigureAwait(false);
				} else {
					cmd = "UID " + cmd;
					if (SendReaderMode) {
						await SendLineAsync("A1 READER").ConfigureAwait(false);
					}
					await SelectMailboxAsync().ConfigureAwait(false);
				}
			}
		} finally {
		}
		await RunSearchAsync(mailbox, number, subject, from, to, size, folder, sender, recipient, cmd).ConfigureAwait(false);
	}

	public virtual async System.Threading.Tasks.Task UploadMessageAsync(string mailbox, long number, string part, string contentType, string charset, 
		string encoding, string fileName, string data, string tag)
	{
		// The number becomes text by concatenation (42 gives "42"), and -1 is passed as the size.
		await SearchMessagesAsync(mailbox, number + "", part, contentType, charset, -1L, encoding, fileName, data).ConfigureAwait(false);
	}

	public virtual async System.Threading.Tasks.Task FetchRangeAsync(int first, int last, string sortCriteria)
	{
		// With first 5 and last 9, FetchRange becomes "5 to 9" and cmd "5:9", so sort criteria
		// "ARRIVAL" sends "UID SORT (ARRIVAL) UTF-8 5:9"; a last of zero or below leaves just "5".
		FetchRange = Convert.ToString(first);
		if (last > 0) {
			FetchRange = FetchRange + " to " + Convert.ToString(last);
		}
		FetchLastNMessages = Environment.NewLine + sortCriteria;

		var cmd = first + ((last > 0) ? (":" + last) : String.Empty);

		var resp = await SendCommandAsync("UID SORT (" + sortCriteria + ") UTF-8 " + cmd).ConfigureAwait(false);
	}

	private byte[] EnsureNonEmptyBody(byte[] data)
	{
		// Decodes the bytes and treats null or NIL as empty text; non-empty text returns the same
		// array, otherwise LicenseChecker.Empty is returned.
		if (!NullIfNil(DecodeBytes(data)).Equals("")) {
			return data;
		}
		return LicenseChecker.Empty;
	}

	private string NullIfNil(string value)
	{
		// Any casing of NIL, such as "nil" or "Nil", maps to the empty string, as does null.
		if (value != null && !StringUtil.EqualsIgnoreCase(value, "NIL")) {
			return value;
		}
		return "";
	}

	public long GetNextUid()
	{
		return GetMessageSize();
	}

	/// <summary>
	/// A profile containing "gmail" anywhere selects fetch items with Gmail message id, thread id
	/// and labels; an empty profile selects the standard items, and any other value throws error
	/// 202.
	/// </summary>
	public void SetProfile(string profile)
	{
		clientId = profile;
		if (clientId.Contains("gmail")) {
			fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
			return;
		}
		if (StringUtil.IsEmpty(clientId)) {
			fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			return;
		}
		throw new MailException(202, "Invalid Profile value: " + profile);
	}

	private string AppendGmailArguments(string criteria)
	{
		// Each non-empty value is appended with one separating space, added only when criteria is
		// non-empty and does not already end in a space: "UNSEEN" with raw query "has:attachment"
		// gives UNSEEN X-GM-RAW "has:attachment".
		if (clientId.Contains("gmail")) {
			if (gmailRawQuery.Length > 0) {
				criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-RAW \"" + gmailRawQuery + "\"";
			}
			if (authMethod.Length > 0) {
				// authMethod is sent as the X-GM-MSGID value and authToken as the X-GM-THRID
				// value.
				criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-MSGID " + authMethod;
			}
			if (authToken.Length > 0) {
				criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-THRID " + authToken;
			}
			// One outer parenthesis is stripped from each end of the label text, so "(work home)"
			// yields "work home", while "()" yields an empty string and no X-GM-LABELS term is
			// added.
			string labels = certificate;
			if (labels.StartsWith("(", StringComparison.Ordinal)) {
				labels = StringUtil.Substring(labels, 1);
			}
			if (labels.EndsWith(")", StringComparison.Ordinal)) {
				labels = StringUtil.Substring(labels, 0, labels.Length - 1);
			}
			if (labels.Length > 0) {
				criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-LABELS " + labels;
			}
		}
		// Without a gmail profile the criteria come back unchanged.
		return criteria;
	}

}
}
