/*
 * Accepts a file name only when it ends with the suffix .queued.
 */
namespace ipw240P {
    #region QueuedFileFilter.cs
    internal sealed class QueuedFileFilter : FileNameFilter {

        public bool Accept(FileFilterContext context, string name) {
            // Ordinal matching is case-sensitive, so "a.QUEUED" is rejected.
            return name.EndsWith(".queued", System.StringComparison.Ordinal);
        }
    }
    #endregion
}
