/*
 * Submits a list of name/value pairs as a form through the base class. Names and values are kept
 * in two parallel lists with 1-based accessors. The encoding field decides how a submit sends
 * them: 0 URL-encodes them into name=value&... bytes for base.a, 1 builds a multipart/form-data
 * body with ipw50ak with one part per pair, and 2 appends the URL-encoded pairs to the URL after
 * '?'. Base-class events go on to the listener, and transfer events only for direction 1 while no
 * error is pending.
 */
using nsoftware.core.j2cs;
using System.Web;
namespace nsoftware.core
{
	internal class ipw50w : ipw50cg
	{
		/// <summary>
		/// Action codes for d(int): 0 interrupts, akj (1) submits and 2 resets.
		/// </summary>
		private const int ActionInterrupt = 0;
		internal const int akj = 1;
		private const int ActionReset = 2;
		/// <summary>
		/// Encoding codes for h(int): akl (0) URL-encoded, akm (1) multipart form data, akn (2)
		/// pairs appended to the URL.
		/// </summary>
		internal const int akl = 0;
		internal const int akm = 1;
		internal const int akn = 2;
		private ipw50bj listener;
		private int encoding = akl;
		private nsoftware.core.j2cs.ipw50x names = new nsoftware.core.j2cs.ipw50x();
		private nsoftware.core.j2cs.ipw50x values = new nsoftware.core.j2cs.ipw50x();
		private ipw50ak multipart;
		private int currentAction = ActionInterrupt;
		public ipw50w(object source, object context) : base(source, context)
		{
			if (source is ipw50bj)
			{
				listener = (ipw50bj)source;
			}
			multipart = new ipw50ak(null, context);
		}
		public void a(ipw50v name, ipw50v value)
		{
			names.a(name);
			values.a(value);
		}
		public void f()
		{
			d(ActionInterrupt);
		}
		public void g()
		{
			d(ActionReset);
		}
		public void d()
		{
			d(akj);
		}
		public void a(ipw50v url)
		{
			m(url);
			d(akj);
		}
		/// <summary>
		/// Joins the pairs as name=value separated by '&amp;', with each side URL-encoded: name "a
		/// b" with value "x&amp;y" gives a+b=x%26y. With no pairs the result is an empty string.
		/// </summary>
		private ipw50v BuildQuery()
		{
			ipw50g query = new ipw50g();
			int index;
			for (index = 0; index < names.c(); index++)
			{
				query.a(HttpUtility.UrlEncode(ipw50v.a(e(index + 1))));
				query.a('=');
				query.a(HttpUtility.UrlEncode(ipw50v.a(g(index + 1))));
				if (index < names.c() - 1)
				{
					query.a('&');
				}
			}
			ipw50v result = query.h();
			return result;
		}
		public void d(int action)
		{
			Execute(action);
		}
		private void Execute(int action)
		{
			if (action == ActionInterrupt)
			{
				ay();
			}
			else
			{
				int index;
				lock (ho)
				{
					// Only one action runs at a time, so a second one fails with 154; interrupts
					// take the other branch and skip this check.
					if (currentAction != 0)
					{
						throw new ipw50ax(154);
					}
					ai();
					currentAction = action;
				}
				try
				{
					try
					{
						// Reset clears all pairs and returns to encoding 0 before running base
						// action 4; the finally block still runs after this return.
						if (action == ActionReset)
						{
							f(0);
							h(0);
							base.d(4);
							return;
						}
						switch (encoding)
						{
							case 0:
								base.a(ipw50bm.c(BuildQuery()));
								base.d(2);
								break;
							case 1:
								multipart.t(5);
								multipart.u(b());
								for (index = 0; index < names.c(); index++)
								{
									multipart.a(index, ipw50bm.c(g(index + 1)));
									multipart.b(index, 0);
									// Each part's header carries the field name, and the value
									// bytes become the part's content.
									multipart.b(index, ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Content-Disposition: form-data; name=\""), e(index + 1)), ipw50v.a("\"")), ipw50q.o));
								}
								if (multipart.i() < 2)
								{
									multipart.u(2);
								}
								multipart.t(4);
								// The content type carries the boundary from multipart.h() so the
								// parts can be told apart.
								p(ipw50v.a(ipw50v.a(ipw50v.a("multipart/form-data; boundary=\""), multipart.h()), ipw50v.a("\"")));
								base.a(multipart.g());
								base.d(2);
								break;
							case 2:
								// Encoding 2 appends '?' and the query to the current URL from
								// aq(), and runs base action 1 rather than 2.
								m(ipw50v.a(ipw50v.a(aq(), ipw50v.a("?")), BuildQuery()));
								base.d(1);
								break;
						}
					}
					catch (ipw50ax error)
					{
						// Only the first error is kept; the finally block throws it after
						// currentAction is cleared.
						if (hp == null)
						{
							hp = error;
						}
					}
				}
				finally
				{
					lock (ho)
					{
						currentAction = 0;
						if (hp != null)
						{
							throw hp;
						}
					}
				}
			}
		}
		public int e()
		{
			int result = currentAction;
			return result;
		}
		/// <summary>
		/// Also sets the matching content type. Encoding 2 clears it, and any other value leaves it
		/// unchanged.
		/// </summary>
		public void h(int value)
		{
			encoding = value;
			switch (encoding)
			{
				case 0:
					p(ipw50v.a("application/x-www-form-urlencoded"));
					break;
				case 1:
					p(ipw50v.a("multipart/form-data"));
					break;
				case 2:
					p(ipw50v.a(""));
					break;
			}
		}
		public int c()
		{
			int result = encoding;
			return result;
		}
		/// <summary>
		/// Applies count to both lists so names and values stay paired.
		/// </summary>
		public void f(int count)
		{
			names.b(count);
			values.b(count);
		}
		public int b()
		{
			int result = names.c();
			return result;
		}
		public void a(int index, ipw50v name)
		{
			names.a(name, index - 1);
		}
		public ipw50v e(int index)
		{
			ipw50v result = (ipw50v)names.a(index - 1);
			return result;
		}
		public void b(int index, ipw50v value)
		{
			values.a(value, index - 1);
		}
		public ipw50v g(int index)
		{
			ipw50v result = (ipw50v)values.a(index - 1);
			return result;
		}
		/// <summary>
		/// A null error is reported as code 0 with "OK".
		/// </summary>
		public override void c(ipw50ax error)
		{
			if (listener != null)
			{
				if (error != null)
				{
					listener.a(error.b(), error.c());
				}
				else
				{
					listener.a(0, ipw50v.a("OK"));
				}
			}
		}
		public override void b(ipw50ax error)
		{
			if (listener != null)
			{
				if (error != null)
				{
					listener.b(error.b(), error.c());
				}
				else
				{
					listener.b(0, ipw50v.a("OK"));
				}
			}
		}
		public override void a(ipw50ax error)
		{
			if (listener != null)
			{
				listener.c(error.b(), error.c());
			}
		}
		public override void b(ipw50v name, ipw50v value)
		{
			if (listener != null)
			{
				listener.a(name, value);
			}
		}
		public override void a(ipw50v A_0, ipw50v A_1, ipw50v A_2, ipw50v A_3, ipw50v A_4, bool A_5)
		{
			if (listener != null)
			{
				listener.a(A_0, A_1, A_2, A_3, A_4, A_5);
			}
		}
		/// <summary>
		/// Transfer events are forwarded only for direction 1 and only while no error is pending.
		/// </summary>
		public override void c(int direction)
		{
			if (direction == 1 && listener != null && hp == null)
			{
				listener.b();
			}
		}
		public override void a(int direction, int position, byte[] data)
		{
			if (direction == 1 && listener != null && hp == null)
			{
				listener.a(position, data);
			}
		}
		public override void b(int direction)
		{
			if (direction == 1 && listener != null && hp == null)
			{
				listener.a();
			}
		}
	}
}
