using System;
using System.Collections;
using System.Windows.Forms;

namespace sbx200N {
/// <summary>
/// Creates new or modifies existing archive.
/// </summary>
[fW("ArchiveWriter", 8706, "")]
public class vHl : fl {
	private const int VfsFileTypeFile = 1;
	private const int VfsFileTypeDirectory = 2;

	protected vHm events;
	protected SBArcBase.TElBaseArchive archive;
	protected int archiveType;
	protected uint compressionLevel;
	protected int encryptionType;
	protected string encryptionAlgorithm;
	protected uint encryptionKeyLength;
	protected string password;
	protected mA signingCertificate;
	protected string archiveFileName;
	protected System.IO.Stream fileDataStream;
	protected byte[] fileData;
	protected mA archiveCertificate;
	protected lX encryptionCertificatesStorage;
	protected lX encryptionCertificates;
	protected string decryptionPassword;
	protected lX decryptionCertificatesStorage;
	protected lX decryptionCertificates;
	protected System.IO.Stream openedStream;
	protected vHT files;
	protected bool usePax;
	protected bool useUStar;
	protected string tempPath;

[DX("ArchiveTypeEnum")]
public int dk_ {
	get {
		return g();
	}
}

[DX("ArchiveEncryptionType")]
public int dl_ {
	get {
		return A();
	}
	set {
		w(value);
	}
}

[Dv]
protected int m {
	get {
		return Od();
	}
	set {
		JI(value);
	}
}

[Dv]
protected bool a {
	get {
		return Ov();
	}
	set {
		JR(value);
	}
}

[Dv]
protected bool n {
	get {
		return OS();
	}
	set {
		Jp(value);
	}
}

[Dv]
protected string r {
	get {
		return OX();
	}
	set {
		JF(value);
	}
}

protected void CreateArchiver(int type) {
	archiveType = 0;
	switch (type) {
	case 1:
		archive = new SBArcZip.TElZipWriter(null);
		(archive as SBArcZip.TElZipWriter).CompressionLevel = compressionLevel;
		(archive as SBArcZip.TElZipWriter).Password = decryptionPassword;
		(archive as SBArcZip.TElZipWriter).OnCompressionStart += new SBArcZip.
			TSBZipCompressionStartEvent(ZipCompressionStart);
		(archive as SBArcZip.TElZipWriter).OnCompressionFinished += new SBArcZip.
			TSBZipCompressionFinishedEvent(ZipCompressionFinished);
		(archive as SBArcZip.TElZipWriter).OnProgress += new SBArcZip.TSBZipProgressEvent(ZipProgress);
		(archive as SBArcZip.TElZipWriter).OnPasswordNeeded += new SBArcZip.TSBZipPasswordNeededEvent(
			ZipPasswordNeeded);
		(archive as SBArcZip.TElZipWriter).OnPrivateKeyNeeded += new SBArcZip.
			TSBZipPrivateKeyNeededEvent(ZipPrivateKeyNeeded);
		break;
	case 7:
		archive = new SBArcZip.TElZipWriter(null);
		(archive as SBArcZip.TElZipWriter).SFXEnabled = true;
		(archive as SBArcZip.TElZipWriter).StubSource = SBArcZip.TSBZIPStubSource.ssResource;
		(archive as SBArcZip.TElZipWriter).StubName = "CONSOLE";
		(archive as SBArcZip.TElZipWriter).CompressionLevel = compressionLevel;
		(archive as SBArcZip.TElZipWriter).Password = decryptionPassword;
		(archive as SBArcZip.TElZipWriter).OnCompressionStart += new SBArcZip.
			TSBZipCompressionStartEvent(ZipCompressionStart);
		(archive as SBArcZip.TElZipWriter).OnCompressionFinished += new SBArcZip.
			TSBZipCompressionFinishedEvent(ZipCompressionFinished);
		(archive as SBArcZip.TElZipWriter).OnProgress += new SBArcZip.TSBZipProgressEvent(ZipProgress);
		(archive as SBArcZip.TElZipWriter).OnPasswordNeeded += new SBArcZip.TSBZipPasswordNeededEvent(
			ZipPasswordNeeded);
		(archive as SBArcZip.TElZipWriter).OnPrivateKeyNeeded += new SBArcZip.
			TSBZipPrivateKeyNeededEvent(ZipPrivateKeyNeeded);
		break;
	case 4:
		archive = new SBArcTar.TElTarWriter(null);
		(archive as SBArcTar.TElTarWriter).CompressionMethod = SBArcTar.TSBTarCompressMethod.
			cmNone;
		(archive as SBArcTar.TElTarWriter).CompressionLevel = compressionLevel;
		(archive as SBArcTar.TElTarWriter).UsePax = usePax;
		(archive as SBArcTar.TElTarWriter).UseUStar = useUStar;
		(archive as SBArcTar.TElTarWriter).OnCompressionStart += new SBArcTar.
			TSBTarCompressionStartEvent(TarCompressionStart);
		(archive as SBArcTar.TElTarWriter).OnCompressionFinished += new SBArcTar.
			TSBTarCompressionFinishedEvent(TarCompressionFinished);
		(archive as SBArcTar.TElTarWriter).OnProgress += new SBArcTar.TSBTarProgressEvent(TarProgress);
		break;
	case 5:
		archive = new SBArcTar.TElTarWriter(null);
		(archive as SBArcTar.TElTarWriter).CompressionMethod = SBArcTar.TSBTarCompressMethod.
			cmGZip;
		(archive as SBArcTar.TElTarWriter).CompressionLevel = compressionLevel;
		(archive as SBArcTar.TElTarWriter).UsePax = usePax;
		(archive as SBArcTar.TElTarWriter).UseUStar = useUStar;
		(archive as SBArcTar.TElTarWriter).OnCompressionStart += new SBArcTar.
			TSBTarCompressionStartEvent(TarCompressionStart);
		(archive as SBArcTar.TElTarWriter).OnCompressionFinished += new SBArcTar.
			TSBTarCompressionFinishedEvent(TarCompressionFinished);
		(archive as SBArcTar.TElTarWriter).OnProgress += new SBArcTar.TSBTarProgressEvent(TarProgress);
		break;
	case 6:
		archive = new SBArcTar.TElTarWriter(null);
		(archive as SBArcTar.TElTarWriter).CompressionMethod = SBArcTar.TSBTarCompressMethod.
			cmBZip2;
		(archive as SBArcTar.TElTarWriter).CompressionLevel = compressionLevel;
		(archive as SBArcTar.TElTarWriter).UsePax = usePax;
		(archive as SBArcTar.TElTarWriter).UseUStar = useUStar;
		(archive as SBArcTar.TElTarWriter).OnCompressionStart += new SBArcTar.
			TSBTarCompressionStartEvent(TarCompressionStart);
		(archive as SBArcTar.TElTarWriter).OnCompressionFinished += new SBArcTar.
			TSBTarCompressionFinishedEvent(TarCompressionFinished);
		(archive as SBArcTar.TElTarWriter).OnProgress += new SBArcTar.TSBTarProgressEvent(TarProgress);
		break;
	case 2:
		archive = new SBArcGZip.TElGZipWriter(null);
		(archive as SBArcGZip.TElGZipWriter).CompressionLevel = compressionLevel;
		(archive as SBArcGZip.TElGZipWriter).OnProgress += new SBArcGZip.
			TSBGZipProgressEvent(GZipProgress);
		break;
	case 3:
		archive = new SBArcBZip2.TElBZip2Writer(null);
		(archive as SBArcBZip2.TElBZip2Writer).CompressionLevel = compressionLevel;
		(archive as SBArcBZip2.TElBZip2Writer).OnProgress += new SBArcBZip2.
			TSBBzip2ProgressEvent(BZip2Progress);
		break;
	default:
		Di.w(40894467, "Unsupported archive type");
		break;
	}

	// archiveType is reset to 0 on entry and set to the requested type only after the switch, so a
	// failure while building the writer leaves the component with type 0 rather than the requested
	// type.
	archiveType = type;
}

protected void ReadEntries() {
	files.J = true;
	try {
		files.Clear();
	} finally {
		files.J = false;
	}

	switch (archiveType) {
	case 1:
	case 7:
		ReadZipDirectory((archive as SBArcZip.TElZipWriter).Directory);
		break;
	case 4:
	case 5:
	case 6:
		ReadTarDirectory((archive as SBArcTar.TElTarWriter).Directory);
		break;
	case 2:
		ReadGZipEntry(archive as SBArcGZip.TElGZipWriter);
		break;
	case 3:
		ReadBZip2Entry(archive as SBArcBZip2.TElBZip2Writer, archiveFileName);
		break;
	}
}

protected void AddDirectoryEntries(string path) {
	if (!SBStrUtils.__Global.StringIsEmpty(path)) {
		bool found = false;
		int count = files.get_Count();
		for (int i = 0; i < count; i++) {
			if (SBStrUtils.__Global.StringEquals(files.V(i).@is(), path, true)) {
				found = true;
				break;
			}
		}

		if (!found) {
			vHJ entry = new vHJ();
			try {
				entry.dpb = path;
				entry.C = 0;
				entry.e = 0;
				entry.dpe = true;
				entry.o = true;
				files.Add(entry);
			} finally {
				object obj = entry;
				Di.L(ref obj);
				entry = (vHJ) obj;
			}

			// Recursion walks up one path component per level and stops at the empty path or at a
			// directory already listed. Matching ignores case.
			AddDirectoryEntries(SBStrUtils.__Global.PathCutLastComponent(path));
		}
	}
}

protected vHJ FindEntry(string path) {
	vHJ result = null;
	int count = files.get_Count();
	for (int i = 0; i < count; i++) {
		// This lookup is case-sensitive, unlike the parent-directory check and the compression
		// callbacks.
		if (SBStrUtils.__Global.StringEquals(files.V(i).@is(), path)) {
			result = files.V(i);
			break;
		}
	}

	return result;
}

protected void ReadZipDirectory(SBArcZip.TElZipArchiveDirectoryEntry directory) {
	int count = directory.EntriesCount;
	for (int i = 0; i < count; i++) {
		vHJ entry = new vHJ();
		try {
			entry.w(directory[i]);
			entry.e = 1;
			entry.o = true;
			files.Add(entry);
		} finally {
			object obj = entry;
			Di.L(ref obj);
			entry = (vHJ) obj;
		}

		if (directory[i].IsDirectory) ReadZipDirectory(directory[i]);
	}
}

protected void ReadTarDirectory(SBArcTar.TElTarArchiveDirectoryEntry directory) {
	int count = directory.EntriesCount;
	for (int i = 0; i < count; i++) {
		vHJ entry = new vHJ();
		try {
			entry.I(directory[i]);
			entry.e = 1;
			entry.o = true;
			files.Add(entry);
		} finally {
			object obj = entry;
			Di.L(ref obj);
			entry = (vHJ) obj;
		}

		if (directory[i].IsDirectory) ReadTarDirectory(directory[i]);
	}
}

protected void ReadGZipEntry(SBArcGZip.TElGZipWriter writer) {
	if (writer.Attributes != null) {
		vHJ entry = new vHJ();
		try {
			entry.K(writer.Attributes);
			entry.e = 1;
			entry.o = true;
			files.Add(entry);
		} finally {
			object obj = entry;
			Di.L(ref obj);
			entry = (vHJ) obj;
		}
	} else {
		Di.w(40894477, "Invalid archive");
	}
}

protected void ReadBZip2Entry(SBArcBZip2.TElBZip2Writer writer, string fileName) {
	vHJ entry = new vHJ();
	try {
		entry.x(writer, SBStrUtils.__Global.PathLastComponent(fileName));
		entry.e = 1;
		entry.o = true;
		files.Add(entry);
	} finally {
		object obj = entry;
		Di.L(ref obj);
		entry = (vHJ) obj;
	}
}

protected void SetupEncryption() {
	// Encryption applies only to ZIP and SFX ZIP; every other archive type returns without change.
	switch (archiveType) {
	case 1:
	case 7:
		break;
	default:
		return;
	}

	switch (encryptionType) {
	// Types 0 and 1 both turn encryption off here. Legacy ZIP encryption is requested by type 2.
	case 0:
	case 1:
		(archive as SBArcZip.TElZipWriter).Encrypt = false;
		break;
	case 2:
		(archive as SBArcZip.TElZipWriter).Encrypt = true;
		(archive as SBArcZip.TElZipWriter).WinZipEncryption = false;
		(archive as SBArcZip.TElZipWriter).StrongEncryption = false;
		(archive as SBArcZip.TElZipWriter).Password = password;
		break;
	case 3:
		(archive as SBArcZip.TElZipWriter).Encrypt = true;
		(archive as SBArcZip.TElZipWriter).WinZipEncryption = true;
		(archive as SBArcZip.TElZipWriter).StrongEncryption = false;
		// A non-zero key length overrides the key size derived from encryptionAlgorithm; with 0
		// the size comes from the algorithm name via vHg.
		if (encryptionKeyLength != 0u) {
			(archive as SBArcZip.TElZipWriter).WinZipAesKeySize = encryptionKeyLength;
		} else {
			(archive as SBArcZip.TElZipWriter).WinZipAesKeySize = vHg.N(vHg.P(encryptionAlgorithm));
		}

		(archive as SBArcZip.TElZipWriter).Password = password;
		break;
	case 4:
		(archive as SBArcZip.TElZipWriter).Encrypt = true;
		(archive as SBArcZip.TElZipWriter).WinZipEncryption = false;
		(archive as SBArcZip.TElZipWriter).StrongEncryption = true;
		(archive as SBArcZip.TElZipWriter).StrongEncryptionInfo.EncryptionAlgorithm = vHg.P(encryptionAlgorithm);
		// For strong encryption the key length is set only when positive; otherwise the writer
		// keeps its default for the chosen algorithm.
		if (encryptionKeyLength > 0u) {
			(archive as SBArcZip.TElZipWriter).StrongEncryptionInfo.KeyLength = encryptionKeyLength;
		}

		(archive as SBArcZip.TElZipWriter).Password = password;
		break;
	}
}

protected void ApplyChanges(string fileName, System.IO.Stream stream) {
	if (archive == null) {
		Di.w(1048579, "The archive is not opened");
	}

	if (files.get_Count() == 0) {
		Di.w(40894472, "Not set files for archive");
	}

	System.Collections.ArrayList sortedFiles = new System.Collections.ArrayList();
	SBArcZip.TElZipArchiveDirectoryEntry zipEntry;
	SBArcTar.TElTarArchiveDirectoryEntry tarEntry;
	System.IO.Stream dataStream;
	object obj;
	try {
		int count = files.get_Count();
		for (int i = 0; i < count; i++) {
			sortedFiles.Add(files.V(i));
		}

		// Entries are copied into a separate list and sorted with vHk before any change is
		// applied, so the order of additions, updates and removals follows the comparer, not the
		// order of the calls that queued them.
		sortedFiles.Sort(new vHk());
		count = sortedFiles.Count;
		for (int i = 0; i < count; i++) {
			vHJ entry = sortedFiles[i] as vHJ;
			if (events != null) {
				// The prepare-file event receives one-element arrays so the owner can rewrite the
				// source kind, source path and action; the values are copied back into the entry
				// after the event returns.
				Int32[] source = Di.j(entry.C);
				string[] sourcePath = Di.xf(entry.iY());
				Int32[] action = Di.j(entry.e);
				events.FirePrepareFile(entry.@is(), entry.@if(), source, sourcePath, action);
				entry.C = Di.A(source);
				entry.q(Di.xR(sourcePath));
				entry.e = Di.A(action);
			}

			// Entries with dpk set take the update or remove branch; all others are treated as
			// new. Action 5 and action 3 entries are skipped in the new-entry branch.
			if (entry.dpk) {
				if (entry.e == 3) {
					switch (archiveType) {
					case 1:
					case 7:
						// A directory is removed only when it has no children left in the writer;
						// a non-empty directory stays in the archive.
						if (entry.iC()) {
							zipEntry = (archive as SBArcZip.TElZipWriter).Directory.EntryWithPath(entry.@is());
							if (zipEntry != null && zipEntry.EntriesCount == 0) {
								(archive as SBArcZip.TElZipWriter).Remove(entry.@is());
							}
						} else {
							(archive as SBArcZip.TElZipWriter).Remove(entry.@is());
						}
						break;
					case 4:
					case 5:
					case 6:
						if (entry.iC()) {
							tarEntry = (archive as SBArcTar.TElTarWriter).Directory.EntryWithPath(entry.@is());
							if (tarEntry != null && tarEntry.EntriesCount == 0) {
								(archive as SBArcTar.TElTarWriter).Remove(entry.@is());
							}
						} else {
							(archive as SBArcTar.TElTarWriter).Remove(entry.@is());
						}
						break;
					}
				} else if (entry.e == 2) {
					// A replaced entry is removed and added again under its parent directory, so
					// its data comes from the new source. Directories and entries for which U() is
					// false are left as they are.
					if (!entry.iC() && entry.U()) {
						switch (archiveType) {
						case 1:
						case 7:
							(archive as SBArcZip.TElZipWriter).Remove(entry.@is());
							if (SBStrUtils.__Global.StringIsEmpty(entry.iX())) {
								zipEntry = (archive as SBArcZip.TElZipWriter).Directory;
							} else {
								zipEntry = (archive as SBArcZip.TElZipWriter).MakeDir(entry.iX());
							}

							// Source kind 1 takes data from the file data stream and kind 2 from
							// the byte array; both are added with an empty placeholder here. The
							// real data is supplied later in the compression-start callbacks.
							switch (entry.C) {
							case 1:
								dataStream = new System.IO.MemoryStream();
								try {
									(archive as SBArcZip.TElZipWriter).Add(zipEntry, dataStream, entry.iO());
								} finally {
									obj = dataStream;
									Di.L(ref obj);
									dataStream = (System.IO.Stream) obj;
								}
								break;
							case 2:
								(archive as SBArcZip.TElZipWriter).Add(zipEntry, SBUtils.__Global.EmptyArray(), 0, 0, entry.iO());
								break;
							default:
								zipEntry = (archive as SBArcZip.TElZipWriter).Add(zipEntry, entry.iY());
								// Adding from a disk file names the entry after the source file,
								// so the name is reset to the last component of the archive path.
								zipEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(entry.@is());
								break;
							}
							break;
						case 4:
						case 5:
						case 6:
							(archive as SBArcTar.TElTarWriter).Remove(entry.@is());
							if (SBStrUtils.__Global.StringIsEmpty(entry.iX())) {
								tarEntry = (archive as SBArcTar.TElTarWriter).Directory;
							} else {
								tarEntry = (archive as SBArcTar.TElTarWriter).MakeDir(entry.iX());
							}

							switch (entry.C) {
							case 1:
								dataStream = new System.IO.MemoryStream();
								try {
									(archive as SBArcTar.TElTarWriter).Add(tarEntry, dataStream, entry.iO(), 0, null);
								} finally {
									obj = dataStream;
									Di.L(ref obj);
									dataStream = (System.IO.Stream) obj;
								}
								break;
							case 2:
								(archive as SBArcTar.TElTarWriter).Add(tarEntry, SBUtils.__Global.EmptyArray(),
									0, 0, entry.iO(), 0, null);
								break;
							default:
								(archive as SBArcTar.TElTarWriter).Add(tarEntry, entry.iY(), 0, null);
								break;
							}
							break;
						}
					}
				}
			} else if (entry.e != 5 && entry.e != 3) {
				if (entry.iC()) {
					switch (archiveType) {
					case 1:
					case 7:
						(archive as SBArcZip.TElZipWriter).MakeDir(entry.@is());
						break;
					case 4:
					case 5:
					case 6:
						(archive as SBArcTar.TElTarWriter).MakeDir(entry.@is());
						break;
					}
				} else {
					switch (archiveType) {
					case 1:
					case 7:
						if (SBStrUtils.__Global.StringIsEmpty(entry.iX())) {
							zipEntry = (archive as SBArcZip.TElZipWriter).Directory;
						} else {
							zipEntry = (archive as SBArcZip.TElZipWriter).MakeDir(entry.iX());
						}

						switch (entry.C) {
						case 1:
							dataStream = new System.IO.MemoryStream();
							try {
								zipEntry = (archive as SBArcZip.TElZipWriter).Add(zipEntry, dataStream, entry.iO());
							} finally {
								obj = dataStream;
								Di.L(ref obj);
								dataStream = (System.IO.Stream) obj;
							}
							break;
						case 2:
							zipEntry = (archive as SBArcZip.TElZipWriter).Add(zipEntry, SBUtils.__Global.EmptyArray(), 0,
								0, entry.iO());
							break;
						default:
							zipEntry = (archive as SBArcZip.TElZipWriter).Add(zipEntry, entry.iY());
							break;
						}

						// The modification time is copied only when iq() is non-empty; otherwise
						// the writer keeps the time it took from the source.
						if (!SBStrUtils.__Global.StringIsEmpty(entry.iq())) {
							zipEntry.FileDateModified = entry.dpc;
						}
						break;
					case 4:
					case 5:
					case 6:
						if (SBStrUtils.__Global.StringIsEmpty(entry.iX())) {
							tarEntry = (archive as SBArcTar.TElTarWriter).Directory;
						} else {
							tarEntry = (archive as SBArcTar.TElTarWriter).MakeDir(entry.iX());
						}

						switch (entry.C) {
						case 1:
							dataStream = new System.IO.MemoryStream();
							try {
								tarEntry = (archive as SBArcTar.TElTarWriter).Add(tarEntry, dataStream, entry.iO(), 0, null);
							} finally {
								obj = dataStream;
								Di.L(ref obj);
								dataStream = (System.IO.Stream) obj;
							}
							break;
						case 2:
							tarEntry = (archive as SBArcTar.TElTarWriter).Add(tarEntry, SBUtils.__Global.EmptyArray(),
								0, 0, entry.iO(), 0, null);
							break;
						default:
							tarEntry = (archive as SBArcTar.TElTarWriter).Add(tarEntry, entry.iY(), 0, null);
							break;
						}

						if (!SBStrUtils.__Global.StringIsEmpty(entry.iq())) {
							tarEntry.FileDateModified = entry.dpc;
						}
						break;
					// GZip and BZip2 hold a single file, so that file is compressed and written
					// right here instead of in the common save step after ApplyChanges.
					case 2:
						if (events != null) {
							events.FireBeforeCompressFile(entry.@is(), entry.@if(), entry.C);
						}

						switch (entry.C) {
						case 1:
							if (fileDataStream == null) {
								Di.w(1048577, "No file stream provided");
							}

							(archive as SBArcGZip.TElGZipWriter).Add(fileDataStream, entry.@is());
							break;
						case 2:
							// The byte array is copied into a temporary stream and rewound to 0
							// before it is added, because the writer reads from the current
							// position.
							dataStream = new System.IO.MemoryStream();
							try {
								SBStreams.__Global.StreamWrite(dataStream, fileData);
								SBStreams.__Global.SetStreamPosition(dataStream, 0);
								(archive as SBArcGZip.TElGZipWriter).Add(dataStream, entry.@is());
							} finally {
								obj = dataStream;
								Di.L(ref obj);
								dataStream = (System.IO.Stream) obj;
							}
							break;
						default:
							(archive as SBArcGZip.TElGZipWriter).Add(entry.iY());
							break;
						}

						if (!SBStrUtils.__Global.StringIsEmpty(entry.iq())) {
							(archive as SBArcGZip.TElGZipWriter).Attributes.ModifyTime = entry.dpc;
						}

						if (!SBStrUtils.__Global.StringIsEmpty(fileName)) {
							// Writing to the same path as the opened archive uses the
							// parameterless Compress; any other name or the output stream goes to
							// the matching overload.
							if (SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true)) {
								(archive as SBArcGZip.TElGZipWriter).Compress();
							} else {
								(archive as SBArcGZip.TElGZipWriter).Compress(fileName);
							}
						} else {
							(archive as SBArcGZip.TElGZipWriter).Compress(stream);
						}

						if (events != null) {
							events.FireAfterCompressFile(entry.@is(), entry.@if(), entry.C);
						}
						break;
					case 3:
						if (events != null) {
							events.FireBeforeCompressFile(entry.@is(), entry.@if(), entry.C);
						}

						switch (entry.C) {
						case 1:
							if (fileDataStream == null) {
								Di.w(1048577, "No file stream provided");
							}

							(archive as SBArcBZip2.TElBZip2Writer).Add(fileDataStream);
							break;
						case 2:
							dataStream = new System.IO.MemoryStream();
							try {
								SBStreams.__Global.StreamWrite(dataStream, fileData);
								SBStreams.__Global.SetStreamPosition(dataStream, 0);
								(archive as SBArcBZip2.TElBZip2Writer).Add(dataStream);
							} finally {
								obj = dataStream;
								Di.L(ref obj);
								dataStream = (System.IO.Stream) obj;
							}
							break;
						default:
							(archive as SBArcBZip2.TElBZip2Writer).Add(entry.iY());
							break;
						}

						if (!SBStrUtils.__Global.StringIsEmpty(fileName)) {
							if (SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true)) {
								(archive as SBArcBZip2.TElBZip2Writer).Compress();
							} else {
								(archive as SBArcBZip2.TElBZip2Writer).Compress(fileName);
							}
						} else {
							(archive as SBArcBZip2.TElBZip2Writer).Compress(stream);
						}

						if (events != null) {
							events.FireAfterCompressFile(entry.@is(), entry.@if(), entry.C);
						}
						break;
					}
				}
			}
		}
	} finally {
		obj = sortedFiles;
		Di.L(ref obj);
		sortedFiles = (System.Collections.ArrayList) obj;
	}
}

protected void ZipCompressionStart(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool process) {
	if (entry.IsDirectory) {
		return;
	}

	Int32 source;
	// An entry with an input path was added from disk, so its source kind is 0; otherwise the kind
	// is looked up by path in the pending list.
	if (SBStrUtils.__Global.StringIsEmpty(entry.InputPath)) {
		vHJ item = null;
		int count = files.get_Count();
		for (int i = 0; i < count; i++) {
			if (SBStrUtils.__Global.StringEquals(files.V(i).@is(), entry.Path, true)) {
				item = files.V(i);
				break;
			}
		}

		// An entry that has no input path and no matching pending item is skipped rather than
		// compressed with empty data.
		if (item == null) {
			process = false;
			return;
		}

		source = item.C;
	} else {
		source = 0;
	}

	if (events != null) {
		events.FireBeforeCompressFile(entry.Path, (Int64) entry.FileSize, source);
	}

	switch (source) {
	case 1:
		if (fileDataStream == null) {
			Di.w(1048578, "Neither output filename nor output stream have been provided");
		}

		entry.InputStream = fileDataStream;
		// FileSize is taken from the full stream Length, which assumes the stream is read from its
		// start.
		entry.FileSize = (UInt64) entry.InputStream.Length;
		break;
	case 2:
		entry.InputData = fileData;
		// A null byte array counts as zero bytes.
		entry.FileSize = (UInt64) (fileData == null ? 0 : fileData.Length);
		break;
	}
}

protected void ZipCompressionFinished(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry) {
	if (entry.IsDirectory) {
		return;
	}

	if (events != null) {
		Int32 source;
		// The source kind is rebuilt from what the entry holds: an input path means disk, an input
		// stream means stream, and anything else means byte array.
		if (!SBStrUtils.__Global.StringIsEmpty(entry.InputPath)) {
			source = 0;
		} else if (entry.InputStream != null) {
			source = 1;
		} else {
			source = 2;
		}

		events.FireAfterCompressFile(entry.Path, (Int64) entry.FileSize, source);
	}
}

protected void ZipProgress(object sender, Int64 processed, Int64 total, Int64 overallProcessed, Int64 overallTotal, ref bool cancel) {
	if (events != null) {
		bool[] flags = Di.xx(cancel);
		events.FireProgress(processed, total, overallProcessed, overallTotal, flags);
		cancel = Di.xp(flags);
	}
}

protected void ZipPasswordNeeded(object sender, object entry, ref string neededPassword, ref bool skip) {
	if (events != null) {
		string path;
		if (entry is SBArcZip.TElZipArchiveDirectoryEntry) {
			path = (entry as SBArcZip.TElZipArchiveDirectoryEntry).Path;
		} else {
			path = "";
		}

		// The flags array lets the owner change the skip value; it is passed through as the
		// event's cancel flag, as in ZipProgress.
		bool[] flags = Di.xx(skip);
		events.FireDecryptionPasswordNeeded(path, flags);
		// The password always comes from decryptionPassword; the owner is expected to set it
		// during the event.
		neededPassword = decryptionPassword;
		skip = Di.xp(flags);
	}
}

protected void ZipPrivateKeyNeeded(object sender, object entry, SBLists.TElByteArrayList recipients, SBX509.TElX509Certificate
 certificate) {
	if (events != null) {
		int recipientCount = recipients.Count;
		// Each recipient is reported with whether a matching decryption certificate exists. The
		// first match is cloned into the certificate passed by the writer, and the method returns
		// there.
		for (int i = 0; i < recipientCount; i++) {
			bool found = false;
			int certificateCount = decryptionCertificatesStorage.get_Count();
			for (int k = 0; k < certificateCount; k++) {
				if (SBUtils.__Global.CompareMem(decryptionCertificatesStorage.x(k).at_.GetZIPCertIdentifier(), recipients[i])) {
					found = true;
					break;
				}
			}

			events.FireRecipientFound(recipients[i], found);
			certificateCount = decryptionCertificatesStorage.get_Count();
			for (int k = 0; k < certificateCount; k++) {
				if (SBUtils.__Global.CompareMem(decryptionCertificatesStorage.x(k).at_.GetZIPCertIdentifier(), recipients[i])) {
					decryptionCertificatesStorage.x(k).at_.Clone(certificate, true);
					return;
				}
			}
		}
	}
}

protected void TarCompressionStart(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry, ref bool process) {
	if (entry.IsDirectory) {
		return;
	}

	vHJ item = null;
	int count = files.get_Count();
	for (int i = 0; i < count; i++) {
		if (SBStrUtils.__Global.StringEquals(files.V(i).@is(), entry.Path, true)) {
			item = files.V(i);
			break;
		}
	}

	if (item == null) {
		process = false;
		return;
	}

	if (events != null) {
		events.FireBeforeCompressFile(entry.Path, (Int64) entry.FileSize, item.C);
	}

	switch (item.C) {
	case 1:
		if (fileDataStream == null) {
			Di.w(1048578, "Neither output filename nor output stream have been provided");
		}

		// The stream data is copied into a fresh memory stream and rewound, so the TAR writer gets
		// its own copy starting at position 0 and the caller's stream object is not handed over.
		entry.InputStream = new System.IO.MemoryStream();
		SBStreams.__Global.CopyStream(fileDataStream, entry.InputStream, 0, fileDataStream.Length, true);
		entry.InputStream.Position = 0;
		entry.FileSize = (UInt64) entry.InputStream.Length;
		break;
	case 2:
		entry.InputStream.Write(fileData, 0, fileData == null ? 0 : fileData.Length);
		entry.FileSize = (UInt64) (fileData == null ? 0 : fileData.Length);
		break;
	}
}

protected void TarCompressionFinished(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry) {
	if (entry.IsDirectory) {
		return;
	}

	if (events != null) {
		int count = files.get_Count();
		for (int i = 0; i < count; i++) {
			if (SBStrUtils.__Global.StringEquals(files.V(i).@is(), entry.Path, true)) {
				events.FireAfterCompressFile(entry.Path, files.V(i).@if(), files.V(i).C);
				break;
			}
		}
	}
}

protected void TarProgress(object sender, Int64 processed, Int64 total, Int64 overallProcessed, Int64 overallTotal, ref bool cancel) {
	if (events != null) {
		bool[] flags = Di.xx(cancel);
		events.FireProgress(processed, total, overallProcessed, overallTotal, flags);
		cancel = Di.xp(flags);
	}
}

protected void GZipProgress(object sender, Int64 processed, Int64 total, ref bool cancel) {
	if (events != null) {
		bool[] flags = Di.xx(cancel);
		// GZip and BZip2 handle a single file, so the per-file figures are also reported as the
		// overall figures.
		events.FireProgress(processed, total, processed, total, flags);
		cancel = Di.xp(flags);
	}
}

protected void BZip2Progress(object sender, Int64 processed, Int64 total, ref bool cancel) {
	if (events != null) {
		bool[] flags = Di.xx(cancel);
		events.FireProgress(processed, total, processed, total, flags);
		cancel = Di.xp(flags);
	}
}

/// <summary>
/// Specifies the type of the archive arcTypeZip is a regular ZIP,
/// arcTypeZipSFX creates self-extracting ZIP arcTypeZipTarred creates a file similar
/// to that produced by the traditional BSD or GNU tar utility arcTypeGZip creates a
/// GZIP-compatible archive. GZIP archives always consist of a single (compressed) file, so GZIP
/// archives are not constructed from in-memory data. arcTypeBZip2 creates a new BZip2-compatible
/// archive. BZip2 archives always consist of a single (compressed) file, so BZip2 archives are not
/// constructed from in-memory data.
/// </summary>
public int g() => archiveType;
/// <summary>
/// Compression level alvNone directs the engine to add entries to the archive file with no
/// compression (this is also known as storing) alvBestSpeed instructs the component to perform the
/// compression fastest possible (the higher the level, the worse it compresses) alvBestCompression
/// directs the engine to achieve the highest possible compression ratio. Fastest compression
/// settings produce larger archives, and better compression ratios require longer time. Note that
/// Compression level affects archives of all types supported by this component, and is specified
/// for tar archives as well.
/// </summary>
public int S() => (int) compressionLevel;
/// <summary>
/// Compression level alvNone directs the engine to add entries to the archive file with no
/// compression (this is also known as storing) alvBestSpeed instructs the component to perform the
/// compression fastest possible (the higher the level, the worse it compresses) alvBestCompression
/// directs the engine to achieve the highest possible compression ratio. Fastest compression
/// settings produce larger archives, and better compression ratios require longer time. Note that
/// Compression level affects archives of all types supported by this component, and is specified
/// for tar archives as well.
/// </summary>
public void y(int value) => compressionLevel = (uint) value;
/// <summary>
/// Specifies the type of encryption used eaNone specifies no encryption eaZipCrypto directs the
/// archiver to use legacy ZIP encryption (the weakest, but most compatible one)
/// eaWinZipCompatible directs the archiver to encrypt the input with WinZip-compatible AES
/// algorithm eaStrongEncryption makes the archiver use PKWare-compatible encryption, based on the
/// PKCS encapsulation and any algorithm supported by BlackBox (see
/// __zip_archive_writer_encryption_algorithm for details).
/// </summary>
public int A() => encryptionType;
/// <summary>
/// Specifies the type of encryption used eaNone specifies no encryption eaZipCrypto directs the
/// archiver to use legacy ZIP encryption (the weakest, but most compatible one)
/// eaWinZipCompatible directs the archiver to encrypt the input with WinZip-compatible AES
/// algorithm eaStrongEncryption makes the archiver use PKWare-compatible encryption, based on the
/// PKCS encapsulation and any algorithm supported by BlackBox (see
/// __zip_archive_writer_encryption_algorithm for details).
/// </summary>
public void w([DX("ArchiveEncryptionType")] int value) {
	// Only values 0 to 4 are accepted. For an unsupported value Di.w is called before the field is
	// assigned.
	switch (value) {
	case 0:
	case 1:
	case 2:
	case 3:
	case 4:
		break;
	default:
		Di.w(40894479, "Unsupported encryption type");
		break;
	}

	encryptionType = value;
}

/// <summary>
/// Specifies the algorithm to be used by strong encryption eaAES128 sets the encryption algorithm
/// to AES 128-bit eaAES192 sets the encryption algorithm to AES 192-bit eaAES256 sets the encryption
/// algorithm to AES 256-bit eaRC2 sets the encryption algorithm to RC2 (40 or 128 bit only)
/// eaDESRC2 sets the encryption algorithm to DES eaDES3RC2 sets the encryption algorithm to Triple
/// DES.
/// </summary>
public string T() => encryptionAlgorithm;
/// <summary>
/// Specifies the algorithm to be used by strong encryption eaAES128 sets the encryption algorithm
/// to AES 128-bit eaAES192 sets the encryption algorithm to AES 192-bit eaAES256 sets the encryption
/// algorithm to AES 256-bit eaRC2 sets the encryption algorithm to RC2 (40 or 128 bit only)
/// eaDESRC2 sets the encryption algorithm to DES eaDES3RC2 sets the encryption algorithm to Triple
/// DES.
/// </summary>
public void O(string value) => encryptionAlgorithm = value;
/// <summary>
/// Provides a password to be used in encrypted archives.
/// </summary>
public string M() => password;
/// <summary>
/// Provides a password to be used in encrypted archives.
/// </summary>
public void L(string value) => password = value;
/// <summary>
/// Specifies signer's certificate for the requested archive.
/// </summary>
public mA K() => signingCertificate;
/// <summary>
/// Specifies signer's certificate for the requested archive.
/// </summary>
public void H(mA value) {
}

/// <summary>
/// Provides the access to  the input stream from which to read uncompressed file data to pass to
/// the writer.
/// </summary>
public System.IO.Stream H() => fileDataStream;
/// <summary>
/// Provides the access to  the input stream from which to read uncompressed file data to pass to
/// the writer.
/// </summary>
public void Jn(System.IO.Stream value) => fileDataStream = value;
/// <summary>
/// Allows to set an array of bytes which will be used as uncompressed file data to pass to the
/// writer.
/// </summary>
public byte[] I() => fileData;
/// <summary>
/// Allows to set an array of bytes which will be used as uncompressed file data to pass to the
/// writer.
/// </summary>
public void JJ(byte[] value) => fileData = SBUtils.__Global.CloneArray(value);
/// <summary>
/// Specifies the certificate for archive signing.
/// </summary>
public mA Ob() => archiveCertificate;
/// <summary>
/// Specifies the certificate for archive signing.
/// </summary>
public void JA(mA value) {
	// The previous certificate is released first. A null value leaves no certificate, and a
	// non-null value is stored as a deep clone, so later changes to the caller's object do not
	// reach it.
	object obj = archiveCertificate;
	Di.L(ref obj);
	archiveCertificate = (mA) obj;

	if (value != null) {
		archiveCertificate = new mA();
		value.at_.Clone(archiveCertificate.at_, true);
	}
}

/// <summary>
/// Contains certificates for archive encryption.
/// </summary>
public lX OO() => encryptionCertificates;
/// <summary>
/// Contains certificates for archive encryption.
/// </summary>
public void JV(lX value) {
	if (value != encryptionCertificates) {
		if (value != null) {
			// The given list is copied into the owned storage and the public reference points at
			// that storage. Assigning null empties the storage.
			encryptionCertificatesStorage.tW(value);
			encryptionCertificates = encryptionCertificatesStorage;
		} else {
			encryptionCertificatesStorage.Clear();
			encryptionCertificates = null;
		}
	}
}

/// <summary>
/// Provides a password to decrypt existing encrypted archives.
/// </summary>
public string Ol() => decryptionPassword;
/// <summary>
/// Provides a password to decrypt existing encrypted archives.
/// </summary>
public void JQ(string value) => decryptionPassword = value;
/// <summary>
/// Contains certificates to decrypt archives with.
/// </summary>
public lX OW() => decryptionCertificates;
/// <summary>
/// Contains certificates to decrypt archives with.
/// </summary>
public void JM(lX value) {
	// Assigning the storage itself is ignored, so tW never copies a list into itself.
	if (value != decryptionCertificates && value != decryptionCertificatesStorage) {
		if (value != null) {
			decryptionCertificatesStorage.tW(value);
			decryptionCertificates = decryptionCertificatesStorage;
		} else {
			decryptionCertificatesStorage.Clear();
			decryptionCertificates = null;
		}
	}
}

/// <summary>
/// True, if a new archive file is being written now.
/// </summary>
public bool Oe() {
	bool result = false;
	if (archive != null) {
		if (archive is SBArcZip.TElZipWriter) {
			result = (archive as SBArcZip.TElZipWriter).NewArchive;
		} else if (archive is SBArcTar.TElTarWriter) {
			result = (archive as SBArcTar.TElTarWriter).NewArchive;
		} else if (archive is SBArcBZip2.TElBZip2Writer) {
			result = (archive as SBArcBZip2.TElBZip2Writer).NewArchive;
		} else if (archive is SBArcGZip.TElGZipWriter) {
			result = (archive as SBArcGZip.TElGZipWriter).NewArchive;
		}
	}

	return result;
}

/// <summary>
/// True, if an archive is opened.
/// </summary>
public bool Op() {
	bool result = false;
	if (archive != null) {
		if (archive is SBArcZip.TElZipWriter) {
			result = (archive as SBArcZip.TElZipWriter).Opened;
		} else if (archive is SBArcTar.TElTarWriter) {
			result = (archive as SBArcTar.TElTarWriter).Opened;
		} else if (archive is SBArcBZip2.TElBZip2Writer) {
			result = (archive as SBArcBZip2.TElBZip2Writer).Opened;
		} else if (archive is SBArcGZip.TElGZipWriter) {
			result = (archive as SBArcGZip.TElGZipWriter).Opened;
		}
	}

	return result;
}

public vHT Og() => this.files;
/// <summary>
/// Sets a Key Length for strong encryption.
/// </summary>
public int Od() => (int) encryptionKeyLength;
/// <summary>
/// Sets a Key Length for strong encryption.
/// </summary>
public void JI(int value) => encryptionKeyLength = (uint) value;
/// <summary>
/// When True, use PAX extended attributes.
/// </summary>
public bool Ov() => usePax;
/// <summary>
/// When True, use PAX extended attributes.
/// </summary>
public void JR(bool value) => usePax = value;
/// <summary>
/// When True, use old-style Ustar format.
/// </summary>
public bool OS() => useUStar;
/// <summary>
/// When True, use old-style Ustar format.
/// </summary>
public void Jp(bool value) => useUStar = value;
/// <summary>
/// Directory, where temporary file will be create.
/// </summary>
public string OX() => tempPath;
/// <summary>
/// Directory, where temporary file will be create.
/// </summary>
public void JF(string value) => tempPath = value;
protected override string td(string name) {
	if (SBStrUtils.__Global.StringEquals(name, "EncryptionKeyLength", true)) {
		return oB().oi(m);
	} else if (SBStrUtils.__Global.StringEquals(name, "UsePax", true)) {
		return oB().oi(a);
	} else if (SBStrUtils.__Global.StringEquals(name, "UseUStar", true)) {
		return oB().oi(n);
	} else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
		return oB().oi(r);
	} else {
		return base.td(name);
	}
}

protected override void s(string name, string value) {
	if (SBStrUtils.__Global.StringEquals(name, "EncryptionKeyLength", true)) {
		m = oB().tY(value, m);
	} else if (SBStrUtils.__Global.StringEquals(name, "UsePax", true)) {
		a = oB().b(value, a);
	} else if (SBStrUtils.__Global.StringEquals(name, "UseUStar", true)) {
		n = oB().b(value, n);
	} else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
		r = oB().A(value);
	} else {
		base.s(name, value);
	}
}

public vHl(object owner, object context) : base(owner, context) {
	if (owner is vHm) {
		events = (vHm) owner;
	}

	archive = null;
	archiveType = 0;
	// The default compression level is 6.
	compressionLevel = 6;
	archiveFileName = "";
	openedStream = null;
	files = new vHT();
	files.U = false;
	encryptionType = 0;
	encryptionAlgorithm = "";
	encryptionKeyLength = 0;
	password = "";
	signingCertificate = null;
	fileDataStream = null;
	fileData = SBUtils.__Global.EmptyArray();
	archiveCertificate = null;
	encryptionCertificatesStorage = new lX();
	encryptionCertificates = encryptionCertificatesStorage;
	decryptionPassword = "";
	decryptionCertificatesStorage = new lX();
	decryptionCertificates = decryptionCertificatesStorage;
	// PAX and UStar are both on by default and are copied into TAR writers when they are created.
	usePax = true;
	useUStar = true;
	tempPath = "";
}

public override void oh() {
	if (archive != null) {
		OA();
	}

	object obj = archiveCertificate;
	Di.L(ref obj);
	archiveCertificate = (mA) obj;

	obj = encryptionCertificatesStorage;
	Di.L(ref obj);
	encryptionCertificatesStorage = (lX) obj;

	obj = decryptionCertificatesStorage;
	Di.L(ref obj);
	decryptionCertificatesStorage = (lX) obj;

	obj = signingCertificate;
	Di.L(ref obj);
	signingCertificate = (mA) obj;

	obj = files;
	Di.L(ref obj);
	files = (vHT) obj;

	base.oh();
}

/// <summary>
/// Creates a new archive of the given type, without writing anything to disk.
/// </summary>
[fZ("CreateNew")]
public void Jb(int type) {
	if (archive != null) {
		Di.w(1048579, "The archive is already open");
	}

	CreateArchiver(type);

	files.J = true;
	try {
		files.Clear();
	} finally {
		files.J = false;
	}

	try {
		switch (archiveType) {
		case 1:
		case 7:
			(archive as SBArcZip.TElZipWriter).CreateArchive();
			break;
		case 4:
		case 5:
		case 6:
			(archive as SBArcTar.TElTarWriter).CreateArchive();
			break;
		case 2:
			(archive as SBArcGZip.TElGZipWriter).CreateArchive();
			break;
		case 3:
			(archive as SBArcBZip2.TElBZip2Writer).CreateArchive();
			break;
		}

		archiveFileName = "";
	} catch (System.Exception ex) {
		OA();
		fQ.S(ex, "Failed to create the archive");
	}
}

/// <summary>
/// Opens an existing archive file for modification or reading.
/// </summary>
[fZ("Open")]
public void P(int type, string fileName) {
	if (archive != null) {
		Di.w(1048579, "The archive is already open");
	}

	// GZip (2) and BZip2 (3) cannot be opened for modification; only new archives of those types
	// can be created.
	switch (type) {
	case 2:
	case 3:
		Di.w(40894473, "This type of archive is not modifying");
		break;
	}

	if (Di.N(fileName)) {
		Di.w(1048577, "The filename is not set");
	}

	if (!System.IO.File.Exists(fileName)) {
		Di.w(40894465, "The archive file does not exist");
	}

	CreateArchiver(type);

	try {
		archive.Open(fileName, false);
		archiveFileName = fileName;
		ReadEntries();
	} catch (System.Exception ex) {
		// If opening fails the component is closed again, so archive is null and a retry is not
		// blocked by the "already open" check.
		OA();
		fQ.S(ex, "Failed to open the archive");
	}
}

/// <summary>
/// Opens an existing archive from a given input stream.
/// </summary>
[fZ("OpenStream")]
public void c(int type, System.IO.Stream stream) {
	if (archive != null) {
		Di.w(1048579, "The archive is already open");
	}

	switch (type) {
	case 2:
	case 3:
		Di.w(40894473, "This type of archive is not modifying");
		break;
	}

	if (stream == null) {
		Di.w(1048577, "No input stream provided");
	}

	CreateArchiver(type);

	try {
		archive.Open(stream);
		archiveFileName = "";
		ReadEntries();
	} catch (System.Exception ex) {
		OA();
		fQ.S(ex, "Failed to open the archive");
	}
}

/// <summary>
/// Opens an existing archive from a byte array.
/// </summary>
[fZ("OpenBytes")]
public void D(int type, byte[] data) {
	if (archive != null) {
		Di.w(1048579, "The archive is already open");
	}

	switch (type) {
	case 2:
	case 3:
		Di.w(40894473, "This type of archive is not modifying");
		break;
	}

	Int32 length = data == null ? 0 : data.Length;
	if (length == 0) {
		Di.w(1048577, "No input stream provided");
	}

	CreateArchiver(type);

	// The byte array is wrapped in a stream owned by this component; Close releases it.
	openedStream = fQ.r(data);

	try {
		archive.Open(openedStream);
		archiveFileName = "";
		ReadEntries();
	} catch (System.Exception ex) {
		OA();
		fQ.S(ex, "Failed to open the archive");
	}
}

/// <summary>
/// Stores a file in the archive with the given file name.
/// </summary>
[fZ("AddFile")]
public int w(string path, string sourceFile) {
	if (archive == null) {
		Di.w(1048579, "The archive is not opened");
	}

	if (!System.IO.File.Exists(sourceFile)) {
		Di.w(40894465, "The source file does not exist");
	}

	switch (archiveType) {
	case 2:
	case 3:
		// GZip and BZip2 allow one entry, so a second addition is refused.
		if (files.get_Count() > 0) {
			Di.w(40894474, "This type of archive can contain only one file");
		}
		break;
	}

	switch (archiveType) {
	case 2:
	case 3:
		break;
	default:
		// Missing parent directory entries are queued first. For example, "a/b/c.txt" queues "a/b"
		// and then "a".
		AddDirectoryEntries(SBStrUtils.__Global.ZipPathCutLastComponent(path));
		break;
	}

	vHJ entry = new vHJ();
	try {
		entry.dpb = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
		entry.q(sourceFile);
		entry.C = 0;
		entry.e = 0;
		entry.o = true;
	} catch {
		object obj = entry;
		Di.L(ref obj);
		entry = (vHJ) obj;
		throw;
	}

	return files.L(entry);
}

/// <summary>
/// Stores a file in the archive with the given file name, which will be modified later.
/// </summary>
[fZ("AddVirtual")]
public int Js(string path) {
	if (archive == null) {
		Di.w(1048579, "The archive is not opened");
	}

	if (Di.N(path)) {
		Di.w(1048578, "The source filename is empty");
	}

	switch (archiveType) {
	case 2:
	case 3:
		if (files.get_Count() > 0) {
			Di.w(40894474, "This type of archive can contain only one file");
		}
		break;
	}

	switch (archiveType) {
	case 2:
	case 3:
		break;
	default:
		AddDirectoryEntries(SBStrUtils.__Global.ZipPathCutLastComponent(path));
		break;
	}

	vHJ entry = new vHJ();
	try {
		entry.dpb = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
		entry.C = 1;
		entry.e = 0;
		entry.o = true;
	} catch {
		object obj = entry;
		Di.L(ref obj);
		entry = (vHJ) obj;
		throw;
	}

	return files.L(entry);
}

/// <summary>
/// Adds a set of files from a disk directory.
/// </summary>
[fZ("AddFiles")]
public void X(string path, string source, bool recursive) {
	string sourceDir = null;

	if (archive == null) {
		Di.w(1048579, "The archive is not opened");
	}

	switch (archiveType) {
	case 2:
	case 3:
		if (files.get_Count() > 0) {
			Di.w(40894474, "This type of archive can contain only one file");
		}
		break;
	}

	string archivePath = SBStrUtils.__Global.ZipTrimLeadingSlash(path);
	SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
	SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
	object obj;
	try {
		string mask;
		// A wildcard source is split at its last backslash. For example, "C:\\d\\*.txt" becomes
		// directory "C:\\d\\" and mask "*.txt"; without a backslash the whole string is the mask
		// and the directory is empty.
		if (SBStrUtils.__Global.StringIndexOf(source, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(
			source, '?') >= 0) {
			int index = SBStrUtils.__Global.StringLastIndexOf(source, '\\');
			if (index >= 0) {
				sourceDir = SBStrUtils.__Global.StringSubstring(source, 0, index + 1);
				mask = SBStrUtils.__Global.StringSubstring(source, index + 1);
			} else {
				sourceDir = "";
				mask = source;
			}
		} else {
			// When a whole directory is given, that directory becomes a folder entry under path
			// and its contents are placed beneath it.
			if (archiveType != 2 && archiveType != 3 && adapter.DirectoryExists(source)) {
				vHJ dirEntry = new vHJ();
				try {
					archivePath = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path), SBStrUtils.__Global.
						PathLastComponent(source));
					dirEntry.dpb = archivePath;
					dirEntry.q(sourceDir);
					dirEntry.C = 0;
					dirEntry.e = 0;
					dirEntry.dpe = true;
					dirEntry.o = true;
					files.Add(dirEntry);
				} finally {
					obj = dirEntry;
					Di.L(ref obj);
					dirEntry = (vHJ) obj;
				}
			}

			sourceDir = source;
			mask = "*";
		}

		Int32 result = adapter.EnumDirectoryEntries(sourceDir, mask, recursive, out entries);
		if (result != 0) {
			Di.w(result, "Failed to enumerate directory");
		}

		int count = entries.Count;
		for (int i = 0; i < count; i++) {
			bool include;
			if (((int) entries[i].FileType) == VfsFileTypeFile) {
				include = true;
			} else if (((int) entries[i].FileType) == VfsFileTypeDirectory) {
				include = archiveType != 2 && archiveType != 3;
			} else {
				include = false;
			}

			if (include) {
				if (!recursive && ((int) entries[i].FileType) == VfsFileTypeDirectory) {
					continue;
				}

				bool addParents;
				// Parent directories are queued only for a narrowing mask; with "*" or "*.*" the
				// enumeration already yields every directory.
				if (!(mask == "*" || mask == "*.*")) {
					addParents = archiveType != 2 && archiveType != 3;
				} else {
					addParents = false;
				}

				if (addParents) {
					AddDirectoryEntries(SBStrUtils.__Global.ZipPathConcatenate(archivePath, SBStrUtils.__Global.PathCutLastComponent
						(entries[i].FullName)));
				}

				vHJ entry = new vHJ();
				try {
					entry.dpb = SBStrUtils.__Global.ZipPathConcatenate(archivePath, entries[i].FullName);
					entry.q(SBStrUtils.__Global.PathConcatenate(sourceDir, entries[i].FullName));
					entry.C = 0;
					entry.e = 0;
					entry.o = true;
					if (((int) entries[i].FileType) == VfsFileTypeDirectory) {
						entry.dpe = true;
					}

					files.Add(entry);

					// For GZip and BZip2 only the first matching file is taken.
					if (archiveType == 2 || archiveType == 3) {
						return;
					}
				} finally {
					obj = entry;
					Di.L(ref obj);
					entry = (vHJ) obj;
				}
			}
		}
	} finally {
		obj = entries;
		Di.L(ref obj);
		entries = (SBCustomFSAdapter.TElVFSEntryInformationList) obj;
		obj = adapter;
		Di.L(ref obj);
		adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter) obj;
	}
}

/// <summary>
/// Adds an entry for empty directory to the given archive.
/// </summary>
[fZ("AddEmptyDir")]
public int Ju(string path) {
	if (archive == null) {
		Di.w(1048579, "The archive is not opened");
	}

	if (Di.N(path)) {
		Di.w(1048578, "The source folder name is empty");
	}

	switch (archiveType) {
	case 2:
	case 3:
		Di.w(40894480, "This type of archive cannot contain folders");
		break;
	}

	switch (archiveType) {
	case 2:
	case 3:
		break;
	default:
		AddDirectoryEntries(SBStrUtils.__Global.ZipPathCutLastComponent(path));
		break;
	}

	vHJ entry = new vHJ();
	try {
		entry.dpb = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
		entry.C = 0;
		entry.e = 0;
		entry.dpe = true;
		entry.o = true;
	} catch {
		object obj = entry;
		Di.L(ref obj);
		entry = (vHJ) obj;
		throw;
	}

	return files.L(entry);
}

/// <summary>
/// Replaces the data of a file in the archive with the contents of a disk file.
/// </summary>
[fZ("UpdateFile")]
public void y(string path, string sourceFile) {
	if (archive == null) {
		Di.w(1048579, "The archive is not opened");
	}

	if (!System.IO.File.Exists(sourceFile)) {
		Di.w(40894465, "The source file does not exist");
	}

	switch (archiveType) {
	case 2:
	case 3:
		Di.w(40894473, "This type of archive is not modifying");
		break;
	}

	vHJ entry = FindEntry(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));

	if (entry != null) {
		if (!entry.dpk) {
			Di.w(40894476, "Cannot update new file in archive");
		}

		entry.q(sourceFile);
		entry.C = 0;
		entry.e = 2;
	} else {
		Di.w(40894475, "The specified file was not found in archive");
	}
}

/// <summary>
/// Marks a file in the archive to be updated with data provided later.
/// </summary>
[fZ("UpdateVirtual")]
public void Je(string path) {
	if (archive == null) {
		Di.w(1048579, "The archive is not opened");
	}

	switch (archiveType) {
	case 2:
	case 3:
		Di.w(40894473, "This type of archive is not modifying");
		break;
	}

	vHJ entry = FindEntry(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));

	if (entry != null) {
		if (!entry.dpk) {
			Di.w(40894476, "Cannot update new file in archive");
		}

		entry.C = 1;
		entry.e = 2;
	} else {
		Di.w(40894475, "The specified file was not found in archive");
	}
}

/// <summary>
/// Updates a set of files from a directory to the archive.
/// </summary>
[fZ("UpdateFiles")]
public void s(string path, string source, bool addNewFiles, bool removeMissingFiles, bool recursive) {
	if (archive == null) {
		Di.w(1048579, "The archive is not opened");
	}

	switch (archiveType) {
	case 2:
	case 3:
		Di.w(40894473, "This type of archive is not modifying");
		break;
	}

	string archivePath = SBStrUtils.__Global.ZipTrimLeadingSlash(path);
	SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
	SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
	string sourceDir;
	string mask;
	object obj;
	try {
		if (SBStrUtils.__Global.StringIndexOf(source, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(
			source, '?') >= 0) {
			int index = SBStrUtils.__Global.StringLastIndexOf(source, '\\');
			if (index >= 0) {
				sourceDir = SBStrUtils.__Global.StringSubstring(source, 0, index + 1);
				mask = SBStrUtils.__Global.StringSubstring(source, index + 1);
			} else {
				sourceDir = "";
				mask = source;
			}
		} else {
			if (archiveType != 2 && archiveType != 3 && adapter.DirectoryExists(source)) {
				archivePath = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path), SBStrUtils.__Global.
					PathLastComponent(source));
			}

			sourceDir = source;
			mask = "*";
		}

		Int32 result = adapter.EnumDirectoryEntries(sourceDir, mask, recursive, out entries);
		if (result != 0) {
			Di.w(result, "Failed to enumerate directory");
		}

		int count = entries.Count;
		for (int i = 0; i < count; i++) {
			if (((int) entries[i].FileType) == VfsFileTypeFile || ((int) entries[i].FileType) == VfsFileTypeDirectory) {
				if (!recursive && ((int) entries[i].FileType) == VfsFileTypeDirectory) {
					continue;
				}

				vHJ entry = FindEntry(SBStrUtils.__Global.ZipPathConcatenate(archivePath, entries[i].FullName));
				if (entry != null) {
					if (entry.dpk) {
						entry.q(SBStrUtils.__Global.PathConcatenate(sourceDir, entries[i].FullName));
						entry.C = 0;
						entry.e = 2;
						// An existing entry is marked for replacement and takes the modification
						// time reported for the disk file.
						entry.a = entries[i].DateModified;
					}
				} else if (addNewFiles) {
					if (!(mask == "*" || mask == "*.*")) {
						AddDirectoryEntries(SBStrUtils.__Global.ZipPathConcatenate(archivePath, SBStrUtils.__Global.PathCutLastComponent(
							entries[i].FullName)));
					}

					vHJ newEntry = new vHJ();
					try {
						newEntry.dpb = SBStrUtils.__Global.ZipPathConcatenate(archivePath, entries[i].FullName);
						newEntry.q(SBStrUtils.__Global.PathConcatenate(sourceDir, entries[i].FullName));
						newEntry.C = 0;
						newEntry.e = 0;
						newEntry.o = true;
						files.Add(newEntry);
					} finally {
						obj = newEntry;
						Di.L(ref obj);
						newEntry = (vHJ) obj;
					}
				}
			}
		}
	} finally {
		obj = entries;
		Di.L(ref obj);
		entries = (SBCustomFSAdapter.TElVFSEntryInformationList) obj;
		obj = adapter;
		Di.L(ref obj);
		adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter) obj;
	}

	// Only entries that were stored unchanged (action 1) and lie under the target path can be
	// marked for removal. Directories match by exact path or prefix; files in recursive mode must
	// also match the mask.
	if (removeMissingFiles) {
		files.J = true;
		try {
			int count = files.get_Count();
			for (int i = 0; i < count; i++) {
				if (files.V(i).e == 1) {
					if (files.V(i).iC()) {
						if ((!recursive && SBStrUtils.__Global.StringEquals(files.V(i).@is(), archivePath, true)) ||
							(recursive && SBStrUtils.__Global.StringStartsWith(files.V(i).@is(), SBStrUtils.__Global.ZipPathNormalizeSlashes(
							archivePath + "\\"), true))) {
							files.V(i).e = 3;
						}
					} else {
						string entryDir = SBStrUtils.__Global.ZipPathCutLastComponent(files.V(i).@is());
						if ((!recursive && SBStrUtils.__Global.StringEquals(entryDir, archivePath, false)) ||
							(recursive && SBStrUtils.__Global.StringStartsWith(entryDir, SBStrUtils.__Global.ZipPathNormalizeSlashes(archivePath + "\\"), false) &&
							SBStrUtils.__Global.ZipPathMatchesMask(SBStrUtils.__Global.ZipPathLastComponent(files.V(i).@is()), mask, false))) {
							files.V(i).e = 3;
						}
					}
				}
			}
		} finally {
			files.J = false;
		}
	}
}

/// <summary>
/// Removes the file with the specified name from the archive.
/// </summary>
[fZ("Remove")]
public void JC(string mask) {
	if (archive == null) {
		Di.w(1048579, "The archive is not opened");
	}

	if (Di.N(mask)) {
		Di.w(1048578, "The source filename is empty");
	}

	int index = 0;
	while (index < files.get_Count()) {
		if (SBStrUtils.__Global.PathMatchesMask(files.V(index).@is(), mask, false)) {
			// Entries added in this session are dropped from the list outright; stored entries are
			// marked with action 3 and removed at save time. The index advances only when nothing
			// is removed.
			if (files.V(index).iM()) {
				files.RemoveAt(index);
			} else {
				files.V(index).e = 3;
				index++;
			}
		} else {
			index++;
		}
	}
}

/// <summary>
/// Writes the modified or new archive to the disk.
/// </summary>
[fZ("Save")]
public void Jy(string fileName) {
	if (archiveCertificate != null) {
		throw new DT("Archive signing not yet implemented");
	}

	if (Di.N(fileName)) {
		Di.w(1048577, "The filename is not set");
	}

	// An existing file may be overwritten only when it is the archive that was opened.
	if (!SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true) &&
		System.IO.File.Exists(fileName)) {
		Di.w(40894478, "The output file with this name already exists");
	}

	// Archives other than ZIP accept only encryption types 0 and 1; any other type is rejected
	// before anything is written.
	if (archiveType != 1 && archiveType != 7 && encryptionType != 0 && encryptionType != 1) {
		Di.w(1048577, "Unsupported encryption type");
	}

	SetupEncryption();
	ApplyChanges(fileName, null);

	if (SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true)) {
		switch (archiveType) {
		case 4:
		case 5:
		case 6:
			(archive as SBArcTar.TElTarWriter).Compress();
			break;
		case 1:
		case 7:
			(archive as SBArcZip.TElZipWriter).Compress();
			break;
		}
	} else {
		switch (archiveType) {
		case 4:
		case 5:
		case 6:
			(archive as SBArcTar.TElTarWriter).Compress(fileName);
			break;
		case 1:
		case 7:
			(archive as SBArcZip.TElZipWriter).Compress(fileName);
			break;
		}
	}

	// The entry list is rebuilt from the writer after saving, so the queued actions are cleared
	// and every entry is reported as already stored.
	ReadEntries();
}

/// <summary>
/// Writes the modified or new archive to the given stream.
/// </summary>
[fZ("SaveStream")]
public void Jw(System.IO.Stream stream) {
	if (archiveCertificate != null) {
		throw new DT("Archive signing not yet implemented");
	}

	if (archiveType != 1 && archiveType != 7 && encryptionType != 0 && encryptionType != 1) {
		Di.w(1048577, "Unsupported encryption type");
	}

	SetupEncryption();
	ApplyChanges("", stream);

	switch (archiveType) {
	case 4:
	case 5:
	case 6:
		(archive as SBArcTar.TElTarWriter).Compress(stream);
		break;
	case 1:
	case 7:
		(archive as SBArcZip.TElZipWriter).Compress(stream);
		break;
	}

	ReadEntries();
}

/// <summary>
/// Writes the modified or new archive to the array of bytes and return this array.
/// </summary>
[fZ("SaveBytes")]
public byte[] OY() {
	System.IO.MemoryStream stream = new System.IO.MemoryStream();
	try {
		Jw(stream);
		return fQ.V(stream);
	} finally {
		object obj = stream;
		Di.L(ref obj);
		stream = (System.IO.MemoryStream) obj;
	}
}

/// <summary>
/// Closes the archive.
/// </summary>
[fZ("Close")]
public void OA() {
	// The entry list is cleared under J set to true and J is restored in finally, the same guard
	// used wherever the whole list is wiped; an exception in Clear still leaves J false.
	files.J = true;
	try {
		files.Clear();
	} finally {
		files.J = false;
	}

	object obj;
	// A stream created by the byte-array open is owned here and released on close; a stream handed
	// in by the caller is never stored in openedStream, so it is left to the caller.
	if (openedStream != null) {
		obj = openedStream;
		Di.L(ref obj);
		openedStream = (System.IO.Stream) obj;
		openedStream = null;
	}

	if (archive != null) {
		archive.Close();
		obj = archive;
		Di.L(ref obj);
		archive = (SBArcBase.TElBaseArchive) obj;
	}

	// archive is nulled even when it was already null, so every open method's "already open" check
	// passes again after Close.
	archive = null;
}

public override Dr.Az oB() => vHl.iV.V;
public class iV : fl.Ay {
	internal static readonly iV V;

	public override Type oR() => typeof (vHl);

	static iV() => V = new iV();

	public override object C(object owner, object context) => new vHl(owner, context);

	public override void on() => base.on();

	public override void ov() => base.ov();
}
}
}
