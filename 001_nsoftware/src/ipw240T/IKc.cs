using System;
using System.IO;
using System.Linq;
using System.Text;
namespace ipw240T {
    //' Used to output a Zip archive to any stream.
    internal sealed class IKc:IMN,IMo {
        //' Encrypted header written before the data of a traditionally encrypted entry.
        internal byte[] F;
        //' Determines if the Zip archive is in Zip64 format
        private bool zip64=false;
        //' Comment to attach to the Zip archive.
        private string archiveComment="";
        //' Digest calculator for jar encryption. Null otherwise.
        private Icc digest=null;
        //' Current entry being written. Is null if none.
        private IKR currentEntry=null;
        //' Zip entries that have been successfully written so far. Null once the archive is finished.
        private IEE writtenEntries=new IEE();
        //' Crc for the current entry being written.
        private IIX entryCrc=new IIX();
        //' Number of uncompressed bytes written for the current entry
        internal long n=0;
        //' Current offset in the output stream
        internal long b=0;
        //' Encoding for text fields
        internal string S="";

        //' Constructor
        public IKc(IKE stream,IMb owner,string encoding):base(stream,owner) {
            this.S=encoding;
            if(owner is IMj)
                ((IMj)owner).cP(this);
        }
        //' Adds entries that are already in the archive to the entries
        //' written to the central directory.
        public void C(IKR[] entries) {
            for(int i=0;i<entries.Length;i++) {
                writtenEntries.Add(entries[i]);
            }
        }
        //' Sets the current offset in the output stream.
        public void N(long position) {
            
            this.b=position;
        }
        //' Sets the comment to attach to the Zip archive.
        public void o(string comment) {
            archiveComment=comment;
        }
        //' Sets whether the Zip archive is written in Zip64 format.
        public void V(bool value) {
            zip64=value;
        }
        //' Sets up traditional encryption for an entry and builds its encrypted 12 byte header.
        private void InitEncryptionHeader(byte[] password,long crc,int time,bool useTime) {
            this.X=new IKX(password);
            // The 12 bytes are filled by vX.J first. The last one or two bytes are then
            // overwritten with check bytes before encryption.
            F=new byte[12];
            vX.J(F,0,F.Length);
            if(useTime) {
                // Only the high byte of the time value is used as the check byte.
                F[11]=(byte)(time>>8);
            }
            else {
                // Without the time option, the top two bytes of the crc become the check bytes.
                // For example, crc 0x12345678 gives 0x34 and 0x12.
                F[10]=(byte)(crc>>16);
                F[11]=(byte)(crc>>24);
            }
            for(int i=0;i<12;i++) {
                // Each plain byte updates the key state only after its keystream byte has been
                // taken, so the order of these three statements must stay as it is.
                byte workByte=(byte)(F[i]^this.X.o());
                this.X.E(F[i]);
                F[i]=workByte;
            }
        }
        
        //' Gets the general purpose bit flags for the specified entry.
        private int GetFlags(IKR entry) {
            // An explicit flag value on the entry overrides the computed one. A value of -1 means
            // none is set.
            if(entry.ec()!= -1) {
                return entry.ec();
            }
            else {
                int toreturn=0;
                if(entry.V())
                    toreturn|=1;
                // Bit 8 is set when the output stream reports eM(). It flags that a data
                // descriptor follows.
                if(lwv.eM())
                    toreturn|=8;
                // Bit 2048 is set when the encoding is UTF-8, in either spelling and in any case.
                if(!IKq.CV(S)&&(S.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF8")||
                                S.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF-8")))
                    toreturn |= 2048;
                // For entry methods 8 and 9, the entry level from U() sets bits 1 and 2. Levels 1,
                // 2 and 6 give the flag values 6, 4 and 2.
                if((entry.S()==8)||(entry.S()==9)) {
                    if(entry.U()==1)
                        toreturn|=6;
                    else if(entry.U()==2)
                        toreturn|=4;
                    else if(entry.U()==6)
                        toreturn|=2;
                }
                return toreturn;
            }
        }
        //' Marks a restore point on the output stream, if it supports one.
        public void i() {
            if(lwv is IKM) {
                ((IKM)lwv).cO("restore");
            }
        }
        //' Returns the output stream to the marked restore point and finishes the archive.
        public async System.Threading.Tasks.Task h() {
            currentEntry=null;
            if(lwv is IKM) {
                // If the stream cannot return to the restore mark, nothing is written and an error
                // is raised.
                if(!((IKM)lwv).cn("restore")) {
                    throw new IKZ(199,"Unable to restore file.");
                }
                ((IKM)lwv).o();
                await es();
            }
            else {
                throw new IKZ(199,"No restore point marked.");
            }
        }
        //' Begins a new entry: finishes the current entry, if any, and writes the local file header.
        public void A(IKR entry) {
            if(writtenEntries==null) {
                throw new IKZ(199, "Cannot put another zip entry -- stream was finished.");
            }
            // The original mode is kept here because the S setter below may replace mode 0. The
            // later writing paths use this saved value.
            int entryMode=entry.S();
            if(entryMode==0) {
                entry.S(entry.r());
            }
            //Finish the current entry.
            if(currentEntry!=null) {
                U();
            }
            // The header offset must be recorded before any header bytes move b. The central
            // directory uses it as the local header offset.
            entry.im(this.b); //the local header starts at the current offset

            entry.N(entryMode);
            ((IMN)this).V(67324752);
            //write the signature
            this.E(entry.er()); //write the version needed to extract

            this.E(GetFlags(entry));
            //write the general purpose flags
            this.E(entry.F());
            //write the compression method
            ((IMN)this).V(entry.eV()); //modification time and date
            // This marks the crc and size slots so y/p can return and fill them once the data is
            // written.
            lwv.cO("descriptor"); //mark the position of the crc and sizes

            ((IMN)this).V(0);
            //crc
            ((IMN)this).V(0);
            //compressed size
            ((IMN)this).V(0);
            //uncompressed size
            byte[] nameBytes=Encode(entry.p());
            //encode the file name
            if(entry.A()) {
                // This runs before eH() is read, because the length written below must match the
                // extra data that is actually written.
                entry.el();
            }
            int leDataLength=entry.eH().Length;
            // The 20 bytes are a 2 byte id, a 2 byte size and two 8 byte sizes. Those sizes are
            // filled in later by y/p.
            int zip64Elen=entry.w()?20:0; //header id(2) + data size(2) + data(16)
            this.E(nameBytes.Length); //name length
            this.E(leDataLength+zip64Elen); //extra field length
            lwv.kW(nameBytes,0,nameBytes.Length); //put the file name
            if(entry.w()) {
                lwv.cO("zip64header");
                ((IMN)this).V(0);
                ((IMN)this).b(0);
                //Uncompressed Size
                ((IMN)this).b(0);
                //Compressed Size
            }
            lwv.kW(entry.eH(),0,leDataLength); //put any extra data

            // The byte count and crc are reset only after the previous entry is finished, so they
            // cover only the new entry's data.
            n=0;
            //reset file written byte counter
            currentEntry=entry;
            entryCrc.h();
            //Prepare for writing
            if(entryMode==8||entryMode==98||entryMode==12) {
                lwu.eR();
            }
            if(entry.V()) {
                if(entry.A()) {
                    // One digest is shared by every jar-style entry in the archive.
                    if(digest==null) {
                        //Setup the digest calculator
                        digest=new Icc();
                        digest.ct(!entry.eU());
                    }
                    if(entry.eY()!=null&&entry.eY().Length!=0) { //if not null and not empty
                        digest.j=entry.eY();
                        digest.ct(true);
                    }
                    // Later data writes go through the encrypting wrapper. U/o take the wrapper
                    // off again when the entry is finished.
                    lwv=new IKw(lwv,entry.eS(),entry.eF(),digest);
                    X=null;
                }
                else {
                    //Set up traditional encryption and write its header
                    InitEncryptionHeader(entry.eF(),entry.m(),entry.eV(),entry.x());
                    // The encryption header is written right after the local header, ahead of any
                    // entry data.
                    lwv.kW(F,0,F.Length);
                }
            }
            else {
                X=null;
            }
        }
        //' Asynchronously begins a new entry: finishes the current entry, if any, and writes the local file header.
        public async System.Threading.Tasks.Task K(IKR entry) {
            if(writtenEntries==null) {
                throw new IKZ(199,"Cannot put another zip entry -- stream was finished.");
            }
            int entryMode=entry.S();
            if(entryMode==0) {
                entry.S(entry.r());
            }
            //Finish the current entry.
            if(currentEntry!=null) {
                await o();
            }
            entry.im(this.b); //the local header starts at the current offset
            entry.N(entryMode);
            ((IMN)this).V(67324752);
            //write the signature
            this.E(entry.er()); //write the version needed to extract
            this.E(GetFlags(entry));
            //write the general purpose flags
            this.E(entry.F());
            //write the compression method
            ((IMN)this).V(entry.eV()); //modification time and date
            lwv.cO("descriptor"); //mark the position of the crc and sizes

            ((IMN)this).V(0);
            //crc
            ((IMN)this).V(0);
            //compressed size
            ((IMN)this).V(0);
            //uncompressed size
            byte[] nameBytes=Encode(entry.p());
            //encode the file name
            if(entry.A()) {
                entry.el();
            }
            int leDataLength=entry.eH().Length;
            int zip64Elen=entry.w()?20:0; //header id(2) + data size(2) + data(16)
            this.E(nameBytes.Length); //name length
            this.E(leDataLength+zip64Elen); //extra field length
            await lwv.kt(nameBytes,0,nameBytes.Length); //put the file name
            if(entry.w()) {
                lwv.cO("zip64header");
                ((IMN)this).V(0);
                ((IMN)this).b(0);
                //Uncompressed Size
                ((IMN)this).b(0);
                //Compressed Size
            }
            await lwv.kt(entry.eH(),0,leDataLength); //put any extra data

            n=0;
            //reset file written byte counter
            currentEntry=entry;
            entryCrc.h();
            //Prepare for writing
            if(entryMode==8||entryMode==98||entryMode==12) {
                lwu.eR();
            }
            if(entry.V()) {
                if(entry.A()) {
                    if(digest==null) {
                        //Setup the digest calculator
                        digest=new Icc();
                        digest.ct(!entry.eU());
                    }
                    if(entry.eY()!=null&&entry.eY().Length!=0) { //if not null and not empty
                        digest.j=entry.eY();
                        digest.ct(true);
                    }
                    lwv=new IKw(lwv,entry.eS(),entry.eF(),digest);
                    X=null;
                }
                else {
                    //Set up traditional encryption and write its header
                    InitEncryptionHeader(entry.eF(),entry.m(),entry.eV(),entry.x());
                    await lwv.kt(F,0,F.Length);
                }
            }
            else {
                X=null;
            }
        }
        //' Concludes writing the current entry. Updates the entry's crc and sizes
        //' and then writes them to the stream.
        public void U() {
            if(currentEntry==null) {
                throw new IKZ(199,"current entry is null");
            }
            if(currentEntry.S()==8||currentEntry.S()==98||currentEntry.S()==12) {
                //Flush the compressed output.
                base.eI();
            }
            // For entry modes 8, 98 and 12 the stored length is what the compressor produced. For
            // any other mode it equals the count of bytes passed in.
            long archLength=(currentEntry.S()==8||currentEntry.S()==98||currentEntry.S()==12)?lwu.w():n;
            if(currentEntry.eF().Length!=0&&currentEntry.V()) {
                if(!currentEntry.A()) {
                    if(currentEntry.x()) {
                        currentEntry.m(entryCrc.BB());
                    }
                    // The 12 byte encryption header sits before the data, so it counts toward the
                    // compressed size.
                    archLength+=F.Length;
                }
                else {
                    IKw enccharStream=(IKw)lwv;
                    lwv=enccharStream.p();
                    // The bytes added by the jar-style stream are counted in the compressed size.
                    // The stream is unwrapped before the crc and sizes are written, so those go to
                    // the raw output.
                    archLength+=enccharStream.w();
                    // A jar-style encrypted entry always records a crc of zero.
                    currentEntry.m(0);
                    enccharStream=null;
                }
            }
            else {
                currentEntry.m(entryCrc.BB());
            }
            //Update the entry and the stream offset
            currentEntry.h(n);
            currentEntry.S(archLength);
            this.b+=archLength;
            // The header length is added after the data length. The local header is 30 fixed bytes
            // plus the name, the extra data and a 20 byte Zip64 field when the entry has one. For
            // example, a 10 byte name with no extra data adds 40 bytes.
            this.b+=30+Encode(currentEntry.p()).Length+currentEntry.eH().Length+(currentEntry.w()?20:0);
            // This must run before the entry is added to writtenEntries, because it reads the
            // sizes that were just set on currentEntry.
            y();
            writtenEntries.Add(currentEntry);
            //add the complete entry to the list
            currentEntry=null;
        }
        //' Asynchronously concludes writing the current entry. Updates the entry's crc and sizes
        //' and then writes them to the stream.
        public async System.Threading.Tasks.Task o() {
            if(currentEntry==null) {
                throw new IKZ(199,"current entry is null");
            }
            if(currentEntry.S()==8||currentEntry.S()==98||currentEntry.S()==12) {
                //Flush the compressed output.
                await base.es();
            }
            long archLength=(currentEntry.S()==8||currentEntry.S()==98||currentEntry.S()==12)?lwu.w():n;
            if(currentEntry.eF().Length!=0&&currentEntry.V()) {
                if(!currentEntry.A()) {
                    if(currentEntry.x()) {
                        currentEntry.m(entryCrc.BB());
                    }
                    archLength+=F.Length;
                }
                else {
                    IKw enccharStream=(IKw)lwv;
                    lwv=await enccharStream.S();
                    archLength+=enccharStream.w();
                    currentEntry.m(0);
                    enccharStream=null;
                }
            }
            else {
                currentEntry.m(entryCrc.BB());
            }
            //Update the entry and the stream offset
            currentEntry.h(n);
            currentEntry.S(archLength);
            this.b+=archLength;
            this.b+=30+Encode(currentEntry.p()).Length+currentEntry.eH().Length+(currentEntry.w()?20:0);
            await p();
            writtenEntries.Add(currentEntry);
            //add the complete entry to the list
            currentEntry=null;
        }
        //' Writes the crc and sizes of the current entry, either as a data descriptor
        //' or into its local header.
        public void y() {
            // A return of false means the stream could not go back to the "descriptor" mark. In
            // that case the crc and sizes are appended as a data descriptor.
            bool usedataDesc=!currentEntry.x()&&lwv.cn("descriptor");
            long archLength=currentEntry.l();
            n=currentEntry.r();
            // An entry for which x() is true always gets a trailing descriptor, even when the
            // header could be patched.
            if(currentEntry.x()||!usedataDesc) {
                ((IMN)this).V(134695760);
                //data descriptor signature
                ((IMN)this).V((int)currentEntry.m());
                //That is the crc
                if(zip64) {
                    //Sizes need to be longs
                    ((IMN)this).b(archLength);
                    ((IMN)this).b(n);
                }
                else {
                    ((IMN)this).V((int)archLength);
                    //that is the compressed length
                    ((IMN)this).V((int)n);
                    //that is the original length
                }
                // The descriptor is 16 bytes, made of the signature, crc and two 4 byte sizes.
                // Zip64 sizes are 8 bytes each, which adds 8 more bytes.
                this.b+=16;
                //That is our length
                if(zip64) {
                    this.b+=8;
                }
                lwv.eG();
                // The descriptor length is stored on the entry.
                currentEntry.ik(zip64?24:16);
            }else if(usedataDesc) {
                ((IMN)this).V((int)currentEntry.m()); //that is the crc
                if(!currentEntry.w()) {
                    ((IMN)this).V((int)archLength);
                    ((IMN)this).V((int)n);
                }
                else {
                    //The sizes go into the Zip64 extra field
                    ((IMN)this).V(-1);
                    ((IMN)this).V(-1);
                    // This runs before seeking to "zip64header" so the sizes are placed in the
                    // extra field that was reserved when the header was written.
                    lwv.eL();
                    lwv.cn("zip64header");
                    this.E(1);
                    //Zip64 extra field id
                    this.E(16);
                    //data size
                    ((IMN)this).b(n);
                    ((IMN)this).b(archLength);
                }
                // The offset b already counts the header slots, so patching them adds nothing to
                // it.
                lwv.eL();
            }
        }
        //' Asynchronously writes the crc and sizes of the current entry, either as a data descriptor
        //' or into its local header.
        public async System.Threading.Tasks.Task p() {
            bool usedataDesc=!currentEntry.x()&&lwv.cn("descriptor");
            long archLength=currentEntry.l();
            n=currentEntry.r();
            if(currentEntry.x()||!usedataDesc) {
                ((IMN)this).V(134695760);
                //data descriptor signature
                ((IMN)this).V((int)currentEntry.m());
                //That is the crc
                if(zip64) {
                    //Sizes need to be longs
                    ((IMN)this).b(archLength);
                    ((IMN)this).b(n);
                }
                else {
                    ((IMN)this).V((int)archLength);
                    //that is the compressed length
                    ((IMN)this).V((int)n);
                    //that is the original length
                }
                this.b+=16;
                //That is our length
                if(zip64) {
                    this.b+=8;
                }
                await lwv.eH();
                currentEntry.ik(zip64?24:16);
            }else if(usedataDesc) {
                ((IMN)this).V((int)currentEntry.m()); //that is the crc
                if(!currentEntry.w()) {
                    ((IMN)this).V((int)archLength);
                    ((IMN)this).V((int)n);
                }
                else {
                    //The sizes go into the Zip64 extra field
                    ((IMN)this).V(-1);
                    ((IMN)this).V(-1);
                    lwv.eL();
                    lwv.cn("zip64header");
                    this.E(1);
                    //Zip64 extra field id
                    this.E(16);
                    //data size
                    ((IMN)this).b(n);
                    ((IMN)this).b(archLength);
                }
                lwv.eL();
            }
        }
        //' Writes entry data to the stream
        public override void sQ(byte[] buffer,int offset,int count) {
            if(currentEntry==null) {
                throw new IKZ(199,"current entry is null");
            }
            // The crc is computed on the plain data before in-place encryption changes the buffer.
            // It is skipped for password entries that do not use the time option.
            if(currentEntry.eF().Length==0||currentEntry.x()) {
                entryCrc.tG(buffer,offset,count);
            }
            if(currentEntry.S()==0) {
                //Stored data is written directly
                if(currentEntry.g()) {
                    //Encrypt the data in place
                    for(int i=offset;i<offset+count;i++) {
                        // Stored encrypted data is encrypted in the caller's buffer, so the
                        // caller's bytes are changed.
                        byte workByte=(byte)(buffer[i]^X.o());
                        X.E(buffer[i]);
                        buffer[i]=workByte;
                    }
                }
                lwv.kW(buffer,offset,count);
            }
            else if(currentEntry.S()==12) {
                // Mode 12 data goes in chunks of at most 1000 bytes, each followed by a flush of
                // the compressor.
                WriteBlocks(buffer,offset,count); //write it out in blocks of 1000 bytes
            }
            else {
                base.sQ(buffer,offset,count);
            }
            // n counts the uncompressed input bytes. U and o store it as the entry's uncompressed
            // size.
            n+=count;
        }
        //' Asynchronously writes entry data to the stream
        public override async System.Threading.Tasks.Task sX(byte[] buffer,int offset,int count) {
            if(currentEntry==null) {
                throw new IKZ(199,"current entry is null");
            }
            if(currentEntry.eF().Length==0||currentEntry.x()) {
                entryCrc.tG(buffer,offset,count);
            }
            if(currentEntry.S()==0) {
                //Stored data is written directly
                if(currentEntry.g()) {
                    //Encrypt the data in place
                    int i;
                    for(i=offset;i<offset+count;i++) {
                        byte workByte=(byte)(buffer[i]^X.o());
                        X.E(buffer[i]);
                        buffer[i]=workByte;
                    }
                }
                await lwv.kt(buffer,offset,count);
            }
            else if(currentEntry.S()==12) {
                await WriteBlocksAsync(buffer,offset,count); //write it out in blocks of 1000 bytes
            }
            else {
                await base.sX(buffer,offset,count);
            }
            n+=count;
        }
        //' Writes in blocks of 1000 bytes
        private void WriteBlocks(byte[] buffer,int offset,int count) {
            while(count>0) {
                int len=count<1000?count:1000;
                lwu.S(buffer,offset,len);
                lwu.sn(null,0,0);
                offset+=len;
                count-=len;
            }
        }
        //' Asynchronously writes in blocks of 1000 bytes
        private async System.Threading.Tasks.Task WriteBlocksAsync(byte[] buffer,int offset,int count) {
            while(count>0) {
                int len=count<1000?count:1000;
                lwu.S(buffer,offset,len);
                await lwu.sf(null,0,0);
                offset+=len;
                count-=len;
            }
        }
        //' Writes data, ignoring any error
        public void sa(byte[] buffer,int offset,int count) {
            try { 
                // Any exception from this write is ignored, so a failure here leaves no trace.
                d(buffer,count);
            }
            catch(Exception) { 
            }
        }
        //' Encodes text in the archive's encoding
        private byte[] Encode(string text) {
            try { 
                // When no encoding is set, IKq.Vi is used. An encoding that fails becomes an
                // IOException.
                if(S.Equals("")) { 
                    return IKq.Vi(text);
                }
                return IKq.PP(text,S);
            }
            catch(IKZ) { 
                throw new IOException("Invalid encoding "+S+".");
            }
        }
        private void CheckZip64(IKR entry) {
            // A size or offset above 0xFFFFFFFE needs both the entry and the archive to be in
            // Zip64 format, or else an error is raised.
            if(!entry.w())
                throw new IOException("Expected to be writing Zip64 format archive.");
            if(!zip64)
                throw new IOException("Expected to be writing Zip64 format archive.");
        }
        //' Writes the Zip64 end of central directory record and Zip64 end of
        //' central directory locator records
        // Input: count - Number of entries in the central directory.
        //        dirSize - Number of bytes taken up by the central directory.
        public void d(int count,int dirSize) {
            //END OF CENTRAL DIR RECORD
            ((IMN)this).V(101075792);
            //ZIP64 signature
            ((IMN)this).b(44); //Size of the END record.
            // Version 45 is the first version that supports Zip64.
            this.E(45);
            //Version made by
            this.E(45);
            //Version needed to extract
            ((IMN)this).b(0); //Disk numbers
            ((IMN)this).b(count); //Number of central directory entries on disk
            ((IMN)this).b(count); //Total number of central directory entries
            ((IMN)this).b(dirSize); //Size of the central directory
            ((IMN)this).b(this.b); //Offset of the central directory
            //END OF CENTRAL DIR LOCATOR
            ((IMN)this).V(117853008);
            //ZIP64 locator signature
            ((IMN)this).V(0);
            //Disk with the end record
            ((IMN)this).b(this.b+dirSize); //Offset of the end record
            ((IMN)this).V(1); //Total number of disks
        }
        //' Writes the central directory and end of zip file data
        public override void eI() {
            if(writtenEntries==null) {
                //The archive was already finished.
                return;
            }
            // An entry that is still open is finished first so that it appears in the central
            // directory.
            if(currentEntry!=null) {
                U();
            }
            byte[] comment=Encode(archiveComment);
            int dirSize=0;
            for(int i=0;i<writtenEntries.Count;i++) {
                //CENTRAL DIR RECORD
                IKR entry=(IKR)writtenEntries[i];
                int j=0;
                int compressionMethod=entry.F();
                ((IMN)this).V(33639248);
                //Central File Header Signature
                this.E(entry.er());
                //Version made by
                this.E(entry.er());
                //Version Needed to extract
                this.E(GetFlags(entry));
                //General purpose flags
                this.E((short)compressionMethod);
                //Compression method
                ((IMN)this).V(entry.eV());
                //Modification time and date
                ((IMN)this).V((int)entry.m());
                //CRC-32
                long archLength=entry.l();
                // 0xFFFFFFFE is the largest size written as 32 bits. Anything larger is written as
                // 0xFFFFFFFF, and the real value goes in the Zip64 extra field.
                if(archLength>4294967294L) {
                    CheckZip64(entry);
                    ((IMN)this).V(-1);
                    //Invalid CompressedSize32
                    j+=8; //indicates need for ZIP64 central dir extra value for compressed file size
                }
                else
                    ((IMN)this).V((int)archLength);
                long streamPos=entry.r();
                if(streamPos>4294967294L) {
                    CheckZip64(entry);
                    ((IMN)this).V(-1);
                    //Invalid UncompressedSize32
                    j+=8; //indicates need for ZIP64 central dir extra value for uncompressed file size
                }
                else
                    ((IMN)this).V((int)streamPos);
                long extraBlockSize=entry.eb();
                if(extraBlockSize>4294967294L) {
                    CheckZip64(entry);
                    j+=8; //indicates need for ZIP64 central dir extra value for local header offset
                }
                // j counts 8 bytes for each value that overflows, plus a 4 byte field header. For
                // example, two overflows give j=20, which is a data size of 16.
                if(j>0) {
                    j+=4; //add the header and data size portions of extra value
                }
                byte[] fileName=Encode(entry.p());
                this.E(fileName.Length);
                //File name length
                byte[] localExtra=entry.eH();
                this.E(localExtra.Length+j);
                //Extra field length
                byte[] commentBytes=Encode(entry.ex());
                this.E(commentBytes.Length);
                //File comment length
                this.E(0);
                //Disk Num Start
                this.E(entry.em()?1:0);
                //Internal attributes
                if(entry.p().EndsWith("/",System.StringComparison.Ordinal)&&(entry.en()&16)==0) {
                    //If it is a directory, be sure the directory bit is on
                    throw new IOException("Mismatch in directory attribute.");
                }
                ((IMN)this).V(entry.en());
                //External attributes
                if(extraBlockSize>4294967294L) {
                    //write an invalid value
                    ((IMN)this).V(-1);
                }
                else {
                    ((IMN)this).V((int)extraBlockSize);
                }
                //Relative offset of local header
                lwv.kW(fileName,0,fileName.Length);
                if(j>0) {
                    this.E(1); //Zip64 extra field id
                    this.E(j-4);
                    //data size
                    if(streamPos>4294967294L)
                        ((IMN)this).b(streamPos);
                    if(archLength>4294967294L)
                        ((IMN)this).b(archLength);
                    if(extraBlockSize>4294967294L)
                        ((IMN)this).b(extraBlockSize);
                }
                lwv.kW(localExtra,0,localExtra.Length);
                lwv.kW(commentBytes,0,commentBytes.Length);
                // Each central record is 46 fixed bytes plus its variable parts. dirSize must
                // match what was written.
                dirSize+=46+fileName.Length+j+localExtra.Length+commentBytes.Length;
                entry=null;
                fileName=null;
                localExtra=null;
                commentBytes=null;
            }
            //END OF CENTRAL DIR RECORD
            if(zip64) {
                // The Zip64 records come before the classic end record.
                d(writtenEntries.Count,dirSize);
            }
            ((IMN)this).V(101010256);
            //Signature
            this.E(0);
            //Disk number
            this.E(0);
            //Disk num start
            int numit=writtenEntries.Count>=65534?-1:writtenEntries.Count;
            this.E((short)numit);
            //This disk num central entries
            this.E((short)numit);
            //Total entry
            ((IMN)this).V(dirSize);
            //central directory size
            numit=this.b>4200000000L?-1:(int)this.b;
            ((IMN)this).V(numit);
            //central directory offset
            this.E(comment.Length);
            lwv.kW(comment,0,comment.Length);
            lwv.eG();
            // Setting this to null marks the archive as finished. Later calls to finish return at
            // once, and A/K raise an error.
            writtenEntries=null;
        }
        //' Asynchronously writes the central directory and end of zip file data
        public override async System.Threading.Tasks.Task es() {
            if(writtenEntries==null) {
                //The archive was already finished.
                return;
            }
            if(currentEntry!=null) {
                await o();
            }
            byte[] comment=Encode(archiveComment);
            int dirSize=0;
            for(int i=0;i<writtenEntries.Count;i++) {
                //CENTRAL DIR RECORD
                IKR entry=(IKR)writtenEntries[i];
                int j=0;
                int compressionMethod=entry.F();
                ((IMN)this).V(33639248);
                //Central File Header Signature
                this.E(entry.er());
                //Version made by
                this.E(entry.er());
                //Version Needed to extract
                this.E(GetFlags(entry));
                //General purpose flags
                this.E((short)compressionMethod);
                //Compression method
                ((IMN)this).V(entry.eV());
                //Modification time and date
                ((IMN)this).V((int)entry.m());
                //CRC-32
                long archLength=entry.l();
                if(archLength>4294967294L) {
                    CheckZip64(entry);
                    ((IMN)this).V(-1);
                    //Invalid CompressedSize32
                    j+=8; //indicates need for ZIP64 central dir extra value for compressed file size
                }
                else
                    ((IMN)this).V((int)archLength);
                long streamPos=entry.r();
                if(streamPos>4294967294L) {
                    CheckZip64(entry);
                    ((IMN)this).V(-1);
                    //Invalid UncompressedSize32
                    j+=8; //indicates need for ZIP64 central dir extra value for uncompressed file size
                }
                else
                    ((IMN)this).V((int)streamPos);
                long extraBlockSize=entry.eb();
                if(extraBlockSize>4294967294L) {
                    CheckZip64(entry);
                    j+=8; //indicates need for ZIP64 central dir extra value for local header offset
                }
                if(j>0) {
                    j+=4; //add the header and data size portions of extra value
                }
                byte[] fileName=Encode(entry.p());
                this.E(fileName.Length);
                //File name length
                byte[] localExtra=entry.eH();
                this.E(localExtra.Length+j);
                //Extra field length
                byte[] commentBytes=Encode(entry.ex());
                this.E(commentBytes.Length);
                //File comment length
                this.E(0);
                //Disk Num Start
                this.E(entry.em()?1:0);
                //Internal attributes
                if(entry.p().EndsWith("/",System.StringComparison.Ordinal)&&(entry.en()&16)==0) {
                    //If it is a directory, be sure the directory bit is on
                    throw new IOException("Mismatch in directory attribute.");
                }
                ((IMN)this).V(entry.en());
                //External attributes
                if(extraBlockSize>4294967294L) {
                    //write an invalid value
                    ((IMN)this).V(-1);
                }
                else {
                    ((IMN)this).V((int)extraBlockSize);
                }
                //Relative offset of local header
                await lwv.kt(fileName,0,fileName.Length);
                if(j>0) {
                    this.E(1); //Zip64 extra field id
                    this.E(j-4);
                    //data size
                    if(streamPos>4294967294L)
                        ((IMN)this).b(streamPos);
                    if(archLength>4294967294L)
                        ((IMN)this).b(archLength);
                    if(extraBlockSize>4294967294L)
                        ((IMN)this).b(extraBlockSize);
                }
                await lwv.kt(localExtra,0,localExtra.Length);
                await lwv.kt(commentBytes,0,commentBytes.Length);
                dirSize+=46+fileName.Length+j+localExtra.Length+commentBytes.Length;
                entry=null;
                fileName=null;
                localExtra=null;
                commentBytes=null;
            }
            //END OF CENTRAL DIR RECORD
            if(zip64) {
                d(writtenEntries.Count,dirSize);
            }
            ((IMN)this).V(101010256);
            //Signature
            this.E(0);
            //Disk number
            this.E(0);
            //Disk num start
            int numit=writtenEntries.Count>=65534?-1:writtenEntries.Count;
            this.E((short)numit);
            //This disk num central entries
            this.E((short)numit);
            //Total entry
            ((IMN)this).V(dirSize);
            //central directory size
            numit=this.b>4200000000L?-1:(int)this.b;
            ((IMN)this).V(numit);
            //central directory offset
            this.E(comment.Length);
            await lwv.kt(comment,0,comment.Length);
            await lwv.eH();
            writtenEntries=null;
        }
        //' Asynchronously finishes the archive; the output stream is ended in any case.
        public override async System.Threading.Tasks.Task ek() {
            try {
                await es();
            }
            finally {
                // The stream is ended even if finishing the archive throws.
                lwv.eu();
            }
        }
    }
}
