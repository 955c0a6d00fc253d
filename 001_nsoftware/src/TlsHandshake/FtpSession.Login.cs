/*
 * Runs the FTP login and secure-connection exchanges for a session, using shared fields such as
 * userName, fileNamePrefix, account, account2 and errorMessage. LoginAsync sends USER, waits for a
 * usable reply, picks a follow-up from that reply, and then sends PASS, an optional second
 * USER/PASS pair and ACCT. SecureLoginAsync picks a mode, and in mode 2 sends AUTH and, for TLS,
 * PBSZ and PROT. KeepAliveAsync sends NOOP once the session has been idle long enough.
 */
using System;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal partial class FtpSession : TransferSession
	{
		internal async Task LoginAsync()
		{
			if (userName.Length > 0)
			{
				await SendRecordAsync("USER", userName, false, false).ConfigureAwait(false);
				// Repeats while the reply is empty or, when isRenamePending is set, while the
				// reply does not start with a digit.
				do
				{
					await ReadResponseAsync().ConfigureAwait(false);
					await ChangeSecurityAsync(false).ConfigureAwait(false);
					await NotifyProgressAsync(1, ResponseText, _NRH()).ConfigureAwait(false);
				}
				while (ResponseText.Length == 0 || (isRenamePending && !char.IsDigit(ResponseText[0])));

				// A "220-" reply resends USER with fileNamePrefix or, if that is empty, with text
				// cut from userName at its first '@' (or the whole userName if it has none).
				if (ResponseText.StartsWith("220-", StringComparison.Ordinal))
				{
					string text = fileNamePrefix;
					if (text.Length == 0)
					{
						int atIndex = userName.IndexOf("@", StringComparison.Ordinal);
						if (atIndex > -1)
						{
							text = StringHelper._Cad(userName, 0, atIndex);
						}
						else
						{
							text = userName;
						}
					}
					await SendRecordAsync("USER", text, false, true).ConfigureAwait(false);
				}
				else if (ResponseText[3] == '-')
				{
					await SetPassiveModeAsync(false).ConfigureAwait(false);
				}
				else
				{
					hasListing = true;
					await ConfigureAsync(true, true).ConfigureAwait(false);
				}
			}
			// PASS is also sent with an empty password when the last reply starts with "331".
			if (password.Length > 0 || ResponseText.StartsWith("331", StringComparison.Ordinal))
			{
				await SendCommandWithArgAsync("PASS", password).ConfigureAwait(false);
			}
			if (dataPort == 1 && fileNamePrefix.Length > 0)
			{
				await SendRecordAsync("USER", fileNamePrefix, false, true).ConfigureAwait(false);
				if (account.Length > 0)
				{
					await SendCommandWithArgAsync("PASS", account).ConfigureAwait(false);
				}
			}
			if (account2.Length > 0)
			{
				await SendCommandWithArgAsync("ACCT", account2).ConfigureAwait(false);
			}
			// This flag is set on every path, including when userName is empty.
			isSslRequested = true;
		}

		internal async Task SecureLoginAsync()
		{
			await CompleteUploadAsync().ConfigureAwait(false);
			bool tlsEnabled = false;
			bool hostSent = false;
			int mode = GetIpVersion();
			// For example, mode 0 on port 21 becomes mode 2, the AUTH path. Modes 0 and 1 only
			// receive, and other values skip the switch.
			if (mode == 0 && GetRemotePort() == 21)
			{
				mode = 2;
			}
			switch (mode)
			{
			case 0:
			case 1:
				await ReceiveAsync().ConfigureAwait(false);
				break;
			case 2:
				await SetPassiveModeAsync(false).ConfigureAwait(false);
				tlsEnabled = true;
				await SendCommandWithArgAsync("AUTH", isBinary ? "SSL" : "TLS").ConfigureAwait(false);
				await ReceiveAsync().ConfigureAwait(false);
				if (!isBinary)
				{
					if (!StringHelper._Hch(errorMessage))
					{
						await SendCommandWithArgAsync("HOST", errorMessage).ConfigureAwait(false);
						hostSent = true;
					}
					await CloseAsync().ConfigureAwait(false);
					if (!isBinaryMode)
					{
						await SendAsync("PBSZ 0").ConfigureAwait(false);
						await SendAsync("PROT P").ConfigureAwait(false);
					}
				}
				break;
			}
			// Each path calls SetPassiveModeAsync(false) exactly once: mode 2 does so before AUTH,
			// and every other mode does so here.
			if (!tlsEnabled)
			{
				await SetPassiveModeAsync(false).ConfigureAwait(false);
			}
			// HOST is sent at most once, either in the TLS branch or here.
			if (!hostSent && !StringHelper._Hch(errorMessage))
			{
				await SendCommandWithArgAsync("HOST", errorMessage).ConfigureAwait(false);
			}
		}

		internal async Task KeepAliveAsync(int timeout)
		{
			try
			{
				// With commandTimeout 30, NOOP is sent once Clock._Ech() minus bytesTransferred
				// reaches 30000.
				if (isSynced && bytesTransferred > 0L && IsConnected3() && Clock._Ech() - bytesTransferred >= (long)commandTimeout * 1000)
				{
					await SendAsync("NOOP").ConfigureAwait(false);
				}
				await SeekBaseAsync(timeout).ConfigureAwait(false);
			}
			finally
			{
				// Runs even if the NOOP or seek throws, but only when the current thread is
				// ActiveSession.
				if (object.ReferenceEquals(NetworkHelpers.GetCurrentThread(), ActiveSession) && !dataChannel._1ih())
				{
					await dataChannel._5UH().ConfigureAwait(false);
				}
			}
		}

		private async Task ModeSwitchAsync()
		{
			await SendStatusAsync(1).ConfigureAwait(false);
		}
	}
}
