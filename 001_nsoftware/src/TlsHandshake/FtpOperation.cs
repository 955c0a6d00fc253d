/*
 * Holds one queued FTP action with its arguments and runs it later: a Queue method stores the
 * arguments and sets pendingAction, then RunAsync reads and clears that action, awaits the
 * matching FtpSession call and resets the shared sync handle. The channel field is shared by the
 * read, write and finish actions, so queuing a second action before RunAsync overwrites the first.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
	class FtpOperation {
		const int ActionNone = 0;
		const int ActionChangeDirectory = 1;
		const int ActionTransfer = 2;
		const int ActionWrite = 3;
		const int ActionFinish = 4;
		FtpSession session;
		object handle;

		public FtpOperation(FtpSession owner, object syncHandle) {
			session = owner;
			handle = syncHandle;
		}

		int pendingAction;
		int channel;
		bool transferFlag;
		long transferOffset;
		long writePosition;

		CancellationToken GetCancellationToken() {
			return session._NRH();
		}

		string firstPath = "";
		string secondPath = "";
		byte[] writeData = LicenseChecker.Empty;
		string transferOption = "";

		public async Task RunAsync() {
			int action;
			// Clearing pendingAction before the await makes IsIdle report true while the session
			// call is still running.
			action = pendingAction;
			pendingAction = ActionNone;

			// The change-directory action awaits session.ReadAsync on the stored channel;
			// ActionNone matches no case and falls straight to the reset.
			switch (action) {
				case ActionChangeDirectory:
					await session.ReadAsync(channel, GetCancellationToken()).ConfigureAwait(false);
					break;
				case ActionTransfer:
					await session.UploadFileAsync(firstPath, secondPath, transferFlag, transferOffset, transferOption).ConfigureAwait(false);
					break;
				case ActionWrite:
					await session.WriteBlockAsync(channel, writePosition, writeData, GetCancellationToken()).ConfigureAwait(false);
					break;
				case ActionFinish:
					await session.FlushAsync(channel, GetCancellationToken()).ConfigureAwait(false);
					break;
			}
			// Reached only when the awaited call finishes without throwing; after ActionNone it
			// runs immediately.
			NetworkHelpers.ResetHandle(handle);
		}

		public bool IsIdle() {
			return pendingAction == ActionNone;
		}

		public void QueueChangeDirectory(int targetChannel) {
			channel = targetChannel;
			pendingAction = ActionChangeDirectory;
		}

		public void QueueTransfer(string first, string second, bool flag, long offset, string option) {
			firstPath = first;
			secondPath = second;
			transferFlag = flag;
			transferOffset = offset;
			transferOption = option;
			pendingAction = ActionTransfer;
		}

		public void QueueWrite(int targetChannel, long position, byte[] data) {
			channel = targetChannel;
			writePosition = position;
			writeData = data;
			pendingAction = ActionWrite;
		}

		public void QueueFinish(int targetChannel) {
			channel = targetChannel;
			pendingAction = ActionFinish;
		}
	}
}
