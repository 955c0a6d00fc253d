/*
 * Wraps an ASiC container for a component. The component opens a container from a file, stream or
 * byte array, lists its archive entries and builds one DSV record for each signature entry or
 * timestamp. It then validates those records, extracts files and writes the result to a file,
 * stream or byte array. N opens the container: J and G load it, D and L fill o, t fills ena, S
 * optionally validates, and V fires ContainerLoaded before the edit-mode flag gcy is set. w ends
 * the session: H optionally writes the container out, then i releases it. The per-record methods
 * S, K and f recount records across CAdES entries, XAdES entries and timestamps in container
 * order, so that order must match the order in which t added records to ena.
 */
using System;

namespace taltalin
{
	public class DSr : DDc
	{
		/// <summary>
		/// Returns per-document state to defaults and is called from the constructor and from yk.
		/// Afterwards O (UseUTF8Filenames) and gdb are true, gda, gcy, y and gdc (Overwrite) are
		/// false, and gcw is empty.
		/// </summary>
		void ResetState()
		{
			object local;
			// Each held object goes through pW.e by way of an object local, because the ref
			// parameter is typed object, and the result is cast back into its field.
			if (gcu != null) {
				local = gcu;
				pW.e(ref local);
				gcu = (SBASiCContainer.TElASiCContainer)local;
			}
			o.Clear();
			if (gcx != null) {
				local = gcx;
				pW.e(ref local);
				gcx = (System.IO.MemoryStream)local;
			}
			// Whatever gcx held before, it ends up as a new empty MemoryStream.
			gcx = new System.IO.MemoryStream();
			if (gdd != null) {
				local = gdd;
				pW.e(ref local);
				gdd = (System.IO.Stream)local;
				// gdd is left null after the reset.
				gdd = null;
			}
			gcw = "";
			gda = false;
			gcy = false;
			gdb = true;
			y = false;
			O = true;
			gdc = false;
		}
		
		/// <summary>
		/// Creates the container that J and u store in gcu. Its filename encoding follows O, which
		/// M sets from the UseUTF8Filenames property.
		/// </summary>
		protected virtual SBASiCContainer.TElASiCContainer aC()
		{
			SBASiCContainer.TElASiCContainer container = new SBASiCContainer.TElASiCContainer((SBBaseClasses.TSBComponentBase)null);
			container.UseUTF8Filenames = O;
			((cm)this).V();
			return container;
		}
		
		protected virtual void aE()
		{
		}
		
		/// <summary>
		/// Checks the input and output settings, then opens the container from exactly one source.
		/// It returns the MemoryStream it built for byte input, or null for file or stream input,
		/// and the callers keep that stream in gdd until i.
		/// </summary>
		protected System.IO.Stream G(SBASiCContainer.TElASiCContainer container)
		{
			bool noInput;
			// noInput is true only when pW.J(ejy) holds, ejz is null and eka is null or empty; an
			// eka of length 0 counts the same as null.
			if (pW.J(ejy) && ejz == null)
			{
				byte[] inputBytes = eka;
				int inputLength;
				if (inputBytes != null)
				{
					inputLength = inputBytes.Length;
				}
				else
				{
					inputLength = 0;
				}
				noInput = inputLength == 0;
			}
			else
			{
				noInput = false;
			}
			if (noInput)
			{
				pW.R(1048578, "Neither input filename nor an input stream have been provided");
			}
			// An input file name and an input stream are mutually exclusive, and the same rule
			// applies to the output pair checked below.
			if ((!(SBStrUtils.__Global.StringIsEmpty(ejy)) && !(ejz == null)))
			{
				pW.R(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if ((!(SBStrUtils.__Global.StringIsEmpty(ejy)) && !(System.IO.File.Exists(ejy))))
			{
				pW.R(16777221, "The input file does not exist");
			}
			if ((!(SBStrUtils.__Global.StringIsEmpty(ekb)) && !(ekc == null)))
			{
				pW.R(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// An existing output file is refused unless gdc (Overwrite) is set. With Overwrite
			// set, pW.We is applied to ekb only when ekb differs from the input path, because an
			// equal path is the file opened below.
			if ((!(SBStrUtils.__Global.StringIsEmpty(ekb)) && System.IO.File.Exists(ekb)))
			{
				if (!(gdc))
				{
					pW.R(16777222, "The output file with this name already exists");
				}
				else
				{
					if (!(SBStrUtils.__Global.StringEquals(ejy, ekb)))
					{
						pW.We(ekb);
					}
				}
			}
			// ekd is reset through pW.L with length 0 before anything is loaded.
			ekd = pW.L(ekd, 0);
			System.IO.Stream stream = null;
			try
			{
				// Source priority: a non-empty ejy wins; otherwise a non-empty eka is copied into
				// a new MemoryStream rewound to 0; otherwise ejz is opened directly. Example: ejy
				// empty and eka of 10 bytes gives a 10-byte memory stream that is opened and
				// returned.
				if (SBStrUtils.__Global.StringIsEmpty(ejy))
				{
					byte[] data = eka;
					int dataLength;
					if (data != null)
					{
						dataLength = data.Length;
					}
					else
					{
						dataLength = 0;
					}
					if (dataLength > 0)
					{
						stream = new System.IO.MemoryStream();
						stream.Write(eka, 0, dataLength);
						stream.Position = 0L;
						container.Open(stream);
					}
					else
					{
						container.Open(ejz);
					}
				}
				else
				{
					// The second argument is false when input and output paths are equal, which
					// pairs with the parameterless in-place Compress() call in H.
					container.Open(ejy, !(SBStrUtils.__Global.StringEquals(ejy, ekb)));
				}
			}
			catch (System.Exception error)
			{
				// Failures from any of the three Open calls go to lm.b with this message.
				lm.b(error, "Failed to load the ASiC container");
			}
			return stream;
		}
		
		/// <summary>
		/// Writes the container out, choosing the destination by the same rules as the input. The
		/// output path ekb comes first, then the output stream ekc, and otherwise a temporary
		/// MemoryStream whose content is copied into ekd through lm.i.
		/// </summary>
		protected void H(SBASiCContainer.TElASiCContainer container, bool updateMode)
		{
			try
			{
				// When the call comes from w, updateMode is the value of gcz.
				container.UpdateMode = updateMode;
				if (SBStrUtils.__Global.StringIsEmpty(ekb))
				{
					if (ekc == null)
					{
						System.IO.MemoryStream buffer = new System.IO.MemoryStream();
						try
						{
							container.Compress(buffer);
							ekd = lm.i(buffer);
						}
						finally
						{
							object local = buffer;
							pW.e(ref local);
							buffer = (System.IO.MemoryStream)local;
						}
					}
					else
					{
						try
						{
							container.Compress(ekc);
						}
						finally
						{
						}
					}
				}
				else
				{
					// If the input and output paths are the same, the container is written back in
					// place.
					if (SBStrUtils.__Global.StringEquals(ejy, ekb))
					{
						container.Compress();
					}
					else
					{
						container.Compress(ekb);
					}
				}
			}
			catch (System.Exception error)
			{
				lm.b(error, "Failed to compress the ASiC container");
			}
		}
		
		/// <summary>
		/// Opens the container for N. The gcu check stops a second open before i has run.
		/// </summary>
		protected void J()
		{
			if (gcu != null)
			{
				pW.R(1048579, "The document is already opened");
			}
			gcu = aC();
			gdd = G(gcu);
		}
		
		/// <summary>
		/// Opens or creates a container for signing. When no file, stream or non-empty byte input
		/// is set, a new container is created and gda chooses the extended (ASiC-E) or simple
		/// (ASiC-S) form. Otherwise an existing container is loaded through G and keeps its own
		/// form.
		/// </summary>
		protected void u(bool multipleDocuments)
		{
			if (gcu != null)
			{
				pW.R(1048579, "The document is already opened");
			}
			gcu = aC();
			bool createNew;
			if (SBStrUtils.__Global.StringIsEmpty(ejy) && ejz == null)
			{
				byte[] data = eka;
				int dataLength;
				if (data != null)
				{
					dataLength = data.Length;
				}
				else
				{
					dataLength = 0;
				}
				createNew = dataLength == 0;
			}
			else
			{
				createNew = false;
			}
			if (createNew)
			{
				gcu.CreateContainer();
				if (gda)
				{
					gcu.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended;
				}
				else
				{
					gcu.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
					// The simple form with several documents is refused both here for new
					// containers and below for loaded ones.
					if (multipleDocuments)
					{
						pW.R(1048578, "ASiC-S can only be used with a single input document");
					}
				}
			}
			else
			{
				gdd = G(gcu);
				if (gcu.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && multipleDocuments)
				{
					pW.R(1048578, "ASiC-S can only be used with a single input document");
				}
			}
		}
		
		/// <summary>
		/// Walks the archive tree depth first. It adds one DfE per entry to o, with y set to 1, and
		/// recurses into directory entries.
		/// </summary>
		protected void L(SBArcZip.TElZipArchiveDirectoryEntry directory)
		{
			int entryCount = directory.EntriesCount;
			for (int entryIndex = 0; entryIndex < entryCount; entryIndex++)
			{
				DfE item = new DfE();
				try
				{
					item.w(directory[entryIndex]);
					item.y = 1;
					this.o.Add(item);
				}
				finally
				{
					object local = item;
					pW.e(ref local);
					item = (DfE)local;
				}
				// Recursion happens after the directory's own item is added, so a folder precedes
				// its contents in o.
				if (directory[entryIndex].IsDirectory)
				{
					L(directory[entryIndex]);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds o from scratch, starting at the container's root directory.
		/// </summary>
		protected void D()
		{
			this.o.Clear();
			L(gcu.Directory);
		}
		
		/// <summary>
		/// Builds the DSV record list ena from the loaded container without validating anything. It
		/// adds one record per CAdES signature entry, one per XAdES signature entry and one per
		/// timestamp, in container order. signatureIndex counts these records and is passed to the
		/// timestamp and XAdES helpers. The certificates, CRLs and OCSP responses embedded in each
		/// signature are gathered and attached to the last record made for that signature.
		/// </summary>
		protected void t()
		{
			dI();
			eku.Clear();
			ekx.Clear();
			ela.Clear();
			ena.Clear();
			enf = ene;
			eng.Clear();
			// For a simple-form container with a signed entry, that entry's file name is given to
			// every record; otherwise the name is empty.
			string signedEntryName;
			if (gcu.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && gcu.ASiCSSignedEntry() != null)
			{
				signedEntryName = gcu.ASiCSSignedEntry().FileName;
			}
			else
			{
				signedEntryName = "";
			}
			// The three storages are shared by all signatures: for each one they are cleared, then
			// filled by ExtractAllValidationElements.
			SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			SBCRLStorage.TElMemoryCRLStorage crlStorage = new SBCRLStorage.TElMemoryCRLStorage((SBBaseClasses.TSBComponentBase)null);
			SBOCSPStorage.TElOCSPResponseStorage ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
			try
			{
				int signatureIndex = 0;
				int signatureCount = gcu.ASiCSignatureCount;
				for (int signatureNo = 0; signatureNo < signatureCount; signatureNo++)
				{
					SBASiCContainer.TElASiCSignature signature = gcu.get_ASiCSignatures(signatureNo);
					DSV info = null;
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int entryCount = cadesSignature.SignatureEntryCount;
						for (int entryNo = 0; entryNo < entryCount; entryNo++)
						{
							SBASiCContainer.TElASiCCAdESSignatureEntry entry = cadesSignature[entryNo];
							info = new DSV();
							ena.N(info);
							info.enj = this;
							info.b(cadesSignature, entry, signedEntryName);
							// If the signature carries no signing certificate, P looks the signer
							// up by the Signer identifier.
							SBX509.TElX509Certificate signingCertificate = entry.Signature.FindSigningCertificate();
							if (signingCertificate == null)
							{
								signingCertificate = P(entry.Signature.Signer);
							}
							N(info, signingCertificate);
							int timestampCount = entry.Signature.TimestampCount;
							for (int timestampNo = 0; timestampNo < timestampCount; timestampNo++)
							{
								// Timestamps are tagged 12 for signature timestamps and 5 for
								// content timestamps, while validation timestamps get their type
								// mapped through DJz.dU.
								L(signatureIndex, entry.Signature.get_Timestamps(timestampNo).Info, 12);
							}
							timestampCount = entry.Signature.ContentTimestampCount;
							for (int timestampNo = 0; timestampNo < timestampCount; timestampNo++)
							{
								L(signatureIndex, entry.Signature.get_ContentTimestamps(timestampNo).Info, 5);
							}
							timestampCount = entry.Signature.ValidationTimestampCount;
							for (int timestampNo = 0; timestampNo < timestampCount; timestampNo++)
							{
								L(signatureIndex, entry.Signature.get_ValidationTimestamps(timestampNo).Info, DJz.dU(entry.Signature.get_ValidationTimestamps(timestampNo).TimestampType));
							}
							// enu is true when the entry has at least one timestamp of any of the
							// three kinds.
							info.enu = entry.Signature.TimestampCount > 0 || entry.Signature.ContentTimestampCount > 0 || entry.Signature.ValidationTimestampCount > 0;
							signatureIndex++;
						}
					}
					else
					{
						if (signature is SBASiCContainer.TElASiCXAdESSignature)
						{
							SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
							int entryCount = xadesSignature.SignatureEntryCount;
							for (int entryNo = 0; entryNo < entryCount; entryNo++)
							{
								info = new DSV();
								ena.N(info);
								info.enj = this;
								if (xadesSignature[entryNo].Verifier != null)
								{
									L(xadesSignature[entryNo].Verifier, info);
								}
								// XAdESProcessor is cast to TElXAdESVerifier through object. A
								// null verifier skips K, b and Q.
								SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryNo].XAdESProcessor;
								if (verifier != null)
								{
									K(verifier);
									b(verifier, info);
									Q(signatureIndex, verifier);
								}
								info.W(xadesSignature, xadesSignature[entryNo], signedEntryName);
								SBX509.TElX509Certificate signingCertificate = xadesSignature[entryNo].SigningCertificate;
								N(info, signingCertificate);
								signatureIndex++;
							}
						}
						else
						{
							// Signatures of any other type create no record and leave
							// signatureIndex unchanged. info is also null for a CAdES or XAdES
							// signature that has zero entries.
							if (signature is SBASiCContainer.TElASiCTimestamp)
							{
								SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
								info = new DSV();
								ena.N(info);
								info.enj = this;
								info.u(timestamp, signedEntryName);
								SBX509.TElX509Certificate signingCertificate = timestamp.TSPInfo.GetSignerCertificate();
								N(info, signingCertificate);
								signatureIndex++;
							}
						}
					}
					certStorage.Clear();
					crlStorage.Clear();
					ocspStorage.Clear();
					signature.ExtractAllValidationElements(certStorage, crlStorage, ocspStorage);
					// When the signature produced a record, the processed storages go to that
					// record. For a signature with several entries only the final entry's record
					// gets them; with no record, c, RG and Rm still run on the storages.
					if (info != null)
					{
						info.U = c(certStorage);
						info.eoe = RG(crlStorage);
						info.eof = Rm(ocspStorage);
					}
					else
					{
						c(certStorage);
						RG(crlStorage);
						Rm(ocspStorage);
					}
				}
			}
			finally
			{
				object local = certStorage;
				pW.e(ref local);
				certStorage = (SBCustomCertStorage.TElMemoryCertStorage)local;
				local = crlStorage;
				pW.e(ref local);
				crlStorage = (SBCRLStorage.TElMemoryCRLStorage)local;
				local = ocspStorage;
				pW.e(ref local);
				ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)local;
			}
			// ems stays false after loading until S sets it.
			ems = false;
		}
		
		/// <summary>
		/// Validates every record that t created. It walks the signatures in the same order as t,
		/// so signatureIndex lines up with positions in ena.
		/// </summary>
		protected void S()
		{
			ems = true;
			try
			{
				int signatureIndex = 0;
				int signatureCount = gcu.ASiCSignatureCount;
				for (int signatureNo = 0; signatureNo < signatureCount; signatureNo++)
				{
					SBASiCContainer.TElASiCSignature signature = gcu.get_ASiCSignatures(signatureNo);
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						try
						{
							// Container-level validation runs once per signature. Its exceptions
							// are swallowed so the per-entry checks in n still run and record
							// their own outcome.
							gcu.Validate(cadesSignature);
						}
						catch (System.Exception)
						{
						}
						int entryCount = cadesSignature.SignatureEntryCount;
						for (int entryNo = 0; entryNo < entryCount; entryNo++)
						{
							DSV info = ((DSk)ena).G(signatureIndex);
							n(signatureIndex, info, cadesSignature[entryNo]);
							signatureIndex++;
						}
					}
					else
					{
						if (signature is SBASiCContainer.TElASiCXAdESSignature)
						{
							SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
							try
							{
								gcu.Validate(xadesSignature);
							}
							catch (System.Exception)
							{
							}
							int entryCount = xadesSignature.SignatureEntryCount;
							for (int entryNo = 0; entryNo < entryCount; entryNo++)
							{
								DSV info = ((DSk)ena).G(signatureIndex);
								L(signatureIndex, info, xadesSignature[entryNo]);
								signatureIndex++;
							}
						}
						else
						{
							if (signature is SBASiCContainer.TElASiCTimestamp)
							{
								DSV info = ((DSk)ena).G(signatureIndex);
								SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
								K(signatureIndex, info, timestamp);
								signatureIndex++;
							}
						}
					}
				}
			}
			finally
			{
				// enf, which each per-record validator sets, is reset to ene even when validation
				// throws.
				enf = ene;
			}
			// ems starts true and is cleared when any record has a nonzero r_. It therefore ends
			// true only if every record has r_ == 0, which includes the case of an empty ena.
			int infoCount = ena.get_Count();
			for (int infoIndex = 0; infoIndex < infoCount; infoIndex++)
			{
				if (ena.i(infoIndex).r_ != 0)
				{
					ems = false;
				}
			}
		}
		
		/// <summary>
		/// Revalidates one record, chosen by its index in ena. The loop recounts records in t's
		/// order and, when current reaches index, runs the same validator S would use. Example: for
		/// signatures [CAdES with 2 entries, timestamp] and index 2, the CAdES entries take 0 and
		/// 1, and the timestamp matches at 2, so K(2, info, timestamp) runs.
		/// </summary>
		protected void K(int index)
		{
			if ((index < 0 || index >= ena.get_Count()))
			{
				pW.m(index, "Index out of bounds");
			}
			bool found = false;
			int current = 0;
			int signatureCount = gcu.ASiCSignatureCount;
			for (int signatureNo = 0; signatureNo < signatureCount; signatureNo++)
			{
				SBASiCContainer.TElASiCSignature signature = gcu.get_ASiCSignatures(signatureNo);
				if (signature is SBASiCContainer.TElASiCCAdESSignature)
				{
					SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
					int entryCount = cadesSignature.SignatureEntryCount;
					for (int entryNo = 0; entryNo < entryCount; entryNo++)
					{
						if (current == index)
						{
							found = true;
							try
							{
								gcu.Validate(cadesSignature);
							}
							catch (System.Exception)
							{
							}
							DSV info = ((DSk)ena).G(current);
							n(current, info, cadesSignature[entryNo]);
							// break leaves only the entry loop; the found check below then ends
							// the signature loop.
							break;
						}
						current++;
					}
				}
				else
				{
					if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int entryCount = xadesSignature.SignatureEntryCount;
						for (int entryNo = 0; entryNo < entryCount; entryNo++)
						{
							if (current == index)
							{
								found = true;
								try
								{
									gcu.Validate(xadesSignature);
								}
								catch (System.Exception)
								{
								}
								DSV info = ((DSk)ena).G(current);
								L(current, info, xadesSignature[entryNo]);
								break;
							}
							current++;
						}
					}
					else
					{
						if (signature is SBASiCContainer.TElASiCTimestamp)
						{
							if (current == index)
							{
								DSV info = ((DSk)ena).G(current);
								SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
								K(current, info, timestamp);
								break;
							}
							current++;
						}
					}
				}
				if (found)
				{
					return;
				}
			}
		}
		
		protected void i(bool saveChanges)
		{
			object local;
			// gdd is handed to pW.e only when there is no input file name, that is, when the
			// container came from bytes or a stream.
			if ((SBStrUtils.__Global.StringIsEmpty(ejy) && gdd != null))
			{
				local = gdd;
				pW.e(ref local);
				gdd = (System.IO.Stream)local;
				gdd = null;
			}
			o.Clear();
			gcu.Close();
			// aE runs after Close and before gcu itself goes through pW.e.
			this.aE();
			local = gcu;
			pW.e(ref local);
			gcu = (SBASiCContainer.TElASiCContainer)local;
		}
		
		protected void m()
		{
			((cm)this).m();
		}
		
		/// <summary>
		/// The cancel flag travels in a one-element array so the ContainerLoaded handler on ejw can
		/// set it.
		/// </summary>
		protected virtual void t(bool[] cancel)
		{
			if (ejw != null)
			{
				((object)ejw as DSS).FireContainerLoaded(cancel);
			}
		}
		
		/// <summary>
		/// After rl logs the event, ContainerLoaded fires. If the handler sets cancel, pW.R
		/// receives code 1048582 with "Cancelled by the user".
		/// </summary>
		protected void V()
		{
			rl("ContainerLoaded", "");
			bool cancel = false;
			bool[] cancelRef = pW.Wq(cancel);
			t(cancelRef);
			cancel = pW.Wx(cancelRef);
			if (cancel)
			{
				pW.R(1048582, "Cancelled by the user");
			}
		}
		
		/// <summary>
		/// The extract and extractionPath arrays let the FileExtractionStart handler decline an
		/// entry or redirect it.
		/// </summary>
		protected virtual void G(string fileName, long fileSize, string modified, bool[] extract, string[] extractionPath)
		{
			if (ejw != null)
			{
				((object)ejw as DSS).FireFileExtractionStart(fileName, fileSize, modified, extract, extractionPath);
			}
		}
		
		/// <summary>
		/// Runs when a certificate validator has been prepared: it configures the validator through
		/// L and emd.m before the chain is checked.
		/// </summary>
		protected virtual void yT(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			L(validator);
			emd.m(validator);
		}
		
		/// <summary>
		/// Stores the chain outcome on enf, the record being validated, so n, L and K set enf
		/// before any chain validation starts.
		/// </summary>
		protected virtual void M(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			enf.J(validator, validity, reason);
			emd.Y(validator);
		}
		
		/// <summary>
		/// Adapter with the CAdES processor's prepared-event signature; n subscribes it.
		/// </summary>
		protected void G(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			this.yT(validator, certificate);
		}
		
		/// <summary>
		/// Adapter with the CAdES processor's finished-event signature, forwarding to M.
		/// </summary>
		protected void u(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			this.M(validator, certificate, validity, reason);
		}
		
		/// <summary>
		/// Extraction-start callback. While gdb is true, which is its value outside x and b, it
		/// allows extraction with defaults and returns. Otherwise the handler may decline the entry
		/// or set a path, and the destination is chosen in this order: the handler's path, then
		/// ekc, then a new MemoryStream with y set. Example: the handler leaves the path empty and
		/// ekc is null, so the entry goes to memory and y becomes true.
		/// </summary>
		protected void u(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool extract)
		{
			extract = true;
			if (gdb)
			{
				return;
			}
			// y is reset for each entry so f never copies the buffer of an earlier entry.
			y = false;
			string[] pathRef = pW.Wi(entry.ExtractionPath);
			bool[] extractRef = pW.Wq(true);
			this.G(entry.FileName, entry.FileSize, pW.u(entry.FileDateModified), extractRef, pathRef);
			string path = pW.Wu(pathRef);
			if (pW.Wx(extractRef))
			{
				if (!(SBStrUtils.__Global.StringIsEmpty(path)))
				{
					entry.ExtractionPath = path;
				}
				else
				{
					if (ekc != null)
					{
						entry.ExtractionStream = ekc;
					}
					else
					{
						System.IO.Stream buffer = new System.IO.MemoryStream();
						entry.ExtractionStream = buffer;
						y = true;
					}
				}
			}
			else
			{
				extract = false;
			}
		}
		
		/// <summary>
		/// Extraction-finished callback. It copies the buffered entry into ekd only when u had
		/// allocated a memory buffer. The extraction stream is disposed unless it is the output stream.
		/// </summary>
		protected void f(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry)
		{
			// ekd is reset to length 0 for every extracted entry, so after several in-memory
			// extractions only the last entry's bytes remain.
			ekd = pW.L(ekd, 0);
			if (!(gdb))
			{
				if ((entry.ExtractionStream is System.IO.Stream))
				{
					System.IO.Stream stream = default(System.IO.Stream);
					try
					{
						stream = (System.IO.Stream)entry.ExtractionStream;
						if (y)
						{
							// ekd is sized to the buffer's length, and the buffer is rewound and
							// read into ekd in one Read call.
							ekd = pW.L(ekd, (int)stream.Length);
							stream.Position = 0L;
							byte[] buffer = ekd;
							int bufferLength;
							if (buffer != null)
							{
								bufferLength = buffer.Length;
							}
							else
							{
								bufferLength = 0;
							}
							stream.Read(buffer, 0, bufferLength);
						}
					}
					finally
					{
						if (!object.ReferenceEquals(stream, ekc))
						{
							object local = stream;
							pW.e(ref local);
							stream = (System.IO.Stream)local;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Deletes the signature that owns the record at index, together with its manifest, and
		/// removes all records of that signature from ena. The recount follows t's order:
		/// firstIndex marks where the current signature's records start and entryCount holds how
		/// many it has. Example: for [XAdES with 3 entries] and index 1, firstIndex is 0 and
		/// entryCount is 3, so three RemoveAt(0) calls drop records 0 to 2.
		/// </summary>
		protected void f(int index)
		{
			if ((index < 0 || index >= ena.get_Count()))
			{
				pW.m(index, "Index out of bounds");
			}
			int firstIndex = 0;
			int entryCount = 0;
			SBASiCContainer.TElASiCSignature signature = null;
			bool found = false;
			int current = 0;
			int signatureCount = gcu.ASiCSignatureCount;
			for (int signatureNo = 0; signatureNo < signatureCount; signatureNo++)
			{
				signature = gcu.get_ASiCSignatures(signatureNo);
				if (signature is SBASiCContainer.TElASiCCAdESSignature)
				{
					SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
					int count = cadesSignature.SignatureEntryCount;
					for (int entryNo = 0; entryNo < count; entryNo++)
					{
						if (entryNo == 0)
						{
							firstIndex = current;
						}
						if (current == index)
						{
							found = true;
							entryCount = cadesSignature.SignatureEntryCount;
							break;
						}
						current++;
					}
				}
				else
				{
					if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int count = xadesSignature.SignatureEntryCount;
						for (int entryNo = 0; entryNo < count; entryNo++)
						{
							if (entryNo == 0)
							{
								firstIndex = current;
							}
							if (current == index)
							{
								found = true;
								entryCount = xadesSignature.SignatureEntryCount;
								break;
							}
							current++;
						}
					}
					else
					{
						if (signature is SBASiCContainer.TElASiCTimestamp)
						{
							// A timestamp has exactly one record, so firstIndex is set on every
							// visit.
							firstIndex = current;
							if (current == index)
							{
								found = true;
								entryCount = 1;
								break;
							}
							current++;
						}
					}
				}
				if (found)
				{
					break;
				}
			}
			if (found)
			{
				if (signature.Manifest != null)
				{
					gcu.DeleteManifest(signature.Manifest, false);
				}
				// The record's name is read before deletion, because ena is about to shrink and
				// the name is needed to purge eng below.
				string signatureName = ena.i(index).Ga();
				gcu.DeleteSignature(signature);
				for (int removed = 0; removed < entryCount; removed++)
				{
					ena.RemoveAt(firstIndex);
				}
				int itemIndex = 0;
				while (itemIndex < eng.get_Count())
				{
					string itemName = eng.G(itemIndex).GL();
					// An eng item is removed if its GL() equals the signature name, or starts with
					// that name followed by the single character cT.x().
					if (SBStrUtils.__Global.StringEquals(itemName, signatureName) || SBStrUtils.__Global.StringStartsWith(itemName, string.Concat(signatureName, new string(cT.x(), 1))))
					{
						eng.RemoveAt(itemIndex);
					}
					else
					{
						// itemIndex advances only when nothing is removed, because RemoveAt shifts
						// the later items down.
						itemIndex++;
					}
				}
			}
			else
			{
				// Reached when the container holds fewer records than ena's bounds allowed, so the
				// two disagree.
				pW.R(1048579, "Inconsistent state");
			}
		}
		
		/// <summary>
		/// c() below casts end to DSk, which is the type created here.
		/// </summary>
		protected override cY yp()
		{
			return new DSk();
		}
		
		/// <summary>
		/// Extraction target that x and b pass to Extract.
		/// </summary>
		public string R()
		{
			return gcw;
		}
		
		public void Q(string j)
		{
			gcw = j;
		}
		
		/// <summary>
		/// Form flag for new containers: true selects the extended form in u.
		/// </summary>
		public bool P()
		{
			return gda;
		}
		
		public void m(bool j)
		{
			gda = j;
		}
		
		/// <summary>
		/// Returns the entry list that D fills.
		/// </summary>
		public Dfc G()
		{
			return this.o;
		}
		
		public DSk c()
		{
			return (DSk)end;
		}
		
		/// <summary>
		/// Validates one CAdES entry and fills info. The record first becomes enf and its results
		/// are cleared through Gi, then data is copied from the CMS signature and the form level is
		/// chosen. Next T may switch off the signature or chain check, and finally
		/// ValidateTimestamp checks each timestamp.
		/// </summary>
		protected void n(int index, DSV info, SBASiCContainer.TElASiCCAdESSignatureEntry entry)
		{
			enf = info;
			info.Gi();
			((cm)this).V();
			SBCMS.TElCMSSignature signature = entry.Signature;
			SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
			try
			{
				processor.TrustedCertificates = ekp;
				SBX509.TElX509Certificate signerCertificate = P(signature.Signer);
				if (signerCertificate != null)
				{
					N(info, signerCertificate);
				}
				info.eny = DJz.dC(signature.DigestAlgorithm);
				info.a = SBStrUtils.__Global.OIDToStr(signature.ContentType);
				info.enu = (signature.TimestampCount > 0);
				((cW)info).l = signature.SigningTime;
				((cW)info).T = pW.ay();
				if (signature.SignaturePolicy.Included)
				{
					((cW)info).v = SBStrUtils.__Global.OIDToStr(signature.SignaturePolicy.PolicyIdentifier);
					info.enz = signature.SignaturePolicy.PolicyHash.HashValue;
					info.eoa = DJz.dC(signature.SignaturePolicy.PolicyHash.HashAlgorithm);
					int qualifierCount = signature.SignaturePolicy.QualifierCount;
					for (int qualifierNo = 0; qualifierNo < qualifierCount; qualifierNo++)
					{
						// URI qualifiers set C. User-notice qualifiers resize eoc to the notice
						// count and set eod and a. Other qualifier types are ignored, and a later
						// qualifier of the same kind overwrites an earlier one.
						if ((int)signature.SignaturePolicy[qualifierNo].QualifierType == (int)SBPKCS7.TSBPKCS7SignaturePolicyQualifierType.sbpqtURI)
						{
							info.C = signature.SignaturePolicy[qualifierNo].URI;
						}
						else
						{
							if ((int)signature.SignaturePolicy[qualifierNo].QualifierType == (int)SBPKCS7.TSBPKCS7SignaturePolicyQualifierType.sbpqtUserNotice)
							{
								info.eoc = pW.Q(info.eoc, signature.SignaturePolicy[qualifierNo].NoticeNumberCount);
								int noticeCount = signature.SignaturePolicy[qualifierNo].NoticeNumberCount;
								for (int noticeNo = 0; noticeNo < noticeCount; noticeNo++)
								{
									info.eoc[noticeNo] = signature.SignaturePolicy[qualifierNo][noticeNo];
								}
								info.eod = signature.SignaturePolicy[qualifierNo].Organization;
								((cW)info).a = signature.SignaturePolicy[qualifierNo].ExplicitText;
							}
						}
					}
				}
				// The checks run from the most complete form to the least, so the first match
				// decides. For example, an LTA signature that would also pass the BES test gets 5,
				// not 6. At each level the baseline test comes first, and 0 means no test matched.
				if (processor.IsBaselineLTA(false))
				{
					((DDY)info).a = 5;
				}
				else if (processor.IsExtendedA(false))
				{
					((DDY)info).a = 28;
				}
				else if (processor.IsBaselineLT(false))
				{
					((DDY)info).a = 4;
				}
				else if (processor.IsExtendedXLType2(false))
				{
					((DDY)info).a = 27;
				}
				else if (processor.IsExtendedXLType1(false))
				{
					((DDY)info).a = 26;
				}
				else if (processor.IsXLType2(false))
				{
					((DDY)info).a = 15;
				}
				else if (processor.IsXLType1(false))
				{
					((DDY)info).a = 14;
				}
				else if (processor.IsExtendedXType2(false))
				{
					((DDY)info).a = 23;
				}
				else if (processor.IsExtendedXType1(false))
				{
					((DDY)info).a = 22;
				}
				else if (processor.IsXType2(false))
				{
					((DDY)info).a = 12;
				}
				else if (processor.IsXType1(false))
				{
					((DDY)info).a = 11;
				}
				else if (processor.IsExtendedC(false))
				{
					((DDY)info).a = 20;
				}
				else if (processor.IsC(false))
				{
					((DDY)info).a = 9;
				}
				else if (processor.IsBaselineT())
				{
					((DDY)info).a = 3;
				}
				else if (processor.IsExtendedT())
				{
					((DDY)info).a = 19;
				}
				else if (processor.IsT())
				{
					((DDY)info).a = 8;
				}
				else if (processor.IsExtendedEPES())
				{
					((DDY)info).a = 18;
				}
				else if (processor.IsEPES())
				{
					((DDY)info).a = 7;
				}
				else if (processor.IsBaselineB())
				{
					((DDY)info).a = 2;
				}
				else if (processor.IsExtendedBES())
				{
					((DDY)info).a = 17;
				}
				else if (processor.IsBES())
				{
					((DDY)info).a = 6;
				}
				else
				{
					((DDY)info).a = 0;
				}
				// T receives the signer identity and whether a certificate was found, and may
				// clear either flag through these one-element arrays.
				bool[] validateSignatureRef = pW.Wq(true);
				bool[] validateChainRef = pW.Wq(true);
				this.T(index, info.Ga(), info.Gf(), info.GQ(), info.Gj(), (!(signerCertificate == null)), validateSignatureRef, validateChainRef);
				bool validateSignature = pW.Wx(validateSignatureRef);
				bool validateChain = pW.Wx(validateChainRef);
				// Both checks need a signer certificate. Without one, a requested signature check
				// records ens as 3.
				if (signerCertificate != null && validateSignature)
				{
					k(0, string.Concat(ejx, ".BeforeSignatureValidate.CMSSignature"), signature);
					k(0, string.Concat(ejx, ".BeforeSignatureValidate.SignatureProcessor"), processor);
					SBPKICommon.TSBCMSSignatureValidity validity = signature.Validate();
					info.ens = DSY.m(validity);
					bool[] stopRef = pW.Wq(false);
					this.d(index, info.Ga(), info.Gf(), info.GQ(), info.Gj(), info.ens, stopRef);
					if (pW.Wx(stopRef))
					{
						cT.G();
					}
					if (validateChain)
					{
						// Chain options come from component settings. Revocation checking is on
						// when q_ is nonzero, and ValidationMoment is set only when elz is not
						// empty.
						processor.ForceCompleteChainValidation = elg;
						processor.IgnoreChainValidationErrors = elh;
						processor.PerformRevocationCheck = !((this.q_ == 0));
						processor.OfflineMode = this.Td();
						processor.GracePeriod = eld;
						if (!(SBDateUtils.__Global.IsEmptyDateTime(elz)))
						{
							processor.ValidationMoment = elz;
						}
						((cm)this).V();
						DDa.G(eku, (SBCustomCertStorage.TElCustomCertStorage)ekr, false);
						DDa.w(ekx, eks, false);
						DDa.x(ela, ekt, false);
						processor.TrustedCertificates = ekp;
						// These handlers route validator preparation to yT and results to M, which
						// writes into enf; that is why enf was set to info at the start.
						processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(this.G);
						processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(this.u);
						k(0, string.Concat(ejx, ".BeforeChainValidate.CMSSignature"), signature);
						k(0, string.Concat(ejx, ".BeforeChainValidate.SignatureProcessor"), processor);
						processor.Validate();
						string signerName;
						if (signerCertificate != null)
						{
							signerName = signerCertificate.SubjectRDN.SaveToDNString();
						}
						else
						{
							signerName = "";
						}
						stopRef = pW.Wq(false);
						this.h(index, info.Ga(), signerName, ((cW)info).h, info.Gw(), stopRef);
						if (pW.Wx(stopRef))
						{
							cT.G();
						}
					}
				}
				else
				{
					if (((signerCertificate == null) && validateSignature))
					{
						info.ens = 3;
						bool[] stopRef = pW.Wq(false);
						this.d(index, info.Ga(), info.Gf(), info.GQ(), info.Gj(), info.ens, stopRef);
						if (pW.Wx(stopRef))
						{
							cT.G();
						}
					}
				}
				int timestampCount = signature.TimestampCount;
				for (int timestampNo = 0; timestampNo < timestampCount; timestampNo++)
				{
					ValidateTimestamp(signature.get_Timestamps(timestampNo), 12, info);
				}
				timestampCount = signature.ContentTimestampCount;
				for (int timestampNo = 0; timestampNo < timestampCount; timestampNo++)
				{
					ValidateTimestamp(signature.get_ContentTimestamps(timestampNo), 5, info);
				}
				timestampCount = signature.ValidationTimestampCount;
				for (int timestampNo = 0; timestampNo < timestampCount; timestampNo++)
				{
					// Validation timestamps pass type 0 here, whereas t maps their type through
					// DJz.dU.
					ValidateTimestamp(signature.get_ValidationTimestamps(timestampNo), 0, info);
				}
			}
			finally
			{
				object local = processor;
				pW.e(ref local);
				processor = (SBCAdES.TElCAdESSignatureProcessor)local;
			}
		}
		
		/// <summary>
		/// Validates one XAdES entry. The signer certificate comes from the first X509Data key-info
		/// element that yields one: its own certificate, else the first chain's certificate in its
		/// storage, else the storage's first certificate. If an entry of eku holds the same
		/// certificate, its position and the subject DN are stored in enm and enp.
		/// </summary>
		protected void L(int index, DSV info, SBASiCContainer.TElASiCXAdESSignatureEntry entry)
		{
			enf = info;
			info.Gi();
			SBXMLAdESIntf.TElXAdESVerifier verifier;
			verifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)entry.XAdESProcessor;
			if (verifier != null) L(verifier);
			((cm)this).V();
			if (verifier != null) ((DDY)info).a = DXz.m(verifier.XAdESForm);
			info.eny = DJz.dC(entry.HashAlgorithm);
			k(0, string.Concat(ejx, ".BeforeValidateSignature.XMLVerifier"), entry.Verifier);
			k(0, string.Concat(ejx, ".BeforeValidateSignature.XAdESVerifier"), verifier);
			SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
			SBX509.TElX509Certificate signerCertificate = null;
			int keyInfoCount = entry.Verifier.Signature.KeyInfo.Count;
			for (int keyInfoNo = 0; keyInfoNo < keyInfoCount; keyInfoNo++)
			{
				if ((entry.Verifier.Signature.KeyInfo[keyInfoNo] is SBXMLSec.TElXMLKeyInfoX509Data))
				{
					x509Data = entry.Verifier.Signature.KeyInfo[keyInfoNo] as SBXMLSec.TElXMLKeyInfoX509Data;
					if (x509Data.Certificate != null)
					{
						signerCertificate = x509Data.Certificate;
					}
					else
					{
						if ((x509Data.CertStorage != null && x509Data.CertStorage.Count > 0))
						{
							if (x509Data.CertStorage.ChainCount > 0)
							{
								signerCertificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
							}
							else
							{
								signerCertificate = x509Data.CertStorage[0];
							}
						}
					}
					if (signerCertificate != null)
					{
						int knownCount = eku.get_Count();
						for (int knownIndex = 0; knownIndex < knownCount; knownIndex++)
						{
							if (eku.Q(knownIndex).ms().SameCertificate(signerCertificate))
							{
								info.enm = knownIndex;
								info.enp = signerCertificate.SubjectRDN.SaveToDNString();
								break;
							}
						}
						// The search stops at the first X509Data that yields a certificate; an
						// X509Data without one lets the loop go on, and x509Data keeps the last
						// one seen.
						break;
					}
				}
			}
			N(info, signerCertificate);
			bool[] validateSignatureRef = pW.Wq(true);
			bool[] validateChainRef = pW.Wq(true);
			this.T(index, info.Ga(), info.Gf(), info.GQ(), info.Gj(), (!(signerCertificate == null)), validateSignatureRef, validateChainRef);
			bool validateSignature = pW.Wx(validateSignatureRef);
			bool validateChain = pW.Wx(validateChainRef);
			// If signature validation is declined, ens is 3 without a certificate and 1 with one.
			// Nothing else runs, not even the d callback.
			if (!(validateSignature))
			{
				if (signerCertificate == null)
				{
					info.ens = 3;
				}
				else
				{
					info.ens = 1;
				}
				return;
			}
			// Otherwise ens starts from the entry's stored validity.
			info.ens = DSY.u(entry.Validity);
			if (verifier != null)
			{
				k(0, string.Concat(ejx, ".AfterPrepareVerifier.XAdESVerifier"), verifier);
				// When ens is 0 and cT.yg(info.y) holds, a first t pass with both flags false can
				// lower ens to 2.
				if (info.ens == 0)
				{
					b(verifier, info);
					if (((cT.yg(info.y) && !(t(verifier, index, info, false, false)))))
					{
						info.ens = 2;
					}
				}
			}
			else
			{
				b(verifier, info);
			}
			bool[] stopRef = pW.Wq(false);
			this.d(index, info.Ga(), info.Gf(), info.GQ(), info.Gj(), info.ens, stopRef);
			if (pW.Wx(stopRef))
			{
				cT.G();
			}
			// With a valid signature, forms for which cT.yg(info.y) holds are checked by t with
			// validateChain. Other forms get chain validation through G only if validateChain is
			// set, using the X509Data storage when there is one.
			if (info.ens == 0)
			{
				if (cT.yg(info.y))
				{
					k(0, string.Concat(ejx, ".BeforeVerifyXAdES.XAdESVerifier"), verifier);
					((cm)this).V();
					// The V call is paired with m in a finally block, so m runs even when
					// verification throws.
					try
					{
						t(verifier, index, info, validateChain, true);
					}
					finally
					{
						((cm)this).m();
					}
				}
				else
				{
					if (validateChain)
					{
						((cm)this).V();
						try
						{
							if (x509Data != null)
							{
								G(index, info, signerCertificate, x509Data.CertStorage);
							}
							else
							{
								G(index, info, signerCertificate, (SBCustomCertStorage.TElCustomCertStorage)null);
							}
						}
						finally
						{
							((cm)this).m();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Validates a standalone ASiC timestamp, with the form level fixed at 1. If P finds no
		/// signer certificate by signer ID and ekj is set, the certificate is searched for in ekr.
		/// The chain is validated at the timestamp's own time, with the timestamp's embedded
		/// certificates added as known ones.
		/// </summary>
		protected void K(int index, DSV info, SBASiCContainer.TElASiCTimestamp timestamp)
		{
			// validity starts as cvChainUnvalidated, so enq reflects an unvalidated chain if no
			// signer certificate is ever found.
			SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
			int reason = 0;
			enf = info;
			info.Gi();
			((cm)this).V();
			((DDY)info).a = 1;
			info.eny = DJz.dC(timestamp.TSPInfo.HashAlgorithm);
			SBX509.TElX509Certificate signerCertificate = P(timestamp.TSPInfo.GetSignerID());
			bool[] validateSignatureRef = pW.Wq(true);
			bool[] validateChainRef = pW.Wq(true);
			this.T(index, info.Ga(), timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), (!(signerCertificate == null)), validateSignatureRef, validateChainRef);
			bool validateSignature = pW.Wx(validateSignatureRef);
			bool validateChain = pW.Wx(validateChainRef);
			bool[] stopRef;
			if (validateSignature)
			{
				try
				{
					SBASiCContainer.TSBASiCSignatureValidity signatureValidity = gcu.Validate(timestamp);
					info.ens = DSY.u(signatureValidity);
				}
				catch (System.Exception)
				{
					// An exception from container validation becomes ens 4.
					info.ens = 4;
				}
				stopRef = pW.Wq(false);
				this.d(index, info.Ga(), timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), info.ens, stopRef);
				if (pW.Wx(stopRef))
				{
					cT.G();
				}
			}
			if (validateChain)
			{
				SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
				try
				{
					((cm)this).V();
					L(validator);
					emd.m(validator);
					validator.LookupCRLByNameIfDPNotPresent = true;
					validator.AddKnownCertificates(timestamp.TSPInfo.Certificates);
					k(0, string.Concat(ejx, ".BeforeValidateTimestamp.Validator"), validator);
					if (signerCertificate != null)
					{
						validator.Validate(signerCertificate, (SBCustomCertStorage.TElCustomCertStorage)null, elg, timestamp.TSPInfo.Time, ref validity, ref reason);
					}
					else
					{
						if (ekj != null)
						{
							signerCertificate = timestamp.TSPInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)ekr);
							if (signerCertificate != null)
							{
								validator.Validate(signerCertificate, (SBCustomCertStorage.TElCustomCertStorage)null, elg, timestamp.TSPInfo.Time, ref validity, ref reason);
							}
						}
					}
					info.enq = DJz.yO(validity);
					info.enr = DJz.yE(reason);
					info.ent = validator.InternalLogger.Log.Text;
				}
				finally
				{
					emd.Y(validator);
					object local = validator;
					pW.e(ref local);
					validator = (SBCertValidator.TElX509CertificateValidator)local;
				}
				string signerName;
				if (signerCertificate != null)
				{
					signerName = signerCertificate.SubjectRDN.SaveToDNString();
				}
				else
				{
					signerName = "";
				}
				stopRef = pW.Wq(false);
				this.h(index, info.Ga(), signerName, ((cW)info).h, info.Gw(), stopRef);
				if (pW.Wx(stopRef))
				{
					cT.G();
				}
			}
			else
			{
				// When chain validation is declined, enq is 3.
				info.enq = 3;
			}
		}
		
		/// <summary>
		/// Reads the two properties kept here: UseUTF8Filenames maps to O and Overwrite to gdc,
		/// both converted with yn().yB. Every other name goes to the base class.
		/// </summary>
		protected override string rp(string name)
		{
			string result;
			if (pW.x(name, "UseUTF8Filenames"))
			{
				result = yn().yB(O);
			}
			else
			{
				if (pW.x(name, "Overwrite"))
				{
					result = yn().yB(gdc);
				}
				else
				{
					result = base.rp(name);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Setter counterpart of rp, parsing the value through yn().u.
		/// </summary>
		protected override void M(string name, string value)
		{
			if (pW.x(name, "UseUTF8Filenames"))
			{
				O = yn().u(value);
			}
			else
			{
				if (pW.x(name, "Overwrite"))
				{
					gdc = yn().u(value);
				}
				else
				{
					base.M(name, value);
				}
			}
		}
		
		protected override void yk()
		{
			// The base class resets first, then ResetState restores this class's own defaults.
			base.yk();
			ResetState();
		}
		
		/// <summary>
		/// gcv is created once here and is not touched by ResetState. o is created and H(true)
		/// applied to it before ResetState sets the remaining defaults.
		/// </summary>
		public DSr(object j, object q) : base(j, q)
		{
			gcu = null;
			gcz = false;
			gcv = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			gcx = null;
			gdd = null;
			this.o = new Dfc();
			this.o.H(true);
			ResetState();
		}
		
		/// <summary>
		/// Passes gcv, gcx, o and gcu through pW.e before base.ys runs.
		/// </summary>
		public override void ys()
		{
			object local = gcv;
			pW.e(ref local);
			gcv = (SBDiskFSAdapter.TElDiskFileSystemAdapter)local;
			local = gcx;
			pW.e(ref local);
			gcx = (System.IO.MemoryStream)local;
			local = this.o;
			pW.e(ref local);
			this.o = (Dfc)local;
			local = gcu;
			pW.e(ref local);
			gcu = (SBASiCContainer.TElASiCContainer)local;
			base.ys();
		}
		
		/// <summary>
		/// Opens the container for editing and is refused while gcy is set. The steps run in order
		/// because each uses the previous one's result, and S runs only when emt is set and ena has
		/// records. gcy is set only after every step succeeds. Any failure first runs i(false) and
		/// rethrows; pT exceptions then pass through and others go to lm.b.
		/// </summary>
		public void N()
		{
			if (gcy)
			{
				pW.R(1048579, "The component is already in edit mode");
			}
			try
			{
				try
				{
					// ekd is reset through pW.ar before the operation.
					ekd = pW.ar();
					J();
					D();
					t();
					if (emt && ena.get_Count() > 0)
					{
						S();
					}
					V();
					gcy = true;
				}
				catch (System.Exception)
				{
					i(false);
					throw;
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (System.Exception error)
			{
				lm.b(error, "Operation failed");
			}
		}
		
		/// <summary>
		/// Ends editing. With j true, the container is written out through H using gcz as update
		/// mode, and then i releases it. gcy is cleared and m runs in finally, so edit mode ends
		/// even if the release fails.
		/// </summary>
		public void w(bool j)
		{
			if (gcu == null)
			{
				pW.R(1048579, "The document is not opened");
			}
			if (!(gcy))
			{
				pW.R(1048579, "The component is not in edit mode");
			}
			try
			{
				ekd = pW.ar();
				if (j)
				{
					k(0, ejx + ".BeforeSign.ASiCContainer", gcu);
					H(gcu, gcz);
				}
				try
				{
					i(j);
				}
				finally
				{
					gcy = false;
					m();
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (System.Exception error)
			{
				lm.b(error, "Operation failed");
			}
		}
		
		/// <summary>
		/// Revalidates one record, looked up through ena.A on cT.yv(j). A negative result calls
		/// cT.m before K, which checks bounds again.
		/// </summary>
		public void P(string j)
		{
			if (gcu == null)
			{
				pW.R(1048579, "The document is not opened");
			}
			try
			{
				int index = ena.A(cT.yv(j));
				if (index < 0)
				{
					cT.m();
				}
				K(index);
			}
			catch (pT)
			{
				throw;
			}
			catch (System.Exception error)
			{
				lm.b(error, "Operation failed");
			}
		}
		
		/// <summary>
		/// Extracts one archive entry by path into gcw. gdb is false during the call so u and f run
		/// their event and buffer logic, and finally sets it back to true. A directory and a
		/// missing path each give their own 1048583 message.
		/// </summary>
		public void x(string j)
		{
			if (gcu == null)
			{
				pW.R(1048579, "The document is not opened");
			}
			try
			{
				gdb = false;
				try
				{
					SBArcZip.TElZipArchiveDirectoryEntry entry = gcu.Directory.EntryWithPath(j);
					if (entry != null)
					{
						if (entry.IsDirectory)
						{
							pW.R(1048583, "The archive entry is a directory");
						}
						else
						{
							gcu.Extract(entry, gcw);
						}
					}
					else
					{
						pW.R(1048583, "The specified file was not found in archive");
					}
				}
				finally
				{
					gdb = true;
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (System.Exception error)
			{
				lm.b(error, "Operation failed");
			}
		}
		
		/// <summary>
		/// Extracts files into gcw. When pW.J(j) holds, every non-directory entry except mimetype
		/// is extracted; otherwise only entries whose file name appears in the selected record's k
		/// list. Only the direct entries of gcu.Directory are visited, unlike L, which recurses.
		/// </summary>
		public void b(string j)
		{
			if (gcu == null)
			{
				pW.R(1048579, "The document is not opened");
			}
			try
			{
				if (pW.J(j))
				{
					gdb = false;
					try
					{
						int entryCount = gcu.Directory.EntriesCount;
						for (int entryIndex = 0; entryIndex < entryCount; entryIndex++)
						{
							SBArcZip.TElZipArchiveDirectoryEntry entry = gcu.Directory[entryIndex];
							if ((!(entry.IsDirectory) && !(SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype"))))
							{
								gcu.Extract(entry, gcw);
							}
						}
					}
					finally
					{
						gdb = true;
					}
				}
				else
				{
					int index = ena.A(cT.yv(j));
					if (index < 0)
					{
						cT.m();
					}
					if ((index < 0 || index >= ena.get_Count()))
					{
						pW.m(index, "Index out of bounds");
					}
					DSV info = c().u(index);
					gdb = false;
					try
					{
						int entryCount = gcu.Directory.EntriesCount;
						for (int entryIndex = 0; entryIndex < entryCount; entryIndex++)
						{
							SBArcZip.TElZipArchiveDirectoryEntry entry = gcu.Directory[entryIndex];
							if (((!(entry.IsDirectory) && !(SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype"))) && info.k.IndexOf(entry.FileName) >= 0))
							{
								gcu.Extract(entry, gcw);
							}
						}
					}
					finally
					{
						gdb = true;
					}
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (System.Exception error)
			{
				lm.b(error, "Operation failed");
			}
		}
		
		/// <summary>
		/// Same result as c().
		/// </summary>
		public DSk f()
		{
			return c();
		}
		
		/// <summary>
		/// Returns the static descriptor instance of the nested Jm class.
		/// </summary>
		public override pu.wy yn()
		{
			return Jm.b;
		}
		
		/// <summary>
		/// Validates one CMS timestamp of a CAdES signature and, if it is valid, may move info's T
		/// time earlier. L lets the callback turn off either check. signatureValidity is DSY.m of
		/// the first signer's result when the timestamp validates, 2 when it fails but Info exists,
		/// and 4 when Info is null.
		/// </summary>
		void ValidateTimestamp(SBCMS.TElCMSTimestamp timestamp, int timestampType, DSV info)
		{
			bool validateSignature = true;
			bool validateChain = true;
			L(timestamp.Info, timestampType, ref validateSignature, ref validateChain);
			if (validateSignature)
			{
				int signatureValidity;
				if (timestamp.Validate())
				{
					signatureValidity = DSY.m(timestamp[0].Validate());
				}
				else
				{
					if (timestamp.Info != null)
					{
						signatureValidity = 2;
					}
					else
					{
						signatureValidity = 4;
					}
				}
				SBX509.TElX509Certificate signerCertificate = timestamp.Info != null ? P(timestamp.Info.GetSignerID()) : null;
				SBX509.TSBCertificateValidity chainValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
				int reason = 0;
				if ((validateChain && signerCertificate != null))
				{
					SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
					try
					{
						emd.m(validator);
						L(validator);
						validator.LookupCRLByNameIfDPNotPresent = true;
						// The chain is checked at elz, whereas the standalone timestamps in K are
						// checked at their own time.
						validator.Validate(signerCertificate, timestamp.Info.Certificates, elg, elz, ref chainValidity, ref reason);
						K(timestamp.Info, validator, signatureValidity, chainValidity, reason);
						emd.Y(validator);
					}
					finally
					{
						object local = validator;
						pW.e(ref local);
						validator = (SBCertValidator.TElX509CertificateValidator)local;
					}
				}
				else
				{
					// Without a signer certificate, reason 32 goes to K and no validator is
					// passed.
					if (signerCertificate == null)
					{
						reason = 32;
					}
					K(timestamp.Info, (SBCertValidator.TElX509CertificateValidator)null, signatureValidity, chainValidity, reason);
				}
				// T is updated only for a valid signature with Info, plus a cvOk chain when chain
				// checking was on. It keeps the earliest time: with T at 12:00, a valid timestamp
				// at 11:30 sets T to 11:30, while one at 12:30 leaves it. When pW.x(T) holds, T is
				// simply taken from the timestamp.
				if ((((timestamp.Info != null && signatureValidity == 0)) && ((validateChain ? (chainValidity == SBX509.TSBCertificateValidity.cvOk) : true))))
				{
					if (!(pW.x(((cW)info).T)))
					{
						if (SBDateUtils.__Global.DateTimeBefore(timestamp.Info.Time, ((cW)info).T))
						{
							((cW)info).T = timestamp.Info.Time;
						}
					}
					else
					{
						((cW)info).T = timestamp.Info.Time;
					}
				}
			}
		}
		
		/// <summary>
		/// Type descriptor for the component: yZ reports DSr, W builds a DSr from the two given
		/// arguments, and the static b instance is what yn returns.
		/// </summary>
		public class Jm : DDc.xG
		{
			internal static readonly DSr.Jm b;
			
			public Jm()
			{
			}
			
			public override System.Type yZ()
			{
				return typeof(DSr);
			}
			
			static Jm()
			{
				b = new DSr.Jm();
			}
			
			public override object W(object j, object q)
			{
				return new DSr(j, q);
			}
			
			public override void dT()
			{
				base.dT();
			}
			
			public override void dr()
			{
				base.dr();
			}
		}
		
		/// <summary>
		/// The opened container; J and u refuse to run while it is non-null.
		/// </summary>
		protected SBASiCContainer.TElASiCContainer gcu;
		
		protected SBDiskFSAdapter.TElDiskFileSystemAdapter gcv;
		
		/// <summary>
		/// Extraction target, set through Q.
		/// </summary>
		protected string gcw;
		
		protected System.IO.MemoryStream gcx;
		
		/// <summary>
		/// Edit-mode flag, set at the end of N and cleared in w.
		/// </summary>
		protected bool gcy;
		
		/// <summary>
		/// Update mode that w passes to H.
		/// </summary>
		protected bool gcz;
		
		protected bool gda;
		
		/// <summary>
		/// True outside x and b; while it is true, u and f skip their work.
		/// </summary>
		protected bool gdb;
		
		/// <summary>
		/// Set by u when an entry is buffered in memory, and read by f to copy the buffer into ekd.
		/// </summary>
		protected bool y;
		
		/// <summary>
		/// Backs the UseUTF8Filenames property, which aC applies.
		/// </summary>
		protected bool O;
		
		/// <summary>
		/// Backs the Overwrite property, which G checks.
		/// </summary>
		protected bool gdc;
		
		protected Dfc o;
		
		/// <summary>
		/// Stream returned by G for byte input, kept until i.
		/// </summary>
		protected System.IO.Stream gdd;
	}
}
