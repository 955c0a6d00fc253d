/*
 * Drives rcp-style file copies over a console session. A download runs "rcp -f", reads the
 * "C<mode> <size> <name>" header and writes exactly that many body bytes into a local file. An
 * upload runs "rcp -t", sends a header built from the local file and then calls RetrieveFileAsync.
 * PerformActionAsync claims the busy flag under a lock, runs the exchange, reports errors, closes
 * any open file and disconnects. Received data reaches SendPayloadAsync, where bytesRemaining
 * decides between file body and ordinary session traffic, and the progress hooks forward to an
 * optional IProgressEvents.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using Common;

namespace TlsHandshake {

    internal class ComponentCore : ConsoleSession
    {

        // Constants
        public const int ErrorBusy = 305;
		public const int ErrorNoLocalFile = 306;
		public const int ErrorNoRemoteFile = 307;
		public const int ErrorCode309 = 309;
		public const int ErrorProtocol = 311;
		public const int ErrorCode310 = 310;
		public const int ErrorCode344 = 344;
		public const int ErrorCode345 = 345;

        // Actions
		private const int ActionNone = 0;
		private const int ActionDownload = 1;
		private const int ActionUpload = 2;

        // Protocol styles
		private const int ProtocolRcp = 0;
		private const int ProtocolScp1 = 1;

		/// <summary>
		/// Body bytes still expected from the remote side; -1 means no body is being received, so
		/// incoming data goes to the base session handler.
		/// </summary>
		private int bytesRemaining;
		private FileWriteAdapter outputFile;      // used with file transfer
		private int protocol;
		private int currentAction;      // none/download/upload
		private IProgressEvents progressEvents;
		private string fileMode = "0600";
		private string remoteFile = "";
		/// <summary>
		/// Raw bytes collected by AppendToBuffer; cleared before each action and decoded into the
		/// error message when a download reply is not a valid header.
		/// </summary>
		private ByteBuffer responseBuffer = new ByteBuffer();

        /// <summary>
        /// Any e that does not implement IProgressEvents leaves progressEvents null, and each
        /// progress hook then does nothing.
        /// </summary>
        public ComponentCore(object e, object o) : base(o)
        {
			if ((e is IProgressEvents)) { progressEvents = ((IProgressEvents) e); }
			ResetState();
        }

		public override async Task ConnectAsync()
		{
			ResetState();
		}

        private void ResetState()
        {
            fileMode = "0600";
            bytesRemaining = 0;
            remoteFile = "";
            responseBuffer = new ByteBuffer();

            outputFile = null;
            protocol = ProtocolRcp;
            currentAction = ActionNone;

            SetTimeout8(60);
        }

        public async Task DownloadAsync()
		{
			await DoActionAsync(ActionDownload).ConfigureAwait(false);
		}

		public async Task UploadAsync()
		{
			await DoActionAsync(ActionUpload).ConfigureAwait(false);
		}

        public int GetCurrentAction()
        {
            return currentAction;            
        }

        // File mode sent in the RCP copy header.
		public string GetFileMode()
		{
			return fileMode;
		}

		public void SetFileMode(string value)
		{
			fileMode = (value != null) ? value : "";
		}

        // The path of the file on the remote host.
        public string GetRemoteFile()
        {
            return remoteFile;
        }

		public void SetRemoteFile(string value)
		{
			 remoteFile = ((value != null) ? value : "");
		}

        public string GetWorkingDirectory()
        {
            return GetCurrentDirectory();
        }

		public void SetWorkingDirectory(string value)
		{
			 SetCurrentDirectory(value);
		}

		public string GetCommandArgs()
		{
			return GetExtraArgs();
		}

		public void SetCommandArgs(string value)
		{
			 SetExtraArgs(value);
		}

        public int GetProtocol()
        {
            return protocol;
        }

		/// <summary>
		/// Picks the remote port along with the style: 512 for ProtocolRcp, 514 for ProtocolScp1.
		/// Any other value throws before protocol changes, so the old setting stays.
		/// </summary>
		public void SetProtocol(int value)
		{
			switch(value)
			{
				case ProtocolRcp:
					SetRemotePort(512);
					break;
					
				case ProtocolScp1:
					SetRemotePort(514);
					break;
					
				default:
					throw new MailException(202, "Invalid protocol.");
			}
			 protocol = value;
		}

        public bool IsIdle()
        {
            return currentAction == ActionNone;
        }

        public async Task DoActionAsync(int e)
		{
            await PerformActionAsync(e).ConfigureAwait(false);
		}

		private async Task PerformActionAsync(int method)
		{
			// ActionNone does not start a transfer; it interrupts the running one.
			if(method == ActionNone)
			{
				await InterruptInternalAsync().ConfigureAwait(false);
				return;
			}

			// can only do one action at a time...
			object obj = _pMe;
			bool lockTaken = false;
			try
			{
				// The busy check and setting currentAction happen under one lock, so of two
				// concurrent callers only one starts and the other gets ErrorBusy.
				Monitor.Enter(obj, ref lockTaken); // acquire lock
				if(currentAction != ActionNone)
				{
					throw new MailException(ErrorBusy, "Busy performing current action.");
				}
				// before starting, reset the session
				ResetSession();
				// set busy flag
				currentAction = method;
			}
			finally
			{
				if (lockTaken) Monitor.Exit(obj);
			}

			Exception exception = null;

			try
			{
				try
				{
					if(GetRemotePath().Length == 0)
					{
						throw new MailException(ErrorNoLocalFile, "A valid local file is required for this operation.");
					}
					if(remoteFile.Length == 0)
					{
						throw new MailException(ErrorNoRemoteFile, "A valid remote file is required for this operation.");
					}
					// Setting bytesRemaining to -1 keeps the command replies below out of the file
					// branch of SendPayloadAsync.
					responseBuffer.ResetBuffer();
					SetOutboundData(CertificateTools.ByteConstants.Newline);
					bytesRemaining = -1;  // this is the # of bytes left to send/receive.

					switch(method)
					{
						case ActionDownload:
							// EscapeShellArgument keeps spaces and shell symbols in the remote
							// name from being interpreted by the remote shell.
							await ExecuteCommandAsync("rcp -f " + EscapeShellArgument(remoteFile), false).ConfigureAwait(false);                

							await SendBytesAsync2(ConsoleSession.DelimiterBytes).ConfigureAwait(false);
							// A reply starting with "D" gets a second delimiter so the next reply
							// is read; only a reply starting with "C" counts as a file header.
							if (ResponseText.StartsWith("D", StringComparison.Ordinal)) await SendBytesAsync2(ConsoleSession.DelimiterBytes).ConfigureAwait(false);
							if(!ResponseText.StartsWith("C", StringComparison.Ordinal))
							{
								string errMsg = "RCP protocol error. " + ((ResponseText.StartsWith(ConsoleSession.Delimiter, StringComparison.Ordinal)) ? ResponseText : responseBuffer.ToStringWithEncoding());
								throw new MailException(ErrorProtocol, errMsg);
							}
							// Valid reply -- parse it.  e.g.   "C0600 50 clock.dat"
							int n = ResponseText.IndexOf(' ') + 1;
							// For "C0600 50 clock.dat", n is 6 and x is 8, so the field between
							// the first two spaces, 50, becomes bytesRemaining; any parse failure
							// is reported as a protocol error.
							int x = ResponseText.IndexOf(' ', n);
							try
							{
								bytesRemaining = System.Int32.Parse(StringUtil.Slice(ResponseText, n, x));
							}
							catch(Exception)
							{
								throw new MailException(ErrorProtocol, "RCP protocol error. Invalid server response");
							}

							// Start the actual transfer
							try
							{
								// The local file is opened only after the header parses, so a
								// rejected header leaves no output file.
								outputFile = new FileWriteAdapter(GetRemotePath());
							}
							catch(IOException)
							{
								throw new MailException(304, "Cannot write to file \"" + GetRemotePath() + "\".");
							}

							// Send Null
							SetOutboundData(LicenseChecker.Empty);
							await WriteAsync2(ConsoleSession.DelimiterBytes).ConfigureAwait(false);
							await ChangeSecurityAsync(true).ConfigureAwait(false);
							// From here bytesRemaining is non-negative, so received data is
							// written to outputFile until the count runs out.
							await ReceiveLoopAsync().ConfigureAwait(false);
							break;

						case ActionUpload:
							await ExecuteCommandAsync("rcp -t " + EscapeShellArgument(remoteFile), false).ConfigureAwait(false);

							LocalFile localFile = new LocalFile(RemotePath);

							SetOutboundData(ConsoleSession.DelimiterBytes);
							// With fileMode "0600", a 1234-byte local file and remoteFile "a.txt"
							// the header is "C0600 1234 a.txt\n".
							await SendBytesAsync2(StringUtil.ToBytes("C" + fileMode + " " + localFile.Length + " " + remoteFile + "\n")).ConfigureAwait(false);
							// Any text in the reply to the header is treated as a refusal.
							if (ResponseText.Length > 0) {
								throw new MailException(ErrorProtocol, "RCP protocol error. " + ResponseText + ".");
							}

							await RetrieveFileAsync(RemotePath, ActionUpload, 1, false).ConfigureAwait(false);
							await ConnectAsync(false).ConfigureAwait(false);
							break;
					}
				}
				catch(MailException e)
				{
					OnError(e);
				}
			}
			catch(Exception e)
			{
				// Other exceptions are held and rethrown with their original stack trace once
				// cleanup is done.
				exception = e;
			}

			if(errorText.Length > 0)
			{
				OnError(new MailException(ErrorProtocol, "RCP protocol error. " + errorText + "."));
			}

			// If we have a file open, close it.
			if(outputFile != null)
			{
				try
				{
					 outputFile.Close();
				}
				catch(IOException)
				{
                    OnError(new MailException(304, "Cannot write to local file."));
				}
			}

			// The error is read before disconnecting, so it is the one rethrown below.
			MailException lastError = LastError;
			try
			{
				await ConnectInternalAsync(false,false).ConfigureAwait(false);
			}
			finally
			{
				// Clearing the busy flag in finally returns the component to idle even if
				// disconnecting throws.
				currentAction = ActionNone;
			}
			OnStarting();
			if(lastError != null)
			{
                throw lastError;
            }

            if (exception != null) {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
		}

		/// <summary>
		/// Puts a backslash before each character that is not a letter, digit or one of
		/// "/._-~+,:@%"; "my file.txt" becomes "my\ file.txt".
		/// </summary>
		private static string EscapeShellArgument(string value)
		{
			StringBuilder escaped = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (!char.IsLetterOrDigit(c) && "/._-~+,:@%".IndexOf(c) < 0)
				{
					escaped.Append('\\');
				}
				escaped.Append(c);
			}
			return escaped.ToString();
		}

        public override async Task SendReplyAsync(int aType, string connectionId)
        {
            if(progressEvents != null)
				await progressEvents.FireConnected(aType, connectionId, GetCancellationToken()).ConfigureAwait(false);
		}

		public async override Task ConnectThroughProxyAsync(string remoteHost, int remotePort, string remoteIP,
			string secureInfo, CancellationToken cancellationToken)
        {
            if(progressEvents != null)
				await progressEvents.FireConnectionStatus(remoteHost, remotePort, remoteIP, cancellationToken).ConfigureAwait(false);
		}

        public override async Task SendAuthenticationAsync(int aType, string connectionId)
        {
            if(progressEvents != null)
				await progressEvents.FireDisconnected(aType, connectionId, GetCancellationToken()).ConfigureAwait(false);
		}


		/// <summary>
		/// Writes body bytes to the local file and counts them down. When the count reaches zero it
		/// sends the closing delimiter and disconnects, ignoring errors from either step.
		/// </summary>
		public async override Task SendPayloadAsync(byte[] text, bool eol)
		{
			 if(bytesRemaining == -1)
			 {
					await BaseSendPayloadAsync(text, eol).ConfigureAwait(false);
					return;
			 }

			 // Data beyond the announced size is dropped: with 50 bytes left and an 80-byte chunk,
			 // only the first 50 are written and bytesRemaining falls to 0.
			 if(text.Length > bytesRemaining)
			 {
				 byte[] part = new byte[Math.Max(bytesRemaining, 0)];
				 Array.Copy(text, part, part.Length);
				 text = part;
			 }

			 try
			 {
				 outputFile.WriteBuffer(text);
			 }
			 catch(IOException)
			 {
                // On a write failure the error is reported and the session is closed;
                // bytesRemaining is left unchanged.
                OnError(new MailException(304, "Cannot write to file."));

				try
				{
					await ConnectInternalAsync(false,false).ConfigureAwait(false);
				}
				catch(MailException)
				{
				}
				return;
			 }

			 bytesRemaining -= text.Length;
			 if(bytesRemaining <= 0)
			 {
					try
					{
						await WriteAsync2(ConsoleSession.DelimiterBytes).ConfigureAwait(false);
					}
					catch(MailException)
					{
					}

					try
					{
						await ConnectAsync(false).ConfigureAwait(false);
					}
					catch(MailException)
					{
					}
			 }
		}

		/// <summary>
		/// Collects every received chunk so a failed download can show the raw reply.
		/// </summary>
		public override void AppendToBuffer(byte[] text, bool eol)
		{
			 responseBuffer.AppendBytes(text);
		}

		/// <summary>
		/// Calls the ConsoleSession handler for data that is not part of a file body.
		/// </summary>
		private Task BaseSendPayloadAsync(byte[] text, bool eol)
		{
			return base.SendPayloadAsync(text, eol);
		}
	}
}
