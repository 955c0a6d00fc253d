using System;

namespace nsoftware.IPWorks {
  /// <summary>The event arguments for Transfer.</summary>
  public class HttpTransferEventArgs : EventArgs {
    /// <summary>Indicates the direction of the data. 0 (Download) means the data was received from the server. 1 (Upload) means the data was sent to the server.</summary>
    public int Direction { 
      get { return _Direction; }
    }

    /// <summary>The total number of bytes transferred so far.</summary>
    public long BytesTransferred { 
      // Declared as a long, so counts beyond the range of an int still fit.
      get { return _BytesTransferred; }
    }

    /// <summary>The percentage of the total download attempt performed so far.</summary>
    public int PercentDone { 
      // Defaults to 0 when the component does not set it.
      get { return _PercentDone; }
    }

    /// <summary>The data being transferred.</summary>
    public byte[] TextB { 
      get { return _TextB; }
    }

    /// <summary>The data being transferred.</summary>
    public string Text { 
      // Decodes the bytes with the stored charset on each read, so repeated reads repeat the work.
      get { return norviNor.Vhs.P(TextB, Charset); }
    }

    internal string Charset = null;
    internal int _Direction = 0;
    internal long _BytesTransferred = 0;
    internal int _PercentDone = 0;
    /// <summary>
    /// Null unless data is assigned, and the getter returns this array without copying it.
    /// </summary>
    internal byte[] _TextB = null;
  }

}
