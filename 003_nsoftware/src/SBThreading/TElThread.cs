// Written from its callers (the public-key working threads of SBPublicKeyCrypto): the absent SBThreading unit's
// TElThread, a worker thread that may be created suspended and started by Resume, over System.Threading.Thread.
using System;

namespace SBThreading
{
	public class TElThread : SBBaseClasses.TSBDisposableBase
	{
		private System.Threading.Thread FThread;
		private volatile bool FTerminated;
		private bool FStarted;

		public bool FreeOnTerminate;

		public TElThread(bool CreateSuspended)
		{
			FThread = new System.Threading.Thread(Run);
			FThread.IsBackground = true;
			if (!CreateSuspended)
				Resume();
		}

		public TElThread() : this(false)
		{
		}

		private void Run()
		{
			Execute();
		}

		protected internal virtual void Execute()
		{
		}

		/// <summary>Starts a thread created suspended; a started thread is left as it is.</summary>
		public void Resume()
		{
			if (FStarted)
				return;
			FStarted = true;
			FThread.Start();
		}

		/// <summary>Asks the thread to stop: Execute reads Terminated.</summary>
		public void Terminate()
		{
			FTerminated = true;
		}

		public bool Terminated
		{
			get { return FTerminated; }
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public virtual Type ActualType()
			{
				return typeof(TElThread);
			}

			public virtual object @new(bool CreateSuspended)
			{
				return new TElThread(CreateSuspended);
			}
		}
	
}
}
