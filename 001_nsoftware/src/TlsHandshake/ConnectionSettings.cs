/*
 * Holds a name, a secret and a remember-me flag as plain mutable fields, read and written through
 * getter and setter pairs, with Clone for copying.
 */
namespace TlsHandshake {
    internal class ConnectionSettings : CancellableBase {
        private string _name, _secret;
        private bool   _rememberMe;

        /// <summary>
        /// The shorter constructors chain to the three-argument one and both leave the flag true;
        /// this one also starts with empty strings.
        /// </summary>
        public ConnectionSettings() : this( "", "", true ) {
        }

        public ConnectionSettings(string segment, string value) : this( segment, value, true ) {
        }

        public ConnectionSettings(string segment, string value, bool escaped) {
            _name = segment;
            _secret = value;
            _rememberMe = escaped;
        }

        public string GetName3() {
            return _name;
        }

        public string GetSecret() {
            return _secret;
        }

        public bool GetRememberMe() {
            return _rememberMe;
        }

        public void SetName(string value) {
            _name = value;
        }

        public void SetSecret(string value) {
            _secret = value;
        }

        public void SetRememberMe(bool value) {
            _rememberMe = value;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy; the fields declared here are strings and a bool,
        /// so setter calls on the copy leave the original unchanged.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
}
