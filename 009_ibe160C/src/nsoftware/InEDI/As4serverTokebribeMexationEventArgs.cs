/*
 * Event data carrying a user, password and password type; Password and Accept are writable, so a
 * handler can supply a password or set Accept.
 */
using System;
namespace nsoftware.InEDI {
  public class As4serverTokebribeMexationEventArgs : EventArgs {
    internal string Charset = null;

    internal string _User = null;
    public string User {
      get { return _User; }
    }

    internal string _Password = null;
    public string Password {
      get { return _Password; }
      set { _Password = value;}
    }

    internal string _PasswordType = null;
    public string PasswordType {
      get { return _PasswordType; }
    }

    /// <summary>
    /// Stays false unless a handler sets it.
    /// </summary>
    internal bool _Accept = false;
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value;}
    }

  }
}
