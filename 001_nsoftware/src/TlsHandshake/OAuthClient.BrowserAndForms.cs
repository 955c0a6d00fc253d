/*
 * Drives the interactive part of authorization. LaunchBrowserAsync builds a redirect URI from a
 * local listener when none is set, obtains a URL through ValidateScopesAsync and may run a command
 * to open it. It then loops on FinishAsync until the listener stops waiting, isCompleted is set,
 * or a timeout passes. LockFileAsync claims a file by creating a sibling ".lock" file, retrying
 * for 2000 clock units and deleting stale lock files. The form and payload senders pass their
 * first argument through RedactSecrets before sending it. DetermineTenantAsync runs authorization
 * with shouldStoreTokens temporarily cleared.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
  internal partial class OAuthClient : HttpConnection
  {
    private async Task<string> FetchProductImageHtmlAsync()
    {
      return await BuildImageHtmlAsync(ProductIcon).ConfigureAwait(false);
    }

    /// <summary>
    /// Launches the browser to display the authorization prompt
    /// </summary>
    private async Task LaunchBrowserAsync()
    {
      // All of this runs only when no authorization code is held yet; otherwise the method returns
      // at once.
      if (IsNullOrEmpty(authorizationCode))
      {
        if (!IsConsentRequired())
          throw new MailException(ErrorCertificate, "AllowLaunchBrowser is false, launch browser failed.");
        if (IsNullOrEmpty(RedirectUri))
        {
          if (!authorizationFlow.IsListening())
            await CheckTokenAsync().ConfigureAwait(false);
          RedirectUri = (IsFlowActive() ? "https" : "http") + "://" + listenHost + ":" + authorizationFlow.GetLocalPort();
        }

        // A fresh secret replaces stateToken only if the flag is already set. The flag is then
        // forced on for later calls.
        if (shouldStoreTokens)
          stateToken = await GetSecretAsync().ConfigureAwait(false);

        shouldStoreTokens = true;

        // One-element arrays act as in/out slots, and the results are read back from index 0.
        // AuthFlow 3 starts with an empty command.
        string[] scopes = new string[] { GetOpenCommand() };
        if (AuthFlow == 3)
          scopes[0] = "";

        string[] redirectUris = new string[] { stateToken };
        await ValidateScopesAsync(redirectUris, scopes).ConfigureAwait(false);
        stateToken = redirectUris[0];

        // An empty command skips the launch, but the wait below still runs if the flow is
        // listening.
        if (!IsNullOrEmpty(scopes[0]))
        {
          await WriteLineAsync("Launching a browser with the authorization URL: " + stateToken).ConfigureAwait(false);

          RunCommand(scopes[0], stateToken, false, isRetrying);
        }

        if (authorizationFlow.IsListening())
        {
          authorizationFlow.SetWaiting(true);

          // A timeout of zero or less sets no deadline, so the loop can wait indefinitely.
          if (timeoutSeconds > 0)
            tokenTimestamp = Clock.GetTimestamp() + timeoutSeconds * millisecondsPerSecond;

          while (authorizationFlow.IsWaiting() && !isCompleted)
          {
            await FinishAsync().ConfigureAwait(false);
            await authorizationFlow.FinishAsync().ConfigureAwait(false);
            
            if (isCompleted)
              authorizationFlow.SetWaiting(false);

            // On timeout, waiting is cleared and CompleteLoginAsync runs before error 201 is
            // thrown.
            if (timeoutSeconds > 0 && Clock.GetTimestamp() > tokenTimestamp)
            {
              authorizationFlow.SetWaiting(false);
              await CompleteLoginAsync().ConfigureAwait(false);

              throw new MailException(201, "Timeout.");
            }
          }

          // After a normal exit, CompleteLoginAsync runs only when verifyCertificates is false.
          if (!verifyCertificates)
            await CompleteLoginAsync().ConfigureAwait(false);
        }
      }
    }

    private async Task ProcessCallbackAsync()
    {
      if (IsNullOrEmpty(authorizationCode))
      {
        errorMessage = BuildJwt();
        await AuthorizeAsync(false).ConfigureAwait(false);
      }
    }

    // <summary>
    // Locks a file using a .lock file.
    // </summary>
    private async Task LockFileAsync(string FilePath)
    {
      string lockFilePath = FilePath + ".lock";
      long deadline = Clock.GetTimestamp() + 2000L;

      string failure = null;
      while (Clock.GetTimestamp() < deadline)
      {
        LocalFile lockFile = new(lockFilePath);
        if (!lockFile.Exists())
        {
          try
          {
            if (!lockFile.TryCreate())
            {
              // Only the first failure reason is kept, so the final error reports the earliest
              // problem.
              if (failure == null)
                failure = "Lock file '" + FilePath + "' failed.";
            }
            else
            {
              await WriteLineAsync("Locked file '" + FilePath + "' successfully.").ConfigureAwait(false);
              return;
            }
          }
          catch (IOException ex)
          {
            if (failure == null)
              failure = MailException.GetMessage(ex);
          }
        }
        else if (lockFile.GetLastModified() < Clock.GetTimestamp() - 2000L)
        {
          try{lockFile.Delete();} catch(Exception){}
        }

        await FinishAsync().ConfigureAwait(false);
      }

      // If no create attempt failed, the lock file existed for the whole window.
      if (failure == null)
        failure = "The file '" + FilePath + "' is already locked by another process.";
      throw new MailException(0, failure);
    }

    private async Task PostFormAsync(string Primary, string Secondary)
    {
      Primary = RedactSecrets(Primary, Secondary);
      await PostJsonAsync(Primary, Secondary).ConfigureAwait(false);
    }

    private async Task SendPayloadAsync(string Primary, string Secondary)
    {
      Primary = RedactSecrets(Primary, Secondary);
      // The argument is redacted here and again inside PostFormAsync.
      await PostFormAsync(Primary, Secondary).ConfigureAwait(false);
    }

    private async Task PutFormAsync(string Primary, string Secondary)
    {
      Primary = RedactSecrets(Primary, Secondary);
      await PutDataAsync(Primary, Secondary).ConfigureAwait(false);
    }

    /// <summary>
    /// Determines the tenant.
    /// </summary>
    private async Task DetermineTenantAsync()
    {
      stateToken = await GetSecretAsync().ConfigureAwait(false);
      bool wasPending = shouldStoreTokens;
      try
      {
        shouldStoreTokens = false;
        await RunAuthorizationAsync(false, true).ConfigureAwait(false);
      }
      finally
      {
        // The flag is restored in finally, so a failing run cannot leave it cleared.
        shouldStoreTokens = wasPending;
      }

      if (deviceEndpoint.Length == 0)
        throw new MailException(ErrorSignature, "Failed to get tenant");
    }

    private async Task PollAsync()
    {
      NetworkHelpers.ResetHandle(requestHandle);
      // The handle is reset around a loop that waits 20 units per pass, with no upper bound.
      while (!tokenRequest.IsDone())
      {
        await NetworkHelpers.DelayAsync(requestHandle, 20).ConfigureAwait(false);
      }

      NetworkHelpers.ResetHandle(requestHandle);
    }
  }
}
