// Absent from the first commit: the HTTP common unit's classes the first-commit TElHTTPSClient uses, written from
// its calls: the request parameters, the parameters handed to a SAML adapter, the transfer/content coding processors
// (chunked framing, RFC 9112 7.1; gzip (RFC 1952) and deflate (zlib, RFC 1950) over BouncyCastle's zlib stream), the headers event and the
// unit's errors.
using System;
using System.IO;
using SBBaseClasses;
using SBStringList;
using Org.BouncyCastle.Utilities.Zlib;

namespace SBHTTPSCommon
{
	public delegate void TSBHTTPHeadersEvent(object Sender, TElStringList Headers);

	public enum TSBHTTPMultipartMode { hmpFormData, hmpRelated }

	public class EElHTTPSError : ESecureBlackboxError
	{
		public EElHTTPSError(string AMessage) : base(AMessage) { }
		public EElHTTPSError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElHTTPSError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}

	public class EElHTTPSContentError : EElHTTPSError
	{
		public EElHTTPSContentError(string AMessage) : base(AMessage) { }
	}

	/// <summary>The request header values TElHTTPSClient sends (empty: not sent; ContentLength and the range -1: unset).</summary>
	public partial class TElHTTPRequestParams : TSBDisposableBase
	{
		public string Accept = "";
		public string AcceptCharset = "";
		public string AcceptLanguage = "";
		public string Authorization = "";
		public string Connection = "";
		public long ContentLength = -1;
		public long ContentRangeStart = -1;
		public long ContentRangeEnd = -1;
		public long ContentRangeFullSize = -1;
		public string ContentType = "";
		public TElStringList Cookies = new TElStringList();
		public TElStringList CustomHeaders = new TElStringList();
		public DateTime Date = new DateTime(0);
		public string From = "";
		public string Host = "";
		public string IfMatch = "";
		public string IfNoneMatch = "";
		public string Password = "";
		public string Referer = "";
		public string UserAgent = "";
		public string Username = "";

		/// <summary>The Cookie header value: the cookies joined by "; ".</summary>
		public string Cookie
		{
			get
			{
				string[] Items = new string[Cookies.Count];
				for (int i = 0; i < Cookies.Count; i++)
					Items[i] = Cookies[i];
				return string.Join("; ", Items);
			}
		}

		public void Assign(TElHTTPRequestParams Source)
		{
			Accept = Source.Accept; AcceptCharset = Source.AcceptCharset; AcceptLanguage = Source.AcceptLanguage;
			Authorization = Source.Authorization; Connection = Source.Connection; ContentLength = Source.ContentLength;
			ContentRangeStart = Source.ContentRangeStart; ContentRangeEnd = Source.ContentRangeEnd;
			ContentRangeFullSize = Source.ContentRangeFullSize; ContentType = Source.ContentType;
			Cookies.Assign(Source.Cookies); CustomHeaders.Assign(Source.CustomHeaders); Date = Source.Date; From = Source.From;
			Host = Source.Host; IfMatch = Source.IfMatch; IfNoneMatch = Source.IfNoneMatch; Password = Source.Password;
			Referer = Source.Referer; UserAgent = Source.UserAgent; Username = Source.Username;
		}
	}

	/// <summary>The exchange state TElHTTPSClient hands to a SAML adapter and takes back from it.</summary>
	public class TElHTTPSClientParams : TSBDisposableBase
	{
		public string URL = "";
		public string NewURL = "";
		public string RelocationURL = "";
		public int RequestMethod;
		public int ServerStatusCode;
		public long ContentLength = -1;
		public string ContentType = "";
		public bool AllowRedirection;
		public bool DoReconnect;
		public bool IntoDataRedirection;
		public SBLists.TSBObjectList DataStreams;
		public SBLists.TSBObjectList SentStreams;
	}

	// The coding stages derive from the first-commit TElHTTPEncodingProcessor (SBHTTPCertRetriever/SBHTTPCertRetriever.cs): DecodeData
	// returns the decoded bytes, sets Processed to the input bytes consumed (the rest is passed again with more data) and its
	// last argument once the coding's end was read.

	public class TElHTTPChunkedProcessor : TElHTTPEncodingProcessor
	{
		bool FEncoding;
		long FChunkLeft;
		int FStage; // 0 size line, 1 chunk data, 2 CRLF after the data, 3 trailer, 4 done

		public override void Initialize(bool Encoding)
		{
			FEncoding = Encoding;
			FChunkLeft = 0;
			FStage = 0;
		}

		/// <summary>One chunk: the size in hex, CRLF, the data, CRLF (nothing for an empty block).</summary>
		public override byte[] EncodeData(byte[] Buffer, int Start, int Count)
		{
			if (Count <= 0)
				return SBUtils.__Global.EmptyArray();
			MemoryStream Res = new MemoryStream();
			byte[] Head = System.Text.Encoding.ASCII.GetBytes(Count.ToString("X") + "\r\n");
			Res.Write(Head, 0, Head.Length);
			Res.Write(Buffer, Start, Count);
			Res.Write(new byte[] { 13, 10 }, 0, 2);
			return Res.ToArray();
		}

		/// <summary>The data as a chunk, followed by the last chunk and an empty trailer.</summary>
		public byte[] EncodeLastData(byte[] Buffer, int Start, int Count)
		{
			return SBBufferUtils.__Global.SBConcatArrays(EncodeData(Buffer, Start, Count), System.Text.Encoding.ASCII.GetBytes("0\r\n\r\n"));
		}

		static int FindCRLF(byte[] Buffer, int From, int End)
		{
			for (int i = From; i + 1 < End; i++)
				if (Buffer[i] == 13 && Buffer[i + 1] == 10)
					return i;
			return -1;
		}

		public override byte[] DecodeData(byte[] Buffer, int Start, int Size, ref int Processed, ref bool NoMoreData)
		{
			MemoryStream Res = new MemoryStream();
			int Pos = Start, End = Start + Size;
			while (Pos < End && FStage != 4)
			{
				if (FStage == 1)
				{
					int N = (int)Math.Min(FChunkLeft, End - Pos);
					Res.Write(Buffer, Pos, N);
					Pos += N;
					FChunkLeft -= N;
					if (FChunkLeft == 0)
						FStage = 2;
					continue;
				}
				int Eol = FindCRLF(Buffer, Pos, End);
				if (Eol < 0)
					break;
				string Line = System.Text.Encoding.ASCII.GetString(Buffer, Pos, Eol - Pos);
				Pos = Eol + 2;
				if (FStage == 0)
				{
					int Semi = Line.IndexOf(';');
					if (Semi >= 0)
						Line = Line.Substring(0, Semi);
					long Len;
					if (!long.TryParse(Line.Trim(), System.Globalization.NumberStyles.HexNumber, null, out Len) || Len < 0)
						throw new EElHTTPSError(100362, "Invalid chunk size \"{0}\"", Line);
					FChunkLeft = Len;
					FStage = Len == 0 ? 3 : 1;
				}
				else if (FStage == 2)
				{
					if (Line.Length != 0)
						throw new EElHTTPSError(100362, "Invalid chunk end");
					FStage = 0;
				}
				else if (Line.Length == 0)
					FStage = 4;
			}
			Processed = Pos - Start;
			if (FStage == 4)
				NoMoreData = true;
			return Res.ToArray();
		}
	}

	/// <summary>gzip or deflate (zlib-wrapped) body coding over BouncyCastle's zlib stream (as SBZlib). Decoding keeps its
	/// state across blocks; Complete (NoMoreData) is set when the compressed stream's end was read.</summary>
	public class TElHTTPCompressedProcessor : TElHTTPEncodingProcessor
	{
		public bool Gzipped;
		public bool Deflated;
		public int CompressionLevel = 6;
		bool FEncoding;
		bool FStarted;
		bool FEnded;
		byte[] FHeader;
		ZStream FStream;

		public override void Initialize(bool Encoding)
		{
			FEncoding = Encoding;
			Reset();
		}

		public void Reset()
		{
			Gzipped = false;
			Deflated = false;
			FStarted = false;
			FEnded = false;
			FHeader = SBUtils.__Global.EmptyArray();
			if (FStream != null)
				FStream.inflateEnd();
			FStream = null;
		}

		/// <summary>The gzip header's length, or -1 while it is incomplete (RFC 1952 2.3: FEXTRA, FNAME, FCOMMENT, FHCRC).</summary>
		static int GzipHeaderLength(byte[] B)
		{
			if (B.Length < 10)
				return -1;
			if (B[0] != 0x1f || B[1] != 0x8b || B[2] != 8)
				throw new EElHTTPSError(100362, "Invalid gzip header");
			int Flags = B[3], Pos = 10;
			if ((Flags & 4) != 0)
			{
				if (B.Length < Pos + 2)
					return -1;
				Pos += 2 + (B[Pos] | (B[Pos + 1] << 8));
			}
			for (int Bit = 8; Bit <= 16; Bit <<= 1)
				if ((Flags & Bit) != 0)
				{
					while (Pos < B.Length && B[Pos] != 0)
						Pos++;
					if (Pos >= B.Length)
						return -1;
					Pos++;
				}
			if ((Flags & 2) != 0)
				Pos += 2;
			return Pos > B.Length ? -1 : Pos;
		}

		public override byte[] DecodeData(byte[] Buffer, int Start, int Size, ref int Processed, ref bool NoMoreData)
		{
			Processed = Size;
			byte[] Input = SBStrUtils.__Global.SBCopy(Buffer, Start, Size);
			if (!FStarted)
			{
				if (Gzipped)
				{
					FHeader = SBBufferUtils.__Global.SBConcatArrays(FHeader, Input);
					int HeaderLen = GzipHeaderLength(FHeader);
					if (HeaderLen < 0)
						return SBUtils.__Global.EmptyArray();
					Input = SBStrUtils.__Global.SBCopy(FHeader, HeaderLen, FHeader.Length - HeaderLen);
				}
				FStream = new ZStream();
				FStream.inflateInit(Gzipped);
				FStarted = true;
			}
			MemoryStream Res = new MemoryStream();
			if (FEnded || Input.Length == 0)
			{
				NoMoreData = FEnded;
				return Res.ToArray();
			}
			byte[] Chunk = new byte[16384];
			FStream.next_in = Input;
			FStream.next_in_index = 0;
			FStream.avail_in = Input.Length;
			while (true)
			{
				FStream.next_out = Chunk;
				FStream.next_out_index = 0;
				FStream.avail_out = Chunk.Length;
				int R = FStream.inflate(JZlib.Z_NO_FLUSH);
				if (R != JZlib.Z_OK && R != JZlib.Z_STREAM_END && R != JZlib.Z_BUF_ERROR)
					throw new EElHTTPSError(100362, "Error while decoding compressed content ({0})", R);
				Res.Write(Chunk, 0, Chunk.Length - FStream.avail_out);
				if (R == JZlib.Z_STREAM_END)
				{
					FEnded = true;
					break;
				}
				if (R == JZlib.Z_BUF_ERROR || (FStream.avail_in == 0 && FStream.avail_out > 0))
					break;
			}
			NoMoreData = FEnded;
			return Res.ToArray();
		}

		/// <summary>Compresses one block of a request body as a complete gzip member or zlib stream.</summary>
		public override byte[] EncodeData(byte[] Buffer, int Start, int Count)
		{
			MemoryStream Res = new MemoryStream();
			if (Gzipped)
			{
				using (Stream Z = new System.IO.Compression.GZipStream(Res, System.IO.Compression.CompressionMode.Compress, true))
					Z.Write(Buffer, Start, Count);
				return Res.ToArray();
			}
			ZStream D = new ZStream();
			D.deflateInit(CompressionLevel);
			D.next_in = Buffer;
			D.next_in_index = Start;
			D.avail_in = Count;
			byte[] Chunk = new byte[16384];
			int R;
			do
			{
				D.next_out = Chunk;
				D.next_out_index = 0;
				D.avail_out = Chunk.Length;
				R = D.deflate(JZlib.Z_FINISH);
				Res.Write(Chunk, 0, Chunk.Length - D.avail_out);
			}
			while (R == JZlib.Z_OK);
			D.deflateEnd();
			return Res.ToArray();
		}
	}
}
