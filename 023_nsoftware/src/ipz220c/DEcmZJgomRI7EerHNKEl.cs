/*
 * Decodes a bzip2 stream and provides an abstract base for archive components that select, filter
 * and extract entries. DVH reads bits from its input most significant first and checks the "BZh"
 * header and the block-size digit. For each block it reads the Huffman tables and undoes the run
 * and move-to-front coding into blockData. It then builds the inverse Burrows–Wheeler vector tt
 * and hands out bytes one at a time through a small state machine that expands four-byte runs and
 * feeds the block CRC. n() or k(bool) must run before YS or Iv return data; each finished block is
 * checked against its stored CRC and folded into the combined CRC, which is checked at the end
 * marker. DVw keeps entries in V, include flags in ebu and an excluded-attribute mask, matches
 * paths against '|' separated patterns, walks folders to add files and drives extraction entry by
 * entry while honouring the cancel flag Y.
 */
using System;

namespace ipz220c
{
    /// <summary>
    /// Pull-style decoder: each YS call returns the byte prepared by the previous step and then
    /// prepares the next one, so the whole decoded block stays in memory between calls.
    /// </summary>
    internal sealed class DVH 
	: DGm, DOG
	{
        /// <summary>
        /// Index of the last written slot of blockData; it is -1 at the start of each block, so the
        /// first write lands at 0, and SetupBlock walks 0..lastIndex.
        /// </summary>
        private int lastIndex;
        /// <summary>
        /// Row of the original data in the sorted block, read as 24 bits; SetupBlock starts the
        /// inverse transform at tt[originalPointer].
        /// </summary>
        private int originalPointer;
        /// <summary>
        /// The header digit, '1'..'9' as a number; a block may hold fewer than DVf.i times this
        /// many bytes.
        /// </summary>
        private int blockSize100k;
        private bool blockRandomised;
        /// <summary>
        /// Unconsumed bits sit in the low bitsLive bits of bitBuffer. Older bits fall off the top
        /// as bytes are shifted in, and reads mask out only the live bits.
        /// </summary>
        private int bitBuffer;
        private int bitsLive;
        /// <summary>
        /// Number of distinct byte values in the current block, as set by MakeMaps.
        /// </summary>
        private int usedCount;
        /// <summary>
        /// Inverse transform vector: for each position it gives the next position to visit.
        /// SetBlockSize allocates it together with blockData.
        /// </summary>
        private int[] tt;
        private char[] blockData;
        private DGm input;
        private DVm crc = new DVm();
        /// <summary>
        /// The stored values come from the stream and the computed ones from crc. The combined pair
        /// is compared only at the end-of-stream marker.
        /// </summary>
        private int storedBlockCrc;
        private int storedCombinedCrc;
        private int computedBlockCrc;
        private int computedCombinedCrc;
        /// <summary>
        /// Output state shared by the Setup steps. ebp counts block positions consumed, ebq and ebr
        /// hold the previous and current output byte, and U counts equal bytes in a row. a is the
        /// current tt position, ebt is a repeat count read after four equal bytes, and h counts how
        /// many of those repeats have been emitted. X only serves as a loop index in SetupBlock.
        /// </summary>
        internal int ebp;
        internal int U;
        internal int ebq;
        internal int ebr;
        internal int X;
        internal int a;
        internal int h;
        internal char ebt;
        /// <summary>
        /// inUse marks the byte values present in the block; seqToUnseq maps a dense index back to
        /// its byte value, and unseqToSeq maps the other way.
        /// </summary>
        private bool[] inUse = new bool[256];
        private char[] seqToUnseq = new char[256];
        private char[] unseqToSeq = new char[256];
        /// <summary>
        /// Holds one selector per group of DVf.G symbols, naming which Huffman table decodes that
        /// group. selectorMtf holds the selectors before move-to-front is undone.
        /// </summary>
        private char[] selectors = new char[DVf.A];
        private char[] selectorMtf = new char[DVf.A];
        /// <summary>
        /// Per-byte counts for the block, filled while decoding and used by SetupBlock to place
        /// each byte.
        /// </summary>
        private int[] counts = new int[256];
        /// <summary>
        /// One limit, base and permutation table per Huffman table, as built by CreateDecodeTables;
        /// minLengths holds the shortest code length of each table.
        /// </summary>
        private int[][] limits = new int[DVf.F][];
        private int[][] bases = new int[DVf.F][];
        private int[][] perms = new int[DVf.F][];
        private int[] minLengths = new int[DVf.F];
        private bool streamEnd = false;
        /// <summary>
        /// currentChar is the byte YS hands out next. currentState picks the Setup step that runs
        /// after it is handed out: 3 and 4 for randomised blocks, 6 and 7 for plain ones, and 1, 2
        /// and 5 run nothing.
        /// </summary>
        private int currentChar = -1;
        private int currentState = 1;
        /// <summary>
        /// When false, Yb leaves the input open; x(bool) sets it.
        /// </summary>
        private bool closeInput = true;
        /// <summary>
        /// Countdown and index into DVf.e for randomised blocks; K wraps back to 0 after 512
        /// entries.
        /// </summary>
        internal int ebs = 0;
        internal int K= 0;
        
        private long totalSize = 0;

        /// <summary>
        /// UnexpectedEnd, BlockOverrun, BadBlockHeader and CrcError all end here, so they surface
        /// as the same Zy with code 127; only the header check in k() uses a different code.
        /// </summary>
        private static void ThrowChecksumError()
        {
            throw new Zy(127, "The checksum is incorrect.");
        }

        private static void UnexpectedEnd()
        {
            ThrowChecksumError();
        }

        /// <summary>
        /// Gives the bytes marked in inUse dense indexes 0..usedCount-1 in ascending order.
        /// Example: with only 'A' and 'C' used, seqToUnseq starts 'A','C', unseqToSeq['C'] is 1 and
        /// usedCount is 2.
        /// </summary>
        private void MakeMaps()
        {
            usedCount = 0;

            for (int i = 0; i < 256; i++)
            {
                if (inUse[i])
                {
                    seqToUnseq[usedCount] = (char)i;
                    unseqToSeq[i] = (char)usedCount;
                    usedCount++;
                }
            }
        }

        public DVH(DGm source) : this(source, -1) { }

        public DVH(DGm source, long size)
            : base()
        {
            // All three table sets are sized DVf.Q, the same length as the code-length arrays in
            // ReceiveDecodingTables.
            for (int k = 0; k < DVf.F; k++) limits[k] = new int[DVf.Q];
            for (int k = 0; k < DVf.F; k++) bases[k] = new int[DVf.Q];
            for (int k = 0; k < DVf.F; k++) perms[k] = new int[DVf.Q];

            // Only attaches the source and clears the bit buffer; nothing is read until n() or
            // k(bool) runs.
            this.SetInput(source);

            // A size of -1 means unknown, so the value comes from source.Yp(), or 0 if that throws
            // IOException. totalSize feeds u() and YX().
            if (size == -1)
            {
                try
                {
                    totalSize = source.Yp();
                }
                catch (System.IO.IOException)
                {
                    totalSize = 0;
                }
            }
            else
            {
                totalSize = size;
            }
        }

        /// <summary>
        /// Fills buffer from offset one byte at a time through YS. The return value is the number
        /// of bytes written; it is below count only when the stream ends, and 0 if the stream had
        /// already ended.
        /// </summary>
        public override int Iv(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                int value = YS();

                if (value == -1) return i;

                buffer[i + offset] = (byte)value;
            }

            return count;
        }

        /// <summary>
        /// Hands out currentChar and then advances the state machine so the next call has its byte
        /// ready. Returns -1 once streamEnd is set; before n() runs, currentChar is still -1, so
        /// reads return -1 then too.
        /// </summary>
        public override int YS()
        {
            if (streamEnd)
            {
                return -1;
            }
            else
            {
                // Captured before the switch because the Setup steps overwrite currentChar with
                // the following byte and may move on to the next block.
                int result = currentChar;

                switch (currentState)
                {
                    case 1: { break; }
                    case 2: { break; }
                    case 3: { SetupRandPartB(); break; }
                    case 4: { SetupRandPartC(); break; }
                    case 5: { break; }
                    case 6: { SetupNoRandPartB(); break; }
                    case 7: { SetupNoRandPartC(); break; }
                }

                return result;
            }
        }

        /// <summary>
        /// Closes the input only when closeInput is set, then drops the reference so a second call
        /// does nothing. An IOException from closing is swallowed.
        /// </summary>
        public override void Yb()
        {
            try
            {
                if (input != null && closeInput)
                {
                    input.Yb();
                    input = null;
                }
            }
            catch (System.IO.IOException)
            {
                // ignore
            }
        }

        /// <summary>
        /// Resets the buffers and bit state, then requires the three bytes 'B', 'Z', 'h'; anything
        /// else throws Zy 104. It does not read the block-size digit.
        /// </summary>
        public void k()
        {
            this.blockData = null;
            tt = null;
            streamEnd = false;

            bitsLive = 0;
            bitBuffer = 0;

            char ch1 = ReadChar();
            char ch2 = ReadChar();
            char ch3 = ReadChar();

            if (ch1 != 'B' || ch2 != 'Z' || ch3 != 'h')
            {
                throw new Zy(104, "The BZIP2 header is invalid.");
            }
        }
        
        /// <summary>
        /// Passes the call through to the input's Yp, or returns 0 once Yb has dropped the input.
        /// </summary>
        public override int Yp()
        {
            if (input != null) return input.Yp(); else return 0;
        }
        
        public long u()
        {
            return totalSize;
        }
        
        /// <summary>
        /// True when Yp() is positive; any exception counts as false.
        /// </summary>
        public bool J()
        {
            try
            {
                return Yp() > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the stream header and prepares the first block for output.
        /// </summary>
        public void n()
        {
            k(true);
        }

        /// <summary>
        /// The order matters: the block-size digit is read first because it allocates blockData and
        /// tt, which ReadBlockHeader fills and SetupBlock walks. With readHeader false, the next
        /// byte of the input must be the block-size digit.
        /// </summary>
        public void k(bool readHeader)
        {
            this.blockData = null;
            tt = null;
            streamEnd = false;

            bitsLive = 0;
            bitBuffer = 0;

            if (readHeader) k();
            InitBlockSize();
            ReadBlockHeader();
            SetupBlock();
        }

        /// <summary>
        /// Returns totalSize minus the input's Yp(), or totalSize alone if Yp throws IOException.
        /// </summary>
        public long YX()
        {
            try
            {
                return totalSize - Yp();
            }
            catch (System.IO.IOException)
            {
                return totalSize;
            }
        }

        internal void x(bool value)
        {
            closeInput = value;
        }

        /// <summary>
        /// A digit outside '1'..'9' ends the stream instead of throwing. A valid digit allocates
        /// the block arrays and resets the combined CRC.
        /// </summary>
        private void InitBlockSize()
        {
            char blockSize = ReadChar();
            
            if (blockSize < '1' || blockSize > '9')
            {
                Cleanup();
                streamEnd = true;
            }
            else
            {
                SetBlockSize(blockSize - '0');
                computedCombinedCrc = 0;
            }
        }

        /// <summary>
        /// Reads the six-byte block signature. One fixed pattern marks the end of the stream and
        /// leads to the combined CRC check. The other starts a block, whose CRC, randomised flag
        /// and symbols are read here; any other bytes are rejected.
        /// </summary>
        private void ReadBlockHeader()
        {
            char ch1 = ReadChar();
            char ch2 = ReadChar();
            char ch3 = ReadChar();
            char ch4 = ReadChar();
            char ch5 = ReadChar();
            char ch6 = ReadChar();

            if (ch1 == 0x17 && ch2 == 'r' && ch3 == 'E' && ch4 == '8' && ch5 == 'P' && ch6 == 0x90)
            {
                this.Complete();
            }
            else if (ch1 != 0x31 || ch2 != 0x41 || ch3 != 0x59 || ch4 != 0x26 || ch5 != 0x53 || ch6 != 0x59)
            {
                BadBlockHeader();
                streamEnd = true;
            }
            else
            {
                // The 32-bit CRC stored for this block, compared in EndBlock after all its bytes
                // have been emitted.
                storedBlockCrc = ReadCrc();

                if (ReadBits(1) == 1)
                {
                    blockRandomised = true;
                }
                else
                {
                    blockRandomised = false;
                }

                try
                {
                    // An IOException while decoding symbols is reported with the same checksum
                    // error as a short stream.
                    DecodeMoveToFront();
                }
                catch (System.IO.IOException)
                {
                    UnexpectedEnd();
                }

                // The running CRC is reset only after decoding because it is fed with output
                // bytes, not compressed ones.
                crc.i();
                currentState = 1;
            }
        }

        /// <summary>
        /// Checks the block CRC, then folds it into the combined CRC by rotating left one bit and
        /// XORing. Example: a combined value of 0x80000001 rotates to 0x00000003 before the XOR.
        /// </summary>
        private void EndBlock()
        {
            computedBlockCrc = crc.Q();

            if(storedBlockCrc != computedBlockCrc)
            {
                CrcError();
            }

            computedCombinedCrc = (computedCombinedCrc << 1) | (int)((uint)computedCombinedCrc >> 31);
            computedCombinedCrc ^= computedBlockCrc;
        }

        /// <summary>
        /// Reads the stored combined CRC that follows the end marker and compares it with the value
        /// EndBlock has built.
        /// </summary>
        private void Complete()
        {
            storedCombinedCrc = ReadCrc();

            if(storedCombinedCrc != computedCombinedCrc)
            {
                CrcError();
            }

            Cleanup();
            streamEnd = true;
        }

        private static void BlockOverrun()
        {
            ThrowChecksumError();
        }

        private static void BadBlockHeader()
        {
            ThrowChecksumError();
        }

        private static void CrcError()
        {
            ThrowChecksumError();
        }

        private void Cleanup()
        {
            return;
        }

        /// <summary>
        /// Resets the bit buffer so no bits left over from an earlier source get used.
        /// </summary>
        private void SetInput(DGm source)
        {
            input = source;

            bitsLive = 0;
            bitBuffer = 0;

            return;
        }

        /// <summary>
        /// Returns the next count bits, most significant first. Bytes are shifted in until enough
        /// bits are live, and the result is the top count of the live bits. Example: with 3 bits
        /// live and count 5, one byte is added (11 live), the result is (bitBuffer &gt;&gt; 6)
        /// &amp; 31, and 6 bits stay live. End of input or an IOException throws.
        /// </summary>
        private int ReadBits(int count)
        {
            while (bitsLive < count)
            {
                int nextByte = 0;
                
                try
                {
                    nextByte = input.YS();
                }
                catch (System.IO.IOException)
                {
                    UnexpectedEnd();
                }

                if (nextByte == -1)
                {
                    UnexpectedEnd();
                }
                
                int value = nextByte;

                bitBuffer = (bitBuffer << 8) | (value & 0xFF);
                bitsLive += 8;
            }

            int result = (bitBuffer >> (bitsLive - count)) & ((1 << count) - 1);

            bitsLive -= count;
            
            return result;
        }

        private char ReadChar()
        {
            return (char)ReadBits(8);
        }

        /// <summary>
        /// Four bytes with the first one most significant; the result may be negative.
        /// </summary>
        private int ReadInt()
        {
            int result = 0;

            result = (result << 8) | ReadBits(8);
            result = (result << 8) | ReadBits(8);
            result = (result << 8) | ReadBits(8);
            result = (result << 8) | ReadBits(8);

            return result;
        }

        private int ReadValue(int count)
        {
            return ReadBits(count);
        }

        private int ReadCrc()
        {
            return this.ReadInt();
        }

        /// <summary>
        /// Builds canonical Huffman decode tables. perm lists symbols ordered by code length, then
        /// by value; limit[k] is the largest code of length k; baseTable[k] is adjusted so that the
        /// code minus baseTable[k] indexes perm. Example for lengths [1,2,2]: perm is [0,1,2],
        /// limit[1] is 0, limit[2] is 3 and baseTable[2] is 1. Code 0 gives symbol 0, and codes 10
        /// and 11 (2 and 3) give perm[1] and perm[2].
        /// </summary>
        private void CreateDecodeTables(int[] limit, int[] baseTable, int[] perm, char[] length, int minLen, int maxLen, int alphaSize)
        {
            int permIndex = 0;
            int k;
            int i;

            for (k = minLen; k <= maxLen; k++) {
                for (i = 0; i < alphaSize; i++) {
                    if (length[i] == k){
                        perm[permIndex] = i;
                        permIndex++;
                    }
                }
            }

            for (k = 0; k < DVf.h; k++){
                baseTable[k] = 0;
            }

            for (k = 0; k < alphaSize; k++){
                // Counts codes per length one slot up, so the prefix sum below gives, at k, the
                // number of symbols with codes shorter than k.
                baseTable[length[k] + 1]++;
            }
                
            for (k = 1; k < DVf.h; k++){
                baseTable[k] += baseTable[k-1];
            }

            for (k = 0; k < DVf.h; k++){
                limit[k] = 0;
            }

            int code = 0;

            for (k = minLen; k <= maxLen; k++){

                // Adds the number of codes of length k to the running code; limit is the last code
                // of that length. Shifting left then moves to the first code of the next length.
                code += baseTable[k+1] - baseTable[k];
                limit[k] = code-1;
                code <<= 1;
            }

            for (k = minLen+1; k <= maxLen; k++) {
                // Turns the symbol-count prefix into an offset: the first code of length k minus
                // the perm index of its first symbol.
                baseTable[k] = ((limit[k-1] + 1) << 1) - baseTable[k];
            }
        }

        /// <summary>
        /// Reads the symbol map and Huffman tables of one block. The first 16 bits say which
        /// 16-byte ranges hold any bytes, then 16 bits per marked range say which bytes. alphaSize
        /// is usedCount + 2: the two run symbols, move-to-front positions 1..usedCount-1 and the
        /// end-of-block symbol.
        /// </summary>
        private void ReceiveDecodingTables()
        {
            char[][] len = new char[DVf.F][];

            for (int i = 0; i < DVf.F; i++)len[i] = new char[DVf.Q];

            bool[] inUse16 = new bool[16];

            int i2 = 0;

            for (; i2 < 16; i2++)
            {
                if (ReadBits(1) == 1)
                {
                    inUse16[i2] = true;
                }
                else
                {
                    inUse16[i2] = false;
                }
            }

            for (i2 = 0; i2 < 256; i2++)
            {
                inUse[i2] = false;
            }

            for (i2 = 0; i2 < 16; i2++)
            {
                if (inUse16[i2])
                {
                    for (int j = 0; j < 16; j++)
                    {
                        if (ReadBits(1) == 1)
                        {
                            inUse[(i2 * 16) + j] = true;
                        }
                    }
                }
            }

            MakeMaps();
           
            int used = usedCount;
            int alphaSize = used + 2;
            // Reads up to seven tables (3 bits) and up to 32767 selectors (15 bits). Each selector
            // is unary coded as a count of 1 bits before a 0.
            int nGroups = ReadBits(3);
            int nSelectors = ReadBits(15);
            int i3 = 0;

            for (i2 = 0; i2 < nSelectors; i2++)
            {
                for (i3 = 0; ReadBits(1) == 1; i3++)
                {
                    
                }
                
                selectorMtf[i2] = (char)i3;
            }

            char[] pos = new char[DVf.F];
            char front;
            char j2;

            // Undoes move-to-front on the selectors: each value is a position in pos, and the
            // table found there moves to the front and becomes the selector. Example: with pos at
            // [0,1,2], the value 2 gives selector 2 and leaves pos at [2,0,1].
            for (j2 = (char)0; j2 < nGroups; j2++)
            {
                pos[(int)j2] = (char)j2;
            }
            
            for (i2 = 0; i2 < nSelectors; i2++)
            {
                j2 = selectorMtf[i2];
                
                for (front = pos[j2]; j2 > (char)0; j2--)
                {
                    pos[(int)j2] = pos[j2 - 1];
                }
                
                pos[0] = front;
                selectors[i2] = front;
            }

            int t;
            int curr;

            for (t = 0; t < nGroups; t++)
            {
                // Code lengths are delta coded: a 5-bit start value, then for each symbol the pair
                // '1 0' adds one and '1 1' subtracts one, until a 0 bit ends that symbol. Example:
                // a start of 5 followed by bits 1 0 0 gives length 6.
                curr = ReadBits(5);
                
                for (i2 = 0; i2 < alphaSize; i2++)
                {
                    while (ReadBits(1) == 1)
                    {
                        if (ReadBits(1) == 0)
                        {
                            curr++;
                        }
                        else
                        {
                            curr--;
                        }
                    }
                
                    len[t][i2] = (char)curr;
                }
            }

            int minLen;
            int maxLen;

            for (t = 0; t < nGroups; t++)
            {
                // minLen starts at 32 and maxLen at 0, so the first symbol sets both.
                minLen = 32;
                maxLen = 0;
                
                for (i2 = 0; i2 < alphaSize; i2++)
                {
                    if(len[t][i2] > maxLen)
                    {
                        maxLen = len[t][i2];
                    }
                    if (len[t][i2] < minLen)
                    {
                        minLen = len[t][i2];
                    }
                }

                CreateDecodeTables(limits[t], bases[t], perms[t], len[t], minLen, maxLen, alphaSize);
                minLengths[t] = minLen;
            }
        }

        /// <summary>
        /// Decodes the Huffman symbols of a block into blockData, undoing move-to-front and run
        /// coding and counting each byte. Every DVf.G symbols the next selector picks the table.
        /// Each symbol is read as minLengths bits, and one more bit is added while the value
        /// exceeds limit for the current length. Decoding ends on the end-of-block symbol.
        /// </summary>
        private void DecodeMoveToFront()
        {
            // Move-to-front list of dense byte indexes, starting as the identity.
            int[] unzftab = new int[256];
            int i;
            int index;
            // The most bytes a block of this size may hold; reaching it throws.
            int limitLast = DVf.i * blockSize100k;

            originalPointer = ReadValue(24);
            ReceiveDecodingTables();
            int EOB = usedCount + 1;
            int groupNo = -1;
            int groupPos = 0;

            for(i=0; i<=255; i++)
            {
                counts[i] = 0;
                unzftab[i] = i;
            }

            // The block starts empty, and each stored byte first increments lastIndex.
            lastIndex = -1;

            // groupPos was just set to 0, so the first symbol always starts group 0.
            if (groupPos == 0)
            {
                groupNo++;
                groupPos = DVf.G;
            }

            groupPos--;
            
            int zt = selectors[groupNo];
            int zn = minLengths[zt];
            int zj = ReadBits(zn);
            int bit;

            // Runs the same bit-at-a-time steps as ReadBits(1) inline, growing the code while it
            // exceeds limit for its length, then maps it through bases and perms.
            for (; zj > limits[zt][zn]; zj = (zj << 1) | bit)
            {
                zn++;
                
                while (bitsLive < 1)
                {
                    int nextByte = 0;
                
                    try
                    {
                        nextByte = input.YS();
                    }
                    catch (System.IO.IOException)
                    {
                        UnexpectedEnd();
                    }
                
                    if (nextByte == -1)
                    {
                        UnexpectedEnd();
                    }
                    
                    int value = nextByte;

                    bitBuffer = (bitBuffer << 8) | (value & 0xFF);
                    bitsLive += 8;
                }

                bit = ((bitBuffer >> (bitsLive - 1)) & 1);
                bitsLive--;
            }

            zj = perms[zt][zj-bases[zt][zn]];

            while(true)
            {
                if (zj == EOB) {
                    return;
                }
                
                // Run symbols encode the run length in bijective base 2: DVf.V adds the weight,
                // DVf.u adds twice the weight, and the weight doubles after each one. runLength
                // starts at -1 and gets +1 afterwards. Example: DVf.V then DVf.u gives 1 + 4 = 5
                // copies.
                if (zj == DVf.V || zj == DVf.u) {
                    char ch2;
                    
                    int runLength = -1;
                    int runWeight = 1;
                    
                    bool more = true;
                    
                    while(more)
                    {
                        if(zj == DVf.V){
                            runLength += runWeight;
                        } else if (zj == DVf.u) {
                            runLength = runLength + runWeight + runWeight;
                        }
                        
                        runWeight <<= 1;
                        
                        // Each run symbol also counts toward the current group of DVf.G symbols.
                        if (groupPos == 0)
                        {
                            groupNo++;
                            groupPos = DVf.G;
                        }

                        groupPos--;
                        
                        int zt2 = selectors[groupNo];
                        int zn2 = minLengths[zt2];
                        int zj2 = ReadBits(zn2);
                        int bit2;

                        for (; zj2 > limits[zt2][zn2]; zj2 = (zj2 << 1) | bit2)
                        {
                            zn2++;
                        
                            while (bitsLive < 1)
                            {
                                int nextByte2 = input.YS();
                        
                                if (nextByte2 == -1)
                                {
                                    UnexpectedEnd();
                                }

                                bitBuffer = (bitBuffer << 8) | (nextByte2 & 0xFF);
                                bitsLive += 8;
                            }

                            bit2 = ((bitBuffer >> (bitsLive - 1)) & 1);
                            bitsLive--;
                        }

                        zj = perms[zt2][zj2-bases[zt2][zn2]];

                        if(zj == DVf.V || zj == DVf.u){
                            more = true;
                        }
                        else
                        {
                            more = false;
                        }
                    }

                    runLength++;
                    // A run always repeats the byte at the front of the move-to-front list, and
                    // the list does not change.
                    ch2 = seqToUnseq[unzftab[0]];
                    counts[(int)ch2] += runLength;

                    // DGy.o is given the run's start index lastIndex+1 and its end index
                    // lastIndex+1+runLength.
                    DGy.o<char>(this.blockData, lastIndex + 1, lastIndex + 1 + runLength, ch2);

                    lastIndex += runLength;

                    // A run that reaches limitLast raises the overrun error.
                    if(lastIndex >= limitLast)
                    {
                        BlockOverrun();
                    }
                }
                else
                {
                    // A non-run symbol v stands for move-to-front position v-1, since position 0
                    // comes only from runs.
                    lastIndex++;
                    
                    if(lastIndex >= limitLast)
                    {
                        BlockOverrun();
                    }

                    // Example: symbol 3 picks position 2 of unzftab. DGV.e is given unzftab as
                    // both source and target, with offsets 0 and 1 and index as the count, and the
                    // chosen value is then put at the front.
                    int symbol = unzftab[zj-1];
                    // counts is indexed by the real byte value, which SetupBlock needs.
                    counts[seqToUnseq[symbol]]++;

                    blockData[lastIndex] = seqToUnseq[symbol];
                    index = zj - 1;

                    DGV.e(unzftab, 0, unzftab, 1, index);
                    unzftab[0] = symbol;

                    if (groupPos == 0)
                    {
                        groupNo++;
                        groupPos = DVf.G;
                    }

                    groupPos--;
                    
                    int zt2 = selectors[groupNo];
                    int zn2 = minLengths[zt2];
                    int zj2 = ReadBits(zn2);
                    int bit2;

                    for (; zj2 > limits[zt2][zn2]; zj2 = (zj2 << 1) | bit2)
                    {
                        zn2++;
                    
                        while (bitsLive < 1)
                        {
                            int nextByte2 = input.YS();
                    
                            bitBuffer = (bitBuffer << 8) | (nextByte2 & 0xFF);
                            bitsLive += 8;
                        }

                        bit2 = (int)((uint)(bitBuffer >> (bitsLive-1)) & 1);
                        bitsLive--;
                    }

                    zj = perms[zt2][zj2 - bases[zt2][zn2]];
                }
            }
        }

        /// <summary>
        /// Sets up the inverse Burrows–Wheeler transform. cftab[c] becomes the number of block
        /// bytes smaller than c, so the occurrences of each byte take consecutive slots of tt in
        /// block order. Example: the bytes "bab" give cftab['a']=0 and cftab['b']=1, so tt is
        /// [1,0,2]. The walk then starts at tt[originalPointer].
        /// </summary>
        private void SetupBlock()
        {
            int[] cftab = new int[257];
            cftab[0] = 0;

            for (X = 1; X <= 256; X++)
            {
                cftab[X] = counts[X - 1];
            }

            for (X = 1; X <= 256; X++)
            {
                cftab[X] += cftab[X - 1];
            }

            for(X = 0; X <= lastIndex; X++)
            {
                char ch = blockData[X];
                tt[cftab[ch]] = X;
                cftab[ch]++;
            }

            a = tt[originalPointer];

            U = 0;
            ebp = 0;

            // 256 is not a byte value, so the first output byte never counts as repeating the
            // previous one.
            ebr = 256;

            if (blockRandomised)
            {
                ebs = 0;
                K = 0;
                SetupRandPartA();
            }
            else
            {
                SetupNoRandPartA();
            }
        }

        /// <summary>
        /// Emits the next block byte of a randomised block. Once every position up to lastIndex has
        /// been used, it checks the block CRC and reads the next block header.
        /// </summary>
        private void SetupRandPartA()
        {
            if (ebp <= lastIndex)
            {
                ebq = ebr;
                ebr = blockData[a];
                
                a = tt[a];
                
                // The table entry gives how many bytes pass before one is flipped; when the
                // countdown stands at 1, the low bit of the byte is XORed.
                if(ebs == 0)
                {
                    ebs = DVf.e[K];
                    K++;
                    if(K == 512)
                    {
                        K = 0;
                    }
                }
                ebs--;

                ebr ^= ((ebs == 1) ? 1 : 0);
                
                ebp++;
                
                currentChar = ebr;
                
                currentState = 3;
                crc.P(ebr);
            }else{
                EndBlock();
                ReadBlockHeader();
                SetupBlock();
            }
        }

        /// <summary>
        /// Does the same as SetupRandPartA without randomisation: it follows tt, emits the byte and
        /// adds it to the CRC.
        /// </summary>
        private void SetupNoRandPartA()
        {
            if (ebp <= lastIndex)
            {
                ebq = ebr;
                ebr = blockData[a];
                
                a = tt[a];
                ebp++;
                currentChar = ebr;
                currentState = 6;
                crc.P(ebr);
            }
            else
            {
                EndBlock();
                ReadBlockHeader();
                SetupBlock();
            }
        }

        /// <summary>
        /// Expands runs: U counts equal bytes in a row. After the fourth one, the next block byte
        /// is not output but read as a repeat count ebt, and SetupRandPartC emits ebr that many
        /// more times. Example: the block bytes a,a,a,a,2 give six a's.
        /// </summary>
        private void SetupRandPartB()
        {
            if(ebr != ebq)
            {
                currentState = 2;
                U = 1;
                SetupRandPartA();
            }
            else
            {
                U++;

                if(U >= 4)
                {
                    ebt = blockData[a];
                    a = tt[a];
                    
                    if(ebs == 0)
                    {
                        ebs = DVf.e[K];
                        K++;
                        if(K == 512)
                        {
                            K = 0;
                        }
                    }

                    ebs--;
                    
                    ebt = (char)(ebt ^ ((ebs == 1) ? 1 : 0));
                    
                    h = 0;
                    currentState = 4;
                    SetupRandPartC();
                }
                else
                {
                    currentState = 2;
                    SetupRandPartA();
                }
            }
        }

        /// <summary>
        /// Emits one more copy per call until h reaches ebt, then counts the repeat byte as
        /// consumed (ebp++) and moves to the next block byte. A count of 0 emits nothing extra.
        /// </summary>
        private void SetupRandPartC()
        {
            if (h < ebt)
            {
                currentChar = ebr;
                crc.P(ebr);
                h++;
            }
            else
            {
                currentState = 2;
                ebp++;
                // With U back at 0, the next byte starts a fresh count of 1 whether or not it
                // equals the run byte.
                U = 0;
                SetupRandPartA();
            }
        }

        /// <summary>
        /// Applies the same run expansion as SetupRandPartB to plain blocks, without the flip step.
        /// </summary>
        private void SetupNoRandPartB()
        {
            if (ebr != ebq)
            {
                currentState = 5;
                U = 1;
                SetupNoRandPartA();
            }
            else
            {
                U++;

                if(U >= 4)
                {
                    ebt = blockData[a];
                    a = tt[a];
                    currentState = 7;
                    h = 0;

                    SetupNoRandPartC();
                }
                else
                {
                    currentState = 5;
                    SetupNoRandPartA();
                }
            }
        }

        /// <summary>
        /// Plain-block version of SetupRandPartC.
        /// </summary>
        private void SetupNoRandPartC()
        {
            if (h < ebt)
            {
                currentChar = ebr;
                crc.P(ebr);
                h++;
            }
            else
            {
                currentState = 5;
                ebp++;
                U = 0;
                SetupNoRandPartA();
            }
        }

        /// <summary>
        /// Allocates blockData and tt for the largest block of this size, DVf.i entries per step; a
        /// size of 0 allocates nothing.
        /// </summary>
        private void SetBlockSize(int size)
        {
            blockSize100k = size;

            if (size != 0)
            {
                int length = DVf.i * size;
                this.blockData = new char[length];
                tt = new int[length];
            }
        }
	}


	/// <summary>
	/// Archive base: YN(int) processes each selected entry, with YR() called before the loop and
	/// YN() after it.
	/// </summary>
	internal abstract class DVw
	: DVi
	{
        /// <summary>
        /// When true, h descends into subfolders, IU expands plain folders, and x lets wildcard
        /// patterns match paths in subfolders.
        /// </summary>
        protected internal bool ebw;
        
        // methods
        protected internal abstract void YN(int index);
        public abstract void YK();
        public abstract void Yh();
        protected internal abstract void YR();
        protected internal abstract void YN();
		
        // fields
        protected internal string O = "";
        /// <summary>
        /// Entries of the archive, each a DVS; most methods here index it and cast.
        /// </summary>
        protected internal DGp V = new DGp();
        /// <summary>
        /// Per-entry selection flags, true meaning selected; grown to V.Count when too short and
        /// never shrunk.
        /// </summary>
        protected internal bool[] ebu = new bool[0];
        protected internal string I = "";
        /// <summary>
        /// Bitmask of file attributes to skip; the letters H, S, A and R map to 2, 4, 32 and 1.
        /// </summary>
        protected internal int Q = 0;
        private bool extractFilesOnly = false;
        
				
		// constructors
		public DVw(Object owner)
		:base(owner)
		{
            
			// Both flags default to true, and YZ sets them back to true.
			ecp = true;
            ebw = true;

		}
		
		// methods		
          
        public virtual DGp Ya()
		{
			return this.V;
		}
		
		/// <summary>
		/// Throws the busy error while base.V() is true; otherwise sets d and f to -1 on every
		/// entry before passing value to the base setter. An IOException goes to H.
		/// </summary>
		public override void Yh(String value)
		{
			if (base.V()) s(125, "Component is busy.");
			
			try
			{
				e();
				
				base.e();
				
				base.Yh(value);
				
			}
			catch (System.IO.IOException ex)
			{
				this.H(ex);
			}
		}
		
		protected internal void e()
		{
			for (int i = 0; i < this.V.Count; i++)
			{
				((DVS) (this.V[i])).d(-1L);
				((DVS) (this.V[i])).f(-1L);
			}
		}
		
		public void r(String value)
		{
			if (base.V()) s(125, "Component is busy.");
			
			I = value;
		}
		
		public String J()
		{
			return I;
		}
		
		private void SetExcludedAttributes(int value)
		{
			if (base.V()) s(125, "Component is busy.");
			
			Q = value;
		}
		
		/// <summary>
		/// Accepts a number or letters. Example: "rh" becomes "RH", giving 1 | 2 = 3. Unknown
		/// letters are ignored, and any exception from DkN.Q leads to the letter path.
		/// </summary>
		private void ParseExcludedAttributes(String value)
		{
		
		    int attributes;
			try
			{
                attributes = DkN.Q(value);
                SetExcludedAttributes(attributes);
                return;
			}
			catch (System.Exception)
			{
                // not a number: read attribute letters instead
			}
			
			attributes = 0;
			
			value = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			
			if (!(value.IndexOf('H') == - 1))
				attributes |= 2;
			if (!(value.IndexOf('S') == - 1))
				attributes |= 4;
			if (!(value.IndexOf('A') == - 1))
				attributes |= 32;
			if (!(value.IndexOf('R') == - 1))
				attributes |= 1;
			
			SetExcludedAttributes(attributes);
		}

        /// <summary>
        /// Inverse of the letter form, always in H, S, A, R order: Q = 3 gives "HR".
        /// </summary>
        public string L()
        {
            string result = "";

            if ((Q & 2) == 2)
                result += "H";
            if ((Q & 4) == 4)
                result += "S";
            if ((Q & 32) == 32)
                result += "A";
            if ((Q & 1) == 1)
                result += "R";

            return result;
        }
		
		public bool C()
		{
			return extractFilesOnly;
		}
		
		public void u(bool value)
		{
			extractFilesOnly = value;
		}
		
		public void B(bool value)
		{
			ecp = value;
		}
		
		public bool H()
		{
			return ecp;
		}
		
		public void y(bool value)
		{
			if (base.V()) s(125, "Component is busy.");
			
			ebw = value;
		}
		
		public bool i()
		{
			return ebw;
		}
		
		/// <summary>
		/// Sets the root O from J(directory) and appends DVi.eco unless directory is empty or
		/// already ends in '/' or '\'; that test runs on directory, not on the result of J.
		/// </summary>
		public virtual void YR(String directory)
		{
			this.O = this.J(directory);
			
			if (!directory.Equals("") && !this.Sm(directory))
				this.O += DVi.eco.ToString();
		}
		
		public String B()
		{
			return this.O;
		}
		
		/// <summary>
		/// Handles three settings by name. When setting.y() is true the call is a read and returns
		/// the current value; otherwise the value is applied and "" is returned. Other names go to
		/// the base.
		/// </summary>
		protected internal override String Yp(Zb setting)
		{
			if (setting.t("excludedattributes"))
			{
				if (setting.y())
					return this.L() ?? "";
				
				ParseExcludedAttributes(setting.Q());
				return "";
			}
			else if (setting.t("GuiAvailable"))
			{
				if (setting.y())
					return Yj().ToString() ?? "";
				
				YS(setting.A());
				return "";
			}
			else if (setting.t("ExtractFilesOnly"))
			{
				if (setting.y())
				{
					return this.C().ToString() ?? "";
				}
				else
				{
					u(setting.A());
					return "";
				}
			}
			else
				return base.Yp(setting);
		}
		
		/// <summary>
		/// Writes one extracted item. When path is non-empty, eci is set and no target is given,
		/// the path is put under O and m(path) runs first. An existing folder there is accepted
		/// only for names ending in '/', and its time is set when ecj is on. Otherwise G does the
		/// work; an IOException goes to H and false is returned.
		/// </summary>
		protected internal bool C(String path, String name, DGm source, long time, int attributes, DGm target)
		{
			if (!path.Equals("") && eci && target == null)
			{
				path = this.O + path;
				
				m(path);
				
				if (this.Sr(path))
				{
					if (!name.EndsWith("/", System.StringComparison.Ordinal))
					{
						throw new Zy(112, "Can't write file " + path + ": a directory of that name already exists.");
					}
					else
					{
						if (ecj)
							new DGO(path).s(time);
						
						return true;
					}
				}
			}
			
			try
			{
				return G(path, name, source, time, attributes, false, target);
			}
			catch (System.IO.IOException ex)
			{
				this.H(ex);
			}
			
			return false;
		}
		
		/// <summary>
		/// True means excluded: the entry's attributes overlap Q, its resolved path equals that of
		/// ecv, or it matches the patterns in I. An entry with an empty y() is never excluded.
		/// </summary>
		protected internal bool P(int index)
		{
            if (((DVS)this.V[index]).y().Equals(""))
                return false;
            else if ((Q & ((DVS)this.V[index]).n()) != 0)
                return true;
            else
            {
                if (!ecv.Equals(""))
                {
                    string entryPath = new DGO(((DVS)this.V[index]).y()).y();
                    string excludedPath = new DGO(ecv).y();

                    if (entryPath.Equals(excludedPath))
                        return true;
                }

                return x(((DVS)this.V[index]).y(), I, true);
            }
		}
		
		/// <summary>
		/// An entry with a stream (cn() non-null) must have a compressed name r(), or Zy 124 is
		/// thrown; otherwise it returns false. An empty path returns true and a folder returns
		/// false. Other files are opened for read once and closed, through FileStream when p is set
		/// and DGX otherwise; on failure it reports code 111 through base.Q and returns true.
		/// </summary>
		protected internal bool Ip(String path, int index)
		{
			if (((DVS)this.V[index]).cn() != null)
			{	
				if (((DVS)this.V[index]).r().Length == 0)
				{
					throw new Zy(124, "Must specify a compressed name when using the InputStream functionality.");
				}
				else
					return false;
			}
			
			if (path.Equals(""))
				return true;
			
			if (new DGO(path).L())
				return false;
			
			try
			{
				if (p)
				{
					using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
					{
						stream.Close();
					}
				}
				else
				{
					var fs = new DGX(path);
					fs.Yb();
				}
			}
			catch (System.IO.IOException)
			{
				base.Q("Could not open file for read.", 111, index, path);
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Prepares a run over V: fills missing compressed names from HQ of the path, sets ebu from
		/// P, and sums into ecu the sizes of selected entries, using the stream length for stream
		/// entries and d() for the rest.
		/// </summary>
		protected internal bool y()
		{
			if (base.V()) s(125, "Component is busy.");
			
			base.e();
			
			ect = 0;
			ecu = 0;
			
			if (ebu.Length < this.V.Count)
				ebu = new bool[this.V.Count];
			
			for (int index = 0; index < this.V.Count; index++)
			{
				if (((DVS)(this.V[index])).r().Equals(""))
					((DVS)(this.V[index])).A(this.HQ(((DVS)(this.V[index])).y()));
				
				bool excluded = P(index);
				ebu[index] = !excluded;
				
				if (!excluded)
				{
					if (((DVS)(this.V[index])).cn() != null)
						ecu += ((DVS)(this.V[index])).cn().I.Length;
					else
						ecu += ((DVS)(this.V[index])).d();
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// y() runs only when the base check succeeds.
		/// </summary>
		protected internal override bool Yc()
		{
			if (base.V()) s(125, "Component is busy.");
			
			base.e();
			
			if (!base.Yc())
				return false;
			
			return y();
		}
		
		/// <summary>
		/// Visits V in order until Y is set. skip is a one-element array so that B(index, skip) can
		/// change it. Entries outside O are skipped with code 136 unless ecs is set or tI(O) holds.
		/// A Zy from YN is reported through base.Q with ecd set to 1 for the report and then back
		/// to 3, and the loop goes on.
		/// </summary>
		private void ProcessEntries(bool filtered)
		{
			ecd = 3;
			
			int index = 0;
			
			while (index < this.V.Count)
			{
				if (Y)
				{
					break;
				}
				
				bool[] skip = new bool[]{filtered ? !ebu[index] : false};
				
				if (!ZG.tI(this.O) && !ecs)
				{
					if (!IsInsideRoot(index))
					{
						skip[0] = true;
						o("File has relative path outside the root folder.", 136, index, ((DVS)this.V[index]).y(), true);
					}
				}
				
				B(index, skip);
				
				// The attribute mask is checked here as well because unfiltered runs never call P.
				if (!skip[0] && (((DVS)this.V[index]).n() & Q) == 0)
				{
					Yl(index);
					
					try
					{
						// With ExtractFilesOnly set, the entry's Q is set to HQ of its path.
						if (this.C())
						{
							((DVS)this.V[index]).Q(this.HQ(((DVS)this.V[index]).y()));
						}
						
						YN(index);
					}
					catch (Zy ex)
					{
						ecd = 1;
						base.Q(ex.o(), ex.P(), index, ((DVS)this.V[index]).y());
						ecd = 3;
					}
					
					this.L(index);
				}

                index++;
			}
			
			ecd = 1;
		}
		
		/// <summary>
		/// A path for which tI holds is accepted as it is; any other path is prefixed with O and
		/// checked with ID.
		/// </summary>
		private bool IsInsideRoot(int index)
		{
			DVS entry = (DVS) this.V[index];
			String path = entry.y();
			
			if (!ZG.tI(path))
			{
				path = this.O + path;
				
				return ID(this.O, path);
			}
			else
				return true;
		}
		
		/// <summary>
		/// Applies the same check to the compressed name r(), relative to ".".
		/// </summary>
		protected internal bool A(int index)
		{
			DVS entry = (DVS) this.V[index];
			String path = entry.r();
			
			if (!ZG.tI(path))
			{
				path = "./" + path;
				
				return ID(".", path);
			}
			else
				return true;
		}
		
		public static bool d()
		{
			return ZN.k();
		}
		
		/// <summary>
		/// Example with '/' as the separator: base "/out" and file "/out2/x" are not equal, so the
		/// base becomes "/out/" and the prefix test fails, and "/out2" does not count as inside
		/// "/out". An IOException while resolving gives false.
		/// </summary>
		public static bool ID(String basePath, String path)
		{
			DGO baseFile = new DGO(basePath);
			DGO file = new DGO(path);
            
			try
			{
				String baseText = baseFile.y();
				String fileText = file.y();
				if (d())
				{
					// The check is a prefix test on the resolved paths, up to a separator after the
					// base. It ignores case when d() is true.
					baseText = baseText.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					fileText = fileText.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}
				if (fileText.Equals(baseText)) return true;
				if (!baseText.EndsWith("/", System.StringComparison.Ordinal) && !baseText.EndsWith("\\", System.StringComparison.Ordinal)) baseText += System.IO.Path.DirectorySeparatorChar;
				return fileText.StartsWith(baseText, System.StringComparison.Ordinal);
			}
			catch (System.IO.IOException)
			{
				return false;
			}
		}
		
		protected internal virtual void Yl(int index)
		{
		}
		
		/// <summary>
		/// Steps in order: clear Y, check busy, call Yh() if ecd is not 1, then YR(), the totals,
		/// the entry loop and YN(). When filtered, an entry is selected if its compressed name
		/// matches pattern and not I, and ecu sums only those entries. Any exception clears V,
		/// resets the base and goes to H.
		/// </summary>
		private void Extract(bool filtered, String pattern)
		{
			
			try
			{
				Y = false;
				
				if (base.V()) s(125, "Component is busy.");
				
				if (!(ecd == 1))
					Yh();
				
				YR();
				
				ect = 0;
				ecu = 0;
				
				if (filtered)
				{
					if (ebu.Length < this.V.Count)
						ebu = new bool[this.V.Count];
					
					for (int i = 0; i < this.V.Count; i++)
					{
						ebu[i] = x(((DVS)(this.V[i])).r(), pattern, false) && !x(((DVS)(this.V[i])).r(), I, false);
						
						if (ebu[i])
							ecu += ((DVS)(this.V[i])).d();
					}
				}
				else
				{
					for (int i = 0; i < this.V.Count; i++)
						ecu += ((DVS)(this.V[i])).d();
				}
				
				this.ProcessEntries(filtered);
				
				YN();
				
			}
			catch (System.Exception ex)
			{
				this.V.Clear();
				base.e();
				this.H(ex);
			}
		}
		
		public virtual void Yl()
		{
			Extract(false, "");
		}
		
		public virtual void YT(String pattern)
		{
			Extract(true, pattern);
		}
		
		/// <summary>
		/// Adds one file or folder entry, plus its children when recurse is set. With file null,
		/// the folder flag is worked out from path. A folder with an empty name is not added itself
		/// but is still walked, and folder names get a trailing '/'. Children are passed with file
		/// null so each child's own type is found.
		/// </summary>
		protected internal void r(String path, String name, DGp known, DGO file, bool isDirectory, bool recurse)
		{
			if (file == null)
			{
				file = new DGO(path);
				isDirectory = file.L();
			}
			
			String fullPath = file.y();
			if (!ecv.Equals(""))
			{
			    string excludedPath = new DGO(ecv).y();
	            if (fullPath.Equals(excludedPath))
				    return;
			}
			
			// known holds the full paths already added, so the same file is never added twice. A
			// directory already in known is still walked when recurse is set.
			bool seen = known.Contains((object) fullPath);
			if (!seen) known.Add(fullPath);
			if (!seen || (isDirectory & recurse))
			{
				if (!seen && (!isDirectory || name.Length > 0))
				{
					YT();
					
					if (isDirectory && !this.Sm(name))
					{
						name += "/";
					}
					
					((DVS)(this.V[this.V.Count - 1])).A(name);
					((DVS)(this.V[this.V.Count - 1])).Q(path);

                    int attributes = x(file, isDirectory);
                    ((DVS)(this.V[this.V.Count - 1])).u(new DkN(attributes).V());
                }
				
				if (isDirectory & recurse)
				{
					DGO directory = file.d();
					String[] children = directory.f();
					
					if (children == null)
						return ;

					for (int i = 0; i < children.Length; i++)
					{
						String childPath = WithSeparator(path) + children[i];
						String childName = WithSeparator(name) + children[i];
						
						r(childPath, childName, known, (DGO) null, false, recurse);
					}
				}
			}
		}
		
		/// <summary>
		/// r fills in the last entry of V right after this call, so overrides must append exactly
		/// one entry.
		/// </summary>
		protected internal virtual void YT()
		{
			this.V.Add(new DVS());
		}
		
		/// <summary>
		/// Adds DVi.eco unless path is empty or already ends in it or '/'; "" stays "", so
		/// top-level names get no leading separator.
		/// </summary>
		private static String WithSeparator(String path)
		{
			if (path.Length == 0)
			{
				return "";
			}
			else
			{
				char last = path[path.Length - 1];
				
				if (last == DVi.eco || last == '/')
					return path;
				else
					return path + DVi.eco;
			}
		}
		
		/// <summary>
		/// Walks directory for names matching pattern. Matching files are added. Folders are
		/// handled only when ebw is set: they are added when they match and are always searched
		/// further. prefix builds the stored name, for example "sub/" and then "sub/a.txt". Setting
		/// Y stops the walk.
		/// </summary>
		protected internal void h(String pattern, String directory, String prefix, DGp known)
		{
			if (directory.Equals(""))
				directory = ".";
			
			DGO dir = new DGO(directory).d();
			String[] names = dir.f();
			String fullPath = "";
			
			if (names == null)
				return ;

			for (int i = 0; i < names.Length; i++)
			{
				if (Y)
					return;
				
				base.V(0);
				
				fullPath = directory;
				
				char last = directory[directory.Length - 1];
				if (last != DVi.eco && last != '/')
					fullPath += DVi.eco;
				fullPath += names[i];
				
				DGO file = new DGO(fullPath);
				
				bool isDirectory = file.L();
				
				if (isDirectory)
				{
					if (ebw)
					{
						if (IX(names[i], pattern))
							r(fullPath, prefix + names[i] + "/", known, file, isDirectory, false);
						
						h(pattern, fullPath, prefix + names[i] + "/", known);
					}
				}
				else if (IX(names[i], pattern))
				{
					r(fullPath, prefix + names[i], known, file, isDirectory, false);
				}
			}
		}
		
		/// <summary>
		/// A spec without wildcards is added directly, with its folder contents when ebw is set.
		/// For a spec with wildcards, its name part is the pattern and B(spec) is the folder to
		/// search.
		/// </summary>
		protected internal void IU(String spec, DGp known)
		{
			if (!Sv(spec))
				r(o(spec), this.HQ(o(spec)), known, (DGO) null, false, ebw);
			else
				h(this.HQ(spec), B(spec), "", known);
		}
		
		private DGp CollectFullPaths()
		{
			DGp paths = new DGp();
			
			for (int i = 0; i < this.V.Count; i++)
				paths.Add(new DGO(((DVS)(this.V[i])).y()).y());
			
			return paths;
		}
		
		/// <summary>
		/// Adds each '|' separated spec. known starts with the full paths of the entries already in
		/// V, so nothing is added twice. If the run was cancelled, YZ resets the component.
		/// </summary>
		public void SS(String files)
		{
			if (base.V()) s(125, "Component is busy.");
			
			try
			{
				base.e();
				
				DGp known = CollectFullPaths();
				DGA tokens = new DGA(files, "|");
				
				while (tokens.L() && !Y)
				{
					IU(tokens.t().Trim(), known);
				}
				
				if (Y)
					YZ();
			}
			catch (System.IO.IOException ex)
			{
				this.H(ex);
			}
		}
		
		/// <summary>
		/// Resets the component: clears V, returns the settings to their defaults, then clears Y.
		/// </summary>
		public virtual void YZ()
		{
			Yh("");
			
			this.V.Clear();
			SetExcludedAttributes(0);
			base.P(false);
			G(false);
			r("");
			YR("");
			B(true);
			y(true);
			t("");

			Y = false;
		}
		
		public override void Yb(bool value)
		{
			YZ();
			
			base.Yb(value);
		}
		
		/// <summary>
		/// Tests path against each '|' separated pattern, skipping empty ones. With resolve set,
		/// the folder parts of both are resolved to full paths, and a failure skips that pattern. A
		/// match is an exact match, a pattern ending in a separator that is a prefix of path or
		/// equals path plus a separator, or a wildcard match on the name part.
		/// </summary>
		protected internal bool x(String path, String patterns, bool resolve)
		{
			DGA tokens = new DGA(patterns, "|");
			
			while (tokens.L())
			{
				String pattern = tokens.t().Trim();
				
				if (pattern.Length != 0)
				{
					String patternName;
					
					if (resolve)
					{
						if (!B(pattern).Equals(""))
						{
							try
							{
								String patternDir = new DGO(B(pattern)).y();
								if (!this.Sm(patternDir))
									patternDir += DVi.eco;
								pattern = patternDir + this.HQ(pattern);
							}
							catch (System.IO.IOException)
							{
							    continue;
							}
						}

						if (!B(path).Equals(""))
						{
							try
							{
								String pathDir = new DGO(B(path)).y();
								if (!this.Sm(pathDir))
									pathDir += DVi.eco;
								path = pathDir + this.HQ(path);
							}
							catch (System.IO.IOException)
							{
							    continue;
							}
						}
					}
					
					if (IE(path, pattern))
					{
						return true;
					}
					
					if (this.Sm(pattern))
					{
						// Example: for pattern "docs/" and path "docs/a.txt", the first 5
						// characters equal the pattern. The path "docs" is shorter and matches
						// once "/" is appended.
						if (!(pattern.Length > path.Length))
						{
							if (IE(ZG.H(path, 0, pattern.Length), pattern))
							{
								return true;
							}
						}
						else if (!this.Sm(path))
						{
							if (IE(path + "\\", pattern) || IE(path + "/", pattern))
							{
								return true;
							}
						}
					}
					
					patternName = this.HQ(pattern);
					if (!patternName.Equals(pattern))
					{
						// For a pattern with a folder part, the folders must be equal; with ebw
						// set and wildcards in the pattern, path's folder may also lie below it.
						// The name is then matched with IX.
						if (IE(B(pattern), B(path)) || (ebw && Iw(B(path), B(pattern)) && Sv(pattern)))
						{
							String name = this.HQ(path);
							
							if (name.Length > 0)
								if (IX(name, patternName))
									return true;
						}
					}
					else
					{
						if (Sv(pattern) && IX(this.HQ(path), pattern))
						{
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Compares the two strings after turning DVi.eco into '/', ignoring case unless DVi.U is
		/// set.
		/// </summary>
		protected internal bool IE(String first, String second)
		{
			first = first.Replace(DVi.eco, '/');
			second = second.Replace(DVi.eco, '/');
            
			if (!DVi.U)
			{
				first = first.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				second = second.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			}
            
			return first.Equals(second);
		}
		
		protected internal bool Iw(String value, String prefix)
		{
			if (!DVi.U)
			{
				value = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				prefix = prefix.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			}
            
			return value.StartsWith(prefix, System.StringComparison.Ordinal);
		}
		
		protected internal bool IX(String name, String pattern)
		{
			if (!DVi.U)
			{
				name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				pattern = pattern.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			}
            
			return ZC.f(name, pattern);
		}
		
		/// <summary>
		/// True for '?' or '*', or for '[' not preceded by a backslash, so a\[b counts as having no
		/// wildcard.
		/// </summary>
		protected internal bool Sv(String path)
		{
			for (int i = 0; i < path.Length; i++)
			{
				char ch = path[i];
				
				if (ch == '?' || ch == '*')
				{
					return true;
				}
				
				if (ch == '[')
				{
					if (i == 0 || path[i-1] != '\\')
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		protected internal bool Sr(String path)
		{
			return new DGO(path).L();
		}
		
		/// <summary>
		/// A trailing '/' or '\' marks a folder path on any platform; an empty string gives false.
		/// </summary>
		protected internal bool Sm(String path)
		{
			if (path.Length == 0)
				return false;
			
			char last = path[path.Length - 1];

            return last == '/' || last == '\\';
		}
		
		protected internal override bool MO()
		{
			return true;
		}
		
		// static variables
		protected internal static int N = 256;
	}
}
