/*
 * Groups three UInt32 values in one struct, so assignment copies all three together.
 */
using System;

namespace SBZipUtils
{
    public struct TSBZIPEncryptionContext
    {
        public UInt32 K0;
        public UInt32 K1;
        public UInt32 K2;
    }
}
