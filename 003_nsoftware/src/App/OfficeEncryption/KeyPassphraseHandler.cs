namespace App.OfficeEncryption {

/// <summary>
/// MainKey says whether KeyID is the main key or a subkey.
/// </summary>
public delegate void KeyPassphraseHandler(object Sender, string KeyID, string UserID, bool MainKey, ref string Passphrase, ref bool Skip);

} // end of namespace App.OfficeEncryption
