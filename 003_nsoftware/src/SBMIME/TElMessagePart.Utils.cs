// Written from their caller (Core.MultipartMessage, the Utils component's engine): a parsed part's body position and length
// in the parsed stream (recorded by TElMultiPartList.Parse in the part's header; the body still transfer-encoded), and a
// fresh multipart boundary.
namespace SBMIME
{
	public partial class TElMessagePart
	{
		public int StreamPosBegin { get { return fHeader.fStreamPosBegin; } }

		public int BodyLen { get { return fHeader.fBodyLen; } }

		public partial class MetaClass
		{
			/// <summary>A boundary not expected in any body: a fixed prefix, a random number and the time in ticks.</summary>
			public string GenerateBoundary()
			{
				return "----=_Part_" + SBStrUtils.__Global.IntToStrPadLeft(__Global.Random.Next(1000000), 6, '0') + "_" + System.DateTime.UtcNow.Ticks.ToString("x");
			}
		}
	}
}
