/*
 * Turns a password and salt into key bytes using a temporary symmetric key material object that is
 * created with no crypto provider and a length argument of 128. The Key bytes are read before the
 * finally block disposes the object, and that object is released even if derivation throws.
 */
using SBCryptoProv;
using SBSymmetricCrypto;


namespace Core
{
    public class PasswordKeyDerivation
    {
        public static byte[] DeriveKey(string Password, string Salt)
        {
            SBSymmetricCrypto.TElSymmetricKeyMaterial v0;
            SBCryptoProv.TElCustomCryptoProvider v1;
            v1 = null;
            v0 = new SBSymmetricCrypto.TElSymmetricKeyMaterial(v1);
            try
            {
                v0.DeriveKey(128, Password, Salt);
                return v0.Key;
            }
            finally
            {
                object v2 = v0;
                ValueUtilities.DisposeAndNull(ref v2);
                v0 = (SBSymmetricCrypto.TElSymmetricKeyMaterial)v2;
            }
        }
    }
}
