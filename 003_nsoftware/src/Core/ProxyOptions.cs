/*
 * Stores the settings of a proxy connection, with each value behind a Get and Set method pair and
 * a property that forwards to them. Most setters store the value unchanged. SetAuthentication is
 * the only setter that checks its input, and GetResponseBody hides the stored body for one proxy
 * type value. The constructor calls ResetDefaults, and CopyFrom copies all ten fields after the
 * base copy.
 */
#pragma warning disable CS0108 // hides inherited member

namespace Core {
	[ParamInfo("ProxySettings", 2320, "")]
	public class ProxyOptions : CloneableItem {
		/// <summary>
		/// The fields are public, so code can write them directly and bypass the check in
		/// SetAuthentication.
		/// </summary>
		public string address;
		public int port;
		public string username;
		public string password;
		/// <summary>
		/// Raw stored mode; GetAuthentication and GetAuthenticationMode read it differently when it
		/// lies outside 0 to 3.
		/// </summary>
		public int authenticationMode;
		public string requestHeaders;
		public string responseHeaders;
		public int proxyType;
		public bool useIPv6;
		public string responseBody;

		public string GetAddress() {
			return address;
		}
		public void SetAddress(string value) {
			address = value;
		}
		public int GetPort() {
			return port;
		}
		public void SetPort(int value) {
			port = value;
		}
		public string GetUsername() {
			return username;
		}
		public void SetUsername(string value) {
			username = value;
		}
		public string GetPassword() {
			return password;
		}
		public void SetPassword(string value) {
			password = value;
		}
		public int GetAuthenticationMode() {
			return authenticationMode;
		}
		public int GetAuthentication() {
			// Reports 0 to 3 unchanged and any other stored value as 0. For example, a field
			// holding 7 reads back as 0 here but as 7 through GetAuthenticationMode.
			switch (authenticationMode) { case 0: return 0; case 1: return 1; case 2: return 2; case 3: return 3; default: return 0; }
		}
		public void SetAuthentication([Label("WebTunnelAuthentication")] int value) {
			int mode = value;
			// Only 0 to 3 are stored; any other value is passed to ThrowWithCode instead of being
			// written.
			switch (mode) { case 0: authenticationMode = 0; break; case 1: authenticationMode = 1; break; case 2: authenticationMode = 2; break; case 3: authenticationMode = 3; break; default: ValueUtilities.ThrowWithCode(1048580, "Unsupported authentication type"); break; }
		}
		public string GetRequestHeaders() {
			return requestHeaders;
		}
		public void SetRequestHeaders(string value) {
			requestHeaders = value;
		}
		public string GetResponseHeaders() {
			return responseHeaders;
		}
		public void SetResponseHeaders(string value) {
			responseHeaders = value;
		}
		public int GetProxyType() {
			return proxyType;
		}
		public void SetProxyType([Label("ProxyTypeEnum")] int value) {
			// No range check: any int is stored as the proxy type.
			proxyType = value;
		}
		public bool GetUseIPv6() {
			return useIPv6;
		}
		public void SetUseIPv6(bool value) {
			useIPv6 = value;
		}
		public string GetResponseBody() {
			// When proxyType is 3, the getter returns an empty string whatever was stored.
			// SetResponseBody still keeps the value, and it is returned again once the type
			// changes.
			if (proxyType != 3) {
				return responseBody;
			} else { return ""; } }
		public void SetResponseBody(string value) {
			responseBody = value;
		}
		public override CloneableItem NewInstance() {
			return new ProxyOptions();
		}
		/// <summary>
		/// Sets all ten fields to empty, zero or false; the constructor calls it so that no string
		/// field starts as null.
		/// </summary>
		public void ResetDefaults() {
			address = "";
			port = 0;
			username = "";
			password = "";
			authenticationMode = 0;
			requestHeaders = "";
			responseHeaders = "";
			proxyType = 0;
			useIPv6 = false;
			responseBody = ""; }
		public override void CopyFrom(CloneableItem source) {
			if (!(source is ProxyOptions)) {
				ValueUtilities.ThrowInvalidObjectType();
			}
			// The base part is copied before the ten fields declared here.
			base.CopyFrom(source);
			address = (source as ProxyOptions).address;
			port = (source as ProxyOptions).port;
			username = (source as ProxyOptions).username;
			password = (source as ProxyOptions).password;
			authenticationMode = (source as ProxyOptions).authenticationMode;
			requestHeaders = (source as ProxyOptions).requestHeaders;
			responseHeaders = (source as ProxyOptions).responseHeaders;
			proxyType = (source as ProxyOptions).proxyType;
			useIPv6 = (source as ProxyOptions).useIPv6;
			responseBody = (source as ProxyOptions).responseBody; }
		public ProxyOptions() { ProxyOptions self = this; self.ResetDefaults(); }
		public override void DisposeManaged() { base.DisposeManaged(); }

		public string Username
		{
			get {
				ProxyOptions self = this; return self.GetUsername(); }
			set {
				ProxyOptions self = this; self.SetUsername(value); }
		}

		public string Password
		{
			get {
				ProxyOptions self = this; return self.GetPassword(); }
			set {
				ProxyOptions self = this; self.SetPassword(value); }
		}

		public string Address
		{
			get {
				ProxyOptions self = this; return self.GetAddress(); }
			set {
				ProxyOptions self = this; self.SetAddress(value); }
		}

		public int Port
		{
			get {
				ProxyOptions self = this; return self.GetPort(); }
			set {
				ProxyOptions self = this; self.SetPort(value); }
		}

		public string RequestHeaders
		{
			get {
				ProxyOptions self = this; return self.GetRequestHeaders(); }
			set {
				ProxyOptions self = this; self.SetRequestHeaders(value); }
		}

		/// <summary>
		/// Read-only view of the raw field, unlike Authentication, which maps out-of-range values
		/// to 0 on read and validates on write.
		/// </summary>
		public int AuthenticationMode
		{
			get {
				ProxyOptions self = this; return self.GetAuthenticationMode(); }
		}

		[Label("WebTunnelAuthentication")]
		public int Authentication
		{
			get {
				ProxyOptions self = this; return self.GetAuthentication(); }
			set {
				ProxyOptions self = this; self.SetAuthentication(value); }
		}

		public string ResponseHeaders
		{
			get {
				ProxyOptions self = this; return self.GetResponseHeaders(); }
			set {
				ProxyOptions self = this; self.SetResponseHeaders(value); }
		}

		[Label("ProxyTypeEnum")]
		public int ProxyType
		{
			get {
				ProxyOptions self = this; return self.GetProxyType(); }
			set {
				ProxyOptions self = this; self.SetProxyType(value); }
		}

		public bool UseIPv6
		{
			get {
				ProxyOptions self = this; return self.GetUseIPv6(); }
			set {
				ProxyOptions self = this; self.SetUseIPv6(value); }
		}

		public string ResponseBody
		{
			get {
				ProxyOptions self = this; return self.GetResponseBody(); }
			set {
				ProxyOptions self = this; self.SetResponseBody(value); }
		}
	}
}
