// SBPDFUtils' unit functions the PDF document calls, absent from the repo: written from those callers.
namespace SBPDFUtils
{
	public class __Global
	{
		public static uint TickCounter()
		{
			return (uint)System.Environment.TickCount;
		}

		/// <summary>PNG predictors are 10-15 in a /DecodeParms /Predictor entry.</summary>
		public static bool IsPNGPredictor(int Predictor)
		{
			return Predictor >= 10 && Predictor <= 15;
		}

		/// <summary>Undoes the PNG row filters (None, Sub, Up, Average, Paeth): each row starts with its filter byte.</summary>
		public static byte[] DecodePNG(byte[] Buffer, int Start, int Count, int Columns, int Colors, int BitsPerComponent)
		{
			int bpp = System.Math.Max(1, Colors * BitsPerComponent / 8);
			int rowLen = (Columns * Colors * BitsPerComponent + 7) / 8;
			int rows = Count / (rowLen + 1);
			byte[] result = new byte[rows * rowLen];
			byte[] prev = new byte[rowLen];
			for (int r = 0; r < rows; r++)
			{
				int src = Start + r * (rowLen + 1);
				int filter = Buffer[src++];
				byte[] cur = new byte[rowLen];
				for (int i = 0; i < rowLen; i++)
				{
					int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, x = Buffer[src + i];
					switch (filter)
					{
						case 1: x += a; break;
						case 2: x += b; break;
						case 3: x += (a + b) / 2; break;
						case 4:
							int p = a + b - c, pa = System.Math.Abs(p - a), pb = System.Math.Abs(p - b), pc = System.Math.Abs(p - c);
							x += pa <= pb && pa <= pc ? a : (pb <= pc ? b : c);
							break;
					}
					cur[i] = (byte)x;
				}
				System.Array.Copy(cur, 0, result, r * rowLen, rowLen);
				prev = cur;
			}
			return result;
		}
	}
}
