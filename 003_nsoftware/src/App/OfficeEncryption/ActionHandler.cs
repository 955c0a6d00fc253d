namespace App.OfficeEncryption {

/// <summary>
/// Notification that carries only the sender.
/// </summary>
public delegate void ActionHandler(object Sender);

} // end of namespace App.OfficeEncryption
