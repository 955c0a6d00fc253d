using System.IO;

// Written from its caller (Message.SMimeCAdES.cs, PrepareBody): the MIME unit's base64 decoding stream, absent from every file of
// the repo. Only the members called: the stream over base64 text and _CopyTo, which writes the decoded bytes.
namespace MimeEncoding
{
	public class TElMimeEncodingStream : SBBaseClasses.TSBDisposableBase
	{
		protected Stream FSource;

		/// <summary>Writes the decoded source (from its position) to Dest; returns the bytes written.</summary>
		public virtual long _CopyTo(Stream Dest, long Count)
		{
			return 0;
		}
	}

	public class TElBase64Stream : TElMimeEncodingStream
	{
		public TElBase64Stream(Stream Source, int LineLength, int Options)
		{
			FSource = Source;
		}

		public override long _CopyTo(Stream Dest, long Count)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int b;
			while ((b = FSource.ReadByte()) >= 0) if (b > 32) sb.Append((char)b);
			byte[] data = System.Convert.FromBase64String(sb.ToString());
			Dest.Write(data, 0, data.Length);
			return data.Length;
		}
	}
}
