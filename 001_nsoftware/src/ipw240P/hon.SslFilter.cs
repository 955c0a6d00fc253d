/*
 * Manages the SSL filter held in myv, which ConfigureFilter creates once and then refreshes from
 * this class's fields. The q override reads or writes those fields by setting name, so a written
 * value reaches the filter only on the next ConfigureFilter call. The stream methods s and l need
 * the filter to exist and throw otherwise.
 */
using System;
using System.Threading.Tasks;

namespace ipw240p
{
	internal sealed partial class hon
	{
		/// <summary>
		/// Does nothing if the filter was never created.
		/// </summary>
		public async System.Threading.Tasks.Task x()
		{
			if (this.myv != null)
			{
				await this.myv.JR();
			}
		}

		public async System.Threading.Tasks.Task s(byte[] buffer, int offset, int count, int timeout)
		{
			EnsureFilterStarted();
			await this.myv.P(buffer, offset, count, timeout);
		}

		public async System.Threading.Tasks.Task l(byte[] buffer, int offset, int count)
		{
			EnsureFilterStarted();
			await this.myv.q(buffer, offset, count);
		}

		/// <summary>
		/// For each listed name, setting.y() selects a read that returns the current value as text.
		/// Otherwise the value is converted by A(), t() or x(), stored, and an empty string is
		/// returned. Names that match nothing fall through to base.q.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task<string> q(hus setting)
		{
			if (setting.l("AllowPlatformAES"))
			{
				if (setting.y())
				{
					return this.mzc.ToString() ?? "";
				}
				this.mzc = setting.A();
				return "";
			}
			if (setting.l("AllowWeakDHKeys"))
			{
				if (setting.y())
				{
					return this.U.ToString() ?? "";
				}
				this.U = setting.A();
				return "";
			}
			if (setting.l("ReuseSSLSession"))
			{
				if (setting.y())
				{
					return this.j.ToString() ?? "";
				}
				this.j = setting.A();
				return "";
			}
			if (setting.l("SSLIncludeCertChain"))
			{
				if (setting.y())
				{
					return this.I.ToString() ?? "";
				}
				this.I = setting.A();
				return "";
			}
			if (setting.l("LogSSLPackets"))
			{
				if (setting.y())
				{
					return this.mzd.ToString() ?? "";
				}
				this.mzd = setting.A();
				return "";
			}
			if (setting.l("DebugEnabled"))
			{
				if (setting.y())
				{
					return this.t.ToString() ?? "";
				}
				this.t = setting.A();
				return "";
			}
			if (setting.l("EnableRenegotiation"))
			{
				if (setting.y())
				{
					return this.R.ToString() ?? "";
				}
				this.R = setting.A();
				return "";
			}
			if (setting.l("PreferredDHGroupBits"))
			{
				if (setting.y())
				{
					return this.mze.ToString() ?? "";
				}
				this.mze = setting.t();
				return "";
			}
			if (setting.l("SSLSecurityFlags"))
			{
				if (setting.y())
				{
					return this.o.ToString() ?? "";
				}
				this.o = setting.t();
				return "";
			}
			if (setting.l("ALPNExtension"))
			{
				if (setting.y())
				{
					return this.mzf;
				}
				this.mzf = setting.x();
				return "";
			}
			// Read only: a write to this name does not stop here and ends at base.q. Before the
			// filter exists, the read returns an empty string.
			if (setting.l("RecvALPNExtension") && setting.y())
			{
				if (this.myv != null)
				{
					return this.myv.Q();
				}
				return "";
			}
			if (setting.l("CACertFilePaths"))
			{
				if (setting.y())
				{
					return this.mzg;
				}
				this.mzg = setting.x();
				return "";
			}
			if (setting.l("SSLServerCACerts"))
			{
				if (setting.y())
				{
					return this.mzh;
				}
				this.mzh = setting.x();
				return "";
			}
			if (setting.l("SSLCACerts"))
			{
				if (setting.y())
				{
					return this.mzi;
				}
				this.mzi = setting.x();
				return "";
			}
			if (setting.l("HostName"))
			{
				if (setting.y())
				{
					return this.mzj;
				}
				this.mzj = setting.x();
				return "";
			}
			if (setting.l("CheckTrustedAuthType") && setting.y())
			{
				if (this.myv != null)
				{
					// The key exchange value comes from the filter's Ja map; an absent key or a
					// missing filter yields an empty string.
					var negotiated = this.myv.Ja();
					if (negotiated.ContainsKey("SSLNegotiatedKeyExchange"))
					{
						return (string)Jp.K(negotiated, "SSLNegotiatedKeyExchange");
					}
				}
				return "";
			}
			return await base.q(setting);
		}

		/// <summary>
		/// Guards s and l, which both dereference myv.
		/// </summary>
		private void EnsureFilterStarted()
		{
			if (myv == null)
			{
				throw new hua("SSLPortFilter is not Initialized. Please call StartSSL first.");
			}
		}

		/// <summary>
		/// Creates the filter once from c and o, so a later change to o through q does not reach an
		/// existing filter. Every other field is reapplied on each call.
		/// </summary>
		private void ConfigureFilter()
		{
			if (this.myv == null)
			{
				this.myv = new ipw240p.Bp(c, this.o);
				this.myv.JV(this);
			}
			this.myv.Jh(this.myw);
			this.myv.JP(this.myx);
			this.myv.M(this.C);
			this.myv.x(this.myy);
			this.myv.j(this.myz);
			this.myv.A(this.y);
			this.myv.t(this.k);
			this.myv.JS(this.g);
			this.myv.Jf(this.mza);
			this.myv.y(this.mzc);
			this.myv.w(this.U);
			this.myv.Jb(this.j);
			this.myv.Je(this.I);
			this.myv.g(this.mzd);
			this.myv.D(this.t);
			this.myv.Jd(this.R);
			this.myv.s(this.mze);
			this.myv.U(this.mzf);
			this.myv.p(this.mzg);
			this.myv.JY(this.mzh);
			this.myv.H(this.r);
			this.myv.I(this.mzi);
			this.myv.JK(this.mzj);
		}
	}
}
