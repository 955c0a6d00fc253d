/*
 * Stores firewall connection and authentication settings whose setters refuse changes while the
 * connected flag, set from outside through SetConnected, is true. Host, port, type, user,
 * password, authorization and auto-detect throw EngineException 211 in that state, while bypass,
 * label, comment, persistent and the flag itself can change at any time. Setting the user or
 * password rebuilds authorization from the two, and SetType fills in a default port. Equals and
 * GetHashCode use the same ten fields, leaving out connected and bypass.
 */
using System;
using System.Drawing.Design;

namespace XmlEncryption
{
    /// <summary>
    ///   The FirewallSettings class.
    /// </summary>
    /// <remarks>
    ///   The FirewallSettings class combines properties used to connect and authenticate to a firewall.
    /// </remarks>
    internal sealed class FirewallSettings : MimeEntityBase
    {
        /// <summary>
        /// Guard for the connection setters; it changes only through SetConnected.
        /// </summary>
        private bool connected = false;
        private String authorization = "";
        private String host = "";
        private String password = "";
        private int port = 0;
        private int firewallType = 0;
        private String user = "";
        private bool autoDetect = false;
        private String label = "";
        private String comment = "";
        /// <summary>
        /// Defaults to true, unlike the other flags.
        /// </summary>
        private bool persistent = true;
        private bool bypass = false;

        public FirewallSettings() : base()
        {}

        public String GetAuthorization() {
            return authorization;
        }

        public String GetHost() {
            return host;
        }

        public String GetPassword() {
            return password;
        }

        public int GetPort() {
            return port;
        }

        /// <summary>
        /// The new modifier hides object.GetType() only for calls through a FirewallSettings
        /// reference; through an object reference the usual System.Type is returned.
        /// </summary>
        public new int GetType() {
            return firewallType;
        }

        public String GetUser() {
            return user;
        }

        public bool IsConnected() {
            return connected;
        }

        public bool GetAutoDetect() {
            return autoDetect;
        }

        public bool GetBypass() {
            return bypass;
        }

        public String GetLabel()
        {
            return label;
        }

        public String GetComment()
        {
            return comment;
        }

        /// <summary>
        /// A value set here lasts only until the next SetUser or SetPassword, which overwrite it,
        /// so set it after those.
        /// </summary>
        public void SetAuthorization(String v)
        {
            if (connected) {
                throw new EngineException((int) 211, (String) "Cannot change Firewall Authorization while connected.");
            }
            // Null is stored as an empty string.
            authorization = (object) v != null ? v : "";
        }

        public void SetHost(String v)
        {
            if (connected) {
                throw new EngineException((int) 211, (String) "Cannot change Firewall Host while connected.");
            }
            host = (object) v != null ? v : "";
        }

        public void SetPassword(String v)
        {
            if (connected) {
                throw new EngineException((int) 211, (String) "Cannot change Firewall Password while connected.");
            }
            password = (object) v != null ? v : "";
            UpdateAuthorization();
        }

        public void SetPort(int v)
        {
            if (connected) {
                throw new EngineException((int) 211, (String) "Cannot change Firewall Port while connected.");
            }
            port = v;
        }

        public void SetType(int v)
        {
            if (connected) {
                throw new EngineException((int) 211, (String) "Cannot change Firewall Type while connected.");
            }
            firewallType = v;
            // set port if not specified for common types
            if (port == 0 && v != 0) {
                port = v == 1 ? 80 : 1080;
            }
        }

        public void SetUser(String v)
        {
            if (connected) {
                throw new EngineException((int) 211, (String) "Cannot change Firewall User while connected.");
            }
            user = (object) v != null ? v : "";
            UpdateAuthorization();
        }

        public void SetAutoDetect(bool v) {
            if (connected) {
                throw new EngineException((int) 211, (String) "Cannot change Firewall AutoDetect while connected.");
            }
            autoDetect = v;
        }

        /// <summary>
        /// No connected check here, unlike the connection setters.
        /// </summary>
        public void SetBypass(bool v)
        {
            bypass = v;
        }

        public void SetLabel(String v)
        {
            label = v;
        }

        public void SetComment(String v)
        {
            comment = v;
        }

        /// <summary>
        /// Both empty clears authorization; otherwise user and password joined by ':', e.g. "u:p",
        /// or "u:" with an empty password, go into a ProxyPacket, and authorization is taken from
        /// its W() output through ByteArrayHelper.nf.
        /// </summary>
        private void UpdateAuthorization()
        {
            if (user.Length == 0 && password.Length == 0)
            {
                authorization = "";
            }
            else
            {
                // errors while encoding the credentials are ignored so that setting properties is not interrupted
                ProxyPacket b64 = new ProxyPacket(null, new Object());
                b64.S(1);
                b64.J((int) 65535);
                b64.m(ByteArrayHelper.nL(user + ":" + password));
                try {
                    b64.YC((int) 2);
                }
                catch (EngineException) {}
                authorization = ByteArrayHelper.nf(b64.W());
            }
        }

        public bool IsPersistent() {
            return persistent;
        }

        public void SetPersistent(bool v) {
            persistent = v;
        }

        public void SetConnected(bool v) {
            connected = v;
        }

        /// <summary>
        /// The same reference is equal at once; any other object must be a FirewallSettings with
        /// ordinally equal strings and equal flag and number values.
        /// </summary>
        public override bool Equals(object o)
        {
            if ((object) this == o)
                return true;
            if (!(o is FirewallSettings))
                return false;
            FirewallSettings other = (FirewallSettings) o;
            return authorization.Equals(other.authorization)
                && host.Equals(other.host)
                && password.Equals(other.password)
                && user.Equals(other.user)
                && label.Equals(other.label)
                && comment.Equals(other.comment)
                && (autoDetect == other.autoDetect)
                && (port == other.port)
                && (firewallType == other.firewallType)
                && (persistent == other.persistent);
        }

        /// <summary>
        /// XOR of the same fields Equals compares, so equal objects give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return authorization.GetHashCode()
                ^ host.GetHashCode()
                ^ password.GetHashCode()
                ^ user.GetHashCode()
                ^ label.GetHashCode()
                ^ comment.GetHashCode()
                ^ autoDetect.GetHashCode()
                ^ port.GetHashCode()
                ^ firewallType.GetHashCode()
                ^ persistent.GetHashCode();
        }
    }
}
