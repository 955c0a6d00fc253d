using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEncrypt {
/// <summary>The event arguments for the Error event.</summary>
public class ChaChaErrorEventArgs : EventArgs {
  
  // Private variables
  internal string Charset = null;

  /// <summary>
  /// Internal fields let the raising code set values while handlers see only read-only properties.
  /// </summary>
  internal int _ErrorCode = 0;
  internal string _Description = null;

  
  /// <summary>The error code.</summary>
  public int ErrorCode {
    get { 
      return _ErrorCode;
    }
  }
  
  /// <summary>A description of the error.</summary>
  public string Description {
    get { 
      return _Description;
    }
  }
  
}
}
