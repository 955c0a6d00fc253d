namespace App.OfficeEncryption {

/// <summary>
/// Total and Current give the position; setting Cancel to true stops the transfer.
/// </summary>
public delegate void ProgressHandler(object Sender, long Total, long Current, ref bool Cancel);

} // end of namespace App.OfficeEncryption
