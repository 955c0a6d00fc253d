namespace App.OfficeEncryption {

/// <summary>
/// Plain error callback with no sender and no return value.
/// </summary>
public delegate void ErrorHandler(int ErrorCode, string Description);

} // end of namespace App.OfficeEncryption
