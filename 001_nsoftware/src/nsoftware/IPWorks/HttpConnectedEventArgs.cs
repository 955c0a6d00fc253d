using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for Connected.</summary>
  public class HttpConnectedEventArgs : EventArgs {
    /// <summary>Returns the status code of the server response.</summary>
    public int StatusCode { 
      // The getter exposes only the field, so nothing outside this assembly can change the code
      // after the event is raised.
      get { return _StatusCode; }
    }

    /// <summary>Returns the status description of the server response.</summary>
    public string Description { 
      get { return _Description; }
    }

    internal string Charset = null;
    /// <summary>
    /// Stays 0 unless the component assigns a value before raising the event.
    /// </summary>
    internal int _StatusCode = 0;
    internal string _Description = null;
  }

}
