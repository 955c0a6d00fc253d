/*
 * Holds one ML-KEM parameter set's counts and byte lengths as Int32 fields, all zero until
 * assigned. The Indcpa lengths are kept separate from the final key and ciphertext lengths.
 */
using System;
using SBMLKEM;

namespace SBMLKEM
{
    public struct TSBMLKEMParams
    {
        public Int32 K;
        public Int32 Eta1;

        public Int32 PolyCompressedLength;
        public Int32 PolyVectorLength;
        public Int32 PolyVectorCompressedLength;

        public Int32 IndcpaPublicKeyLength;
        public Int32 IndcpaSecretKeyLength;

        public Int32 IndcpaLength;

        public Int32 PublicKeyLength;
        public Int32 SecretKeyLength;
        public Int32 SharedSecretLength;
        public Int32 CiphertextLength;
    }
}
