/*
 * Declares a callback that takes one byte array and returns another, so a caller can plug in any
 * buffer transformation.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate byte[] ByteTransformDelegate(byte[] Buf);
}
