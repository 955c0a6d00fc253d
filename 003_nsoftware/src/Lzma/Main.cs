using BrileRix;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace Lzma
{
	/// <remarks>
	/// A reader stream for LZMA compression.
	/// </remarks>
	public class TElFileSeqInStream : ISeqInStream
	{
		/// <summary>
		/// Null until assigned; this class never reads, so input arrives only through this slot.
		/// </summary>
		public TSBLzmaInputFunc FileRead;
		public TElFileSeqInStream() : base()
		{
		}

	}	/* TElFileSeqInStream */

	/// <remarks>
	/// A writing stream for LZMA compression.
	/// </remarks>
	public class TElFileOutStream : ISeqOutStream
	{
		/// <summary>
		/// Null until assigned, like FileRead.
		/// </summary>
		public TSBLzmaOutputFunc FileWrite;
		public TElFileOutStream() : base()
		{
		}

	}	/* TElFileOutStream */

	/// <remarks>
	/// A compression progress type for LZMA.
	/// </remarks>
	public class TElFileCompressProgress : ICompressProgress
	{
		/// <summary>
		/// Also null by default.
		/// </summary>
		public TSBLzmaProgressFunc progress;
		/// <summary>
		/// Starts at zero; nothing here reads or enforces it.
		/// </summary>
		public ulong unpackedSize;

		public TElFileCompressProgress() : base()
		{
		}
	}	/* TElFileCompressProgress */
}	/* namespace Lzma */

namespace BrileRix
{
    /// <summary>
    /// Custom output stream context required by LZMA.
    /// </summary>
	public class ISeqOutStream
	{	
	    /// <summary>
		/// Points to function that is called when LZMA wants to write data to the stream.
		/// </summary>
		public TWrite Write;

		public ISeqOutStream()
		{
		}
	}	/* ISeqOutStream */
}	/* namespace BRILERIX */
