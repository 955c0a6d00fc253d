/*
 * Sends an object in numbered pieces that can resume, keeping progress in shared fields:
 * hostBuffer holds a token, resetCounter the next piece number, StartByte the byte offset and
 * resumeParts a list of "number;tag" entries. PageSyncAsync gets or reuses the token, may rebuild
 * resumeParts from a listing, may stage the content to a temp file, reads the content, then calls
 * SetAclAsync and resets the fields. UpdateETagAsync sends one piece with the token and counter,
 * records its ETag and moves both counters forward. InvalidateAsync drops the token, and
 * WriteEntryAsync sends the content without pieces.
 */
using System;

namespace TlsHandshake {
	internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary {
		private async System.Threading.Tasks.Task PageSyncAsync (string key, long size)
		{
			TextBuffer buffer = new TextBuffer ();
			bool hasPending = false;
			try {
				EnableRequestLog = true;
				ClearLogBuffers ();
				// An empty hostBuffer means there is no token yet, so one is fetched, the key is
				// stored and numbering starts at 1.
				if (hostBuffer.GetLength () <= 0) {
					hostBuffer.Append (await this.GetObjectTextAsync (key)
						.ConfigureAwait (false));
					regionBuffer2.Append (key);
					resetCounter = 1;
				}
				else if ((providerIndex == OperationSync || providerIndex == OperationArchive) && resumeParts.GetCount () == 0) {
					Common.ObjectList entries = new Common.ObjectList ();
					TextBuffer pendingKeys = new TextBuffer ();
					// The listing repeats until pendingKeys comes back empty, gathering every
					// entry into one list.
					do {
						await this.SendWithRetryAsync (key, hostBuffer.GetText (), -1, false,
							entries, pendingKeys).ConfigureAwait (false);
					} while (pendingKeys.GetLength () > 0);
					// Each entry is stored in the same "number;tag" form UpdateETagAsync uses,
					// with quotes trimmed: sequence 3 and title "\"ab\"" give "3;ab".
					for (int i7 = 0; i7 < entries.Count; i7++) {
						T2 entry = (T2)entries[i7];
						resumeParts.Add (entry.GetSequence ().ToString () + ";" + StringUtil.TrimChars (
							(entry.GetTitle ()), '"'));
					}
				}

				// Reading is skipped once StartByte reaches size; with size 100 and StartByte 100
				// the code goes straight to SetAclAsync.
				if (StartByte < size) {
					if ((size > 0 || OutputStream != null) && (HasEncryptionSettings () || IsCompressed ())) {
						GenerateTempPath (buffer);

						await this.TransferToStreamAsync (buffer.GetText (), true, contentBytes, OutputStream).ConfigureAwait (false);
						hasPending = true;

						// The staged file can differ in length from the source, so size is taken
						// again from the file.
						size = GetFileSizeOrZero (buffer.GetText ());
					}
					// cacheKeyBuffer supplies the key for the URL in UpdateETagAsync and is
					// cleared in finally.
					cacheKeyBuffer.Append (key);
					await this.ReadFileChunkAsync (size, contentBytes, buffer.GetText ()).ConfigureAwait (false);
				}

				// The resume fields are reset only after SetAclAsync succeeds; if an exception is
				// thrown they keep their values.
				await this.SetAclAsync (key, hostBuffer.GetText ()).ConfigureAwait (false);
				StartByte = 0;
				resetCounter = 0;
				hostBuffer.Clear ();
				regionBuffer2.Clear ();
			}
			finally {
				EnableRequestLog = false;
				cacheKeyBuffer.Clear ();
				if (hasPending) DeleteFileQuietly (buffer.GetText ());
				ClearState ();
			}
		}

		private async System.Threading.Tasks.Task WriteEntryAsync (
			string key,
			int version, bool hasMd5)
		{
			EnsureSourceReadable ();
			TextBuffer buffer = new TextBuffer ();
			bool wasWritten = false;
			long remaining = GetRemainingLength (contentBytes);
			if ((remaining > 0 || OutputStream != null) && (HasEncryptionSettings () || IsCompressed ())) {
				GenerateTempPath (buffer);
				await this.TransferToStreamAsync (buffer.GetText (), true,
					contentBytes, OutputStream).ConfigureAwait (false);
				wasWritten = true;
				// When encryption or compression settings apply, the length becomes the size of
				// the staged temp file.
				remaining = GetFileSizeOrZero (buffer.GetText ());
			}
			try {
				BeginProgressScope (remaining);
				if (hasMd5) {
					TextBuffer md5Buffer = new TextBuffer ();
					await this.SendRequestAsync ("md5", buffer.GetText (), null, true,
									 md5Buffer).ConfigureAwait (false);
					SetRequestHeader ("Content-MD5", md5Buffer.GetText ());
				}
				await this.SendRequestAsync ("sha256", buffer.GetText (), null, false,
								 contentHash).ConfigureAwait (false);
				// A true result sends contentBytes in one WriteBufferAsync call; otherwise
				// DownloadFileAsync runs with an empty string.
				if (await this.CheckDestinationAsync (buffer.GetText ()).ConfigureAwait (false)) {
					await this.WriteBufferAsync (key, version, contentBytes.GetData (),
						contentBytes.GetLength (), true).ConfigureAwait (false);
				}
				else
					await this.DownloadFileAsync (key, version, "").ConfigureAwait (false);
			}
			finally {
				EndProgressScope ();
				if (wasWritten) DeleteFileQuietly (buffer.GetText ());
				EnableRequestLog = false;
				ClearState ();
			}
		}

		private async System.Threading.Tasks.Task InvalidateAsync (string key)
		{
			TextBuffer uploadId = new TextBuffer ();
			try
			{
				if (hostBuffer.GetLength () > 0) {
					// The token is copied before the fields are cleared, so the state is reset
					// even if PutObjectAsync then throws MailException, which is swallowed.
					uploadId.CopyFrom (hostBuffer);
					hostBuffer.Clear ();
					regionBuffer2.Clear ();
					resetCounter = 0;
					StartByte = 0;
					resumeParts.Clear ();
					await this.PutObjectAsync (key, uploadId.GetText ()).ConfigureAwait (false);
				}
			}
			catch (MailException)
			{
			}
		}

		public async System.Threading.Tasks.Task UpdateETagAsync (BinaryBuffer data)
		{
			try {
				TextBuffer url = new TextBuffer ();
				BuildBaseUrl (BucketName.GetText (), cacheKeyBuffer.GetText (), url);
				SetExtraHeaderInt (PartNumberParam, resetCounter);
				SetExtraHeader (UploadIdParam, hostBuffer.GetText ());
				if (allowRedirect) {
					TextBuffer md5Buffer = new TextBuffer ();
					await this.SendRequestAsync ("md5", "", data, true,
									 md5Buffer).ConfigureAwait (false);
					SetRequestHeader ("Content-MD5", md5Buffer.GetText ());
				}
				await this.SendRequestAsync ("sha256", "", data, false, contentHash).ConfigureAwait (false);
				await this.WriteBufferAsync (url.GetText (), 5,
								 data.GetBytes (),
								 data.GetLength (), true).ConfigureAwait (false);
				// Piece 2 with ETag "\"ab\"" gives "2;ab".
				defaultBucket = resetCounter.ToString () + ";" + StringUtil.TrimChars (FindHeaderValue ("ETag"), '"');
				if (providerIndex == OperationSync || providerIndex == OperationArchive) {
					resumeParts.Add (defaultBucket);
				}
				StartByte += data.GetLength ();
				resetCounter = resetCounter + 1;
			}
			finally {
				ClearState ();
			}
		}
	}
}
