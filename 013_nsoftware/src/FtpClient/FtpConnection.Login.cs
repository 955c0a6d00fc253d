/*
 * Logs in over the control connection by sending USER with the host value, reading replies until a
 * usable one arrives, and choosing a follow-up from that reply's prefix. PASS and ACCT follow when
 * their values are set, and verbose is turned on at the end. The other methods open or shut the
 * connection, or forward to DispatchAsync.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient
{
	internal sealed partial class FtpConnection : FtpSessionBase
	{
		#region Internal Methods

		private async Task LoginAsync()
		{
			if (this.host.Length > 0)
			{
				await this.TransferAsync(@"USER", this.host, false, false);

				// Repeats while the reply is empty, or while allowOverwrite is set and the reply
				// does not start with a digit.
				do
				{
					await this.ReceiveReplyAsync();
					await this.CheckReplyAsync(false);
					this.LogStatus(1, this.Last_msg);
				}
				while (this.Last_msg.Length == 0 || (this.allowOverwrite && !System.Char.IsDigit(this.Last_msg[0])));

				if (this.Last_msg.StartsWith(@"220-", System.StringComparison.Ordinal))
				{
				  string usrname = this.remotePath;
					  if (usrname.Length == 0)
					  {
						  // With no remotePath, the text before the first '@' is used, so "a@b"
						  // gives "a"; without an '@' the whole host is sent.
						  int at = this.host.IndexOf(@"@", System.StringComparison.Ordinal);
						  if (at > -1)
						  {
							  usrname = StringHelper.Substring(this.host, 0, at);
						  }
						  else
						  {
							  usrname = this.host;
						  }
					  }

					await this.TransferAsync(@"USER", usrname, false, true);
				}
				else if (this.Last_msg.Length > 3 && this.Last_msg[3] == '-')
				{
					// A reply such as "230-..." reaches this branch, since the "220-" prefix was
					// checked first.
					await this.SetPassiveAsync(false);
				}
				else
				{
					this.waitingForReply = true;
					await this.NegotiateAsync(true, true);
				}
			}

			// PASS is sent when userName is set, or when the last reply starts with 331 even if
			// userName is empty.
			if (this.userName.Length > 0 || this.Last_msg.StartsWith(@"331", System.StringComparison.Ordinal))
			{
				// if USER requires a password ...
				await this.ReplaceFileAsync(@"PASS", this.userName);
			}

			if (this.pendingLength == 1 && this.remotePath.Length > 0)
			{
				await this.TransferAsync(@"USER", this.remotePath, false, true);

				if (this.serverDirectory.Length > 0)
				{
					await this.ReplaceFileAsync(@"PASS", this.serverDirectory);
				}
			}

			if (this.password.Length > 0)
			{
				await this.ReplaceFileAsync(@"ACCT", this.password);
			}

			this.verbose = true;
		}

		private async Task SetConnectedAsync(bool secure)
		{
			if (secure)
			{
				if (this.IsConnected())
				{
				}
				else
				{
					this.LogStatus(2, @"Connecting to FTP server at " + this.GetRemoteHost() + @":" + this.GetRemotePort().ToString() + @".");
					this.SetConnecting(true);

					await this.OpenControlConnectionAsync();
				}
			}
			else
			{
				await this.CloseDataConnectionAsync(secure);

				await this.connectionHandler.ShutdownAsync(false, false);
			}
		}

		private async Task SetHostNameAsync(string value)
		{
			this.hostName = (value != null) ? value : @"";
			await this.DispatchAsync(17);
		}

		private async Task WaitAsync()
		{
			// Behaves the same as WaitAsync(0).
			await this.DispatchAsync(0);
		}

		private async Task WaitAsync(int delay)
		{
			await this.DispatchAsync(delay);
		}
		#endregion
	}
}
