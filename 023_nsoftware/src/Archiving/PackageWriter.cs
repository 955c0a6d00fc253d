/*
 * Rebuilds a package at a given path from an existing archive, keeping and changing entries as an
 * EntrySelection decides. The work runs in four steps that must go in this order: OpenSourceAsync
 * creates the builder, ProcessPagesAsync walks every source folder, ProcessItemsAsync adds the
 * selected entries that d() does not exclude, and CloseSourceAsync finishes and releases the
 * output. A folder with no skipped and no updated entries has its raw streams copied; any other
 * folder that keeps entries is passed through Bx and written again as a new target folder. AES
 * keys are cached in the selection by key name, so folders that share a name reuse one key.
 * PrepareAsync and FinishAsync split the steps so that LoadEntryAsync can run while the builder
 * exists.
 */
using Archiving;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace Archiving
{
    internal sealed class PackageWriter
    {
        private ArchiveStream archive;


        /// <summary>
        /// source is set up once in the constructor; selection and path are set by ExecuteAsync or
        /// PrepareAsync before any step reads them.
        /// </summary>
        private Bx source = null;
        private EntrySelection selection = null;
        private string path = "";

        /// <summary>
        /// These exist only from OpenSourceAsync until CloseSourceAsync, which sets builder and
        /// output back to null.
        /// </summary>
        private Ba builder = null;
        private OT output = null;
        private ReadWriteStream existing = null;

        public PackageWriter(ArchiveStream archive, string osName)
        {
            this.archive = archive;

            this.source = new Bx(archive, osName);
            this.source.G();
        }

        /// <summary>
        /// Runs all four steps back to back, the same as PrepareAsync followed by FinishAsync.
        /// </summary>
        public async Task ExecuteAsync(EntrySelection selection, string path)
        {
            this.selection = selection;
            this.path = path;
            
            await this.OpenSourceAsync();
            await this.ProcessPagesAsync();
            await this.ProcessItemsAsync();
            await this.CloseSourceAsync();
        }

        /// <summary>
        /// Uses the current builder, so it works only between PrepareAsync and FinishAsync; before
        /// the first open or after a close, builder is null.
        /// </summary>
        public async Task<EntryResult> LoadEntryAsync(bool isForced, int index, string name, int level, StreamWrapper filter, long offset, long length, int mode)
        {
            EntryResult ret = await ArchiveWriter.D(builder, this.path, selection, isForced, index, name, level, filter, offset, length);
            return ret;
        }

        public async Task PrepareAsync(EntrySelection selection, string path)
        {
            this.selection = selection;
            this.path = path;
            
            await this.OpenSourceAsync();
            await this.ProcessPagesAsync();
        }

        public async Task FinishAsync()
        {
            await this.ProcessItemsAsync();
            await this.CloseSourceAsync();
        }

        public async Task StartAsync(EntrySelection selection, string path)
        {
            await this.ExecuteAsync(selection, path);
        }

        /// <summary>
        /// If output.y() returns a stream, the builder writes into it; otherwise it writes into
        /// output's own stream. The cast to IDataStore throws InvalidCastException if the selection
        /// does not implement it.
        /// </summary>
        private async Task OpenSourceAsync()
        {
            output = new OT(path);
            existing = output.y();
            if (existing != null)
                builder = new Ba(existing, (IDataStore)selection, path);
            else {
                builder = new Ba(output.GetStream(), (IDataStore)selection, path);
            }
            await builder.X();
        }
        
        /// <summary>
        /// For each source folder, builds a target folder from the entries JU accepts. It counts
        /// entries JU rejects as skipped and entries G flags as updated, and it sums the N values
        /// of the updated entries.
        /// </summary>
        private async Task ProcessPagesAsync()
        {
            for (int folderIndex = 0; folderIndex < source.V.t(); folderIndex++) {
                BG target = new BG();
                BG folder = source.V.M(folderIndex);
                int skipped = 0;
                int updated = 0;
                long size = 0;

                for (int i = 0; i < folder.cde.t(); i++) {
                    int entryIndex = folder.cde.p(i);
                    
                    if (!this.selection.JU(entryIndex)) {
                        skipped++;
                        continue;
                    }

                    // After the append, the target records the entry's position in builder.w as
                    // the count minus one; for example, the fourth entry appended gets 3.
                    EntryResult entry = (EntryResult)source.cbl.L(entryIndex).t();
                    builder.w.s(entry);
                    target.cde.s(builder.w.t() - 1);
                    if (this.selection.G(entryIndex))
                    {
                        updated++;
                        this.selection.M(entry);
                        size += entry.N;
                    }
                }

                // A folder whose entries were all skipped produces nothing. Otherwise its cdi
                // values are walked from the last to the first.
                if (skipped != folder.cde.t()) {
                    int coderIndex = folder.cdi.t() - 1;
                    for (; coderIndex >= 0; --coderIndex) {
                        target.cdi.s(folder.cdi.M(coderIndex));
                    }
                    target.cdj.X(folder.cdj);

                    // A skip or an update sends the folder down the re-encode path. In the else
                    // branch both counts are zero, so the skipped == 0 test always holds there.
                    if (skipped != 0 || updated != 0) {
                        OT packed = new OT(path);
                        this.selection.c(packed);
                        OZ unpacked = new OZ(folder, source.cbl, this.selection);

                        Bx.X(folder, folderIndex, this.selection, false, "");
                        await Bx.c(folder, folder.cdd, path, this.archive, (IOutputStream2)unpacked);
                        this.selection.c(null);
                        // The length becomes the current position plus the summed sizes; for
                        // example, position 100 and size 40 give length 140. The cipher and write
                        // steps run only when the position is non-zero.
                        packed.SetLength(packed.GetPosition() + size);
                        if (packed.GetPosition() != 0) {
                            for (int cipherIndex = 0; cipherIndex < target.cdi.t(); cipherIndex++) {

                                CipherBase cipher = CipherBase.d((string)target.cdi.M(cipherIndex), true);
                                target.V.s(cipher);
                                if (cipher is AesStreamCipher)
                                {
                                    AesStreamCipher aes = (AesStreamCipher)cipher;
                                    // The first folder that uses a key name derives the key and
                                    // stores it under that name, and later folders with the same
                                    // name load it with SetKey. A CryptographicException during
                                    // derivation is rethrown as ArchiveException.
                                    string keyName = this.selection.GetName(folderIndex);
                                    aes.y(keyName);
                                    byte[] key = this.selection.GetData(keyName);
                                    if (key == null) {
                                        try
                                        {
                                            aes.DeriveKey();
                                        }
                                        catch (CryptographicException e)
                                        {
                                            throw new ArchiveException(e);
                                        }

                                        this.selection.SetData(keyName, aes.GetKey());
                                    }
                                    else
                                    {
                                        aes.SetKey(key);
                                    }
                                }
                            }
                            this.selection.X(packed);
                            PV writer = new PV(target, this.builder.w, this.selection);
                            // The finally block closes the writer even if H throws.
                            try {
                                await builder.H(target, writer, path, null);
                            }
                            finally {
                                writer.Close();
                            }
                            this.selection.X(null);
                        }
                    } else if (skipped == 0) {
                        try
                        {
                            // The streams in cdd are copied byte for byte. Then cdf, cdh, cdg and
                            // cdd are copied onto the target, which is registered with the
                            // builder. An IOException is rethrown as ArchiveException.
                            await CopyStreamAsync(source, builder, folder.cdd);
                        } catch (IOException e) {
                            throw new ArchiveException(e);
                        }
                        for (int sizeIndex = folder.cdf.t() - 1; sizeIndex >= 0; --sizeIndex) {
                            target.cdf.s(folder.cdf.R(sizeIndex));
                        }
                        target.cdh = folder.cdh;
                        target.cdg = folder.cdg;
                        target.cdd.X(folder.cdd);
                        builder.cds.s(target);
                        builder.cdt.X(target.cdd);
                    }
                }
            }
            
        }

        /// <summary>
        /// Each remaining entry passes through selection.M as a copy before builder.o receives it,
        /// so the source list is not handed over directly.
        /// </summary>
        private async Task ProcessItemsAsync()
        {
            for (int index = 0; index < source.cbl.t(); ++index) {
                EntryResult entry = source.cbl.L(index);
                if (entry.d())
                    continue;
                if (!this.selection.JU(index))
                    continue;
                EntryResult copy = (EntryResult)entry.t();
                this.selection.M(copy);
                await builder.o(copy);
            }
        }

        /// <summary>
        /// Finishes the builder with values taken from source. For a new output, it copies the
        /// builder's start header into output's header bytes at offset 8; for an existing stream,
        /// it sets the output length to existing.q(). selection.v runs before output is closed.
        /// </summary>
        private async Task CloseSourceAsync()
        {
            await builder.c(source.cbn, source.N, source.y());
            source.X();
            if (existing == null) {
                byte[] header = output.X();
                byte[] startHeader = builder.G();
                System.Array.Copy(startHeader, 0, header, 8, startHeader.Length);
            }

            if (existing != null) {
                try
                {
                    output.SetLength(existing.q());
                }
                catch (IOException e)
                {
                    throw new ArchiveException(e);
                }

                existing = null;
            }

            await selection.v(output);
            output.Close();
            output = null;

            builder.s();
            builder = null;
        }

        /// <summary>
        /// Copies each stream in 1024-byte chunks until ReadAsync returns 0. Each write passes only
        /// the count actually read, so a short final chunk writes no stale bytes.
        /// </summary>
        private static async Task CopyStreamAsync(Bx source, Ba builder, BU streams)
        {
            byte[] buffer = new byte[1024];
            for (int i = 0; i < streams.t(); i++) {
                Br item = streams.M(i);
                Oc stream = source.q(item);
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                    await builder.x(buffer, 0, read, false);
                }
            }
        }
    }
}
