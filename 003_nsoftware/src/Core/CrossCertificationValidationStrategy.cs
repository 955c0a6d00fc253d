/*
 * Integer codes, numbered 0 to 3, selecting how cross-certification is handled during validation.
 */
namespace Core
{
    [ClassName("CrossCertificationValidationStrategy")]
    public class CrossCertificationValidationStrategy  /* enum */
    {
        public const int
            csvSmart = 0,
            csvOptimistic = 1,
            csvPessimistic = 2,
            csvNoCrossCertification = 3;
    }
}
