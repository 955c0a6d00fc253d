namespace sbx220v
{
    /*
     * Selects validation behavior for the cross-certified paths.
     */
    [ZF("CrossCertificationValidationStrategy")]
    public class ddR
	{
        /// <summary>
        /// Holds no state; only the ZF attribute gives it a role.
        /// </summary>
        public ddR()
        {
        }
	}
}
