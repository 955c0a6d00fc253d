/*
 * A filter callback that accepts a name only when it ends in ".queued", compared ordinally, so the
 * case must match exactly.
 */
using System;

#pragma warning disable IDE0075 // simplify conditional
namespace ipw240p {
  // Matches files whose names end in ".queued".
  internal sealed class QueueFileFilter : FileParser {
    public bool FileFilterFilter(FileFilter owner, string filename) {
      return filename.EndsWith(".queued", StringComparison.Ordinal);
    }
  }
}
#pragma warning restore IDE0075 // simplify conditional
