/*
 * Wraps stream adapters to read multipart data one part at a time, to report read progress, and to
 * limit a stream to a byte range. BoundaryReader keeps a sliding buffer over its source and always
 * knows where the next boundary starts. Its reads return data up to that point, then return -2
 * once as a marker, then continue after the boundary. ProgressStream and LimitedStream pass reads
 * through to the stream they wrap: the first turns byte counts into a percentage between two
 * bounds, and the second stops after a set number of bytes. BoundaryReader stores a source read
 * failure and throws it on the next read call.
 */
using System.IO;

namespace XmlEncryption {
    /*
     * Reports read progress of an underlying stream.
     **/
    internal sealed partial class ProgressStream : StreamAdapter {
        private StreamAdapter source;
        private long totalLength;
        private int startPercent;
        private int endPercent;
        private long bytesRead;
        private long lastReported;
        /// <summary>
        /// Number of bytes that must pass between reports, equal to one percentage point of the
        /// range.
        /// </summary>
        private long reportStep;
        /// <summary>
        /// Lock shared with the caller. It is held while a report is passed on and lastReported is
        /// moved.
        /// </summary>
        private object syncRoot;

        internal ProgressStream(StreamAdapter stream, long length, int start, int end, IProgressSink sink, object lockObject) {
            bytesRead = 0L;
            lastReported = 0L;
            source = stream;
            totalLength = length;
            startPercent = start;
            endPercent = end;
            t = sink;
            syncRoot = lockObject;
            // For totalLength 1,000,000 with start 10 and end 60, the step is 20,000 bytes. An
            // empty or reversed range uses a fixed 1,000,000 instead.
            reportStep = end > start ? totalLength / (end - start) : 1000000L;
        }

        /// <summary>
        /// A report happens only after more than reportStep bytes have been counted since the last
        /// one, so small reads are batched.
        /// </summary>
        private void AddProgress(int count) {
            bytesRead += count;

            if (bytesRead - lastReported > reportStep) {
                lock (syncRoot) {
                    if (totalLength != 0L) {
                        // The percentage is scaled into start..end: with start 10, end 60,
                        // totalLength 1,000,000 and 500,000 bytes read, 10 + 500,000 * 50 /
                        // 1,000,000 = 35 is passed to Vm. A zero total skips the report but still
                        // moves lastReported.
                        t.Vm(startPercent + (int) (bytesRead * (endPercent - startPercent) / totalLength));
                    }

                    lastReported = bytesRead;
                }
            }
        }

        public override int ReadByte() {
            int value = source.ReadByte();
            AddProgress(1);
            return value;
        }

        public override int Read(byte[] target) {
            int count = source.Read(target);
            AddProgress(count);
            return count;
        }

        public override int ReadBytes(byte[] target, int offset, int count) {
            int read = source.ReadBytes(target, offset, count);
            AddProgress(read);
            return read;
        }

        public override long Seek(long count) {
            long result = source.Seek(count);
            // The requested skip count is added to bytesRead without triggering a report.
            bytesRead += count;
            return result;
        }

        public override void Close() {
            source.Close();
        }
    }

    /*
     * BoundaryReader is a utility class that can be used to read multipart form data.
     **/

    internal sealed class BoundaryReader : StreamAdapter {
        #region PrivateMethods...
        private StreamAdapter source;
        /// <summary>
        /// Set when a source read throws. Every later ReadByte or ReadBytes rethrows it.
        /// </summary>
        internal IOException readError = null;
        private byte[] boundary;

        /// <summary>
        /// Total bytes taken from source; GetPosition uses it.
        /// </summary>
        private int totalRead = 0;
        private int position = 0;
        private int bufferSize = 20000;

        /// <summary>
        /// Becomes false once the source returns -1. From then on, buffered bytes are handed out
        /// without boundary checks.
        /// </summary>
        private bool moreData = true;
        private int bufferEnd = 0;
        /// <summary>
        /// Buffer index where the next boundary starts, or bufferEnd + 1 when there is none. The
        /// initial 20001 lies past any index of the 20000-byte buffer.
        /// </summary>
        private int boundaryIndex = 20001;
        /// <summary>
        /// First index from which a whole boundary no longer fits in the buffered data. Reads
        /// refill before crossing it, so a boundary split across two fills is still found. Its
        /// starting value of 0 makes the first read fill the buffer.
        /// </summary>
        private int scanLimit = 0;
        private byte[] buffer = new byte[20000];
        private bool atBoundary = false;
        /// <summary>
        /// When true, a match counts only if it is followed by '-', CR, LF, space or tab.
        /// </summary>
        private bool requireLineEnd = false;

        internal BoundaryReader(StreamAdapter stream, byte[] boundaryBytes) {
            source = stream;
            boundary = boundaryBytes;
        }

        private void FindBoundary() {
            // Example: with bufferEnd 20000 and a 10-byte boundary, scanLimit is 19991, so the
            // last 9 bytes are kept for the next fill.
            scanLimit = bufferEnd - boundary.Length + 1;

            int index = position;

            do {
                index = ByteBuffer.c(buffer, boundary, index, bufferEnd);

                // With requireLineEnd set, a match followed by any other byte is skipped and the
                // search resumes after it. A match that ends exactly at bufferEnd is accepted
                // without this check.
                if (requireLineEnd && index != -1 && bufferEnd > index + boundary.Length) {
                    byte next = buffer[index + boundary.Length];

                    if (next != '-' && next != '\r' && next != '\n' && next != ' ' &&
                            next != '\t') {
                        index += boundary.Length;
                        continue;
                    }
                }
                break;
            } while (true);

            // A result of -1 maps to bufferEnd + 1, which the read methods never reach while data
            // is buffered.
            boundaryIndex = (index != -1) ? index : bufferEnd + 1;
        }
        #endregion

        /**
         * Sets whether we want to be on the boundry end
         **/
        public void SetRequireLineEnd(bool value) {
            requireLineEnd = value;
        }

        /**
         * Sets the new boundry
         **/
        public void SetBoundary(byte[] value) {
            // Clears atBoundary, then refills if fewer unread bytes remain than the new boundary's
            // length, then searches again.
            atBoundary = false;
            boundary = value;

            if (position + value.Length > bufferEnd) {
                FillBuffer();
            }

            FindBoundary();
        }

        /**
         * Cycles the buffer with more data.
         **/
        private void FillBuffer() {
            // Unread bytes run from position to bufferEnd. After this step they count from index
            // 0, and new data is read in after them.
            int remaining = bufferEnd - position;
            ArrayHelper.H(buffer, position, buffer, 0, remaining);

            scanLimit -= position;
            position = 0;

            try {
                int read = source.ReadBytes(buffer, remaining, bufferSize - remaining);

                if ((moreData = (-1 != read)) == false) {
                    read = 0;
                }

                bufferEnd = remaining + read;
                totalRead += read;
            } catch (IOException e) {
                readError = e;
            }
        }

        /**
         * Cycles the buffer with more data and grow the
         * buffer past its default size.
         **/
        private void GrowBuffer(int size) {
            // Works like FillBuffer, but swaps in a buffer of the requested size and records that
            // size in bufferSize.
            int remaining = bufferEnd - position;
            byte[] previous = buffer;
            buffer = new byte[bufferSize = size];
            ArrayHelper.H(previous, position, buffer, 0, remaining);
            position = 0;

            try {
                int read = source.ReadBytes(buffer, remaining, size - remaining);

                if ((moreData = (-1 != read)) == false) {
                    read = 0;
                }

                bufferEnd = remaining + read;
                totalRead += read;
            } catch (IOException e) {
                readError = e;
            }
        }

        public override int ReadByte() {
            if (readError != null) {
                throw readError;
            }

            // After the source has ended, no boundary check is made, and -1 is returned once the
            // buffer is drained.
            if (!moreData) {
                int value;
                return ((value = (position < bufferEnd) ? buffer[position++] : -1));
            } else if (position == boundaryIndex) {
                // At a boundary, position skips the boundary bytes and the next boundary is
                // located. The -2 marker is returned once, and the following call reads the next
                // part.
                position += boundary.Length;
                FindBoundary();
                atBoundary = true;
                return -2;
            } else if (position == scanLimit) {
                FillBuffer();
                FindBoundary();
                return ReadByte();
            } else {
                return buffer[position++] & 0xFF;
            }
        }

        public override int ReadBytes(byte[] target, int offset, int count) {
            if (readError != null) {
                throw readError;
            }

            if (!moreData) {
                // With the source ended, up to count buffered bytes are returned; if none are
                // left, the result is -1.
                int available = (count < (bufferEnd - position)) ? count : (bufferEnd - position);

                if (available == 0) {
                    return -1;
                }

                ArrayHelper.H(buffer, position, target, offset, available);
                position += available;

                return available;
            } else if (position == boundaryIndex) {
                position += boundary.Length;
                FindBoundary();
                atBoundary = true;
                return -2;
            } else if (((position + count) >= boundaryIndex) && (boundaryIndex < bufferEnd)) {
                int available = boundaryIndex - position;
                ArrayHelper.H(buffer, position, target, offset, available);
                position = boundaryIndex;

                return available;
            } else if ((count + boundary.Length) > bufferSize) {
                GrowBuffer(count + boundary.Length);
                FindBoundary();

                return ReadBytes(target, offset, count);
            } else if ((position + count) > scanLimit) {
                FillBuffer();
                FindBoundary();

                return ReadBytes(target, offset, count);
            } else {
                ArrayHelper.H(buffer, position, target, offset, count);
                position += count;

                return count;
            }
        }

        /// <summary>
        /// Collects chunks while Read returns zero or more, then passes the bytes to the decoder.
        /// An IOException becomes an EngineException.
        /// </summary>
        public string ReadString(ITextDecoder decoder) {
            byte[] chunk = new byte[20000];
            ByteBuffer collected = new ByteBuffer();

            try {
                int read;

                while (0 <= (read = Read(chunk))) {
                    collected.v(chunk, 0, read);
                }

                return decoder.v(collected.p());
            } catch (IOException e) {
                throw new EngineException(e);
            }
        }

        public byte[] ReadAll() {
            byte[] chunk = new byte[20000];
            ByteBuffer collected = new ByteBuffer();

            try {
                int read;

                while (0 <= (read = Read(chunk))) {
                    collected.v(chunk, 0, read);
                }

                return collected.p();
            } catch (IOException e) {
                throw new EngineException(e);
            }
        }

        internal long GetPosition() {
            // Bytes consumed by callers so far: with totalRead 30000, bufferEnd 10000 and position
            // 4000, the result is 24000.
            return totalRead - (bufferEnd - position);
        }

        internal long GetBytesRead() {
            return totalRead;
        }

        /**
         * Skips an uploaded file and any remaining data.
         **/
        internal bool ReachedBoundary() {
            // Reads and discards until Read gives a negative value. Returns true only if that
            // value is -2, the boundary marker. An IOException becomes EngineException 305.
            byte[] chunk = new byte[20000];
            int read;

            try {
                while (0 <= (read = Read(chunk))) {
                }
            } catch (System.IO.IOException) {
                throw new EngineException(305, "Could not read file.");
            }

            return (read == -2);
        }

        public override void Close() {
            source.Close();
        }
    }

    /*
     * Reads a limited number of bytes from an underlying stream,
     * starting at a given offset.
     **/
    internal sealed class LimitedStream : StreamAdapter {
        private StreamAdapter source;
        /// <summary>
        /// Bytes still allowed. A value of -1 means no limit, and reads pass straight through.
        /// </summary>
        private long remaining;
        private IOException seekError = null;
        private bool closeSource = true;

        internal LimitedStream(StreamAdapter stream, long offset, long length, bool closeInner) {
            source = stream;

            // The seek happens here. A short seek or an IOException is stored and thrown by the
            // first ReadByte.
            try {
                if (stream.Seek(offset) != offset) {
                    seekError = new IOException();
                }
            } catch (IOException e) {
                seekError = e;
            }

            remaining = length;
            closeSource = closeInner;
        }

        public override int ReadBytes(byte[] target, int offset, int count) {
            if (offset + count > target.Length) {
                count = target.Length - offset;
            }

            int read = 0;

            for (; read < count; read++) {
                int value = ReadByte();

                if (value == -1) {
                    break;
                }

                target[offset++] = (byte) value;
            }

            // Returns -1 only when nothing was read for a non-zero request; a zero count returns
            // 0.
            return (read == 0 && count > 0) ? -1 : read;
        }

        public override int ReadByte() {
            if (seekError != null) {
                throw seekError;
            }

            if (remaining == -1L) {
                return source.ReadByte();
            } else if (remaining > 0L) {
                remaining--;
                return source.ReadByte();
            } else {
                return -1;
            }
        }

        public override void Close() {
            // The source is closed only if closeInner was true at construction.
            if (closeSource) {
                source.Close();
            }
        }
    }
}
