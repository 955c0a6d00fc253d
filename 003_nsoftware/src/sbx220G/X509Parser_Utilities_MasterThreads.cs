/*
 * Runs key generation and public key operations on worker threads. Each thread is configured
 * through its setters. Its Execute calls the internal methods of the key material or crypto object
 * it holds, records success or the message of a handled exception, and then passes itself to that
 * object's OnThreadTerminate. Callers read the outcome through GetSucceeded, GetErrorMessage and,
 * for verification, GetVerificationResult. Each thread class has a singleton metaclass that builds
 * instances through the bool constructor.
 */
using System;

namespace sbx220G
{
	using SBUtils;
	using SBThreading;
	using SBPublicKeyCrypto;
	using System.IO;

	internal sealed class KeyGenerationThread : SBThreading.TElThread
	{
		internal bool succeeded;
		internal int bits;
		/// <summary>
		/// A nonzero value takes effect only when keyMaterial is a TElDSAKeyMaterial. Zero selects
		/// the one-argument InternalGenerate even for DSA material.
		/// </summary>
		internal int qBits;
		internal SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
		internal string errorMessage;
		/// <summary>
		/// Sets cancel from Terminated on every call, so cancellation follows the thread's
		/// terminated flag; the progress values are ignored.
		/// </summary>
		internal void OnProgress(long total, long current, object data, ref bool cancel)
		{
			KeyGenerationThread thread = this;
			cancel = thread.Terminated;
		}
		protected internal override void Execute()
		{
			// Reset so that a failed run never reports an earlier success. errorMessage is not
			// reset here, so an old message stays until the next handled failure.
			succeeded = false;
			try
			{
				// DSA material with a nonzero qBits is given both sizes. Every other case,
				// including DSA with qBits 0, generates from bits alone.
				if (keyMaterial is TElDSAKeyMaterial && qBits != 0)
					(keyMaterial as TElDSAKeyMaterial).InternalGenerate(bits, qBits);
				else
					keyMaterial.InternalGenerate(bits);
				succeeded = true;
			}
			catch (System.Exception e)
			{
				// If the default handler returns true, the exception propagates and
				// OnThreadTerminate below is skipped. Otherwise only the message is kept.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
					throw;
				errorMessage = e.Message;
			}
			// Reached after success or a handled failure, once succeeded and errorMessage are set.
			// keyMaterial must be non-null here and in the generate calls above.
			keyMaterial.OnThreadTerminate(this);
		}
		public KeyGenerationThread(bool createSuspended)
			: base(createSuspended)
		{
			succeeded = false;
			bits = 0;
			qBits = 0;
			errorMessage = "";
			keyMaterial = null;
		}
    /// <summary>
    /// Passes true as createSuspended. bits and qBits stay 0 until SetBits and SetQBits are called.
    /// </summary>
    public KeyGenerationThread(TElPublicKeyMaterial material)
      : this(true) => keyMaterial = material;
    [System.Runtime.CompilerServices.SpecialName]
    public bool GetSucceeded() => succeeded;
    [System.Runtime.CompilerServices.SpecialName]
    public void SetBits(int value) => bits = value;
    [System.Runtime.CompilerServices.SpecialName]
    public void SetQBits(int value) => qBits = value;
    [System.Runtime.CompilerServices.SpecialName]
    public string GetErrorMessage() => errorMessage;
    public override MetaClass GetMetaClass() => ThreadMetaClass.Instance;
    public sealed class ThreadMetaClass : MetaClass
    {
      internal static readonly ThreadMetaClass Instance;
      public ThreadMetaClass()
      {
      }
      public override Type ActualType() => typeof(KeyGenerationThread);
      /// <summary>
      /// The shared Instance is created once here and returned by GetMetaClass.
      /// </summary>
      static ThreadMetaClass() => Instance = new ThreadMetaClass();
      public override object @new(bool createSuspended) => new KeyGenerationThread(createSuspended);
    }
	}
  internal sealed class PublicKeyOperationThread : SBThreading.TElThread
  {
    internal bool succeeded;
    internal TElPublicKeyCrypto crypto;
    internal TSBPublicKeyOperation operation;
    internal Stream inputStream;
    internal Stream outputStream;
    internal Stream signatureStream;
    /// <summary>
    /// count and signatureCount reach only the stream overloads. The constructor never sets them,
    /// so both start at 0.
    /// </summary>
    internal int count;
    internal int signatureCount;
    /// <summary>
    /// Written only by the two verify operations, so after any other operation it keeps the value
    /// from an earlier run.
    /// </summary>
    internal TSBPublicKeyVerificationResult verificationResult;
    internal bool useStreams;
    internal string errorMessage;
    internal void OnProgress(long total, long current, object data, ref bool cancel)
    {
      PublicKeyOperationThread thread = this;
      cancel = thread.Terminated;
    }
    protected internal override void Execute()
    {
      // Both are reset at the start, unlike in the key generation thread, so a rerun never shows
      // an old error.
      succeeded = false;
      errorMessage = "";
      try
      {
        // Without streams, each call takes no arguments. With streams, the calls receive
        // inputStream, outputStream and count; verify-detached instead receives inputStream,
        // signatureStream, count and signatureCount.
        if (!useStreams)
        {
          if (operation == TSBPublicKeyOperation.pkoEncrypt)
            crypto.InternalEncrypt();
          else if (operation == TSBPublicKeyOperation.pkoDecrypt)
            crypto.InternalDecrypt();
          else if (operation == TSBPublicKeyOperation.pkoSign)
            crypto.InternalSign();
          else if (operation == TSBPublicKeyOperation.pkoSignDetached)
            crypto.InternalSignDetached();
          else if (operation == TSBPublicKeyOperation.pkoVerify)
            verificationResult = crypto.InternalVerify();
          else if (operation == TSBPublicKeyOperation.pkoVerifyDetached)
            verificationResult = crypto.InternalVerifyDetached();
        }
        else if (operation == TSBPublicKeyOperation.pkoEncrypt)
          crypto.InternalEncrypt(inputStream, outputStream, count);
        else if (operation == TSBPublicKeyOperation.pkoDecrypt)
          crypto.InternalDecrypt(inputStream, outputStream, count);
        else if (operation == TSBPublicKeyOperation.pkoSign)
          crypto.InternalSign(inputStream, outputStream, count);
        else if (operation == TSBPublicKeyOperation.pkoSignDetached)
          crypto.InternalSignDetached(inputStream, outputStream, count);
        else if (operation == TSBPublicKeyOperation.pkoVerify)
          verificationResult = crypto.InternalVerify(inputStream, outputStream, count);
        else if (operation == TSBPublicKeyOperation.pkoVerifyDetached)
          verificationResult = crypto.InternalVerifyDetached(inputStream, signatureStream, count, signatureCount);
        // An operation value that matches no branch still reaches this line, so succeeded becomes
        // true even though nothing ran.
        succeeded = true;
      }
      catch (System.Exception e)
      {
        // A true result from the handler rethrows and skips OnThreadTerminate. Otherwise the
        // message is kept for GetErrorMessage.
        if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
          throw;
        errorMessage = e.Message;
      }
      // crypto must be non-null. Only the TElPublicKeyCrypto constructor or a direct field write
      // sets it.
      crypto.OnThreadTerminate(this);
    }
    public PublicKeyOperationThread(bool createSuspended)
      : base(createSuspended)
    {
      crypto = null;
      inputStream = null;
      outputStream = null;
      signatureStream = null;
      useStreams = false;
      succeeded = false;
      errorMessage = "";
    }
    /// <summary>
    /// Passes true as createSuspended. The operation, and for stream work SetUseStreams plus the
    /// stream setters, must be set separately.
    /// </summary>
    public PublicKeyOperationThread(TElPublicKeyCrypto publicKeyCrypto)
      : this(true) => crypto = publicKeyCrypto;
    [System.Runtime.CompilerServices.SpecialName]
    public void SetInputStream(Stream value) => inputStream = value;
    [System.Runtime.CompilerServices.SpecialName]
    public void SetOutputStream(Stream value) => outputStream = value;
    [System.Runtime.CompilerServices.SpecialName]
    public void SetSignatureStream(Stream value) => signatureStream = value;
    [System.Runtime.CompilerServices.SpecialName]
    public void SetCount(int value) => count = value;
    [System.Runtime.CompilerServices.SpecialName]
    public void SetSignatureCount(int value) => signatureCount = value;
    [System.Runtime.CompilerServices.SpecialName]
    public void SetOperation(TSBPublicKeyOperation value) => operation = value;
    [System.Runtime.CompilerServices.SpecialName]
    public TSBPublicKeyVerificationResult GetVerificationResult() => verificationResult;
    [System.Runtime.CompilerServices.SpecialName]
    public void SetUseStreams(bool value) => useStreams = value;
    [System.Runtime.CompilerServices.SpecialName]
    public string GetErrorMessage() => errorMessage;
    [System.Runtime.CompilerServices.SpecialName]
    public bool GetSucceeded() => succeeded;
    public override MetaClass GetMetaClass() => ThreadMetaClass.Instance;
    public sealed class ThreadMetaClass : MetaClass
    {
      internal static readonly ThreadMetaClass Instance;
      public ThreadMetaClass()
      {
      }
      public override Type ActualType() => typeof(PublicKeyOperationThread);
      static ThreadMetaClass() => Instance = new ThreadMetaClass();
      public override object @new(bool createSuspended) => new PublicKeyOperationThread(createSuspended);
    }
  }
}
