namespace sbx220v
{
    /*
     * Specifies certificate format.
     */
    [ZF("CertFileFormat")]
    public class ddB
	{
        /// <summary>
        /// Holds no state; only the ZF attribute gives it a role.
        /// </summary>
        public ddB()
        {
        }
	}
}
