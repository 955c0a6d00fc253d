/*
 * Extends ISignatureChainEvents with a loaded notice, chain element storage, object and header
 * field requests, and object hash checks whose Valid array returns the verdict.
 */
namespace CadesSigning
{
    public interface IManifestEvents : ISignatureChainEvents
    {

        void FireLoaded(bool[] Cancel);


        void FireChainElementStore(int ElementKind, byte[] Body, string[] URI);

        void FireObjectNeeded(string URI, string AContentType, bool[] Base64);

        void FireHTTPHeaderFieldNeeded(string FieldName, string[] FieldValues);

        void FireObjectValidate(string URI, string AContentType, string HashAlgorithm, byte[] Hash, bool b64, bool[] Valid);
    }

};
