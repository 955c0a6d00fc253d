/*
 * Declares the PKCS#7 exception type and TElPKCS7ContentPart, which exposes a run of content bytes
 * held either in a byte array or as a window of FSize bytes starting at FOffset in a stream. When
 * FStream is set it takes precedence and FContent is ignored; Size and Read both branch on that
 * test. Read seeks within the stream but puts its position back before returning.
 */
using System;
using System.IO;
namespace SBPKCS7
{
	
	/// <summary>
	/// Derives directly from ESecureBlackboxError and forwards every constructor unchanged, with
	/// the same overload set as the PKCS#5 and PKCS#8 error classes.
	/// </summary>
	public class EElPKCS7Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElPKCS7Error(string AMessage)
			: base(AMessage)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
	/// <summary>
	/// Adds no members of its own to what it inherits from SBPKCS7.__Global.
	/// </summary>
	public class Unit : SBPKCS7.__Global
	{
	}
	
	public class TElPKCS7ContentPart : SBBaseClasses.TSBDisposableBase
	{
		
		/// <summary>
		/// When non-null, content is read from this stream and FContent is not consulted.
		/// </summary>
		internal Stream FStream;
		
		/// <summary>
		/// Stream position of the window's first byte; Read adds StartOffset to it.
		/// </summary>
		internal int FOffset;
		
		/// <summary>
		/// Length of the stream window; GetSize reports it without checking how many bytes the
		/// stream really holds.
		/// </summary>
		internal int FSize;
		
		internal byte[] FContent;
		
		/// <summary>
		/// Example: with no stream and a 12-byte FContent the size is 12; with neither stream nor
		/// array it is 0.
		/// </summary>
		internal int GetSize()
		{
			int result;
			if (FStream == null)
			{
				if (FContent != null)
				{
					result = FContent.Length;
				}
				else
				{
					result = 0;
				}
			}
			else
			{
				result = FSize;
			}
			return result;
		}
		
		/// <summary>
		/// Only the in-memory array is released; FStream is left as it is.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FContent);
			base.Destroy();
		}
		
		/// <summary>
		/// StartOffset counts from the start of the part, not from FOffset; bytes land in Buffer
		/// from StartIndex on, and the return value is how many were placed there.
		/// </summary>
		public int Read(ref byte[] Buffer, int StartIndex, int Count, int StartOffset = 0)
		{
			long OldPos = 0;
			int result = 0;
			if (FStream == null)
			{
				long RequestedCount = Count;
				int ContentLength;
				if (FContent != null)
				{
					ContentLength = FContent.Length;
				}
				else
				{
					ContentLength = 0;
				}
				// Example: a 10-byte array, StartOffset 4 and Count 100 give Min(100, 6) = 6 bytes
				// copied.
				result = (int)SBUtils.__Global.Min(RequestedCount, (long)(ContentLength - StartOffset));
				SBBufferUtils.__Global.SBMove(FContent, StartOffset, Buffer, StartIndex, result);
			}
			else
			{
				// The position is saved so reading one part does not disturb other users of the
				// same stream; the finally block restores it even if the read throws.
				OldPos = FStream.Position;
				try
				{
					// Example: FOffset 100, FSize 50, StartOffset 10 and Count 64 seek to 110 and
					// ask for Min(64, 40) = 40 bytes.
					FStream.Position = StartOffset + FOffset;
					// The read is bounded by Count, the bytes left in the window and the stream's end.
					result = SBStreams.__Global.StreamReadAvailable(FStream, Buffer, StartIndex, (int)SBUtils.__Global.Min((long)Count, (long)(FSize - StartOffset)));
				}
				finally
				{
					FStream.Position = OldPos;
				}
			}
			return result;
		}
		
		public int Size
		{
			get
			{
				TElPKCS7ContentPart self = this;
				return self.GetSize();
			}
		}
	}
}
