/*
 * Builds the XOAUTH2 string user=...\x01auth=Bearer token\x01\x01, adding Bearer when it is
 * missing; any encoding other than -1 runs the same dxa.se, dxa.s and dxa.sD chain.
 */
using System;

namespace ixdeZo {
  internal sealed class SaslXOAuth2Mechanism : SaslMechanism {
    public override string GetResponse(string user, string password, string accessToken) {
      if(!accessToken.StartsWith("Bearer ", StringComparison.Ordinal))
        accessToken = "Bearer " + accessToken;
      string message = "user=" + user + "\x0001auth=" + accessToken + "\x0001" + "\x0001";
      if(encoding != -1) {
        message = dxa.sD(dxa.s(dxa.se(message), false));
      }
      return message;
    }
  }
}
