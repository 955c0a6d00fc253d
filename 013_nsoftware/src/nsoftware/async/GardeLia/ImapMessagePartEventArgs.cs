/*
 * Describes one part of a message's structure for handlers. It gives the PartId, Size, Filename
 * and MIME header values such as content type, encoding, disposition and id. All are read-only and
 * are filled through internal fields by this assembly.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapMessagePartEventArgs : EventArgs {

  internal String Charset = null;

    public string PartId {
      get { return _PartId; } 
    }
    internal string _PartId = null;

    public long Size {
      get { return _Size; } 
    }
    /// <summary>
    /// An unset Size reads as 0, the same as a part of zero length.
    /// </summary>
    internal long _Size = 0;

    public string ContentType {
      get { return _ContentType; } 
    }
    internal string _ContentType = null;

    public string Filename {
      get { return _Filename; } 
    }
    internal string _Filename = null;

    public string ContentEncoding {
      get { return _ContentEncoding; } 
    }
    internal string _ContentEncoding = null;

    /// <summary>
    /// Kept as one string, not split into name and value pairs.
    /// </summary>
    public string Parameters {
      get { return _Parameters; } 
    }
    internal string _Parameters = null;

    public string MultipartMode {
      get { return _MultipartMode; } 
    }
    internal string _MultipartMode = null;

    public string ContentId {
      get { return _ContentId; } 
    }
    internal string _ContentId = null;

    public string ContentDisposition {
      get { return _ContentDisposition; } 
    }
    internal string _ContentDisposition = null;

    public ImapMessagePartEventArgs() { }
  }
}
