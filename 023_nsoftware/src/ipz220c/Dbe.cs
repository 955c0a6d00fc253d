namespace ipz220c
{
    /// <summary>
    /// A subclass of DbG, supporting direct updating of archives.
    /// </summary>
    internal sealed class Dbe : DbG,DbL {
        internal Dbm G;
        internal static byte[] Iv;
        /// <summary>
        /// Used when updating an archive.
        /// </summary>
        internal DGS V=null;

        /// <summary>
        /// Construct a Zip object from the specified file.
        /// </summary>
        /// <param name="fileName">The file to operate upon.
        /// </param>
        /// <param name="tempProvider">The TempProvider.
        /// </param>
        /// <param name="encoding">The encoding of file names and comments.
        /// </param>
        /// <param name="owner">The component that receives error events.
        /// </param>
        public Dbe(string fileName,DDS tempProvider,string encoding, DON owner) : base (owner) 
        {
            this.v = fileName;
            this.elt = encoding;
            DGO file = new DGO(fileName);
            if (!file.n()) throw(new System.IO.IOException("File "+fileName+" does not exist or has been deleted."));
            // Opened for read and write so entries can be appended in place.
            X = new DkS(fileName, "rw");
            try 
            {
                V = this.X.H();
                this.G = new Dbm(this.V,tempProvider,encoding);
                this.H();
                this.G.ME( this.elq );
                // The writer is given the parsed entries and Zip64 state so the rewritten
                // directory keeps the existing entries.
                this.G.o( this.elr );
            } 
            catch(Zy ex) 
            {
                // Errors while closing are ignored so the original error is the one rethrown.
                try { X.d(); } catch(System.Exception) {}
                throw(ex);
            }
        }

        /// <summary>
        /// Indicate whether Zip64 records are to be written.
        /// </summary>
        public void ME(bool zip64) {
            this.G.ME(zip64);
        }

        public void Mw(bool value) {
            this.G.Mw(value);
        }

        /// <summary>
        /// Close the zip file.
        /// </summary>
        public override void Yb() {
            base.Yb();
            this.G.Yb();
        }

        /// <summary>
        /// Write the local headers out.
        /// </summary>
        /// <param name="entry">The local header to copy.
        /// </param>
        public void MX(DbA entry) {
            // On the first write, output is placed where the old central directory began, so new
            // entries overwrite it. els is then cleared so this happens only once.
            if(this.els != 0L) {
                X.H(this.els);
                this.V.s(this.els);
                this.G.MK(this.els);
                this.G.y();
                this.els = 0L;
            }
            this.G.MX(entry);
        }

        /// <summary>
        /// Close the current file.
        /// </summary>
        public void Q() {
            this.G.d();
        }

        /// <summary>
        /// Write data to the current file.
        /// </summary>
        public void Iq(byte[] buffer,int offset,int count) {
            this.G.Iq(buffer,offset,count);
        }

        public void YD(int value)
        {
            this.G.YD(value);
        }

        public void Ma(int value)
        {
            this.G.Ma(value);
        }

        public void MZ()
        {
            this.G.MZ();
        }

        public void jO()
        {
            this.G.jO();
        }

        /// <summary>
        /// Set the comment of the archive to be written out.
        /// </summary>
        public void Mc(string comment)
        {
            this.G.Mc(comment);
        }

        /// <summary>
        /// Marks where the central directory is located.
        /// </summary>
        public void MK(long offset)
        {
            this.G.MK(offset);
        }
    }
}
