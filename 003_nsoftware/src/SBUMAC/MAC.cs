/*
 * Holds two state records: a 16-byte cache and nonce with a key array, and a hash context with
 * polynomial keys, accumulators and buffers that Release hands back together.
 */
using System.Security.Cryptography;
using SBConstants;
using SBUtils;

namespace SBUMAC {
    #region Records
    public struct TPDFContext
    {
        public byte[] Cache;
        public byte[] Nonce;
        public uint[] PRF_Key;

        /// <summary>
        /// Only explicit construction runs this; default values leave Cache and Nonce null, and
        /// PRF_Key stays null in every case.
        /// </summary>
        public TPDFContext()
        {
            Cache = new byte[16];
            Nonce = new byte[16];
        }
    }

    public struct TUHASHContext
    {
        public TNHContext Hash;
        public ulong[] Poly_Key_8;
        public ulong[] Poly_Accum;
        public ulong[] IP_Keys;
        public byte[] IP_Trans;
        public uint Msg_Len;

        /// <summary>
        /// Msg_Len is not reset here.
        /// </summary>
        public void Release()
        {
            Hash.Release();
            __Global.ReleaseArray(ref Poly_Key_8);
            __Global.ReleaseArray(ref Poly_Accum);
            __Global.ReleaseArray(ref IP_Keys);
            __Global.ReleaseArray(ref IP_Trans);
        }
    }
    #endregion
}
