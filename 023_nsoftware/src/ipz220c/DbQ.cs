namespace ipz220c
{
    /// <summary>
    /// This class is used to provide a simple way to read from certain encrypted entries.
    /// </summary>
    internal sealed class DbQ : DGm {
        internal DGm r;
        internal Dbb E;
        internal long X;
        internal long S;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="source">The input stream to decrypt.
        /// </param>
        /// <param name="password">The password to use when decrypting the 12 byte header.
        /// </param>
        /// <param name="crc">The CRC of the entry.
        /// </param>
        /// <param name="dosTime">The modification time of the entry.
        /// </param>
        public DbQ(DGm source, byte[] password, long crc, long dosTime) {
            this.r = source;
            this.E = new Dbb(password);
            this.X = crc;
            this.S = dosTime;
            this.VerifyHeader();
        }

        private void VerifyHeader() {
            // The first 12 bytes are the encryption header; decrypting them sets up the key state
            // before any entry data is read.
            for (int i=0;i<12;i++) {
                int value = this.r.YS();
                if (i == 11) {
                    byte check = (byte)(value ^ this.E.H());
                    // The last header byte must match the CRC high byte or the time high byte (the
                    // latter is used with data descriptors); anything else means a wrong password.
                    byte crcCheck = (byte)(this.X >> 24);
                    byte timeCheck = (byte)(S >> 8);
                    if (check != crcCheck) {
                        // The check byte may also be taken from the modification time.
                        if(check != timeCheck) {
                            throw new Zy(105, "The password supplied is incorrect.");
                        }
                    }
                }
                // The key state is updated with each plain byte, including the check byte.
                this.E.L((byte)(value ^ this.E.H()));
            }
        }

        /// <summary>
        /// Decrypts the next byte in the stream on the fly.
        /// </summary>
        public override int YS() {
            int value = this.r.YS();
            // End of stream is passed through without touching the key state.
            if (value == -1) {
                return -1;
            }
            int plain = ((value & 0xff) ^ this.E.H());
            this.E.L((byte)plain);
            return (plain & 0xff);
        }

        /// <summary>
        /// Decrypt a buffer of bytes.
        /// </summary>
        public override int Iv(byte[] buffer, int offset, int count) {
            int read = this.r.Iv(buffer,offset,count);

            for (int i=0;i<read;i++) {
                buffer[offset+i] = (byte)((buffer[offset+i] & 0xff) ^ this.E.H());
                // The key update uses the decrypted byte, so buffer bytes must be handled in
                // order.
                this.E.L(buffer[offset+i]);
            }

            return read;
        }
    }
}
