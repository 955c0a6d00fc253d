/*
 * Decrypts a PDF. o opens the input and rejects files that are neither encrypted nor already
 * decrypted. S then activates the handler info and, for a still-encrypted file, gets credentials
 * through U and calls Decrypt; A copies public-key permissions into I. base.A fires the loaded
 * event, and A(save) closes, producing output only on success. U repeatedly raises the Encrypted
 * event to the owner until the password in h or the certificate in fln fits, or the owner leaves
 * cancel set. The library can also call f(object) through OnDecryptionInfoNeeded, which runs the
 * same Q-then-U setup.
 */
using System;

using sbx24A;
using sbx27A;

namespace sbx240G
{
	[YA("PDFDecryptor", 2054, "")]
	public class hGV : hGx
	{
		/// <summary>
		/// Set when the owner is an hGF; while null, the three event forwarders do nothing.
		/// </summary>
		protected hGF H;
		/// <summary>
		/// Created in the constructor, cleared through X() on reset, exposed by P and released in
		/// Ft.
		/// </summary>
		protected hhd F;
		/// <summary>
		/// One string serves both roles: U tries it as the owner password first, then as the user
		/// password.
		/// </summary>
		protected string h;
		/// <summary>
		/// Certificate copy made by X; U checks it for a private key and a match with recipient 0.
		/// </summary>
		protected hdI fln;
		/// <summary>
		/// In-memory store rebuilt by U around fln and assigned to the handler's CertStorage.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage q;
		
		private void ResetDecryptionSettings()
		{
			this.h = "";
			
			object obj;
			
			if (this.q != null)
			{
				obj = this.q;
				YF.Y(ref obj);
				this.q = (SBCustomCertStorage.TElCustomCertStorage) obj;
			}
			
			if (fln != null)
			{
				obj = fln;
				YF.Y(ref obj);
				fln = (hdI) obj;
			}
			
			F.X();
		}

		protected override void bO(bool[] cancel)
		{
			if (H != null)
				H.FireDocumentLoaded(cancel);
		}

		protected override void RJ(string eventId, string eventParam)
		{
			if (H != null)
				H.FireNotification(eventId, eventParam);
		}

		protected void f(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] skipThis)
		{
			if (H != null)
				H.FireEncrypted(certUsed, issuerRDN, serialNumber, subjectKeyID, needCredential, skipThis);
		}

		/// <summary>
		/// Callback for OnDecryptionInfoNeeded, registered in o: it loads the handler info and then
		/// gathers credentials through U.
		/// </summary>
		protected void f(object sender)
		{
			hGV self = this;
			self.Q();
			self.U();
		}

		/// <summary>
		/// A document already decrypted during Open only needs its handler info and permissions. An
		/// encrypted one also needs credentials from U and an explicit Decrypt. If neither flag is
		/// set, nothing happens, although o rejects that case before this point.
		/// </summary>
		protected void S()
		{
			hGV self = this;
			
			if (flc == null)
				return;
			
			if (flc.Decrypted)
			{
				self.Q();
				self.A();
			}
			else if (flc.Encrypted)
			{
				self.Q();
				self.U();
				flc.Decrypt();
				self.A();
			}
		}

		protected void U()
		{
			hGV self = this;
			
			I.f(flc.EncryptionHandler);
			
			if (flc.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler;
				bool valid;
				passwordHandler = flc.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
				// The owner password is tried first, and the same string is tried as the user
				// password only if that fails.
				passwordHandler.OwnerPassword = this.h;
				if (passwordHandler.IsOwnerPasswordValid())
					valid = true;
				else
				{
					passwordHandler.UserPassword = this.h;
					valid = passwordHandler.IsUserPasswordValid();
				}
				
				// With a valid password, Encrypted still fires once, with needCredential false and
				// no certificate data.
				if (valid)
				{
					bool[] cancel = YF.Cf(false);
					self.f(false, "", YF.X(), YF.X(), false, cancel);
				}
				else
				{
					bool[] cancel;
					bool cancelled;
					// Each round raises Encrypted with needCredential true and then retests h,
					// which the owner may change through Q(string). cancel starts true: a wrong
					// password with cancel left as is raises 26214405, while setting cancel false
					// allows another round.
					while (true)
					{
						if (valid)
							break;
						
						cancel = YF.Cf(true);
						self.f(false, "", YF.X(), YF.X(), true, cancel);
						cancelled = YF.CC(cancel);
						passwordHandler.OwnerPassword = this.h;
						if (passwordHandler.IsOwnerPasswordValid())
							valid = true;
						else
						{
							passwordHandler.UserPassword = this.h;
							valid = passwordHandler.IsUserPasswordValid();
						}
						
						if (!valid && cancelled)
							YF.A(26214405, "Invalid password");
					}
				}
			}
			else if (flc.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler;
				publicKeyHandler = flc.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				
				// Only the first recipient group and its first recipient info are consulted; a
				// file with neither is reported as undecryptable.
				if ((publicKeyHandler.RecipientGroupCount > 0) && (publicKeyHandler[0].RecipientInfoCount > 0))
				
				{
					SBPKCS7Utils.TElPKCS7Issuer recipient = publicKeyHandler[0].get_RecipientInfos(0);
					
					bool found = false;
					
					bool[] cancel;
					bool cancelled;
					while (true)
					{
						// Check if suitable certificate is available
						
						if ((fln != null) && (fln.Xy() != null) && fln.Xy().PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, fln.Xy()))
							
							found = true;
						
						cancel = YF.Cf(true);
						
						// Request certificate
						
						self.f(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, ! found, cancel);
						cancelled = YF.CC(cancel);
						
						// Re-validate user's certificate
						
						if ((fln != null) && (fln.Xy() != null) && fln.Xy().PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, fln.Xy()))
							
							found = true;
						
						if (found)
							break;
						
						// Check if user canceled the operation
						
						if (cancelled)
							YF.A(26214406, "Failed to decrypt the file");
					}
					
					// Any previous store is released, and a new in-memory store holding only fln
					// becomes the handler's CertStorage.
					object obj = this.q;
					YF.Y(ref obj);
					this.q = (SBCustomCertStorage.TElCustomCertStorage) obj;
					this.q = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
					
					if (fln != null)
						this.q.Add(fln.Xy(), true);
					
					publicKeyHandler.CertStorage = this.q;
				}
				else
					YF.A(26214406, "Failed to decrypt the file");
			}
		}

		protected void Q()
		{
			I.f(flc.EncryptionHandler);
		}

		/// <summary>
		/// For a public-key handler with at least one group, the permissions of group 0 are
		/// converted by hGc.JR into I.J; password-protected files leave I.J untouched here.
		/// </summary>
		protected void A()
		{
			if (! flc.Encrypted && ! flc.Decrypted)
				return;
			
			if (flc.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler;
				publicKeyHandler = flc.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				
				if (publicKeyHandler.RecipientGroupCount > 0)
					I.J = hGc.JR(publicKeyHandler[0].Permissions);
			}
		}

		/// <summary>
		/// The output file name (M returns W) and the output stream (j returns a) are mutually
		/// exclusive; this is checked before anything is opened.
		/// </summary>
		protected void o()
		{
			hGV self = this;
			
			if (! YF.f(self.M()) && (self.j() != null))
				YF.A(1048578, "Either output filename or output stream should be specified, but not both");
			
			// Open the specified PDF file
			
			fld = hGc.C(fle, c, flf, flg, flh);

			flc = new SBPDF.TElPDFDocument();
			
			object obj;
			
			try
			{
				flc.OwnActivatedSecurityHandlers = true;
				// All hooks are attached before Open, so they are in place for any callback raised
				// while opening.
				flc.OnDecryptionInfoNeeded += self.f;
				flc.OnCreateTemporaryStream += self.J;
				flc.PDFFile.OnCreateTemporaryStream += self.J;
				self.d(0, "PDFDecryptor.BeforeOpenDocument.PDFDocument", flc);
				flc.Open(fld);
				self.d(0, "PDFDecryptor.AfterOpenDocument.PDFDocument", flc);
			}
			catch (Exception ex)
			{
				// Failed to load the document
				
				obj = flc;
				YF.Y(ref obj);
				flc = (SBPDF.TElPDFDocument) obj;
				self.i(false);
				obj = this.q;
				YF.Y(ref obj);
				this.q = (SBCustomCertStorage.TElCustomCertStorage) obj;
				hGc.Jp(flh);
				
				LE.M(ex, "Failed to load the file");
			}
			
			// A file with neither flag set gets the same release as a load failure and is rejected
			// with 26214403.
			if (! flc.Encrypted && ! flc.Decrypted)
			{
				obj = flc;
				YF.Y(ref obj);
				flc = (SBPDF.TElPDFDocument) obj;
				obj = this.q;
				YF.Y(ref obj);
				this.q = (SBCustomCertStorage.TElCustomCertStorage) obj;
				self.i(false);
				hGc.Jp(flh);
				YF.A(26214403, "The file is not encrypted");
			}
		}

		/// <summary>
		/// A failing Close turns save off; the finally releases the document and the cert store
		/// whatever happens.
		/// </summary>
		protected void A(bool save)
		{
			hGV self = this;
			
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
				obj = this.q;
				YF.Y(ref obj);
				this.q = (SBCustomCertStorage.TElCustomCertStorage) obj;
				self.i(save);
				hGc.Jp(flh);
			}
		}

		public string r()
		{
			return this.h;
		}

		public void Q(string value)
		{
			this.h = value;
		}

		public hdI i()
		{
			return fln;
		}

		public void X(hdI value)
		{
			object obj = fln;
			YF.Y(ref obj);
			fln = (hdI) obj;
			
			if (value != null)
			{
				fln = new hdI();
				value.Xy().Clone(fln.Xy(), true);
			}
		}

		public hhd P()
		{
			return F;
		}

		protected override string RV(string name)
		{
			if (YF.g(name, "HardenedKeyGeneration"))
				return FJ().Fp(I.fiv);
			else if (YF.g(name, "RC4KeyBits"))
				return FJ().Fp((long) I.N);
			else if (YF.g(name, "EncryptionHandlerName"))
				return FJ().Fp(I.I);
			else
				return base.RV(name);
		}

		protected override void Fm()
		{
			hGV self = this;
			base.Fm();
			self.ResetDecryptionSettings();
		}

		/// <summary>
		/// F is created here, while q and fln start null, so ResetDecryptionSettings is not needed
		/// until Fm.
		/// </summary>
		public hGV(object owner, object context)
			: base(owner, context)
		{
			if (owner is hGF)
				H = (hGF) owner;
			
			F = new hhd();
			this.q = null;
			fln = null;
			hmF.M();
			hdz.P().A();
		}

		public override void Ft()
		{
			object obj = fln;
			YF.Y(ref obj);
			fln = (hdI) obj;
			obj = this.q;
			YF.Y(ref obj);
			this.q = (SBCustomCertStorage.TElCustomCertStorage) obj;
			obj = F;
			YF.Y(ref obj);
			F = (hhd) obj;
			base.Ft();
		}

		/// <summary>
		/// o runs before the try, so a file that fails to open or is rejected never reaches A(save)
		/// and relies on o's own cleanup. success becomes true only after decryption and the loaded
		/// event, and it decides whether A saves.
		/// </summary>
		[Yw("Decrypt")]
		public void k()
		{
			hGV self = this;
			bool success = false;
			C = YF.X();
			self.o();
			
			try
			{
				self.S();
				base.A();
				success = true;
			}
			finally
			{
				self.A(success);
			}
		}

		/// <summary>
		/// Descriptor returned by FJ; the static W builds new hGV objects for an owner and context.
		/// </summary>
		public class XQ : hGx.XO
		{
			internal static readonly hGV.XQ W;

			public XQ()
				: base()
			{
			}

			public override System.Type Fz()
			{
				return typeof(hGV);
			}

			public override object s(object owner, object context)
			{
				return new hGV(owner, context);
			}

			static XQ()
			{
				W = new hGV.XQ();
			}
		}

		public override Yx.Ah FJ()
		{
			return hGV.XQ.W;
		}
	}
}
