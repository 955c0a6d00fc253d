/*
 * Defines the argument classes for the Wsclient DataIn, Header, Ping, ReadyToSend, Redirect and
 * SSLServerAuthentication events. Values sit in internal fields that the raising code fills.
 * Byte-array data such as TextB, PayloadB and CertEncodedB also has a string property, computed on
 * each read by Vhs.P with the args' Charset. The Redirect and SSLServerAuthentication args each
 * have a settable Accept, which starts false; these are the only members a handler can write.
 */
using System;
using norviNor;

namespace nsoftware.IPWorks {
  public class WsclientDataInEventArgs : EventArgs {
    internal string Charset = null;


  #region Properties

    public int DataFormat {
      get { return _DataFormat; }
    }
    internal int _DataFormat = 0;

    public byte[] TextB {
      get { return _TextB; }
    }
    internal byte[] _TextB = null;

    public string Text {
      // Computed anew on every access and not cached; whatever TextB holds, including null, is
      // passed to Vhs.P as is.
      get { return Vhs.P(TextB, Charset); }
    }

    public bool EOM {
      get { return _EOM; }
    }
    internal bool _EOM = false;

    public bool EOL {
      get { return _EOL; }
    }
    internal bool _EOL = false;


  #endregion
}

  public class WsclientHeaderEventArgs : EventArgs {
    internal string Charset = null;


  #region Properties

    public string Field {
      get { return _Field; }
    }
    internal string _Field = null;

    public string Value {
      get { return _Value; }
    }
    internal string _Value = null;


  #endregion
}

  public class WsclientPingEventArgs : EventArgs {
    internal string Charset = null;


  #region Properties

    public byte[] PayloadB {
      get { return _PayloadB; }
    }
    internal byte[] _PayloadB = null;

    public string Payload {
      // Like Text, this passes the raw PayloadB and Charset to Vhs.P on each read.
      get { return Vhs.P(PayloadB, Charset); }
    }

    public bool Response {
      get { return _Response; }
    }
    internal bool _Response = false;


  #endregion
}

  public class WsclientReadyToSendEventArgs : EventArgs {
    /// <summary>
    /// Carries nothing beyond Charset.
    /// </summary>
    internal string Charset = null;
}

  public class WsclientRedirectEventArgs : EventArgs {
    internal string Charset = null;


  #region Properties

    public string Location {
      get { return _Location; }
    }
    internal string _Location = null;

    public bool Accept {
      get { return _Accept; }
      // Stays false unless a handler assigns it.
      set { _Accept = value; }
    }
    internal bool _Accept = false;


  #endregion
}

  public class WsclientSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;


  #region Properties

    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }
    internal byte[] _CertEncodedB = null;

    public string CertEncoded {
      // Recomputed from CertEncodedB and Charset through Vhs.P on every read.
      get { return Vhs.P(CertEncodedB, Charset); }
    }

    public string CertSubject {
      get { return _CertSubject; }
    }
    internal string _CertSubject = null;

    public string CertIssuer {
      get { return _CertIssuer; }
    }
    internal string _CertIssuer = null;

    public string Status {
      get { return _Status; }
    }
    internal string _Status = null;

    public bool Accept {
      get { return _Accept; }
      // Stays false unless a handler sets it.
      set { _Accept = value; }
    }
    internal bool _Accept = false;


  #endregion
}
}
