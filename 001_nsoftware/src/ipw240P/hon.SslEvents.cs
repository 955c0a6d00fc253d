/*
 * Forwards SSL callbacks to the object in field b, doing nothing when b is null, and keeps flag v
 * in step with the H and p notifications. The async members wrap these synchronous forwards.
 * Server certificate checks can pre-accept a certificate that matches the pinned bytes from mzb
 * before any handler runs.
 */
using System;
using System.Threading.Tasks;

namespace ipw240p
{
	internal sealed partial class hon : Vx, hGa, hxx
	{
		public override void T(int code, string description)
		{
			if (this.b != null)
			{
				this.b.l(code, description);
			}
		}

		/// <summary>
		/// Completes synchronously and always reports the full count as handled, whatever b does
		/// with the data.
		/// </summary>
		public async System.Threading.Tasks.Task<int> e(byte[] buffer, int offset, int count)
		{
			this.A(buffer, offset, count);
			return count;
		}

		public void A(byte[] buffer, int offset, int count)
		{
			if (this.b != null)
			{
				this.b.l(buffer, offset, count);
			}
		}

		public async System.Threading.Tasks.Task d(byte[] buffer, int offset, int count, int timeout, int flags)
		{
			this.Q(buffer, offset, count);
		}

		public void Q(byte[] buffer, int offset, int count)
		{
			if (this.b != null)
			{
				this.b.C(buffer, offset, count);
			}
		}

		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (this.b != null)
			{
				// Pinning is consulted only when the certificate is not already accepted, and an
				// empty pinned array skips it. A match sets accept[0], so the handler receives it
				// already true.
				if (this.mzb != null && !accept[0])
				{
					byte[] pinnedCert = this.mzb.g();
					if (pinnedCert.Length != 0)
					{
						if (huu.qq(pinnedCert, certEncoded))
						{
							accept[0] = true;
						}
					}
				}
				// Field c picks which of b's two handlers receives the event.
				if (this.c)
				{
					this.b.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
				}
				else
				{
					this.b.T(certEncoded, certSubject, certIssuer, status, accept);
				}
			}
		}

		public void FireSSLStatus(string message)
		{
			if (this.b != null)
			{
				this.b.FireSSLStatus(message);
			}
		}

		public void JJ(byte[] data)
		{
		}

		public void H()
		{
			this.v = true;
			if (this.b != null)
			{
				this.b.s();
			}
		}

		public void JC(ipw240p.hua error)
		{
			this.T(error.c(), error.k());
		}

		public async System.Threading.Tasks.Task JV()
		{
			this.H();
		}

		public void p()
		{
			this.v = false;
			if (this.b != null)
			{
				this.b.q();
			}
		}

		public void JL(bool value)
		{
			this.p();
		}

		public async System.Threading.Tasks.Task JG()
		{
			await this.XV();
		}
	}
}
