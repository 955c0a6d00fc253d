/*
 * Reads, writes and applies an OpenPGP string-to-key specifier, which turns a passphrase into a
 * symmetric key of a requested length. Load reads the type byte and passes the rest to Parse,
 * which fills the hash algorithm, salt, count or Argon2 cost fields for that type. Write, through
 * Save, lays the same fields out again, so types 0, 1, 3 and 4 save back in the layout they were
 * read in. GetSymmetricKey reads the same fields and either hashes salt and passphrase with the
 * SBPGPMD helpers or calls Argon2. Write and GetSymmetricKey pick their layout only by S2KType, so
 * that type must agree with the fields that were filled.
 */
using SBBaseClasses;
using SBBufferUtils;
using SBArgon2;
using SBPGPExceptions;
using SBPGPMD;
using SBPGPUtils;
using SBUtils;
using System;

namespace SBPGPEntities
{
	public class TElPGPS2K : TSBDisposableBase
	{
		/// <summary>
		/// OpenPGP hash algorithm number. SBPGPMD translates it to a library hash, and Write stores
		/// it as one byte, so values above 255 are cut.
		/// </summary>
		protected internal int FHashAlgorithm;
		/// <summary>
		/// Salt: types 1 and 3 read and write 8 bytes of it and type 4 uses 16. The constructor
		/// starts it at 16 bytes.
		/// </summary>
		protected internal byte[] FSalt;
		/// <summary>
		/// Coded count byte for type 3. GetSymmetricKey expands it as (16 + low nibble) shifted
		/// left by (high nibble + 6).
		/// </summary>
		protected internal byte FCount;
		protected internal byte FType;
		protected internal byte FTimeCost;
		protected internal byte FParallelism;
		/// <summary>
		/// Argon2 memory exponent. GetSymmetricKey passes 2 to this power, and Parse accepts at
		/// most 31.
		/// </summary>
		protected internal byte FMemoryCost;

		/// <summary>
		/// Reads the type-specific body that starts at Offset, after the type byte, and returns how
		/// many bytes it used. Each branch checks the remaining length l first, so a short buffer
		/// throws instead of reading past the end. Any type other than 0, 1, 3 or 4 throws. FType
		/// is not set here.
		/// </summary>
		protected internal virtual int Parse(byte[] Buffer, int Offset, byte S2KType)
		{
			int i = Offset;
			int l = ((Buffer != null) ? Buffer.Length : 0) - i;
			// Salt is reset to 16 bytes before the branch. Types 1 and 3 shrink it to 8, and type
			// 0 leaves it at 16.
			SBUtils.__Global.SetLength(ref this.FSalt, 16);
			byte b = S2KType;
			switch (b)
			{
				case 0:
					{
						if (l < 1)
						{
							throw new EElPGPInvalidPacketException("Invalid PGP packet");
						}
						this.FHashAlgorithm = (int)Buffer[i];
						i++;
						break;
					}
				// Hash byte plus 8 salt bytes, 9 in all.
				case 1:
					{
						if (l < 9)
						{
							throw new EElPGPInvalidPacketException("Invalid PGP packet");
						}
						this.FHashAlgorithm = (int)Buffer[i];
						SBUtils.__Global.SetLength(ref this.FSalt, 8);
						SBBufferUtils.__Global.SBMove(Buffer, i + 1, this.FSalt, 0, 8);
						i += 9;
						break;
					}
				// Hash byte, 8 salt bytes and the count byte, 10 in all.
				case 3:
					{
						if (l < 10)
						{
							throw new EElPGPInvalidPacketException("Invalid PGP packet");
						}
						this.FHashAlgorithm = (int)Buffer[i];
						SBUtils.__Global.SetLength(ref this.FSalt, 8);
						SBBufferUtils.__Global.SBMove(Buffer, i + 1, this.FSalt, 0, 8);
						this.FCount = Buffer[i + 9];
						i += 10;
						break;
					}
				// 16 salt bytes, then time, parallelism and memory bytes, 19 in all, with no hash
				// byte.
				case 4:
					{
						if (l < 19)
						{
							throw new EElPGPInvalidPacketException("Invalid PGP packet");
						}
						// Rejects zero time or zero parallelism, a memory exponent above 31, and
						// 2^m below 8 per lane. For parallelism 4, m = 5 passes (32 >= 32) and m =
						// 4 fails (16 < 32).
						if (Buffer[i + 16] == 0 || Buffer[i + 17] == 0 || Buffer[i + 18] > 31 || (1L << Buffer[i + 18]) < 8L * Buffer[i + 17])
						{
							throw new EElPGPInvalidPacketException("Invalid PGP packet");
						}
						SBUtils.__Global.SetLength(ref this.FSalt, 16);
						SBBufferUtils.__Global.SBMove(Buffer, i, this.FSalt, 0, 16);
						this.FTimeCost = Buffer[i + 16];
						this.FParallelism = Buffer[i + 17];
						this.FMemoryCost = Buffer[i + 18];
						i += 19;
						break;
					}
				default:
					{
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					}
			}
			// Counts the body bytes only; Load adds the type byte.
			int result = i - Offset;
			return result;
		}

		/// <summary>
		/// Builds the serialized specifier, type byte first: 2, 10, 11 and 20 bytes for types 0, 1,
		/// 3 and 4, and an empty array for any other type. Types 1, 3 and 4 copy 8 or 16 bytes from
		/// FSalt, so the salt must be at least that long.
		/// </summary>
		protected internal virtual byte[] Write()
		{
			byte[] result = null;
			switch (this.FType)
			{
				case 0:
					{
						SBUtils.__Global.SetLength(ref result, 2);
						result[0] = 0;
						result[1] = (byte)this.FHashAlgorithm;
						break;
					}
				case 1:
					{
						SBUtils.__Global.SetLength(ref result, 10);
						result[0] = 1;
						result[1] = (byte)this.FHashAlgorithm;
						SBBufferUtils.__Global.SBMove(this.FSalt, 0, result, 2, 8);
						break;
					}
				case 3:
					{
						SBUtils.__Global.SetLength(ref result, 11);
						result[0] = 3;
						result[1] = (byte)this.FHashAlgorithm;
						SBBufferUtils.__Global.SBMove(this.FSalt, 0, result, 2, 8);
						result[10] = this.FCount;
						break;
					}
				case 4:
					{
						SBUtils.__Global.SetLength(ref result, 20);
						result[0] = 4;
						SBBufferUtils.__Global.SBMove(this.FSalt, 0, result, 1, 16);
						result[17] = this.FTimeCost;
						result[18] = this.FParallelism;
						result[19] = this.FMemoryCost;
						break;
					}
				default:
					{
						SBUtils.__Global.SetLength(ref result, 0);
						break;
					}
			}
			return result;
		}

		protected internal void SetSalt(byte[] value)
		{
			this.FSalt = SBBufferUtils.__Global.CloneArray(value);
		}

		/// <summary>
		/// The defaults pass Parse's Argon2 check, because 2^16 = 65536 &gt;= 8 * 4.
		/// </summary>
		public TElPGPS2K() : base()
		{
			this.FHashAlgorithm = 2;
			this.FType = 0;
			this.FTimeCost = 3;
			this.FParallelism = 4;
			this.FMemoryCost = 16;
			SBUtils.__Global.SetLength(ref this.FSalt, 16);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref this.FSalt);
			base.Destroy();
		}

		/// <summary>
		/// Copies every field from another specifier. The salt is resized to the source's length
		/// and its bytes are moved in, so a source with no salt gives length 0. A source of another
		/// type throws before anything changes.
		/// </summary>
		public virtual void Assign(object Source)
		{
			if (!(Source is TElPGPS2K))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			this.FHashAlgorithm = (Source as TElPGPS2K).FHashAlgorithm;
			this.FCount = (Source as TElPGPS2K).FCount;
			SBUtils.__Global.SetLength(ref this.FSalt, ((((Source as TElPGPS2K).FSalt != null) ? (Source as TElPGPS2K).FSalt.Length : 0)));
			SBBufferUtils.__Global.SBMove((Source as TElPGPS2K).FSalt, 0, this.FSalt, 0, ((this.FSalt != null) ? this.FSalt.Length : 0));
			this.FType = (Source as TElPGPS2K).FType;
			this.FTimeCost = (Source as TElPGPS2K).FTimeCost;
			this.FParallelism = (Source as TElPGPS2K).FParallelism;
			this.FMemoryCost = (Source as TElPGPS2K).FMemoryCost;
		}

		/// <summary>
		/// Calls Dest.Assign(this), so the copy rules are those of Assign.
		/// </summary>
		public virtual void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPS2K))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPS2K).Assign(this);
		}

		/// <summary>
		/// Returns the total bytes used, type byte included; a type 3 specifier gives 11. An empty
		/// buffer or type 2 throws. FType is set only after Parse succeeds, but a failed Parse may
		/// already have changed the salt and hash fields.
		/// </summary>
		public int Load(byte[] Buffer, int Offset)
		{
			int i = Offset;
			int l = ((Buffer != null) ? Buffer.Length : 0) - i;
			if (l < 1)
			{
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			}
			int parseLength;
			byte t = Buffer[i];
			i++;
			if (t != 2)
			{
				parseLength = this.Parse(Buffer, i, t);
			}
			else
			{
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			}
			this.FType = t;
			i += parseLength;
			int result = i - Offset;
			return result;
		}

		public byte[] Save()
		{
			byte[] result = this.Write();
			return result;
		}

		/// <summary>
		/// Hash types 0, 1 and 3 run count = ceil(Needed / digest size) hash contexts and join
		/// their digests, cutting the last one short. Context i is preloaded with i zero bytes. For
		/// example, Needed 32 with a 20-byte digest gives count 2: 20 bytes come from the first
		/// digest and 32 % 20 = 12 from the second. The working buffers are released in finally,
		/// even when an exception is thrown.
		/// </summary>
		public virtual byte[] GetSymmetricKey(string Passphrase, int Needed)
		{
			byte[] h = null;
			byte[] pw = null;
			byte[] dgst = null;

			try
			{
				byte[] result = null;
				SBHashFunction.TElHashFunction hash = null;
				int digestSize, count, i, y;
				SBUtils.__Global.SetLength(ref dgst, 0);
				SBUtils.__Global.SetLength(ref result, Needed);
				digestSize = SBPGPMD.__Global.MDGetDigestSize(FHashAlgorithm);
                count = (Needed - 1) / digestSize + 1;
				pw = SBPGPUtils.__Global.EncodePassword(Passphrase);
				int pwSize = (pw != null) ? pw.Length : 0;
				// Room for at most count - 1 zero bytes, the 8-byte salt and the passphrase, which
				// is the largest layout any hash branch writes.
				SBUtils.__Global.SetLength(ref h, pwSize + count - 1 + 8);
                switch (FType)
                {
                    case 0:    
					{
						// Context i hashes i zero bytes followed by the passphrase.
						for (i = 0; i <= count - 1; i++)
						{
							for (y = 0; y <= i - 1; y++)
							{
								h[y] = 0;
							}
							if (pwSize > 0)
							{
								SBBufferUtils.__Global.SBMove(pw, 0, h, i, pwSize);
							}
							dgst = SBPGPMD.__Global.MDHash(this.FHashAlgorithm, h, pwSize + i);
							if ((i + 1) * digestSize <= Needed)
							{
								SBBufferUtils.__Global.SBMove(dgst, 0, result, i * digestSize, digestSize);
							}
							else
							{
								// Reached only for the final block when Needed is not a multiple
								// of the digest size.
								SBBufferUtils.__Global.SBMove(dgst, 0, result, i * digestSize, Needed % digestSize);
							}
						}
						break;
					}
                    case 1:
                    {
						// Context i hashes i zero bytes, the 8-byte salt, then the passphrase.
						for (i = 0; i <= count - 1; i++)
                        {
                            for (y = 0; y <= i - 1; y++)
                            {
                                h[y] = 0;
                            }
                            SBBufferUtils.__Global.SBMove(this.FSalt, 0, h, i, 8);
                            if (pwSize > 0)
                            {
                                SBBufferUtils.__Global.SBMove(pw, 0, h, i + 8, pwSize);
                            }
                            dgst = SBPGPMD.__Global.MDHash(this.FHashAlgorithm, h, pwSize + 8 + i);
                            if ((i + 1) * digestSize <= Needed)
                            {
                                SBBufferUtils.__Global.SBMove(dgst, 0, result, i * digestSize, digestSize);
                            }
                            else
                            {
                                SBBufferUtils.__Global.SBMove(dgst, 0, result, i * digestSize, Needed % digestSize);
                            }
                        }
						break;
                    }
					case 3:
						{
							int bytes;
						for (i = 0; i <= count - 1; i++)
                        	{
                            for (y = 0; y <= i - 1; y++)
                            {
                                h[y] = 0;
                            }
                            SBPGPMD.__Global.MDInitialize(ref hash, this.FHashAlgorithm);
                            if (i > 0)
                            {
                                // The i zero bytes are hashed now, before the next lines overwrite
                                // the start of h with salt and passphrase.
                                hash.Update(h, 0, i);
                            }
                            SBBufferUtils.__Global.SBMove(this.FSalt, 0, h, 0, 8);
                            if (pwSize > 0)
                            {
                                SBBufferUtils.__Global.SBMove(pw, 0, h, 8, pwSize);
                            }
                            // Addition binds tighter than shift, so Count 96 (0x60) gives (16 + 0)
                            // << (6 + 6) = 65536 bytes. The byte count is recomputed for each
                            // context.
                            bytes = 16 + (this.FCount & 15) << (int)((this.FCount >> 4) + 6);
                            // Feeds whole salt-plus-passphrase copies while more than one copy's
                            // worth remains, then the remainder. With 65536 bytes and an 8-byte
                            // passphrase (16 per copy), 4095 copies go through the loop and the
                            // last 16 bytes through the remainder branch.
                            while (bytes > 8 + pwSize)
                            {
                                hash.Update(h, 0, 8 + pwSize);
                                bytes -= 8 + pwSize;
                            }
                            if (bytes > 0) 
                            {
                                hash.Update(h, 0, bytes);
                            }
                            dgst = SBPGPMD.__Global.MDFinalize(ref hash);
                            if ((i + 1) * digestSize <= Needed)
                            {
                                SBBufferUtils.__Global.SBMove(dgst, 0, result, i * digestSize, digestSize);
                            }
                            else
                            {
                                SBBufferUtils.__Global.SBMove(dgst, 0, result, i * digestSize, Needed % digestSize);
                            }
                        	}
						break;
						}
					case 4:
					{
						// Argon2 takes the passphrase and the 16-byte salt, memory 2^MemoryCost
						// (65536 for the default 16) and output length Needed. The hash algorithm
						// does not affect this result.
						result = SBArgon2.__Global.Argon2Hash((uint)this.FTimeCost, (uint)1 << this.FMemoryCost, (uint)this.FParallelism, pw, this.FSalt, (uint)Needed, 2, 19);
						break;
					}
                    default:
                    {
						int fTypeValue = FType;
                        // Types 100 to 110 get their own "Unsupported" message. Every other
                        // unknown type is reported as invalid.
                        if (fTypeValue >= 100 && fTypeValue <= 110)
                        {
                            throw new EElPGPInvalidS2KException("Unsupported S2K type");
                        }

						throw new EElPGPInvalidS2KException("Invalid S2K type");
                    }
                }
				// Zeroes the last digest before returning. The arrays themselves are released in
				// finally.
				if (dgst != null)
				{
					for (i = 0; i < dgst.Length; i++)
						dgst[i] = 0;
				}

				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref dgst, ref h);
                SBUtils.__Global.ReleaseArray(ref pw);
			}
		}

		public byte S2KType
		{
			get
			{
				return this.FType;
			}
			set
			{
				this.FType = value;
			}
		}
		/// <summary>
		/// The getter hands out the stored array itself, so writing into it changes this specifier.
		/// </summary>
		public byte[] Salt
		{
			get
			{
				return this.FSalt;
			}
			set
			{
				this.SetSalt(value);
			}
		}
		public byte Count
		{
			get
			{
				return this.FCount;
			}
			set
			{
				this.FCount = value;
			}
		}
		public int HashAlgorithm
		{
			get
			{
				return this.FHashAlgorithm;
			}
			set
			{
				this.FHashAlgorithm = value;
			}
		}
		public byte TimeCost
		{
			get
			{
				return this.FTimeCost;
			}
			set
			{
				this.FTimeCost = value;
			}
		}
		public byte Parallelism
		{
			get
			{
				return this.FParallelism;
			}
			set
			{
				this.FParallelism = value;
			}
		}
		/// <summary>
		/// An exponent, not a size: Argon2 receives 2^MemoryCost.
		/// </summary>
		public byte MemoryCost
		{
			get
			{
				return this.FMemoryCost;
			}
			set
			{
				this.FMemoryCost = value;
			}
		}
	}
}
