/*
 * Fetches token details from a token-info endpoint and stores the top-level JSON fields of the
 * reply. It also builds HTML img markup for an image source and forwards connection, transfer, log
 * and redirect events to an optional handler. GetTokenInfoAsync fills tokenParameters and
 * headerParameters as index-aligned key and value lists. The event methods do nothing when
 * errorHandler is null; some pass on the caller's cancellation token and others take one from
 * GetCancellationToken.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
	internal partial class OAuthClient : HttpConnection
	{
		private async Task GetTokenInfoAsync()
		{
			// Both lists are cleared together so that index i in tokenParameters always pairs with
			// index i in headerParameters.
			this.headerParameters.Clear();
			this.tokenParameters.Clear();
			// A failed request is held rather than thrown, so that an error body, if one came
			// back, can still be parsed for its "error" field.
			MailException caughtError = null;
			try
			{
				this.SetBody(LicenseChecker.Empty);
				// The body is set empty first, and the value from GetAuthorizationCode is appended
				// to tokenInfoUrl as the access_token query parameter.
				this.NavigateTo(this.tokenInfoUrl + "?access_token=" + this.GetAuthorizationCode());
				await this.RespondToChallengeAsync(1).ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (MailException exception)
			{
				caughtError = exception;
			}
			string text = this.responseDecoder.Decode(this.GetRequestBody());
			// With an error and no body text there is nothing to parse, so the original exception
			// is rethrown unchanged.
			if (caughtError != null && OAuthClient.IsNullOrEmpty(text))
			{
				throw caughtError;
			}
			string errorMessage = "";
			text = text.Trim();
			// Only text that starts with "{" after trimming is parsed; anything else fails with
			// ErrorAuthFailed and the text in the message. This includes an empty body after a
			// successful request.
			if (!text.StartsWith("{", StringComparison.Ordinal))
			{
				throw new MailException(ErrorAuthFailed, "Unexpected response: " + text);
			}
			this.pathReader.Reset();
			this.pathReader.SetBuildDom(value: true);
			this.pathReader.SetValidate(value: true);
			await this.pathReader.ParseAsync(text).ConfigureAwait(continueOnCapturedContext: false);
			this.pathReader.SetXPath("/");
			// Only direct children of the root are read; nested objects are not walked.
			for (PathNode node = this.pathReader.Root.GetFirstChild(); node != null; node = node.GetNextSibling())
			{
				// Keys are lowercased with the invariant culture, so "Error" and "ERROR" both
				// match the check below; repeated keys are appended, not merged.
				string key = node.GetName7().ToLower(CultureInfo.InvariantCulture);
				string value = node.GetRawName();
				if (key.Equals("error"))
				{
					errorMessage = value;
				}
				this.tokenParameters.Add(key);
				this.headerParameters.Add(value);
			}
			// When the request failed, the original error code is kept but the message becomes the
			// "error" field, which stays empty if the body had none.
			if (caughtError != null)
			{
				throw new MailException(caughtError.GetErrorCode(), errorMessage);
			}
		}

		private async Task<string> GetImageHtmlAsync(string source)
		{
			if (source.StartsWith("http://", StringComparison.Ordinal) || source.StartsWith("https://", StringComparison.Ordinal))
			{
				return "<img src=\"" + source + "\" />";
			}
			LocalFile file = new LocalFile(source);
			if (!file.Exists())
			{
				// A missing local file yields null rather than an exception.
				return null;
			}
			ByteBuffer outStream = new ByteBuffer();
			byte[] buffer = new byte[65536];
			int bytesRead = 0;
			FileReadAdapter reader = null;
			try
			{
				try
				{
					reader = new FileReadAdapter(file);
					while ((bytesRead = await reader.ReadAsync(buffer).ConfigureAwait(continueOnCapturedContext: false)) > 0)
					{
						outStream.AppendRange(buffer, 0, bytesRead);
					}
					reader.Close();
				}
				catch (Exception)
				{
					// Any failure while opening or reading becomes error 305 naming the file; the
					// original exception is not kept.
					throw new MailException(305, "Could not read file (" + file.GetName() + ").");
				}
			}
			finally
			{
				// Close runs again here so the reader is released when reading throws; errors from
				// this second close are ignored.
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			// An .svg file, matched by a case-sensitive suffix, is returned as its UTF-8 text for
			// inline use rather than wrapped in an img tag.
			if (source.EndsWith(".svg", StringComparison.Ordinal))
			{
				return StringUtil.DecodeUtf8(outStream.ToArray());
			}
			// Any other file is embedded as a base64 data URI labelled image/png, whatever its
			// actual format.
			string text = StringUtil.ToBase64(outStream.ToArray());
			return "<img src=\"data:image/png;base64," + text + "\" />";
		}

		private async Task OnConnectedAsync(int connectionId, string address)
		{
			if (this.errorHandler != null)
			{
				await this.errorHandler.FireConnected(connectionId, address, this.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task OnConnectionStatusAsync(string status, int connectionId, string address, CancellationToken cancellationToken)
		{
			if (this.errorHandler != null)
			{
				await this.errorHandler.FireConnectionStatus(status, connectionId, address, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task OnDisconnectedAsync(int connectionId, string address)
		{
			// NotifyAsync2 runs before the handler and runs even when no handler is set.
			await this.NotifyAsync2(connectionId, address).ConfigureAwait(continueOnCapturedContext: false);
			if (this.errorHandler != null)
			{
				await this.errorHandler.FireDisconnected(connectionId, address, this.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task OnEndTransferAsync(int transferKind, CancellationToken cancellationToken)
		{
			// Only transfers of kind 1 are forwarded; other kinds are dropped.
			if (transferKind == 1 && this.errorHandler != null)
			{
				await this.errorHandler.FireEndTransfer(transferKind, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task OnErrorAsync(int errorCode, string errorText, CancellationToken cancellationToken)
		{
			if (this.errorHandler != null)
			{
				await this.errorHandler.FireError(errorCode, errorText, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task OnHeaderAsync(string headerName, string headerValue, CancellationToken cancellationToken)
		{
			if (this.errorHandler != null)
			{
				await this.errorHandler.FireHeader(headerName, headerValue, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task OnLaunchBrowserAsync(string[] arguments, string[] urls)
		{
			if (this.errorHandler != null)
			{
				await this.errorHandler.FireLaunchBrowser(arguments, urls, this.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task OnLogAsync(int level, string category, string message, CancellationToken cancellationToken)
		{
			if (this.errorHandler != null)
			{
				await this.errorHandler.FireLog(level, category, message, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task OnRedirectAsync(string location, bool[] flags, CancellationToken cancellationToken)
		{
			if (this.errorHandler != null)
			{
				await this.errorHandler.FireRedirect(location, flags, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task OnReturnUrlAsync(string code, string state, string[] keys, string[] values)
		{
			if (this.errorHandler != null)
			{
				await this.errorHandler.FireReturnURL(code, state, keys, values, this.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}
	}
}
