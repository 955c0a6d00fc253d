using System.IdentityModel.Tokens.Jwt;
using Microsoft.Maui.Authentication;
using Newtonsoft.Json.Linq;
using Secure.Auth.Suite.Common.Interfaces;
using Secure.Auth.Suite.Mobile.Utils;

namespace Secure.Auth.Suite.Mobile.Managers
{
    /// <summary>
    /// Absent from the first commit: the OIDC sign-in the server's parameters call for, written from its caller. It reads
    /// the authority's discovery document, signs the user in through the platform browser (WebAuthenticator, redirect
    /// Config.OIDC_REDIRECT_URI, prompt=login) and keeps the ID token when its issuer is the authority's or one of the
    /// additional issuers.
    /// </summary>
    public class OIDCAuthentication : IExternalAuthentication
    {
        private readonly string _authority;
        private readonly string _clientId;
        private readonly List<string> _additionalIssuers;
        private string _token;

        public OIDCAuthentication(string authority, string clientId, List<string> additionalIssuers)
        {
            _authority = authority;
            _clientId = clientId;
            _additionalIssuers = additionalIssuers ?? new List<string>();
        }

        public string GetToken() => _token;

        public async Task<bool> SignInAsync()
        {
            using var http = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Config.REQUEST_TIMEOUT) };
            JObject discovery = JObject.Parse(await http.GetStringAsync(_authority.TrimEnd('/') + "/.well-known/openid-configuration"));
            string issuer = (string)discovery["issuer"];
            string url = $"{discovery["authorization_endpoint"]}?client_id={Uri.EscapeDataString(_clientId)}&response_type=id_token" +
                         $"&scope={Uri.EscapeDataString(Config.OIDC_SCOPE)}&redirect_uri={Uri.EscapeDataString(Config.OIDC_REDIRECT_URI)}" +
                         $"&nonce={Guid.NewGuid():N}&{Config.OIDC_EXTRA_KEY}={Config.OIDC_EXTRA_VALUE}";

            WebAuthenticatorResult result = await WebAuthenticator.Default.AuthenticateAsync(new Uri(url), new Uri(Config.OIDC_REDIRECT_URI));
            string idToken = result?.IdToken;
            if (string.IsNullOrEmpty(idToken))
                return false;

            string tokenIssuer = new JwtSecurityTokenHandler().ReadJwtToken(idToken).Issuer;
            if (tokenIssuer != issuer && !_additionalIssuers.Contains(tokenIssuer))
                return false;

            _token = idToken;
            return true;
        }

        public Task<bool> SignOutAsync()
        {
            _token = null;
            return Task.FromResult(true);
        }
    }
}
