/*
 * A handler judges one presented credential and returns its verdict through ref Valid.
 */
namespace App.OfficeEncryption {

public delegate void AuthValidateHandler(object Sender, string UserID, string AuthMethod, string AuthToken, string AuthMethodData, ref string Valid);

} // end of namespace App.OfficeEncryption
