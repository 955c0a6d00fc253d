/*
 * Hand-written async state machines drive the TLS handshake steps: key exchange dispatch,
 * shutdown, the hello and flight sequence, fatal and unexpected-message alerts, peer certificate
 * chain validation and key exchange signature checks. Every struct follows one pattern. MoveNext
 * starts the static RunAsync on first entry, parks the awaiter and returns if it is still pending,
 * then on resumption reads the result and completes the builder with a value or an exception.
 * State 0 marks a pending await and -2 marks completion, so a caller must set the state to a
 * nonzero value before the first MoveNext. Each RunAsync reads and writes the owner's handshake
 * fields directly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Buffers;

namespace TlsHandshake
{
  internal partial class TlsClientHandshake : IAsyncStream
  {
    private partial struct IdleStateMachine : IAsyncStateMachine
    {
      void IAsyncStateMachine.MoveNext()
      {
        try
        {
          TaskAwaiter pending;
          // Nonzero means first entry; 0 means resuming after the awaited task finished.
          if (State != 0)
          {
            pending = RunAsync(Owner).GetAwaiter();
            if (!pending.IsCompleted)
            {
              State = 0;
              Awaiter = pending;
              // The builder calls MoveNext again when pending completes; returning here leaves the
              // builder's task incomplete until then.
              Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
              return;
            }
          }
          else
          {
            pending = Awaiter;
            // The stored awaiter is cleared so the struct no longer holds the finished task after
            // resumption.
            Awaiter = default(TaskAwaiter);
            State = -1;
          }
          // GetResult rethrows any fault from RunAsync, and the catch hands it to the builder
          // instead of letting it escape MoveNext.
          pending.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return;
        }
        State = -2;
        Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
        Builder.SetStateMachine(stateMachine);
      }

      private static async Task RunAsync(TlsClientHandshake owner)
      {
        // The algorithm code selects which ClientKeyExchange variant is sent. Codes outside the
        // listed cases send nothing, and the task completes at once.
        switch (owner.Context.SecurityParameters.PrfParameters.GetKeyExchangeAlgorithm())
        {
          case 5:
          case 6:
          case 7:
          case 8:
          case 9:
          case 10:
            await owner.SendEcdhClientKeyExchangeAsync();
            break;
          case 11:
          case 12:
          case 15:
            await owner.SendDhClientKeyExchangeAsync();
            break;
          case 2:
            // For code 2 the message is sent only when the context reports that a key exchange is
            // needed.
            if (owner.Context.RequiresKeyExchange())
            {
              await owner.SendRsaClientKeyExchangeAsync();
            }
            break;
        }
      }
    }

    private struct ShutdownStateMachine : IAsyncStateMachine
    {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public TlsClientHandshake owner;
      private TaskAwaiter awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        try
        {
          TaskAwaiter pending;
          if (state != 0)
          {
            pending = RunAsync(owner).GetAwaiter();
            if (!pending.IsCompleted)
            {
              state = 0;
              awaiter = pending;
              builder.AwaitUnsafeOnCompleted(ref pending, ref this);
              return;
            }
          }
          else
          {
            pending = awaiter;
            awaiter = default(TaskAwaiter);
            state = -1;
          }
          pending.GetResult();
        }
        catch (Exception ex)
        {
          state = -2;
          builder.SetException(ex);
          return;
        }
        state = -2;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
        builder.SetStateMachine(stateMachine);
      }

      private static async Task RunAsync(TlsClientHandshake owner)
      {
        // Only the first shutdown attempts a close notification. Once ClosedState is set, later
        // calls just drop PendingData.
        if (owner.HandshakeState != ClosedState)
        {
          try
          {
            await owner.SendCloseNotifyAsync();
          }
          catch (Exception)
          {
            // errors while closing are ignored
          }
          // Set even when sending failed, so a failed close still leaves the handshake closed.
          owner.HandshakeState = ClosedState;
        }
        else
        {
          owner.PendingData = null;
        }
      }
    }

    private struct HandshakeStateMachine : IAsyncStateMachine
    {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public TlsClientHandshake owner;
      public KeyMaterialSource source;
      private TaskAwaiter awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        try
        {
          TaskAwaiter pending;
          if (state != 0)
          {
            pending = RunAsync(owner, source).GetAwaiter();
            if (!pending.IsCompleted)
            {
              state = 0;
              awaiter = pending;
              builder.AwaitUnsafeOnCompleted(ref pending, ref this);
              return;
            }
          }
          else
          {
            pending = awaiter;
            awaiter = default(TaskAwaiter);
            state = -1;
          }
          pending.GetResult();
        }
        catch (Exception ex)
        {
          state = -2;
          builder.SetException(ex);
          return;
        }
        state = -2;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
        builder.SetStateMachine(stateMachine);
      }

      private static async Task RunAsync(TlsClientHandshake owner, KeyMaterialSource source)
      {
        // The hello is processed first because both branches below depend on what it stored on the
        // owner and its context.
        await owner.ProcessHelloAsync(owner.Context);

        // With SendCertificateChain set, the whole outgoing flight is written: cipher suite
        // choice, hello, optional certificate request, certificate and key exchange, then one
        // flush.
        if (owner.SendCertificateChain)
        {
          owner.SelectCipherSuite();
          await owner.SendServerHelloAsync(owner.Context);
          if (owner.ClientAuthRequired && !owner.Context.SecurityParameters.PrfParameters.IsAnonymous())
          {
            await owner.SendCertificateRequestAsync();
          }
          await owner.SendCertificateAsync();
          await owner.SendServerKeyExchangeAsync();
          await owner.FlushAsync(owner.Context);
          // After the flush the owner waits for the peer's flight. The next state is 3 when a
          // certificate was requested from the peer and 8 otherwise, using the same condition as
          // the request above.
          owner.SetExpectingPeerFlight(true);
          owner.HandshakeState = owner.ClientAuthRequired && !owner.Context.SecurityParameters.PrfParameters.IsAnonymous() ? 3 : 8;
          return;
        }

        owner.HandshakeState = 8;
        // The handshake hash is created lazily and kept if it already exists, so messages hashed
        // earlier are not lost.
        if (owner.HandshakeHash == null)
        {
          owner.HandshakeHash = owner.CreateHandshakeHash();
        }

        // A non-null source skips certificates and key exchange: keys are derived from its master
        // secret, and only Finished is sent and flushed.
        if (source != null)
        {
          // resumed session: reuse the key material
          owner.Context.MasterSecret = source.GetMasterSecret();
          owner.IsResumed = true;
          owner.DeriveKeys(owner.Context);
          await owner.SendResumptionFinishedAsync();
          await owner.FlushAsync(owner.Context);
          return;
        }

        // The order follows TLS. The certificate precedes the key exchange, CertificateVerify
        // follows both because it covers the messages sent so far, and Finished comes last.
        owner.PrepareKeyExchange();
        try
        {
          if (owner.ClientCertificate != null && !owner.Context.SecurityParameters.PrfParameters.IsAnonymous())
          {
            await owner.SendCertificateAsync();
          }
          await owner.SendClientKeyExchangeAsync();
          if (owner.ClientCertificate != null && !owner.Context.SecurityParameters.PrfParameters.IsAnonymous())
          {
            await owner.SendCertificateVerifyAsync();
          }
          await owner.SendFinishedAsync();
        }
        finally
        {
          // Placed in finally so the flight is ended even when a send throws; an exception from
          // EndFlightAsync itself would replace the original one.
          await owner.EndFlightAsync();
        }
      }
    }

    private struct SendFatalAlertMachine : IAsyncStateMachine
    {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public TlsClientHandshake owner;
      public int messageType;
      public string reason;
      private TaskAwaiter awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        try
        {
          TaskAwaiter pending;
          if (state != 0)
          {
            pending = RunAsync(owner, messageType, reason).GetAwaiter();
            if (!pending.IsCompleted)
            {
              state = 0;
              awaiter = pending;
              builder.AwaitUnsafeOnCompleted(ref pending, ref this);
              return;
            }
          }
          else
          {
            pending = awaiter;
            awaiter = default(TaskAwaiter);
            state = -1;
          }
          pending.GetResult();
        }
        catch (Exception ex)
        {
          state = -2;
          builder.SetException(ex);
          return;
        }
        state = -2;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
        builder.SetStateMachine(stateMachine);
      }

      private static async Task RunAsync(TlsClientHandshake owner, int messageType, string reason)
      {
        // The alert is sent first, and then the task always faults with the given reason. If
        // sending fails, that exception propagates instead.
        await owner.SendAlertAsync(2, messageType);
        throw new HandshakeException(reason);
      }
    }

    private struct UnexpectedMessageMachine : IAsyncStateMachine
    {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public TlsClientHandshake owner;
      public string messageName;
      private TaskAwaiter awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        try
        {
          TaskAwaiter pending;
          if (state != 0)
          {
            pending = RunAsync(owner, messageName).GetAwaiter();
            if (!pending.IsCompleted)
            {
              state = 0;
              awaiter = pending;
              builder.AwaitUnsafeOnCompleted(ref pending, ref this);
              return;
            }
          }
          else
          {
            pending = awaiter;
            awaiter = default(TaskAwaiter);
            state = -1;
          }
          pending.GetResult();
        }
        catch (Exception ex)
        {
          state = -2;
          builder.SetException(ex);
          return;
        }
        state = -2;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
        builder.SetStateMachine(stateMachine);
      }

      private static async Task RunAsync(TlsClientHandshake owner, string messageName)
      {
        // Same pattern as SendFatalAlertMachine, with a fixed alert code and a log line naming the
        // unexpected message before the throw.
        await owner.SendAlertAsync(2, UnexpectedMessageAlert);
        owner.Log("Unexpected " + messageName + " message received from peer. Aborting.");
        throw new HandshakeException(HandshakeErrorCode, messageName);
      }
    }

    private struct CertificateVerifyMachine : IAsyncStateMachine
    {
      public int state;
      public AsyncTaskMethodBuilder<bool> builder;
      public ObjectList certificateChain;
      public TlsClientHandshake owner;
      public Certificate request;
      private TaskAwaiter<bool> awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        bool result;
        try
        {
          TaskAwaiter<bool> pending;
          if (state != 0)
          {
            pending = RunAsync(owner, certificateChain, request).GetAwaiter();
            if (!pending.IsCompleted)
            {
              state = 0;
              awaiter = pending;
              builder.AwaitUnsafeOnCompleted(ref pending, ref this);
              return;
            }
          }
          else
          {
            pending = awaiter;
            awaiter = default(TaskAwaiter<bool>);
            state = -1;
          }
          result = pending.GetResult();
        }
        catch (Exception ex)
        {
          state = -2;
          builder.SetException(ex);
          return;
        }
        state = -2;
        builder.SetResult(result);
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
        builder.SetStateMachine(stateMachine);
      }

      /// <summary>
      /// Returns true or throws: every path that rejects the certificate raises a
      /// HandshakeException, and the failure paths log first.
      /// </summary>
      private static async Task<bool> RunAsync(TlsClientHandshake owner, ObjectList certificateChain, Certificate request)
      {
        string[] notes = new string[1];
        string[] errors = new string[1];
        ObjectList chain = new ObjectList();
        string pemChain = "";

        // Each DER entry becomes PEM text in chain, and pemChain joins the entries with CRLF;
        // three certificates give pem0, CRLF, pem1, CRLF, pem2. chain[i] reads back the entry just
        // added because chain starts empty.
        for (int i = 0; i < certificateChain.Count; i++)
        {
          if (pemChain.Length > 0)
          {
            pemChain += "\r\n";
          }
          chain.Add(ByteArrayUtil.ToText(ByteArrayUtil.EncodePem((byte[])certificateChain[i], "CERTIFICATE")));
          pemChain += (string)chain[i];
        }

        int revocationMode = owner.RevocationCheck.GetMode();

        // The expected host name is passed only for a client whose ValidationFlags have bit
        // 0x80000000 clear, and trusted issuers only for a client whose context enables them;
        // otherwise empty strings are passed. notes and errors are one-element arrays the
        // validator fills.
        uint status = await ChainValidator.VerifyChainCoreAsync(request, chain, owner.RemoteHost, owner.TrustedCertificates, owner.ValidationFlags,
            owner.IsClient && (owner.ValidationFlags & 0x80000000L) == 0 ? owner.ExpectedHostName : "",
            owner.IsClient && owner.Context.UseTrustedIssuers() ? owner.TrustedIssuers : "",
            notes, errors, revocationMode, owner.StrictValidation);

        if (revocationMode != 0 && status == ChainStatusCodes.Valid)
        {
          owner.Log("OCSP/CRL check OK.");
        }

        if (!ByteArrayUtil.IsEmpty(notes[0]))
        {
          owner.LogCertificateError(CertificateErrorCode, notes[0]);
        }

        // This status ends the handshake at once, before the side-specific callback below is
        // consulted.
        if (status == 280u)
        {
          owner.Log(errors[0]);
          throw new HandshakeException(CertificateErrorCode, errors[0]);
        }

        string peerKind = owner.IsClient ? "Server" : "Client";

        // Other failing statuses are only logged here; the callback below decides whether to
        // accept.
        if (status != ChainStatusCodes.Valid)
        {
          string message = "Error verifying " + peerKind + " certificate: " + ByteArrayUtil.ToHex(status, 4, true) + " " + errors[0];
          owner.Log(message);
          owner.LogCertificateError(CertificateErrorCode, message);
        }

        // check the certificate against the requested peer name
        bool isCertValid;
        // The PEM chain, the validator status and its error text go to the side-specific callback,
        // which has the final say: returning true accepts the peer even with a failing status.
        if (owner.IsClient)
        {
          isCertValid = owner.ValidateServerCertificate(ByteArrayUtil.GetBytes(pemChain), request, status, errors[0]);
        }
        else
        {
          isCertValid = owner.ValidateClientCertificate(ByteArrayUtil.GetBytes(pemChain), request, status, errors[0]);
        }

        if (isCertValid)
        {
          return true;
        }

        // On rejection an alert is sent before the exception so the peer is told the connection is
        // ending.
        await owner.SendAlertAsync(2, 46);
        owner.Log(peerKind + " certificate validation failed. Aborting connection...");
        throw new HandshakeException(CertificateErrorCode, peerKind + " certificate validation failed. Connection aborted.");
      }
    }

    private struct KeyExchangeVerifyMachine : IAsyncStateMachine
    {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public TlsClientHandshake owner;
      public byte[] signature;
      public string hashAlgorithmName;
      public HandshakeReader keyProvider;
      public bool isClient;
      private TaskAwaiter awaiter;

      void IAsyncStateMachine.MoveNext()
      {
        try
        {
          TaskAwaiter pending;
          if (state != 0)
          {
            pending = RunAsync(owner, signature, hashAlgorithmName, keyProvider, isClient).GetAwaiter();
            if (!pending.IsCompleted)
            {
              state = 0;
              awaiter = pending;
              builder.AwaitUnsafeOnCompleted(ref pending, ref this);
              return;
            }
          }
          else
          {
            pending = awaiter;
            awaiter = default(TaskAwaiter);
            state = -1;
          }
          pending.GetResult();
        }
        catch (Exception ex)
        {
          state = -2;
          builder.SetException(ex);
          return;
        }
        state = -2;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      {
        builder.SetStateMachine(stateMachine);
      }

      private static async Task RunAsync(TlsClientHandshake owner, byte[] signature, string hashAlgorithmName, HandshakeReader keyProvider, bool isClient)
      {
        // The hashed input is client random, server random, then the signature argument, in that
        // order; any other order gives a different hash and verification fails.
        byte[] hash = ChainStatusCodes.Concat(owner.Context.ClientRandom, owner.Context.ServerRandom, signature);
        hash = owner.CreateHashAlgorithm(hashAlgorithmName).ComputeHash(hash);
        // Reads a length-prefixed field, which advances keyProvider past it, so the signed bytes
        // must be the next field in the reader.
        byte[] signed = keyProvider.ReadBytes(keyProvider.ReadLength());

        // On failure an alert is sent, then the task faults with a HandshakeException.
        if (!owner.Context.VerifySignature(hash, signed, hashAlgorithmName, isClient))
        {
          await owner.SendAlertAsync(1, 40);
          throw new HandshakeException(HandshakeErrorCode, "Failed to verify key exchange signature");
        }
      }
    }
  }
}
