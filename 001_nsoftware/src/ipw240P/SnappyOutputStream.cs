using System;
using System.Collections.Generic;

#if NET40_OR_GREATER || TASKS
using System.Threading.Tasks;
#endif

namespace ipw240P
{
    sealed class SnappyOutputStream
    {
        private const int Default_BlockSize = 65536;

        private SimpleStream snappyOutputStream = null;
        private CompressContext context = null;
        private SnappyCompressFilter snappyCompFilter = null;
        private ByteBuffer snappyBuffer = new ByteBuffer();

        public static byte[] identifier = new byte[] {
                (byte)0xFF, 0x06, 0x00, 0x00, 0x73, 0x4e, 0x61, 0x50, 0x70, 0x59
            };

        public SnappyOutputStream(SimpleStream snappyOutputStream, CompressContext context)
        {
            this.snappyOutputStream = snappyOutputStream;
            this.context = context;
        }

        public void WriteIdentifier()
        {
            snappyOutputStream.Write(identifier, 0, identifier.Length);
        }

        public async Task WriteIdentifierAsync()
        {
            await snappyOutputStream.WriteAsync(identifier, 0, identifier.Length);
        }

        public async Task WriteAsync(byte[] b, int off, int len)
        {
            snappyBuffer.Append(b, off, len);
            while (snappyBuffer.Length() >= Default_BlockSize)
            {
                await flushBufferAsync();
            }
        }

        public async Task CloseAsync()
        {
            await flushBufferAsync();
            snappyOutputStream.Close();
        }

        /**
           * Flush the snappy compressed data block into the underlying output stream and remove the block from the buffer.
           * 
           */
        private async Task flushBufferAsync()
        {
            byte[] blockData = null;
            if (snappyBuffer.Length() > Default_BlockSize)
            {
                blockData = snappyBuffer.Get(0, Default_BlockSize);
            }
            else
            {
                blockData = snappyBuffer.ToArray();
            }

            // Compress the block data.  
            ByteArrayOutputStream wbuf = new ByteArrayOutputStream();
            snappyCompFilter = new SnappyCompressFilter(wbuf, context, blockData.Length);
            snappyCompFilter.Start();
            await snappyCompFilter.WriteAsync(blockData, 0, blockData.Length);

            byte[] compressedData = wbuf.ToArray();
            snappyOutputStream.WriteByte(0x00);
            int chunkLength = 4 + compressedData.Length;
            snappyOutputStream.WriteByte(chunkLength & 0xFF);
            snappyOutputStream.WriteByte((chunkLength >> 8) & 0xFF);
            snappyOutputStream.WriteByte((chunkLength >> 16) & 0xFF);

            // Write the crc of the block.
            long crc = snappyCompFilter.GetCrc();
            snappyOutputStream.WriteByte((int)(crc & 0xFF));
            snappyOutputStream.WriteByte((int)((crc >> 8) & 0xFF));
            snappyOutputStream.WriteByte((int)((crc >> 16) & 0xFF));
            snappyOutputStream.WriteByte((int)((crc >> 24) & 0xFF));
            snappyOutputStream.Write(compressedData);
            snappyBuffer.Remove(0, blockData.Length);
        }
    }
}
