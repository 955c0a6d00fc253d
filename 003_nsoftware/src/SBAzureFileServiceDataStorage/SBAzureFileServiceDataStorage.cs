/*
 * Wraps shares, files and folders of an Azure file service store, along with their name/value
 * metadata and a cursor for paged listings. Each share, object, file and folder keeps a reference
 * to its owning TElAzureFileServiceDataStorage, and the methods that do actual work forward to it.
 * Shares add their own name to the call; objects, files and folders pass themselves. Paged listing
 * follows a fixed order: ListInit creates a TElAzureFileServiceDataStorageListState, ListNext is
 * called until Completed() is true, and ListFinal receives the state at the end.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SBDataStorage;

namespace SBAzureFileServiceDataStorage
{
	/// <summary>
	/// Stores metadata as two parallel string lists, where FNames[i] pairs with FValues[i]. Add,
	/// Remove, Clear and Assign each change both lists together so that the counts stay equal.
	/// Duplicate names are not rejected.
	/// </summary>
	public class TElAzureFileServiceMetadata : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// GetCount reads only this list, so FNames and FValues must stay the same length, or index
		/// lookups in FValues go out of range.
		/// </summary>
		protected internal SBStringList.TElStringList FNames;
		protected internal SBStringList.TElStringList FValues;


		protected internal string GetNames(int Index)
		{
			return FNames[Index];
		}

		protected internal string GetValues(int Index)
		{
			return FValues[Index];
		}

		protected internal int GetCount()
		{
			return FNames.Count;
		}

		public TElAzureFileServiceMetadata()
		{
			FNames = new SBStringList.TElStringList();
			FValues = new SBStringList.TElStringList();
		}

		/// <summary>
		/// A ref argument must match the parameter type exactly, so each field goes through the
		/// object temporary o1, and the result is cast back into the field. After this the lists
		/// are whatever FreeAndNil left, so the instance should not be used again.
		/// </summary>
		override public void Destroy()
		{
			object o1 = FNames;
			SBUtils.__Global.FreeAndNil(ref o1);
			FNames = (SBStringList.TElStringList)o1;
			o1 = FValues;
			SBUtils.__Global.FreeAndNil(ref o1);
			FValues = (SBStringList.TElStringList)o1;
			base.Destroy();
		}

		public void Clear()
		{
			FNames.Clear();
			FValues.Clear();
		}

		/// <summary>
		/// Clears first, so a null Source leaves this instance empty instead of throwing. Pairs are
		/// appended in the source's order, which keeps their indexes.
		/// </summary>
		public void Assign(TElAzureFileServiceMetadata Source)
		{
			Clear();
			if (Source != null)
			{
				// tmp0 is the last index. The if skips the do-while when the source is empty (tmp0
				// = -1). With Count 3, i takes 0, 1 and 2, and the loop stops when i reaches 3.
				int tmp0 = Source.Count - 1;
				int i = 0;
				if (i <= tmp0)
				do
				{
					// Source[i] is the Names indexer, and get_Values(i) gives the value at the
					// same position.
					FNames.Add(Source[i]);
					FValues.Add(Source.get_Values(i));
					i++;
				} while (i != tmp0 + 1);
			}
		}

		public void Remove(int Index)
		{
			FNames.RemoveAt(Index);
			FValues.RemoveAt(Index);
		}

		/// <summary>
		/// Returns the index reported by FNames.Add; the value goes to the matching position in
		/// FValues.
		/// </summary>
		public int Add(string Name, string Value)
		{
			int result = FNames.Add(Name);
			FValues.Add(Value);
			return result;
		}

		/// <summary>
		/// Scans names in order and returns the value of the first match, so with duplicate names
		/// later entries are never found. No match or an empty list returns EmptyString, which
		/// looks the same as a stored empty value.
		/// </summary>
		public string ValueByName(string Name)
		{
			string result = SBStrUtils.__Global.EmptyString;
			int tmp0 = FNames.Count - 1;
			int i = 0;
			// Same guarded do-while as Assign: tmp0 is -1 on an empty list, so no element is
			// touched.
			if (i <= tmp0)
			do
			{
				if (SBStrUtils.__Global.StringEquals(FNames[i],Name,true))
				{
					result = FValues[i];
					break;
				}
				i++;
			} while (i != tmp0 + 1);
			return result;
		}

		/// <summary>
		/// IndexerName shows the indexer as Names to other .NET languages. Values have no indexer
		/// and are read through get_Values instead.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Names")]
		public string this[int Index] => GetNames(Index);

		public string get_Values(int Index)
		{
			return GetValues(Index);
		}

		public int Count => GetCount();
	} // TElAzureFileServiceMetadata

	
	/// <summary>
	/// A share entry with name, last-modified time, ETag, quota, metadata and its owning storage.
	/// Most methods put FName in front of their arguments and forward to GetStorage(), so paths are
	/// relative to this share.
	/// </summary>
	public class TElAzureFileServiceDataStorageShare : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FName;
		protected internal DateTime FLastModified;
		protected internal string FETag;
		protected internal int FQuota;
		protected internal TElAzureFileServiceMetadata FMetadata;
		/// <summary>
		/// May be null; GetStorage then throws error 129043 before any forwarded call runs.
		/// </summary>
		protected internal TElAzureFileServiceDataStorage FStorage;


		protected internal TElAzureFileServiceDataStorage GetStorage()
		{
			if (FStorage == null)
				throw new EElAzureFileServiceDataStorageError(129043, "No owner storage assigned");
			return FStorage;
		}

		#region Dispose(bool Disposing)
		/// <summary>
		/// FDisposed guards against running twice. Metadata is freed only on an explicit dispose,
		/// and base.Dispose runs in finally so base cleanup still happens if freeing throws.
		/// FStorage is left alone because the share does not own its storage.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						object o1 = FMetadata;
						SBUtils.__Global.FreeAndNil(ref o1);
						FMetadata = (TElAzureFileServiceMetadata)o1;
					}
					FDisposed = true;
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}
		#endregion

		/// <summary>
		/// LastModified starts at the local time of construction and FQuota at the default 0. These
		/// hold until storage fills in real values.
		/// </summary>
		public TElAzureFileServiceDataStorageShare(TElAzureFileServiceDataStorage Storage)
		{
			FName = SBStrUtils.__Global.EmptyString;
			FLastModified = DateTime.Now;
			FETag = SBStrUtils.__Global.EmptyString;
			FMetadata = new TElAzureFileServiceMetadata();
			FStorage = Storage;
		}

		/// <summary>
		/// Copies name, time, ETag and metadata pairs. FQuota and FStorage are not copied, and
		/// Source must not be null.
		/// </summary>
		public void Assign(TElAzureFileServiceDataStorageShare Source)
		{
			FName = Source.Name;
			FLastModified = Source.LastModified;
			FETag = Source.ETag;
			FMetadata.Assign(Source.Metadata);
		}

		/// <summary>
		/// The clone is bound to the same storage. Because Assign skips FQuota, the clone's Quota
		/// stays 0.
		/// </summary>
		public TElAzureFileServiceDataStorageShare Clone()
		{
			TElAzureFileServiceDataStorageShare result = new TElAzureFileServiceDataStorageShare(FStorage);
			result.Assign(this);
			return result;
		}

		public void Release()
		{
			// `this` cannot be passed by ref, so the share goes through a local. Anything the
			// storage does to the reference changes only o1, not the caller's variable.
			TElAzureFileServiceDataStorageShare o1 = this;
			GetStorage().ReleaseShare(ref o1);
		}

		public TElAzureFileServiceDataStorageObject AcquireObject(string Path)
		{
			return GetStorage().AcquireObject(FName, Path);
		}

		/// <summary>
		/// The overloads that take SharedAccessSignature pass it along unchanged, next to the share
		/// name and path.
		/// </summary>
		public TElAzureFileServiceDataStorageObject AcquireObject(string Path, string SharedAccessSignature)
		{
			return GetStorage().AcquireObject(FName, Path, SharedAccessSignature);
		}

		public TElAzureFileServiceDataStorageFile AcquireFile(string Path)
		{
			return GetStorage().AcquireFile(FName, Path);
		}

		public TElAzureFileServiceDataStorageFile AcquireFile(string Path, string SharedAccessSignature)
		{
			return GetStorage().AcquireFile(FName, Path, SharedAccessSignature);
		}

		public TElAzureFileServiceDataStorageFolder AcquireFolder(string Path)
		{
			return GetStorage().AcquireFolder(FName, Path);
		}

		public TElAzureFileServiceDataStorageFolder AcquireFolder(string Path, string SharedAccessSignature)
		{
			return GetStorage().AcquireFolder(FName, Path, SharedAccessSignature);
		}

		/// <summary>
		/// The List overloads either fill a caller-supplied object list or return names as an
		/// array. Prefix and MaxCount are forwarded to narrow the result.
		/// </summary>
		public void List(TElDataStorageObjectList Objects)
		{
			GetStorage().List(FName, Objects);
		}

		public void List(TElDataStorageObjectList Objects, string Prefix, int MaxCount)
		{
			GetStorage().List(FName, Objects, Prefix, MaxCount);
		}

		public void List(TElDataStorageObjectList Objects, string Prefix, int MaxCount, string SharedAccessSignature)
		{
			GetStorage().List(FName, Objects, Prefix, MaxCount, SharedAccessSignature);
		}

		public string[] List()
		{
			string[] result = GetStorage().List(FName);
            return result;
		}

		public string[] List(string Prefix, int MaxCount)
		{
			string[] result = GetStorage().List(FName, Prefix, MaxCount);
            return result;
        }

		public string[] List(string Prefix, int MaxCount, string SharedAccessSignature)
		{
			string[] result = GetStorage().List(FName, Prefix, MaxCount, SharedAccessSignature);
            return result;
		}

		/// <summary>
		/// Starts a paged listing of this share. The returned state holds the share name, so the
		/// later ListNext calls need nothing from the share itself.
		/// </summary>
		public TElAzureFileServiceDataStorageListState ListInit()
		{
			return GetStorage().ListInit(FName);
		}

		public TElAzureFileServiceDataStorageListState ListInit(string Prefix)
		{
			return GetStorage().ListInit(FName, Prefix);
		}

		public TElAzureFileServiceDataStorageListState ListInit(string Prefix, string SharedAccessSignature)
		{
			return GetStorage().ListInit(FName, Prefix, SharedAccessSignature);
		}

		/// <summary>
		/// Only the state is forwarded, so which share is listed depends on the state, not on this
		/// share's FName.
		/// </summary>
		public void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects)
		{
			GetStorage().ListNext(State, Objects);
		}

		public void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects, 
			int MaxCount)
		{
			GetStorage().ListNext(State, Objects, MaxCount);
		}

		public string[] ListNext(TElAzureFileServiceDataStorageListState State)
		{
			string[] result = GetStorage().ListNext(State);
            return result;
		}

		public string[] ListNext(TElAzureFileServiceDataStorageListState State, int MaxCount)
		{
			string[] result = GetStorage().ListNext(State, MaxCount);
            return result;
		}

		/// <summary>
		/// State is passed by ref, so the storage can replace or clear the caller's variable when
		/// the listing ends.
		/// </summary>
		public void ListFinal(ref TElAzureFileServiceDataStorageListState State)
		{
			GetStorage().ListFinal(ref State);
		}

		/// <summary>
		/// The CreateObject overloads add the share name and forward. Folder, Handler, content
		/// headers, metadata and SharedAccessSignature are passed through as given.
		/// </summary>
		public TElAzureFileServiceDataStorageObject CreateObject(string Path)
		{
			return GetStorage().CreateObject(FName, Path);
		}

		public TElAzureFileServiceDataStorageObject CreateObject(string Path, bool Folder)
		{
			return GetStorage().CreateObject(FName, Path, Folder);
		}

		public TElAzureFileServiceDataStorageObject CreateObject(string Path, TElCustomDataStorageSecurityHandler Handler)
		{
			return GetStorage().CreateObject(FName, Path, Handler);
		}

		public TElAzureFileServiceDataStorageObject CreateObject(string Path, string ContentType, string ContentEncoding, 
			string ContentLanguage, string ContentMD5, string ContentDisposition, TElAzureFileServiceMetadata Metadata,
            TElCustomDataStorageSecurityHandler Handler)
		{
			return GetStorage().CreateObject(FName, Path, ContentType, ContentEncoding, ContentLanguage, ContentMD5, 
				ContentDisposition, Metadata, Handler);
		}

		public TElAzureFileServiceDataStorageObject CreateObject(string Path, string ContentType, string ContentEncoding,
			string ContentLanguage, string ContentMD5, string ContentDisposition, TElAzureFileServiceMetadata Metadata,
			string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler)
		{
			return GetStorage().CreateObject(FName, Path, ContentType, ContentEncoding, ContentLanguage, ContentMD5, 
				ContentDisposition, Metadata, SharedAccessSignature, Handler);
		}

		/// <summary>
		/// The folder variants take optional metadata and a signature, forwarded as given.
		/// </summary>
		public TElAzureFileServiceDataStorageFolder CreateFolder(string Path)
		{
			return GetStorage().CreateFolder(FName, Path);
		}

		public TElAzureFileServiceDataStorageFolder CreateFolder(string Path, TElAzureFileServiceMetadata Metadata)
		{
			return GetStorage().CreateFolder(FName, Path, Metadata);
		}

		public TElAzureFileServiceDataStorageFolder CreateFolder(string Path, TElAzureFileServiceMetadata Metadata,
			string SharedAccessSignature)
		{
			return GetStorage().CreateFolder(FName, Path, Metadata, SharedAccessSignature);
		}

		/// <summary>
		/// Folder, where given, is forwarded to select between deleting a file and a folder at
		/// Path.
		/// </summary>
		public void DeleteObject(string Path)
		{ 
			GetStorage().DeleteObject(FName, Path);
		}

		public void DeleteObject(string Path, bool Folder)
		{
			GetStorage().DeleteObject(FName, Path, Folder);
		}

		public void DeleteObject(string Path, bool Folder, string SharedAccessSignature)
		{
			GetStorage().DeleteObject(FName, Path, Folder, SharedAccessSignature);
		}

		public void DeleteFolder(string Path)
		{
			GetStorage().DeleteFolder(FName, Path);
		}

		/// <summary>
		/// Returns the storage's answer for Path within this share.
		/// </summary>
		public bool ObjectExists(string Path)
		{
			bool result = GetStorage().ObjectExists(FName, Path);
      return result;
		}

		public bool ObjectExists(string Path, bool Folder)
		{
			bool result = GetStorage().ObjectExists(FName, Path, Folder);
      return result;
		}

		public bool ObjectExists(string Path, bool Folder, string SharedAccessSignature)
		{
			bool result = GetStorage().ObjectExists(FName, Path, Folder, SharedAccessSignature);
      return result;
		}

		public bool FolderExists(string Path)
		{
			bool result = GetStorage().FolderExists(FName, Path);
	    return result;
		}

		/// <summary>
		/// The storage reads Data; Handler is forwarded with it.
		/// </summary>
		public void WriteObject(string Path, Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(FName, Path, Data, Handler);
		}

		public void WriteObject(string Path, Stream Data, string ContentType, string ContentEncoding, 
			string ContentLanguage, string ContentMD5, string ContentDisposition, TElAzureFileServiceMetadata Metadata, 
			TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(FName, Path, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, 
				ContentDisposition, Metadata, Handler);
		}

		public void WriteObject(string Path, Stream Data, string ContentType, string ContentEncoding,
			string ContentLanguage, string ContentMD5, string ContentDisposition, TElAzureFileServiceMetadata Metadata,
			string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(FName, Path, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, 
				ContentDisposition, Metadata, SharedAccessSignature, Handler);
		}

		public void ReadObject(string Path, Stream Strm)
		{
			GetStorage().ReadObject(FName, Path, Strm);
		}

		public void ReadObject(string Path, string SharedAccessSignature, Stream Strm)
		{
			GetStorage().ReadObject(FName, Path, SharedAccessSignature, Strm);
		}

		/// <summary>
		/// Offset and Size select the range, and the storage reports the byte count through the
		/// Read ref parameter.
		/// </summary>
		public void ReadBlock(string Path, Stream Strm, long Offset, long Size, ref long Read)
		{
			GetStorage().ReadBlock(FName, Path, Strm, Offset, Size, ref Read);
		}

		public void ReadBlock(string Path, string SharedAccessSignature, Stream Strm, long Offset, long Size, ref long Read)
		{
			GetStorage().ReadBlock(FName, Path, SharedAccessSignature, Strm, Offset, Size, ref Read);
		}

		/// <summary>
		/// The source is within this share, while the destination is named by DestShareName and can
		/// be another share. The result has the base object type.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(string SourcePath, string DestShareName, string DestPath, 
			TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject result = 
				GetStorage().CopyObject(FName, SourcePath, DestShareName, DestPath, NewMetadata, NewHandler);
        return result;
		}

		public TElCustomDataStorageObject CopyObject(string SourcePath, string SharedAccessSignature, 
			string DestShareName, string DestPath, string DestSharedAccessSignature, TElAzureFileServiceMetadata NewMetadata,
			TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject result = 
				GetStorage().CopyObject(FName, SourcePath, SharedAccessSignature, DestShareName, DestPath, 
        DestSharedAccessSignature, NewMetadata, NewHandler);
        return result;
		}

		public TElAzureFileServiceAccessPolicy GetACL()
		{
			// Passes the share object itself, not its name, so the storage has access to its whole
			// state.
			return GetStorage().GetShareACL(this);
		}

		public TElAzureFileServiceAccessPolicy GetACL(string SharedAccessSignature)
		{
			return GetStorage().GetShareACL(this, SharedAccessSignature);
		}

		public void SetACL(TElAzureFileServiceAccessPolicy Policy)
		{
			GetStorage().SetShareACL(this, Policy);
		}

		public void SetACL(string SharedAccessSignature, TElAzureFileServiceAccessPolicy Policy)
		{
			GetStorage().SetShareACL(this, SharedAccessSignature, Policy);
		}

		/// <summary>
		/// Read-only outside the assembly; the protected internal fields are written by code in the
		/// same assembly.
		/// </summary>
		public string Name => FName;

		public DateTime LastModified => FLastModified;

		public string ETag => FETag;

		public int Quota => FQuota;

		public TElAzureFileServiceMetadata Metadata => FMetadata;
	} // TElAzureFileServiceDataStorageShare

	
	/// <summary>
	/// Base type for entries inside a share. It keeps the share name, parent directory, type, ETag,
	/// time, encryption flag and metadata. Its operations pass the object itself to the owning
	/// storage.
	/// </summary>
	public class TElAzureFileServiceDataStorageObject : TElCustomDataStorageObject
	{
		protected internal TElAzureFileServiceDataStorage FStorage;
		protected internal string FShareName;
		protected internal TSBAzureFileServiceDataStorageObjectType FObjectType;
		protected internal string FParentDir;
		protected internal string FETag;
		protected internal DateTime FLastModified;
		protected internal bool FEncrypted;
		protected internal TElAzureFileServiceMetadata FMetadata;


		protected internal TElAzureFileServiceDataStorage GetStorage()
		{
			if (FStorage == null)
				throw new EElAzureFileServiceDataStorageError(129043, "No owner storage assigned");
			return FStorage;
		}

		/// <summary>
		/// Joins parent directory and name with "/". For ParentDir "docs/img" and Name "a.png" it
		/// returns "docs/img/a.png"; with an empty ParentDir it returns just "a.png".
		/// </summary>
		protected internal string GetFullName()
		{
			if (SBStrUtils.__Global.StringIsEmpty(FParentDir))
				return FName;
			else
				return FParentDir + "/" + FName;
		} 

		/// <summary>
		/// The type starts as otUnknown. The file and folder constructors overwrite it after this
		/// base constructor runs.
		/// </summary>
		public TElAzureFileServiceDataStorageObject(TElAzureFileServiceDataStorage AStorage, string AShareName)
		{
			FStorage = AStorage;
			FMetadata = new TElAzureFileServiceMetadata();
			FShareName = AShareName;
			FObjectType = TSBAzureFileServiceDataStorageObjectType.otUnknown;
			FName = SBStrUtils.__Global.EmptyString;
			FParentDir = SBStrUtils.__Global.EmptyString;
			FETag = SBStrUtils.__Global.EmptyString;
			FLastModified = DateTime.Now;
			FEncrypted = false;
		}
		
		/// <summary>
		/// Frees the metadata through the same object round trip used elsewhere, then calls
		/// base.Destroy.
		/// </summary>
		override public void Destroy()
		{
			object o1 = FMetadata;
			SBUtils.__Global.FreeAndNil(ref o1);
			FMetadata = (TElAzureFileServiceMetadata)o1;
			base.Destroy();
		}

		/// <summary>
		/// Runs the base copy first. The extra fields are copied only when Source is also an Azure
		/// object; otherwise only the base part changes. FObjectType and FStorage are never copied,
		/// so the type comes from the constructor that created this instance.
		/// </summary>
		override public void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
			if (Source is TElAzureFileServiceDataStorageObject)
			{
				FShareName = ((TElAzureFileServiceDataStorageObject)Source).ShareName;
				FName = ((TElAzureFileServiceDataStorageObject)Source).Name;
				FParentDir = ((TElAzureFileServiceDataStorageObject)Source).ParentDir;
				FETag = ((TElAzureFileServiceDataStorageObject)Source).ETag;
				FLastModified = ((TElAzureFileServiceDataStorageObject)Source).LastModified;
				FEncrypted = ((TElAzureFileServiceDataStorageObject)Source).Encrypted;
				FMetadata.Assign(((TElAzureFileServiceDataStorageObject)Source).Metadata);
			}
		}

		public void Release()
		{
			// A local of the base type is needed because ReleaseObject takes the base type by ref;
			// changes to the reference affect only o1.
			TElCustomDataStorageObject o1 = this;
			GetStorage().ReleaseObject(ref o1);
		}

		public bool Exists()
		{
			// Asks the storage using this object's own fields, not a path string.
			bool result = GetStorage().ObjectExists(this);
        return result;
		}

		public bool Exists(string SharedAccessSignature)
		{
			bool result = GetStorage().ObjectExists(this, SharedAccessSignature);
        return result;
		}

		/// <summary>
		/// The storage fills this instance in place.
		/// </summary>
		public void Refresh()
		{
			GetStorage().RefreshObject(this);
		}

		public void Delete()
		{
			// A local is passed by ref for the same reason as in Release.
			TElAzureFileServiceDataStorageObject o1 = this;
			GetStorage().DeleteObject(ref o1);
		}

		public void Delete(string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageObject o1 = this;
			GetStorage().DeleteObject(ref o1, SharedAccessSignature);
		}

		public string ShareName => FShareName;

		public TSBAzureFileServiceDataStorageObjectType ObjectType => FObjectType;

		public string ParentDir => FParentDir;

		/// <summary>
		/// Computed on each read from ParentDir and Name.
		/// </summary>
		public string FullName => GetFullName();

		public string ETag => FETag;

		public DateTime LastModified => FLastModified;

		public bool Encrypted => FEncrypted;

		public TElAzureFileServiceMetadata Metadata => FMetadata;
	} // TElAzureFileServiceDataStorageObject


	/// <summary>
	/// An object whose type is set to otFile. It adds size, content headers and a secondary
	/// metadata byte buffer.
	/// </summary>
	public class TElAzureFileServiceDataStorageFile : TElAzureFileServiceDataStorageObject
	{
		protected internal long FSize;
		protected internal string FContentType;
		protected internal string FContentMD5;
		protected internal string FContentEncoding;
		protected internal string FContentLanguage;
		protected internal string FContentDisposition;
		protected internal byte[] FSecMetadata;


		public TElAzureFileServiceDataStorageFile(TElAzureFileServiceDataStorage AStorage, string AShareName) :
			base(AStorage, AShareName)
		{
			FObjectType = TSBAzureFileServiceDataStorageObjectType.otFile;
			// Size starts at -1 rather than 0 until a value is assigned.
			FSize = -1;
			FContentType = SBStrUtils.__Global.EmptyString;
			FContentMD5 = SBStrUtils.__Global.EmptyString;
			FContentEncoding = SBStrUtils.__Global.EmptyString;
			FContentLanguage = SBStrUtils.__Global.EmptyString;
			FContentDisposition = SBStrUtils.__Global.EmptyString;
			// Starts as a zero-length array so that Assign's CloneArray always has an array to
			// work with.
			SBUtils.__Global.SetLength(ref FSecMetadata, 0);
		}


		/// <summary>
		/// The base override copies the shared fields first. File fields are copied only when
		/// Source is a file, and FSecMetadata is taken through CloneArray.
		/// </summary>
		override public void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
			if (Source is TElAzureFileServiceDataStorageFile)
			{
				FSize = ((TElAzureFileServiceDataStorageFile)Source).Size;
				FContentType = ((TElAzureFileServiceDataStorageFile)Source).ContentType;
				FContentMD5 = ((TElAzureFileServiceDataStorageFile)Source).ContentMD5;
				FContentEncoding = ((TElAzureFileServiceDataStorageFile)Source).ContentEncoding;
				FContentLanguage = ((TElAzureFileServiceDataStorageFile)Source).ContentLanguage;
				FContentDisposition = ((TElAzureFileServiceDataStorageFile)Source).ContentDisposition;
				
				FSecMetadata = SBBufferUtils.__Global.CloneArray(((TElAzureFileServiceDataStorageFile)Source).FSecMetadata);
			}
		}

		/// <summary>
		/// Assign is virtual, so the new file runs this class's override and receives both the base
		/// and file fields. Its type comes from the file constructor.
		/// </summary>
		override public TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject result = new TElAzureFileServiceDataStorageFile(FStorage, FShareName);
			result.Assign(this);
        return result;
		}

		/// <summary>
		/// The storage receives the file object itself, and with it the share, parent directory and
		/// name.
		/// </summary>
		public void Write(Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(this, Data, Handler);
		}

		public void Write(Stream Data, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(this, Data, SharedAccessSignature, Handler);
		}

		public void Read(Stream Strm)
		{
			GetStorage().ReadObject(this, Strm);
		}

		public void Read(string SharedAccessSignature, Stream Strm)
		{
			GetStorage().ReadObject(this, SharedAccessSignature, Strm);
		}

		/// <summary>
		/// The range read fills Strm, and the byte count comes back through Read.
		/// </summary>
		public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read)
		{
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read);
		}

		public void ReadBlock(string SharedAccessSignature, Stream Strm, long Offset, long Size, ref long Read)
		{
			GetStorage().ReadBlock(this, SharedAccessSignature, Strm, Offset, Size, ref Read);
		}

		/// <summary>
		/// The destination share and path are explicit; NewMetadata and NewHandler are forwarded
		/// for the copy.
		/// </summary>
		public TElCustomDataStorageObject Copy(string DestShareName, string DestPath, 
			TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject result = 
				GetStorage().CopyObject(this, DestShareName, DestPath, NewMetadata, NewHandler);
        return result;
		}

		public TElCustomDataStorageObject Copy(string SharedAccessSignature, string DestShareName, string DestPath, 
			string DestSharedAccessSignature, TElAzureFileServiceMetadata NewMetadata,
			TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject result = 
				GetStorage().CopyObject(this, SharedAccessSignature, DestShareName, DestPath, DestSharedAccessSignature,
				NewMetadata, NewHandler);
            return result;
		}

		public long Size => FSize;

		public string ContentType => FContentType;

		public string ContentMD5 => FContentMD5;

        public string ContentEncoding => FContentEncoding;

		public string ContentLanguage => FContentLanguage;

		public string ContentDisposition => FContentDisposition;
	} // TElAzureFileServiceDataStorageFile


	/// <summary>
	/// An object typed otFolder. Its List and ListInit calls pass the folder itself, so listing is
	/// scoped to its location in the share.
	/// </summary>
	public class TElAzureFileServiceDataStorageFolder : TElAzureFileServiceDataStorageObject
	{
		public TElAzureFileServiceDataStorageFolder(TElAzureFileServiceDataStorage AStorage, string AShareName) :
			base(AStorage, AShareName)
		{
			FObjectType = TSBAzureFileServiceDataStorageObjectType.otFolder;
		}

		/// <summary>
		/// Builds a folder and copies into it, so the clone keeps the folder type.
		/// </summary>
		override public TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject result = new TElAzureFileServiceDataStorageFolder(FStorage, FShareName);
			result.Assign(this);
        return result;
		}

		/// <summary>
		/// The overloads differ only in the Prefix, MaxCount and signature they forward.
		/// </summary>
		public void List(TElDataStorageObjectList Objects)
		{
			GetStorage().List(this, Objects);
		}

		public void List(TElDataStorageObjectList Objects, string Prefix, int MaxCount)
		{
			GetStorage().List(this, Objects, Prefix, MaxCount);
		}

		public void List(TElDataStorageObjectList Objects, string Prefix, int MaxCount, string SharedAccessSignature)
		{
			GetStorage().List(this, Objects, Prefix, MaxCount, SharedAccessSignature);
		}

		public string[] List()
		{
			string[] result = GetStorage().List(this);
        return result;
		}

		public string[] List(string Prefix, int MaxCount)
		{
			string[] result = GetStorage().List(this, Prefix, MaxCount);
        return result;
		}

		public string[] List(string Prefix, int MaxCount, string SharedAccessSignature)
		{
			string[] result = GetStorage().List(this, Prefix, MaxCount, SharedAccessSignature);
        return result;
		}

		/// <summary>
		/// Unlike the share version, this passes the folder itself, so the state can hold its
		/// directory path.
		/// </summary>
		public TElAzureFileServiceDataStorageListState ListInit()
		{
			return GetStorage().ListInit(this);
		}

		public TElAzureFileServiceDataStorageListState ListInit(string Prefix)
		{
			return GetStorage().ListInit(this, Prefix);
		}

		public TElAzureFileServiceDataStorageListState ListInit(string Prefix, string SharedAccessSignature)
		{
			return GetStorage().ListInit(this, Prefix, SharedAccessSignature);
		}

		/// <summary>
		/// Forwards only the state, which determines what is listed.
		/// </summary>
		public void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects)
		{
			GetStorage().ListNext(State, Objects);
		}

		public void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects, 
			int MaxCount)
		{
			GetStorage().ListNext(State, Objects, MaxCount);
		}

		public string[] ListNext(TElAzureFileServiceDataStorageListState State)
		{
			string[] result = GetStorage().ListNext(State);
        return result;
		}

		public string[] ListNext(TElAzureFileServiceDataStorageListState State, int MaxCount)
		{
			string[] result = GetStorage().ListNext(State, MaxCount);
        return result;
		}

		/// <summary>
		/// By ref, so the storage can clear the caller's state variable.
		/// </summary>
		public void ListFinal(ref TElAzureFileServiceDataStorageListState State)
		{
			GetStorage().ListFinal(ref State);
		}
	} // TElAzureFileServiceDataStorageFolder


	/// <summary>
	/// A cursor for paged listings. It holds share, directory path, prefix, signature, the
	/// continuation marker and whether a page has been fetched.
	/// </summary>
	public class TElAzureFileServiceDataStorageListState : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FShareName;
		protected internal string FDirPath;
		protected internal string FPrefix;
		protected internal string FSharedAccessSignature;
		/// <summary>
		/// Starts empty. Any non-empty marker means more pages remain.
		/// </summary>
		protected internal string FMarker;
		protected internal bool FExecuted;


		#region Dispose(bool Disposing)
		/// <summary>
		/// The state owns no disposable members, so only base disposal runs.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
						{}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}
		#endregion


		public TElAzureFileServiceDataStorageListState(string AShareName, string ADirPath, string APrefix,
			string ASharedAccessSignature)
		{
			FShareName = AShareName;
			FDirPath = ADirPath;
			FPrefix = APrefix;
			FSharedAccessSignature = ASharedAccessSignature;
			FMarker = SBStrUtils.__Global.EmptyString;
			FExecuted = false;
		}

		public bool Completed()
		{
			// Needs both flags. A new state has an empty marker but FExecuted false, so it is not
			// complete yet. After a fetch that leaves the marker empty, it is complete.
			bool result = FExecuted && SBStrUtils.__Global.StringIsEmpty(FMarker);
        return result;
		}
	} // TElAzureFileServiceDataStorageListState
} // SBAzureFileServiceDataStorage
