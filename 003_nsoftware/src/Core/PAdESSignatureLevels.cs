/*
 * Integer codes for PAdES signature levels, numbered 0 to 8: Unknown is zero, the baseline levels
 * run 1 to 4, the ESS levels 5 to 7, and Reserved is last.
 */
namespace Core
{
    [ClassName("PAdESSignatureLevels")]
    public class PAdESSignatureLevels
    {
        public const int Unknown = 0;
        public const int Baseline = 1;
        public const int BaselineT = 2;
        public const int BaselineLT = 3;
        public const int BaselineLTA = 4;
        public const int Ess = 5;
        public const int EssLT = 6;
        public const int EssLTA = 7;
        public const int Reserved = 8;
    }
}
