/*
 * Reports an error with its connection and session IDs, a numeric code, Fatal and Remote flags and
 * a text description. All six properties are read-only and are set through the internal fields.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerErrorEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal int _ErrorCode;
    internal bool _Fatal;
    internal bool _Remote;
    internal string _Description;

    public long ConnectionID{
      get { return _ConnectionID; }
    }

    public string SessionID{
      get { return _SessionID; }
    }

    public int ErrorCode{
      get { return _ErrorCode; }
    }

    public bool Fatal{
      get { return _Fatal; }
    }

    public bool Remote{
      get { return _Remote; }
    }

    public string Description{
      get { return _Description; }
    }
  }
}
