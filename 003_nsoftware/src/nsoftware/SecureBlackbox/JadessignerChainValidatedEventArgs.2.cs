/*
 * Read-only event data that reports a validated chain through Index, SubjectRDN and the integers
 * ValidationResult and ValidationDetails. All of these are set through the internal fields and
 * exposed by getters only.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerChainValidatedEventArgs : EventArgs {

    internal String Charset = null;

    /// <summary>
    /// The integer fields read 0 until the raising code assigns them.
    /// </summary>
    internal int    _Index = 0;
    internal String _SubjectRDN = null;
    internal int    _ValidationResult = 0;
    internal int    _ValidationDetails = 0;
    public int Index 
    { 
      get {
        return _Index;
      }
    }
    public String SubjectRDN 
    { 
      get {
        return _SubjectRDN;
      }
    }
    public int ValidationResult 
    { 
      get {
        return _ValidationResult;
      }
    }
    public int ValidationDetails 
    { 
      get {
        return _ValidationDetails;
      }
    }

    public JadessignerChainValidatedEventArgs() {}
  }

}
