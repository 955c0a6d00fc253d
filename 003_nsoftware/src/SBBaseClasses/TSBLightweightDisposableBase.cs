/*
 * Base for disposable objects: Dispose and Free both run Dispose(true), which calls the
 * overridable Destroy once and marks the object disposed.
 */
using System;

namespace SBBaseClasses
{
	using TBytes = System.Byte[];

    public class TSBLightweightDisposableBase : IDisposable
	{
		protected internal bool FDisposed;

		protected internal virtual void Dispose(bool Disposing)
		{
			if (!FDisposed)
				try
				{
					if (Disposing)
						Destroy();
					else
						DestroyUnmanaged();
				}
				finally
				{
					// This is set in finally, so a Destroy that throws still marks the object
					// disposed.
					FDisposed = true;
				}
		}
		
		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public TSBLightweightDisposableBase()
		{
			FDisposed = false;
		}

		public virtual void Destroy()
		{
		}

		public virtual void DestroyUnmanaged()
		{
		}

		public void Free()
		{
			Dispose();
		}

		public bool IsDisposed { get { return FDisposed; } } 
	}
	
}
