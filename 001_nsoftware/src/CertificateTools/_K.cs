using System;
using System.Security.Cryptography;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace CertificateTools {
    #region Classes

    /// <summary>
    /// Contains firewall settings and data, primarily used by the component to pass firewall parameters to the internal connection but also available to users.
    /// </summary>
    internal class FirewallSettings : CloneableBase {
        public const int ErrorAlreadyConnected = 211;
        public const int ProxyTypeNone = 0;
        public const int ProxyTypeHttp = 1;
        public const int ProxyTypeSocks4 = 2;
        public const int ProxyTypeSocks5 = 3;
        public const int ProxyTypeHttps = 4;
        public const int ProxyTypeSsh = 5;
        public const int ProxyTypeTunnel = 8;
        public const int ProxyTypeChain = 11;
        public const int ProxyTypeCustom = 10;
        public const int ProxyTypeFtp = 7;

        private bool _connected = false;
        // A value indicating whether we are connected.

        private int _port = 0;

        private int _proxyType;

        private bool _autoDetect;

        private bool _useAuthentication;

        private string _authorization = "";
        // A forward authorization header.

        private string _host = "";

        private string _password = "";

        private string _user = "";

        private string _exceptions = "";

        private string _fallbackHost = "";

        private bool _enabled = true;


        /// <summary>
        /// Creates a new firewall object.
        /// </summary>
        public FirewallSettings() : base() {
        }

        /// <summary>
        /// Creates a new firewall, initializing it to the specified host, port, type, username, and password.
        /// </summary>
        /// <param name="host">Firewall's network name or ip address.</param>
        /// <param name="password">Firewall password.</param>
        /// <param name="port">TCP port for the firewall service.</param>
        /// <param name="fwType">Firewall type.</param>
        /// <param name="user">Firewall username.</param>
        public FirewallSettings(string host, string password, int port, int fwType, string user) : base() {
            SetHost(host);
            SetPassword(password);
            // The port is set before the type so that a non-zero port passed in wins. A port of 0
            // is then replaced by SetProxyType's default for the type.
            SetPort(port);
            SetProxyType(fwType);
            // SetPassword and SetUser both rebuild the authorization, so it is built twice here.
            // Only the second result, made from both values, is kept.
            SetUser(user);
        }

        /// <summary>
        /// Returns a forward authorization string that can be placed in a sockets Auth property.
        /// </summary>
        /// <returns></returns>
        public string GetAuthorization() {
            return _authorization;
        }

        /// <summary>
        /// The host name or IP of the intermediate firewall or proxy.
        /// </summary>
        /// <returns></returns>
        public string GetHost() {
            return _host;
        }

        /// <summary>
        /// Password to be used for authentication with the firewall.
        /// </summary>
        /// <returns></returns>
        public string GetPassword() {
            return _password;
        }

        /// <summary>
        /// The port for the TCP connection to the firewall.
        /// </summary>
        /// <returns></returns>
        public int GetPort() {
            return _port;
        }

        /// <summary>
        /// Determines the type of firewall to be connected to.
        /// </summary>
        /// <returns></returns>
        public int GetProxyType() {
            return _proxyType;
        }

        /// <summary>
        /// A user name if authentication is to be used when connecting to the firewall.
        /// </summary>
        /// <returns></returns>
        public string GetUser() {
            return _user;
        }

        /// <summary>
        /// A value indicating whether the sockets are connected.
        /// </summary>
        /// <returns></returns>
        public bool IsConnected() {
            return _connected;
        }

        /// <summary>
        /// A value indicating whether the component should automatically detect firewall parameters from the system settings
        /// </summary>
        /// <returns></returns>
        public bool IsAutoDetect() {
            return _autoDetect;
        }

        /// <summary>
        /// A value indicating whether authentication is to be used.
        /// </summary>
        /// <returns></returns>
        public bool UsesAuthentication() {
            return _useAuthentication;
        }

        /// <summary>
        /// The exceptions list.
        /// </summary>
        /// <returns></returns>
        public string GetExceptions() {
            return _exceptions;
        }

        /// <summary>
        /// The fallback host.
        /// </summary>
        /// <returns></returns>
        public string GetFallbackHost() {
            return _fallbackHost;
        }

        /// <summary>
        /// A forward authorization header line (i.e. Proxy-Authorization).
        /// </summary>
        /// <param name="e">Value to set the authorization to.</param>
        public void SetAuthorization(string e) {
            // Setters with this guard throw error 211 once SetConnected(true) has been called.
            // SetUseAuthentication, SetExceptions, SetFallbackHost and SetEnabled have no guard.
            if (_connected) {
                throw new NativeException(ErrorAlreadyConnected, "Cannot change Firewall Authorization while connected.");
            }
            // A value set here is replaced by the next SetUser or SetPassword call, because both
            // rebuild the authorization from the credentials.
            _authorization = e != null ? e : "";
        }

        /// <summary>
        /// The host name or IP of the intermediate firewall or proxy.
        /// </summary>
        /// <param name="e">Value to set the host to.</param>
        public void SetHost(string e) {
            if (_connected) {
                throw new NativeException(ErrorAlreadyConnected, "Cannot change Firewall Host while connected.");
            }
            // Null is stored as an empty string, so Equals and GetHashCode3 can call string
            // methods on this field.
            _host = e != null ? e : "";
        }

        /// <summary>
        /// Password to be used for authentication with the firewall.
        /// </summary>
        /// <param name="e">Value to set the password to.</param>
        public void SetPassword(string e) {
            if (_connected) {
                throw new NativeException(ErrorAlreadyConnected, "Cannot change Firewall Password while connected.");
            }
            _password = e != null ? e : "";
            UpdateAuthorization();
        }

        /// <summary>
        /// The port for the TCP connection to the firewall.
        /// </summary>
        /// <param name="e">Value to set the port to.</param>
        public void SetPort(int e) {
            if (_connected) {
                throw new NativeException(ErrorAlreadyConnected, "Cannot change Firewall Port while connected.");
            }
            _port = e;
        }

        /// <summary>
        /// Determines the type of firewall to be connected to.
        /// </summary>
        /// <param name="e">Value to set the type to.</param>
        public void SetProxyType(int e) {
            if (_connected) {
                throw new NativeException(ErrorAlreadyConnected, "Cannot change Firewall Type while connected.");
            }
            _proxyType = e;
            // When no port has been set, a non-zero type picks a default: type 1 (HTTP) gives 80
            // and every other type gives 1080. For example, a zero port with ProxyTypeSocks5
            // becomes 1080. An explicit port set earlier is kept.
            if (_port == 0 && e != 0) {
                _port = (e == 1 ? 80 : 1080);
            }
        }

        /// <summary>
        /// A user name if authentication is to be used when connecting to the firewall.
        /// </summary>
        /// <param name="e">Value to set the user to.</param>
        public void SetUser(string e) {
            if (_connected) {
                throw new NativeException(ErrorAlreadyConnected, "Cannot change Firewall User while connected.");
            }
            _user = e != null ? e : "";
            UpdateAuthorization();
        }

        /// <summary>
        /// A value indicating whether the component should automatically detect firewall parameters from the system settings
        /// </summary>
        /// <param name="e">Value to set the auto-detect flag to.</param>
        public void SetAutoDetect(bool e) {
            if (_connected) {
                throw new NativeException(ErrorAlreadyConnected, "Cannot change Firewall AutoDetect while connected.");
            }
            _autoDetect = e;
        }

        /// <summary>
        /// A value indicating whether authentication is to be used.
        /// </summary>
        /// <param name="e">Value to set the flag to.</param>
        public void SetUseAuthentication(bool e) {
            // This setter is not blocked while connected. Equals and GetHashCode3 do not compare
            // or hash this flag.
            _useAuthentication = e;
        }

        /// <summary>
        /// The exceptions list.
        /// </summary>
        /// <param name="e">Value to set the exceptions to.</param>
        public void SetExceptions(string e) {
            _exceptions = e != null ? e : "";
        }

        /// <summary>
        /// The fallback host.
        /// </summary>
        /// <param name="e">Value to set the fallback host to.</param>
        public void SetFallbackHost(string e) {
            _fallbackHost = e != null ? e : "";
        }

        private void UpdateAuthorization() {
            // The authorization is cleared only when both user and password are empty. A user with
            // no password still yields a value, built from "user:".
            if (_user.Length == 0 && _password.Length == 0) {
                _authorization = "";
                return;
            }
            AuthBuffer buffer = new AuthBuffer(null, new Object());
            buffer._toj(1);
            buffer._2lB(65535);
            // The credentials are joined as user + ":" + password. For example, user "a" and
            // password "b" give "a:b" as the input to the buffer.
            buffer._Svi(StringUtil._txA(_user + ":" + _password));
            try {
                buffer._CoA(2);
            }
            catch (NativeException e) {
            }
            _authorization = StringUtil._TDH(buffer._AXh());
        }

        public bool IsEnabled() {
            return _enabled;
        }

        public void SetEnabled(bool e) {
            _enabled = e;
        }

        /// <summary>
        /// This turns the setter guards on and off. It is not itself guarded.
        /// </summary>
        public void SetConnected(bool e) {
            _connected = e;
        }

        public override bool Equals(object e) {
            if ((object)this == e) {
                return true;
            }
            if (!(e is FirewallSettings)) {
                return false;
            }
            FirewallSettings rhsObj = (FirewallSettings)e;
            // All fields are compared except _connected and _useAuthentication. So two objects
            // that differ only in connection state or the authentication flag count as equal.
            return (_authorization.Equals(rhsObj._authorization) && _host.Equals(rhsObj._host) && _password.Equals(rhsObj._password) && _user.Equals(rhsObj._user) && _exceptions.Equals(rhsObj._exceptions) && _fallbackHost.Equals(rhsObj._fallbackHost) && _autoDetect == rhsObj._autoDetect && _port == rhsObj._port && _proxyType == rhsObj._proxyType && _enabled == rhsObj._enabled);
        }

        public override int GetHashCode() {
            // This combines the same fields that Equals compares, so equal objects hash alike. A
            // field added to one must be added to the other.
            return (_authorization.GetHashCode() ^ _host.GetHashCode() ^ _password.GetHashCode() ^ _user.GetHashCode() ^ _exceptions.GetHashCode() ^ _fallbackHost.GetHashCode() ^ _autoDetect.GetHashCode() ^ _port.GetHashCode() ^ _proxyType.GetHashCode() ^ _enabled.GetHashCode());
        }
    }

    /// <summary>
    /// An enhanced form data part which includes content disposition fields.
    /// </summary>
    internal class FormData : ContentPart {
        private string _boundary;
        private bool _asciiName;



        /// <summary>
        /// Creates a new FormData object with the default values:
        /// FileName = ""
        /// ContentType = "form-data"
        /// </summary>
        public FormData() : this("", "") {
        }

        /// <summary>
        /// Creates a new FormData object using the specified values.
        /// </summary>
        ///<remarks>
        ///<para>By default the ContentType is set to "form-data".</para>
        ///</remarks>
        ///<param name="fileName">The name and path of the file to be uploaded.</param>
        ///<param name="formField">The value passed to SetBoundary.</param>
        public FormData(string fileName, string formField) : base() {
            // The file name is applied first. The content type is then set to "form-data" whatever
            // the base constructor assigned.
            _7xF(fileName);
            // The formField argument is stored as the boundary value.
            SetBoundary(formField);
            _wvH("form-data");
        }

        /// <summary>
        /// An empty transfer encoding is returned for every form-data part.
        /// </summary>
        protected internal override string GetTransferEncoding() {
            return "";
        }

        /// <summary>
        /// Returns the stored boundary value.
        /// </summary>
        /// <returns></returns>
        public string GetBoundary() {
            return _boundary;
        }

        /// <summary>
        /// Sets the stored boundary value.
        /// </summary>
        /// <param name="e">Value to set the boundary to.</param>
        public void SetBoundary(string e) {
            _boundary = e;
        }

        /// <summary>
        /// Assigns the specified string and checks its characters.
        /// </summary>
        ///<param name="e">The value to assign.</param>
        public override void SetName(string e) {
            // The flag is computed from the new name before the base stores it. _ALJ is cleared on
            // every call.
            _asciiName = StringUtil._jEb(e);
            base.SetName(e);
            _ALJ.Clear();
        }

        /// <summary>
        /// Assigns the specified string without checking it.
        /// </summary>
        ///<param name="e">The value to assign.</param>
        public void SetNameRaw(string e) {
            // This skips the flag update and the _ALJ clear. IsAsciiName and _ALJ keep the values
            // from the last SetName call.
            base.SetName(e);
        }

        public bool IsAsciiName() {
            return _asciiName;
        }

        public override object Clone() {
            // MemberwiseClone makes a shallow copy. Reference-type fields are shared between the
            // clone and the original.
            return base.MemberwiseClone();
        }
    }

    #endregion

}
