/*
 * Declares a predicate over one char, letting callers plug in their own character validity tests.
 */
namespace SBXMLCore
{
    public delegate bool TElXMLValidationFunc(char c);
}
