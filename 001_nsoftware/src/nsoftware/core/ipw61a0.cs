/*
 * Forwards every overridden callback of the base class to one handler object given at
 * construction, so its notifications reach an ipw61bt instance. Each override makes exactly one
 * call, passing its arguments in the same order, and the class keeps no other state.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;

    internal class ipw61a0 : ipw61cl
    {
        /// <summary>
        /// Set only in the constructor; every override dereferences it, so a null target fails at
        /// the first callback.
        /// </summary>
        private ipw61bt handler;

        /// <summary>
        /// Only state goes to the base constructor; target is stored here.
        /// </summary>
        internal ipw61a0(ipw61dr owner, object state, ipw61bt target) : base(null, state)
        {
            this.handler = target;
        }

        public override void at(ipw61s value)
        {
            this.handler.l(value);
        }

        public override void ar(ipw61s first, ipw61s second)
        {
            this.handler.b(first, second);
        }

        public override void @as(ipw61s value)
        {
            this.handler.s(value);
        }

        public override void f(ipw61s value)
        {
            this.handler.p(value);
        }

        public override void g(ipw61s value, ipw61a attributes)
        {
            this.handler.a(value, attributes);
        }

        /// <summary>
        /// The four-argument b overload, unlike ar, which reaches the two-argument b.
        /// </summary>
        public override void ap(ipw61s first, ipw61s second, ipw61s third, bool flag)
        {
            this.handler.b(first, second, third, flag);
        }

        public override void aq(ipw61s first, ipw61s second, ipw61s third, bool flag)
        {
            this.handler.a(first, second, third, flag);
        }

        public override void h(ipw61s value)
        {
            this.handler.o(value);
        }

        public override void i(ipw61s value)
        {
            this.handler.r(value);
        }

        /// <summary>
        /// Goes to the two-argument a overload, while aq uses the four-argument one.
        /// </summary>
        public override void au(ipw61s first, ipw61s second)
        {
            this.handler.a(first, second);
        }

        public override void j(ipw61s value)
        {
            this.handler.g(value);
        }
    }
}
