/*
 * Read-only event arguments holding a user name, authentication protocol and password, and
 * encryption algorithm and password. The raiser fills the internal fields, and each public
 * property only returns its field, so handlers cannot change anything.
 */
using System;
using ralvanex;

namespace nsoftware.DraviNix {





  public class SnmpagentCacheEntryEventArgs : EventArgs {
    public string User {
      get { return _User; }
    }
    public string AuthenticationProtocol {
      get { return _AuthenticationProtocol; }
    }
    public string AuthenticationPassword {
      get { return _AuthenticationPassword; }
    }
    public string EncryptionAlgorithm {
      get { return _EncryptionAlgorithm; }
    }
    public string EncryptionPassword {
      get { return _EncryptionPassword; }
    }
    

//these exist for internal use only.

    internal string Charset = null;    

    /// <summary>
    /// Every field starts null, so a handler sees null for any value the raiser did not fill.
    /// </summary>
    internal string _User = null;    
    internal string _AuthenticationProtocol = null;    
    internal string _AuthenticationPassword = null;    
    internal string _EncryptionAlgorithm = null;    
    internal string _EncryptionPassword = null;
    public SnmpagentCacheEntryEventArgs() {
    }

 
  }






}
