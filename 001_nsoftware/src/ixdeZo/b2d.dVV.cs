/*
 * Joins authzid, user and password with NUL separators as SASL PLAIN requires; when an encoding is
 * set, dxa.b encodes the text, and CR and LF are removed from format 1 output.
 */
using System;

namespace ixdeZo {
  internal sealed class SaslPlainMechanism : SaslMechanism {
    public override string GetResponse(string user, string password, string authorizationId) {
      // authzid\0user\0pass
      string message = authorizationId + "\0" + user + "\0" + password;
      if(encoding != -1) {
        message = dxa.b(encoding, message);
        if(encoding == 1)
          message = message.Replace("\r", "").Replace("\n", ""); // base64 encode with cr and lf - remove them
      }
      return message;
    }
  }
}
