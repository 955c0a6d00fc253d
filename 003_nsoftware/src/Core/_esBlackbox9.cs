/*
 * Defines two groups of public integer constants: four proxy authentication kinds numbered 0 to 3,
 * and five proxy types numbered 0 to 4.
 */
namespace Core
{
    using global::System;

    [ClassNameAttribute("ProxyAuthType")]
    public class ProxyAuthKind
    {
        public const int AuthOption0 = 0;
        public const int AuthOption1 = 1;
        public const int AuthOption2 = 2;
        public const int AuthOption3 = 3;

        public ProxyAuthKind() { }
    }


    [ClassNameAttribute("ProxyTypeEnum")]
    public class ProxyTypeKind
    {
        /// <summary>
        /// Five consecutive values with no gaps, one more than the authentication kinds.
        /// </summary>
        public const int TypeOption0 = 0;
        public const int TypeOption1 = 1;
        public const int TypeOption2 = 2;
        public const int TypeOption3 = 3;
        public const int TypeOption4 = 4;

        public ProxyTypeKind() { }
    }
}
