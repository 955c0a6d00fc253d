/*
 * Wraps an SSL filter object O around this class's own settings and event sink. i() creates O on
 * first use, copies each stored option onto it and starts it with this object as the callback
 * target. After that, h and t pass outgoing data through O, and F asks O to finish. The H override
 * lets callers read or write the SSL options by name before O exists, because the values live in
 * fields and are copied across only in ConfigureFilter. Callbacks from O (data, errors,
 * certificate checks, status, start and end) come back through the interface methods below and are
 * forwarded to ksa when it is set.
 */
using System;
using System.Threading.Tasks;

namespace ipw240P
{
    internal sealed partial class dVI : Nr, dHF, dHc
    {
        public async Task i()
        {
            // Configuration must come before O.NG, because the filter only sees option values
            // copied onto it there.
            ConfigureFilter();
            await O.NG(this);
        }

        public async Task F()
        {
            // F does nothing when i() was never called, since no filter exists yet.
            if (O != null)
            {
                await O.NK();
            }
        }

        public async Task h(byte[] data, int offset, int length, int flags)
        {
            // Throws dxQ instead of dereferencing a null O when data is sent before i().
            EnsureStarted();
            await O.S(data, offset, length, flags);
        }

        public async Task t(byte[] data, int idx, int count)
        {
            EnsureStarted();
            await O.H(data, idx, count);
        }

        /// <summary>
        /// Each recognised name follows one pattern. When Dj() is true, the current field value is
        /// returned as text. Otherwise the new value is parsed with DB, Dp or DN, stored, and an
        /// empty string is returned. Stored values reach the filter only on the next
        /// ConfigureFilter call, and unmatched names fall through to base.H.
        /// </summary>
        protected internal override async Task<string> H(dxV setting)
        {
            if (setting.u("AllowPlatformAES"))
            {
                if (setting.Dj())
                {
                    return I.ToString();
                }
                I = setting.DB();
                return "";
            }
            if (setting.u("AllowWeakDHKeys"))
            {
                if (setting.Dj())
                {
                    return l.ToString();
                }
                l = setting.DB();
                return "";
            }
            if (setting.u("ReuseSSLSession"))
            {
                if (setting.Dj())
                {
                    return c.ToString();
                }
                c = setting.DB();
                return "";
            }
            if (setting.u("SSLIncludeCertChain"))
            {
                if (setting.Dj())
                {
                    return ksb.ToString();
                }
                ksb = setting.DB();
                return "";
            }
            if (setting.u("LogSSLPackets"))
            {
                if (setting.Dj())
                {
                    return j.ToString();
                }
                j = setting.DB();
                return "";
            }
            // For example, a write to DebugEnabled stores DB's result in a and returns empty text;
            // a later read returns a.ToString().
            if (setting.u("DebugEnabled"))
            {
                if (setting.Dj())
                {
                    return a.ToString();
                }
                a = setting.DB();
                return "";
            }
            if (setting.u("EnableRenegotiation"))
            {
                if (setting.Dj())
                {
                    return ksc.ToString();
                }
                ksc = setting.DB();
                return "";
            }
            if (setting.u("PreferredDHGroupBits"))
            {
                if (setting.Dj())
                {
                    return ksd.ToString();
                }
                ksd = setting.Dp();
                return "";
            }
            if (setting.u("SSLSecurityFlags"))
            {
                if (setting.Dj())
                {
                    return kse.ToString();
                }
                kse = setting.Dp();
                return "";
            }
            if (setting.u("ALPNExtension"))
            {
                if (setting.Dj())
                {
                    // String options are returned as stored, with no conversion.
                    return ksf;
                }
                ksf = setting.DN();
                return "";
            }
            // This entry is read-only: a write to this name does not match here and falls through
            // to base.H. A read made before the filter exists yields an empty string.
            if (setting.u("RecvALPNExtension") && setting.Dj())
            {
                if (O != null)
                {
                    return O.i();
                }
                return "";
            }
            if (setting.u("CACertFilePaths"))
            {
                if (setting.Dj())
                {
                    return w;
                }
                w = setting.DN();
                return "";
            }
            if (setting.u("SSLServerCACerts"))
            {
                if (setting.Dj())
                {
                    return ksg;
                }
                ksg = setting.DN();
                return "";
            }
            if (setting.u("SSLCACerts"))
            {
                if (setting.Dj())
                {
                    return ksi;
                }
                ksi = setting.DN();
                return "";
            }
            if (setting.u("HostName"))
            {
                if (setting.Dj())
                {
                    return A;
                }
                A = setting.DN();
                return "";
            }
            // Also read-only; it reports the key exchange from O's session info dictionary, or
            // empty text when there is no filter or the key is absent.
            if (setting.u("CheckTrustedAuthType") && setting.Dj())
            {
                if (O != null)
                {
                    var sessionInfo = O.NI();
                    if (sessionInfo.ContainsKey("SSLNegotiatedKeyExchange"))
                    {
                        return (string)MM.E(sessionInfo, "SSLNegotiatedKeyExchange");
                    }
                }
                return "";
            }
            return await base.H(setting);
        }

        private void EnsureStarted()
        {
            if (O == null)
            {
                throw new dxQ("SSLPortFilter is not Initialized. Please call StartSSL first.");
            }
        }

        private void ConfigureFilter()
        {
            // The filter is created once, and Q and kse go only to its constructor. A kse value
            // set later through H therefore does not reach an existing filter, unlike the values
            // pushed below on every call.
            if (O == null)
            {
                O = new oV(Q, kse);
                // Registers this object so the filter's callbacks land in the interface methods
                // further down.
                O.Nr(this);
            }
            O.NQ(s);
            O.NO(krv);
            O.V(k);
            O.w(B);
            O.R(krw);
            O.t(krx);
            O.P(f);
            O.NT(kry);
            O.NE(krz);
            O.J(I);
            O.Sa(l);
            O.Nx(c);
            O.Nv(ksb);
            O.d(j);
            O.o(a);
            O.NH(ksc);
            O.SH(ksd);
            O.SM(ksf);
            O.SG(w);
            O.NW(ksg);
            O.SS(ksh);
            O.Si(ksi);
            O.NS(A);
        }

        public override void FireError(int code, string description)
        {
            // This and every forwarder below drop the event silently when ksa is null.
            if (ksa != null)
            {
                ksa.O(code, description);
            }
        }

        public void n(byte[] data, int idx, int count)
        {
            if (ksa != null)
            {
                ksa.h(data, idx, count);
            }
        }

        public void V(byte[] data, int idx, int count)
        {
            if (ksa != null)
            {
                ksa.t(data, idx, count);
            }
        }

        public void X()
        {
            // R is updated before ksa is told, so a handler already sees the new value.
            R = true;
            if (ksa != null)
            {
                ksa.f();
            }
        }

        public void d()
        {
            R = false;
            if (ksa != null)
            {
                ksa.g();
            }
        }

        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            if (ksa != null)
            {
                // A certificate that is already accepted is left alone. Otherwise, if g supplies a
                // non-empty certificate and dxa.V reports a match with the presented one, the
                // certificate is accepted before the handler runs, and the handler can still
                // change accept[0]. This check runs only when ksa is set.
                if (g != null && !accept[0])
                {
                    byte[] trustedCert = g.kk();
                    if (trustedCert.Length != 0)
                    {
                        if (dxa.V(trustedCert, certEncoded))
                        {
                            accept[0] = true;
                        }
                    }
                }
                // Q chooses which handler method on ksa receives the certificate check.
                if (Q)
                {
                    ksa.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
                }
                else
                {
                    ksa.h(certEncoded, certSubject, certIssuer, status, accept);
                }
            }
        }

        public void FireSSLStatus(string message)
        {
            if (ksa != null)
            {
                ksa.FireSSLStatus(message);
            }
        }

        /// <summary>
        /// Hands the bytes to ksa and reports the whole count as consumed. With no await inside,
        /// the task completes synchronously.
        /// </summary>
        public async Task<int> x(byte[] data, int idx, int count)
        {
            n(data, idx, count);
            return count;
        }

        /// <summary>
        /// The code and type arguments are not passed on.
        /// </summary>
        public async Task v(byte[] data, int idx, int count, int code, int type)
        {
            V(data, idx, count);
        }

        public void Ny(byte[] data)
        {
        }

        /// <summary>
        /// Converts a filter error into the code and description form that FireError takes.
        /// </summary>
        public void NB(dxQ error)
        {
            FireError(error.b(), error.J());
        }

        public async Task NG()
        {
            X();
        }

        /// <summary>
        /// The blocking argument is ignored.
        /// </summary>
        public void Np(bool blocking)
        {
            d();
        }

        /// <summary>
        /// The returned task completes only when MG's task does.
        /// </summary>
        public async Task Nr()
        {
            await MG();
        }
    }
}
