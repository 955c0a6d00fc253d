using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for SetCookie.</summary>
  public class HttpSetCookieEventArgs : EventArgs {
    /// <summary>The name of the cookie.</summary>
    public string Name { 
      get { return _Name; }
    }

    /// <summary>The value of the cookie.</summary>
    public string Value { 
      get { return _Value; }
    }

    /// <summary>The value of this cookie's Expires parameter. See SetCookies for more information.</summary>
    public string Expires { 
        // This is the raw parameter text and is never parsed into a date here.
        get { return _Expires; }
    }

    /// <summary>The value of this cookie's Domain parameter. See SetCookies for more information.</summary>
    public string Domain { 
        get { return _Domain; }
    }

    /// <summary>The value of this cookie's Path parameter. See SetCookies for more information.</summary>
    public string Path { 
        get { return _Path; }
    }

    /// <summary>True indicates that the cookie's Secure parameter is present. See SetCookies for more information.</summary>
    public bool Secure { 
        // Reports only whether the parameter is present, since the flag carries no text value.
        get { return _Secure; }
    }

    /// <summary>
    /// Unused by any getter in this class, since cookie text is stored already decoded.
    /// </summary>
    internal string Charset = null;
    internal string _Name = null;
    internal string _Value = null;
    /// <summary>
    /// Stays null when the cookie omits the parameter, so null means absent.
    /// </summary>
    internal string _Expires = null;
    internal string _Domain = null;
    internal string _Path = null;
    /// <summary>
    /// Defaults to false, which is the same as the parameter being absent.
    /// </summary>
    internal bool _Secure = false;
  }

}
