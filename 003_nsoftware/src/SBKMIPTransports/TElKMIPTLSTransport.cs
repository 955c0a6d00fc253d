/*
 * Sends one KMIP request over a TLS connection and collects the reply. PerformRequest reads the
 * whole request stream and takes host and port from FBaseURL. It then opens FClient, sends the
 * bytes, and keeps appending received chunks until the buffer holds a complete TTLV message. That
 * message is copied into FResponseStream and handed to FOnGetResponse. The connection is opened
 * and closed inside each call. The result starts at 200 and becomes 400, with FReasonPhrase set,
 * when connecting or a receive step fails.
 */
using System;
using System.IO;
using System.Net.Sockets;
using SBBaseClasses;
using SBStrUtils;
using SBUtils;
using SBStreams;
using SBSimpleSSL;
using SBSocket;
using SBKMIPMessageEncoding;
using SBBufferUtils;
using static SBUtils.__Global;
using static SBStreams.__Global;
using static SBStrUtils.__Global;
using static SBBufferUtils.__Global;

namespace SBKMIPTransports
{
  public class TElKMIPTLSTransport : TElKMIPTransport
  {
    /// <summary>
    /// Created in the constructor with no owner and released in Destroy; its Address and Port are
    /// reset from FBaseURL on every request.
    /// </summary>
    protected TElSimpleSSLClient FClient;

    /// <summary>
    /// Reused across requests: it is emptied before each complete response is written into it.
    /// </summary>
    protected MemoryStream FResponseStream;

    public TElKMIPTLSTransport() : base()
    {
      FClient = new TElSimpleSSLClient(null);
      FResponseStream = new MemoryStream();
      // Default target used until a caller sets another base URL; 5696 is the port registered for
      // KMIP.
      FBaseURL = "localhost:5696";
      FReasonPhrase = "";
    }

    public override void Destroy()
    {
      // FreeAndNil takes an object by reference, so each field goes through an object local and is
      // cast back afterwards.
      object obj = FClient;
      FreeAndNil(ref obj);
      FClient = (TElSimpleSSLClient)obj;
      obj = FResponseStream;
      FreeAndNil(ref obj);
      FResponseStream = (MemoryStream)obj;
      base.Destroy();
    }

    public override int PerformRequest(Stream Request)
    {
      int Result;
      int Transferred;
      byte[] WBuf = null;
      string Protocol = null, Address = null, Host = null, Login = null, Port = null, Path = null;
      string Password = null;
      ushort PortNum = 0;
      byte[] Buffer;
      byte[] Data;
      int msgLen;
      TElKMIPTTLVEncoder enc;

      if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Request != null))
      {
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPClient", 
            "SBKMIPTransports", "TElKMIPHTTPTransport", nameof(PerformRequest), "Request:");
        SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPClient", 
            "SBKMIPTransports", "TElKMIPHTTPTransport", nameof(PerformRequest), Request);
      }

      Result = 200;

      Buffer = StreamReadAll(Request);
      Data = EmptyArray();
      FReasonPhrase = "";

      // Only Host and PortNum are used; the other parts of the URL are parsed and then ignored.
      ParseURL(FBaseURL, false, ref Protocol, ref Login, ref Password, 
        ref Host, ref PortNum, ref Path, ref Address, ref Port);

      FClient.Address = Host;
      FClient.Port = PortNum;

      FClient.Open();
      try
      {
        if (FClient.Active)
        {
          // A null request buffer is sent with length zero.
          FClient.SendData(Buffer, (Buffer == null ? 0 : Buffer.Length));

          while (FClient.Active)
          {
            // Each pass resizes WBuf to 65535 bytes so ReceiveData has room for a full chunk, then
            // trims it to the count actually read.
            Transferred = 65535;
            SetLength(ref WBuf, Transferred);
            try
            {
              // A zero timeout makes this a poll, so the loop spins until data arrives or the
              // connection drops.
              if (FClient.CanReceive(0))
              {
                FClient.ReceiveData(ref WBuf, ref Transferred, false);

                SetLength(ref WBuf, Transferred);

                Data = SBConcatArrays(Data, WBuf);

                // The size is only asked for once more than 8 bytes, the TTLV tag, type and length
                // header, are buffered.
                if (Data?.Length > 8)
                {
                  enc = new TElKMIPTTLVEncoder();
                  try
                  {
                    msgLen = enc.GetMessageSize(Data);
                  }
                  finally
                  {
                    object encObj = enc;
                    FreeAndNil(ref encObj);
                    enc = (TElKMIPTTLVEncoder)encObj;
                  }

                  // Example: with 10 bytes buffered and msgLen 120, reading goes on; once 120 or
                  // more bytes are held, the reply is published.
                  if ((Data == null ? 0 : Data.Length) >= msgLen)
                  {
                    FResponseStream.SetLength(0);
                    StreamWrite(FResponseStream, Data);
                    if (FOnGetResponse != null)
                    {
                      FOnGetResponse(this, FResponseStream);
                    }

                    break;
                  }
                }
              }
            }
            catch (Exception ex)
            {
              // Any exception while receiving ends the loop and turns into a 400 carrying the
              // exception message.
              Result = 400;
              FReasonPhrase = ex.Message;
              break;
            }
          }
        }
        else
        {
          Result = 400;
          FReasonPhrase = "Failed to establish connection";
        }
      }
      finally
      {
        // Closes only if still open, whether the loop broke, threw, or the peer had already
        // disconnected.
        if (FClient.Active)
        {
          FClient.Close(false);
        }
      }

      return Result;
    }

    public TElSimpleSSLClient Client
    {
      get
      {
        return FClient;
      }
    }
  }
}
