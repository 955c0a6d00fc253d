/*
 * Passes an RSA error's numeric code and text description to event handlers through read-only
 * properties.
 */
using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEncrypt {
  public class RSAErrorEventArgs  : EventArgs {
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    public string Description {
      get {
        return _Description;
      }
    }

  
    internal String Charset = null;


    /// <summary>
    /// Both stay zero and null until assigned.
    /// </summary>
    internal int _ErrorCode = 0;
    internal String _Description = null;
  }
}
