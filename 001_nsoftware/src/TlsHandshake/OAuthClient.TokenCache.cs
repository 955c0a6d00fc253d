/*
 * Requests a password-grant token and reads and writes a token cache file whose path is held in
 * AccessToken. RequestPasswordTokenAsync builds a form body, sets the same user name and secret as
 * credentials, sends the body to tokenUri, and then clears the credentials. LoadCacheAsync parses
 * key=value lines from the file, checks that the required keys are present and passes their values
 * to ExchangeCodeAsync. SaveCacheAsync builds the text for one key from the parallel scopes and
 * audiences lists and passes it, with the path, to ComputeSignatureAsync. Both file methods run
 * their file step between LoadStateAsync and SaveStateAsync on the same path, and a finally block
 * runs the closing SaveStateAsync if a step in between throws.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal partial class OAuthClient : HttpConnection
	{
		/// <summary>
		/// When redirectPage is set, ClientId goes in as client_id and redirectPage as the user
		/// name; otherwise ClientId is the user name. For example, with ClientId "a", redirectPage
		/// and Scope empty, and no grant_type resource, the body starts "username=a&amp;password="
		/// and ends "&amp;grant_type=password".
		/// </summary>
		private async Task RequestPasswordTokenAsync()
		{
			TextBuffer body = new TextBuffer();
			if (redirectPage.Length > 0)
			{
				body.Append("client_id=");
				body.AppendEncoded(ClientId);
				body.Append("&username=");
				body.AppendEncoded(redirectPage);
			}
			else
			{
				body.Append("username=");
				body.AppendEncoded(ClientId);
			}
			body.Append("&password=");
			body.AppendEncoded(clientSecret);
			if (Scope.Length > 0)
			{
				body.Append("&scope=");
				body.AppendEncoded(Scope);
			}
			// The default password grant is left out whenever HasResource finds a grant_type
			// entry.
			if (!HasResource("grant_type"))
			{
				body.Append("&grant_type=password");
			}
			// Names come from queryParameters and values from resourceValues at the same index, so
			// the two lists must stay aligned. Names are appended as they are, and only values are
			// encoded.
			for (int i = 0; i < queryParameters.Count(); i++)
			{
				body.Append("&");
				body.Append(queryParameters.Get(i));
				body.Append("=");
				body.AppendEncoded(resourceValues.Get(i));
			}
			try
			{
				// The user name chosen here matches the one chosen for the body. The finally block
				// resets both credentials to empty even when the request throws, so they do not
				// remain set after this call.
				SetUsername(redirectPage.Length > 0 ? redirectPage : ClientId);
				SetPassword(clientSecret);
				await SendTokenRequestAsync(tokenUri, body.ToText(), true).ConfigureAwait(continueOnCapturedContext: false);
			}
			finally
			{
				SetUsername("");
				SetPassword("");
			}
		}

		private async Task LoadCacheAsync()
		{
			// The lists are emptied even when AccessToken is empty, and in that case no file is
			// read.
			scopes.Clear();
			audiences.Clear();
			if (AccessToken.Length != 0)
			{
				bool cacheRead = false;
				await WriteLineAsync("Reading OAuth token information from file '" + AccessToken + "'.").ConfigureAwait(continueOnCapturedContext: false);
				try
				{
					try
					{
						LocalFile file = new LocalFile(AccessToken);
						if (!file.Exists() || !file.IsFile())
						{
							await WriteLineAsync("File '" + AccessToken + "' doesn't exist.").ConfigureAwait(continueOnCapturedContext: false);
							// Returning here still runs the outer finally, but cacheRead is false,
							// so no extra SaveStateAsync happens.
							return;
						}
						await LoadStateAsync(AccessToken).ConfigureAwait(continueOnCapturedContext: false);
						// cacheRead is true only between LoadStateAsync and its matching
						// SaveStateAsync. If ReadFileBytes or that SaveStateAsync throws, the
						// finally block closes the pair.
						cacheRead = true;
						byte[] cacheBytes = CertificateHelper.ReadFileBytes(AccessToken);
						await SaveStateAsync(AccessToken).ConfigureAwait(continueOnCapturedContext: false);
						cacheRead = false;
						string content = StringUtil.GetString(cacheBytes);
						string grantTypeText = "";
						string clientIdText = "";
						string clientSecretText = "";
						string authUrlText = "";
						string tokenUrlText = "";
						string loginText = "";
						string accessTokenText = "";
						string refreshTokenText = "";
						string timestampText = "";
						string expiresInText = "";
						// Each matching key overwrites the earlier value, so a duplicate key keeps
						// its last value, and unknown keys are ignored.
						string[] cacheLines = StringUtil.SplitLines(content, "\r\n", true);
						for (int lineIndex = 0; lineIndex < cacheLines.Length; lineIndex++)
						{
							string line = cacheLines[lineIndex];
							// A line such as "OauthToken=" becomes "OauthToken= " so there is text
							// after the separator before SplitPair splits it. Lines that do not
							// split into two parts are logged and skipped.
							if (cacheLines[lineIndex].Length > 0 && line.EndsWith("=", StringComparison.Ordinal))
							{
								cacheLines[lineIndex] = line + " ";
							}
							string[] parts = StringUtil.SplitPair(cacheLines[lineIndex], "=", true, true);
							if (parts.Length != 2)
							{
								await WriteLineAsync("Invalid OAuth cache file line '" + cacheLines[lineIndex] + "', ignoring it.").ConfigureAwait(continueOnCapturedContext: false);
								continue;
							}
							if (parts[0].Equals(OauthGrantType))
							{
								grantTypeText = parts[1];
							}
							if (parts[0].Equals(OauthClientID))
							{
								clientIdText = parts[1];
							}
							if (parts[0].Equals(OauthClientSecret))
							{
								clientSecretText = parts[1];
							}
							if (parts[0].Equals(OauthServerAuthURL))
							{
								authUrlText = parts[1];
							}
							if (parts[0].Equals(OauthServerTokenURL))
							{
								tokenUrlText = parts[1];
							}
							if (parts[0].Equals(OauthAuthorizationScope))
							{
								loginText = parts[1];
							}
							if (parts[0].Equals(OauthToken))
							{
								accessTokenText = parts[1];
							}
							if (parts[0].Equals(OauthRefreshToken))
							{
								refreshTokenText = parts[1];
							}
							if (parts[0].Equals(OauthTokenTimestamp))
							{
								timestampText = parts[1];
							}
							if (parts[0].Equals(OauthTokenExpiresIn))
							{
								expiresInText = parts[1];
							}
						}
						// Every key except the scope entry is required, and at least one of the
						// token and the refresh token must be present. A missing key throws, and
						// the catch below reports it instead of passing it to the caller.
						if (grantTypeText.Length == 0)
						{
							throw new Exception("'OauthGrantType' is missing.");
						}
						if (clientIdText.Length == 0)
						{
							throw new Exception("'OauthClientID' is missing.");
						}
						if (clientSecretText.Length == 0)
						{
							throw new Exception("'OauthClientSecret' is missing.");
						}
						if (authUrlText.Length == 0)
						{
							throw new Exception("'OauthServerAuthURL' is missing.");
						}
						if (tokenUrlText.Length == 0)
						{
							throw new Exception("'OauthServerTokenURL' is missing.");
						}
						if (timestampText.Length == 0)
						{
							throw new Exception("'OauthTokenTimestamp' is missing.");
						}
						if (expiresInText.Length == 0)
						{
							throw new Exception("'OauthTokenExpiresIn' is missing.");
						}
						if (accessTokenText.Length == 0 && refreshTokenText.Length == 0)
						{
							throw new Exception("'OauthToken' and'OauthRefreshToken' is missing.");
						}
						// The grant type, timestamp and expiry are parsed with the current
						// culture, and text that is not a number throws into the same catch.
						string settings = FormatSettings(int.Parse(grantTypeText, CultureInfo.CurrentCulture), clientIdText, clientSecretText, authUrlText, tokenUrlText, loginText);
						await ExchangeCodeAsync(settings, accessTokenText, refreshTokenText, long.Parse(timestampText, CultureInfo.CurrentCulture), long.Parse(expiresInText, CultureInfo.CurrentCulture), false).ConfigureAwait(continueOnCapturedContext: false);
						await WriteLineAsync("Loaded OAuth cache file '" + AccessToken + "' successfully.").ConfigureAwait(continueOnCapturedContext: false);
					}
					catch (Exception readException)
					{
						// The failure is sent through SendHeaderAsync with code 305, so
						// LoadCacheAsync itself completes without throwing.
						await SendHeaderAsync(305, "Failed to read OAuth token information from file '" + AccessToken + "'. " + MailException.GetMessage(readException), GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
					}
				}
				finally
				{
					if (cacheRead)
					{
						await SaveStateAsync(AccessToken).ConfigureAwait(continueOnCapturedContext: false);
					}
				}
			}
		}

		private async Task SaveCacheAsync(string userKey)
		{
			if (AccessToken.Length != 0)
			{
				bool cacheWritten = false;
				await WriteLineAsync("Writing OAuth token information to file '" + AccessToken + "'.").ConfigureAwait(continueOnCapturedContext: false);
				try
				{
					try
					{
						// audiences holds four values for each entry of scopes: token, refresh
						// token, timestamp and expires-in. For a key at index 2 these are
						// audiences[8] through audiences[11].
						int keyIndex = scopes.IndexOf(userKey);
						// userKey is placed directly before "OauthToken=" with no separator added.
						string cacheContent = userKey + "OauthToken=" + audiences[keyIndex * 4] + "\r\nOauthRefreshToken=" + audiences[keyIndex * 4 + 1] + "\r\nOauthTokenTimestamp=" + audiences[keyIndex * 4 + 2] + "\r\nOauthTokenExpiresIn=" + audiences[keyIndex * 4 + 3];
						await LoadStateAsync(AccessToken).ConfigureAwait(continueOnCapturedContext: false);
						cacheWritten = true;
						await OAuthClient.ComputeSignatureAsync(StringUtil.EncodeLabel(cacheContent), AccessToken).ConfigureAwait(continueOnCapturedContext: false);
						await SaveStateAsync(AccessToken).ConfigureAwait(continueOnCapturedContext: false);
						cacheWritten = false;
					}
					catch (Exception ex)
					{
						// Unlike loading, a failed write is rethrown to the caller as
						// MailException 304.
						throw new MailException(304, "Failed to write OAuth token information to file '" + AccessToken + "'. " + MailException.GetMessage(ex));
					}
				}
				finally
				{
					// Closes the LoadStateAsync pair when ComputeSignatureAsync or SaveStateAsync
					// threw after cacheWritten was set.
					if (cacheWritten)
					{
						await SaveStateAsync(AccessToken).ConfigureAwait(continueOnCapturedContext: false);
					}
				}
			}
		}
	}
}
