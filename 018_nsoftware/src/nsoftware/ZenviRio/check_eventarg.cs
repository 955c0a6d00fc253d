/*
 * Event argument classes for the Company error, SSL server authentication, SSL status, status and
 * warning events. Each keeps its data in internal fields, writable only within the assembly,
 * behind public getters, and each class carries an internal Charset.
 */
using System;

using nsoftware.ZenviRio;
using App.Transactions;

namespace nsoftware.ZenviRio
{
  public class CompanyErrorEventArgs : EventArgs {
    internal String Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode {get{return _ErrorCode;}}
    internal String _Description = null;
    public String Description {get{return _Description;}}
  }

  public class CompanySSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    internal byte[] _CertEncodedB = null;
    public byte[] CertEncodedB {get{return _CertEncodedB;}}
    /// <summary>
    /// Recomputed on every read by passing CertEncodedB and Charset to CertificateTextEncoder.G.
    /// </summary>
    public string CertEncoded {get{return CertificateTextEncoder.G(CertEncodedB, Charset);}}
    internal string _CertSubject = null;
    public string CertSubject {get{return _CertSubject;}}
    internal string _CertIssuer = null;
    public string CertIssuer {get{return _CertIssuer;}}
    internal string _Status = null;
    public string Status {get{return _Status;}}
    /// <summary>
    /// Defaults to false; it is the only property in these classes with a public setter, so it is
    /// the one value a handler can hand back.
    /// </summary>
    internal bool _Accept = false;
    public bool Accept {get{return _Accept;}set{_Accept = value;}}
  }

  

  public class CompanySSLStatusEventArgs : EventArgs {
    internal String Charset = null;
    internal String _Message = null;
    public String Message {get{return _Message;}}
  }
  public class CompanyStatusEventArgs : EventArgs {
    internal String Charset = null;
    internal String _Message = null;
    public String Message {get{return _Message;}}
  }

  public class CompanyWarningEventArgs : EventArgs {
    internal String Charset = null;
    internal int _Code = 0;
    public int Code {get{return _Code;}}
    internal String _Description = null;
    public String Description {get{return _Description;}}
  }

}
