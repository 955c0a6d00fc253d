/*
 * Event data for Rijndael error and progress events. Values sit in internal fields, set inside
 * this assembly, and are exposed to handlers through read-only properties.
 */
namespace nsoftware.@async.IPWorksEncrypt {
using System;
using System.ComponentModel;

  public class RijndaelErrorEventArgs : EventArgs
  {
    internal string Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode {get{return _ErrorCode;}}
    internal string _Description = null;
    public string Description {get{return _Description;}}
  }

  public class RijndaelProgressEventArgs : EventArgs
  {
    internal string Charset = null;
    internal long _BytesProcessed = 0;
    public long BytesProcessed {get{return _BytesProcessed;}}
    /// <summary>
    /// Progress is reported both as a byte count and as a percentage.
    /// </summary>
    internal int _PercentProcessed = 0;
    public int PercentProcessed {get{return _PercentProcessed;}}
  }
}
