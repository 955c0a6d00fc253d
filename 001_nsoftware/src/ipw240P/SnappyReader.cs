using System;
using System.IO;
using System.Collections.Generic;

#if NET40_OR_GREATER || TASKS
using System.Threading.Tasks;
using System.Threading;
#endif

namespace ipw240P
{
    sealed class SnappyReader : SimpleStream
    {
        private bool closeInnerStream = false;
        private SimpleStream snappyInputStream = null;
        private ByteBuffer snappyBuffer = new ByteBuffer();
        private const long MaxUncompressedBlockLength = 65536L;

        public SnappyReader(SimpleStream snappyInputStream)
        {
            this.snappyInputStream = snappyInputStream;
        }

        public override int ReadByte()
        {
            throw new SimpleCompressException("not implemented read()");
        }

        public override int Read(byte[] b, int off, int len)
        {
            // Read the snappy stream from the input stream.
            while (snappyBuffer.Length() < len && snappyInputStream.Available() > 0) { readSnappyStream(); }

            byte[] buf = snappyBuffer.Buffer();
            if (len >= snappyBuffer.Length())
            {
                int length = snappyBuffer.Length();
                Array.Copy(buf, 0, b, off, length);
                snappyBuffer.Clear();
                return length;
            }
            else
            {
                Array.Copy(buf, 0, b, off, len);
                snappyBuffer.Remove(0, len);
                return len;
            }
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            while (snappyBuffer.Length() < count && snappyInputStream.Available() > 0) { await readSnappyStreamAsync(); }

            byte[] buf = snappyBuffer.Buffer();
            if (count >= snappyBuffer.Length())
            {
                int length = snappyBuffer.Length();
                Array.Copy(buf, 0, buffer, offset, length);
                snappyBuffer.Clear();
                return length;
            }
            else
            {
                Array.Copy(buf, 0, buffer, offset, count);
                snappyBuffer.Remove(0, count);
                return count;
            }
        }

        public async Task ReadIdentifierAsync()
        {
            byte[] indentifier = new byte[IDENTIFIER_FRAME.Length];
            await readBytesAsync(indentifier);
            for (int i = 0; i < indentifier.Length; i++)
            {
                if (indentifier[i] != IDENTIFIER_FRAME[i])
                {
                    throw new SimpleCompressException("Invalid Identifier frame.");
                }
            }
        }

        public void SetCloseInnerStream(bool closeInnerStream)
        {
            this.closeInnerStream = closeInnerStream;
        }

        public override void Close()
        {
            if (closeInnerStream)
            {
                try
                {
                    snappyInputStream.Close();
                }
                catch (IOException e)
                {
                    throw new SimpleCompressException(e);
                }
            }
        }

        private async Task readSnappyStreamAsync()
        {
            int type = snappyInputStream.ReadByte();

            byte[] payload = new byte[3];
            await readBytesAsync(payload);
            int payloadLength = payload[0] & 0xff;
            payloadLength |= (payload[1] & 0xff) << 8;
            payloadLength |= (payload[2] & 0xff) << 16;

            if (type == 0xFF)
            {
                snappyInputStream.Skip(payloadLength);
            }
            else if (type == 0x00)
            {
                // compressed block
                byte[] crc = new byte[4];
                await readBytesAsync(crc);
                long expectedCrc = (long)(crc[0] & 0xff);
                expectedCrc |= (long)(crc[1] & 0xff) << 8;
                expectedCrc |= (long)(crc[2] & 0xff) << 16;
                expectedCrc |= (long)(crc[3] & 0xff) << 24;
                if (payloadLength < crc.Length)
                {
                    throw new SimpleCompressException("Snappy format error, invalid block length");
                }
                byte[] compressed = new byte[payloadLength - crc.Length];
                await readBytesAsync(compressed);
                ByteArrayInputStream input = new ByteArrayInputStream(compressed);
                SnappyBlockReader snappyInput = new SnappyBlockReader(input);
                snappyInput.ReadHeader();
                long uncompressedLength = snappyInput.UncompressedLength();
                if ((uncompressedLength & 0xFFFFFFFFL) > MaxUncompressedBlockLength)
                {
                    throw new SimpleCompressException("Snappy format error, invalid uncompressed length");
                }
                byte[] uncompressed = new byte[(int)(uncompressedLength & 0xFFFFFFFFL)];
                int uncompressedLen = await snappyInput.ReadAsync(uncompressed);
                Crc32 crc32 = new Crc32();
                crc32.Update(uncompressed, 0, uncompressedLen);
                long actualCrc = crc32.GetValue();
                long calculatedCrc = this.Mask(actualCrc);
                if (!(calculatedCrc == expectedCrc))
                {
                    throw new SimpleCompressException("CRC failed.");
                }
                snappyBuffer.Append(uncompressed, 0, uncompressedLen);
            }
            else if (type == 0x01)
            {
                // uncompressed block
                byte[] crc = new byte[4];
                await readBytesAsync(crc);
                long expectedCrc = (long)(crc[0] & 0xff);
                expectedCrc |= (long)(crc[1] & 0xff) << 8;
                expectedCrc |= (long)(crc[2] & 0xff) << 16;
                expectedCrc |= (long)(crc[3] & 0xff) << 24;

                // The remaining payloadLength size is uncompressed.
                if (payloadLength < crc.Length)
                {
                    throw new SimpleCompressException("Snappy format error, invalid block length");
                }
                byte[] uncompressed = new byte[payloadLength - crc.Length];
                await readBytesAsync(uncompressed);
                Crc32 crc32 = new Crc32();
                crc32.Update(uncompressed, 0, uncompressed.Length);
                long actualCrc = crc32.GetValue();
                long calculatedCrc = this.Mask(actualCrc);
                if (!(calculatedCrc == expectedCrc))
                {
                    throw new SimpleCompressException("CRC failed.");
                }
                snappyBuffer.Append(uncompressed);
            }
            else if (type >= (0x80) && type <= (0xFE))
            {
                snappyInputStream.Skip(payloadLength);
            }
            else if (type >= 0x02 && type <= 0x7F)
            {
                throw new SimpleCompressException("Snappy format error, unskippable block");
            }
        }

        private void readSnappyStream()
        {
            int type = snappyInputStream.ReadByte();

            byte[] payload = new byte[3];
            readBytes(payload);
            int payloadLength = payload[0] & 0xff;
            payloadLength |= (payload[1] & 0xff) << 8;
            payloadLength |= (payload[2] & 0xff) << 16;

            if (type == 0xFF)
            {
                snappyInputStream.Skip(payloadLength);
            }
            else if (type == 0x00)
            {
                // compressed block
                byte[] crc = new byte[4];
                readBytes(crc);
                long expectedCrc = (long)(crc[0] & 0xff);
                expectedCrc |= (long)(crc[1] & 0xff) << 8;
                expectedCrc |= (long)(crc[2] & 0xff) << 16;
                expectedCrc |= (long)(crc[3] & 0xff) << 24;
                if (payloadLength < crc.Length)
                {
                    throw new SimpleCompressException("Snappy format error, invalid block length");
                }
                byte[] compressed = new byte[payloadLength - crc.Length];
                readBytes(compressed);
                ByteArrayInputStream input = new ByteArrayInputStream(compressed);
                SnappyBlockReader snappyInput = new SnappyBlockReader(input);
                snappyInput.ReadHeader();
                long uncompressedLength = snappyInput.UncompressedLength();
                if ((uncompressedLength & 0xFFFFFFFFL) > MaxUncompressedBlockLength)
                {
                    throw new SimpleCompressException("Snappy format error, invalid uncompressed length");
                }
                byte[] uncompressed = new byte[(int)(uncompressedLength & 0xFFFFFFFFL)];
                int uncompressedLen = snappyInput.Read(uncompressed);
                Crc32 crc32 = new Crc32();
                crc32.Update(uncompressed, 0, uncompressedLen);
                long actualCrc = crc32.GetValue();
                long calculatedCrc = this.Mask(actualCrc);
                if (!(calculatedCrc == expectedCrc))
                {
                    throw new SimpleCompressException("CRC failed.");
                }
                snappyBuffer.Append(uncompressed, 0, uncompressedLen);
            }
            else if (type == 0x01)
            {
                // uncompressed block
                byte[] crc = new byte[4];
                readBytes(crc);
                long expectedCrc = (long)(crc[0] & 0xff);
                expectedCrc |= (long)(crc[1] & 0xff) << 8;
                expectedCrc |= (long)(crc[2] & 0xff) << 16;
                expectedCrc |= (long)(crc[3] & 0xff) << 24;

                // The remaining payloadLength size is uncompressed.
                if (payloadLength < crc.Length)
                {
                    throw new SimpleCompressException("Snappy format error, invalid block length");
                }
                byte[] uncompressed = new byte[payloadLength - crc.Length];
                readBytes(uncompressed);
                Crc32 crc32 = new Crc32();
                crc32.Update(uncompressed, 0, uncompressed.Length);
                long actualCrc = crc32.GetValue();
                long calculatedCrc = this.Mask(actualCrc);
                if (!(calculatedCrc == expectedCrc))
                {
                    throw new SimpleCompressException("CRC failed.");
                }
                snappyBuffer.Append(uncompressed);
            }
            else if (type >= (0x80) && type <= (0xFE))
            {
                snappyInputStream.Skip(payloadLength);
            }
            else if (type >= 0x02 && type <= 0x7F)
            {
                throw new SimpleCompressException("Snappy format error, unskippable block");
            }
        }

        public long Mask(long crc)
        {
            long maskd = crc & 0xFFFFFFFFL;
            long delta = 0xa282ead8L;
            return ((maskd >> 15) | (maskd << 17) & 0xFFFFFFFFL) + delta & 0xFFFFFFFFL;
        }

        private async Task readBytesAsync(byte[] dst)
        {
            int offset = 0;
            int length = dst.Length;
            while (length > 0)
            {
                int readBytes = await snappyInputStream.ReadAsync(dst, offset, length);
                if (readBytes <= 0)
                {
                    throw new SimpleCompressException("stream end");
                }
                offset += readBytes;
                length -= readBytes;
            }
        }

        private void readBytes(byte[] dst)
        {
            int offset = 0;
            int length = dst.Length;
            while (length > 0)
            {
                int readBytes = snappyInputStream.Read(dst, offset, length);
                if (readBytes <= 0)
                {
                    throw new SimpleCompressException("stream end");
                }
                offset += readBytes;
                length -= readBytes;
            }
        }

        public static byte[] IDENTIFIER_FRAME = new byte[] { (byte)0xFF, 0x06, 0x00, 0x00, 0x73, 0x4e, 0x61, 0x50, 0x70, 0x59 };

    }
}
