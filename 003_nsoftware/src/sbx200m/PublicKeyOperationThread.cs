using System;
using System.Security;
using System.IO;

using SBPublicKeyCrypto;

namespace sbx200m
{
	internal sealed class PublicKeyOperationThread : SBThreading.TElThread
	{
		#region Constants
		#endregion

		#region Variables
		internal bool succeeded;
		internal SBPublicKeyCrypto.TElPublicKeyCrypto crypto;
		/// <summary>
		/// The constructors do not set this, so it keeps the enum default until d is called. A
		/// value outside the six handled operations makes no call, and Execute still sets
		/// succeeded.
		/// </summary>
		internal SBPublicKeyCrypto.TSBPublicKeyOperation operation;
		internal Stream inputStream;
		internal Stream outputStream;
		/// <summary>
		/// Read only by detached verification in stream mode, together with signatureCount.
		/// Detached signing writes to outputStream, not here.
		/// </summary>
		internal Stream signatureStream;
		/// <summary>
		/// Passed as the input count to every stream-mode call.
		/// </summary>
		internal int inputCount;
		internal int signatureCount;
		/// <summary>
		/// Written only by the two verify operations; any other operation leaves the previous value
		/// in place.
		/// </summary>
		internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult;
		/// <summary>
		/// False selects the parameterless Internal* methods. True selects the overloads that take
		/// the streams and counts stored on this thread.
		/// </summary>
		internal bool useStreams;
		internal String errorMessage;
		#endregion

		#region Class Constructor, Destructor and Methods
		/// <summary>
		/// Ignores the progress counts and maps a pending termination onto the crypto object's
		/// cancel flag.
		/// </summary>
		internal void HandleProgress(long total, long current, Object data, ref Boolean cancel)
		{
			PublicKeyOperationThread self = this;
			cancel = self.Terminated;
		}
		protected internal override void Execute()
		{
			// Both values are reset on every run, so a repeated Execute never reports the outcome
			// of an earlier run.
			succeeded = false;
			errorMessage = "";
			try
			{
				// Both branches test the operations in the same order. Only pkoVerifyDetached
				// takes the signature stream and signatureCount instead of the output stream.
				if (!useStreams)
				{
					if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
						crypto.InternalEncrypt();
					else
						if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
						crypto.InternalDecrypt();
					else
							if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
						crypto.InternalSign();
					else
								if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
						crypto.InternalSignDetached();
					else
									if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
						verificationResult = crypto.InternalVerify();
					else
										if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
						verificationResult = crypto.InternalVerifyDetached();
				}
				else
					if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
					crypto.InternalEncrypt(inputStream, outputStream, inputCount);
				else
						if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
					crypto.InternalDecrypt(inputStream, outputStream, inputCount);
				else
							if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
					crypto.InternalSign(inputStream, outputStream, inputCount);
				else
								if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
					crypto.InternalSignDetached(inputStream, outputStream, inputCount);
				else
									if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
					verificationResult = crypto.InternalVerify(inputStream, outputStream, inputCount);
				else
										if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
					verificationResult = crypto.InternalVerifyDetached(inputStream, signatureStream, inputCount, signatureCount);
				// Reached only when the selected call returns normally.
				succeeded = true;
			}
			catch (Exception ex)
			{
				// A rethrow here skips OnThreadTerminate. A swallowed exception leaves succeeded
				// false and keeps its message.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					throw;
				errorMessage = ex.Message;
			}
			// The crypto object is notified after both success and a swallowed failure.
			crypto.OnThreadTerminate(this);
		}
		/// <summary>
		/// Leaves operation, the counts and verificationResult at their default values.
		/// </summary>
		public PublicKeyOperationThread(Boolean createSuspended)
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
		/// Delegates with createSuspended true, so the operation, mode and streams can be set
		/// before the thread is started.
		/// </summary>
		public PublicKeyOperationThread(SBPublicKeyCrypto.TElPublicKeyCrypto cryptoObject)
			: this(true)
		{
			crypto = cryptoObject;
		}
		/// <summary>
		/// These setters only store values; Execute reads them on its next run, and only in stream
		/// mode.
		/// </summary>
		public void m(Stream value)
		{
			inputStream = value;
		}
		public void x(Stream value)
		{
			outputStream = value;
		}
		public void g(Stream value)
		{
			signatureStream = value;
		}
		public void U(int value)
		{
			inputCount = value;
		}
		public void I(int value)
		{
			signatureCount = value;
		}
		/// <summary>
		/// Must be called before the thread starts, because Execute reads operation once at
		/// dispatch.
		/// </summary>
		public void d(SBPublicKeyCrypto.TSBPublicKeyOperation value)
		{
			operation = value;
		}
		public SBPublicKeyCrypto.TSBPublicKeyVerificationResult a()
		{
			return verificationResult;
		}
		public void H(Boolean value)
		{
			useStreams = value;
		}
		public String I()
		{
			return errorMessage;
		}
		public Boolean g()
		{
			return succeeded;
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return (ld.Instance) as SBThreading.TElThread.MetaClass;
		}
		#endregion

		#region Events
		#endregion

		// Nested Classes
		public sealed class ld : SBThreading.TElThread.MetaClass
		{
			internal static readonly PublicKeyOperationThread.ld Instance = new PublicKeyOperationThread.ld();
			public override Type ActualType()
			{
				return typeof(PublicKeyOperationThread);
			}
			public override Object @new(Boolean createSuspended)
			{
				return new PublicKeyOperationThread(createSuspended);
			}
		}
	}
}
