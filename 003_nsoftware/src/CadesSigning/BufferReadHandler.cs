/*
 * Read callback: the handler gets Buffer and ToRead, and returns a count through ref Read.
 */
using System;

namespace CadesSigning
{
public delegate void BufferReadHandler(object Sender, byte[] Buffer, int ToRead, ref int Read);
}
