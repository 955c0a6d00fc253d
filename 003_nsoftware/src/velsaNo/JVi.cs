using SBBaseClasses;
using SBCustomCertStorage;
using SBPDF;
using SBPDFCore;
using SBPDFSecurity;
using SBPKCS7Utils;
using System;

namespace velsaNo
{
	[aU("PDFDecryptor", 2054, "")]
	public class JVi : JVe
	{
		/// <summary>
		/// Taken from the owner when it implements IPDFDecryptorEvents; all three events are
		/// skipped when it is null.
		/// </summary>
		protected IPDFDecryptorEvents fqe;

		protected Jfe fqf;

		/// <summary>
		/// Password tried first as owner and then as user password; an Encrypted handler may change
		/// it through e between attempts.
		/// </summary>
		protected string fqg;

		protected JJP L;

		protected TElCustomCertStorage fqh;

		/// <summary>
		/// Releases the storage and certificate only when present and clears fqf through its I.
		/// </summary>
		private void ResetDefaults()
		{
			this.fqg = "";
			object released;
			if (this.fqh != null)
			{
				released = this.fqh;
				aT.j(ref released);
				this.fqh = (TElCustomCertStorage)released;
			}
			if (this.L != null)
			{
				released = this.L;
				aT.j(ref released);
				this.L = (JJP)released;
			}
			this.fqf.I();
		}

		protected override void kk(bool[] cancel)
		{
			if (this.fqe != null)
			{
				this.fqe.FireDocumentLoaded(cancel);
			}
		}

		protected override void EQ(string eventId, string eventParam)
		{
			if (this.fqe != null)
			{
				this.fqe.FireNotification(eventId, eventParam);
			}
		}

		protected void S(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] skipThis)
		{
			if (this.fqe != null)
			{
				this.fqe.FireEncrypted(certUsed, issuerRDN, serialNumber, subjectKeyID, needCredential, skipThis);
			}
		}

		/// <summary>
		/// Handler for OnDecryptionInfoNeeded during Open: records the handler, then supplies
		/// credentials.
		/// </summary>
		protected void f(object sender)
		{
			this.j();
			this.I();
		}

		/// <summary>
		/// A document already decrypted while opening only has its handler and permissions
		/// recorded; an encrypted one gets credentials and Decrypt first; with neither flag nothing
		/// happens.
		/// </summary>
		protected void o()
		{
			if (!zq.ka(this.fpq))
			{
				return;
			}
			if (this.fpq.Decrypted)
			{
				this.j();
				this.q();
				return;
			}
			if (this.fpq.Encrypted)
			{
				this.j();
				this.I();
				this.fpq.Decrypt();
				this.q();
			}
		}

		protected void I()
		{
			this.fps.b(this.fpq.EncryptionHandler);

			TElPDFPasswordSecurityHandler passwordHandler;
			bool valid;
			bool[] cancelHolder;
			bool cancel;

			// The owner password is tried first; only if it fails is the same string tried as the
			// user password.
			if (this.fpq.EncryptionHandler is TElPDFPasswordSecurityHandler)
			{
				passwordHandler = (this.fpq.EncryptionHandler as TElPDFPasswordSecurityHandler);
				passwordHandler.OwnerPassword = this.fqg;
				if (passwordHandler.IsOwnerPasswordValid())
				{
					valid = true;
				}
				else
				{
					passwordHandler.UserPassword = this.fqg;
					valid = passwordHandler.IsUserPasswordValid();
				}
				// A valid stored password still fires the event once, with needCredential and
				// cancel both false.
				if (valid)
				{
					cancelHolder = aT.qg(false);
					this.S(false, "", aT.P(), aT.P(), false, cancelHolder);
				}
				else
				{
					// The holder starts true, so a handler that changes nothing leads to error
					// 26214405; to retry, it must set a new password and clear the cancel flag.
					while (!valid)
					{
						cancelHolder = aT.qg(true);
						this.S(false, "", aT.P(), aT.P(), true, cancelHolder);
						cancel = aT.qm(cancelHolder);
						passwordHandler.OwnerPassword = this.fqg;
						if (passwordHandler.IsOwnerPasswordValid())
						{
							valid = true;
						}
						else
						{
							passwordHandler.UserPassword = this.fqg;
							valid = passwordHandler.IsUserPasswordValid();
						}
						if (!valid && cancel)
							aT.Ed(26214405, "Invalid password");
					}
				}
			}
			else if (this.fpq.EncryptionHandler is TElPDFPublicKeySecurityHandler)
			{
				TElPDFPublicKeySecurityHandler publicKeyHandler = (this.fpq.EncryptionHandler as TElPDFPublicKeySecurityHandler);
				// Only the first recipient of the first group is offered and matched; no group or
				// no recipient reports 26214406.
				if (publicKeyHandler.RecipientGroupCount > 0 && publicKeyHandler[0].RecipientInfoCount > 0)
				{
					TElPKCS7Issuer issuer = publicKeyHandler[0].get_RecipientInfos(0);
					bool matched = false;
					while (true)
					{
						// A match needs a certificate with a private key that RecipientInfoMatch
						// accepts for recipient 0; checking before and after the event sets
						// needCredential from the first check and lets a certificate set by the
						// handler count.
						if (zq.ka(this.L) && zq.ka(this.L.sT()) && this.L.sT().PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, this.L.sT()))
						{
							matched = true;
						}
						cancelHolder = aT.qg(true);
						this.S(true, issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, !matched, cancelHolder);
						cancel = aT.qm(cancelHolder);
						if (zq.ka(this.L) && zq.ka(this.L.sT()) && this.L.sT().PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, this.L.sT()))
						{
							matched = true;
						}
						if (matched)
						{
							break;
						}
						// A handler that leaves cancel true without a matching certificate gets
						// error 26214406; otherwise the event fires again.
						if (cancel)
							aT.Ed(26214406, "Failed to decrypt the file");
					}
					// A new memory storage holding only L's certificate becomes the handler's
					// CertStorage, replacing any earlier storage.
					object released = this.fqh;
					aT.j(ref released);
					this.fqh = (TElCustomCertStorage)released;
					this.fqh = new TElMemoryCertStorage((TSBComponentBase)null);
					if (zq.ka(this.L))
					{
						this.fqh.Add(this.L.sT(), true);
					}
					publicKeyHandler.CertStorage = this.fqh;
					return;
				}
				aT.Ed(26214406, "Failed to decrypt the file");
			}
		}

		protected void j()
		{
			this.fps.b(this.fpq.EncryptionHandler);
		}

		/// <summary>
		/// Only public-key handlers with a recipient group set fps.r here, from group 0's
		/// permissions through JVr.qw.
		/// </summary>
		protected void q()
		{
			if (!this.fpq.Encrypted && !this.fpq.Decrypted)
			{
				return;
			}
			if (this.fpq.EncryptionHandler is TElPDFPublicKeySecurityHandler)
			{
				TElPDFPublicKeySecurityHandler publicKeyHandler =
					this.fpq.EncryptionHandler
					as TElPDFPublicKeySecurityHandler;
				if (publicKeyHandler.RecipientGroupCount > 0)
				{
					this.fps.r =
						JVr.qw(publicKeyHandler[0].Permissions);
				}
			}
		}

		protected void h()
		{
			// Setting both an output file name and an output stream gives error 1048578 before
			// anything is opened.
			if (!aT.a(this.U()) && this.e() != null)
			{
				aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
			}
			this.fpr = JVr.p(this.y, this.fpu, this.fpw, this.B, this.fpy);
			this.fpq = new TElPDFDocument();
			object released;
			try
			{
				this.fpq.OwnActivatedSecurityHandlers = true;
				this.fpq.OnDecryptionInfoNeeded += new TSBPDFDecryptionInfoNeededEvent(this.f);
				this.fpq.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.p);
				this.fpq.PDFFile.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.p);
				this.U(0, "PDFDecryptor.BeforeOpenDocument.PDFDocument", this.fpq);
				this.fpq.Open(this.fpr);
				this.U(0, "PDFDecryptor.AfterOpenDocument.PDFDocument", this.fpq);
			}
			catch (Exception ex)
			{
				released = this.fpq;
				aT.j(ref released);
				this.fpq = (TElPDFDocument)released;
				this.L(false);
				released = this.fqh;
				aT.j(ref released);
				this.fqh = (TElCustomCertStorage)released;
				JVr.qr(this.fpy);
				zq.Ep(ex, "Failed to load the file");
			}
			// A file that is neither encrypted nor decrypted is released along with fqh and
			// reported with 26214403.
			if (!this.fpq.Encrypted && !this.fpq.Decrypted)
			{
				released = this.fpq;
				aT.j(ref released);
				this.fpq = (TElPDFDocument)released;
				released = this.fqh;
				aT.j(ref released);
				this.fqh = (TElCustomCertStorage)released;
				this.L(false);
				JVr.qr(this.fpy);
				aT.Ed(26214403, "The file is not encrypted");
			}
		}

		/// <summary>
		/// A failed Close clears save, so L captures no output; fqh is released along with the
		/// document.
		/// </summary>
		protected void s(bool save)
		{
			try
			{
				this.fpq.Close(save);
			}
			catch (Exception ex)
			{
				save = false;
				zq.Ep(ex, "Failed to save the file");
			}
			finally
			{
				object released = this.fpq;
				aT.j(ref released);
				this.fpq = (TElPDFDocument)released;
				released = this.fqh;
				aT.j(ref released);
				this.fqh = (TElCustomCertStorage)released;
				this.L(save);
				JVr.qr(this.fpy);
			}
		}

		public string M()
		{
			return this.fqg;
		}

		public void e(string password)
		{
			this.fqg = password;
		}

		public JJP G()
		{
			return this.L;
		}

		/// <summary>
		/// The certificate is cloned into a new JJP, with true as Clone's second argument, rather
		/// than stored by reference.
		/// </summary>
		public void P(JJP certificate)
		{
			object released = this.L;
			aT.j(ref released);
			this.L = (JJP)released;
			if (zq.ka(certificate))
			{
				this.L = new JJP();
				certificate.sT().Clone(this.L.sT(), true);
			}
		}

		public Jfe a()
		{
			return this.fqf;
		}

		/// <summary>
		/// These values describe the opened file's handler as recorded in fps; JVi has no matching
		/// S override, so setting these names is left to the base.
		/// </summary>
		protected override string EQ(string name)
		{
			if (aT.EW(name, "HardenedKeyGeneration"))
			{
				return this.xT().xA(this.fps.q);
			}
			else if (aT.EW(name, "RC4KeyBits"))
			{
				return this.xT().xA((long)this.fps.fnk);
			}
			else if (aT.EW(name, "EncryptionHandlerName"))
			{
				return this.xT().xA(this.fps.J);
			}
			return base.EQ(name);
		}

		protected override void xN()
		{
			base.xN();
			this.ResetDefaults();
		}

		public JVi(object owner, object context)
			: base(owner, context)
		{
			if (owner is IPDFDecryptorEvents)
			{
				this.fqe = (IPDFDecryptorEvents)owner;
			}
			// fqf is created here because ResetDefaults calls fqf.I, so it must exist before a
			// reset.
			this.fqf = new Jfe();
			this.fqh = null;
			this.L = null;
			JTa.uT();
			Jfd.e().X();
		}

		public override void xC()
		{
			object released = this.L;
			aT.j(ref released);
			this.L = (JJP)released;
			released = this.fqh;
			aT.j(ref released);
			this.fqh = (TElCustomCertStorage)released;
			released = this.fqf;
			aT.j(ref released);
			this.fqf = (Jfe)released;
			base.xC();
		}

		[ae("Decrypt")]
		public void X()
		{
			bool saved = false;
			this.fpx = aT.P();
			// h runs before the try, so load failures are cleaned up by h itself; saved is set
			// only after decryption and the DocumentLoaded check succeed.
			this.h();
			try
			{
				this.o();
				this.P();
				saved = true;
			}
			finally
			{
				this.s(saved);
			}
		}

		public override aN.sd xT()
		{
			return JVi.Hk.a;
		}

		/// <summary>
		/// Descriptor for JVi; the shared instance a is returned by xT, and p creates new
		/// instances.
		/// </summary>
		public class Hk : JVe.Hr
		{
			internal static readonly JVi.Hk a;

			public Hk()
			{
			}

			public override Type xH()
			{
				return typeof(JVi);
			}

			static Hk()
			{
				a = new JVi.Hk();
			}

			public override object p(object owner, object context)
			{
				return new JVi(owner, context);
			}
		}
	}
}
