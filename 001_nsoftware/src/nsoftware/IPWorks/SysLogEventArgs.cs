#pragma warning disable 1591

using System;
using System.Text;
using System.ComponentModel;
using nsoftware.IPWorks;


namespace nsoftware.IPWorks {
/// <summary>Extra values for License creation</summary>
internal class SOAPExtraValues : System.ComponentModel.LicenseProvider
{
  /// <summary>Return the license information</summary>
  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
  {
    CertificateTools.ComponentLicense classLicense = null; // license restored from the saved key
    
    // Without a context there is nowhere to read or save a key, so no license is given and the
    // caller gets null rather than an exception.
    if (context == null)
      return null;

    //Try to return a License built from the "LicenseKEY_..." saved in the LicenseContext at runtime
    if (context.UsageMode == LicenseUsageMode.Runtime)
    {
      // First, check if there is a license key stored in the LicenseContext (normal behavior).
      string licenseKey = null;
      
      // Any failure while reading the saved key is swallowed and treated like having no key, so
      // the method falls through to the lookup below.
      try
      {
        licenseKey = context.GetSavedLicenseKey(type, null);
      }
      catch(Exception){}
      
      // The saved key is used as stored: its bytes come from the system default encoding with a
      // zero char appended, so a key "AB" yields three bytes. The instance must be a SOAP here,
      // and any other object or null makes the cast throw after the license is built.
      if (licenseKey != null)
      {
        // Return a license matching the license stored in the context
        classLicense = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(licenseKey+(char)0));
        ((SOAP) instance).RuntimeLicense = licenseKey;
      }

      // Only a runtime call with a saved key returns here. Design-time calls and runtime calls
      // without a key go on to the lookup.
      if (classLicense != null)
        return classLicense;
    }

    // Attempt to store the license in the context for use later at runtime
    if (classLicense == null)
    {
      // classLicense is always null when this block is reached, because any non-null license was
      // returned above.
      string licenseKey = null;
      int retvalue = 0;
      
      try
      {
        // Failures in the lookup are swallowed like the read above, leaving licenseKey null so
        // nothing is saved.
        licenseKey = CertificateTools.LicenseHelper.GetLicenseKey(55, type, ref retvalue);
      }
      catch(Exception){}
      
      // Saving the key in the context lets a later runtime call find it through
      // GetSavedLicenseKey.
      if (licenseKey != null)
        context.SetSavedLicenseKey(type, licenseKey);
    }

    // This line is reached whether or not a key was found or saved, so once the context is
    // non-null this method never returns null. The license returned here carries no key bytes.
    return new CertificateTools.ComponentLicense(null);
  }
}

/// <summary>
/// The arguments to the Connected event.
/// </summary>
public class SysLogConnectedEventArgs : EventArgs
{
  /// <summary>
  /// These fields are internal, so only this assembly sets them and handlers see them through
  /// read-only properties. Charset has no public property of its own.
  /// </summary>
  internal string Charset;
  internal string _RemoteAddress;
  internal int _RemotePort;
  internal int _StatusCode;
  internal string _Description;
  
  /// <summary>
  ///  Syslog server IP address.
  ///</summary>
  public string RemoteAddress { get { return _RemoteAddress; } }

  /// <summary>
  ///  Syslog server port used by the connection.
  ///</summary>
  public int RemotePort { get { return _RemotePort; } }

  /// <summary>
  ///  The status code returned by the server.
  ///</summary>
  public int StatusCode { get { return _StatusCode; } }

  /// <summary>
  ///  Human-readable description of the status code.
  ///</summary>
  public string Description { get { return _Description; } }
}

/// <summary>
/// The arguments to the ConnectionStatus event.
/// </summary>
public class SysLogConnectionStatusEventArgs : EventArgs
{
  internal string Charset;
  internal string _ConnectionEvent;
  internal int _StatusCode;
  internal string _Description;
  
  /// <summary>
  ///  The connection event that occurred.
  ///</summary>
  public string ConnectionEvent { get { return _ConnectionEvent; } }

  /// <summary>
  ///  The numeric code accompanying the connection event.
  ///</summary>
  public int StatusCode { get { return _StatusCode; } }

  /// <summary>
  ///  Human-readable description of the connection event.
  ///</summary>
  public string Description { get { return _Description; } }
}

/// <summary>
/// The arguments to the Disconnected event.
/// </summary>
public class SysLogDisconnectedEventArgs : EventArgs
{
  internal string Charset;
  internal string _RemoteAddress;
  internal int _RemotePort;
  internal int _StatusCode;
  internal string _Description;

  /// <summary>
  ///  Syslog server IP address.
  ///</summary>
  public string RemoteAddress { get { return _RemoteAddress; } }

  /// <summary>
  ///  Syslog server port used by the connection.
  ///</summary>
  public int RemotePort { get { return _RemotePort; } }

  /// <summary>
  ///  The status code returned by the server.
  ///</summary>
  public int StatusCode { get { return _StatusCode; } }

  /// <summary>
  ///  Human-readable description of the status code.
  ///</summary>
  public string Description { get { return _Description; } }
}

/// <summary>
/// The arguments to the Error event.
/// </summary>
public class SysLogErrorEventArgs : EventArgs
{
  internal string Charset;
  internal int _ErrorCode;
  internal string _Description;
  
  /// <summary>
  ///  The code associated with this error.
  ///</summary>
  public int ErrorCode { get { return _ErrorCode; } }

  /// <summary>
  ///  A description of the error.
  ///</summary>
  public string Description { get { return _Description; } }
}

/// <summary>
/// The arguments to the PacketIn event.
/// </summary>
public class SysLogPacketInEventArgs : EventArgs
{
  /// <summary>
  /// Charset picks the text encoding used by Packet, which decodes PacketB again on every read.
  /// PacketB hands out the stored array itself, so a handler that changes its bytes changes what
  /// later reads of Packet return.
  /// </summary>
  internal string Charset;
  internal int _FacilityCode;
  internal string _Facility;
  internal int _SeverityCode;
  internal string _Severity;
  internal string _Timestamp;
  internal string _Hostname;
  internal string _Message;
  internal bool _Conforms;
  internal byte[] _PacketB;
  internal string _SourceAddress;
  internal int _SourcePort;
  
  /// <summary>
  ///  The facility value of the log entry received.
  ///</summary>
  public int FacilityCode { get { return _FacilityCode; } }

  /// <summary>
  ///  The facility value of the log entry received.
  ///</summary>
  public string Facility { get { return _Facility; } }

  /// <summary>
  ///  The severity value of the log entry received.
  ///</summary>
  public int SeverityCode { get { return _SeverityCode; } }

  /// <summary>
  ///  The severity value of the log entry received.
  ///</summary>
  public string Severity { get { return _Severity; } }

  /// <summary>
  ///  The timestamp of the log entry received.
  ///</summary>
  public string Timestamp { get { return _Timestamp; } }

  /// <summary>
  ///  The hostname of the log entry received.
  ///</summary>
  public string Hostname { get { return _Hostname; } }

  /// <summary>
  ///  The message of the log entry received.
  ///</summary>
  public string Message { get { return _Message; } }

  /// <summary>
  ///  <para>True if the message conforms to standards, False otherwise.</para>
  ///</summary>
  public bool Conforms { get { return _Conforms; } }

  /// <summary>
  ///  The raw bytes of the log entry received.
  ///</summary>
  public byte[] PacketB { get { return _PacketB; } }

  /// <summary>
  ///  The raw string representation of the log entry received.
  ///</summary>
  public string Packet { get { return Asn1Support.EncodingHelper.ToText(PacketB, Charset); } }

  /// <summary>
  ///  The address from which the log entry was received.
  ///</summary>
  public string SourceAddress { get { return _SourceAddress; } }

  /// <summary>
  ///  The port from which the log entry was received.
  ///</summary>
  public int SourcePort { get { return _SourcePort; } }
}

/// <summary>
/// The arguments to the SSLClientAuthentication event.
/// </summary>
public class SysLogSSLClientAuthenticationEventArgs : EventArgs
{
  internal string Charset;
  internal string _RemoteAddress;
  internal int _RemotePort;
  /// <summary>
  /// CertEncoded decodes CertEncodedB with Charset on each read, so both views always come from the
  /// same bytes.
  /// </summary>
  internal byte[] _CertEncodedB;
  internal string _CertSubject;
  internal string _CertIssuer;
  internal string _Status;
  /// <summary>
  /// _Accept is the only value a handler can change, through the Accept setter. Every other value
  /// is read-only outside this assembly.
  /// </summary>
  internal bool _Accept;
  
  /// <summary>
  ///  IP address of the client.
  ///</summary>
  public string RemoteAddress { get { return _RemoteAddress; } }

  /// <summary>
  ///  Port of the client.
  ///</summary>
  public int RemotePort { get { return _RemotePort; } }

  /// <summary>
  ///  The certificate presented by the client.
  ///</summary>
  public byte[] CertEncodedB { get { return _CertEncodedB; } }

  /// <summary>
  ///  The certificate presented by the client.
  ///</summary>
  public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); } }

  /// <summary>
  ///  The subject of the certificate presented by the client in LDAP format.
  ///</summary>
  public string CertSubject { get { return _CertSubject; } }

  /// <summary>
  ///  The issuer of the certificate presented by the client in LDAP format.
  ///</summary>
  public string CertIssuer { get { return _CertIssuer; } }

  /// <summary>
  ///  A validation message from the certificate validation process.
  ///</summary>
  public string Status { get { return _Status; } }

  /// <summary>
  ///  Whether or not to accept the certificate presented by the client.
  ///</summary>
  public bool Accept { get { return _Accept; } set { _Accept = value; } }
}

/// <summary>
/// The arguments to the SSLServerAuthentication event.
/// </summary>
public class SysLogSSLServerAuthenticationEventArgs : EventArgs
{
  internal string Charset;
  internal string _RemoteAddress;
  internal int _RemotePort;
  internal byte[] _CertEncodedB;
  internal string _CertSubject;
  internal string _CertIssuer;
  internal string _Status;
  /// <summary>
  /// As on the client side, Accept is the only writable member and carries the handler's decision.
  /// </summary>
  internal bool _Accept;
  
  /// <summary>
  ///  IP address of the server for which authentication is requested.
  ///</summary>
  public string RemoteAddress { get { return _RemoteAddress; } }

  /// <summary>
  ///  Port of the server for which authentication is requested.
  ///</summary>
  public int RemotePort { get { return _RemotePort; } }

  /// <summary>
  ///  The certificate presented by the server.
  ///</summary>
  public byte[] CertEncodedB { get { return _CertEncodedB; } }

  /// <summary>
  ///  The certificate presented by the server.
  ///</summary>
  public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); } }

  /// <summary>
  ///  The subject of the certificate presented by the server in LDAP format.
  ///</summary>
  public string CertSubject { get { return _CertSubject; } }

  /// <summary>
  ///  The issuer of the certificate presented by the server in LDAP format.
  ///</summary>
  public string CertIssuer { get { return _CertIssuer; } }

  /// <summary>
  ///  A validation message from the certificate validation process.
  ///</summary>
  public string Status { get { return _Status; } }

  /// <summary>
  ///  Whether or not to accept the certificate presented by the server.
  ///</summary>
  public bool Accept { get { return _Accept; } set { _Accept = value; } }
}

/// <summary>
/// The arguments to the SSLStatus event.
/// </summary>
public class SysLogSSLStatusEventArgs : EventArgs
{
  internal string Charset;
  internal string _RemoteAddress;
  internal int _RemotePort;
  internal string _Message;
  
  /// <summary>
  ///  IP address of the client.
  ///</summary>
  public string RemoteAddress { get { return _RemoteAddress; } }

  /// <summary>
  ///  Port of the client.
  ///</summary>
  public int RemotePort { get { return _RemotePort; } }

  /// <summary>
  ///  The SSL message.
  ///</summary>
  public string Message { get { return _Message; } }
}

}
#pragma warning restore 1591
