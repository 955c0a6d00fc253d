using System;

namespace ibe160C
{
	#pragma warning disable 1591

	/// <summary>
	/// Reads an HTTP chunked body from myIn as a byte stream. It returns -1 after the zero-length
	/// chunk or at end of input.
	/// </summary>
	internal sealed class ChunkedInputStream : EngineStream
	{
		EngineStream myIn = null;
		private long expectedLength = 0;
		private long numRead = 0;
		private bool finished = false;
		private byte[] lookAheadData = null;

		private int decodingState = 0;

		private const int maxLookAheadLength = 262144;

		public ChunkedInputStream(EngineStream in_sink)
		{
			myIn = in_sink;
		}

		private int GetByte()
		{
			if ((lookAheadData == null || numRead >= lookAheadData.Length))
			{
				lookAheadData = null;
				// Once the look-ahead is used up, the rest of a chunk longer than 262144 bytes is
				// read from myIn one byte at a time.
				return myIn.Ep();
			}
			else
			{
				int ret = ((byte)lookAheadData[numRead]) & 0xff;
				return ret;
			}
		}

		public int j()
		{
			if (finished)
				return -1;

			int tempByte;
			String lenInHex;
			int correctNumberOfBytesRead;

			while (true)
			{
				switch (decodingState)
				{
					case 0:
						lenInHex = "";
						while (true)
						{
							tempByte = GetByte();
							if (tempByte == -1)
							{
								finished = true;
								return -1; // hit end of input stream before we finished reading a byte!
							}
							if (tempByte == 13)
							{
								// The byte after CR is taken as LF and skipped. Chunk extensions
								// are not parsed, so they end up in lenInHex.
								tempByte = GetByte();
								expectedLength = Pb.Dc(lenInHex);
								if (expectedLength == 0)
								{
									finished = true;
									lookAheadData = null; // we don't expect to have any more data
									return -1;
								}
								else if (expectedLength < 0)
								{
									finished = true;
									lookAheadData = null;
									throw new System.IO.IOException("Invalid chunk length: " + lenInHex);
								}
								else
								{
									numRead = 0;
									// read ahead at most maxLookAheadLength bytes; the rest of the chunk is read byte by byte
									lookAheadData = new byte[(int)Math.Min(expectedLength, (long)maxLookAheadLength)];
									correctNumberOfBytesRead = myIn.ca(lookAheadData);

									if (correctNumberOfBytesRead <= 0)
										lookAheadData = null;
									else if (correctNumberOfBytesRead != lookAheadData.Length)
										lookAheadData = Pb.o(lookAheadData, 0, correctNumberOfBytesRead);

									decodingState = 1;
									break; // we decoded the length!
								}
							}
							if (tempByte == 10)
							{
								continue;
							}
							lenInHex += (char)tempByte;
						}
						break;
					case 1:
						if (numRead >= expectedLength)
						{
							lookAheadData = null;

							// The chunk's trailing CRLF is read and discarded without checking it.
							int ignoreByteAtEnd = GetByte(); // get the ending CR
							ignoreByteAtEnd = GetByte(); // get the ending LF since we assume the next part has no headers
							decodingState = 0;
							break;
						}
						tempByte = GetByte();
						if (tempByte < 0)
						{
							finished = true;
							return tempByte;
						}
						else
						{
							numRead++;
							return tempByte;
						}
					default:
						return -1;
				}
			}
		}

		/// <summary>
		/// Fills d unless the stream ends; a return below d.Length means the end was reached, and a
		/// return of 0 means there is no more data.
		/// </summary>
		public override int ca(byte[] d)
		{
			int i = 0;
			while (i < d.Length)
			{
				int iBytesRead = j();
				if (iBytesRead < 0)
				{
					return i;
				}
				d[i] = (byte)(0xff & iBytesRead);
				i++;
			}
			return d.Length;
		}
	}
}
