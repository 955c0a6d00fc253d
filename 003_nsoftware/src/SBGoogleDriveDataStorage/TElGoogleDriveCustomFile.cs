/*
 * Defines three file object types for a Google Drive data storage: a base custom file, a regular
 * file that carries metadata read from JSON, and a document type. Each type has a nested MetaClass
 * singleton whose @new builds an instance bound to a given storage, and each GetMetaClass returns
 * that singleton, so storage code can create objects by class. TElGoogleDriveFile hands reading
 * and writing to its storage and asks the storage to finish uploading before it reports its ID.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using SBUtils;
using SBStrUtils;
using SBHTTP;
using SBCrypto;
using SBConstants;
using SBASN1Tree;
using SBDataStorage;
using SBGeneralTypes;
using SBHTTPConnection;
using SBHTTPTypes;
using SBHTTPServer;
using SBProviderUtils;
using SBJSON;
using SBCustomCertStorage;
namespace SBGoogleDriveDataStorage
{
	/* TElGoogleDriveCustomFile */
	public class TElGoogleDriveCustomFile : TElGoogleDriveDataStorageObject
	{
		public override TElGoogleDriveDataStorageObject.MetaClass GetMetaClass() => TElGoogleDriveCustomFile.MetaClass.Instance;
		public TElGoogleDriveCustomFile(TElGoogleDriveDataStorage AStorage) : base(AStorage)
		{
		}

		new public class MetaClass : TElGoogleDriveDataStorageObject.MetaClass
		{
			/// <summary>
			/// Set once by the static constructor; Instance returns this same object every time.
			/// </summary>
			internal static readonly TElGoogleDriveCustomFile.MetaClass FInstance;

			public MetaClass() : base()
			{
			}

			public static TElGoogleDriveCustomFile.MetaClass Instance
			{
				get
				{
					return FInstance;
				}
			}

			public override Type ActualType { get { return typeof(TElGoogleDriveCustomFile); } }

			static MetaClass()
			{
				FInstance = new TElGoogleDriveCustomFile.MetaClass();
			}
			/// <summary>
			/// Factory used through the metaclass, so callers can create a file bound to AStorage
			/// without naming the concrete type.
			/// </summary>
			public override object @new(TElGoogleDriveDataStorage AStorage)
			{
				return new TElGoogleDriveCustomFile(AStorage);
			}
		}
	}

	/* TElGoogleDriveFile */
	public class TElGoogleDriveFile : TElGoogleDriveCustomFile
	{
		protected internal string FFileExtension;

		protected internal long FFileSize;

		protected internal string FMD5Checksum;

		protected internal string FOriginalFileName;

		protected internal long FQuotaBytesUsed;

		/// <summary>
		/// Reset to empty by the constructor, Load and Clear, and copied by Assign.
		/// </summary>
		protected internal string FResumableUploadUrl;


		protected internal string ResumableUploadUrl
		{
			get
			{
				return FResumableUploadUrl;
			}
		}

		/// <summary>
		/// Calls the storage's FinishUploading for this object before returning the base
		/// identifier, so reading the ID always triggers that step first.
		/// </summary>
		protected internal override string GetID()
		{
			GetStorage().FinishUploading(this);
			return base.GetID();
		}

		/// <summary>
		/// Base fields are loaded first. Each file field then reads its JSON key, with the field's
		/// current value passed as the second argument. The resumable upload URL is not read from
		/// Data and is emptied after every load.
		/// </summary>
		protected internal override void Load(TElJsonObject Data, bool Update)
		{
			base.Load(Data, Update);
			FFileExtension = Data.GetStringValue("fileExtension", FFileExtension);
			FFileSize = Data.GetIntegerValue("size", FFileSize);
			FMD5Checksum = Data.GetStringValue("md5Checksum", FMD5Checksum);
			FOriginalFileName = Data.GetStringValue("originalFilename", FOriginalFileName);
			FQuotaBytesUsed = Data.GetIntegerValue("quotaBytesUsed", FQuotaBytesUsed);
			FResumableUploadUrl = SBStrUtils.__Global.EmptyString;
		}

		public TElGoogleDriveFile(TElGoogleDriveDataStorage AStorage) : base(AStorage)
		{
			FFileExtension = SBStrUtils.__Global.EmptyString;
			FFileSize = 0;
			FMD5Checksum = SBStrUtils.__Global.EmptyString;
			FOriginalFileName = SBStrUtils.__Global.EmptyString;
			FQuotaBytesUsed = 0;
			FResumableUploadUrl = SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// Releases the string fields before base.Destroy runs; the two long fields need no
		/// release.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FFileExtension);
			SBUtils.__Global.ReleaseString(ref FMD5Checksum);
			SBUtils.__Global.ReleaseString(ref FOriginalFileName);
			SBUtils.__Global.ReleaseString(ref FResumableUploadUrl);
			base.Destroy();
		}

		/// <summary>
		/// Base state is always copied. The file fields are copied only when Source is a
		/// TElGoogleDriveFile, so for any other source they keep their current values.
		/// </summary>
		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
			if (Source is TElGoogleDriveFile)
			{
				FFileExtension = (Source as TElGoogleDriveFile).FFileExtension;
				FFileSize = (Source as TElGoogleDriveFile).FFileSize;
				FMD5Checksum = (Source as TElGoogleDriveFile).FMD5Checksum;
				FOriginalFileName = (Source as TElGoogleDriveFile).FOriginalFileName;
				FQuotaBytesUsed = (Source as TElGoogleDriveFile).FQuotaBytesUsed;
				FResumableUploadUrl = (Source as TElGoogleDriveFile).FResumableUploadUrl;
			}
		}

		/// <summary>
		/// Resets this class's fields before clearing the base, the reverse of the order Load uses.
		/// </summary>
		public override void Clear()
		{
			FFileExtension = SBStrUtils.__Global.EmptyString;
			FFileSize = 0;
			FMD5Checksum = SBStrUtils.__Global.EmptyString;
			FOriginalFileName = SBStrUtils.__Global.EmptyString;
			FQuotaBytesUsed = 0;
			FResumableUploadUrl = SBStrUtils.__Global.EmptyString;
			base.Clear();
		}

		/// <summary>
		/// Builds a new file on the same storage, then Assign copies the base state and every file
		/// field, the upload URL included.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElGoogleDriveFile Result;
			Result = new TElGoogleDriveFile(FStorage);
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Passes this object and the stream to the storage's ReadObject.
		/// </summary>
		public void Read(Stream Data)
		{
			GetStorage().ReadObject(this, Data);
		}

		/// <summary>
		/// Passes this object, the stream and the security handler to the storage's WriteObject.
		/// </summary>
		public void Write(Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(this, Data, Handler);
		}

		public string FileExtension
		{
			get
			{
				return FFileExtension;
			}
		}

		public long FileSize
		{
			get
			{
				return FFileSize;
			}
		}

		public string MD5Checksum
		{
			get
			{
				return FMD5Checksum;
			}
		}

		public string OriginalFileName
		{
			get
			{
				return FOriginalFileName;
			}
		}

		public long QuotaBytesUsed
		{
			get
			{
				return FQuotaBytesUsed;
			}
		}

		public long Size
		{
			get
			{
				return FQuotaBytesUsed;
			}
		}

		public override TElGoogleDriveDataStorageObject.MetaClass GetMetaClass() => TElGoogleDriveFile.MetaClass.Instance;

		new public class MetaClass : TElGoogleDriveCustomFile.MetaClass
		{
			internal static readonly TElGoogleDriveFile.MetaClass FInstance;

			public MetaClass() : base()
			{
			}

			/// <summary>
			/// Hides the base Instance so callers get the TElGoogleDriveFile metaclass type without
			/// a cast.
			/// </summary>
			new public static TElGoogleDriveFile.MetaClass Instance
			{
				get
				{
					return FInstance;
				}
			}

			public override Type ActualType { get { return typeof(TElGoogleDriveFile); } }

			static MetaClass()
			{
				FInstance = new TElGoogleDriveFile.MetaClass();
			}
			public override object @new(TElGoogleDriveDataStorage AStorage)
			{
				return new TElGoogleDriveFile(AStorage);
			}
		}
	}

	/* TElGoogleDocument */
	public class TElGoogleDocument : TElGoogleDriveCustomFile
	{
		/// <summary>
		/// Adds no fields, so the overrides below only call the base implementation.
		/// </summary>
		public TElGoogleDocument(TElGoogleDriveDataStorage AStorage) : base(AStorage)
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
		}

		public override void Clear()
		{
			base.Clear();
		}

		/// <summary>
		/// Builds a new document on the same storage and copies state through Assign, so the clone
		/// keeps the TElGoogleDocument type.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElGoogleDocument Result;
			Result = new TElGoogleDocument(FStorage);
			Result.Assign(this);
			return Result;
		}

		public override TElGoogleDriveDataStorageObject.MetaClass GetMetaClass() => TElGoogleDocument.MetaClass.Instance;

		new public class MetaClass : TElGoogleDriveCustomFile.MetaClass
		{
			internal static readonly TElGoogleDocument.MetaClass FInstance;

			public MetaClass() : base()
			{
			}

			new public static TElGoogleDocument.MetaClass Instance
			{
				get
				{
					return FInstance;
				}
			}

			public override Type ActualType { get { return typeof(TElGoogleDocument); } }

			static MetaClass()
			{
				FInstance = new TElGoogleDocument.MetaClass();
			}
			/// <summary>
			/// Returns a TElGoogleDocument, so objects created through this metaclass are documents
			/// rather than regular files.
			/// </summary>
			public override object @new(TElGoogleDriveDataStorage AStorage)
			{
				return new TElGoogleDocument(AStorage);
			}
		}
	}
}
