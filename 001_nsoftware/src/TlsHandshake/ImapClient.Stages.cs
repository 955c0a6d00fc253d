/*
 * Drives the IMAP session's stages, most methods passing one numbered or named stage value to
 * FetchMessageAsync. Three methods instead set serverHost to "X-GM-LABELS" and flagValues to
 * loginUser around a single call (MoveAsync, EnableCompressionAsync or StatusAsync). Each resets
 * both fields to empty in finally, so the pair holds only for that call, even if it throws.
 * ParseResponseAsync likewise raises isFlagged only while SortAsync runs, then reads lastError.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {

	internal partial class ImapClient : TransferSession, IMailSession {

		internal async Task RunStep7Async() {
			await FetchMessageAsync(7).ConfigureAwait(false);
		}

		/// <summary>
		/// The label is stored in userName first, so it is in place when the thread stage runs.
		/// </summary>
		internal async Task SetLabelAsync(string label) {
			userName = label;
			await FetchMessageAsync(StageThread).ConfigureAwait(false);
		}

		internal async Task RunStep3Async() {
			await FetchMessageAsync(3).ConfigureAwait(false);
		}

		internal async Task RunStep5Async() {
			await FetchMessageAsync(5).ConfigureAwait(false);
		}

		internal async Task RunNamespaceStageAsync() {
			await FetchMessageAsync(StageNamespace).ConfigureAwait(false);
		}

		internal async Task RunSortStageAsync() {
			await FetchMessageAsync(StageSort).ConfigureAwait(false);
		}

		/// <summary>
		/// Rejects an empty argument before touching any field, then keeps it in loginUser, which
		/// the two header methods below also copy into flagValues.
		/// </summary>
		internal async Task AddLabelsAsync(string labels) {
			if (GetLength(labels) == 0) {
				throw new MailException(LiteralLimit, "Labels should not be empty.");
			}
			loginUser = labels;
			serverHost = "X-GM-LABELS";
			flagValues = loginUser;
			try {
				await MoveAsync(GetReplyTo()).ConfigureAwait(false);
			}
			finally {
				serverHost = "";
				flagValues = "";
			}
		}

		internal async Task ConnectAndSetHeaderAsync() {
			serverHost = "X-GM-LABELS";
			flagValues = loginUser;
			try {
				await EnableCompressionAsync().ConfigureAwait(false);
			}
			finally {
				serverHost = "";
				flagValues = "";
			}
		}

		internal async Task LoginHeaderAsync() {
			serverHost = "X-GM-LABELS";
			flagValues = loginUser;
			try {
				await StatusAsync().ConfigureAwait(false);
			}
			finally {
				serverHost = "";
				flagValues = "";
			}
		}

		internal async Task RunLsubStageAsync() {
			await FetchMessageAsync(StageLsub).ConfigureAwait(false);
		}

		internal async Task RunStatusStageAsync() {
			await FetchMessageAsync(StageStatus).ConfigureAwait(false);
		}

		private static async Task<string> FormatLogAsync(string value) {
			return DateTimeValue.NormalizeDateString(value);
		}

		internal async Task RunTransferStageAsync() {
			await FetchMessageAsync(StageTransfer).ConfigureAwait(false);
		}

		internal async Task RunStep1Async() {
			await FetchMessageAsync(1).ConfigureAwait(false);
		}

		internal async Task<string> ParseResponseAsync() {
			isFlagged = true;
			try {
				await SortAsync(subjectPrefix).ConfigureAwait(false);
				// Finds the second space in lastError; with "a b rest" the spaces sit at 1 and 3,
				// so position 4 goes to SubstringFrom, and fewer than two spaces yields "".
				int index = lastError.IndexOf(" ", StringComparison.Ordinal);
				if (index == -1) {
					return "";
				}
				index = lastError.IndexOf(" ", index + 1, StringComparison.Ordinal);
				if (index == -1) {
					return "";
				}
				return StringUtil.SubstringFrom(lastError, index + 1);
			}
			finally {
				isFlagged = false;
			}
		}
	}
}
