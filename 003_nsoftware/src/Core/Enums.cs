/*
 * Declares two groups of constants: string names for where input data is stored, and integer
 * option flags where each value sets a single distinct bit.
 */
namespace Core {
        #region constants: KeyStorageNames

        /// <summary>
        ///  Contains input data location.
        /// </summary>
        public class KeyStorageNames {
            /// <summary><para>Unspecified source.</para></summary>
            public const string dcslUnspecified = "unspecified";
            /// <summary><para>Plain data in memory.</para></summary>
            public const string dcslMemory = "memory";
            public const string dcslMemoryAlias = "";
            /// <summary><para>External file.</para></summary>
            public const string dcslFile = "file";
            /// <summary><para>System storage.</para></summary>
            public const string dcslSystem = "system";
            /// <summary><para>PKCS#11 storage.</para></summary>
            public const string Pkcs11Store = "pkcs11";
        }

        #endregion

        #region constants: OptionFlags

        /// <summary>
        /// Each value is a different power of two, so several options combine with bitwise OR and
        /// are tested with AND; for example OptionBit1 | OptionBit3 gives 5, and 5 &amp; OptionBit3
        /// is nonzero.
        /// </summary>
        public class OptionFlags {
            public const int OptionBit1 = 1;
            public const int OptionBit2 = 2;
            public const int OptionBit3 = 4;
            public const int OptionBit4 = 8;
            public const int OptionBit5 = 16;
            public const int OptionBit6 = 32;
            public const int OptionBit7 = 64;
        }
#endregion
}
