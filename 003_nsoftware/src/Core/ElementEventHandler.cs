/*
 * Declares a callback for one element, with no sender argument. The handler can write into the
 * Action array, and the caller can read the result.
 */
using System;
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void ElementEventHandler(int ElementKind, string Cert, string CACert, string Location, int[] Action);
}
