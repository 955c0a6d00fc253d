namespace sbx220v
{
    /*
     * Enumerates possible external signing modes.
     */
    [ZF("ExternalCryptoMode")]
    public class ExternalCryptoModeTag
	{
        /// <summary>
        /// Holds no state; only the ZF attribute gives it a role.
        /// </summary>
        public ExternalCryptoModeTag()
        {
        }
	}
}
