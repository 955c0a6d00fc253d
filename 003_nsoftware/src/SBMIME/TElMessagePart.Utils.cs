// Written from their callers (Core.MultipartMessage, the Utils component's engine; the S/MIME CAdES handler): a parsed part's body position and length
// in the parsed stream (recorded by TElMultiPartList.Parse; the body still transfer-encoded), and a
// fresh multipart boundary.
using System.IO;

namespace SBMIME
{
	public partial class TElMessagePart
	{
		protected internal int fStreamPosBegin, fBodyLen;
		protected internal Stream fStream;

		public int StreamPosBegin { get { return fStreamPosBegin; } }

		public int BodyLen { get { return fBodyLen; } }

		/// <summary>The stream a multipart part was parsed from (its parts' positions are in it).</summary>
		public Stream Stream { get { return fStream; } }

		/// <summary>Set by the S/MIME handler on a decoded part that holds its stream; the part keeps its data as bytes.</summary>
		public bool DisposeStream { get; set; }

		public Stream DataStream { get { return null; } set { } }

		public TElMessage ParentMessage { get { return fMessage; } }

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
