/*
 * Verifies PDF signatures and removes them, either in one call or in a view mode that keeps the
 * document open between calls. M opens the document, building a writable stream first in edit
 * mode. o closes it, saving only on request and releasing the document and certificate storage.
 * Verify (f) and view mode (n) run the same steps n, U, j, o and, when ept is set and eqa has
 * entries, t. EQ removes signatures from the open document in view mode and otherwise from the
 * file. The flags p (edit mode) and fod (view mode) decide which calls are allowed.
 */
using SBCustomCertStorage;
using SBPDF;
using SBPDFCore;
using System;
using System.IO;

namespace velsaNo
{
	[aU("PDFVerifier", 2051, "")]
	public class JVd : JHz
	{
		/// <summary>
		/// True when the open document was opened for editing; o uses it to choose f(save) or G()
		/// at close, and saving or removing in view mode require it.
		/// </summary>
		protected bool p;

		private void ResetDefaults()
		{
			// ept starts true, so the t step runs by default whenever signatures are found.
			this.ept = true;
			this.p = false;
		}

		protected void M(bool editMode)
		{
			if (editMode)
			{
				this.fnx = JVr.p(this.emt, this.emu, this.emv,
					this.emz, this.foi);
				this.fny = true;
			}
			else
			{
				this.c();
			}
			this.p = editMode;
			this.fnw = new TElPDFDocument();
			try
			{
				this.fnw.DecryptionMode = 2;
				this.fnw.OwnActivatedSecurityHandlers = true;
				this.fnw.OnDecryptionInfoNeeded += new
					TSBPDFDecryptionInfoNeededEvent(this.s);
				this.fnw.OnCreateTemporaryStream += new
					TSBPDFCreateTemporaryStreamEvent(this.I);
				this.fnw.PDFFile.OnCreateTemporaryStream += new
					TSBPDFCreateTemporaryStreamEvent(this.I);
				this.U(0, this.ems + ".BeforeOpenDocument.PDFDocument", this.fnw);
				this.fnw.Open(this.fnx);
				this.U(0, this.ems + ".AfterOpenDocument.PDFDocument", this.fnw);
			}
			catch (Exception ex)
			{
				// A failed load releases the document and certificate storage and ends edit mode
				// with f(false) or read-only mode with G() before zq.Ep gets the exception.
				object released = this.fnw;
				aT.j(ref released);
				this.fnw = (TElPDFDocument)released;
				released = this.foq;
				aT.j(ref released);
				this.foq = (TElCustomCertStorage)released;
				if (editMode)
				{
					this.f(false);
				}
				else
				{
					this.G();
				}
				zq.Ep(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// Saving runs b() before Close; any failure clears save, so the finally block ends edit
		/// mode with f(false), while read-only mode runs G() either way.
		/// </summary>
		protected void o(bool save)
		{
			try
			{
				if (save)
				{
					this.b();
				}
				this.fnw.Close(save);
			}
			catch (Exception ex)
			{
				save = false;
				zq.Ep(ex, "Operation failed");
			}
			finally
			{
				object released = this.fnw;
				aT.j(ref released);
				this.fnw = (TElPDFDocument)released;
				released = this.foq;
				aT.j(ref released);
				this.foq = (TElCustomCertStorage)released;
				if (this.p)
				{
					this.f(save);
				}
				else
				{
					this.G();
				}
				JVr.qr(this.foi);
			}
		}

		/// <summary>
		/// Writes the signed revision of signature index into a memory stream, or into a temp file
		/// from JVr.qX when aT.a does not hold for emz, and stores zq.a's result in emy. Example:
		/// with three entries in eqa, index 3 reports 1048577.
		/// </summary>
		protected void b(int index)
		{
			string tempPath = null;
			if (index < 0 || index >= this.eqa.get_Count())
			{
				aT.Ed(1048577, "Index out of bounds");
			}
			Stream stream;
			if (aT.a(this.emz))
			{
				stream = new MemoryStream();
			}
			else
			{
				tempPath = JVr.qX(this.emz);
				stream = zq.e(tempPath);
			}
			try
			{
				this.fnw.get_Signatures(index).GetSignedVersion(stream);
				this.emy = zq.a(stream, this.emw, this.emx, this.emz);
			}
			finally
			{
				// The stream is released and the temp file deleted even when writing fails.
				object released = stream;
				aT.j(ref released);
				stream = (Stream)released;
				if (!aT.a(tempPath))
				{
					File.Delete(tempPath);
				}
			}
		}

		protected override string EQ(string name)
		{
			return base.EQ(name);
		}

		protected override void S(string name, string value)
		{
			base.S(name, value);
		}

		protected override void xN()
		{
			base.xN();
			this.ResetDefaults();
		}

		public JVd(object owner, object context)
			: base(owner, context)
		{
			if (owner is JVf)
			{
				this.emr = (JVf)owner;
			}
			// ems is the prefix of the BeforeOpenDocument and AfterOpenDocument names M passes to
			// U.
			this.ems = "PDFVerifier";
			this.ResetDefaults();
		}

		public override void xC()
		{
			base.xC();
		}

		/// <summary>
		/// One-shot verification: opens read-only, runs the steps, then calls ((oU)this).f() and
		/// always closes without saving.
		/// </summary>
		[ae("Verify")]
		public void f()
		{
			// emy and eps are cleared before a new run.
			this.emy = aT.P();
			this.eps = false;
			this.M(false);
			try
			{
				this.n();
				this.U();
				this.j();
				this.o();
				if (this.ept && this.eqa.get_Count() > 0)
				{
					this.t();
				}
			}
			finally
			{
				((oU)this).f();
				this.o(false);
			}
		}

		/// <summary>
		/// Needs an open document; a name not found in eqa gives a negative index, oe.n is called,
		/// and the bounds check then reports 1048577.
		/// </summary>
		[ae("GetSignedVersion")]
		public void P(string signatureName)
		{
			if (!zq.ka(this.fnw))
			{
				aT.Ed(1048579, "The document is not opened");
			}
			int index = this.eqa.q(oe.I(signatureName));
			if (index < 0)
			{
				oe.n();
			}
			if (index < 0 || index >= this.eqa.get_Count())
			{
				aT.Ed(1048577, "Index out of bounds");
			}
			this.b(index);
		}

		/// <summary>
		/// Enters view mode. Any failure after opening closes the document without saving and
		/// rethrows, so fod stays false; on success the document stays open until X.
		/// </summary>
		public void n(bool editMode)
		{
			if (this.fod)
			{
				aT.Ed(1048579, "The component is already in view mode");
			}
			try
			{
				this.emy = aT.P();
				this.M(editMode);
				try
				{
					this.n();
					this.U();
					this.j();
					this.o();
					if (this.ept && this.eqa.get_Count() > 0)
					{
						this.t();
					}
				}
				catch
				{
					((oU)this).f();
					this.o(false);
					throw;
				}
				this.fod = true;
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Leaves view mode; save is allowed only in edit mode. fod is cleared in the finally
		/// block, so even a failed close leaves the component out of view mode.
		/// </summary>
		public void X(bool save)
		{
			if (!zq.ka(this.fnw))
			{
				aT.Ed(1048579, "The document is not opened");
			}
			if (!this.fod)
			{
				aT.Ed(1048579, "The component is not in view mode");
			}
			if (save && !this.p)
			{
				aT.Ed(26214412, "The component is not in edit mode");
			}
			try
			{
				this.emy = aT.P();
				try
				{
					this.o(save);
				}
				finally
				{
					this.fod = false;
					((oU)this).f();
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Dispatches on view mode; in both paths status 2 and 3 select removal modes 1 and 2, any
		/// other status gives 0, and an empty name removes every signature.
		/// </summary>
		public void EQ(string signatureName, int status)
		{
			if (this.fod)
			{
				this.RemoveSignaturesInView(status, signatureName);
			}
			else
			{
				this.RemoveSignaturesFromFile(status, signatureName);
			}
		}

		public override aN.sd xT()
		{
			return JVd.Hi.U;
		}

		/// <summary>
		/// Keeps eqa and eqf in step with the open document, which is why their counts are checked
		/// against SignatureCount first.
		/// </summary>
		private void RemoveSignaturesInView(int status, string signatureName)
		{
			if (!this.p)
			{
				aT.Ed(26214412, "The component is not in edit mode");
			}
			if (this.fnw.SignatureCount == 0)
			{
				aT.Ed(26214408, "The document is not signed");
			}
			if (this.fnw.SignatureCount != this.eqa.get_Count())
			{
				aT.Ed(1048579, "Inconsistent state");
			}
			int removalMode;
			if (status == 2)
			{
				removalMode = 1;
			}
			else if (status == 3)
			{
				removalMode = 2;
			}
			else
			{
				removalMode = 0;
			}
			if (!aT.a(signatureName))
			{
				int index = this.eqa.q(oe.I(signatureName));
				if (index < 0)
				{
					oe.n();
				}
				if (index >= 0 && this.fnw.SignatureCount <= index)
				{
					aT.Ed(1048577, "Index out of bounds");
				}
				// The id of the removed entry is read before RemoveAt shifts eqa.
				string removedId = this.eqa.a(index).lN();
				this.fnw.RemoveSignature(index, (short)removalMode);
				this.eqa.RemoveAt(index);
				// position advances only when nothing was removed, because RemoveAt shifts later
				// entries down. Example: ids A, B, A with A removed: position 0 drops A, B stays
				// and position moves to 1, which drops the second A, leaving B.
				int position = 0;
				while (position < this.eqf.get_Count())
				{
					if (global::SBStrUtils.__Global.StringEquals(removedId,
						this.eqf.U(position).Jk()))
					{
						this.eqf.RemoveAt(position);
						continue;
					}
					position++;
				}
			}
			else
			{
				// Removing index 0 until the count is zero clears every signature, since indices
				// shift after each removal.
				while (this.fnw.SignatureCount > 0)
				{
					this.fnw.RemoveSignature(0, (short)removalMode);
				}
				this.eqa.Clear();
				this.eqf.Clear();
			}
		}

		/// <summary>
		/// The document is closed with save set only when every step completed; if an error
		/// occurs, it is closed without saving.
		/// </summary>
		private void RemoveSignaturesFromFile(int status, string signatureName)
		{
			this.emy = aT.P();
			this.eps = false;
			// Opens the file in edit mode and runs the verification steps so eqa holds the names
			// used to find index; eqa and eqf are not changed here because the document is closed
			// afterwards.
			this.M(true);
			bool removed = false;
			try
			{
				this.n();
				this.U();
				this.j();
				this.o();
				if (this.ept && this.eqa.get_Count() > 0)
				{
					this.t();
				}
				if (this.fnw.SignatureCount == 0)
				{
					aT.Ed(26214408, "The document is not signed");
				}
				int removalMode;
				if (status == 2)
				{
					removalMode = 1;
				}
				else if (status == 3)
				{
					removalMode = 2;
				}
				else
				{
					removalMode = 0;
				}
				if (!aT.a(signatureName))
				{
					int index = this.eqa.q(oe.I(signatureName));
					if (index < 0)
					{
						oe.n();
					}
					if (index >= 0 && this.fnw.SignatureCount <= index)
					{
						aT.Ed(1048577, "Index out of bounds");
					}
					this.fnw.RemoveSignature(index, (short)removalMode);
				}
				else
				{
					while (this.fnw.SignatureCount > 0)
					{
						this.fnw.RemoveSignature(0, (short)removalMode);
					}
				}
				// removed is set last, so o saves only after the requested signatures were
				// removed.
				removed = true;
			}
			finally
			{
				((oU)this).f();
				this.o(removed);
			}
		}

		/// <summary>
		/// Descriptor for JVd; the shared instance U is returned by xT, and p creates new
		/// instances.
		/// </summary>
		public class Hi : JHz.HH
		{
			internal static readonly JVd.Hi U;

			public Hi()
			{
			}

			static Hi()
			{
				U = new JVd.Hi();
			}

			public override Type xH()
			{
				return typeof(JVd);
			}

			public override object p(object owner, object context)
			{
				return new JVd(owner, context);
			}
		}
	}
}
