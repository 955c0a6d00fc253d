/*
 * Provides four groups of types. TElMultipartStreamPart is a Stream that reads and writes only a
 * window of a shared base stream, holding its owner's FCS lock around each access.
 * TElFTPSTransferThread downloads one chunk's byte range with that chunk's own FTPS client and
 * reports the result through OnFinish. The exception classes add no state and forward each
 * constructor's arguments to the matching base constructor. TElSimpleMIMEAttachment holds
 * attachment metadata and a content stream that it closes when it owns it.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBThreading;

namespace SBSimpleFTPS
{
	/// <summary>
	/// Reads and writes go to the absolute base position FStartPos + FBaseSize + FCurrOffset. For
	/// example, with StartPos 1000, BaseSize 200 and offset 50, the base stream is positioned at
	/// 1250.
	/// </summary>
	public class TElMultipartStreamPart : Stream
	{
		protected internal TElMultipartStreamAccess FOwner;
		protected internal Stream FBaseStream;
		/// <summary>
		/// Start of this part, measured from FBaseSize in the base stream.
		/// </summary>
		protected internal Int64 FStartPos;
		/// <summary>
		/// Part length in bytes. FCurrOffset stays within 0..FSize because every setter clamps it
		/// and reads and writes never move it past FSize.
		/// </summary>
		protected internal Int64 FSize;
		protected internal Int64 FBaseSize;
		protected internal Int64 FCurrOffset;
		protected internal Boolean FDisposed;

		/// <summary>
		/// Destroy runs at most once. FDisposed is set in the finally block, so a Destroy that
		/// throws is still not repeated on a second Dispose.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (Disposing && !FDisposed)
			{
				try
				{
					Destroy();
				}
				finally
				{
					FDisposed = true;
				}
			}
			base.Dispose(Disposing);
		}

		public TElMultipartStreamPart(TElMultipartStreamAccess Owner, Stream BaseStream, Int64 BaseSize, Int64 StartPos, Int64 Size)
		{
			FOwner = Owner;
			FBaseStream = BaseStream;
			FStartPos = StartPos;
			FBaseSize = BaseSize;
			FSize = Size;
			FCurrOffset = 0;
			FDisposed = false;
		}

		/// <summary>
		/// Only drops the references and does not close the base stream.
		/// </summary>
		public virtual void Destroy()
		{
			FOwner = null;
			FBaseStream = null;
		}

		public override Boolean CanRead
		{
			get
			{
				Boolean result = default(Boolean);
				result = true;
				return result;
			}
		}

		public override Boolean CanSeek
		{
			get
			{
				Boolean result = default(Boolean);
				result = true;
				return result;
			}
		}

		public override Boolean CanWrite
		{
			get
			{
				Boolean result = default(Boolean);
				result = true;
				return result;
			}
		}

		public override Int64 Length
		{
			get
			{
				Int64 result = default(Int64);
				result = FSize;
				return result;
			}
		}

		/// <summary>
		/// Out-of-range values are clamped instead of rejected: with FSize 100, setting 150 gives
		/// 100 and setting -5 gives 0.
		/// </summary>
		public override Int64 Position
		{
			get
			{
				Int64 result = default(Int64);
				result = FCurrOffset;
				return result;
			}
			set
			{
				FCurrOffset = SBUtils.__Global.Max(SBUtils.__Global.Min(value, FSize), 0);
			}
		}

		/// <summary>
		/// Nothing is buffered here, so there is nothing to flush.
		/// </summary>
		public override void Flush()
		{
		}

		/// <summary>
		/// Each origin is clamped to 0..FSize. With FSize 100: End with -30 gives 70, Current with
		/// +500 from 20 gives 100, and End with +10 stays at 100.
		/// </summary>
		public override Int64 Seek(Int64 Offset, SeekOrigin Origin)
		{
			Int64 result = default(Int64);
			switch (Origin)
			{
				case SeekOrigin.Begin:
					{
						FCurrOffset = SBUtils.__Global.Max(SBUtils.__Global.Min(Offset, FSize), 0);
						break;
					}
				case SeekOrigin.Current:
					{
						FCurrOffset = SBUtils.__Global.Max(SBUtils.__Global.Min(FCurrOffset + Offset, FSize), 0);
						break;
					}
				case SeekOrigin.End:
					{
						FCurrOffset = SBUtils.__Global.Max(SBUtils.__Global.Min(FSize + Offset, FSize), 0);
						break;
					}
			}
			result = FCurrOffset;
			return result;
		}

		/// <summary>
		/// The part's length is fixed by the constructor, so this call has no effect.
		/// </summary>
		public override void SetLength(Int64 Value)
		{
		}

		/// <summary>
		/// The seek and the read happen under the same lock, so no other holder of FCS can move the
		/// shared base stream between them.
		/// </summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			int result = default(int);
			FOwner.FCS.WaitToWrite();
			try
			{
				FBaseStream.Seek(FStartPos + FCurrOffset + FBaseSize, SeekOrigin.Begin);
				// Limits the read to the bytes left in the part. With FSize 100, offset 90 and
				// Count 50, at most 10 bytes are read. At offset 100 the method returns 0, which
				// signals end of stream.
				result = (int) Math.Min(Count, FSize - FCurrOffset);
				result = FBaseStream.Read(Buffer, Offset, result);
				// Advances by the count actually read, which can be less than requested.
				FCurrOffset += result;
			}
			finally
			{
				FOwner.FCS.Done();
			}
			return result;
		}

		/// <summary>
		/// Uses the same lock and positioning as Read.
		/// </summary>
		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			FOwner.FCS.WaitToWrite();
			try
			{
				FBaseStream.Seek(FStartPos + FCurrOffset + FBaseSize, SeekOrigin.Begin);
				long BytesToWrite = 0;
				// Bytes past the end of the part are dropped without an error. With FSize 100,
				// offset 95 and Count 20, only 5 bytes are written.
				BytesToWrite = SBUtils.__Global.Min((long) Count, FSize - FCurrOffset);
				FBaseStream.Write(Buffer, Offset, (int) BytesToWrite);
				FCurrOffset += BytesToWrite;
			}
			finally
			{
				FOwner.FCS.Done();
			}
		}
	}

	class TElFTPSTransferThread : TElThread
	{
		protected internal TElFTPSTransferChunk FChunk;
		protected internal Boolean FSucceeded;
		protected internal SBTypes.TNotifyEvent FOnFinish;

		/// <summary>
		/// Runs the session in this order: open, login, owner notification, directory change, then
		/// a ranged receive into the chunk's stream. Close(true) runs whether or not the transfer
		/// succeeded.
		/// </summary>
		protected internal override void Execute()
		{
			try
			{
				FChunk.FClient.Open();
				try
				{
					FChunk.FClient.Login();
					FChunk.FOwner.DoInnerClientLoggedIn(FChunk.FClient);
					FChunk.FClient.Cwd(FChunk.FDir);
					FChunk.FClient.Receive(FChunk.FFilename, FChunk.FStream, FChunk.FStartPos, FChunk.FEndPos);
					FSucceeded = true;
				}
				finally
				{
					// An error from Close is passed to DefaultExceptionHandler and is rethrown
					// only when the handler returns true. Otherwise it is swallowed and does not
					// override FSucceeded.
					try
					{
						FChunk.FClient.Close(true);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						{
							throw;
						}
					}
				}
			}
			catch (Exception E)
			{
				// When the handler returns true, the exception leaves Execute, so OnFinish is not
				// raised and FChunk is not cleared.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				FSucceeded = false;
			}

			// Handlers get this thread and can still read FChunk and FSucceeded. The chunk
			// reference is released only after they return.
			if (FOnFinish != null)
				FOnFinish(this);
			FChunk = null;
		}

		/// <summary>
		/// Passes true to the base CreateSuspended parameter. FSucceeded starts false, so only a
		/// completed Receive reports success.
		/// </summary>
		public TElFTPSTransferThread(TElFTPSTransferChunk Chunk) : base (true)
		{
			FChunk = Chunk;
			FSucceeded = false;
		}

		/// <summary>
		/// Leaves FChunk unset, so a chunk has to be assigned before Execute runs.
		/// </summary>
		public TElFTPSTransferThread(Boolean CreateSuspended) : base (CreateSuspended)
		{
		}

		public event SBTypes.TNotifyEvent OnFinish
		{
			add { FOnFinish += value; }
			remove { FOnFinish -= value; }
		}

		public override TElThread.MetaClass GetMetaClass()
		{
			return TElFTPSTransferThread.MetaClass.Instance;
		}

		/// <summary>
		/// Lets callers create these threads through the shared Instance object, either with a
		/// chunk or with only a suspension flag, without naming the class.
		/// </summary>
		public new class MetaClass : TElThread.MetaClass
		{
			public static readonly TElFTPSTransferThread.MetaClass Instance = new TElFTPSTransferThread.MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElFTPSTransferThread);
			}

			public Object CreateWithChunk(TElFTPSTransferChunk Chunk)
			{
				return new TElFTPSTransferThread(Chunk);
			}

			public override Object @new(Boolean CreateSuspended)
			{
				return new TElFTPSTransferThread(CreateSuspended);
			}
		}
	}
}

namespace SBSimpleFTPSServer
{
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Each overload passes its code, format and parameters unchanged to the same-shaped
	/// EElFTPSServerError constructor.
	/// </summary>
	public class EElSimpleFTPSServerError : SBFTPSServer.EElFTPSServerError
	{
		public EElSimpleFTPSServerError(String AMessage) : base (AMessage)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessage) : base (AErrorCode, AMessage)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) : base (AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessageFormat, String Param1) : base (AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base (AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleFTPSServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}

namespace SBSimpleMIME
{
	public class TElSimpleMIMEAttachment : TSBDisposableBase
	{
		protected internal String FContentDisposition;
		protected internal String FContentId;
		protected internal String FContentType;
		protected internal Stream FContentStream;
		/// <summary>
		/// Ownership flag: when true, the current stream is closed and freed when it is replaced or
		/// when the attachment is destroyed.
		/// </summary>
		protected internal Boolean FDisposeStream;
		protected internal String FName;

		/// <summary>
		/// The previous stream is closed and freed only when this attachment owns it.
		/// Assigning the stream that is already set keeps it open.
		/// </summary>
		protected internal void SetContentStream(Stream Value)
		{
			if ((FContentStream != null) && (FContentStream != Value) && FDisposeStream)
			{
				FContentStream.Close();
				if (FDisposeStream)
				{
					// FreeAndNil takes a ref Object, so the stream goes through a local of that
					// type and the result is copied back before the new value is stored.
					Object Tmp = FContentStream;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					FContentStream = (Stream) Tmp;
				}
			}

			FContentStream = Value;
		}

		/// <summary>
		/// Defaults to the generic binary type and attachment disposition. FDisposeStream starts
		/// true, so an assigned stream is owned unless the caller clears the flag.
		/// </summary>
		public TElSimpleMIMEAttachment() : base()
		{
			FContentDisposition = "attachment";
			FContentId = SBStrUtils.__Global.EmptyString;
			FContentType = "application/octet-stream";
			FContentStream = null;
			FDisposeStream = true;
			FName = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			// Releases the content stream first, so an owned stream is closed before the strings
			// and the base object are torn down.
			this.SetContentStream(null);
			SBUtils.__Global.ReleaseString(ref FContentDisposition);
			SBUtils.__Global.ReleaseString(ref FContentId);
			SBUtils.__Global.ReleaseString(ref FContentType);
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}

		/// <summary>
		/// If the file cannot be opened, FileStream throws before the attachment is changed.
		/// Otherwise the previous stream is released under the old ownership setting, and the new
		/// file stream is then marked owned.
		/// </summary>
		public void AttachFile(String FileName)
		{
			this.ContentStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
			FDisposeStream = true;
			// Keeps only the file name without the directory, so "docs/report.pdf" becomes
			// "report.pdf".
			this.Name = Path.GetFileName(FileName);
		}

		public String ContentDisposition { get {  return FContentDisposition; } set { FContentDisposition = value; } }

		public String ContentId { get {  return FContentId; } set { FContentId = value; } }

		/// <summary>
		/// Assignment goes through SetContentStream, so replacing an owned stream closes it.
		/// </summary>
		public Stream ContentStream { get {  return FContentStream; } set { this.SetContentStream(value); } }

		public String ContentType { get {  return FContentType; } set { FContentType = value; } }

		public String Name { get {  return FName; } set { FName = value; } }

		/// <summary>
		/// Changing this after a stream is assigned decides whether that stream is closed at the
		/// next replacement or at Destroy.
		/// </summary>
		public Boolean DisposeStream { get {  return FDisposeStream; } set { FDisposeStream = value; } }
	}
}

namespace SBSimpleOAuth2
{
	/// <summary>
	/// Each overload passes its code, format and parameters unchanged to the same-shaped
	/// ESecureBlackboxError constructor.
	/// </summary>
	public class EElSimpleOAuth2ClientError : ESecureBlackboxError
	{

		public EElSimpleOAuth2ClientError(String AMessage) : base (AMessage)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessage) : base (AErrorCode, AMessage)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) : base (AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessageFormat, String Param1) : base (AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base (AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleOAuth2ClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
