/*
 * Verifies the signatures of an ASiC container and can then extract its files or remove its
 * signatures. V opens the container through the base steps, raises the container-loaded event, and
 * then calls A to extract files according to the extraction mode in fne. b removes signatures in
 * one of two ways: J works on a document that is already open, and h runs V's opening steps first.
 * The override methods pass base notifications on to the event sink q. aF and m read and write
 * named configuration settings.
 */
using System;
using SBArcZip;
using SBASiCContainer;
using SBStringList;

namespace sbx220k
{
	[II("ASiCVerifier", 8194, "")]
	public class bVX : bVq
	{
		/// <summary>
		/// Event sink. It stays null unless the component implements IASiCVerifierEvents, and every
		/// Fire call checks it first.
		/// </summary>
		protected IASiCVerifierEvents q;
		/// <summary>
		/// Extraction mode, always 0 to 3. 0 extracts nothing, 1 extracts every file, 2 extracts
		/// files listed by any signature, and 3 extracts files listed by a signature whose G is 0.
		/// </summary>
		protected int fne;
		protected string fnf;

		protected override TElASiCContainer TT()
		{
			// The extraction events r and g are attached to each container the base builds, so
			// extraction by A reaches them.
			TElASiCContainer container = base.TT();
			container.OnExtractionStart += r;
			container.OnExtractionFinished += g;
			return container;
		}

		protected override void TR()
		{
		}

		/// <summary>
		/// Collects the files named by each signature, then walks the archive directory and
		/// extracts the files that the current mode allows.
		/// </summary>
		protected void A()
		{
			bVX verifier = this;
			if (fne != 0)
			{
				TElStringList signedFiles = new TElStringList();
				TElStringList validFiles = new TElStringList();
				// fmh is false only while extraction runs. The finally block sets it back to true
				// even when Extract throws.
				fmh = false;
				try
				{
					int lastSignature = verifier.RP().get_Count() - 1;
					for (int signatureIndex = 0; signatureIndex <= lastSignature; signatureIndex++)
					{
						int lastFile = verifier.RP().L(signatureIndex).fla.Count - 1;
						for (int fileIndex = 0; fileIndex <= lastFile; fileIndex++)
						{
							// Each file is recorded once, so its validity comes from the first
							// signature that lists it. Example: if a.txt is in signature 0 with
							// G=1 and in signature 1 with G=0, it lands in signedFiles but never
							// in validFiles.
							if (signedFiles.IndexOf(verifier.RP().L(signatureIndex).fla[fileIndex]) < 0)
							{
								signedFiles.Add(verifier.RP().L(signatureIndex).fla[fileIndex]);
								if (verifier.RP().L(signatureIndex).G == 0)
									validFiles.Add(verifier.RP().L(signatureIndex).fla[fileIndex]);
							}
						}
					}

					int lastEntry = fls.Directory.EntriesCount - 1;
					for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
					{
						TElZipArchiveDirectoryEntry entry = fls.Directory[entryIndex];
						// Directories and the "mimetype" entry are skipped in every mode.
						if (!entry.IsDirectory && !SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype"))
						{
							if (fne == 1
								|| (fne == 2 && signedFiles.IndexOf(entry.FileName) >= 0)
								|| (fne == 3 && validFiles.IndexOf(entry.FileName) >= 0))
							{
								// Files are extracted into the path held in fma, which the
								// constructor sets to "".
								fls.Extract(entry, fma);
							}
						}
					}
				}
				finally
				{
					fmh = true;
					// The lists go through an object temporary because jV.p takes its ref argument
					// as object.
					object list = signedFiles;
					jV.p(ref list);
					signedFiles = (TElStringList)list;
					list = validFiles;
					jV.p(ref list);
					validFiles = (TElStringList)list;
				}
			}
		}

		/// <summary>
		/// Removes signatures from a document that is already open. Index -1 or below removes all
		/// of them and also clears K and fmo.
		/// </summary>
		protected void J(int index)
		{
			bVX verifier = this;
			if (!fmd)
				jV.n(1048579, "The document is not opened");
			if (K.get_Count() == 0)
				jV.n(16777224, "The document is not signed");
			// The bounds check applies only to a non-negative index, because a negative index
			// means all signatures.
			if (index >= 0 && K.get_Count() <= index)
				jV.n(1048577, "Index out of bounds");
			try
			{
				if (index >= 0)
				{
					verifier.t(index);
				}
				else
				{
					fls.DeleteAllSignatures();
					K.Clear();
					fmo.Clear();
				}
			}
			catch (jP)
			{
				// jP errors are rethrown unchanged, while any other exception is passed to Hf.dK.
				throw;
			}
			catch (Exception ex)
			{
				Hf.dK(ex);
			}
		}

		/// <summary>
		/// Removes signatures from a document that is not open. It repeats V's opening sequence,
		/// checks the index against the loaded signatures, removes them, and then calls t(fls,
		/// true). The finally block calls W(true), where V calls W(false).
		/// </summary>
		protected void h(int index)
		{
			bVX verifier = this;
			try
			{
				flz = jV.A();
				fmg = false;
				verifier.Tj();
				try
				{
					verifier.TQ();
					verifier.TU();
					if (fmk && K.get_Count() > 0)
						verifier.TG();
					Tx();
					verifier.A();
					if (K.get_Count() == 0)
						jV.n(16777224, "The document is not signed");
					if (index >= 0 && K.get_Count() <= index)
						jV.n(1048577, "Index out of bounds");
					if (index >= 0)
						verifier.t(index);
					else
						fls.DeleteAllSignatures();
					verifier.t(fls, true);
				}
				finally
				{
					verifier.TS();
					verifier.W(true);
				}
			}
			catch (Exception ex)
			{
				// A failure at any step leaves fmg false.
				fmg = false;
				Hf.dK(ex);
			}
		}

		protected override void z(string name, int kind, int index)
		{
		}

		protected override void H(int index, string subjectRdn, int validationResult, int validationDetails)
		{
			if (this.q != null)
				this.q.FireChainValidated(index, subjectRdn, validationResult, validationDetails);
		}

		protected override void x(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateSignature, bool[] validateChain)
		{
			if (this.q != null)
				this.q.FireSignatureFound(index, issuerRdn, serialNumber, subjectKeyId, certFound, validateSignature, validateChain);
		}

		protected override void l(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, int validationResult)
		{
			if (this.q != null)
				this.q.FireSignatureValidated(index, issuerRdn, serialNumber, subjectKeyId, validationResult);
		}

		protected override void j(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateTimestamp, bool[] validateChain)
		{
			if (this.q != null)
				this.q.FireTimestampFound(index, issuerRdn, serialNumber, subjectKeyId, certFound, validateTimestamp, validateChain);
		}

		protected override void o(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
		{
			if (this.q != null)
				this.q.FireTimestampValidated(index, issuerRdn, serialNumber, subjectKeyId, time, validationResult, chainValidationResult, chainValidationDetails);
		}

		protected override void H(int kind, byte[] body, string[] uri)
		{
			if (this.q != null)
				this.q.FireChainElementStore(kind, body, uri);
		}

		protected override void DD(int kind, string location)
		{
			if (this.q != null)
			{
				// The action value from jV.jG(0) is not read after the event, and this overload
				// passes empty certificate and CA names.
				int[] action = jV.jG(0);
				this.q.FireChainElementDownload(kind, "", "", location, action);
			}
		}

		protected override void m(string serverHost, string serverIp, bool[] accept)
		{
			if (this.q != null)
				this.q.FireTLSCertValidate(serverHost, serverIp, accept);
		}

		protected override void i(int kind, string certRdn, string caCertRdn)
		{
			if (this.q != null)
				this.q.FireChainElementNeeded(kind, certRdn, caCertRdn);
		}

		protected override void e(int kind, string certRdn, string caCertRdn, string location, int[] action)
		{
			if (this.q != null)
				this.q.FireChainElementDownload(kind, certRdn, caCertRdn, location, action);
		}

		protected override void l(string eventKind, string certRdn, string caCertRdn, int[] action)
		{
			if (this.q != null)
				this.q.FireChainValidationProgress(eventKind, certRdn, caCertRdn, action);
		}

		protected override void Do(int errorCode, string description)
		{
			if (this.q != null)
				this.q.FireError(errorCode, description);
		}

		protected override void DT(string host, bool[] abort)
		{
			if (this.q != null)
				this.q.FireTLSHandshake(host, abort);
		}

		protected override void B(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
		{
			if (this.q != null)
				this.q.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
		}

		protected override void oQ(string host)
		{
			if (this.q != null)
				this.q.FireTLSShutdown(host);
		}

		protected override void DR(string host, string caNames)
		{
			if (this.q != null)
				this.q.FireTLSCertNeeded(host, caNames);
			// This runs whether or not q is set, copying each certificate from flt's h() list into
			// flt.p().Ta().
			int lastCertificate = ((dX)flt).h().get_Count() - 1;
			for (int certificateIndex = 0; certificateIndex <= lastCertificate; certificateIndex++)
			{
				flt.p().Ta().Add((SBX509.TElX509Certificate)((dX)flt).h().b(certificateIndex).H, true);
			}
		}

		protected override void Tx()
		{
			if (this.q != null)
			{
				bool[] cancel = jV.js(false);
				this.q.FireContainerLoaded(cancel);
				// If the handler set the cancel flag, the load fails with "Cancelled by the user".
				// In V and h this happens before A, so no files are extracted.
				if (jV.jo(cancel))
					jV.n(1048582, "Cancelled by the user");
			}
		}

		protected override void H(string fileName, long modificationTime, string destinationPath, bool[] skip, string[] newDestinationPath)
		{
			if (this.q != null)
				this.q.FireFileExtractionStart(fileName, modificationTime, destinationPath, skip, newDestinationPath);
		}

		/// <summary>
		/// Returns fne when it is 1 to 3, and 0 otherwise.
		/// </summary>
		public int L()
		{
			switch (fne)
			{
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Values outside 0 to 3 raise "Unsupported extraction mode" and leave fne unchanged.
		/// </summary>
		public void A([jX("ASiCExtractionMode")] int mode)
		{
			switch (mode)
			{
				case 1:
					fne = 1;
					break;
				case 2:
					fne = 2;
					break;
				case 3:
					fne = 3;
					break;
				case 0:
					fne = 0;
					break;
				default:
					jV.n(16777220, "Unsupported extraction mode");
					break;
			}
		}

		public bool h()
		{
			return fmg;
		}

		/// <summary>
		/// Names that flt recognises are checked first. The named settings come next, and anything
		/// else goes to base.aF.
		/// </summary>
		protected override string aF(string name)
		{
			bVX verifier = this;
			if (flt.DN(name))
				return flt.Da(name);
			else if (jV.Y(name, "PolicyUNOrganization"))
				return DS().Dx(flt.LP());
			else if (jV.Y(name, "PolicyUNNumbers"))
				return DS().Dx(flt.Ln());
			else if (jV.Y(name, "PolicyExplicitText"))
				return DS().Dx(flt.LI());
			else if (jV.Y(name, "IgnoreChainValidationErrors"))
				return DS().Dx(verifier.TH());
			else if (jV.Y(name, "UseUTF8Filenames"))
				return DS().Dx(fmj);
			else if (jV.Y(name, "TempPath"))
				return DS().Dx(fmb);
			else
				return base.aF(name);
		}

		/// <summary>
		/// Only IgnoreChainValidationErrors, UseUTF8Filenames and TempPath are writable here. The
		/// policy names that aF reads fall through to flt or base.m.
		/// </summary>
		protected override void m(string name, string value)
		{
			bVX verifier = this;
			if (flt.DN(name))
				flt.aR(name, value);
			else if (jV.Y(name, "IgnoreChainValidationErrors"))
				verifier.jq(DS().DQ(value));
			else if (jV.Y(name, "UseUTF8Filenames"))
				fmj = DS().DQ(value);
			else if (jV.Y(name, "TempPath"))
				fmb = DS().Dj(value);
			else
				base.m(name, value);
		}

		/// <summary>
		/// When component is not an IASiCVerifierEvents, q stays null and every event below is skipped.
		/// </summary>
		public bVX(object component, object context) : base(component, context)
		{
			if (component is IASiCVerifierEvents)
				this.q = (IASiCVerifierEvents)component;
			fne = 0;
			fnf = "";
			fmg = false;
			fmb = "";
			fma = "";
			this.S = "";
			// With fmk true, V and h call TG whenever the container has at least one signature.
			fmk = true;
			fme = true;
		}

		public override void DG()
		{
			// K and fmo go through jV.p before base.DG runs.
			object obj = K;
			jV.p(ref obj);
			K = (bkZ)obj;
			obj = fmo;
			jV.p(ref obj);
			fmo = (dm)obj;
			base.DG();
		}

		[IZ("Verify")]
		public void V()
		{
			bVX verifier = this;
			try
			{
				flz = jV.A();
				fmg = false;
				verifier.Tj();
				try
				{
					verifier.TQ();
					verifier.TU();
					// TG is skipped when fmk is false or when no signature was found.
					if (fmk && K.get_Count() > 0)
						verifier.TG();
					Tx();
					verifier.A();
				}
				finally
				{
					verifier.TS();
					// The finally block runs TS and W even when an opening step throws, before the
					// outer catch reports the error.
					verifier.W(false);
				}
			}
			catch (Exception ex)
			{
				fmg = false;
				Hf.dK(ex);
			}
		}

		public void b(int index)
		{
			bVX verifier = this;
			// fmd decides the path: J for an open document, h otherwise.
			if (fmd)
				verifier.J(index);
			else
				verifier.h(index);
		}

		public override jW.CJ DS()
		{
			return bVX.wS.Q;
		}

		/// <summary>
		/// Factory for bVX. The single instance Q, built in the static constructor, is what DS
		/// returns, and i creates verifiers from it.
		/// </summary>
		public class wS : bVq.wd
		{
			internal static readonly bVX.wS Q;

			public wS()
			{
			}

			public override Type Dv()
			{
				return typeof(bVX);
			}

			static wS()
			{
				Q = new bVX.wS();
			}

			public override object i(object component, object context)
			{
				return new bVX(component, context);
			}

			public override void DC()
			{
				base.DC();
			}

			public override void Dy()
			{
				base.Dy();
			}
		}
	}
}
