// Absent from the first commit, written from their callers (Core/SBBMessageCompressor.cs and
// Core/nsoftware.SecureBlackboxMessageDecompressor.cs, the MessageCompressor/MessageDecompressor engines): CMS CompressedData
// (RFC 3274) over SBPKCS7's TElPKCS7Message and SBZlib (zlib format). Return codes follow the decryptor's: 8193 not a
// compressed message, 8198 malformed message, 8197 the compressed content does not inflate.
using System.IO;
using SBPKCS7;

namespace SBMessages
{
	public class TElMessageCompressor : SBBaseClasses.TSBControlBase
	{
		public TElMessageCompressor(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}

		public int CompressionLevel { get; set; } = 6;
		public byte[] ContentType { get; set; } = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
		/// <summary>A positive value writes the compressed content as a constructed OCTET STRING of pieces of this size.</summary>
		public int FragmentSize { get; set; }
		public bool UseUndefSize { get; set; }
		public event SBTypes.TSBProgressEvent OnProgress;

		public int Compress(Stream InStream, Stream OutStream, long InCount = 0)
		{
			byte[] data = __Global.ReadInput(InStream, InCount);
			SBZlib.TZlibContext ctx = new SBZlib.TZlibContext();
			SBZlib.__Global.InitializeCompression(ref ctx, CompressionLevel);
			byte[] body = null, tail = null;
			uint bodySize = 0, tailSize = 0;
			SBZlib.__Global.CompressEx(ref ctx, data, (uint)data.Length, ref body, ref bodySize, false);
			SBZlib.__Global.FinalizeCompressionEx(ref ctx, ref tail, ref tailSize);
			byte[] z = new byte[bodySize + tailSize];
			if (bodySize > 0)
				System.Array.Copy(body, z, bodySize);
			if (tailSize > 0)
				System.Array.Copy(tail, 0, z, bodySize, tailSize);
			bool cancel = false;
			if (OnProgress != null)
				OnProgress(this, data.Length, data.Length, ref cancel);

			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				msg.UseUndefSize = UseUndefSize;
				msg.ContentType = TSBPKCS7ContentType.ctCompressedData;
				msg.CompressedData.Version = 0;
				msg.CompressedData.ContentType = ContentType;
				msg.CompressedData.FragmentSize = FragmentSize;
				msg.CompressedData.CompressedContent = z;
				byte[] buf = null;
				int size = 0;
				msg.SaveToBuffer(ref buf, ref size);
				buf = new byte[size];
				msg.SaveToBuffer(ref buf, ref size);
				OutStream.Write(buf, 0, size);
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}
	}

	public class TElMessageDecompressor : SBBaseClasses.TSBControlBase
	{
		public TElMessageDecompressor(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}

		/// <summary>The content type of the last message decompressed.</summary>
		public byte[] ContentType { get; set; }
		public event SBTypes.TSBProgressEvent OnProgress;

		public int Decompress(Stream InStream, Stream OutStream, long InCount = 0)
		{
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				if (msg.LoadFromBuffer(__Global.ReadInput(InStream, InCount)) != 0)
					return 8198;
				if (msg.ContentType != TSBPKCS7ContentType.ctCompressedData)
					return 8193;
				ContentType = msg.CompressedData.ContentType;
				byte[] z = msg.CompressedData.CompressedContent ?? new byte[0];
				MemoryStream plain = new MemoryStream();
				SBZlib.TZlibContext ctx = new SBZlib.TZlibContext();
				SBZlib.__Global.InitializeDecompression(ref ctx);
				try
				{
					SBZlib.__Global.DecompressEx(ref ctx, z, (uint)z.Length, (b, n, p) => { plain.Write(b, 0, n); return true; }, null);
				}
				catch (System.Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					return 8197;
				}
				finally
				{
					SBZlib.__Global.FinalizeDecompressionEx(ref ctx);
				}
				bool cancel = false;
				if (OnProgress != null)
					OnProgress(this, z.Length, z.Length, ref cancel);
				plain.Position = 0;
				plain.CopyTo(OutStream);
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}
	}

	public partial class __Global
	{
		/// <summary>The rest of Stream (at most Count bytes when Count is positive).</summary>
		internal static byte[] ReadInput(Stream InStream, long InCount)
		{
			MemoryStream ms = new MemoryStream();
			byte[] chunk = new byte[32768];
			long left = InCount > 0 ? InCount : long.MaxValue;
			int n;
			while (left > 0 && (n = InStream.Read(chunk, 0, (int)System.Math.Min(chunk.Length, left))) > 0)
			{
				ms.Write(chunk, 0, n);
				left -= n;
			}
			return ms.ToArray();
		}
	}
}
