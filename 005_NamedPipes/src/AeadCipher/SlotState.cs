/*
 * Holds a PipeTransport together with an integer index that starts at -1.
 */
using System;

namespace AeadCipher
{
	internal class SlotState
	{
		public PipeTransport Value;
		public int Index = -1;
	}
}
