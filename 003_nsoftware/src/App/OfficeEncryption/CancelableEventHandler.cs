namespace App.OfficeEncryption {

/// <summary>
/// The handler sets Cancel to true to stop the operation that raised it.
/// </summary>
public delegate void CancelableEventHandler(object Sender, ref bool Cancel);

} // end of namespace App.OfficeEncryption
