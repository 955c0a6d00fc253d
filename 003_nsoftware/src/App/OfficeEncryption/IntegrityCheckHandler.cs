namespace App.OfficeEncryption {

/// <summary>
/// Reports whether the data was integrity protected and whether a passphrase was used.
/// </summary>
public delegate void IntegrityCheckHandler(object Sender, string KeyIDs, bool IntegrityProtected, bool PassphraseUsed);

} // end of namespace App.OfficeEncryption
