/*
 * Adapts a TElSimpleOAuth2Client (eqk) for the surrounding component: settings pass through getter
 * and setter pairs or by name through km and z, and requests travel through the TElHTTPSClient X
 * that the constructor attaches to it. Y, CompleteAuthorization and a refreshing n first call M,
 * which applies base settings, the shared HTTPS options, the custom parameters in F and the
 * cipher-suite string j; l then runs from a finally block. Library events and TLS callbacks go on
 * to the owner y when it is a QrT. Certificates added through kT go into B, the OAuth client's
 * server certificate storage.
 */
using System;
using System.Diagnostics;
using SBSimpleOAuth2;
using SBHTTPSClientTypes;
using SBCustomCertStorage;
using SBOAuth2;
using SBHTTPSClient;
using SBSSLCommon;
using SBSSLConstants;
using SBUtils;
using SBX509;
using SBEncoding;
using SBStrUtils;


#pragma warning disable 0219
#pragma warning disable 0168


namespace sbx220w {

public class QrJ : QOT {

	/// <summary>
	/// Receives forwarded events; null when the constructor's owner is not a QrT, and every
	/// forwarder then does nothing.
	/// </summary>
	protected QrT y;

	protected SBSimpleOAuth2.TElSimpleOAuth2Client eqk;

	protected SBHTTPSClient.TElHTTPSClient X;

	protected Qyi F;

	protected SBCustomCertStorage.TElMemoryCertStorage B;

	/// <summary>
	/// Cipher-suite list set by VV and read by Gf; f parses it only when M runs.
	/// </summary>
	protected string j;

	/// <summary>
	/// Counterpart of M, called from finally blocks so it also runs when the library throws.
	/// </summary>
	protected void l() {
		QrJ client = this;
		base.Q();
	}

	/// <summary>
	/// An empty list clears all custom parameters of eqk; otherwise each entry is set by its name
	/// i() and value J().
	/// </summary>
	protected void Q() {
		if (F.Count == 0) {
			eqk.ClearCustomParams();
			return;
		}
		int lastIndex;
		int index;
		for (lastIndex = F.Count - 1, index = 0; index <= lastIndex; index++) {
			QyL param = F.R(index);
			eqk.SetCustomParam(param.i(), param.J());
		}
	}

	/// <summary>
	/// Commas become semicolons, so both separate entries; a leading '-' disables and '+' or no
	/// sign enables. "all" switches every suite from 0 to 241, and each entry is also matched
	/// case-insensitively against SSLCipherSuiteNames, where only the first match changes. Each
	/// enabled named suite gets a priority counting down from 10000: for "-all;A;B" with suite
	/// names A and B, everything is disabled, then A is enabled at 10000 and B at 9999.
	/// </summary>
	protected void f() {
		int priority = 10000;
		string token = SBStrUtils.__Global.StringReplace(j, ",", ";");
		string[] tokens = SBStrUtils.__Global.StringSplit(token, ';', true);
		int lastIndex;
		int index;
		for (lastIndex = (tokens != null ? ((System.Array) tokens).Length : 0) - 1, index = 0; index <= lastIndex; index++) {
			token = tokens[index];
			bool enabled = true;
			if (token[zE.S()] == '-') {
				enabled = false;
			}
			if ((token[zE.S()] == '-') || (token[zE.S()] == '+')) {
				token = SBStrUtils.__Global.StringRemove(token, 0, 1);
			}
			// Suites switched by "all" get no priority; only the named match below sets one.
			if (token == "all") {
				short lastSuite;
				short suite;
				for (lastSuite = 241, suite = 0; suite <= lastSuite; suite++) {
					eqk[suite] = enabled;
				}
			}
			short maxSuite;
			short suiteIndex;
			for (maxSuite = 241, suiteIndex = 0; suiteIndex <= maxSuite; suiteIndex++) {
				if (SBStrUtils.__Global.StringEquals(token, SBSSLConstants.__Global.SSLCipherSuiteNames[(int) suiteIndex], true)) {
					eqk[suiteIndex] = enabled;
					if (enabled) {
						eqk.set_ServerCipherSuitePriorities(suiteIndex, priority);
						priority = priority - 1;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Base settings come first, then n(X) applies the shared connection options to the HTTPS
	/// client, then custom parameters and cipher suites go into eqk.
	/// </summary>
	protected void M() {
		QrJ client = this;
		base.n();
		client.n(X);
		client.Q();
		client.f();
	}

	/// <summary>
	/// The base64 text is decoded and loaded with the password, then added to B. The local
	/// certificate object is released through zE.J on both paths, and a load error is passed to
	/// Qys.Pm.
	/// </summary>
	protected void V(string encodedCertificate, string password) {
		SBX509.TElX509Certificate certificate = new SBX509.TElX509Certificate();
		byte[] data;
		object holder;
		try {
			data = SBEncoding.__Global.Base64DecodeArray(encodedCertificate);
			certificate.LoadFromBufferAuto(data, 0, data != null ? ((System.Array) data).Length : 0, password);
			B.Add(certificate, true);
			holder = (object) certificate;
			zE.J(ref holder);
			certificate = (SBX509.TElX509Certificate) holder;
		} catch (System.Exception ex) {
			holder = (object) certificate;
			zE.J(ref holder);
			certificate = (SBX509.TElX509Certificate) holder;
			Qys.Pm(ex);
		}
	}

	/// <summary>
	/// Same as the base64 overload, but reads the certificate from a file.
	/// </summary>
	protected void b(string fileName, string password) {
		SBX509.TElX509Certificate certificate = new SBX509.TElX509Certificate();
		object holder;
		try {
			certificate.LoadFromFileAuto(fileName, password);
			B.Add(certificate, true);
			holder = (object) certificate;
			zE.J(ref holder);
			certificate = (SBX509.TElX509Certificate) holder;
		} catch (System.Exception ex) {
			holder = (object) certificate;
			zE.J(ref holder);
			certificate = (SBX509.TElX509Certificate) holder;
			Qys.Pm(ex);
		}
	}

	/// <summary>
	/// M runs before CompleteAuthorization so the redirect is handled with current settings; l
	/// follows in finally.
	/// </summary>
	protected void V(string redirectUrl) {
		QrJ client = this;
		client.M();
		try {
			eqk.CompleteAuthorization(redirectUrl);
		} finally {
			client.l();
		}
	}

	/// <summary>
	/// Applies only the custom parameters, not M, so no l follows; returns what StartAuthorization
	/// produces.
	/// </summary>
	protected string i() {
		QrJ client = this;
		client.Q();
		return eqk.StartAuthorization();
	}

	/// <summary>
	/// Handles two certificate methods by name and passes others to base. An empty CERTIFICATE or
	/// FILENAME, per zE.l, goes to zE.S with code 1048577; PASSWORD may be empty.
	/// </summary>
	protected override string kT(string methodName, Qyi parameters) {
		QrJ client = this;
		string value;
		string password;
		if (zE.K(methodName, "AddLocalServerCertificate")) {
			value = parameters.S("CERTIFICATE");
			if (zE.l(value)) {
				zE.S(1048577, "Invalid value of parameter \"{0}\"", new object[] { "CERTIFICATE" });
			}
			password = parameters.S("PASSWORD");
			client.V(value, password);
			return zE.f();
		} else if (zE.K(methodName, "AddLocalServerCertificateFromFile")) {
			value = parameters.S("FILENAME");
			if (zE.l(value)) {
				zE.S(1048577, "Invalid value of parameter \"{0}\"", new object[] { "FILENAME" });
			}
			password = parameters.S("PASSWORD");
			client.b(value, password);
			return zE.f();
		} else {
			return base.kT(methodName, parameters);
		}
	}

	/// <summary>
	/// The TLS and signing callbacks below pass their arguments unchanged to y, and do nothing
	/// without an owner.
	/// </summary>
	protected override void v(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
		if (y != null) {
			y.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
	}

	protected override void P(string serverHostname, string serverIP, bool[] accept) {
		if (y != null) {
			y.FireTLSCertValidate(serverHostname, serverIP, accept);
		}
	}

	protected override void kk(string serverHostname, string caNames) {
		if (y != null) {
			y.FireTLSCertNeeded(serverHostname, caNames);
		}
	}

	protected override void kL(string serverHostname, string hint) {
		if (y != null) {
			y.FireTLSPSK(serverHostname, hint);
		}
	}

	protected override void kI(string serverHostname, bool[] abort) {
		if (y != null) {
			y.FireTLSHandshake(serverHostname, abort);
		}
	}

	protected override void T(string serverHostname, string version, string cipherSuite, byte[] connectionId, bool[] abort) {
		if (y != null) {
			y.FireTLSEstablished(serverHostname, version, cipherSuite, connectionId, abort);
		}
	}

	protected override void ky(string serverHostname) {
		if (y != null) {
			y.FireTLSShutdown(serverHostname);
		}
	}

	/// <summary>
	/// kD discards its arguments.
	/// </summary>
	protected override void kD(string host, string data) {
	}

	/// <summary>
	/// R and J feed the byte counters registered with ejc in the constructor; sender is unused.
	/// </summary>
	protected long R(object sender) {
		return X.TotalBytesSent;
	}

	protected long J(object sender) {
		return X.TotalBytesReceived;
	}

	/// <summary>
	/// Only the error code reaches y, with an empty message; fatal and remote are dropped.
	/// </summary>
	protected void u(object sender, int errorCode, bool fatal, bool remote) {
		if (y != null) {
			y.FireError(errorCode, "");
		}
	}

	/// <summary>
	/// The owner can set the handled flag through the bool array made by zE.GP and read back by
	/// zE.GQ; if it stays false, Process.Start opens the URL with the system default handler.
	/// </summary>
	protected void l(object sender, string url) {
		bool handled = false;
		if (y != null) {
			bool[] handledRef = zE.GP(handled);
			y.FireLaunchBrowser(url, handledRef);
			handled = zE.GQ(handledRef);
		}
		if (handled) {
			return;
		}
		System.Diagnostics.Process.Start(url);
	}

	/// <summary>
	/// cancel makes the same bool-array round trip, and waitTime is cast to int; with no owner
	/// cancel keeps its value.
	/// </summary>
	protected void V(object sender, uint waitTime, ref bool cancel) {
		if (y == null) {
			return;
		}
		bool[] cancelRef = zE.GP(cancel);
		y.FireWait((int) waitTime, cancelRef);
		cancel = zE.GQ(cancelRef);
	}

	/// <summary>
	/// Case-insensitive: "plain" gives pkcePlain, "s256" or "sha256" give pkceS256, anything else,
	/// empty included, gives pkceNone.
	/// </summary>
	protected TSBOAuth2PKCEMode Y(string mode) {
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(mode, "plain")) {
			return TSBOAuth2PKCEMode.pkcePlain;
		} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(mode, "s256") || SBStrUtils.__Global.StringEqualsIgnoreCase(mode, "sha256")) {
			return TSBOAuth2PKCEMode.pkceS256;
		} else {
			return TSBOAuth2PKCEMode.pkceNone;
		}
	}

	/// <summary>
	/// Inverse of Y: "sha256" reads back as "s256", and an unknown mode gives an empty string.
	/// </summary>
	protected string J() {
		switch ((int) eqk.PKCEMode) {
			case 0:
				return "none";
			case 1:
				return "plain";
			case 2:
				return "s256";
			default:
				return "";
		}
	}

	/// <summary>
	/// EncodeScope and AddOpenIDScope are bits 1 and 2 of eqk.Options; Options = 3 reads both as
	/// true. Unmatched names go to base.km.
	/// </summary>
	protected override string km(string name) {
		QrJ client = this;
		if (zE.K(name, "CacheControl")) {
			return Ly().LB(eqk.CacheControl);
		} else if (zE.K(name, "IDToken")) {
			return Ly().LB(eqk.IDToken);
		} else if (zE.K(name, "PKCEMode")) {
			return client.J();
		} else if (zE.K(name, "GrantTypeString")) {
			return Ly().LB(eqk.GrantTypeString);
		} else if (zE.K(name, "EncodeScope")) {
			bool flag = (eqk.Options & 1) == 1;
			return Ly().LB(flag);
		} else if (zE.K(name, "AddOpenIDScope")) {
			bool flag = (eqk.Options & 2) == 2;
			return Ly().LB(flag);
		} else if (zE.K(name, "ListenURL")) {
			return Ly().LB(client.GA());
		} else if (zE.K(name, "LocalServerBaseConfiguration")) {
			return Ly().LB((long) client.Gk());
		} else if (zE.K(name, "LocalServerCiphersuites")) {
			return Ly().LB(client.Gf());
		} else if (zE.K(name, "LocalServerVersions")) {
			return Ly().LB((long) client.GM());
		} else {
			return base.km(name);
		}
	}

	/// <summary>
	/// IDToken is read-only here and goes to base.z. Flag names set or clear only their own bit:
	/// with Options = 3, EncodeScope false leaves 2.
	/// </summary>
	protected override void z(string name, string value) {
		QrJ client = this;
		if (zE.K(name, "CacheControl")) {
			eqk.CacheControl = Ly().R(value);
		} else if (zE.K(name, "PKCEMode")) {
			eqk.PKCEMode = client.Y(value);
		} else if (zE.K(name, "GrantTypeString")) {
			eqk.GrantTypeString = Ly().R(value);
		} else if (zE.K(name, "EncodeScope")) {
			bool flag = Ly().S(value);
			if (flag) {
				eqk.Options = eqk.Options | 1;
			} else {
				eqk.Options = eqk.Options & (~1);
			}
		} else if (zE.K(name, "AddOpenIDScope")) {
			bool flag = Ly().S(value);
			if (flag) {
				eqk.Options = eqk.Options | 2;
			} else {
				eqk.Options = eqk.Options & (~2);
			}
		} else if (zE.K(name, "ListenURL")) {
			client.Z(Ly().R(value));
		} else if (zE.K(name, "LocalServerBaseConfiguration")) {
			client.VB(Ly().M(value));
		} else if (zE.K(name, "LocalServerCiphersuites")) {
			client.VV(Ly().R(value));
		} else if (zE.K(name, "LocalServerVersions")) {
			client.VR(Ly().M(value));
		} else {
			base.z(name, value);
		}
	}

	/// <summary>
	/// Configures X (GZip off, registered through U, errors to u), attaches it to eqk with
	/// AutoRefresh on, wires the browser and wait events, installs B as server certificates and
	/// registers the byte counters.
	/// </summary>
	public QrJ(object owner, object context) : base(owner, context) {
		QrJ client = this;
		if (owner is QrT) {
			y = (QrT) owner;
		}
		X = new SBHTTPSClient.TElHTTPSClient();
		X.RequestCompressionGZip = false;
		client.U(X);
		X.OnError += new SBUtils.TSBErrorEvent(u);
		eqk = new SBSimpleOAuth2.TElSimpleOAuth2Client();
		eqk.AutoRefresh = true;
		eqk.HTTPClient = X;
		eqk.OnLaunchBrowser += new SBSimpleOAuth2.TSBSimpleOAuth2LaunchBrowserEvent(l);
		eqk.OnWait += new SBSimpleOAuth2.TSBSimpleOAuth2WaitEvent(V);
		B = new SBCustomCertStorage.TElMemoryCertStorage();
		eqk.ServerCerts = B;
		j = zE.f();
		ejc.nn(new QQw(R));
		ejc.nO(new QQw(J));
		F = new Qyi();
	}

	/// <summary>
	/// Releases eqk, B, X and F through zE.J, in that order, before base.Lu.
	/// </summary>
	public override void Lu() {
		object holder = (object) eqk;
		zE.J(ref holder);
		eqk = (SBSimpleOAuth2.TElSimpleOAuth2Client) holder;
		holder = (object) B;
		zE.J(ref holder);
		B = (SBCustomCertStorage.TElMemoryCertStorage) holder;
		holder = (object) X;
		zE.J(ref holder);
		X = (SBHTTPSClient.TElHTTPSClient) holder;
		holder = (object) F;
		zE.J(ref holder);
		F = (Qyi) holder;
		base.Lu();
	}

	/// <summary>
	/// M runs first, and eqk and X are passed to l with labels before Authorize. An exception from
	/// Authorize goes to Qys.Pm and leaves result false; l always runs afterwards.
	/// </summary>
	public bool Y() {
		QrJ client = this;
		client.M();
		client.l(0, "OAuthClient.BeforeAuthorize.SimpleOAuth2Client", eqk);
		client.l(0, "OAuthClient.BeforeAuthorize.HTTPSClient", X);
		bool result;
		try {
			try {
				result = eqk.Authorize();
			} catch (System.Exception ex) {
				result = false;
				Qys.Pm(ex);
			}
			client.l(0, "OAuthClient.AfterAuthorize.SimpleOAuth2Client", eqk);
		} finally {
			client.l();
		}
		return result;
	}

	/// <summary>
	/// StartAuthorization returns i(); CompleteAuthorization passes parameter to V(string) as the
	/// redirect URL.
	/// </summary>
	public override string kA(string methodName, string parameter) {
		QrJ client = this;
		if (zE.K(methodName, "StartAuthorization")) {
			return client.i();
		} else if (zE.K(methodName, "CompleteAuthorization")) {
			client.V(parameter);
			return zE.f();
		} else {
			return base.kA(methodName, parameter);
		}
	}

	/// <summary>
	/// With AutoRefresh off the token is read without setup. With AutoRefresh on and CanRefresh
	/// false it returns at once. Otherwise M, then Q again, run before the read, and l follows in
	/// finally. A read error goes to Qys.Pm and token stays null.
	/// </summary>
	public string n() {
		QrJ client = this;
		string token = null;
		if (eqk.AutoRefresh) {
			if (!eqk.CanRefresh()) {
				token = eqk.AccessToken;
				return token;
			}
			client.M();
			client.Q();
		}
		try {
			token = eqk.AccessToken;
		} catch (System.Exception ex) {
			Qys.Pm(ex);
		}
		finally {
			if (eqk.AutoRefresh) {
				client.l();
			}
		}
		return token;
	}

	public string S() {
		return eqk.AuthURL;
	}

	public bool d() {
		return eqk.AutoRefresh;
	}

	public string Z() {
		return eqk.ClientID;
	}

	public string GX() {
		return eqk.ClientSecret;
	}

	public Qyi GG() {
		return F;
	}

	/// <summary>
	/// ExpiresAt is returned as a string through zE.M; p parses it back with zE.i.
	/// </summary>
	public string Gl() {
		return zE.M(eqk.ExpiresAt);
	}

	public int Go() {
		return eqk.ExpiresIn;
	}

	/// <summary>
	/// An empty FailureResponse gives zE.f() instead of its Text.
	/// </summary>
	public string Gw() {
		if (eqk.FailureResponse.Count == 0) {
			return zE.f();
		}
		return eqk.FailureResponse.Text;
	}

	/// <summary>
	/// Library values 4 and 5 swap (5 gives 4 and 4 gives 5), mirroring O. Any other value goes to
	/// zE.R with 1048580, and result stays 0.
	/// </summary>
	public int GP() {
		int result = 0;
		switch ((int) eqk.GrantType) {
			case 0:
				result = 0;
				break;
			case 1:
				result = 1;
				break;
			case 2:
				result = 2;
				break;
			case 3:
				result = 3;
				break;
			case 5:
				result = 4;
				break;
			case 4:
				result = 5;
				break;
			case 6:
				result = 6;
				break;
			default:
				zE.R(1048580, "Unsupported OAuth grant type");
				break;
		}
		return result;
	}

	public string GQ() {
		return eqk.IDToken;
	}

	/// <summary>
	/// Values 0 to 3 map unchanged; unknown policies go to zE.R with 19922945.
	/// </summary>
	public int Gc() {
		int result = 0;
		switch ((int) X.KeepAlivePolicy) {
			case 0:
				result = 0;
				break;
			case 1:
				result = 1;
				break;
			case 2:
				result = 2;
				break;
			case 3:
				result = 3;
				break;
			default:
				zE.R(19922945, "Unsupported keep-alive policy");
				break;
		}
		return result;
	}

	public string GA() {
		return eqk.ListenURL;
	}

	/// <summary>
	/// Unlike GP, an unknown configuration reads as 0 with no error call.
	/// </summary>
	public int Gk() {
		switch ((int) eqk.ServerConfiguration) {
			case 0:
				return 0;
			case 1:
				return 1;
			case 2:
				return 2;
			case 3:
				return 3;
			default:
				return 0;
		}
	}

	public string Gf() {
		return j;
	}

	public int GM() {
		return eqk.ServerVersions;
	}

	public string GB() {
		return eqk.Password;
	}

	public string Ge() {
		return eqk.RedirectURL;
	}

	public string Gi() {
		return eqk.RefreshToken;
	}

	public string Gv() {
		return eqk.Scope;
	}

	public string Gu() {
		return eqk.State;
	}

	public string GJ() {
		if (eqk.SuccessResponse.Count == 0) {
			return zE.f();
		}
		return eqk.SuccessResponse.Text;
	}

	public int GY() {
		return eqk.Timeout;
	}

	public string Gn() {
		return eqk.TokenType;
	}

	public string GS() {
		return eqk.TokenURL;
	}

	public string Gh() {
		return eqk.Username;
	}

	public void K(string value) {
		eqk.AccessToken = value;
	}

	public void S(string value) {
		eqk.AuthURL = value;
	}

	public void g(bool value) {
		eqk.AutoRefresh = value;
	}

	public void H(string value) {
		eqk.ClientID = value;
	}

	public void l(string value) {
		eqk.ClientSecret = value;
	}

	public void p(string value) {
		eqk.ExpiresAt = zE.i(value);
	}

	/// <summary>
	/// An empty value, per zE.l, clears the response list; otherwise Text is replaced.
	/// </summary>
	public void E(string value) {
		if (zE.l(value)) {
			eqk.FailureResponse.Clear();
		} else {
			eqk.FailureResponse.Text = value;
		}
	}

	/// <summary>
	/// Inverse of GP: 4 selects oidcHybridIdToken and 5 oidcHybridToken. Other numbers go to zE.R
	/// with 1048580.
	/// </summary>
	public void O(int value) {
		switch (value) {
			case 0:
				eqk.GrantType = TSBOAuth2GrantType.oauthAuthorizationCode;
				break;
			case 1:
				eqk.GrantType = TSBOAuth2GrantType.oauthImplicit;
				break;
			case 2:
				eqk.GrantType = TSBOAuth2GrantType.oauthResourceOwnerPassword;
				break;
			case 3:
				eqk.GrantType = TSBOAuth2GrantType.oauthClientCredentials;
				break;
			case 4:
				eqk.GrantType = TSBOAuth2GrantType.oidcHybridIdToken;
				break;
			case 5:
				eqk.GrantType = TSBOAuth2GrantType.oidcHybridToken;
				break;
			case 6:
				eqk.GrantType = TSBOAuth2GrantType.oidcHybridAll;
				break;
			default:
				zE.R(1048580, "Unsupported OAuth grant type");
				break;
		}
	}

	/// <summary>
	/// Other numbers go to zE.R with 1048580, not the 19922945 that Gc uses.
	/// </summary>
	public void f(int value) {
		switch (value) {
			case 0:
				X.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined;
				break;
			case 1:
				X.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
				break;
			case 2:
				X.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer;
				break;
			case 3:
				X.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled;
				break;
			default:
				zE.R(1048580, "Unsupported keep-alive policy");
				break;
		}
	}

	public void Z(string value) {
		eqk.ListenURL = value;
	}

	public void VB(int value) {
		switch (value) {
			case 0:
				eqk.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault;
				break;
			case 1:
				eqk.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcCompatible;
				break;
			case 2:
				eqk.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcComprehensiveInsecure;
				break;
			case 3:
				eqk.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcHighlySecure;
				break;
			default:
				zE.R(1048580, "Unsupported base TLS configuration");
				break;
		}
	}

	/// <summary>
	/// Only stored; f applies it at the next M.
	/// </summary>
	public void VV(string value) {
		j = value;
	}

	/// <summary>
	/// Keeps only bits 1 through 32; 67 (64 + 2 + 1) stores 3.
	/// </summary>
	public void VR(int value) {
		short versions = 0;
		if ((value & 1) != 0) {
			versions |= 1;
		}
		if ((value & 2) != 0) {
			versions |= 2;
		}
		if ((value & 4) != 0) {
			versions |= 4;
		}
		if ((value & 8) != 0) {
			versions |= 8;
		}
		if ((value & 16) != 0) {
			versions |= 16;
		}
		if ((value & 32) != 0) {
			versions |= 32;
		}
		eqk.ServerVersions = versions;
	}

	public void VI(string value) {
		eqk.Password = value;
	}

	public void VJ(string value) {
		eqk.RedirectURL = value;
	}

	public void VY(string value) {
		eqk.RefreshToken = value;
	}

	public void VK(string value) {
		eqk.Scope = value;
	}

	public void Vu(string value) {
		eqk.State = value;
	}

	/// <summary>
	/// Same empty-clears rule as E.
	/// </summary>
	public void Vq(string value) {
		if (zE.l(value)) {
			eqk.SuccessResponse.Clear();
		} else {
			eqk.SuccessResponse.Text = value;
		}
	}

	public void VS(int value) {
		eqk.Timeout = value;
	}

	public void Vm(string value) {
		eqk.TokenURL = value;
	}

	public void Vg(string value) {
		eqk.Username = value;
	}

	/// <summary>
	/// All instances share the single descriptor wv.A.
	/// </summary>
	public override zp.GL Ly() {
		return QrJ.wv.A;
	}

	/// <summary>
	/// Lr reports QrJ, kF builds a new QrJ for an owner and context, and the static constructor
	/// creates A.
	/// </summary>
	public class wv : QOT.Gz {

		internal static readonly QrJ.wv A;

		public wv() {
		}

		public override System.Type Lr() {
			return typeof(QrJ);
		}

		static wv() {
			QrJ.wv.A = new QrJ.wv();
		}

		public override object kF(object owner, object context) {
			return new QrJ(owner, context);
		}

		public override void Lz() {
			base.Lz();
		}

		public override void IF() {
			base.IF();
		}

	}

}


}
