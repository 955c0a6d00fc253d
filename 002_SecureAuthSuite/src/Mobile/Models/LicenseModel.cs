/*
 * Holds a product license read from a JWT. The token constructor decodes the token, takes the
 * LICENSE_INFORMATION claim, parses its JSON and fills Feature, ExpiresOn and Status. The
 * parameterless constructor leaves defaults for callers that set the properties themselves.
 */
using IRP.Common.Enumerator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace Secure.Auth.Suite.Mobile.Models
{
    public class LicenseModel
    {
        public LicenseModel()
        {
            
        }
        public LicenseModel(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            // A malformed token throws here. After that, a missing or empty claim throws, and a
            // missing JSON key or unknown enum name throws while the properties are filled.
            var jsSec = handler.ReadJwtToken(token);
            var claimIdentity = new ClaimsIdentity(jsSec.Claims);
            var claim = claimIdentity?.FindFirst(LICENSE_INFORMATION);
            var licenseInformation = claim?.Value;
            if (string.IsNullOrEmpty(licenseInformation))
            {
                throw new Exception("Invalid license token in request");
            }
            JObject jsonObject = JsonConvert.DeserializeObject<JObject>(licenseInformation);
            Token = token;
            // Enum.Parse is case-sensitive and also accepts numeric strings.
            Feature = (EntityCapabilities)Enum.Parse(typeof(EntityCapabilities), jsonObject["Feature"].ToString());
            ExpiresOn = Convert.ToDateTime(jsonObject["ExpiresOn"]);
            Status = (LicenseStatus)Enum.Parse(typeof(LicenseStatus), jsonObject["Status"].ToString());
        }
        private static readonly string LICENSE_INFORMATION = "LICENSE_INFORMATION";
        public string Token { get; set; }

        public EntityCapabilities Feature { get; set; }

        /// <summary>
        /// Both timestamps default to local time at construction; the token constructor then
        /// overwrites ExpiresOn from the claim but leaves LastUpdateTime.
        /// </summary>
        public DateTime ExpiresOn { get; set; } = DateTime.Now;
        public DateTime LastUpdateTime { get; set; } = DateTime.Now;

        public LicenseStatus Status { get; set; }
    }

}
