/*
 * Pairs a native handle with a reference count that starts at 1 on construction.
 */
using System;

namespace sbx220v
{
	internal sealed class ScopeHandle
	{
		protected internal nint Handle;

		protected internal int RefCount;

		public ScopeHandle(nint handle)
		{
			Handle = handle;
			RefCount = 1;
		}
	}
}
