/*
 * Event data for a timestamp request. TSA and TimestampRequest are read-only strings, and a
 * handler may supply TimestampResponse and set SuppressDefault.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerTimestampRequestEventArgs : EventArgs {

    internal String Charset = null;

    internal String _TSA = null;
    internal String _TimestampRequest = null;
    internal String _TimestampResponse = null;
    /// <summary>
    /// SuppressDefault starts false and TimestampResponse starts null, so both read as unset unless
    /// the handler assigns them.
    /// </summary>
    internal bool   _SuppressDefault = false;
    public String TSA 
    { 
      get {
        return _TSA;
      }
    }
    public String TimestampRequest 
    { 
      get {
        return _TimestampRequest;
      }
    }
    public String TimestampResponse 
    { 
      get {
        return _TimestampResponse;
      }
      set {
        _TimestampResponse = value;
      }
    }
    public bool SuppressDefault 
    { 
      get {
        return _SuppressDefault;
      }
      set {
        _SuppressDefault = value;
      }
    }

    public JadessignerTimestampRequestEventArgs() {}
  }

}
