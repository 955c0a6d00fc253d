/*
 * Feeds text to the parser held in xml_ and reports back through U. Text passed in directly, a
 * file's bytes, or a body fetched from a URL all go through ParseAsync, which can reset the parser
 * first and then checks the path kept in n. H routes config names either to the parser or to local
 * state: it reads the value back as a string or writes a new one, and passes unknown names to the
 * base class. The reset methods clear n and run the base reset before restoring the content type
 * and resetting the parser. The remaining overrides forward callbacks to U only when it is set.
 */
using ipw240P;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ipw240P
{
    internal sealed partial class cW : ipw240P.SP, dQx
    {
        /// <summary>
        /// Filled once by the static constructor; V compares a file's first bytes against it and
        /// skips them on a match.
        /// </summary>
        private static readonly byte[] Utf8Bom;

        /// <summary>
        /// Backs RequireJSONContentType; when true, SendAndParseAsync rejects responses whose
        /// content type lacks "json".
        /// </summary>
        private bool requireJsonContentType;

        /// <summary>
        /// Disposes the parser, if any, before the base class disposes its own state.
        /// </summary>
        public override void S(bool disposing)
        {
            if (this.xml_ != null) {
				this.xml_.Dispose();
			}
			base.S(disposing);
        }

        public bool s()
        {
            return this.requireJsonContentType;
        }

        public void R(bool value)
        {
            this.requireJsonContentType = value;
        }

        /// <summary>
        /// In each branch Dj() chooses between reading and writing: when it is true the current
        /// value is returned as a string; otherwise the value from DB, DN or Dp is stored and the
        /// method returns an empty string.
        /// </summary>
        protected internal override async Task<string> H(ipw240P.dxV setting)
        {
            if (setting.u("CacheContent"))
            {
                if (setting.Dj())
                {
                    return this.xml_.ke().ToString();
                }
                this.xml_.pW(setting.DB());
            }
            else if (setting.u("RequireJSONContentType"))
            {
                if (setting.Dj())
                {
                    return this.s().ToString();
                }
                this.R(setting.DB());
            }
            else if (setting.u("ReturnRawString"))
            {
                if (setting.Dj())
                {
                    // ReturnRawString is stored inverted in both directions: writing true calls
                    // pS(false), so X() then returns false and this read gives "True".
                    return (!this.xml_.X()).ToString();
                }
                this.xml_.pS(!setting.DB());
            }
            else if (setting.u("AttachedFile"))
            {
                if (setting.Dj())
                {
                    // AttachedFile is kept on this object through k and t, not on the parser.
                    return this.k();
                }
                this.t(setting.DN());
            }
            else if (setting.u("IgnoreExtraChars"))
            {
                if (setting.Dj())
                {
                    return this.xml_.u().ToString();
                }
                this.xml_.pH(setting.DB());
            }
            else if (setting.u("FireEventsOnBrackets"))
            {
                if (setting.Dj())
                {
                    return this.xml_.t().ToString();
                }
                this.xml_.pG(setting.DB());
            }
            else if (setting.u("XPathZeroBased"))
            {
                if (setting.Dj())
                {
                    return this.xml_.R().ToString();
                }
                this.xml_.pa(setting.DB());
            }
            else if (setting.u("TrackNameStackIndexes"))
            {
                if (setting.Dj())
                {
                    return this.xml_.c().ToString();
                }
                this.xml_.pr(setting.DB());
            }
            else if (setting.u("FireEndElementBeforeStackUpdate"))
            {
                if (setting.Dj())
                {
                    return this.xml_.kO().ToString();
                }
                this.xml_.pf(setting.DB());
            }
            else if (setting.u("StringProcessingOptions"))
            {
                if (setting.Dj())
                {
                    return this.xml_.A().ToString();
                }
                this.xml_.pO(setting.Dp());
            }
            else if (setting.u("XpathNotation"))
            {
                if (setting.Dj())
                {
                    return this.xml_.g().ToString();
                }
                this.xml_.pv(setting.Dp());
            }
            else
            {
                // Names not matched above are answered by the base class's H, so its settings stay
                // reachable.
                return await this.BaseConfigAsync(setting);
            }
            return "";
        }

        public override async Task Nj()
        {
            // Local state is cleared before the base reset runs; the content type and parser are
            // restored only after it finishes.
            this.Ya(-1L);
			this.n = "";
			this.tp(ipw240P.Md.bfx);
			await this.InvokeBaseAsync(4);
			this.NK("text/xml");
			this.xml_.e();
        }

        public override void NM()
        {
            this.Ya(-1L);
			this.n = "";
			this.tp(ipw240P.Md.bfx);
			// Same steps as Nj, but the task from base.BH(4) is handed to dSN.b instead of being
			// awaited.
			dSN.b(base.BH(4));
			this.NK("text/xml");
			this.xml_.e();
        }

		public async Task m(string text)
        {
            // reset is false here, so e() is not called and earlier parser state stays in place
            // when this text is added.
            await this.ParseAsync(text, false);
        }

		public async Task V(string path)
        {
            // The whole file is gathered in buffer before decoding, in chunks of up to 16384
            // bytes, until BB returns 0.
            dxo buffer = new dxo();
            dST reader = null;
            try
            {
                try
                {
                    reader = new dST(path);
                    byte[] chunk = new byte[16384];
                    int count;
                    while ((count = await reader.BB(chunk, 0, chunk.Length)) > 0)
                    {
                        buffer.Y(chunk, 0, count);
                    }
                }
                catch (IOException)
                {
                    // Only IOException is converted to dxQ 305; other exceptions pass through
                    // unchanged.
                    throw new dxQ(305, "Can't read file \"" + path + "\".");
                }
            }
            finally
            {
                // reader stays null if the dST constructor threw, so there is nothing to close;
                // errors while closing are ignored.
                if (reader != null)
                {
                    try
                    {
                        reader.yD();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            byte[] data = buffer.Dj();
            // With a match, decoding starts after the prefix: a 10-byte file that begins with
            // Utf8Bom decodes 7 bytes from index 3. Both paths decode using H() and parse with a
            // reset.
            if (dxo.q(data, cW.Utf8Bom))
            {
                await this.ParseAsync(dxa.t(data, cW.Utf8Bom.Length, data.Length - cW.Utf8Bom.Length, this.H()), true);
            }
            else
            {
                await this.ParseAsync(dxa.sh(data, this.H()), true);
            }
        }

		/// <summary>
		/// BD, BT and BW differ only in the method code they pass to the shared send-and-parse
		/// path.
		/// </summary>
		public override async Task BD(string url)
        {
            await this.SendAndParseAsync(1, url);
        }

		public override async Task BT(string url)
        {
            await this.SendAndParseAsync(2, url);
        }

		public override async Task BW(string url)
        {
            await this.SendAndParseAsync(5, url);
        }

		/// <summary>
		/// Sets the URL, waits for the base request to finish, checks the content type if required,
		/// then decodes the body EL() through bgh and parses it with a reset.
		/// </summary>
		private async Task SendAndParseAsync(int method, string url)
        {
            this.yE(url);
            await this.BH(method);
            if (this.s())
            {
                // The search is ordinal and case-sensitive, so "application/json" passes while
                // "application/JSON" is rejected with dxQ 10232.
                if (this.EM().IndexOf("json", StringComparison.Ordinal) < 0)
                {
                    throw new dxQ(10232, "Server returned unexpected content type \"" + this.EM() + "\".");
                }
            }
            await this.ParseAsync(this.bgh.c(this.EL()), true);
        }

		private async Task ParseAsync(string text, bool reset)
        {
            if (reset)
            {
                this.xml_.e();
            }
            // After the text is fed in, a non-empty n is passed to pL; when pL returns true, pZ(n)
            // runs and dxQ is thrown with code 0 and the message from kM().
            await this.xml_.Ej(text);
            if (this.n.Length > 0)
            {
                if (this.xml_.pL(this.n))
                {
                    this.xml_.pZ(this.n);
                    throw new dxQ(0, this.xml_.kM());
                }
            }
        }

		/// <summary>
		/// Each forwarder below is a no-op while U is null.
		/// </summary>
		public override async Task G(int code, string description)
        {
            if (this.U != null)
            {
                this.U.P(code, description);
            }
        }

		/// <summary>
		/// extra is accepted but not passed on to U.c.
		/// </summary>
		public override void W(string name, int code, string text, string extra)
        {
            if (this.U != null)
            {
                this.U.c(name, code, text);
            }
        }

		public override async Task a(int code, string text)
        {
            if (this.U != null)
            {
                this.U.C(code, text);
            }
        }

		public override void NZ(int value)
        {
            if (this.U != null)
            {
                this.U.N(value);
            }
        }

		public override void x(int kind, long offset, int count, byte[] data)
        {
            if (this.U != null)
            {
                this.U.V(kind, offset, count, data);
            }
        }

		public override void yU(int value)
        {
            if (this.U != null)
            {
                this.U.F(value);
            }
        }

		public override void FireError(int code, string description)
        {
            if (this.U != null)
            {
                this.U.B(code, description);
            }
        }

		public override void K(string name, string value)
        {
            // Unlike most forwarders, K and M also stay silent while bgi is set.
            if (this.U != null && this.bgi == null)
            {
                this.U.X(name, value);
            }
        }

		public override void L(string name, bool[] flags)
        {
            if (this.U != null)
                this.U.U(name, flags);
        }

		public override void M(string first, string second, string third, string fourth, string fifth, bool flag)
        {
            if (this.U != null && this.bgi == null)
            {
                this.U.F(first, second, third, fourth, fifth, flag);
            }
        }

		public override void r(string name, int code, string text)
        {
            if (this.U != null)
            {
                this.U.y(name, code, text);
            }
        }

		/// <summary>
		/// BM and py both forward to U.u, and pB and pp both forward to U.q; the async versions
		/// contain no await and complete synchronously.
		/// </summary>
		public void BM(string text)
        {
            if (this.U != null)
            {
                this.U.u(text);
            }
        }

		public async Task py(string text)
        {
            if (this.U != null)
            {
                this.U.u(text);
            }
        }

		public void pB(string text)
        {
            if (this.U != null)
            {
                this.U.q(text);
            }
        }

		public async Task pp(string text)
        {
            if (this.U != null)
            {
                this.U.q(text);
            }
        }

		public void By(string text)
        {
            if (this.U != null)
            {
                this.U.w(text);
            }
        }

		public void pE(string text)
        {
            if (this.U != null)
            {
                this.U.d(text);
            }
        }

		public void BL()
        {
        }

		public void BZ()
        {
        }

		public async Task pU()
        {
        }

		/// <summary>
		/// Reach the base implementations of H and BH from the async overrides H and Nj.
		/// </summary>
		private Task<string> BaseConfigAsync(ipw240P.dxV setting)
        {
            return base.H(setting);
        }

		private Task InvokeBaseAsync(int code)
        {
            return base.BH(code);
        }

		/// <summary>
		/// Runs once, before the first use of cW, so Utf8Bom is set before V reads it.
		/// </summary>
		static cW()
        {
            byte[] array = new byte[3];
			array[0] = 239;
			array[1] = 187;
			array[2] = 191;
			cW.Utf8Bom = array;
        }
    }
}
