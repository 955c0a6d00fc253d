/*
 * Pairs a native IntPtr handle with a reference count, which the constructor sets to one.
 */
namespace taltalin
{
    using System;

    internal sealed class NativeHandle
    {
        protected internal int RefCount;
        protected internal IntPtr Handle;

        public NativeHandle(IntPtr handle)
        {
            Handle = handle;
            RefCount = 1;
        }
    }
}
