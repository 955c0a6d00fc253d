/*
 * Two EventArgs types carry values for an external-sign event and a notification event. Their
 * internal fields are set by code in the same assembly, and handlers read them through get-only
 * properties. SignedData alone has a setter, so it is the one value a handler can hand back.
 */
using System;
namespace nsoftware.SecureBlackbox {
  public class OfficequicksignerExternalSignEventArgs : EventArgs {
    public string OperationId {
      get {
        return _OperationId;
      }
    }
    internal string _OperationId = null;

    public string HashAlgorithm {
      get {
        return _HashAlgorithm;
      }
    }
    internal string _HashAlgorithm = null;

    public string Pars {
      get {
        return _Pars;
      }
    }
    internal string _Pars = null;

    public string Data {
      get {
        return _Data;
      }
    }
    internal string _Data = null;

    public string SignedData {
      get {
        return _SignedData;
      }
      set {
        _SignedData = value;
      }
    }
    internal string _SignedData = null;

    /// <summary>
    /// No public property exposes this field, so handlers can neither read nor change it.
    /// </summary>
    internal string Charset = null;
  }

  public class OfficequicksignerNotificationEventArgs : EventArgs {
    public string EventID {
      get {
        return _EventID;
      }
    }
    internal string _EventID = null;

    public string EventParam {
      get {
        return _EventParam;
      }
    }
    internal string _EventParam = null;

    internal string Charset = null;
  }

}
