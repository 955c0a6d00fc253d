/*
 * Wraps a bz_stream in a context struct and declares an output callback that returns a bool.
 */
namespace SBBzip2
{
	using System;
	using SBBzlib;
	using SBUtils;


	public struct TBzip2Context
	{
		public bz_stream strm;	
	}

	public delegate bool TSBBzip2OutputFunc(byte[] Buffer, int StartIndex, int Size, object Param);
}
