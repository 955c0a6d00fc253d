using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The OAuth part of the async mail engines (ActionRunner's syncHolder). Their class for it, OAuthAuthenticator, derives
	// from the async HTTP client (OAuthClient > HttpConnection), which is not in the build, so the same calls are joined to
	// the sync core's OAuthSession (CertificateTools.OAuthClient), the one the sync SmtpMailer uses. The settings are the
	// component's OAuth object (MailOAuthSettings over TextFieldSet): access token, scope, client id and secret, refresh
	// token, return URL, server auth and token URLs.
	internal class MailOAuthSession {
		private readonly CertificateTools.OAuthSession oauth;
		private readonly TextFieldSet settings = new TextFieldSet();
		private string accessToken = "";

		internal MailOAuthSession(object owner, object context) {
			oauth = new CertificateTools.OAuthSession(null, context);
		}

		internal TextFieldSet GetSettings() { return settings; }

		public string GetAccessToken2() { return accessToken; }

		internal bool HasSettings() {
			return settings.GetName9().Length > 0 || settings.GetTitle().Length > 0 || settings.GetOwner().Length > 0 || settings.GetStatus().Length > 0 || settings.GetNote().Length > 0 || settings.GetCode().Length > 0 || settings.GetLabel().Length > 0 || settings.GetSummary().Length > 0;
		}

		// Gets a token with the settings (the sync OAuthSession.Authorize); the access and refresh tokens go back into them.
		internal async Task AuthorizeAsync(bool allowLaunchBrowser) {
			await Task.Run(() => {
				oauth.SetAccessToken(settings.GetName9());
				oauth.SetScope(settings.GetTitle());
				oauth.SetClientId(settings.GetOwner());
				oauth.SetClientSecret(settings.GetStatus());
				oauth.SetRefreshToken(settings.GetNote());
				oauth.SetRedirectUri(settings.GetCode());
				oauth.SetServerAuthUrl(settings.GetLabel());
				oauth.SetServerTokenUrl(settings.GetSummary());
				oauth.SetAllowLaunchBrowser(allowLaunchBrowser);
				accessToken = oauth.GetOAuthToken(false);
			}).ConfigureAwait(false);
			if (!accessToken.StartsWith("Bearer ", StringComparison.Ordinal)) accessToken = "Bearer " + accessToken;
			settings.SetName(oauth.GetAccessToken());
			settings.SetNote(oauth.GetRefreshToken());
		}

		// The OAuth* configuration settings, handled by the sync session.
		internal bool IsOAuthSetting(ConfigEntry entry) { return oauth.IsOAuthSetting(ToRequest(entry)); }
		protected internal async Task<string> HandleRequestAsync(ConfigEntry entry) { return oauth.HandleProperty(ToRequest(entry)); }

		private static CertificateTools.PropertyRequest ToRequest(ConfigEntry entry) {
			string name = entry.GetKey() + (entry.GetIndex() >= 0 ? "[" + entry.GetIndex() + "]" : "");
			return new CertificateTools.PropertyRequest(entry.IsFlag() ? name : name + "=" + entry.GetRawValue());
		}
	}
}
