/*
 * Holds one ML-DSA parameter set as plain fields. default(TSBMLDSAParams) has every field zero, so
 * an instance must be filled before use.
 */
using System;
using SBMLDSA;

namespace SBMLDSA
{
    public struct TSBMLDSAParams
    {
        /// <summary>
        /// K and L are bytes, which caps each at 255, while all other fields are Int32.
        /// </summary>
        public byte K;
        public byte L;
        public Int32 Eta;
        public Int32 Tau;
        public Int32 Beta;
        public Int32 Gamma1;
        public Int32 Gamma2;
        public Int32 Omega;
        public Int32 CTildeLength;

        public Int32 PolyVecHPackedLength;
        public Int32 PolyZPackedLength;
        public Int32 PolyW1PackedLength;
        public Int32 PolyEtaPackedLength;

        public Int32 PublicKeyLength;
        public Int32 SecretKeyLength;
        public Int32 SignatureLength;
    }
}
