/*
 * Wraps a parser held in ikm, feeding it text from a string, a file or an HTTP response, and
 * forwards transport and parse callbacks to the listener c whenever one is set. Named settings in
 * q either read back a current value as text or write to ikm or to the local flag iko. File and
 * request paths call ParseAsync with reset true, so ikm.x() runs before new text is fed; fW passes
 * false and skips it. After each parse, a non-empty ikn makes ParseAsync check ikm and may throw.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using nsoftware.IPWorks;


namespace ipw240p
{
	internal sealed partial class kV : aV, hGC
	{
		/// <summary>
		/// ikm is disposed before the base, and only when it exists.
		/// </summary>
		public override void P(bool disposing)
		{
			if (ikm != null)
				ikm.Dispose();
			base.P(disposing);
		}

		public bool l()
		{
			return iko;
		}

		public void fh(bool value)
		{
			iko = value;
		}

		/// <summary>
		/// setting.y() picks read or write: a read returns the current value as text, a write
		/// applies the value and falls through to return "". Names not matched here go to the base.
		/// </summary>
		protected internal override async Task<string> q(hus setting)
		{
			if (setting.l("CacheContent"))
			{
				if (setting.y())
					return ikm.oo().ToString() ?? "";

				ikm.l(setting.A());
			}
			
			else if (setting.l("RequireJSONContentType"))
			{
				if (setting.y())
					return l().ToString() ?? "";

				fh(setting.A());
			}

			else if (setting.l("ReturnRawString"))
			{
				// ReturnRawString is stored inverted, so writing true passes false to ikm.Q and
				// reading negates ikm.U() back to true.
				if (setting.y())
					return (!ikm.U()).ToString() ?? "";

				ikm.Q(!setting.A());
			}

			else if (setting.l("AttachedFile"))
			{
				if (setting.y())
					return w();

				D(setting.x());
			}

			else if (setting.l("IgnoreExtraChars"))
			{
				if (setting.y())
					return ikm.F().ToString() ?? "";

				ikm.x(setting.A());
			}

			else if (setting.l("FireEventsOnBrackets"))
			{
				if (setting.y())
					return ikm.s().ToString() ?? "";

				ikm.k(setting.A());
			}

			else if (setting.l("XPathZeroBased"))
			{
				if (setting.y())
					return ikm.B().ToString() ?? "";

				ikm.AR(setting.A());
			}

			else if (setting.l("TrackNameStackIndexes"))
			{
				if (setting.y())
					return ikm.I().ToString() ?? "";

				ikm.D(setting.A());
			}

			else if (setting.l("FireEndElementBeforeStackUpdate"))
			{
				if (setting.y())
					return ikm.Q().ToString() ?? "";
				
				ikm.AA(setting.A());
			}

			else if (setting.l("StringProcessingOptions"))
			{
				if (setting.y())
					return ikm.D().ToString() ?? "";
				
				ikm.U(setting.t());
			}

			else if (setting.l("XpathNotation"))
			{
				if (setting.y())
					return ikm.p().ToString() ?? "";
				
				ikm.t(setting.t());
			}

			else
				return await base.q(setting);

			return "";
		}

		/// <summary>
		/// Same steps as JX, but awaited; JX runs the Ld(4) task through hyf.A instead.
		/// </summary>
		public override async Task JT()
		{
			Ed(-1L);
			ikn = "";
			HT(hZ.bme);
			await base.Ld(4);
			Ja("text/xml");
			ikm.x();
		}

		public override void JX()
		{
			Ed(-1L);
			ikn = "";
			HT(hZ.bme);
			hyf.A(base.Ld(4));
			Ja("text/xml");
			ikm.x();
		}

		public async Task fW(string text)
		{
			await ParseAsync(text, false);
		}

		/// <summary>
		/// Reads the file in 16 KB chunks into content, then decodes and parses it all at once.
		/// </summary>
		public async Task fm(string path)
		{
			huT content = new huT();
			hao file = null;

			try
			{
				file = new hao(path);
				byte[] buffer = new byte[16384];
				int count;

				while ((count = await file.l(buffer, 0, buffer.Length)) > 0)
					content.I(buffer, 0, count);
			}
			catch (IOException)
			{
				// Only IOException is mapped to error 305; other exceptions pass through
				// unchanged.
				throw new hua(305, "Can't read file \"" + path + "\".");
			}
			finally
			{
				if (file != null)
				{
					try
					{
						// A failure while closing is swallowed, so it cannot replace a read error
						// or a successful result.
						file.Cm();
					}
					catch (IOException)
					{}
				}
			}

			byte[] data = content.y();
			
			// When data starts with the bytes in u, they are skipped: a 10-byte file is decoded
			// from offset 3 with length 7.
			if (huT.hN(data, u))
				await ParseAsync(huu.O(data, u.Length, data.Length - u.Length, e()), true);
			else
				await ParseAsync(huu.qV(data, e()), true);
		}

		public override async Task LW(string url)
		{
			await SendRequestAsync(1, url);
		}

		public override async Task LS(string url)
		{
			await SendRequestAsync(2, url);
		}

		public override async Task LY(string url)
		{
			await SendRequestAsync(5, url);
		}

		/// <summary>
		/// LW, LS and LY pass method codes 1, 2 and 5.
		/// </summary>
		private async Task SendRequestAsync(int method, string url)
		{
			Cf(url);
			await Ld(method);

			if (l())
			{
				// The search is ordinal, so it is case-sensitive: "application/JSON" fails the
				// check and throws 10232.
				if (qL().IndexOf("json", StringComparison.Ordinal) < 0)
				{
					string message = "Server returned unexpected content type \"" + qL() + "\".";
					throw new hua(10232, message);
				}
			}

			await ParseAsync(bmr.YX(CO()), true);
		}

		private async Task ParseAsync(string text, bool reset)
		{
			if (reset)
				ikm.x();

			await ikm.AF(text);

			// With ikn empty no check runs; otherwise, if ikm.Ah(ikn) holds, Ai is called and
			// error 0 is thrown with ikm.oK() as its message.
			if (ikn.Length > 0)
			{
				if (ikm.Ah(ikn))
				{
					ikm.Ai(ikn);
					throw new hua(0, ikm.oK());
				}
			}
		}

		public override async Task V(int code, string description)
		{
			if (c != null)
			{
				c.o(code, description);
			}
		}

		public override void K(string name, int code, string value, string extra)
		{
			if (c != null)
			{
				c.u(name, code, value);
			}
		}

		public override async Task i(int code, string description)
		{
			if (c != null)
			{
				c.l(code, description);
			}
		}

		public override void JN(int direction)
		{
			if (c != null)
			{
				c.T(direction);
			}
		}

		public override void e(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (c != null)
			{
				c.g(direction, bytesTransferred, percentDone, text);
			}
		}

		public override void Jz(int direction)
		{
			if (c != null)
			{
				c.c(direction);
			}
		}

		public override void T(int code, string description)
		{
			if (c != null)
			{
				c.A(code, description);
			}
		}

		public override void R(string field, string value)
		{
			// These values reach c only while bms is null.
			if (c != null && bms == null)
			{
				c.Q(field, value);
			}
		}

		public override void N(string name, bool[] flags)
		{
			if (c != null)
				c.g(name, flags);
		}

		public override void X(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			// Like R, this is suppressed while bms is set.
			if (c != null && bms == null)
			{
				c.c(first, second, third, fourth, fifth, flag);
			}
		}

		public override void G(string location, int code, string description)
		{
			if (c != null)
			{
				c.T(location, code, description);
			}
		}

		public void LT(string element)
		{
			if (c != null)
			{
				c.i(element);
			}
		}

		public async Task fJ(string element)
		{
			if (c != null)
			{
				c.i(element);
			}
		}

		public void fC(string element)
		{
			if (c != null)
			{
				c.o(element);
			}
		}

		public async Task fL(string element)
		{
			if (c != null)
			{
				c.o(element);
			}
		}

		public void LJ(string text)
		{
			if (c != null)
			{
				c.k(text);
			}
		}

		public void ff(string text)
		{
			if (c != null)
			{
				c.n(text);
			}
		}

		public void LN()
		{
		}

		public void Lz()
		{
		}

		public async Task fu()
		{
		}

		static kV()
		{
			// Prefix compared against file contents in fm.
			u = new byte[] { 0xEF, 0xBB, 0xBF };
		}
	}
}
