/*
 * Integer codes for signature levels, from Unknown (0) through named levels up to Archival (9),
 * then plain numbered levels up to 32. The class has no state; callers compare or store these
 * values as plain ints.
 */
namespace Core {
    [ClassName("AdESSignatureLevels")]
    public class AdESSignatureLevels2 {
        public const int Unknown = 0;
        public const int Baseline = 1;
        public const int Explicit = 2;
        public const int WithTimestamp = 3;
        public const int WithCompleteChain = 4;
        public const int WithCertificateRefs = 5;
        public const int WithRevocationRefs = 6;
        public const int WithCertificateValues = 7;
        public const int WithRevocationValues = 8;
        public const int Archival = 9;
        public const int Level10 = 10;
        public const int Level11 = 11;
        public const int Level12 = 12;
        public const int Level13 = 13;
        public const int Level14 = 14;
        public const int Level15 = 15;
        public const int Level16 = 16;
        public const int Level17 = 17;
        public const int Level18 = 18;
        public const int Level19 = 19;
        public const int Level20 = 20;
        public const int Level21 = 21;
        public const int Level22 = 22;
        public const int Level23 = 23;
        public const int Level24 = 24;
        public const int Level25 = 25;
        public const int Level26 = 26;
        public const int Level27 = 27;
        public const int Level28 = 28;
        public const int Level29 = 29;
        public const int Level30 = 30;
        public const int Level31 = 31;
        public const int Level32 = 32;
        /// <summary>
        /// Level32 and Level32Alias share the value 32. Code that gets 32 back cannot tell which
        /// name was meant, and a switch cannot list both as separate case labels.
        /// </summary>
        public const int Level32Alias = 32;

        public AdESSignatureLevels2() {
        }
    }
}
