/*
 * Reads and writes two binary records that describe an Office encryption transform: a header with
 * the transform's ID, name, type and three versions, and an encryption description with a name,
 * block size and cipher mode. Each class loads its fields from a stream in a fixed order through
 * base-class read helpers, and saves them in the same order so that saved data loads back. Both
 * throw an Office read or write error when given a null stream.
 */
#pragma warning disable 1587
namespace SBOfficeBinaryCore
{
	using System.IO;
	using SBUtils;
	
	using SBCustomCertStorage;
	using SBX509;
	using SBPublicKeyCrypto;
	using SBRSA;
	using SBDSA;
	using SBCryptoProv;
	using SBRandom;
	using SBConstants;
	using SBMD;
	using SBSHA;
	using SBASN1;
	using SBASN1Tree;

	using SBOfficeCommon;

	/// <summary>
	/// Represents an Office Transformation info header.
	/// </summary>
	public class TElOfficeTransformInfoHeader : TElOfficeBinaryObject
	{
		/// <summary>
		/// Loaded and saved in the order type, ID, name, then reader, updater and writer versions.
		/// </summary>
		internal string FTransformID;
		internal string FTransformName;
		internal uint FTransformType;
		internal TSBOfficeVersion FWriterVersion;
		internal TSBOfficeVersion FUpdaterVersion;
		internal TSBOfficeVersion FReaderVersion;
        
        /// <summary>
        /// Strings start empty and the type at zero; the three versions keep their default values
        /// until set or loaded.
        /// </summary>
        public TElOfficeTransformInfoHeader() : base()
		{
			__Global.SetLength(ref FTransformID, 0);
			__Global.SetLength(ref FTransformName, 0);
			FTransformType = 0;
		}

		/// <summary>
		/// Releases both strings before the base class cleans up.
		/// </summary>
		public override void Destroy()
		{
			__Global.ReleaseString(ref FTransformID);
			__Global.ReleaseString(ref FTransformName);
			base.Destroy();
		}

		public override void LoadFromStream(Stream Stream)
		{
			uint len;

			if (Stream == null)
				throw(new EElOfficeReadError(733956, "No Stream Available"));

			// The leading length is read only to move past it; its value does not affect later
			// reads.
			len = ReadUInt32(Stream);
			FTransformType = ReadUInt32(Stream);
			FTransformID = ReadUnicodeString(Stream);
			FTransformName = ReadUnicodeString(Stream);

			// The versions are read as reader, updater, writer, which is the same order
			// SaveToStream writes them.
			FReaderVersion = ReadVersion(Stream);
			FUpdaterVersion = ReadVersion(Stream);
			FWriterVersion = ReadVersion(Stream);
		}

		public override void SaveToStream(Stream Stream)
		{
			long pos, sz;

			if (Stream == null)
				throw(new EElOfficeWriteError(733956, "No Stream Available"));

			// Remembers where the record starts so the length field can be filled in once the ID
			// has been written.
			pos = Stream.Position;
			// Writes a zero placeholder for the length because the ID's encoded size is not known
			// yet.
			GetBytes32(Stream, 0);
			GetBytes32(Stream, FTransformType);
			WriteUnicodeString(Stream, FTransformID);
			sz = Stream.Position;
			Stream.Position = pos;
			// The length runs from the record start to the end of the ID only, not the name or
			// versions; for example, if the ID ends 28 bytes after pos, 28 is written.
			GetBytes32(Stream, (uint)(sz - pos));
			// Returns to the end of the ID so the name and versions follow it rather than
			// overwriting it.
			Stream.Position = sz;

			WriteUnicodeString(Stream, FTransformName);
			WriteVersion(Stream, FReaderVersion);
			WriteVersion(Stream, FUpdaterVersion);
			WriteVersion(Stream, FWriterVersion);
		}

		#region Properties
		/// <summary>
		/// The ID of this transformation.
		/// </summary>
		public string TransformID
		{
			get { return FTransformID; }
			set { FTransformID = value; }
		}
		
		/// <summary>
		/// The name of this transformation.
		/// </summary>
		public string TransformName
		{
			get { return FTransformName; }
			set { FTransformName = value; }
		}

		/// <summary>
		/// The type of this transformation.
		/// </summary>
		public uint TransformType
		{
			get { return FTransformType; }
			set { FTransformType = value; }
		}

		/// <summary>
		/// Required version of a reader.
		/// </summary>
		public TSBOfficeVersion ReaderVersion
		{
			get { return FReaderVersion; }
			set { FReaderVersion = value; }
		}

		/// <summary>
		/// Required version of an updater.
		/// </summary>
		public TSBOfficeVersion UpdaterVersion
		{
			get { return FUpdaterVersion; }
			set { FUpdaterVersion = value; }
		}

		/// <summary>
		/// Required version of a writer.
		/// </summary>
		public TSBOfficeVersion WriterVersion
		{
			get { return FWriterVersion; }
			set { FWriterVersion = value; }
		}
		#endregion
	}

	/// <summary>
	/// Represents an Office Binary Encryption transform info.
	/// </summary>
	public class TElOfficeEncryptionTransformInfo : TElOfficeBinaryObject
	{
		/// <summary>
		/// Saved and loaded as name, block size, cipher mode, then a reserved value of 4.
		/// </summary>
		internal string FEncryptionName;
		internal uint FEncryptionBlockSize;
		internal uint FCipherMode;

		public TElOfficeEncryptionTransformInfo() : base()
		{	
			__Global.SetLength(ref FEncryptionName, 0);
			FEncryptionBlockSize = 0;
			FCipherMode = 0;
		}

		public override void Destroy()
		{
			__Global.ReleaseString(ref FEncryptionName);
			base.Destroy();
		}

		public override void LoadFromStream(Stream Stream)
		{
			uint rreserved;

			if (Stream == null)
				throw(new EElOfficeReadError(733956, "No Stream Available"));
			
			FEncryptionName = ReadUTF8String(Stream);
			FEncryptionBlockSize = ReadUInt32(Stream);
			FCipherMode = ReadUInt32(Stream);
			// The reserved field must be exactly 4, or loading stops with error 733957.
			rreserved = ReadUInt32(Stream);
			if (rreserved != 4)
				throw(new EElOfficeReadError(733957, "Invalid reserved value"));
		}

		public override void SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw(new EElOfficeWriteError(733956, "No Stream Available"));
		
			WriteUTF8String(Stream, FEncryptionName);
			GetBytes32(Stream, FEncryptionBlockSize);
			GetBytes32(Stream, FCipherMode);
			// Always writes 4, so that LoadFromStream's reserved check accepts the saved data.
			GetBytes32(Stream, 4);
		}

		#region Properties
		/// <summary>
		/// The name of the encryption.
		/// </summary>
		public string EncryptionName
		{
			get { return FEncryptionName; }
			set { FEncryptionName = value; }
		}

		/// <summary>
		/// The block size used for encryption.
		/// </summary>
		public uint EncryptionBlockSize
		{
			get { return FEncryptionBlockSize; }
			set { FEncryptionBlockSize = value; }
		}

		/// <summary>
		/// The cipher mode used for encryption.
		/// </summary>
		public uint CipherMode
		{
			get { return FCipherMode; }
			set { FCipherMode = value; }
		}
		#endregion
	}

}	
