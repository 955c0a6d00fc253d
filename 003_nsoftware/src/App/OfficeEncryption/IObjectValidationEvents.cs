/*
 * Adds object-level callbacks to signature validation: load cancellation, storing fetched chain
 * elements, supplying needed objects and HTTP header values, and a per-object hash check answered
 * through Valid.
 */
using Core;
namespace App.OfficeEncryption {
public interface IObjectValidationEvents : ISignatureValidationEvents {
	void FireLoaded(bool[] Cancel);
	void FireChainElementStore(int ElementKind, byte[] Body, string[] URI);
	void FireObjectNeeded(string URI, string AContentType, bool[] Base64);
	void FireHTTPHeaderFieldNeeded(string FieldName, string[] FieldValues);
	void FireObjectValidate(string URI, string AContentType, string HashAlgorithm, byte[] Hash, bool b64, bool[] Valid);
}

} // end of namespace App.OfficeEncryption
