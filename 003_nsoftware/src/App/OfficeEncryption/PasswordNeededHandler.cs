namespace App.OfficeEncryption {

/// <summary>
/// Password is filled in by the handler; setting Cancel to true refuses the request.
/// </summary>
public delegate void PasswordNeededHandler(object Sender, string NeededFor, ref string Password, ref bool Cancel);

} // end of namespace App.OfficeEncryption
