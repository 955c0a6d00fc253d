namespace sbx220v
{
    /*
     * Selects validation behavior for the cross-certified paths.
     */
    [ZF("CrossCertificationValidationStrategy")]
    public class CrossCertificationValidationStrategyTag
	{
        /// <summary>
        /// Holds no state; only the ZF attribute gives it a role.
        /// </summary>
        public CrossCertificationValidationStrategyTag()
        {
        }
	}
}
