namespace FtpClient
{
  internal class KerberosTarget : CloneableRecord 
  {
    protected internal string Host;
    protected internal string Realm;
    protected internal string Service;

    /// <summary>
    /// Defaults every field to an empty string, never null, so the getters return "" on a new
    /// instance.
    /// </summary>
    public KerberosTarget()
      : this("", "", "") {
    }

    public KerberosTarget(string host, string realm, string service) 
    {
      this.Host = host;
      this.Realm = realm;
      this.Service = service;
    }

    public string GetHost()
    {
      return this.Host;
    }

    public string GetRealm()
    {
      return this.Realm;
    }

    public string GetService()
    {
      return this.Service;
    }

    public void SetHost(string value)
    {
      Host = value;
    }

    public void SetRealm(string value)
    {
      Realm = value;
    }

    public void SetService(string value)
    {
      Service = value;
    }

    /// <summary>
    /// MemberwiseClone copies the three string references; a setter called on the clone reassigns
    /// only the clone's field and leaves the original unchanged.
    /// </summary>
    public override object Clone() 
    {
      return MemberwiseClone();
    }
  }


  /// <summary>
  /// Handles Kerberos-related events.
  /// </summary>
  internal sealed class KerberosLogger2 : ConnectionOptions 
  {
    /// <summary>
    /// While null, both logging overrides drop their input; Detach returns the object to this
    /// state.
    /// </summary>
    private HttpClientConnection connection = null;

    public KerberosLogger2(object appObj, object appQVOb, HttpClientConnection adapter)
      : base(appObj, appQVOb) 
    {
      this.connection = adapter;
    }

    public override void Log(int level, string message, string source)
    {
      if (this.connection != null) 
      {
        // The caller's source argument is ignored: the source passed on is always "Kerberos", and
        // the level passes through unchanged.
        this.connection.l(level, "[Kerberos] " + message, "Kerberos");
      }
    }

    public override void LogDetail(int direction, string description)
    {
      if (this.connection != null) 
      {
        // Always uses level 3, and the direction appears as its integer value in the text.
        this.connection.l(3, "[Kerberos] Direction: " + direction + ", Description: " + description, "Kerberos");
      }
    }

    public void Detach()
    {
      this.connection = null;
    }
  }
}
