namespace App.OfficeEncryption {

/// <summary>
/// The handler sets Accept to decide the outcome.
/// </summary>
public delegate void AcceptHandler(object Sender, ref bool Accept);

} // end of namespace App.OfficeEncryption
