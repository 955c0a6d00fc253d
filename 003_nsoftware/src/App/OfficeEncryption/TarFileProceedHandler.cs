namespace App.OfficeEncryption {

/// <summary>
/// Setting Proceed decides whether the named tar file is handled.
/// </summary>
public delegate void TarFileProceedHandler(object Sender, string TarFilename, ref bool Proceed);

} // end of namespace App.OfficeEncryption
