/*
 * Runs one data connection for an FTP session, either accepting an incoming socket or connecting
 * outward, and moves bytes between that connection and local reader or writer streams. The owning
 * FtpSession supplies the timeout, firewall and local endpoint settings and receives every
 * progress, error, log and line event. The numeric transfer mode picks the path: mode 2 pushes
 * reader data out, mode 3 writes received data to the writer, mode 1 hands raw data to the
 * session, and modes 4 to 6 split text into lines. An optional DeflateCodec compresses outgoing
 * data and decompresses incoming data on both paths.
 */
using FtpLogging;
using System;
using System.Runtime.ExceptionServices;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace FtpClient 
{
internal class TransferSession : TcpListenerBase
{
  private FtpSession session = null;

  private long bytesTransferred = 0;

  private int transferMode = 0;

  /// <summary>
  /// Seconds a chunked send keeps polling the reader after its last non-empty read before it ends.
  /// </summary>
  private int bufferDepth = 1;
              private ByteStream reader = null;
              private ByteStream writer = null;

  /// <summary>
  /// While set, ReadLocalFileAsync waits instead of transferring; ClearStopFlag releases it.
  /// </summary>
  private bool stopFlag;
  private DeflateCodec codec = null;

  /// <summary>
  /// Text after the last line break of a decoded block, kept so the next block can complete it;
  /// only used while a codec is set.
  /// </summary>
  private string partialLine = null;
  private bool chunked = false;

  public TransferSession (FtpSession ftpSession, object owner) : base(owner)
  {
    session = ftpSession;

    // Incoming sockets are taken automatically and passed to HandleConnectionAsync.
    SetAutoAccept(true);
    SetBufferSize(65536);
  }

  public override void ReleaseResources (bool disposing)
  {
    // Cleared before base cleanup so OnError stops forwarding; a failure in base cleanup is
    // swallowed.
    session = null;

    try
    {
      base.ReleaseResources(disposing);
    }
    catch
    
    {
    }
  }
  /// <summary>
  /// Connects outward. Reading stays off and the stop flag is set in all cases, so no data moves
  /// until ClearStopFlag is called and ReadLocalFileAsync runs.
  /// </summary>
  public async Task StartSessionAsync  ()
    {
      SetTimeout(this.session.GetTimeout ());
      if (this.session.UsesFirewall ())
        SetFirewall(this.session.GetFirewall ());
      this.SetLocalPort (this.session.GetLocalPort ());
      if (!StringUtil.IsBlank (this.session.LocalHost))
        this.SetLocalHost (this.session.GetLocalHost ());
      
      await
      SetReadEnabledAsync (false);
      
      stopFlag = true;
      
      await
      SetConnectedAsync (true, false);
    }

  /// <summary>
  /// Unlike StartSessionAsync, the local host is applied even when blank, and the stop flag is set
  /// only when hold is true.
  /// </summary>
  public override async Task StartAsync  (bool hold)
    {
      SetTimeout (this.session.GetTimeout ());
      if (this.session.UsesFirewall ())
        this.SetFirewall (this.session.GetFirewall ());
      this.SetLocalPort (session.GetLocalPort ());
      this.SetLocalHost (this.session.GetLocalHost ());
      await
      SetReadEnabledAsync (false);

      if (hold)
        stopFlag = true;
      await
      base.StartAsync (hold);
    }

  public void ClearStopFlag  ()
    {
      stopFlag = false;
    }

  public override void ReportProgress (int progress)
    {
      base.ReportProgress (progress);
    }

  public void SetReader (ByteStream stream)
    {
      reader = stream;
    }

  public void SetWriter (ByteStream stream)
    {
      writer = stream;
    }

  public void SetBytesTransferred (long count)
    {
      bytesTransferred = count;
    }

  public override void OnError (Exception error)
    {
      if (error != null && session != null)
        session.OnError (error);
    }

  public int GetTransferMode  ()
    {
      return this.transferMode;
    }
            public async Task SetTransferModeAsync (int mode)
            {
              transferMode = mode;
              
              // Modes 1 to 3 pass raw bytes with no end-of-line marker; modes 4 to 6 split input
              // on line breaks; any other value changes the mode but leaves framing as it was.
              switch (mode) {
                case 1:
                case 2:
                case 3:
                  await
                  SetLineModeAsync (false);
                  
                  SetEol (Defaults.EmptyBytes); break;
                case 4:
                case 5:
                case 6:
                  SetEol (Defaults.LineBreak);
                  
                  await
                  SetLineModeAsync (true); break;
                default:
                  break;
              }
              
            }
            public async Task ConfigureTransformAsync (bool enable, int bufferSize)
            {
              if (enable) {
                this.codec = new DeflateCodec ();
                // The codec buffer is two thirds of the requested size, truncated; for example
                // 65536 / 9.0 * 6.0 = 43690.67, so 43690.
                this.codec.SetBufferSize ((int) (bufferSize / 9.0 * 6.0));
                
                // Compressed bytes cannot be framed as lines, so line mode is switched off and any
                // held partial line is dropped.
                await
                SetLineModeAsync (false);
                
                SetEol (Defaults.EmptyBytes);
                this.partialLine = null;
              } else if (this.codec != null)
              {
                
                await
                this.codec.CloseAsync ();
                
                this.codec = null;
              }
              
            }
  public bool IsChunked  ()
    {
      return chunked;
    }

  public void SetChunked (bool value)
    {
      chunked = value;
    }

  public int GetBufferDepth  ()
    {
      return this.bufferDepth;
    }

  public void SetBufferDepth (int depth)
    {
      bufferDepth = depth;
    }

  /// <summary>
  /// With a codec, lines can straddle blocks. For example "ab&lt;eol&gt;cd" fires "ab" and holds
  /// "cd"; a following "ef&lt;eol&gt;gh" fires "cdef" and holds "gh". Without a codec the whole
  /// decoded block is fired as a single line.
  /// </summary>
  private void DeliverLines (byte[] data, int mode)
    {
      session.LastData = data;
      string text = session.GetEncoding ().Decode (data);
      if (codec != null)
      {
        string [] lines = StringUtil.Split (text, Eol);
        for (int i = 0; i < lines.Length; i++)
        {
          if (i == lines.Length - 1 && !text.EndsWith (Eol, StringComparison.Ordinal))
          {
            // A block with no line break and no prior remainder only adds to the held text, so
            // several blocks can build up one line.
            partialLine = (i == 0 && partialLine != null) ? partialLine + lines [i] : lines [i];
          }
          else
          {
            if (i == 0 && partialLine != null)
            {
              lines [i] = partialLine + lines [i];
              partialLine = null;
            }
            session.FireListLine (lines [i], mode);
          }
        }
      }
      else
      session.FireListLine (text, mode);
    }

  /// <summary>
  /// Only one data connection is taken; further sockets are refused once connected.
  /// </summary>
  protected internal override bool CanAcceptConnection  ()
    {
      return !IsConnected ();
    }

  protected internal async override Task<bool> HandleConnectionAsync  (Socket socket)
    {
      string address = ArrayUtil.GetRemoteAddress (socket);
      // When a firewall is used and the peer shows up as the firewall host, the session's real
      // remote host is recorded instead.
      if (address.Equals (this.session.GetFirewallHost ()) && !address.Equals (this.session.GetRemoteHost ()) && this.session.UsesFirewall ())
        SetRemoteHost (this.session.GetRemoteHost ());
      else
        SetRemoteHost (address);
      SetRemotePort (ArrayUtil.GetRemotePort (socket));
      
      // The listener is closed before the socket is attached, so no second connection can arrive
      // during the transfer.
      await
      CloseListenerAsync (false);
      
      AttachSocket (socket);
      
      await
      SetConnectedAsync (true, false);
      
      return true;
    }

  public async override Task ReadLocalFileAsync  (int status, string description)
    {
      // Polls events until ClearStopFlag is called or the connection drops.
      while(stopFlag && IsConnected ())
      {
        
        await
        DoEventsAsync ();
        
      }
      
      if (!IsConnected ())
      {
        // A dropped connection with a nonzero status also clears the transfer mode.
        if (status != 0)
          transferMode = 0;
        return;
      }

      // In this SSL start mode the first call only starts TLS and sends nothing, so the transfer
      // needs a later call.
      if (GetSslStartMode () == 2 && this.sslState == 0)
      {
        this.sslState = 2;
        
        await
        StartSslAsync (0);
        
      }
      else if (session != null)
      {
        
        
        if (transferMode == 2)
        {
          try
          {
            session.FireStartTransfer (0);
            int size = GetBufferSize () == 0 ? 65536 : GetBufferSize ();
            byte [] buffer = new byte [size];
            int count = 0;
            // The deadline is pushed forward after every non-empty read, so chunked sending ends
            // after bufferDepth seconds with no new data.
            DateHelper deadline = new DateHelper ().AddSeconds (bufferDepth);
            bool waiting = false;
            do
            {
              while ((count = await reader.ReadAsync (buffer, 0, buffer.Length)) > 0)
              {
                if (!IsConnected ())
                  break;
                if (codec != null)
                {
                  // The compressed output is sent with its own length rather than count; the read
                  // buffer is kept for later reads.
                  byte [] compressed = codec.Compress(buffer, 0, count);
                  
                  await
                  SendAsync (compressed, 0, compressed.Length, 3);
                  
                }
                else
                
                await
                SendAsync (buffer, 0, count, 3);
                
                // Counts bytes read from the reader, before compression, not bytes sent.
                bytesTransferred += count;
                
                // Chunked sends report -1 as the total because the final size is not yet known.
                await
                session.FireTransferAsync (0, chunked ? -1 : bytesTransferred, Defaults.EmptyBytes);
                
                deadline = new DateHelper ().AddSeconds (bufferDepth);
              }
              waiting = chunked && count <= 0 && deadline.CompareTo (DateHelper.Now ()) > 0;
              if (waiting)
                
                await
                session.DoEventsAsync ();
            }
            while (waiting);
              
            buffer = null;
            deadline = null;
          }
          catch (IOException ioError)
          {
            // Read failures reach the session as errors; other exceptions are only logged. In both
            // cases the finally block ends the transfer and disconnects.
            string message = "Could not read LocalFile: " + OAuthException.Describe(ioError);
            session.OnError (new OAuthException (303, message));
          }
          catch (Exception error)
          {
            session.LogMessage (303, error.Message);
          }
          finally
          {
            session.FireEndTransfer (0);
            
            await
            SetConnectedAsync (false, false);
          }
        }
        else
        {
          // Modes other than 2 receive data: reading is enabled and bytes arrive through
          // WriteDataAsync.
          session.FireStartTransfer (1);
          
          await
          SetReadEnabledAsync (true);
        }
      }
    }

  public async override Task ResetStateAsync  (int status, string description)
    {
      // Mode 2 fires its own end event in ReadLocalFileAsync, so the receive-side end event is
      // fired only for the other modes.
      if (this.transferMode != 2)
      
      session.FireEndTransfer (1);
      
      if (this.codec != null)
      {
        
        await
        this.codec.CloseAsync ();
        
        this.codec = null;
      }
      this.transferMode = 0;
    }

  public async override Task WriteDataAsync  (byte[] data, bool isLast)
    {
      string message = null;

      // Decompression happens first, so the byte count and every consumer see uncompressed data.
      if (codec != null)
        data = codec.Decompress (data, 0, data.Length);
      bytesTransferred += data.Length;
      switch (transferMode)
      {
        case 3:
          try
          {
            
            await
            writer.WriteAsync (data, 0, data.Length);
            
            await
            session.FireTransferAsync (1, bytesTransferred, Defaults.EmptyBytes);
          }
          catch (IOException ioError)
          {
            // Write failures are rethrown as a coded exception, not passed to OnError.
            message = "Can't write to LocalFile: " + OAuthException.Describe(ioError);
            throw new OAuthException (304, message);
          }
          break;
        case 1:
          
          await
          session.FireTransferAsync (1, bytesTransferred, data);
          break;
        case 4:
        case 5:
        case 6:
          DeliverLines (data, transferMode);
          break;
      }
    }

  public override void LogMessage (int code, string message)
    {
      // Log and SSL messages are tagged so the session can tell them from control-connection
      // messages.
      session.LogMessage (code, "[DI] " + message);
    }

  public override void NotifyStatus (int status)
    {
      // The session is notified before the base class handles the status.
      session.NotifyStatus (status);
      base.NotifyStatus (status);
    }

  public override void FireSSLStatus (string message)
    {
      session.FireSSLStatus ("[DI] " + message);
    }
}
}
