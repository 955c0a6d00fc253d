namespace App.OfficeEncryption {

/// <summary>
/// Provide Passphrase, or set Skip to true to pass over this item.
/// </summary>
public delegate void PassphraseHandler(object Sender, ref string Passphrase, ref bool Skip);

} // end of namespace App.OfficeEncryption
