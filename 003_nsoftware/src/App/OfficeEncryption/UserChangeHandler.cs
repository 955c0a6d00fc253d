namespace App.OfficeEncryption {

/// <summary>
/// ChangeType says what change happened to the user at UserIndex.
/// </summary>
public delegate void UserChangeHandler(object Sender, int UserIndex, string UserName, int ChangeType);

} // end of namespace App.OfficeEncryption
