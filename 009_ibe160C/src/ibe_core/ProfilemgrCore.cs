using nsoftware.InEDI;

namespace ibe_core {
    // Events a profile manager core raises on the component that owns it.
    internal interface IProfilemgrEvents {
        void FireError(int errorCode, string description);
        void FirePartner(string partnerIdentifier, string partnerURL);
        void FirePartnerDirectory(string name, string[] directory);
        void FireProperty(string propName, string propValue);
    }

    // AS2 profile manager: the own and the trading partners' profiles (organization, e-mail, URLs,
    // security and MDN preferences, certificates, and any further named properties) kept as
    // name=value lines in DataDir/<organization>/partner.cfg, with the folders that file
    // management uses (Incoming, Outgoing, Sent, Pending, PendingInfo, Logs, Deleted) beside it.
    internal sealed class ProfilemgrCore : ibe160C.um {
        private const string ProfileFile = "partner.cfg";
        private static readonly string[] Certificates = { "EncryptionCert", "SigningCert", "SSLCert" };
        private IProfilemgrEvents events;
        private string dataDir = "";
        private bool createDirStruct = true;
        private string profileDir = "";
        private System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        private System.Collections.Generic.Dictionary<string, ibe160C.CertificateObject> certificates = new System.Collections.Generic.Dictionary<string, ibe160C.CertificateObject>(System.StringComparer.OrdinalIgnoreCase);

        public ProfilemgrCore(object owner, object context) : base(context) {
            events = owner as IProfilemgrEvents;
        }

        public object GetSyncObject() { return GetSyncRoot(); }
        public void SetSyncObject(object value) { P(value); }

        /// <summary>Hands an error from an event handler to the owner's error event.</summary>
        public void ProcessException(InEDIException ex) {
            if (events != null) events.FireError(ex.Code, ex.Message);
        }

        public string GetProperty(string name) {
            string value;
            return values.TryGetValue(name ?? "", out value) ? value : "";
        }

        public void SetProperty(string name, string value) {
            if (ibe160C.Pb.Dp(name) || name.IndexOf('=') >= 0 || name.IndexOfAny(new char[] { '\r', '\n' }) >= 0) throw new InEDIException(null, 1301, "Invalid property name: " + name);
            if (!values.ContainsKey(name)) names.Add(name);
            values[name] = (value ?? "").Replace("\r", "").Replace("\n", "");
        }

        private bool Flag(string name) { return GetProperty(name) == "True"; }
        private void Flag(string name, bool value) { SetProperty(name, value ? "True" : "False"); }

        public string GetAsyncMDNURL() { return GetProperty("AsyncMDNURL"); }
        public void SetAsyncMDNURL(string value) { SetProperty("AsyncMDNURL", value); }
        public string GetEmail() { return GetProperty("Email"); }
        public void SetEmail(string value) { SetProperty("Email", value); }
        public string GetOrganization() { return GetProperty("Organization"); }
        public void SetOrganization(string value) { SetProperty("Organization", value); }
        public string GetURL() { return GetProperty("URL"); }
        public void SetURL(string value) { SetProperty("URL", value); }
        public bool GetOptionCompress() { return Flag("OptionCompress"); }
        public void SetOptionCompress(bool value) { Flag("OptionCompress", value); }
        public bool GetOptionEncrypt() { return Flag("OptionEncrypt"); }
        public void SetOptionEncrypt(bool value) { Flag("OptionEncrypt", value); }
        public bool GetOptionSign() { return Flag("OptionSign"); }
        public void SetOptionSign(bool value) { Flag("OptionSign", value); }
        public bool GetRequestMDN() { return Flag("RequestMDN"); }
        public void SetRequestMDN(bool value) { Flag("RequestMDN", value); }
        public bool GetRequestMDNSigned() { return Flag("RequestMDNSigned"); }
        public void SetRequestMDNSigned(bool value) { Flag("RequestMDNSigned", value); }
        public bool GetRequestMDNSynchronous() { return Flag("RequestMDNSynchronous"); }
        public void SetRequestMDNSynchronous(bool value) { Flag("RequestMDNSynchronous", value); }
        public bool GetRequireEncrypt() { return Flag("RequireEncrypt"); }
        public void SetRequireEncrypt(bool value) { Flag("RequireEncrypt", value); }
        public bool GetRequireSign() { return Flag("RequireSign"); }
        public void SetRequireSign(bool value) { Flag("RequireSign", value); }

        public ibe160C.CertificateObject GetEncryptionCert() { return Cert("EncryptionCert"); }
        public void SetEncryptionCert(ibe160C.CertificateObject value) { certificates["EncryptionCert"] = value; }
        public ibe160C.CertificateObject GetSigningCert() { return Cert("SigningCert"); }
        public void SetSigningCert(ibe160C.CertificateObject value) { certificates["SigningCert"] = value; }
        public ibe160C.CertificateObject GetSSLCert() { return Cert("SSLCert"); }
        public void SetSSLCert(ibe160C.CertificateObject value) { certificates["SSLCert"] = value; }

        private ibe160C.CertificateObject Cert(string name) {
            ibe160C.CertificateObject cert;
            return certificates.TryGetValue(name, out cert) ? cert : null;
        }

        public bool GetCreateDirStruct() { return createDirStruct; }
        public void SetCreateDirStruct(bool value) { createDirStruct = value; }
        public string GetDataDir() { return dataDir; }
        public void SetDataDir(string value) { dataDir = value ?? ""; }

        private string Dir(string name) { return profileDir.Length == 0 ? "" : System.IO.Path.Combine(profileDir, name); }
        public string GetDirDeleted() { return Dir("Deleted"); }
        public string GetDirIncoming() { return Dir("Incoming"); }
        public string GetDirLogs() { return Dir("Logs"); }
        public string GetDirOutgoing() { return Dir("Outgoing"); }
        public string GetDirPending() { return Dir("Pending"); }
        public string GetDirPendingInfo() { return Dir("PendingInfo"); }
        public string GetDirSent() { return Dir("Sent"); }

        /// <summary>The folder of a profile (the owner may name another one); "" names the own organization.</summary>
        private string ProfileDir(string organization) {
            if (ibe160C.Pb.Dp(organization)) organization = GetOrganization();
            if (ibe160C.Pb.Dp(organization)) throw new InEDIException(null, 1302, "No organization is named.");
            if (ibe160C.Pb.Dp(dataDir)) throw new InEDIException(null, 1303, "DataDir is required.");
            if (organization.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || organization == "." || organization == "..") throw new InEDIException(null, 1304, "Invalid organization name: " + organization);
            string[] directory = { System.IO.Path.Combine(dataDir, organization) };
            if (events != null) events.FirePartnerDirectory(organization, directory);
            return directory[0];
        }

        private string Read(string folder) {
            string path = System.IO.Path.Combine(folder, ProfileFile);
            if (!System.IO.File.Exists(path)) throw new InEDIException(null, 1305, "No profile in " + folder + ".");
            return System.IO.File.ReadAllText(path, System.Text.Encoding.UTF8);
        }

        public void SaveProfile(string organization) {
            string folder = ProfileDir(organization);
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            foreach (string name in names) text.Append(name).Append('=').Append(values[name]).Append("\r\n");
            foreach (string name in Certificates) {
                ibe160C.CertificateObject cert = Cert(name);
                if (cert == null) continue;
                text.Append(name).Append("StoreType=").Append(cert.r()).Append("\r\n");
                text.Append(name).Append("Store=").Append(System.Convert.ToBase64String(cert.T())).Append("\r\n");
                text.Append(name).Append("StorePassword=").Append(cert.b()).Append("\r\n");
                text.Append(name).Append("Subject=").Append(cert.pT()).Append("\r\n");
            }
            try {
                System.IO.Directory.CreateDirectory(folder);
                if (createDirStruct) foreach (string sub in new string[] { "Incoming", "Outgoing", "Sent", "Pending", "PendingInfo", "Logs", "Deleted" }) System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, sub));
                System.IO.File.WriteAllText(System.IO.Path.Combine(folder, ProfileFile), text.ToString(), System.Text.Encoding.UTF8);
            } catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.UnauthorizedAccessException) {
                throw new InEDIException(ex, 1306, "Cannot write the profile: " + ex.Message);
            }
            profileDir = folder;
        }

        public void LoadProfile(string organization) {
            string folder = ProfileDir(organization);
            string text = Read(folder);
            Clear();
            System.Collections.Generic.Dictionary<string, string> stored = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            foreach (string line in text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries)) {
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                string name = line.Substring(0, eq), value = line.Substring(eq + 1);
                if (System.Array.Exists(Certificates, c => name.StartsWith(c, System.StringComparison.OrdinalIgnoreCase))) stored[name] = value;
                else SetProperty(name, value);
            }
            foreach (string name in Certificates) {
                string store, type;
                if (!stored.TryGetValue(name + "Store", out store) || !stored.TryGetValue(name + "StoreType", out type)) continue;
                string password, subject;
                stored.TryGetValue(name + "StorePassword", out password);
                stored.TryGetValue(name + "Subject", out subject);
                certificates[name] = new ibe160C.CertificateObject(int.Parse(type), System.Convert.FromBase64String(store), password ?? "", subject ?? "*");
            }
            profileDir = folder;
        }

        public void DeleteProfile(string organization) {
            string folder = ProfileDir(organization);
            Read(folder);
            try {
                System.IO.Directory.Delete(folder, true);
            } catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.UnauthorizedAccessException) {
                throw new InEDIException(ex, 1306, "Cannot delete the profile: " + ex.Message);
            }
            if (profileDir == folder) profileDir = "";
        }

        /// <summary>The stored profile of an organization as its name=value lines.</summary>
        public string GetTPInfo(string organization) {
            return Read(ProfileDir(organization));
        }

        private System.Collections.Generic.List<string> Partners() {
            System.Collections.Generic.List<string> found = new System.Collections.Generic.List<string>();
            if (ibe160C.Pb.Dp(dataDir) || !System.IO.Directory.Exists(dataDir)) return found;
            foreach (string folder in System.IO.Directory.GetDirectories(dataDir)) if (System.IO.File.Exists(System.IO.Path.Combine(folder, ProfileFile))) found.Add(folder);
            found.Sort(System.StringComparer.Ordinal);
            return found;
        }

        public int GetPartnerCount() { return Partners().Count; }

        public void ListPartners() {
            foreach (string folder in Partners()) {
                string url = "";
                foreach (string line in Read(folder).Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries)) if (line.StartsWith("URL=", System.StringComparison.OrdinalIgnoreCase)) url = line.Substring(4);
                if (events != null) events.FirePartner(System.IO.Path.GetFileName(folder), url);
            }
        }

        public void ListProperties() {
            foreach (string name in names) if (events != null) events.FireProperty(name, values[name]);
        }

        private void Clear() {
            names.Clear();
            values.Clear();
            certificates.Clear();
        }

        /// <summary>Back to the component's defaults.</summary>
        public void Reset() {
            Clear();
            profileDir = "";
            dataDir = "";
            createDirStruct = true;
            SetAsyncMDNURL("");
            SetEmail("");
            SetOptionCompress(false);
            SetOptionEncrypt(false);
            SetOptionSign(false);
            SetOrganization("");
            SetRequestMDN(false);
            SetRequestMDNSigned(true);
            SetRequestMDNSynchronous(true);
            SetRequireEncrypt(false);
            SetRequireSign(false);
            SetURL("");
        }
    }
}
