/*
 * Encrypts a PDF in one call. The Encrypt action opens the input through r, which rejects files
 * that are already encrypted or signed. It then fires the loaded event and attaches a password
 * handler, or a public-key handler when a certificate copy is held. It copies the algorithm and
 * options onto that handler, encrypts, and closes through L, which decides through i(save) whether
 * output is produced. Settings live in fields that ResetEncryptionSettings restores, and three of
 * them are also reachable through the string-keyed RV and x overrides.
 */
using System;

using sbx24A;
using sbx27A;

namespace sbx240G
{
	[YA("PDFEncryptor", 2053, "")]
	public class hGE : hGx
	{
		/// <summary>
		/// Set only when the owner passed to the constructor is an hGb; while null, bO fires
		/// nothing.
		/// </summary>
		protected hGb K;
		/// <summary>
		/// Algorithm code used for both streams and strings; 28679 after reset. o stores 29956 for
		/// the name AES256-GCM and maps any other name through hhS.RW.
		/// </summary>
		protected int E;
		protected bool s;
		protected string fli;
		/// <summary>
		/// Key bits, applied only when E is 28673 (see ApplyEncryptionSettings); set through the
		/// RC4KeyBits config key, 128 after reset.
		/// </summary>
		protected int n;
		/// <summary>
		/// Exposed as HardenedKeyGeneration; together with E at 28679 it forces revision 6 on the
		/// password handler.
		/// </summary>
		protected bool flj;
		/// <summary>
		/// Permissions value handed to hGc.f for whichever handler is used; 0 after reset.
		/// </summary>
		protected int flk;
		protected string t;
		protected string fll;
		/// <summary>
		/// Private copy of the recipient certificate; when non-null, j encrypts with a certificate
		/// instead of a password.
		/// </summary>
		protected hdI flm;
		
		/// <summary>
		/// Called from the constructor and from Fm; the h(null) call releases any held certificate
		/// and leaves flm null.
		/// </summary>
		private void ResetEncryptionSettings()
		{
			hGE self = this;
			E = 28679;
			s = true;
			n = 128;
			flj = true;
			fli = "";
			t = "";
			fll = "";
			self.h((hdI) null);
			flk = 0;
		}

		protected void r()
		{
			hGE self = this;
			
			// Open the specified PDF file
			
			fld = hGc.C(fle, c, flf, flg, flh);
			// fld is opened from the input file name, stream or byte buffer held by the base
			// class, with the temp path and temp-file list for any intermediate files.
			flc = new SBPDF.TElPDFDocument();
			
			object obj;
			
			try
			{
				// J is hooked on both the document and its underlying file, so every temporary
				// stream follows the TempPath setting.
				flc.OwnActivatedSecurityHandlers = true;
				flc.OnCreateTemporaryStream += self.J;
				flc.PDFFile.OnCreateTemporaryStream += self.J;
				self.d(0, "PDFEncryptor.BeforeOpenDocument.PDFDocument", flc);
				flc.Open(fld);
				self.d(0, "PDFEncryptor.AfterOpenDocument.PDFDocument", flc);
			}
			catch (Exception ex)
			{
				// Failed to load the document
				
				obj = flc;
				// On a load failure, the document is released and i(false) releases the input
				// stream without producing output. The temp-file list then goes to hGc.Jp, and
				// only after that is the error reported.
				YF.Y(ref obj);
				flc = (SBPDF.TElPDFDocument) obj;
				self.i(false);
				hGc.Jp(flh);
				
				LE.M(ex, "Failed to load the file");
			}
			
			// Both rejections below repeat the load-failure cleanup before raising their own error
			// code.
			if (flc.Encrypted)
			{
				obj = flc;
				YF.Y(ref obj);
				flc = (SBPDF.TElPDFDocument) obj;
				self.i(false);
				hGc.Jp(flh);
				YF.A(26214402, "Cannot encrypt already encrypted file");
			}
			
			if (flc.Signed)
			{
				obj = flc;
				YF.Y(ref obj);
				flc = (SBPDF.TElPDFDocument) obj;
				self.i(false);
				hGc.Jp(flh);
				YF.A(26214407, "Cannot encrypt a signed file");
			}
		}

		/// <summary>
		/// A failing Close turns save off, so i does not build output from an incomplete write; the
		/// finally runs the same release sequence whatever happens.
		/// </summary>
		protected void L(bool save)
		{
			hGE self = this;
			
			try
			{
				// Close the PDF file
				
				flc.Close(save);
			}
			catch (Exception ex)
			{
				save = false;
				LE.M(ex, "Failed to save the file");
			}
			finally
			{
				object obj = flc;
				YF.Y(ref obj);
				flc = (SBPDF.TElPDFDocument) obj;
				self.i(save);
				hGc.Jp(flh);
			}
		}

		/// <summary>
		/// Code 29956 is answered here because o stores it directly instead of going through hhS;
		/// every other code is named by hhS.RY.
		/// </summary>
		public string M()
		{
			if (this.E == 29956)
			
				return "AES256-GCM";
			
			else
				return hhS.RY(this.E);
		}

		public void o(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "AES256-GCM", true) || SBStrUtils.__Global.StringEquals(value, "AES256_GCM", true))
			
				this.E = 29956;
			
			else
				this.E = hhS.RW(value);
		}

		public bool h()
		{
			return s;
		}

		public void f(bool value)
		{
			s = value;
		}

		public string L()
		{
			return t;
		}

		public void T(string value)
		{
			t = value;
		}

		public string Y()
		{
			return fll;
		}

		public void k(string value)
		{
			fll = value;
		}

		public hdI g()
		{
			return flm;
		}

		/// <summary>
		/// Any previously held certificate is released first; a non-null value is cloned into a new
		/// hdI, so flm never shares the caller's object.
		/// </summary>
		public void h(hdI value)
		{
			object obj = flm;
			YF.Y(ref obj);
			flm = (hdI) obj;
			
			if (value != null)
			{
				flm = new hdI();
				value.Xy().Clone(flm.Xy(), false);
			}
		}

		public int A()
		{
			return flk;
		}

		public void M(int value)
		{
			flk = value;
		}

		protected override string RV(string name)
		{
			if (YF.g(name, "HardenedKeyGeneration"))
				return FJ().Fp(flj);
			else if (YF.g(name, "RC4KeyBits"))
				return FJ().Fp((long) n);
			else if (YF.g(name, "EncryptionHandlerName"))
				return FJ().Fp(fli);
			else
				return base.RV(name);
		}

		/// <summary>
		/// Unknown keys fall through to hGx.x; RC4KeyBits is converted by FJ().j before it is
		/// stored in n.
		/// </summary>
		protected override void x(string name, string value)
		{
			if (YF.g(name, "HardenedKeyGeneration"))
				flj = FJ().g(value);
			else if (YF.g(name, "RC4KeyBits"))
				n = FJ().j(value);
			else if (YF.g(name, "EncryptionHandlerName"))
				fli = value;
			else
				base.x(name, value);
		}

		protected override void bO(bool[] cancel)
		{
			if (K != null)
				
				K.FireDocumentLoaded(cancel);
		}

		protected override void Fm()
		{
			hGE self = this;
			base.Fm();
			self.ResetEncryptionSettings();
		}

		/// <summary>
		/// flm is nulled before ResetEncryptionSettings, because its h(null) call reads flm.
		/// </summary>
		public hGE(object owner, object context)
			: base(owner, context)
		{
			hGE self = this;
			
			if (owner is hGb)
				K = (hGb) owner;
			
			hmF.M();
			flm = null;
			self.ResetEncryptionSettings();
			hdz.P().A();
		}

		public override void Ft()
		{
			object obj = flm;
			YF.Y(ref obj);
			flm = (hdI) obj;
			base.Ft();
		}

		/// <summary>
		/// C is reset through YF.X() first, so output bytes from an earlier run are not left behind
		/// if this one fails.
		/// </summary>
		[Yw("Encrypt")]
		public void j()
		{
			hGE self = this;
			SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = null;
			SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = null;
			bool success = false;
			
			C = YF.X();
			
			try
			{
				// r sits outside the inner try: a file that fails to load or is rejected never
				// reaches L, since r performs its own cleanup.
				self.r();
				
				try
				{
					base.A();
					int mode;
					if (flm == null)
					
						mode = 1;
					
					else
						mode = 2;
					
					if (mode == 1)
					{
						// Encrypt with password
						
						passwordHandler = new SBPDFSecurity.TElPDFPasswordSecurityHandler();
						flc.EncryptionHandler = passwordHandler;
					}
					else
					{
						// Encrypt with certificate
						
						publicKeyHandler = new SBPDFSecurity.TElPDFPublicKeySecurityHandler();
						flc.EncryptionHandler = publicKeyHandler;
					}
					
					// Algorithm and metadata settings are applied before the handler-specific
					// values, so the revision override below is set after them.
					self.ApplyEncryptionSettings(flc.EncryptionHandler);
					
					if (passwordHandler != null)
					{
						// Revision 6 is forced only for the reset-default code 28679 with
						// HardenedKeyGeneration on; other combinations leave the revision
						// unchanged.
						if ((this.E == 28679) && flj)
							
							passwordHandler.RevisionNumber = 6;
						
						passwordHandler.UserPassword = t;
						passwordHandler.OwnerPassword = fll;
						hGc.f(flk, passwordHandler.Permissions);
					}
					else if (publicKeyHandler != null)
					{
						// One recipient group carries the single certificate and the permissions;
						// with no EncryptionHandlerName, the handler is named Adobe.PPKLite.
						int group = publicKeyHandler.AddRecipientGroup();
						
						if (flm != null)
							publicKeyHandler[group].AddRecipient(flm.Xy());
						
						hGc.f(flk, publicKeyHandler[group].Permissions);
						
						if (! YF.f(fli))
							publicKeyHandler.CustomName = fli;
						else
							publicKeyHandler.CustomName = "Adobe.PPKLite";
					}
					
					// success turns true only after Encrypt returns, so L saves only for a
					// completed run.
					flc.Encrypt();
					success = true;
				}
				finally
				{
					self.L(success);
					object obj = passwordHandler;
					YF.Y(ref obj);
					passwordHandler = (SBPDFSecurity.TElPDFPasswordSecurityHandler) obj;
					obj = publicKeyHandler;
					YF.Y(ref obj);
					publicKeyHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler) obj;
				}
			}
			catch (YL)
			{
				// YL exceptions propagate unchanged; any other exception goes to LE.M with the
				// text Operation failed.
				throw;
			}
			catch (Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Descriptor returned by FJ: the single static instance R reports the type and builds new
		/// hGE objects for an owner and context.
		/// </summary>
		public class XA : hGx.XO
		{
			internal static readonly hGE.XA R;

			public XA()
				: base()
			{
			}

			public override System.Type Fz()
			{
				return typeof(hGE);
			}

			public override object s(object owner, object context)
			{
				return new hGE(owner, context);
			}

			static XA()
			{
				R = new hGE.XA();
			}
		}

		public override Yx.Ah FJ()
		{
			return hGE.XA.R;
		}
		
		/// <summary>
		/// The same algorithm and key size go to both streams and strings. For example, E = 28673
		/// with n = 128 sets 128 bits on both, and any other E sets 0.
		/// </summary>
		private void ApplyEncryptionSettings(SBPDF.TElPDFSecurityHandler handler)
		{
			int keyBits;
			if (this.E == 28673)
			
				keyBits = this.n;
			
			else
				keyBits = 0;
			
			handler.StreamEncryptionAlgorithm = this.E;
			
			handler.StringEncryptionAlgorithm = this.E;
			
			handler.StreamEncryptionKeyBits = keyBits;
			
			handler.StringEncryptionKeyBits = keyBits;
			
			handler.EncryptMetadata = s;
		}
	}
}
