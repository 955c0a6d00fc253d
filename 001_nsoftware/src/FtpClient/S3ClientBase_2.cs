/*
 * Appends pending upload data to an S3 object, choosing a path from the object's current state. A
 * missing object is written with a plain put, an object of at least 5 MiB is copied server-side as
 * part 1 of a multipart upload with the new data as part 2, and a smaller object is downloaded and
 * re-sent together with the new data. The upload buffer, chunk list and stream fields feed the put
 * and part-upload calls, so their contents are moved aside and written back in a fixed order.
 */
using System;
using System.Runtime.CompilerServices;
using FtpLogging;

namespace FtpClient
{
  internal abstract partial class S3ClientBase<T0, T1, T2> : ClientBase
    where T0 : ClientSettings
    where T1 : IObjectReference
    where T2 : IPartInfo
  {
    private async global::System.Threading.Tasks.Task AppendObjectAsync(string Url)
    {
      bool isCacheable = true;
      try
      {
        await HeadObjectAsync(Url);
      }
      catch (OAuthException ex)
      {
        // A 404 from the head request means there is nothing to append to, so the append becomes a
        // plain put; every other failure propagates.
        if (StatusToString(lastStatus).Equals("404"))
        {
          isCacheable = false;
        }
        else
        {
          throw ex;
        }
      }
      if (!isCacheable)
      {
        await PutObjectAsync(Url);
        return;
      }
      // S3 requires every part except the last to be at least 5 MiB, so only an object of
      // 5,242,880 bytes or more can serve as the copied part 1.
      if (((T1)GetObjectList()[0]).GetSize() >= 5242880L)
      {
        string pageContent = "";
        try
        {
          pageContent = await InitiateMultipartUploadAsync(Url);
          await UploadPartCopyAsync(Url, GetBucket(), Url, 1, pageContent);
          await UploadPartAsync(Url, 2, pageContent);
          await CompleteMultipartUploadAsync(Url, pageContent);
        }
        catch (OAuthException ex)
        {
          // An empty upload id means initiation itself failed, so there is no multipart upload to
          // abort.
          if (pageContent.Length > 0)
          {
            await AbortMultipartUploadAsync(Url, pageContent);
          }
          throw ex;
        }
        return;
      }
      ChunkBuffer chunkBuffer = new ChunkBuffer();
      DigestContext pendingBuffer = new DigestContext();
      ByteStream previousWriter = null;
      // The pending data is moved into locals and the fields are cleared before
      // DownloadObjectAsync, so each saved source can be written back afterwards and sent by calls
      // that read those same fields.
      if (uploadBuffer.GetLength() > 0)
      {
        pendingBuffer.Append(uploadBuffer);
        uploadBuffer.Reset();
      }
      if (uploadChunks.GetCount() > 0)
      {
        chunkBuffer.AddRange(uploadChunks);
        uploadChunks.Clear();
      }
      if (uploadStream != null)
      {
        previousWriter = uploadStream;
        uploadStream = null;
      }
      await DownloadObjectAsync(Url);
      if (pendingBuffer.GetLength() > 0)
      {
        uploadBuffer.Write(pendingBuffer.ToArray(), pendingBuffer.GetLength());
        await PutObjectAsync(Url);
      }
      if (chunkBuffer.GetCount() > 0)
      {
        long chunkLength = GetTotalLength(chunkBuffer.GetChunks());
        ByteStream currentWriter = null;
        try
        {
          currentWriter = new BodyStream(chunkBuffer.GetChunks());
          // If the buffered bytes plus all chunk bytes fit within 5 MiB, one partSize read and a
          // single put suffice.
          if (uploadBuffer.GetLength() + chunkLength <= 5242880L)
          {
            byte[] chunk = new byte[partSize];
            int read = await currentWriter.ReadChunkAsync(chunk);
            uploadBuffer.Write(chunk, read);
            await PutObjectAsync(Url);
          }
          else
          {
            // Otherwise part 1 is topped up to partSize: with 3,000,000 bytes buffered, the read
            // asks for partSize minus 3,000,000 bytes.
            byte[] chunk = new byte[partSize - uploadBuffer.GetLength()];
            int read = await currentWriter.ReadChunkAsync(chunk);
            uploadBuffer.Write(chunk, read);
            string pageContent = "";
            try
            {
              pageContent = await InitiateMultipartUploadAsync(Url);
              await UploadPartAsync(Url, 1, pageContent);
              // Clearing the buffer and handing the rest of the chunk data to uploadStream makes
              // part 2 carry everything not yet sent.
              uploadBuffer.Reset();
              uploadStream = currentWriter;
              await UploadPartAsync(Url, 2, pageContent);
              await CompleteMultipartUploadAsync(Url, pageContent);
            }
            catch (OAuthException ex)
            {
              if (pageContent.Length > 0)
              {
                await AbortMultipartUploadAsync(Url, pageContent);
              }
              throw ex;
            }
          }
        }
        catch (Exception)
        {
          throw;
        }
      }
      if (previousWriter != null)
      {
        int remaining = partSize - uploadBuffer.GetLength();
        byte[] chunk = new byte[remaining];
        try
        {
          int read = await previousWriter.ReadChunkAsync(chunk);
          uploadBuffer.Write(chunk, read);
          // A short read shows the stream ended inside the first part, so one put sends it all; a
          // full read means more data remains for a two-part upload.
          if (read < remaining)
          {
            await PutObjectAsync(Url);
          }
          else
          {
            string pageContent = "";
            try
            {
              pageContent = await InitiateMultipartUploadAsync(Url);
              await UploadPartAsync(Url, 1, pageContent);
              uploadBuffer.Reset();
              uploadStream = previousWriter;
              await UploadPartAsync(Url, 2, pageContent);
              await CompleteMultipartUploadAsync(Url, pageContent);
            }
            catch (OAuthException ex)
            {
              if (pageContent.Length > 0)
              {
                await AbortMultipartUploadAsync(Url, pageContent);
              }
              throw ex;
            }
          }
        }
        catch (Exception)
        {
          throw;
        }
      }
    }
  }
}
