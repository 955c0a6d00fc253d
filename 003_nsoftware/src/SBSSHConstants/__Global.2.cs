namespace SBSSHConstants
{
    public class __Global
    {
        /// <summary>
        /// Holds no state; the constructor does nothing.
        /// </summary>
        public __Global()
        {
        }
    }
}
