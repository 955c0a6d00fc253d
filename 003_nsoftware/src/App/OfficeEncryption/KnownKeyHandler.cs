namespace App.OfficeEncryption {

/// <summary>
/// Algorithm is an int here, unlike the string used in the SSH event interface.
/// </summary>
public delegate void KnownKeyHandler(object Sender, int Algorithm, int Bits, string FingerprintSHA256);

} // end of namespace App.OfficeEncryption
