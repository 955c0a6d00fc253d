/*
 * Runs public-key generation for a TElPublicKeyMaterial on a TElThread. The key-material
 * constructor creates the thread suspended, and Bits (plus QBits for DSA material) must be set
 * before Execute runs. Execute calls the material's InternalGenerate, records success or the
 * exception message, and then calls KeyMaterial.OnThreadTerminate with the thread. HandleProgress
 * turns the thread's Terminated flag into a cancel request.
 */
using System;

namespace sbx220v
{
	internal sealed class KeyGenerationThread : SBThreading.TElThread
	{
		/// <summary>
		/// True only once InternalGenerate returns without throwing. It is cleared at the start of
		/// each Execute.
		/// </summary>
		internal bool Succeeded;

		internal int Bits;

		internal int QBits;

		internal SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial;

		internal string ErrorMessage;

		/// <summary>
		/// Sets cancel to the current Terminated state, so generation reporting through this
		/// callback is told to stop once the thread is terminated.
		/// </summary>
		internal void HandleProgress(long total, long current, object data, ref bool cancel)
		{
			KeyGenerationThread thread = this;
			cancel = thread.Terminated;
		}

		protected internal override void Execute()
		{
			Succeeded = false;
			try
			{
				// The two-size DSA overload is used only when QBits is nonzero; otherwise DSA
				// material, like any other, gets the single-size call.
				if (KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial && QBits != 0)
				{
					(KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).InternalGenerate(Bits, QBits);
				}
				else
				{
					KeyMaterial.InternalGenerate(Bits);
				}
				Succeeded = true;
			}
			catch (Exception ex)
			{
				// A true result from the default handler rethrows, which skips the
				// OnThreadTerminate call below; otherwise only the message is kept.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				ErrorMessage = ex.Message;
			}
			// Reached after success and after a handled failure, once Succeeded and ErrorMessage
			// hold their final values.
			KeyMaterial.OnThreadTerminate(this);
		}

		public KeyGenerationThread(bool createSuspended)
			: base(createSuspended)
		{
			Succeeded = false;
			Bits = 0;
			QBits = 0;
			ErrorMessage = "";
			KeyMaterial = null;
		}

		public KeyGenerationThread(SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial)
			: this(createSuspended: true)
		{
			KeyMaterial = keyMaterial;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool GetSucceeded()
		{
			return Succeeded;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetBits(int value)
		{
			Bits = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetQBits(int value)
		{
			QBits = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetErrorMessage()
		{
			return ErrorMessage;
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return KeyGenerationThread.KeyGenerationThreadClass.Instance;
		}

		public sealed class KeyGenerationThreadClass : SBThreading.TElThread.MetaClass
		{
			/// <summary>
			/// Single shared metaclass, built once by the static constructor and returned by
			/// GetMetaClass.
			/// </summary>
			internal static readonly KeyGenerationThread.KeyGenerationThreadClass Instance;

			public KeyGenerationThreadClass()
			{
			}

			static KeyGenerationThreadClass()
			{
				Instance = new KeyGenerationThread.KeyGenerationThreadClass();
			}

			public override Type ActualType()
			{
				return typeof(KeyGenerationThread);
			}

			/// <summary>
			/// Builds a thread with no key material; KeyMaterial must be set before Execute, which
			/// dereferences it.
			/// </summary>
			public override object @new(bool createSuspended)
			{
				return new KeyGenerationThread(createSuspended);
			}
		}
	}
}
