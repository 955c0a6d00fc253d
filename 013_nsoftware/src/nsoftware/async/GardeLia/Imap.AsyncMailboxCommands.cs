using System;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.@async.GardeLia  {
  #pragma warning disable 1591
  public partial class Imap : System.ComponentModel.Component, FtpClient.IImapEvents, FtpClient.ISslEvents
  #pragma warning restore 1591

  {
    #region Public
    #pragma warning disable 1591
    /// <summary>
    /// Copies within the mailbox session through the engine. Calls of this kind run one at a time.
    /// </summary>
    public async Task CopyToMailboxAsync(System.Threading.CancellationToken cancellationToken)
    {
      // Runs before the guard and outside the try, so anything it throws skips both the guard and
      // the finally block.
      RTKCheck();
      bool acquired = false;
      try
      {
        // Each operation kind has its own guard, so two copies never run together, but a copy and,
        // say, a create can overlap. After disposal the guard is skipped entirely and the call
        // goes straight to the engine. Waiting on the guard can end early with an
        // OperationCanceledException when the token fires.
        if (!disposed) { await CopyToMailboxGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.V();
          } catch (FtpClient.EngineException __ipwe) {
            // Checked before wrapping, so a cancellation reported by the engine can surface as a
            // cancellation instead of becoming an GardeLiaImapException.
            CheckCancelException(__ipwe);
            // The engine error is passed whole into the component exception. Callers only ever see
            // engine failures as GardeLiaImapException.
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        // Runs on success, engine failure and cancellation alike, so obj.c is left holding
        // CancellationToken.None instead of this call's token once the call ends. This reset comes
        // before the Release on the next line, so the next caller's obj.c call always follows it.
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) CopyToMailboxGuard.Release();
      }

    }
    /// <summary>
    /// Creates a mailbox through the engine, one call of this kind at a time. It follows the same
    /// guard, token and error steps as CopyToMailboxAsync.
    /// </summary>
    public async Task CreateMailboxAsync(System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed) { await CreateMailboxGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.S();
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) CreateMailboxGuard.Release();
      }

    }
    /// <summary>
    /// Deletes from a mailbox, one call at a time, using the CopyToMailboxAsync pattern.
    /// </summary>
    public async Task DeleteFromMailboxAsync(System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed) { await DeleteFromMailboxGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.j();
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) DeleteFromMailboxGuard.Release();
      }

    }
    /// <summary>
    /// Runs pending events, one call at a time, using the CopyToMailboxAsync pattern.
    /// </summary>
    public async Task DoEventsAsync(System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed) { await DoEventsGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.t();
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) DoEventsGuard.Release();
      }

    }
    /// <summary>
    /// Purges deleted messages, one call at a time, using the CopyToMailboxAsync pattern.
    /// </summary>
    public async Task ExpungeMailboxAsync(System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed) { await ExpungeMailboxGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.L();
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) ExpungeMailboxGuard.Release();
      }

    }
    #pragma warning restore 1591

    /// <summary>Performs the IMAP DELETE command</summary>
    /// <remarks>
    /// This method sends the IMAP DELETE command to the server.
    /// </remarks>
    public async Task DeleteMailboxAsync(System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed) { await DeleteMailboxGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.r();
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) DeleteMailboxGuard.Release();
      }

    }
    /// <summary>Performs the IMAP DELETEACL command</summary>
    /// <remarks>
    /// The DELETEACL command removes any &lt;identifier,rights&gt; pair for the specified entry in the specified mailbox.
    /// </remarks>
    public async Task DeleteMailboxACLAsync(string user, System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed) { await DeleteMailboxACLGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            // The user value goes to the engine unchanged. Any check on null or empty input is
            // left to the engine.
            await obj.u(user);
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) DeleteMailboxACLGuard.Release();
      }

    }
    /// <summary>Closes the connection to an IMAP server.</summary>
    /// <remarks>
    /// This method closes the connection without sending the LOGOUT command to the IMAP server.
    /// </remarks>
    public async Task DisconnectAsync(System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        // DisconnectGuard serializes only disconnects. A disconnect can still start while a fetch
        // or copy holds its own guard.
        if (!disposed) { await DisconnectGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.xf();
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) DisconnectGuard.Release();
      }

    }
    /// <summary>Executes the IMAP EXAMINE command.</summary>
    /// <remarks>
    /// The EXAMINE command opens a mailbox for reading.
    /// </remarks>
    public async Task ExamineMailboxAsync(System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed) { await ExamineMailboxGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.h();
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) ExamineMailboxGuard.Release();
      }

    }
    /// <summary>Performs the IMAP FETCH command</summary>
    /// <remarks>
    /// This method interfaces directly with the IMAP FETCH command to retrieve content from inside messages.
    /// Using the FETCH command works similarly to SEARCH, with FETCH returning the actually requested message
    /// data supplied in the command.  FETCH's must be performed on a currently selected mailbox.
    /// </remarks>
    public async Task FetchMessageHeadersAsync(System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        // Header and info fetches use separate guards, so one of each can be in flight at once.
        if (!disposed) { await FetchMessageHeadersGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.e();
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) FetchMessageHeadersGuard.Release();
      }

    }
    /// <summary>Performs the IMAP FETCH command</summary>
    /// <remarks>
    /// This method interfaces directly with the IMAP FETCH command to retrieve content from inside messages.
    /// Using the FETCH command works similarly to SEARCH, with FETCH returning the actually requested message
    /// data supplied in the command.  FETCH's must be performed on a currently selected mailbox.
    /// </remarks>
    public async Task FetchMessageInfoAsync(System.Threading.CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed) { await FetchMessageInfoGuard.WaitAsync(cancellationToken); acquired = true; }
        
        {
          try {
            obj.c(cancellationToken);
            await obj.Py();
          } catch (FtpClient.EngineException __ipwe) {
            CheckCancelException(__ipwe);
            throw new GardeLiaImapException(__ipwe);
          }
        }
      }
      finally
      {
        obj.c(System.Threading.CancellationToken.None);
        if (!disposed && acquired) FetchMessageInfoGuard.Release();
      }

    }
    #pragma warning restore 1591
    #endregion
  }
}
