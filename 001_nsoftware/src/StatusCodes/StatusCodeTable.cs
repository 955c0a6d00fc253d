/*
 * Exposes three read-only static integers, set once by the static constructor to 0, 1 and 2.
 */
namespace StatusCodes
{
    internal sealed class StatusCodeTable : StatusCodeBase
    {
        internal static readonly int First;
        internal static readonly int Second;
        internal static readonly int Third;

        static StatusCodeTable()
        {
            First = 0;
            Second = 1;
            Third = 2;
        }
    }
}
