/*
 * Derives an Argon2 tag from a password. ComputeHash first feeds every parameter, the password,
 * the salt, the optional secret and the associated data through Blake2bHasher to get a 64-byte
 * seed. It expands that seed into the first two 1024-byte blocks of each lane, then fills the
 * remaining blocks pass by pass and slice by slice with the Round and Mix compression. Blocks live
 * in a jagged array of 8192-word chunks of 64 blocks each, so block b sits in chunk b >> 6 at word
 * (b & 63) << 7. The last blocks of all lanes are XORed together and expanded to _outputLength
 * bytes as the result.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools
{
	internal class Argon2Hasher
	{
		//flavors of argon2
		private const int TypeArgon2d = 0;//argon2d
		private const int TypeArgon2i = 1;//argon2i
		private const int TypeArgon2id = 2;//argon2id

		/// <summary>
		/// Blake2b's largest digest in bytes; ComputeHash also uses it as the number of blocks per
		/// memory chunk when it counts the chunks.
		/// </summary>
		private const int MaxHashSize = 64;
		private const int MaxMemory = 65536;//memory max

		/// <summary>
		/// 128 eight-byte words make one 1024-byte block, and column &amp; (BlockWords - 1) relies
		/// on this being a power of two.
		/// </summary>
		private const int BlockWords = 128;//size of block as uint64
		private int _variant;//type 0-argon2d 1-argon2i 2-argon2id
		private int _passes;//passes (t)
		private int _memoryKib;//memory in kb
		private int _lanes;//parallelism (p)
		/// <summary>
		/// Defaults to 80 bytes when SetOutputLength is never called; anything above 64 goes
		/// through the multi-step expansion in ExpandHash.
		/// </summary>
		private int _outputLength = 80;//key length
		private byte[] _salt;
		private byte[] _secret;
		private byte[] _associatedData;

		public void SetVariant(int value)
		{
			this._variant = value;
		}
		public void SetPasses(int value)
		{
			this._passes = value;
		}
		public void SetMemoryKib(int value)
		{
			this._memoryKib = value;
		}
		public void SetLanes(int value)
		{
			this._lanes = value;
		}
		public void SetOutputLength(int value)
		{
			this._outputLength = value;
		}

		/// <summary>
		/// Stores the array as _salt, which ComputeHash hashes right after its password argument;
		/// ComputeHash reads _salt.Length with no null check, so this must be called first.
		/// </summary>
		public void SetPassword(byte[] value)
		{
			this._salt = value;
		}

		public void SetSecret(byte[] value)
		{
			this._secret = value;
		}

		public void SetAssociatedData(byte[] value)
		{
			this._associatedData = value;
		}
		/// <summary>
		/// If none of the three checks succeeds, _variant keeps its earlier value.
		/// </summary>
		public void SetVariantByName(string name)
		{
			if (StringUtil._8pC(name, "Argon2d"))
			{
				this._variant = TypeArgon2d;
			}
			else if (StringUtil._8pC(name, "Argon2i"))
			{
				this._variant = TypeArgon2i;
			}
			else if (StringUtil._8pC(name, "Argon2id"))
			{
				this._variant = TypeArgon2id;
			}
		}

		/// <summary>
		/// Every integer is fed as 4 little-endian bytes and each variable-length input is preceded
		/// by its length, so for password "abc" the hasher sees 03 00 00 00 then the three bytes;
		/// only password[offset..offset+length) is used.
		/// </summary>
		public byte[] ComputeHash(byte[] password, int offset, int length)
		{
			Blake2bHasher hasher = new Blake2bHasher();//base
			byte[] initialHash;//initial hash value H

			//set initial hash value H containing all args
			hasher.TransformBlock(ToBytes(this._lanes), 0, 4, null, 0);//parallelism
			hasher.TransformBlock(ToBytes(this._outputLength), 0, 4, null, 0);//size of output
			hasher.TransformBlock(ToBytes(this._memoryKib), 0, 4, null, 0);//memory
			hasher.TransformBlock(ToBytes(this._passes), 0, 4, null, 0);//iterations

			hasher.TransformBlock(ToBytes(19), 0, 4, null, 0);//version 0x13

			hasher.TransformBlock(ToBytes(this._variant), 0, 4, null, 0);//argon2 type
			hasher.TransformBlock(ToBytes(length), 0, 4, null, 0);//length of password
			hasher.TransformBlock(password, offset, length, null, 0);//password

			hasher.TransformBlock(ToBytes(this._salt.Length), 0, 4, null, 0);//length of salt
			hasher.TransformBlock(this._salt, 0, this._salt.Length, null, 0);//salt

			// A null secret and an empty one both hash as a bare zero length, so they give the
			// same initial hash.
			if (this._secret == null || this._secret.Length == 0)
			{
				hasher.TransformBlock(ToBytes(0), 0, 4, null, 0);
			}
			else
			{
				hasher.TransformBlock(ToBytes(this._secret.Length), 0, 4, null, 0);
				hasher.TransformBlock(this._secret, 0, this._secret.Length, null, 0);//secret
			}

			// As with the secret, null and empty associated data both end the input with a zero
			// length.
			if (this._associatedData == null || this._associatedData.Length == 0)
			{
				hasher.TransformFinalBlock(ToBytes(0), 0, 4);
			}
			else
			{
				hasher.TransformBlock(ToBytes(this._associatedData.Length), 0, 4, null, 0);
				hasher.TransformFinalBlock(this._associatedData, 0, this._associatedData.Length);//associated data
			}

			// The lane seeding below hashes MaxHashSize bytes of this value, so it must hold at
			// least 64 bytes.
			initialHash = hasher.Hash;

			//size for the blocks per segment
			int segmentLength = this._memoryKib / (4 * this._lanes);
			int laneLength = 4 * segmentLength;

			//size for the blocks in total
			int blockCount = laneLength * this._lanes;

			//memory as chunks of 64 blocks each
			ulong[][] memory = new ulong[(blockCount + MaxHashSize - 1) / MaxHashSize][];
			for (int chunk = 0; chunk < memory.Length; chunk++)
			{
				memory[chunk] = new ulong[8192];
			}

			//initialize state
			byte[] blockBytes = new byte[1024];
			//fill first blocks
			for (int lane = 0; lane < this._lanes; lane++)
			{
				// Block 130, for example, maps to chunk 130 >> 6 = 2 at word (130 & 63) << 7 =
				// 256.
				int start = lane * laneLength;

				// Blocks 0 and 1 of each lane are the seed, a 4-byte index 0 or 1 and the lane
				// number, length-prefixed and expanded to 1024 bytes.
				hasher = this.InitHash(hasher, 1024);
				hasher.TransformBlock(initialHash, 0, MaxHashSize, null, 0);
				hasher.TransformBlock(ToBytes(0), 0, 4, null, 0);
				hasher.TransformFinalBlock(ToBytes(lane), 0, 4);
				this.ExpandHash(hasher, 1024, blockBytes, 0);
				this.LoadBlock(memory[start >> 6], (start & 63) << 7, blockBytes);

				hasher = this.InitHash(hasher, 1024);
				hasher.TransformBlock(initialHash, 0, MaxHashSize, null, 0);
				hasher.TransformBlock(ToBytes(1), 0, 4, null, 0);
				hasher.TransformFinalBlock(ToBytes(lane), 0, 4);
				this.ExpandHash(hasher, 1024, blockBytes, 0);
				this.LoadBlock(memory[(start + 1) >> 6], ((start + 1) & 63) << 7, blockBytes);
			}

			// Only Argon2d starts with data-dependent addressing. Argon2id switches on at pass 0,
			// slice 2 and keeps it afterwards because nothing resets the flag, while Argon2i never
			// switches.
			bool dataDependent = this._variant == TypeArgon2d;//data dependent addressing (true) / data independent (false)
			// Columns 0 and 1 of the first segment already hold the seeded blocks, so only that
			// segment starts at 2; the assignment after each slice makes every later segment start
			// at 0.
			int startIndex = 2;//first column index
			int sliceOffset;

			ulong[] address = new ulong[BlockWords];//address block (for data independent addressing)
			ulong[] input = new ulong[BlockWords];//input block (for data independent addressing)
			ulong[] firstPass = new ulong[BlockWords];//first compression of the input block
			ulong[] roundBuffer = new ulong[BlockWords];//Blake2B Round buffer
			ulong[] tempBuffer = new ulong[BlockWords];//Blake2B temp buffer

			for (int pass = 0; pass < this._passes; pass++)
			{
				for (int slice = 0; slice < 4; slice++)
				{
					if (pass == 0 && slice == 2 && this._variant == TypeArgon2id)
					{
						dataDependent = true;
					}

					sliceOffset = slice * segmentLength;

					for (int lane = 0; lane < this._lanes; lane++)
					{
						int laneOffset = lane * laneLength;

						for (int column = startIndex; column < segmentLength; column++)
						{
							int current = sliceOffset + column;
							// The first block of a lane takes the lane's last block as its
							// predecessor; this happens only from pass 1 on, because pass 0 starts
							// slice 0 at column 2.
							int previous = ((current == 0) ? (laneLength - 1) : (current - 1));
							int pseudoRandLow = 0;
							int pseudoRandHigh = 0;
							if (dataDependent)
							{
								// Argon2d takes its pseudo-random value from the first 64-bit word
								// of the previous block in the same lane and splits it into low
								// and high 32-bit halves.
								int source = laneOffset + previous;
								ulong pseudoRand = memory[source >> 6][(source & 63) << 7];
								pseudoRandLow = (int)pseudoRand;
								pseudoRandHigh = (int)(pseudoRand >> 32);
							}
							else
							{
								// A new address block of 128 values is made at the start of each
								// segment and every 128 columns, and word 6 counts these blocks;
								// column 130, for example, reads address[2] from the block made at
								// column 128 with counter 2.
								if ((column == startIndex) || ((column % BlockWords) == 0))
								{
									this.SetWord(input, 0, (ulong)pass);//pass number
									this.SetWord(input, 1, (ulong)lane);//lane number
									this.SetWord(input, 2, (ulong)slice);//slice number
									this.SetWord(input, 3, (ulong)blockCount);//number memory blocks m'
									this.SetWord(input, 4, (ulong)this._passes);//iterations t
									this.SetWord(input, 5, (ulong)this._variant);//argon2 type y
									this.SetWord(input, 6, (ulong)(column / BlockWords + 1));
									// Applying CompressWithZero twice, the second time to the
									// first result, gives the address block.
									this.CompressWithZero(firstPass, 0, input, 0, roundBuffer, tempBuffer);
									this.CompressWithZero(address, 0, firstPass, 0, roundBuffer, tempBuffer);
								}

								ulong pseudoRand = address[column & (BlockWords - 1)];
								pseudoRandLow = (int)pseudoRand;
								pseudoRandHigh = (int)(pseudoRand >> 32);
							}

							//lane of block-to-reference
							int refLane = ((pass == 0) && (slice == 0)) ? lane : (int)((pseudoRandHigh & 0xffffffffL) % this._lanes);

							//start of the reference area
							int areaStart = ((pass == 0) ? 0 : (((slice + 1) % laneLength) * segmentLength));

							//end of the reference area
							int areaEnd;
							// In its own lane the area reaches up to the previous block; in
							// another lane it ends at the start of the current slice, and for
							// column 0 one block earlier, wrapping to the lane's end.
							if (refLane == lane)
							{
								areaEnd = previous;
							}
							else
							{
								areaEnd = (segmentLength * slice);
								if (column == 0)
								{
									areaEnd = (areaEnd + laneLength - 1) % laneLength;
								}
							}

							// The size is taken modulo laneLength, so an end that lies before the
							// start wraps around the lane.
							int areaSize = (areaEnd + laneLength - areaStart) % laneLength;
							// Maps the low half onto the area as x = low² / 2^32, then relative =
							// size − 1 − size·x / 2^32, which leans toward recent blocks; size 100
							// and low 2^31 give x 2^30, scaled 25 and relative 74. The &
							// 0xffffffff turns a squared value that went negative in the int cast
							// back into its unsigned 32-bit value.
							ulong low = (ulong)(pseudoRandLow & 0xffffffff);
							int squared = (int)((low * low) >> 32);
							int scaled = (int)(((ulong)areaSize * (ulong)(squared & 0xffffffff)) >> 32);
							int relative = areaSize - 1 - scaled;
							int refIndex = (areaStart + relative) % laneLength;

							// FillBlock XORs into the current block, so on pass 0 the freshly
							// zeroed memory makes it a plain store, and later passes fold in the
							// old contents.
							int currentBlock = laneOffset + current;
							int prevBlock = laneOffset + previous;
							int refBlock = refLane * laneLength + refIndex;

							// each block-to-reference transform through a block in the same memory
							this.FillBlock(memory[currentBlock >> 6], (currentBlock & 63) << 7,
								memory[prevBlock >> 6], (prevBlock & 63) << 7,
								memory[refBlock >> 6], (refBlock & 63) << 7,
								roundBuffer, tempBuffer);
						}
					}
					//end of the first segment of the lanes.
					startIndex = 0;
				}
			}

			//end of pass
			ulong[] finalBlock = new ulong[BlockWords];
			// Starts from lane 0's last block, index laneLength − 1, and the loop XORs in the last
			// block of each further lane.
			int last = laneLength - 1;
			Array.Copy(memory[last >> 6], (last & 63) << 7, finalBlock, 0, BlockWords);

			for (int lane = 1; lane < this._lanes; lane++)
			{
				//append last block of each lane
				last = lane * laneLength + (laneLength - 1);

				for (int word = 0; word < BlockWords; word++)
				{
					finalBlock[word] ^= memory[last >> 6][((last & 63) << 7) + word];
				}
			}

			// The combined block is written out as 128 little-endian words and put through the
			// same length-prefixed expansion to _outputLength bytes; 80 bytes, for example, come
			// out as 32 + 48.
			byte[] finalBytes = new byte[1024];
			this.StoreBlock(finalBlock, finalBytes);

			byte[] result = new byte[_outputLength];
			hasher = this.InitHash(hasher, _outputLength);
			hasher.TransformFinalBlock(finalBytes, 0, 1024);
			this.ExpandHash(hasher, _outputLength, result, 0);

			return result;
		}

		/// <summary>
		/// Little-endian, so 19 gives 13 00 00 00 and -1 gives FF FF FF FF.
		/// </summary>
		private byte[] ToBytes(int value)
		{
			return new byte[] { (byte)(value & 0xff), (byte)((value >> 8) & 0xff), (byte)((value >> 16) & 0xff), (byte)((value >> 24) & 0xff) };
		}

		private int ReadInt32(byte[] buffer, int offset)
		{
			return ((buffer[offset + 0] & 0xff) << 0) | ((buffer[offset + 1] & 0xff) << 8) | ((buffer[offset + 2] & 0xff) << 16) | ((buffer[offset + 3] & 0xff) << 24);
		}

		/// <summary>
		/// Little-endian eight-byte read; LoadBlock calls it once for each of the 128 words of a
		/// 1024-byte block.
		/// </summary>
		private ulong ReadUInt64(byte[] buffer, int offset)
		{
			return ((ulong)buffer[offset + 0] & 0xff) << 0
			| ((ulong)buffer[offset + 1] & 0xff) << 8
			| ((ulong)buffer[offset + 2] & 0xff) << 16
			| ((ulong)buffer[offset + 3] & 0xff) << 24
			| ((ulong)buffer[offset + 4] & 0xff) << 32
			| ((ulong)buffer[offset + 5] & 0xff) << 40
			| ((ulong)buffer[offset + 6] & 0xff) << 48
			| ((ulong)buffer[offset + 7] & 0xff) << 56;
		}

		private void WriteInt32(byte[] buffer, int offset, int value)
		{
			buffer[offset + 0] = (byte)((value >> 0) & 0xff);
			buffer[offset + 1] = (byte)((value >> 8) & 0xff);
			buffer[offset + 2] = (byte)((value >> 16) & 0xff);
			buffer[offset + 3] = (byte)((value >> 24) & 0xff);
		}

		private void WriteInt64(byte[] buffer, int offset, long value)
		{
			buffer[offset + 0] = (byte)((value >> 0) & 0xff);
			buffer[offset + 1] = (byte)((value >> 8) & 0xff);
			buffer[offset + 2] = (byte)((value >> 16) & 0xff);
			buffer[offset + 3] = (byte)((value >> 24) & 0xff);
			buffer[offset + 4] = (byte)((value >> 32) & 0xff);
			buffer[offset + 5] = (byte)((value >> 40) & 0xff);
			buffer[offset + 6] = (byte)((value >> 48) & 0xff);
			buffer[offset + 7] = (byte)((value >> 56) & 0xff);
		}

		private void SetWord(ulong[] block, int index, ulong value)
		{
			block[index + 0] = value >> 0;
		}

		private void LoadBlock(ulong[] block, int offset, byte[] data)
		{
			for (int word = 0; word < BlockWords; word++)//data from the byte array copied into the block
			{
				block[offset + word] = this.ReadUInt64(data, word * 8);
			}
		}

		private void StoreBlock(ulong[] block, byte[] output)
		{
			for (int word = 0; word < BlockWords; word++)
			{
				this.WriteInt64(output, word * 8, (long)block[word]);
			}
		}

		/// <summary>
		/// Resets the hasher, passes the digest size capped at 64 to _h9f and prepends the
		/// requested total length as 4 bytes. The caller must then hash its input and finalize
		/// before calling ExpandHash.
		/// </summary>
		private Blake2bHasher InitHash(Blake2bHasher hasher, int outputLength)
		{
			hasher.Initialize();
			hasher._h9f(outputLength > MaxHashSize ? MaxHashSize : outputLength);
			hasher.TransformBlock(this.ToBytes(outputLength), 0, 4, null, 0);
			return hasher;
		}

		/// <summary>
		/// Expects a finalized hasher. While more than 64 bytes remain, it emits the first 32 bytes
		/// of the current digest and rehashes the whole 64-byte digest with size min(remaining,
		/// 64); the last digest supplies the rest. For 1024 bytes that is 30 steps of 32 bytes plus
		/// a final 64.
		/// </summary>
		private Blake2bHasher ExpandHash(Blake2bHasher hasher, int length, byte[] output, int offset)
		{
			int position = offset;
			byte[] digest = null;
			while (length > MaxHashSize)
			{
				digest = hasher.Hash;
				System.Buffer.BlockCopy(digest, 0, output, position, 32);
				position += 32;
				length -= 32;
				hasher.Initialize();
				hasher._h9f(length > MaxHashSize ? MaxHashSize : length);
				hasher.TransformFinalBlock(digest, 0, MaxHashSize);
			}
			digest = hasher.Hash;
			System.Buffer.BlockCopy(digest, 0, output, position, length);
			return hasher;
		}

		//rotates right by 32, 24, 16 or 63 bits
		private ulong RotateRight(ulong value, int bits)
		{
			if (bits == 32)//32
			{
				return (value << 32) | (value >> 32 & 0xffffffff);
			}
			else if (bits == 24)//24
			{
				return (value << 40) | (value >> 24) & 0xffffffffff;
			}
			else if (bits == 16)//16
			{
				return value << 48 | (value >> 16) & 0xffffffffffff;
			}
			else
			{
				// Every bits value other than 32, 24 or 16 lands here as a 63-bit right rotation,
				// written as a left shift by 1.
				return (value << 1) | ((value >> 63) & 1);
			}
		}

		/// <summary>
		/// Blake2b-style G step in which each addition also adds 2 × low32 × low32 of its two
		/// operands, wrapping at 64 bits, before the XOR and rotate.
		/// </summary>
		private void Mix(ulong[] v, int ia, int ib, int ic, int id)
		{
			ulong a = v[ia];
			ulong b = v[ib];
			ulong c = v[ic];
			ulong d = v[id];

			a += b + 2UL * (a & 0xffffffff) * (b & 0xffffffff);
			d = this.RotateRight(d ^ a, 32);
			c += d + 2UL * (c & 0xffffffff) * (d & 0xffffffff);
			b = this.RotateRight(b ^ c, 24);

			a += b + 2UL * (a & 0xffffffff) * (b & 0xffffffff);
			d = this.RotateRight(d ^ a, 16);
			c += d + 2UL * (c & 0xffffffff) * (d & 0xffffffff);
			b = this.RotateRight(b ^ c, 63);

			v[ia] = a;
			v[ib] = b;
			v[ic] = c;
			v[id] = d;
		}

		//Blake round calling the G function
		private void Round(ulong[] v, int offset, int stride)
		{
			this.Mix(v, offset, offset + 2 * stride, offset + 4 * stride, offset + 6 * stride);
			this.Mix(v, offset + 1, offset + 2 * stride + 1, offset + 4 * stride + 1, offset + 6 * stride + 1);
			this.Mix(v, offset + stride, offset + 3 * stride, offset + 5 * stride, offset + 7 * stride);
			this.Mix(v, offset + stride + 1, offset + 3 * stride + 1, offset + 5 * stride + 1, offset + 7 * stride + 1);
			this.Mix(v, offset, offset + 2 * stride + 1, offset + 5 * stride, offset + 7 * stride + 1);
			this.Mix(v, offset + 1, offset + 3 * stride, offset + 5 * stride + 1, offset + 6 * stride);
			this.Mix(v, offset + stride, offset + 3 * stride + 1, offset + 4 * stride, offset + 6 * stride + 1);
			this.Mix(v, offset + stride + 1, offset + 2 * stride, offset + 4 * stride + 1, offset + 7 * stride);
		}

		/// <summary>
		/// Computes R = prev ^ ref, runs Round over its 8 rows then 8 columns to get Z, and XORs R
		/// ^ Z into dest; the two buffers are scratch space the caller reuses for every block.
		/// </summary>
		private void FillBlock(ulong[] dest, int destOffset, ulong[] prev, int prevOffset, ulong[] reference, int refOffset, ulong[] xorBuffer, ulong[] roundBuffer)
		{
			for (int word = 0; word < BlockWords; word++)
			{
				xorBuffer[word] = prev[prevOffset + word] ^ reference[refOffset + word];
				roundBuffer[word] = xorBuffer[word];
			}
			//8 rows with offsets 16 x 8
			for (int row = 0; row < 8; row++)
			{
				this.Round(roundBuffer, 16 * row, 2);
			}
			//8 columns with offsets 2
			for (int col = 0; col < 8; col++)
			{
				this.Round(roundBuffer, 2 * col, 16);
			}
			for (int word = 0; word < BlockWords; word++)
			{
				dest[destOffset + word] ^= xorBuffer[word] ^ roundBuffer[word];
			}
		}

		/// <summary>
		/// Same row and column permutation as FillBlock, but with no previous block XORed in, and
		/// dest is overwritten instead of XORed.
		/// </summary>
		private void CompressWithZero(ulong[] dest, int destOffset, ulong[] source, int sourceOffset, ulong[] copyBuffer, ulong[] roundBuffer)
		{
			for (int word = 0; word < BlockWords; word++)
			{
				copyBuffer[word] = source[sourceOffset + word];
				roundBuffer[word] = copyBuffer[word];
			}
			//8 rows
			for (int row = 0; row < 8; row++)
			{
				this.Round(roundBuffer, 16 * row, 2);
			}
			//8 columns
			for (int col = 0; col < 8; col++)
			{
				this.Round(roundBuffer, 2 * col, 16);
			}
			for (int word = 0; word < BlockWords; word++)
			{
				dest[destOffset + word] = copyBuffer[word] ^ roundBuffer[word];
			}
		}
	}
}
