/*
 * Declares a callback that passes a Buffer and a ToRead count; the handler returns a count through
 * the ref Read.
 */
using System;
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void ReadDataEventHandler(object Sender, byte[] Buffer, int ToRead, ref int Read);
}
