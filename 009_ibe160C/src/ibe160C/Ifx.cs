/*
 * Exposes an ASP.NET request body as a forward-only readable stream taken from the request's
 * HttpWorkerRequest. Read first hands out bytes from the worker's preloaded entity body, then
 * reads the rest with ReadEntityBody. The seek, length, position, flush and write members all
 * throw NotSupportedException.
 */
namespace ibe160C {
using System;
using System.IO;
using System.Web;

internal class Ifx : Stream
{
  private HttpWorkerRequest m_worker;
  private byte[] m_PreloadedNonChunkedData = null;
  /// <summary>
  /// -1 means no preloaded bytes are pending. The constructor sets 0 when the worker returned a
  /// preloaded body.
  /// </summary>
  private int m_nIndexToCopyFrom = -1;

  public Ifx(HttpRequest p_hrRequest)
  {
    // Little hack to get a hold of the HttpWorkerRequest
        m_worker = (HttpWorkerRequest) typeof(HttpRequest).GetField("_wr", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(p_hrRequest);

    m_PreloadedNonChunkedData = m_worker.GetPreloadedEntityBody();
    if (m_PreloadedNonChunkedData != null)
      m_nIndexToCopyFrom = 0;
  }

  /// <summary>
  /// Offset and count are passed by reference so that Read continues after the bytes copied here.
  /// </summary>
  private int BufferPreloadedNonChunkedData(byte[] p_aBuffer, ref int p_nOffset, ref int p_nMaxBytes)
  {
    // Do we have cached content we can transfer to the buffer
    if (m_PreloadedNonChunkedData == null)
      return 0;

    try
    {
      m_PreloadedNonChunkedData = m_worker.GetPreloadedEntityBody();
    }
    catch(Exception){
        m_PreloadedNonChunkedData = null;
    }

    if(m_PreloadedNonChunkedData != null && m_PreloadedNonChunkedData.Length > 0)
      m_nIndexToCopyFrom = 0;

    int nBytesInPreloadBuffer = m_PreloadedNonChunkedData.Length - m_nIndexToCopyFrom;
    if (p_nMaxBytes < nBytesInPreloadBuffer)
    {
      Buffer.BlockCopy(m_PreloadedNonChunkedData, m_nIndexToCopyFrom, p_aBuffer, p_nOffset, p_nMaxBytes);

      p_nOffset += p_nMaxBytes;
      p_nMaxBytes -= p_nMaxBytes;
      m_nIndexToCopyFrom += p_nMaxBytes;

      return p_nMaxBytes;
    }


    // When the rest of the preloaded body fits, it is copied whole and the cache is cleared, so
    // later calls go straight to the worker. For example, 100 preloaded bytes and a 4096-byte
    // request copy 100 bytes, move the offset by 100 and leave 3996 to read from the worker.
    Buffer.BlockCopy(m_PreloadedNonChunkedData, m_nIndexToCopyFrom, p_aBuffer, p_nOffset, nBytesInPreloadBuffer);

    p_nOffset += nBytesInPreloadBuffer;
    p_nMaxBytes -= nBytesInPreloadBuffer;

    m_nIndexToCopyFrom = -1;
    m_PreloadedNonChunkedData = null;

    return nBytesInPreloadBuffer;
  }

  public override int Read(byte[] p_aBuffer, int p_nOffset, int p_nMaxBytes)
  {
    // Is there pending content in our cache?
    int nFromCache = BufferPreloadedNonChunkedData(p_aBuffer, ref p_nOffset, ref p_nMaxBytes);

    int nFromDisk = 0;

    // Read the rest from the request body
    if (p_nMaxBytes > 0)
    {
      // ReadEntityBody fills from index 0, so a temporary array is used and its bytes are copied
      // to the shifted offset.
      byte[] aBuffer = new byte[p_nMaxBytes];

      nFromDisk = m_worker.ReadEntityBody(aBuffer, p_nMaxBytes);

      if (nFromDisk > 0)
      {
        Buffer.BlockCopy(aBuffer, 0, p_aBuffer, p_nOffset, nFromDisk);
      }
    }

    return nFromCache + nFromDisk;
  }

  public override bool CanRead
  {
    get { return true; }
  }

  public override bool CanSeek
  {
    get { return false; }
  }

  public override bool CanWrite
  {
    get { return false; }
  }

  public override void Flush()
  {
    throw new NotSupportedException();
  }

  public override long Length
  {
    get {
        throw new NotSupportedException();
    }
  }

  public override long Position
  {
    get {
        throw new NotSupportedException();
    }
    set { throw new NotSupportedException(); }
  }

  public override long Seek(long p_lOffset, SeekOrigin p_soSeekDirection)
  {
    throw new NotSupportedException();
  }

  public override void SetLength(long p_lNewLength)
  {
    throw new NotSupportedException();
  }

  public override void Write(byte[] p_aBuffer, int p_nOffset, int p_nCount)
  {
    throw new NotSupportedException();
  }
}

}
