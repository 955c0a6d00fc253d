/*
 * Gets the time from a time server on port 37. Run marks an action, passes the request bytes to
 * the base class, then waits under the lock object until the packet handler fills gmtTime. The
 * reply's first four bytes are read as unsigned seconds since 1 January 1900 and turned into GMT
 * and local date strings. Running action zero cancels instead: it clears both strings and notifies
 * the lock.
 */
using System;
using nsoftware.core.j2cs;
using JString = nsoftware.core.j2cs.ipw50v;
namespace nsoftware.core
{
	internal class ipw50l:ipw50bd
	{
		private const int TimePort = 37;
		private static JString defaultServer = JString.a("clock.psu.edu");
		private const int ActionNone = 0;
		private const int ActionGetTime = 1;
		private const int ActionSyncTime = 2;
		private long startTime;
		private JString gmtTime = JString.a("");
		private JString localTime = JString.a("");
		private ipw50o listener;
		private int action = 0;
		public ipw50l(System.Object owner, System.Object lockObject):base(owner, lockObject)
		{
			if (owner is ipw50o)
			{
				listener = (ipw50o) owner;
			}
			try
			{
				y(ipw50l.TimePort);
				b(JString.a(ipw50l.defaultServer));
			}
			catch (ipw50ax)
			{
			}
		}
		public void  h()
		{
			b(ipw50l.ActionSyncTime);
		}
		public void  d()
		{
			b(ipw50l.ActionGetTime);
		}
		public int e()
		{
			int result = action;
			return result;
		}
		private void  Reset()
		{
			gmtTime = localTime = JString.a("");
			// A zero d gives a startTime of zero; otherwise startTime is the current ipw50s
			// timestamp, which Run passes to the base class while it waits.
			startTime = ((ipw50al)this).d == 0?0L:ipw50s.a();
		}
		private void  Cancel()
		{
			try
			{
				e(false);
			}
			catch (ipw50ax)
			{
			}
			lock (this.ho)
			{
				gmtTime = localTime = JString.a("");
				ipw50b.a(this.ho);
			}
		}
		public void  b(int value)
		{
			Run(value);
		}
		private void  Run(int value)
		{
			if (value == ipw50l.ActionNone)
			{
				Cancel();
			}
			else
			{
				lock (this.ho)
				{
					// Only one action may run at a time; a second caller gets error 174 instead of
					// waiting.
					if (action != 0)
					{
						throw new ipw50ax(174);
					}
					Reset();
					action = value;
				}
				try
				{
					e(true);
					base.b(ipw50bm.c(JString.a("time?")));
					lock (this.ho)
					{
						while (gmtTime.d() == 0)
						{
							base.b(startTime);
						}
					}
				}
				finally
				{
					// Resets action and turns off the base class's e flag, whether the wait ends
					// with a reply or with an exception.
					action = 0;
					e(false);
				}
			}
		}
		public JString i()
		{
			JString result = localTime;
			return result;
		}
		public JString c()
		{
			JString result = gmtTime;
			return result;
		}
		public int g()
		{
			int result = base.aa();
			return result;
		}
		public void  c(int port)
		{
			base.y(port);
		}
		public JString f()
		{
			JString result = JString.a(base.af());
			return result;
		}
		public void  a(JString server)
		{
			b(JString.a(server));
		}
		public override void  a(ipw50ax error)
		{
			if (listener != null)
			{
				listener.a(error.b(), error.c());
			}
		}
		public override void  a(byte[] packet, JString remoteHost, int remotePort)
		{
			if (packet == null || packet.Length < 4)
			{
				return ;
			}
			try
			{
				e(false);
			}
			catch (ipw50ax)
			{
			}
			// Masking each byte into a long keeps the big-endian value unsigned; bytes 00 00 00 3C
			// give 60 seconds, which becomes 1900-01-01 00:01:00.
			long seconds = ((packet[0] & 0xffL) << 24) + ((packet[1] & 0xffL) << 16) + ((packet[2] & 0xffL) << 8) + (packet[3] & 0xffL);
			//unsigned
			System.Globalization.CultureInfo usLocale = new System.Globalization.CultureInfo("en-US", false);
			System.Globalization.Calendar cal = usLocale.Calendar;
			DateTime date = new DateTime(1900, 1, 1, 0, 0, 0, 0, cal);
			date = date.AddMilliseconds(seconds * 1000L);
			lock (this.ho)
			{
				gmtTime = JString.a(date.ToString() + " GMT");
				localTime = JString.a(date.ToLocalTime().ToString());
				// Notifies the lock object after gmtTime is set, so the wait loop in Run can exit.
				ipw50b.a(this.ho);
			}
		}
	}
}
