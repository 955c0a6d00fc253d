/*
 * Obtains SSO role credentials in up to three stages and installs them on the client.
 * EnsureSsoCredentialsAsync checks expiry and configuration, then may run PutBucketCorsAsync,
 * which starts a loopback OAuth listener, registers the client when its registration has lapsed
 * and captures an authorization code and code verifier. It then runs DeleteBucketCorsAsync to
 * refresh the access token and DeleteBucketTaggingAsync to exchange it for role keys. The stages
 * share state through objectInfo and the credentials field, which PutBucketCorsAsync creates and
 * EnsureSsoCredentialsAsync closes.
 */
using System;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary {
/// <summary>
/// Makes sure that valid SSO role credentials are available, running the authorization,
/// token refresh and credential exchange steps as needed.
/// </summary>
private async Task EnsureSsoCredentialsAsync() {
 // Nothing is done while the client registration and access token are both unexpired and
 // endpointHostBuffer._0gC() returns a positive value.
 if ((objectInfo.ClientExpiresAt > Clock._Ech()) && (endpointHostBuffer._0gC() > 0) &&
     (objectInfo.AccessTokenExpiresAt > Clock._Ech()))
 {
  return;
 }

 if (!objectInfo.IsConfigured())
 {
  return;
 }

 // Validate SSOAccountId
 if (objectInfo.AccountId.Length == 0)
 {
  throw new MailException(202, "SSOAccountId is required");
 }
 if (!SsoConfig.IsValidAccountId(objectInfo.AccountId))
 {
  throw new MailException(202, "Invalid SSOAccountId value: " + objectInfo.AccountId);
 }

 // Validate SSORoleName
 if (objectInfo.RoleName.Length == 0)
 {
  throw new MailException(202, "SSORoleName is required");
 }
 if (!SsoConfig.IsValidRoleName(objectInfo.RoleName))
 {
  throw new MailException(202, "Invalid SSORoleName value: " + objectInfo.RoleName);
 }

 try
 {
  // The authorization flow runs only when the client id or secret is missing, the registration has
  // expired, or refresh token, authorization code and code verifier are all empty.
  if (objectInfo.ClientId.Length == 0 ||
      objectInfo.ClientSecret.Length == 0 ||
      objectInfo.ClientExpiresAt < Clock._Ech() ||
      ((objectInfo.RefreshToken.Length == 0) && (objectInfo.AuthorizationCode.Length == 0) && (objectInfo.CodeVerifier.Length == 0)))
  {
   await PutBucketCorsAsync().ConfigureAwait(false);
  }

  await DeleteBucketCorsAsync().ConfigureAwait(false);

  await DeleteBucketTaggingAsync().ConfigureAwait(false);

  if (_cEA(requestBuilder._L5E()) > 0)
  {
   SetRegion(requestBuilder._L5E());
  }
 }
 finally
 {
  // Runs even when a stage throws, so the listener started by PutBucketCorsAsync is completed. Its
  // errors are swallowed so they cannot replace the original exception, and clearing the field
  // makes the next call build a new client.
  if (credentials != null)
  {
   try
   {
    await credentials.CompleteLoginAsync().ConfigureAwait(false);
   }
   catch (Exception) { }
   credentials = null;
  }
 }
}

/// <summary>
/// Refreshes the SSO access token with the registered client.
/// </summary>
private async Task DeleteBucketCorsAsync() {
 // The token refresh needs a registered client, so a missing id or secret fails before any request
 // is made.
 if (objectInfo.ClientId.Length == 0)
 {
  throw new MailException(202, "SSOClientId is required");
 }

 if (objectInfo.ClientSecret.Length == 0)
 {
  throw new MailException(202, "SSOClientSecret is required");
 }
 await objectInfo.RefreshTokenAsync(new RedactingLogger(this))
   .ConfigureAwait(false);
}

/// <summary>
/// Exchanges the SSO access token for role credentials and applies them to this instance.
/// </summary>
private async Task DeleteBucketTaggingAsync() {
 if (objectInfo.AccessToken.Length == 0)
 {
  throw new MailException(202, "SSOAccessToken is required");
 }

 RedactingLogger logger = new RedactingLogger(this);
 logger.SetSensitiveValue(objectInfo.AccessToken);


 await objectInfo.RefreshRoleCredentialsAsync(logger)
   .ConfigureAwait(false);


 // The request succeeded. Copy the credentials to this instance.
 SetKey(objectInfo.AccessKeyId);

 // Role keys are read from objectInfo only after the exchange returns without throwing. The secret
 // key goes to SetSessionId and the session token to endpointHostBuffer.
 SetSessionId(objectInfo.SecretAccessKey);

 endpointHostBuffer._kFd(objectInfo.SessionToken);
}

/// <summary>
/// Starts the local callback listener, registers the client if needed and runs the
/// authorization code flow to obtain an authorization code and code verifier.
/// </summary>
private async Task PutBucketCorsAsync() {
 if (StringUtil._Hch(objectInfo.ClientName))
 {
  throw new MailException(202, "SSOClientName must be provided when SSOEnabled is true");
 }

 if (StringUtil._Hch(objectInfo.Region))
 {
  throw new MailException(202, "SSORegion must be provided when SSOEnabled is true");
 }

 // Validate SSORegion is a valid AWS region.
 if (!SsoConfig.IsValidSsoName(objectInfo.Region))
 {
  throw new MailException(202, "Invalid SSORegion value: " + objectInfo.Region);
 }

 if (StringUtil._Hch(objectInfo.RegistrationScopes))
 {
  throw new MailException(202, "SSORegistrationScopes must be provided when SSOEnabled is true");
 }

 credentials = new OAuthClient(null, new object());
 credentials.SetListenHost("127.0.0.1");
 credentials.SetFlowState(objectInfo.OAuthWebServerPort);
 credentials.SetFlowActive(objectInfo.OAuthWebServerSslEnabled ? true : false);
 credentials.SetTimeoutSeconds(objectInfo.OAuthWebServerResponseTimeout);
 if (objectInfo.OAuthWebServerCertStore.Length > 0 && objectInfo.OAuthWebServerCertSubject.Length > 0)
 {
  credentials.SetServiceAccountKey(new Certificate2(objectInfo.OAuthWebServerCertType, objectInfo.OAuthWebServerCertStore, objectInfo.OAuthWebServerCertPassword, objectInfo.OAuthWebServerCertSubject));
 }

 await credentials.BeginLoginAsync()
   .ConfigureAwait(false);

 objectInfo.RedirectUri = (objectInfo.OAuthWebServerSslEnabled ? "https" : "http") + "://127.0.0.1" + ":" + credentials.GetFlowState().ToString();

 if (Clock._Ech() > objectInfo.ClientExpiresAt)
 {
  {
   RedactingLogger logger = new RedactingLogger(this);
   await objectInfo.EnsureClientAsync(logger)
     .ConfigureAwait(false);
  }
  // A new registration clears RefreshToken, so no token from the earlier client is kept.
  objectInfo.RefreshToken = "";
 }

 ThrowIfInterrupted();
 credentials.SetClientId(objectInfo.ClientId);
 credentials.SetClientSecret(objectInfo.ClientSecret);
 credentials.SetAuthState(0);
 credentials.SetAuthorizationUri("https://oidc." + objectInfo.Region + ".amazonaws.com/authorize");
 credentials.SetTokenUri("https://oidc." + objectInfo.Region + ".amazonaws.com/token");
 credentials.SetResponseTypeValue(2);
 credentials.SetDeviceCode(StringUtil._NrF(StringUtil._SE(objectInfo.RedirectUri)));

 await credentials.RefreshAsync()
   .ConfigureAwait(false);

 // Stores the results of the flow as the authorization code and code verifier that
 // EnsureSsoCredentialsAsync checks before deciding to rerun it.
 objectInfo.AuthorizationCode = credentials.GetUserName();
 objectInfo.CodeVerifier = credentials.GetGrantTypeName();
}

}
}
