/*
 * Sets three inherited values once, when this class is first used.
 */
namespace App.Constants
{
    internal sealed class StateValues : StateBase
    {
        static StateValues()
        {
            B = 0;
            Y = 1;
            I = 2;
        }
    }
}
