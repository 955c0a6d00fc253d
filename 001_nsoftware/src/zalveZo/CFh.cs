/*
 * Compresses a byte stream into Snappy-framed chunks written to a COS output. H or R writes the
 * fixed identifier frame first. s queues caller data in pending and emits a chunk each time 65536
 * bytes are waiting. K drains the rest and then calls output.St(). Each chunk is compressed by a
 * fresh CFu into an in-memory COA before its header is written.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using nsoftware.IPWorks;
namespace zalveZo
{
    /// @cond OMIT

    internal sealed class CFh
    {
        public static byte[] x = new byte[] { unchecked((byte)0xff), 0x06, 0x00, 0x00, (byte)'s', (byte)'N', (byte)'a', (byte)'P', (byte)'p', (byte)'Y' };
        private COS output = null;

        private Ctu settings = null;

        private CFu compressor = null;

        private Cpb pending = new Cpb();

        public CFh(COS stream, Ctu options)
        {
            output = stream;
            settings = options;
        }

        public void H()
        {
            output.r(x, 0, x.Length);
        }

		public async Task R()
		{
            await output.qm(x, 0, x.Length);
		}

		public async Task s(byte[] buffer, int offset, int count)
		{
            pending.c(buffer, offset, count);
			// Example: writing 150000 bytes at once emits two 65536-byte chunks, and the remaining
			// 18928 bytes wait in pending until K.
			while (pending.V() >= 65536)
			{
				await FlushChunkAsync();
			}
		}

		private async Task FlushChunkAsync()
		{
            byte[] chunk = null;
			if (pending.V() > 65536)
			{
				chunk = pending.tk(0, 65536);
			}
			else
			{
				chunk = pending.X();
			}
			COA compressedStream = new COA();
			compressor = new CFu(compressedStream, settings, chunk.Length);
			compressor.R();
			await compressor.e(chunk, 0, chunk.Length);
			byte[] body = compressedStream.o();
			output.St(0);
			// The header is type byte 0, then a three-byte little-endian length that counts the
			// four checksum bytes plus the body. A 1000-byte body gives 1004.
			int chunkLength = 4 + body.Length;
			output.St(chunkLength & 255);
			output.St((chunkLength >> 8) & 255);
			output.St((chunkLength >> 16) & 255);
            long checksum = compressor.M();
			output.St((int)(checksum & 255));
			output.St((int)((checksum >> 8) & 255));
			output.St((int)((checksum >> 16) & 255));
			output.St((int)((checksum >> 24) & 255));
			output.St(body);
			pending.fr(0, chunk.Length);
		}

		public async Task K()
		{
			// The do-while flushes at least once, so a chunk is written even when nothing is
			// pending.
			do
			{
				await FlushChunkAsync();
			} while (pending.V() > 0);
			output.St();
		}
    }
    /// @endcond
}
