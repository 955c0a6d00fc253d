#pragma warning disable 1591

using SBTypes;
using SBTSPServer;
using System.IO;
using SBStreams;
using SBUtils;
using SBConstants;

namespace SBTSPServer
{
#pragma warning restore 1591



  /// <summary>
  /// The TElFileTSPServer class is used for creating and reading ASN.1-encoded
  /// timestamp request and response.
  /// </summary>
  public class TElFileTSPServer : TElCustomTSPServer
  {


    /// <summary>
    /// Builds a TSP reply from the pre-set request and saves its ASN.1 encoded
    /// representation to the specified stream.
    /// </summary>
    /// <param name="ServerResult">The TSP status that would client receive in the TSP response</param>
    /// <param name="FailureInfo">The error code that would the client receive in the TSP response.</param>
    /// <param name="Stream">The stream to which save ASN.1 response representation to.</param>
    /// <returns>true if response created successfully, false otherwise</returns>
    public bool SaveReplyToStream(int ServerResult, int FailureInfo, System.IO.Stream Stream)
    {
      byte[] reply = null;
      // The reply is written only when CreateReply succeeds; on failure the stream is left
      // untouched and false is returned.
      bool ret = CreateReply(ServerResult, FailureInfo, ref reply);
      if (ret)
        Stream.Write(reply, 0, reply != null ? reply.Length : 0);

      // The buffer is released on both the success and failure paths.
      SBUtils.__Global.ReleaseArray(ref reply);
      return ret;
    }

    /// <summary>
    /// Reads a TSP request from the stream.
    /// </summary>
    /// <param name="Stream">Stream containing request to read.</param>
    /// <returns>Server result code.</returns>
    public int LoadRequestFromStream(System.IO.Stream Stream)
    {
      byte[] reply = null;
      // The buffer takes everything from the stream's current position to its end, so the request
      // must be the rest of the stream.
      SBUtils.__Global.SetLength(ref reply, (int)SBStreams.__Global.StreamBytesRemaining(Stream));

      Stream.Read(reply, 0, reply != null ? reply.Length : 0);
      // The caller gets ProcessRequest's result code unchanged.
      int ret = ProcessRequest(reply);
      SBUtils.__Global.ReleaseArray(ref reply);
      return ret;
    }


    /// <include file='dsdocs.xml' path='docs/member[@name="TElFileTSPServer_Create"]/*' />
    public TElFileTSPServer(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
    {
    }

    /// <include file='dsdocs.xml' path='docs/member[@name="TElFileTSPServer_Create"]/*' />
    public TElFileTSPServer() : base() { }
  }
}
