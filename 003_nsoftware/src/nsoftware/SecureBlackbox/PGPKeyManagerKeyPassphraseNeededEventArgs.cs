using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Information about a passphrase-protected key that needs passphrase confirmation.
  /// </summary>
  public class PGPKeyManagerKeyPassphraseNeededEventArgs : EventArgs {
    /// <summary>
    /// Internal encoding of the string values passed with this event.
    /// </summary>
    internal String Charset;

    /// <summary>
    /// The key ID.
    /// </summary>
    public String KeyID { get { return _KeyID; } }
    internal String _KeyID;
    
    /// <summary>
    /// The user ID of the key.
    /// </summary>
    public String UserID { get { return _UserID; } }
    internal String _UserID;
    
    /// <summary>
    /// Specifies if the main key or subkey is being processed.
    /// </summary>
    public Boolean MainKey { get { return _MainKey; } }
    internal Boolean _MainKey;
    
    /// <summary>
    /// The passphrase of the key or subkey.
    /// </summary>
    public String Passphrase { 
        // A handler writes the passphrase here for the component to use when unlocking the key.
        get { return _Passphrase; } 
        set { _Passphrase = value; } 
    }
    internal String _Passphrase;
    
    /// <summary>
    /// Enables skipping the passphraseless key.
    /// </summary>
    public Boolean Skip { 
        // A handler sets this to true to skip the key instead of giving a passphrase.
        get { return _Skip; } 
        set { _Skip = value; } 
    }
    internal Boolean _Skip;
    
  }
}
