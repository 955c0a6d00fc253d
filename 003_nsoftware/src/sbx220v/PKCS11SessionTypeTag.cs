namespace sbx220v
{
    /*
     * Describes PKCS#11 session modes.
     */
    [ZF("PKCS11SessionType")]
    public class PKCS11SessionTypeTag
	{
        /// <summary>
        /// Holds no state; only the ZF attribute gives it a role.
        /// </summary>
        public PKCS11SessionTypeTag()
        {
        }
	}
}
