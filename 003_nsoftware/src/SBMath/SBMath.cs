/*
 * Declares one progress callback that takes an object and returns a bool.
 */
namespace SBMath
{
    public delegate bool TSBMathProgressFunc(object Data);
}
