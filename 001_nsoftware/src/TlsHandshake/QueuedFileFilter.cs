/*
 * Filter that accepts a name only when it ends in ".queued", ignoring the file entry.
 */
using System;

using Buffers;

namespace TlsHandshake
{
    class QueuedFileFilter : IHostNameFilter
    {
        public bool Accept(FileEntry entry, string name)
        {
            // Ordinal comparison is case-sensitive, so a name ending in ".QUEUED" is rejected.
            return name.EndsWith(".queued", StringComparison.Ordinal);
        }
    }
}
