/*
 * Asynchronous steps of the document loader: reading text from a stream in its declared encoding,
 * running the first parse step, saving a built DOM to a file, and forwarding events to a parent
 * reader. Each forwarding method does nothing unless a parent reader is set and the loader is
 * initialized. All of them except ReadCharsAsync also pass the current context.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Common;

namespace TlsHandshake {
	internal partial class DocumentLoader : LicenseChecker {
		private async Task ReadFromStreamAsync(StreamAdapter source) {
			try {
				// The declaration must be read first, because declaredEncoding comes from it and
				// is then used to set the encoding the reader is created with.
				await ReadDeclarationAsync(source).ConfigureAwait(false);
				SetEncoding(declaredEncoding);
				StreamReader reader = Clock.CreateReader(StreamAdapter.GetStream(source), GetEncoding());
				char[] chunk = new char[4096];
				int count;
				// Reads up to 4096 characters per pass and hands only the count actually read to
				// WriteCharsAsync; a count of zero ends the loop.
				while ((count = await reader.ReadAsync(chunk, 0, chunk.Length).ConfigureAwait(false)) > 0) {
					await WriteCharsAsync(chunk, 0, count).ConfigureAwait(false);
				}
			} catch (IOException e) {
				// I/O failures surface as a MailException with code 305 and the inner exception's
				// message.
				throw new MailException(e, 305, MailException.GetMessage(e));
			}
		}

		private async Task InitializeAsync() {
			await ParseNextAsync().ConfigureAwait(false);
		}

		private async Task BuildDomAsync(string name) {
			// Saving needs both the buildDom flag and at least one element found; otherwise it
			// fails with DomUnavailableErrorCode before any file is written.
			if (!buildDom || FindFirstElement() == null) {
				throw new MailException(DomUnavailableErrorCode, "BuildDOM must have been enabled when parsing the file");
			}
			DocumentSaver saver = new DocumentSaver();
			await saver.SaveToFileAsync(this, name).ConfigureAwait(false);
		}

		private async Task ProcessKeyAsync(string key) {
			if (parentReader != null && initialized) {
				await parentReader.ProcessKeyAsync(key, GetContext()).ConfigureAwait(false);
			}
		}

		private async Task ProcessItemAsync(string key) {
			if (parentReader != null && initialized) {
				await parentReader.ProcessItemAsync(key, GetContext()).ConfigureAwait(false);
			}
		}

		private async Task SubmitRecordAsync(string firstText, string secondText, string thirdText, bool flag) {
			if (parentReader != null && initialized) {
				await parentReader.SubmitRecordAsync(firstText, secondText, thirdText, flag, GetContext()).ConfigureAwait(false);
			}
		}

		private async Task FetchAsync(string key) {
			if (parentReader != null && initialized) {
				await parentReader.FetchAsync(key, GetContext()).ConfigureAwait(false);
			}
		}

		private async Task ReadCharsAsync(int limit, string query, CancellationToken cancellation) {
			if (parentReader != null && initialized) {
				// Unlike the other forwarding methods, this passes the cancellation token instead
				// of a context.
				await parentReader.ReadCharsAsync(limit, query, cancellation).ConfigureAwait(false);
			}
		}

		private async Task DispatchAsync(TextBuilder target, string name) {
			if (parentReader != null && initialized) {
				// The one-element array lets the parent replace the text; after the call, target
				// is cleared and refilled with whatever names[0] then holds.
				string[] names = new string[] { target.ToText() };
				await parentReader.DispatchAsync(name, names, GetContext()).ConfigureAwait(false);
				target.SetLength(0);
				target.AppendString(names[0]);
			}
		}

		private async Task RemoveAsync(string key) {
			if (parentReader != null && initialized) {
				await parentReader.RemoveAsync(key, GetContext()).ConfigureAwait(false);
			}
		}

		private async Task CloseAsync(string key) {
			if (parentReader != null && initialized) {
				await parentReader.CloseAsync(key, GetContext()).ConfigureAwait(false);
			}
		}

		private async Task ResetAsync(string key) {
			if (parentReader != null && initialized) {
				await parentReader.ResetAsync(key, GetContext()).ConfigureAwait(false);
			}
		}

		private async Task MoveAsync(string firstKey, string secondKey) {
			if (parentReader != null && initialized) {
				await parentReader.MoveAsync(firstKey, secondKey, GetContext()).ConfigureAwait(false);
			}
		}
	}
}
