/*
 * Adapts callbacks made on an ipw60cg into calls on an ipw60bo handler supplied at construction.
 * Each override forwards its arguments unchanged and in the same order, only under a different
 * method name.
 */
using System.Runtime.CompilerServices;

#pragma warning disable 219

namespace nsoftware.core
{
internal class ipw60av : nsoftware.core.ipw60cg
{
  /// <summary>
  /// Set once in the constructor and read by every override, so a null handler makes each callback
  /// throw NullReferenceException.
  /// </summary>
  private nsoftware.core.ipw60bo target;
  internal ipw60av(nsoftware.core.ipw60dl owner, object context, nsoftware.core.ipw60bo handler)
    : base(null, context)
  {
    target = handler;
  }
  public override void b(nsoftware.core.j2cs.ipw60q value)
  {
    target.h(value);
  }
  public override void b(nsoftware.core.j2cs.ipw60q first, nsoftware.core.j2cs.ipw60q second)
  {
    target.b(first, second);
  }
  public override void a(nsoftware.core.j2cs.ipw60q value)
  {
    target.o(value);
  }
  public override void g(nsoftware.core.j2cs.ipw60q value)
  {
    target.l(value);
  }
  public override void a(nsoftware.core.j2cs.ipw60q value, nsoftware.core.j2cs.ipw60a attributes)
  {
    target.a(value, attributes);
  }
  /// <summary>
  /// These two four-argument overloads cross over: this a calls the handler's b, and the b below
  /// calls its a.
  /// </summary>
  public override void a(nsoftware.core.j2cs.ipw60q first, nsoftware.core.j2cs.ipw60q second, nsoftware.core.j2cs.ipw60q third, bool flag)
  {
    target.b(first, second, third, flag);
  }
  public override void b(nsoftware.core.j2cs.ipw60q first, nsoftware.core.j2cs.ipw60q second, nsoftware.core.j2cs.ipw60q third, bool flag)
  {
    target.a(first, second, third, flag);
  }
  public override void d(nsoftware.core.j2cs.ipw60q value)
  {
    target.k(value);
  }
  public override void e(nsoftware.core.j2cs.ipw60q value)
  {
    target.n(value);
  }
  public override void a(nsoftware.core.j2cs.ipw60q first, nsoftware.core.j2cs.ipw60q second)
  {
    target.a(first, second);
  }
  /// <summary>
  /// Among the one-argument overrides, only f keeps its own name on the handler; b, a, g, d and e
  /// map to h, o, l, k and n.
  /// </summary>
  public override void f(nsoftware.core.j2cs.ipw60q value)
  {
    target.f(value);
  }
}
}
