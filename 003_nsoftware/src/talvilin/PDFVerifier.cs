/*
 * Opens a PDF to work with its signatures, either once through Verify or held open between Open
 * and Close, and removes signatures through Unsign. OpenDocument sets on-demand decryption and
 * wires Lc and f as document callbacks. Every opening path then runs s, Y, V and l, adds f when
 * eou is set and epb is non-empty, and ends with U before CloseDocument. fui marks the held-open
 * state, and Unsign chooses between editing that open document and a separate open-remove-save
 * pass over the file.
 */
using System;
using System.IO;

#pragma warning disable 1591

namespace talvilin {
	[Oh("PDFVerifier", 2051, "")]
	public class PDFVerifier : IvE
	{
		/// <summary>
		/// Decides how CloseDocument finishes and whether saving or unsigning is allowed.
		/// </summary>
		protected bool openedForEdit;

		private static void FreeAndNil<T>(ref T instance) where T : class
		{
			object obj = instance;
			Ol.f(ref obj);
			instance = (T)obj;
		}

		private void ResetVerifierFlags()
		{
			eou = true;
			openedForEdit = false;
		}

		protected void OpenDocument(bool forEdit)
		{
			// An edit open builds fuc through Ivs.m and sets fud, while a read-only open calls B.
			// On failure the matching finisher runs: LH(false) for edit and h otherwise.
			if (forEdit)
			{
				fuc = Ivs.m(elx, ely, elz, emd, fun);
				fud = true;
			}
			else
				B();
			openedForEdit = forEdit;
			fub = new SBPDF.TElPDFDocument();
			try
			{
				fub.DecryptionMode = SBPDF.TSBPDFDecryptionMode.dmOnDemand;
				fub.OwnActivatedSecurityHandlers = true;
				fub.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(Lc);
				fub.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(f);
				fub.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(f);
				M(0, elw + ".BeforeOpenDocument.PDFDocument", fub);
				fub.Open(fuc);
				M(0, elw + ".AfterOpenDocument.PDFDocument", fub);
			}
			catch (Exception ex)
			{
				FreeAndNil(ref fub);
				FreeAndNil(ref fuw);
				if (forEdit)
					LH(false);
				else
					h();
				yW.i(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// E runs only when saving. A failed save flips save to false so LH receives false, and the
		/// document and fuw are released in every case.
		/// </summary>
		protected void CloseDocument(bool save)
		{
			try
			{
				try
				{
					if (save)
						E();
					fub.Close(save);
				}
				catch (Exception ex)
				{
					save = false;
					yW.i(ex, "Operation failed");
				}
			}
			finally
			{
				FreeAndNil(ref fub);
				FreeAndNil(ref fuw);
				if (openedForEdit)
					LH(save);
				else
					h();
				Ivs.eU(fun);
			}
		}

		protected void ExtractSignedVersion(int index)
		{
			string tempFile = null;
			if (index < 0 || index >= epb.get_Count())
				Ol.C(1048577, "Index out of bounds");
			Stream stream;
			// The signed revision is staged in memory or in a temp file under emd, then passed
			// through yW.K into emc. The temp file is deleted after the stream is released.
			if (Ol.h(emd))
				stream = new MemoryStream();
			else
			{
				tempFile = Ivs.ec(emd);
				stream = yW.h(tempFile);
			}
			try
			{
				fub.get_Signatures(index).GetSignedVersion(stream);
				emc = yW.K(stream, ema, emb, emd);
			}
			finally
			{
				FreeAndNil(ref stream);
				if (!Ol.h(tempFile))
					File.Delete(tempFile);
			}
		}

		protected override string Dk(string name)
		{
			return base.Dk(name);
		}

		protected override void I(string name, string value)
		{
			base.I(name, value);
		}

		protected override void aO()
		{
			base.aO();
			ResetVerifierFlags();
		}

		public PDFVerifier(object owner, object context) : base(owner, context)
		{
			if (owner is Ivp)
				elv = (Ivp)owner;
			elw = "PDFVerifier";
			ResetVerifierFlags();
		}

		public override void av()
		{
			base.av();
		}

		[Ov("Verify")]
		public void Verify()
		{
			emc = Ol.V();
			eot = false;
			OpenDocument(false);
			try
			{
				s();
				Y();
				V();
				l();
				if (eou && epb.get_Count() > 0)
					f();
			}
			finally
			{
				// U and CloseDocument(false) always run, so Verify never saves.
				U();
				CloseDocument(false);
			}
		}

		[Ov("GetSignedVersion")]
		public void GetSignedVersion(string sigLabel)
		{
			if (!yW.Oi(fub))
				Ol.C(1048579, "The document is not opened");
			int index = epb.q(gs.j(sigLabel));
			if (index < 0)
				gs.A();
			if (index < 0 || index >= epb.get_Count())
				Ol.C(1048577, "Index out of bounds");
			ExtractSignedVersion(index);
		}

		public void Open(bool forEdit)
		{
			// fui is set only after every step succeeds. A failure inside undoes the open before
			// rethrowing, leaving fui false.
			if (fui)
				Ol.C(1048579, "The component is already in view mode");
			try
			{
				emc = Ol.V();
				OpenDocument(forEdit);
				try
				{
					s();
					Y();
					V();
					l();
					if (eou && epb.get_Count() > 0)
						f();
				}
				catch
				{
					U();
					CloseDocument(false);
					throw;
				}
				fui = true;
			}
			catch (Os)
			{
				throw;
			}
			catch (Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
		}

		public void Close(bool saveChanges)
		{
			if (!yW.Oi(fub))
				Ol.C(1048579, "The document is not opened");
			if (!fui)
				Ol.C(1048579, "The component is not in view mode");
			if (saveChanges && !openedForEdit)
				Ol.C(26214412, "The component is not in edit mode");
			try
			{
				emc = Ol.V();
				try
				{
					CloseDocument(saveChanges);
				}
				finally
				{
					// Cleared even when closing fails, so a later Open is not refused.
					fui = false;
					U();
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
		}

		public void Unsign(string sigLabel, int unsignKind)
		{
			if (fui)
				UnsignOpened(unsignKind, sigLabel);
			else
				UnsignFile(unsignKind, sigLabel);
		}

		public override Of.BM am()
		{
			return VerifierInfo.Instance;
		}

		private void UnsignOpened(int unsignKind, string sigLabel)
		{
			if (!openedForEdit)
				Ol.C(26214412, "The component is not in edit mode");
			if (fub.SignatureCount == 0)
				Ol.C(26214408, "The document is not signed");
			// Removal by index must hit the same entry in fub and epb, so their counts have to
			// agree.
			if (fub.SignatureCount != epb.get_Count())
				Ol.C(1048579, "Inconsistent state");
			// Kinds 2 and 3 map to remove modes 1 and 2. Any other kind, such as 0 or 1, maps to
			// 0.
			short removeMode;
			if (unsignKind == 2)
				removeMode = 1;
			else if (unsignKind == 3)
				removeMode = 2;
			else
				removeMode = 0;
			if (!Ol.h(sigLabel))
			{
				int index = epb.q(gs.j(sigLabel));
				if (index < 0)
					gs.A();
				if (index >= 0 && fub.SignatureCount <= index)
					Ol.C(1048577, "Index out of bounds");
				// The id is read before removal so matching epg entries can be dropped. i advances
				// only when nothing was removed, because RemoveAt shifts later entries down.
				string signatureId = epb.M(index).eI();
				fub.RemoveSignature(index, removeMode);
				epb.RemoveAt(index);
				int i = 0;
				while (i < epg.get_Count())
				{
					if (SBStrUtils.__Global.StringEquals(signatureId, epg.P(i).Iv()))
						epg.RemoveAt(i);
					else
						i++;
				}
			}
			else
			{
				// Index 0 is removed until none are left, then both lists are cleared.
				while (fub.SignatureCount > 0)
					fub.RemoveSignature(0, removeMode);
				epb.Clear();
				epg.Clear();
			}
		}

		private void UnsignFile(int unsignKind, string sigLabel)
		{
			emc = Ol.V();
			eot = false;
			OpenDocument(true);
			// epb and epg are not updated here because the document is closed right after removal.
			bool removed = false;
			try
			{
				s();
				Y();
				V();
				l();
				if (eou && epb.get_Count() > 0)
					f();
				if (fub.SignatureCount == 0)
					Ol.C(26214408, "The document is not signed");
				short removeMode;
				if (unsignKind == 2)
					removeMode = 1;
				else if (unsignKind == 3)
					removeMode = 2;
				else
					removeMode = 0;
				if (!Ol.h(sigLabel))
				{
					int index = epb.q(gs.j(sigLabel));
					if (index < 0)
						gs.A();
					if (index >= 0 && fub.SignatureCount <= index)
						Ol.C(1048577, "Index out of bounds");
					fub.RemoveSignature(index, removeMode);
				}
				else
				{
					while (fub.SignatureCount > 0)
						fub.RemoveSignature(0, removeMode);
				}
				removed = true;
			}
			finally
			{
				U();
				// Saves only when every step above completed; otherwise closes without saving.
				CloseDocument(removed);
			}
		}

		public class VerifierInfo : IvE.hK
		{
			internal static readonly VerifierInfo Instance;

			static VerifierInfo()
			{
				Instance = new VerifierInfo();
			}

			public VerifierInfo()
			{
			}

			public override Type az()
			{
				return typeof(PDFVerifier);
			}

			public override object y(object owner, object context)
			{
				return new PDFVerifier(owner, context);
			}
		}
	}
}
