/*
 * Carries current and total progress counts to handlers, which can only read them; Cancel is the
 * one value a handler can change.
 */
namespace nsoftware.SecureBlackbox {

  using System;

public class SymmetriccryptoProgressEventArgs : EventArgs {
  public long Total {
    get {
      return _Total;
    }
  }
  internal long _Total = 0;
  
  public long Current {
    get {
      return _Current;
    }
  }
  internal long _Current = 0;
  
  public bool Cancel {
    get {
      return _Cancel;
    }
    set {
      _Cancel = value;
    }
  }
  /// <summary>
  /// Starts false, so cancellation is requested only when a handler sets it.
  /// </summary>
  internal bool _Cancel = false;
  

  internal string Charset = null;

  public SymmetriccryptoProgressEventArgs() {
  }

}


}
