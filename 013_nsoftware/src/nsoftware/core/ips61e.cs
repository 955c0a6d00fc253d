/*
 * Forwards each overridden notification from the ips61cm base directly to an ips61cx handler given
 * at construction, and keeps no other state; the handler's method names differ from the overrides,
 * so this class alone defines which handler method each notification reaches.
 */
using System;
using System.Windows.Forms;

using nsoftware.core.j2cs;

//*************************************************************************
// ips61e.cs
//
// Event dispatch in .NET interop: every notification received is
// forwarded to the component's ips61cx handler.
//*************************************************************************
namespace nsoftware.core
{
internal class ips61e:ips61cm {
    /// <summary>
    /// Set once in the constructor and never null-checked, so a null handler makes every forwarding
    /// call below throw a NullReferenceException.
    /// </summary>
    private ips61cx handler;

    internal ips61e(ips61du owner, Object component,ips61cx eventHandler):base(null,component)    {
        this.handler = eventHandler;
    }
    public override void b(ips61n first)
    {
      this.handler.j(first);
    }
    public override void b(ips61n first, ips61n second)
    {
      this.handler.b(first, second);
    }
    public override void a(ips61n first)
    {
      this.handler.k(first);
    }
    public override void f(ips61n first)
    {
      this.handler.h(first);
    }
    public override void a(ips61n first, ips61s second)
    {
      this.handler.a(first, second);
    }
    /// <summary>
    /// The four-argument a and b cross over: this a calls the handler's b, and b below calls its a,
    /// with arguments kept in the same order.
    /// </summary>
    public override void a(ips61n first, ips61n second, ips61n third, bool flag)
    {
      this.handler.b(first, second, third, flag);
    }
    public override void b(ips61n first, ips61n second, ips61n third, bool flag)
    {
      this.handler.a(first, second, third, flag);
    }
    public override void d(ips61n first)
    {
      this.handler.f(first);
    }
    public override void e(ips61n first)
    {
      this.handler.i(first);
    }
    public override void a(ips61n first, ips61n second)
    {
      this.handler.a(first, second);
    }
    public override void g(ips61n first)
    {
      this.handler.g(first);
    }
}
}
