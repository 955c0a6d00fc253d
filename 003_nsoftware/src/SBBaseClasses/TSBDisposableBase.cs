using System;

namespace SBBaseClasses
{
	/// <summary>
	/// Base of the unit classes: Dispose/Free run Destroy once; the finalizer runs DestroyUnmanaged.
	/// </summary>
	public class TSBDisposableBase : IDisposable, IElDisposalTargetEx
	{
		protected internal TElDisposalHelper FDisposalHelper = new TElDisposalHelper();
		/// <summary>Set by the subclasses' constructors (SBCRL, SBPKCS10) and destructors.</summary>
		protected internal bool FDisposed;

		public TSBDisposableBase()
		{
		}

		~TSBDisposableBase()
		{
			FDisposalHelper.DisposeOfMe(this, false);
		}

		public virtual void Destroy()
		{
		}

		public virtual void DestroyUnmanaged()
		{
		}

		public void Dispose()
		{
			FDisposalHelper.DisposeOfMe(this, true);
			GC.SuppressFinalize(this);
		}

		public void Free()
		{
			Dispose();
		}
	
		private string FInternalObjectID;
		private static int FLastObjectID;

		/// <summary>An identifier of this object for the exception handler and logs: the class name and a process-wide serial.</summary>
		public string InternalObjectID
		{
			get
			{
				if (FInternalObjectID == null)
					FInternalObjectID = GetType().Name + "#" + System.Threading.Interlocked.Increment(ref FLastObjectID);
				return FInternalObjectID;
			}
		}
}
}
