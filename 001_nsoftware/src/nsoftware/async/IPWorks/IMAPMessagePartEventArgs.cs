/*
 * Event data describing one part of an IMAP message's structure through read-only properties, each
 * backed by an internal field that the component sets. Apart from the size, every value is a
 * string, so any structure inside a value, such as the parameters, is left for the handler to
 * interpret.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPMessagePartEventArgs : AsyncEventArgs {
  internal String Charset;

  internal String _PartId;
  /// <summary>
  /// Int64 lets part sizes above the Int32 limit be represented.
  /// </summary>
  internal Int64 _Size;
  internal String _ContentType;
  internal String _FileName;
  internal String _ContentEncoding;
  internal String _Parameters;
  internal String _MultipartMode;
  internal String _ContentId;
  internal String _ContentDisposition;

  public IMAPMessagePartEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public String PartId {
    get {
      return(_PartId);
    }
  }

  public Int64 Size {
    get {
      return(_Size);
    }
  }

  public String ContentType {
    get {
      return(_ContentType);
    }
  }

  public String FileName {
    get {
      return(_FileName);
    }
  }

  public String ContentEncoding {
    get {
      return(_ContentEncoding);
    }
  }

  public String Parameters {
    get {
      return(_Parameters);
    }
  }

  public String MultipartMode {
    get {
      return(_MultipartMode);
    }
  }

  public String ContentId {
    get {
      return(_ContentId);
    }
  }

  public String ContentDisposition {
    get {
      return(_ContentDisposition);
    }
  }
}

} // namespace
