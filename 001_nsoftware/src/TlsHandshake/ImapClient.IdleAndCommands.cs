/*
 * Handles login, the IMAP IDLE cycle and several fixed-stage commands. IdleAsync checks that the
 * server supports IDLE, sends it, then sets connectionState to PhaseParse and stores the command
 * tag in cookie. ReceiveLoopAsync is fed incoming buffers. In PhaseParse it dispatches the pending
 * ResponseText. In PhaseWait it waits for the tagged line matching cookie, then resets the state
 * to 0.
 */
using System;
using System.Threading;
using Common;
using System.Threading.Tasks;
namespace TlsHandshake
{
internal partial class ImapClient : TransferSession, IMailSession
{
  public async Task LoginAsync(string label, string description) 
  {
    // Credentials are kept in fields; FetchMessageAsync receives only the stage value.
    userName = label;
    password = description;
    await FetchMessageAsync(StageMove).ConfigureAwait(false);
  }

  public async Task UpdateAsync(StreamAdapter status) 
  {
    SetLocalStream(status);
    // RemotePath is cleared only when the stream just set is non-null.
    if ((LocalStream != null))
      RemotePath = "";
  }

  public async Task IdleAsync() 
  {
    // Any nonzero state means an IDLE is already active or finishing.
    if ((connectionState != 0))
      throw new MailException(FetchBodyReply,@"Busy performing current action.");
    
    // Records whether the session was disconnected on entry, so the finally block acts only in
    // that case.
    hasPendingCommand = !IsConnected3();
    try
    {
      if (!await CheckExistsAsync("IDLE").ConfigureAwait(false))
        throw new MailException(FetchFlagsReply,@"The IMAP server does not support IDLE.");
      
      await FetchMessageAsync(4).ConfigureAwait(false);
      await SearchMessagesAsync("IDLE",null,null,null,false).ConfigureAwait(false);
      await ChangeSecurityAsync(true).ConfigureAwait(false);
      // Set only after every step succeeds; the finally block tests it to detect failure.
      connectionState = PhaseParse;
      // Kept so ReceiveLoopAsync can recognise the server's tagged completion line for this IDLE.
      cookie = StringUtil.FormatTag(pendingIndex);
    }
    finally
    {
      if (((connectionState != PhaseParse) && IsConnected3() && hasPendingCommand))
      {
        try
        {
          // MailException from this cleanup is swallowed so the original exception keeps
          // propagating.
          await ConnectInternalAsync(false,false).ConfigureAwait(false);
        }
        catch (MailException)
        {
        }
      }
    }
  }

  public async Task StopIdleAsync() 
  {
    if ((connectionState == 0))
      return;
    
    if ((connectionState != PhaseParse))
    {
      throw new MailException(FetchFlagsReply,@"IDLE has not yet started. Please wait and retry the action.");
    }
    
    await SetSubscriptionAsync(true).ConfigureAwait(false);
  }

  public async Task RunQueryAsync() 
  {
    await FetchMessageAsync(FlagRemoveMode).ConfigureAwait(false);
  }

  public async Task RunSimpleCommandAsync() 
  {
    await FetchMessageAsync(StageDelete).ConfigureAwait(false);
  }

  public async Task RunCommandAsync() 
  {
    await FetchMessageAsync(StageCreate).ConfigureAwait(false);
  }

  public async Task FireConnectionStatusAsync(string host, int port, string message, CancellationToken cancellation) 
  {
    if ((connection != null))
      await connection.FireConnectionStatus(host,port,message,cancellation).ConfigureAwait(false);
    
  }

  public async Task ReceiveLoopAsync(byte[] buffer, bool isFinal) 
  {
    await WriteDataAsync(buffer,isFinal).ConfigureAwait(false);
    if ((connectionState == PhaseParse))
    {
      if ((ResponseText != null))
      {
        // A one-element array acts as an out flag, since async methods cannot take out parameters.
        bool[] flags = new bool[1];
        try
        {
          await SendCommandWithFlagsAsync(ResponseText,flags).ConfigureAwait(false);
        }
        finally
        {
          // Runs even if dispatch throws, so the line is always cleared and a next step chosen.
          ResponseText = null;
          if (flags[0])
            await SetSubscriptionAsync(false).ConfigureAwait(false);
          else
            await ChangeSecurityAsync(true).ConfigureAwait(false);
        }
      }
    }
    else if (((connectionState == PhaseWait) && (ResponseText != null)))
    {
      // The trailing space stops a tag like "A1" from matching a line tagged "A12".
      if (ResponseText.StartsWith(cookie + " ",StringComparison.Ordinal))
      {
        await NotifyProgressAsync(1,ResponseText,GetCancellationToken()).ConfigureAwait(false);
        if (!ResponseText.StartsWith(cookie + " OK ",StringComparison.Ordinal))
          OnError(new MailException(FetchFlagsReply,"IMAP protocol error. " + ResponseText + "."));
        
        // Clearing cookie and returning to state 0 ends the IDLE and lets IdleAsync run again.
        cookie = "";
        connectionState = 0;
      }
      else
      {
        bool[] flags = new bool[1];
        await SendCommandWithFlagsAsync(ResponseText,flags).ConfigureAwait(false);
        await ChangeSecurityAsync(true).ConfigureAwait(false);
      }
      
      ResponseText = null;
    }
    
    if ((Transport2.BytesToSend() > 0))
    {
      // Pending bytes shrink by each buffer length. For example, 100 pending with a 60-byte buffer
      // leaves 40, and a later 40-byte buffer reaches 0 and triggers ChangeSecurityAsync(false).
      Transport2.SetBytesToSend(Transport2.BytesToSend() - buffer.Length);
      if ((Transport2.BytesToSend() == 0))
        await ChangeSecurityAsync(false).ConfigureAwait(false);
    }
  }
}
}
