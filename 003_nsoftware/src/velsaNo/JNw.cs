/*
 * Verifies ASiC containers and removes signatures from them, optionally extracting archive entries
 * after verification. ug and a(string) each choose between an already opened document, flagged by
 * gho, and a self-contained sequence. That sequence runs f, n and s before its work, and X and b
 * in a finally block. Both verification paths end in ExtractFiles. The extraction mode, 0 to 3,
 * decides which archive entries ExtractFiles writes to ghm, and xN resets it together with the
 * base state.
 */
using sb240N;
using sb47F;
using sb47d;
using sb487;
using sbx240M;
using sbx480;
using sbx492;
using sbx493;
using sbx85E;
using sbx9a7;
using sbxAAA;
using sbxAD3;
using sbxADD;
using sbxAFD;
using sbxAFF;
using sbxAd9;
using sbxB18;
using sbxB35;
using sbxB38;
using sbxB4C;
using sbxB9F;
using sbxC82;
using sbxCB9;
using sbxCBB;
using sbxD92;
using sbxE3A;
using sbxE9C;
using sbxE9E;
using sbxEE5;
using sbxF11;
using sbxF9A;
using sbxFEB;
using sbxIAA;
using sbxIC7;
using sbxICD;
using sbxIF3;
using sbxIF5;
using sbxIF6;
using sbxIF9;
using sbxIFB;
using sbxIFD;
using sbxIFE;
using sbxIFG;
using sbxIFH;
using sbxIFI;
using sbxII5;
using sbxII6;
using sbxJB9;
using sbxJD1;
using sbxJDE;
using syspublickeycrypto;
using sysrandom;
using sysutils;
using sysx493;
using sysx494;
using sysx496;
using sysx497;
using sysx4B8;
using sysx4FE;
using sysx526;
using sysx53D;
using sysx54B;
using sysx56D;
using sysx578;
using sysx581;
using sysx59C;
using sysx5A9;
using sysx5DC;
using sysx664;
using sysxAAA;
using sysxAB3;
using sysxACA;
using sysxACB;
using sysxACE;
using sysxAD8;
using sysxAE9;
using sysxB1A;
using sysxB1C;
using sysxB37;
using sysxB39;
using sysxB49;
using sysxB4B;
using sysxB92;
using sysxB95;
using sysxBA8;
using sysxC15;
using sysxD3B;
using sysxD3D;
using sysxD40;
using sysxD48;
using sysxE12;
using sysxE85;
using sysxECC;
using sysxED7;
using sysxEEE;
using sysxF22;
using sysxF27;
using sysxF43;
using sysxF54;
using sysxF67;
using sysxF6F;
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;

namespace velsaNo
{
	[aU("ASiCVerifier", 8194, "")]
	public class JNw : JNM
	{
		/// <summary>
		/// 0 extracts nothing, 1 every entry, 2 entries listed by any t() item, and 3 entries
		/// listed by a t() item whose J is 0.
		/// </summary>
		protected int extractionMode;

		protected string extractionDetails;

		private void ResetExtractionSettings()
		{
			this.extractionMode = 0;
			this.extractionDetails = "";
		}

		/// <summary>
		/// The container from the base class gets extraction start and finish handlers p and L
		/// attached before it is returned.
		/// </summary>
		protected override SBASiCContainer.TElASiCContainer uO()
		{
			SBASiCContainer.TElASiCContainer container = base.uO();
			container.OnExtractionStart += new SBArcZip.TSBZipExtractionStartEvent(this.p);
			container.OnExtractionFinished += new SBArcZip.TSBZipExtractionFinishedEvent(this.L);
			return container;
		}

		protected override void uA()
		{
		}

		/// <summary>
		/// Collects the file names listed by the t() items into two lists, then walks the archive
		/// directory and extracts each entry the current mode selects. Mode 0 returns before
		/// anything is allocated.
		/// </summary>
		protected void ExtractFiles()
		{
			if (this.extractionMode == 0)
			{
				return;
			}
			SBStringList.TElStringList coveredFiles = new SBStringList.TElStringList();
			SBStringList.TElStringList validCoveredFiles = new SBStringList.TElStringList();
			// ghr is false while extraction runs and is set back to true in finally, even when
			// Extract fails.
			this.ghr = false;
			try
			{
				int signatureCount = this.t().get_Count();
				for (int i = 0; i < signatureCount; i++)
				{
					var signature = this.t().P(i);
					int fileCount = signature.ghh.Count;
					for (int j = 0; j < fileCount; j++)
					{
						// A file covered by more than one signature is recorded once in each list. It
						// is added to the valid list when any signature that lists it is valid.
						if (coveredFiles.IndexOf(signature.ghh[j]) < 0)
						{
							coveredFiles.Add(signature.ghh[j]);
						}
						if (((oJ)signature).J == 0 && validCoveredFiles.IndexOf(signature.ghh[j]) < 0)
						{
							validCoveredFiles.Add(signature.ghh[j]);
						}
					}
				}

				int entryCount = this.ghk.Directory.EntriesCount;
				for (int i = 0; i < entryCount; i++)
				{
					SBArcZip.TElZipArchiveDirectoryEntry entry = this.ghk.Directory[i];
					// Directory entries and the entry named mimetype are never extracted, in any
					// mode.
					if (entry.IsDirectory || SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype"))
					{
						continue;
					}
					// For example, with entries a.xml and b.xml where only a.xml is listed, by an
					// item whose J is not 0: mode 2 extracts a.xml, mode 3 extracts nothing and
					// mode 1 extracts both.
					bool extract = this.extractionMode == 1
						|| (this.extractionMode == 2 && coveredFiles.IndexOf(entry.FileName) >= 0)
						|| (this.extractionMode == 3 && validCoveredFiles.IndexOf(entry.FileName) >= 0);
					if (extract)
					{
						this.ghk.Extract(entry, this.ghm);
					}
				}
			}
			finally
			{
				this.ghr = true;
				object list = coveredFiles;
				// aT.j takes an object by ref, hence the round trip through list for each string
				// list.
				aT.j(ref list);
				coveredFiles = (SBStringList.TElStringList)list;
				list = validCoveredFiles;
				aT.j(ref list);
				validCoveredFiles = (SBStringList.TElStringList)list;
			}
		}

		protected override void xN()
		{
			base.xN();
			this.ResetExtractionSettings();
		}

		public int uy()
		{
			// Returns the mode, or 0 when the field holds anything outside 1 to 3.
			if (this.extractionMode >= 1 && this.extractionMode <= 3)
			{
				return this.extractionMode;
			}
			return 0;
		}

		public void q([ar("ASiCExtractionMode")] int value)
		{
			// Accepts 0 to 3; any other value goes to aT.Ed with code 16777220 and leaves the mode
			// unchanged.
			switch (value)
			{
			case 0:
			case 1:
			case 2:
			case 3:
				this.extractionMode = value;
				break;
			default:
				aT.Ed(16777220, "Unsupported extraction mode");
				break;
			}
		}

		public JNw(object owner, object context) : base(owner, context)
		{
			// emr is set only when the owner is a JNN; ept and ghp start true and extraction is
			// off.
			if (owner is JNN)
			{
				this.emr = (JNN)owner;
			}
			this.ems = "ASiCVerifier";
			this.ept = true;
			this.ghp = true;
			this.ResetExtractionSettings();
		}

		public override void xC()
		{
			base.xC();
		}

		[ae("Verify")]
		public void ug()
		{
			// Takes the opened-document path when gho is set, else the self-contained sequence in
			// VerifyDocument.
			if (this.gho)
			{
				this.VerifyOpenedDocument();
			}
			else
			{
				this.VerifyDocument();
			}
		}

		public void a(string signatureId)
		{
			if (this.gho)
			{
				this.RemoveSignatureFromOpenedDocument(signatureId);
			}
			else
			{
				this.RemoveSignatureFromDocument(signatureId);
			}
		}

		public override aN.sd xT()
		{
			return JNw.Vc.Instance;
		}

		private void VerifyOpenedDocument()
		{
			if (!this.gho)
			{
				aT.Ed(1048579, "The document is not opened");
			}
			this.eps = false;
			if (this.eqa.get_Count() > 0)
			{
				// With entries in eqa, e() runs and eqe takes the last entry of eqa.
				this.e();
				this.eqe = this.eqa.a(this.eqa.get_Count() - 1);
			}
			this.ExtractFiles();
		}

		private void VerifyDocument()
		{
			try
			{
				// Steps run in the order emy, f, n, s, h. X and b(false) in finally run even when
				// a step fails, and the outer catch clears eps and passes the exception to zq.kW.
				this.emy = aT.P();
				this.eps = false;
				this.f();
				try
				{
					this.n();
					this.s();
					this.h();
					if (this.eqa.get_Count() > 0)
					{
						this.e();
						this.eqe = this.eqa.a(this.eqa.get_Count() - 1);
					}
					this.ExtractFiles();
				}
				finally
				{
					this.X();
					this.b(false);
				}
			}
			catch (System.Exception ex)
			{
				this.eps = false;
				zq.kW(ex);
			}
		}

		private void RemoveSignatures(string signatureId)
		{
			// An id accepted by aT.a removes all signatures from the archive and clears both eqa
			// and eqf.
			if (aT.a(signatureId))
			{
				this.ghk.DeleteAllSignatures();
				this.eqa.Clear();
				this.eqf.Clear();
				return;
			}
			int index = this.eqa.q(oe.I(signatureId));
			if (index < 0)
			{
				oe.n();
			}
			// The lookup result is checked against eqa's count before a(int) is called with it.
			if (index >= 0 && this.eqa.get_Count() <= index)
			{
				aT.Ed(1048577, "Index out of bounds");
			}
			this.a(index);
		}

		private void RemoveSignatureFromOpenedDocument(string signatureId)
		{
			if (!this.gho)
			{
				aT.Ed(1048579, "The document is not opened");
			}
			if (this.eqa.get_Count() == 0)
			{
				aT.Ed(16777224, "The document is not signed");
			}
			try
			{
				this.RemoveSignatures(signatureId);
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		private void RemoveSignatureFromDocument(string signatureId)
		{
			try
			{
				this.emy = aT.P();
				this.eps = false;
				this.f();
				try
				{
					this.n();
					this.s();
					// Unlike VerifyDocument, e() runs here only when ept is set, and before h().
					// Files are extracted before the signature is removed, so extraction sees the
					// document as it was before removal.
					if (this.ept && this.eqa.get_Count() > 0)
					{
						this.e();
					}
					this.h();
					this.ExtractFiles();
					if (this.eqa.get_Count() == 0)
					{
						aT.Ed(16777224, "The document is not signed");
					}
					this.RemoveSignatures(signatureId);
					// K receives the changed archive; the finally block then calls b(true), where
					// verification calls b(false).
					this.K(this.ghk, true);
				}
				finally
				{
					this.X();
					this.b(true);
				}
			}
			catch (System.Exception ex)
			{
				this.eps = false;
				zq.kW(ex);
			}
		}

		public class Vc : JNM.VN
		{
			internal static readonly JNw.Vc Instance;

			public Vc()
			{
			}

			public override System.Type xH()
			{
				return typeof(JNw);
			}

			static Vc()
			{
				JNw.Vc.Instance = new JNw.Vc();
			}

			public override object p(object owner, object context)
			{
				return new JNw(owner, context);
			}
		}
	}
}
