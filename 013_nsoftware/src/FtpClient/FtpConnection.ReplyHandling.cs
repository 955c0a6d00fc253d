/*
 * Acts on the server's last reply (lastReply) and sends numbered commands through
 * ExecuteCommandAsync. NegotiateAsync sorts a reply by its first digit; on a 4xx or 5xx reply it
 * drains and closes the connection handler, then throws in strict mode unless the reply code
 * appears in passiveAddresses. Setters store their value in a field and send a command only while
 * connected.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Net.Security;

namespace FtpClient {
  sealed partial class FtpConnection : FtpSessionBase
	{
		
		public async Task<bool> NegotiateAsync(bool keepOpen, bool strict)
		{
			// lastReply must be non-empty here, or indexing throws.
			char replyKind = lastReply[0];
			switch (replyKind) {
			// A 1xx preliminary reply starts the handler; the result then reports whether the
			// caller asked to keep the transfer open.
			case '1':
				connectionHandler.Start();
				if (keepOpen) {
					return true;
				}
				return false;
			case '2':
			case '3':
				return true;
			case '4':
			case '5':
				break;
			default:
				if (strict) {
					throw new FtpException(141, "Unexpected server response: " + lastReply);
				}
				return true;
			}
			
			// Pending work is processed before closing, so queued data is not dropped.
			while (connectionHandler.HasPending()) {
				await connectionHandler.ProcessAsync();
			}
			await connectionHandler.CloseAsync(false, false);
			if (!connectionHandler.IsConnected()) connectionHandler.Shutdown(0);
			
			// For example, "550 No such file" gives "550"; if that code is listed in
			// passiveAddresses, no exception is thrown even in strict mode.
			string replyCode = StringHelper.Slice(lastReply, 0, 3);
			object[] codes = passiveAddresses;
			if (StringHelper.Contains(codes, replyCode)) strict = false;
			
			if (strict) {
				throw new FtpException(141, "FTP protocol error: " + lastReply);
			}
			return true;
		}
		
		
		
		public async Task MoveToDirectoryAsync(string path)
		{
			if (pendingCount != 0) { throw new FtpException(143, "Busy performing current action."); }
			
			if (path == null) path = "";
			// The path is kept even when offline; command 16 sends it once connected.
			welcomeMessage = path;
			
			if (IsConnected()) {
				await ExecuteCommandAsync(16);
			}
		}
		
		
		
		public async Task<string> GetCurrentDirectoryAsync()
		{
			if (IsConnected()) {
				welcomeMessage = "";
				
				await SendAsync("PWD");
				
				int i = 0;
				// With the reply 257 "/pub" created, i stops after the first quote and k at the
				// second, so the slice yields /pub.
				while (i < lastReply.Length && lastReply[i++] != '"') { }
				int k = i;
				while (k < lastReply.Length && lastReply[k] != '"') k++;
				welcomeMessage = StringHelper.Slice(lastReply, i, k);
				
			}
			// When not connected, the stored value is returned unchanged.
			return welcomeMessage;
		}
		
		
		
		public async Task<string> GetStringOrEmptyAsync()
		{
			try {
				string response = await ReadTextAsync();
				return response;
			} catch (Exception) {
				return "";
			}
		}
		
		
		
		public async Task<string> ReadTextAsync()
		{
			await ExecuteCommandAsync(19);
			
			// Skips the three-digit code and the separator that follows it.
			string retval = StringHelper.SliceFrom(lastReply, 4);
			if (dateFormat != null && dateFormat.Length > 0) {
				return ParseTimestamp(retval);
			} else {
				return retval;
			}
		}
		
		
		
		public async Task<long> ParseLongReplyAsync()
		{
			await ExecuteCommandAsync(18);
			
			// long.Parse throws on non-numeric text; GetLongOrZeroAsync turns that into 0.
			return long.Parse(StringHelper.SliceFrom(lastReply, 4));
		}
		
		
		
		public async Task<long> GetLongOrZeroAsync()
		{
			try {
				long retval = await ParseLongReplyAsync();
				return retval;
			} catch (Exception) {
				return 0;
			}
		}
		
		
		
		public async Task SetModeAsync(int mode)
		{
			if (IsConnected()) {
				if (mode == 1) {
					await ExecuteCommandAsync(14);
				} else if (mode == 2) {
					await ExecuteCommandAsync(15);
				}
			}
			// The mode is stored even when offline, or when it is neither 1 nor 2.
			lastReplyCode = mode;
		}
		
		
		
		public async Task SetFlagAsync(bool enable)
		{
			if (IsConnected()) {
				await ExecuteCommandAsync(enable ? 20 : 21);
			}
			debugTrace = enable;
		}
		
		
		
		public async Task SetOptionAsync(int option)
		{
			currentOption = option;
			if (IsConnected()) {
				await ExecuteCommandAsync(22);
			}
		}
	}
}
