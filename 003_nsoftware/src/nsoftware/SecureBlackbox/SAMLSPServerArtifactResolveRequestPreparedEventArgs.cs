/*
 * Describes a prepared artifact resolve request: its connection, session and request IDs,
 * destination and artifact. Every property is read-only, so a handler can inspect these values but
 * not change them.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerArtifactResolveRequestPreparedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _Destination;
    internal string _Artifact;

    public long ConnectionID{
      get { return _ConnectionID; }
    }

    public string SessionID{
      get { return _SessionID; }
    }

    public string RequestID{
      get { return _RequestID; }
    }

    public string Destination{
      get { return _Destination; }
    }

    public string Artifact{
      get { return _Artifact; }
    }
  }
}
