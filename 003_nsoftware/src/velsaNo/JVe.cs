/*
 * Base of JVH and JVi. It holds the input sources, output settings, the open document fpq, the
 * temporary file list and a JHT record. Subclasses open fpq from the stream JVr.p builds and call
 * P so the DocumentLoaded callback can cancel. They close through L, which captures output into
 * fpx only when saving. Temporary streams requested by the PDF library come from p, in memory or
 * as files whose paths fpy keeps for JVr.qr. The config names PageInfo*, EmptySignatureField*,
 * XMPMetadataContent, DocumentVersion and TempPath are answered here.
 */
using SBPDF;
using SBStringList;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace velsaNo
{
	public abstract class JVe : za
	{
		protected TElPDFDocument fpq;

		protected Stream fpr;

		/// <summary>
		/// Record of the opened file's security handler; JVi fills it through fps.b and reads
		/// settings back from it.
		/// </summary>
		protected JHT fps;

		protected string y;

		protected string fpt;

		protected Stream fpu;

		protected Stream fpv;

		protected byte[] fpw;

		/// <summary>
		/// Output bytes; written by L only when saving and reset by subclasses before each run.
		/// </summary>
		protected byte[] fpx;

		protected string B;

		/// <summary>
		/// Paths of temporary files opened by p; handed to JVr.qr on close, reset and release.
		/// </summary>
		protected TElStringList fpy;

		/// <summary>
		/// Subclasses pass the cancel holder to their event sink; a handler that sets the flag
		/// cancels loading.
		/// </summary>
		protected abstract void kk(bool[] cancel);

		/// <summary>
		/// fps is replaced by a new JHT after release, so t() never returns the released instance.
		/// </summary>
		private void ResetState()
		{
			object released = this.fps;
			aT.j(ref released);
			this.fps = (JHT)released;
			this.fps = new JHT();
			released = this.fpq;
			aT.j(ref released);
			this.fpq = (TElPDFDocument)released;
			released = this.fpr;
			aT.j(ref released);
			this.fpr = (Stream)released;
			this.y = "";
			this.fpt = "";
			this.fpu = null;
			this.fpv = null;
			this.B = "";
			JVr.qr(this.fpy);
		}

		/// <summary>
		/// Called after Close in each subclass; when saving, zq.a gets the input stream with output
		/// name fpt, output stream fpv and TempPath B to produce fpx.
		/// </summary>
		protected void L(bool save)
		{
			if (save)
			{
				this.fpx = zq.a(this.fpr, this.fpt, this.fpv, this.B);
			}
			object released = this.fpr;
			aT.j(ref released);
			this.fpr = (Stream)released;
		}

		/// <summary>
		/// Sends the DocumentLoaded notification, then boxes a false cancel flag with aT.qg, lets
		/// kk change it and reads it back with aT.qm; true reports 1048582.
		/// </summary>
		protected void P()
		{
			this.EQ("DocumentLoaded", "");
			bool cancel = false;
			bool[] cancelHolder = aT.qg(cancel);
			this.kk(cancelHolder);
			cancel = aT.qm(cancelHolder);
			if (cancel)
			{
				aT.Ed(1048582, "Cancelled by the user");
			}
		}

		/// <summary>
		/// When aT.a holds for B the stream lives in memory. Otherwise a path from JVr.qX is
		/// recorded in fpy before zq.e opens it, so it can be cleaned up later; freeOnClose is set
		/// in both cases.
		/// </summary>
		protected void p(object sender, ref Stream stream, ref bool freeOnClose)
		{
			if (aT.a(this.B))
			{
				stream = new MemoryStream();
				freeOnClose = true;
			}
			else
			{
				string tempPath = JVr.qX(this.B);
				this.fpy.Add(tempPath);
				stream = zq.e(tempPath);
				freeOnClose = true;
			}
		}

		/// <summary>
		/// Does nothing here; JVi overrides it to forward notifications.
		/// </summary>
		protected virtual void EQ(string eventId, string eventParam)
		{
		}

		public string q()
		{
			return this.y;
		}

		public void q(string value)
		{
			this.y = value;
		}

		public Stream X()
		{
			return this.fpu;
		}

		public void I(Stream value)
		{
			this.fpu = value;
		}

		public byte[] L()
		{
			return this.fpw;
		}

		public void Y(byte[] value)
		{
			this.fpw = aT.qd(value);
		}

		public string j()
		{
			return this.fpt;
		}

		public void b(string value)
		{
			this.fpt = value;
		}

		public Stream n()
		{
			return this.fpv;
		}

		public void K(Stream value)
		{
			this.fpv = value;
		}

		public byte[] M()
		{
			return this.fpx;
		}

		public JHT t()
		{
			return this.fps;
		}

		/// <summary>
		/// PageInfo and EmptySignatureField are prefixes whose full names JVr parses;
		/// XMPMetadataContent and DocumentVersion read as empty while no document is open.
		/// </summary>
		protected override string EQ(string name)
		{
			if (global::SBStrUtils.__Global.StringStartsWith(name, "PageInfo", true))
			{
				return JVr.R(this.fpq, name);
			}
			if (global::SBStrUtils.__Global.StringStartsWith(name, "EmptySignatureField", true))
			{
				return JVr.M(this.fpq, name);
			}
			if (aT.EW(name, "XMPMetadataContent"))
			{
				if (this.fpq == null)
				{
					return this.xT().xA("");
				}
				return this.xT().xA(this.fpq.XMPMetadataContent);
			}
			else if (aT.EW(name, "DocumentVersion"))
			{
				if (this.fpq == null)
				{
					return this.xT().xA("");
				}
				return this.xT().xA(JVr.qm(this.fpq.DocumentVersion));
			}
			else if (aT.EW(name, "TempPath"))
			{
				return this.xT().xA(this.B);
			}
			return base.EQ(name);
		}

		/// <summary>
		/// XMPMetadataContent and DocumentVersion can be written only to an open document;
		/// otherwise an aY with 1048579 is thrown.
		/// </summary>
		protected override void S(string name, string value)
		{
			if (aT.EW(name, "XMPMetadataContent"))
			{
				if (!zq.ka(this.fpq))
				{
					throw new aY(1048579, "The document is not opened");
				}
				this.fpq.XMPMetadataContent = this.xT().I(value);
				return;
			}
			else if (aT.EW(name, "DocumentVersion"))
			{
				if (!zq.ka(this.fpq))
				{
					throw new aY(1048579, "The document is not opened");
				}
				this.fpq.DocumentVersion = JVr.qI(this.xT().L(value));
				return;
			}
			else if (aT.EW(name, "TempPath"))
			{
				this.B = this.xT().L(value);
				return;
			}
			else
			{
				base.S(name, value);
			}
		}

		protected override void xN()
		{
			base.xN();
			this.ResetState();
		}

		public JVe(object owner, object context)
			: base(owner, context)
		{
			this.fpq = null;
			this.fpr = null;
			this.fps = null;
			// fpy is created before ResetState, which hands it to JVr.qr.
			this.fpy = new TElStringList();
			this.ResetState();
		}

		public override void xC()
		{
			object released = this.fpq;
			aT.j(ref released);
			this.fpq = (TElPDFDocument)released;
			released = this.fps;
			aT.j(ref released);
			this.fps = (JHT)released;
			// Temporary paths go to JVr.qr before the list itself is released.
			JVr.qr(this.fpy);
			released = this.fpy;
			aT.j(ref released);
			this.fpy = (TElStringList)released;
			base.xC();
		}

		/// <summary>
		/// U and e return the output file name and output stream; JVi.h uses them to reject setting
		/// both.
		/// </summary>
		[SpecialName]
		public string U()
		{
			return this.j();
		}

		[SpecialName]
		public Stream e()
		{
			return this.n();
		}

		public override aN.sd xT()
		{
			return JVe.Hr.I;
		}

		/// <summary>
		/// Descriptor for the abstract JVe; p throws because JVe cannot be created directly.
		/// </summary>
		public class Hr : za.se
		{
			internal static readonly JVe.Hr I;

			public Hr()
			{
			}

			public override Type xH()
			{
				return typeof(JVe);
			}

			static Hr()
			{
				I = new JVe.Hr();
			}

			public override object p(object owner, object context)
			{
				throw new Exception("abstract method");
			}

			public override void xd()
			{
				base.xd();
			}

			public override void xS()
			{
				base.xS();
			}
		}
	}
}
