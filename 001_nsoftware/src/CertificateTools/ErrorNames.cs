using System;
using nsoftware.Sys.Internal.Public;

namespace CertificateTools
{
    /// <summary>
    /// The Kerberos context of the directory client's GSSAPI bind: user, password, service principal
    /// and realm in, the first GSSAPI token (base64) out. The token comes from the system Kerberos
    /// package (SSPI), so this runs on Windows only; the ticket lifetime is kept for the caller but
    /// the system applies its own.
    /// </summary>
    internal class ErrorNames
    {
        private readonly object owner;
        private readonly object syncRoot;
        private bool explicitCredentials;
        private string user = "", password = "", servicePrincipal = "", realm = "";
        private int ticketLifetime;
        private bool delegation;
        private byte[] token = new byte[0];
        private SecHandle context = new SecHandle(), credentials = new SecHandle(), bindings = new SecHandle();

        public ErrorNames(object owner, object syncRoot)
        {
            this.owner = owner;
            this.syncRoot = syncRoot;
        }

        /// <summary>True: the user and password given here are used; false: the logged-on user's tickets.</summary>
        public void _o9i(bool value) { explicitCredentials = value; }
        public void _WZc(string value) { user = value ?? ""; }
        public void _Kp(string value) { password = value ?? ""; }
        public void _3Ch(string value) { servicePrincipal = value ?? ""; }
        public string _GcC() { return realm; }
        public void _CLI(string value) { realm = value ?? ""; }
        public void _guE(int value) { ticketLifetime = value; }
        public int _yeg() { return ticketLifetime; }
        public void _6kI(bool value) { delegation = value; }
        public bool _swD() { return delegation; }

        /// <summary>Starts the exchange: the AP-REQ for the service principal, as a GSSAPI token.</summary>
        public void _SGe()
        {
            if (!ByteConstants.IsWindows() || Type.GetType("Mono.Runtime") != null)
            {
                throw new NativeException(105, "Kerberos authentication is only available through the system security package on Windows.");
            }
            lock (syncRoot ?? this)
            {
                SystemNTLM.FreeHandles(ref context, ref credentials);
                // "user@REALM" names carry their own realm.
                string name = user, domain = realm;
                int at = user.IndexOf('@');
                if (at > 0)
                {
                    name = user.Substring(0, at);
                    domain = user.Substring(at + 1);
                }
                int status = 0;
                token = SystemNTLM.GetAuthenticationToken("Kerberos", name, password, domain, servicePrincipal, null, explicitCredentials && user.Length > 0, ref context, ref credentials, ref bindings, delegation, 0, ref status);
            }
        }

        /// <summary>The token of the last exchange, base64-encoded.</summary>
        public byte[] _yXj()
        {
            return StringUtil.Base64Encode(token, false);
        }

        /// <summary>
        /// The name of a PA-DATA type (ProtocolError.ToString names its code so); the same table as the
        /// Kerberos credential cache's GetPaDataTypeName.
        /// </summary>
        public static string GetName(int type)
        {
            switch (type)
            {
                case 1: return "PA-TGS-REQ";
                case 2: return "PA-ENC-TIMESTAMP";
                case 3: return "PA-PW-SALT";
                case 11: return "PA-ETYPE-INFO";
                case 16: return "PA-PK-AS-REQ";
                case 17: return "PA-PK-AS-REP";
                case 19: return "PA-ETYPE-INFO2";
                case 128: return "PA-PAC-REQUEST";
                case 133: return "PA-FX-COOKIE";
                case 136: return "PA-FAST";
                case 137: return "PA-FX-ERROR";
                case 147: return "PA-PKINIT-KX";
                case 152: return "PA-REDHAT-IDP-OAUTH2";
                default: return "Unknown(" + type.ToString() + ")";
            }
        }
    }
}
