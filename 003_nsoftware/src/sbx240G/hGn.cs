/*
 * Verifies PDF signatures and removes them, either in a single call or inside a view session. P
 * opens the document, in edit mode from the input sources with fjp set, and otherwise through Q; C
 * records the mode so that n runs the matching release, Y(save) or U. Verify, j and
 * RemoveSignaturesFromFile all run M, i, Y and B after opening, plus P() when eft is set and
 * signatures were found. A view session keeps the document open from j to e, with fju marking it.
 * Removing signatures in view mode keeps the lists ega and egf in step with the document.
 */
using System;
using System.IO;

using sbx24A;
using sbx27A;

namespace sbx240G
{
	
	[YA("PDFVerifier", 2051, "")]
	public class hGn : hGK
	{
		/// <summary>
		/// True when the open document came from P(true); n picks its release from this, and
		/// view-mode removal and saving require it.
		/// </summary>
		protected bool C;
		
		/// <summary>
		/// eft starts true, so the extra P() step runs by default once signatures are collected.
		/// </summary>
		private void ResetVerifierState()
		{
			eft = true;
			C = false;
		}

		protected void P(bool editMode)
		{
			hGn self = this;
			
			if (editMode)
			{
				fjo = hGc.C(ecx, ecy, ecz, edd, fjy);
				fjp = true;
			}
			else
				self.Q();
			
			C = editMode;
			
			// Open the specified PDF file
			
			fjn = new SBPDF.TElPDFDocument();
			
			try
			{
				fjn.DecryptionMode = 2;
				fjn.OwnActivatedSecurityHandlers = true;
				// T answers credential requests and Y supplies temporary streams; both are hooked
				// before Open.
				fjn.OnDecryptionInfoNeeded += self.T;
				fjn.OnCreateTemporaryStream += self.Y;
				fjn.PDFFile.OnCreateTemporaryStream += self.Y;
				self.d(0, ecw + ".BeforeOpenDocument.PDFDocument", fjn);
				fjn.Open(fjo);
				self.d(0, ecw + ".AfterOpenDocument.PDFDocument", fjn);
			}
			catch (Exception ex)
			{
				// Failed to load the document
				
				object obj = fjn;
				YF.Y(ref obj);
				fjn = (SBPDF.TElPDFDocument) obj;
				obj = fkf;
				YF.Y(ref obj);
				fkf = (SBCustomCertStorage.TElCustomCertStorage) obj;
				
				// The failure path picks the same release as n would, using editMode because C is
				// already set to it.
				if (editMode)
					self.Y(false);
				else
					self.U();
				
				LE.M(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// When saving, d() runs before Close; a failure in either hands false to Y, so the
		/// edit-mode release does not keep the save.
		/// </summary>
		protected void n(bool save)
		{
			hGn self = this;
			
			try
			{
				// Close the PDF file
				
				if (save)
					self.d();
				
				fjn.Close(save);
			}
			catch (Exception ex)
			{
				save = false;
				LE.M(ex, "Operation failed");
			}
			finally
			{
				object obj = fjn;
				YF.Y(ref obj);
				fjn = (SBPDF.TElPDFDocument) obj;
				obj = fkf;
				YF.Y(ref obj);
				fkf = (SBCustomCertStorage.TElCustomCertStorage) obj;
				
				if (C)
					self.Y(save);
				else
					self.U();
				
				hGc.Jp(fjy);
			}
		}

		/// <summary>
		/// Extracts the signed revision for one signature into a memory stream, or into a temp file
		/// under edd when that is set. LE.n then builds edc from it with eda, edb and edd. The
		/// stream is released and the temp file deleted even when extraction fails.
		/// </summary>
		protected void d(int index)
		{
			string tempFile = null;
			
			if ((index < 0) || (index >= ega.get_Count()))
				YF.A(1048577, "Index out of bounds");
			
			Stream stream;
			
			if (YF.f(edd))
				stream = new MemoryStream();
			else
			{
				tempFile = hGc.JV(edd);
				stream = LE.L(tempFile);
			}
			
			try
			{
				fjn.get_Signatures(index).GetSignedVersion(stream);
				edc = LE.n(stream, eda, edb, edd);
			}
			finally
			{
				object obj = stream;
				YF.Y(ref obj);
				stream = (Stream) obj;
				
				if (! YF.f(tempFile))
					File.Delete(tempFile);
			}
		}

		protected override string RV(string name)
		{
			return base.RV(name);
		}

		protected override void x(string name, string value)
		{
			base.x(name, value);
		}

		protected override void Fm()
		{
			hGn self = this;
			base.Fm();
			self.ResetVerifierState();
		}

		public hGn(object owner, object context)
			: base(owner, context)
		{
			hGn self = this;
			
			if (owner is hGm)
				ecv = (hGm) owner;
			
			ecw = "PDFVerifier";
			
			self.ResetVerifierState();
		}

		public override void Ft()
		{
			base.Ft();
		}

		/// <summary>
		/// efs is reset and the document is opened without edit mode; the finally runs FE.d and
		/// closes without saving, even when a check throws.
		/// </summary>
		[Yw("Verify")]
		public void f()
		{
			hGn self = this;
			
			edc = YF.X();
			
			efs = false;
			
			// Open the document
			
			self.P(false);
			
			try
			{
				self.M();
				self.i();
				self.Y();
				self.B();
				
				if (eft && (ega.get_Count() > 0))
					self.P();
			}
			finally
			{
				((FE) self).d();
				self.n(false);
			}
		}

		/// <summary>
		/// A name not found in ega gives a negative index, which triggers FL.Q() and then error
		/// 1048577.
		/// </summary>
		[Yw("GetSignedVersion")]
		public void c(string signatureName)
		{
			hGn self = this;
			int index;
			
			if (fjn == null)
				YF.A(1048579, "The document is not opened");
			
			index = ega.k(FL.Q(signatureName));
			
			if (index < 0)
				FL.Q();
			
			if ((index < 0) || (index >= ega.get_Count()))
				YF.A(1048577, "Index out of bounds");
			
			self.d(index);
		}

		/// <summary>
		/// fju is set only after every step succeeds, so the finally closes the document unsaved
		/// when any step fails and leaves it open otherwise.
		/// </summary>
		public void j(bool editMode)
		{
			hGn self = this;
			
			if (fju)
				YF.A(1048579, "The component is already in view mode");
			
			try
			{
				// Open the document
				
				edc = YF.X();
				self.P(editMode);
				
				self.M();
				self.i();
				self.Y();
				self.B();
				
				if (eft && (ega.get_Count() > 0))
					self.P();
				
				fju = true;
			}
			catch (YL)
			{
				throw;
			}
			catch (Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
			finally
			{
				if (! fju && (fjn != null))
				{
					((FE) self).d();
					self.n(false);
				}
			}
		}

		/// <summary>
		/// Saving is allowed only for a session opened in edit mode; fju is cleared even when
		/// closing throws.
		/// </summary>
		public void e(bool save)
		{
			hGn self = this;
			
			if (fjn == null)
				YF.A(1048579, "The document is not opened");
			
			if (! fju)
				YF.A(1048579, "The component is not in view mode");
			
			if (save && ! C)
				YF.A(26214412, "The component is not in edit mode");
			
			try
			{
				// Close the document
				
				edc = YF.X();
				
				try
				{
					self.n(save);
				}
				finally
				{
					fju = false;
					((FE) self).d();
				}
			}
			catch (YL)
			{
				throw;
			}
			catch (Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Inside a view session the open document is edited in memory; otherwise the file is
		/// opened, edited and saved in one call.
		/// </summary>
		public void Y(string signatureName, int option)
		{
			hGn self = this;
			
			if (fju)
				self.RemoveSignaturesInViewMode(option, signatureName);
			else
				self.RemoveSignaturesFromFile(option, signatureName);
		}
		
		public class XE : hGK.Xf
		{
			internal static readonly hGn.XE e;

			public XE()
				: base()
			{
			}

			public override System.Type Fz()
			{
				return typeof(hGn);
			}

			public override object s(object owner, object context)
			{
				return new hGn(owner, context);
			}

			static XE()
			{
				e = new hGn.XE();
			}
		}

		public override Yx.Ah FJ()
		{
			return hGn.XE.e;
		}

		/// <summary>
		/// The count check ensures that ega indexes line up with the document's signatures before
		/// any are removed.
		/// </summary>
		private void RemoveSignaturesInViewMode(int option, string signatureName)
		{
			if (! C)
				YF.A(26214412, "The component is not in edit mode");
			
			if (fjn.SignatureCount == 0)
				YF.A(26214408, "The document is not signed");
			
			if (fjn.SignatureCount != ega.get_Count())
				YF.A(1048579, "Inconsistent state");
			
			short removeOption;
			
			// Option 2 becomes removal option 1, 3 becomes 2, and any other value becomes 0.
			if (option == 2)
				removeOption = 1;
			else if (option == 3)
				removeOption = 2;
			else
				removeOption = 0;
			
			if (! YF.f(signatureName))
			{
				int index = ega.k(FL.Q(signatureName));
				
				if (index < 0)
					FL.Q();
				
				if ((index < 0) || (fjn.SignatureCount <= index))
					YF.A(1048577, "Index out of bounds");
				
				// The id is read before RemoveAt, so matching egf entries can still be found
				// afterwards.
				string signatureId = ega.B(index).sv();
				
				fjn.RemoveSignature(index, removeOption);
				ega.RemoveAt(index);
				
				int i = 0;
				
				// i advances only when nothing is removed, because RemoveAt shifts later entries
				// down. For example, ids [x, y, x] with target x leave [y].
				while (true)
				{
					if (i >= egf.get_Count())
						break;
					
					if (SBStrUtils.__Global.StringEquals(signatureId, egf.f(i).ke()))
						egf.RemoveAt(i);
					else
						i = i + 1;
				}
			}
			else
			{
				// Removing index 0 until the count reaches zero clears every signature, and both
				// lists are cleared to match.
				while (true)
				{
					if (fjn.SignatureCount <= 0)
						break;
					
					fjn.RemoveSignature(0, removeOption);
				}
				
				ega.Clear();
				egf.Clear();
			}
		}

		/// <summary>
		/// The verify sequence runs first so that signature names resolve to indexes; removed
		/// becomes true only after the removal finishes.
		/// </summary>
		private void RemoveSignaturesFromFile(int option, string signatureName)
		{
			hGn self = this;
			
			// Open the document
			
			edc = YF.X();
			efs = false;
			self.P(true);
			bool removed = false;
			
			try
			{
				self.M();
				self.i();
				self.Y();
				self.B();
				
				if (eft && (ega.get_Count() > 0))
					self.P();
				
				if (fjn.SignatureCount == 0)
					YF.A(26214408, "The document is not signed");
				
				short removeOption;
				
				if (option == 2)
					removeOption = 1;
				else if (option == 3)
					removeOption = 2;
				else
					removeOption = 0;
				
				if (! YF.f(signatureName))
				{
					int index = ega.k(FL.Q(signatureName));
					
					if (index < 0)
						FL.Q();
					
					if ((index < 0) || (fjn.SignatureCount <= index))
						YF.A(1048577, "Index out of bounds");
					
					fjn.RemoveSignature(index, removeOption);
				}
				else
				{
					while (true)
					{
						if (fjn.SignatureCount <= 0)
							break;
						
						fjn.RemoveSignature(0, removeOption);
					}
				}
				removed = true;
			}
			finally
			{
				((FE) self).d();
				// Saves only when removal completed; n drops the save if closing fails.
				self.n(removed);
			}
		}
	}
}
