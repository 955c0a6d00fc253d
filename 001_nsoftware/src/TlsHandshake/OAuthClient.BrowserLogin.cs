/*
 * Drives an interactive authorization. It may start authorizationFlow's local listener and derive
 * RedirectUri from it, refresh stateToken, and launch a browser with it. It then polls FinishAsync
 * until isCompleted, deactivation or a timeout. Helpers fetch a code or fall back to
 * AuthorizeAsync, rewrite a file, wait a bounded time for completion, and remove a ".lock" file
 * with retries. When shouldStoreTokens is false, GetSecretAsync is skipped once and the current
 * stateToken is reused.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TlsHandshake;
using Common;
using System.Threading;
namespace TlsHandshake {
	internal partial class OAuthClient : HttpConnection {
		private async Task AuthorizeWithBrowserAsync(bool forceRedirect, bool codeSetByUser) {
			// Both are cleared so that error text found after the wait comes only from this
			// attempt.
			deviceCodeText = "";
			displayName = "";
			if ( ! IsConsentRequired()) {
				throw new MailException(ErrorCertificate, "AllowLaunchBrowser is false, launch browser failed.");
			}
			if (IsNullOrEmpty(RedirectUri) || forceRedirect) {
				if (!authorizationFlow.IsListening()) {
					await CheckTokenAsync().ConfigureAwait(false);
				}
				if (IsNullOrEmpty(RedirectUri)) {
					RedirectUri = (IsFlowActive() ? "https" : "http") + "://" + listenHost + ":" + authorizationFlow.GetLocalPort();
				}
			}
			if (shouldStoreTokens) {
				stateToken = await GetSecretAsync().ConfigureAwait(false);
			}
			shouldStoreTokens = true;
			// One-element arrays let ValidateScopesAsync replace the command and the URL; an empty
			// command, as always when AuthFlow is 3, skips the launch.
			string[] openCommand = new string[]{GetOpenCommand()};
			if (AuthFlow == 3) {
				openCommand[0] = "";
			}
			string[] urls = new string[]{stateToken};
			await ValidateScopesAsync(urls, openCommand).ConfigureAwait(false);
			stateToken = urls[0];
			if (!IsNullOrEmpty(openCommand[0])) {
				await WriteLineAsync("Launching a browser with the authorization URL: " + stateToken).ConfigureAwait(false);
				RunCommand(openCommand[0], stateToken, true, isRetrying);
			}
			if (authorizationFlow.IsListening()) {
				authorizationFlow.SetActive(true);
				if (timeoutSeconds > 0) {
					// The deadline is checked only after each FinishAsync, so a wait can run past
					// it by one call.
					tokenTimestamp = Clock.CurrentMillis() + timeoutSeconds * TimeoutInMilliseconds;
				}
				while (authorizationFlow.IsActive() && !isCompleted) {
					await authorizationFlow.FinishAsync().ConfigureAwait(false);
					if (isCompleted) {
						authorizationFlow.SetActive(false);
					}
					if (timeoutSeconds > 0 && Clock.CurrentMillis()> tokenTimestamp) {
						authorizationFlow.SetActive(false);
						await CompleteLoginAsync().ConfigureAwait(false);
						throw new MailException(201, "Timeout.");
					}
				}
				// Error text set during the wait is thrown before any login completion.
				if (!IsNullOrEmpty(deviceCodeText)) {
					string message = "Error obtaining authorization code: " + deviceCodeText + ".";
					if (!IsNullOrEmpty(displayName)) {
						message += ("\nDescription: " + displayName);
					}
					throw new MailException(ErrorSignature, message);
				} else if (!verifyCertificates) {
					await CompleteLoginAsync().ConfigureAwait(false);
				}
			} else if ( ! codeSetByUser) {
				throw new MailException(ErrorParse, "The AuthorizationCode property must be set before calling this method.");
			}
		}
		private async Task CheckTokenAsync() {
			await authorizationFlow.StartAsync(listenHost, GetFlowState()).ConfigureAwait(false);
		}
		private async Task FetchCodeAsync() {
			// Nothing happens when authorizationCode is already set; with no userName, stateToken
			// is refreshed as in the browser path and then the call throws.
			if (IsNullOrEmpty(authorizationCode)) {
				if (IsNullOrEmpty(userName)) {
					if (shouldStoreTokens) {
						stateToken = await GetSecretAsync().ConfigureAwait(false);
					}
					shouldStoreTokens = true;
					throw new MailException(ErrorParse, "The AuthorizationCode property must be set before calling this method.");
				}
				await AuthorizeAsync(false).ConfigureAwait(false);
			}
		}
		private static async Task WriteFileAsync(byte[] data, string path) {
			FileWriter writer = null;
			try {
				LocalFile file = new LocalFile(path);
				if (file.Exists()) {
					file.Delete();
				}
				// Any failure, including the delete, becomes a MailException, and IOException from
				// Close is ignored so it cannot replace that error.
				writer = new FileWriter(path, "w");
				await writer.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
			} catch (Exception ex) {
				throw new MailException(ex);
			} finally {
				if (writer != null) {
					try {
						writer.Close();
					} catch (IOException) {
					}
				}
			}
		}

		private async Task WaitForCompletionAsync(int seconds) {
			DateTimeValue deadline = new DateTimeValue().AddSeconds(seconds);
			while ( ! isCompleted && deadline.CompareTo(DateTimeValue.CreateNow()) > 0) {
				await FinishAsync().ConfigureAwait(false);
			}
		}

		private async Task UnlockFileAsync(string file) {
			string lockPath = file + ".lock";
			string err = null;
			long expiry = Clock.CurrentMillis() + 2000L;
			// Deletion is retried for about 2000 ms, awaiting FinishAsync between tries; for
			// "a.txt" the lock file is "a.txt.lock". The first exception message is kept for the
			// final error.
			while (Clock.CurrentMillis() < expiry) {
				LocalFile lockFile = new LocalFile(lockPath);
				if (!lockFile.Exists()) {
					return;
				}
				try {
					if (lockFile.Delete()) {
						await WriteLineAsync("Unlocked file '" + file + "' successfully.").ConfigureAwait(false);
						return;
					}
				} catch (Exception ex) {
					if (err == null) {
						err = MailException.GetMessage(ex);
					}
				}
				await FinishAsync().ConfigureAwait(false);
			}
			if (err == null) {
				err = "Unlocking file '" + file + "' failed.";
			}
			throw new MailException(0, err);
		}
	}
}
