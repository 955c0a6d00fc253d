using SBVarUtils;
using SBChSConvBase;

namespace SBChSConv
{
	/// <summary>
	/// This class represents a pool of ANSI (8-bit) string stream objects.
	/// </summary>
	public class TPlAnsiStringStreamPool : TPlCustomStringStreamPool
	{

		/// <summary>
		/// Factory hook the base pool calls when it needs a new stream; must return a
		/// TPlAnsiStringStream or AcquireStream yields null.
		/// </summary>
		protected internal override TPlCustomStringStream CreateUnderlyingStream()
		{
			TPlCustomStringStream retVal = new TPlAnsiStringStream();
			return retVal;
		}

		/// <summary>
		/// Acquires a stream from the pool.
		/// </summary>
		/// <returns>A instance of TPlAnsiStringStream.</returns>
		public TPlAnsiStringStream AcquireStream()
		{
			// The "as" cast gives null rather than throwing if the base pool hands back a stream
			// of another type.
			TPlAnsiStringStream retVal = InternalAcquireStream() as TPlAnsiStringStream;
			return retVal;
		}

		/// <summary>
		/// Returns a stream object to the pool.
		/// </summary>
		/// <param name="Stream">A TPlAnsiStringStream instance to release.</param>
		public void ReleaseStream(TPlAnsiStringStream Stream)
		{
			InternalReleaseStream(Stream);
		}

	}


	/// <summary>
	/// This class represents a pool of wide (16-bit) string stream objects.
	/// </summary>
	public class TPlWideStringStreamPool : TPlCustomStringStreamPool
	{
		/// <summary>
		/// Must return a TPlWideStringStream so the typed AcquireStream cast below succeeds.
		/// </summary>
		protected internal override TPlCustomStringStream CreateUnderlyingStream()
		{
			TPlCustomStringStream retVal = new TPlWideStringStream();
			return retVal;
		}

		/// <summary>
		/// Acquires a stream from the pool.
		/// </summary>
		/// <returns>A instance of TPlWideStringStream.</returns>
		public TPlWideStringStream AcquireStream()
		{
			// A null result here means the pooled object was not a TPlWideStringStream.
			TPlWideStringStream retVal = InternalAcquireStream() as TPlWideStringStream;
			return retVal;
		}

		/// <summary>
		/// Returns a stream object to the pool.
		/// </summary>
		/// <param name="Stream">A TPlWideStringStream instance to release.</param>
		public void ReleaseStream(TPlWideStringStream Stream)
		{
			InternalReleaseStream(Stream);
		}
	}
}
