using System;
using System.IO;
using System.Globalization;
using System.Security.Cryptography;
#if MONO
#else
#endif

namespace XmlEncryption
{
    internal sealed class ZipArchiveWriter : ArchiveExtractor, IProgressListener
    {
        protected internal ZipArchive Reader;
        byte[] archiveData = null;
        protected internal string HashAlgorithmName = "";
        internal bool MarkAsText = false;
        internal bool StreamingEncryption = false;
        internal bool AesGenerateUniqueKeys = false;
        bool ignoreVersion = false;
        bool useFileModifiedByte = false;
        bool inheritPermissions = false;
        string password = "";
        int encryptionAlgorithm = 0;
        long startingOffset = 0;
        int compressionMethod = 0;
        int subAllocSize = 64;
        int maxModelOrder = 16;
        int blockSize = 9;
        bool closeArchiveAfterCompress = true;
        int writeState = NormalState;
        bool forceZip64 = false;

        bool useIBM437 = true;

        bool scanned = false;

        bool enableDeleteFileEvents = false;

        bool usePlatformCompressionApi = false;

        private static int NormalState = 0;
        private static int StreamHeldState = 1;

        internal IEntryTarget OutputStream2 = null;
        public void ReportBlockProgress(byte[] data, int offset, int count)
        {
            ReportProgress(data, count, ArchivePath, BytesDone);
        }
        public void SetStartingOffset(long offset)
        {
            startingOffset = offset;
        }
        public long GetCompression()
        {
            return startingOffset;
        }
        public bool GetStreamAsync()
        {
            return inheritPermissions;
        }
        public void SetInheritPermissions(bool value)
        {
            inheritPermissions = value;
        }
        public void SetPassword(string value)
        {
            password = value == null ? "" : value;

            for (int index = 0; index < entries.Count; index++)
            {
                ((TarEntryHeader)entries[index]).SetMagic(password);
            }
        }
        public bool IsEnableDeleteFileEvents()
        {
            return enableDeleteFileEvents;
        }
        public bool IsBusy()
        {
            return closeArchiveAfterCompress;
        }
        public void SetCloseArchiveAfterCompress(bool value)
        {
            closeArchiveAfterCompress = value;
        }
        public int GetArchivePath()
        {
            return compressionMethod;
        }
        public void SetCompressionMethod(int value)
        {
            compressionMethod = value;
        }
        public int IsStreamingEnabled()
        {
            return subAllocSize;
        }
        public void SetSubAllocSize(int value)
        {
            subAllocSize = value;
        }
        public int SelectEntries()
        {
            return this.maxModelOrder;
        }
        public void SetMaximumModelOrder(int value)
        {
            this.maxModelOrder = value;
        }
        public string GetHashAlgorithm()
        {
            return HashAlgorithmName;
        }
        public void FilePattern(string value)
        {
            if (value == null) value = "";
            HashAlgorithmName = value;
        }
        public override EntryList GetEntries()
        {
            return entries;
        }

        protected internal override void AddEntry()
        {
            entries.Add(new ZipEntryRecord());
        }

        private byte[] EncodePassword(string value)
        {
            if (value.Equals("")) return new byte[0];
            else if (TextEncoding.Equals("")) return StringUtils.nJ(value);
            else return StringUtils.sd(value, TextEncoding);
        }

        public void SetMarkAsText(bool value)
        {
            MarkAsText = value;
        }
        public bool IsMarkAsText()
        {
            return MarkAsText;
        }
        public void SetStreamingEncryption(bool value)
        {
            this.StreamingEncryption = value;
        }
        public bool IsStreamingEncryption()
        {
            return this.StreamingEncryption;
        }
        public void SetAesGenerateUniqueKeys(bool value)
        {
            AesGenerateUniqueKeys = value;
            for (int index = 0; index < entries.Count; index++)
            {
                ((TarEntryHeader)entries[index]).SetDirectory(value);
            }
        }
        public bool IsAesGenerateUniqueKeys()
        {
            return AesGenerateUniqueKeys;
        }
        public override void SetArchivePath(string path)
        {
            base.SetArchivePath(path);
            archiveData = null;
        }

        public ZipArchiveWriter(object listener, object owner) : base(owner)
        {
            if (listener is IPasswordListener)
            {
                Listener = (IPasswordListener)listener;
            }
        }
        protected internal void ProcessEntry(int index, IEntryTarget target)
        {
            bool[] skip = new bool[] { ValidateInput(((TarEntryHeader)entries[index]).GetLinkName(), index) };
            if (!IsWithinCurrentFolder(index))
            {
                skip[0] = true;
                ReportErrorChecked("File has relative path outside the root folder.", 136, index, ((TarEntryHeader)entries[index]).GetGroupName(), true);
            }
            RequestDecision(index, skip);
            if (skip[0])
            {
                return;
            }

            if (((TarEntryHeader)entries[index]).GetReadStream() == null && IsDirectoryPath(((TarEntryHeader)entries[index]).GetLinkName()))
            {
                int attributes = GetAttributes(new ArchiveFile(((TarEntryHeader)entries[index]).GetLinkName()), true);
                ((TarEntryHeader)entries[index]).SetUserId(attributes);
            }

            int entryAttributes = ((TarEntryHeader)entries[index]).GetUserId();
            String entryPassword = ((TarEntryHeader)entries[index]).GetMagic();
            if (entryPassword == null) entryPassword = "";
            String[] passwords = new String[] { entryPassword };
            RequestPassword(index, passwords);
            if (!entryPassword.Equals(passwords[0]))
            {
                entryPassword = passwords[0];

            }
            ZipEntry written = this.CreateEntryRecord(((TarEntryHeader)entries[index]).GetGroupName(), ((TarEntryHeader)entries[index]).GetLinkName(), entryAttributes, ((TarEntryHeader)entries[index]).GetUserName(), ((TarEntryHeader)entries[index]).GetReadStream(), DosTimeConverter.n(((TarEntryHeader)entries.G(index)).GetFileSize()), target, ((TarEntryHeader)entries[index]).GetFormatVersion(), entryPassword, ((TarEntryHeader)entries[index]).IsDirectory(), ((TarEntryHeader)entries[index]).GetFileType(), ((TarEntryHeader)entries[index]).IsChecksumEnabled(), ((TarEntryHeader)entries[index]).GetExtendedHeader());

            if (!Aborted)
            {
                ((TarEntryHeader)entries[index]).SetModTime(written.b());
                ((TarEntryHeader)entries[index]).SetStoredSize(written.f());
                ((TarEntryHeader)entries[index]).SetRealSize(written.Q());
                ((TarEntryHeader)entries[index]).SetFinished(true);
                ((TarEntryHeader)entries[index]).SetChecksumBytes(written.I());
                ReportStatus(index);
            }
        }

        private long ComputeCrc(string path, ByteStream stream)
        {
            if (stream == null)
            {
                FileInputStream input = new FileInputStream(path);
                byte[] buffer = new byte[ArchiverBase.BufferSize];
                int read = 0;
                Tracker crc = new Tracker();
                while ((read = input.L(buffer, 0, ArchiverBase.BufferSize)) != -1) crc.E(buffer, 0, read);
                input.VF();
                return crc.Vj();
            }
            else
            {
                long total = 0;
                byte[] buffer = new byte[ArchiverBase.BufferSize];
                int read = 0;


                Tracker crc = new Tracker();
                while ((read = stream.L(buffer, 0, ArchiverBase.BufferSize)) != -1)
                {
                    total += read;
                    crc.E(buffer, 0, read);
                }
                stream.VD(-1 * total);
                if (!stream.VP())
                {
                    throw new ArchiveException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
                }
                return crc.Vj();
            }
        }

        private async System.Threading.Tasks.Task<long> ComputeCrcAsync(string path, ByteStream stream)
        {
            if (stream == null)
            {
                FileInputStream input = new FileInputStream(path);
                byte[] buffer = new byte[ArchiverBase.BufferSize];
                int read = 0;
                Tracker crc = new Tracker();
                while ((read = await input.S(buffer, 0, ArchiverBase.BufferSize)) != -1) crc.E(buffer, 0, read);
                input.VF();
                return crc.Vj();
            }
            else
            {
                long total = 0;
                byte[] buffer = new byte[ArchiverBase.BufferSize];
                int read = 0;
                Tracker crc = new Tracker();
                while ((read = await stream.S(buffer, 0, ArchiverBase.BufferSize)) != -1)
                {
                    total += read;
                    crc.E(buffer, 0, read);
                }
                stream.VD(-1 * total);
                if (!stream.VP())
                {
                    throw new ArchiveException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
                }
                return crc.Vj();
            }
        }

        public ZipEntry CreateEntryRecord(string name, string path, int attributes, string entryComment, ByteStream input, long modTime, IEntryTarget target, int entryAlgorithm, string entryPassword, bool uniqueKeys, int level, bool readFromFile, byte[] salt)
        {
            bool reportsProgress = target is EntryWriter || target is ZipFileWriter;



            ZipEntry entry = new ZipEntry(name);



            if (input != null || !readFromFile)
            {
                entry.nf(modTime);
            }
            else
            {
                entry.nf(new ArchiveFile(path).r());
            }
            entry.nx(attributes);
            entry.nh(entryComment);



            entry.nA(IsMarkAsText());

            //Directories do not need a password.
            if (IsDirectoryPath(path) || (attributes & 0x10) == 0x10)
            {
                entry.k(0);
                entry.nQ(10);



                entry.f(0);
                entry.T(0);



                target.WriteEntry(entry);
            }
            else
            {
                if (level < 0) level = Compression;
                entry.G(level);
                if (level == 0)
                {
                    entry.k(0);
                    entry.nQ(10);
                }
                else
                {
                    switch (compressionMethod)
                    {
                        case 0:
                            entry.k(8);
                            target.SetBufferSize(level);
                            break;
                        case 1:
                            entry.k(98);
                            break;
                        case 2:
                            entry.k(12);
                            break;
                    }
                }

                if (!password.Equals("") || !entryPassword.Equals(""))
                {
                    entry.nG(TextEncoding);
                    entry.nO(password.Equals("") ? entryPassword : password);
                    entry.d(true);

                    if (password.Equals(""))
                        entry.nk(uniqueKeys);
                    else
                        entry.nk(AesGenerateUniqueKeys);

                    entry.ns(salt);

                    if (!password.Equals(""))
                        entryAlgorithm = encryptionAlgorithm;

                    if (entryAlgorithm == 0)
                    {
                        if (!useFileModifiedByte)
                        {
                            entry.Q(input != null || readFromFile ? ComputeCrc(path, input) : 0L);
                        }
                        else
                        {
                            entry.r(true);
                        }
                    }
                    else
                    {
                        entry.nY(entryAlgorithm);
                    }
                }

                if (input != null)
                {
                    if (input.gzs.Length > 4200000000L)
                    {
                        entry.Y(true);
                    }
                }
                else if (new ArchiveFile(path).b() > 4200000000L)
                {
                    entry.Y(true);
                }

                if (forceZip64)
                {
                    entry.Y(true);
                }




                target.WriteEntry(entry);




                if (input == null & readFromFile)
                {
                    input = new FileInputStream(path);
                }



                if (input != null)
                {



                    System.Security.Cryptography.HashAlgorithm hash = null;
                    if (!StringUtils.ny(base.GetHashAlgorithm()))
                    {
                        try
                        {
                            hash = CryptoHelper.a(base.GetHashAlgorithm());
                        }
                        catch (CryptographicException)
                        {
                            throw new ArchiveException(300, "Not supported hash algorithm:" + base.GetHashAlgorithm());
                        }
                    }
                    byte[] buffer = new byte[ArchiverBase.BufferSize];
                    int read = 0;
                    try
                    {
                        byte[] hashOutput = new byte[ArchiverBase.BufferSize];



                        while ((read = input.L(buffer, 0, ArchiverBase.BufferSize)) != -1 && !Aborted)
                        {
                            BytesDone += read;
                            if (reportsProgress)
                            {
                                ReportProgress((byte[])null, 0, ArchivePath, BytesDone);
                            }

                            if (read > 0 && hash != null)
                            {
                                try
                                {



                                    hash.TransformBlock(buffer, 0, read, hashOutput, 0);
                                }
                                catch (CryptographicException hashError)
                                {
                                    throw new ArchiveException(301, "Error computing hash:" + ArchiveException.k(hashError));
                                }
                            }
                            target.Write(buffer, 0, read);

                            ((BaseEncoder)this).H(0);
                        }
                        if (hash != null)
                        {
                            try
                            {
                                hash.TransformFinalBlock(Constants.ajx, 0, 0);
                            }
                            catch (CryptographicException hashError)
                            {
                                throw new ArchiveException(301, "Error computing hash:" + ArchiveException.k(hashError));
                            }



                            entry.v(hash.Hash);
                        }
                    }
                    finally
                    {
                        input.VF();
                    }
                }

                if (Aborted) return null;

                target.FlushBuffers();
            }
            return entry;
        }




        public async System.Threading.Tasks.Task<ZipEntry> CreateEntryRecordAsync(string name, string path, int attributes, string entryComment, ByteStream input, long modTime, IEntryTarget target, int entryAlgorithm, string entryPassword, bool uniqueKeys, int level, bool readFromFile, byte[] salt)
        {
            bool reportsProgress = target is EntryWriter || target is ZipFileWriter;



            ZipEntry entry = new ZipEntry(name);



            if (input != null || !readFromFile)
            {
                entry.nf(modTime);
            }
            else
            {
                entry.nf(new ArchiveFile(path).r());
            }
            entry.nx(attributes);
            entry.nh(entryComment);



            entry.nA(IsMarkAsText());

            //Directories do not need a password.
            if (IsDirectoryPath(path) || (attributes & 0x10) == 0x10)
            {
                entry.k(0);
                entry.nQ(10);



                entry.f(0);
                entry.T(0);



                await target.WriteEntryAsync(entry);
            }
            else
            {
                if (level < 0) level = Compression;
                entry.G(level);
                if (level == 0)
                {
                    entry.k(0);
                    entry.nQ(10);
                }
                else
                {
                    switch (compressionMethod)
                    {
                        case 0:
                            entry.k(8);
                            target.SetBufferSize(level);
                            break;
                        case 1:
                            entry.k(98);
                            break;
                        case 2:
                            entry.k(12);
                            break;
                    }
                }

                if (!password.Equals("") || !entryPassword.Equals(""))
                {
                    entry.nG(TextEncoding);
                    entry.nO(password.Equals("") ? entryPassword : password);
                    entry.d(true);

                    if (password.Equals(""))
                        entry.nk(uniqueKeys);
                    else
                        entry.nk(AesGenerateUniqueKeys);

                    entry.ns(salt);

                    if (!password.Equals(""))
                        entryAlgorithm = encryptionAlgorithm;

                    if (entryAlgorithm == 0)
                    {
                        if (!useFileModifiedByte)
                        {
                            entry.Q(input != null || readFromFile ? await ComputeCrcAsync(path, input) : 0L);
                        }
                        else
                        {
                            entry.r(true);
                        }
                    }
                    else
                    {
                        entry.nY(entryAlgorithm);
                    }
                }

                if (input != null)
                {
                    if (input.gzs.Length > 4200000000L)
                    {
                        entry.Y(true);
                    }
                }
                else if (new ArchiveFile(path).b() > 4200000000L)
                {
                    entry.Y(true);
                }

                if (forceZip64)
                {
                    entry.Y(true);
                }




                await target.WriteEntryAsync(entry);




                if (input == null & readFromFile)
                {
                    input = new FileInputStream(path);
                }



                if (input != null)
                {



                    System.Security.Cryptography.HashAlgorithm hash = null;
                    if (!StringUtils.ny(base.GetHashAlgorithm()))
                    {
                        try
                        {
                            hash = CryptoHelper.a(base.GetHashAlgorithm());
                        }
                        catch (CryptographicException)
                        {
                            throw new ArchiveException(300, "Not supported hash algorithm:" + base.GetHashAlgorithm());
                        }
                    }
                    byte[] buffer = new byte[ArchiverBase.BufferSize];
                    int read = 0;
                    try
                    {
                        byte[] hashOutput = new byte[ArchiverBase.BufferSize];



                        while ((read = await input.S(buffer, 0, ArchiverBase.BufferSize)) != -1 && !Aborted)
                        {
                            BytesDone += read;
                            if (reportsProgress)
                            {
                                ReportProgress((byte[])null, 0, ArchivePath, BytesDone);
                            }

                            if (read > 0 && hash != null)
                            {
                                try
                                {



                                    hash.TransformBlock(buffer, 0, read, hashOutput, 0);
                                }
                                catch (CryptographicException hashError)
                                {
                                    throw new ArchiveException(301, "Error computing hash:" + ArchiveException.k(hashError));
                                }
                            }



                            await target.WriteAsync(buffer, 0, read);
                            await BO(0);
                        }
                        if (hash != null)
                        {
                            try
                            {
                                hash.TransformFinalBlock(Constants.ajx, 0, 0);
                            }
                            catch (CryptographicException hashError)
                            {
                                throw new ArchiveException(301, "Error computing hash:" + ArchiveException.k(hashError));
                            }



                            entry.v(hash.Hash);
                        }
                    }
                    finally
                    {
                        input.VF();
                    }
                }

                if (Aborted) return null;

                await target.FlushBuffersAsync();
            }
            return entry;
        }

        protected internal async System.Threading.Tasks.Task ProcessEntryAsync(int index, IEntryTarget target)
        {
            bool[] skip = new bool[] { ValidateInput(((TarEntryHeader)entries[index]).GetLinkName(), index) };
            if (!IsWithinCurrentFolder(index))
            {
                skip[0] = true;
                ReportErrorChecked("File has relative path outside the root folder.", 136, index, ((TarEntryHeader)entries[index]).GetGroupName(), true);
            }

            RequestDecision(index, skip);

            if (skip[0])
            {
                return;
            }

            if (((TarEntryHeader)entries[index]).GetReadStream() == null && IsDirectoryPath(((TarEntryHeader)entries[index]).GetLinkName()))
            {
                int attributes = GetAttributes(new ArchiveFile(((TarEntryHeader)entries[index]).GetLinkName()), true);
                ((TarEntryHeader)entries[index]).SetUserId(attributes);
            }

            int entryAttributes = ((TarEntryHeader)entries[index]).GetUserId();
            String entryPassword = ((TarEntryHeader)entries[index]).GetMagic();
            if (entryPassword == null) entryPassword = "";
            String[] passwords = new String[] { entryPassword };
            RequestPassword(index, passwords);
            if (!entryPassword.Equals(passwords[0]))
            {
                entryPassword = passwords[0];

            }
            ZipEntry written = await CreateEntryRecordAsync(((TarEntryHeader)entries[index]).GetGroupName(), ((TarEntryHeader)entries[index]).GetLinkName(), entryAttributes, ((TarEntryHeader)entries[index]).GetUserName(), ((TarEntryHeader)entries[index]).GetReadStream(), DosTimeConverter.n(((TarEntryHeader)entries.G(index)).GetFileSize()), target, ((TarEntryHeader)entries[index]).GetFormatVersion(), entryPassword, ((TarEntryHeader)entries[index]).IsDirectory(), ((TarEntryHeader)entries[index]).GetFileType(), ((TarEntryHeader)entries[index]).IsChecksumEnabled(), ((TarEntryHeader)entries[index]).GetExtendedHeader());

            if (!Aborted)
            {
                ((TarEntryHeader)entries[index]).SetModTime(written.b());
                ((TarEntryHeader)entries[index]).SetStoredSize(written.f());
                ((TarEntryHeader)entries[index]).SetRealSize(written.Q());
                ((TarEntryHeader)entries[index]).SetFinished(true);
                ((TarEntryHeader)entries[index]).SetChecksumBytes(written.I());
                ReportStatus(index);
            }
        }

        public bool ContainsEntryName(string name)
        {
            for (int index = 0; index < entries.Count; index++) if (((TarEntryHeader)entries[index]).GetGroupName().Equals(name)) return true;
            return false;
        }

        public async System.Threading.Tasks.Task AppendAsync()
        {
            if (base.IsBusy()) Fail(125, "Component is busy.");

            if (archiveData != null && archiveData.Length != 0)
            {
                Fail(121, "Append not supported for in-memory archives.");
            }
            else if (InputStream != null)
            {
                //Append not available when stream
                Fail(121, "Append not supported for streamed archives.");
            }
            else if (ArchivePath.Length == 0)
            {
                //Append not supported with in-memory archive.
                Fail(121, "Append not supported for in-memory archives.");
            }
            else if (!new ArchiveFile(ArchivePath).o())
            {
                Fail(119, "A valid archive filename must be specified.");
            }

            bool closed = false;
            try
            {
                try
                {
                    ZipArchiveWriter appendWriter = new ZipArchiveWriter(Listener, new object());
                    appendWriter.SetInheritPermissions(GetStreamAsync());
                    ((ArchiveExtractor)appendWriter).SetRecurseSubfolders(GetStream());
                    appendWriter.SetArchivePath(((ArchiverBase)this).GetArchivePath());
                    if (base.IsBusy()) Fail(125, "Component is busy.");
                    if (State == 1 && !Reader.HasPendingChanges())
                    {
                        Reader = new ZipFileWriter(ArchivePath, CreateCompressor(), TextEncoding, Listener);
                        appendWriter.LoadEntries(Reader);
                    }
                    else
                    {
                        State = 1;
                        Reader = new ZipFileWriter(ArchivePath, CreateCompressor(), TextEncoding, Listener);
                        appendWriter.LoadEntries(Reader);
                    }

                    bool[] selected = new bool[entries.Count];
                    bool[] replaced = new bool[Reader.entryCount];
                    bool replace = false;
                    int count = 0;
                    TotalBytes = 0;
                    BytesDone = 0;
                    for (int index = 0; index < entries.Count; index++)
                    {
                        selected[index] = false;
                        if (!ShouldExtract(index))
                        {
                            TarEntryHeader entry = (TarEntryHeader)entries[index];
                            if (!entry.IsFinished() && StringUtils.ny(entry.GetLinkName()) && entry.GetReadStream() == null)
                            {
                                entry.SetChecksumEnabled(false);
                                if (entry.GetGroupName().EndsWith("/", StringComparison.Ordinal) || entry.GetGroupName().EndsWith("\\", StringComparison.Ordinal))
                                {
                                    entry.SetUserId(entry.GetUserId() | 0x10);
                                }

                                if (entry.GetFileSize() == 0)
                                {
                                    long now = ClockUtil.c();
                                    now = DosTimeConverter.l(now);
                                    entry.SetFileSize(now);
                                }
                            }
                            else
                            {
                                entry.SetChecksumEnabled(true);
                            }
                            bool include = !entry.IsChecksumEnabled();
                            if (!entry.IsFinished() && !ValidateInput(entry.GetLinkName(), index))
                            {
                                if (!appendWriter.ContainsEntryName(entry.GetGroupName()))
                                {
                                    include = true;
                                }
                                else
                                {
                                    String entryName = entry.GetGroupName();
                                    String[] names = new String[] { entryName };
                                    bool[] overwrite = new bool[] { ConfirmOverwrite };
                                    ReportFileNames(names, overwrite);
                                    bool renamed = !entryName.Equals(names[0]);
                                    bool overwriting = overwrite[0];
                                    if (overwriting | renamed)
                                    {
                                        if (renamed)
                                        {
                                            include = true;
                                            entry.SetGroupName(names[0]);
                                        }
                                        else if (overwriting)
                                        {
                                            include = true;
                                            for (int existing = 0; existing < Reader.entryCount; existing++)
                                            {
                                                if (entryName.Equals(Reader.GetEntry(existing).m()))
                                                {
                                                    replaced[existing] = true;
                                                    break;
                                                }
                                            }
                                            replace = true;
                                        }
                                    }
                                }

                                if (!include)
                                {
                                    ReportError("File already exists in the archive.", 133, index, entry.GetGroupName());
                                }
                            }
                            if (include)
                            {
                                selected[index] = true;
                                if (entry.GetReadStream() != null) TotalBytes += (entry.GetReadStream()).gzs.Length;
                                else TotalBytes += entry.GetRealSize();
                                count++;
                            }
                        }
                    }

                    if (replace)
                    {
                        State = 2;
                        await Reader.RemoveEntriesAsync(replaced, appendWriter);
                        CloseReader();
                        Reader = new ZipFileWriter(ArchivePath, CreateCompressor(), TextEncoding, Listener);
                        State = 1;
                    }

                    if (count > 0)
                    {
                        ((ZipFileWriter)Reader).SetComment(GetHashAlgorithm());

                        if ((new ArchiveFile(ArchivePath).b() + TotalBytes) > 4200000000L)
                        {
                            ((ZipFileWriter)Reader).SetDeferredFlush(true);
                        }

                        if ((Reader.entryCount + entries.Count) > 0xFFFE) ((ZipFileWriter)Reader).SetDeferredFlush(true);

                        State = 2;
                        for (int index = 0; index < entries.Count; index++)
                        {
                            if (selected[index])
                            {
                                bool[] skip = new bool[1];
                                if (!IsWithinCurrentFolder(index))
                                {
                                    skip[0] = true;
                                    ReportErrorChecked("File has relative path outside the root folder.", 136, index, ((TarEntryHeader)entries[index]).GetGroupName(), true);
                                }
                                RequestDecision(index, skip);

                                if (!skip[0])
                                {
                                    TarEntryHeader entry = (TarEntryHeader)entries[index];
                                    int entryAttributes = entry.GetUserId();
                                    await CreateEntryRecordAsync(entry.GetGroupName(), entry.GetLinkName(), entryAttributes, "", entry.GetReadStream(), DosTimeConverter.n(entry.GetFileSize()), (ZipFileWriter)Reader, entry.GetFormatVersion(), entry.GetMagic(), entry.IsDirectory(), entry.GetFileType(), entry.IsChecksumEnabled(), entry.GetExtendedHeader());

                                    if (!Aborted)
                                    {
                                        entry.SetFinished(true);

                                        ReportStatus(index);
                                    }
                                }
                            }
                        }

                        if (Aborted)
                            await ((ZipFileWriter)Reader).FinishAsync();
                        else
                            await ((ZipFileWriter)Reader).OptimizeAsync();
                    }
                    CloseReader();
                    closed = true;

                    State = 0;

                    if (!Aborted) await PrepareAsync();

                    Aborted = false;
                }
                catch (IOException ex)
                {
                    ThrowError(ex);
                }
            }
            finally
            {
                if (State != 1) State = 0;
                if (closed == false)
                {
                    try
                    {
                        CloseReader();
                    }
                    catch (IOException ex)
                    {
                        ThrowError(ex);
                    }
                }
            }
        }

        protected internal override async System.Threading.Tasks.Task<string> HandleOptionAsync(PropertyRequest request)
        {
            if (request.p("StartingOffset"))
            {
                if (request.b()) return GetCompression().ToString();
                SetStartingOffset(request.T());
                return "";
            }
            else if (request.p("markastext"))
            {
                if (request.b()) return IsMarkAsText().ToString();
                SetMarkAsText(request.c());
                return "";
            }
            else if (request.p("writetoprogressevent"))
            {
                if (request.b()) return base.IsStreamingEnabled().ToString();
                SetStreamingEnabled(request.c());
                return "";
            }
            else if (request.p("enablestreamingencryption"))
            {
                if (request.b()) return IsStreamingEncryption().ToString();
                SetStreamingEncryption(request.c());
                return "";
            }
            else if (request.p("aesgenerateuniquekeys"))
            {
                if (request.b()) return IsAesGenerateUniqueKeys().ToString();
                SetAesGenerateUniqueKeys(request.c());
                return "";
            }
            else if (request.p("ignoreversion"))
            {
                if (request.b()) return ignoreVersion.ToString();
                ignoreVersion = request.c();
                return "";
            }
            else if (request.p("Files.CompressionLevel"))
            {
                if (request.b() && request.Q() < entries.Count)
                {
                    return ((ZipEntryRecord)entries[request.Q()]).GetFileType().ToString();
                }
                ((ZipEntryRecord)entries[request.Q()]).SetFileType(request.o());
                return "";
            }
            else if (request.p("Files.Salt"))
            {
                if (request.b() && request.Q() < entries.Count)
                {
                    byte[] salt = ((ZipEntryRecord)entries[request.Q()]).GetExtendedHeader();
                    return StringUtils.nK(StringUtils.X(8, salt));
                }
                byte[] newSalt = StringUtils.f(8, StringUtils.nU(request.W()));
                ((ZipEntryRecord)entries[request.Q()]).SetExtendedHeader(newSalt);
                return "";
            }
            else if (request.p("UseFileModifiedByte"))
            {
                if (request.b()) return useFileModifiedByte.ToString();
                useFileModifiedByte = request.c();
                return "";
            }
            else if (request.p("InheritPermissions"))
            {
                if (request.b()) return inheritPermissions.ToString();
                inheritPermissions = request.c();
                return "";
            }
            else if (request.p("CompressionMethod"))
            {
                if (request.b()) return GetArchivePath().ToString();
                SetCompressionMethod(request.o());
                return "";
            }
            else if (request.p("SubAllocSize"))
            {
                if (request.b()) return IsStreamingEnabled().ToString();
                SetSubAllocSize(request.o());
                return "";
            }
            else if (request.p("MaximumModelOrder"))
            {
                if (request.b()) return SelectEntries().ToString();
                SetMaximumModelOrder(request.o());
                return "";
            }
            else if (request.p("BlockSize"))
            {
                if (request.b()) return blockSize.ToString();
                blockSize = request.o();
                return "";
            }
            else if (request.p("CloseArchiveAfterCompress"))
            {
                if (request.b()) return IsBusy().ToString();
                SetCloseArchiveAfterCompress(request.c());
                return "";
            }
            else if (request.p("Files.FileHash"))
            {
                if (request.b() && request.Q() < entries.Count)
                {
                    return ((ZipEntryRecord)entries[request.Q()]).GetChecksumText();
                }
                return "";
            }
            else if (request.p("forceZip64Format"))
            {
                if (request.b()) return forceZip64.ToString();
                forceZip64 = request.c();
                return "";
            }
            else if (request.p("usePlatformCompressionApi"))
            {
                if (request.b()) return usePlatformCompressionApi.ToString();
                usePlatformCompressionApi = request.c();
                return "";
            }
            else if (request.p("EnableDeleteFileEvents"))
            {
                if (request.b()) return enableDeleteFileEvents.ToString();
                enableDeleteFileEvents = request.c();
                return "";
            }
            else if (request.p("VerifyPassword"))
            {
                if (request.b())
                {
                    bool valid = await VerifyPasswordAsync(request.Q());
                    return valid.ToString();
                }
                return "";
            }
            else if (request.p("UseIBM437AsDefaultEncoding"))
            {
                if (request.b())
                {
                    return Convert.ToString(useIBM437, CultureInfo.InvariantCulture) ?? "";
                }
                else
                {
                    useIBM437 = request.c();
                    return "";
                }
            }
            else
            {
                return await base.HandleOptionAsync(request);
            }
        }

        public async System.Threading.Tasks.Task DeleteAsync(string pattern)
        {
            if (base.IsBusy()) Fail(125, "Component is busy.");

            if (archiveData != null && archiveData.Length != 0)
            {
                Fail(122, "Delete not supported for in-memory archives.");
            }

            try
            {
                await PrepareAsync();
                await Reader.RefreshAsync();
                State = 2;

                bool[] remove = new bool[entries.Count];
                for (int index = 0; index < entries.Count; index++) remove[index] = MatchesAnyPattern(((TarEntryHeader)entries[index]).GetGroupName(), pattern, false) && !MatchesAnyPattern(((TarEntryHeader)entries[index]).GetGroupName(), filePattern, false);

                await Reader.RemoveEntriesAsync(remove, this);

                State = 1;

                if (!Aborted) await PrepareAsync();

                Aborted = false;
            }
            catch (IOException ex)
            {
                ThrowError(ex);
            }
            finally
            {
                if (State != 1) State = 0;
            }
        }

        public async System.Threading.Tasks.Task UpdateAsync(string pattern)
        {
            if (base.IsBusy())
            {
                Fail(125, "Component is busy.");
            }

            if (archiveData != null && archiveData.Length != 0)
            {
                Fail(122, "Delete not supported for in-memory archives.");
            }
            if (!scanned)
            {
                Fail(116, "Please scan the archive first before updating.");
            }

            try
            {
                EntryList snapshot = new EntryList();
                for (int index = 0; index < entries.Count; index++)
                {
                    try
                    {
                        snapshot.Add(((TarEntryHeader)entries[index]).Clone());
                    }
                    catch (Exception)
                    {
                        snapshot.Add((TarEntryHeader)entries[index]);
                    }
                }

                await PrepareAsync();
                await Reader.RefreshAsync();
                State = 2;
                bool[] update = new bool[entries.Count];

                for (int index = 0; index < entries.Count; index++) update[index] = MatchesAnyPattern(((TarEntryHeader)entries[index]).GetGroupName(), pattern, false) && !MatchesAnyPattern(((TarEntryHeader)entries[index]).GetGroupName(), filePattern, false);
                await Reader.SaveAsync(update, snapshot, this);

                State = 1;
                if (!Aborted) await PrepareAsync();

                Aborted = false;
            }
            catch (IOException ex)
            {
                ThrowError(ex);
            }

        }

        public EncoderBase CreateCompressor()
        {
            EncoderBase compressor;
            switch (compressionMethod)
            {
                case 0:
                    compressor = new StoreCompressor();
                    break;
                case 1:
                    compressor = new PpmdEncoderStream(this.SelectEntries(), this.IsStreamingEnabled());
                    break;
                case 2:
                    compressor = new BzipCompressor(blockSize);
                    break;
                default:
                    compressor = new StoreCompressor();
                    break;
            }
            return compressor;
        }

        public override async System.Threading.Tasks.Task OpenAsync()
        {
            try
            {
                if (writeState == NormalState)
                {

                    if (!ValidateOutput()) return;

                    State = 2;

                    ArchiveFile archiveFile = ArchivePath.Equals("") ? null : new ArchiveFile(ArchivePath);

                    EncoderBase compressor = CreateCompressor();

                    if (base.StreamingEnabled && OutputStream != null)
                    {
                        OutputStream2 = new CompressingStream(OutputStream, compressor, TextEncoding, this);
                    }
                    else if (OutputStream != null)
                    {
                        OutputStream2 = new CompressingStream(OutputStream, compressor, TextEncoding, (IProgressListener)null);
                    }
                    else if (base.StreamingEnabled && archiveFile == null)
                    {
                        OutputStream2 = new CompressingStream((ByteStream)null, compressor, TextEncoding, this);
                    }
                    else if (base.StreamingEnabled)
                    {
                        OutputStream2 = new CompressingStream(new ArchiveOutputStream(archiveFile), compressor, TextEncoding, this);
                    }
                    else
                    {
                        OutputStream2 = new EntryWriter(new FileStreamOpener(archiveFile, "rw"), compressor, TextEncoding);
                    }
                    OutputStream2.TruncateAt(GetCompression());
                    OutputStream2.SetAppendMode(true);
                    OutputStream2.SetComment(HashAlgorithmName);

                    if (TotalBytes > 4200000000L ||
                        forceZip64)
                        OutputStream2.SetDeferredFlush(true);

                    if (entries.Count >= 65534) OutputStream2.SetDeferredFlush(true);

                    if (!password.Equals("") && (base.StreamingEnabled || OutputStream != null))
                    {
                        if (!StreamingEncryption)
                        {
                            base.Fail(106, "Streaming not supported while encrypting zip files.");
                        }

                    }

                    if (!IsBusy())
                    {
                        writeState = StreamHeldState;
                    }
                }
                else
                {
                    base.SelectEntries();
                }

                for (int index = 0; index < entries.Count; index++) if (entrySelected[index] && !Aborted) await ProcessEntryAsync(index, OutputStream2);

                if (IsBusy())
                {
                    if (!Aborted)
                        await OutputStream2.OptimizeAsync();

                    if (OutputStream == null || base.CloseStreamAfterCompress)
                        OutputStream2.Close();

                    OutputStream2 = null;
                    writeState = NormalState;
                }
            }
            catch (Exception ex)
            {
                writeState = NormalState;
                try
                {
                    if ((OutputStream == null || base.CloseStreamAfterCompress) && OutputStream2 != null)
                        OutputStream2.Close();
                }
                catch (Exception)
                {
                }

                State = 0;

                if (ex is IOException)
                {
                    ThrowError(ex);
                }
                else
                {
                    if (ex is ArchiveException)
                    {
                        throw (ArchiveException)ex;
                    }
                    else
                    {
                        String typeName = ex.GetType().Name;
                        String message = "Unknown exception type (" + typeName + "): " + ArchiveException.k(ex);
                        throw new ArchiveException(700, message);
                    }
                }
            }
            State = 0;

            if (Aborted)
            {
                try
                {
                    (new ArchiveFile(ArchivePath)).I();
                }
                catch (Exception)
                {
                }
                await ResetAsync();
            }
        }

        private string GetEncodingName()
        {
            if (!StringUtils.ny(TextEncoding))
            {
                return TextEncoding;
            }
            else if (useIBM437)
            {
                return "IBM437";
            }
            else return TextEncoding;
        }

        private void LoadEntries(ZipArchive archive)
        {
            entries.Clear();

            for (int index = 0; index < archive.entryCount; index++)
            {
                ZipEntry entry = archive.GetEntry(index);
                AddEntry();

                ((TarEntryHeader)entries.G(index)).SetFileSize(DosTimeConverter.l(entry.EQ()));
                ((TarEntryHeader)entries[index]).SetGroupName(NormalizePath(entry.m()).Replace('\u00A0', 'á'));
                ((TarEntryHeader)entries[index]).SetLinkName(ToNativeSeparators(entry.m()).Replace('\u00A0', 'á'));
                ((TarEntryHeader)entries[index]).SetStoredSize(entry.f());
                ((TarEntryHeader)entries[index]).SetRealSize(entry.Q());
                ((TarEntryHeader)entries[index]).SetUserId(entry.EU());
                ((TarEntryHeader)entries[index]).SetUserName(entry.Ev());
                ((TarEntryHeader)entries[index]).SetMagic(password);
                ((TarEntryHeader)entries[index]).SetSparse(entry.Y());
                ((TarEntryHeader)entries[index]).SetModTime(entry.b());
                ((TarEntryHeader)entries[index]).SetFormatVersion(entry.J() ? entry.Ek() : 0);
                ((TarEntryHeader)entries[index]).SetFinished(true);

            }
            HashAlgorithmName = archive.archiveComment;
            scanned = true;
        }

        public override async System.Threading.Tasks.Task PrepareAsync()
        {
            if (base.IsBusy()) Fail(125, "Component is busy.");

            State = 1;
            try
            {
                if (Reader != null) CloseReader();

                if (InputStream != null)
                {
                    Reader = new ZipArchive(InputStream, GetEncodingName(), Listener, ignoreVersion);
                }
                else if ((archiveData == null || archiveData.Length == 0))
                {
                    if (ArchivePath.Equals("")) Fail(119, "A valid archive filename must be specified.");
                    Reader = new ZipArchive(ArchivePath, GetEncodingName(), Listener, ignoreVersion);
                }
                else
                {
                    Reader = new ZipArchive(archiveData, GetEncodingName(), Listener, ignoreVersion);
                }
                await Reader.ReadCentralDirectoryAsync();

                Reader.SetLeaveOpen(usePlatformCompressionApi);
                LoadEntries(Reader);
                Reader.BeginUpdate();

            }
            catch (Exception ex)
            {
                entries.Clear();
                Reset();
                ThrowError(ex);
            }
        }

        public override void Stop()
        {
            if (base.IsBusy()) base.Fail(125, "Component is busy.");

            State = 1;
            try
            {
                if (Reader != null) CloseReader();

                if (InputStream != null)
                {
                    Reader = new ZipArchive(InputStream, GetEncodingName(), Listener, ignoreVersion);
                }
                else if (archiveData == null || archiveData.Length == 0)
                {
                    if (ArchivePath.Equals("")) base.Fail(119, "A valid archive filename must be specified.");
                    Reader = new ZipArchive(ArchivePath, GetEncodingName(), Listener, ignoreVersion);
                }
                else
                {
                    Reader = new ZipArchive(archiveData, GetEncodingName(), Listener, ignoreVersion);
                }
                Reader.ReadCentralDirectory();

                Reader.SetLeaveOpen(usePlatformCompressionApi);
                LoadEntries(Reader);
                Reader.BeginUpdate();
            }
            catch (Exception ex)
            {
                entries.Clear();
                Reset();
                ThrowError(ex);
            }
        }

        protected internal override void OnEntryStarting(int index)
        {
            string entryPassword = ((TarEntryHeader)entries[index]).GetMagic();
            if (!entryPassword.Equals("")) Reader.SetPassword(EncodePassword(entryPassword));
        }

        public override void CloseStream()
        {
            try
            {
                if (writeState == NormalState)
                {
                    if (!ValidateOutput()) return;

                    State = 2;

                    ArchiveFile archiveFile = ArchivePath.Equals("") ? null : new ArchiveFile(ArchivePath);

                    EncoderBase compressor = CreateCompressor();

                    if (base.StreamingEnabled && OutputStream != null)
                    {
                        OutputStream2 = new CompressingStream(OutputStream, compressor, TextEncoding, this);
                    }
                    else if (OutputStream != null)
                    {
                        OutputStream2 = new CompressingStream(OutputStream, compressor, TextEncoding, (IProgressListener)null);
                    }
                    else if (base.StreamingEnabled && archiveFile == null)
                    {
                        OutputStream2 = new CompressingStream((ByteStream)null, compressor, TextEncoding, this);
                    }
                    else if (base.StreamingEnabled)
                    {
                        OutputStream2 = new CompressingStream(new ArchiveOutputStream(archiveFile), compressor, TextEncoding, this);
                    }
                    else
                    {
                        OutputStream2 = new EntryWriter(new FileStreamOpener(archiveFile, "rw"), compressor, TextEncoding);
                    }
                    OutputStream2.TruncateAt(GetCompression());
                    OutputStream2.SetAppendMode(true);
                    OutputStream2.SetComment(HashAlgorithmName);

                    if (TotalBytes > 4200000000L ||
                        forceZip64)
                        OutputStream2.SetDeferredFlush(true);

                    if (entries.Count >= 65534) OutputStream2.SetDeferredFlush(true);

                    if (!password.Equals("") && (base.StreamingEnabled || OutputStream != null))
                    {
                        if (!StreamingEncryption)
                        {
                            base.Fail(106, "Streaming not supported while encrypting zip files.");
                        }

                    }

                    if (!IsBusy())
                    {
                        writeState = StreamHeldState;
                    }
                }
                else
                {
                    base.SelectEntries();
                }

                for (int index = 0; index < entries.Count; index++) if (entrySelected[index] && !Aborted) ProcessEntry(index, OutputStream2);

                if (IsBusy())
                {
                    if (!Aborted)
                        OutputStream2.Optimize();

                    if (OutputStream == null || base.CloseStreamAfterCompress)
                        OutputStream2.Close();

                    OutputStream2 = null;
                    writeState = NormalState;
                }
            }
            catch (Exception ex)
            {
                writeState = NormalState;
                try
                {
                    if ((OutputStream == null || base.CloseStreamAfterCompress) && OutputStream2 != null)
                        OutputStream2.Close();
                }
                catch (Exception)
                {
                }

                State = 0;

                if (ex is IOException)
                {
                    ThrowError((IOException)ex);
                }
                else
                {
                    if (ex is ArchiveException)
                    {
                        throw (ArchiveException)ex;
                    }
                    else
                    {
                        string typeName = ex.GetType().Name;
                        string message = "Unknown exception type (" + typeName + "): " + ArchiveException.k(ex);
                        throw new ArchiveException(700, message);
                    }
                }
            }
            State = 0;

            if (Aborted)
            {
                try
                {
                    (new ArchiveFile(ArchivePath)).I();
                }
                catch (Exception)
                {
                }
                Reset2();
            }
        }

        protected internal override void BeginExtraction()
        {
            Reader.Refresh();
        }

        protected internal override async System.Threading.Tasks.Task FinishAsync()
        {
            await Reader.RefreshAsync();
        }

        protected internal override void ExtractEntry(int index)
        {
            try
            {
                ZipEntry entry = Reader.GetEntry(index);
                if ((entry.EU() & 0x10) != 0)
                {
                    if (((TarEntryHeader)entries[index]).GetLinkName().Length > 0 && WriteToFile) if (((TarEntryHeader)entries[index]).GetOutputStream() == null)
                        {
                            string directory = rootFolder + ((TarEntryHeader)entries[index]).GetLinkName();
                            if (!(new ArchiveFile(directory)).o())
                            {
                                bool created = new ArchiveFile(directory).Z();
                                if (!created) Fail(113, "Failed to create necessary directories.");

                            }
                        }
                }
                else
                {
                    bool written = WriteEntry(((TarEntryHeader)entries[index]).GetLinkName(), ((TarEntryHeader)entries[index]).GetGroupName(), Reader.OpenEntryStream(index), Reader.GetEntry(index).EQ(), index, ((TarEntryHeader)entries[index]).GetOutputStream());
                    if (((TarEntryHeader)entries[index]).GetOutputStream() == null & written && !Aborted)
                        if (WriteToFile && !((TarEntryHeader)entries[index]).GetLinkName().Equals("")) SetAttributes(new ArchiveFile(rootFolder + ((TarEntryHeader)entries[index]).GetLinkName()), ((TarEntryHeader)entries[index]).GetUserId());
                }
            }
            catch (IOException ex)
            {
                ThrowError(ex);
            }
            catch (ArchiveException ex)
            {
                if (ex.H() == 105)
                {
                    string[] passwords = new string[] { "" };
                    RequestPassword(index, passwords);
                    if (passwords[0].Length == 0)
                    {
                        throw ex;
                    }
                    else
                    {
                        ((TarEntryHeader)entries[index]).SetMagic(passwords[0]);
                        OnEntryStarting(index);
                        ExtractEntry(index);
                    }
                }
                else
                {
                    throw ex;
                }
            }
        }

        protected internal override async System.Threading.Tasks.Task ExtractEntryAsync(int index)
        {
            try
            {
                ZipEntry entry = Reader.GetEntry(index);
                if ((entry.EU() & 0x10) != 0)
                {
                    //the entry is a directory
                    if (((TarEntryHeader)entries[index]).GetLinkName().Length > 0 && WriteToFile) if (((TarEntryHeader)entries[index]).GetOutputStream() == null)
                        {
                            string directory = rootFolder + ((TarEntryHeader)entries[index]).GetLinkName();
                            if (!new ArchiveFile(directory).o())
                            {
                                bool created = new ArchiveFile(directory).Z();
                                if (!created) Fail(113, "Failed to create necessary directories.");
                            }
                        }
                }
                else
                {
                    bool written = await WriteEntryAsync(((TarEntryHeader)entries[index]).GetLinkName(), ((TarEntryHeader)entries[index]).GetGroupName(), Reader.OpenEntryStream(index), Reader.GetEntry(index).EQ(), index, ((TarEntryHeader)entries[index]).GetOutputStream());

                    if (((TarEntryHeader)entries[index]).GetOutputStream() == null && written && !Aborted && WriteToFile && !((TarEntryHeader)entries[index]).GetLinkName().Equals(""))
                        SetAttributes(new ArchiveFile(rootFolder + ((TarEntryHeader)entries[index]).GetLinkName()), ((TarEntryHeader)entries[index]).GetUserId());
                }
            }
            catch (IOException ex)
            {
                ThrowError(ex);
            }
            catch (ArchiveException ex)
            {
                if (ex.H() == 105)
                {
                    string[] passwords = new string[] { "" };
                    this.RequestPassword(index, passwords);
                    if (passwords[0].Length == 0)
                    {
                        throw;
                    }
                    else
                    {
                        ((TarEntryHeader)entries[index]).SetMagic(passwords[0]);
                        OnEntryStarting(index);
                        await ExtractEntryAsync(index);
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        protected internal override void ExecuteCore()
        {
            if (Reader != null) CloseReader();
        }
        protected internal void CloseReader()
        {
            if (Reader != null) { Reader.CancelUpdate(); }
        }

        protected internal override void EndExtraction()
        {
            Reader.BeginUpdate();
        }

        public override void Reset2()
        {
            base.Reset2();
            SetPassword("");
            FilePattern("");
            SetMarkAsText(false);
            startingOffset = 0;
            scanned = false;
            usePlatformCompressionApi = false;
            forceZip64 = false;
            enableDeleteFileEvents = false;
            writeState = NormalState;

        }

        public override async System.Threading.Tasks.Task ResetAsync()
        {
            await base.ResetAsync();
            SetPassword("");
            FilePattern("");
            SetMarkAsText(false);
            startingOffset = 0;
            scanned = false;
            usePlatformCompressionApi = false;
            forceZip64 = false;
            enableDeleteFileEvents = false;
            writeState = NormalState;

        }

        public async System.Threading.Tasks.Task<bool> VerifyPasswordAsync(int index)
        {
            bool valid = true;
            if (!scanned)
            {
                await PrepareAsync();
            }
            try
            {
                try
                {
                    await Reader.RefreshAsync();
                    for (int current = 0; current < Reader.entries.Length; current++)
                    {
                        if (index >= 0 && index != current) continue;

                        ZipEntry entry = Reader.entries[current];
                        OnEntryStarting(current);
                        if (entry.Y())
                        {
                            ByteStream stream = null;
                            try
                            {
                                stream = Reader.OpenEntryStream(current);
                            }
                            catch (Exception)
                            {
                                valid = false;
                                break;
                            }
                            finally
                            {
                                if (stream != null)
                                {
                                    try
                                    {
                                        stream.VF();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    Reader.BeginUpdate();
                }
                catch (Exception)
                {
                }
            }
            return valid;
        }

        public void RequestPassword(int index, string[] passwords)
        {
            if (Listener != null && Listener is IPasswordListener)
            {
                ((IPasswordListener)Listener).F(index, passwords);
            }
        }
    }
}
