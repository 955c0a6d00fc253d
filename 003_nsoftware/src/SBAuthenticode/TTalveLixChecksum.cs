// Written from its callers: the PE image checksum TTalveLixManager keeps while it reads, hashes and rewrites a
// file (absent everywhere). The file is summed as little-endian 16-bit words with the carry folded back in after each
// word; Finish folds once more and adds the file size. The callers skip the 4-byte checksum field themselves.
namespace SBAuthenticode
{
	public class TTalveLixChecksum : SBBaseClasses.TSBDisposableBase
	{
		protected internal uint FSum;
		// A chunk may end between the two bytes of a word: the low byte waits here for the next chunk.
		protected internal int FPendingByte = -1;

		public void Update(byte[] Buffer, int Offset, int Size)
		{
			int I = Offset;
			int Last = Offset + Size;
			if ((FPendingByte >= 0) && (I < Last))
			{
				AddWord((uint) (FPendingByte | (Buffer[I] << 8)));
				FPendingByte = -1;
				I++;
			}
			while (I + 1 < Last)
			{
				AddWord((uint) (Buffer[I] | (Buffer[I + 1] << 8)));
				I += 2;
			}
			if (I < Last)
			{
				FPendingByte = Buffer[I];
			}
		}

		public void Update(byte[] Buffer)
		{
			Update(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
		}

		/// <summary>
		/// Leaves the running sum as it is, so the same object can be finished for more than one size.
		/// </summary>
		public uint Finish(uint FileSize)
		{
			uint Sum = FSum;
			if (FPendingByte >= 0)
			{
				Sum += (uint) FPendingByte;
				Sum = (Sum & 0xFFFF) + (Sum >> 16);
			}
			Sum = (Sum & 0xFFFF) + (Sum >> 16);
			return (Sum & 0xFFFF) + FileSize;
		}

		public void Clear()
		{
			FSum = 0;
			FPendingByte = -1;
		}

		protected internal void AddWord(uint Word)
		{
			FSum += Word;
			FSum = (FSum & 0xFFFF) + (FSum >> 16);
		}
	}
}
