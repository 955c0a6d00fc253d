namespace App.OfficeEncryption {

/// <summary>
/// Notification carrying only the sender.
/// </summary>
public delegate void SimpleNotifyHandler(object Sender);

} // end of namespace App.OfficeEncryption
