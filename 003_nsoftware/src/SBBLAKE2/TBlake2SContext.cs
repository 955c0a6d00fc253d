/*
 * Holds the working state of a block hash: a 64-byte input buffer, eight 32-bit state words and a
 * two-word byte counter, which Initialize allocates before use.
 */
using System;

using SBUtils;
using SBConstants;

namespace SBBLAKE2 {
#region Constants and types declaration
		////////////////////////////////////////////////////////////////////////
		// BLAKE2 definitions

		public struct TBlake2SContext
        {
#region Public Fields
			public byte[] Buffer;
			public uint[] HashState;
			public uint[] ByteCounter;
			public int HashLength;
			public int BlockLen;
			public int BufSize;
#endregion Public Fields

#region Public Methods
			/// <summary>
			/// Only the three arrays are set, with the new ones zero-filled; HashLength, BlockLen
			/// and BufSize keep their values, and calling this on a struct copy leaves the original
			/// unchanged.
			/// </summary>
			public void Initialize()
			{
				SBUtils.__Global.SetLength(ref Buffer, 64);
				HashState = new uint[8];
				ByteCounter = new uint[2];
			}
#endregion Public Methods
		}
#endregion
}
