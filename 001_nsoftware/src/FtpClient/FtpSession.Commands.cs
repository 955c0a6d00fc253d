/*
 * Runs the control-channel conversation of an FTP session: a login sequence of USER, PASS and ACCT
 * replies, TLS negotiation at connect time, and a keep-alive NOOP sent while waiting. The login
 * and TLS methods interleave sends with reply reads in a fixed order, and the remaining methods
 * forward to shared execute and send routines.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient
{
	internal partial class FtpSession : ImapSessionBase
	{
		async Task LoginAsync()
		{
			if (_userName.Length > 0)
			{
				await SendCommandAsync("USER", _userName, false, false);
				// Reads replies until one is non-empty and, when numeric replies are required,
				// starts with a digit.
				do
				{
					await ReceiveAsync();
					await ReadReplyAsync(false);
					ParseReply(1, _lastReply);
				}
				while (_lastReply.Length == 0 || (_requireNumericReply && !char.IsDigit(_lastReply[0])));
				if (_lastReply.StartsWith("220-",
					StringComparison.Ordinal))
				{
					string user = _proxyUser;
					if (user.Length == 0)
					{
						// Without a proxy user, the part of the user name before "@" is sent, so
						// "user@host" becomes "user".
						int at = _userName.IndexOf("@",
							StringComparison.Ordinal);
						if (at > -1)
							user = StringUtil.Substring(_userName, 0, at);
						else
							user = _userName;
					}
					await SendCommandAsync("USER", user, false, true);
				}
				else if (_lastReply[3] == '-')
					await ReadMultiLineReplyAsync(false);
				else
				{
					_replyExpected = true;
					await CheckReplyAsync(true, true);
				}
			}
			// PASS also goes out with an empty password when the server answered 331.
			if (_password.Length > 0 ||
				_lastReply.StartsWith("331",
				StringComparison.Ordinal))
				await SendCheckedAsync("PASS", _password);
			if (_proxyType == 1 && _proxyUser.Length > 0)
			{
				await SendCommandAsync("USER", _proxyUser, false, true);
				if (_proxyPassword.Length > 0)
					await SendCheckedAsync("PASS", _proxyPassword);
			}
			if (_account.Length > 0)
				await SendCheckedAsync("ACCT", _account);
			_loggedIn = true;
		}

		async Task SecureConnectAsync()
		{
			await ConnectSocketAsync();
			bool authSucceeded = false, hostSent = false;
			// Mode 0 on port 21 takes the explicit path of mode 2; otherwise TLS starts at once.
			switch (GetSslStartMode())
			{
				case 0:
					if (GetRemotePort() == 21)
						goto case 2;
					await StartSslAsync();
					break;
				case 2:
					await ReadMultiLineReplyAsync(false);
					authSucceeded = true;
					await SendCheckedAsync("AUTH", _useSslAuth ? "SSL" : "TLS");
					await StartSslAsync();
					if (_useSslAuth)
						break;
					if (!StringUtil.IsBlank(_virtualHost))
					{
						await SendCheckedAsync("HOST", _virtualHost);
						hostSent = true;
					}
					await AfterSslStartedAsync();
					// PBSZ 0 and PROT P are skipped when the data channel stays unencrypted.
					if (_clearDataChannel)
						break;
					await SendLineAsync("PBSZ 0");
					await SendLineAsync("PROT P");
					break;
				case 1:
					await StartSslAsync();
					break;
			}
			// Mode 2 already read the greeting before AUTH.
			if (!authSucceeded)
				await ReadMultiLineReplyAsync(false);
			if (!hostSent && !StringUtil.IsBlank(_virtualHost))
				await SendCheckedAsync("HOST", _virtualHost);
		}

		async Task KeepAliveAsync(int waitId)
		{
			try
			{
				// The interval is in seconds, so an interval of 30 means 30000 ms since the last
				// activity.
				if (_keepAlive && _lastActivity > 0 && IsReady() &&
					FtpLogging.Clock.Milliseconds() - _lastActivity >= _keepAliveInterval * 1000)
					await SendLineAsync("NOOP");
				await WaitAsync(waitId);
			}
			finally
			{
				// Runs even when the wait fails, restarting the dispatcher only on this session's
				// context.
				if (ArrayUtil.CurrentContext() == _context &&
					!_dispatcher.IsRunning())
					await _dispatcher.RunAsync();
			}
		}

		async Task SetTransferModeAsync()
		{
			await ExecuteAsync(1);
		}

		async Task SetFieldAsync()
		{
			await ExecuteAsync(_transferType);
		}

		async Task ChangeDirectoryAsync(
			string path)
		{
			await ChangeDirectoryCoreAsync(path);
		}

		async Task ExecuteCommandAsync(
			int code)
		{
			await SendCodeAsync(code);
		}
	}
}
