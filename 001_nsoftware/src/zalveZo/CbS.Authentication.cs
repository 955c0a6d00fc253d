/*
 * Carries out the XMPP setup steps of this client: authentication, zlib compression, resource
 * binding, session start and roster request. Authenticate walks the configured method list U in
 * order and uses the first entry that also appears in ksx. SASL names go to Cu and AuthIQ names go
 * to y. Cu builds the SASL auth element for the chosen mechanism and answers any challenges. It
 * then checks for a success or failure element, and on success it calls Fv and then FC. The other
 * tasks each build one XML element and pass it to Jb.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace zalveZo {
  internal sealed partial class CbS : rl, CAE {
    /// <summary>
    /// Builds the auth element for one mechanism, all in the urn:ietf:params:xml:ns:xmpp-sasl
    /// namespace. A mechanism name that matches no branch skips straight to the outcome check at
    /// the end.
    /// </summary>
    private async Task Cu(string mechanism) {
      mf(2, "Authenticating using " + mechanism + ".");
      if (CpX.sG(mechanism, "SASL/PLAIN")) {
	  CKd plain = new CKd();
	  plain.u(1);
	  string plainResponse = plain.mj(Q(), l(), ksa);
	  await R("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + plainResponse + "</auth>", CbS.t, CbS.P, false);
	}
	else if (CpX.sG(mechanism, "SASL/DIGEST-MD5")) {
	  await H("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
	  CKY digest = new CKY();
	  digest.u(1);
	  digest.vA("xmpp/" + n());
	  digest.vG(kqz.Jb());
	  string digestResponse = digest.mj(u(), l(), ksa);
	  string responseStart = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";
	  // CRLF pairs are stripped from the DIGEST-MD5 output so the response element body holds no
	  // line breaks.
	  string responseBody = digestResponse.Replace("\r\n", "");
	  string responseEnd = "</response>";
	  await R(responseStart + responseBody + responseEnd, CbS.q, CbS.b, false);
	  // A further challenge is fed back into the digest object, ksl takes digest.l(), and an empty
	  // response element answers it.
	  if (R("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
	    digest.vG(kqz.Jb());
	    ksl = digest.l();
	    await R("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", CbS.t, CbS.P, false);
	  }
	}
	else if (CpX.sG(mechanism, "SASL/NTLM")) {
	  await H("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
	  while (R("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
	    string challenge = kqz.Jb();
	    // In XMPP SASL a lone "=" marks an empty payload, so the NTLM call gets an empty challenge
	    // string instead.
	    if (challenge.Equals("=")) challenge = "";
	    string ntlmResponse = ((Ig)this).i("NTLM", u(), l(), n(), challenge);
	    await R("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + ntlmResponse + "</response>", CbS.krd, CbS.N, false);
	  }
	}
	else if (CpX.sG(mechanism, "SASL/GSSAPI")) {
	  string servicePrincipal = sD();
	  // When sD() yields null or an empty string, the principal falls back to "XMPP/" followed by
	  // Bl().
	  if (servicePrincipal == null || servicePrincipal.Length == 0) servicePrincipal = "XMPP/" + Bl();
	  string token = ((Ig)this).i("Kerberos", u(), l(), servicePrincipal, "");
	  await H("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + token + "</auth>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
	  if (R("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
	    // The first GSSAPI challenge gets "=", an empty response. A second challenge is passed
	    // with u() to Q, and the result is sent.
	    await R("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", CbS.krg, CbS.krj, false);
	    if (R("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
	      token = Q(kqz.Jb(), u());
	      await R("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", CbS.krg, CbS.krj, false);
	    }
	  }
	}
	else if (CpX.sG(mechanism, "SASL/X-FACEBOOK-PLATFORM")) {
	  await H("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
	  CpY query = new CpY();
	  // The decoded challenge text starts the query, then access_token and api_key pairs from kum
	  // and kun are appended with '&' separators.
	  query.D(CpX.X(1, kqz.Jb()));
	  query.oI('&');
	  query.M('&');
	  query.o("access_token=");
	  query.o(CpX.n(3, kum));
	  query.M('&');
	  query.o("api_key=");
	  query.o(CpX.n(3, kun));
	  await R("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + CpX.n(1, query.c()) + "</response>", CbS.t, CbS.P, false);
	}
	else if (CpX.sG(mechanism, "SASL/X-MESSENGER-OAUTH2")) {
	  await R("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + kum + "</auth>", CbS.t, CbS.P, false);
	}
	else if (CpX.sG(mechanism, "SASL/EXTERNAL")) {
	  await R("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + CpX.Q(1, Q()) + "</auth>", CbS.t, CbS.P, false);
	}
	else if (CpX.sG(mechanism, "SASL/CRAM-MD5")) {
	  await R("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>", CbS.krl, CbS.krm, false);
	  while (R("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
	    String challenge = kqz.Jb();
	    // hash starts as JJ.biy and is replaced by the HMAC-MD5 of the challenge keyed with l().
	    // Any exception raised while keying or hashing is rethrown wrapped in CpJ.
	    byte[] hash = zalveZo.JJ.biy;
	    try {
	      KeyedHashAlgorithm hmac = Qu.n("hmacmd5");
	      Qu.p(hmac, CpX.se(l()));
	      hash = hmac.ComputeHash(CpX.M(challenge));
	      hmac = null;
	    }
	    catch (Exception ex) {
	      throw new CpJ(ex);
	    }
	    // The CRAM-MD5 reply is u(), a space, then the digest text from CpX.sU. The loop repeats
	    // for as long as challenges keep arriving.
	    string cramResponse = u() + " " + CpX.sU(hash);
	    await R("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + CpX.y(CpX.se(cramResponse)) + "</response>", CbS.krl, CbS.krm, false);
	  }
	}
	// This check runs after every mechanism branch: failure throws code 607, success restarts the
	// streams, and anything else throws code 604.
	if (R("failure", "urn:ietf:params:xml:ns:xmpp-sasl")) {
	  throw new CpJ(607, "SASL authentication failed.");
	}
	else if (R("success", "urn:ietf:params:xml:ns:xmpp-sasl")) {
	  mf(2, "SASL authentication succeeded. Reopening XML streams.");
	  Fv();
	  await FC();
	}
	else {
	  throw new CpJ(604, "Invalid server response during SASL authentication.");
	}
    }
      private async Task Authenticate() {
	int methodIndex;
	int allowedIndex;
	// The order of U decides the method. For example, if U is {"AuthIQ/Plaintext", "SASL/PLAIN"}
	// and ksx contains both, index 0 matches first, so y(false, true) runs and the method returns.
	for (methodIndex = 0; methodIndex < this.U.Length; methodIndex++) {
	  for (allowedIndex = 0; allowedIndex < this.ksx.Count; allowedIndex++) {
	    if (CpX.sG(this.U[methodIndex], (String)this.ksx[allowedIndex])) {
	      if (CpX.sG(this.U[methodIndex], "SASL/DIGEST-MD5") || CpX.sG(this.U[methodIndex], "SASL/PLAIN") || CpX.sG(this.U[methodIndex], "SASL/NTLM") || CpX.sG(this.U[methodIndex], "SASL/GSSAPI") || CpX.sG(this.U[methodIndex], "SASL/X-FACEBOOK-PLATFORM") || CpX.sG(this.U[methodIndex], "SASL/X-MESSENGER-OAUTH2") || CpX.sG(this.U[methodIndex], "SASL/EXTERNAL") || CpX.sG(this.U[methodIndex], "SASL/CRAM-MD5")) {
		await Cu(this.U[methodIndex]);
	      }
	      else if (CpX.sG(this.U[methodIndex], "AuthIQ/Digest") || CpX.sG(this.U[methodIndex], "AuthIQ/Plaintext")) {
		await y(CpX.sG(this.U[methodIndex], "AuthIQ/Digest"), CpX.sG(this.U[methodIndex], "AuthIQ/Plaintext"));
	      }
	      return;
        } } }
      // This fallback runs only when no entry of U appears in ksx. It collects the AuthIQ flags
      // from U alone and throws 607 if neither is present.
      bool useDigest = false;
      bool usePlaintext = false;
      for (methodIndex = 0; methodIndex < this.U.Length; methodIndex++) {
        if (CpX.sG(this.U[methodIndex], "AuthIQ/Digest")) {
	  useDigest = true; }
	else if (CpX.sG(this.U[methodIndex], "AuthIQ/Plaintext")) {
	  usePlaintext = true; } }
      if (!useDigest && !usePlaintext) {
        string message = "Cannot authenticate using current AuthMethods."; 
	throw new CpJ(607, message); }
      else {
        await y(useDigest, usePlaintext); }
    }
      private async Task NegotiateCompression() {
	int index;
	// Each "zlib" entry in kta sends a compress request, sets kuk to a new CFJ, then calls Fv and
	// FC. Duplicate entries repeat these steps.
	for (index = 0; index < this.kta.Count; index++) {
	  if (CpX.sG("zlib", (String)this.kta[index])) {
	    await Jb("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
	    this.kuk = new CFJ();
	    Fv();
	    await FC(); } }
    }
      private async Task BindResource() {
	string iqStart = "<iq type='set' id='" + Fl() + "'>";
	string bind = "", resource = s();
	// The resource element is included only when s() is non-empty; otherwise an empty bind element
	// is sent.
	if (resource.Length > 0) {
	    bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>" + resource + "</resource></bind>";
	}
	else {
	    bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
	}
	string iqEnd = "</iq>";
	await Jb(iqStart + bind + iqEnd);
    }
      private async Task StartSession() {
       // The session iq takes a fresh id from Fl().
       string request = "<iq type='set' id ='" + Fl() + "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";
       await Jb(request);
    }
      private async Task RequestRoster() {
	mf(2, "Retrieving roster (buddy list).");
	// The roster get also takes its id from Fl().
	String request = "<iq id='" + Fl() + "' type='get'><query xmlns='jabber:iq:roster'/></iq>";
	await Jb(request);
    }
  }
}
