/*
 * A callback reporting a key's algorithm, size and SHA-256 fingerprint; the handler sets Action by
 * reference.
 */
using System;

namespace CadesSigning
{
    public delegate void AlgorithmActionHandler(object Sender, int Algorithm, int Bits, string FingerprintSHA256, ref int Action);
}
