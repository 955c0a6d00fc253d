/*
 * Forwards Kerberos log output to an attached client with a "[Kerberos]" prefix and the source
 * "Kerberos"; once Detach clears the client, all output is dropped.
 */
namespace App.Cryptography {
  class KerberosLogger: LoggerBase
  {
    private AtomClientBase _client;

    public KerberosLogger(object owner, object context, AtomClientBase client) : base(owner, context)
    {
      _client = client;
    }

    public override void Write(int level, string message, string source)
    {
      // The source argument passed in is ignored.
      if (_client != null) _client._p3B(level, "[Kerberos] " + message, "Kerberos");
    }

    public override void LogDirection(int direction, string description)
    {
      // Direction entries always use level 3.
      if (_client != null) _client._p3B(3, "[Kerberos] Direction: " + direction.ToString() + ", Description: " + description, "Kerberos");
    }

    public void Detach()
    {
      _client = null;
    }
  }
}
