#if HAS_INLINE
using System.Runtime.CompilerServices;
#endif
using System.Net.NetworkInformation;
using System.Net.Sockets;
using SBConstants;
using SBTypes;


using SBBufferUtils;





using SBEncoding;






using Pdf;


using SBPDFUtils;


using SBPublicKeyCrypto;
using SBRandom;

using SBSocket;



using SBRSA;

using SBStrUtils;
using SBStringList;
using SBTSPClient;
using SBUtils;





using SBPDFCore;




using SBMIME;
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;

using SBMessages;




using SBPKCS10;
using SBPKCS12;



namespace Pdf
{
	public class TElPDFMetricW2 : SBBaseClasses.TSBDisposableBase {
		protected internal int FCount;
		protected internal int[] FCIDFirst;
		protected internal int[] FCIDLast;
		protected internal int[] FWidth;
		protected internal int[] FVX;
		protected internal int[] FVY;
		protected internal SBPDFCore.TElPDFArray CreateWidthArray(TElPDFDocument Doc) {
			int i;
			SBPDFCore.TElPDFArray r;
			SBPDFCore.TElPDFReal num;
			SBPDFCore.TElPDFArray ret = new SBPDFCore.TElPDFArray(Doc.FPDFFile);
			int stop = FCount - 1;
			for (i = 0; i <= stop; ++i)
			{
				if (FCIDLast[i] == 0)
				{
					num = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
					num.IntValue = FCIDFirst[i];
					ret.Add(num);
					r = new SBPDFCore.TElPDFArray(Doc.FPDFFile);
					SBPDFCore.__Global.AddIntObjectToArray(r, FWidth[i]);
					SBPDFCore.__Global.AddIntObjectToArray(r, FVX[i]);
					SBPDFCore.__Global.AddIntObjectToArray(r, FVY[i]);
					ret.Add(r);
				}
				else
				{
					num = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
					num.IntValue = FCIDFirst[i];
					ret.Add(num);
					num = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
					num.IntValue = FCIDLast[i];
					ret.Add(num);
					num = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
					num.IntValue = FWidth[i];
					ret.Add(num);
					num = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
					num.IntValue = FVX[i];
					ret.Add(num);
					num = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
					num.IntValue = FVY[i];
					ret.Add(num);
				}
			}

			return ret;
		}
		
		public TElPDFMetricW2() : base() {
			SBUtils.__Global.SetLength(ref FCIDFirst, 0);
			SBUtils.__Global.SetLength(ref FCIDLast, 0);
			SBUtils.__Global.SetLength(ref FWidth, 0);
			SBUtils.__Global.SetLength(ref FVX, 0);
			SBUtils.__Global.SetLength(ref FVY, 0);
			FCount = 0;
		}
		
		public override void Destroy()  {
			SBUtils.__Global.ReleaseArray(ref FCIDFirst);
			SBUtils.__Global.ReleaseArray(ref FCIDLast);
			SBUtils.__Global.ReleaseArray(ref FWidth);
			SBUtils.__Global.ReleaseArray(ref FVX);
			SBUtils.__Global.ReleaseArray(ref FVY);
			base.Destroy();
		}
		public void Add(int CID, int Width, int VX, int VY) {
			if (FCount >= (FWidth != null ? FWidth.Length : 0))
			{
				SBUtils.__Global.SetLength(ref FCIDFirst, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FCIDLast, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FWidth, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FVX, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FVY, FCount + (FCount >> 2) + 1);
			}
			FCIDFirst[FCount] = CID;
			FCIDLast[FCount] = 0;
			FWidth[FCount] = Width;
			FVX[FCount] = VX;
			FVY[FCount] = VY;
			FCount++;
		}
		
		public void AddRange(int First, int Last, int Width, int VX, int VY) {
			if (FCount >= (FWidth != null ? FWidth.Length : 0))
			{
				SBUtils.__Global.SetLength(ref FCIDFirst, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FCIDLast, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FWidth, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FVX, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FVY, FCount + (FCount >> 2) + 1);
			}
			FCIDFirst[FCount] = First;
			FCIDLast[FCount] = Last;
			FWidth[FCount] = Width;
			FVX[FCount] = VX;
			FVY[FCount] = VY;
			FCount++;
		}
	}
} // Pdf
