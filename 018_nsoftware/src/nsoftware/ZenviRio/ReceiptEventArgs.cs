/*
 * Defines the event argument types for an item receipt's error, SSL server authentication, SSL
 * status, status and warning events. Each class keeps its data in internal fields that code in the
 * same assembly fills in before raising the event. Handlers read that data through read-only
 * properties. The one exception is Accept, which a handler may set so that the raiser can read its
 * decision after the event returns.
 */
using System;

namespace nsoftware.ZenviRio
{
  // *************************************************************************
  //  Event Classes
  // *************************************************************************

  public class ItemreceiptErrorEventArgs : EventArgs
  {
    /// <summary>
    /// Carried with every event; in the code shown, it is read only when the certificate bytes are
    /// turned into text.
    /// </summary>
    internal string Charset = null;

    // -------------------------------------

    internal int _ErrorCode = 0;

    /// <summary>
    /// Stays 0 unless the raiser assigns _ErrorCode.
    /// </summary>
    public int ErrorCode
    {
      get { return _ErrorCode; }
    }

    // -------------------------------------

    internal string _Description = null;

    public string Description
    {
      get { return _Description; }
    }

    // -------------------------

    public ItemreceiptErrorEventArgs() : base() {}
  }

  public class ItemreceiptSSLServerAuthenticationEventArgs : EventArgs
  {
    internal string Charset = null;

    // -------------------------------------

    internal byte[] _CertEncodedB = null;

    /// <summary>
    /// Returns the internal array itself, so a handler that changes its elements changes the data
    /// that the raiser sees.
    /// </summary>
    public byte[] CertEncodedB
    {
      get { return _CertEncodedB; }
    }

    // -------------------------------------

    public string CertEncoded
    {
      // Computed again on every read from the raw bytes and Charset; nothing is cached, so later
      // changes to either are reflected.
      get { return App.Transactions.CertificateTextEncoder.G(CertEncodedB, Charset); }
    }

    // -------------------------------------

    internal string _CertSubject = null;

    public string CertSubject
    {
      get { return _CertSubject; }
    }

    // -------------------------------------

    internal string _CertIssuer = null;

    public string CertIssuer
    {
      get { return _CertIssuer; }
    }

    // -------------------------------------

    internal string _Status = null;

    public string Status
    {
      get { return _Status; }
    }

    // -------------------------------------

    internal bool _Accept = false;

    /// <summary>
    /// Starts false, so the certificate is reported as not accepted unless a handler sets this to
    /// true.
    /// </summary>
    public bool Accept
    {
      get { return _Accept; }
      set { _Accept = value; }
    }

    // -------------------------

    public ItemreceiptSSLServerAuthenticationEventArgs() : base() {}
  }

  public class ItemreceiptSSLStatusEventArgs : EventArgs
  {
    internal string Charset = null;

    // -------------------------------------

    internal string _Message = null;

    /// <summary>
    /// Null until the raiser assigns _Message.
    /// </summary>
    public string Message
    {
      get { return _Message; }
    }

    // -------------------------

    public ItemreceiptSSLStatusEventArgs() : base() {}
  }

  public class ItemreceiptStatusEventArgs : EventArgs
  {
    internal string Charset = null;

    // -------------------------------------

    internal string _Message = null;

    public string Message
    {
      get { return _Message; }
    }

    // -------------------------

    public ItemreceiptStatusEventArgs() : base() {}
  }

  public class ItemreceiptWarningEventArgs : EventArgs
  {
    internal string Charset = null;

    // -------------------------------------

    internal int _Code = 0;

    /// <summary>
    /// Defaults to 0 when the raiser supplies no code.
    /// </summary>
    public int Code
    {
      get { return _Code; }
    }

    // -------------------------------------

    internal string _Description = null;

    public string Description
    {
      get { return _Description; }
    }

    // -------------------------

    public ItemreceiptWarningEventArgs() : base() {}
  }
} // END namespace
