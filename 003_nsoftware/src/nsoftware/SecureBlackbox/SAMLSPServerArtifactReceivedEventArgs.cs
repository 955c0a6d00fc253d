/*
 * Reports a received artifact together with its connection, session, request and issuer
 * identifiers. All values are read-only to handlers except Action.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerArtifactReceivedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _Issuer;
    internal string _Artifact;
    /// <summary>
    /// Action is a plain int that the handler can overwrite; this class declares no named values
    /// for it.
    /// </summary>
    internal int _Action;

    public long ConnectionID{
      get { return _ConnectionID; }
    }

    public string SessionID{
      get { return _SessionID; }
    }

    public string RequestID{
      get { return _RequestID; }
    }

    public string Issuer{
      get { return _Issuer; }
    }

    public string Artifact{
      get { return _Artifact; }
    }

    public int Action{
      get { return _Action; }
      set { _Action = value; }
    }
  }
}
