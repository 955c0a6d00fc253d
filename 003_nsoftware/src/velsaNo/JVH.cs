/*
 * Encrypts a PDF with a password handler or, when a certificate is set, with a public-key handler.
 * Settings live in fields that ResetDefaults fills. They are changed through the accessor pairs or
 * through the HardenedKeyGeneration, RC4KeyBits and EncryptionHandlerName config names. The
 * Encrypt method c first calls s, which opens the input and refuses encrypted or signed files. It
 * then lets the DocumentLoaded callback cancel, builds and configures the handler and encrypts.
 * Finally M closes the document, saving only when every step before it succeeded. HM is the
 * descriptor whose p creates instances.
 */
using SBPDF;
using SBPDFCore;
using SBPDFSecurity;
using System;

namespace velsaNo
{
	[aU("PDFEncryptor", 2053, "")]
	public class JVH : JVe
	{
		/// <summary>
		/// Taken from the owner in the constructor when the owner implements IPDFEncryptorEvents;
		/// kk reaches FireDocumentLoaded only through it, so with no sink loading is never
		/// cancelled.
		/// </summary>
		protected IPDFEncryptorEvents J;

		/// <summary>
		/// Algorithm code set on both stream and string encryption; 29956 is the code e and o map
		/// to and from the text AES256-GCM, other values are converted through JfV.
		/// </summary>
		protected int I;

		protected bool fpz;

		/// <summary>
		/// EncryptionHandlerName; becomes the public-key handler's CustomName unless aT.a holds for
		/// it, in which case Adobe.PPKLite is used.
		/// </summary>
		protected string fqa;

		protected int k;

		protected bool V;

		/// <summary>
		/// Permissions value passed through JVr.q into the permissions of the password handler or
		/// of the recipient group.
		/// </summary>
		protected int fqb;

		protected string fqc;

		protected string fqd;

		/// <summary>
		/// Recipient certificate; when it is not null, c chooses the public-key handler instead of
		/// the password handler.
		/// </summary>
		protected JJP L;

		/// <summary>
		/// Runs from the constructor and from xN, so both start from the same values: algorithm
		/// 28679, metadata encrypted, 128 key bits, hardened key generation on, empty names and
		/// passwords, permissions 0.
		/// </summary>
		private void ResetDefaults()
		{
			this.I = 28679;
			this.fpz = true;
			this.k = 128;
			this.V = true;
			this.fqa = "";
			this.fqc = "";
			this.fqd = "";
			this.X(null);
			this.fqb = 0;
		}

		/// <summary>
		/// Builds the input stream fpr through JVr.p from the input fields, TempPath and the
		/// temporary path list, then opens it; both the document and its file object send temporary
		/// stream requests to p in JVe.
		/// </summary>
		protected void s()
		{
			this.fpr = JVr.p(this.y, this.fpu, this.fpw, this.B, this.fpy);
			this.fpq = new TElPDFDocument();
			object released;
			try
			{
				this.fpq.OwnActivatedSecurityHandlers = true;
				this.fpq.OnCreateTemporaryStream += new
					TSBPDFCreateTemporaryStreamEvent(this.p);
				this.fpq.PDFFile.OnCreateTemporaryStream += new
					TSBPDFCreateTemporaryStreamEvent(this.p);
				this.U(0, "PDFEncryptor.BeforeOpenDocument.PDFDocument", this.fpq);
				this.fpq.Open(this.fpr);
				this.U(0, "PDFEncryptor.AfterOpenDocument.PDFDocument", this.fpq);
			}
			catch (Exception ex)
			{
				// A load failure releases the document and the input stream without saving and
				// hands the temporary path list to JVr.qr before zq.Ep receives the exception.
				released = this.fpq;
				aT.j(ref released);
				this.fpq = (TElPDFDocument)released;
				this.L(false);
				JVr.qr(this.fpy);
				zq.Ep(ex, "Failed to load the file");
			}
			// Each rejection repeats the load-failure cleanup before reporting its own error code.
			if (this.fpq.Encrypted)
			{
				released = this.fpq;
				aT.j(ref released);
				this.fpq = (TElPDFDocument)released;
				this.L(false);
				JVr.qr(this.fpy);
				aT.Ed(26214402, "Cannot encrypt already encrypted file");
			}
			if (this.fpq.Signed)
			{
				released = this.fpq;
				aT.j(ref released);
				this.fpq = (TElPDFDocument)released;
				this.L(false);
				JVr.qr(this.fpy);
				aT.Ed(26214407, "Cannot encrypt a signed file");
			}
		}

		/// <summary>
		/// A failing Close turns save to false, so the finally block calls L(false) and no output
		/// bytes are captured; the temporary path list goes to JVr.qr either way.
		/// </summary>
		protected void M(bool save)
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
				this.L(save);
				JVr.qr(this.fpy);
			}
		}

		/// <summary>
		/// Returns AES256-GCM for 29956 and otherwise the name JfV.kc gives for I.
		/// </summary>
		public string e()
		{
			if (this.I == 29956)
			{
				return "AES256-GCM";
			}
			return JfV.kc(this.I);
		}

		/// <summary>
		/// Both the AES256-GCM and the AES256_GCM spellings map to 29956; any other name is
		/// converted by JfV.kQ.
		/// </summary>
		public void o(string algorithm)
		{
			if (!global::SBStrUtils.__Global.
				StringEquals(algorithm, "AES256-GCM", true) &&
				!global::SBStrUtils.__Global.
				StringEquals(algorithm, "AES256_GCM", true))
			{
				this.I = JfV.kQ(algorithm);
				return;
			}
			this.I = 29956;
		}

		public bool P()
		{
			return this.fpz;
		}

		public void b(bool value)
		{
			this.fpz = value;
		}

		public string a()
		{
			return this.fqc;
		}

		public void P(string value)
		{
			this.fqc = value;
		}

		public string U()
		{
			return this.fqd;
		}

		public void n(string value)
		{
			this.fqd = value;
		}

		public JJP j()
		{
			return this.L;
		}

		/// <summary>
		/// The held certificate is released first; a non-null argument is then cloned into a new
		/// JJP rather than stored by reference.
		/// </summary>
		public void X(JJP certificate)
		{
			object released = this.L;
			aT.j(ref released);
			this.L = (JJP)released;
			if (zq.ka(certificate))
			{
				this.L = new JJP();
				certificate.sT().Clone(this.L.sT(), false);
			}
		}

		public int M()
		{
			return this.fqb;
		}

		public void R(int value)
		{
			this.fqb = value;
		}

		/// <summary>
		/// Values of the three encryptor names are formatted through the xT descriptor; any other
		/// name is answered by JVe.
		/// </summary>
		protected override string EQ(string name)
		{
			if (aT.EW(name, "HardenedKeyGeneration"))
			{
				return this.xT().xA(this.V);
			}
			else if (aT.EW(name, "RC4KeyBits"))
			{
				return this.xT().xA((long)this.k);
			}
			else if (aT.EW(name, "EncryptionHandlerName"))
			{
				return this.xT().xA(this.fqa);
			}
			return base.EQ(name);
		}

		/// <summary>
		/// Boolean and integer text is parsed through the descriptor's q and K;
		/// EncryptionHandlerName is stored as given.
		/// </summary>
		protected override void S(string name, string value)
		{
			if (aT.EW(name, "HardenedKeyGeneration"))
			{
				this.V = this.xT().q(value);
				return;
			}
			else if (aT.EW(name, "RC4KeyBits"))
			{
				this.k = this.xT().K(value);
				return;
			}
			else if (aT.EW(name, "EncryptionHandlerName"))
			{
				this.fqa = value;
				return;
			}
			else
			{
				base.S(name, value);
			}
		}

		protected override void kk(bool[] cancel)
		{
			if (this.J != null)
			{
				this.J.FireDocumentLoaded(cancel);
			}
		}

		protected override void xN()
		{
			base.xN();
			this.ResetDefaults();
		}

		public JVH(object owner, object context)
			: base(owner, context)
		{
			if (owner is IPDFEncryptorEvents)
			{
				this.J = (IPDFEncryptorEvents)owner;
			}
			JTa.uT();
			this.L = null;
			this.ResetDefaults();
			Jfd.e().X();
		}

		public override void xC()
		{
			object released = this.L;
			aT.j(ref released);
			this.L = (JJP)released;
			base.xC();
		}

		[ae("Encrypt")]
		public void c()
		{
			TElPDFPasswordSecurityHandler passwordHandler = null;
			TElPDFPublicKeySecurityHandler publicKeyHandler =
				null;
			bool saved = false;
			// fpx is reset at the start, because L only writes it when saving, so a failed run
			// cannot leave output from an earlier one.
			this.fpx = aT.P();
			try
			{
				this.s();
				try
				{
					// Runs the DocumentLoaded check; cancelling here skips encryption, and the
					// finally block then closes without saving.
					base.P();
					int handlerKind;
					// A certificate selects the public-key handler (kind 2); without one,
					// passwords are used (kind 1).
					if (this.L == null)
					{
						handlerKind = 1;
					}
					else
					{
						handlerKind = 2;
					}
					if (handlerKind == 1)
					{
						passwordHandler =
							new TElPDFPasswordSecurityHandler();
						this.fpq.EncryptionHandler =
							passwordHandler;
					}
					else
					{
						publicKeyHandler =
							new TElPDFPublicKeySecurityHandler();
						this.fpq.EncryptionHandler =
							publicKeyHandler;
					}
					// Algorithm, key bits and the metadata flag are applied before the
					// handler-specific settings below.
					this.ApplyEncryptionSettings(this.fpq.EncryptionHandler);
					if (zq.ka(passwordHandler))
					{
						if (this.I == 28679 && this.V)
						{
							passwordHandler.RevisionNumber = 6;
						}
						passwordHandler.UserPassword =
							this.fqc;
						passwordHandler.OwnerPassword =
							this.fqd;
						JVr.q(this.fqb,
							passwordHandler.Permissions);
					}
					else if (zq.ka(publicKeyHandler))
					{
						// One recipient group is added; the certificate becomes its recipient and
						// the permissions are set on that group.
						int groupIndex =
							publicKeyHandler.AddRecipientGroup();
						if (zq.ka(this.L))
						{
							publicKeyHandler[groupIndex].AddRecipient(
								this.L.sT());
						}
						JVr.q(this.fqb,
							publicKeyHandler[groupIndex].Permissions);
						if (!aT.a(this.fqa))
						{
							publicKeyHandler.CustomName =
								this.fqa;
						}
						else
						{
							publicKeyHandler.CustomName =
								"Adobe.PPKLite";
						}
					}
					// saved becomes true only after Encrypt returns, so M saves only a fully
					// encrypted document.
					this.fpq.Encrypt();
					saved = true;
				}
				finally
				{
					// The handlers are released only after M has closed the document that used
					// them.
					this.M(saved);
					object released = passwordHandler;
					aT.j(ref released);
					passwordHandler = (TElPDFPasswordSecurityHandler)released;
					released = publicKeyHandler;
					aT.j(ref released);
					publicKeyHandler = (TElPDFPublicKeySecurityHandler)released;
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

		public override aN.sd xT()
		{
			return JVH.HM.C;
		}

		/// <summary>
		/// Example: with I = 28673 and k = 40, streams and strings get 40 key bits; any other I,
		/// such as the default 28679, gives 0.
		/// </summary>
		private void ApplyEncryptionSettings(TElPDFSecurityHandler handler)
		{
			int keyBits;
			if (this.I == 28673)
			{
				keyBits = this.k;
			}
			else
			{
				keyBits = 0;
			}
			handler.StreamEncryptionAlgorithm = this.I;
			handler.StringEncryptionAlgorithm = this.I;
			handler.StreamEncryptionKeyBits = keyBits;
			handler.StringEncryptionKeyBits = keyBits;
			handler.EncryptMetadata = this.fpz;
		}

		/// <summary>
		/// Descriptor returned by xT; the static instance C is shared, and p builds a JVH for an
		/// owner and context.
		/// </summary>
		public class HM : JVe.Hr
		{
			internal static readonly JVH.HM C;

			public HM()
			{
			}

			static HM()
			{
				C = new JVH.HM();
			}

			public override Type xH()
			{
				return typeof(JVH);
			}

			public override object p(object owner, object context)
			{
				return new JVH(owner, context);
			}
		}
	}
}
