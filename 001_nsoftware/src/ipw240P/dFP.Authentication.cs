/*
 * Runs client login for an XMPP-style connection and one in-band account removal request. dzr
 * chooses the method: it takes the first entry of the configured list v that also appears in mek,
 * and otherwise falls back to legacy IQ authentication. SASL mechanisms go to QQ, which sends the
 * opening auth element, answers any challenges and then requires a success or failure element;
 * success reopens the streams. Legacy IQ authentication goes to s, which first asks the server
 * which fields it expects and then sends back a set request containing those fields in the
 * server's order.
 */
using System;
using System.Security;
using System.Threading.Tasks;
namespace ipw240P {
  internal sealed partial class dFP : cQ, dBk {
    private async Task eDA() {
      string request;
      // The id comes from IN(), the same way as every other request built here.
      request = "<iq type='set' id='" + IN() + "'><query xmlns='jabber:iq:register'><remove/></query></iq>";
      await X(request, dFP.D, dFP.C, true);
      await NE();
    }

    /// <summary>
    /// digest and plaintext say which IQ variants the caller allows. Any of the three capability
    /// checks below ends the call with error 607 before the set request is built.
    /// </summary>
    private async Task s(bool digest, bool plaintext) {
      string query;
      string error;
      bool hasDigest;
      bool hasPassword;
      int fieldCount;
      dSr request;
      int i;
      string name;
      query = "<iq type='get' id='" + IN() + "'><query xmlns='jabber:iq:auth'><username>" + m() + "</username></query></iq>";
      await Qr(query);
      Q.XW("/iq/query/");
      hasDigest = Q.Xm("digest");
      hasPassword = Q.Xm("password");
      if (!hasDigest && !hasPassword) {
        error = "Cannot authenticate using known IQ authentication methods.";
        throw new dxQ(607, error);
      }
      // Example: digest=true, plaintext=false, and the server lists only a password field. This
      // check throws.
      if (!plaintext && !hasDigest) {
        error = "Cannot authenticate using digest IQ authentication.";
        throw new dxQ(607, error);
      }
      if (!digest && !hasPassword) {
        error = "Cannot authenticate using plaintext IQ authentication.";
        throw new dxQ(607, error);
      }
      fieldCount = Q.LE().Count;
      request = new dSr();
      request.CL("<iq type='set' id='" + IN() + "'>");
      request.CL("<query xmlns='jabber:iq:auth'>");
      // The server's child fields are selected by 1-based index. The ".." at the end of each pass
      // returns to the query element so that the next index resolves from there.
      for (i = 1; i <= fieldCount; i++) {
        Q.XW("[" + i + "]");
        // Known fields are filled from local values. An unknown field that has text is echoed back
        // unchanged, and an unknown empty field is dropped.
        if (QK("resource")) {
          if (A().Length > 0) {
            request.CL("<resource>" + A() + "</resource>");
          } else {
            request.CL("<resource/>");
          }
        } else if (QK("username")) {
          request.CL("<username>" + m() + "</username>");
        } else if (QK("digest") & digest) {
          request.CL("<digest>" + IQ() + "</digest>");
        } else if (QK("password") && (!digest || !hasDigest)) {
          request.CL("<password>" + o() + "</password>");
        } else if (Q.Wx().Length > 0) {
          name = Q.WW();
          request.CL("<" + name + ">" + Q.Wx() + "</" + name + ">");
          // When both flags are true, only the digest is sent; the plain password is sent only if
          // digest is false or the server offers no digest field.
          name = null;
        }
        Q.XW("..");
      }
      request.CL("</query>");
      request.CL("</iq>");
      await Qr(request.Y());
    }

    /// <summary>
    /// Each branch ends when its last exchange is awaited. A mechanism that matches no branch sends
    /// nothing and goes straight to the success or failure check below.
    /// </summary>
    private async Task QQ(string mechanism) {
      dVV plainMechanism;
      string plainResponse;
      dVa digestMechanism;
      string digestResponse;
      string responseStart;
      string responseBody;
      string responseEnd;
      string ntlmChallenge;
      string ntlmResponse;
      string servicePrincipal;
      string kerberosToken;
      dxr facebookParams;
      string cramChallenge;
      byte[] cramHash;
      string cramResponse;
      F.jE(2, "Authenticating using " + mechanism + ".");
      if (dxa.sF(mechanism, "SASL/PLAIN")) {
        plainMechanism = new dVV();
        plainMechanism.R(1);
        plainResponse = plainMechanism.ja(Y(), o(), mdz);
        await X("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + plainResponse + "</auth>", dFP.mdn, dFP.y, false);
      } else if (dxa.sF(mechanism, "SASL/DIGEST-MD5")) {
        await b("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
        digestMechanism = new dVa();
        digestMechanism.R(1);
        digestMechanism.b("xmpp/" + s());
        digestMechanism.t(Q.Wx());
        digestResponse = digestMechanism.ja(m(), o(), mdz);
        responseStart = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";
        // Line breaks are removed so that the encoded response sits on one line inside the XML
        // element.
        responseBody = digestResponse.Replace("\r\n", "");
        responseEnd = "</response>";
        await X(responseStart + responseBody + responseEnd, dFP.j, dFP.M, false);
        // A second challenge after the response is answered with an empty response, once c() has
        // been read into mee.
        if (MG("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
          digestMechanism.t(Q.Wx());
          mee = digestMechanism.c();
          await X("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", dFP.mdn, dFP.y, false);
        }
      } else if (dxa.sF(mechanism, "SASL/NTLM")) {
        await b("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
        while (MG("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
          ntlmChallenge = Q.Wx();
          // In XMPP SASL, "=" marks an empty challenge payload, so it is turned into an empty
          // string before the NTLM step.
          if ("=" == ntlmChallenge) { ntlmChallenge = ""; }
          ntlmResponse = R("NTLM", m(), o(), s(), ntlmChallenge);
          await X("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + ntlmResponse + "</response>", dFP.B, dFP.p, false);
          ntlmChallenge = null;
          ntlmResponse = null;
        }
      } else if (dxa.sF(mechanism, "SASL/GSSAPI")) {
        servicePrincipal = NN();
        // When NN() is null or empty, the principal is built from "XMPP/" and Tc().
        if (null == (Object) servicePrincipal || 0 == servicePrincipal.Length) { servicePrincipal = "XMPP/" + Tc(); }
        kerberosToken = R("Kerberos", m(), o(), servicePrincipal, "");
        await b("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + kerberosToken + "</auth>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
        if (MG("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
          // The first challenge gets the empty "=" response. Only a further challenge is answered
          // with a token from V.
          await X("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", dFP.mdo, dFP.mdp, false);
          if (MG("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
            kerberosToken = ((od) this).V(Q.Wx(), m());
            await X("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + kerberosToken + "</response>", dFP.mdo, dFP.mdp, false);
          }
        }
        servicePrincipal = null;
        kerberosToken = null;
      } else if (dxa.sF(mechanism, "SASL/X-FACEBOOK-PLATFORM")) {
        await b("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
        facebookParams = new dxr();
        // The decoded challenge parameters are extended with '&'-separated access_token and
        // api_key pairs, and the whole string is encoded again for the response.
        facebookParams.d(dxa.l(1, Q.Wx()));
        facebookParams.SP('&');
        facebookParams.i('&');
        facebookParams.V("access_token=");
        facebookParams.V(dxa.F(3, mfn));
        facebookParams.i('&');
        facebookParams.V("api_key=");
        facebookParams.V(dxa.F(3, mfo));
        await X("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + dxa.F(1, facebookParams.g()) + "</response>", dFP.mdn, dFP.y, false);
        facebookParams = null;
      } else if (dxa.sF(mechanism, "SASL/X-MESSENGER-OAUTH2")) {
        await X("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + mfn + "</auth>", dFP.mdn, dFP.y, false);
      } else if (dxa.sF(mechanism, "SASL/EXTERNAL")) {
        await X("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + dxa.b(1, Y()) + "</auth>", dFP.mdn, dFP.y, false);
      } else if (dxa.sF(mechanism, "SASL/CRAM-MD5")) {
        await X("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>", dFP.T, dFP.mdq, false);
        while (MG("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
          cramChallenge = Q.Wx();
          cramHash = Md.bfx;
          try {
            // CRAM-MD5: an HMAC-MD5 over the challenge, keyed with the bytes of o(). Any failure
            // here is rethrown wrapped in dxQ.
            cramHash = FN.g("hmacmd5", dxa.so(o()), dxa.h(cramChallenge));
          } catch (Exception ex) {
            throw new dxQ(ex);
          }
          // The reply is m(), a space, and the text form of the digest, encoded as a whole on the
          // next line.
          cramResponse = m() + " " + dxa.sm(cramHash);
          await X("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + dxa.g(dxa.so(cramResponse)) + "</response>", dFP.T, dFP.mdq, false);
          cramChallenge = null;
          cramHash = null;
          cramResponse = null;
        }
      }
      // Any response other than success or failure is treated as a protocol error (604), not an
      // authentication failure (607).
      if (MG("failure", "urn:ietf:params:xml:ns:xmpp-sasl")) {
        throw new dxQ(607, "SASL authentication failed.");
      } else if (MG("success", "urn:ietf:params:xml:ns:xmpp-sasl")) {
        F.jE(2, "SASL authentication succeeded. Reopening XML streams.");
        await gW();
        await go();
      } else {
        throw new dxQ(604, "Invalid server response during SASL authentication.");
      }
    }

    /// <summary>
    /// The outer loop walks v, so the configured order decides priority over the order in mek.
    /// Example: v = {"SASL/PLAIN","AuthIQ/Digest"} with both names in mek selects PLAIN.
    /// </summary>
    private async Task dzr() {
      bool useDigest;
      bool usePlaintext;
      int methodIndex;
      int supportedIndex;
      int i;
      string error;
      for (methodIndex = 0; methodIndex < this.v.Length; methodIndex++) {
        for (supportedIndex = 0; supportedIndex < this.mek.Count; supportedIndex++) {
          if (dxa.sF(this.v[methodIndex],(string) this.mek[supportedIndex])) {
            if (dxa.sF(this.v[methodIndex],"SASL/DIGEST-MD5") || dxa.sF(this.v[methodIndex],"SASL/PLAIN") || dxa.sF(this.v[methodIndex],"SASL/NTLM") || dxa.sF(this.v[methodIndex],"SASL/GSSAPI") || dxa.sF(this.v[methodIndex],"SASL/X-FACEBOOK-PLATFORM") || dxa.sF(this.v[methodIndex],"SASL/X-MESSENGER-OAUTH2") || dxa.sF(this.v[methodIndex],"SASL/EXTERNAL") || dxa.sF(this.v[methodIndex],"SASL/CRAM-MD5")) {
              await QQ(this.v[methodIndex]);
            } else if (dxa.sF(this.v[methodIndex],"AuthIQ/Digest") || dxa.sF(this.v[methodIndex],"AuthIQ/Plaintext")) {
              await s(dxa.sF(this.v[methodIndex],"AuthIQ/Digest"), dxa.sF(this.v[methodIndex],"AuthIQ/Plaintext"));
            }
            // The method returns after the first match, even when the matched name belongs to
            // neither the SASL group nor the AuthIQ group, in which case no login is attempted.
            return;
          }
        }
      }
      // This is reached only when no configured method appears in mek. The AuthIQ entries of v are
      // then merged into flags, so a list with both entries calls s(true, true).
      useDigest = false;
      usePlaintext = false;
      for (i = 0; i < this.v.Length; i++) {
        if (dxa.sF(this.v[i],"AuthIQ/Digest")) {
          useDigest = true;
        } else if (dxa.sF(this.v[i],"AuthIQ/Plaintext")) {
          usePlaintext = true;
        }
      }
      if(!useDigest && !usePlaintext) { 
        error = "Cannot authenticate using current AuthMethods."; 
        throw new dxQ(607, error);
      }
      await s(useDigest, usePlaintext);
    }

  }

}
