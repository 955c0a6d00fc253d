/*
 * Partial POP3 session steps: wraps RetrieveMessageAsync calls with numeric codes, opens an output
 * file before marking the session connected, and passes command lines to ChangeDirectoryAsync
 * while reporting them, raising MailException on failures.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal partial class Pop3Session : TransferSession, IMailSession
	{
		private async Task<long> GetSizeAsync()
		{
			try
			{
				await this.RetrieveMessageAsync(9).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// Any exception is wrapped in MailException and passed to FailAsync; totalSize is
				// still returned if FailAsync completes.
				await this.FailAsync(new MailException(ex)).ConfigureAwait(false);
			}
			return this.totalSize;
		}

		private async Task AuthenticateAsync()
		{
			// The output file is opened only when not secure, RemotePath is non-empty and
			// maxRetries isn't -1.
			bool needsOutput = !this.isSecure && this.RemotePath.Length != 0 && this.maxRetries != -1;
			if (needsOutput)
			{
				try
				{
					await this.OpenOutputFileAsync(0L).ConfigureAwait(false);
				}
				catch (MailException ex)
				{
					this.OnError(ex);
					await this.FailAsync(ex).ConfigureAwait(false);
				}
			}
			this.isConnected = true;
			this.pendingCount = 2;
			await this.FlushAsync(1, this.GetCancellationToken()).ConfigureAwait(false);
			this.currentRecipientIndex = -1;
			this.extraText = "";
		}

		private async Task LoginAsync(string line)
		{
			if (line != null)
			{
				// Ordinal prefix check, so "PASS secret" is reported as "PASS ******" only when
				// GetVerifyPeer returns true.
				bool maskPassword = line.StartsWith("PASS ", StringComparison.Ordinal) && this.GetVerifyPeer();
				if (maskPassword)
				{
					await this.NotifyProgressAsync(0, "PASS ******", this.GetCancellationToken()).ConfigureAwait(false);
				}
				else
				{
					await this.NotifyProgressAsync(0, line, this.GetCancellationToken()).ConfigureAwait(false);
				}
			}
			await this.ChangeDirectoryAsync(line, "\r\n").ConfigureAwait(false);
			await this.NotifyProgressAsync(1, this.ResponseText, this.GetCancellationToken()).ConfigureAwait(false);
			// A reply such as "-ERR" lacks the leading "+" and raises MailException with
			// ResponseCode171.
			if (!this.ResponseText.StartsWith("+", StringComparison.Ordinal))
			{
				throw new MailException(ResponseCode171, "POP protocol error. " + this.ResponseText + ".");
			}
		}

		private async Task WaitAsync(int code)
		{
			await this.RetrieveMessageAsync(code).ConfigureAwait(false);
		}

		private async Task SetStatusAsync(string status)
		{
			// A null status is stored as an empty string.
			this.serverName = status ?? "";
			await this.RetrieveMessageAsync(6).ConfigureAwait(false);
		}
	}
}
