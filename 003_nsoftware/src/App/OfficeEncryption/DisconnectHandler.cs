namespace App.OfficeEncryption {

/// <summary>
/// CloseReason says why the connection ended.
/// </summary>
public delegate void DisconnectHandler(object Sender, int CloseReason);

} // end of namespace App.OfficeEncryption
