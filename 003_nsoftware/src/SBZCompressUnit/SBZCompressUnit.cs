/*
 * A config_s bundles four UInt16 tuning limits with a compress_func that takes the state and flush
 * by ref.
 */
using System;

using SBZCommonUnit;

namespace SBZCompressUnit
{
    public delegate byte compress_func(ref internal_state_s s, ref Int32 flush);

    public struct config_s
    {
        public UInt16 good_length;
        public UInt16 max_lazy;
        public UInt16 nice_length;
        public UInt16 max_chain;
        public compress_func func;
    }
}
