/*
 * Base for interop wrappers whose finalizer calls the virtual Dispose, which subclasses override
 * to release what they hold.
 */
using System;

namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class CInteropBase : IDisposable
	{ 
		public virtual void Dispose()
		{
		}

		~CInteropBase()
		{
			Dispose();
		}

        protected static bool IsWin9x = System.Environment.OSVersion.Platform != System.PlatformID.Win32NT;
	}
}
