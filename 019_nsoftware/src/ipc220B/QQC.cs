/*
 * Decodes a bzip2 byte stream, read from another QEE, one output byte at a time. Y or Q(false)
 * must run first. They read the "BZh" header and block-size digit, decode the first block into
 * blockData, and build the inverse-BWT chain in transform. vD returns the byte already prepared in
 * currentByte, then advances a small state machine that walks the chain and expands runs. Each
 * emitted byte goes to crc.Q. At block end EndBlock checks the block CRC and folds it into the
 * combined CRC, which Complete checks against the trailer. All bit reads share bitBuffer and
 * bitsLive.
 */
using System;
using System.IO;

namespace ipc220B {
	internal sealed class QQC : QEE, QTi {
		/// <summary>
		/// Output-machine states. A steps take the next byte from the chain and move to B. B steps
		/// watch for a fourth equal byte. C steps replay the run count that follows it. The Rand
		/// variants also XOR with the randomisation table.
		/// </summary>
		private const int StartBlockState = 1;
		private const int RandPartAState = 2;
		private const int RandPartBState = 3;
		private const int RandPartCState = 4;
		private const int NoRandPartAState = 5;
		private const int NoRandPartBState = 6;
		private const int NoRandPartCState = 7;

		/// <summary>
		/// lastIndex is the index of the last filled blockData slot, -1 while empty. origPointer is
		/// the 24-bit chain start read from the block header.
		/// </summary>
		private int lastIndex;
		private int origPointer;
		private int blockSize100k;
		private bool blockRandomised;

		/// <summary>
		/// Unread bits sit in the low bitsLive bits of bitBuffer. Refills append whole bytes at the
		/// bottom, and reads take bits from the top of the live part.
		/// </summary>
		private int bitBuffer;
		private int bitsLive;
		private int inUseCount;
		/// <summary>
		/// After SetupBlock, transform[p] is the next position in the inverse-BWT chain that starts
		/// at transform[origPointer].
		/// </summary>
		private int[] transform;
		private char[] blockData;

		private static void ThrowChecksumError() {
			throw new jAv(127, "The checksum is incorrect.");
		}

		/// <summary>
		/// Truncated input, bad block headers, overruns and CRC mismatches all surface as the same
		/// jAv with code 127.
		/// </summary>
		private static void OnUnexpectedEnd() {
			ThrowChecksumError();
		}

		/// <summary>
		/// Gives the used byte values consecutive indices, with seqToUnseq mapping index to byte
		/// and unseqToSeq mapping back. Example: if only 97 and 99 are in use, seqToUnseq[0]=97,
		/// seqToUnseq[1]=99 and inUseCount=2.
		/// </summary>
		private void MakeMaps() {
			inUseCount = 0;
			for (int symbol = 0; symbol < 256; symbol++) {
				if (inUse[symbol]) {
					seqToUnseq[inUseCount] = (char) symbol;
					unseqToSeq[symbol] = (char) inUseCount;
					inUseCount++;
				}
			}
		}

		private QEE input;
		private int storedBlockCrc;
		private int storedCombinedCrc;
		private int computedBlockCrc;
		private int computedCombinedCrc;
		/// <summary>
		/// Decoder position kept between vD calls. outputCount counts chain entries consumed,
		/// including each run-count entry, and runLength counts equal consecutive bytes up to 4.
		/// </summary>
		internal int outputCount;
		internal int runLength;
		internal int previousChar;
		internal int currentChar;
		internal int loopIndex;
		internal int position;
		internal int repeatIndex;
		internal char repeatCount;

		/// <summary>
		/// A length of -1 makes the main constructor ask the stream's vg() for the length.
		/// </summary>
		public QQC(QEE stream) : this(stream, -1) {
		}

		//internal state
		QjY crc = new QjY();

		bool [] inUse = new bool[256];
		char [] seqToUnseq = new char[256];
		char [] unseqToSeq = new char[256];
		char [] selector = new char[QjW.d];
		char [] selectorMtf = new char[QjW.d];
		int [] charCounts = new int[256];
		int [][] limit = new int[QjW.i][];
		int [][] baseValues = new int[QjW.i][];
		int [][] perm = new int[QjW.i][];
		int [] minLengths = new int[QjW.i];
		bool streamEnd = false;
		/// <summary>
		/// Holds the byte the next vD call returns. It stays -1 until Q primes the first block.
		/// </summary>
		int currentByte = -1;
		int state = StartBlockState;
		bool closeInput = true;

		//decode vars
		internal int randCount = 0;
		internal int randIndex = 0;
		long totalLength = 0;

		/// <summary>
		/// Allocates one limit/base/perm table set per coding group. No input is read here, so Y or
		/// Q must be called before vD or Fl. If vg throws IOException, totalLength becomes 0.
		/// </summary>
		public QQC(QEE stream, long length) {
			for (int table = 0; table < QjW.i; table++) limit[table] = new int[QjW.N];
			for (int table = 0; table < QjW.i; table++) baseValues[table] = new int[QjW.N];
			for (int table = 0; table < QjW.i; table++) this.perm[table] = new int[QjW.N];

			SetInput(stream);
			if (length == -1) {
				try {
					totalLength = stream.vg();
				} catch (System.IO.IOException) {
					totalLength = 0;
				}
			} else {
				totalLength = length;
			}
		}

		/// <summary>
		/// Copies bytes from vD until count is reached or vD reports end. A return below count
		/// therefore means end of stream, and a count of 0 returns 0.
		/// </summary>
		public override int Fl(byte []buffer, int offset, int count) {
			for (int done = 0; done < count; done++) {
				int value = this.vD();
				if (value == -1) return done;
				buffer[done+offset] = (byte) value;
			}
			return count;
		}

		/// <summary>
		/// Hands back the prepared byte and only then steps the machine to prepare the next one. A
		/// states need no work here because every A step leaves state at B or C unless the block
		/// ended.
		/// </summary>
		public override int vD() {
			if (streamEnd) {
				return -1;
			} else {
				int result = currentByte;
				
				switch (state) {
					case StartBlockState:
						break;
					case RandPartAState:
						break;
					case RandPartBState:
						SetupRandPartB();
						break;
					case RandPartCState:
						SetupRandPartC();
						break;
					case NoRandPartAState:
						break;
					case NoRandPartBState:
						SetupNoRandPartB();
						break;
					case NoRandPartCState:
						SetupNoRandPartC();
						break;
				}
				
				return result;
			}
		}

		/// <summary>
		/// Closes the underlying input only when closeInput is set through s(bool). It swallows
		/// IOException and drops the reference, so vg then returns 0.
		/// </summary>
		public override void vP() {
			try {
				if (this.input != null && closeInput) {
					this.input.vP();
					this.input = null;
				}
			} catch (System.IO.IOException) {}
		}

		/// <summary>
		/// Requires the three header bytes "BZh". Anything else throws jAv 104.
		/// </summary>
		public void a() {
			blockData = null;
			transform = null;
			streamEnd = false;

			bitsLive = 0;
			this.bitBuffer = 0;

			char first = ReadChar();
			char second = ReadChar();
			char third = ReadChar();
			if (!(first=='B' && second=='Z') || !(third=='h')) {
				throw new jAv(104, "The BZIP2 header is invalid.");
			}
		}

		public override int vg() {
			if (this.input != null) return this.input.vg();
			else return 0;
		}

		public long N() {
			return totalLength;
		}

		/// <summary>
		/// Reports whether the underlying input still reports bytes available. Any exception counts
		/// as false.
		/// </summary>
		public bool O() {
			try {
				return vg() > 0;
			} catch(System.Exception) {
				return false;
			}
		}

		public void Y() {
			this.Q(true);
		}

		/// <summary>
		/// Resets the bit reader and buffers, then optionally reads "BZh". It then reads the
		/// block-size digit, decodes the first block and primes the first output byte.
		/// </summary>
		public void Q(bool readHeader) {
			blockData = null;
			transform = null;
			streamEnd = false;

			bitsLive = 0;
			this.bitBuffer = 0;

			if (readHeader) a();

			ReadBlockSize();
			InitBlock();

			SetupBlock();
		}

		/// <summary>
		/// Returns compressed bytes consumed: the known total minus what the input still reports.
		/// If vg throws IOException it returns the whole total.
		/// </summary>
		public long qC() {
			try {
				return totalLength - vg();
			} catch (System.IO.IOException) {
				return totalLength;
			}
		}

		internal void s(bool value) {
			this.closeInput = value;
		}

		/// <summary>
		/// A digit '1' to '9' sets the block size. For example, '9' gives 57-48=9, so blockData
		/// holds QjW.Q*9 entries. Any other byte ends the stream instead of throwing.
		/// </summary>
		private void ReadBlockSize() {
			char magic = ReadChar();
			if (magic < '1' || magic > '9') {
				EndOfStreamReached();				
				streamEnd = true;
			} else {
				SetBlockSize(magic - 48);
				computedCombinedCrc = 0;
			}
		}

		/// <summary>
		/// Reads the six-byte marker. The 0x17 'r' 'E' '8' 'P' 0x90 pattern is the stream trailer
		/// and leads to Complete. "1AY&amp;SY" starts a data block, and any other marker raises the
		/// checksum error.
		/// </summary>
		private void InitBlock() {
			char magic1 = ReadChar();
			char magic2 = ReadChar();
			char magic3 = ReadChar();
			char magic4 = ReadChar();
			char magic5 = ReadChar();
			char magic6 = ReadChar();

			if (magic1==0x17 && magic2=='r' && magic3=='E' && magic4=='8' && magic5=='P' && magic6==0x90) {
				this.Complete();
			} else if (!(magic1=='1' && magic2=='A' && magic3=='Y' && magic4=='&' && magic5=='S' && magic6=='Y')) {
				OnBadBlockHeader();
				streamEnd = true;
			} else {
				// After the block marker come a 32-bit stored CRC, one randomised flag bit, then
				// the coded symbols.
				storedBlockCrc = ReadInt();
				if (ReadBits(1) == 1) {
					blockRandomised = true;
				} else {
					blockRandomised = false;
				}
				try {
					GetAndMoveToFrontDecode();
				} catch (System.IO.IOException) {
					OnUnexpectedEnd();
				}
				// crc.j() runs after decoding and before this block's first byte reaches crc.Q, so
				// the block CRC compared in EndBlock covers only this block's output.
				crc.j();
				state = StartBlockState;
			}
		}

		/// <summary>
		/// The combined CRC is rotated left by one, then XORed with the block CRC. Example:
		/// 0x80000001 rotates to 0x00000003 before the XOR.
		/// </summary>
		private void EndBlock() {
			computedBlockCrc = crc.Q();
			if (!(storedBlockCrc == computedBlockCrc)) {
				OnCrcMismatch();
			}
			computedCombinedCrc = (computedCombinedCrc << 1) | (int) ((uint) computedCombinedCrc >> 31);
			computedCombinedCrc = computedCombinedCrc ^ computedBlockCrc;
		}

		/// <summary>
		/// The 32 bits after the trailer marker hold the combined CRC of all blocks.
		/// </summary>
		private void Complete() {
			storedCombinedCrc = ReadInt();
			if (!(storedCombinedCrc == computedCombinedCrc)) {
				OnCrcMismatch();
			}
			EndOfStreamReached();
			streamEnd = true;
		}

		private static void OnBlockOverrun() {
			ThrowChecksumError();
		}

		private static void OnBadBlockHeader() {
			ThrowChecksumError();
		}

		private static void OnCrcMismatch() {
			ThrowChecksumError();
		}

		private void EndOfStreamReached() {
		}

		private void SetInput(QEE stream) {
			this.input = stream;
			bitsLive = 0;
			this.bitBuffer = 0;
		}

		/// <summary>
		/// Reads count bits MSB-first, refilling a byte at a time. Example: 3 live bits 101 and
		/// count 5; byte 0xF0 is appended, bitsLive becomes 11, (buffer&gt;&gt;6)&amp;31 = 10111 =
		/// 23, and 6 bits stay live.
		/// </summary>
		private int ReadBits(int count) {
			int result;

			while (bitsLive < count) {
				int nextByte;

				int read = 0;
				try {
					read = this.input.vD();
				} catch (System.IO.IOException) {
				    // Both IOException and -1 throw through OnUnexpectedEnd, so a -1 never reaches
				    // the buffer.
				    OnUnexpectedEnd();
				}
				if (read == -1) {
				    OnUnexpectedEnd();
				}
				nextByte = read;

				this.bitBuffer = this.bitBuffer << 8 | (nextByte & 0xff);
				bitsLive += 8;
			}

			result = (this.bitBuffer >> (bitsLive - count)) & ((1 << count) - 1);
			bitsLive -= count;

			return result;
		}

		private char ReadChar() {
			return (char) ReadBits(8);
		}

		/// <summary>
		/// Assembles four bytes big-endian.
		/// </summary>
		private int ReadInt32() {
			int value = 0;
			value = value << 8 | ReadBits(8); 
			value = value << 8 | ReadBits(8);
			value = value << 8 | ReadBits(8);
			value = value << 8 | ReadBits(8);
			return value;
		}

		private int ReadValue(int count) {
			return ReadBits(count);
		}

		private int ReadInt() {
			return ReadInt32();
		}

		/// <summary>
		/// Builds canonical Huffman tables. perm lists symbols by code length, then by symbol
		/// value. limit[len] is the largest code of that length, and base is turned into an offset
		/// so code-base[len] indexes perm. Example: lengths 1,2,2 give perm [0,1,2] and limit[1]=0,
		/// limit[2]=3. With base[2]=1, code 3 ("11") maps to perm[2].
		/// </summary>
		private void CreateDecodeTables(int[] limitTable,int[] baseTable,int[] permTable,char[] lengths,int minLength,int maxLength,int alphaSize) {
			int permIndex = 0;

			for (int length = minLength; length <= maxLength; length++) {
				for (int symbol = 0; symbol< alphaSize; symbol++) {
					if (lengths[symbol] == length) {
						permTable[permIndex] = symbol;
						permIndex++;
					}
				}
			}

			for (int index = 0; index < QjW.W; index++) {
				baseTable[index] = 0;
			}
			for (int index = 0; index < alphaSize; index++) {
				// Counts symbols per length one slot higher. After the prefix sum, baseTable[len]
				// is the number of symbols shorter than len.
				baseTable[lengths[index] + 1]++;
			}

			for (int index = 1; index < QjW.W; index++) {
				baseTable[index] += baseTable[index-1];
			}

			for (int index = 0; index < QjW.W; index++) {
				limitTable[index] = 0;
			}

			int code = 0;
			for (int length = minLength; length <= maxLength; length++) {
				code += (baseTable[length + 1] - baseTable[length]);
				limitTable[length] = code - 1;
				code <<= 1;
			}

			for (int length = minLength + 1; length <= maxLength; length++) {
				baseTable[length] = ((limitTable[length-1] + 1) << 1) - baseTable[length];
			}
		}

		/// <summary>
		/// Reads the used-byte bitmap: 16 bits flag 16-byte ranges, then 16 bits follow for each
		/// flagged range. Next come the group count (3 bits), selector count (15 bits), unary
		/// MTF-coded selectors, and each group's delta-coded code lengths.
		/// </summary>
		private void ReceiveDecodingTables() {
			char [][]lengths = new char[QjW.i][];
			for (int table = 0 ; table < QjW.i; table++) lengths[table] = new char[QjW.N];

			int i, j, t, groupCount, selectorCount, alphaSize, minLength, maxLength;
			bool [] inUse16 = new bool[16];

			for (i = 0 ; i < 16 ; i++) { if (ReadBits(1) == 1) { inUse16[i] = true; } else { inUse16[i] = false; } }
			for (i = 0 ; i < 256 ; i++) { inUse[i] = false; }
			for (i = 0 ; i < 16 ; i++) {
			   if (inUse16[i]) {
				   for (j = 0 ; j < 16 ; j++) {
					   if (ReadBits(1) == 1) {
						   inUse[i*16+j] = true;
					   }
				   }
			   }
			}

			MakeMaps();

			// The alphabet has two more codes than used bytes. The highest, inUseCount+1, is
			// end-of-block.
			alphaSize = inUseCount+2;
			groupCount = ReadBits(3);
			selectorCount = ReadBits(15);

			for (i = 0 ; i < selectorCount ; i++) {
				j = 0;
				while (ReadBits(1) == 1) j++;
				selectorMtf[i] = (char) j;
			}

			char [] mtfPositions = new char[QjW.i];
			char selected, value;
			for (value = '\0' ; value < groupCount ; value++) {
				mtfPositions[value] = value;
			}

			// Undoes move-to-front on group numbers. Example: list [0,1,2] and MTF value 2 selects
			// group 2, and the list becomes [2,0,1].
			for (i = 0 ; i < selectorCount ; i++) {
				value = selectorMtf[i];
				selected = mtfPositions[value];
				while (value > '\0') {
					mtfPositions[value] = mtfPositions[value-1];
					value--;
				}
				mtfPositions[0] = selected;
				selector[i] = selected;
			}

			for (t = 0 ; t < groupCount ; t++) {
				// Each length starts from a 5-bit value. Per symbol, a bit pair 1,0 adds one, 1,1
				// subtracts one, and a single 0 ends the adjustments.
				int current = ReadBits(5);
				for (i = 0 ; i < alphaSize ; i++) {
					while (ReadBits(1) == 1) {
						if (ReadBits(1) == 0) { current++; } else { current--; }
					}
					lengths[t][i] = (char) current;
				}
			}

			for (t = 0 ; t < groupCount ; t++) {
				// The minimum starts at 32 so any real length lowers it.
				minLength = 32;
				maxLength = 0;
				for (i = 0 ; i < alphaSize ; i++) {
					if (lengths[t][i] > maxLength) {
						maxLength = lengths[t][i];
					}
					if (lengths[t][i] < minLength) {
						minLength = lengths[t][i];
					}
				}
				CreateDecodeTables(limit[t], baseValues[t], this.perm[t], lengths[t], minLength, maxLength, alphaSize);
				minLengths[t] = minLength;
			}
		}

		/// <summary>
		/// Decodes one block's symbols into blockData, charCounts and lastIndex, and returns at
		/// end-of-block. The Huffman table changes every QjW.E symbols, following selector.
		/// </summary>
		private void GetAndMoveToFrontDecode() {
			int[] mtfOrder = new int [256];
			int i; int shiftCount; int nextSym;
			// Slots at or beyond this capacity trigger the overrun error.
			int limitLast = QjW.Q * this.blockSize100k;

			origPointer = this.ReadValue(24);

			ReceiveDecodingTables();

			int endOfBlock = inUseCount + 1;
			int groupIndex = -1;
			int groupPos = 0;

			for (i = 0 ; i <= 255 ; i++) {
				charCounts[i] = 0;
				mtfOrder[i] = i;
			}

			lastIndex = -1;

			// groupPos starts at 0, so the first symbol uses selector[0].
			if (groupPos == 0) {
				groupIndex++;
				groupPos = QjW.E;
			}
			groupPos--;                    

			int firstTable = selector[groupIndex];
			int firstLength = minLengths[firstTable];
			int firstCode = ReadBits(firstLength);
			int firstBit;
			// Decodes incrementally: start at the table's shortest length and append one bit until
			// the code no longer exceeds limit for that length.
			while (firstCode > limit[firstTable][firstLength]) {
				firstLength++;
				while (bitsLive < 1) {
					int nextByte;

					int read = 0;
					try {
						read = this.input.vD();
					} catch (System.IO.IOException) {
					    OnUnexpectedEnd();
					}
					if (read == -1) {
					    OnUnexpectedEnd();
					}
					nextByte = read;

					this.bitBuffer = this.bitBuffer << 8 | (nextByte & 0xff);
					bitsLive += 8;
				}

				firstBit = ((this.bitBuffer >> (bitsLive - 1)) & 1);
				bitsLive--;
				firstCode = (firstCode << 1) | firstBit;
			}

			nextSym = this.perm[firstTable][firstCode-baseValues[firstTable][firstLength]];

			while (true) {
				if (nextSym == endOfBlock) {
					return;
				}

				// Run symbols form a base-2 count. repeat starts at -1 and weight at 1; P adds
				// weight, F adds twice the weight, and weight doubles. Example: P then F gives 0,
				// then 4, then +1 = 5 copies.
				if (nextSym == QjW.P || nextSym == QjW.F) {
					char ch;
					int repeat = -1;
					int weight = 1;
					bool inRun;
					do {
						if (nextSym == QjW.P) {
							repeat = repeat + weight;
						} else if (nextSym == QjW.F) {
							repeat = repeat + (weight << 1);
						}
						weight = weight << 1;

						if (groupPos == 0) {
							groupIndex++;
							groupPos = QjW.E;
						}
						groupPos--;                    

						int table = selector[groupIndex];
						int codeLength = minLengths[table];

						int code = ReadBits(codeLength);
						int bit;
						while (code > limit[table][codeLength]) {
							codeLength++;
							while (bitsLive < 1) {
								int nextByte = this.input.vD();
								if (nextByte == -1) OnUnexpectedEnd();
								this.bitBuffer = this.bitBuffer << 8 | nextByte & 0xff;
								bitsLive += 8;
							}

							bit = ((this.bitBuffer >> (bitsLive - 1)) & 1);
							bitsLive--;
							code = (code << 1) | bit;
						}

						nextSym = this.perm[table][code-baseValues[table][codeLength]];

						inRun = nextSym == QjW.P || nextSym == QjW.F;
					} while (inRun);

					repeat++;
					// A run repeats the byte at the MTF front and leaves the MTF list unchanged.
					ch = seqToUnseq[mtfOrder[0]];
					charCounts[ch] += repeat;
					QEv.f<char>(blockData, lastIndex+1, lastIndex+1+repeat, ch);
					lastIndex += repeat;

					if (!(lastIndex < limitLast)) {
						OnBlockOverrun();
					}
				} else {
					lastIndex++;
					if (!(lastIndex < limitLast)) {
						OnBlockOverrun();
					}

					// A non-run symbol n picks MTF position n-1 and ends up at the front. Example:
					// nextSym 3 with order [5,2,7,…] emits byte seqToUnseq[7], and 7 moves to
					// index 0.
					int symbol = mtfOrder[nextSym-1];
					charCounts[seqToUnseq[symbol]]++;
					blockData[lastIndex] = seqToUnseq[symbol];

					shiftCount = nextSym-1;
					Qko.W(mtfOrder, 0, mtfOrder, 1, shiftCount);
					mtfOrder[0] = symbol;

					if (groupPos == 0) {
						groupIndex++;
						groupPos = QjW.E;
					}
					groupPos--;
					int table = selector[groupIndex];
					int codeLength = minLengths[table];
					int code = ReadBits(codeLength);
					int bit;

					while (code > limit[table][codeLength]) {
						codeLength++;
						while (bitsLive < 1) {
							int nextByte = this.input.vD();
							if (nextByte == -1) OnUnexpectedEnd();
							this.bitBuffer = this.bitBuffer << 8 | (nextByte & 0xff);
							bitsLive += 8;
						}

						bit = ((this.bitBuffer >> (bitsLive - 1)) & 1);
						bitsLive--;
						code = (code << 1) | bit;
					}

					nextSym = this.perm[table][code-baseValues[table][codeLength]];
				}
			}
		}

		/// <summary>
		/// Inverse BWT. cumulative[c] first counts bytes smaller than c, so each occurrence gets
		/// its sorted slot. Example: block "ba" gives transform[1]=0 for 'b' and transform[0]=1 for
		/// 'a'.
		/// </summary>
		private void SetupBlock() {
			int[] cumulative = new int[257];

			cumulative[0] = 0;
			for (loopIndex = 1 ; loopIndex <= 256 ; loopIndex++) cumulative[loopIndex] = charCounts[loopIndex-1];

			for (loopIndex = 1 ; loopIndex <= 256 ; loopIndex++) cumulative[loopIndex] += cumulative[loopIndex-1];

			for (loopIndex = 0 ; loopIndex <= lastIndex ; loopIndex++) {
				char ch = blockData[loopIndex];
				transform[cumulative[ch]]=loopIndex;
				cumulative[ch]++;
			}

			cumulative = null;

			position = transform[origPointer];
			runLength = 0;
			outputCount = 0;
			// 256 never equals a byte, so the first byte of a block never extends a run.
			this.currentChar = 256;

			if (blockRandomised) {
				randCount = 0;
				this.randIndex = 0;

				SetupRandPartA();
			} else {
				SetupNoRandPartA();
			}
		}

		/// <summary>
		/// Emits the next chain byte, with the low bit flipped when the randomisation counter
		/// reaches 1. Once the block is exhausted it checks the CRC, reads the next block and
		/// primes its first byte.
		/// </summary>
		private void SetupRandPartA() {
			if (!(outputCount > lastIndex)) {
				this.previousChar = this.currentChar;
				this.currentChar = blockData[position];
				position = transform[position];

				if (randCount == 0) {
					randCount = QjW.mjx[this.randIndex];
					this.randIndex++;
					// The table index wraps after 512 entries.
					if (this.randIndex == 512) {
						this.randIndex = 0;
					}
				}
				randCount--;
				this.currentChar ^= (randCount == 1 ? 1 : 0);
				outputCount++;

				currentByte = this.currentChar;
				state = RandPartBState;

				crc.Q(this.currentChar);
			} else {
				EndBlock();
				InitBlock();
				SetupBlock();
			}
		}

		private void SetupNoRandPartA() {
			if (!(outputCount > lastIndex)) {
				this.previousChar = this.currentChar;
				this.currentChar = blockData[position];
				position = transform[position];
				outputCount++;

				currentByte = this.currentChar;
				state = NoRandPartBState;

				crc.Q(this.currentChar);
			} else {
				EndBlock();
				InitBlock();
				SetupBlock();
			}
		}

		/// <summary>
		/// A differing byte resets the run to 1. The fourth equal byte makes the next chain entry a
		/// count of extra copies, which is de-randomised the same way and replayed by the C step.
		/// Example: chain "aaaa" then count 2 emits six 'a'.
		/// </summary>
		private void SetupRandPartB() {
			if (!(this.currentChar == this.previousChar)) {
				state = RandPartAState;
				runLength = 1;
				SetupRandPartA();
			} else {
				runLength++;
				if (!(runLength < 4)) {
					repeatCount = blockData[position];
					position = transform[position];
					if (randCount == 0) {
						randCount = QjW.mjx[this.randIndex];
						this.randIndex++;
						if (this.randIndex == 512) {
							this.randIndex = 0;
						}
					}
					randCount--;
					repeatCount = (char) (repeatCount ^ ((char)((randCount == 1) ? 1 : 0)));
					repeatIndex = 0;
					state = RandPartCState;
					SetupRandPartC();
				} else {
					state = RandPartAState;
					SetupRandPartA();
				}
			}
		}

		/// <summary>
		/// Repeats currentChar repeatCount times. Then it counts the consumed count entry in
		/// outputCount, clears the run and continues with the A step.
		/// </summary>
		private void SetupRandPartC() {
			if (repeatIndex < repeatCount) {
				currentByte = this.currentChar;

				crc.Q(this.currentChar);

				repeatIndex++;
			} else {
				state = RandPartAState;
				outputCount++;
				runLength = 0;
				SetupRandPartA();
			}
		}

		private void SetupNoRandPartB() {
			if (!(this.currentChar == this.previousChar)) {
				state = NoRandPartAState;
				runLength = 1;
				SetupNoRandPartA();
			} else {
				runLength++;
				if (!(runLength < 4)) {
					repeatCount = blockData[position];
					position = transform[position];
					state = NoRandPartCState;
					repeatIndex = 0;
					SetupNoRandPartC();
				} else {
					state = NoRandPartAState;
					SetupNoRandPartA();
				}
			}
		}

		private void SetupNoRandPartC() {
			if (repeatIndex < repeatCount) {
				currentByte = this.currentChar;

				crc.Q(this.currentChar);

				repeatIndex++;
			} else {
				state = NoRandPartAState;
				outputCount++;
				runLength = 0;
				SetupNoRandPartA();
			}
		}

		/// <summary>
		/// Allocates both block buffers for the digit's size whenever a stream header is read. A
		/// size of 0 leaves them unallocated.
		/// </summary>
		private void SetBlockSize(int size) {
			this.blockSize100k = size;
			if (size != 0) {
				int length = QjW.Q * size;
				blockData = new char[length];
				transform = new int[length];
			}
		}
	}
}
