/*
 * Extends IChainValidationEvents with object loading: the implementer can cancel, store chain
 * elements, supply objects and HTTP header values, and judge object hashes through Valid.
 */
using Core;
namespace App.Events
{
    public interface IObjectLoadEvents : IChainValidationEvents
    {
        void FireLoaded(bool[] Cancel);
        void FireChainElementStore(int ElementKind, byte[] Body, string[] URI);
        void FireObjectNeeded(string URI, string AContentType, bool[] Base64);
        void FireHTTPHeaderFieldNeeded(string FieldName, string[] FieldValues);
        void FireObjectValidate(string URI, string AContentType, string HashAlgorithm, byte[] Hash, bool b64, bool[] Valid);
    }
}
