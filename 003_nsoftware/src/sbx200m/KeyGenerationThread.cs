/*
 * Runs a single key-generation call for public-key material on a worker thread and keeps the
 * outcome for the caller to read afterwards. The material constructor creates the thread
 * suspended, so T and H can set the key sizes before it starts. Execute generates the key, records
 * success or the exception message, and then calls the material's OnThreadTerminate.
 * HandleProgress turns a request to terminate the thread into the generator's cancel flag.
 */
using System;
using System.Security;

using SBPublicKeyCrypto;

namespace sbx200m
{
	internal sealed class KeyGenerationThread : SBThreading.TElThread
	{
		#region Constants
		#endregion

		#region Variables
		/// <summary>
		/// Execute clears this first and sets it only after InternalGenerate returns without
		/// throwing; c() reports it.
		/// </summary>
		internal bool succeeded;
		internal int bits;
		/// <summary>
		/// Zero means the single-argument generate is used, even for DSA material.
		/// </summary>
		internal int qBits;
		internal SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
		/// <summary>
		/// Written only when a failure is swallowed in Execute; U() returns it.
		/// </summary>
		internal String errorMessage;
		#endregion

		#region Class Constructor, Destructor and Methods
		/// <summary>
		/// Ignores the progress counts and sets cancel from Terminated, so a generator that reports
		/// progress is told to stop once termination is requested.
		/// </summary>
		internal void HandleProgress(long total, long current, Object data, ref Boolean cancel)
		{
			KeyGenerationThread self = this;
			cancel = self.Terminated;
		}
		protected internal override void Execute()
		{
			succeeded = false;
			try
			{
				// The q size is passed only for DSA material with a nonzero qBits. For example,
				// bits 2048 and qBits 256 call InternalGenerate(2048, 256), while qBits 0 calls
				// InternalGenerate(2048).
				if (keyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial && qBits != 0)
					(keyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).InternalGenerate(bits, qBits);
				else
					keyMaterial.InternalGenerate(bits);
				succeeded = true;
			}
			catch (Exception ex)
			{
				// When the global handler returns true the exception is rethrown, and
				// OnThreadTerminate below is not reached. Otherwise only the message is kept.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					throw;
				errorMessage = ex.Message;
			}
			// Runs after a successful generation and after a swallowed failure.
			keyMaterial.OnThreadTerminate(this);
		}
		public KeyGenerationThread(Boolean createSuspended)
			: base(createSuspended)
		{
			succeeded = false;
			bits = 0;
			qBits = 0;
			errorMessage = "";
			keyMaterial = null;
		}
		/// <summary>
		/// Delegates with createSuspended true, so the caller can set the key sizes before starting
		/// the thread.
		/// </summary>
		public KeyGenerationThread(SBPublicKeyCrypto.TElPublicKeyMaterial material)
			: this(true)
		{
			keyMaterial = material;
		}
		public bool c()
		{
			return succeeded;
		}
		public void T(int value)
		{
			bits = value;
		}
		public void H(int value)
		{
			qBits = value;
		}
		public String U()
		{
			return errorMessage;
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return (lI.Instance) as SBThreading.TElThread.MetaClass;
		}
		#endregion

		#region Events
		#endregion

		// Nested Classes
		public sealed class lI : SBThreading.TElThread.MetaClass
		{
			internal static readonly KeyGenerationThread.lI Instance = new KeyGenerationThread.lI();
			public override Type ActualType()
			{
				return typeof(KeyGenerationThread);
			}
			public override Object @new(Boolean createSuspended)
			{
				return new KeyGenerationThread(createSuspended);
			}
		}
	}
}
