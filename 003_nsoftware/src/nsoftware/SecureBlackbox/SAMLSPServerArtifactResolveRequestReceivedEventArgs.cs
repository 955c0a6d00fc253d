/*
 * Reports a received artifact resolve request with its identifiers, issuer and artifact, and
 * states whether it was encrypted and whether it was signed. Apart from Action, each property only
 * returns a value set through the internal fields.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerArtifactResolveRequestReceivedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _Issuer;
    internal bool _IsEncrypted;
    internal bool _IsSigned;
    internal string _Artifact;
    /// <summary>
    /// The handler's answer goes back through this int; the other members have no setters.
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

    public bool IsEncrypted{
      get { return _IsEncrypted; }
    }

    public bool IsSigned{
      get { return _IsSigned; }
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
