namespace App.OfficeEncryption {

/// <summary>
/// RemainingAuthMethods lists the methods still left after AuthMethod.
/// </summary>
public delegate void AuthMethodHandler(object Sender, string UserID, string AuthMethod, string RemainingAuthMethods);

} // end of namespace App.OfficeEncryption
