 /*
  * Object identifier strings for RSA, DSA and EC public keys; the RSA and DSA values also appear
  * as literals inside the key factories.
  */
 using CertificateTools;

 namespace CertificateTools
 {
   internal class KeyOids
   {
      internal const string RsaOid = "1.2.840.113549.1.1.1";
      internal const string DsaOid = "1.2.840.10040.4.1";
      internal const string EcPublicKeyOid = "1.2.840.10045.2.1";
   }
 }
