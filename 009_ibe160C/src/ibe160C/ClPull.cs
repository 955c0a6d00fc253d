namespace ibe160C {
    // Input stream whose bytes are made in one go from its source when first read (the S/MIME
    // writers: entity, signer, compressor, encryptor, Base64 encoder).
    internal abstract class ClPull : EngineStream {
        private System.IO.MemoryStream made;

        /// <summary>Makes the stream's bytes.</summary>
        protected abstract byte[] Make();

        private System.IO.MemoryStream Made() {
            if (made == null) made = new System.IO.MemoryStream(Make());
            return made;
        }

        /// <summary>All bytes of a source stream.</summary>
        protected static byte[] ReadAll(EngineStream source) {
            MemoryOutputStream all = new MemoryOutputStream();
            byte[] chunk = new byte[65536];
            int read;
            while ((read = source.k(chunk, 0, chunk.Length)) > 0) all.Q(chunk, 0, read);
            return all.x();
        }

        public override int EQ() { return (int)(Made().Length - Made().Position); }

        public override int Ep() { return Made().ReadByte(); }

        public override int k(byte[] d, int a, int l) {
            int count = Made().Read(d, a, l);
            return count == 0 && l > 0 ? -1 : count;
        }

        public override void EV() { }
    }
}
