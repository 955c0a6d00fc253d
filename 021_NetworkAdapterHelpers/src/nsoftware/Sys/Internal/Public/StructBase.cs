using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// A view of a native structure at Pointer. A view into another view's buffer keeps that
	/// owner alive; a view that allocated its buffer frees it when disposed or collected.
	/// </summary>
	internal class StructBase : CInteropBase
	{
		internal delegate int SizedCall(IntPtr buffer, ref int size);

		internal IntPtr Pointer;
		private IntPtr buffer;
		private StructBase owner;

		internal StructBase(IntPtr pointer, StructBase owner)
		{
			Pointer = pointer;
			this.owner = owner;
		}

		public static explicit operator IntPtr(StructBase s)
		{
			return s.Pointer;
		}

		//The ANSI string the view points at
		internal string Text()
		{
			return Marshal.PtrToStringAnsi(Pointer);
		}

		protected T Read<T>()
		{
			return (T)Marshal.PtrToStructure(Pointer, typeof(T));
		}

		protected void Allocate(int size)
		{
			Pointer = buffer = Marshal.AllocHGlobal(size);
			Marshal.Copy(new byte[size], 0, buffer, size);
		}

		//Ask for the size, allocate it, then call again to fill the buffer
		protected void Fill(SizedCall call)
		{
			int size = 0;
			int ret = call(IntPtr.Zero, ref size);
			if (ret == 111 || ret == 122) // ERROR_BUFFER_OVERFLOW, ERROR_INSUFFICIENT_BUFFER
			{
				Allocate(size);
				ret = call(Pointer, ref size);
			}
			if (ret != 0)
			{
				throw new CSystemException(ret);
			}
		}

		public override void Dispose()
		{
			if (buffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(buffer);
				buffer = IntPtr.Zero;
			}
		}
	}
}
