namespace App.OfficeEncryption {

/// <summary>
/// Action[0] is written by the handler and read back to decide how the download proceeds.
/// </summary>
public delegate void ChainElementDownloadHandler(int ElementKind, string Cert, string CACert, string Location, int[] Action);

} // end of namespace App.OfficeEncryption
