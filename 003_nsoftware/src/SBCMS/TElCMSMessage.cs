using System;
using SBCMS;
using System.IO;
using SBPKCS7;

namespace SBCMS
{
	using SBRandom;
	using SBStreams;
	using SBUtils;
	
	/// <summary>
	/// Represents a cryptographic message built according to Cryptographic Message Syntax (CMS) standard.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElCMSMessage : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// A CMS content.
		/// </summary>
		/// <remarks>
		/// CMS content is a stream that follows <b>Content Type</b> field of
		/// the message. For standard CMS content types the content
		/// must be a DER-encoded ASN.1 structure.
		/// </remarks>
		/// <seealso cref="TElCMSContent"/>
		public TElCMSContent Content { get { return FContent; } }
		protected internal TElCMSContent FContent;

		protected internal SBPKCS7.TElPKCS7Message FMessage;
		protected internal Stream FStream;

		/// <summary>
		/// Specifies whether the message content is detached.
		/// </summary>
		/// <remarks>
		/// If the message is detached, it does not include either whole message content or
		/// message content digest.
		/// </remarks>
		/// <seealso cref="TElPKCS7Message"/>
		public bool Detached { get { return FDetached; } set { FDetached = value; } }
		protected internal bool FDetached;

		/// <summary>
		/// Specifies whether undefined size should take place while signing
		/// the message or not.
		/// </summary>
		/// <remarks>
		/// Since values of some fields in the message (such as a message digest
		/// included into a signature or an encrypted content) can be known
		/// only after the processing, by default the corresponding fields of the
		/// resulting PKCS#7 message are saved with undefined lengths. Disable this
		/// option if you supplied a valid length of message content and you need
		/// all fields of the message to be saved with their actual lengths.
		/// <para><b>true</b> by default.</para>
		/// </remarks>
		/// <seealso cref="TElPKCS7Message"/>
		public bool UseUndefSize { get { return FUseUndefSize; } set { FUseUndefSize = value; } }
		protected internal bool FUseUndefSize;
		
		/// <summary>
		/// Set to <c>true</c> if opening the message in read-only mode is required.
		/// </summary>
		/// <remarks>
		/// As the name implies, read-only open mode allows reading a message, but not
		/// modifying it. When the message is open in this mode, the object does not
		/// allow singing, encrypting, changing message parameters, or saving to a stream.
		/// It is recommended that you open all messages in read-only mode if you are positive that you
		/// won't need to modify the messages you're working with. This may improve performance and
		/// allow you to open a read-only file for reading.
		/// <para><b>false</b> by default.</para>
		/// </remarks>
		/// <seealso cref="Open">Open</seealso>
		public bool ReadOnly { get { return FReadOnly; } set { FReadOnly = value; } }
		protected internal bool FReadOnly;

		protected internal bool
			FNew;

        protected internal virtual void AfterLoad()
		{
		}

		protected internal virtual void BeforeSave()
		{
		}

		#region Constructor & Destructor
		public TElCMSMessage()
		{
			FContent = null;
			FUseUndefSize = true;
			FReadOnly = false;
			this.Reset();
		}

		public override void Destroy()
		{
			this.Reset();
			System.Object __tempObject0 = FMessage;
			SBUtils.__Global.FreeAndNil(ref __tempObject0);
			FMessage = (SBPKCS7.TElPKCS7Message) __tempObject0;
			base.Destroy();
		}

		protected internal virtual void Reset()
		{
			FNew = true;
			System.Object __tempObject0;
			if (FMessage != null)
			{
				__tempObject0 = FMessage;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				FMessage = (SBPKCS7.TElPKCS7Message) __tempObject0;
			}
			FMessage = new TElPKCS7Message();
			if (FContent != null)
			{
				__tempObject0 = FContent;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				FContent = (TElCMSContent) __tempObject0;
			}
			FStream = null;
		}
		#endregion

		/// <summary>
		/// Clears the message.
		/// </summary>
		/// <remarks>
		/// This method clears the messages and removes
		/// all signed or encrypted data.
		/// </remarks>
		public void Clear()
		{
			this.Reset();
		}

		/// <summary>
		/// Creates a new empty message.
		/// </summary>
		public void CreateNew(Stream DataStream, long Offset, long Size)
		{
			this.Reset();

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			this.FContent = new TElCMSContent();
			this.FContent.Init(DataStream, Offset, Size);
		}

		/// <summary>
		/// Creates a new empty message.
		/// </summary>
		public void CreateNew(byte[] Buffer, int StartIndex, int Size)
		{
			this.Reset();

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			this.FContent = new TElCMSContent();
			this.FContent.Init(Buffer, StartIndex, Size);
		}

		/// <summary>
        /// Opens a message from a stream.
		/// </summary>
		/// <remarks>
        /// Use this method to open a message from the specified stream. Message may
        /// be opened either in read-only or read-write mode - refer <see cref="ReadOnly"/>
		/// property for details. If the message
		/// is open in read-only mode, all signing and encrypting operations do not change
		/// the source message. Note that your application is responsible for closing
		/// both streams after finish working with them.
		/// </remarks>
		/// <seealso cref="Save">Save</seealso>
		/// <seealso cref="Close">Close</seealso>
		/// <param name="CMSStream">The stream containing the message.</param>
		/// <param name="DataStream">The stream containing opened document data.</param>
 		public void Open(Stream CMSStream, Stream DataStream, long CMSCount = 0, long DataCount = 0)
		{
			this.Reset();

			int res = FMessage.LoadFromStream(CMSStream, FReadOnly, (int) CMSCount);
			if (res != 0)
			{
				throw new EElCMSError(9232, res, "Failed to load CMS message, error {0}", res);
			}

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			this.FNew = false;
			this.FStream = CMSStream;

			if (DataStream != null)
			{
				this.FContent = new TElCMSContent();
				this.FContent.Init(DataStream, 0, DataCount);
			}
			else
				this.FContent = null;

			this.FUseUndefSize = this.FMessage.UseUndefSize;

			this.AfterLoad();
		}

		/// <summary>
		/// Saves a message to a stream.
		/// </summary>
		/// <param name="DestStream">The stream message will be saved to.</param>
		/// <seealso cref="Open">Open</seealso>
		public void Save(Stream DestStream)
		{
			if (DestStream != null)
			{
				if (this.FStream == DestStream)
				{
					throw new EElCMSError(9287, "Cannot save message to source stream");
				}

				SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

				this.FMessage.UseUndefSize = this.FUseUndefSize;

				this.BeforeSave();

				this.FMessage.SaveToStream(DestStream);
			}
		}

		/// <summary>
		/// Closes the message.
		/// </summary>
		/// <remarks>
		/// The Close method closes the message. Use this method when modifications
		/// are complete to release the resources held by the message. This method
		/// may be also used to abandon the current document without saving it.
		/// </remarks>
		/// <seealso cref="Open">Open</seealso>
		/// <seealso cref="Save">Save</seealso>
		/// <seealso cref="CreateNew">CreateNew</seealso>
		public void Close()
		{
			this.FMessage.Reset();
		}
	}
}
