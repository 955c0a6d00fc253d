/*
 * The read callback returns its buffer, a written count and an end flag through ref parameters,
 * and the write callback receives a buffer slice given by index and size.
 */
namespace SBArcBase
{
	using System;
	
	public delegate void TSBArcReadEvent(object Sender, ref byte[] Buffer, int Index, ref int Written, ref bool Last);
	public enum TSBArcReplaceMode
	{
		armAlways = 0,
		armNever = 1,
		armNewer = 2,
		armReportError = 3
	}
	public delegate void TSBArcWriteEvent(object Sender, byte[] Buffer, int Index, int Size);
}
