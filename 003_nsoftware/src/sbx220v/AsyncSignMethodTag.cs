namespace sbx220v
{
    /*
     * Describes asynchronous signing method.
     */
    [ZF("AsyncSignMethod")]
    public class AsyncSignMethodTag
	{
        /// <summary>
        /// Holds no state; only the ZF attribute gives it a role.
        /// </summary>
        public AsyncSignMethodTag()
        {
        }
	}
}
