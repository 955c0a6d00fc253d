/*
 * Wraps an ASiC container in a component that opens or creates the container, lists its archive
 * entries, reads and validates its CAdES, XAdES and timestamp signatures, extracts files, deletes
 * signatures and saves the result. The container lives in ghk from f or q until b releases it, and
 * gho marks the edit session that j starts and n(bool) ends; R, v, f(string) and a work inside
 * that window. Each signature entry gets one JNV record in eqa, numbered by a running entryIndex
 * that s, e, Y and a all compute the same way, so an eqa index always maps back to the same
 * signature entry. While ghr is false, the zip extraction handlers p and L ask the user per file
 * where to write it and may buffer the output into emy.
 */
using velsaNo;

using System;
using System.IO;
using System.Runtime.CompilerServices;

using SBASiCContainer;
using SBArcCommon;
using SBArcConst;
using SBArcZip;
using SBBaseClasses;
using SBCAdES;
using SBCertValidator;
using SBCMS;
using SBConstants;
using SBCRLStorage;
using SBCustomCertStorage;
using SBDiskFSAdapter;
using SBOCSPStorage;
using SBStrUtils;
using SBX509;
using SBXMLSec;

namespace velsaNo
{
	public class JNM : Gc 
	{
		#region Fields

		/// <summary>
		/// The open container; null whenever no document is open, which f and q use to detect a
		/// second open.
		/// </summary>
		protected TElASiCContainer ghk;
		/// <summary>
		/// Disk file system adapter created in the constructor and released only in xC.
		/// </summary>
		protected TElDiskFileSystemAdapter ghl;
		/// <summary>
		/// Target directory passed to every Extract call in v and f(string).
		/// </summary>
		protected string ghm;
		protected MemoryStream ghn;
		/// <summary>
		/// Edit-mode flag: set at the end of a successful j and cleared in n(bool) even when saving
		/// fails.
		/// </summary>
		protected bool gho;
		/// <summary>
		/// Update-mode flag handed to K when n(bool) saves the container.
		/// </summary>
		protected bool ghp;
		/// <summary>
		/// When a new container is created in q, true selects the extended signature form and false
		/// the simple (ASiC-S) form.
		/// </summary>
		protected bool ghq;
		/// <summary>
		/// While true, the extraction-start handler p leaves every entry marked for extraction with
		/// its default target and the finished handler L reads nothing back; v and f(string) clear
		/// it only around their own Extract calls.
		/// </summary>
		protected bool ghr;
		/// <summary>
		/// Set by p when it had to give an entry its own MemoryStream, telling L to copy that
		/// stream into emy.
		/// </summary>
		protected bool ghs;
		/// <summary>
		/// Value of the UseUTF8Filenames setting, applied to each container made in uO.
		/// </summary>
		protected bool ght;
		/// <summary>
		/// Value of the Overwrite setting, consulted in L when the output file already exists.
		/// </summary>
		protected bool T;
		/// <summary>
		/// Flat list of archive entries built by n and I; cleared on reset and close.
		/// </summary>
		protected Jsa ghu;
		/// <summary>
		/// Memory stream built from the input byte array in L; held here so it can be released in b
		/// or ResetState.
		/// </summary>
		protected Stream ghv;


		#endregion
		

		/// <summary>
		/// Returns every field to its default; the container, buffer and input stream are passed
		/// through aT.j first, and ghn is then replaced with a new empty MemoryStream, so after a
		/// reset ghn is never null.
		/// </summary>
		void ResetState()
		{
			if (ghk != null) 
			{
				object container = (object)ghk;
				aT.j(ref container);
				ghk = (TElASiCContainer)container;
			}

			ghu.Clear();
			if (ghn != null) 
			{
				object buffer = (object)ghn;
				aT.j(ref buffer);
				ghn = (MemoryStream)buffer;
			}

			ghn = new MemoryStream();
			if (ghv != null) 
			{
				object stream = (object)ghv;
				aT.j(ref stream);
				ghv = (Stream)stream;
				ghv = null;
			}

			ghm = "";
			ghq = false;
			gho = false;
			// Starting with ghr true means extraction callbacks are bypassed until v or f(string)
			// clears it.
			ghr = true;
			ghs = false;
			ght = true;
			T = false;
		}



		#region Methods


		/// <summary>
		/// Builds a container with no owner component; subclasses may override to configure it
		/// further, but the UTF-8 file name choice comes from ght at the moment of creation.
		/// </summary>
		protected virtual TElASiCContainer uO() 
		{
			TElASiCContainer container = new TElASiCContainer((TSBComponentBase)null);
			container.UseUTF8Filenames = ght;
			((oU)this).e();
			return container;
		}

		protected virtual void uA() {}




		/// <summary>
		/// Checks the input and output settings, then opens the container from the input byte
		/// array, the input stream or the input file, in that order of preference; returns the
		/// MemoryStream it built for the byte-array case and null otherwise.
		/// </summary>
		protected Stream L(TElASiCContainer container) 
		{
			// noInput is true when aT.a(emt) holds, emu is null and emv is null or empty; for
			// example emt empty, emu null and a 0-byte emv gives true.
			bool noInput;
			if (aT.a(emt) && emu == null) 
			{
				int dataLength = emv != null ? emv.Length : 0;
				noInput = dataLength == 0;
			}
			else 
				noInput = false;

			if (noInput) 
				aT.Ed(1048578, "Neither input filename nor an input stream have been provided");

			if ((!SBStrUtils.__Global.StringIsEmpty(emt)) && (emu != null))
				aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");

			if ((!SBStrUtils.__Global.StringIsEmpty(emt)) && (!File.Exists(emt)))
				aT.Ed(16777221, "The input file does not exist");

			if ((!SBStrUtils.__Global.StringIsEmpty(emw)) && (emx != null))
				aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");

			// An existing output file is accepted only when T (Overwrite) is set; if it also
			// differs from the input file it is then passed to aT.qT before the container is
			// written.
			if ((!SBStrUtils.__Global.StringIsEmpty(emw)) && (File.Exists(emw))) 
			{
				if (!T)
					aT.Ed(16777222, "The output file with this name already exists");
				else if (!SBStrUtils.__Global.StringEquals(emt, emw))
					aT.qT(emw);
			} 


			// emy is reset through aT.El with length 0 before anything is opened.
			emy = aT.El(emy, 0);

			Stream inputStream = (Stream)null;
			try 
			{
				if (SBStrUtils.__Global.StringIsEmpty(emt)) 
				{
					int dataLength = emv != null ? emv.Length : 0;

					if (dataLength > 0) 
					{
						// The bytes are copied into a new stream and rewound to position 0,
						// because Open reads from the current position.
						inputStream = (Stream)new MemoryStream();
						inputStream.Write(emv, 0, emv != null ? emv.Length : 0);
						inputStream.Position = 0;
						container.Open(inputStream);
					} 
					else 
						container.Open(emu);
				} 
				else 
					container.Open(emt, (!SBStrUtils.__Global.StringEquals(emt, emw)));
			} 
			catch (Exception ex)
			{
				zq.Ep(ex, "Failed to load the ASiC container");
			}

			return inputStream;
		}

		/// <summary>
		/// Saves the container to whichever output is set: with no output name and no output stream
		/// it compresses into a temporary MemoryStream and stores the bytes in emy; with an output
		/// stream it writes there; with an output name equal to the input name it calls Compress()
		/// with no target; otherwise it writes to the named file.
		/// </summary>
		protected void K(TElASiCContainer container, bool updateMode) 
		{
			try 
			{
				container.UpdateMode = updateMode;

				if (SBStrUtils.__Global.StringIsEmpty(emw)) 
				{
					if (emx == null) 
					{
						MemoryStream buffer = new MemoryStream();
						try 
						{
							container.Compress((Stream)buffer);
							emy = zq.j(buffer);
						}
						finally 
						{
							object bufferObj = buffer;
							aT.j(ref bufferObj);
							buffer = (MemoryStream)bufferObj;
						}
					} 
					else 
						container.Compress(emx);
				} 
				else 
				{
					if (SBStrUtils.__Global.StringEquals(emt, emw)) 
						container.Compress();
					else 
						container.Compress(emw);
				}
			} 
			catch (Exception ex)
			{
				zq.Ep(ex, "Failed to compress the ASiC container");
			}
		}

		/// <summary>
		/// Opens an existing container for reading; ghk must be null beforehand, and the input
		/// stream made by L is kept in ghv.
		/// </summary>
		protected void f() 
		{
			// Throw a specific error when a user tries to reopen the document
			if (ghk != null)
				aT.Ed(1048579, "The document is already opened");

			ghk = uO();

			ghv = L(ghk);
		}

		/// <summary>
		/// Opens a container for signing: with no file name, stream or bytes as input it creates an
		/// empty one, otherwise it loads the input; in both cases multipleDocuments is checked
		/// against the simple form, which allows only one signed document.
		/// </summary>
		protected void q(bool multipleDocuments) 
		{
			// Throw a specific error when a user tries to reopen the document
			if (ghk != null)
				aT.Ed(1048579, "The document is already opened");

			ghk = uO();

			bool createNew;
			if (SBStrUtils.__Global.StringIsEmpty(emt) && emu == null) 
			{
				int dataLength = emv != null ? emv.Length : 0;
				createNew = dataLength == 0;
			}
			else 
				createNew = false;

			if (createNew) 
			{
				ghk.CreateContainer();
				if (ghq)
					ghk.SignatureForm = TSBASiCSignatureForm.asfExtended;
				else 
				{
					ghk.SignatureForm = TSBASiCSignatureForm.asfSimple;
					if (multipleDocuments)
						aT.Ed(1048578, "ASiC-S can only be used with a single input document");
				}
			} 
			else 
			{
				ghv = L(ghk);

				if ((ghk.SignatureForm == TSBASiCSignatureForm.asfSimple) && (multipleDocuments))
					aT.Ed(1048578, "ASiC-S can only be used with a single input document");
			}
		}

		/// <summary>
		/// Adds every entry of a directory to ghu and recurses into subdirectories right after
		/// adding them, so the list is depth first: a folder entry is followed by its own contents
		/// before the next sibling.
		/// </summary>
		protected void I(TElZipArchiveDirectoryEntry directory) 
		{
			int count = directory.EntriesCount;
			for (int i = 0; i < count; i++) 
			{
				Jsz item = new Jsz();
				try 
				{
					item.e(directory[i]);
					item.w_ = 1;
					ghu.Add(item);
				}
				finally 
				{
					object itemObj = item;
					aT.j(ref itemObj);
					item = (Jsz)itemObj;
				}

				if (directory[i].IsDirectory)
					I(directory[i]);
			}
		}
		
		/// <summary>
		/// Rebuilds the entry list from the container root; ghk must be open.
		/// </summary>
		protected void n() 
		{
			ghu.Clear();
			I(ghk.Directory);
		}

		/// <summary>
		/// Reads signature information without validating it: clears the certificate, CRL, OCSP and
		/// signature lists, then creates one JNV per signature entry in eqa and records its signing
		/// certificate, timestamps and validation elements.
		/// </summary>
		protected void s() 
		{
			kO();
			enq.Clear();
			ent.Clear();
			enw.Clear();
			eqa.Clear();
			eqe = eqd;
			eqf.Clear();

			// For a simple-form container the signed document name is passed to every record; for
			// the extended form it is the empty string.
			string signedFileName;
			if ((ghk.SignatureForm == TSBASiCSignatureForm.asfSimple) && (ghk.ASiCSSignedEntry() != null))
				signedFileName = ghk.ASiCSSignedEntry().FileName;
			else 
				signedFileName = "";

			TElMemoryCertStorage certStorage = new TElMemoryCertStorage((TSBComponentBase)null);
			TElMemoryCRLStorage crlStorage = new TElMemoryCRLStorage((TSBComponentBase)null);
			TElOCSPResponseStorage ocspStorage = new TElOCSPResponseStorage();

			try 
			{
				// entryIndex counts signature entries across all signatures, e.g. a CAdES
				// signature with two entries takes 0 and 1 and a following timestamp takes 2; e, Y
				// and a repeat this counting to find records in eqa.
				int entryIndex = 0;
				int signatureCount = ghk.ASiCSignatureCount;

				for (int i = 0; i < signatureCount; i++) 
				{
					TElASiCSignature signature = ghk.get_ASiCSignatures(i);

					JNV info = null;
					if (signature is TElASiCCAdESSignature) 
					{
						TElASiCCAdESSignature cadesSignature = (signature as TElASiCCAdESSignature);

						int entryCount = cadesSignature.SignatureEntryCount;
						for (int j = 0; j < entryCount; j++) 
						{
							TElASiCCAdESSignatureEntry signatureEntry = cadesSignature[j];

							info = new JNV();
							eqa.h(info);
							((oJ)info).K = this;

							info.p(cadesSignature, signatureEntry, signedFileName);

							TElX509Certificate signingCert = signatureEntry.Signature.FindSigningCertificate();

							// When the CMS signature itself does not locate its certificate, it is
							// looked up by the signer identifier through qa.
							if (signingCert == null)
								signingCert = qa(signatureEntry.Signature.Signer);

							X((oJ)info, signingCert);

							int timestampCount = signatureEntry.Signature.TimestampCount;
							for (int k = 0; k < timestampCount; k++) 
								e(entryIndex, signatureEntry.Signature.get_Timestamps(k).Info, 12);

							timestampCount = signatureEntry.Signature.ContentTimestampCount;
							for (int k = 0; k < timestampCount; k++) 
								e(entryIndex, signatureEntry.Signature.get_ContentTimestamps(k).Info, 5);

							timestampCount = signatureEntry.Signature.ValidationTimestampCount;
							for (int k = 0; k < timestampCount; k++) 
								e(entryIndex, signatureEntry.Signature.get_ValidationTimestamps(k).Info, JfV.kw(signatureEntry.Signature.get_ValidationTimestamps(k).TimestampType));

							// eqr is true when the entry has at least one signature, content or
							// validation timestamp.
							info.eqr = !(signatureEntry.Signature.TimestampCount <= 0 && signatureEntry.Signature.ContentTimestampCount <= 0 && signatureEntry.Signature.ValidationTimestampCount <= 0);

							entryIndex++;
						}
					}
					else if (signature is TElASiCXAdESSignature) 
					{
						TElASiCXAdESSignature xadesSignature = (signature as TElASiCXAdESSignature);

						int entryCount = xadesSignature.SignatureEntryCount;
						for (int j = 0; j < entryCount; j++) 
						{
							info = new JNV();
							eqa.h(info);
							((oJ)info).K = this;

							if (xadesSignature[j].Verifier != null) 
								a(xadesSignature[j].Verifier, (Gi)info);

							SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[j].XAdESProcessor;

							if (xadesVerifier != null) 
							{
								h(xadesVerifier);
								U(xadesVerifier, (Gi)info);

								c(entryIndex, xadesVerifier);
							}

							info.l(xadesSignature, xadesSignature[j], signedFileName);

							TElX509Certificate signingCert = xadesSignature[j].SigningCertificate;
							X((oJ)info, signingCert);

							entryIndex++;
						}
					}
					else if (signature is TElASiCTimestamp) 
					{
						TElASiCTimestamp timestamp = (signature as TElASiCTimestamp);

						info = new JNV();
						eqa.h(info);
						((oJ)info).K = this;

						// A standalone timestamp is one record, even though it is not split into
						// signature entries.
						info.P(timestamp, signedFileName);

						TElX509Certificate signingCert = timestamp.TSPInfo.GetSignerCertificate();

						X((oJ)info, signingCert);

						entryIndex++;
					}

					// The storages are cleared per signature so each signature only sees its own
					// validation elements.
					certStorage.Clear();
					crlStorage.Clear();
					ocspStorage.Clear();

					// Collect all validation elements.
					signature.ExtractAllValidationElements(certStorage, crlStorage, ocspStorage);

					// info is the last record created for this signature, so for a multi-entry
					// signature the certificates, CRLs and OCSP responses are stored only on its
					// final entry; with no record they are still passed to qu, qw and qr.
					if (info != null) 
					{
						info.eqy = qu(certStorage);
						((oJ)info).B = qw(crlStorage);
						info.eqz = qr(ocspStorage);
					} 
					else 
					{
						qu(certStorage);
						qw(crlStorage);
						qr(ocspStorage);
					}
				}
			} 
			finally 
			{
				object storage = certStorage;
				aT.j(ref storage);
				certStorage = (TElMemoryCertStorage)storage;

				storage = crlStorage;
				aT.j(ref storage);
				crlStorage = (TElMemoryCRLStorage)storage;

				storage = ocspStorage;
				aT.j(ref storage);
				ocspStorage = (TElOCSPResponseStorage)storage;
			}

			eps = false;
		}

		/// <summary>
		/// Validates every signature in the container and updates the matching records in eqa; eps
		/// starts true and is cleared if any record ends with a nonzero J.
		/// </summary>
		protected void e() 
		{
			eps = true;

			try 
			{
				int entryIndex = 0;
				int signatureCount = ghk.ASiCSignatureCount;

				for (int i = 0; i < signatureCount; i++) 
				{
					TElASiCSignature signature = ghk.get_ASiCSignatures(i);

					JNV info;

					if (signature is TElASiCCAdESSignature) 
					{
						TElASiCCAdESSignature cadesSignature = (signature as TElASiCCAdESSignature);

						// It's considered ok if the container is valid, 
						// but some of the signatures are invalid, so exceptions are swallowed here
						try 
						{ 
							ghk.Validate((TElASiCSignature)cadesSignature);
						} 
						catch (Exception)
						{
						}

						int entryCount = cadesSignature.SignatureEntryCount;
						for (int j = 0; j < entryCount; j++) 
						{
							// The record is taken by the same running index that s used, so record
							// order and entry order must match.
							info = ((JNi)(object)eqa).L(entryIndex);

							K(entryIndex, info, cadesSignature[j]);

							entryIndex++;
						}
					}
					else if (signature is TElASiCXAdESSignature) 
					{
						TElASiCXAdESSignature xadesSignature = (signature as TElASiCXAdESSignature);

						// It's considered ok if the container is valid, 
						// but some of the signatures are invalid, so exceptions are swallowed here
						try 
						{ 
							ghk.Validate((TElASiCSignature)xadesSignature);
						} 
						catch (Exception)
						{
						}

						int entryCount = xadesSignature.SignatureEntryCount;
						for (int j = 0; j < entryCount; j++) 
						{
							info = ((JNi)(object)eqa).L(entryIndex);

							M(entryIndex, info, xadesSignature[j]);

							entryIndex++;
						}
					}
					else if (signature is TElASiCTimestamp) 
					{
						info = ((JNi)(object)eqa).L(entryIndex);

						Q(entryIndex, info, (signature as TElASiCTimestamp));
							
						entryIndex++;
					}
				}				
			} 
			finally 
			{
				// eqe is restored to its default in finally, so validation callbacks after a
				// failure do not write into the last entry.
				eqe = eqd;
			}

			int count = eqa.get_Count();
			for (int i = 0; i < count; i++) 
			{
				if (eqa.a(i).J != 0)
					eps = false;
			}
		}

		/// <summary>
		/// Revalidates only the signature that owns the entry at index; the search stops as soon as
		/// that entry is handled, and a timestamp match leaves through the outer break instead of
		/// the found flag.
		/// </summary>
		protected void Y(int index) 
		{
			if (index < 0 || index >= eqa.get_Count())
				aT.ES(index, "Index out of bounds");

			bool found = false;
			int entryIndex = 0;
			
			int signatureCount = ghk.ASiCSignatureCount;
			for (int i = 0; i < signatureCount; i++) 
			{
				TElASiCSignature signature = ghk.get_ASiCSignatures(i);

				JNV info;

				if (signature is TElASiCCAdESSignature) 
				{
					TElASiCCAdESSignature cadesSignature = (signature as TElASiCCAdESSignature);

					int entryCount = cadesSignature.SignatureEntryCount;
					for (int j = 0; j < entryCount; j++) 
					{
						if (entryIndex == index) 
						{
							found = true;

							// It's considered ok if the container is valid, 
							// but some of the signatures are invalid, so exceptions are swallowed here
							try 
							{ 
								ghk.Validate((TElASiCSignature)cadesSignature);
							} 
							catch (Exception)
							{
							}

							info = ((JNi)(object)eqa).L(entryIndex);

							K(entryIndex, info, cadesSignature[j]);

							break;
						}
						entryIndex++;
					}
				}
				else if (signature is TElASiCXAdESSignature) 
				{
					TElASiCXAdESSignature xadesSignature = (signature as TElASiCXAdESSignature);

					int entryCount = xadesSignature.SignatureEntryCount;
					for (int j = 0; j < entryCount; j++) 
					{
						if (entryIndex == index) 
						{
							found = true;

							// It's considered ok if the container is valid, 
							// but some of the signatures are invalid, so exceptions are swallowed here
							try 
							{ 
								ghk.Validate((TElASiCSignature)xadesSignature);
							} 
							catch (Exception)
							{
							}

							info = ((JNi)(object)eqa).L(entryIndex);

							M(entryIndex, info, xadesSignature[j]);

							break;
						}
						entryIndex++;
					}
				}
				else if (signature is TElASiCTimestamp) 
				{
					if (entryIndex == index) 
					{
						info = ((JNi)(object)eqa).L(entryIndex);

						Q(entryIndex, info, (signature as TElASiCTimestamp));

						break;
					}

					entryIndex++;
				}

				if (found)
					return;
			}
		}

		/// <summary>
		/// Closes the open container: the held input stream is released only when no input file
		/// name is set, then the entry list is cleared, the container is closed, the uA hook runs
		/// and the container is passed through aT.j.
		/// </summary>
		protected void b(bool save) 
		{
			object obj;
			if (SBStrUtils.__Global.StringIsEmpty(emt) && ghv != null) 
			{
				obj = ghv;
				aT.j(ref obj);
				ghv = (Stream)obj;

				ghv = null;
			}

			ghu.Clear();
			ghk.Close();

			uA();

			obj = ghk;
			aT.j(ref obj);
			ghk = (TElASiCContainer)obj;
		}

		protected void X() 
		{
			((oU)this).f();
		}

		/// <summary>
		/// Raises ContainerLoaded on the event sink when one is attached; cancel is a one-element
		/// array so the handler can write back its choice.
		/// </summary>
		protected virtual void K(bool[] cancel) 
		{
			if (emr != null) 
				((object)emr as JNr).FireContainerLoaded(cancel);
		}

		/// <summary>
		/// Fires ContainerLoaded and turns a cancel request from the handler into an error with the
		/// "Cancelled by the user" message.
		/// </summary>
		protected void h() 
		{
			Ey("ContainerLoaded", "");
			bool cancel = false;
			bool[] cancelRef = aT.qg(cancel);
			K(cancelRef);
			cancel = aT.qm(cancelRef);
			if (cancel) 
				aT.Ed(1048582, "Cancelled by the user");
		}

		/// <summary>
		/// Lets the FileExtractionStart handler change both the extract flag and the extraction
		/// path through one-element arrays.
		/// </summary>
		protected virtual void L(string fileName, long fileSize, string modificationDate, bool[] extract, string[] extractionPath) 
		{
			if (emr != null) 
				((object)emr as JNr).FireFileExtractionStart(fileName, fileSize, modificationDate, extract, extractionPath);
		}

		/// <summary>
		/// Runs when a chain validator is prepared: it is configured through K before epd.kJ sees
		/// it.
		/// </summary>
		protected virtual void Ei(TElX509CertificateValidator validator, TElX509Certificate certificate) 
		{
			K(validator);

			epd.kJ(validator);
		}

		/// <summary>
		/// Chain results go into eqe, the record currently being validated, which K, M and Q set
		/// before any validator can fire.
		/// </summary>
		protected virtual void p(TElX509CertificateValidator validator, TElX509Certificate certificate, TSBCertificateValidity validity, int reason) 
		{
			eqe.f(validator, validity, reason);

			epd.kE(validator);
		}

		#endregion

		#region Event handlers

		protected void I(object sender, ref TElX509CertificateValidator validator, TElX509Certificate certificate) => Ei(validator, certificate);

		protected void S(object sender, TElX509CertificateValidator validator, TElX509Certificate certificate, TSBCertificateValidity certificateValidity, int certificateValidityReason) => p(validator, certificate, certificateValidity, certificateValidityReason);

		/// <summary>
		/// Zip extraction-start handler: when ghr is set every entry is extracted with defaults;
		/// otherwise the user decides, and the target becomes the returned path, else the output
		/// stream emx, else a new MemoryStream that L later copies into emy.
		/// </summary>
		protected void p(object Sender, TElZipArchiveDirectoryEntry Entry, ref bool Extract) 
		{
			Extract = true;

			if (ghr)
				return;

			ghs = false;

			string[] extractionPath = aT.qF(Entry.ExtractionPath);

			bool[] extract = aT.qg(true);

			L(Entry.FileName, (long)Entry.FileSize, aT.U(Entry.FileDateModified), extract, extractionPath);

			string path = aT.qR(extractionPath);

			if (aT.qm(extract))
			{
				if (!SBStrUtils.__Global.StringIsEmpty(path)) 
					Entry.ExtractionPath = path;
				else if (emx != null) 
					Entry.ExtractionStream = emx;
				else 
				{
					Stream buffer = new MemoryStream();

					Entry.ExtractionStream = buffer;
					ghs = true;
				} 
			}
			else 
				Extract = false;
		}

		/// <summary>
		/// Zip extraction-finished handler: when p supplied a buffer, its whole content becomes
		/// emy; every extraction stream except emx is released here because emx belongs to the
		/// caller.
		/// </summary>
		protected void L(object Sender, TElZipArchiveDirectoryEntry Entry) 
		{
			emy = aT.El(emy, 0);

			Stream stream = null;
			if (!ghr && Entry.ExtractionStream is Stream) 
			{
				try 
				{
					stream = (System.IO.Stream)Entry.ExtractionStream;

					if (ghs) 
					{
						emy = aT.El(emy, (int)stream.Length);
						stream.Position = 0;
						stream.Read(emy, 0, emy != null ? emy.Length : 0);
					}
				}
				finally 
				{
					if (stream != emx)
					{
						object streamObj = stream;
						aT.j(ref streamObj);
						stream = (Stream)streamObj;
					}
				}
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Deletes the signature owning the record at index, together with its manifest, all of its
		/// records and the dependent entries in eqf.
		/// </summary>
		protected void a(int index) 
		{
			if (index < 0 || index >= eqa.get_Count())
				aT.ES(index, "Index out of bounds");

			// firstIndex is the record index of the owning signature's first entry and entryCount
			// its number of entries; e.g. with a two-entry CAdES signature at 0 and 1 followed by
			// a timestamp at 2, index 1 gives firstIndex 0 and entryCount 2.
			int firstIndex = 0;
			int entryCount = 0;

			TElASiCSignature signature = null;
			bool found = false;
			int entryIndex = 0;

			int signatureCount = ghk.ASiCSignatureCount;
			for (int i = 0; i < signatureCount; i++) 
			{
				signature = ghk.get_ASiCSignatures(i);

				if (signature is TElASiCCAdESSignature) 
				{
					TElASiCCAdESSignature cadesSignature = (signature as TElASiCCAdESSignature);

					int count = cadesSignature.SignatureEntryCount;
					for (int j = 0; j < count; j++) 
					{
						if (j == 0)
							firstIndex = entryIndex;

						if (entryIndex == index) 
						{
							found = true;
							entryCount = cadesSignature.SignatureEntryCount;
							break;
						}
				
						entryIndex++;
					}
				}
				else if (signature is TElASiCXAdESSignature) 
				{
					TElASiCXAdESSignature xadesSignature = (signature as TElASiCXAdESSignature);

					int count = xadesSignature.SignatureEntryCount;
					for (int j = 0; j < count; j++) 
					{
						if (j == 0)
							firstIndex = entryIndex;

						if (entryIndex == index) 
						{
							found = true;
							entryCount = xadesSignature.SignatureEntryCount;

							break;
						}

						entryIndex++;
					}
				}
				else if (signature is TElASiCTimestamp) 
				{
					firstIndex = entryIndex;

					if (entryIndex == index) 
					{
						found = true;
						entryCount = 1;
						break;
					}
					entryIndex++;
				}

				if (found) 
				{
					break;
				}
			}

			if (found) 
			{
				if (signature.Manifest != null)
					ghk.DeleteManifest(signature.Manifest, false);

				// The identifier is read before DeleteSignature, while the record still describes
				// the signature being removed.
				string signatureId = eqa.a(index).lN();

				ghk.DeleteSignature(signature);

				// Removing at firstIndex entryCount times deletes the contiguous block of records
				// for this signature, since later records shift down each time.
				for (int i = 0; i < entryCount; i++) 
					eqa.RemoveAt(firstIndex);

				int k = 0;
				while (k < eqf.get_Count()) 
				{
					// An eqf entry is dropped when its name equals the signature identifier or
					// starts with the identifier plus the one-character separator; k advances only
					// when nothing was removed, so no item is skipped.
					string name = eqf.U(k).Jk();
					
					if (SBStrUtils.__Global.StringEquals(name, signatureId) || SBStrUtils.__Global.StringStartsWith(name, (signatureId + new string(oe.e(), 1))))
						eqf.RemoveAt(k);
					else
						k++;
				}
			} 
			else 
				aT.Ed(1048579, "Inconsistent state");
		}
		#endregion

		#region Properties
		/// <summary>
		/// Makes the signature collection for this component a JNi, which t and D rely on when
		/// casting eqc.
		/// </summary>
		protected override of xm() => new JNi();

		public string P() => ghm;

		public void w(string value) => ghm = value;

		public bool M() => ghq;

		public void G(bool value) => ghq = value;

		public Jsa L() => ghu;

		public JNi t() => (JNi)(object)eqc;
		#endregion

		#region Core methods

		/// <summary>
		/// Validates one CAdES signature entry and fills its record: signer, digest, content type,
		/// signing time, policy, level, signature validity, chain validity and timestamps.
		/// </summary>
		protected void K(int index, JNV entry, TElASiCCAdESSignatureEntry signature_entry) 
		{
			// Setting eqe first makes chain callbacks from the processor write into this record.
			eqe = entry;

			entry.lC();

			((oU)this).e();

			TElCMSSignature signature = signature_entry.Signature;

			TElCAdESSignatureProcessor processor = new TElCAdESSignatureProcessor(signature);
			try 
			{
				processor.TrustedCertificates = enl;

				TElX509Certificate signingCert = qa(signature.Signer);

				if (signingCert != null)
					X((oJ)entry, signingCert);

				entry.F = JfV.kU(signature.DigestAlgorithm);

				entry.ghi = SBStrUtils.__Global.OIDToStr(signature.ContentType);

				entry.eqr = signature.TimestampCount > 0;
				entry.eqq = signature.SigningTime;

				// E is reset here and later lowered by ValidateCMSTimestamp to the earliest valid
				// timestamp time.
				entry.E = aT.a();

				if (signature.SignaturePolicy.Included) 
				{
					((oJ)entry).l = SBStrUtils.__Global.OIDToStr(signature.SignaturePolicy.PolicyIdentifier);
					entry.eqv = signature.SignaturePolicy.PolicyHash.HashValue;

					entry.W = JfV.kU(signature.SignaturePolicy.PolicyHash.HashAlgorithm);

					int qualifierCount = signature.SignaturePolicy.QualifierCount;
					for (int i = 0; i < qualifierCount; i++) 
					{
						if (signature.SignaturePolicy[i].QualifierType == TSBCAdESQualifierType.ssiqSPURI) 
							((oJ)entry).U = signature.SignaturePolicy[i].URI;
						else if (signature.SignaturePolicy[i].QualifierType == TSBCAdESQualifierType.ssiqUserNotice) 
						{
							// eqx is resized to the notice number count before the numbers are
							// copied, so a later user-notice qualifier overwrites an earlier one.
							entry.eqx = aT.EF(entry.eqx, signature.SignaturePolicy[i].NoticeNumberCount);
							int noticeNumberCount = signature.SignaturePolicy[i].NoticeNumberCount;
							for (int j = 0; j < noticeNumberCount; j++) 
								entry.eqx[j] = signature.SignaturePolicy[i][j];

							((oJ)entry).C = signature.SignaturePolicy[i].Organization;

							entry.eqw = signature.SignaturePolicy[i].ExplicitText;
						}
					}
				}

				// The checks run from the most complete level down to the simplest, and the first
				// true one sets entry.k; a signature that passes both IsBaselineLTA and
				// IsBaselineLT gets 5, and one passing none gets 0.
				if (processor.IsBaselineLTA(false)) 
					entry.k = 5;
				else if (processor.IsExtendedA(false)) 
					entry.k = 28;
				else if (processor.IsBaselineLT(false)) 
					entry.k = 4;
				else if (processor.IsExtendedXLType2(false)) 
					entry.k = 27;
				else if (processor.IsExtendedXLType1(false)) 
					entry.k = 26;
				else if (processor.IsXLType2(false)) 
					entry.k = 15;
				else if (processor.IsXLType1(false)) 
					entry.k = 14;
				else if (processor.IsExtendedXType2(false)) 
					entry.k = 23;
				else if (processor.IsExtendedXType1(false)) 
					entry.k = 22;
				else if (processor.IsXType2(false)) 
					entry.k = 12;
				else if (processor.IsXType1(false)) 
					entry.k = 11;
				else if (processor.IsExtendedC(false)) 
					entry.k = 20;
				else if (processor.IsC(false)) 
					entry.k = 9;
				else if (processor.IsBaselineT()) 
					entry.k = 3;
				else if (processor.IsExtendedT()) 
					entry.k = 19;
				else if (processor.IsT()) 
					entry.k = 8;
				else if (processor.IsExtendedEPES()) 
					entry.k = 18;
				else if (processor.IsEPES()) 
					entry.k = 7;
				else if (processor.IsBaselineB()) 
					entry.k = 2;
				else if (processor.IsExtendedBES()) 
					entry.k = 17;
				else if (processor.IsBES()) 
					entry.k = 6;
				else 
					entry.k = 0;

				// The handler called through J can switch off signature or chain validation by
				// writing false into these one-element arrays.
				bool[] validateSignatureRef = aT.qg(true);
				bool[] validateChainRef = aT.qg(true);

				J(index, entry.lN(), entry.lV(), entry.lM(), entry.lu(), signingCert != null, validateSignatureRef, validateChainRef);

				bool validateSignature = aT.qm(validateSignatureRef);
				bool validateChain = aT.qm(validateChainRef);

				bool[] cancel;
				if (signingCert != null && validateSignature) 
				{
					U(0, ems + ".BeforeSignatureValidate.CMSSignature", (object)signature);
					U(0, ems + ".BeforeSignatureValidate.SignatureProcessor", (object)processor);

					entry.eqo = JNc.L(signature_entry.Validity);

					cancel = aT.qg(false);

					x(index, entry.lN(), entry.lV(), entry.lM(), entry.lu(), entry.eqo, cancel);

					if (aT.qm(cancel))
						oe.b();

					if (validateChain) 
					{
						processor.ForceCompleteChainValidation = eoc;
						processor.IgnoreChainValidationErrors = eod;
						processor.PerformRevocationCheck = (o_ != 0);								
						processor.OfflineMode = JN();
						processor.GracePeriod = enz;

						if (!SBDateUtils.__Global.IsEmptyDateTime(eoz))
							processor.ValidationMoment = eoz;

						((oU)this).e();
						// The certificate, CRL and OCSP lists are passed to JfM together with the
						// storage fields before the processor runs.
						JfM.f(enq, (TElCustomCertStorage)enn, false);
						JfM.e(ent, eno, false);
						JfM.W(enw, enp, false);

						processor.TrustedCertificates = enl;
						processor.OnCertValidatorPrepared += new TSBCAdESCertValidatorPreparedEvent(I);
						processor.OnCertValidatorFinished += new TSBCAdESCertValidatorFinishedEvent(S);

						U(0, ems + ".BeforeChainValidate.CMSSignature", (object)signature);
						U(0, ems + ".BeforeChainValidate.SignatureProcessor", (object)processor);
						processor.Validate();

						string subject = signingCert != null ? signingCert.SubjectRDN.SaveToDNString() : "";

						cancel = aT.qg(false);
						b(index, entry.lN(), subject, ((oJ)entry).L, entry.lX(), cancel);
						if (aT.qm(cancel))
							oe.b();
					}
				} 
				else if (signingCert == null && validateSignature) 
				{
					entry.eqo = 3;

					cancel = aT.qg(false);

					x(index, entry.lN(), entry.lV(), entry.lM(), entry.lu(), entry.eqo, cancel);

					if (aT.qm(cancel))
						oe.b();
				}

				// Timestamps are validated whatever the J handler chose for the signature itself.
				int timestampCount = signature.TimestampCount;
				for (int i = 0; i < timestampCount; i++) 
					ValidateCMSTimestamp(signature.get_Timestamps(i), 12, entry);

				timestampCount = signature.ContentTimestampCount;
				for (int i = 0; i < timestampCount; i++) 
					ValidateCMSTimestamp(signature.get_ContentTimestamps(i), 5, entry);

				timestampCount = signature.ValidationTimestampCount;
				for (int i = 0; i < timestampCount; i++) 
					ValidateCMSTimestamp(signature.get_ValidationTimestamps(i), JfV.kw(signature.get_ValidationTimestamps(i).TimestampType), entry);
			} 
			finally 
			{
				object processorObj = processor;
				aT.j(ref processorObj);
				processor = (TElCAdESSignatureProcessor)processorObj;
			}
		}

		/// <summary>
		/// Validates one XAdES signature entry: finds the signing certificate in the key info, sets
		/// signature validity and, when it is 0, runs either the XAdES-level check or a plain chain
		/// validation.
		/// </summary>
		protected void M(int index, JNV entry, TElASiCXAdESSignatureEntry signature_entry) 
		{
			eqe = entry;

			entry.lC();

			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)signature_entry.XAdESProcessor;
			if (xadesVerifier != null) e(xadesVerifier);

			((oU)this).e();

			if (xadesVerifier != null) entry.k = JiH.t(xadesVerifier.XAdESForm);
			entry.F = JfV.kU(signature_entry.HashAlgorithm);

			U(0, ems + ".BeforeValidateSignature.XMLVerifier", (object)signature_entry.Verifier);
			U(0, ems + ".BeforeValidateSignature.XAdESVerifier", (object)xadesVerifier);

			TElXMLKeyInfoX509Data x509Data = null;
			TElX509Certificate signingCert = null;

			// Only the first X509Data that yields a certificate is used: its own certificate, else
			// the first certificate of its storage's first chain, else the storage's first
			// certificate; it is also matched against enq to record the certificate index and
			// subject.
			int keyInfoCount = signature_entry.Verifier.Signature.KeyInfo.Count;
			for (int i = 0; i < keyInfoCount; i++) 
			{
				if (signature_entry.Verifier.Signature.KeyInfo[i] is TElXMLKeyInfoX509Data) 
				{
					x509Data = (signature_entry.Verifier.Signature.KeyInfo[i] as TElXMLKeyInfoX509Data);

					if (x509Data.Certificate != null) 
						signingCert = x509Data.Certificate;
					else if (x509Data.CertStorage != null && x509Data.CertStorage.Count > 0) 
					{
						if (x509Data.CertStorage.ChainCount > 0) 
							signingCert = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
						else 
							signingCert = x509Data.CertStorage[0];
					}

					if (signingCert != null) 
					{
						int certCount = enq.get_Count();
						for (int j = 0; j < certCount; j++) 
						{
							if (enq.Y(j).sT().SameCertificate(signingCert)) 
							{
								entry.eqk = j;
								entry.g = signingCert.SubjectRDN.SaveToDNString();

								break;
							}
						}
						break;
					}
				}
			}

			X((oJ)entry, signingCert);

			bool[] validateSignatureRef = aT.qg(true);
			bool[] validateChainRef = aT.qg(true);

			J(index, entry.lN(), entry.lV(), entry.lM(), entry.lu(), signingCert != null, validateSignatureRef, validateChainRef);

			bool validateSignature = aT.qm(validateSignatureRef);
			bool validateChain = aT.qm(validateChainRef);

			// When the handler disables signature validation the method returns early, with
			// validity 3 if no certificate was found and 1 otherwise, and no chain check.
			if (!validateSignature) 
			{
				if (signingCert == null)
					entry.eqo = 3;
				else 
					entry.eqo = 1;

				return;
			}

			entry.eqo = JNc.L(signature_entry.Validity);

			if (xadesVerifier != null) 
			{
				U(0, ems + ".AfterPrepareVerifier.XAdESVerifier", (object)xadesVerifier);

				// For a record whose signature is valid, a failed preliminary XAdES check turns
				// validity 0 into 2 before the handler is told the result.
				if (entry.eqo == 0) 
				{
					U(xadesVerifier, (Gi)entry);
					if (oe.h(entry.S) && (!K(xadesVerifier, index, entry, false, false)))
						entry.eqo = 2;
				}
			} 
			else
				U(xadesVerifier, (Gi)entry);

			bool[] cancel = aT.qg(false);

			x(index, entry.lN(), entry.lV(), entry.lM(), entry.lu(), entry.eqo, cancel);

			if (aT.qm(cancel))
				oe.b();

			if (entry.eqo == 0) 
			{
				if (oe.h(entry.S)) 
				{
					U(0, ems + ".BeforeVerifyXAdES.XAdESVerifier", (object)xadesVerifier);

					((oU)this).e();
					try 
					{
						K(xadesVerifier, index, entry, validateChain, true);
					}
					finally 
					{
						((oU)this).f();
					}
				} 
				else if (validateChain)
				{
					((oU)this).e();
					try 
					{
						if (x509Data != null) 
							L(index, (Gi)entry, signingCert, x509Data.CertStorage);
						else 
							L(index, (Gi)entry, signingCert, (TElCustomCertStorage)null);
					}
					finally 
					{
						((oU)this).f();
					}
				}
			}
		}

		/// <summary>
		/// Validates a standalone timestamp: level 1, hash algorithm, signer lookup, signature
		/// validity through the container, and a chain check of the signer certificate at the
		/// timestamp's own time.
		/// </summary>
		protected void Q(int index, JNV entry, TElASiCTimestamp ts) 
		{
			TSBCertificateValidity certValidity = TSBCertificateValidity.cvChainUnvalidated;
			int certValidityReason = 0;

			eqe = entry;

			entry.lC();

			((oU)this).e();

			entry.k = 1;
			entry.F = JfV.kU(ts.TSPInfo.HashAlgorithm);

			TElX509Certificate signerCert = qa(ts.TSPInfo.GetSignerID());

			bool[] validateSignatureRef = aT.qg(true);
			bool[] validateChainRef = aT.qg(true);

			J(index, entry.lN(), ts.TSPInfo.GetSignerIssuerRDN(), ts.TSPInfo.GetSignerSerialNumber(), ts.TSPInfo.GetSignerSubjectKeyIdentifier(), signerCert != null, validateSignatureRef, validateChainRef);

			bool validateSignature = aT.qm(validateSignatureRef);
			bool validateChain = aT.qm(validateChainRef);

			bool[] cancel;
			if (validateSignature) 
			{				
				try 
				{
					TSBASiCSignatureValidity validity = ghk.Validate((TElASiCSignature)ts);

					entry.eqo = JNc.L(validity);
				} 
				catch (Exception)
				{
					// Any exception from validation is recorded as validity 4 instead of leaving
					// the method.
					entry.eqo = 4;
				}

				cancel = aT.qg(false);

				x(index, entry.lN(), ts.TSPInfo.GetSignerIssuerRDN(), ts.TSPInfo.GetSignerSerialNumber(), ts.TSPInfo.GetSignerSubjectKeyIdentifier(), entry.eqo, cancel);

				if (aT.qm(cancel))
					oe.b();
			}

			if (validateChain) 
			{
				TElX509CertificateValidator validator = new TElX509CertificateValidator();

				try 
				{
					((oU)this).e();

					K(validator);

					epd.kJ(validator);

					validator.LookupCRLByNameIfDPNotPresent = true;
					validator.AddKnownCertificates(ts.TSPInfo.Certificates);

					U(0, ems + ".BeforeValidateTimestamp.Validator", (object)validator);

					if (signerCert != null) 
					{
						validator.Validate(signerCert, (TElCustomCertStorage)null, eoc, ts.TSPInfo.Time, ref certValidity, ref certValidityReason);
					} 
					else if (enf != null) 
					{
						signerCert = ts.TSPInfo.GetSignerCertificate((TElCustomCertStorage)enn);

						if (signerCert != null)
							validator.Validate(signerCert, (TElCustomCertStorage)null, eoc, ts.TSPInfo.Time, ref certValidity, ref certValidityReason);
					}

					entry.eqn = JfV.X(certValidity);
					((oJ)entry).S = JfV.M(certValidityReason);

					entry.m = validator.InternalLogger.Log.Text;
				} 
				finally 
				{
					epd.kE(validator);

					object validatorObj = validator;
					aT.j(ref validatorObj);
					validator = (TElX509CertificateValidator)validatorObj;
				}

				cancel = aT.qg(false);

				string subject = signerCert != null ? signerCert.SubjectRDN.SaveToDNString() : "";

				b(index, entry.lN(), subject, ((oJ)entry).L, entry.lX(), cancel);

				if (aT.qm(cancel))
					oe.b();
			} 
			else
				entry.eqn = 3;
		}

		/// <summary>
		/// Reads the UseUTF8Filenames and Overwrite settings from their fields; other names go to
		/// the base class.
		/// </summary>
		protected override string EQ(string name) 
		{
			if (aT.EW(name, "UseUTF8Filenames"))
				return xT().xA(ght);
			else if (aT.EW(name, "Overwrite"))
				return xT().xA(T);
			else
				return base.EQ(name);
		}

		/// <summary>
		/// Writes the UseUTF8Filenames and Overwrite settings; other names go to the base class.
		/// </summary>
		protected override void S(string name, string value) 
		{
			if (aT.EW(name, "UseUTF8Filenames"))
				ght = xT().q(value);
			else if (aT.EW(name, "Overwrite"))
				T = xT().q(value);
			else
				base.S(name, value);
		}
		#endregion

		#region Interface

		/// <summary>
		/// Resets the base state and then this component's fields.
		/// </summary>
		protected override void xN() 
		{
			base.xN();

			ResetState();
		}

		/// <summary>
		/// The adapter and entry list are created once here; ResetState then sets the remaining
		/// defaults and allocates ghn.
		/// </summary>
		public JNM(object l, object at) : base(l, at) 
		{
			ghk = null;
			ghp = false;
			ghl = new TElDiskFileSystemAdapter();

			ghn = null;
			ghv = null;
			ghu = new Jsa();
			ghu.kr(true);

			ResetState();
		}

		/// <summary>
		/// Releases the adapter, buffer, entry list and container before the base class cleanup.
		/// </summary>
		public override void xC() 
		{
			object obj = (object)ghl;
			aT.j(ref obj);
			ghl = (TElDiskFileSystemAdapter)obj;

			obj = (object)ghn;
			aT.j(ref obj);
			ghn = (MemoryStream)obj;

			obj = (object)ghu;
			aT.j(ref obj);
			ghu = (Jsa)obj;

			obj = (object)ghk;
			aT.j(ref obj);
			ghk = (TElASiCContainer)obj;

			base.xC();
		}


		/// <summary>
		/// Starts an edit session: opens the container, lists its entries, reads signatures,
		/// validates them when ept is set and at least one record exists, fires ContainerLoaded and
		/// only then sets gho.
		/// </summary>
		public void j() 
		{
			if (gho)
				aT.Ed(1048579, "The component is already in edit mode");

			try 
			{
				try 
				{
					emy = aT.P();
					f();
					n();

					s();
					if (ept && eqa.get_Count() > 0)
						e();
					h();

					gho = true;
				} 
				catch (System.Exception) 
				{
					b(false);
					throw;
				}
			} 
			catch (aY) 
			{
				throw;
			}
			catch (System.Exception ex) 
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Ends the edit session: when l is true the container is saved first with the update mode
		/// in ghp, then it is closed; gho is cleared and X runs even if closing fails.
		/// </summary>
		public void n(bool l) 
		{
			if (ghk == null)
				aT.Ed(1048579, "The document is not opened");

			if (!gho)
				aT.Ed(1048579, "The component is not in edit mode");

			try 
			{
				emy = aT.P();
				if (l) 
				{
					U(0, ems + ".BeforeSign.ASiCContainer", (object)ghk);
					K(ghk, ghp);
				}

				try 
				{
					b(l);
				} 
				finally 
				{
					gho = false;
					X();
				}
			} 
			catch (aY) 
			{
				throw;
			}
			catch (System.Exception ex) 
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Revalidates one signature chosen by the identifier l; Y checks the index range again.
		/// </summary>
		public void R(string l) 
		{
			if (ghk == null)
				aT.Ed(1048579, "The document is not opened");

			try 
			{
				int index = eqa.q(oe.I(l));

				if (index < 0)
					oe.n();

				Y(index);
			} 
			catch (aY) 
			{
				throw;
			}
			catch (System.Exception ex) 
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Extracts the file at path l into ghm with the extraction handlers active; directories
		/// and missing paths are rejected, and ghr is restored in finally.
		/// </summary>
		public void v(string l) 
		{
			if (ghk == null)
				aT.Ed(1048579, "The document is not opened");

			try 
			{
				ghr = false;
				try 
				{
					TElZipArchiveDirectoryEntry archiveEntry = ghk.Directory.EntryWithPath(l);
					if (archiveEntry != null)
					{
						if (archiveEntry.IsDirectory)
							aT.Ed(1048583, "The archive entry is a directory");
						else
							ghk.Extract(archiveEntry, ghm);
					}
					else
						aT.Ed(1048583, "The specified file was not found in archive");
				}
				finally 
				{
					ghr = true;
				}
			} 
			catch (aY) 
			{
				throw;
			}
			catch (System.Exception ex) 
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Extracts files into ghm: when aT.a(l) holds, every non-directory entry of the top
		/// directory except mimetype; otherwise only those whose names appear in the ghh list of
		/// the record identified by l.
		/// </summary>
		public void f(string l) 
		{
			if (ghk == null)
				aT.Ed(1048579, "The document is not opened");

			try 
			{
				int entriesCount;
				TElZipArchiveDirectoryEntry archiveEntry;

				if (aT.a(l)) 
				{
					ghr = false;
					try 
					{
						entriesCount = ghk.Directory.EntriesCount;
						for (int i = 0; i < entriesCount; i++) 
						{
							archiveEntry = ghk.Directory[i];
							if (!archiveEntry.IsDirectory && !SBStrUtils.__Global.StringEquals(archiveEntry.FileName, "mimetype"))
								ghk.Extract(archiveEntry, ghm);
						}
					} 
					finally 
					{
						ghr = true;
					}
				} else 
				{
					int index = eqa.q(oe.I(l));

					if (index < 0)
						oe.n();

					if (index < 0 || index >= eqa.get_Count())
						aT.ES(index, "Index out of bounds");

					JNV info = t().P(index);

					ghr = false;
					try 
					{
						entriesCount = ghk.Directory.EntriesCount;
						for (int i = 0; i < entriesCount; i++) 
						{
							archiveEntry = ghk.Directory[i];
							if (!archiveEntry.IsDirectory && !SBStrUtils.__Global.StringEquals(archiveEntry.FileName, "mimetype") && info.ghh.IndexOf(archiveEntry.FileName) >= 0)
								ghk.Extract(archiveEntry, ghm);
						}
					} 
					finally 
					{
						ghr = true;
					}
				}
			} 
			catch (aY) 
			{
				throw;
			}
			catch (System.Exception ex) 
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public JNi D() 
		{
			return t();
		}

		/// <summary>
		/// All instances share the single VN descriptor held in ghw.
		/// </summary>
		public override aN.sd xT() => JNM.VN.ghw;

		#endregion

		#region Helpers

		/// <summary>
		/// Validates one CMS timestamp of a CAdES signature, reports its signature and chain result
		/// through Y, and keeps the earliest trusted timestamp time in entry.E.
		/// </summary>
		void ValidateCMSTimestamp(TElCMSTimestamp timestamp, int timestampType, JNV entry) 
		{
			bool validate = true;
			bool validateChain = true;
			f(timestamp.Info, timestampType, ref validate, ref validateChain);

			if (validate) 
			{
				// Validity comes from the first timestamp signer when the timestamp validates, 2
				// when it fails but has Info, and 4 when Info is missing.
				int validity;
				if (timestamp.Validate())
					validity = JNc.q(timestamp[0].Validate());
				else if (timestamp.Info != null)
					validity = 2;
				else
					validity = 4;

				TElX509Certificate signerCert = timestamp.Info != null ? qa(timestamp.Info.GetSignerID()) : null;
				TSBCertificateValidity certValidity = TSBCertificateValidity.cvChainUnvalidated;
				int certValidityReason = 0;

				if (validateChain && signerCert != null) 
				{
					TElX509CertificateValidator validator = new TElX509CertificateValidator();
					try 
					{
						epd.kJ(validator);

						K(validator);
						
						validator.LookupCRLByNameIfDPNotPresent = true;

						// The chain is checked at the moment eoz with the timestamp's own
						// certificates as extra storage.
						validator.Validate(signerCert, timestamp.Info.Certificates, eoc, eoz, ref certValidity, ref certValidityReason);

						Y(timestamp.Info, validator, validity, certValidity, certValidityReason);

						epd.kE(validator);
					}
					finally 
					{
						object validatorObj = validator;
						aT.j(ref validatorObj);
						validator = (TElX509CertificateValidator)validatorObj;
					}
				} 
				else 
				{
					if (signerCert == null)
						certValidityReason = 32;

					Y(timestamp.Info, (TElX509CertificateValidator)null, validity, certValidity, certValidityReason);
				}

				// Only a valid timestamp whose chain is valid or unchecked can lower E; e.g. with
				// E at t2, a valid timestamp at t1 earlier than t2 sets E to t1.
				if (timestamp.Info != null && validity == 0 && (!validateChain || certValidity == TSBCertificateValidity.cvOk))
				{
					if (!aT.q(entry.E)) 
					{
						if (SBDateUtils.__Global.DateTimeBefore(timestamp.Info.Time, entry.E))
							entry.E = timestamp.Info.Time;
					} 
					else 
						entry.E = timestamp.Info.Time;
				}
			}
		}

		#endregion



		/// <summary>
		/// Descriptor for JNM: reports the type and creates instances through p.
		/// </summary>
		public class VN : Gc.eG 
		{
			internal static readonly JNM.VN ghw;

			public VN() {}

			public override Type xH() => typeof(JNM);
			static VN() => ghw = new JNM.VN();

			public override object p(object l, object at) => new JNM(l, at);

			public override void xd() => base.xd();

			public override void xS() => base.xS();
		}
	}
}
