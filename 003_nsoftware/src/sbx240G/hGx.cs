/*
 * Base for the PDF encryptor and decryptor. It holds the input sources, the output file name and
 * stream, the temp path and temp-file list, the open document flc with its input stream fld, and
 * the handler info I. Subclasses open flc from fld and call A to raise the cancellable loaded
 * event. They finish with i, which builds the output C only on success. J is the temporary-stream
 * callback that both subclasses hook into the document.
 */
using System;
using System.IO;

using sbx24A;
using sbx27A;

namespace sbx240G
{
	
	public abstract class hGx : Yd
	{
		protected SBPDF.TElPDFDocument flc;
		protected Stream fld;
		protected hGS I;
		protected string fle;
		protected string W;
		protected Stream c;
		protected Stream a;
		protected byte[] flf;
		/// <summary>
		/// Output built by LE.n after a successful run; returned by k.
		/// </summary>
		protected byte[] C;
		protected string flg;
		/// <summary>
		/// Names of temp files created by J; handed to hGc.Jp on every cleanup path shown.
		/// </summary>
		protected SBStringList.TElStringList flh;
		
		private void ResetDocumentState()
		{
			object obj;
			
			if (I != null)
			{
				obj = I;
				YF.Y(ref obj);
				I = (hGS) obj;
			}
			
			I = new hGS();
			
			if (flc != null)
			{
				obj = flc;
				YF.Y(ref obj);
				flc = (SBPDF.TElPDFDocument) obj;
			}
			
			if (fld != null)
			{
				obj = fld;
				YF.Y(ref obj);
				fld = (Stream) obj;
			}
			
			fle = "";
			W = "";
			c = null;
			a = null;
			flg = "";
			hGc.Jp(flh);
		}

		/// <summary>
		/// On success, C is built from fld with the output file name, output stream and temp path;
		/// fld is released either way.
		/// </summary>
		protected void i(bool success)
		{
			if (success)
				C = LE.n(fld, W, a, flg);
			
			object obj = fld;
			YF.Y(ref obj);
			fld = (Stream) obj;
		}

		/// <summary>
		/// The notification fires first, then bO lets the owner cancel. cancel starts false, so
		/// only an owner that sets it raises 1048582.
		/// </summary>
		protected void A()
		{
			RJ("DocumentLoaded", "");
			
			bool cancel = false;
			bool[] cancelRef = YF.Cf(cancel);
			
			bO(cancelRef);
			
			// User canceled the operation

			cancel = YF.CC(cancelRef);
			
			if (cancel)
				YF.A(1048582, "Cancelled by the user");
		}

		protected abstract void bO(bool[] cancel);

		/// <summary>
		/// With no TempPath, temporary data goes to a MemoryStream. Otherwise the new temp file
		/// name is added to flh before opening, so later cleanup covers it.
		/// </summary>
		protected void J(object sender, ref Stream stream, ref bool freeOnClose)
		{
			if (YF.f(flg))
			{
				stream = new MemoryStream();
				freeOnClose = true;
			}
			else
			{
				string tempFile = hGc.JV(flg);
				flh.Add(tempFile);
				stream = LE.L(tempFile);
				freeOnClose = true;
			}
		}

		protected virtual void RJ(string eventId, string eventParam)
		{
			//  This is an empty event
		}

		public string Q()
		{
			return fle;
		}

		public void e(string value)
		{
			fle = value;
		}

		public Stream X()
		{
			return c;
		}

		public void j(Stream value)
		{
			c = value;
		}

		public byte[] g()
		{
			return flf;
		}

		public void h(byte[] value)
		{
			flf = YF.Ch(value);
		}

		public string Y()
		{
			return W;
		}

		public void v(string value)
		{
			W = value;
		}

		public Stream S()
		{
			return a;
		}

		public void M(Stream value)
		{
			a = value;
		}

		public byte[] k()
		{
			return C;
		}

		public hGS i()
		{
			return I;
		}

		/// <summary>
		/// PageInfo and EmptySignatureField are matched as case-insensitive prefixes, and the full
		/// key is passed to hGc. XMPMetadataContent and DocumentVersion return an empty value while
		/// no document is open.
		/// </summary>
		protected override string RV(string name)
		{
			if (SBStrUtils.__Global.StringStartsWith(name, "PageInfo", true))
				return hGc.Y(flc, name);
			else if (SBStrUtils.__Global.StringStartsWith(name, "EmptySignatureField", true))
				return hGc.n(flc, name);
			else if (YF.g(name, "XMPMetadataContent"))
				if (flc == null)
					return FJ().Fp("");
				else
					return FJ().Fp(flc.XMPMetadataContent);
			else if (YF.g(name, "DocumentVersion"))
				if (flc == null)
					return FJ().Fp("");
				else
					return FJ().Fp(hGc.JC(flc.DocumentVersion));
			else if (YF.g(name, "TempPath"))
				return FJ().Fp(flg);
			else
				return base.RV(name);
		}

		/// <summary>
		/// XMPMetadataContent and DocumentVersion can only be set on an open document; otherwise YL
		/// 1048579 is thrown.
		/// </summary>
		protected override void x(string name, string value)
		{
			if (YF.g(name, "XMPMetadataContent"))
			{
				if (flc != null)
					flc.XMPMetadataContent = FJ().c(value);
				else
					throw new YL(1048579, "The document is not opened");
			}
			else if (YF.g(name, "DocumentVersion"))
			{
				if (flc != null)
					flc.DocumentVersion = hGc.JT(FJ().k(value));
				else
					throw new YL(1048579, "The document is not opened");
			}
			else if (YF.g(name, "TempPath"))
				flg = FJ().k(value);
			else
				base.x(name, value);
		}

		protected override void Fm()
		{
			hGx self = this;
			base.Fm();
			self.ResetDocumentState();
		}

		public hGx(object owner, object context)
			: base(owner, context)
		{
			hGx self = this;
			
			flc = null;
			fld = null;
			I = null;
			flh = new SBStringList.TElStringList();
			self.ResetDocumentState();
		}

		/// <summary>
		/// Temp files go through hGc.Jp before the list itself is released.
		/// </summary>
		public override void Ft()
		{
			object obj = flc;
			YF.Y(ref obj);
			flc = (SBPDF.TElPDFDocument) obj;
			obj = I;
			YF.Y(ref obj);
			I = (hGS) obj;
			hGc.Jp(flh);
			obj = flh;
			YF.Y(ref obj);
			flh = (SBStringList.TElStringList) obj;
			flc = null;
			base.Ft();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string M()
		{
			hGx self = this;
			return self.Y();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Stream j()
		{
			hGx self = this;
			return self.S();
		}

		/// <summary>
		/// Descriptor for the abstract base; its s throws, because hGx cannot be created directly.
		/// </summary>
		public class XO : Yd.AR
		{
			internal static readonly hGx.XO e;

			public XO()
				: base()
			{
			}

			public override System.Type Fz()
			{
				return typeof(hGx);
			}

			public override object s(object owner, object context)
			{
				throw new Exception("abstract method");
			}

			public override void bK()
			{
				base.bK();
			}

			public override void bR()
			{
				base.bR();
			}

			static XO()
			{
				e = new hGx.XO();
			}
		}

		public override Yx.Ah FJ()
		{
			return hGx.XO.e;
		}
	}
}
