/*
 * Fixed-size containers (ten ints, ten longs, sixteen uints, and groups of these) back a static
 * cache, TableCache, that lazily builds and keeps lookup tables. InitializeSeeds derives three
 * seed objects through a chain of Eop calls. EnsurePrimaryTable builds a 64-entry WordTriple table
 * from seedState, and EnsureSecondaryTable builds a 448-entry WordQuintet table from seedQuintet.
 * All state is static and shared across threads, with one lock per lazily built item. Both
 * builders read the seeds, so InitializeSeeds must run first; until then the seeds are freshly
 * constructed, unfilled blocks.
 */
namespace XmlEncryption
{
	/// <summary>
	/// Ten public int fields; the parameterless constructor leaves them all zero.
	/// </summary>
	internal sealed class IntVectorTen
	{
		public IntVectorTen()
		{
		}

		public IntVectorTen(int part1, int part2, int part3, int part4, int part5, int part6, int part7, int part8, int part9, int part10)
		{
			this.Part1 = part1;
			this.Part2 = part2;
			this.Part3 = part3;
			this.Part4 = part4;
			this.Part5 = part5;
			this.Part6 = part6;
			this.Part7 = part7;
			this.Part8 = part8;
			this.Part9 = part9;
			this.Part10 = part10;
		}

		public int Part1;
		public int Part2;
		public int Part3;
		public int Part4;
		public int Part5;
		public int Part6;
		public int Part7;
		public int Part8;
		public int Part9;
		public int Part10;
	}
}

namespace XmlEncryption
{

	/// <summary>
	/// Ten long slots with no constructor arguments; every slot starts at zero.
	/// </summary>
	internal sealed class LongVectorTen
	{
		public LongVectorTen()
		{
		}

		public long Slot1;
		public long Slot2;
		public long Slot3;
		public long Slot4;
		public long Slot5;
		public long Slot6;
		public long Slot7;
		public long Slot8;
		public long Slot9;
		public long Slot10;
	}
}

namespace XmlEncryption
{

	/// <summary>
	/// Groups three IntVectorTen instances, each created fresh per object.
	/// </summary>
	internal sealed class IntVectorTriple
	{
		public IntVectorTriple()
		{
		}

		public IntVectorTen LeftVector = new IntVectorTen();
		public IntVectorTen MiddleVector = new IntVectorTen();
		public IntVectorTen RightVector = new IntVectorTen();
	}
}

namespace XmlEncryption
{

	internal sealed class IntVectorQuad
	{
		public IntVectorQuad()
		{
		}

		public IntVectorTen FirstVector = new IntVectorTen();
		public IntVectorTen SecondVector = new IntVectorTen();
		public IntVectorTen ThirdVector = new IntVectorTen();
		public IntVectorTen FourthVector = new IntVectorTen();
	}
}

namespace XmlEncryption
{

	internal sealed class IntVectorQuadRight
	{
		public IntVectorQuadRight()
		{
		}

		public IntVectorTen FirstVectorRight = new IntVectorTen();
		public IntVectorTen SecondVectorRight = new IntVectorTen();
		public IntVectorTen ThirdVectorRight = new IntVectorTen();
		public IntVectorTen FourthVectorRight = new IntVectorTen();
	}
}

namespace XmlEncryption
{

	/// <summary>
	/// Unlike IntVectorTriple, the three-argument constructor stores the given instances
	/// themselves, so changes made through this object are visible to every other holder of those
	/// references.
	/// </summary>
	internal sealed class IntVectorTripleRef
	{
		public IntVectorTripleRef()
		{
			this.LeftRef = new IntVectorTen();
			this.MiddleRef = new IntVectorTen();
			this.RightRef = new IntVectorTen();
		}

		public IntVectorTripleRef(IntVectorTen left, IntVectorTen middle, IntVectorTen right)
		{
			this.LeftRef = left;
			this.MiddleRef = middle;
			this.RightRef = right;
		}

		public IntVectorTen LeftRef;
		public IntVectorTen MiddleRef;
		public IntVectorTen RightRef;
	}
}

namespace XmlEncryption
{

	internal sealed class IntVectorQuadB
	{
		public IntVectorQuadB()
		{
		}

		public IntVectorTen FirstQuadVector = new IntVectorTen();
		public IntVectorTen SecondQuadVector = new IntVectorTen();
		public IntVectorTen ThirdQuadVector = new IntVectorTen();
		public IntVectorTen FourthQuadVector = new IntVectorTen();
	}
}

namespace XmlEncryption
{

	/// <summary>
	/// Sixteen uint words; this is the block type that every word container in the file is built
	/// from.
	/// </summary>
	internal sealed class WordBlockSixteen
	{
		public WordBlockSixteen()
		{
		}

		public WordBlockSixteen(uint word1, uint word2, uint word3, uint word4, uint word5, uint word6, uint word7, uint word8, uint word9, uint word10, uint word11, uint word12, uint word13, uint word14, uint word15, uint word16)
		{
			this.Word1 = word1;
			this.Word2 = word2;
			this.Word3 = word3;
			this.Word4 = word4;
			this.Word5 = word5;
			this.Word6 = word6;
			this.Word7 = word7;
			this.Word8 = word8;
			this.Word9 = word9;
			this.Word10 = word10;
			this.Word11 = word11;
			this.Word12 = word12;
			this.Word13 = word13;
			this.Word14 = word14;
			this.Word15 = word15;
			this.Word16 = word16;
		}

		public uint Word1;
		public uint Word2;
		public uint Word3;
		public uint Word4;
		public uint Word5;
		public uint Word6;
		public uint Word7;
		public uint Word8;
		public uint Word9;
		public uint Word10;
		public uint Word11;
		public uint Word12;
		public uint Word13;
		public uint Word14;
		public uint Word15;
		public uint Word16;
	}
}

namespace XmlEncryption
{

	internal sealed class WordBlockPair
	{
		public WordBlockPair()
		{
		}

		public WordBlockSixteen StartBlock = new WordBlockSixteen();
		public WordBlockSixteen MiddleBlock = new WordBlockSixteen();
	}
}

namespace XmlEncryption
{

	internal sealed class WordQuintet
	{
		public WordQuintet()
		{
		}

		public WordBlockSixteen WordA = new WordBlockSixteen();
		public WordBlockSixteen WordB = new WordBlockSixteen();
		public WordBlockSixteen WordC = new WordBlockSixteen();
		public WordBlockSixteen WordD = new WordBlockSixteen();
		public WordBlockSixteen WordE = new WordBlockSixteen();
	}
}

namespace XmlEncryption
{

	internal sealed class WordQuintetState
	{
		public WordQuintetState()
		{
		}

		public WordBlockSixteen StateA = new WordBlockSixteen();
		public WordBlockSixteen StateB = new WordBlockSixteen();
		public WordBlockSixteen StateC = new WordBlockSixteen();
		public WordBlockSixteen StateD = new WordBlockSixteen();
		public WordBlockSixteen StateE = new WordBlockSixteen();
	}
}

namespace XmlEncryption
{

	internal sealed class WordTriple
	{
		public WordTriple()
		{
		}

		/// <summary>
		/// One of these is produced per primary-table entry, and BuildPrimaryTable post-processes
		/// each of its three blocks in the same way.
		/// </summary>
		public WordBlockSixteen KeyBlock = new WordBlockSixteen();
		public WordBlockSixteen ValueBlock = new WordBlockSixteen();
		public WordBlockSixteen WorkBlock = new WordBlockSixteen();
	}
}

namespace XmlEncryption
{

	/// <summary>
	/// Pairs a WordTriple with one extra block; BuildPrimaryTable splits it, putting TripleState
	/// into the table and HolderBlock into the blocks array.
	/// </summary>
	internal sealed class WordTripleHolder
	{
		public WordTripleHolder()
		{
		}

		public WordTriple TripleState = new WordTriple();
		public WordBlockSixteen HolderBlock = new WordBlockSixteen();
	}
}

namespace XmlEncryption
{

	/// <summary>
	/// Columns is set to the length of Constants by InitializeTableParameters, Rows bounds the word
	/// written at secondOffset + Rows - 1, and Shift is the bit added to that word when nonzero.
	/// </summary>
	internal sealed class TableParameters
	{
		public TableParameters(int rows, uint shift, int columns, uint[] constants)
		{
			this.Rows = rows;
			this.Shift = shift;
			this.Columns = columns;
			this.Constants = constants;
		}

		public int Rows;
		public uint Shift;
		public int Columns;
		public uint[] Constants;
	}
}

namespace XmlEncryption
{
	using System.Security.Cryptography;

	internal sealed class TableCache
	{
		public TableCache()
		{
		}

		/// <summary>
		/// Set to 8, 4 and 14 by EnsurePrimaryTable just before the primary table is built.
		/// </summary>
		public static int TableHeight;
		public static int TableDegree;
		public static int TableLength;
		public static WordTriple[] PrimaryTable = null;
		public static TableParameters TableParameters = null;
		private static WordBlockPair seedPair = new WordBlockPair();
		private static WordQuintet seedQuintet = new WordQuintet();
		private static WordQuintetState seedState = new WordQuintetState();
		private static uint[] parameterConstants = new uint[]{1420278541u, 3699850605u, 1916432554u, 3734191501u, 1361693039u, 1001465014u, 2201345046u};
		/// <summary>
		/// Flag for InitializeSeeds: it is checked once before taking seedLock and again inside it,
		/// so only one thread runs the seed chain.
		/// </summary>
		private static bool seedsInitialized = false;
		private static object seedLock = new object();
		private static object primaryTableLock = new object();
		private static object secondaryTableLock = new object();
		public static WordQuintet[] SecondaryTable;
		public static uint[] ComputedWords;

		/// <summary>
		/// The three Eop calls must run in this order, because each takes the previous seed as
		/// input: seedPair, then seedQuintet, then seedState.
		/// </summary>
		public static void InitializeSeeds()
		{
			if (!TableCache.seedsInitialized)
			{
				lock (TableCache.seedLock)
				{
					if (!TableCache.seedsInitialized)
					{
						Eop.kR(TableCache.seedPair);
						Eop.Ep(ref TableCache.seedQuintet, TableCache.seedPair);
						Eop.wx(ref TableCache.seedState, TableCache.seedQuintet);
						TableCache.seedsInitialized = true;
					}
				}
			}
		}

		public static void EnsurePrimaryTable()
		{
			// A null or empty table triggers a build. A null result from BuildPrimaryTable leaves
			// this check true, so the next call tries to build again.
			if (TableCache.PrimaryTable == null || TableCache.PrimaryTable.Length == 0)
			{
				lock (TableCache.primaryTableLock)
				{
					// Rechecked under the lock so that two threads racing past the outer test
					// build the table only once.
					if (TableCache.PrimaryTable == null || TableCache.PrimaryTable.Length == 0)
					{
						TableCache.TableHeight = 8;
						TableCache.TableDegree = 4;
						TableCache.TableLength = 14;
						TableCache.PrimaryTable = TableCache.BuildPrimaryTable(TableCache.TableHeight, TableCache.TableDegree, TableCache.TableLength);
					}
				}
			}
		}

		public static void EnsureSecondaryTable()
		{
			if (TableCache.SecondaryTable == null || TableCache.SecondaryTable.Length == 0)
			{
				lock (TableCache.secondaryTableLock)
				{
					if (TableCache.SecondaryTable == null || TableCache.SecondaryTable.Length == 0)
					{
						TableCache.SecondaryTable = TableCache.BuildSecondaryTable();
					}
				}
			}
		}

		/// <summary>
		/// Returns the cached table if present. Otherwise it fills 448 entries: entry 0 comes from
		/// a copy of seedQuintet, and each later entry follows one more Eop.kC step on the running
		/// value.
		/// </summary>
		public static WordQuintet[] BuildSecondaryTable()
		{
			if (TableCache.SecondaryTable != null && TableCache.SecondaryTable.Length != 0)
			{
				return TableCache.SecondaryTable;
			}

			WordQuintet current = new WordQuintet();
			Eop.EY(ref current, TableCache.seedQuintet);
			// Every slot is allocated before use, so each Eop.EY call writes into its own instance
			// rather than a shared one.
			WordQuintet[] points = new WordQuintet[448];
			int i = 0;
			while (i < points.Length)
			{
				points[i] = new WordQuintet();
				i++;
			}
			Eop.EY(ref points[0], current);
			int j = 1;
			while (j <= points.Length - 1)
			{
				Eop.kC(current);
				Eop.EY(ref points[j], current);
				j++;
			}
			return points;
		}

		/// <summary>
		/// With height 8, degree 4 and length 14, the product is 448, which passes the 446 minimum.
		/// The table then has height &lt;&lt; (degree - 1) = 8 &lt;&lt; 3 = 64 entries, because
		/// subtraction binds tighter than the shift.
		/// </summary>
		private static WordTriple[] BuildPrimaryTable(int height, int degree, int length)
		{
			if (height < 1 || degree < 1 || length < 1 || height * degree * length < 446)
			{
				return null;
			}
			WordQuintetState state = new WordQuintetState();
			WordQuintetState runningState = new WordQuintetState();
			WordTripleHolder holder = new WordTripleHolder();
			WordBlockSixteen scratch = new WordBlockSixteen();
			// Uses the shared parameters, creating them on first use.
			if (TableCache.TableParameters == null)
			{
				TableCache.InitializeTableParameters();
			}
			Eop.EG(ref state, TableCache.seedState);
			WordTripleHolder[] holders = new WordTripleHolder[degree - 1];
			int index = 0;
			while (index < holders.Length)
			{
				holders[index] = new WordTripleHolder();
				index++;
			}
			WordBlockSixteen[] blocks = new WordBlockSixteen[height << degree - 1];
			WordBlockSixteen[] inverted = new WordBlockSixteen[height << degree - 1];
			WordTriple[] table = new WordTriple[height << degree - 1];
			int slot = 0;
			while (slot < table.Length)
			{
				table[slot] = new WordTriple();
				slot++;
			}
			slot = 0;
			while (slot < blocks.Length)
			{
				blocks[slot] = new WordBlockSixteen();
				inverted[slot] = new WordBlockSixteen();
				slot++;
			}
			uint[] words = new uint[28];
			// For 448 bits this gives 448 / 32 + 1 = 15 words, which passes the minimum of 14.
			int wordCount = height * degree * length / 32 + 1;
			if (wordCount < 14)
			{
				throw new CryptographicException("Should not happen.");
			}
			uint[] bits = new uint[wordCount];
			int allOnes = -1;
			int position = 0;
			while (position < wordCount)
			{
				bits[position] = (uint)allOnes;
				position++;
			}
			// With 448 % 32 = 0, this adds 1 << 0 = 1 to the all-ones last word. Truncated to uint
			// in the default unchecked context, bits[14] becomes 0.
			bits[wordCount - 1] = (uint)(((long)bits[wordCount - 1] & (long)((ulong)uint.MaxValue)) + (long)((ulong)(1u << height * degree * length % 32) & (ulong)uint.MaxValue));
			Eop.Y(ref bits, wordCount, 0u, TableCache.TableParameters);
			// The low bit of bits[0] picks which half of words receives the copy. If it is 1, bits
			// goes to words[14..27] and Eop.A fills words[0..13]; if it is 0, the halves swap.
			int firstOffset = 14 * ((int)bits[0] & 1);
			int secondOffset = 14 * (~(int)bits[0] & 1);
			for (int i = 0; i <= 13; i++)
			{
				words[firstOffset + i] = bits[i];
			}
			Eop.A(ref words, secondOffset, bits, 14, TableCache.TableParameters.Constants, TableCache.TableParameters.Columns, -1);
			if (TableCache.TableParameters.Shift != 0u)
			{
				// With Rows 14 this is the top word of the half that Eop.A filled. Shift 30 adds 1
				// << 30 to it, and any carry past 32 bits is lost.
				int last = secondOffset + TableCache.TableParameters.Rows - 1;
				words[last] = (uint)((long)(words[last] & (long)((ulong)uint.MaxValue)) + (long)((ulong)((ulong)(1u << (int)TableCache.TableParameters.Shift)) & (ulong)uint.MaxValue));
			}
			TableCache.ComputedWords = words;
			int row = 0;
			while (row <= height - 1)
			{
				// For each row, runningState starts from state. For each later i it is combined
				// with holder, which is taken from state after that i's advances. Each i advances
				// state length times in total: one Eop.kq, a snapshot into holders[i], then length
				// - 1 more.
				for (int i = 0; i <= degree - 1; i++)
				{
					if (i > 0)
					{
						Eop.wL(ref holder, state);
						Eop.wk(ref runningState, holder);
					}
					else
					{
						Eop.EG(ref runningState, state);
					}
					// On the very last row and degree step, the loop stops before advancing state
					// again, since nothing reads it afterwards.
					if (i == degree - 1 && row == height - 1)
					{
						break;
					}
					Eop.kq(state);
					if (i < degree - 1)
					{
						Eop.wL(ref holders[i], state);
					}
					for (int doubling = 0; doubling <= length - 2; doubling++)
					{
						Eop.kq(state);
					}
				}
				int step = 0;
				while (true)
				{
					// Steps through a Gray code. For row 0, gray runs 0,1,3,2,6,7,5,4, so target =
					// 7 ^ gray visits 7,6,4,5,1,0,2,3. Row r therefore fills each index from 8r to
					// 8r + 7 exactly once.
					int gray = step ^ step >> 1;
					int target = (row + 1 << degree - 1) - 1 ^ gray;
					Eop.wL(ref holder, runningState);
					Eop.EA(ref table[target], holder.TripleState);
					Eop.Ex(ref blocks[target], holder.HolderBlock);
					if (step >= (1 << degree - 1) - 1)
					{
						break;
					}
					// Only one bit differs between consecutive Gray values. For step 1, gray(1)=1
					// and gray(2)=3 give changed=2, so the loop finds bit 1, which stays within
					// holders' three entries.
					int changed = step + 1 ^ step + 1 >> 1 ^ gray;
					int bit = 0;
					while (changed > 1)
					{
						changed >>= 1;
						bit++;
					}
					// The old gray value decides the direction: if the bit is already set, Eop.wk
					// is applied with that holder; otherwise Eop.wE is. For step 1, gray 1 has bit
					// 1 clear, so Eop.wE runs.
					if ((gray & 1 << bit) > 0)
					{
						Eop.wk(ref runningState, holders[bit]);
					}
					else
					{
						Eop.wE(ref runningState, holders[bit]);
					}
					// The mask keeps the counter non-negative; & binds looser than +, so it
					// applies to step + 1.
					step = step + 1 & 2147483647;
				}
				row = row + 1 & 2147483647;
			}
			Eop.nx(ref inverted, blocks, height << degree - 1);
			// Each of the 64 entries has all three of its blocks run through the same nj, kk and
			// Ex sequence with that entry's inverted block, and the result is written back into
			// the entry.
			for (int entry = 0; entry <= (height << degree - 1) - 1; entry++)
			{
				Eop.nj(ref scratch, table[entry].KeyBlock, inverted[entry]);
				Eop.kk(ref scratch);
				Eop.Ex(ref table[entry].KeyBlock, scratch);
				Eop.nj(ref scratch, table[entry].ValueBlock, inverted[entry]);
				Eop.kk(ref scratch);
				Eop.Ex(ref table[entry].ValueBlock, scratch);
				Eop.nj(ref scratch, table[entry].WorkBlock, inverted[entry]);
				Eop.kk(ref scratch);
				Eop.Ex(ref table[entry].WorkBlock, scratch);
			}
			// A nonzero result here aborts the whole build, and nothing is stored in PrimaryTable.
			if (Eop.kx(inverted[0]) != 0)
			{
				throw new CryptographicException("Should not happen.");
			}
			return table;
		}

		/// <summary>
		/// Runs without a lock and only when no parameters exist yet; Columns becomes 7, the length
		/// of parameterConstants.
		/// </summary>
		public static void InitializeTableParameters()
		{
			if (TableCache.TableParameters == null)
			{
				int rows = 14;
				uint shift = 30u;
				int columns = TableCache.parameterConstants.Length;
				TableCache.TableParameters = new TableParameters(rows, shift, columns, TableCache.parameterConstants);
			}
		}
	}
}
