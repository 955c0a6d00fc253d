using System;

namespace FtpClient {
    internal sealed class QueuedSuffixMatcher : IFileFilter {
        public bool IsQueued(FileHandle handle, string name) {
            // Ordinal comparison is case-sensitive, so "a.queued" matches but "a.QUEUED" does not;
            // the handle is ignored.
            return name.EndsWith(".queued", System.StringComparison.Ordinal);
        }
        public QueuedSuffixMatcher() { }
    }
}
