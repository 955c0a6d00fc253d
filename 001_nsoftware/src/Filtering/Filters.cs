/*
 * Declares two internal predicate contracts that test a FileChecker, one also against a string
 * value.
 */
namespace Filtering
{
    internal interface IAddressFilter
    {
        bool Accepts(FileChecker subject);
    }

    internal interface IStringFilter
    {
        bool Matches(FileChecker subject, string value);
    }
}
