namespace TlsHandshake {
    class DelimitedFrameReader {
        private ByteBuffer buffer = new ByteBuffer();
        public byte[] Delimiter = LicenseChecker.Empty;
        public int MaxFrameLength = 2048;
        private int position = 0;

        public bool HasDelimiter() {
            // Line mode is on when a delimiter is set.
            return Delimiter.Length > 0;
        }

        public void SetDelimiterKind(bool useLineDelimiter) {
            if (useLineDelimiter) {
                Delimiter = LicenseChecker.LineDelimiter;
            } else {
                Delimiter = LicenseChecker.Empty;
            }
        }

        public void Append(byte[] input) {
            buffer.AppendBytes(input);
        }

        /// <summary>
        /// pFnd[0] is true only when the frame ended at the delimiter; null means nothing can be
        /// returned yet.
        /// </summary>
        public byte[] ReadFrame(bool[] pFnd) {
            pFnd[0] = false;

            byte[] data;
            int avail = buffer.GetLength() - position;
            if (avail == 0) {  // No unread data; drop the data already consumed.
                if (position > 0) {
                    buffer.ResetBuffer();
                    position = 0;
                }
                return null;
            }

            // Here we know that we have at least 1 byte of data in the buffer.
            if (Delimiter.Length == 0) {  // Not line mode, return all unread data.
                data = buffer.GetRangeFrom(position);
                buffer.ResetBuffer();
                position = 0;
                return data;
            }

            // Example: position 100 with MaxFrameLength 2048 gives pMax 2148.
            int pMax = position + MaxFrameLength;
            int found;
            // Fewer than MaxFrameLength unread bytes: wait for a delimiter rather than cut a
            // frame.
            if (pMax > buffer.GetLength()) {
                found = buffer.IndexOfFrom(Delimiter, position);  // Search from the read position.
                if (found < 0) {  // Keep the unread data, drop what was consumed.
                    if (position > 0) {
                        // Moves the unread bytes to the front so the buffer does not keep growing.
                        buffer.RemoveRange(0, position);
                        position = 0;
                    }
                    return null;
                }
                pFnd[0] = true;
                data = StringUtil.CopyRange(buffer.GetBuffer(), position, found - position);  // range to copy may be 0 - in which case a 0-length array will be returned.
                // Skips the delimiter so the next frame starts after it.
                position = found + Delimiter.Length;
                return data;
            }

            // Search only within the next MaxFrameLength bytes.
            found = buffer.IndexOfInSpan(Delimiter, position, pMax);
            if (found < 0) {  // Return exactly 'max' bytes, but save the extra ones since some may overlap the EOL pattern.
                data = StringUtil.CopyRange(buffer.GetBuffer(), position, MaxFrameLength);
                position = position + MaxFrameLength;
                return data;
            }

            pFnd[0] = true;
            data = StringUtil.CopyRange(buffer.GetBuffer(), position, found - position);  // Remove EOL too.
            position = found + Delimiter.Length;
            return data;
        }
    }
}
