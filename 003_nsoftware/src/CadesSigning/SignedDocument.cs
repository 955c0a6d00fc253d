/*
 * Wraps an ASiC container so that a signed document can be opened from a path, a byte array or a
 * stream. Once open, its files and signatures can be listed, verified, removed or extracted, and
 * the result written back. BeginEdit opens the container, loads its file tree and signature list,
 * verifies every signature when _BLA is set and signatures exist, and fires ContainerLoaded.
 * EndEdit optionally compresses to the chosen output and then closes. Signatures live in one list
 * in container order: one item per CAdES or XAdES signature entry and one per ASiC timestamp.
 * LoadSignatures, VerifyAllSignatures, ValidateSignatureEntry and RemoveSignature all walk the
 * container this same way to map a list index back to its entry.
 */
using System;
using System.IO;
using System.Runtime.Versioning;

namespace CadesSigning
{
	public class SignedDocument : ComponentBase
	{
		/// <summary>
		/// Open container; null when no document is open, and OpenContainer and
		/// CreateOrOpenContainer raise an error while it is set.
		/// </summary>
		protected internal SBASiCContainer.TElASiCContainer FContainer;
		protected internal SBDiskFSAdapter.TElDiskFileSystemAdapter FDiskAdapter;
		/// <summary>
		/// Target folder handed to FContainer.Extract by ExtractFile and ExtractSignedFiles; empty
		/// by default.
		/// </summary>
		protected internal string ExtractionFolder;
		protected internal MemoryStream TempBuffer;
		/// <summary>
		/// Set only after BeginEdit has finished every loading step; BeginEdit refuses to run while
		/// it is set and EndEdit requires it.
		/// </summary>
		protected internal bool IsEditing;
		/// <summary>
		/// Copied into the container's UpdateMode when EndEdit saves.
		/// </summary>
		protected internal bool UpdateMode;
		/// <summary>
		/// Chooses asfExtended over asfSimple only when CreateOrOpenContainer builds a new
		/// container; an opened container keeps its stored form.
		/// </summary>
		protected internal bool ExtendedSignatureForm;
		/// <summary>
		/// While true, the zip extraction-start callback leaves each entry as the library set it;
		/// ExtractFile and ExtractSignedFiles clear it for their duration.
		/// </summary>
		protected internal bool ExtractionSuspended;
		/// <summary>
		/// Set by the extraction-start callback when it routes an entry into its own MemoryStream,
		/// telling the finished callback to copy that stream into _5e.
		/// </summary>
		protected internal bool StreamExtractionPending;
		/// <summary>
		/// Copied into each new container's UseUTF8Filenames by PrepareContainer and exposed as the
		/// UseUTF8Filenames setting; true by default.
		/// </summary>
		protected internal bool Utf8FilenamesEnabled;
		protected internal FileList2 Files;
		/// <summary>
		/// Stream returned by InternalOpenContainer; non-null only when the container was loaded
		/// from the _QGB byte array.
		/// </summary>
		protected internal Stream ContainerStream;

		/// <summary>
		/// Builds a fresh container with the current UTF-8 filename setting but does not store it;
		/// OpenContainer and CreateOrOpenContainer assign the result to FContainer. Being virtual,
		/// a subclass can configure the container further before it is opened.
		/// </summary>
		protected internal virtual SBASiCContainer.TElASiCContainer PrepareContainer()
		{
			SignedDocument self = this;
			SBASiCContainer.TElASiCContainer container = new SBASiCContainer.TElASiCContainer(null);
			container.UseUTF8Filenames = Utf8FilenamesEnabled;
			self._g8B();
			return container;
		}

		/// <summary>
		/// Hook called by CloseContainer after FContainer.Close and before FContainer is passed to
		/// _0RA, so an override can still reach the closed container object.
		/// </summary>
		protected internal virtual void OnContainerClosed()
		{
		}

		/// <summary>
		/// Checks the input and output settings, then opens the given container from the path _p6,
		/// the bytes _QGB or the stream _Qhc, in that order of preference. Bytes are copied into a
		/// new MemoryStream that is returned so the caller can hold it as ContainerStream. For the
		/// other two sources the result is null. Open failures go to ErrorLogger._5cb with a load
		/// message.
		/// </summary>
		protected internal Stream InternalOpenContainer(SBASiCContainer.TElASiCContainer ASiCContainer)
		{
			// Raises error 1048578 when all three sources are absent: _p6 empty per _bM, _Qhc
			// null, and _QGB null or zero length.
			if (ErrorUtils._bM(_p6) && _Qhc == null && !((_QGB != null ? _QGB.Length : 0) != 0))
			{
				ErrorUtils._iGc(1048578, "Neither input filename nor an input stream have been provided");
			}
			// A path together with a stream is rejected. A path with bytes, or bytes with a
			// stream, is not checked here; the path or the bytes then win in the branches below.
			if (!SBStrUtils.__Global.StringIsEmpty(_p6) && _Qhc != null)
			{
				ErrorUtils._iGc(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!SBStrUtils.__Global.StringIsEmpty(_p6) && !File.Exists(_p6))
			{
				ErrorUtils._iGc(16777221, "The input file does not exist");
			}
			if (!SBStrUtils.__Global.StringIsEmpty(_G0A) && _6bB != null)
			{
				ErrorUtils._iGc(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// An existing output file is allowed only when it is the input file itself, which
			// InternalCompressContainer later saves in place with Compress().
			if (!SBStrUtils.__Global.StringIsEmpty(_G0A) && File.Exists(_G0A) && !SBStrUtils.__Global.StringEquals(_p6, _G0A))
			{
				ErrorUtils._iGc(16777222, "The output file with this name already exists");
			}
			_5e = ErrorUtils._ydA(_5e, 0);
			Stream stream = null;
			try
			{
				if (SBStrUtils.__Global.StringIsEmpty(_p6))
				{
					if ((_QGB != null ? _QGB.Length : 0) > 0)
					{
						stream = new MemoryStream();
						Stream target = stream;
						byte[] buffer = _QGB;
						int offset = 0;
						byte[] data = _QGB;
						int length;
						if (data != null)
						{
							length = data.Length;
						}
						else
						{
							length = 0;
						}
						target.Write(buffer, offset, length);
						// Rewinds after the copy so Open reads the archive from its first byte
						// rather than from the end the Write left it at.
						stream.Position = 0L;
						ASiCContainer.Open(stream);
					}
					else
					{
						ASiCContainer.Open(_Qhc);
					}
				}
				else
				{
					// The second argument is true only when the output path differs from the input
					// path.
					ASiCContainer.Open(_p6, !SBStrUtils.__Global.StringEquals(_p6, _G0A));
				}
			}
			catch (Exception ex)
			{
				ErrorLogger._5cb(ex, "Failed to load the ASiC container");
			}
			return stream;
		}

		/// <summary>
		/// Writes the container to one of four destinations picked from the output settings. With
		/// no output path and no _6bB stream it compresses into a temporary MemoryStream and sets
		/// _5e from ErrorLogger._0Wc of it. A _6bB stream receives the archive directly. An output
		/// path equal to _p6 saves in place, and any other path gets a new file. UpdateMode is
		/// applied first so every branch uses it.
		/// </summary>
		protected internal void InternalCompressContainer(SBASiCContainer.TElASiCContainer ASiCContainer, bool UpdateMode)
		{
			try
			{
				ASiCContainer.UpdateMode = UpdateMode;
				if (SBStrUtils.__Global.StringIsEmpty(_G0A))
				{
					if (_6bB == null)
					{
						MemoryStream stream = new MemoryStream();
						try
						{
							ASiCContainer.Compress(stream);
							_5e = ErrorLogger._0Wc(stream);
							// Returns here so the _6bB branch below runs only when a stream was
							// supplied.
							return;
						}
						finally
						{
							object obj = stream;
							ErrorUtils._0RA(ref obj);
							stream = (MemoryStream)obj;
						}
					}
					try
					{
						ASiCContainer.Compress(_6bB);
					}
					finally
					{
					}
				}
				else if (SBStrUtils.__Global.StringEquals(_p6, _G0A))
				{
					ASiCContainer.Compress();
				}
				else
				{
					ASiCContainer.Compress(_G0A);
				}
			}
			catch (Exception ex)
			{
				ErrorLogger._5cb(ex, "Failed to compress the ASiC container");
			}
		}

		/// <summary>
		/// Opens an existing document only; unlike CreateOrOpenContainer it never creates an empty
		/// container, so InternalOpenContainer raises its error when no input is configured.
		/// </summary>
		protected internal void OpenContainer()
		{
			SignedDocument self = this;
			if (FContainer != null)
			{
				ErrorUtils._iGc(1048579, "The document is already opened");
			}
			FContainer = PrepareContainer();
			ContainerStream = self.InternalOpenContainer(FContainer);
		}

		/// <summary>
		/// With no input at all it creates an empty container, taking the form from
		/// ExtendedSignatureForm; otherwise it opens the input and keeps the form stored in it.
		/// multipleDocuments=true is rejected whenever the form ends up asfSimple. For instance, a
		/// new container with ExtendedSignatureForm false and two documents ends in error 1048578.
		/// </summary>
		protected internal void CreateOrOpenContainer(bool multipleDocuments)
		{
			SignedDocument self = this;
			if (FContainer != null)
			{
				ErrorUtils._iGc(1048579, "The document is already opened");
			}
			FContainer = PrepareContainer();
			// Same emptiness test as the first check in InternalOpenContainer, but using
			// StringIsEmpty for the path.
			if (SBStrUtils.__Global.StringIsEmpty(_p6) && _Qhc == null && !((_QGB != null ? _QGB.Length : 0) != 0))
			{
				FContainer.CreateContainer();
				if (ExtendedSignatureForm)
				{
					FContainer.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended;
					// The extended form accepts any number of documents, so the multipleDocuments
					// check is skipped.
					return;
				}
				FContainer.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
				if (multipleDocuments)
				{
					ErrorUtils._iGc(1048578, "ASiC-S can only be used with a single input document");
					return;
				}
			}
			else
			{
				ContainerStream = self.InternalOpenContainer(FContainer);
				if (FContainer.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && multipleDocuments)
				{
					ErrorUtils._iGc(1048578, "ASiC-S can only be used with a single input document");
				}
			}
		}

		/// <summary>
		/// Walks the archive tree depth-first, adding a ContainerFile for every entry (directories
		/// included) before recursing into a directory's children. A root holding [a.txt, d/] with
		/// d/ holding [b.txt] fills Files with a.txt, d/, d/b.txt in that order.
		/// </summary>
		protected internal void LoadFilesFromArchive(SBArcZip.TElZipArchiveDirectoryEntry RootEntry)
		{
			SignedDocument self = this;
			// Counted loop over 0..count-1, a pattern used throughout. With EntriesCount 3, num
			// becomes 2, then 3, and the body runs for 0, 1 and 2. With 0 entries the guard skips
			// the body entirely.
			int num = RootEntry.EntriesCount - 1;
			int num2 = 0;
			if (num2 <= num)
			{
				num++;
				do
				{
					ContainerFile file = new ContainerFile();
					try
					{
						file.AssignFile(RootEntry[num2]);
						file._iob = 1;
						self.Files.Add(file);
					}
					finally
					{
						object obj = file;
						ErrorUtils._0RA(ref obj);
						file = (ContainerFile)obj;
					}
					if (RootEntry[num2].IsDirectory)
					{
						self.LoadFilesFromArchive(RootEntry[num2]);
					}
					num2++;
				}
				while (num2 != num);
			}
		}

		/// <summary>
		/// Rebuilds Files from the root of FContainer, so it needs an open container; clearing
		/// first keeps entries from an earlier load out of the list.
		/// </summary>
		protected internal void RefreshFiles()
		{
			SignedDocument self = this;
			self.Files.Clear();
			self.LoadFilesFromArchive(self.FContainer.Directory);
		}

		/// <summary>
		/// Rebuilds the signature list _AYB in two passes. Pass one pools validation elements from
		/// every ASiC signature, purifies the storages and copies them into _N9c, _CEc and _Ihb. It
		/// must finish first, because pass two matches signing certificates by position in _N9c.
		/// Pass two adds one SignatureInfo per CAdES or XAdES entry and one per ASiC timestamp, and
		/// sigIndex numbers them for timestamp registration.
		/// </summary>
		protected internal void LoadSignatures()
		{
			SignedDocument self = this;
			// Five lists are cleared and _stA is reset to _s3c so a reload does not mix old and
			// new items.
			self._N9c.Clear();
			self._CEc.Clear();
			self._Ihb.Clear();
			self._AYB.Clear();
			self._stA = self._s3c;
			self._VBA.Clear();
			string text;
			// Only an ASiC-S container with a signed entry supplies a file name to
			// AssignSignature; every other case passes an empty string.
			if (self.FContainer.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && self.FContainer.ASiCSSignedEntry() != null)
			{
				text = self.FContainer.ASiCSSignedEntry().FileName;
			}
			else
			{
				text = "";
			}
			SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			SBCRLStorage.TElMemoryCRLStorage crlStorage = new SBCRLStorage.TElMemoryCRLStorage(null);
			SBOCSPStorage.TElOCSPResponseStorage ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
			try
			{
				int num5 = self.FContainer.ASiCSignatureCount - 1;
				int num6 = 0;
				if (num6 <= num5)
				{
					num5++;
					do
					{
						self.FContainer.get_ASiCSignatures(num6).ExtractAllValidationElements(certStorage, crlStorage, ocspStorage);
						num6++;
					}
					while (num6 != num5);
				}
				// Purify runs once on each storage after every signature has contributed, before
				// the copies into the component's lists.
				certStorage.Purify();
				crlStorage.Purify();
				ocspStorage.Purify();
				CertificateCopier.CopyCertificates(certStorage, self._N9c, true);
				CertificateCopier.CopyCRLs(crlStorage, self._CEc, true, false);
				CertificateCopier.CopyOCSPs(ocspStorage, self._Ihb, true, false);
				int sigIndex = 0;
				int num8 = self.FContainer.ASiCSignatureCount - 1;
				int num9 = 0;
				if (num9 <= num8)
				{
					num8++;
					do
					{
						SBASiCContainer.TElASiCSignature tElASiCSignature = self.FContainer.get_ASiCSignatures(num9);
						if (tElASiCSignature is SBASiCContainer.TElASiCCAdESSignature)
						{
							SBASiCContainer.TElASiCCAdESSignature tElASiCCAdESSignature = tElASiCSignature as SBASiCContainer.TElASiCCAdESSignature;
							int num10 = tElASiCCAdESSignature.SignatureEntryCount - 1;
							int num11 = 0;
							if (num11 <= num10)
							{
								num10++;
								do
								{
									SBASiCContainer.TElASiCCAdESSignatureEntry tElASiCCAdESSignatureEntry = tElASiCCAdESSignature[num11];
									SignatureInfo info = new SignatureInfo();
									try
									{
										info.AssignSignature(tElASiCCAdESSignature, tElASiCCAdESSignatureEntry, text);
									}
									catch (Exception)
									{
										// If AssignSignature throws, the exception propagates and
										// this half-filled info is never added to _AYB.
										object obj = info;
										ErrorUtils._0RA(ref obj);
										info = (SignatureInfo)obj;
										throw;
									}
									// Falls back to LookupSigningCertificate with the signer
									// identifier when the CMS signature cannot find its own
									// certificate; the result may still be null.
									SBX509.TElX509Certificate tElX509Certificate = tElASiCCAdESSignatureEntry.Signature.FindSigningCertificate();
									if (tElX509Certificate == null)
									{
										tElX509Certificate = self.LookupSigningCertificate(tElASiCCAdESSignatureEntry.Signature.Signer);
									}
									self.SetSignatureSignerCertificate(info, tElX509Certificate);
									// All three timestamp kinds are registered against the same
									// sigIndex, tying them to this list item. Signature timestamps
									// are tagged 12, content timestamps 5, and validation
									// timestamps get the code ConvertTimestampType returns.
									int num12 = tElASiCCAdESSignatureEntry.Signature.TimestampCount - 1;
									int num13 = 0;
									if (num13 <= num12)
									{
										num12++;
										do
										{
											self.RegisterEmbeddedTimestamp(sigIndex, tElASiCCAdESSignatureEntry.Signature.get_Timestamps(num13).Info, 12);
											num13++;
										}
										while (num13 != num12);
									}
									num12 = tElASiCCAdESSignatureEntry.Signature.ContentTimestampCount - 1;
									num13 = 0;
									if (num13 <= num12)
									{
										num12++;
										do
										{
											self.RegisterEmbeddedTimestamp(sigIndex, tElASiCCAdESSignatureEntry.Signature.get_ContentTimestamps(num13).Info, 5);
											num13++;
										}
										while (num13 != num12);
									}
									num12 = tElASiCCAdESSignatureEntry.Signature.ValidationTimestampCount - 1;
									num13 = 0;
									if (num13 <= num12)
									{
										num12++;
										do
										{
											self.RegisterEmbeddedTimestamp(sigIndex, tElASiCCAdESSignatureEntry.Signature.get_ValidationTimestamps(num13).Info, AlgorithmMapper.ConvertTimestampType(tElASiCCAdESSignatureEntry.Signature.get_ValidationTimestamps(num13).TimestampType));
											num13++;
										}
										while (num13 != num12);
									}
									// True when the entry has at least one timestamp of any kind;
									// for example, one content timestamp and no others gives true.
									info._nSA = (tElASiCCAdESSignatureEntry.Signature.TimestampCount > 0 || tElASiCCAdESSignatureEntry.Signature.ContentTimestampCount > 0) || tElASiCCAdESSignatureEntry.Signature.ValidationTimestampCount > 0;
									self._AYB._XBB(info);
									sigIndex++;
									num11++;
								}
								while (num11 != num10);
							}
						}
						else if (tElASiCSignature is SBASiCContainer.TElASiCXAdESSignature)
						{
							SBASiCContainer.TElASiCXAdESSignature tElASiCXAdESSignature = tElASiCSignature as SBASiCContainer.TElASiCXAdESSignature;
							int num10 = tElASiCXAdESSignature.SignatureEntryCount - 1;
							int num11 = 0;
							if (num11 <= num10)
							{
								num10++;
								do
								{
									SignatureInfo info = new SignatureInfo();
									try
									{
										// XML and XAdES details are extracted before
										// AssignSignature, and the XAdES steps run only when the
										// entry's XAdESProcessor is present.
										if (tElASiCXAdESSignature[num11].Verifier != null)
										{
											self.ExtractXMLInfo(tElASiCXAdESSignature[num11].Verifier, info);
										}
										SBXMLAdESIntf.TElXAdESVerifier tElXAdESVerifier = (SBXMLAdESIntf.TElXAdESVerifier)tElASiCXAdESSignature[num11].XAdESProcessor;
										if (tElXAdESVerifier != null)
										{
											self.SetupXAdESVerifierEvents(tElXAdESVerifier);
											self.ExtractXAdESInfo(tElXAdESVerifier, info);
											self.ExtractTimestamps(sigIndex, tElXAdESVerifier);
										}
										info.AssignSignature(tElASiCXAdESSignature, tElASiCXAdESSignature[num11], text);
									}
									catch (Exception)
									{
										object obj = info;
										ErrorUtils._0RA(ref obj);
										info = (SignatureInfo)obj;
										throw;
									}
									// Matches the signing certificate against the pooled _N9c by
									// SameCertificate. The first matching position goes to _Kn and
									// its subject DN to _qcB; with no match both stay as they
									// were.
									SBX509.TElX509Certificate signingCertificate = tElASiCXAdESSignature[num11].SigningCertificate;
									if (signingCertificate != null)
									{
										int num12 = self._N9c.Count - 1;
										int num13 = 0;
										if (num13 <= num12)
										{
											num12++;
											do
											{
												if (self._N9c[num13].NativeCertificate.SameCertificate(signingCertificate))
												{
													info._Kn = num13;
													info._qcB = signingCertificate.SubjectRDN.SaveToDNString();
													break;
												}
												num13++;
											}
											while (num13 != num12);
										}
									}
									self._AYB._XBB(info);
									sigIndex++;
									num11++;
								}
								while (num11 != num10);
							}
						}
						else if (tElASiCSignature is SBASiCContainer.TElASiCTimestamp)
						{
							SBASiCContainer.TElASiCTimestamp tElASiCTimestamp = tElASiCSignature as SBASiCContainer.TElASiCTimestamp;
							SignatureInfo info = new SignatureInfo();
							try
							{
								info.AssignSignature(tElASiCTimestamp, text);
							}
							catch (Exception)
							{
								object obj = info;
								ErrorUtils._0RA(ref obj);
								info = (SignatureInfo)obj;
								throw;
							}
							// Timestamp tokens use their TSP signer certificate and the same
							// first-match search over _N9c.
							SBX509.TElX509Certificate tElX509Certificate = tElASiCTimestamp.TSPInfo.GetSignerCertificate();
							if (tElX509Certificate != null)
							{
								int num10 = self._N9c.Count - 1;
								int num11 = 0;
								if (num11 <= num10)
								{
									num10++;
									do
									{
										if (self._N9c[num11].NativeCertificate.SameCertificate(tElX509Certificate))
										{
											info._Kn = num11;
											info._qcB = tElX509Certificate.SubjectRDN.SaveToDNString();
											break;
										}
										num11++;
									}
									while (num11 != num10);
								}
							}
							self._AYB._XBB(info);
							sigIndex++;
						}
						num9++;
					}
					while (num9 != num8);
				}
			}
			finally
			{
				object storage = certStorage;
				ErrorUtils._0RA(ref storage);
				certStorage = (SBCustomCertStorage.TElMemoryCertStorage)storage;
				storage = crlStorage;
				ErrorUtils._0RA(ref storage);
				crlStorage = (SBCRLStorage.TElMemoryCRLStorage)storage;
				storage = ocspStorage;
				ErrorUtils._0RA(ref storage);
				ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)storage;
			}
			// _rXc is false after a plain load; only VerifyAllSignatures can set it true.
			self._rXc = false;
		}

		/// <summary>
		/// Verifies every item of _AYB by walking the container in LoadSignatures order, so num2
		/// lines up with the list index only while the list matches the container. Validate errors
		/// on a whole CAdES or XAdES signature are caught, so each of its entries is still checked.
		/// Afterwards _rXc stays true only when every item's _9E is 0; items with _9E values 0, 0,
		/// 2 leave it false.
		/// </summary>
		protected internal void VerifyAllSignatures()
		{
			SignedDocument self = this;
			self._rXc = true;
			int num;
			try
			{
				int num2 = 0;
				int num3 = self.FContainer.ASiCSignatureCount - 1;
				int num4 = 0;
				if (num4 <= num3)
				{
					num3++;
					do
					{
						SBASiCContainer.TElASiCSignature tElASiCSignature = self.FContainer.get_ASiCSignatures(num4);
						if (tElASiCSignature is SBASiCContainer.TElASiCCAdESSignature)
						{
							SBASiCContainer.TElASiCCAdESSignature tElASiCCAdESSignature = tElASiCSignature as SBASiCContainer.TElASiCCAdESSignature;
							try
							{
								self.FContainer.Validate(tElASiCCAdESSignature);
							}
							catch (Exception)
							{
							}
							int num5 = tElASiCCAdESSignature.SignatureEntryCount - 1;
							int num6 = 0;
							if (num6 <= num5)
							{
								num5++;
								do
								{
									SignatureInfo info = self.GetSignatures()._oFA(num2);
									self.VerifyCAdESSignature(num2, info, tElASiCCAdESSignature[num6]);
									num2++;
									num6++;
								}
								while (num6 != num5);
							}
						}
						else if (tElASiCSignature is SBASiCContainer.TElASiCXAdESSignature)
						{
							SBASiCContainer.TElASiCXAdESSignature tElASiCXAdESSignature = tElASiCSignature as SBASiCContainer.TElASiCXAdESSignature;
							try
							{
								self.FContainer.Validate(tElASiCXAdESSignature);
							}
							catch (Exception)
							{
							}
							int num7 = tElASiCXAdESSignature.SignatureEntryCount - 1;
							int num8 = 0;
							if (num8 <= num7)
							{
								num7++;
								do
								{
									SignatureInfo info = self.GetSignatures()._oFA(num2);
									self.VerifyXAdESSignature(num2, info, tElASiCXAdESSignature[num8]);
									num2++;
									num8++;
								}
								while (num8 != num7);
							}
						}
						else if (tElASiCSignature is SBASiCContainer.TElASiCTimestamp)
						{
							SignatureInfo info = self.GetSignatures()._oFA(num2);
							SBASiCContainer.TElASiCTimestamp timestamp = tElASiCSignature as SBASiCContainer.TElASiCTimestamp;
							self.VerifyTimestampSignature(num2, info, timestamp);
							num2++;
						}
						num4++;
					}
					while (num4 != num3);
				}
			}
			finally
			{
				// Reset in finally so later certificate-validator callbacks write to _s3c rather
				// than to the last signature checked, even when verification throws.
				self._stA = self._s3c;
			}
			int num9 = self._AYB.Count - 1;
			num = 0;
			if (num <= num9)
			{
				num9++;
				do
				{
					if (self._AYB.GetItem(num)._9E != 0)
					{
						self._rXc = false;
					}
					num++;
				}
				while (num != num9);
			}
		}

		/// <summary>
		/// Verifies one list item by counting entries in LoadSignatures order until num equals
		/// index, then running the matching Verify method. With a two-entry CAdES signature
		/// followed by a timestamp, index 2 passes num 0 and 1, then hits the timestamp. In the
		/// entry branches the break leaves the inner loop and found ends the outer one; in the
		/// timestamp branch the break ends the outer loop directly.
		/// </summary>
		protected internal void ValidateSignatureEntry(int index)
		{
			SignedDocument self = this;
			// The bounds check is made against _AYB, not against the container.
			if (index < 0 || index >= self._AYB.Count)
			{
				ErrorUtils._8J(index, "Index out of bounds");
			}
			bool found = false;
			int num = 0;
			int num2 = self.FContainer.ASiCSignatureCount - 1;
			int num3 = 0;
			if (num3 <= num2)
			{
				num2++;
				do
				{
					SBASiCContainer.TElASiCSignature tElASiCSignature = self.FContainer.get_ASiCSignatures(num3);
					if (tElASiCSignature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature tElASiCCAdESSignature = tElASiCSignature as SBASiCContainer.TElASiCCAdESSignature;
						int num4 = tElASiCCAdESSignature.SignatureEntryCount - 1;
						int num5 = 0;
						if (num5 <= num4)
						{
							num4++;
							do
							{
								if (num == index)
								{
									found = true;
									try
									{
										// The whole ASiC signature is validated before the single
										// entry is checked, the same order VerifyAllSignatures
										// uses.
										self.FContainer.Validate(tElASiCCAdESSignature);
									}
									catch (Exception)
									{
									}
									SignatureInfo info = self.GetSignatures()._oFA(num);
									self.VerifyCAdESSignature(num, info, tElASiCCAdESSignature[num5]);
									break;
								}
								num++;
								num5++;
							}
							while (num5 != num4);
						}
					}
					else if (tElASiCSignature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature tElASiCXAdESSignature = tElASiCSignature as SBASiCContainer.TElASiCXAdESSignature;
						int num6 = tElASiCXAdESSignature.SignatureEntryCount - 1;
						int num7 = 0;
						if (num7 <= num6)
						{
							num6++;
							do
							{
								if (num == index)
								{
									found = true;
									try
									{
										self.FContainer.Validate(tElASiCXAdESSignature);
									}
									catch (Exception)
									{
									}
									SignatureInfo info = self.GetSignatures()._oFA(num);
									self.VerifyXAdESSignature(num, info, tElASiCXAdESSignature[num7]);
									break;
								}
								num++;
								num7++;
							}
							while (num7 != num6);
						}
					}
					else if (tElASiCSignature is SBASiCContainer.TElASiCTimestamp)
					{
						if (num == index)
						{
							SignatureInfo info = self.GetSignatures()._oFA(num);
							SBASiCContainer.TElASiCTimestamp timestamp = tElASiCSignature as SBASiCContainer.TElASiCTimestamp;
							self.VerifyTimestampSignature(num, info, timestamp);
							break;
						}
						num++;
					}
					if (found)
					{
						break;
					}
					num3++;
				}
				while (num3 != num2);
			}
		}

		/// <summary>
		/// Clears Files, closes the container, runs OnContainerClosed, then passes FContainer to
		/// _0RA. ContainerStream is only handled when _p6 is empty, because only a container opened
		/// without a path can have one.
		/// </summary>
		protected internal void CloseContainer(bool saveChanges)
		{
			object obj;
			if (SBStrUtils.__Global.StringIsEmpty(_p6) && ContainerStream != null)
			{
				obj = ContainerStream;
				ErrorUtils._0RA(ref obj);
				ContainerStream = (Stream)obj;
				ContainerStream = null;
			}
			Files.Clear();
			FContainer.Close();
			OnContainerClosed();
			obj = FContainer;
			ErrorUtils._0RA(ref obj);
			FContainer = (SBASiCContainer.TElASiCContainer)obj;
		}

		/// <summary>
		/// Wraps _Eg; EndEdit calls it in its finally block after closing.
		/// </summary>
		protected internal void EndCallScope()
		{
			SignedDocument self = this;
			self._Eg();
		}

		/// <summary>
		/// Forwards to the IContainerEvents listener in _Vbb when one is set; with none, the
		/// caller's array is left as built.
		/// </summary>
		protected internal virtual void NotifyContainerLoaded(bool[] cancel)
		{
			if (_Vbb != null)
			{
				(_Vbb as IContainerEvents).FireContainerLoaded(cancel);
			}
		}

		/// <summary>
		/// Lets a listener cancel the load. The flag starts false, goes out in an array the
		/// listener can change, and is read back. A true value raises error 1048582, which in
		/// BeginEdit leads to the container being closed unsaved.
		/// </summary>
		protected internal void RaiseContainerLoaded()
		{
			_or("ContainerLoaded", "");
			bool cancel = false;
			bool[] array = ErrorUtils._TxB(cancel);
			NotifyContainerLoaded(array);
			cancel = ErrorUtils._g1A(array);
			if (cancel)
			{
				ErrorUtils._iGc(1048582, "Cancelled by the user");
			}
		}

		/// <summary>
		/// Passes the extract flag and the path in arrays so a listener can veto the entry or
		/// supply a different target path.
		/// </summary>
		protected internal virtual void NotifyFileExtractionStart(string fileName, long fileSize, string modified, bool[] extract, string[] extractPath)
		{
			if (_Vbb != null)
			{
				(_Vbb as IContainerEvents).FireFileExtractionStart(fileName, fileSize, modified, extract, extractPath);
			}
		}

		/// <summary>
		/// Called for each certificate validator a CAdES processor prepares: applies the
		/// component's validation settings and attaches the validator to _j8b;
		/// HandleCertValidatorFinished detaches it again.
		/// </summary>
		protected internal virtual void HandleCertValidatorPrepared(SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			SignedDocument self = this;
			self.ApplyCertValidatorSettings(CertValidator);
			self._j8b.Attach(CertValidator);
		}

		/// <summary>
		/// Records the validator's log text, validity and reason on _stA, the signature the Verify
		/// methods made current, then detaches the validator from _j8b.
		/// </summary>
		protected internal virtual void HandleCertValidatorFinished(SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason)
		{
			SignedDocument self = this;
			self._stA.UpdateValidationResult(CertValidator.InternalLogger.Log.Text, Validity, Reason);
			self._j8b.Detach(CertValidator);
		}

		/// <summary>
		/// Event adapter hooked onto the CAdES processor in VerifyCAdESSignature. The ref validator
		/// is passed on by value, so a handler cannot replace the processor's validator.
		/// </summary>
		protected internal void tsbCAdESCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			HandleCertValidatorPrepared(CertValidator, Cert);
		}

		protected internal void tsbCAdESCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason)
		{
			HandleCertValidatorFinished(CertValidator, Cert, Validity, Reason);
		}

		/// <summary>
		/// Runs for each entry the zip layer is about to extract. Extract starts true, and nothing
		/// else changes while ExtractionSuspended is set. Otherwise a listener sees the name, size
		/// and modification time and may veto the entry or give a path. The target is that path if
		/// non-empty, else the _6bB stream, else a new MemoryStream with StreamExtractionPending
		/// set.
		/// </summary>
		protected internal void tsbZipExtractionStartEventCallback(object Sender, SBArcZip.TElZipArchiveDirectoryEntry Entry, ref bool Extract)
		{
			Extract = true;
			if (ExtractionSuspended)
			{
				return;
			}
			// Cleared per entry so a pending flag left by an earlier entry cannot make the
			// finished callback read a stream it did not create.
			StreamExtractionPending = false;
			string path = Entry.ExtractionPath;
			string[] extractPath = ErrorUtils._UZb(path);
			bool proceed;
			bool[] extract = ErrorUtils._TxB(true);
			NotifyFileExtractionStart(Entry.FileName, Entry.FileSize, ErrorUtils._KrA(Entry.FileDateModified), extract, extractPath);
			path = ErrorUtils._bec(extractPath);
			proceed = ErrorUtils._g1A(extract);
			if (!proceed)
			{
				Extract = false;
				return;
			}
			if (!SBStrUtils.__Global.StringIsEmpty(path))
			{
				Entry.ExtractionPath = path;
				return;
			}
			if (_6bB != null)
			{
				Entry.ExtractionStream = _6bB;
				return;
			}
			Stream stream = new MemoryStream();
			Entry.ExtractionStream = stream;
			StreamExtractionPending = true;
		}

		/// <summary>
		/// Finishes an entry. When the start callback routed it into its own MemoryStream, _5e goes
		/// through _ydA with the stream length, the stream is rewound, and the bytes are read into
		/// _5e. The read count is _5e's resulting length, or 0 when it is null. Every stream other
		/// than _6bB is handed to _0RA here.
		/// </summary>
		protected internal void tsbZipExtractionFinishedEventCallback(object Sender, SBArcZip.TElZipArchiveDirectoryEntry Entry)
		{
			// _5e goes through _ydA with 0 on every finished entry, suspended ones included,
			// before any copy.
			_5e = ErrorUtils._ydA(_5e, 0);
			if (!ExtractionSuspended && Entry.ExtractionStream is Stream)
			{
				Stream stream = null;
				try
				{
					stream = Entry.ExtractionStream;
					if (StreamExtractionPending)
					{
						_5e = ErrorUtils._ydA(_5e, (int)stream.Length);
						stream.Position = 0L;
						byte[] array = _5e;
						int count;
						if (array != null)
						{
							count = array.Length;
						}
						else
						{
							count = 0;
						}
						stream.Read(_5e, 0, count);
					}
				}
				finally
				{
					if (stream != _6bB)
					{
						object obj = stream;
						ErrorUtils._0RA(ref obj);
						stream = (Stream)obj;
					}
				}
			}
		}

		/// <summary>
		/// Maps container validity to the component's codes: valid gives 0; corrupted, signer not
		/// found and failure give 2; every other value gives 1. So asvSignerNotFound gives 2,
		/// whereas the CAdES mapping below gives 3 for its signer-not-found case.
		/// </summary>
		protected internal int ConvertSignatureValidity(SBASiCContainer.TSBASiCSignatureValidity Validity)
		{
			int result;
			switch (Validity)
			{
			case SBASiCContainer.TSBASiCSignatureValidity.asvValid:
				result = 0;
				break;
			case SBASiCContainer.TSBASiCSignatureValidity.asvCorrupted:
			case SBASiCContainer.TSBASiCSignatureValidity.asvSignerNotFound:
			case SBASiCContainer.TSBASiCSignatureValidity.asvFailure:
				result = 2;
				break;
			default:
				result = 1;
				break;
			}
			return result;
		}

		/// <summary>
		/// CMS mapping: valid 0, invalid 2, signer not found 3, anything else 4.
		/// ValidateTimestampEntry also uses it for a timestamp's first signer.
		/// </summary>
		protected internal int ConvertCAdESSignatureValidity(SBPKICommon.TSBCMSSignatureValidity Validity)
		{
			int result;
			switch (Validity)
			{
			case SBPKICommon.TSBCMSSignatureValidity.csvValid:
				result = 0;
				break;
			case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
				result = 2;
				break;
			case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
				result = 3;
				break;
			default:
				result = 4;
				break;
			}
			return result;
		}

		/// <summary>
		/// Deletes the whole ASiC signature that owns list item index, with its manifest if
		/// present, so every list item of that signature goes too. The walk records firstIndex, the
		/// signature's first list position, and entryCount, its item count. Example: a CAdES
		/// signature holding items 0-1 and a XAdES one holding items 2-4; removing index 3 gives
		/// firstIndex 2 and entryCount 3, so _AYB loses items 2-4.
		/// </summary>
		protected internal void RemoveSignature(int index)
		{
			if (index < 0 || index >= this._AYB.Count)
			{
				ErrorUtils._8J(index, "Index out of bounds");
			}
			int firstIndex = 0;
			int entryCount = 0;
			SBASiCContainer.TElASiCSignature tElASiCSignature = null;
			bool found = false;
			int num3 = 0;
			int num4 = this.FContainer.ASiCSignatureCount - 1;
			int num5 = 0;
			if (num5 <= num4)
			{
				num4++;
				do
				{
					tElASiCSignature = this.FContainer.get_ASiCSignatures(num5);
					if (tElASiCSignature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = tElASiCSignature as SBASiCContainer.TElASiCCAdESSignature;
						int num6 = cadesSignature.SignatureEntryCount - 1;
						int num7 = 0;
						if (num7 <= num6)
						{
							num6++;
							do
							{
								// firstIndex is reset at each signature's first entry, so when
								// index is found it holds the start of that signature's run.
								if (num7 == 0)
								{
									firstIndex = num3;
								}
								if (num3 == index)
								{
									found = true;
									entryCount = cadesSignature.SignatureEntryCount;
									break;
								}
								num3++;
								num7++;
							}
							while (num7 != num6);
						}
					}
					else if (tElASiCSignature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = tElASiCSignature as SBASiCContainer.TElASiCXAdESSignature;
						int num6 = xadesSignature.SignatureEntryCount - 1;
						int num7 = 0;
						if (num7 <= num6)
						{
							num6++;
							do
							{
								if (num7 == 0)
								{
									firstIndex = num3;
								}
								if (num3 == index)
								{
									found = true;
									entryCount = xadesSignature.SignatureEntryCount;
									break;
								}
								num3++;
								num7++;
							}
							while (num7 != num6);
						}
					}
					else if (tElASiCSignature is SBASiCContainer.TElASiCTimestamp)
					{
						firstIndex = num3;
						if (num3 == index)
						{
							found = true;
							entryCount = 1;
							break;
						}
						num3++;
					}
					if (found)
					{
						break;
					}
					num5++;
				}
				while (num5 != num4);
			}
			if (found)
			{
				if (tElASiCSignature.Manifest != null)
				{
					this.FContainer.DeleteManifest(tElASiCSignature.Manifest, false);
				}
				this.FContainer.DeleteSignature(tElASiCSignature);
				int num6 = entryCount - 1;
				int num7 = 0;
				if (num7 <= num6)
				{
					num6++;
					do
					{
						// Removing at the same position entryCount times deletes the run
						// firstIndex..firstIndex+entryCount-1, because each removal shifts the
						// next item down.
						this._AYB.RemoveAt(firstIndex);
						num7++;
					}
					while (num7 != num6);
				}
				num7 = 0;
				// Items of _VBA whose _P6c value lies in the removed run are dropped; those above
				// it get the value lowered by entryCount through _AiA, so in the example above 5
				// becomes 2. num7 advances only when nothing was removed, because RemoveAt shifts
				// the next item into the same slot.
				while (num7 < this._VBA.Count)
				{
					int num8 = this._VBA._rOB(num7)._P6c();
					if (num8 >= firstIndex && num8 < firstIndex + entryCount)
					{
						this._VBA.RemoveAt(num7);
					}
					else
					{
						if (num8 >= firstIndex + entryCount)
						{
							this._VBA._rOB(num7)._AiA(num8 - entryCount);
						}
						num7++;
					}
				}
				return;
			}
			// Reached only when index passed the bounds check against _AYB yet no container item
			// matched it.
			ErrorUtils._iGc(1048579, "Inconsistent state");
		}

		/// <summary>
		/// Returns a SignatureList2, the type GetSignatures casts _AYB to.
		/// </summary>
		protected internal override ItemList CreateSignatureList()
		{
			ItemList list = new SignatureList2();
			return list;
		}

		public string GetExtractionFolder()
		{
			string result = ExtractionFolder;
			return result;
		}

		public void SetExtractionFolder(string value)
		{
			ExtractionFolder = value;
		}

		public bool GetExtendedSignatureForm()
		{
			bool result = ExtendedSignatureForm;
			return result;
		}

		public void SetExtendedSignatureForm(bool value)
		{
			ExtendedSignatureForm = value;
		}

		public FileList2 GetFiles()
		{
			FileList2 result = Files;
			return result;
		}

		public SignatureList2 GetSignatures()
		{
			// The cast throws InvalidCastException if _AYB holds any other ItemList type.
			SignatureList2 result = (SignatureList2)(object)_AYB;
			return result;
		}

		/// <summary>
		/// Fills the SignatureInfo from one CAdES entry, then optionally validates the signature
		/// and its chain, and finally every embedded timestamp. The info becomes current in _stA
		/// first so HandleCertValidatorFinished records chain results on it. ValidationState
		/// carries the document and info into the static ValidateTimestampEntry, which may lower
		/// _UYc. A handler reached through _d6B decides whether the signature and chain checks run.
		/// </summary>
		protected internal void VerifyCAdESSignature(int SigIndex, SignatureInfo NeoSig, SBASiCContainer.TElASiCCAdESSignatureEntry CadesSig)
		{
			SignedDocument self = this;
			SignedDocument.ValidationState state;
			state.Document = self;
			state.Signature = NeoSig;
			self._stA = state.Signature;
			state.Signature._S8A();
			self._g8B();
			SBCMS.TElCMSSignature signature = CadesSig.Signature;
			SBCAdES.TElCAdESSignatureProcessor tElCAdESSignatureProcessor = new SBCAdES.TElCAdESSignatureProcessor(signature);
			try
			{
				tElCAdESSignatureProcessor.TrustedCertificates = self.FNativeTrustedCertificates;
				SBX509.TElX509Certificate tElX509Certificate = self.LookupSigningCertificate(signature.Signer);
				state.Signature._doc = AlgorithmMapper._iCb(signature.DigestAlgorithm);
				state.Signature._kbB = SBStrUtils.__Global.OIDToStr(signature.ContentType);
				state.Signature._nSA = (signature.TimestampCount > 0);
				state.Signature._96B = signature.SigningTime;
				// _UYc starts from ErrorUtils._CV(); ValidateTimestampEntry later replaces it with
				// the time of the earliest passing timestamp.
				state.Signature._UYc = ErrorUtils._CV();
				// Policy details are copied only when the policy is included. A URI qualifier sets
				// _kt, and a user-notice qualifier sets the notice numbers, organization and text;
				// a later qualifier of the same kind overwrites an earlier one.
				if (signature.SignaturePolicy.Included)
				{
					state.Signature._Ao = SBStrUtils.__Global.OIDToStr(signature.SignaturePolicy.PolicyIdentifier);
					state.Signature._b4b = signature.SignaturePolicy.PolicyHash.HashValue;
					state.Signature._AvB = AlgorithmMapper._iCb(signature.SignaturePolicy.PolicyHash.HashAlgorithm);
					int num = signature.SignaturePolicy.QualifierCount - 1;
					int num2 = 0;
					if (num2 <= num)
					{
						num++;
						do
						{
							if (signature.SignaturePolicy[num2].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtURI)
							{
								state.Signature._kt = signature.SignaturePolicy[num2].URI;
							}
							else if (signature.SignaturePolicy[num2].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtUserNotice)
							{
								// _zoc goes through _X0A with the notice count and is then filled
								// index by index from 0 to count-1.
								state.Signature._zoc = ErrorUtils._X0A(state.Signature._zoc, signature.SignaturePolicy[num2].NoticeNumberCount);
								int num3 = signature.SignaturePolicy[num2].NoticeNumberCount - 1;
								int num4 = 0;
								if (num4 <= num3)
								{
									num3++;
									do
									{
										state.Signature._zoc[num4] = signature.SignaturePolicy[num2][num4];
										num4++;
									}
									while (num4 != num3);
								}
								state.Signature._ABc = signature.SignaturePolicy[num2].Organization;
								state.Signature._NC = signature.SignaturePolicy[num2].ExplicitText;
							}
							num2++;
						}
						while (num2 != num);
					}
				}
				// Forms are tested from the richest down and the first match wins, so the stored
				// code names the most complete form the processor reports; when none matches the
				// code is 0.
				if (tElCAdESSignatureProcessor.IsBaselineLTA(false))
				{
					state.Signature._l7b = 12;
				}
				else if (tElCAdESSignatureProcessor.IsExtendedA(false))
				{
					state.Signature._l7b = 21;
				}
				else if (tElCAdESSignatureProcessor.IsBaselineLT(false))
				{
					state.Signature._l7b = 11;
				}
				else if (tElCAdESSignatureProcessor.IsExtendedXLType2(false))
				{
					state.Signature._l7b = 20;
				}
				else if (tElCAdESSignatureProcessor.IsExtendedXLType1(false))
				{
					state.Signature._l7b = 19;
				}
				else if (tElCAdESSignatureProcessor.IsXLType2(false))
				{
					state.Signature._l7b = 8;
				}
				else if (tElCAdESSignatureProcessor.IsXLType1(false))
				{
					state.Signature._l7b = 7;
				}
				else if (tElCAdESSignatureProcessor.IsExtendedXType2(false))
				{
					state.Signature._l7b = 18;
				}
				else if (tElCAdESSignatureProcessor.IsExtendedXType1(false))
				{
					state.Signature._l7b = 17;
				}
				else if (tElCAdESSignatureProcessor.IsXType2(false))
				{
					state.Signature._l7b = 6;
				}
				else if (tElCAdESSignatureProcessor.IsXType1(false))
				{
					state.Signature._l7b = 5;
				}
				else if (tElCAdESSignatureProcessor.IsExtendedC(false))
				{
					state.Signature._l7b = 16;
				}
				else if (tElCAdESSignatureProcessor.IsC(false))
				{
					state.Signature._l7b = 4;
				}
				else if (tElCAdESSignatureProcessor.IsBaselineT())
				{
					state.Signature._l7b = 10;
				}
				else if (tElCAdESSignatureProcessor.IsExtendedT())
				{
					state.Signature._l7b = 15;
				}
				else if (tElCAdESSignatureProcessor.IsT())
				{
					state.Signature._l7b = 3;
				}
				else if (tElCAdESSignatureProcessor.IsExtendedEPES())
				{
					state.Signature._l7b = 14;
				}
				else if (tElCAdESSignatureProcessor.IsEPES())
				{
					state.Signature._l7b = 2;
				}
				else if (tElCAdESSignatureProcessor.IsBaselineB())
				{
					state.Signature._l7b = 9;
				}
				else if (tElCAdESSignatureProcessor.IsExtendedBES())
				{
					state.Signature._l7b = 13;
				}
				else if (tElCAdESSignatureProcessor.IsBES())
				{
					state.Signature._l7b = 1;
				}
				else
				{
					state.Signature._l7b = 0;
				}
				// Both flags start true and are handed to _d6B in arrays so the callee can switch
				// off signature or chain validation; the values are read back afterwards.
				bool[] valid = ErrorUtils._TxB(true);
				bool[] protect = ErrorUtils._TxB(true);
				self._d6B(SigIndex, state.Signature._bT, state.Signature._7Yc, state.Signature._biB, tElX509Certificate != null, valid, protect);
				bool validateSignature = ErrorUtils._g1A(valid);
				bool validateChain = ErrorUtils._g1A(protect);
				// Signature checks need the signer certificate; without it a requested validation
				// gives _tBB 3, the same code the CMS mapping uses for signer not found.
				if (tElX509Certificate != null && validateSignature)
				{
					self._6H(0, _4uc + ".BeforeSignatureValidate.CMSSignature", signature);
					self._6H(0, _4uc + ".BeforeSignatureValidate.SignatureProcessor", tElCAdESSignatureProcessor);
					// The CMS signature is checked before any chain work, and its converted result
					// is reported through _gjb even if chain validation is then switched off.
					SBPKICommon.TSBCMSSignatureValidity validity = signature.Validate();
					state.Signature._tBB = self.ConvertCAdESSignatureValidity(validity);
					self._gjb(SigIndex, state.Signature._bT, state.Signature._7Yc, state.Signature._biB, state.Signature._tBB);
					// The chain is checked only after the signature itself was validated. The
					// pooled certificates, CRLs and OCSP responses are copied into the known lists
					// first so the processor can use them.
					if (validateChain)
					{
						tElCAdESSignatureProcessor.ForceCompleteChainValidation = self._SvB;
						tElCAdESSignatureProcessor.IgnoreChainValidationErrors = self._XqB;
						tElCAdESSignatureProcessor.PerformRevocationCheck = (self._w8c != 0);
						tElCAdESSignatureProcessor.OfflineMode = self._TvA();
						tElCAdESSignatureProcessor.GracePeriod = self._JZ;
						if (!SBDateUtils.__Global.IsEmptyDateTime(self._eKc))
						{
							tElCAdESSignatureProcessor.ValidationMoment = self._eKc;
						}
						self._g8B();
						CertificateCopier.CopyCertificates(self._N9c, self.FNativeKnownCertificates, false);
						CertificateCopier.CopyCRLs(self._CEc, self.FNativeKnownCRLs, false);
						CertificateCopier.CopyOCSPs(self._Ihb, self.FNativeKnownOCSPs, false);
						tElCAdESSignatureProcessor.TrustedCertificates = self.FNativeTrustedCertificates;
						// Routes every certificate validator this processor builds through
						// HandleCertValidatorPrepared and HandleCertValidatorFinished.
						tElCAdESSignatureProcessor.OnCertValidatorPrepared += tsbCAdESCertValidatorPreparedEventCallback;
						tElCAdESSignatureProcessor.OnCertValidatorFinished += tsbCAdESCertValidatorFinishedEventCallback;
						self._6H(0, _4uc + ".BeforeChainValidate.CMSSignature", signature);
						self._6H(0, _4uc + ".BeforeChainValidate.SignatureProcessor", tElCAdESSignatureProcessor);
						tElCAdESSignatureProcessor.Validate();
						string signerName;
						if (tElX509Certificate != null)
						{
							signerName = tElX509Certificate.SubjectRDN.SaveToDNString();
						}
						else
						{
							signerName = "";
						}
						self._a1b(SigIndex, signerName, state.Signature._nsA, state.Signature._qYb);
					}
				}
				else if (tElX509Certificate == null && validateSignature)
				{
					state.Signature._tBB = 3;
					self._gjb(SigIndex, state.Signature._bT, state.Signature._7Yc, state.Signature._biB, state.Signature._tBB);
				}
				int num5 = signature.TimestampCount - 1;
				int num6 = 0;
				if (num6 <= num5)
				{
					num5++;
					do
					{
						// Each timestamp kind goes through ValidateTimestampEntry: signature
						// timestamps pass type 12, content timestamps 5 and validation timestamps
						// 0.
						ValidateTimestampEntry(ref state, signature.get_Timestamps(num6), 12);
						num6++;
					}
					while (num6 != num5);
				}
				num5 = signature.ContentTimestampCount - 1;
				num6 = 0;
				if (num6 <= num5)
				{
					num5++;
					do
					{
						ValidateTimestampEntry(ref state, signature.get_ContentTimestamps(num6), 5);
						num6++;
					}
					while (num6 != num5);
				}
				num5 = signature.ValidationTimestampCount - 1;
				num6 = 0;
				if (num6 <= num5)
				{
					num5++;
					do
					{
						ValidateTimestampEntry(ref state, signature.get_ValidationTimestamps(num6), 0);
						num6++;
					}
					while (num6 != num5);
				}
			}
			finally
			{
				object obj = tElCAdESSignatureProcessor;
				ErrorUtils._0RA(ref obj);
				tElCAdESSignatureProcessor = (SBCAdES.TElCAdESSignatureProcessor)obj;
			}
		}

		/// <summary>
		/// Checks one XAdES entry. It finds the signer certificate in KeyInfo, asks _d6B which
		/// checks to run, and maps the container's validity. On success it runs XAdES-level checks
		/// or a plain chain check. When signature validation is switched off, the result is 3
		/// without a certificate and 1 with one, and nothing else runs.
		/// </summary>
		protected internal void VerifyXAdESSignature(int SigIndex, SignatureInfo NeoSig, SBASiCContainer.TElASiCXAdESSignatureEntry XadesSig)
		{
			SignedDocument self = this;
			self._stA = NeoSig;
			NeoSig._S8A();
			SBXMLAdESIntf.TElXAdESVerifier tElXAdESVerifier = (SBXMLAdESIntf.TElXAdESVerifier)XadesSig.XAdESProcessor;
			if (tElXAdESVerifier != null)
			{
				self.SetupXAdESVerifier(tElXAdESVerifier);
			}
			self._g8B();
			if (tElXAdESVerifier != null)
			{
				NeoSig._l7b = XAdESFormConverter._js(tElXAdESVerifier.XAdESForm);
			}
			NeoSig._doc = AlgorithmMapper._iCb(XadesSig.HashAlgorithm);
			self._6H(0, _4uc + ".BeforeValidateSignature.XMLVerifier", XadesSig.Verifier);
			self._6H(0, _4uc + ".BeforeValidateSignature.XAdESVerifier", tElXAdESVerifier);
			SBXMLSec.TElXMLKeyInfoX509Data tElXMLKeyInfoX509Data = null;
			SBX509.TElX509Certificate tElX509Certificate = null;
			// Scans KeyInfo for the first X509 data that yields a certificate: its Certificate if
			// set, else the first certificate of its first chain, else its first stored
			// certificate. The loop stops at that item. The last X509 data scanned stays in
			// tElXMLKeyInfoX509Data, whose CertStorage later goes to VerifyChain.
			int num = XadesSig.Verifier.Signature.KeyInfo.Count - 1;
			int num2 = 0;
			if (num2 <= num)
			{
				num++;
				do
				{
					if (XadesSig.Verifier.Signature.KeyInfo[num2] is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						tElXMLKeyInfoX509Data = (XadesSig.Verifier.Signature.KeyInfo[num2] as SBXMLSec.TElXMLKeyInfoX509Data);
						if (tElXMLKeyInfoX509Data.Certificate != null)
						{
							tElX509Certificate = tElXMLKeyInfoX509Data.Certificate;
						}
						else if (tElXMLKeyInfoX509Data.CertStorage != null && tElXMLKeyInfoX509Data.CertStorage.Count > 0)
						{
							if (tElXMLKeyInfoX509Data.CertStorage.ChainCount > 0)
							{
								tElX509Certificate = tElXMLKeyInfoX509Data.CertStorage[tElXMLKeyInfoX509Data.CertStorage.get_Chains(0)];
							}
							else
							{
								tElX509Certificate = tElXMLKeyInfoX509Data.CertStorage[0];
							}
						}
						if (tElX509Certificate != null)
						{
							int num3 = self._N9c.Count - 1;
							int num4 = 0;
							if (num4 <= num3)
							{
								num3++;
								do
								{
									if (self._N9c[num4].NativeCertificate.SameCertificate(tElX509Certificate))
									{
										NeoSig._Kn = num4;
										NeoSig._qcB = tElX509Certificate.SubjectRDN.SaveToDNString();
										break;
									}
									num4++;
								}
								while (num4 != num3);
							}
							break;
						}
					}
					num2++;
				}
				while (num2 != num);
			}
			self.SetSignatureSignerCertificate(NeoSig, tElX509Certificate);
			bool[] valid = ErrorUtils._TxB(true);
			bool[] protect = ErrorUtils._TxB(true);
			self._d6B(SigIndex, NeoSig._bT, NeoSig._7Yc, NeoSig._biB, tElX509Certificate != null, valid, protect);
			bool validateSignature = ErrorUtils._g1A(valid);
			bool validateChain = ErrorUtils._g1A(protect);
			if (!validateSignature)
			{
				if (tElX509Certificate == null)
				{
					NeoSig._tBB = 3;
					return;
				}
				NeoSig._tBB = 1;
				return;
			}
			else
			{
				NeoSig._tBB = self.ConvertSignatureValidity(XadesSig.Validity);
				if (tElXAdESVerifier != null)
				{
					self._6H(0, _4uc + ".AfterPrepareVerifier.XAdESVerifier", tElXAdESVerifier);
					if (NeoSig._tBB == 0)
					{
						self.ExtractXAdESInfo(tElXAdESVerifier, NeoSig);
						// When _TOB is set, a first VerifyXAdES pass with both flags false can
						// still lower a valid result to 2 before it is reported.
						if (NeoSig._TOB && !self.VerifyXAdES(tElXAdESVerifier, SigIndex, NeoSig, false, false))
						{
							NeoSig._tBB = 2;
						}
					}
				}
				else
				{
					self.ExtractXAdESInfo(tElXAdESVerifier, NeoSig);
				}
				// The result reported through _gjb is final; the checks below run only for a
				// result of 0.
				self._gjb(SigIndex, NeoSig._bT, NeoSig._7Yc, NeoSig._biB, NeoSig._tBB);
				if (NeoSig._tBB == 0)
				{
					if (NeoSig._TOB)
					{
						self._6H(0, _4uc + ".BeforeVerifyXAdES.XAdESVerifier", tElXAdESVerifier);
						// _g8B and _Eg bracket each of the two verification paths, with _Eg in
						// finally so it runs even when verification throws.
						self._g8B();
						try
						{
							self.VerifyXAdES(tElXAdESVerifier, SigIndex, NeoSig, validateChain, true);
						}
						finally
						{
							self._Eg();
						}
					}
					else if (validateChain)
					{
						self._g8B();
						try
						{
							if (tElXMLKeyInfoX509Data != null)
							{
								self.VerifyChain(SigIndex, NeoSig, tElX509Certificate, tElXMLKeyInfoX509Data.CertStorage);
							}
							else
							{
								self.VerifyChain(SigIndex, NeoSig, tElX509Certificate, null);
							}
						}
						finally
						{
							self._Eg();
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks a top-level ASiC timestamp; its form code is always 1 and its digest algorithm
		/// comes from the TSP info. Signature validity comes from FContainer.Validate, and any
		/// exception gives 4. The chain check uses a fresh validator seeded with the token's
		/// certificates, run at the token's time. With the chain check switched off, _2uA is set to
		/// 3 instead.
		/// </summary>
		protected internal void VerifyTimestampSignature(int SigIndex, SignatureInfo NeoSig, SBASiCContainer.TElASiCTimestamp TsoSig)
		{
			SignedDocument self = this;
			SBX509.TSBCertificateValidity tSBCertificateValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
			int reason = 0;
			self._stA = NeoSig;
			NeoSig._S8A();
			self._g8B();
			NeoSig._l7b = 1;
			NeoSig._doc = AlgorithmMapper._iCb(TsoSig.TSPInfo.HashAlgorithm);
			SBX509.TElX509Certificate tElX509Certificate = self.LookupSigningCertificate(TsoSig.TSPInfo.GetSignerID());
			bool[] valid = ErrorUtils._TxB(true);
			bool[] protect = ErrorUtils._TxB(true);
			self._d6B(SigIndex, TsoSig.TSPInfo.GetSignerIssuerRDN(), TsoSig.TSPInfo.GetSignerSerialNumber(), TsoSig.TSPInfo.GetSignerSubjectKeyIdentifier(), tElX509Certificate != null, valid, protect);
			bool validateSignature = ErrorUtils._g1A(valid);
			bool validateChain = ErrorUtils._g1A(protect);
			if (validateSignature)
			{
				try
				{
					SBASiCContainer.TSBASiCSignatureValidity validity = self.FContainer.Validate(TsoSig);
					NeoSig._tBB = self.ConvertSignatureValidity(validity);
				}
				catch (Exception)
				{
					NeoSig._tBB = 4;
				}
				self._gjb(SigIndex, TsoSig.TSPInfo.GetSignerIssuerRDN(), TsoSig.TSPInfo.GetSignerSerialNumber(), TsoSig.TSPInfo.GetSignerSubjectKeyIdentifier(), NeoSig._tBB);
			}
			if (validateChain)
			{
				SBCertValidator.TElX509CertificateValidator tElX509CertificateValidator = new SBCertValidator.TElX509CertificateValidator();
				try
				{
					self._g8B();
					self.ApplyCertValidatorSettings(tElX509CertificateValidator);
					self._j8b.Attach(tElX509CertificateValidator);
					tElX509CertificateValidator.LookupCRLByNameIfDPNotPresent = true;
					tElX509CertificateValidator.AddKnownCertificates(TsoSig.TSPInfo.Certificates);
					self._6H(0, _4uc + ".BeforeValidateTimestamp.Validator", tElX509CertificateValidator);
					if (tElX509Certificate != null)
					{
						tElX509CertificateValidator.Validate(tElX509Certificate, null, self._SvB, TsoSig.TSPInfo.Time, ref tSBCertificateValidity, ref reason);
					}
					else if (self._TTb != null)
					{
						tElX509Certificate = TsoSig.TSPInfo.GetSignerCertificate(self.FNativeKnownCertificates);
						if (tElX509Certificate != null)
						{
							tElX509CertificateValidator.Validate(tElX509Certificate, null, self._SvB, TsoSig.TSPInfo.Time, ref tSBCertificateValidity, ref reason);
						}
					}
					NeoSig._2uA = AlgorithmMapper.ConvertCertificateValidity(tSBCertificateValidity);
					NeoSig._3HB = AlgorithmMapper._Tib(reason);
					NeoSig._3h = tElX509CertificateValidator.InternalLogger.Log.Text;
				}
				finally
				{
					// Detach sits in finally so the validator leaves _j8b even when Validate
					// throws.
					self._j8b.Detach(tElX509CertificateValidator);
					object obj = tElX509CertificateValidator;
					ErrorUtils._0RA(ref obj);
					tElX509CertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
				}
				string signerName;
				if (tElX509Certificate != null)
				{
					signerName = tElX509Certificate.SubjectRDN.SaveToDNString();
				}
				else
				{
					signerName = "";
				}
				self._a1b(SigIndex, signerName, NeoSig._nsA, NeoSig._qYb);
				return;
			}
			NeoSig._2uA = 3;
		}

		/// <summary>
		/// Checks one CMS timestamp of a CAdES signature and reports it through
		/// DoTimestampValidationResult; the start handler can skip it entirely or skip only the
		/// chain. Signature validity is the first signer's converted result when Tsp.Validate
		/// succeeds, 2 when it fails but Info exists, and 4 without Info. Chain validity starts at
		/// 3 and changes only when the signer is found and the chain check is on; a missing signer
		/// sets reason 32.
		/// </summary>
		internal static void ValidateTimestampEntry(ref SignedDocument.ValidationState state, SBCMS.TElCMSTimestamp Tsp, int TimestampType)
		{
			SBX509.TSBCertificateValidity tSBCertificateValidity = default(SBX509.TSBCertificateValidity);
			int reason = 0;
			bool validateSignature = true;
			bool validateChain = true;
			state.Document.DoTimestampValidationStart(Tsp.Info, TimestampType, ref validateSignature, ref validateChain);
			if (!validateSignature)
			{
				return;
			}
			int signatureValidity;
			if (Tsp.Validate())
			{
				signatureValidity = state.Document.ConvertCAdESSignatureValidity(Tsp[0].Validate());
			}
			else if (Tsp.Info != null)
			{
				signatureValidity = 2;
			}
			else
			{
				signatureValidity = 4;
			}
			SBX509.TElX509Certificate tElX509Certificate = Tsp.Info != null ? state.Document.LookupSigningCertificate(Tsp.Info.GetSignerID()) : null;
			int chainValidity = 3;
			int chainReason = 0;
			string text = "";
			if (validateChain && tElX509Certificate != null)
			{
				SBCertValidator.TElX509CertificateValidator tElX509CertificateValidator = new SBCertValidator.TElX509CertificateValidator();
				try
				{
					state.Document._j8b.Attach(tElX509CertificateValidator);
					state.Document.ApplyCertValidatorSettings(tElX509CertificateValidator);
					tElX509CertificateValidator.LookupCRLByNameIfDPNotPresent = true;
					// The chain is checked at _eKc, with the token's own certificates as
					// additional input.
					tElX509CertificateValidator.Validate(tElX509Certificate, Tsp.Info.Certificates, state.Document._SvB, state.Document._eKc, ref tSBCertificateValidity, ref reason);
					chainValidity = AlgorithmMapper.ConvertCertificateValidity(tSBCertificateValidity);
					chainReason = AlgorithmMapper._Tib(reason);
					text = tElX509CertificateValidator.InternalLogger.Log.Text;
					state.Document._j8b.Detach(tElX509CertificateValidator);
				}
				finally
				{
					object obj = tElX509CertificateValidator;
					ErrorUtils._0RA(ref obj);
					tElX509CertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
				}
			}
			else if (tElX509Certificate == null)
			{
				chainReason = 32;
			}
			// A timestamp counts only when its signature is valid and its chain is valid or
			// unchecked. _UYc then keeps the earliest such time: when _YX is true for the stored
			// value the time is taken outright, otherwise only an earlier time replaces it. Tokens
			// at 10:00 then 09:00 leave 09:00.
			if (Tsp.Info != null && signatureValidity == 0 && (!validateChain || chainValidity == 0))
			{
				if (!ErrorUtils._YX(state.Signature._UYc))
				{
					if (SBDateUtils.__Global.DateTimeBefore(Tsp.Info.Time, state.Signature._UYc))
					{
						state.Signature._UYc = Tsp.Info.Time;
					}
				}
				else
				{
					state.Signature._UYc = Tsp.Info.Time;
				}
			}
			state.Document.DoTimestampValidationResult(Tsp.Info, signatureValidity, chainValidity, chainReason, text);
		}

		/// <summary>
		/// Appends every source string in order; an empty source leaves Destination unchanged, and
		/// nothing already in it is removed.
		/// </summary>
		protected internal void AddStrings(SBStringList.TElStringList Source, SBStringList.TElStringList Destination)
		{
			int num = Source.Count - 1;
			int num2 = 0;
			if (num2 <= num)
			{
				num++;
				do
				{
					Destination.Add(Source[num2]);
					num2++;
				}
				while (num2 != num);
			}
		}

		/// <summary>
		/// Handles UseUTF8Filenames itself, converting the flag to text through the host factory's
		/// _rsB; every other name goes to the base class.
		/// </summary>
		protected internal override string GetSetting(string name)
		{
			string result;
			if (ErrorUtils._akc(name, "UseUTF8Filenames"))
			{
				result = GetHostFactory()._rsB(Utf8FilenamesEnabled);
			}
			else
			{
				result = base.GetSetting(name);
			}
			return result;
		}

		/// <summary>
		/// Parses the value with the host factory's _Nd. The flag reaches a container only when
		/// PrepareContainer next builds one, so a change made while a document is open does not
		/// affect that document.
		/// </summary>
		protected internal override void SetSetting(string name, string value)
		{
			if (ErrorUtils._akc(name, "UseUTF8Filenames"))
			{
				Utf8FilenamesEnabled = GetHostFactory()._Nd(value);
				return;
			}
			base.SetSetting(name, value);
		}

		/// <summary>
		/// Starts with no container, extraction suspended so the zip callbacks leave entries alone
		/// until an extract method runs, UTF-8 filenames on, and an empty file list with _HJB set.
		/// </summary>
		public SignedDocument(object owner, object context) : base(owner, context)
		{
			FContainer = null;
			FDiskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			ExtractionFolder = "";
			ExtendedSignatureForm = false;
			IsEditing = false;
			ExtractionSuspended = true;
			UpdateMode = false;
			TempBuffer = new MemoryStream();
			ContainerStream = null;
			StreamExtractionPending = false;
			Utf8FilenamesEnabled = true;
			Files = new FileList2();
			Files._HJB = true;
		}

		/// <summary>
		/// Hands the disk adapter, buffer, file list and container to ErrorUtils._0RA, then lets
		/// the base class free its own resources.
		/// </summary>
		public override void FreeComponentResources()
		{
			object obj = FDiskAdapter;
			ErrorUtils._0RA(ref obj);
			FDiskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
			obj = TempBuffer;
			ErrorUtils._0RA(ref obj);
			TempBuffer = (MemoryStream)obj;
			obj = Files;
			ErrorUtils._0RA(ref obj);
			Files = (FileList2)obj;
			obj = FContainer;
			ErrorUtils._0RA(ref obj);
			FContainer = (SBASiCContainer.TElASiCContainer)obj;
			base.FreeComponentResources();
		}

		/// <summary>
		/// RegisterFactory and UnregisterFactory both pass the shared
		/// DocumentClassFactory.Instance.
		/// </summary>
		public static void RegisterFactory()
		{
			RegisterComponentFactory(SignedDocument.DocumentClassFactory.Instance);
		}

		public static void UnregisterFactory()
		{
			UnregisterComponentFactory(SignedDocument.DocumentClassFactory.Instance);
		}

		/// <summary>
		/// Loads the document for editing in a fixed order. OpenContainer assigns FContainer, which
		/// RefreshFiles and LoadSignatures read. ContainerLoaded is raised last so a listener sees
		/// the filled lists and can still cancel. IsEditing is set only when every step succeeds.
		/// Any failure closes the container unsaved and rethrows; BlackboxException passes out
		/// unchanged, and other exceptions go to ErrorLogger._5cb.
		/// </summary>
		public void BeginEdit()
		{
			SignedDocument self = this;
			if (self.IsEditing)
			{
				ErrorUtils._iGc(1048579, "The component is already in edit mode");
			}
			try
			{
				try
				{
					self._5e = ErrorUtils._G3b();
					self.OpenContainer();
					self.RefreshFiles();
					self.LoadSignatures();
					// Verification of every signature runs only when _BLA is set and at least one
					// signature was loaded.
					if (self._BLA && self._AYB.Count > 0)
					{
						self.VerifyAllSignatures();
					}
					self.RaiseContainerLoaded();
					self.IsEditing = true;
				}
				catch (Exception)
				{
					self.CloseContainer(false);
					throw;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger._5cb(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Needs an open container in edit mode. With saveChanges, the container is compressed to
		/// the configured output before closing. IsEditing is cleared and EndCallScope runs in
		/// finally, so a failed close still leaves the component out of edit mode.
		/// </summary>
		public void EndEdit(bool saveChanges)
		{
			SignedDocument self = this;
			if (self.FContainer == null)
			{
				ErrorUtils._iGc(1048579, "The document is not opened");
			}
			if (!self.IsEditing)
			{
				ErrorUtils._iGc(1048579, "The component is not in edit mode");
			}
			try
			{
				self._5e = ErrorUtils._G3b();
				if (saveChanges)
				{
					self._6H(0, _4uc + ".BeforeSign.ASiCContainer", self.FContainer);
					self.InternalCompressContainer(self.FContainer, self.UpdateMode);
				}
				try
				{
					self.CloseContainer(saveChanges);
				}
				finally
				{
					self.IsEditing = false;
					self.EndCallScope();
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger._5cb(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Verifies one list item by index after the open check; errors other than
		/// BlackboxException go to ErrorLogger._5cb.
		/// </summary>
		public void VerifySignatureAt(int index)
		{
			SignedDocument self = this;
			if (self.FContainer == null)
			{
				ErrorUtils._iGc(1048579, "The document is not opened");
			}
			try
			{
				self.ValidateSignatureEntry(index);
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger._5cb(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Extracts the single file entry at path into ExtractionFolder. ExtractionSuspended is
		/// cleared so the extraction callbacks act, then restored in finally. A directory entry and
		/// a path not found both give error 1048583.
		/// </summary>
		public void ExtractFile(string path)
		{
			if (this.FContainer == null)
			{
				ErrorUtils._iGc(1048579, "The document is not opened");
			}
			try
			{
				this.ExtractionSuspended = false;
				try
				{
					SBArcZip.TElZipArchiveDirectoryEntry tElZipArchiveDirectoryEntry = this.FContainer.Directory.EntryWithPath(path);
					if (tElZipArchiveDirectoryEntry != null)
					{
						if (tElZipArchiveDirectoryEntry.IsDirectory)
						{
							ErrorUtils._iGc(1048583, "The archive entry is a directory");
						}
						else
						{
							this.FContainer.Extract(tElZipArchiveDirectoryEntry, this.ExtractionFolder);
						}
					}
					else
					{
						ErrorUtils._iGc(1048583, "The specified file was not found in archive");
					}
				}
				finally
				{
					this.ExtractionSuspended = true;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger._5cb(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Extracts the files covered by signature index into ExtractionFolder. Only entries
		/// directly under the root are scanned. Directories and the entry named mimetype are
		/// skipped, and an entry is taken when its FileName appears in the signature's
		/// FSignedFiles.
		/// </summary>
		public void ExtractSignedFiles(int index)
		{
			SignedDocument self = this;
			if (self.FContainer == null)
			{
				ErrorUtils._iGc(1048579, "The document is not opened");
			}
			if (index < 0 || index >= self._AYB.Count)
			{
				ErrorUtils._8J(index, "Index out of bounds");
			}
			try
			{
				SignatureInfo info = self.GetSignatures()[index];
				self.ExtractionSuspended = false;
				try
				{
					int num = self.FContainer.Directory.EntriesCount - 1;
					int num2 = 0;
					if (num2 <= num)
					{
						num++;
						do
						{
							SBArcZip.TElZipArchiveDirectoryEntry tElZipArchiveDirectoryEntry = self.FContainer.Directory[num2];
							if (!tElZipArchiveDirectoryEntry.IsDirectory && !SBStrUtils.__Global.StringEquals(tElZipArchiveDirectoryEntry.FileName, "mimetype") && info.FSignedFiles.IndexOf(tElZipArchiveDirectoryEntry.FileName) >= 0)
							{
								self.FContainer.Extract(tElZipArchiveDirectoryEntry, self.ExtractionFolder);
							}
							num2++;
						}
						while (num2 != num);
					}
				}
				finally
				{
					self.ExtractionSuspended = true;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger._5cb(ex, "Operation failed");
			}
		}

		public SignatureList2 Signatures
		{
			get
			{
				SignedDocument self = this;
				return self.GetSignatures();
			}
		}

		public FileList2 FileCollection
		{
			get
			{
				SignedDocument self = this;
				return self.GetFiles();
			}
		}

		/// <summary>
		/// Every instance uses the one shared DocumentClassFactory.Instance, which GetSetting and
		/// SetSetting use for their value conversions.
		/// </summary>
		public override ComponentHost.ValueConverter GetHostFactory()
		{
			return DocumentClassFactory.Instance;
		}

		public static void RegisterComponentFactory(ComponentHost.ValueConverter factory)
		{
			ComponentBase.ComponentRegistry._jfb.Register();
		}

		public static void UnregisterComponentFactory(ComponentHost.ValueConverter factory)
		{
			ComponentBase.ComponentRegistry._jfb.Unregister();
		}

		/// <summary>
		/// Factory for this component: it creates SignedDocument instances and reports their type,
		/// and its single instance is built in the static constructor and exposed as Instance.
		/// </summary>
		public class DocumentClassFactory : ComponentBase.ComponentRegistry
		{
			public static readonly SignedDocument.DocumentClassFactory Instance;

			protected internal DocumentClassFactory() { }

			static DocumentClassFactory()
			{
				SignedDocument.DocumentClassFactory.Instance = new SignedDocument.DocumentClassFactory();
			}

			public override Type GetDocumentType()
			{
				return typeof(SignedDocument);
			}

			public override object CreateDocument(object owner, object context)
			{
				return new SignedDocument(owner, context);
			}

			public override void Register()
			{
				SignedDocument.RegisterComponentFactory(this);
			}

			public override void Unregister()
			{
				SignedDocument.UnregisterComponentFactory(this);
			}
		}

		/// <summary>
		/// Bundles the document and the SignatureInfo being verified so the static
		/// ValidateTimestampEntry, which takes it by ref, can call the document and update the
		/// signature.
		/// </summary>
		internal struct ValidationState
		{
			public SignedDocument Document;

			public SignatureInfo Signature;
		}
	}
}
