/*
 * Declares X.509 support types: a byte-packed header for PVK private-key files, a validation
 * callback whose handler can overwrite both the validity verdict and the reason code through ref,
 * the validity enum, and a NotBefore/NotAfter date pair.
 */
using System;
using System.Runtime.InteropServices;
namespace SBX509
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TPVKHeader
    {
        public UInt32 magic;
        public UInt32 reserved;
        public UInt32 keytype;
        public UInt32 encrypted;
        public UInt32 saltlen;
        public UInt32 keylen;
    }
    public delegate void TSBCertificateValidateEvent(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason);
    public enum TSBCertificateValidity
    {
        cvOk = 0,
        cvSelfSigned = 1,
        cvInvalid = 2,
        cvStorageError = 3,
        cvChainUnvalidated = 4,
    }
    public struct TValidity
    {
        public System.DateTime NotBefore;
        public System.DateTime NotAfter;
    }
}
