/*
 * Stores a principal, realm and service as a record that can be shallow-copied, and routes
 * Kerberos log output to an owning request builder under the "Kerberos" category. Both logging
 * methods check the owner for null first, so output stops once the logger is detached.
 */
using System;

namespace TlsHandshake {
  internal class CredentialRecord : CloneableBase {
    protected internal string Principal;
    protected internal string Realm;
    protected internal string Service;

    public CredentialRecord() : this("", "", "") {
    }

    public CredentialRecord(string principal, string realm, string service) {
      Principal = principal;
      Realm = realm;
      Service = service;
    }
    public string GetPrincipal() {
      return Principal;
    }
    public string GetRealm() {
      return Realm;
    }
    public string GetService() {
      return Service;
    }
    public void SetPrincipal(string principal) {
      Principal = principal;
    }
    public void SetRealm(string realm) {
      Realm = realm;
    }
    public void SetService(string service) {
      Service = service;
    }
    /// <summary>
    /// MemberwiseClone copies the three string references, and because strings are immutable the
    /// clone and the original never share state that can change.
    /// </summary>
    public override System.Object Clone() {
      return MemberwiseClone();
    }
  }

  internal class KerberosLogger : LogSinkBase {
    private HttpRequestBuilder _owner;

    public KerberosLogger(object source, object context, HttpRequestBuilder owner) : base(source, context) {
      _owner = owner;
    }

    /// <summary>
    /// The level is passed through unchanged, but the category argument is replaced by "Kerberos".
    /// </summary>
    public override void LogMessage(int level, string message, string category) {
      if (_owner != null)
        _owner.Log(level, "[Kerberos] "+message, "Kerberos");
    }

    public override void LogExchange(int direction, string description) {
      // Exchanges are always logged at level 3, with the direction written as its integer value.
      if (_owner != null)
        _owner.Log(3, "[Kerberos] Direction: "+direction+", Description: "+description, "Kerberos");
    }

    /// <summary>
    /// Once the owner is cleared, LogMessage and LogExchange do nothing.
    /// </summary>
    public void DetachLogger() {
      _owner = null;
    }
  } 
}
