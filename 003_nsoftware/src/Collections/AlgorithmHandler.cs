/*
 * Declares a callback whose handler writes an integer Action back by ref, given algorithm, bit
 * count and SHA-256 fingerprint.
 */
using System;

namespace Collections {

public delegate void AlgorithmHandler(object Sender, int Algorithm, int Bits, string FingerprintSHA256, ref int Action);

}
