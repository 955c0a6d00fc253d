/*
 * Appends to a stored object at FilePath by probing it first, then choosing one of three write
 * paths. A head call decides the route: a 404 leads straight to a single DeleteBucketAsync call,
 * while a successful probe splits on the reported size at 5242880 bytes. Below that size, the
 * pending input in contentBytes, Source and OutputStream is set aside while DeleteObjectAsync2
 * runs. That input is then fed back piece by piece, each piece sent either in one
 * DeleteBucketAsync call or, if it would pass the limit, through a multi-step sequence. Each
 * multi-step sequence passes the string from GetObjectTextAsync to every later step, and a
 * MailException after that string exists triggers PutObjectAsync with it before the error is
 * rethrown.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary
    {
        internal virtual async Task AppendObjectAsync(string FilePath)
        {
            ThrowIfNotSupported(OperationArchive);
            // Stays true when the head call succeeds; only a MailException whose status line
            // parses to "404" sets it false, and any other MailException propagates.
            bool isNewFile = true;
            try
            {
                await HeadObjectAsync2(FilePath).ConfigureAwait(false);
            }
            catch (MailException ex)
            {
                if (ParseStatusLine(ResponseText).Equals("404"))
                {
                    isNewFile = false;
                }
                else
                {
                    throw ex;
                }
            }
            if (isNewFile)
            {
                // The size is read after the head call, from the first entry of GetQueryParameters
                // cast to T1.
                var objectSize = ((T1)GetQueryParameters()[0]).GetSize();
                // 5242880 is 5 * 1024 * 1024. Example: a size of 3,000,000 takes this branch,
                // while 6,000,000 goes to the sequence that starts with UploadPartAsync.
                if (objectSize < 5242880L)
                {
                    // Each holder captures one kind of pending input, and the original is emptied
                    // so DeleteObjectAsync2 runs with no pending input.
                    var pendingChunk = new ResponseContext();
                    var carryBuffer = new BinaryBuffer();
                    Common.StreamAdapter fallbackSource = null;
                    if (contentBytes.GetLength() > 0)
                    {
                        carryBuffer.CopyFrom(contentBytes);
                        contentBytes.Clear();
                    }
                    if (Source.GetCount() > 0)
                    {
                        pendingChunk.CopyFrom(Source);
                        Source.Reset();
                    }
                    if (OutputStream != null)
                    {
                        fallbackSource = OutputStream;
                        OutputStream = null;
                    }
                    // Must follow the stashing above; afterwards the pieces are restored in a
                    // fixed order: carried bytes, then the file named by Source, then the stream.
                    await DeleteObjectAsync2(FilePath).ConfigureAwait(false);
                    // Bytes that were already buffered go back into contentBytes and are sent on
                    // their own in one DeleteBucketAsync call.
                    if (carryBuffer.GetLength() > 0)
                    {
                        contentBytes.Append(carryBuffer.GetBytes(), carryBuffer.GetLength());
                        await DeleteBucketAsync(FilePath).ConfigureAwait(false);
                    }
                    if (pendingChunk.GetCount() > 0)
                    {
                        var fileSize = GetFileSizeOrZero(pendingChunk.GetPath());
                        Common.StreamAdapter byteSource = null;
                        try
                        {
                            byteSource = new Common.FileReadAdapter(pendingChunk.GetPath());
                            // Example: if contentBytes holds 1,000 bytes and the file is 6,000,000
                            // bytes, then 6,001,000 exceeds 5,242,880. The buffer is topped up
                            // from the file and the rest of the file goes through the multi-step
                            // sequence.
                            if (contentBytes.GetLength() + fileSize > 5242880)
                            {
                                // Sized so one read brings contentBytes up to MinFragmentSize and
                                // no further; a short read appends only bytesRead bytes.
                                var chunkBuffer = new byte[MinFragmentSize - (int)contentBytes.GetLength()];
                                var bytesRead = await byteSource.ReadAsync(chunkBuffer).ConfigureAwait(false);
                                contentBytes.Append(chunkBuffer, (int)bytesRead);
                                string currentHash = "";
                                int failureFlag = 0;
                                object caughtError = null;
                                try
                                {
                                    // While currentHash is still empty, a failure skips the
                                    // PutObjectAsync call below.
                                    currentHash = await GetObjectTextAsync(FilePath).ConfigureAwait(false);
                                    // The call with 1 runs while contentBytes holds the topped-up
                                    // buffer. The call with 2 runs after the buffer is cleared and
                                    // OutputStream is set to the partly read file.
                                    await PutBucketPolicyAsync(FilePath, 1, currentHash).ConfigureAwait(false);
                                    contentBytes.Clear();
                                    OutputStream = byteSource;
                                    await PutBucketPolicyAsync(FilePath, 2, currentHash).ConfigureAwait(false);
                                    await SetAclAsync(FilePath, currentHash).ConfigureAwait(false);
                                }
                                catch (MailException ex)
                                {
                                    caughtError = ex;
                                    failureFlag = 1;
                                }
                                // The error is held in a local and rethrown after the catch block,
                                // once PutObjectAsync has been awaited with currentHash.
                                if (failureFlag == 1)
                                {
                                    MailException savedException = (MailException)caughtError;
                                    if (currentHash.Length > 0)
                                    {
                                        await PutObjectAsync(FilePath, currentHash).ConfigureAwait(false);
                                    }
                                    throw savedException;
                                }
                                caughtError = null;
                                chunkBuffer = null;
                                currentHash = null;
                            }
                            else
                            {
                                // The combined size fits under the limit, so one read of up to
                                // MinFragmentSize bytes is appended and the buffer goes out in a
                                // single DeleteBucketAsync call.
                                var chunkBuffer = new byte[MinFragmentSize];
                                var bytesRead = await byteSource.ReadAsync(chunkBuffer).ConfigureAwait(false);
                                contentBytes.Append(chunkBuffer, (int)bytesRead);
                                await DeleteBucketAsync(FilePath).ConfigureAwait(false);
                                chunkBuffer = null;
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        byteSource = null;
                    }
                    if (fallbackSource != null)
                    {
                        // The number of bytes that would fill contentBytes to MinFragmentSize; the
                        // stream is read once into a buffer of exactly that size.
                        var remaining = (int)(MinFragmentSize - contentBytes.GetLength());
                        var chunkBuffer = new byte[remaining];
                        try
                        {
                            var bytesRead = await fallbackSource.ReadAsync(chunkBuffer).ConfigureAwait(false);
                            contentBytes.Append(chunkBuffer, (int)bytesRead);
                            // Example: if 4,000 bytes remain and the stream yields 2,500, the
                            // buffer is sent in one DeleteBucketAsync call. A full 4,000-byte read
                            // instead runs the multi-step sequence with fallbackSource as
                            // OutputStream.
                            if (bytesRead < remaining)
                            {
                                await DeleteBucketAsync(FilePath).ConfigureAwait(false);
                            }
                            else
                            {
                                string currentHash = "";
                                int secondFailureFlag = 0;
                                object caughtError = null;
                                try
                                {
                                    currentHash = await GetObjectTextAsync(FilePath).ConfigureAwait(false);
                                    await PutBucketPolicyAsync(FilePath, 1, currentHash).ConfigureAwait(false);
                                    contentBytes.Clear();
                                    OutputStream = fallbackSource;
                                    await PutBucketPolicyAsync(FilePath, 2, currentHash).ConfigureAwait(false);
                                    await SetAclAsync(FilePath, currentHash).ConfigureAwait(false);
                                }
                                catch (MailException ex)
                                {
                                    caughtError = ex;
                                    secondFailureFlag = 1;
                                }
                                if (secondFailureFlag == 1)
                                {
                                    MailException savedException = (MailException)caughtError;
                                    if (currentHash.Length > 0)
                                    {
                                        await PutObjectAsync(FilePath, currentHash).ConfigureAwait(false);
                                    }
                                    throw savedException;
                                }
                                caughtError = null;
                                currentHash = null;
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        chunkBuffer = null;
                    }
                    pendingChunk = null;
                    carryBuffer = null;
                    fallbackSource = null;
                    return;
                }
                else
                {
                    string currentHash = "";
                    int failureFlag = 0;
                    object caughtError = null;
                    try
                    {
                        currentHash = await GetObjectTextAsync(FilePath).ConfigureAwait(false);
                        // Takes the place of the first PutBucketPolicyAsync call used in the
                        // smaller paths, with FilePath given twice, plus the bucket name and 1.
                        // The call with 2 and SetAclAsync follow as before.
                        await UploadPartAsync(FilePath, GetBucketName(), FilePath, 1, currentHash).ConfigureAwait(false);
                        await PutBucketPolicyAsync(FilePath, 2, currentHash).ConfigureAwait(false);
                        await SetAclAsync(FilePath, currentHash).ConfigureAwait(false);
                    }
                    catch (MailException ex)
                    {
                        caughtError = ex;
                        failureFlag = 1;
                    }
                    if (failureFlag == 1)
                    {
                        MailException savedException = (MailException)caughtError;
                        // Empty only if GetObjectTextAsync itself threw, so PutObjectAsync runs
                        // just when a string was obtained.
                        if (currentHash.Length > 0)
                        {
                            await PutObjectAsync(FilePath, currentHash).ConfigureAwait(false);
                        }
                        throw savedException;
                    }
                    caughtError = null;
                    currentHash = null;
                }
                return;
            }
            // Reached only after a 404 from the head call: no stashing or size check, just one
            // DeleteBucketAsync call with whatever input is already pending.
            await DeleteBucketAsync(FilePath).ConfigureAwait(false);
        }
    }
}
