/*
 * Verifies each signature of a SOAP document through U(index) and removes signatures on request.
 * Verify runs its R, K and V setup only when the nesting counter dwh is 0. It raises dwh while it
 * loops and lowers it again, together with i(), in a finally. Unsign brackets its removal with Y()
 * and n(success).
 */
using System;
using zb = nsoftware.async.R;
using zp = SecureBlackbox.Base.la;
using zD = SecureBlackbox.Base.h;
using zs = SecureBlackbox.Base.mx;
using zm = SecureBlackbox.Base.rA;
using zE = SecureBlackbox.Base.mZ;
using zf = nsoftware.SecureBlackbox.R;
using zG = nsoftware.SecureBlackbox.G;
using zr = nsoftware.SecureBlackbox.L;
using zO = nsoftware.SecureBlackbox.RW;
using zT = nsoftware.SecureBlackbox.L3;
using zV = nsoftware.SecureBlackbox.SG;
using zi = nsoftware.SecureBlackbox.DE;
using zw = nsoftware.SecureBlackbox.Utils.b;

namespace sbx220w
{
	[zO("SOAPVerifier", 924, "")]
	public class QJa : QJU
	{
		public QJa(object owner, object data) : base(owner, data)
		{
			if (owner is QJv)
			{
				(this).dxj = (QJv)owner;
			}
			this.dxk = "SOAPVerifier";
			this.dzt = true;
		}
		public override void Lu()
		{
			base.Lu();
		}
		[zf("Open")]
		public void p()
		{
			QJa verifier = this;
			(verifier).Y();
		}
		[zf("Close")]
		public void n(bool saveChanges)
		{
			QJa verifier = this;
			((QJU)verifier).n(saveChanges);
		}
		[zf("Verify")]
		public void W()
		{
			QJa verifier = this;
			this.dzs = false;
			// Setup runs only for the outermost call; a nested call, with dwh above 0, goes
			// straight to the loop.
			if (this.dwh == 0)
			{
				(verifier).R();
				try
				{
					(verifier).K();
					(verifier).V();
				}
				catch (zi )
				{
					throw;
				}
				catch (Exception error)
				{
					Qys.H(error, "Failed to load the file");
				}
			}
			this.dwh++;
			try
			{
				// dzs is true only when at least one handler exists. With 3 handlers, last is 2
				// and then 3, so U(0), U(1) and U(2) run; with none, the loop is skipped.
				this.dzs = this.fik.SignatureHandlerCount > 0;
				int last = (this).fik.SignatureHandlerCount - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						(verifier).U(index);
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				this.dwh--;
				(verifier).i();
			}
		}
		[zf("Unsign")]
		public void J(int index)
		{
			QJa verifier = this;
			this.dxq = zE.d();
			try
			{
				bool success = false;
				(verifier).Y();
				try
				{
					// Index -1 selects all signatures; anything below -1, or at or above the
					// count, goes to zE.f.
					if (index < -1 || index >= this.fik.SignatureHandlerCount)
					{
						zE.f("Failed to load signature data");
					}
					if (index >= 0)
					{
						(this).fik.RemoveSignature(index);
					}
					else
					{
						// Removes from the end, one at a time, until the count reaches 0.
						while (true)
						{
							if ((this).fik.SignatureHandlerCount <= 0)
							{
								break;
							}
							(this).fik.RemoveSignature((this).fik.SignatureHandlerCount - 1);
						}
					}
					if (verifier.dwh > 1)
					{
						(verifier).K();
					}
					// success stays false if any removal throws, and n receives that value in the
					// finally.
					success = true;
				}
				finally
				{
					((QJU)verifier).n(success);
				}
			}
			catch (zi )
			{
				throw;
			}
			catch (Exception error)
			{
				Qys.H(error, "Operation failed");
			}
		}
		public override zp.GL Ly()
		{
			return QJa.rx.S;
		}


		public class rx : QJU.rb
		{
			public rx() {}
			public override Type Lr()
			{
				return typeof(QJa);
			}

			static rx()
			{
				S = new QJa.rx();
			}

			public override object kF(object owner, object data)
			{
				return new QJa(owner, data);
			}

			internal static readonly QJa.rx S;
		}

	}
}
