/*
 * Maps named configuration entries onto the client's fields and actions, and builds a Bearer
 * string from whichever grant flow is selected. ConfigAsync walks one if/else chain on the entry
 * key. When IsFlag() is true, a branch returns the current value as text; otherwise it stores the
 * entry's value, and keys matched by no branch go to FetchTokenAsync. Settings written here, such
 * as isSilentRefresh through EncodeBearerToken, are read by GetAccessTokenAsync when it runs, so
 * they must be set before a token is requested. GetAccessTokenAsync dispatches on serverAuthUrl,
 * AuthFlow and ConsentMode, then checks the code and token type before formatting the result.
 */
using System;
using System.Xml.XPath;
using System.Net.Http;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace TlsHandshake
{
	internal partial class OAuthClient : HttpConnection
	{
		#region Configuration

		/// <summary>
		/// Returns the text value for reads and "" for most writes. A branch whose condition also
		/// tests IsFlag() (DeviceUserCode, AccessTokenExp and the Microsoft365AdminConsent keys)
		/// fails that test on a write, so the write drops through the rest of the chain to
		/// FetchTokenAsync.
		/// </summary>
		public async Task<string> ConfigAsync(ConfigEntry e)
		{
			if (e.KeyEquals("AuthorizationURL"))
			{
				if (e.IsFlag())
				{
					return stateToken;
				}

				stateToken = e.GetValue();
				// A null or empty value turns shouldStoreTokens on, so writing "" sets it true and
				// any non-empty value sets it false.
				shouldStoreTokens = IsNullOrEmpty(stateToken);
			}
			else if (e.KeyEquals("WebServerHost"))
			{
				if (e.IsFlag())
				{
					return listenHost;
				}

				listenHost = e.GetValue();
			}
			else if (e.KeyEquals("ReUseWebServer"))
			{
				// This key reads and writes verifyCertificates as a bool, so the read returns
				// bool.ToString(), "True" or "False".
				if (e.IsFlag())
				{
					return verifyCertificates.ToString();
				}

				verifyCertificates = e.GetBool();
			}
			else if (e.KeyEquals("AuthorizationTokenType"))
			{
				if (e.IsFlag())
				{
					return GetTokenTypeName();
				}

				SetTokenType(e.GetValue());
			}
			else if (e.KeyEquals("WebServerResponse"))
			{
				if (e.IsFlag())
				{
					return GetSuccessHtml();
				}

				SetSuccessHtml(e.GetValue());
			}
			else if (e.KeyEquals("WebServerFailedResponse"))
			{
				if (e.IsFlag())
				{
					return GetFailureHtml();
				}

				SetFailureHtml(e.GetValue());
			}
			else if (e.KeyEquals("WebServerActive"))
			{
				if (e.IsFlag())
				{
					return IsTokenValid() ? "True" : "False";
				}
				
				// Writing true runs BeginLoginAsync and writing false runs CompleteLoginAsync,
				// while the read above reports IsTokenValid() rather than a stored flag.
				if (e.GetBool())
				{
					await BeginLoginAsync().ConfigureAwait(false);
				}
				else
				{
					await CompleteLoginAsync().ConfigureAwait(false);
				}
			}
			else if (e.KeyEquals("PollingInterval"))
			{
				if (e.IsFlag())
				{
					return maxRetries.ToString();
				}

				maxRetries = e.GetInt();
			}
			else if (e.KeyEquals("BrowserResponseTimeout"))
			{
				if (e.IsFlag())
				{
					return timeoutSeconds.ToString();
				}

				timeoutSeconds = e.GetInt();
			}
			else if (e.KeyEquals("DeviceUserCode") && e.IsFlag())
			{
				return GetExtraParameterValue("user_code");
			}
			else if (e.KeyEquals("TokenInfoURL"))
			{
				if (e.IsFlag())
				{
					// A null tokenInfoUrl is reported as "" so reads never return null.
					return tokenInfoUrl != null ? tokenInfoUrl : "";
				}

				tokenInfoUrl = e.GetRawValue();
			}
			else if (e.KeyEquals("ValidateToken"))
			{
				// Runs ExpireTokenAsync for reads and writes alike, because this branch never
				// tests IsFlag(), and then returns "".
				await ExpireTokenAsync().ConfigureAwait(false);
			}
			else if (e.KeyEquals("TokenInfoFieldCount"))
			{
				if (e.IsFlag())
				{
					return tokenParameters.Count.ToString();
				}
			}
			else if (e.KeyEquals("TokenInfoFieldName"))
			{
				if (e.IsFlag())
				{
					// Indexes tokenParameters directly with the entry index, and a null item
					// becomes "" through the null-coalescing operator.
					return tokenParameters[e.GetIndex()]?.ToString() ?? "";
				}
			}
			else if (e.KeyEquals("TokenInfoFieldValue"))
			{
				if (e.IsFlag())
				{
					// Values come from headerParameters by the same index, with null also mapped
					// to "".
					return headerParameters[e.GetIndex()]?.ToString() ?? "";
				}
			}
			else if (e.KeyEquals("JWTCertStoreType"))
			{
				if (e.IsFlag())
				{
					return signingMode.ToString();
				}

				signingMode = e.GetInt();
			}
			else if (e.KeyEquals("JWTCertStore"))
			{
				if (e.IsFlag())
				{
					return privateKey;
				}

				privateKey = e.GetValue();
			}
			else if (e.KeyEquals("JWTCertStorePassword"))
			{
				if (e.IsFlag())
				{
					return privateKeyPassword;
				}

				privateKeyPassword = e.GetValue();
			}
			else if (e.KeyEquals("JWTCertSubject"))
			{
				if (e.IsFlag())
				{
					return subject;
				}

				subject = e.GetValue();
			}
			else if (e.KeyEquals("JWTIssuer"))
			{
				if (e.IsFlag())
				{
					return serviceAccountEmail;
				}

				serviceAccountEmail = e.GetValue();
			}
			else if (e.KeyEquals("JWTAudience"))
			{
				if (e.IsFlag())
				{
					return audience;
				}

				audience = e.GetValue();
			}
			else if (e.KeyEquals("JWTSubject"))
			{
				if (e.IsFlag())
				{
					return impersonatedUser;
				}

				impersonatedUser = e.GetValue();
			}
			else if (e.KeyEquals("JWTSignatureAlgorithm"))
			{
				if (e.IsFlag())
				{
					return GetSigningAlgorithmName();
				}

				SetSigningAlgorithm(e.GetValue());
			}
			else if (e.KeyEquals("JWTValidityTime"))
			{
				if (e.IsFlag())
				{
					return tokenLifetimeSeconds.ToString();
				}

				tokenLifetimeSeconds = e.GetInt();
			}
			else if (e.KeyEquals("JWTJSONKey"))
			{
				if (e.IsFlag())
				{
					return GetKeyData();
				}

				LoadServiceAccountKey(e.GetValue());
			}
			else if (e.KeyEquals("JWTServiceProvider"))
			{
				if (e.IsFlag())
				{
					return jwtMode.ToString();
				}

				jwtMode = e.GetInt();
			}
			else if (e.KeyEquals("JWTPayload"))
			{
				if (e.IsFlag())
				{
					return redirectUri;
				}
			}
			else if (e.KeyEquals("JWTXPath"))
			{
				if (e.IsFlag())
				{
					return responsePathReader.GetXPath();
				}

				responsePathReader.SetXPath(e.GetValue());
			}
			else if (e.KeyEquals("JWTXText"))
			{
				if (e.IsFlag())
				{
					return responsePathReader.GetXText();
				}
			}
			else if (e.KeyEquals("JWTXChildCount"))
			{
				if (e.IsFlag())
				{
					return responsePathReader.GetChildCount().ToString();
				}
			}
			else if (e.KeyEquals("JWTXChildName"))
			{
				if (e.IsFlag())
				{
					int idx = e.GetIndex();
					// Indices outside 0 to GetChildCount()-1 return "" instead of indexing the
					// child list; with 3 children, index 3 gives "".
					if (idx < 0 || idx >= responsePathReader.GetChildCount())
					{
						return "";
					}

					return ((PathNode) responsePathReader.GetChildren()[idx]).GetName7();
				}
			}
			else if (e.KeyEquals("JWTXChildXText"))
			{
				if (e.IsFlag())
				{
					int idx = e.GetIndex();
					if (idx < 0 || idx >= responsePathReader.GetChildCount())
					{
						return "";
					}

					// Uses the same bounds check as the child name branch, but returns the node's
					// GetRawName().
					return ((PathNode) responsePathReader.GetChildren()[idx]).GetRawName();
				}
			}
			else if (e.KeyEquals("JWTXElement"))
			{
				if (e.IsFlag())
				{
					return responsePathReader.GetXElement();
				}
			}
			else if (e.KeyEquals("JWTXParent"))
			{
				if (e.IsFlag())
				{
					return responsePathReader.GetXParent();
				}
			}
			else if (e.KeyEquals("JWTXSubTree"))
			{
				if (e.IsFlag())
				{
					return responsePathReader.GetXSubTree();
				}
			}
			else if (e.KeyEquals("FormVarCount"))
			{
				if (e.IsFlag())
				{
					return queryParameters.GetCount().ToString();
				}

				int idx = e.GetInt();
				// Resizes the name list and the value list together, so each FormVarName index has
				// a matching FormVarValue slot.
				queryParameters.SetCount(idx);
				resourceValues.SetCount(idx);
			}
			else if (e.KeyEquals("FormVarValue"))
			{
				int idx = e.GetIndex();
				// An index at or past the current count returns "" for reads and writes, so such a
				// write is dropped; FormVarCount must be raised first.
				if (idx >= resourceValues.GetCount())
				{
					return "";
				}

				if (e.IsFlag())
				{
					return resourceValues.GetItem(idx);
				}

				resourceValues.SetItem(idx, e.GetValue());
				return "";
			}
			else if (e.KeyEquals("FormVarName"))
			{
				int idx = e.GetIndex();
				// Has the same count guard as FormVarValue, so names can only be written inside
				// the size set by FormVarCount.
				if (idx >= queryParameters.GetCount())
				{
					return "";
				}

				if (e.IsFlag())
				{
					return queryParameters.GetItem(idx);
				}

				queryParameters.SetItem(idx, e.GetValue());
				return "";
			}
			else if (e.KeyEquals("Office365Resource"))
			{
				if (e.IsFlag())
				{
					return GetResourceValue();
				}

				SetResourceValue(e.GetValue());
				return "";
			}
			else if (e.KeyEquals("Office365ServiceCapability"))
			{
				if (e.IsFlag())
				{
					return cacheKey;
				}

				cacheKey = e.GetValue();
				return "";
			}
			else if (e.KeyEquals("Office365ServiceAPIVersion"))
			{
				if (e.IsFlag())
				{
					return tokenIssuer;
				}

				tokenIssuer = e.GetValue();
				return "";
			}
			else if (e.KeyEquals("Office365ServiceEndpoint"))
			{
				if (e.IsFlag())
				{
					return tokenAudience;
				}

				// Writes to this key are ignored; only the read returns tokenAudience.
				return "";
			}
			else if (e.KeyEquals("IncludeEmptyRedirectURI"))
			{
				if (e.IsFlag())
				{
					return isPersisted ? "True" : "False";
				}

				isPersisted = e.GetBool();
			}
			else if (e.KeyEquals("AccessTokenExp") && e.IsFlag())
			{
				// Read-only: the value is computed by ReadPollInterval on each read.
				return ReadPollInterval().ToString();
			}
			else if (e.KeyEquals("AuthMethod"))
			{
				if (e.IsFlag())
				{
					return pollAttempts.ToString();
				}

				pollAttempts = e.GetInt();
			}
			else if (e.KeyEquals("CodeChallengeMethod") || e.KeyEquals("PKCEChallengeEncoding"))
			{
				if (e.IsFlag())
				{
					return PkceMethod.ToString();
				}

				PkceMethod = e.GetInt();
			}
			else if (e.KeyEquals("DeviceGrantType"))
			{
				if (e.IsFlag())
				{
					return deviceGrantType;
				}

				deviceGrantType = e.GetValue();
			}
			else if (e.KeyEquals("CreateNoWindow"))
			{
				if (e.IsFlag())
				{
					return isRetrying.ToString();
				}

				isRetrying = e.GetBool();
			}
			else if (e.KeyEquals("EncodeBearerToken"))
			{
				if (e.IsFlag())
				{
					return isSilentRefresh ? "True" : "False";
				}

				// Decides whether GetAccessTokenAsync passes the token through StringUtil.Encode
				// before adding the Bearer prefix.
				isSilentRefresh = e.GetBool();
			}
			else if (e.KeyEquals("ResponseSuccessHeading"))
			{
				if (e.IsFlag())
				{
					return successTitle;
				}

				successTitle = e.GetRawValue();
				// Storing a new success heading also clears CachedToken, and the success message
				// branch below does the same.
				CachedToken = "";
			}
			else if (e.KeyEquals("ResponseSuccessMessage"))
			{
				if (e.IsFlag())
				{
					return successMessage;
				}

				successMessage = e.GetRawValue();
				CachedToken = "";
			}
			else if (e.KeyEquals("ResponseFailureHeading"))
			{
				if (e.IsFlag())
				{
					return failureTitle;
				}

				failureTitle = e.GetRawValue();
				// The failure heading and message clear CachedRefreshToken instead of CachedToken.
				CachedRefreshToken = "";
			}
			else if (e.KeyEquals("ResponseFailureMessage"))
			{
				if (e.IsFlag())
				{
					return failureMessage;
				}

				failureMessage = e.GetRawValue();
				CachedRefreshToken = "";
			}
			else if (e.KeyEquals("ResponseHelpURL"))
			{
				if (e.IsFlag())
				{
					return HelpUrl;
				}

				HelpUrl = e.GetRawValue();
				// Each URL and image setting from here on stores the raw value and then calls
				// ResetCache.
				ResetCache();
			}
			else if (e.KeyEquals("ResponseLicenseURL"))
			{
				if (e.IsFlag())
				{
					return LicenseUrl;
				}

				LicenseUrl = e.GetRawValue();
				ResetCache();
			}
			else if (e.KeyEquals("ResponseCompanyURL"))
			{
				if (e.IsFlag())
				{
					return LogoUrl;
				}

				LogoUrl = e.GetRawValue();
				ResetCache();
			}
			else if (e.KeyEquals("ResponseProductURL"))
			{
				if (e.IsFlag())
				{
					return ProductUrl;
				}

				ProductUrl = e.GetRawValue();
				ResetCache();
			}
			else if (e.KeyEquals("ResponseProductImage"))
			{
				if (e.IsFlag())
				{
					return ProductIcon;
				}

				ProductIcon = e.GetRawValue();
				ResetCache();
			}
			else if (e.KeyEquals("ResponseCompanyImage"))
			{
				if (e.IsFlag())
				{
					return Logo;
				}

				Logo = e.GetRawValue();
				ResetCache();
			}
			else if (e.KeyEquals("Microsoft365AdminConsentTenant") && e.IsFlag())
			{
				return deviceEndpoint;
			}
			else if (e.KeyEquals("Microsoft365AdminConsentError") && e.IsFlag())
			{
				return errorUri;
			}
			else if (e.KeyEquals("Microsoft365AdminConsentErrorDesc") && e.IsFlag())
			{
				return errorDescription;
			}
			else if (e.KeyEquals("Username") || e.KeyEquals("PasswordGrantUsername"))
			{
				if (e.IsFlag())
				{
					return redirectPage;
				}

				redirectPage = e.GetRawValue();
			}
			else if (e.KeyEquals("IncludeClientCredsInBody"))
			{
				if (e.IsFlag())
				{
					return isTlsEnabled.ToString();
				}

				isTlsEnabled = e.GetBool();
			}
			else if (e.KeyEquals("PKCEVerifier"))
			{
				if (e.IsFlag())
				{
					return GetGrantTypeName();
				}

				SetGrantTypeName(e.GetValue());
			}
			else if (e.KeyEquals("ResponseMode"))
			{
				if (e.IsFlag())
				{
					return ResponseMode;
				}

				ResponseMode = e.GetRawValue();
			}
			else if (e.KeyEquals("WebServerUseBackgroundThread"))
			{
				if (e.IsFlag())
				{
					// Forwarded to authorizationFlow as a config string. A write sends
					// "UseBackgroundThread=True" or "=False", because bool concatenation yields
					// those words, and returns that call's result.
					return await authorizationFlow.ConfigAsync("UseBackgroundThread");
				}
				
				bool value = e.GetBool();
				return await authorizationFlow.ConfigAsync("UseBackgroundThread=" + value);
			}
			else
			{
				// Keys matched by no branch are handed to FetchTokenAsync, and its result is
				// returned.
				return await FetchTokenAsync(e).ConfigureAwait(false);
			}

			// Write branches that have no return of their own end here with "".
			return "";
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Runs the grant chosen by configuration, then turns authorizationCode into a Bearer
		/// string; with authorizationCode "abc" and isSilentRefresh false, the result is "Bearer
		/// abc".
		/// </summary>
		public async Task<string> GetAccessTokenAsync()
		{
			// Reset at the start of every call, before any flow runs.
			isCompleted = false;
			// A non-empty serverAuthUrl takes precedence over AuthFlow and ConsentMode entirely.
			if (!IsNullOrEmpty(serverAuthUrl))
			{
				await AuthorizeAsync(true).ConfigureAwait(false);
			}
			else
			{
				// AuthFlow values outside 0 to 4 run no flow and go straight to the checks below,
				// which then use whatever authorizationCode already holds.
				switch (AuthFlow)
				{
					case 1:
						await RefreshAccessTokenAsync().ConfigureAwait(false);
						break;
					case 2:
						await CheckDevicePollAsync().ConfigureAwait(false);
						break;
					case 4:
						await ProcessCallbackAsync().ConfigureAwait(false);
						break;
					case 0:
					case 3:
						// AuthFlow 0 and 3 share a second dispatch on ConsentMode, and ConsentMode
						// values other than 1 to 4 fall to ValidateTokenAsync.
						switch (ConsentMode)
						{
							case 1:
								await RequestJwtTokenAsync().ConfigureAwait(false);
								break;
							case 2:
								await RefreshServiceAsync().ConfigureAwait(false);
								break;
							case 3:
								await ConnectAsync4().ConfigureAwait(false);
								break;
							case 4:
								await CheckAuthorizationAsync().ConfigureAwait(false);
								// ConsentMode 4 returns "" at once, skipping both checks and the
								// Bearer formatting.
								return "";
							default:
								await ValidateTokenAsync().ConfigureAwait(false);
								break;
						}
						break;
				}
			}

			// An empty authorizationCode is an error only when IsBrowserLaunched() is true;
			// otherwise the result can be "Bearer " with an empty token.
			if (IsBrowserLaunched() && IsNullOrEmpty(authorizationCode))
				throw new MailException(ErrorAccessDenied, "The server did not return an access token.");

			// Any tokenType other than 0 is rejected, even after a flow has succeeded.
			if (tokenType != 0)
				throw new MailException(ErrorTemporarilyUnavailable, "Unsupported token type. Only the Bearer token type is allowed.");
			
			// StringUtil.Encode is applied only when isSilentRefresh is set through the
			// EncodeBearerToken key.
			var retString = $"Bearer {(isSilentRefresh ? StringUtil.Encode(3, authorizationCode) : authorizationCode)}";
			return retString;
		}

		#endregion
	} // class OAuthClient
} // namespace TlsHandshake
