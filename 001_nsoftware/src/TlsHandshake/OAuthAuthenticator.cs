/*
 * Wraps an OAuth client for a mail session. AuthorizeAsync copies the eight fields of a
 * TextFieldSet onto the base client, requests a token and prefixes it with "Bearer ". It then
 * writes the authorization code and auth URL back into the fields. HandleRequestAsync maps a fixed
 * set of OAuth configuration keys to getters and setters and passes every other key to the base
 * handler. The event and log overrides forward their arguments, with an "[OAuth] " tag, to the
 * session when one was given. InterruptAsync resets the local state before the base interrupt
 * runs.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading;

namespace TlsHandshake {
  internal class OAuthAuthenticator : OAuthClient {

    #region Members

    private IMailSession _session;
    private String _accessToken;
    private bool _refreshRequested = false;
    private TextFieldSet _settings = new TextFieldSet();
    private bool _automaticRefresh = true;

    #endregion

    #region Constructors

    /// <summary>
    /// The session is kept only if it implements IMailSession; otherwise _session stays null and
    /// every forwarding override below does nothing. The base constructor receives null rather than
    /// the session.
    /// </summary>
    internal OAuthAuthenticator(object session, object context) : base(null,context) {
      if (session is IMailSession) {
        _session = (IMailSession) session;
      }

    }

  

    #endregion
		
	
    internal TextFieldSet GetSettings() {
      return _settings;
    }
    
    internal bool IsAutomaticRefreshEnabled() {
      return _automaticRefresh;
    }
    
    //parameters

    public void SetRefreshRequested(bool value) {
      _refreshRequested = value;
    }

    public String GetAccessToken2() {
      return _accessToken;
    }

    //end parameters

    internal bool HasSettings() {
      // True when any of the eight fields that AuthorizeAsync copies is non-empty.
      return _settings.GetName9().Length>0 || _settings.GetTitle().Length>0 || _settings.GetOwner().Length>0 || _settings.GetStatus().Length>0 || _settings.GetNote().Length>0 || _settings.GetCode().Length>0 || _settings.GetLabel().Length>0 || _settings.GetSummary().Length>0;
    }

    /// <summary>
    /// Restores the constructor defaults, with automatic refresh on and no refresh requested, and
    /// empties the token before the base interrupt.
    /// </summary>
    public override async Task InterruptAsync() {
      _settings.Reset();
      _automaticRefresh = true;
      _accessToken = "";
      _refreshRequested = false;
      await BaseInterruptAsync().ConfigureAwait(false);
    }
			
    internal bool IsOAuthSetting(ConfigEntry entry) {
      // These keys are the ones HandleRequestAsync answers itself; any other key is left to the
      // base handler.
      return entry.KeyEquals("OAuthAccessTokenExpiration") || entry.KeyEquals("OAuthAutomaticRefresh") || entry.KeyEquals("OAuthBrowserResponseTimeout") || entry.KeyEquals("OAuthParamCount") || entry.KeyEquals("OAuthParamName") || entry.KeyEquals("OAuthParamValue") || entry.KeyEquals("OAuthPKCEChallengeEncoding") || entry.KeyEquals("OAuthUsePKCE") || entry.KeyEquals("OAuthWebServerPort") || entry.KeyEquals("OAuthWebServerActive") || entry.KeyEquals("OAuthTimeout");
    }

    internal async Task AuthorizeAsync(bool forceRefresh) {
      SetAuthorizationCode(_settings.GetName9());
      SetScope(_settings.GetTitle());
      SetClientId(_settings.GetOwner());
      SetClientSecret(_settings.GetStatus());
      SetServerAuthUrl(_settings.GetNote());
      SetServerTokenUrl(_settings.GetCode());
      SetAuthorizationUri(_settings.GetLabel());
      SetTokenUri(_settings.GetSummary());
      // forceRefresh only selects silent mode. The refresh flag that RequestConsentAsync receives
      // comes from SetRefreshRequested.
      SetSilentMode(forceRefresh);
      // Runs before the token request so that a TransferSession's proxy and log level apply to it.
      ApplySessionSettings();
      _accessToken = await RequestConsentAsync(_refreshRequested).ConfigureAwait(false);
      // The ordinal check is case-sensitive, so "abc" becomes "Bearer abc" and "bearer abc"
      // becomes "Bearer bearer abc".
      if (_accessToken.StartsWith("Bearer ", StringComparison.Ordinal)==false) _accessToken = "Bearer " + _accessToken;
      // Writes back the code and auth URL the client holds after the request, so a later
      // AuthorizeAsync copies them again.
      _settings.SetName(GetAuthorizationCode());
      _settings.SetNote(GetServerAuthUrl());
    }

    /// <summary>
    /// For each key, an entry with IsFlag set is a read that returns the current value as a string.
    /// Any other entry applies its value and returns "". A non-flag OAuthAccessTokenExpiration
    /// entry is not handled here and falls through to the base handler.
    /// </summary>
    protected internal override async Task<String> HandleRequestAsync(ConfigEntry entry) {
      if (entry.KeyEquals("OAuthAccessTokenExpiration"))
        if (entry.IsFlag()) return GetPollIntervalMs().ToString(); 
      if (entry.KeyEquals("OAuthAutomaticRefresh")) {
        if (entry.IsFlag()) return _automaticRefresh ? "True" : "False";
        else _automaticRefresh = entry.GetBool();
        return "";
      }
      if (entry.KeyEquals("OAuthBrowserResponseTimeout")) {
        if (entry.IsFlag()) return GetTimeoutSeconds().ToString();
        else SetTimeoutSeconds(entry.GetInt());
        return "";
      }
      if (entry.KeyEquals("OAuthParamCount")) {
        if (entry.IsFlag()) return GetExtraParameters().Count.ToString();
        else SetParamCount(entry.GetInt());
        return "";
      }
      if (entry.KeyEquals("OAuthParamName")) {
        // An index at or past the list size returns "" for both reads and writes, so
        // OAuthParamCount must be raised first to create entries.
        int index = entry.GetIndex();
        if (index >= GetExtraParameters().Count) return "";
        if (entry.IsFlag()) return ((ConnectionSettings) GetExtraParameters()[index]).GetName3();
        else ((ConnectionSettings) GetExtraParameters()[index]).SetName(entry.GetValue());
        return "";
      }
      if (entry.KeyEquals("OAuthParamValue")) {
        int index = entry.GetIndex();
        if (index >= GetExtraParameters().Count) return "";
        if (entry.IsFlag()) return ((ConnectionSettings) GetExtraParameters()[index]).GetSecret();
        else ((ConnectionSettings) GetExtraParameters()[index]).SetSecret(entry.GetValue());
        return "";
      }
      if (entry.KeyEquals("OAuthPKCEChallengeEncoding")) {
        if (entry.IsFlag()) return GetResponseTypeValue().ToString();
        else SetResponseTypeValue(entry.GetInt());
        return "";
      }
      if (entry.KeyEquals("OAuthUsePKCE")) {
        if (entry.IsFlag()) return IsResponseTypeSet() ? "True" : "False";
        else SetResponseType(entry.GetBool());
        return "";
      }
      if (entry.KeyEquals("OAuthWebServerPort")) {
        if (entry.IsFlag()) return GetFlowState().ToString();
        else SetFlowState(entry.GetInt());
        return "";
      }
      if (entry.KeyEquals("OAuthWebServerActive")) {
        // Reading reports IsTokenValid; writing true starts the login and writing false completes
        // it.
        if (entry.IsFlag()) return IsTokenValid() ? "True" : "False";
        else if (entry.GetBool()) await BeginLoginAsync().ConfigureAwait(false);
        else await CompleteLoginAsync().ConfigureAwait(false);
        return "";
      }
      if (entry.KeyEquals("OAuthTimeout")) {
        if (entry.IsFlag()) return GetTimeout().ToString();
        else SetTimeout8(entry.GetInt());
        return "";
      }
      return await (this).BaseHandleRequestAsync(entry).ConfigureAwait(false);
    }
  
    /// <summary>
    /// When automatic refresh is off, the first element of refreshToken is cleared, so no refresh
    /// token is passed back through it.
    /// </summary>
    public override void OnScopesUpdated(int status, String name, String value, String scope, String tokenType, String expires, String[] names, String[] refreshToken, long[] issued, long[] lifetime ) {
      if (_automaticRefresh==false) {
        refreshToken[0]="";
      }

    }

    private void ApplySessionSettings() {
      // Only a TransferSession supplies a proxy and log level; other sessions leave the client's
      // values as they are.
      if (_session is TransferSession) {
        TransferSession session = (TransferSession)(object) _session;
        SetProxy(session.GetProxy());
        SetLogLevel(session.GetLogLevel());
      }

    }

    /// <summary>
    /// Only grows the list. A negative count acts as 0 and a count below the current size removes
    /// nothing; for example, a count of 3 with 1 entry adds 2 empty ConnectionSettings.
    /// </summary>
    private void SetParamCount(int count) {
      if (count < 0) count = 0;
      while (GetExtraParameters().Count<count) GetExtraParameters().Add(new ConnectionSettings());
    }


    public override async Task FireSSLStatus(String status, CancellationToken cancellationToken) {
      if (_session != null) await _session.SelectFolderAsync("[OAuth] SSLStatus: " + status, cancellationToken).ConfigureAwait(false);
    }

    public override async Task ReportAsync(int logLevel, String message, CancellationToken cancellationToken) {
      if (_session != null) await _session.FetchPartAsync(logLevel, "[OAuth] " + message, cancellationToken).ConfigureAwait(false);
    }

    public override void RaiseError(int code, String message) {
      // This synchronous override blocks on the async session call through WaitSync, using the
      // client's own cancellation token.
      if (_session != null) Common.SyncExtensions.WaitSync(_session.FetchPartAsync(code, "[OAuth] " + message, GetCancellationToken()));

    }

    public override async Task ExchangeAsync(int logLevel, String message, String source, CancellationToken cancellationToken) {
      if (_session != null) await _session.StoreFlagsAsync(logLevel, "[OAuth] " + message, source, cancellationToken).ConfigureAwait(false);
    }
  
    public override void RaiseLog(int logLevel, String message, String source) {
      // Same blocking pattern as RaiseError, forwarding to StoreFlagsAsync with the source.
      if (_session != null) Common.SyncExtensions.WaitSync(_session.StoreFlagsAsync(logLevel, "[OAuth] " + message, source, GetCancellationToken()));

    }

    public override async Task ValidateScopesAsync(String[] names, String[] values) {
      if (_session != null) await _session.CopyMessagesAsync(names, values, GetCancellationToken()).ConfigureAwait(false);
    }

    public override async Task FireSSLServerAuthentication(byte[] certificateBytes, String certificateSubject, String certificateIssuer, string certificateThumbprint, bool[] certificateFlags, CancellationToken cancellationToken) {
      if (_session != null) await _session.AppendMessageAsync(certificateBytes, certificateSubject, certificateIssuer, certificateThumbprint, certificateFlags, cancellationToken).ConfigureAwait(false);
    }

    #region Component Methods
    /// <summary>
    /// These wrappers expose the base implementations to the overrides above, and DebuggerHidden
    /// keeps the debugger from stepping into them.
    /// </summary>
    [DebuggerHidden]
    private Task BaseInterruptAsync() {
      return base.InterruptAsync();
    }

    [DebuggerHidden]
    private Task<String> BaseHandleRequestAsync(ConfigEntry entry) {
      return base.HandleRequestAsync(entry);
    }

	#endregion
  }
}
