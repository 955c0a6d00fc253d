/*
 * Integer codes for ignoring, warning about or rejecting weak algorithms.
 */
namespace Core
{
    [ClassName("WeakAlgorithmHandlingMode")]
    public class WeakAlgorithmHandlingMode2 /* enum */
    {
        public const int
            Ignore = 0,
            Warn = 1,
            Reject = 2;
    }
}
