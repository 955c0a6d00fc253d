/*
 * Verifies and removes signatures in SOAP messages on top of dHn, through the signature handlers
 * in fmg. Verify loads the document only when dzn is zero, keeps dzn raised while c checks each
 * handler, and lowers it in finally. Unsign removes one signature or all of them, then closes with
 * a flag saying whether the removal finished.
 */
using nsoftware.SecureBlackbox;
using sbx220v;
using sbx220z;
using System;
using ZE;
using ZI;
using ZQ;
using ZV;

namespace sbx220v
{
	[RR("SOAPVerifier", 924, "")]
	public class dHi : dHn
	{
		public dHi(object cnt, object prot) : base(cnt, prot)
		{
			if (cnt is dHJ)
				eaq = (dHJ)cnt;
			ear = "SOAPVerifier";
			edc = true;
		}

		public override void sG()
		{
			base.sG();
		}

		[ZV("Open")]
		public void g()
		{
			dHi self = this;
			self.N();
		}

		[ZV("Close")]
		public void R(bool Force)
		{
			dHi self = this;
			self.y(Force);
		}

		[ZV("Verify")]
		public void j()
		{
			dHi self = this;
			self.edb = false;
			// Only the outermost call, with dzn at zero, loads through I, m and W; load errors
			// other than Zt go to dyH.T with Failed to load the file.
			if (self.dzn == 0)
			{
				self.I();
				try
				{
					self.m();
					self.W();
				}
				catch (Zt)
				{
					// Zt exceptions are rethrown unchanged, so only other exceptions get wrapped.
					throw;
				}
				catch (System.Exception ex)
				{
					dyH.T(ex, "Failed to load the file");
				}
			}
			self.dzn++;
			try
			{
				// edb ends true only when at least one signature handler exists; an empty message
				// leaves it false.
				self.edb = self.fmg.SignatureHandlerCount > 0;
				int lastIndex = self.fmg.SignatureHandlerCount - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						self.c(index);
						index++;
					}
					while (index != lastIndex);
				}
			}
			finally
			{
				self.dzn--;
				((Wd)self).j();
			}
		}

		[ZV("Unsign")]
		public void H(int SigIndex)
		{
			dHi self = this;
			self.eax = ZS.A();
			try
			{
				bool result = false;
				self.N();
				try
				{
					// -1 means remove all signatures; any other index outside 0 to count-1 goes to
					// ZS.sa.
					if (SigIndex < -1 || SigIndex >= self.fmg.SignatureHandlerCount)
						ZS.sa("Failed to load signature data");
					if (SigIndex >= 0)
						self.fmg.RemoveSignature(SigIndex);
					else
						while (true)
						{
							if (self.fmg.SignatureHandlerCount <= 0)
							{
								break;
							}
							// Removes from the last index down so the remaining indices never
							// shift; e.g. three signatures are removed at 2, 1, then 0.
							self.fmg.RemoveSignature(self.fmg.SignatureHandlerCount - 1);
						}
					if (self.dzn > 1)
						self.m();
					result = true;
				}
				finally
				{
					// y gets true only if every step above finished.
					self.y(result);
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Operation failed");
			}
		}

		public override ZE.LR si()
		{
			return dHi.py.V;
		}

		public class py : dHn.FW
		{
			internal static readonly dHi.py V;

			public py()
			{
			}

			public override System.Type sn()
			{
				return typeof(dHi);
			}

			static py()
			{
				py.V = new dHi.py();
			}

			public override object Cq(object cnt, object prot)
			{
				return new dHi(cnt, prot);
			}
		}
	}
}
