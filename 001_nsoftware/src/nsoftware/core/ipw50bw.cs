/*
 * Adapts the base class's callbacks onto a separate handler: each override passes its arguments
 * unchanged to one handler method and does nothing else. Method names do not match across the two,
 * so read each pairing individually.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
	class ipw50bw : ipw50ar
	{
		/// <summary>
		/// The owner argument is not stored; the base gets null in its place, while state is passed
		/// through.
		/// </summary>
		internal ipw50bw(ipw50a4 owner, Object state, ipw50d handler)
            : base(null, state)
		{
		    target = handler;
		}

		public override void d(ipw50v first)
        {
            target.c(first);
        }				

		public override void b(ipw50v first, ipw50v second)
		{
            target.b(first, second);
		}			

		public override void c(ipw50v first)
		{
            target.i(first);
		}				

		public override void e(ipw50v first)
		{
            target.g(first);
		}			

		public override void a(ipw50v first, ipw50g second)
		{
            target.a(first, second);
		}			

		public override void a(ipw50v first, ipw50v second, ipw50v third, bool flag)
		{
            target.b(first, second, third, flag);
		}			

		/// <summary>
		/// The four-argument overloads cross over: b here calls the handler's a, and a above calls
		/// b.
		/// </summary>
		public override void b(ipw50v first, ipw50v second, ipw50v third, bool flag)
		{
            target.a(first, second, third, flag);
		}	
		
		public override void a(ipw50v first)
		{
            target.f(first);
		}			

		public override void b(ipw50v first)
		{
            target.h(first);
		}			

		public override void a(ipw50v first, ipw50v second)
		{
            target.a(first, second);
		}			

		public override void f(ipw50v first)
		{
            target.a(first);
		}


        private ipw50d target;
	}
}
