/*
 * Runs one public-key operation of a TElPublicKeyCrypto on a TElThread. The owner creates the
 * thread suspended with the crypto object, sets Operation and UseStreams, and in stream mode also
 * sets the streams and counts, before Execute runs. Execute dispatches to the matching Internal*
 * method and stores any verification result. It records success or the error message, then calls
 * Crypto.OnThreadTerminate, except when the default exception handler asks for a rethrow.
 */
using System;
using System.IO;

namespace sbx220v
{
	internal sealed class PublicKeyCryptoThread : SBThreading.TElThread
	{
		/// <summary>
		/// Set only after the dispatched call returns. An Operation value that matches none of the
		/// branches still ends with true.
		/// </summary>
		internal bool Succeeded;

		internal SBPublicKeyCrypto.TElPublicKeyCrypto Crypto;

		internal SBPublicKeyCrypto.TSBPublicKeyOperation Operation;

		internal Stream InputStream;

		internal Stream OutputStream;

		internal Stream SignatureStream;

		/// <summary>
		/// Passed as the count argument of every stream-mode call; detached verification also
		/// passes SignatureCount.
		/// </summary>
		internal int Count;

		internal int SignatureCount;

		/// <summary>
		/// Written only by the two verify operations; for any other operation it keeps whatever
		/// value it already held.
		/// </summary>
		internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult VerificationResult;

		internal bool UseStreams;

		internal string ErrorMessage;

		internal void HandleProgress(long total, long current, object data, ref bool cancel)
		{
			PublicKeyCryptoThread thread = this;
			// Reports cancel once Terminated is set, so an operation reporting progress through
			// this callback is told to stop.
			cancel = thread.Terminated;
		}

		protected internal override void Execute()
		{
			Succeeded = false;
			// Cleared on every run, so a message from an earlier failed run does not survive a
			// later successful one.
			ErrorMessage = "";
			try
			{
				// In this mode the parameterless overloads are called, so this thread supplies
				// only the choice of operation and no data.
				if (!UseStreams)
				{
					if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
					{
						Crypto.InternalEncrypt();
					}
					else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
					{
						Crypto.InternalDecrypt();
					}
					else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
					{
						Crypto.InternalSign();
					}
					else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
					{
						Crypto.InternalSignDetached();
					}
					else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
					{
						VerificationResult = Crypto.InternalVerify();
					}
					else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
					{
						VerificationResult = Crypto.InternalVerifyDetached();
					}
				}
				else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
				{
					Crypto.InternalEncrypt(InputStream, OutputStream, Count);
				}
				else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
				{
					Crypto.InternalDecrypt(InputStream, OutputStream, Count);
				}
				else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
				{
					Crypto.InternalSign(InputStream, OutputStream, Count);
				}
				else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
				{
					Crypto.InternalSignDetached(InputStream, OutputStream, Count);
				}
				else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
				{
					// Plain verification passes OutputStream; SignatureStream is read only by
					// detached verification.
					VerificationResult = Crypto.InternalVerify(InputStream, OutputStream, Count);
				}
				else if (Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
				{
					VerificationResult = Crypto.InternalVerifyDetached(InputStream, SignatureStream, Count, SignatureCount);
				}
				Succeeded = true;
			}
			catch (Exception ex)
			{
				// A true result from the default handler rethrows, leaving Succeeded false and
				// skipping the OnThreadTerminate call below.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				ErrorMessage = ex.Message;
			}
			// Runs after success and after a handled failure, once Succeeded, ErrorMessage and
			// VerificationResult are final.
			Crypto.OnThreadTerminate(this);
		}

		/// <summary>
		/// Leaves Operation, Count, SignatureCount and VerificationResult at their defaults and
		/// Crypto null; Execute dereferences Crypto, so it must be set first.
		/// </summary>
		public PublicKeyCryptoThread(bool createSuspended)
			: base(createSuspended)
		{
			Crypto = null;
			InputStream = null;
			OutputStream = null;
			SignatureStream = null;
			UseStreams = false;
			Succeeded = false;
			ErrorMessage = "";
		}

		public PublicKeyCryptoThread(SBPublicKeyCrypto.TElPublicKeyCrypto crypto)
			: this(createSuspended: true)
		{
			Crypto = crypto;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetInputStream(Stream value)
		{
			InputStream = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetOutputStream(Stream value)
		{
			OutputStream = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSignatureStream(Stream value)
		{
			SignatureStream = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetCount(int value)
		{
			Count = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSignatureCount(int value)
		{
			SignatureCount = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetOperation(SBPublicKeyCrypto.TSBPublicKeyOperation value)
		{
			Operation = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SBPublicKeyCrypto.TSBPublicKeyVerificationResult GetVerificationResult()
		{
			return VerificationResult;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetUseStreams(bool value)
		{
			UseStreams = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetErrorMessage()
		{
			return ErrorMessage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool GetSucceeded()
		{
			return Succeeded;
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return PublicKeyCryptoThread.PublicKeyCryptoThreadClass.Instance;
		}

		public sealed class PublicKeyCryptoThreadClass : SBThreading.TElThread.MetaClass
		{
			internal static readonly PublicKeyCryptoThread.PublicKeyCryptoThreadClass Instance;

			public PublicKeyCryptoThreadClass()
			{
			}

			static PublicKeyCryptoThreadClass()
			{
				Instance = new PublicKeyCryptoThread.PublicKeyCryptoThreadClass();
			}

			public override Type ActualType()
			{
				return typeof(PublicKeyCryptoThread);
			}

			public override object @new(bool createSuspended)
			{
				return new PublicKeyCryptoThread(createSuspended);
			}
		}
	}
}
