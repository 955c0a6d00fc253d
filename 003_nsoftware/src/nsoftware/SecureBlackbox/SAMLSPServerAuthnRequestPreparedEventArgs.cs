/*
 * Describes a prepared authentication request with its identifiers, destination, name ID format,
 * and the ForceAuthn and NonInteractive flags.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerAuthnRequestPreparedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _Destination;
    internal string _NameIDFormat;
    internal bool _ForceAuthn;
    internal bool _NonInteractive;
    /// <summary>
    /// RelayState is the only member with a public setter, so a handler can replace it while every
    /// other value stays read-only.
    /// </summary>
    internal string _RelayState;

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

    public string NameIDFormat{
      get { return _NameIDFormat; }
    }

    public bool ForceAuthn{
      get { return _ForceAuthn; }
    }

    public bool NonInteractive{
      get { return _NonInteractive; }
    }

    public string RelayState{
      get { return _RelayState; }
      set { _RelayState = value; }
    }
  }
}
