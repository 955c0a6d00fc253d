/*
 * Opens, reads, validates, extracts from and re-saves ASiC signature containers using
 * TElASiCContainer. n() opens the container, lists its archive entries, reads its signatures,
 * optionally validates them all, raises ContainerLoaded and then enters edit mode. GX later saves
 * and closes, and GG, Gl and Go validate one entry or extract files while the container is open.
 * Each CAdES or XAdES signature entry and each ASiC timestamp gets one flat entry number in
 * container order, and that number links a QvL in eaa to its place in the container during
 * reading, validating and removing. During validation, eac points at the current entry's QvL so
 * certificate-validator callbacks write their results there.
 */
using System;
using System.IO;
using Strings = System.String;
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
using StringUtils = SBStrUtils.__Global;
using DateUtils = SBDateUtils.__Global;
namespace sbx220w
{
	
	/// <summary>
	/// Owns the open container, the buffered input stream and the file-system adapter, and releases
	/// them in Lu. Every public member that works on a document first checks container for null, so
	/// n() must succeed before GX, GG, Gl or Go can do any work.
	/// </summary>
	public class QvD : xQ
	{
		
		/// <summary>
		/// Null while no document is open. OpenContainer and OpenOrCreateContainer refuse with
		/// 1048579 when it is set, and CloseContainer hands it to zE.J.
		/// </summary>
		protected TElASiCContainer container;
		protected TElDiskFileSystemAdapter fileSystemAdapter;
		/// <summary>
		/// Directory given to container.Extract by Gl and Go; it starts as an empty string.
		/// </summary>
		protected Strings extractionPath;
		protected MemoryStream bufferStream;
		/// <summary>
		/// Set only at the end of a successful n(). n() refuses to start again while it is set, GX
		/// requires it, and GX clears it in a finally block.
		/// </summary>
		protected bool editMode;
		/// <summary>
		/// Passed as the update flag to SaveContainer from GX; the constructor sets it to false.
		/// </summary>
		protected bool updateMode;
		/// <summary>
		/// Read only when OpenOrCreateContainer creates a new container: true selects asfExtended,
		/// false selects asfSimple, which allows only one document.
		/// </summary>
		protected bool extendedSignatureForm;
		/// <summary>
		/// True except inside Gl and Go, so HandleBeforeExtractFile raises no extraction event and
		/// HandleAfterExtractFile does nothing for other extractions.
		/// </summary>
		protected bool suppressExtractionEvents;
		/// <summary>
		/// Set by HandleBeforeExtractFile only when it supplied its own MemoryStream, and read by
		/// HandleAfterExtractFile to decide whether to copy the bytes into dxq.
		/// </summary>
		protected bool extractToMemory;
		/// <summary>
		/// Copied into each container at creation; it can also be read and written by name as
		/// "UseUTF8Filenames" through km and z.
		/// </summary>
		protected bool useUTF8Filenames;
		/// <summary>
		/// Flat list of archive entries, rebuilt by ListEntries and cleared by CloseContainer.
		/// </summary>
		protected Qfp entries;
		/// <summary>
		/// Holds the MemoryStream that LoadContainer built from dxn, kept alive while the container
		/// reads from it; CloseContainer disposes it.
		/// </summary>
		protected Stream inputStream;

		/// <summary>
		/// Type descriptor for QvD: Lr reports the type, kF builds a new QvD for an owner and
		/// context, and the single Instance made by the static constructor is what Ly() returns.
		/// </summary>
		public class fG
		: xQ.Gv
		{
			
			public override Type Lr()
			{
				return typeof(QvD);
			}
			
			public
			fG()
			{
			}
			
			/// <summary>
			/// Creates the shared Instance once, before any member of fG is used, so Ly() never
			/// returns null.
			/// </summary>
			static
			fG()
			{
				Instance = new QvD.fG();
			}
			
			public override object kF(object owner, object context)
			{
				return new QvD(owner, context);
			}
			
			public override void Lz()
			{
				base.Lz();
			}
			
			public override void IF()
			{
				base.IF();
			}
			
			
			internal static readonly QvD.fG Instance;
		}
		
		
		/// <summary>
		/// Creates an unowned container and copies useUTF8Filenames into it. Changing the flag
		/// afterwards affects only containers created later. Being virtual, it can be overridden to
		/// return a container configured differently.
		/// </summary>
		protected virtual TElASiCContainer NewContainer() {
			TElASiCContainer result;
			
			result = new TElASiCContainer((TSBComponentBase)null);
			result.UseUTF8Filenames = this.useUTF8Filenames;
			((xr)this).V();
			return result;
		}

		/// <summary>
		/// Called by CloseContainer after container.Close and before the container is disposed;
		/// here it does nothing.
		/// </summary>
		protected virtual void OnContainerClosed() {
		}
		
		/// <summary>
		/// Checks the input and output settings, then opens target from exactly one source. The
		/// checks run in this order: no input, both an input path and an input stream, a missing
		/// input file, both an output path and an output stream, an output file that already
		/// exists. An existing output file is accepted when dxo equals dxl; SaveContainer writes
		/// that in-place case back with a plain Compress().
		/// </summary>
		protected Stream LoadContainer(TElASiCContainer target) {
			bool noInput;
			// noInput holds only when zE.l(dxl) holds, dxm is null, and dxn is null or has length
			// 0. A path, a stream or a non-empty dxn each counts as input.
			if (zE.l(this.dxl) ? this.dxm == null : false)
			{
				if (this.dxn == null)
				{
					noInput = true;
				}
				else
				{
					noInput = this.dxn.Length == 0;
				}
			}
			else
			{
				noInput = false;
			}
			if (noInput) {
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!StringUtils.StringIsEmpty(this.dxl) ? this.dxm != null : false) {
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			}
			// The file's existence is tested only when dxl is non-empty, so stream or byte input
			// skips this check.
			if (!StringUtils.StringIsEmpty(this.dxl) ? !File.Exists(this.dxl) : false) {
				zE.R(16777221, "The input file does not exist");
			}
			if (!StringUtils.StringIsEmpty(this.dxo) ? this.dxp != null : false) {
				zE.R(1048578, "Either output filename or output stream should be specified, but not both");
			}
			if (!StringUtils.StringIsEmpty(this.dxo) ? File.Exists(this.dxo) && !StringUtils.StringEquals(this.dxl, this.dxo) : false) {
				zE.R(16777222, "The output file with this name already exists");
			}
			this.dxq = zE.g(this.dxq, 0);
			Stream buffer;
			
			buffer = null;
			
			try {
				// Source priority: the dxl path comes first. Without a path, non-empty dxn bytes
				// are used. Only when dxn is null or empty is dxm opened directly.
				if (StringUtils.StringIsEmpty(this.dxl)) {
					if (this.dxn != null ? this.dxn.Length > 0 : false)
					{
						buffer = new MemoryStream();
						buffer.Write(this.dxn, 0, this.dxn != null ? this.dxn.Length : 0);
						// The copy is rewound after Write so that Open reads from the first byte
						// rather than from the end of the data.
						buffer.Position = 0;
						target.Open(buffer);
					}
					else
						target.Open(this.dxm);
				} else
					target.Open(this.dxl, !StringUtils.StringEquals(this.dxl, this.dxo));
			}
			catch (Exception e)
			{
				// Any failure while opening is passed, with the load message, to Qys.H.
				Qys.H(e, "Failed to load the ASiC container");
			}
			
			// Non-null only when the dxn bytes were used. OpenContainer and OpenOrCreateContainer
			// store it in inputStream so that it outlives this call.
			return buffer;
		}
		
		/// <summary>
		/// Writes target with UpdateMode set to update. The destination follows dxo and dxp. With
		/// no path and no stream, the output is compressed into a temporary MemoryStream and passed
		/// through Qys.K into dxq. With a stream, it is written to dxp. When dxo equals dxl, the
		/// opened file is written back. Any other dxo produces a new file.
		/// </summary>
		protected void SaveContainer(TElASiCContainer target, bool update) {
			try {
				target.UpdateMode = update;
				if (StringUtils.StringIsEmpty(this.dxo))
				{
					if (this.dxp == null)
					{
						MemoryStream output = new MemoryStream();
						try
						{
							target.Compress((Stream)output);
							this.dxq = Qys.K(output);
						}
						finally
						{
							// The temporary stream goes to zE.J in the finally block, so it is
							// handed off even when Compress fails.
							object disposable = output;
							zE.J(ref disposable);
							output = (MemoryStream)disposable;
						}
					}
					else
					{
						target.Compress(this.dxp);
					}
				}
				else
				{
					if (StringUtils.StringEquals(this.dxl, this.dxo))
					{
						target.Compress();
					}
					else
					{
						
						target.Compress(this.dxo);
					}
				}
			}
			catch (Exception e)
			{
				// A compression failure is passed, with its message, to Qys.H.
				Qys.H(e, "Failed to compress the ASiC container");
			}
		}
		
		/// <summary>
		/// Refuses with 1048579 if a container is already open. Otherwise it creates a container
		/// and loads it, keeping LoadContainer's buffer in inputStream for CloseContainer.
		/// </summary>
		protected void OpenContainer() {
			if (this.container != null) {
				zE.R(1048579, "The document is already opened");
			}
			this.container = this.NewContainer();
			this.inputStream = this.LoadContainer(this.container);
		}
		
		/// <summary>
		/// Loads an existing container when any input is given and starts an empty one otherwise.
		/// multipleDocuments says the caller will add more than one document, which asfSimple does
		/// not allow. A new container is checked against extendedSignatureForm, and a loaded one
		/// against the form it already has.
		/// </summary>
		protected void OpenOrCreateContainer(bool multipleDocuments) {
			bool createNew;
			
			if (this.container != null) {
				zE.R(1048579, "The document is already opened");
			}
			this.container = this.NewContainer();
			// Example: dxl empty, dxm null and a dxn of length 0 give createNew true; a 10-byte
			// dxn gives false, and those bytes are loaded instead.
			if (!StringUtils.StringIsEmpty(this.dxl) ? false : this.dxm == null)
			{
				if (this.dxn == null)
				{
					createNew = true;
				}
				else
				{
					
					createNew = this.dxn.Length == 0;
				}
			}
			else
			{
				createNew = false;
			}
			if (createNew) {
				this.container.CreateContainer();
				if (this.extendedSignatureForm) {
					this.container.SignatureForm = TSBASiCSignatureForm.asfExtended;
				}
				else
				{
					this.container.SignatureForm = TSBASiCSignatureForm.asfSimple;
					// By this point SignatureForm is already asfSimple and container is still
					// assigned when 1048578 is reported.
					if (multipleDocuments) {
						zE.R(1048578, "ASiC-S can only be used with a single input document");
					}
				}
			}
			else
			{
				this.inputStream = this.LoadContainer(this.container);
				// A loaded container keeps its stored form, so extendedSignatureForm has no effect
				// here; only a simple container combined with multiple documents is refused.
				if (this.container.SignatureForm == TSBASiCSignatureForm.asfSimple ? multipleDocuments : false) {
					zE.R(1048578, "ASiC-S can only be used with a single input document");
				}
			}
		}
		
		/// <summary>
		/// Walks directory depth first. It adds one Qfs per entry with R set to 1, then recurses
		/// into that entry if it is a directory, so each directory comes before its contents.
		/// Example: a root holding file a and directory d, where d holds b, yields a, d, b.
		/// </summary>
		protected void AddEntries(TElZipArchiveDirectoryEntry directory) {
			int last;
			int index;
			
			// The count-minus-one bound, the guard and the increment turn the do-while into a loop
			// over 0..count-1. With 3 entries, last becomes 2 and then 3, and index runs 0, 1, 2.
			// With 0 entries the guard skips the body. Every loop below uses the same pattern.
			last = directory.EntriesCount - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					Qfs item = new Qfs();
					try
					{
						item.C(directory[index]);
						item.R = 1;
						this.entries.Add(item);
					}
					finally
					{
						object disposable = item;
						zE.J(ref disposable);
						item = (Qfs)disposable;
					}
					
					// Recursion follows directory entries only, so files never trigger a nested
					// walk.
					if (directory[index].IsDirectory) {
						this.AddEntries(directory[index]);
					}
					
					index += 1;
				} while (index != last);
			}
		}
		
		/// <summary>
		/// Clears the list first, so calling this again rebuilds the list instead of appending
		/// duplicates.
		/// </summary>
		protected void ListEntries() {
			this.entries.Clear();
			this.AddEntries(this.container.Directory);
		}
		
		/// <summary>
		/// Rebuilds the signature, certificate, CRL and OCSP lists from the open container without
		/// validating anything. It first pools the validation elements of all signatures into
		/// temporary storages, runs Purify on each, and copies them into dyh, dyi and dyj. It then
		/// passes one QvL per entry to eaa.i in entry-number order. dzs ends false; only
		/// ValidateAllSignatures can leave it true.
		/// </summary>
		protected void ReadSignatures() {
			Strings signedFileName;
			TElMemoryCertStorage certificates;
			TElMemoryCRLStorage crls;
			TElOCSPResponseStorage ocspResponses;
			int lastSignature;
			int signatureIndex;
			int entryNumber;
			TElASiCSignature signature;
			TElASiCCAdESSignature cadesSignature;
			int lastEntry;
			int entryIndex;
			TElASiCCAdESSignatureEntry cadesEntry;
			QvL info;
			object disposable;
			TElX509Certificate signingCertificate;
			int lastItem;
			int itemIndex;
			
			// All six collections are reset and eac is pointed back at eab, so a repeated call
			// starts from an empty state.
			this.dyh.Clear();
			this.dyi.Clear();
			this.dyj.Clear();
			this.eaa.Clear();
			this.eac = this.eab;
			this.ead.Clear();
			// A signed file name is found only for ASiC-S containers that have a signed entry; in
			// every other case each QvL receives an empty string.
			if (this.container.SignatureForm == TSBASiCSignatureForm.asfSimple ? this.container.ASiCSSignedEntry() != null : false)
				signedFileName = this.container.ASiCSSignedEntry().FileName;
			else
				signedFileName = "";
			// These temporary storages go to zE.J in the finally block, even when reading fails
			// partway through.
			certificates = new TElMemoryCertStorage((TSBComponentBase)null);
			crls = new TElMemoryCRLStorage((TSBComponentBase)null);
			ocspResponses = new TElOCSPResponseStorage();
			try
			{
				lastSignature = this.container.ASiCSignatureCount - 1;
				signatureIndex = 0;
				if (signatureIndex <= lastSignature) {
					lastSignature++;
					do
					{
						this.container.get_ASiCSignatures(signatureIndex).ExtractAllValidationElements(certificates, crls, ocspResponses);
						
						signatureIndex += 1;
					} while (signatureIndex != lastSignature);
				}
				certificates.Purify();
				crls.Purify();
				ocspResponses.Purify();
				QOf.y((TElCustomCertStorage)certificates, this.dyh, true);
				QOf.Q(crls, this.dyi, true, false);
				QOf.n(ocspResponses, this.dyj, true, false);
				// entryNumber counts across all signatures. For example, a CAdES signature with 2
				// entries, then a timestamp, then a XAdES signature with 1 entry gives the numbers
				// 0, 1, 2, 3. ValidateAllSignatures, ValidateSignature and RemoveSignature repeat
				// this same walk and must stay in step with it.
				entryNumber = 0;
				lastSignature = this.container.ASiCSignatureCount - 1;
				signatureIndex = 0;
				if (signatureIndex <= lastSignature) {
					lastSignature++;
					do
					{
						signature = this.container.get_ASiCSignatures(signatureIndex);
						if (signature is TElASiCCAdESSignature) {
							cadesSignature = signature as TElASiCCAdESSignature;
							lastEntry = cadesSignature.SignatureEntryCount - 1;
							entryIndex = 0;
							if (entryIndex <= lastEntry) {
								lastEntry++;
								do
								{
									cadesEntry = cadesSignature[entryIndex];
									info = new QvL();
									try
									{
										// If filling info fails, info is handed to zE.J and the
										// exception is rethrown, so a half-filled QvL is never
										// added.
										info.p(cadesSignature, cadesEntry, signedFileName);
									}
									catch (Exception)
									{
										disposable = info;
										zE.J(ref disposable);
										info = (QvL)disposable;
										throw;
									}
									
									// The certificate embedded in the signature is used first;
									// otherwise p looks one up from the Signer identifier.
									signingCertificate = cadesEntry.Signature.FindSigningCertificate();
									if (signingCertificate == null) {
										signingCertificate = this.p(cadesEntry.Signature.Signer);
									}
									
									this.M(info, signingCertificate);
									lastItem = cadesEntry.Signature.TimestampCount - 1;
									itemIndex = 0;
									if (itemIndex <= lastItem) {
										lastItem++;
										do
										{
											// Each timestamp is reported through f under the
											// current entry number: kind 12 for signature
											// timestamps, kind 5 for content timestamps, and for
											// validation timestamps the value QOG.Yv derives from
											// the timestamp's type.
											this.f(entryNumber, cadesEntry.Signature.get_Timestamps(itemIndex).Info, 12);
											itemIndex += 1;
										} while (itemIndex != lastItem);
									}
									
									lastItem = cadesEntry.Signature.ContentTimestampCount - 1;
									itemIndex = 0;
									if (itemIndex <= lastItem) {
										lastItem++;
										do
										{
											this.f(entryNumber, cadesEntry.Signature.get_ContentTimestamps(itemIndex).Info, 5);
											itemIndex += 1;
										} while (itemIndex != lastItem);
									}
									
									lastItem = cadesEntry.Signature.ValidationTimestampCount - 1;
									itemIndex = 0;
									if (itemIndex <= lastItem) {
										lastItem++;
										do
										{
											this.f(entryNumber, cadesEntry.Signature.get_ValidationTimestamps(itemIndex).Info, QOG.Yv(cadesEntry.Signature.get_ValidationTimestamps(itemIndex).TimestampType));
											itemIndex += 1;
										} while (itemIndex != lastItem);
									}
									
									// dxc becomes true when any of the three timestamp kinds is
									// present on the signature.
									info.dxc = cadesEntry.Signature.TimestampCount > 0 || cadesEntry.Signature.ContentTimestampCount > 0 || cadesEntry.Signature.ValidationTimestampCount > 0;
									this.eaa.i(info);
									entryNumber++;
									
									entryIndex += 1;
								} while (entryIndex != lastEntry);
							}
						} else
						{
							
							TElASiCXAdESSignature xadesSignature;
							TElXAdESVerifier verifier;
							if (signature is TElASiCXAdESSignature) {
								xadesSignature = signature as TElASiCXAdESSignature;
								lastEntry = xadesSignature.SignatureEntryCount - 1;
								entryIndex = 0;
								if (entryIndex <= lastEntry) {
									lastEntry++;
									do
									{
										info = new QvL();
										try
										{
											// Verifier and XAdESProcessor are each used only when
											// non-null; the processor is cast to TElXAdESVerifier
											// before Y, ky and kj are called with it.
											if (xadesSignature[entryIndex].Verifier != null) {
												this.ku(xadesSignature[entryIndex].Verifier, info);
											}
											
											verifier = (TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor;
											if (verifier != null) {
												this.Y(verifier);
												this.ky(verifier, info);
												this.kj(entryNumber, verifier);
											}
											
											info.C(xadesSignature, xadesSignature[entryIndex], signedFileName);
										}
										catch (Exception)
										{
											disposable = info;
											zE.J(ref disposable);
											info = (QvL)disposable;
											throw;
										}
										
										// The signer is matched against dyh with SameCertificate.
										// The first match sets P to its index and dwx to its
										// subject DN and ends the search; with no match both stay
										// unset.
										signingCertificate = xadesSignature[entryIndex].SigningCertificate;
										if (signingCertificate != null) {
											lastItem = this.dyh.get_Count() - 1;
											itemIndex = 0;
											if (itemIndex <= lastItem) {
												lastItem++;
												do
												{
													if (this.dyh.d(itemIndex).A.SameCertificate(signingCertificate)) {
														((xO)info).P = itemIndex;
														info.dwx = signingCertificate.SubjectRDN.SaveToDNString();
														break;
													}
													
													itemIndex += 1;
												} while (itemIndex != lastItem);
											}
										}
										
										
										this.eaa.i(info);
										entryNumber++;
										
										entryIndex += 1;
									} while (entryIndex != lastEntry);
								}
							} else
							{
								
								// A standalone timestamp counts as one entry. Signatures of any
								// other type are skipped and take no number.
								if (signature is TElASiCTimestamp) {
									TElASiCTimestamp timestamp = signature as TElASiCTimestamp;
									
									info = new QvL();
									try
									{
										info.H(timestamp, signedFileName);
									}
									catch (Exception)
									{
										disposable = info;
										zE.J(ref disposable);
										info = (QvL)disposable;
										throw;
									}
									
									// The same dyh lookup is done with the certificate returned by
									// the timestamp's TSP info.
									signingCertificate = timestamp.TSPInfo.GetSignerCertificate();
									if (signingCertificate != null) {
										lastItem = this.dyh.get_Count() - 1;
										itemIndex = 0;
										if (itemIndex <= lastItem) {
											lastItem++;
											do
											{
												if (this.dyh.d(itemIndex).A.SameCertificate(signingCertificate)) {
													((xO)info).P = itemIndex;
													info.dwx = signingCertificate.SubjectRDN.SaveToDNString();
													break;
												}
												
												itemIndex += 1;
											} while (itemIndex != lastItem);
										}
									}
									
									this.eaa.i(info);
									entryNumber++;
								}
							}
						}
						
						signatureIndex += 1;
					} while (signatureIndex != lastSignature);
				}
			}
			finally
			{
				disposable = certificates;
				zE.J(ref disposable);
				certificates = (TElMemoryCertStorage)disposable;
				disposable = crls;
				zE.J(ref disposable);
				crls = (TElMemoryCRLStorage)disposable;
				disposable = ocspResponses;
				zE.J(ref disposable);
				ocspResponses = (TElOCSPResponseStorage)disposable;
			}
			
			// Reset here so that a fresh read never reports a successful overall validation.
			this.dzs = false;
		}
		
		/// <summary>
		/// Runs container-level validation and then per-entry validation for every signature,
		/// walking the same numbering as ReadSignatures so that entry n updates the QvL at position
		/// n in eaa. dzs starts true and is cleared if any item returned by eaa.O has a non-zero V
		/// afterwards.
		/// </summary>
		protected void ValidateAllSignatures() {
			int entryNumber;
			int last;
			int index;
			
			this.dzs = true;
			try
			{
				entryNumber = 0;
				last = this.container.ASiCSignatureCount - 1;
				index = 0;
				if (index <= last) {
					last++;
					do
					{
						TElASiCSignature signature = this.container.get_ASiCSignatures(index);
						if (signature is TElASiCCAdESSignature) {
							TElASiCCAdESSignature cadesSignature = signature as TElASiCCAdESSignature;
							try
							{
								// An exception from container.Validate is caught and ignored, so
								// the entries of that signature are still processed one by one.
								this.container.Validate(cadesSignature);
							}
							catch (Exception)
							{
							}
							
							int lastEntry;
							int entryIndex;
							
							QvL info;
							
							lastEntry = cadesSignature.SignatureEntryCount - 1;
							entryIndex = 0;
							if (entryIndex <= lastEntry) {
								lastEntry++;
								do
								{
									info = ((Qvi)(object)this.eaa).H(entryNumber);
									this.ValidateCAdESEntry(entryNumber, info, cadesSignature[entryIndex]);
									entryNumber += 1;
									entryIndex += 1;
								} while (entryIndex != lastEntry);
							}
						} else
						{
							
							TElASiCXAdESSignature xadesSignature;
							
							if (signature is TElASiCXAdESSignature) {
								xadesSignature = signature as TElASiCXAdESSignature;
								try
								{
									this.container.Validate(xadesSignature);
								}
								catch (Exception)
								{
								}
								
								int lastEntry;
								int entryIndex;
								
								QvL info;
								
								lastEntry = xadesSignature.SignatureEntryCount - 1;
								entryIndex = 0;
								if (entryIndex <= lastEntry) {
									lastEntry++;
									do
									{
										info = ((Qvi)(object)this.eaa).H(entryNumber);
										this.ValidateXAdESEntry(entryNumber, info, xadesSignature[entryIndex]);
										entryNumber += 1;
										entryIndex += 1;
									} while (entryIndex != lastEntry);
								}
							} else
							{
								
								if (signature is TElASiCTimestamp) {
									QvL info = ((Qvi)(object)this.eaa).H(entryNumber);
									
									TElASiCTimestamp timestamp = signature as TElASiCTimestamp;
									
									this.ValidateTimestamp(entryNumber, info, timestamp);
									entryNumber++;
								}
							}
						}
						
						index += 1;
					} while (index != last);
				}
			}
			finally
			{
				// eac is returned to eab even when validation throws, so later validator callbacks
				// do not write into the last entry validated.
				this.eac = this.eab;
			}
			
			// Final pass: a single item with a non-zero V is enough to leave dzs false.
			last = this.eaa.get_Count() - 1;
			index = 0;
			if (index <= last) {
				last++;
				do
				{
					if (this.eaa.O(index).V != 0) {
						this.dzs = false;
					}
					
					index += 1;
				} while (index != last);
			}
		}
		
		/// <summary>
		/// Validates only the entry numbered target, running container.Validate just for the
		/// signature that owns it. A target below zero or at least eaa's count is passed to zE.J
		/// with the out-of-bounds message.
		/// </summary>
		protected void ValidateSignature(int target) {
			if (target >= 0 ? target >= this.eaa.get_Count() : true) {
				zE.J(target, "Index out of bounds");
			}
			bool found;
			
			found = false;
			
			int entryNumber;
			int last;
			int index;
			
			entryNumber = 0;
			
			last = this.container.ASiCSignatureCount - 1;
			index = 0;
			if (index <= last) {
				last++;
				do
				{
					TElASiCSignature signature = this.container.get_ASiCSignatures(index);
					if (signature is TElASiCCAdESSignature) {
						TElASiCCAdESSignature cadesSignature = signature as TElASiCCAdESSignature;
						int lastEntry;
						int entryIndex;
						QvL info;
						
						lastEntry = cadesSignature.SignatureEntryCount - 1;
						entryIndex = 0;
						if (entryIndex <= lastEntry) {
							lastEntry++;
							do
							{
								// Example: with a CAdES signature holding 2 entries followed by a
								// XAdES signature and target 2, the first signature counts 0 and 1
								// without a match, and the XAdES signature's first entry matches
								// as 2.
								if (entryNumber == target) {
									found = true;
									try
									{
										this.container.Validate(cadesSignature);
									}
									catch (Exception)
									{
									}
									
									info = ((Qvi)(object)this.eaa).H(entryNumber);
									this.ValidateCAdESEntry(entryNumber, info, cadesSignature[entryIndex]);
									break;
								}
								
								entryNumber++;
								entryIndex += 1;
							} while (entryIndex != lastEntry);
						}
					} else
					{
						
						if (signature is TElASiCXAdESSignature) {
							TElASiCXAdESSignature xadesSignature = signature as TElASiCXAdESSignature;
							int lastEntry;
							int entryIndex;
							QvL info;
							
							lastEntry = xadesSignature.SignatureEntryCount - 1;
							entryIndex = 0;
							if (entryIndex <= lastEntry) {
								lastEntry++;
								do
								{
									if (entryNumber == target) {
										found = true;
										try
										{
											this.container.Validate(xadesSignature);
										}
										catch (Exception)
										{
										}
										
										info = ((Qvi)(object)this.eaa).H(entryNumber);
										this.ValidateXAdESEntry(entryNumber, info, xadesSignature[entryIndex]);
										break;
									}
									
									entryNumber++;
									entryIndex += 1;
								} while (entryIndex != lastEntry);
							}
						} else
						{
							
							if (signature is TElASiCTimestamp) {
								if (entryNumber == target) {
									QvL info = ((Qvi)(object)this.eaa).H(entryNumber);
									
									TElASiCTimestamp timestamp = signature as TElASiCTimestamp;
									
									this.ValidateTimestamp(entryNumber, info, timestamp);
									// For a timestamp, break leaves the signature loop at once, so
									// found is not needed.
									break;
								} else
								{
									
									entryNumber++;
								}
							}
						}
					}
					
					// The inner break only leaves the entry loop, so this return is what stops the
					// walk over signatures once the target has been handled.
					if (found) {
						return;
					}
					
					index += 1;
				} while (index != last);
			}
		}
		
		/// <summary>
		/// Disposes inputStream only when dxl is empty, because it then holds LoadContainer's
		/// buffer. It then clears entries, closes the container, runs OnContainerClosed and hands
		/// the container to zE.J, in that order. The hook therefore sees a closed container that
		/// has not yet been disposed.
		/// </summary>
		protected void CloseContainer(bool save) {
			object disposable;
			if (StringUtils.StringIsEmpty(this.dxl) ? this.inputStream != null : false)
			{
				disposable = this.inputStream;
				zE.J(ref disposable);
				this.inputStream = (Stream)disposable;
				this.inputStream = null;
			}
			this.entries.Clear();
			this.container.Close();
			this.OnContainerClosed();
			disposable = this.container;
			zE.J(ref disposable);
			this.container = (TElASiCContainer)disposable;
		}
		
		/// <summary>
		/// Calls i on the base so that GX finishes every close with the same release step.
		/// </summary>
		protected void ReleaseContainer() {
			this.i();
		}
		
		/// <summary>
		/// Forwards to the owner only when dxj is a Qvx; otherwise the cancel flag stays as it was.
		/// </summary>
		protected virtual void OnContainerLoaded(bool[] cancel) {
			Qvx owner = this.dxj as Qvx;
			if (owner != null) {
				((Qvx)(owner)).FireContainerLoaded(cancel);
			}
		}
		
		/// <summary>
		/// Raises ContainerLoaded through ke, then calls the hook with a cancel flag that starts
		/// false. If a handler sets it, zE.R is called with 1048582; n() treats any exception as a
		/// failure, closes the container and rethrows.
		/// </summary>
		protected void NotifyContainerLoaded() {
			this.ke("ContainerLoaded", Strings.Empty);
			bool cancel;
			
			cancel = false;
			bool[] cancelRef;
			
			cancelRef = zE.GP(cancel);
			this.OnContainerLoaded(cancelRef);
			cancel = zE.GQ(cancelRef);
			if (cancel) {
				zE.R(1048582, "Cancelled by the user");
			}
		}
		
		/// <summary>
		/// The extract and destinationPath arrays let the owner's handler change both values;
		/// HandleBeforeExtractFile reads them back after this call.
		/// </summary>
		protected virtual void OnFileExtractionStart(Strings fileName, long fileSize, Strings modificationDate, bool[] extract, Strings[] destinationPath) {
			Qvx owner = this.dxj as Qvx;
			if (owner != null) {
				((Qvx)(owner)).FireFileExtractionStart(fileName, fileSize, modificationDate, extract, destinationPath);
			}
		}
		
		/// <summary>
		/// Applies the component settings through J and registers the validator with dzd.H before
		/// it runs.
		/// </summary>
		protected virtual void OnCertValidatorPrepared(TElX509CertificateValidator validator, TElX509Certificate certificate) {
			this.J(validator);
			this.dzd.H(validator);
		}
		
		/// <summary>
		/// Passes the validator log, validity and reason to eac.y. Because Validate*Entry points
		/// eac at the entry being validated, the results are attached to that entry's QvL.
		/// </summary>
		protected virtual void OnCertValidatorFinished(TElX509CertificateValidator validator, TElX509Certificate certificate, TSBCertificateValidity validity, int reason) {
			this.eac.y(validator.InternalLogger.Log.Text, validity, reason);
			this.dzd.U(validator);
		}
		
		/// <summary>
		/// Adapts the processor's event signatures to the virtual hooks, which can be overridden.
		/// </summary>
		protected void HandleCertValidatorPrepared(object sender, ref TElX509CertificateValidator validator, TElX509Certificate certificate) {
			this.OnCertValidatorPrepared(validator, certificate);
		}
		
		protected void HandleCertValidatorFinished(object sender, TElX509CertificateValidator validator, TElX509Certificate certificate, TSBCertificateValidity validity, int reason) {
			this.OnCertValidatorFinished(validator, certificate, validity, reason);
		}
		
		/// <summary>
		/// Decides where one archive entry is extracted. extract always starts true, and when
		/// events are suppressed the entry is extracted to wherever the container already planned.
		/// Otherwise the handler may cancel the entry or supply a path. Without a path, dxp is used
		/// when set, and failing that a new MemoryStream, whose contents HandleAfterExtractFile
		/// copies into dxq.
		/// </summary>
		protected void HandleBeforeExtractFile(object sender, TElZipArchiveDirectoryEntry entry, ref bool extract) {
			extract = true;
			
			// Returning here leaves extractToMemory untouched, so it only matters while Gl or Go
			// runs.
			if (this.suppressExtractionEvents) {
				return;
			}
			
			this.extractToMemory = false;
			Strings[] destinationPathRef;
			
			destinationPathRef = zE.Gc(entry.ExtractionPath);
			bool[] extractRef;
			
			extractRef = zE.GP(true);
			this.OnFileExtractionStart(entry.FileName, (long)entry.FileSize, zE.M(entry.FileDateModified), extractRef, destinationPathRef);
			Strings destinationPath;
			
			destinationPath = zE.GA(destinationPathRef);
			// The flag is reset before the event, so it is true only for the entry that received
			// this method's own MemoryStream.
			if (zE.GQ(extractRef)) {
				if (!StringUtils.StringIsEmpty(destinationPath))
				{
					entry.ExtractionPath = destinationPath;
				}
				else
					if (this.dxp != null)
					{
						entry.ExtractionStream = this.dxp;
					}
					else
					{
						// This stream is created here and handed to zE.J by
						// HandleAfterExtractFile, which does not do that for dxp.
						Stream memory = new MemoryStream();
						entry.ExtractionStream = memory;
						this.extractToMemory = true;
					}
			}
			else
			{
				
				extract = false;
			}
		}
		
		/// <summary>
		/// After an extraction, copies the bytes into dxq from position 0 when the data went to
		/// this class's MemoryStream. Every extraction stream except dxp is passed to zE.J, because
		/// dxp belongs to the caller.
		/// </summary>
		protected void HandleAfterExtractFile(object sender, TElZipArchiveDirectoryEntry entry) {
			this.dxq = zE.g(this.dxq, 0);
			
			Stream stream = default(Stream);
			// Runs only when events were raised and the entry had an extraction stream; a
			// path-based extraction has nothing to copy.
			if (!this.suppressExtractionEvents ? entry.ExtractionStream is Stream : false) {
				try
				{
					stream = entry.ExtractionStream;
					if (this.extractToMemory) {
						this.dxq = zE.g(this.dxq, (int)(stream.Length));
						stream.Position = 0;
						stream.Read(this.dxq, 0, this.dxq != null ? this.dxq.Length : 0);
					}
				}
				finally
				{
					// Reference equality protects the caller's dxp from disposal, while any other
					// stream, such as the MemoryStream from HandleBeforeExtractFile, goes to zE.J.
					if (!object.ReferenceEquals(stream, this.dxp))
					{
						object disposable = stream;
						zE.J(ref disposable);
						stream = (Stream)disposable;
					}
				}
			}
		}
		
		/// <summary>
		/// Maps ASiC validity to a code: a valid signature gives 0, any of the three manifest
		/// states gives 2, and every other value gives 1. For example, asiManifestMissing yields 2.
		/// </summary>
		protected int MapASiCValidity(TSBASiCSignatureValidity validity) {
			switch (validity)
			{
				case TSBASiCSignatureValidity.asiSignatureValid:
					return 0;
				case TSBASiCSignatureValidity.asiManifestAndSignatureVerified:
				case TSBASiCSignatureValidity.asiManifestVerified:
				case TSBASiCSignatureValidity.asiManifestMissing:
					return 2;
				default:
					return 1;
			}
		}
		
		/// <summary>
		/// Maps CMS validity to a code: valid gives 0, intact gives 2, invalid gives 3, and any
		/// other value gives 4.
		/// </summary>
		protected int MapCMSValidity(SBPKICommon.TSBCMSSignatureValidity validity) {
			switch (validity)
			{
				case SBPKICommon.TSBCMSSignatureValidity.cmsSignatureValid:
					return 0;
				case SBPKICommon.TSBCMSSignatureValidity.cmsSignatureIntact:
					return 2;
				case SBPKICommon.TSBCMSSignatureValidity.cmsSignatureInvalid:
					return 3;
				default:
					return 4;
			}
		}
		
		/// <summary>
		/// Deletes the whole signature that owns entry target, along with its manifest, then
		/// removes all of its entries from eaa and adjusts ead. The search records firstEntry, the
		/// number of the owner's first entry, and entryCount, which is SignatureEntryCount for
		/// CAdES or XAdES signatures and 1 for a timestamp.
		/// </summary>
		protected void RemoveSignature(int target) {
			if (target >= 0 ? target >= this.eaa.get_Count() : true) {
				zE.J(target, "Index out of bounds");
			}
			int firstEntry;
			int entryCount;
			TElASiCSignature signature;
			
			bool found;
			int entryNumber;
			int last;
			
			int index;
			
			firstEntry = 0;
			entryCount = 0;
			signature = null;
			found = false;
			entryNumber = 0;
			last = this.container.ASiCSignatureCount - 1;
			index = 0;
			if (index <= last) {
				last++;
				do
				{
					signature = this.container.get_ASiCSignatures(index);
					if (signature is TElASiCCAdESSignature) {
						TElASiCCAdESSignature cadesSignature = signature as TElASiCCAdESSignature;
						int lastEntry;
						int entryIndex;
						
						lastEntry = cadesSignature.SignatureEntryCount - 1;
						entryIndex = 0;
						if (entryIndex <= lastEntry) {
							lastEntry++;
							do
							{
								// firstEntry is updated at the first entry of every signature, so
								// when the target is found it holds the start of the owning
								// signature.
								if (entryIndex == 0)
									firstEntry = entryNumber;
								if (entryNumber == target) {
									found = true;
									entryCount = cadesSignature.SignatureEntryCount;
									break;
								}
								
								entryNumber++;
								entryIndex += 1;
							} while (entryIndex != lastEntry);
						}
					} else
					{
						
						if (signature is TElASiCXAdESSignature) {
							TElASiCXAdESSignature xadesSignature = signature as TElASiCXAdESSignature;
							
							int lastEntry;
							int entryIndex;
							
							lastEntry = xadesSignature.SignatureEntryCount - 1;
							entryIndex = 0;
							if (entryIndex <= lastEntry) {
								lastEntry++;
								do
								{
									if (entryIndex == 0)
										firstEntry = entryNumber;
									if (entryNumber == target) {
										found = true;
										entryCount = xadesSignature.SignatureEntryCount;
										break;
									}
									
									entryNumber++;
									entryIndex += 1;
								} while (entryIndex != lastEntry);
							}
						} else
						{
							
							if (signature is TElASiCTimestamp) {
								firstEntry = entryNumber;
								if (entryNumber == target) {
									found = true;
									entryCount = 1;
									break;
								} else
								{
									
									entryNumber++;
								}
							}
						}
					}
					
					
					if (found) {
						break;
					}
					
					index += 1;
				} while (index != last);
			}
			
			// If no entry carries the number target even though it passed the bounds check, zE.R
			// is called with "Inconsistent state".
			if (found) {
				if (signature.Manifest != null) {
					this.container.DeleteManifest(signature.Manifest, false);
				}
				
				this.container.DeleteSignature(signature);
				last = entryCount - 1;
				index = 0;
				if (index <= last) {
					last++;
					do
					{
						// The removal always uses the same index because each RemoveAt shifts
						// later items down. With firstEntry 2 and entryCount 3, the original items
						// 2, 3 and 4 are removed.
						this.eaa.RemoveAt(firstEntry);
						index += 1;
					} while (index != last);
				}
				
				index = 0;
				while (true)
				{
					// The value from By() is compared with the removed range. Items inside the
					// range are removed, and index is not advanced so the item that shifted into
					// that slot is examined next. Items above the range are passed to J with their
					// number reduced by entryCount. Example: with firstEntry 2 and entryCount 3, 3
					// is removed, 7 becomes 4 and 1 is kept.
					if (index >= this.ead.get_Count()) {
						break;
					}
					int owner = this.ead.S(index).By();
					if (owner >= firstEntry ? owner < firstEntry + entryCount : false)
						this.ead.RemoveAt(index);
					else
					{
						
						if (owner >= firstEntry + entryCount) {
							this.ead.S(index).J(owner - entryCount);
						}
						
						index++;
					}
				}
			} else
			{
				
				zE.R(1048579, "Inconsistent state");
			}
		}
		
		/// <summary>
		/// Returns a Qvi, the type that p() and the validation methods cast eaa to.
		/// </summary>
		protected override xG IL() {
			return new Qvi();
		}
		
		public Strings U() {
			return this.extractionPath;
		}
		
		public void d(Strings value) {
			this.extractionPath = value;
		}
		
		public bool J() {
			return this.extendedSignatureForm;
		}
		
		public void Z(bool value) {
			this.extendedSignatureForm = value;
		}
		
		/// <summary>
		/// Returns the live list, not a copy; ListEntries and CloseContainer clear it.
		/// </summary>
		public Qfp l() {
			return this.entries;
		}
		
		public Qvi p() {
			return (Qvi)(object)(this.eaa);
		}
		
		protected void ValidateCAdESEntry(int entryNumber, QvL info, TElASiCCAdESSignatureEntry entry) {
			this.eac = info;
			info.BT();
			((xr)this).V();
			TElCMSSignature signature;
			
			signature = entry.Signature;
			TElCAdESSignatureProcessor processor;
			
			processor = new TElCAdESSignatureProcessor(signature);
			try
			{
				processor.TrustedCertificates = this.dyc;
				TElX509Certificate signerCertificate;
				
				signerCertificate = this.p(signature.Signer);
				info.dxf = QOG.Yq(signature.DigestAlgorithm);
				info.k = StringUtils.OIDToStr(signature.ContentType);
				info.dxc = signature.TimestampCount > 0;
				info.dxa = signature.SigningTime;
				// dxb is seeded from zE.M(); ProcessTimestamp later compares each valid
				// timestamp's time against it.
				info.dxb = zE.M();
				int lastItem;
				
				int itemIndex;
				int lastNumber;
				
				int numberIndex;
				// Policy fields are read only when the policy is included. A URI qualifier sets T.
				// A user-notice qualifier copies its notice numbers into dxi, sized through zE.H,
				// and also sets s and m. When several qualifiers of one kind exist, the last one
				// wins.
				if (signature.SignaturePolicy.Included) {
					((xO)info).N = StringUtils.OIDToStr(signature.SignaturePolicy.PolicyIdentifier);
					((xO)info).k = signature.SignaturePolicy.PolicyHash.HashValue;
					info.h = QOG.Yq(signature.SignaturePolicy.PolicyHash.HashAlgorithm);
					lastItem = signature.SignaturePolicy.QualifierCount - 1;
					itemIndex = 0;
					if (itemIndex <= lastItem) {
						lastItem++;
						do
						{
							if (signature.SignaturePolicy[itemIndex].QualifierType == TSBCAdESSignaturePolicyQualifier.cpqURI) {
								info.T = signature.SignaturePolicy[itemIndex].@URI;
							} else
							{
								if (signature.SignaturePolicy[itemIndex].QualifierType == TSBCAdESSignaturePolicyQualifier.cpqUserNotice) {
									info.dxi = zE.H(info.dxi, signature.SignaturePolicy[itemIndex].NoticeNumberCount);
									lastNumber = signature.SignaturePolicy[itemIndex].NoticeNumberCount - 1;
									numberIndex = 0;
									if (numberIndex <= lastNumber) {
										lastNumber++;
										do
										{
											info.dxi[numberIndex] = signature.SignaturePolicy[itemIndex][numberIndex];
											numberIndex += 1;
										} while (numberIndex != lastNumber);
									}
									
									info.s = signature.SignaturePolicy[itemIndex].Organization;
									info.m = signature.SignaturePolicy[itemIndex].ExplicitText;
								}
							}
							
							itemIndex += 1;
						} while (itemIndex != lastItem);
					}
				}
				
				// The first matching check sets the level, and the checks are ordered from the
				// most complete forms down to BES. A signature that passes both IsBaselineLTA and
				// IsBES therefore gets 12, and one that passes none gets 0.
				if (processor.IsBaselineLTA(false))
					info.J = 12;
				else if (processor.IsExtendedA(false))
					info.J = 21;
				else if (processor.IsBaselineLT(false))
					info.J = 11;
				else if (processor.IsExtendedXLType2(false))
					info.J = 20;
				else if (processor.IsExtendedXLType1(false))
					info.J = 19;
				else if (processor.IsXLType2(false))
					info.J = 8;
				else if (processor.IsXLType1(false))
					info.J = 7;
				else if (processor.IsExtendedXType2(false))
					info.J = 18;
				else if (processor.IsExtendedXType1(false))
					info.J = 17;
				else if (processor.IsXType2(false))
					info.J = 6;
				else if (processor.IsXType1(false))
					info.J = 5;
				else if (processor.IsExtendedC(false))
					info.J = 16;
				else if (processor.IsC(false))
					info.J = 4;
				else if (processor.IsBaselineT())
					info.J = 10;
				else if (processor.IsExtendedT())
					info.J = 15;
				else if (processor.IsT())
					info.J = 3;
				else if (processor.IsExtendedEPES())
					info.J = 14;
				else if (processor.IsEPES())
					info.J = 2;
				else if (processor.IsBaselineB())
					info.J = 9;
				else if (processor.IsExtendedBES())
					info.J = 13;
				else if (processor.IsBES())
					info.J = 1;
				else
					info.J = 0;
				bool[] validateSignatureRef;
				
				validateSignatureRef = zE.GP(true);
				bool[] validateChainRef;
				
				validateChainRef = zE.GP(true);
				this.I(entryNumber, info.BG(), info.BU(), info.BP(), !(signerCertificate == null), validateSignatureRef, validateChainRef);
				bool validateSignature;
				
				validateSignature = zE.GQ(validateSignatureRef);
				bool validateChain;
				
				validateChain = zE.GQ(validateChainRef);
				// The CMS signature is validated only when a signer certificate exists and the
				// flag allows it. With the flag set but no certificate, code 3 is recorded and
				// reported through w instead.
				if (signerCertificate == null ? false : validateSignature) {
					this.l(0, this.dxk + ".BeforeSignatureValidate.CMSSignature", signature);
					this.l(0, this.dxk + ".BeforeSignatureValidate.SignatureProcessor", processor);
					SBPKICommon.TSBCMSSignatureValidity validity;
					
					validity = signature.Validate();
					((xO)info).o = this.MapCMSValidity(validity);
					this.w(entryNumber, info.BG(), info.BU(), info.BP(), ((xO)info).o);
					// The processor is configured from the component settings before chain
					// validation: s, dyn, revocation checking when B is non-zero, offline mode
					// from iw(), grace period dyk, and ValidationMoment only when T is non-empty.
					if (validateChain) {
						processor.ForceCompleteChainValidation = this.s;
						processor.IgnoreChainValidationErrors = this.dyn;
						processor.PerformRevocationCheck = !(this.B == 0);
						processor.OfflineMode = this.iw();
						processor.GracePeriod = this.dyk;
						if (!DateUtils.IsEmptyDateTime(this.T)) {
							processor.ValidationMoment = this.T;
						}
						
						((xr)this).V();
						QOf.R(this.dyh, (TElCustomCertStorage)this.dye, false);
						QOf.S(this.dyi, this.dyf, false);
						QOf.q(this.dyj, this.dyg, false);
						processor.TrustedCertificates = this.dyc;
						// These handlers route the processor's validator events to the hooks,
						// which write into eac, set to info above.
						processor.OnCertValidatorPrepared += new TSBCAdESCertValidatorPreparedEvent(this.HandleCertValidatorPrepared);
						processor.OnCertValidatorFinished += new TSBCAdESCertValidatorFinishedEvent(this.HandleCertValidatorFinished);
						this.l(0, this.dxk + ".BeforeChainValidate.CMSSignature", signature);
						this.l(0, this.dxk + ".BeforeChainValidate.SignatureProcessor", processor);
						processor.Validate();
						Strings signerName;
						
						if (signerCertificate != null)
							signerName = signerCertificate.SubjectRDN.SaveToDNString();
						else
							signerName = "";
						this.J(entryNumber, signerName, ((xO)info).B, info.Bl());
					}
				} else
				{
					
					if (signerCertificate == null ? validateSignature : false) {
						((xO)info).o = 3;
						this.w(entryNumber, info.BG(), info.BU(), info.BP(), ((xO)info).o);
					}
				}
				
				// Timestamps are processed whatever the signature flags were, with kind 12 for
				// signature timestamps, 5 for content timestamps and 0 for validation timestamps.
				lastItem = signature.TimestampCount - 1;
				itemIndex = 0;
				if (itemIndex <= lastItem) {
					lastItem++;
					do
					{
						this.ProcessTimestamp(signature.get_Timestamps(itemIndex), 12, info);
						itemIndex += 1;
					} while (itemIndex != lastItem);
				}
				
				lastItem = signature.ContentTimestampCount - 1;
				itemIndex = 0;
				if (itemIndex <= lastItem) {
					lastItem++;
					do
					{
						this.ProcessTimestamp(signature.get_ContentTimestamps(itemIndex), 5, info);
						itemIndex += 1;
					} while (itemIndex != lastItem);
				}
				
				lastItem = signature.ValidationTimestampCount - 1;
				itemIndex = 0;
				if (itemIndex <= lastItem) {
					lastItem++;
					do
					{
						this.ProcessTimestamp(signature.get_ValidationTimestamps(itemIndex), 0, info);
						itemIndex += 1;
					} while (itemIndex != lastItem);
				}
			}
			finally
			{
				// The processor goes to zE.J in the finally block, even when validation throws.
				object disposable = processor;
				zE.J(ref disposable);
				processor = (TElCAdESSignatureProcessor)disposable;
			}
		}
		
		protected void ValidateXAdESEntry(int entryNumber, QvL info, TElASiCXAdESSignatureEntry entry) {
			this.eac = info;
			info.BT();
			TElXAdESVerifier verifier;
			
			verifier = (TElXAdESVerifier)(object)entry.XAdESProcessor;
			if (verifier != null) this.J(verifier);
			((xr)this).V();
			if (verifier != null) info.J = QaO.Is(verifier.XAdESForm);
			info.dxf = QOG.Yq(entry.HashAlgorithm);
			this.l(0, this.dxk + ".BeforeValidateSignature.XMLVerifier", entry.Verifier);
			this.l(0, this.dxk + ".BeforeValidateSignature.XAdESVerifier", verifier);
			TElXMLKeyInfoX509Data x509Data;
			
			x509Data = null;
			
			TElX509Certificate signerCertificate;
			
			signerCertificate = null;
			int lastKeyInfo;
			
			// Only the first X509Data item that yields a certificate is used. Its Certificate is
			// preferred, then the head of the storage's first chain, then storage item 0, and the
			// break stops the KeyInfo walk once a certificate is found.
			lastKeyInfo = entry.Verifier.Signature.KeyInfo.Count - 1;
			int keyInfoIndex = 0;
			if (keyInfoIndex <= lastKeyInfo) {
				lastKeyInfo++;
				do
				{
					if (entry.Verifier.Signature.KeyInfo[keyInfoIndex] is TElXMLKeyInfoX509Data) {
						x509Data = entry.Verifier.Signature.KeyInfo[keyInfoIndex] as TElXMLKeyInfoX509Data;
						if (x509Data.Certificate != null) {
							signerCertificate = x509Data.Certificate;
						} else
						{
							// Example: a storage with one chain takes the certificate indexed by
							// get_Chains(0); a storage with certificates but no chains takes item
							// 0.
							if (x509Data.CertStorage != null ? x509Data.CertStorage.Count > 0 : false)
								if (x509Data.CertStorage.ChainCount > 0)
									signerCertificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
								else
									signerCertificate = x509Data.CertStorage[0];
						}
						
						if (signerCertificate != null) {
							int lastCertificate;
							int certificateIndex;
							
							lastCertificate = this.dyh.get_Count() - 1;
							certificateIndex = 0;
							if (certificateIndex <= lastCertificate) {
								lastCertificate++;
								do
								{
									if (this.dyh.d(certificateIndex).A.SameCertificate(signerCertificate)) {
										((xO)info).P = certificateIndex;
										info.dwx = signerCertificate.SubjectRDN.SaveToDNString();
										break;
									}
									
									certificateIndex += 1;
								} while (certificateIndex != lastCertificate);
							}
							
							break;
						}
					}
					
					keyInfoIndex += 1;
				} while (keyInfoIndex != lastKeyInfo);
			}
			
			this.M(info, signerCertificate);
			bool[] validateSignatureRef;
			
			validateSignatureRef = zE.GP(true);
			bool[] validateChainRef;
			
			validateChainRef = zE.GP(true);
			this.I(entryNumber, info.BG(), info.BU(), info.BP(), !(signerCertificate == null), validateSignatureRef, validateChainRef);
			bool validateSignature;
			
			validateSignature = zE.GQ(validateSignatureRef);
			bool validateChain;
			
			validateChain = zE.GQ(validateChainRef);
			// When the signature check is skipped, the code is 3 without a certificate and 1 with
			// one, and the method returns before w and any chain work.
			if (!validateSignature) {
				if (signerCertificate == null)
					((xO)info).o = 3;
				else
					((xO)info).o = 1;
				return;
			}
			
			((xO)info).o = this.MapASiCValidity(entry.Validity);
			if (verifier != null) {
				this.l(0, this.dxk + ".AfterPrepareVerifier.XAdESVerifier", verifier);
				if (((xO)info).o == 0) {
					this.ky(verifier, info);
					if (info.M() ? !this.U(verifier, entryNumber, (iD)info, false, false) : false) {
						((xO)info).o = 2;
					}
				}
			} else
			{
				
				this.ky(verifier, info);
			}
			this.w(entryNumber, info.BG(), info.BU(), info.BP(), ((xO)info).o);
			// Chain work runs only for entries still coded 0. XAdES entries go through U with the
			// chain flag; others go through y, with the X509Data storage when one was found and
			// null otherwise.
			if (((xO)info).o == 0) {
				if (info.M()) {
					this.l(0, this.dxk + ".BeforeVerifyXAdES.XAdESVerifier", verifier);
					((xr)this).V();
					try
					{
						this.U(verifier, entryNumber, (iD)info, validateChain, true);
					}
					finally
					{
						this.i();
					}
				} else
				{
					
					if (validateChain) {
						((xr)this).V();
						try
						{
							if (x509Data != null) {
								this.y(entryNumber, info, signerCertificate, x509Data.CertStorage);
							} else
							{
								
								this.y(entryNumber, info, signerCertificate, null);
							}
						}
						finally
						{
							this.i();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Fills info for a standalone ASiC timestamp. J is fixed at 1, and validity and reason
		/// default to cvChainUnvalidated and 0. These defaults remain if no signer certificate can
		/// be found for chain validation.
		/// </summary>
		protected void ValidateTimestamp(int entryNumber, QvL info, TElASiCTimestamp timestamp) {
			TSBCertificateValidity validity = TSBCertificateValidity.cvChainUnvalidated;
			
			int reason = 0;
			
			this.eac = info;
			info.BT();
			((xr)this).V();
			info.J = 1;
			info.dxf = QOG.Yq(timestamp.TSPInfo.HashAlgorithm);
			TElX509Certificate signerCertificate;
			
			signerCertificate = this.p(timestamp.TSPInfo.GetSignerID());
			bool[] validateSignatureRef;
			
			validateSignatureRef = zE.GP(true);
			bool[] validateChainRef;
			
			validateChainRef = zE.GP(true);
			this.I(entryNumber, timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), !(signerCertificate == null), validateSignatureRef, validateChainRef);
			bool validateSignature;
			
			validateSignature = zE.GQ(validateSignatureRef);
			bool validateChain;
			
			validateChain = zE.GQ(validateChainRef);
			// Any exception from container.Validate records code 4 instead of a mapped validity; w
			// is called in both cases.
			if (validateSignature) {
				try
				{
					TSBASiCSignatureValidity signatureValidity;
					
					signatureValidity = this.container.Validate(timestamp);
					((xO)info).o = this.MapASiCValidity(signatureValidity);
				}
				catch (Exception)
				{
					((xO)info).o = 4;
				}
				
				this.w(entryNumber, timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), ((xO)info).o);
			}
			
			// The validator is configured like the callback-driven ones, learns the TSP
			// certificates, and validates at the timestamp's own time. When the signer is not
			// known by ID and dxw is set, the certificate is looked up in dye instead. The results
			// go to dwy, q and dwz.
			if (validateChain) {
				TElX509CertificateValidator validator;
				
				validator = new TElX509CertificateValidator();
				try
				{
					((xr)this).V();
					this.J(validator);
					this.dzd.H(validator);
					validator.LookupCRLByNameIfDPNotPresent = true;
					validator.AddKnownCertificates(timestamp.TSPInfo.Certificates);
					this.l(0, this.dxk + ".BeforeValidateTimestamp.Validator", validator);
					if (signerCertificate != null) {
						validator.Validate(signerCertificate, (TElCustomCertStorage)null, this.s, timestamp.TSPInfo.Time, ref validity, ref reason);
					} else
					{
						// If neither lookup finds a certificate, no validation runs and dwy is
						// derived from the cvChainUnvalidated default.
						if (this.dxw != null) {
							signerCertificate = timestamp.TSPInfo.GetSignerCertificate((TElCustomCertStorage)this.dye);
							if (signerCertificate != null) {
								validator.Validate(signerCertificate, (TElCustomCertStorage)null, this.s, timestamp.TSPInfo.Time, ref validity, ref reason);
							}
						}
					}
					info.dwy = QOG.d(validity);
					info.q = QOG.C(reason);
					info.dwz = validator.InternalLogger.Log.Text;
				}
				finally
				{
					this.dzd.U(validator);
					object disposable = validator;
					zE.J(ref disposable);
					validator = (TElX509CertificateValidator)disposable;
				}
				this.J(entryNumber, signerCertificate != null ? signerCertificate.SubjectRDN.SaveToDNString() : "", ((xO)info).B, info.Bl());
			} else
			{
				
				// Without chain validation, dwy is set to 3 directly and the reporting call
				// through J is skipped.
				info.dwy = 3;
			}
		}
		
		/// <summary>
		/// Answers the "UseUTF8Filenames" name from the local field through the descriptor's LB;
		/// every other name goes to the base.
		/// </summary>
		protected override Strings km(Strings name) {
			if (zE.K(name, "UseUTF8Filenames"))
				return this.Ly().LB(this.useUTF8Filenames);
			else
				return base.km(name);
		}
		
		/// <summary>
		/// Stores "UseUTF8Filenames" after conversion through the descriptor's S. The value takes
		/// effect at the next NewContainer, not on a container already open.
		/// </summary>
		protected override void z(Strings name, Strings value) {
			if (zE.K(name, "UseUTF8Filenames")) {
				this.useUTF8Filenames = this.Ly().S(value);
			} else
			{
				
				base.z(name, value);
			}
		}
		
		
		/// <summary>
		/// Starts with no container, events suppressed, UTF-8 file names on and the simple
		/// signature form. The entries list is created here and configured through l(true).
		/// </summary>
		public
		QvD(object owner, object context)
		: base(owner, context)
		{
			this.container = null;
			this.fileSystemAdapter = new TElDiskFileSystemAdapter();
			this.extractionPath = "";
			this.extendedSignatureForm = false;
			this.editMode = false;
			// Starting suppressed means extraction events fire only inside Gl and Go, which turn
			// them on and off around their work.
			this.suppressExtractionEvents = true;
			this.updateMode = false;
			this.bufferStream = new MemoryStream();
			this.inputStream = null;
			this.extractToMemory = false;
			this.useUTF8Filenames = true;
			this.entries = new Qfp();
			this.entries.l(true);
		}
		
		
		/// <summary>
		/// Hands the adapter, buffer, entries and any open container to zE.J before the base
		/// cleanup.
		/// </summary>
		public override void Lu() {
			object disposable = this.fileSystemAdapter;
			zE.J(ref disposable);
			this.fileSystemAdapter = (TElDiskFileSystemAdapter)disposable;
			disposable = this.bufferStream;
			zE.J(ref disposable);
			this.bufferStream = (MemoryStream)disposable;
			disposable = this.entries;
			zE.J(ref disposable);
			this.entries = (Qfp)disposable;
			disposable = this.container;
			zE.J(ref disposable);
			this.container = (TElASiCContainer)disposable;
			base.Lu();
		}
		
		/// <summary>
		/// Opens the document and fills entries and signatures, validating all of them when dzt is
		/// set. Refuses with 1048579 when already in edit mode. editMode is set only after every
		/// step, including the ContainerLoaded notification, has succeeded.
		/// </summary>
		public void n() {
			if (this.editMode) {
				zE.R(1048579, "The component is already in edit mode");
			}
			try
			{
				try
				{
					this.dxq = zE.d();
					this.OpenContainer();
					this.ListEntries();
					this.ReadSignatures();
					// Validation at load runs only when dzt is set and at least one signature
					// entry was read.
					if (this.dzt ? this.eaa.get_Count() > 0 : false) {
						this.ValidateAllSignatures();
					}
					
					this.NotifyContainerLoaded();
					this.editMode = true;
				}
				catch (Exception)
				{
					// Any failure closes the container without saving and rethrows. The outer
					// handlers pass zi through unchanged and send every other exception to Qys.H.
					this.CloseContainer(false);
					throw;
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception e)
			{
				Qys.H(e, "Operation failed");
			}
		}

		/// <summary>
		/// Finishes an edit session. When save is set, it saves with updateMode, then closes the
		/// container. It requires an open container and edit mode.
		/// </summary>
		public void GX(bool save) {
			if (this.container == null) {
				zE.R(1048579, "The document is not opened");
			}
			if (!this.editMode) {
				zE.R(1048579, "The component is not in edit mode");
			}
			
			try
			{
				this.dxq = zE.d();
				if (save) {
					this.l(0, this.dxk + ".BeforeSign.ASiCContainer", this.container);
					this.SaveContainer(this.container, this.updateMode);
				}
				
				try
				{
					this.CloseContainer(save);
				}
				finally
				{
					// Runs in a finally block, so edit mode is left and ReleaseContainer is called
					// even when closing fails.
					this.editMode = false;
					this.ReleaseContainer();
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception e)
			{
				Qys.H(e, "Operation failed");
			}
		}
		
		/// <summary>
		/// Validates one entry by number on the open container; zi passes through, and other
		/// exceptions go to Qys.H.
		/// </summary>
		public void GG(int index) {
			if (this.container == null) {
				zE.R(1048579, "The document is not opened");
			}
			
			try
			{
				this.ValidateSignature(index);
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception e)
			{
				Qys.H(e, "Operation failed");
			}
		}
		
		/// <summary>
		/// Extracts the single file at path into extractionPath. A directory or a missing entry is
		/// reported with 1048583 rather than extracted.
		/// </summary>
		public void Gl(Strings path) {
			if (this.container == null) {
				zE.R(1048579, "The document is not opened");
			}
			try
			{
				// Extraction events are raised only for this call, and the finally block restores
				// suppression even if extraction fails.
				this.suppressExtractionEvents = false;
				try
				{
					TElZipArchiveDirectoryEntry entry;
					
					entry = this.container.Directory.EntryWithPath(path);
					if (entry != null) {
						if (entry.IsDirectory)
						{
							zE.R(1048583, "The archive entry is a directory");
						}
						else
						{
							this.container.Extract(entry, this.extractionPath);
						}
					}
					else
					{
						zE.R(1048583, "The specified file was not found in archive");
					}
				}
				finally
				{
					this.suppressExtractionEvents = true;
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception e)
			{
				Qys.H(e, "Operation failed");
			}
		}
		
		/// <summary>
		/// Extracts the files that belong to entry index. The index is checked against eaa's count
		/// before any extraction starts.
		/// </summary>
		public void Go(int index) {
			if (this.container == null) {
				zE.R(1048579, "The document is not opened");
			}
			if (index >= 0 ? index >= this.eaa.get_Count() : true) {
				zE.J(index, "Index out of bounds");
			}
			
			try
			{
				QvL info;
				
				info = this.p().C(index);
				this.suppressExtractionEvents = false;
				try
				{
					int last;
					int entryIndex;
					
					last = this.container.Directory.EntriesCount - 1;
					entryIndex = 0;
					if (entryIndex <= last) {
						last++;
						do
						{
							TElZipArchiveDirectoryEntry entry;
							
							entry = this.container.Directory[entryIndex];
							// Only the top-level Directory entries are scanned. Directories and
							// the entry named "mimetype" are skipped, and a file is extracted only
							// when its name is found in info.flk.
							if (!entry.IsDirectory && !StringUtils.StringEquals(entry.FileName, "mimetype") && info.flk.IndexOf(entry.FileName) >= 0) {
								this.container.Extract(entry, this.extractionPath);
							}
							
							entryIndex += 1;
						} while (entryIndex != last);
					}
				}
				finally
				{
					this.suppressExtractionEvents = true;
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception e)
			{
				Qys.H(e, "Operation failed");
			}
		}
		
		/// <summary>
		/// Returns the same object as p().
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Qvi E() {
			return this.p();
		}
		
		/// <summary>
		/// Returns the shared descriptor instance, which km and z also use for value conversion.
		/// </summary>
		public override zp.GL Ly() {
			return QvD.fG.Instance;
		}
		
		/// <summary>
		/// Validates one CMS timestamp attached to a CAdES entry. The flags, which start true, can
		/// be cleared by K. It computes the signature and chain codes, lets a valid timestamp move
		/// info.dxb earlier, and reports everything through b.
		/// </summary>
		private void ProcessTimestamp(TElCMSTimestamp timestamp, int timestampKind, QvL info) {
			TSBCertificateValidity validity = default(TSBCertificateValidity);
			
			int reason = 0;
			
			bool validateSignature;
			
			validateSignature = true;
			bool validateChain;
			
			validateChain = true;
			
			this.K(timestamp.Info, timestampKind, ref validateSignature, ref validateChain);
			if (validateSignature) {
				int signatureValidity;
				
				// The signature code comes from the first signer when Validate succeeds. Otherwise
				// it is 2 when Info exists and 4 when it does not.
				if (timestamp.Validate()) {
					signatureValidity = this.MapCMSValidity(timestamp[0].Validate());
				} else
				{
					
					if (timestamp.Info != null) {
						signatureValidity = 2;
					} else
					{
						
						signatureValidity = 4;
					}
				}
				
				TElX509Certificate signerCertificate;
				
				signerCertificate = timestamp.Info != null ? this.p(timestamp.Info.GetSignerID()) : null;
				int chainValidity;
				int chainReason;
				
				// The chain code defaults to 3 and the reason to 0. When no signer certificate was
				// found, the reason becomes 32 and no validator runs.
				chainValidity = 3;
				chainReason = 0;
				Strings validationLog;
				
				validationLog = "";
				if (validateChain ? signerCertificate != null : false) {
					TElX509CertificateValidator validator;
					
					validator = new TElX509CertificateValidator();
					try
					{
						this.dzd.H(validator);
						this.J(validator);
						validator.LookupCRLByNameIfDPNotPresent = true;
						// Validation uses the timestamp's own certificates and the component
						// moment T, not the timestamp time used by ValidateTimestamp.
						validator.Validate(signerCertificate, timestamp.Info.Certificates, this.s, this.T, ref validity, ref reason);
						chainValidity = QOG.d(validity);
						chainReason = QOG.C(reason);
						validationLog = validator.InternalLogger.Log.Text;
						this.dzd.U(validator);
					}
					finally
					{
						object disposable = validator;
						zE.J(ref disposable);
						validator = (TElX509CertificateValidator)disposable;
					}
				} else
					if (signerCertificate == null)
					chainReason = 32;
				
				// dxb keeps the earliest trusted time. The timestamp counts only when its
				// signature code is 0 and, if the chain was checked, the chain code is 0. Example:
				// if dxb holds T2 and a valid timestamp carries an earlier T1, dxb becomes T1.
				// When zE.Q(dxb) holds, the time is taken outright.
				if (timestamp.Info != null ? signatureValidity == 0 : false) {
					if (validateChain ? chainValidity == 0 : true) {
						if (!zE.Q(info.dxb))
						{
							if (DateUtils.DateTimeBefore(timestamp.Info.Time, info.dxb)) {
								info.dxb = timestamp.Info.Time;
							}
						}
						else
						{
							
							info.dxb = timestamp.Info.Time;
						}
					}
				}
				
				// Reported even when the signature or chain failed, so every timestamp whose
				// signature check ran produces a result.
				this.b(timestamp.Info, signatureValidity, chainValidity, chainReason, validationLog);
			}
		}
	}
}
