/*
 * Opens an Office document from a path, a stream or the result of Hf.Y(dsz), loads its signatures
 * into per-signature and per-part records, validates them, and on close can write the result out.
 * oU must run first: it builds the working stream fik, either as an in-memory copy or as a
 * temporary copy in dtd, and then opens fij on it. L walks fij's signature handlers in order,
 * adding one bfu per handler to dvm and one bfd per signed part to fim. h then calls oF for each
 * handler to validate it against those records, and oG closes fij and, through oQ, writes output
 * and removes the temporary file. Most methods branch on the concrete handler type: three
 * XML-based handler families and the binary CryptoAPI handler.
 */
using System;
using SBX509;
using SBUtils;
using SBConstants;
using SBRDN;
using SBCustomCertStorage;
using SBCRLStorage;
using System.IO;

namespace sbx220k
{
  /// <summary>
  /// Wraps one TElOfficeDocument at a time; fij, fik and fil are set up together by oU and torn
  /// down together by oG or by oU's own failure paths.
  /// </summary>
  public class bfN: GN
	{
		/// <summary>
		/// Document opened by oU on fik; it goes through jV.p on load failure, on a failed Signable
		/// check, in oG and in DG.
		/// </summary>
		protected SBOffice.TElOfficeDocument fij;
		/// <summary>
		/// Working stream the document reads from: a MemoryStream copy, the stream from Hf.q(fil)
		/// or Hf.V(fil) for a temporary file, or Hf.Y(dsz) directly; oQ passes it to Hf.q when
		/// output is saved.
		/// </summary>
		protected System.IO.Stream fik;
		/// <summary>
		/// Path of the temporary working file, or "" when working in memory; oU resets it before
		/// each open so oQ never deletes a file left from an earlier open.
		/// </summary>
		protected string fil;
		/// <summary>
		/// Flat list of signed-part records for all signatures, appended by L in handler order, so
		/// the parts of one handler sit next to each other; oF relies on that adjacency.
		/// </summary>
		protected bfG fim;

		/// <summary>
		/// Finds a path in dtd that does not exist yet, by taking the base name with its extension
		/// replaced. For a dsx of "report.docx" the first candidate is "report.tmp" in dtd; if that
		/// exists, the extension becomes "tmp" followed by jV.jE(1), then jV.jE(2), and so on,
		/// until a free name is found.
		/// </summary>
		protected void A()
		{
			string FileName;
			// When jV.V(dsx) holds (as when there is no source path to reuse), the fixed name
			// "temp.tmp" is used as the base instead.
			if (!jV.V(dsx))
				FileName = SBStrUtils.__Global.SBExtractFileName(dsx);
			else
				FileName = "temp.tmp";
			fil = SBStrUtils.__Global.PathConcatenate(dtd, SBStrUtils.__Global.ReplaceExt(FileName, "tmp"));
			int i = 0;
			for (;;)
			{
				if (!System.IO.File.Exists(fil))
					break;
				i++;
				fil = SBStrUtils.__Global.PathConcatenate(dtd, SBStrUtils.__Global.ReplaceExt(FileName, "tmp" + jV.jE(i)));
			}
		}

		/// <summary>
		/// Finishes the working stream: output is produced from fik first, because fik then goes
		/// through jV.p and the temporary file it may live in is deleted. Callers pass false when
		/// the document failed to load or to close.
		/// </summary>
		protected void oQ(bool saveOutput)
		{
			if (saveOutput)
				dtc = Hf.q(fik, dta, dtb, dtd);
			object obj = fik; jV.p(ref obj); fik = (System.IO.Stream)obj;
			// Only a path set by A() is deleted; the in-memory case leaves fil as "" and skips
			// this.
			if (!jV.V(fil))
				System.IO.File.Delete(fil);
		}

		/// <summary>
		/// Builds fik from one of three sources, opens the document on it and optionally requires
		/// that it can be signed. Any failure after fik exists cleans up through oQ(false) before
		/// reporting, so no temporary file is left behind.
		/// </summary>
		protected void oU(bool checkSignable)
		{
			// Setting both dta and dtb is rejected with code 0x00100002 before any stream or
			// temporary file is created.
			if (!jV.V(dta) && dtb != null)
				jV.n(0x00100002, "Either output filename or output stream should be specified, but not both");
			fil = "";
			// Source order: path dsx first, then stream dsy, and only if dsy is null the result of
			// Hf.Y(dsz).
			if ((!jV.V(dsx)))
			{
				// jV.V(dtd) selects the in-memory copy; otherwise the copy goes to a temporary
				// file in dtd.
				if (jV.V(dtd))
				{
					System.IO.Stream sourceStream = Hf.d(dsx);
					try
					{
						fik = new System.IO.MemoryStream();
						// The whole source is copied and the copy is rewound to position 0 so that
						// Open reads from the start.
						SBStreams.__Global.CopyStream(sourceStream, fik, 0, SBStreams.__Global.StreamSize(sourceStream), false);
						SBStreams.__Global.SetStreamPosition(fik, 0);
					}
					finally
					{
						// The source stream from Hf.d goes through jV.p even if the copy fails, so
						// only the copy stays in use.
						object obj = sourceStream;
						jV.p(ref obj);
						sourceStream = (System.IO.Stream)obj;
					}
				}
				else
				{
					try
					{
						A();
						// The document works on this copy, so the file at dsx is not opened for
						// writing; overwrite is allowed because A() just chose the name.
						System.IO.File.Copy(dsx, fil, true);
					}
					catch (System.Exception _e)
					{
						Hf.b(_e, "Failed to create a temporary file");
					}
					// Hf.q(fil) is called after the try, so it also runs after Hf.b has handled a
					// failed copy.
					fik = Hf.q(fil);
				}
			}
			else
			{
				if (dsy == null)
					fik = Hf.Y(dsz);
				else
				{
					if (jV.V(dtd))
					{
						fik = new System.IO.MemoryStream();
						SBStreams.__Global.CopyStream(dsy, fik, 0, SBStreams.__Global.StreamSize(dsy), true);
						SBStreams.__Global.SetStreamPosition(fik, 0);
					}
					else
					{
						try
						{
							// Only choosing the name is guarded here; creating the file and
							// copying dsy into it happen outside the try.
							A();
						}
						catch (System.Exception _e)
						{
							Hf.b(_e, "Failed to create a temporary file");
						}
						fik = Hf.V(fil);
						SBStreams.__Global.CopyStream(dsy, fik, 0, SBStreams.__Global.StreamSize(dsy), true);
						SBStreams.__Global.SetStreamPosition(fik, 0);
					}
				}
			}
			fij = new SBOffice.TElOfficeDocument();
			try
			{
				fij.Open(fik);
				// The open hook fires only after a successful Open, and before the
				// "DocumentLoaded" notification.
				d(0, dsw + ".AfterOpenDocument.OfficeDocument", fij);
				av("DocumentLoaded", "");
			}
			catch (System.Exception _e)
			{
				// On a failed Open the document is released and the stream and temporary file are
				// cleaned up without output, then the error is reported with its own message.
				object obj = fij; jV.p(ref obj); fij = (SBOffice.TElOfficeDocument)obj;
				oQ(false);
				Hf.b(_e, "Failed to load the Office file");
			}
			if (checkSignable)
			{
				// A document that opened but reports Signable false is released and cleaned up the
				// same way, then rejected with code 0x01700003.
				if (!fij.Signable)
				{
					object obj = fij; jV.p(ref obj); fij = (SBOffice.TElOfficeDocument)obj;
					oQ(false);
					jV.n(0x01700003, "The document cannot be signed");
				}
			}
		}

		/// <summary>
		/// Closes the document, which its error message treats as the save step. A failing Close
		/// turns saveOutput off, so no output is taken from a half-written stream. The finally
		/// block always releases fij and runs oQ, so the temporary file is removed on both paths.
		/// </summary>
		protected void oG(bool saveOutput)
		{
			try
			{
				try
				{
					fij.Close();
				}
				catch (System.Exception _e)
				{
					saveOutput = false;
					Hf.b(_e, "Failed to save the file");
				}
			}
			finally
			{
				object obj = fij; jV.p(ref obj); fij = (SBOffice.TElOfficeDocument)obj;
				oQ(saveOutput);
			}
		}

		/// <summary>
		/// Calls UpdateSignature for the three XML-based handler families; any other handler type,
		/// such as the binary CryptoAPI one, is left untouched.
		/// </summary>
		protected void oS(SBOffice.TElOfficeCustomSignatureHandler handler)
		{
			if ((handler as object) is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				openXmlHandler.UpdateSignature();
			}
			else
				if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				binaryXmlHandler.UpdateSignature();
			}
			else
					if ((handler as object) is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (handler as object) as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				openOfficeHandler.UpdateSignature();
			}
		}

		/// <summary>
		/// Returns the handler's XML verifier for the three XML-based families and null for any
		/// other handler type; L and oF use null to skip the XML steps.
		/// </summary>
		protected SBXMLSig.TElXMLVerifier ov(SBOffice.TElOfficeCustomSignatureHandler handler)
		{
			if ((handler as object) is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				return openXmlHandler.Verifier;
			}
			else
					if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				return binaryXmlHandler.Verifier;
			}
			else
						if ((handler as object) is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (handler as object) as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				return openOfficeHandler.Verifier;
			}
			else
				return null;
		}

		/// <summary>
		/// Same dispatch for the XAdES processor, cast to TElXAdESVerifier; handlers outside the
		/// three families give null.
		/// </summary>
		protected SBXMLAdESIntf.TElXAdESVerifier oP(SBOffice.TElOfficeCustomSignatureHandler handler)
		{
			if ((handler as object) is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				return (SBXMLAdESIntf.TElXAdESVerifier)openXmlHandler.XAdESProcessor;
			}
			else
					if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				return (SBXMLAdESIntf.TElXAdESVerifier)binaryXmlHandler.XAdESProcessor;
			}
			else
						if ((handler as object) is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (handler as object) as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				return (SBXMLAdESIntf.TElXAdESVerifier)openOfficeHandler.XAdESProcessor;
			}
			else
				return null;
		}

		/// <summary>
		/// Rebuilds all loaded signature state from fij. Each handler adds exactly one bfu to dvm,
		/// so dvm positions match handler indexes, which oF uses. The handler's parts follow as bfd
		/// records tagged with J = index. Example: handlers [OpenXML with 3 parts, CryptoAPI,
		/// OpenOffice with 2 entries] give 3 bfu entries and 5 bfd entries tagged 0, 0, 0, 2, 2.
		/// </summary>
		protected void L()
		{
			dtt.Clear();
			dtu.Clear();
			dtv.Clear();
			dvm.Clear();
			fim.Clear();
			dvp.Clear();
			// With zero handlers lastIndex is -1, so the guarded do-while below never runs and
			// only the clears and the notification happen.
			int lastIndex = fij.SignatureHandlerCount - 1;
			int index = 0;
			if (index <= lastIndex)
				do
				{
					SBOffice.TElOfficeCustomSignatureHandler handler = fij[index];
					bfu info;
					info = new bfu();
					try
					{
						SBXMLSig.TElXMLVerifier verifier;
						verifier = ov(handler);
						if (verifier != null)
							this.E(verifier, (Gd)info);
						SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
						xadesVerifier = oP(handler);
						if (xadesVerifier != null)
						{
							this.W(xadesVerifier, (Gd)info);
							this.V(xadesVerifier);
							this.p(index, xadesVerifier);
						}
						// Type-specific fields are filled after the verifier steps, so d's values,
						// such as error code 4 for invalid handlers, are the last ones written.
						this.d(handler, info);
					}
					catch (System.Exception)
					{
						// A bfu that failed while being filled is released and never added to dvm,
						// and the exception goes on to the caller.
						object obj = info; jV.p(ref obj); info = (bfu)obj;
						throw;
					}
					dvm.J(info);
					// OpenXML parts are filled with oj, binary XML entries with oQ and OpenOffice
					// entries with oU; CryptoAPI handlers add no part records.
					if ((handler as object) is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
					{
						SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
						int lastPart = openXmlHandler.SignedPartCount - 1, part = 0;
						if (part <= lastPart)
							do
							{
								bfd partInfo;
								partInfo = new bfd();
								try
								{
									partInfo.oj(openXmlHandler[part]);
									partInfo.J = index;
								}
								catch (System.Exception)
								{
									object obj = partInfo; jV.p(ref obj); partInfo = (bfd)obj;
									throw;
								}
								fim.J(partInfo);
								part++;
							}
							while (part <= lastPart);
					}
					else
						if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
					{
						SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
						int lastPart = binaryXmlHandler.SignedEntryCount - 1, part = 0;
						if (part <= lastPart)
							do
							{
								bfd partInfo;
								partInfo = new bfd();
								try
								{
									partInfo.oQ(binaryXmlHandler[part]);
									partInfo.J = index;
								}
								catch (System.Exception)
								{
									object obj = partInfo; jV.p(ref obj); partInfo = (bfd)obj;
									throw;
								}
								fim.J(partInfo);
								part++;
							}
							while (part <= lastPart);
					}
					else
							if ((handler as object) is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
					{
						SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (handler as object) as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
						int lastPart = openOfficeHandler.SignedEntryCount - 1, part = 0;
						if (part <= lastPart)
							do
							{
								bfd partInfo;
								partInfo = new bfd();
								try
								{
									partInfo.oU(openOfficeHandler[part]);
									partInfo.J = index;
								}
								catch (System.Exception)
								{
									object obj = partInfo; jV.p(ref obj); partInfo = (bfd)obj;
									throw;
								}
								fim.J(partInfo);
								part++;
							}
							while (part <= lastPart);
					}
					index++;
				}
				while (index <= lastIndex);
			// After loading, dve is false; only h sets it to true, and oF clears it again.
			dve = false;
			av("SignaturesLoaded", "");
		}

		/// <summary>
		/// Fills type-specific fields of info. J is 3 for OpenXML and invalid OpenXML handlers, 4
		/// for OpenXPS, 1 for CryptoAPI and invalid binary handlers, 2 for binary XML and 5 for
		/// OpenOffice. Invalid handlers are tested first and get A = 4 with their ErrorMessage in
		/// dsl.
		/// </summary>
		protected void d(SBOffice.TElOfficeCustomSignatureHandler handler, bfu info)
		{
			if ((handler as object) is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler)
			{
				info.J = 3;
				((Gj)info).A = 4;
				info.dsl = ((handler as object) as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
			}
			else
				if ((handler as object) is SBOffice.TElOfficeBinaryInvalidSignatureHandler)
			{
				info.J = 1;
				((Gj)info).A = 4;
				info.dsl = ((handler as object) as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
			}
			else
					if ((handler as object) is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				// Every OpenXML-based handler gets dsm; one that is neither of the two subtypes
				// below gets nothing more, and J keeps its initial value.
				info.dsm = ((handler as object) as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
				if ((handler as object) is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)
				{
					info.J = 3;
					info.fia.Assign(((handler as object) as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
					info.dsp = Zm.oW(SBXMLSec.__Global.DigestMethodToHashAlgorithm(((handler as object) as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).DigestMethod));
					info.fhy = ((handler as object) as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).IsDocumentSigned();
					info.fhz = ((handler as object) as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).IsCorePropertiesSigned();
				}
				else
						if ((handler as object) is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)
				{
					info.J = 4;
					info.dsp = Zm.oW(SBXMLSec.__Global.DigestMethodToHashAlgorithm(((handler as object) as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).DigestMethod));
					info.fhz = ((handler as object) as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsCorePropertiesSigned();
					info.fhy = ((handler as object) as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsDocumentSigned();
					// Only the OpenXPS branch sets o, from IsSignatureOriginSigned.
					info.o = ((handler as object) as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsSignatureOriginSigned();
				}
			}
			else
				if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
			{
				info.J = 1;
				info.dsm = ((handler as object) as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).SignTime;
				// The CryptoAPI branch takes SignTime directly (no ValueUTC) and is the only one
				// that sets N from an expiry time.
				info.N = ((handler as object) as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).ExpireTime;
			}
			else
					if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				info.J = 2;
				info.fia.Assign(((handler as object) as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1);
				info.dsm = ((handler as object) as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureTime.ValueUTC;
				info.dsp = Zm.oW(SBXMLSec.__Global.DigestMethodToHashAlgorithm(((handler as object) as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).DigestMethod));
			}
			else
						if ((handler as object) is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				info.J = 5;
				info.dsm = ((handler as object) as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureTime.ValueUTC;
				info.dsp = Zm.oW(SBXMLSec.__Global.DigestMethodToHashAlgorithm(((handler as object) as SBOfficeSecurity.TElOpenOfficeSignatureHandler).DigestMethod));
				info.fhy = ((handler as object) as SBOfficeSecurity.TElOpenOfficeSignatureHandler).IsDocumentSigned();
			}
		}

		/// <summary>
		/// Validates the signature at index and writes the result into its bfu and into that
		/// handler's part records. The steps are: find its first part record, pick a provisional
		/// signer from the embedded certificates, let D cancel validation, run the handler's
		/// Validate, replace the signer with the one Validate reports, and then check XAdES or the
		/// certificate chain. Any non-zero A or dsk clears dve.
		/// </summary>
		protected void oF(int index)
		{
			SBOffice.TElOfficeCustomSignatureHandler handler = fij[index];
			dvo = dvm.DR(index);
			bfu info = ((bfe)(object)dvm).V(index);
			info.oi();
			// Searches fim for the first record whose TS() equals index. In the example above,
			// oF(2) finds position 3 and later writes the statuses of entries 3 and 4.
			int partIndex = -1, lastPartIndex = fim.get_Count() - 1, i = 0;
			if (i <= lastPartIndex)
				do
				{
					if (fim.A(i).TS() == index)
					{
						partIndex = i;
						break;
					}
					i++;
				}
				while (i <= lastPartIndex);
			SBX509.TElX509Certificate signerCertificate = null;
			SBCustomCertStorage.TElCustomCertStorage certificates = null;
			if ((handler as object) is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				// Before validation, the first embedded certificate stands in as the signer so
				// that D can be given certificate details.
				if (openXmlHandler.Certificates.Count > 0)
					info.dsh = O(openXmlHandler.Certificates[0]);
				certificates = openXmlHandler.Certificates;
			}
			else
					if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = (handler as object) as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
				if (cryptoApiHandler.Certificate != null)
					info.dsh = O(cryptoApiHandler.Certificate);
				certificates = cryptoApiHandler.IntermediateCertificatesStorage;
			}
			else
						if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				if (binaryXmlHandler.Certificates.Count > 0)
					info.dsh = O(binaryXmlHandler.Certificates[0]);
				certificates = binaryXmlHandler.Certificates;
			}
			else
							if ((handler as object) is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (handler as object) as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				if (openOfficeHandler.Certificates.Count > 0)
					info.dsh = O(openOfficeHandler.Certificates[0]);
				certificates = openOfficeHandler.Certificates;
			}
			else
				return;
			if (certificates != null)
				bqR.w(certificates, dtt, false);
			if (info.dsh >= 0)
			{
				ZR certInfo = dtt.b(info.dsh);
				info.dsj = certInfo.RR();
				info.dsi = certInfo.Rb();
				((Gj)info).N = certInfo.bj();
				((Gj)info).a = certInfo.RL();
			}
			bool validate = true, validateCertificates = true;
			// The two flags travel as bool[] through jV.js and jV.jo so that D can change them.
			bool[] validateRef = jV.js(validate);
			bool[] validateCertificatesRef = jV.js(validateCertificates);
			D(index, info.TN(), info.Ta(), info.TD(), (info.oz() >= 0), validateRef, validateCertificatesRef);
			validate = jV.jo(validateRef);
			validateCertificates = jV.jo(validateCertificatesRef);
			if (!validate)
			{
				// A cancelled validation sets A to 3 when no signer certificate was found and to 1
				// otherwise, and always clears dve.
				if (info.dsh < 0)
					((Gj)info).A = 3;
				else
					((Gj)info).A = 1;
				dve = false;
				return;
			}
			d(0, dsw + ".BeforeValidateSignature.Signature", handler);
			try
			{
				oQ();
				if ((handler as object) is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
				{
					SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
					h((SBXMLAdESIntf.TElXAdESVerifier)openXmlHandler.XAdESProcessor);
					// Each handler validates against dtq as its certificate storage; the status
					// enum is mapped into A by a bkS method for that handler family.
					openXmlHandler.CertStorage = dtq;
					SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus openXmlStatus;
					openXmlStatus = openXmlHandler.Validate();
					((Gj)info).A = bkS.d(openXmlStatus);
					signerCertificate = openXmlHandler.SignerCertificate;
					int lastPart = openXmlHandler.SignedPartCount - 1, part = 0;
					if (part <= lastPart)
						do
						{
							// Part statuses are written from partIndex onward in handler order,
							// which relies on L having appended this handler's parts one after
							// another.
							fim.A(partIndex).fii = bkS.n(openXmlHandler[part].ValidationStatus);
							partIndex++;
							part++;
						}
						while (part <= lastPart);
				}
				else
						if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
				{
					SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = (handler as object) as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
					cryptoApiHandler.CertStorage = dtq;
					SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus;
					binaryStatus = cryptoApiHandler.Validate();
					((Gj)info).A = bkS.p(binaryStatus);
					signerCertificate = cryptoApiHandler.SignerCertificate;
				}
				else
							if ((handler as object) is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
				{
					SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as object) as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
					h((SBXMLAdESIntf.TElXAdESVerifier)binaryXmlHandler.XAdESProcessor);
					binaryXmlHandler.CertStorage = dtq;
					SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus;
					binaryStatus = binaryXmlHandler.Validate();
					((Gj)info).A = bkS.p(binaryStatus);
					signerCertificate = binaryXmlHandler.SignerCertificate;
					int lastPart = binaryXmlHandler.SignedEntryCount - 1, part = 0;
					if (part <= lastPart)
						do
						{
							fim.A(partIndex).fii = bkS.f(binaryXmlHandler[part].ValidationStatus);
							partIndex++;
							part++;
						}
						while (part <= lastPart);
				}
				else
								if ((handler as object) is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
				{
					SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (handler as object) as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
					h((SBXMLAdESIntf.TElXAdESVerifier)openOfficeHandler.XAdESProcessor);
					openOfficeHandler.CertStorage = dtq;
					SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus openOfficeStatus;
					openOfficeStatus = openOfficeHandler.Validate();
					((Gj)info).A = bkS.X(openOfficeStatus);
					signerCertificate = openOfficeHandler.SignerCertificate;
					int lastPart = openOfficeHandler.SignedEntryCount - 1, part = 0;
					if (part <= lastPart)
						do
						{
							fim.A(partIndex).fii = bkS.u(openOfficeHandler[part].ValidationStatus);
							partIndex++;
							part++;
						}
						while (part <= lastPart);
				}
			}
			catch (System.Exception)
			{
				((Gj)info).A = 4;
			}
			// The signer reported by Validate replaces the provisional first certificate; without
			// one, the certificate fields are reset and dsh becomes -1.
			if (signerCertificate != null)
			{
				info.dsh = O(signerCertificate);
				ZR certInfo = dtt.b(info.dsh);
				info.dsj = certInfo.RR();
				info.dsi = certInfo.Rb();
				((Gj)info).N = certInfo.bj();
				((Gj)info).a = certInfo.RL();
			}
			else
			{
				info.dsh = -1;
				info.dsj = "";
				info.dsi = "";
				((Gj)info).N = jV.A();
				((Gj)info).a = jV.A();
			}
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = oP(handler);
			if (xadesVerifier != null)
			{
				d(0, dsw + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
				// The XAdES pre-check runs only when the signature itself validated with A = 0;
				// when M() holds and W returns false, A is downgraded to 2.
				if (((Gj)info).A == 0)
				{
					W(xadesVerifier, (Gd)info);
					if (info.M() && !W(xadesVerifier, index, (Gd)info, false, false))
						((Gj)info).A = 2;
				}
			}
			else
				W(xadesVerifier, (Gd)info);
			S(index, info.TN(), info.Ta(), info.TD(), ((Gj)info).A);
			// Deeper checks follow only for A = 0: the XAdES verification when M() holds,
			// otherwise the certificate chain check through C, and C only while
			// validateCertificates is still true.
			if (((Gj)info).A == 0)
			{
				if (info.M())
				{
					d(0, dsw + ".BeforeVerifyXAdES.Signature", handler);
					d(0, dsw + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
					oQ();
					// oj runs in a finally block so it is paired with the oQ() call above even
					// when verification throws.
					try
					{
						W(xadesVerifier, index, (Gd)info, validateCertificates, true);
					}
					finally
					{
						oj();
					}
				}
				else
					if (validateCertificates)
				{
					oQ();
					try
					{
						this.C(index, (Gd)info, signerCertificate, certificates);
					}
					finally
					{
						oj();
					}
				}
			}
			if (((Gj)info).A != 0 || info.dsk != 0)
				dve = false;
		}

		/// <summary>
		/// Validates every handler in index order with a new certificate validator, drb. dve starts
		/// true and stays true only if no oF call clears it; with zero handlers it stays true.
		/// </summary>
		protected void h()
		{
			dve = true;
			drb = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				// drb is passed to duq.E before the loop and to duq.p in the finally block, so
				// both calls happen even when one oF call throws.
				duq.E(drb);
				int lastIndex = fij.SignatureHandlerCount - 1;
				int index = 0;
				if (index <= lastIndex)
					do
					{
						oF(index);
						index++;
					}
					while (index <= lastIndex);
			}
			finally
			{
				duq.p(drb);
				object obj = drb; jV.p(ref obj); drb = (SBCertValidator.TElX509CertificateValidator)obj;
			}
		}

		/// <summary>
		/// J() and oF cast dvm to bfe, the type this override creates.
		/// </summary>
		protected override GH oR() => new bfe();

		/// <summary>
		/// Also returned by the OfficeDocumentFormat property t.
		/// </summary>
		public int V() => bkS.L(fij);

		public string O() => bkS.b(fij);

		public bfe J() => (bfe)(object)dvm;

		/// <summary>
		/// Returns fim itself, so L's clear and refill are visible to anyone holding the returned
		/// list.
		/// </summary>
		public bfG M() => fim;

		/// <summary>
		/// Names starting with "SignatureLine" are answered by bkS.Y from the open document; all
		/// others go to the base class.
		/// </summary>
		protected override string aF(string propertyName)
		{
			if (SBStrUtils.__Global.StringStartsWith(propertyName, "SignatureLine", true))
				return bkS.Y(fij, propertyName);
			else
				return base.aF(propertyName);
		}

		protected override void m(string name, string value)
		{
			base.m(name, value);
		}

		/// <summary>
		/// fim exists from construction, while fij and fik stay null until oU runs;
		/// SBOfficeSecurity.__Global.Initialize is called once per instance.
		/// </summary>
		public bfN(object owner, object context) : base(owner, context)
		{
			fij = null;
			fik = null;
			fil = "";
			fim = new bfG();
			SBOfficeSecurity.__Global.Initialize();
		}

		/// <summary>
		/// Releases the document and the part list through jV.p before the base class runs its own
		/// DG.
		/// </summary>
		public override void DG()
		{
			object obj = fij; jV.p(ref obj); fij = (SBOffice.TElOfficeDocument)obj;
			obj = fim; jV.p(ref obj); fim = (bfG)obj;
			base.DG();
		}

		/// <summary>
		/// Factory descriptor for bfN: Dv reports the type and i builds a new instance; the single
		/// shared instance N is what DS returns.
		/// </summary>
		public class np : GN.CF
		{
			internal static readonly np N = new np();

			public np()
			{
			}

			public override Type Dv() => typeof(bfN);

			public override object i(object owner, object context) => new bfN(owner, context);

			public override void DC()
			{
				base.DC();
			}

			public override void Dy()
			{
				base.Dy();
			}
		}

		public override jW.CJ DS() => np.N;

		[IZ("Revalidate")]
		public void oK(int index) => jV.p();

		[jX("OfficeDocumentFormat")]
		public int t
		{
			get
			{
				return V();
			}
		}
	}
}
