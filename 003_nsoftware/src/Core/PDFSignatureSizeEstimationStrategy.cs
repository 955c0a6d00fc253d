/*
 * Codes 0 to 3 for estimating signature size: fixed, linear, exponential or adaptive.
 */
namespace Core
{
    [ClassName("PDFSignatureSizeEstimationStrategy")]
    public class PDFSignatureSizeEstimationStrategy
    {
        public const int Fixed = 0;
        public const int Linear = 1;
        public const int Exponential = 2;
        public const int Adaptive = 3;
    }
}
