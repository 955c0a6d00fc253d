using System;
using System.Linq;
using System.Text;

using nsoftware.InEDI;

namespace ibe160C
{
	/// <summary>
	/// Strips a CMS PEM wrapper: it detects the begin marker at the start of the stream, passes the
	/// body through, and checks that only whitespace follows the end marker.
	/// </summary>
	internal sealed class tY
	{
		private bool PEMdecodingAttachment = true; // still looking for the PEM starting marker

		private bool PEMendPartMarkerFound = false; // found the PEM starting marker, now looking for the ending marker
		private byte[] output_data = null;
		private int output_data_s = 0;
		private int output_data_len = 0;
		private ByteBuffer leftover_data = new ByteBuffer();

		static public byte[] M = System.Text.ASCIIEncoding.ASCII.GetBytes("-----BEGIN CMS-----");
		static public byte[] s = System.Text.ASCIIEncoding.ASCII.GetBytes("-----END CMS-----");

		public byte[] x()
		{
			return output_data;
		}

		public int e()
		{
			return output_data_s;
		}

		public int C()
		{
			return output_data_len;
		}

		public bool w()
		{
			return PEMendPartMarkerFound;
		}

		/// <summary>
		/// Called at end of input. If the begin-marker search is still open, it returns the partly
		/// matched prefix so those bytes are not lost.
		/// </summary>
		public byte[] F()
		{
			if (PEMendPartMarkerFound)
			{
				if (!(ByteBuffer.G(leftover_data.S(), s)))
					throw new EdiEngineException(10000, "Invalid PEM data.");
			}

			if ((PEMdecodingAttachment) && (!PEMendPartMarkerFound))
			{   // return all leftover data

				if (leftover_data.U() > 0)
				{
					byte[] ret = leftover_data.S();

					leftover_data.x();

					PEMdecodingAttachment = PEMendPartMarkerFound = false;
					return ret;
				}
				else
					return null;
			}
			else
			{   // did not do anything with the data
				return null;
			}
		}

		/// <summary>
		/// Returns true when output_data holds bytes the caller should emit now. These may alias d.
		/// </summary>
		public bool F(byte[] d, int s, int len)
		{
			bool returnImmediately = false;

			if (PEMdecodingAttachment)
			{   // starting marker delimiter hasn't been found yet

				// Reads only enough bytes to finish the begin marker, so a marker split across
				// calls is still matched.
				int tempLen = M.Length - leftover_data.U();
				if (len < tempLen) // only look at what we have
					tempLen = len;
				leftover_data.o(d, s, s + tempLen);

				if (ByteBuffer.n(M, leftover_data.S()))
				{   // found starting delimiter
					if (leftover_data.U() == M.Length)
					{   // all were matched
						PEMendPartMarkerFound = true;
						PEMdecodingAttachment = false;

						leftover_data.x();

						s += tempLen;
						len -= tempLen;

						output_data = d;
						output_data_s = s;
						output_data_len = len;
					}
					else
					{   // not all were matched
						output_data = um.X;
						output_data_s = output_data_len = 0;

						return true; // we are done
					}
					// the rest will be decoded
					returnImmediately = true; // we need to spit out the decoded bytes without re-reading the buf

				}
				else
				{   // found data that does not match so it is not PEM decoding
					PEMdecodingAttachment = false;

					// put the data back, and flush
					if (tempLen == leftover_data.U())
					{   // we don't have any data back so try again
						returnImmediately = false;
					}
					else
					{   // put the data back then proceed
						leftover_data.o(d, s + tempLen, s + len);

						output_data = leftover_data.S();
						output_data_s = 0;
						output_data_len = output_data.Length;

						returnImmediately = true; // we need to spit out the decoded bytes without re-reading the buf
					}
				}
				leftover_data.x();
			}

			if (PEMendPartMarkerFound)
			{    // look for the ending marker

				if (leftover_data.U() > 0)
				{   // already buffered some
					leftover_data.o(d, s, s + len);

					if (leftover_data.U() > tY.s.Length)
					{   // can try and match

						byte[] lookAt = leftover_data.Kj(tY.s.Length);

						for (int i = 0; i < lookAt.Length; i++)
						{
							if (!(lookAt[i] == ((byte)' ') || lookAt[i] == ((byte)'\t') || lookAt[i] == 13 || lookAt[i] == 10))
								throw new EdiEngineException(10000, "Invalid PEM data.");
						}
						leftover_data.C(tY.s.Length);
					}

					output_data = um.X;
					output_data_s = output_data_len = 0;

					return true; // we are done
				}

				// search for it
				int tempI = System.Math.Max(s, s + len - tY.s.Length - 8);
				for (int i = tempI; i < s + len; i++)
				{
					if (d[i] == ((byte)'-'))
					{   // found ending delimiter
						leftover_data.o(d, i, s + len);
						if (leftover_data.U() > tY.s.Length)
						{   // can try and match

							byte[] lookAt = leftover_data.Kj(tY.s.Length);

							for (int j = 0; j < lookAt.Length; j++)
							{
								if (!(lookAt[j] == ((byte)' ') || lookAt[j] == ((byte)'\t') || lookAt[j] == 13 || lookAt[j] == 10))
									throw new EdiEngineException(10000, "Invalid PEM data.");
							}
							leftover_data.C(tY.s.Length);
						}

						output_data = d; output_data_s = s; output_data_len = i - s; // return this portion

						return true; // we are done
					}
				}
			}
			return returnImmediately;
		}

		public tY()
		{
		}
	}
}
