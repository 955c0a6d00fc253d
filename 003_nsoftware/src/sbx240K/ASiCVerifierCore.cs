/*
 * Loads an ASiC container from an input file name, a byte array or a stream, records its zip
 * directory in FFiles, and builds one ArU info record per signature entry or container timestamp,
 * then validates those records and reports each step through overridable callbacks. The public
 * Open, Close, Revalidate, ExtractFile and Unpack methods wrap the protected Do* steps, and all
 * but Open first check that FASiCContainer is set. Info records in efc are indexed in one flat
 * order: container signatures in sequence, each CAdES or XAdES signature adding one record per
 * entry and each container timestamp adding one. Loading, validation, revalidation and removal
 * each walk the container in that same order to map an index back to its entry. efg points at the
 * record under validation so certificate validator callbacks can write into it.
 */
using System;
using System.IO;
using SBASiCContainer;
using SBArcZip;
using SBBaseClasses;
using SBCAdES;
using SBCertValidator;
using SBCMS;
using SBCRLStorage;
using SBCustomCertStorage;
using SBDiskFSAdapter;
using SBOCSPStorage;
using SBX509;
using SBXMLAdESIntf;
using SBXMLSec;

namespace sbx240k
{
	/// <summary>
	/// Keeps at most one container open: FASiCContainer is null when nothing is open, and both
	/// DoLoadASiCContainer and DoCreateContainer refuse to start while it is set.
	/// </summary>
	public class ASiCVerifierCore : AAf
	{
		protected TElASiCContainer FASiCContainer;
		protected TElDiskFileSystemAdapter FDiskFSAdapter;
		/// <summary>
		/// Destination directory handed to FASiCContainer.Extract by ExtractFile and Unpack;
		/// ClearProperties resets it to an empty string.
		/// </summary>
		protected string FExtractPath;
		protected MemoryStream FMemoryStream;
		/// <summary>
		/// Becomes true only at the end of a successful Open; Open refuses to run while it is set,
		/// and Close requires it and clears it even when closing fails.
		/// </summary>
		protected bool FEdit;
		/// <summary>
		/// Passed as the container's UpdateMode when Close saves changes; the constructor sets it
		/// to false.
		/// </summary>
		protected bool FUpdateMode;
		protected bool FExtendedForm;
		/// <summary>
		/// True except while ExtractFile or Unpack is running; while it is true, the extraction
		/// start handler allows entries without calling the user callback and the completion
		/// handler does nothing.
		/// </summary>
		protected bool FHeadersOnly;
		/// <summary>
		/// Set by the extraction start handler when an entry goes into a temporary memory stream,
		/// so that the completion handler copies those bytes into ech.
		/// </summary>
		protected bool FSkipUpdateFile;
		/// <summary>
		/// Copied into UseUTF8Filenames when a container is created, so changing it affects only
		/// containers created afterwards.
		/// </summary>
		protected bool FUTF8;
		/// <summary>
		/// Flat list of the container's zip entries, filled by CopyTOC and emptied when the
		/// container closes.
		/// </summary>
		protected AXf FFiles;

		/// <summary>
		/// Holds the memory stream that LoadASiCContainer builds from byte input; it has to stay
		/// alive while the container reads from it and is released in DoCloseContainer.
		/// </summary>
		protected Stream FStream;

		/// <summary>
		/// Resets the per-document state to its defaults; it reads FFiles without a null check, so
		/// FFiles must exist before this is called.
		/// </summary>
		private void ClearProperties()
		{
			object RefObj;
			if (FASiCContainer != null)
			{
				RefObj = FASiCContainer;
				fo.v(ref RefObj);
				FASiCContainer = (TElASiCContainer)RefObj;
			}
			FFiles.Clear();
			if (FMemoryStream != null)
			{
				RefObj = FMemoryStream;
				fo.v(ref RefObj);
				FMemoryStream = (MemoryStream)RefObj;
			}
			// A new FMemoryStream replaces the old one, so the field is non-null after every
			// reset.
			FMemoryStream = new MemoryStream();
			if (FStream != null)
			{
				RefObj = FStream;
				fo.v(ref RefObj);
				FStream = (System.IO.Stream)RefObj;
				FStream = null;
			}
			FExtractPath = "";
			FExtendedForm = false;
			FEdit = false;
			// Headers-only is the resting state; only the explicit extraction methods turn it off
			// for the length of their work.
			FHeadersOnly = true;
			FSkipUpdateFile = false;
			FUTF8 = true;
		}

		/// <summary>
		/// Virtual so subclasses can substitute their own container; the UTF-8 filename setting is
		/// applied before the container is returned.
		/// </summary>
		protected virtual TElASiCContainer CreateASiCContainer()
		{
			ASiCVerifierCore local_this = this;
			TElASiCContainer result = new TElASiCContainer((TSBComponentBase)null);
			result.UseUTF8Filenames = FUTF8;
			local_this.a();
			return result;
		}

		protected virtual void DoContainerClosed()
		{
		}

		/// <summary>
		/// Checks the input and output settings and then opens aContainer from exactly one source.
		/// The returned stream is non-null only when the input came from the ece byte array, and
		/// the caller keeps it in FStream for the container's lifetime.
		/// </summary>
		protected System.IO.Stream LoadASiCContainer(TElASiCContainer aContainer)
		{
			System.IO.Stream result;
			// At least one source is needed: a file name ecc, a stream ecd, or a non-empty byte
			// array ece.
			if (fo.H(ecc)
				&& (ecd == null)
				&& ((ece == null) || (ece.Length == 0)))
				fo.m(1048578, "Neither input filename nor an input stream have been provided");
			if (!SBStrUtils.__Global.StringIsEmpty(ecc)
				&& (ecd != null))
				fo.m(1048578, "Either input filename or input stream should be specified, but not both");
			if (!SBStrUtils.__Global.StringIsEmpty(ecc)
				&& (!File.Exists(ecc)))
				fo.m(16777221, "The input file does not exist");
			// The output side may name a file or a stream, not both, and a named output file must
			// not already exist.
			if (!SBStrUtils.__Global.StringIsEmpty(ecf)
				&& (ecg != null))
				fo.m(1048578, "Either output filename or output stream should be specified, but not both");
			if (!SBStrUtils.__Global.StringIsEmpty(ecf)
				&& (File.Exists(ecf)))
				fo.m(16777222, "The output file with this name already exists");
			// ech is passed through fo.v with a zero argument before loading starts.
			ech = fo.v(ech, 0);
			result = null;
			try
			{
				// A file name takes priority; otherwise non-empty bytes are copied into a new
				// memory stream rewound to position 0, and only when both are absent is the stream
				// ecd opened. With a file name, the second Open argument is false only when the
				// output name equals the input name.
				if (SBStrUtils.__Global.StringIsEmpty(ecc))
				{
					if ((ece != null) && (ece.Length > 0))
					{
						result = new MemoryStream();
						result.Write(ece, 0, (ece != null) ? ece.Length : 0);
						result.Position = 0;
						aContainer.Open(result);
					}
					else
						aContainer.Open(ecd);
				}
				else
					aContainer.Open(ecc, !SBStrUtils.__Global.StringEquals(ecc, ecf));
			}
			catch (Exception E)
			{
				// Any failure while opening is passed to IM.AM with this message, and result keeps
				// whatever value it had reached.
				IM.AM(E, "Failed to load the ASiC container");
			}
			return result;
		}

		/// <summary>
		/// Writes the container to the configured destination with aUpdateMode applied first;
		/// failures are passed to IM.AM.
		/// </summary>
		protected void SaveASiCContainer(TElASiCContainer aContainer, bool aUpdateMode)
		{
			try
			{
				aContainer.UpdateMode = aUpdateMode;
				// Destination order: with no output file name, either a new memory stream whose
				// contents end up in ech, or the caller's output stream ecg; an output name equal
				// to the input name uses the argument-less Compress(); any other name is written
				// through Compress(ecf).
				if (SBStrUtils.__Global.StringIsEmpty(ecf))
					if (ecg == null)
					{
						MemoryStream TempStream = new MemoryStream();
						try
						{
							aContainer.Compress(TempStream);
							ech = IM.Br(TempStream);
						}
						finally
						{
							object RefObj = TempStream;
							fo.v(ref RefObj);
							TempStream = (MemoryStream)RefObj;
						}
					}
					else
						aContainer.Compress(ecg);
				else if (SBStrUtils.__Global.StringEquals(ecc, ecf))
					aContainer.Compress();
				else
					aContainer.Compress(ecf);
			}
			catch (Exception E)
			{
				IM.AM(E, "Failed to compress the ASiC container");
			}
		}

		/// <summary>
		/// Opens an existing container for reading; the document must not be already open.
		/// </summary>
		protected void DoLoadASiCContainer()
		{
			ASiCVerifierCore local_this = this;
			if (FASiCContainer != null)
				fo.m(1048579, "The document is already opened");
			FASiCContainer = local_this.CreateASiCContainer();
			FStream = local_this.LoadASiCContainer(FASiCContainer);
		}

		/// <summary>
		/// Either starts an empty container, when no input is configured, or loads the configured
		/// input. The ASiCSSingle flag is rejected whenever the resulting form is simple.
		/// </summary>
		protected void DoCreateContainer(bool ASiCSSingle)
		{
			ASiCVerifierCore local_this = this;
			if (FASiCContainer != null)
				fo.m(1048579, "The document is already opened");
			FASiCContainer = local_this.CreateASiCContainer();
			if (SBStrUtils.__Global.StringIsEmpty(ecc)
				&& (ecd == null)
				&& ((ece == null) || (ece.Length == 0)))
			{
				// A new container takes its form from FExtendedForm: extended when it is set,
				// otherwise simple.
				FASiCContainer.CreateContainer();
				if (FExtendedForm)
					FASiCContainer.SignatureForm = TSBASiCSignatureForm.asfExtended;
				else
				{
					FASiCContainer.SignatureForm = TSBASiCSignatureForm.asfSimple;
					if (ASiCSSingle)
						fo.m(1048578, "ASiC-S can only be used with a single input document");
				}
			}
			else
			{
				// For loaded input, the form comes from the file itself, so the single-document
				// check runs after loading.
				FStream = local_this.LoadASiCContainer(FASiCContainer);
				if ((FASiCContainer.SignatureForm == TSBASiCSignatureForm.asfSimple)
					&& ASiCSSingle)
					fo.m(1048578, "ASiC-S can only be used with a single input document");
			}
		}

		/// <summary>
		/// Appends an AXz record, with B set to 1, for each child of Entry and recurses into
		/// subdirectories right after each directory's own record, so FFiles lists the tree depth
		/// first in directory order.
		/// </summary>
		protected void CopyHeader(TElZipArchiveDirectoryEntry Entry)
		{
			ASiCVerifierCore local_this = this;
			int i;
			int storeditemsupperbound_10;
			// The bound is incremented before the loop so that do-while runs i from 0 to
			// EntriesCount - 1; an empty directory skips the loop entirely.
			storeditemsupperbound_10 = Entry.EntriesCount - 1;
			i = 0;
			if (i <= storeditemsupperbound_10)
			{
				storeditemsupperbound_10++;
				do
				{
					AXz FileInfo = new AXz();
					try
					{
						FileInfo.L(Entry[i]);
						FileInfo.B = 1;
						FFiles.Add(FileInfo);
					}
					finally
					{
						object RefObj = FileInfo;
						fo.v(ref RefObj);
						FileInfo = (AXz)RefObj;
					}
					if (Entry[i].IsDirectory)
						local_this.CopyHeader(Entry[i]);
					i++;
				}
				while (i != storeditemsupperbound_10);
			}
		}

		/// <summary>
		/// Rebuilds FFiles from the container's root directory; clearing first keeps entries from
		/// an earlier container out of the list.
		/// </summary>
		protected void CopyTOC()
		{
			ASiCVerifierCore local_this = this;
			FFiles.Clear();
			local_this.CopyHeader(FASiCContainer.Directory);
		}

		/// <summary>
		/// Builds the efc info records from the container's signatures without validating them,
		/// clearing the collections from the previous document first. Records are created in the
		/// flat order that DoValidate, DoValidateSignature and DoRemoveSignature later rely on.
		/// </summary>
		protected void DoLoadSignatures()
		{
			ASiCVerifierCore local_this = this;
			this.Qt();
			ecy.Clear();
			edb.Clear();
			ede.Clear();
			efc.Clear();
			// efg starts at eff until a validation method points it at a specific record.
			efg = eff;
			efh.Clear();
			string ParentPath;
			// Only a simple-form container that has a signed entry gets a parent path, namely that
			// entry's file name; every other record gets an empty string.
			if ((FASiCContainer.SignatureForm == TSBASiCSignatureForm.asfSimple)
				&& (FASiCContainer.ASiCSSignedEntry() != null))
				ParentPath = FASiCContainer.ASiCSSignedEntry().FileName;
			else
				ParentPath = "";
			// These three storages are reused for each container signature and are cleared at the
			// top of every iteration.
			TElMemoryCertStorage TimestampCertStorage = new TElMemoryCertStorage((TSBComponentBase)null);
			TElMemoryCRLStorage TimestampCRLStorage = new TElMemoryCRLStorage((TSBComponentBase)null);
			TElOCSPResponseStorage TimestampOCSPStorage = new TElOCSPResponseStorage();
			try
			{
				// Runs across all container signatures, unlike i and j, so it matches each
				// record's position in efc.
				int SignatureInfoIndex = 0;
				int storeditemsupperbound_11;
				storeditemsupperbound_11 = FASiCContainer.ASiCSignatureCount - 1;
				int i = 0;
				if (i <= storeditemsupperbound_11)
				{
					storeditemsupperbound_11++;
					do
					{
						TElASiCSignature Signature = FASiCContainer.get_ASiCSignatures(i);
						ArU SignatureInfo = null;
						if (Signature is TElASiCCAdESSignature)
						{
							TElASiCCAdESSignature CAdESSignature = Signature as TElASiCCAdESSignature;
							int storeditemsupperbound_12;
							storeditemsupperbound_12 = CAdESSignature.SignatureEntryCount - 1;
							int j = 0;
							if (j <= storeditemsupperbound_12)
							{
								storeditemsupperbound_12++;
								do
								{
									// One record per CAdES signature entry. The signer certificate
									// comes from the CMS signature when it can be found there, and
									// otherwise through v from the signer identifier.
									TElASiCCAdESSignatureEntry SignatureEntry = CAdESSignature[j];
									SignatureInfo = new ArU();
									efc.BS(SignatureInfo);
									SignatureInfo.efk = this;
									SignatureInfo.H(CAdESSignature, SignatureEntry, ParentPath);
									TElX509Certificate TempCert = SignatureEntry.Signature.FindSigningCertificate();
									if (TempCert == null)
										TempCert = local_this.v(SignatureEntry.Signature.Signer);
									local_this.W(SignatureInfo, TempCert);
									int TSIndex;
									int storeditemsupperbound_13;
									storeditemsupperbound_13 = SignatureEntry.Signature.TimestampCount - 1;
									TSIndex = 0;
									if (TSIndex <= storeditemsupperbound_13)
									{
										storeditemsupperbound_13++;
										do
										{
											// Signature timestamps, content timestamps and
											// validation timestamps are registered against the
											// current record index with different type arguments;
											// the validation timestamps take their type from
											// AAQ.lT.
											local_this.y(SignatureInfoIndex, SignatureEntry.Signature.get_Timestamps(TSIndex).Info, 12);
											TSIndex++;
										}
										while (TSIndex != storeditemsupperbound_13);
									}
									storeditemsupperbound_13 = SignatureEntry.Signature.ContentTimestampCount - 1;
									TSIndex = 0;
									if (TSIndex <= storeditemsupperbound_13)
									{
										storeditemsupperbound_13++;
										do
										{
											local_this.y(SignatureInfoIndex, SignatureEntry.Signature.get_ContentTimestamps(TSIndex).Info, 5);
											TSIndex++;
										}
										while (TSIndex != storeditemsupperbound_13);
									}
									storeditemsupperbound_13 = SignatureEntry.Signature.ValidationTimestampCount - 1;
									TSIndex = 0;
									if (TSIndex <= storeditemsupperbound_13)
									{
										storeditemsupperbound_13++;
										do
										{
											local_this.y(SignatureInfoIndex, SignatureEntry.Signature.get_ValidationTimestamps(TSIndex).Info, AAQ.lT(SignatureEntry.Signature.get_ValidationTimestamps(TSIndex).TimestampType));
											TSIndex++;
										}
										while (TSIndex != storeditemsupperbound_13);
									}
									// A CAdES record is marked as timestamped when any of the
									// three timestamp lists is non-empty; for example, a single
									// content timestamp is enough.
									SignatureInfo.efx = (SignatureEntry.Signature.TimestampCount > 0) || (SignatureEntry.Signature.ContentTimestampCount > 0) || (SignatureEntry.Signature.ValidationTimestampCount > 0);
									SignatureInfoIndex++;
									j++;
								}
								while (j != storeditemsupperbound_12);
							}
						}
						else if (Signature is TElASiCXAdESSignature)
						{
							TElASiCXAdESSignature XAdESSignature = Signature as TElASiCXAdESSignature;
							int storeditemsupperbound_14;
							storeditemsupperbound_14 = XAdESSignature.SignatureEntryCount - 1;
							int j = 0;
							if (j <= storeditemsupperbound_14)
							{
								storeditemsupperbound_14++;
								do
								{
									SignatureInfo = new ArU();
									efc.BS(SignatureInfo);
									SignatureInfo.efk = this;
									// The XML verifier and the XAdES processor are copied into the
									// record only when present, and the processor is cast to
									// TElXAdESVerifier.
									if (XAdESSignature[j].Verifier != null)
										local_this.T(XAdESSignature[j].Verifier, (AAS)SignatureInfo);
									TElXAdESVerifier Proc = (TElXAdESVerifier)XAdESSignature[j].XAdESProcessor;
									if (Proc != null)
									{
										local_this.a(Proc);
										local_this.W(Proc, SignatureInfo);
										local_this.J(SignatureInfoIndex, Proc);
									}
									// P runs after the processor data has been copied, and the
									// signing certificate always comes from the entry's
									// SigningCertificate.
									SignatureInfo.P(XAdESSignature, XAdESSignature[j], ParentPath);
									TElX509Certificate TempCert = XAdESSignature[j].SigningCertificate;
									local_this.W(SignatureInfo, TempCert);
									SignatureInfoIndex++;
									j++;
								}
								while (j != storeditemsupperbound_14);
							}
						}
						else if (Signature is TElASiCTimestamp)
						{
							TElASiCTimestamp Timestamp = Signature as TElASiCTimestamp;
							SignatureInfo = new ArU();
							efc.BS(SignatureInfo);
							SignatureInfo.efk = this;
							// A container-level timestamp adds exactly one record and advances the
							// index by one.
							SignatureInfo.BA(Timestamp, ParentPath);
							TElX509Certificate TempCert = Timestamp.TSPInfo.GetSignerCertificate();
							local_this.W(SignatureInfo, TempCert);
							SignatureInfoIndex++;
						}
						TimestampCertStorage.Clear();
						TimestampCRLStorage.Clear();
						TimestampOCSPStorage.Clear();
						Signature.ExtractAllValidationElements(TimestampCertStorage, TimestampCRLStorage, TimestampOCSPStorage);
						// SignatureInfo holds the last record created in this iteration. For a
						// signature with several entries, only that last entry's record receives
						// the extracted certificates, CRLs and OCSP responses; when no record was
						// created, the same calls still run with their results discarded.
						if (SignatureInfo != null)
						{
							((oo)SignatureInfo).s = local_this.D((TElCustomCertStorage)TimestampCertStorage);
							SignatureInfo.egd = local_this.Hm(TimestampCRLStorage);
							((oo)SignatureInfo).N = local_this.HP(TimestampOCSPStorage);
						}
						else
						{
							local_this.D((TElCustomCertStorage)TimestampCertStorage);
							local_this.Hm(TimestampCRLStorage);
							local_this.HP(TimestampOCSPStorage);
						}
						i++;
					}
					while (i != storeditemsupperbound_11);
				}
			}
			finally
			{
				object RefObj = TimestampCertStorage;
				fo.v(ref RefObj);
				TimestampCertStorage = (TElMemoryCertStorage)RefObj;
				RefObj = TimestampCRLStorage;
				fo.v(ref RefObj);
				TimestampCRLStorage = (TElMemoryCRLStorage)RefObj;
				RefObj = TimestampOCSPStorage;
				fo.v(ref RefObj);
				TimestampOCSPStorage = (TElOCSPResponseStorage)RefObj;
			}
			// eeu is left false after loading; only DoValidate can set it back to true.
			eeu = false;
		}

		/// <summary>
		/// Validates every container signature in the flat record order, then sets eeu to true only
		/// if every record's A ends as 0. Exceptions from the container-level Validate calls are
		/// swallowed so that the per-entry validation still runs for each record.
		/// </summary>
		protected void DoValidate()
		{
			ASiCVerifierCore local_this = this;
			eeu = true;
			int SignatureInfoIndex;
			int storeditemsupperbound_15;
			int i;
			try
			{
				SignatureInfoIndex = 0;
				storeditemsupperbound_15 = FASiCContainer.ASiCSignatureCount - 1;
				i = 0;
				if (i <= storeditemsupperbound_15)
				{
					storeditemsupperbound_15++;
					do
					{
						TElASiCSignature Signature = FASiCContainer.get_ASiCSignatures(i);
						if (Signature is TElASiCCAdESSignature)
						{
							TElASiCCAdESSignature CAdESSignature = Signature as TElASiCCAdESSignature;
							try
							{
								FASiCContainer.Validate(CAdESSignature);
							}
							catch (Exception)
							{
							}
							int storeditemsupperbound_16;
							storeditemsupperbound_16 = CAdESSignature.SignatureEntryCount - 1;
							int j = 0;
							if (j <= storeditemsupperbound_16)
							{
								storeditemsupperbound_16++;
								do
								{
									// The record is fetched by the running flat index, so this
									// loop must visit entries in the same order that
									// DoLoadSignatures used to create them.
									ArU SignatureInfo = ((ArV)efc).Qt(SignatureInfoIndex);
									local_this.DoCAdESValidationForInfo(SignatureInfoIndex, SignatureInfo, CAdESSignature[j]);
									SignatureInfoIndex++;
									j++;
								}
								while (j != storeditemsupperbound_16);
							}
						}
						else if (Signature is TElASiCXAdESSignature)
						{
							TElASiCXAdESSignature XAdESSignature = Signature as TElASiCXAdESSignature;
							try
							{
								FASiCContainer.Validate(XAdESSignature);
							}
							catch (Exception)
							{
							}
							int storeditemsupperbound_17;
							storeditemsupperbound_17 = XAdESSignature.SignatureEntryCount - 1;
							int j = 0;
							if (j <= storeditemsupperbound_17)
							{
								storeditemsupperbound_17++;
								do
								{
									ArU SignatureInfo = ((ArV)efc).Qt(SignatureInfoIndex);
									local_this.DoXAdESValidationForInfo(SignatureInfoIndex, SignatureInfo, XAdESSignature[j]);
									SignatureInfoIndex++;
									j++;
								}
								while (j != storeditemsupperbound_17);
							}
						}
						else if (Signature is TElASiCTimestamp)
						{
							ArU SignatureInfo = ((ArV)efc).Qt(SignatureInfoIndex);
							TElASiCTimestamp Timestamp = Signature as TElASiCTimestamp;
							local_this.DoValidateTimestampForInfo(SignatureInfoIndex, SignatureInfo, Timestamp);
							SignatureInfoIndex++;
						}
						i++;
					}
					while (i != storeditemsupperbound_15);
				}
			}
			finally
			{
				// efg is restored to eff even when validating an entry throws.
				efg = eff;
			}
			// Any record with a non-zero A clears eeu; an empty efc leaves it true.
			storeditemsupperbound_15 = efc.get_Count() - 1;
			i = 0;
			if (i <= storeditemsupperbound_15)
			{
				storeditemsupperbound_15++;
				do
				{
					if (efc.m(i).A != 0)
						eeu = false;
					i++;
				}
				while (i != storeditemsupperbound_15);
			}
		}

		/// <summary>
		/// Revalidates the one record at aIndex by walking the flat order until the running index
		/// matches, then validating the enclosing container signature and that single entry.
		/// </summary>
		protected void DoValidateSignature(int aIndex)
		{
			ASiCVerifierCore local_this = this;
			// Indexes outside 0 to Count - 1 are reported through fo.D before any work starts.
			if ((aIndex < 0) || (aIndex >= efc.get_Count()))
				fo.D(aIndex, "Index out of bounds");
			bool Found = false;
			int SignatureInfoIndex = 0;
			int storeditemsupperbound_26;
			storeditemsupperbound_26 = FASiCContainer.ASiCSignatureCount - 1;
			int i = 0;
			if (i <= storeditemsupperbound_26)
			{
				storeditemsupperbound_26++;
				do
				{
					TElASiCSignature Signature = FASiCContainer.get_ASiCSignatures(i);
					if (Signature is TElASiCCAdESSignature)
					{
						TElASiCCAdESSignature CAdESSignature = Signature as TElASiCCAdESSignature;
						int storeditemsupperbound_27;
						storeditemsupperbound_27 = CAdESSignature.SignatureEntryCount - 1;
						int j = 0;
						if (j <= storeditemsupperbound_27)
						{
							storeditemsupperbound_27++;
							do
							{
								if (SignatureInfoIndex == aIndex)
								{
									Found = true;
									try
									{
										FASiCContainer.Validate(CAdESSignature);
									}
									catch (Exception)
									{
									}
									ArU SignatureInfo = ((ArV)efc).Qt(SignatureInfoIndex);
									local_this.DoCAdESValidationForInfo(SignatureInfoIndex, SignatureInfo, CAdESSignature[j]);
									// This break leaves only the entry loop; Found then stops the
									// outer loop through the return below.
									break;
								}
								SignatureInfoIndex++;
								j++;
							}
							while (j != storeditemsupperbound_27);
						}
					}
					else if (Signature is TElASiCXAdESSignature)
					{
						TElASiCXAdESSignature XAdESSignature = Signature as TElASiCXAdESSignature;
						int storeditemsupperbound_28;
						storeditemsupperbound_28 = XAdESSignature.SignatureEntryCount - 1;
						int j = 0;
						if (j <= storeditemsupperbound_28)
						{
							storeditemsupperbound_28++;
							do
							{
								if (SignatureInfoIndex == aIndex)
								{
									Found = true;
									try
									{
										FASiCContainer.Validate(XAdESSignature);
									}
									catch (Exception)
									{
									}
									ArU SignatureInfo = ((ArV)efc).Qt(SignatureInfoIndex);
									local_this.DoXAdESValidationForInfo(SignatureInfoIndex, SignatureInfo, XAdESSignature[j]);
									break;
								}
								SignatureInfoIndex++;
								j++;
							}
							while (j != storeditemsupperbound_28);
						}
					}
					else if (Signature is TElASiCTimestamp)
					{
						if (SignatureInfoIndex == aIndex)
						{
							ArU SignatureInfo = ((ArV)efc).Qt(SignatureInfoIndex);
							TElASiCTimestamp Timestamp = Signature as TElASiCTimestamp;
							local_this.DoValidateTimestampForInfo(SignatureInfoIndex, SignatureInfo, Timestamp);
							// A timestamp is not inside an inner loop, so this break leaves the
							// outer loop directly.
							break;
						}
						SignatureInfoIndex++;
					}

					if (Found)
						return;
					i++;
				}
				while (i != storeditemsupperbound_26);
			}
		}

		/// <summary>
		/// Releases FStream only when input did not come from a file name, empties FFiles, closes
		/// the container, runs the overridable hook, and finally passes FASiCContainer to fo.v.
		/// </summary>
		protected void DoCloseContainer(bool SaveChanges)
		{
			object RefObj;
			if (SBStrUtils.__Global.StringIsEmpty(ecc) && (FStream != null))
			{
				RefObj = FStream;
				fo.v(ref RefObj);
				FStream = (System.IO.Stream)RefObj;
				FStream = null;
			}
			FFiles.Clear();
			FASiCContainer.Close();
			// DoContainerClosed runs after Close and before the container reference is handed to
			// fo.v, so overrides can still read FASiCContainer.
			this.DoContainerClosed();
			RefObj = FASiCContainer;
			fo.v(ref RefObj);
			FASiCContainer = (TElASiCContainer)RefObj;
		}

		protected void DoAfterClose()
		{
			ASiCVerifierCore local_this = this;
			local_this.g();
		}

		/// <summary>
		/// Forwards to the ContainerLoaded event when eca is set; a handler may set Cancel[0].
		/// </summary>
		protected virtual void DoContainerLoadedCallback(bool[] Cancel)
		{
			if (eca != null)
				(eca as Ard).FireContainerLoaded(Cancel);
		}

		/// <summary>
		/// Gives the loaded-document handler one cancel flag, defaulting to false, and calls fo.m
		/// with the cancellation message if the handler sets it.
		/// </summary>
		protected void DoContainerLoadedCallbackWrapper()
		{
			this.AU("ContainerLoaded", "");
			bool Cancel = false;
			bool[] cancelBool = fo.HA(Cancel);
			DoContainerLoadedCallback(cancelBool);
			Cancel = fo.HH(cancelBool);
			if (Cancel)
				fo.m(1048582, "Cancelled by the user");
		}

		/// <summary>
		/// Forwards extraction start to the user event; the handler may clear Continue[0] or
		/// replace ExtractionFile[0].
		/// </summary>
		protected virtual void DoFileExtractionStartCallback(string Path, long Size, string Time, bool[] Continue, string[] ExtractionFile)
		{
			if (eca != null)
				(eca as Ard).FireFileExtractionStart(
				Path, Size, Time,
				Continue, ExtractionFile);
		}

		/// <summary>
		/// Configures each validator that the CAdES processor prepares, the same way timestamp
		/// validators are configured elsewhere, and registers it with eef.
		/// </summary>
		protected virtual void DoCertValidatorPreparedCallback(TElX509CertificateValidator CertValidator, TElX509Certificate Cert)
		{
			ASiCVerifierCore local_this = this;
			local_this.R(CertValidator);
			eef.Bd(CertValidator);
		}

		/// <summary>
		/// Records the chain result on efg, which the ForInfo methods point at the record under
		/// validation before the processor runs, then unregisters the validator from eef.
		/// </summary>
		protected virtual void DoCertValidatorFinishedCallback(TElX509CertificateValidator CertValidator, TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason)
		{
			efg.o(CertValidator, Validity, Reason);
			eef.BC(CertValidator);
		}

		/// <summary>
		/// These two wrappers adapt the library's event signatures to the virtual callbacks; the
		/// by-ref validator is passed on by value.
		/// </summary>
		protected void DoCertValidatorPreparedCallbackWrapper(object Sender, ref TElX509CertificateValidator CertValidator, TElX509Certificate cert) => this.DoCertValidatorPreparedCallback(CertValidator, cert);
		protected void DoCertValidatorFinishedCallbackWrapper(object Sender, TElX509CertificateValidator CertValidator, TElX509Certificate cert, TSBCertificateValidity validity, int reason) => this.DoCertValidatorFinishedCallback(CertValidator, cert, validity, reason);

		/// <summary>
		/// Decides where a zip entry is extracted. In headers-only mode the entry is allowed
		/// silently; otherwise the user callback can veto it or redirect it.
		/// </summary>
		protected void DoFileExtractionStartCallbackWrapper(object Sender, TElZipArchiveDirectoryEntry Entry, ref bool Allow)
		{
			Allow = true;
			if (FHeadersOnly)
				return;
			// The skip flag is cleared for each entry so that a temporary buffer left from the
			// previous entry does not leak into this one.
			FSkipUpdateFile = false;
			string[] extractionFile = fo.Hs(Entry.ExtractionPath);
			bool[] continueBool = fo.HA(true);
			DoFileExtractionStartCallback(Entry.FileName, (long)Entry.FileSize, fo.T(Entry.FileDateModified), continueBool, extractionFile);
			string ExtractDest;
			ExtractDest = fo.HM(extractionFile);
			if (fo.HH(continueBool))
			{
				// Destination order: a path returned by the callback, then the caller's output
				// stream ecg, then a temporary memory stream whose contents are copied to ech when
				// extraction completes.
				if (!SBStrUtils.__Global.StringIsEmpty(ExtractDest))
					Entry.ExtractionPath = ExtractDest;
				else if (ecg != null)
					Entry.ExtractionStream = ecg;
				else
				{
					Stream TempStream = new MemoryStream();
					Entry.ExtractionStream = TempStream;
					FSkipUpdateFile = true;
				}
			}
			else
				Allow = false;
		}

		/// <summary>
		/// After an entry has been extracted to a stream, copies the bytes into ech when the entry
		/// used the temporary buffer.
		/// </summary>
		protected void DoFileExtractionCompleteCallbackWrapper(object Sender, TElZipArchiveDirectoryEntry Entry)
		{
			// ech is passed through fo.v with zero on each completion, so it holds at most the
			// most recently buffered entry.
			ech = fo.v(ech, 0);
			System.IO.Stream TempStream = default(System.IO.Stream);
			if (!FHeadersOnly
				&& (Entry.ExtractionStream is System.IO.Stream))
				try
				{
					TempStream = Entry.ExtractionStream;
					// The temporary stream is rewound to position 0 before Read, because
					// extraction leaves its position at the end; ech is first sized to the
					// stream's length.
					if (FSkipUpdateFile)
					{
						ech = fo.v(ech, (int)(TempStream.Length));
						TempStream.Position = 0;
						TempStream.Read(ech, 0, (ech != null) ? ech.Length : 0);
					}
				}
				finally
				{
					// The extraction stream is released here unless it is the user's output
					// stream, which later entries still write to.
					if (TempStream != ecg)
					{
						object RefObj = TempStream;
						fo.v(ref RefObj);
						TempStream = (System.IO.Stream)RefObj;
					}
				}
		}

		/// <summary>
		/// Removes the container signature that owns the record at aIndex, deletes its manifest if
		/// it has one, removes all of that signature's records from efc, and drops efh members
		/// whose path is the signature file or lies under it.
		/// </summary>
		protected void DoRemoveSignature(int aIndex)
		{
			if ((aIndex < 0) || (aIndex >= efc.get_Count()))
				fo.D(aIndex, "Index out of bounds");
			// k is the running flat index, ii the flat index of the first record of the current
			// signature, and entries the number of records that signature owns.
			int ii = 0;
			int entries = 0;
			TElASiCSignature Signature = null;
			bool Found = false;
			int k = 0;
			int storeditemsupperbound_18;
			storeditemsupperbound_18 = FASiCContainer.ASiCSignatureCount - 1;
			int i = 0;
			if (i <= storeditemsupperbound_18)
			{
				storeditemsupperbound_18++;
				do
				{
					Signature = FASiCContainer.get_ASiCSignatures(i);
					if (Signature is TElASiCCAdESSignature)
					{
						TElASiCCAdESSignature CAdESSignature = Signature as TElASiCCAdESSignature;
						int j;
						int storeditemsupperbound_19;
						storeditemsupperbound_19 = CAdESSignature.SignatureEntryCount - 1;
						j = 0;
						if (j <= storeditemsupperbound_19)
						{
							storeditemsupperbound_19++;
							do
							{
								// Example: a CAdES signature with 2 entries gives records 0 and 1,
								// and a following XAdES signature with 3 entries gives records 2
								// to 4; for aIndex 3, ii becomes 2 and entries 3, so records 2, 3
								// and 4 are removed.
								if (j == 0)
									ii = k;
								if (k == aIndex)
								{
									Found = true;
									entries = CAdESSignature.SignatureEntryCount;
									break;
								}
								k++;
								j++;
							}
							while (j != storeditemsupperbound_19);
						}
					}
					else if (Signature is TElASiCXAdESSignature)
					{
						TElASiCXAdESSignature XAdESSignature = Signature as TElASiCXAdESSignature;
						int j;
						int storeditemsupperbound_20;
						storeditemsupperbound_20 = XAdESSignature.SignatureEntryCount - 1;
						j = 0;
						if (j <= storeditemsupperbound_20)
						{
							storeditemsupperbound_20++;
							do
							{
								if (j == 0)
									ii = k;
								if (k == aIndex)
								{
									Found = true;
									entries = XAdESSignature.SignatureEntryCount;
									break;
								}
								k++;
								j++;
							}
							while (j != storeditemsupperbound_20);
						}
					}
					else if (Signature is TElASiCTimestamp)
					{
						// A timestamp owns exactly one record, so ii is its own index.
						ii = k;
						if (k == aIndex)
						{
							Found = true;
							entries = 1;
							break;
						}
						k++;
					}

					if (Found)
					{
						break;
					}
					i++;
				}
				while (i != storeditemsupperbound_18);
			}
			if (Found)
			{
				if (Signature.Manifest != null)
					FASiCContainer.DeleteManifest(Signature.Manifest, false);
				// The signature's file name is read from the record before anything is deleted,
				// because the record is removed below.
				string FileNameInZip = efc.m(aIndex).Xr();
				FASiCContainer.DeleteSignature(Signature);
				// RemoveAt(ii) is repeated entries times, since each removal shifts the next
				// record of the same signature down to ii.
				storeditemsupperbound_18 = entries - 1;
				i = 0;
				if (i <= storeditemsupperbound_18)
				{
					storeditemsupperbound_18++;
					do
					{
						efc.RemoveAt(ii);
						i++;
					}
					while (i != storeditemsupperbound_18);
				}
				// i advances only when nothing is removed, so members that follow a removed one
				// are not skipped; the prefix test adds the oI.R() character so that, for example,
				// a name sharing only a leading part with the signature file does not match.
				i = 0;
				while (i < efh.get_Count())
				{
					string memberPath = efh.b(i).li();
					if (SBStrUtils.__Global.StringEquals(memberPath, FileNameInZip)
						|| SBStrUtils.__Global.StringStartsWith(memberPath, string.Concat(FileNameInZip, new string(oI.R(), 1))))
						efh.RemoveAt(i);
					else
						i++;
				}
			}
			else
				fo.m(1048579, "Inconsistent state");
		}

		/// <summary>
		/// Bj returns a new ArV to the base class; GetSignatures and the index lookups cast efe and
		/// efc to ArV.
		/// </summary>
		protected override oS Bj()
		{
			return new ArV();
		}

		public string GetExtractPath() => FExtractPath;

		public void SetExtractPath(string Value) => FExtractPath = Value;

		public bool GetExtendedForm() => FExtendedForm;

		public void SetExtendedForm(bool Value) => FExtendedForm = Value;

		public AXf GetFiles() => FFiles;

		public ArV GetSignatures() => (ArV)efe;

		/// <summary>
		/// Fills one CAdES record: digest and content type, signing time, policy details and form
		/// level; then checks the signature value, optionally validates the chain through a CAdES
		/// processor, and finally folds in each timestamp.
		/// </summary>
		protected void DoCAdESValidationForInfo(int aIndex, ArU aSignatureInfo, TElASiCCAdESSignatureEntry aEntry)
		{
			ASiCVerifierCore local_this = this;
			// efg must point at this record before aProc.Validate runs, because the validator
			// finished callback writes into efg.
			efg = aSignatureInfo;
			((oo)aSignatureInfo).Xt();
			local_this.a();
			TElCMSSignature Signature = aEntry.Signature;
			TElCAdESSignatureProcessor aProc = new TElCAdESSignatureProcessor(Signature);
			try
			{
				aProc.TrustedCertificates = ect;
				TElX509Certificate SigningCertificate = local_this.v(Signature.Signer);
				if (SigningCertificate != null)
					local_this.W(aSignatureInfo, SigningCertificate);
				aSignatureInfo.w = AAQ.lJ(Signature.DigestAlgorithm);
				aSignatureInfo.A = SBStrUtils.__Global.OIDToStr(Signature.ContentType);
				aSignatureInfo.efx = Signature.TimestampCount > 0;
				aSignatureInfo.efu = Signature.SigningTime;
				// efv starts from fo.K() and can be moved to an earlier valid timestamp time by
				// DoLoadCAdESTimestampForInfo at the end of this method.
				aSignatureInfo.efv = fo.K();
				int i;
				int storeditemsupperbound_21;
				// Policy data is copied only when a policy is included; a CPS URI qualifier sets
				// G, and a user notice qualifier sets the notice numbers, organization and
				// explicit text.
				if (Signature.SignaturePolicy.Included)
				{
					((oo)aSignatureInfo).n = SBStrUtils.__Global.OIDToStr(Signature.SignaturePolicy.PolicyIdentifier);
					aSignatureInfo.egc = Signature.SignaturePolicy.PolicyHash.HashValue;
					aSignatureInfo.k = AAQ.lJ(Signature.SignaturePolicy.PolicyHash.HashAlgorithm);
					storeditemsupperbound_21 = Signature.SignaturePolicy.QualifierCount - 1;
					i = 0;
					if (i <= storeditemsupperbound_21)
					{
						storeditemsupperbound_21++;
						do
						{
							if (Signature.SignaturePolicy[i].QualifierType == TElCMSSignaturePolicyQualifierType.spuCPSUri)
								aSignatureInfo.G = Signature.SignaturePolicy[i].URI;
							else if (Signature.SignaturePolicy[i].QualifierType == TElCMSSignaturePolicyQualifierType.spuUserNotice)
							{
								((oo)aSignatureInfo).C = fo.F(((oo)aSignatureInfo).C, Signature.SignaturePolicy[i].NoticeNumberCount);
								// C is first sized through fo.F to NoticeNumberCount and then
								// filled element by element.
								int l;
								int storeditemsupperbound_22;
								storeditemsupperbound_22 = Signature.SignaturePolicy[i].NoticeNumberCount - 1;
								l = 0;
								if (l <= storeditemsupperbound_22)
								{
									storeditemsupperbound_22++;
									do
									{
										((oo)aSignatureInfo).C[l] = Signature.SignaturePolicy[i][l];
										l++;
									}
									while (l != storeditemsupperbound_22);
								}
								aSignatureInfo.E = Signature.SignaturePolicy[i].Organization;
								aSignatureInfo.r = Signature.SignaturePolicy[i].ExplicitText;
							}
							i++;
						}
						while (i != storeditemsupperbound_21);
					}
				}
				// Forms are tested from the most complete downwards, so a signature that meets
				// several levels gets the first match; for example, a baseline LTA signature also
				// meets LT but is recorded as LTA. When nothing matches, ese is 0.
				if (aProc.IsBaselineLTA(false))
					aSignatureInfo.ese = 5;
				else if (aProc.IsExtendedA(false))
					aSignatureInfo.ese = 28;
				else if (aProc.IsBaselineLT(false))
					aSignatureInfo.ese = 4;
				else if (aProc.IsExtendedXLType2(false))
					aSignatureInfo.ese = 27;
				else if (aProc.IsExtendedXLType1(false))
					aSignatureInfo.ese = 26;
				else if (aProc.IsXLType2(false))
					aSignatureInfo.ese = 15;
				else if (aProc.IsXLType1(false))
					aSignatureInfo.ese = 14;
				else if (aProc.IsExtendedXType2(false))
					aSignatureInfo.ese = 23;
				else if (aProc.IsExtendedXType1(false))
					aSignatureInfo.ese = 22;
				else if (aProc.IsXType2(false))
					aSignatureInfo.ese = 12;
				else if (aProc.IsXType1(false))
					aSignatureInfo.ese = 11;
				else if (aProc.IsExtendedC(false))
					aSignatureInfo.ese = 20;
				else if (aProc.IsC(false))
					aSignatureInfo.ese = 9;
				else if (aProc.IsBaselineT())
					aSignatureInfo.ese = 3;
				else if (aProc.IsExtendedT())
					aSignatureInfo.ese = 19;
				else if (aProc.IsT())
					aSignatureInfo.ese = 8;
				else if (aProc.IsExtendedEPES())
					aSignatureInfo.ese = 18;
				else if (aProc.IsEPES())
					aSignatureInfo.ese = 7;
				else if (aProc.IsBaselineB())
					aSignatureInfo.ese = 2;
				else if (aProc.IsExtendedBES())
					aSignatureInfo.ese = 17;
				else if (aProc.IsBES())
					aSignatureInfo.ese = 6;
				else
					aSignatureInfo.ese = 0;

				// Both flags default to true, and the handler called by p can clear either one to
				// skip the digest check or the chain validation.
				bool[] goodDigestBool = fo.HA(true);
				bool[] chainValidatedBool = fo.HA(true);
				this.p(aIndex, ((oo)aSignatureInfo).Xr(), ((oo)aSignatureInfo).XU(), ((oo)aSignatureInfo).XV(), ((oo)aSignatureInfo).Xd(), SigningCertificate != null, goodDigestBool, chainValidatedBool);
				bool GoodDigest = fo.HH(goodDigestBool);
				bool ChainValidated = fo.HH(chainValidatedBool);
				bool[] cancelBool;

				// The signature value is validated only when a signer certificate was found and
				// the digest check is still enabled.
				if ((SigningCertificate != null) && GoodDigest)
				{
					local_this.m(0, string.Concat(ecb, ".BeforeSignatureValidate.CMSSignature"), (object)Signature);
					local_this.m(0, string.Concat(ecb, ".BeforeSignatureValidate.SignatureProcessor"), (object)aProc);
					// The processor for the cancellation check and chain validation is configured
					// only after the signature value result has been reported through Q.
					SBPKICommon.TSBCMSSignatureValidity SignatureValidity = Signature.Validate();
					aSignatureInfo.efs = ArS.Qr(SignatureValidity);
					cancelBool = fo.HA(false);
					Q(aIndex, ((oo)aSignatureInfo).Xr(), ((oo)aSignatureInfo).XU(), ((oo)aSignatureInfo).XV(), ((oo)aSignatureInfo).Xd(), aSignatureInfo.efs, cancelBool);
					if (fo.HH(cancelBool))
						oI.v();

					if (ChainValidated)
					{
						aProc.ForceCompleteChainValidation = edk;
						aProc.IgnoreChainValidationErrors = edl;
						aProc.PerformRevocationCheck = local_this.d_ != 0;
						aProc.OfflineMode = local_this.UB();
						aProc.GracePeriod = edh;

						// An empty eeb keeps the processor's default validation moment.
						if (!SBDateUtils.__Global.IsEmptyDateTime(eeb))
							aProc.ValidationMoment = eeb;

						local_this.a();
						// The shared certificate, CRL and OCSP collections are merged into the
						// configured stores before the processor validates, so that the revocation
						// data gathered while loading can be used.
						AAY.d(ecy, ecv, false);
						AAY.h(edb, (TElCustomCRLStorage)ecw, false);
						AAY.M(ede, ecx, false);
						aProc.TrustedCertificates = ect;
						aProc.OnCertValidatorPrepared += new TSBCAdESCertValidatorPreparedEvent(this.DoCertValidatorPreparedCallbackWrapper);
						aProc.OnCertValidatorFinished += new TSBCAdESCertValidatorFinishedEvent(this.DoCertValidatorFinishedCallbackWrapper);
						local_this.m(0, string.Concat(ecb, ".BeforeChainValidate.CMSSignature"), (object)Signature);
						local_this.m(0, string.Concat(ecb, ".BeforeChainValidate.SignatureProcessor"), (object)aProc);
						aProc.Validate();
						string SignerRDN;
						if (SigningCertificate != null)
							SignerRDN = SigningCertificate.SubjectRDN.SaveToDNString();
						else
							SignerRDN = "";
						cancelBool = fo.HA(false);
						this.r(aIndex, ((oo)aSignatureInfo).Xr(), SignerRDN, ((oo)aSignatureInfo).p, aSignatureInfo.Xh(), cancelBool);
						if (fo.HH(cancelBool))
							oI.v();
					}
				}
				else if ((SigningCertificate == null) && GoodDigest)
				{
					// Without a signer certificate, validity is set to 3 and reported without
					// calling Signature.Validate.
					aSignatureInfo.efs = 3;
					cancelBool = fo.HA(false);
					Q(aIndex, ((oo)aSignatureInfo).Xr(), ((oo)aSignatureInfo).XU(), ((oo)aSignatureInfo).XV(), ((oo)aSignatureInfo).Xd(), aSignatureInfo.efs, cancelBool);
					if (fo.HH(cancelBool))
						oI.v();
				}

				// All three timestamp kinds are processed on every call, including when the digest
				// check is skipped or no signer certificate is found; validation timestamps are
				// passed type 0.
				storeditemsupperbound_21 = Signature.TimestampCount - 1;
				for (i = 0; i <= storeditemsupperbound_21; i++)
					local_this.DoLoadCAdESTimestampForInfo(Signature.get_Timestamps(i), 12, aSignatureInfo);

				storeditemsupperbound_21 = Signature.ContentTimestampCount - 1;
				for (i = 0; i <= storeditemsupperbound_21; i++)
					local_this.DoLoadCAdESTimestampForInfo(Signature.get_ContentTimestamps(i), 5, aSignatureInfo);

				storeditemsupperbound_21 = Signature.ValidationTimestampCount - 1;
				for (i = 0; i <= storeditemsupperbound_21; i++)
					local_this.DoLoadCAdESTimestampForInfo(Signature.get_ValidationTimestamps(i), 0, aSignatureInfo);
			}
			finally
			{
				object RefObj = aProc;
				fo.v(ref RefObj);
				aProc = (TElCAdESSignatureProcessor)RefObj;
			}
		}

		/// <summary>
		/// Fills one XAdES record: the form from the processor, a signing certificate taken from
		/// KeyInfo, the entry's own validity, and optionally XAdES or chain verification.
		/// </summary>
		protected void DoXAdESValidationForInfo(int aIndex, ArU aSignatureInfo, TElASiCXAdESSignatureEntry aEntry)
		{
			ASiCVerifierCore local_this = this;
			efg = aSignatureInfo;
			((oo)aSignatureInfo).Xt();
			TElXAdESVerifier aProc = (TElXAdESVerifier)aEntry.XAdESProcessor;
			local_this.L(aProc);
			local_this.a();
			// A missing processor gives form 0.
			aSignatureInfo.ese = (aProc != null) ? AYQ.H(aProc.XAdESForm) : 0;
			aSignatureInfo.w = AAQ.lJ(aEntry.HashAlgorithm);
			local_this.m(0, string.Concat(ecb, ".BeforeValidateSignature.XMLVerifier"), (object)aEntry.Verifier);
			local_this.m(0, string.Concat(ecb, ".BeforeValidateSignature.XAdESVerifier"), (object)aProc);

			TElXMLKeyInfoX509Data X509Data = null;
			TElX509Certificate SigningCert = null;
			int i;
			int storeditemsupperbound_24;
			// Uses the first KeyInfo X509 element that yields a certificate: its direct
			// Certificate, else the first certificate of its first chain, else the first stored
			// certificate.
			storeditemsupperbound_24 = aEntry.Verifier.Signature.KeyInfo.Count - 1;
			i = 0;
			if (i <= storeditemsupperbound_24)
			{
				storeditemsupperbound_24++;
				do
				{
					if (aEntry.Verifier.Signature.KeyInfo[i] is TElXMLKeyInfoX509Data)
					{
						X509Data = aEntry.Verifier.Signature.KeyInfo[i] as TElXMLKeyInfoX509Data;
						if (X509Data.Certificate != null)
							SigningCert = X509Data.Certificate;
						else if ((X509Data.CertStorage != null)
							&& (X509Data.CertStorage.Count > 0))
						{
							if (X509Data.CertStorage.ChainCount > 0)
								SigningCert = X509Data.CertStorage[X509Data.CertStorage.get_Chains(0)];
							else
								SigningCert = X509Data.CertStorage[0];
						}
						if (SigningCert != null)
						{
							int j;
							int storeditemsupperbound_25;
							// When the certificate is also in ecy, its position there and its
							// subject DN are stored on the record; no match leaves both unchanged.
							storeditemsupperbound_25 = ecy.get_Count() - 1;
							j = 0;
							if (j <= storeditemsupperbound_25)
							{
								storeditemsupperbound_25++;
								do
								{
									if (ecy.BU(j).GT().SameCertificate(SigningCert))
									{
										aSignatureInfo.efn = j;
										aSignatureInfo.Q = SigningCert.SubjectRDN.SaveToDNString();
										break;
									}
									j++;
								}
								while (j != storeditemsupperbound_25);
							}
							// This break leaves the KeyInfo loop as soon as a certificate is
							// found; X509Data keeps that element for the chain validation below.
							break;
						}
					}
					i++;
				}
				while (i != storeditemsupperbound_24);
			}
			local_this.W(aSignatureInfo, SigningCert);
			bool[] goodDigestBool = fo.HA(true);
			bool[] chainValidatedBool = fo.HA(true);
			this.p(aIndex, ((oo)aSignatureInfo).Xr(), ((oo)aSignatureInfo).XU(), ((oo)aSignatureInfo).XV(), ((oo)aSignatureInfo).Xd(), SigningCert != null, goodDigestBool, chainValidatedBool);
			bool GoodDigest = fo.HH(goodDigestBool);
			bool ChainValidated = fo.HH(chainValidatedBool);
			// When the digest check is disabled, the record gets validity 3 without a certificate
			// and 1 with one, and the method returns before the Q callback.
			if (!GoodDigest)
			{
				if (SigningCert == null)
					aSignatureInfo.efs = 3;
				else
					aSignatureInfo.efs = 1;
				return;
			}
			aSignatureInfo.efs = ArS.Qt(aEntry.Validity);
			if (aProc != null)
			{
				local_this.m(0, string.Concat(ecb, ".AfterPrepareVerifier.XAdESVerifier"), (object)aProc);
				// S is tried here only for a record that is already valid and whose B value passes
				// oI.q, with its last two arguments false; if it returns false, validity becomes
				// 2.
				if (aSignatureInfo.efs == 0)
				{
					local_this.W(aProc, aSignatureInfo);
					if (oI.q(((AAS)aSignatureInfo).B) && !local_this.S(aProc, aIndex, (AAS)aSignatureInfo, false, false))
						aSignatureInfo.efs = 2;
				}
			}
			else
				local_this.W(aProc, aSignatureInfo);
			bool[] cancelBool = fo.HA(false);
			Q(aIndex, ((oo)aSignatureInfo).Xr(), ((oo)aSignatureInfo).XU(), ((oo)aSignatureInfo).XV(), ((oo)aSignatureInfo).Xd(), aSignatureInfo.efs, cancelBool);
			if (fo.HH(cancelBool))
				oI.v();
			// Further verification runs only for a valid record: full XAdES verification when B
			// passes oI.q, otherwise plain chain validation using the KeyInfo certificate store
			// when one was found.
			if (aSignatureInfo.efs == 0)
			{
				if (oI.q(((AAS)aSignatureInfo).B))
				{
					local_this.m(0, string.Concat(ecb, ".BeforeVerifyXAdES.XAdESVerifier"), (object)aProc);
					local_this.a();
					try
					{
						local_this.S(aProc, aIndex, (AAS)aSignatureInfo, ChainValidated, true);
					}
					finally
					{
						local_this.g();
					}
				}
				else if (ChainValidated)
				{
					local_this.a();
					try
					{
						if (X509Data != null)
							local_this.S(aIndex, (AAS)aSignatureInfo, SigningCert, X509Data.CertStorage);
						else
							local_this.S(aIndex, (AAS)aSignatureInfo, SigningCert, (TElCustomCertStorage)null);
					}
					finally
					{
						local_this.g();
					}
				}
			}
		}

		/// <summary>
		/// Validates one container timestamp: its form is set to 1, the timestamp value is checked
		/// through the container, and the TSA certificate chain is validated at the timestamp's
		/// time.
		/// </summary>
		protected void DoValidateTimestampForInfo(int aTimestampIndex, ArU aSignatureInfo, TElASiCTimestamp aTimestamp)
		{
			ASiCVerifierCore local_this = this;
			TSBCertificateValidity Validity = TSBCertificateValidity.cvChainUnvalidated;
			int Reason = 0;
			efg = aSignatureInfo;
			((oo)aSignatureInfo).Xt();
			local_this.a();
			aSignatureInfo.ese = 1;
			aSignatureInfo.w = AAQ.lJ(aTimestamp.TSPInfo.HashAlgorithm);
			// The signer certificate is looked up through v from the signer identifier; the
			// issuer, serial and key identifier are also passed to the callback, which can work
			// with them when no certificate is found.
			TElX509Certificate SigningCertificate = local_this.v(aTimestamp.TSPInfo.GetSignerID());
			bool[] goodDigestBool = fo.HA(true);
			bool[] chainValidatedBool = fo.HA(true);

			this.p(
				aTimestampIndex,
				((oo)aSignatureInfo).Xr(),
				aTimestamp.TSPInfo.GetSignerIssuerRDN(),
				aTimestamp.TSPInfo.GetSignerSerialNumber(),
				aTimestamp.TSPInfo.GetSignerSubjectKeyIdentifier(),
				SigningCertificate != null,
				goodDigestBool,
				chainValidatedBool);

			bool GoodDigest = fo.HH(goodDigestBool);
			bool ChainValidated = fo.HH(chainValidatedBool);
			bool[] cancelBool;

			if (GoodDigest)
			{
				try
				{
					TSBASiCSignatureValidity SignatureValidity = FASiCContainer.Validate(aTimestamp);
					aSignatureInfo.efs = ArS.Qt(SignatureValidity);
				}
				catch (Exception)
				{
					// Any exception from the container's timestamp validation is recorded as
					// validity 4 instead of propagating.
					aSignatureInfo.efs = 4;
				}
				cancelBool = fo.HA(false);

				Q(
					aTimestampIndex,
					((oo)aSignatureInfo).Xr(),
					aTimestamp.TSPInfo.GetSignerIssuerRDN(),
					aTimestamp.TSPInfo.GetSignerSerialNumber(),
					aTimestamp.TSPInfo.GetSignerSubjectKeyIdentifier(),
					aSignatureInfo.efs,
					cancelBool);

				if (fo.HH(cancelBool))
					oI.v();
			}
			// With chain validation disabled, only efq is set to 3, and neither efr, eft nor the r
			// callback is touched.
			if (ChainValidated)
			{
				TElX509CertificateValidator CertValidator = new TElX509CertificateValidator();
				try
				{
					local_this.a();
					local_this.R(CertValidator);
					eef.Bd(CertValidator);
					// The validator knows the certificates embedded in the timestamp and may look
					// up CRLs by name when a certificate has no distribution point.
					CertValidator.LookupCRLByNameIfDPNotPresent = true;
					CertValidator.AddKnownCertificates(aTimestamp.TSPInfo.Certificates);
					local_this.m(0, ecb + ".BeforeValidateTimestamp.Validator", (object)CertValidator);
					if (SigningCertificate != null)
						CertValidator.Validate(SigningCertificate, (TElCustomCertStorage)null, edk, aTimestamp.TSPInfo.Time, ref Validity, ref Reason);
					else if (ecn != null)
					{
						// When no signer certificate was found, a second lookup in ecv is tried,
						// but only when ecn is set; if this also fails, Validity keeps its initial
						// unvalidated value.
						SigningCertificate = aTimestamp.TSPInfo.GetSignerCertificate((TElCustomCertStorage)ecv);
						if (SigningCertificate != null)
							CertValidator.Validate(SigningCertificate, (TElCustomCertStorage)null, edk, aTimestamp.TSPInfo.Time, ref Validity, ref Reason);
					}
					// The results come from the validator's out parameters, or from their defaults
					// when no certificate was validated, and the validator's log text is stored on
					// the record.
					aSignatureInfo.efq = AAQ.e(Validity);
					aSignatureInfo.efr = AAQ.T(Reason);
					aSignatureInfo.eft = CertValidator.InternalLogger.Log.Text;
				}
				finally
				{
					eef.BC(CertValidator);
					object RefObj = CertValidator;
					fo.v(ref RefObj);
					CertValidator = (TElX509CertificateValidator)RefObj;
				}

				string SignerRDN;
				if (SigningCertificate != null)
					SignerRDN = SigningCertificate.SubjectRDN.SaveToDNString();
				else
					SignerRDN = "";
				cancelBool = fo.HA(false);
				this.r(
					aTimestampIndex,
					((oo)aSignatureInfo).Xr(),
					SignerRDN,
					((oo)aSignatureInfo).p,
					aSignatureInfo.Xh(),
					cancelBool);
				if (fo.HH(cancelBool))
					oI.v();
			}
			else
				aSignatureInfo.efq = 3;
		}

		/// <summary>
		/// UseUTF8Filenames is served from FUTF8 through the factory's conversion helper; any other
		/// name goes to the base class.
		/// </summary>
		protected override string Ah(string theName)
		{
			if (fo.e(theName, "UseUTF8Filenames"))
				return this.BM().Bw(this.FUTF8);
			else
				return base.Ah(theName);
		}

		/// <summary>
		/// Sets FUTF8 from the text value; the new setting takes effect for the next container that
		/// is created.
		/// </summary>
		protected override void o(string theName, string value)
		{
			if (fo.e(theName, "UseUTF8Filenames"))
				this.FUTF8 = this.BM().y(value);
			else
				base.o(theName, value);
		}

		/// <summary>
		/// The base reset runs first, then the per-document fields are returned to their defaults.
		/// </summary>
		protected override void Bh()
		{
			ASiCVerifierCore local_this = this;
			base.Bh();
			local_this.ClearProperties();
		}

		public ASiCVerifierCore(object aOwner, object aParams) : base(aOwner, aParams)
		{
			ASiCVerifierCore local_this = this;
			FASiCContainer = null;
			FUpdateMode = false;
			FDiskFSAdapter = new TElDiskFileSystemAdapter();
			FMemoryStream = null;
			FStream = null;
			// FFiles has to be created before ClearProperties, which clears it; the QQ(true) call
			// is made on it right after creation.
			FFiles = new AXf();
			FFiles.QQ(true);
			local_this.ClearProperties();
		}

		/// <summary>
		/// Passes each owned object to fo.v before the base class's BV runs.
		/// </summary>
		public override void BV()
		{
			object RefObj = FDiskFSAdapter;
			fo.v(ref RefObj);
			FDiskFSAdapter = (TElDiskFileSystemAdapter)RefObj;
			RefObj = FMemoryStream;
			fo.v(ref RefObj);
			FMemoryStream = (MemoryStream)RefObj;
			RefObj = FFiles;
			fo.v(ref RefObj);
			FFiles = (AXf)RefObj;
			RefObj = FASiCContainer;
			fo.v(ref RefObj);
			FASiCContainer = (TElASiCContainer)RefObj;
			base.BV();
		}

		/// <summary>
		/// Runs the load sequence in a fixed order: load the container, copy the directory, build
		/// the records, validate when eev is set and there is at least one record, then fire
		/// ContainerLoaded. Any exception closes the container before being rethrown, and FEdit
		/// then stays false.
		/// </summary>
		public void Open()
		{
			ASiCVerifierCore local_this = this;
			if (FEdit)
				fo.m(1048579, "The component is already in edit mode");
			try
			{
				try
				{
					// ech is set from fo.b() before loading starts.
					ech = fo.b();
					local_this.DoLoadASiCContainer();
					local_this.CopyTOC();
					local_this.DoLoadSignatures();
					// With no records, DoValidate is skipped, so eeu keeps the false value set by
					// DoLoadSignatures.
					if (eev && (efc.get_Count() > 0))
						local_this.DoValidate();
					local_this.DoContainerLoadedCallbackWrapper();
					FEdit = true;
				}
				catch (Exception)
				{
					local_this.DoCloseContainer(false);
					throw;
				}
			}
			catch (fI)
			{
				// fI exceptions propagate unchanged; any other exception is passed to IM.AM with a
				// generic message.
				throw;
			}
			catch (Exception E)
			{
				IM.AM(E, "Operation failed");
			}
		}

		/// <summary>
		/// Optionally saves the container and then closes it; FEdit is cleared and DoAfterClose
		/// runs even when closing throws.
		/// </summary>
		public void Close(bool SaveChanges)
		{
			ASiCVerifierCore local_this = this;
			if (FASiCContainer == null)
				fo.m(1048579, "The document is not opened");
			if (!FEdit)
				fo.m(1048579, "The component is not in edit mode");
			try
			{
				ech = fo.b();
				if (SaveChanges)
				{
					// Subclasses can inspect the container under this key before it is compressed.
					local_this.m(0, ecb + ".BeforeSign.ASiCContainer", (object)FASiCContainer);
					local_this.SaveASiCContainer(FASiCContainer, FUpdateMode);
				}
				try
				{
					local_this.DoCloseContainer(SaveChanges);
				}
				finally
				{
					FEdit = false;
					local_this.DoAfterClose();
				}
			}
			catch (fI)
			{
				throw;
			}
			catch (Exception E)
			{
				IM.AM(E, "Operation failed");
			}
		}

		/// <summary>
		/// Looks up a record by its label and revalidates only that record; a label that is not
		/// found leads to oI.b().
		/// </summary>
		public void Revalidate(string SigLabel)
		{
			ASiCVerifierCore local_this = this;
			if (FASiCContainer == null)
				fo.m(1048579, "The document is not opened");
			try
			{
				int Index = efc.s(oI.D(SigLabel));
				if (Index < 0)
					oI.b();
				local_this.DoValidateSignature(Index);
			}
			catch (fI)
			{
				throw;
			}
			catch (Exception E)
			{
				IM.AM(E, "Operation failed");
			}
		}

		/// <summary>
		/// Extracts one file entry to FExtractPath with headers-only mode switched off, so the
		/// extraction callbacks run; a directory entry or a missing path is reported through fo.m.
		/// </summary>
		public void ExtractFile(string Path)
		{
			if (FASiCContainer == null)
				fo.m(1048579, "The document is not opened");
			try
			{
				FHeadersOnly = false;
				try
				{
					TElZipArchiveDirectoryEntry Entry = FASiCContainer.Directory.EntryWithPath(Path);
					if (Entry != null)
					{
						if (Entry.IsDirectory)
							fo.m(1048583, "The archive entry is a directory");
						else
							FASiCContainer.Extract(Entry, FExtractPath);
					}
					else
						fo.m(1048583, "The specified file was not found in archive");
				}
				finally
				{
					FHeadersOnly = true;
				}
			}
			catch (fI)
			{
				throw;
			}
			catch (Exception E)
			{
				IM.AM(E, "Operation failed");
			}
		}

		/// <summary>
		/// When fo.H(SigLabel) is true, every file entry except mimetype is extracted. Otherwise
		/// only entries whose FileName appears in the labelled record's frm list are extracted.
		/// </summary>
		public void Unpack(string SigLabel)
		{
			ASiCVerifierCore local_this = this;
			if (FASiCContainer == null)
				fo.m(1048579, "The document is not opened");
			try
			{
				int storeditemsupperbound_29;
				int i;
				TElZipArchiveDirectoryEntry Entry;
				if (fo.H(SigLabel))
				{
					FHeadersOnly = false;
					try
					{
						storeditemsupperbound_29 = FASiCContainer.Directory.EntriesCount - 1;
						i = 0;
						if (i <= storeditemsupperbound_29)
						{
							storeditemsupperbound_29++;
							do
							{
								Entry = FASiCContainer.Directory[i];
								// Only the top-level entries of Directory are visited here;
								// directory entries themselves are skipped.
								if (!Entry.IsDirectory && !SBStrUtils.__Global.StringEquals(Entry.FileName, "mimetype"))
									FASiCContainer.Extract(Entry, FExtractPath);
								i++;
							}
							while (i != storeditemsupperbound_29);
						}
					}
					finally
					{
						FHeadersOnly = true;
					}
				}
				else
				{
					int Index = efc.s(oI.D(SigLabel));
					if (Index < 0)
						oI.b();
					// After the label lookup, the index is also checked against the bounds of efc
					// before the record is read.
					if ((Index < 0) || (Index >= efc.get_Count()))
						fo.D(Index, "Index out of bounds");
					ArU SignatureInfo = local_this.GetSignatures().Qr(Index);
					FHeadersOnly = false;
					try
					{
						storeditemsupperbound_29 = FASiCContainer.Directory.EntriesCount - 1;
						i = 0;
						if (i <= storeditemsupperbound_29)
						{
							storeditemsupperbound_29++;
							do
							{
								Entry = FASiCContainer.Directory[i];
								if (!Entry.IsDirectory
									&& !SBStrUtils.__Global.StringEquals(Entry.FileName, "mimetype")
									&& (SignatureInfo.frm.IndexOf(Entry.FileName) >= 0))
									FASiCContainer.Extract(Entry, FExtractPath);
								i++;
							}
							while (i != storeditemsupperbound_29);
						}
					}
					finally
					{
						FHeadersOnly = true;
					}
				}
			}
			catch (fI)
			{
				throw;
			}
			catch (Exception E)
			{
				IM.AM(E, "Operation failed");
			}
		}

		public ArV Signatures
		{
			get
			{
				ASiCVerifierCore local_this = this;
				return local_this.GetSignatures();
			}
		}

		/// <summary>
		/// The shared Factory instance provides the conversion helpers used by the Ah and o
		/// overrides.
		/// </summary>
		public override fj.wB BM() => Factory.Instance;

		/// <summary>
		/// Checks one CAdES timestamp, records its validity and chain result through m, and may
		/// move the record's efv time earlier.
		/// </summary>
		private void DoLoadCAdESTimestampForInfo(TElCMSTimestamp aTimestamp, int aTimestampType, ArU aSignatureInfo)
		{
			ASiCVerifierCore local_this = this;
			bool GoodDigest = true;
			bool ChainValidated = true;
			// S may clear either flag to skip the digest check or the chain check for this
			// timestamp.
			local_this.S(aTimestamp.Info, aTimestampType, ref GoodDigest, ref ChainValidated);
			if (GoodDigest)
			{
				int TimestampValidity;
				// When the timestamp validates, its validity comes from its first signature's
				// Validate result; when it does not, the validity is 2 if timestamp info exists
				// and 4 if not.
				if (aTimestamp.Validate())
					TimestampValidity = ArS.Qr(aTimestamp[0].Validate());
				else if (aTimestamp.Info != null)
					TimestampValidity = 2;
				else
					TimestampValidity = 4;
				TElX509Certificate SigningCertificate = (aTimestamp.Info != null) ? local_this.v(aTimestamp.Info.GetSignerID()) : null;
				TSBCertificateValidity Validity = TSBCertificateValidity.cvChainUnvalidated;
				int Reason = 0;
				// The chain is validated at eeb against the certificates embedded in the
				// timestamp; m then records the validator's outcome, which is still unvalidated
				// when the check is skipped.
				if (ChainValidated && (SigningCertificate != null))
				{
					TElX509CertificateValidator CertValidator = new TElX509CertificateValidator();
					try
					{
						eef.Bd(CertValidator);
						local_this.R(CertValidator);
						CertValidator.LookupCRLByNameIfDPNotPresent = true;
						CertValidator.Validate(SigningCertificate, aTimestamp.Info.Certificates, edk, eeb, ref Validity, ref Reason);
						local_this.m(aTimestamp.Info, CertValidator, TimestampValidity, Validity, Reason);
						eef.BC(CertValidator);
					}
					finally
					{
						object RefObj = CertValidator;
						fo.v(ref RefObj);
						CertValidator = (TElX509CertificateValidator)RefObj;
					}
				}
				else
				{
					// A missing signer certificate is reported with reason 32.
					if (SigningCertificate == null)
						Reason = 32;
					local_this.m(aTimestamp.Info, (TElX509CertificateValidator)null, TimestampValidity, Validity, Reason);
				}
				// Only a timestamp with info, validity 0, and either a skipped chain check or a
				// chain result of cvOk can update efv. Example: with efv already at 10:00, a valid
				// timestamp at 09:30 moves it to 09:30, while one at 10:30 leaves it unchanged.
				if ((aTimestamp.Info != null) && (TimestampValidity == 0)
					&& (!ChainValidated || (Validity == TSBCertificateValidity.cvOk)))
				{
					if (!fo.s(aSignatureInfo.efv))
					{
						if (SBDateUtils.__Global.DateTimeBefore(aTimestamp.Info.Time, aSignatureInfo.efv))
							aSignatureInfo.efv = aTimestamp.Info.Time;
					}
					else
						aSignatureInfo.efv = aTimestamp.Info.Time;
				}
			}
		}

		/// <summary>
		/// Creates ASiCVerifierCore instances for the component framework; the static constructor
		/// sets up the single shared Instance.
		/// </summary>
		public class Factory : AAf.wY
		{
			internal static readonly Factory Instance;

			public Factory()
			{
			}

			static Factory()
			{
				Instance = new Factory();
			}

			public override Type Bo() => typeof(ASiCVerifierCore);

			/// <summary>
			/// Each call constructs a new ASiCVerifierCore, whose constructor resets its state
			/// through ClearProperties.
			/// </summary>
			public override object S(object aOwner, object aParams) => new ASiCVerifierCore(aOwner, aParams);

			public override void BS() => base.BS();

			public override void Bl() => base.Bl();
		}
	}
}
