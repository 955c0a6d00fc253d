/*
 * Runs an rcp file transfer, either copying a remote file into a local file or sending a local
 * file to the remote side. Both directions go through DoActAsync, which claims the busy state
 * under mLock, checks that both file names are set, then drives the command and acknowledgement
 * exchange. While receiving, ReadAsync writes incoming bytes until the announced size is used up,
 * and Read collects header bytes into mHeaderBuffer. The finally block always closes the output
 * file, disconnects and clears mstate, so another action can follow. Connection events go to the
 * owning RcpComponent when one was given.
 */
using System;
using nsoftware.IPWorks;
using System.Security.Cryptography;
using ipw240p;
using System.Threading.Tasks;

#pragma warning disable CS1591

namespace ipw240p
{
  internal sealed class RcpClient : ipw240p.RExec
  {
    private const int rpRExec = 0;
    private const int rpRSH = 1;
    private const int tmodeNone = 0;
    private const int tmodeReceive = 1;
    private const int tmodeSend = 2;

    /// <summary>
    /// Sent right after "C" in the header that opens a send.
    /// </summary>
    private string mCmd = "0600";
    /// <summary>
    /// Bytes of file data still to write; -1 means the header is not yet parsed, so ReadAsync hands
    /// data to the base class.
    /// </summary>
    private int mCPL = 0;
    private string mRemoteFile = "";
    private ResponseBuffer mHeaderBuffer = new ResponseBuffer();
    private LocalFileWriter mOutputFile = null;
    private int mProtocol = 0;
    /// <summary>
    /// 0 when idle, otherwise the mode in progress; IsTransferComplete tests it against 0.
    /// </summary>
    private int mstate = 0;
    private RcpComponent myownInstance = null;
    /// <summary>
    /// mgr is kept only if it is an RcpComponent; otherwise connection events are not forwarded.
    /// </summary>
    public RcpClient(object mgr, object p) : base(p)
    {
      if (mgr is RcpComponent)
      {
        myownInstance = (RcpComponent)mgr;
      }

      init();
    }

    public override async Task ConfigAsync()
    {
      init();
    }

    /// <summary>
    /// Called from the constructor and from ConfigAsync, so a reconfigure drops all per-transfer
    /// state.
    /// </summary>
    private void init()
    {
      mCmd = "0600";
      mCPL = 0;
      mRemoteFile = "";
      mHeaderBuffer = new ResponseBuffer();
      mOutputFile = null;
      mProtocol = 0;
      mstate = 0;
      SetCommandTimeout(60);
    }
    public async Task EndTransferAsync()
    {
      await ActAsync(tmodeReceive);
    }
    public async Task SendFileAsync()
    {
      await ActAsync(tmodeSend);
    }

    public string GetCmd()
    {
      return mCmd;
    }

    public void SetCmd(string value)
    {
      mCmd = value == null ? string.Empty: value;
    }

    public string GetRemoteFile()
    {
      return mRemoteFile;
    }

    public void SetRemoteFile(string value)
    {
      mRemoteFile = value == null ? string.Empty: value;
    }

    public string GetLocalFile()
    {
      return this.GetPLocalFile();
    }

    public void SetLocalFile(string value)
    {
      this.SetPLocalFile(value);
    }

    public string GetTransferredData()
    {
      return this.GetPTransferredData();
    }

    public void SetTransferredData(string value)
    {
      this.SetPTransferredData(value);
    }

    /// <summary>
    /// Returns the protocol selector, 0 or 1, not a port number.
    /// </summary>
    public int GetRemotePort()
    {
      return mProtocol;
    }

    public void SetRemotePort(int value)
    {
      // 0 selects port 512 and 1 selects 514; any other value throws before mProtocol changes.
      switch (value)
      {
        case rpRExec:
          ISocket(512);
          break;
        case rpRSH:
          ISocket(514);
          break;
        default:
          throw new SftpException(202, "Invalid protocol.");

      }
      mProtocol = value;
    }

    public bool IsTransferComplete()
    {
      return mstate == 0;
    }

    public async Task ActAsync(int mode)
    {
      await DoActAsync(mode);
    }

    private async Task DoActAsync(int mode)
    {
      // Mode 0 interrupts the current action instead of starting one.
      if (mode == tmodeNone)
      {
        await InterruptAsync();
        return;
      }

      // Check and set happen under one lock, so two concurrent calls cannot both start; the second
      // gets error 305.
      lock (mLock)
      {
        if (mstate != 0)
        {
          throw new SftpException(305, "Busy performing current action.");
        }
        Reset();
        mstate = mode;
      }

      int lInitPos = 0;
      try
      {
        try
        {
          if (GetLocalFileName().Length == 0)
          {
            throw new SftpException(306, "A valid local file is required for this operation.");
          }

          if (mRemoteFile.Length == 0)
          {
            throw new SftpException(307, "A valid remote file is required for this operation.");
          }

          mHeaderBuffer.Clear();
          SetState(DoStates.doRead);
          mCPL = -1;
          switch (mode)
          {
            case tmodeReceive:
              await SendCommandAsync("rcp -f " + mRemoteFile, false);
              await SendAndWaitAsync(sAck);
              // A "D" reply gets one more acknowledgement before the "C" header is expected.
              if (this.CurrentResponse.StartsWith("D", StringComparison.Ordinal))
              {
                await SendAndWaitAsync(sAck);
              }

              if (!this.CurrentResponse.StartsWith("C", StringComparison.Ordinal))
              {
                // If the reply does not start with sResponses, the message uses the raw text
                // gathered in mHeaderBuffer.
                string lMessage = "RCP protocol error. " + (this.CurrentResponse.StartsWith(sResponses, StringComparison.Ordinal) ? this.CurrentResponse : mHeaderBuffer.GetText());
                throw new SftpException(311, lMessage);
              }

              // The size is the text between the first and second spaces, e.g. "C0644 1234 f"
              // gives lInitPos 6, lLength 10, size "1234"; a missing second space makes Substring
              // throw, which becomes error 311.
              lInitPos = this.CurrentResponse.IndexOf(' ') + 1;
              int lLength = this.CurrentResponse.IndexOf(' ', lInitPos);
              try
              {
                mCPL = int.Parse(this.CurrentResponse.Substring(lInitPos, lLength - lInitPos));
              }
              catch (Exception)
              {
                throw new SftpException(311, "RCP protocol error. Invalid server response");
              }

              try
              {
                mOutputFile = new LocalFileWriter(GetLocalFileName());
              }
              catch (System.IO.IOException)
              {
                throw new SftpException(304, "Cannot write to file \"" + GetLocalFileName() + "\".");
              }
              // The header is acknowledged only after the output file is open, so data never
              // arrives with nowhere to go.
              SetState(DoStates.doWrite);
              await SendResponseAsync(sAck);
              await WaitRCPAsync(true);
              await DoReadAsync();
              break;
            case tmodeSend:
              await SendCommandAsync("rcp -t " + mRemoteFile, false);
              LocalFileReader lInputFile = new LocalFileReader(mLocalFilePath);
              SetState(sAck);
              // Builds e.g. "C0600 1234 name\n"; any non-empty reply counts as a protocol error.
              await SendAndWaitAsync(Util.ToBytes("C" + mCmd + " " + lInputFile.GetSize().ToString() + " " + mRemoteFile + "\n"));
              if (this.CurrentResponse.Length > 0)
              {
                throw new SftpException(311, "RCP protocol error. " + this.CurrentResponse + ".");
              }
              await SendFileDataAsync(mLocalFilePath, 2, 1, false);
              await WaitRCPResultAsync(false);
              break;
          }
        }
        catch (SftpException x)
        {
          // Errors are reported rather than rethrown, so the cleanup below still runs.
          ReportRemoteError(x);
        }
      }
      finally
      {
        // Unread incoming text left at the end is reported as a protocol error.
        if (SocketIncomingString.Length > 0)
        {
          ReportRemoteError(new SftpException(311, "RCP protocol error. " + SocketIncomingString + "."));
        }

        if (mOutputFile != null)
        {
          try
          {
            mOutputFile.Close();
          }
          catch (System.IO.IOException)
          {
            ReportRemoteError(new SftpException(304, "Cannot write to local file."));
          }
        }

        // The closing exception is taken before disconnecting and thrown only after mstate is
        // cleared, so the client is idle even when this throws.
        Exception lClosingException = ClosingDelegate;
        await SocketConnectedAsync(false, false);
        mstate = 0;
        ResetInternalEvent();
        if (lClosingException != null)
        {
          throw lClosingException;
        }
      }
    }

    public async override Task ConnectedAsync(int statusCode, string description)
    {
      if (myownInstance != null)
      {
        myownInstance.FireConnected(statusCode, description);
      }
    }

    public override void ConnectionStatus(string connectionEvent, int statusCode, string description, string extra)
    {
      if (myownInstance != null)
      {
        myownInstance.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public async override Task DisconnectedAsync(int statusCode, string description)
    {
      if (myownInstance != null)
      {
          myownInstance.FireDisconnected(statusCode, description);
      }
    }

    public async override Task ReadAsync(byte[] pData, bool pMore)
    {
      if (mCPL == -1)
      {
        await base.ReadAsync(pData, pMore);
        return;
      }

      // Trims a chunk to the bytes still expected, e.g. mCPL 100 and 150 bytes writes only 100;
      // Math.Max keeps a negative count from giving a negative array size.
      if (pData.Length > mCPL)
      {
        byte[] part = new byte[Math.Max(mCPL, 0)];
        Array.Copy(pData, part, part.Length);
        pData = part;
      }

      try
      {
        mOutputFile.Write(pData);
      }
      catch (System.IO.IOException)
      {
        // A local write failure is reported and the connection dropped, and any failure while
        // disconnecting is ignored.
        ReportRemoteError(new SftpException(304, "Cannot write to file."));
        try
        {
          await SocketConnectedAsync(false, false);
        }
        catch (SftpException)
        {
        }
        return;
      }

      mCPL -= pData.Length;
      // Until the announced size is reached, nothing is acknowledged.
      if (mCPL > 0)
      {
        return;
      }

      try
      {
        // Once all bytes are written, the data is acknowledged and the final result awaited, with
        // errors from either step ignored.
        await SendResponseAsync(sAck);
      }
      catch (SftpException)
      {
      }

      try
      {
        await WaitRCPResultAsync(false);
      }
      catch (SftpException)
      {
      }
    }

    public override void Read(byte[] pData, bool pMore)
    {
      // Header bytes gathered here supply the error text when the header is not a "C" line.
      mHeaderBuffer.Append(pData);
    }
  }

}
