/*
 * Assigns the static members T, F and L, inherited from ResultBase, the distinct values 0, 1 and 2
 * once, in the static constructor.
 */
namespace Common.Results
{
    internal sealed class ResultCodes : ResultBase
    {
        static ResultCodes()
        {
            T = 0;
            F = 1;
            L = 2;
        }
    }
}
