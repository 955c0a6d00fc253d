/*
 * Gives the inherited values s, C and R the codes 0, 1 and 2.
 */
namespace App.Status
{
    internal sealed class StatusCodes : LI
    {
        /// <summary>
        /// Runs once, before StatusCodes is first created or its statics are used.
        /// </summary>
        static StatusCodes()
        {
            s = 0;
            C = 1;
            R = 2;
        }
    }
}
