/*
 * Opens ZIP, self-extracting ZIP, TAR (plain, gzip or bzip2 compressed), standalone gzip and
 * standalone bzip2 archives through one set of open, list and extract calls, chosen by an integer
 * type code. Each open method calls CreateArchive to build a reader and hook its callbacks to the
 * handlers here, then fills items with one Jsz per entry. For ZIP and TAR, extraction is run by
 * the reader, which calls the start handlers to pick each entry's target path or stream and the
 * finished handlers to collect bytes, check signatures and report. Standalone gzip and bzip2 are
 * extracted directly in ExtractGZip and ExtractBZip2. Extract and ExtractAll store
 * extractionDirectory, extractionRoot and preservePaths, and the handlers read them while the
 * reader runs; the handlers also share extractionMode and bytesOutput. Each open method first
 * checks that no reader exists, and lp releases the reader and sets it back to null.
 */
using System;
using System.IO;

namespace velsaNo
{
	[aU("ArchiveReader", 8707, "")]
	public class JHd: za
	{
		/// <summary>
		/// Archive type codes taken by CreateArchive and the open methods; 7 builds a ZIP reader
		/// with self-extracting support, and any other unlisted value reaches the default branch of
		/// CreateArchive.
		/// </summary>
		private const int ArchiveZip = 1;
		private const int ArchiveGZip = 2;
		private const int ArchiveBZip2 = 3;
		private const int ArchiveTar = 4;
		private const int ArchiveTarGZip = 5;
		private const int ArchiveTarBZip2 = 6;
		private const int ArchiveSfx = 7;

		/// <summary>
		/// Values of extractionMode; every extraction switch sends any value other than 1 or 2 to
		/// its default branch, which writes to a file.
		/// </summary>
		private const int ExtractToFile = 0;
		private const int ExtractToStream = 1;
		private const int ExtractToBytes = 2;

		/// <summary>
		/// Values of signatureValidationResult; each signature check in ZipExtractionFinished first
		/// sets SignatureNotChecked, so after an entry with several signatures the field holds the
		/// outcome of the last one.
		/// </summary>
		private const int SignatureValid = 0;
		private const int SignatureNotChecked = 1;
		private const int SignatureInvalid = 2;
		private const int SignatureError = 4;

		/// <summary>
		/// Set only when the constructor's owner is a JHf; while it is null, every handler skips
		/// its callback, and the extract methods go ahead with the current mode and path.
		/// </summary>
		protected JHf events;
		/// <summary>
		/// The current reader, or null when nothing is open; its runtime type is chosen by
		/// CreateArchive and tested with is-checks in I, EQ and S.
		/// </summary>
		protected SBArcBase.TElBaseArchive archive;
		protected int archiveType;
		/// <summary>
		/// Stream made from the byte array given to X(int, Byte[]); lp releases it.
		/// </summary>
		protected Stream inputStream;
		/// <summary>
		/// Per-entry memory stream created when an entry is extracted in byte mode; the finished
		/// handlers copy it into outputBytes and release it.
		/// </summary>
		protected Stream bytesOutput;
		protected int extractionMode;
		/// <summary>
		/// One Jsz per archive entry, filled at open time; the extraction handlers look entries up
		/// in it by path, ignoring case.
		/// </summary>
		protected Jsa items;
		protected Stream outputStream;
		protected Byte[] outputBytes;
		protected String tempPath;
		protected Boolean overwrite;
		/// <summary>
		/// extractionDirectory, extractionRoot and preservePaths are written by Extract and
		/// ExtractAll before the reader runs, and read by the start handlers to build each entry's
		/// target path.
		/// </summary>
		protected String extractionDirectory;
		protected String extractionRoot;
		protected Boolean preservePaths;
		protected String password;
		/// <summary>
		/// Each own* list is created once in the constructor, and the matching unprefixed field
		/// points either at it or at null, as set by v and h.
		/// </summary>
		protected JJN ownDecryptionCertificates;
		protected JJN decryptionCertificates;
		protected JJN ownSigningCertificates;
		protected JJN signingCertificates;
		/// <summary>
		/// Copy of the signing certificate from the last signature that was validated, or null.
		/// </summary>
		protected JJP signerCertificate;
		protected String hashAlgorithm;
		protected int signatureValidationResult;
		protected String filenamesCharset;

		/// <summary>
		/// Resolves both paths to absolute form and checks, ignoring case, that path begins with
		/// the base directory plus a trailing separator. A null or empty directory means the
		/// working directory. Example: directory "out" and path "out/../etc/x" resolve to
		/// &lt;cwd&gt;/out/ and &lt;cwd&gt;/etc/x, so the result is false. A path equal to the
		/// directory itself also gives false, because it lacks the trailing separator.
		/// </summary>
		private static bool IsInsideDirectory(string directory, string path)
		{
			string basePath = Path.GetFullPath(String.IsNullOrEmpty(directory) ? "." : directory);
			string fullPath = Path.GetFullPath(path);
			// The added separator keeps a sibling such as "/out2/x" from matching the base "/out".
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				basePath += Path.DirectorySeparatorChar;
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Passes a typed field or local to aT.j as an object by ref and writes back whatever comes
		/// out, cast to T.
		/// </summary>
		private static void FreeObject<T>(ref T value) where T : class
		{
			object temp = value;
			aT.j(ref temp);
			value = (T)temp;
		}

		/// <summary>
		/// Closes any open reader first, then empties both owned certificate lists and releases the
		/// signer certificate. It restores type ZIP, file mode, SignatureNotChecked, empty strings
		/// and empty output bytes. outputStream is only set to null, because it comes in through n.
		/// preservePaths, extractionDirectory and extractionRoot are left unchanged.
		/// </summary>
		private void Reset()
		{
			if (archive != null)
				lp();
			ownDecryptionCertificates.Clear();
			ownSigningCertificates.Clear();
			FreeObject(ref signerCertificate);
			outputStream = null;
			archiveType = ArchiveZip;
			extractionMode = ExtractToFile;
			signatureValidationResult = SignatureNotChecked;
			password = "";
			hashAlgorithm = "";
			tempPath = "";
			outputBytes = SBUtils.__Global.EmptyArray();
			overwrite = false;
			filenamesCharset = "";
		}

		/// <summary>
		/// Builds the reader for the type code, hooks its callbacks to this object's handlers, then
		/// empties items. ZIP and SFX readers take the password as it is at creation time.
		/// FilenamesCharset is applied only when it is non-empty, otherwise the reader keeps its
		/// own default. The standalone bzip2 reader gets no charset at all.
		/// </summary>
		protected void CreateArchive(int type)
		{
			archiveType = 0;
			switch (type)
			{
				case ArchiveZip:
					// The ZIP reader starts with RestoreAttributes off; S("RestoreAttributes") can
					// turn it on while the reader is open.
					archive = new SBArcZip.TElZipReader((SBBaseClasses.TSBComponentBase)null);
					((SBArcZip.TElZipReader)archive).Password = password;
					((SBArcZip.TElZipReader)archive).OnExtractionStart += ZipExtractionStart;
					((SBArcZip.TElZipReader)archive).OnExtractionFinished += ZipExtractionFinished;
					((SBArcZip.TElZipReader)archive).OnProgress += ZipProgress;
					((SBArcZip.TElZipReader)archive).OnPasswordNeeded += ZipPasswordNeeded;
					((SBArcZip.TElZipReader)archive).OnPrivateKeyNeeded += ZipPrivateKeyNeeded;
					((SBArcZip.TElZipReader)archive).OnUserActionNeeded += ZipUserActionNeeded;
					((SBArcZip.TElZipReader)archive).RestoreAttributes = false;
					if (!SBStrUtils.__Global.StringIsEmpty(filenamesCharset))
					{
						((SBArcZip.TElZipReader)archive).FilenamesCharset = filenamesCharset;
					}
				break;
				// The SFX reader matches the ZIP one, but enables self-extracting support with a
				// stub named CONSOLE taken from resources, and leaves RestoreAttributes at the
				// reader's default.
				case ArchiveSfx:
					archive = new SBArcZip.TElZipReader((SBBaseClasses.TSBComponentBase)null);
					((SBArcZip.TElZipReader)archive).SFXEnabled = true;
					((SBArcZip.TElZipReader)archive).StubSource = SBArcZip.TSBZIPStubSource.ssResource;
					((SBArcZip.TElZipReader)archive).StubName = "CONSOLE";
					((SBArcZip.TElZipReader)archive).Password = password;
					((SBArcZip.TElZipReader)archive).OnExtractionStart += ZipExtractionStart;
					((SBArcZip.TElZipReader)archive).OnExtractionFinished += ZipExtractionFinished;
					((SBArcZip.TElZipReader)archive).OnProgress += ZipProgress;
					((SBArcZip.TElZipReader)archive).OnPasswordNeeded += ZipPasswordNeeded;
					((SBArcZip.TElZipReader)archive).OnPrivateKeyNeeded += ZipPrivateKeyNeeded;
					((SBArcZip.TElZipReader)archive).OnUserActionNeeded += ZipUserActionNeeded;
					if (!SBStrUtils.__Global.StringIsEmpty(filenamesCharset))
					{
						((SBArcZip.TElZipReader)archive).FilenamesCharset = filenamesCharset;
					}
				break;
				// The three TAR cases differ only in the compression method given to the TAR
				// reader: none, gzip or bzip2.
				case ArchiveTar:
					archive = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
					((SBArcTar.TElTarReader)archive).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmNone;
					((SBArcTar.TElTarReader)archive).OnExtractionStart += TarExtractionStart;
					((SBArcTar.TElTarReader)archive).OnExtractionFinished += TarExtractionFinished;
					((SBArcTar.TElTarReader)archive).OnProgress += TarProgress;
					((SBArcTar.TElTarReader)archive).OnUserActionNeeded += TarUserActionNeeded;
					if (!SBStrUtils.__Global.StringIsEmpty(filenamesCharset))
					{
						((SBArcTar.TElTarReader)archive).FilenamesCharset = filenamesCharset;
					}
				break;
				case ArchiveTarGZip:
					archive = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
					((SBArcTar.TElTarReader)archive).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmGZip;
					((SBArcTar.TElTarReader)archive).OnExtractionStart += TarExtractionStart;
					((SBArcTar.TElTarReader)archive).OnExtractionFinished += TarExtractionFinished;
					((SBArcTar.TElTarReader)archive).OnProgress += TarProgress;
					((SBArcTar.TElTarReader)archive).OnUserActionNeeded += TarUserActionNeeded;
					if (!SBStrUtils.__Global.StringIsEmpty(filenamesCharset))
					{
						((SBArcTar.TElTarReader)archive).FilenamesCharset = filenamesCharset;
					}
				break;
				case ArchiveTarBZip2:
					archive = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
					((SBArcTar.TElTarReader)archive).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmBZip2;
					((SBArcTar.TElTarReader)archive).OnExtractionStart += TarExtractionStart;
					((SBArcTar.TElTarReader)archive).OnExtractionFinished += TarExtractionFinished;
					((SBArcTar.TElTarReader)archive).OnProgress += TarProgress;
					((SBArcTar.TElTarReader)archive).OnUserActionNeeded += TarUserActionNeeded;
					if (!SBStrUtils.__Global.StringIsEmpty(filenamesCharset))
					{
						((SBArcTar.TElTarReader)archive).FilenamesCharset = filenamesCharset;
					}
				break;
				// Standalone gzip and bzip2 readers have no per-entry start or finish callbacks,
				// so ExtractGZip and ExtractBZip2 drive their extraction.
				case ArchiveGZip:
					archive = new SBArcGZip.TElGZipReader((SBBaseClasses.TSBComponentBase)null);
					((SBArcGZip.TElGZipReader)archive).OnProgress += GZipProgress;
					((SBArcGZip.TElGZipReader)archive).OnUserActionNeeded += GZipUserActionNeeded;
					if (!SBStrUtils.__Global.StringIsEmpty(filenamesCharset))
					{
						((SBArcGZip.TElGZipReader)archive).FilenamesCharset = filenamesCharset;
					}
				break;
				case ArchiveBZip2:
					archive = new SBArcBZip2.TElBZip2Reader((SBBaseClasses.TSBComponentBase)null);
					((SBArcBZip2.TElBZip2Reader)archive).OnProgress += BZip2Progress;
					((SBArcBZip2.TElBZip2Reader)archive).OnUserActionNeeded += BZip2UserActionNeeded;
				break;
				default:
					aT.Ed(40894467, "Unsupported archive type");
				break;
			}
			// Assigned after the reader is built, so archiveType matches the reader's type for the
			// casts in the open and extract switches.
			archiveType = type;
			// items.J is set to true around Clear and reset to false in finally; every place in
			// this class that fills or empties items uses the same bracket.
			items.J = true;
			try
			{
				items.Clear();
			}
			finally
			{
				items.J = false;
			}
		}

		/// <summary>
		/// Walks the ZIP directory tree depth-first and adds each child in order, a directory
		/// before its contents, recursing into every child that is a directory. Example: entries a/
		/// and a/b.txt give items [a/, a/b.txt]. The local item is passed to FreeObject in finally
		/// even after a successful Add.
		/// </summary>
		protected void AddZipEntries(SBArcZip.TElZipArchiveDirectoryEntry directory)
		{
			int last = directory.EntriesCount - 1;
			for (int index = 0; index <= last; index++)
			{
				Jsz item = new Jsz();
				try
				{
					item.e(directory[index]);
					// w_ = 4 is the value the extraction handlers test to choose the starting skip
					// value (false) for an entry.
					item.w_ = 4;
					item.flx = true;
					items.Add(item);
				}
				finally
				{
					FreeObject(ref item);
				}
				if (directory[index].IsDirectory)
					AddZipEntries(directory[index]);
			}
		}

		/// <summary>
		/// Same depth-first walk as AddZipEntries, for TAR entries, filling each item through
		/// Jsz.s.
		/// </summary>
		protected void AddTarEntries(SBArcTar.TElTarArchiveDirectoryEntry directory)
		{
			int last = directory.EntriesCount - 1;
			for (int index = 0; index <= last; index++)
			{
				Jsz item = new Jsz();
				try
				{
					item.s(directory[index]);
					item.w_ = 4;
					item.flx = true;
					items.Add(item);
				}
				finally
				{
					FreeObject(ref item);
				}
				if (directory[index].IsDirectory)
					AddTarEntries(directory[index]);
			}
		}

		/// <summary>
		/// A gzip stream gives at most one item, built from the reader's header attributes; when
		/// Attributes is null, the invalid-archive error call is made instead.
		/// </summary>
		protected void AddGZipEntry(SBArcGZip.TElGZipReader reader)
		{
			if (reader.Attributes != null)
			{
				Jsz item = new Jsz();
				try
				{
					item.M(reader.Attributes);
					item.w_ = 4;
					item.flx = true;
					items.Add(item);
				}
				finally
				{
					FreeObject(ref item);
				}
			}
			else
				aT.Ed(40894477, "Invalid archive");
		}

		/// <summary>
		/// The single bzip2 item is named from the last path component of fileName; the stream and
		/// byte opens pass an empty name.
		/// </summary>
		protected void AddBZip2Entry(SBArcBZip2.TElBZip2Reader reader, string fileName)
		{
			Jsz item = new Jsz();
			try
			{
				item.L(reader, SBStrUtils.__Global.PathLastComponent(fileName));
				item.w_ = 4;
				item.flx = true;
				items.Add(item);
			}
			finally
			{
				FreeObject(ref item);
			}
		}

		/// <summary>
		/// Extracts the one gzip item. The target is fileName unless the item has its own path from
		/// Ja. With events set, FireBeforeExtractFile gets the mode, path and skip flag in
		/// one-element arrays and can change all three. The mode it returns is stored in
		/// extractionMode and stays there for later calls.
		/// </summary>
		protected void ExtractGZip(Jsz item, string fileName)
		{
			string target;
			if (SBStrUtils.__Global.StringIsEmpty(item.Ja()))
				target = fileName;
			else
				target = item.Ja();
			bool extract;
			if (events != null)
			{
				bool[] skip;
				if (item.w_ == 4)
					skip = aT.qg(false);
				else
					skip = aT.qg(true);
				// The starting mode comes from the item's k field, not from the current
				// extractionMode.
				int[] mode = aT.z(item.k);
				string[] paths = aT.qF(target);
				events.FireBeforeExtractFile(item.JS(), item.JT(), mode, paths, skip);
				extractionMode = aT.qa(mode);
				target = aT.qR(paths);
				extract = !aT.qm(skip);
			}
			else
				extract = true;
			if (extract)
			{
				// File mode splits the target into folder and file name for the reader. Stream
				// mode writes to the stream set through n. Byte mode extracts into a temporary
				// memory stream and replaces outputBytes with its contents.
				switch (extractionMode)
				{
					case ExtractToStream:
						{
							if (outputStream == null)
								aT.Ed(1048578, "Neither output filename nor output stream have been provided");
							((SBArcGZip.TElGZipReader)archive).Extract(outputStream);
						}
					break;
					case ExtractToBytes:
						{
							Stream buffer = new MemoryStream();
							try
							{
								((SBArcGZip.TElGZipReader)archive).Extract(buffer);
								outputBytes = SBStreams.__Global.StreamReadAll(buffer);
							}
							finally
							{
								FreeObject(ref buffer);
							}
						}
					break;
					default:
						{
							((SBArcGZip.TElGZipReader)archive).Extract(SBStrUtils.__Global.PathCutLastComponent(target), SBStrUtils.__Global.PathLastComponent(target));
						}
					break;
				}
				if (events != null)
					events.FireAfterExtractFile(item.JS(), item.JT(), extractionMode);
			}
		}

		/// <summary>
		/// Same flow as ExtractGZip; the one difference is that in file mode the whole target path
		/// is given to the reader.
		/// </summary>
		protected void ExtractBZip2(Jsz item, string fileName)
		{
			string target;
			if (SBStrUtils.__Global.StringIsEmpty(item.Ja()))
				target = fileName;
			else
				target = item.Ja();
			bool extract;
			if (events != null)
			{
				bool[] skip;
				if (item.w_ == 4)
					skip = aT.qg(false);
				else
					skip = aT.qg(true);
				int[] mode = aT.z(item.k);
				string[] paths = aT.qF(target);
				events.FireBeforeExtractFile(item.JS(), item.JT(), mode, paths, skip);
				extractionMode = aT.qa(mode);
				target = aT.qR(paths);
				extract = !aT.qm(skip);
			}
			else
				extract = true;
			if (extract)
			{
				switch (extractionMode)
				{
					case ExtractToStream:
						{
							if (outputStream == null)
								aT.Ed(1048578, "Neither output filename nor output stream have been provided");
							((SBArcBZip2.TElBZip2Reader)archive).Extract(outputStream);
						}
					break;
					case ExtractToBytes:
						{
							Stream buffer = new MemoryStream();
							try
							{
								((SBArcBZip2.TElBZip2Reader)archive).Extract(buffer);
								outputBytes = SBStreams.__Global.StreamReadAll(buffer);
							}
							finally
							{
								FreeObject(ref buffer);
							}
						}
					break;
					default:
						{
							((SBArcBZip2.TElBZip2Reader)archive).Extract(target);
						}
					break;
				}
				if (events != null)
					events.FireAfterExtractFile(item.JS(), item.JT(), extractionMode);
			}
		}

		/// <summary>
		/// Called by the ZIP reader for each entry before extraction; it decides extract and sets
		/// either the entry's ExtractionPath or its ExtractionStream. Directories pass with extract
		/// true and nothing assigned. A file entry with no matching item in items is skipped.
		/// </summary>
		protected void ZipExtractionStart(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool extract)
		{
			extract = true;
			if (entry.IsDirectory)
				return;
			Jsz item = null;
			int last = items.get_Count() - 1;
			for (int index = 0; index <= last; index++)
			{
				if (SBStrUtils.__Global.StringEquals(items.ku(index).JS(), entry.Path, true))
				{
					item = items.ku(index);
					break;
				}
			}
			if (item == null)
			{
				extract = false;
				return;
			}
			string path;
			// With no explicit item path, the target is built from the settings stored by Extract
			// or ExtractAll. With preservePaths, the whole entry path goes under
			// extractionDirectory. Without a root, only the file name is used. With a root, the
			// first rootLength characters are cut from the entry path: a cut root "docs/" (5
			// characters) turns "docs/img/a.png" into "img/a.png".
			if (SBStrUtils.__Global.StringIsEmpty(item.Ja()))
			{
				if (preservePaths)
					path = SBStrUtils.__Global.PathConcatenate(extractionDirectory, entry.Path);
				else
					if (SBStrUtils.__Global.StringIsEmpty(extractionRoot))
						path = SBStrUtils.__Global.PathConcatenate(extractionDirectory, SBStrUtils.__Global.ZipPathLastComponent(entry.Path));
					else
					{
						string root = SBStrUtils.__Global.ZipPathCutLastComponent(extractionRoot);
						int rootLength;
						if (root != null)
							rootLength = root.Length;
						else
							rootLength = 0;
						path = SBStrUtils.__Global.PathConcatenate(extractionDirectory, SBStrUtils.__Global.StringRemove(entry.Path, 0, rootLength));
					}
				// A built path that resolves outside extractionDirectory, for example through ".."
				// segments in the entry name, makes the entry skipped.
				if (!IsInsideDirectory(extractionDirectory, path))
				{
					extract = false;
					return;
				}
			}
			else
				path = item.Ja();
			// The event can rewrite the path, change the mode or set skip, and its results replace
			// the local values.
			if (events != null)
			{
				bool[] skip;
				if (item.w_ == 4)
					skip = aT.qg(false);
				else
					skip = aT.qg(true);
				int[] mode = aT.z(item.k);
				string[] paths = aT.qF(path);
				events.FireBeforeExtractFile(item.JS(), item.JT(), mode, paths, skip);
				extractionMode = aT.qa(mode);
				path = aT.qR(paths);
				extract = !aT.qm(skip);
			}
			if (extract)
			{
				// In file mode an existing file is deleted first when overwrite is on, otherwise
				// the entry is skipped. A missing parent folder is created, and when that returns
				// 0 and RestoreAttributes is on, the parent entry's attributes are applied to the
				// new folder.
				if (extractionMode == ExtractToFile)
				{
					if (File.Exists(path))
						if (overwrite)
							File.Delete(path);
						else
						{
							extract = false;
							return;
						}
					SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
					try
					{
						string directory = SBStrUtils.__Global.PathCutLastComponent(path);
						if (!adapter.DirectoryExists(directory))
						{
							int error = adapter.DirectoryMake(directory);
							if (error == 0 && entry.Parent != null && entry.Parent.IsDirectory && ((SBArcZip.TElZipReader)archive).RestoreAttributes)
								((SBArcZip.TElZipReader)archive).SetEntryAttributes(entry.Parent, directory);
						}
					}
					finally
					{
						FreeObject(ref adapter);
					}
				}
				// Both targets are cleared before one is set, so a path or stream left on the
				// entry from an earlier pass cannot mix with the chosen mode.
				entry.ExtractionPath = "";
				entry.ExtractionStream = null;
				switch (extractionMode)
				{
					case ExtractToStream:
						{
							if (outputStream == null)
								aT.Ed(1048578, "Neither output filename nor output stream have been provided");
							entry.ExtractionStream = outputStream;
						}
					break;
					case ExtractToBytes:
						{
							// A new memory stream is made for each entry and turned into
							// outputBytes when the entry finishes, so with several entries in byte
							// mode outputBytes ends up holding the last one.
							bytesOutput = new MemoryStream();
							entry.ExtractionStream = bytesOutput;
						}
					break;
					default:
						{
							entry.ExtractionPath = path;
						}
					break;
				}
			}
		}

		/// <summary>
		/// Runs after each extracted ZIP entry and ignores directories. It moves any pending byte
		/// buffer into outputBytes and releases it, checks each signature in order, then raises
		/// FireAfterExtractFile for the first item whose path matches, ignoring case.
		/// </summary>
		protected void ZipExtractionFinished(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry)
		{
			if (entry.IsDirectory)
				return;
			if (bytesOutput != null)
			{
				outputBytes = SBStreams.__Global.StreamReadAll(bytesOutput);
				FreeObject(ref bytesOutput);
				bytesOutput = null;
			}
			if (entry.Signed)
			{
				int last = entry.SignatureCount - 1;
				for (int index = 0; index <= last; index++)
				{
					signatureValidationResult = SignatureNotChecked;
					FreeObject(ref signerCertificate);
					SBArcZip.TElZipStrongEncryptionSignatureInfo signature = entry.get_Signatures(index);
					// For each signature the hash name is recorded, and FireSignatureFound can
					// clear the validate flag. When validation is skipped, the status stays
					// SignatureNotChecked and signerCertificate stays null.
					hashAlgorithm = JfV.kU((int)signature.HashAlgorithm);
					bool validate = true;
					if (events != null)
					{
						bool[] validateFlag = aT.qg(true);
						bool[] reservedFlag = aT.qg(true);
						events.FireSignatureFound(signature.Issuer.SaveToDNString(), signature.SerialNumber, aT.P(), signature.SigningCertificate != null, validateFlag, reservedFlag);
						validate = aT.qm(validateFlag);
					}
					JfM.f(ownSigningCertificates, ((SBArcZip.TElZipReader)archive).SigningCertificates, true);
					if (validate)
					{
						try
						{
							// A false result gives SignatureInvalid, and any exception gives
							// SignatureError instead of leaving the handler. The signer
							// certificate is copied only when ValidateSignature returned without
							// throwing and the signature carries a certificate.
							if (((SBArcZip.TElZipReader)archive).ValidateSignature(entry, index))
								signatureValidationResult = SignatureValid;
							else
								signatureValidationResult = SignatureInvalid;
							if (signature.SigningCertificate != null)
							{
								signerCertificate = new JJP();
								signature.SigningCertificate.Clone((SBX509.TElX509Certificate)signerCertificate.sT(), false);
							}
						}
						catch (Exception)
						{
							signatureValidationResult = SignatureError;
						}
					}
				}
			}
			if (events != null)
			{
				int last = items.get_Count() - 1;
				for (int index = 0; index <= last; index++)
				{
					if (SBStrUtils.__Global.StringEquals(items.ku(index).JS(), entry.Path, true))
					{
						events.FireAfterExtractFile(entry.Path, items.ku(index).JT(), extractionMode);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Forwards progress and lets the handler set cancel; with no events, the reader's cancel
		/// value is left as it was.
		/// </summary>
		protected void ZipProgress(object sender, long total, long processed, long overallTotal, long overallProcessed, ref bool cancel)
		{
			if (events != null)
			{
				bool[] flag = aT.qg(cancel);
				events.FireProgress(total, processed, overallTotal, overallProcessed, flag);
				cancel = aT.qm(flag);
			}
		}

		/// <summary>
		/// Raises FireDecryptionPasswordNeeded with the entry path, or "" when the entry is not a
		/// ZIP directory entry. password is read after the event, so a value stored there during
		/// the event is what the reader receives, and result is the negation of the flag as it
		/// stands after the event. With no events, entryPassword and result are left as they were.
		/// </summary>
		protected void ZipPasswordNeeded(object sender, object entry, ref string entryPassword, ref bool result)
		{
			if (events != null)
			{
				string path;
				if (entry is SBArcZip.TElZipArchiveDirectoryEntry)
					path = ((SBArcZip.TElZipArchiveDirectoryEntry)entry).Path;
				else
					path = "";
				bool[] flag = aT.qg(result);
				events.FireDecryptionPasswordNeeded(path, flag);
				entryPassword = password;
				result = !aT.qm(flag);
			}
		}

		/// <summary>
		/// For each recipient id in order, reports whether any owned decryption certificate has the
		/// same ZIP identifier, then copies the first match into the reader's certificate and
		/// returns. Later recipients are then neither reported nor tried. Example: ids [A, B] with
		/// a match only for B reports A as not found, then B as found, and copies B's certificate.
		/// Only ownDecryptionCertificates is searched, and nothing runs when events is null.
		/// </summary>
		protected void ZipPrivateKeyNeeded(object sender, object entry, SBLists.TElByteArrayList recipientIds, SBX509.TElX509Certificate certificate)
		{
			if (events != null)
			{
				int lastRecipient = recipientIds.Count - 1;
				for (int recipient = 0; recipient <= lastRecipient; recipient++)
				{
					bool found = false;
					int lastCertificate = ownDecryptionCertificates.get_Count() - 1;
					for (int index = 0; index <= lastCertificate; index++)
					{
						if (SBBufferUtils.__Global.CompareMem(ownDecryptionCertificates.L(index).sT().GetZIPCertIdentifier(), recipientIds[recipient]))
						{
							found = true;
							break;
						}
					}
					events.FireRecipientFound(SBBufferUtils.__Global.BinaryToString(recipientIds[recipient]), found);
					lastCertificate = ownDecryptionCertificates.get_Count() - 1;
					for (int index = 0; index <= lastCertificate; index++)
					{
						if (SBBufferUtils.__Global.CompareMem(ownDecryptionCertificates.L(index).sT().GetZIPCertIdentifier(), recipientIds[recipient]))
						{
							ownDecryptionCertificates.L(index).sT().Clone(certificate, true);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// The proposed action starts from a value computed from overwrite by JsX.M, and the
		/// handler's answer is passed back through JsX.s; the TAR, gzip and bzip2 handlers use
		/// JsX.X, JsX.Y and JsX.I for that last step.
		/// </summary>
		protected void ZipUserActionNeeded(object sender, int actionType, string details, SBArcZip.TElZipArchiveDirectoryEntry entry, string fileName, ref int userAction)
		{
			if (events != null)
			{
				int[] action = aT.z(JsX.M(overwrite));
				string path;
				if (entry != null)
					path = entry.Path;
				else
					path = "";
				events.FireActionNeeded(actionType, path, fileName, details, action);
				userAction = JsX.s(aT.qa(action));
			}
		}

		/// <summary>
		/// Uses the same path rules, containment check and event as ZipExtractionStart. In file
		/// mode, an existing file with overwrite off makes the method return with extract still
		/// true and no path or stream assigned here. Nothing is deleted, and the parent folder is
		/// created without restoring attributes.
		/// </summary>
		protected void TarExtractionStart(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry, ref bool extract)
		{
			extract = true;
			if (entry.IsDirectory)
				return;
			Jsz item = null;
			int last = items.get_Count() - 1;
			for (int index = 0; index <= last; index++)
			{
				if (SBStrUtils.__Global.StringEquals(items.ku(index).JS(), entry.Path, true))
				{
					item = items.ku(index);
					break;
				}
			}
			if (item == null)
			{
				extract = false;
				return;
			}
			string path;
			if (SBStrUtils.__Global.StringIsEmpty(item.Ja()))
			{
				if (preservePaths)
					path = SBStrUtils.__Global.PathConcatenate(extractionDirectory, entry.Path);
				else
					if (SBStrUtils.__Global.StringIsEmpty(extractionRoot))
						path = SBStrUtils.__Global.PathConcatenate(extractionDirectory, SBStrUtils.__Global.ZipPathLastComponent(entry.Path));
					else
					{
						string root = SBStrUtils.__Global.ZipPathCutLastComponent(extractionRoot);
						int rootLength;
						if (root != null)
							rootLength = root.Length;
						else
							rootLength = 0;
						path = SBStrUtils.__Global.PathConcatenate(extractionDirectory, SBStrUtils.__Global.StringRemove(entry.Path, 0, rootLength));
					}
				if (!IsInsideDirectory(extractionDirectory, path))
				{
					extract = false;
					return;
				}
			}
			else
				path = item.Ja();
			if (events != null)
			{
				bool[] skip;
				if (item.w_ == 4)
					skip = aT.qg(false);
				else
					skip = aT.qg(true);
				int[] mode = aT.z(item.k);
				string[] paths = aT.qF(path);
				events.FireBeforeExtractFile(item.JS(), item.JT(), mode, paths, skip);
				extractionMode = aT.qa(mode);
				path = aT.qR(paths);
				extract = !aT.qm(skip);
			}
			if (extract)
			{
				if (extractionMode == ExtractToFile)
				{
					if (File.Exists(path) && !overwrite)
						return;
					SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
					try
					{
						if (!adapter.DirectoryExists(SBStrUtils.__Global.PathCutLastComponent(path)))
							adapter.DirectoryMake(SBStrUtils.__Global.PathCutLastComponent(path));
					}
					finally
					{
						FreeObject(ref adapter);
					}
				}
				entry.ExtractionPath = "";
				entry.ExtractionStream = null;
				switch (extractionMode)
				{
					case ExtractToStream:
						{
							if (outputStream == null)
								aT.Ed(1048578, "Neither output filename nor output stream have been provided");
							entry.ExtractionStream = outputStream;
						}
					break;
					case ExtractToBytes:
						{
							bytesOutput = new MemoryStream();
							entry.ExtractionStream = bytesOutput;
						}
					break;
					default:
						{
							entry.ExtractionPath = path;
						}
					break;
				}
			}
		}

		/// <summary>
		/// Same as ZipExtractionFinished but without any signature handling.
		/// </summary>
		protected void TarExtractionFinished(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry)
		{
			if (entry.IsDirectory)
				return;
			if (bytesOutput != null)
			{
				outputBytes = SBStreams.__Global.StreamReadAll(bytesOutput);
				FreeObject(ref bytesOutput);
				bytesOutput = null;
			}
			if (events != null)
			{
				int last = items.get_Count() - 1;
				for (int index = 0; index <= last; index++)
				{
					if (SBStrUtils.__Global.StringEquals(items.ku(index).JS(), entry.Path, true))
					{
						events.FireAfterExtractFile(entry.Path, items.ku(index).JT(), extractionMode);
						break;
					}
				}
			}
		}

		protected void TarProgress(object sender, long total, long processed, long overallTotal, long overallProcessed, ref bool cancel)
		{
			if (events != null)
			{
				bool[] flag = aT.qg(cancel);
				events.FireProgress(total, processed, overallTotal, overallProcessed, flag);
				cancel = aT.qm(flag);
			}
		}

		/// <summary>
		/// The entry arrives as an object; its path is used only when it is a TAR directory entry,
		/// otherwise "" is sent.
		/// </summary>
		protected void TarUserActionNeeded(object sender, int actionType, string details, object entry, string fileName, ref int userAction)
		{
			if (events != null)
			{
				int[] action = aT.z(JsX.M(overwrite));
				string path;
				if (entry is SBArcTar.TElTarArchiveDirectoryEntry)
					path = ((SBArcTar.TElTarArchiveDirectoryEntry)entry).Path;
				else
					path = "";
				events.FireActionNeeded(actionType, path, fileName, details, action);
				userAction = JsX.X(aT.qa(action));
			}
		}

		/// <summary>
		/// gzip reports one stream, so its total and processed counts are passed as both the item
		/// and the overall figures.
		/// </summary>
		protected void GZipProgress(object sender, long total, long processed, ref bool cancel)
		{
			if (events != null)
			{
				bool[] flag = aT.qg(cancel);
				events.FireProgress(total, processed, total, processed, flag);
				cancel = aT.qm(flag);
			}
		}

		/// <summary>
		/// No entry object is available here, so the path sent to FireActionNeeded is "".
		/// </summary>
		protected void GZipUserActionNeeded(object sender, int actionType, string details, string fileName, ref int userAction)
		{
			if (events != null)
			{
				int[] action = aT.z(JsX.M(overwrite));
				events.FireActionNeeded(actionType, "", fileName, details, action);
				userAction = JsX.Y(aT.qa(action));
			}
		}

		/// <summary>
		/// Same as GZipProgress: the single-stream counts are passed twice.
		/// </summary>
		protected void BZip2Progress(object sender, long total, long processed, ref bool cancel)
		{
			if (events != null)
			{
				bool[] flag = aT.qg(cancel);
				events.FireProgress(total, processed, total, processed, flag);
				cancel = aT.qm(flag);
			}
		}

		protected void BZip2UserActionNeeded(object sender, int actionType, string details, string fileName, ref int userAction)
		{
			if (events != null)
			{
				int[] action = aT.z(JsX.M(overwrite));
				events.FireActionNeeded(actionType, "", fileName, details, action);
				userAction = JsX.I(aT.qa(action));
			}
		}

		/// <summary>
		/// Type code from the last CreateArchive, or 1 after Reset; lp does not change it.
		/// </summary>
		public int o()
		{
			int result = 0;
			result = archiveType;
			return result;
		}

		/// <summary>
		/// True only when a reader exists and its Opened is true; a reader of none of the four
		/// checked types gives false.
		/// </summary>
		public bool I()
		{
			bool result = false;
			if (archive != null)
			{
				if (archive is SBArcZip.TElZipReader)
					result = ((SBArcZip.TElZipReader)archive).Opened;
				else
					if (archive is SBArcTar.TElTarReader)
						result = ((SBArcTar.TElTarReader)archive).Opened;
					else
						if (archive is SBArcBZip2.TElBZip2Reader)
							result = ((SBArcBZip2.TElBZip2Reader)archive).Opened;
						else
							if (archive is SBArcGZip.TElGZipReader)
								result = ((SBArcGZip.TElGZipReader)archive).Opened;
			}
			return result;
		}

		public Jsa j()
		{
			Jsa result = null;
			result = items;
			return result;
		}

		/// <summary>
		/// Stream used in stream mode; it is held by reference, and lp and Reset never release it.
		/// </summary>
		public Stream q()
		{
			Stream result = null;
			result = outputStream;
			return result;
		}

		public void n(Stream stream)
		{
			outputStream = stream;
		}

		/// <summary>
		/// Returns the stored array itself, while X stores a copy of the caller's array.
		/// </summary>
		public Byte[] h()
		{
			Byte[] result = null;
			result = outputBytes;
			return result;
		}

		public void X(Byte[] bytes)
		{
			outputBytes = SBBufferUtils.__Global.CloneArray(bytes);
		}

		public bool M()
		{
			bool result = false;
			result = overwrite;
			return result;
		}

		public void R(bool value)
		{
			overwrite = value;
		}

		/// <summary>
		/// The password is read when a ZIP or SFX reader is created and again at every password
		/// request.
		/// </summary>
		public string G()
		{
			string result = null;
			result = password;
			return result;
		}

		public void Y(string value)
		{
			password = value;
		}

		public JJN a()
		{
			JJN result = null;
			result = decryptionCertificates;
			return result;
		}

		/// <summary>
		/// Does nothing when given the current list or the owned list. Otherwise, when zq.ka
		/// returns true, the argument goes to ownDecryptionCertificates.Ep and
		/// decryptionCertificates points at the owned list. When it returns false, the owned list
		/// is emptied and the field becomes null.
		/// </summary>
		public void v(JJN certificates)
		{
			if (!Object.ReferenceEquals(certificates, decryptionCertificates) && !Object.ReferenceEquals(certificates, ownDecryptionCertificates))
				if (zq.ka(certificates))
				{
					ownDecryptionCertificates.Ep((ac)certificates);
					decryptionCertificates = ownDecryptionCertificates;
				}
				else
				{
					ownDecryptionCertificates.Clear();
					decryptionCertificates = null;
				}
		}

		public JJN X()
		{
			JJN result = null;
			result = signingCertificates;
			return result;
		}

		/// <summary>
		/// Same pattern as v for signing certificates, but the first check compares only against
		/// signingCertificates.
		/// </summary>
		public void h(JJN certificates)
		{
			if (!Object.ReferenceEquals(certificates, signingCertificates))
				if (zq.ka(certificates))
				{
					ownSigningCertificates.Ep((ac)certificates);
					signingCertificates = ownSigningCertificates;
				}
				else
				{
					ownSigningCertificates.Clear();
					signingCertificates = null;
				}
		}

		public JJP R()
		{
			JJP result = null;
			result = signerCertificate;
			return result;
		}

		public string w()
		{
			string result = null;
			result = hashAlgorithm;
			return result;
		}

		/// <summary>
		/// Result of the last signature check; SignatureNotChecked when none was validated since
		/// the last reset of that value.
		/// </summary>
		public int b()
		{
			int result = 0;
			result = signatureValidationResult;
			return result;
		}

		/// <summary>
		/// Named-setting getter. TempPath comes from its field. RestoreAttributes comes from an
		/// open ZIP reader, or false otherwise. FilenamesCharset comes from the current ZIP, TAR or
		/// gzip reader, falling back to the stored field for bzip2 or when no reader exists. Any
		/// other name goes to the base.
		/// </summary>
		protected override string EQ(string name)
		{
			string result = null;
			if (aT.EW(name, "TempPath"))
				result = xT().xA(tempPath);
			else
				if (aT.EW(name, "RestoreAttributes"))
					if (archive is SBArcZip.TElZipReader)
						result = xT().xA(((SBArcZip.TElZipReader)archive).RestoreAttributes);
					else
						result = xT().xA(false);
				else
					if (aT.EW(name, "FilenamesCharset"))
						if (archive is SBArcZip.TElZipReader)
							result = ((SBArcZip.TElZipReader)archive).FilenamesCharset;
						else
							if (archive is SBArcTar.TElTarReader)
								result = ((SBArcTar.TElTarReader)archive).FilenamesCharset;
							else
								if (archive is SBArcGZip.TElGZipReader)
									result = ((SBArcGZip.TElGZipReader)archive).FilenamesCharset;
								else
									result = xT().xA(filenamesCharset);
					else
						result = base.EQ(name);
			return result;
		}

		/// <summary>
		/// RestoreAttributes is applied only to a ZIP reader that is open and is dropped otherwise;
		/// CreateArchive turns it off again for each new ZIP reader. FilenamesCharset is stored for
		/// later readers and also pushed to the current one.
		/// </summary>
		protected override void S(string name, string value)
		{
			if (aT.EW(name, "TempPath"))
				tempPath = xT().L(value);
			else
				if (aT.EW(name, "RestoreAttributes"))
				{
					if (archive is SBArcZip.TElZipReader)
						((SBArcZip.TElZipReader)archive).RestoreAttributes = xT().q(value);
				}
				else
					if (aT.EW(name, "FilenamesCharset"))
					{
						filenamesCharset = xT().L(value);
						if (archive is SBArcZip.TElZipReader)
							((SBArcZip.TElZipReader)archive).FilenamesCharset = xT().L(value);
						else
							if (archive is SBArcTar.TElTarReader)
								((SBArcTar.TElTarReader)archive).FilenamesCharset = xT().L(value);
							else
								if (archive is SBArcGZip.TElGZipReader)
									((SBArcGZip.TElGZipReader)archive).FilenamesCharset = xT().L(value);
					}
					else
						base.S(name, value);
		}

		/// <summary>
		/// Runs the base step, then Reset, which also closes any open archive.
		/// </summary>
		protected override void xN()
		{
			base.xN();
			Reset();
		}

		/// <summary>
		/// The owned lists must exist before the closing Reset, because Reset clears them.
		/// </summary>
		public JHd(object owner, object parameter): base(owner, parameter)
		{
			if (owner is JHf)
				events = (JHf)owner;
			archive = null;
			items = new Jsa();
			items.L = true;
			ownDecryptionCertificates = new JJN();
			decryptionCertificates = ownDecryptionCertificates;
			ownSigningCertificates = new JJN();
			signingCertificates = ownSigningCertificates;
			signerCertificate = null;
			Reset();
		}

		/// <summary>
		/// Closes an open reader before releasing items, certificate lists and the signer
		/// certificate, then runs the base step.
		/// </summary>
		public override void xC()
		{
			if (archive != null)
				lp();
			FreeObject(ref items);
			FreeObject(ref ownDecryptionCertificates);
			FreeObject(ref ownDecryptionCertificates);
			FreeObject(ref signerCertificate);
			base.xC();
		}

		/// <summary>
		/// Opens a file. It checks that no reader exists and that the file exists, then creates the
		/// reader, opens it and lists the entries. Any exception from opening or listing goes to
		/// zq.Ep with a fixed message, and the catch does not clear archive.
		/// </summary>
		[ae("Open")]
		public void I(int type, string fileName)
		{
			if (archive != null)
				aT.Ed(1048579, "The archive is already open");
			if (!File.Exists(fileName))
				aT.Ed(40894465, "The archive file does not exist");
			CreateArchive(type);
			try
			{
				archive.Open(fileName, true);
				items.J = true;
				try
				{
					// The listing branch follows archiveType, which CreateArchive has already set.
					switch (archiveType)
					{
						case ArchiveZip:
						case ArchiveSfx:
						{
							AddZipEntries(((SBArcZip.TElZipReader)archive).Directory);
						}
						break;
						case ArchiveTar:
						case ArchiveTarGZip:
						case ArchiveTarBZip2:
						{
							AddTarEntries(((SBArcTar.TElTarReader)archive).Directory);
						}
						break;
						case ArchiveGZip:
						{
							AddGZipEntry((SBArcGZip.TElGZipReader)archive);
						}
						break;
						case ArchiveBZip2:
						{
							AddBZip2Entry((SBArcBZip2.TElBZip2Reader)archive, fileName);
						}
						break;
					}
				}
				finally
				{
					items.J = false;
				}
			}
			catch (Exception error)
			{
				zq.Ep(error, "Failed to open the archive");
			}
		}

		/// <summary>
		/// Opens from a caller's stream. The stream is not stored in inputStream, so lp does not
		/// release it; a bzip2 item gets an empty name.
		/// </summary>
		[ae("OpenStream")]
		public void Y(int type, Stream stream)
		{
			if (archive != null)
				aT.Ed(1048579, "The archive is already open");
			CreateArchive(type);
			try
			{
				archive.Open(stream);
				items.J = true;
				try
				{
					switch (archiveType)
					{
						case ArchiveZip:
						case ArchiveSfx:
						{
							AddZipEntries(((SBArcZip.TElZipReader)archive).Directory);
						}
						break;
						case ArchiveTar:
						case ArchiveTarGZip:
						case ArchiveTarBZip2:
						{
							AddTarEntries(((SBArcTar.TElTarReader)archive).Directory);
						}
						break;
						case ArchiveGZip:
						{
							AddGZipEntry((SBArcGZip.TElGZipReader)archive);
						}
						break;
						case ArchiveBZip2:
						{
							AddBZip2Entry((SBArcBZip2.TElBZip2Reader)archive, "");
						}
						break;
					}
				}
				finally
				{
					items.J = false;
				}
			}
			catch (Exception error)
			{
				zq.Ep(error, "Failed to open the archive");
			}
		}

		[ae("OpenBytes")]
		public void X(int type, Byte[] bytes)
		{
			if (archive != null)
				aT.Ed(1048579, "The archive is already open");
			CreateArchive(type);
			// The array is turned into inputStream through zq.a after the reader is created; lp
			// releases that stream.
			inputStream = zq.a(bytes);
			try
			{
				archive.Open(inputStream);
				items.J = true;
				try
				{
					switch (archiveType)
					{
						case ArchiveZip:
						case ArchiveSfx:
						{
							AddZipEntries(((SBArcZip.TElZipReader)archive).Directory);
						}
						break;
						case ArchiveTar:
						case ArchiveTarGZip:
						case ArchiveTarBZip2:
						{
							AddTarEntries(((SBArcTar.TElTarReader)archive).Directory);
						}
						break;
						case ArchiveGZip:
						{
							AddGZipEntry((SBArcGZip.TElGZipReader)archive);
						}
						break;
						case ArchiveBZip2:
						{
							AddBZip2Entry((SBArcBZip2.TElBZip2Reader)archive, "");
						}
						break;
					}
				}
				finally
				{
					items.J = false;
				}
			}
			catch (Exception error)
			{
				zq.Ep(error, "Failed to open the archive");
			}
		}

		/// <summary>
		/// Extracts one entry by its archive path. For ZIP and TAR, a directory entry's path
		/// becomes extractionRoot, so with keepPaths false its contents land relative to its
		/// parent. Its target path and stream are cleared so the start handler picks them, and the
		/// reader then calls back for each entry. For gzip and bzip2, path is not looked up: it is
		/// joined to destination and used as the output file name for the single item.
		/// </summary>
		[ae("Extract")]
		public void Q(string path, string destination, bool keepPaths)
		{
			SBArcZip.TElZipArchiveDirectoryEntry zipEntry = null;
			SBArcTar.TElTarArchiveDirectoryEntry tarEntry = null;
			if (archive == null)
				aT.Ed(1048579, "The archive is not opened");
			extractionDirectory = destination;
			extractionRoot = "";
			preservePaths = keepPaths;
			switch (archiveType)
			{
				case ArchiveZip:
				case ArchiveSfx:
				{
					zipEntry = ((SBArcZip.TElZipReader)archive).Directory.EntryWithPath(path);
					if (zipEntry == null)
						aT.Ed(1048579, "Invalid path");
					if (zipEntry.IsDirectory)
						extractionRoot = zipEntry.Path;
					zipEntry.ExtractionPath = "";
					zipEntry.ExtractionStream = null;
					((SBArcZip.TElZipReader)archive).Extract(zipEntry, "");
				}
				break;
				case ArchiveTar:
				case ArchiveTarGZip:
				case ArchiveTarBZip2:
				{
					tarEntry = ((SBArcTar.TElTarReader)archive).Directory.EntryWithPath(path);
					if (tarEntry == null)
						aT.Ed(1048579, "Invalid path");
					if (tarEntry.IsDirectory)
						extractionRoot = tarEntry.Path;
					tarEntry.ExtractionPath = "";
					tarEntry.ExtractionStream = null;
					((SBArcTar.TElTarReader)archive).Extract(tarEntry, "");
				}
				break;
				case ArchiveGZip:
				{
					ExtractGZip(items.ku(0), SBStrUtils.__Global.PathConcatenate(destination, path));
				}
				break;
				case ArchiveBZip2:
				{
					ExtractBZip2(items.ku(0), SBStrUtils.__Global.PathConcatenate(destination, path));
				}
				break;
			}
		}

		/// <summary>
		/// Extracts everything under destination, keeping archive paths. ZIP and TAR hand their
		/// root directory to the reader. gzip joins destination with the item's stored name and,
		/// when the item has no own path, requires the result to stay inside destination. bzip2
		/// joins destination with the name taken from the archive file.
		/// </summary>
		[ae("ExtractAll")]
		public void G(string destination)
		{
			if (archive == null)
				aT.Ed(1048579, "The archive is not opened");
			extractionDirectory = destination;
			extractionRoot = "";
			preservePaths = true;
			switch (archiveType)
			{
				case ArchiveZip:
				case ArchiveSfx:
				{
					((SBArcZip.TElZipReader)archive).Directory.ExtractionPath = "";
					((SBArcZip.TElZipReader)archive).Directory.ExtractionStream = null;
					((SBArcZip.TElZipReader)archive).Extract(((SBArcZip.TElZipReader)archive).Directory, "");
				}
				break;
				case ArchiveTar:
				case ArchiveTarGZip:
				case ArchiveTarBZip2:
				{
					((SBArcTar.TElTarReader)archive).Directory.ExtractionPath = "";
					((SBArcTar.TElTarReader)archive).Directory.ExtractionStream = null;
					((SBArcTar.TElTarReader)archive).Extract(((SBArcTar.TElTarReader)archive).Directory, "");
				}
				break;
				case ArchiveGZip:
				{
					string target = SBStrUtils.__Global.PathConcatenate(destination, items.ku(0).JS());
					if (SBStrUtils.__Global.StringIsEmpty(items.ku(0).Ja()) && !IsInsideDirectory(destination, target))
						aT.Ed(1048579, "Invalid path");
					ExtractGZip(items.ku(0), target);
				}
				break;
				case ArchiveBZip2:
				{
					ExtractBZip2(items.ku(0), SBStrUtils.__Global.PathConcatenate(destination, items.ku(0).JS()));
				}
				break;
			}
		}

		/// <summary>
		/// Empties items, releases the byte-array input stream and any pending byte buffer, then
		/// closes and releases the reader and sets it to null so a new open is accepted.
		/// archive.Close is called without a null check, so Reset and xC call this only while a
		/// reader exists. archiveType and the extraction settings are left as they are.
		/// </summary>
		[ae("Close")]
		public void lp()
		{
			items.J = true;
			try
			{
				items.Clear();
			}
			finally
			{
				items.J = false;
			}
			if (inputStream != null)
			{
				FreeObject(ref inputStream);
				inputStream = null;
			}
			if (bytesOutput != null)
			{
				FreeObject(ref bytesOutput);
				bytesOutput = null;
			}
			archive.Close();
			FreeObject(ref archive);
			archive = null;
		}

		/// <summary>
		/// Every instance returns the same static descriptor Hs.L.
		/// </summary>
		public override aN.sd xT()
		{
			aN.sd result = null;
			result = Hs.L;
			return result;
		}

		/// <summary>
		/// Descriptor for this component: xH reports JHd as the type, p builds a new JHd from owner
		/// and parameter, and one shared instance is kept in L, created by the static constructor.
		/// </summary>
		public class Hs: za.se
		{
			internal static readonly JHd.Hs L;
			static Hs()
			{
				L = new JHd.Hs();
			}

			public Hs()
			{
			}

			public override System.Type xH()
			{
				System.Type result = null;
				result = typeof(JHd);
				return result;
			}

			public override Object p(Object owner, Object parameter)
			{
				Object result = null;
				result = new JHd(owner, parameter);
				return result;
			}

			public override void xd()
			{
				base.xd();
			}

			public override void xS()
			{
				base.xS();
			}
		}
	}
}
