/*
 * Returns true only for names ending in ".queued", matched case-sensitively and ordinally.
 */
using System;

namespace ipw240T {
  internal sealed class IUK : IEM {
    public bool RB(IEs entry, string name) {
      return name.EndsWith(".queued", StringComparison.Ordinal);
    }
  }
}
