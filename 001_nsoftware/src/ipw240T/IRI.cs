/*
 * Adds nothing to Nt; its constructor passes both arguments to the base.
 */
using nsoftware.IPWorks;

namespace ipw240T {
  internal sealed class IRI: Nt {

public IRI(object a1, object a2): base(a1, a2) {}
  }
}
