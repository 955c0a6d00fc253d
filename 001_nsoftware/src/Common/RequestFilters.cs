/*
 * Two predicates over LocalFile: one tests a request against a pattern, the other tests it alone.
 */
namespace Common {
    internal interface IPatternFilter {
        bool Matches(LocalFile request, string pattern);
    }

    internal interface IRequestFilter {
        bool Accepts(LocalFile request);
    }
}
