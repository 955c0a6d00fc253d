/*
 * Keeps a list of stored access policies that can be loaded from and saved as SignedIdentifiers
 * XML, a list of share entries bound to one storage object, and a file storage object carrying
 * size, modification time and ETag. Loading checks the root element, clears the current policies,
 * then adds one policy per SignedIdentifier element and lets each policy parse its own element.
 * Saving builds the XML by string concatenation, and the stream overload writes that string as
 * UTF-8. The policy list disposes its entries on removal, clearing and disposal, while the share
 * list's Clear only empties it.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using SBXMLCore;

namespace SBAzureFileServiceDataStorage { 

public class TElAzureFileServiceAccessPolicy : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// Holds TElAzureFileServiceSingleAccessPolicy entries owned by this list, which disposes each
	/// one when it is removed or cleared.
	/// </summary>
	protected ArrayList FPolicies;
	/// <summary>
	/// When true, SaveToXml passes the start and expiry times through URLEncode; the constructor
	/// sets it to false.
	/// </summary>
	protected bool FUseURLEncoding;
	
	protected string OptionalURLEncode(string S)
	{
		if (FUseURLEncoding)
			return SBEncoding.__Global.URLEncode(S);
		else
			return S;
	}
	
	/// <summary>
	/// Clears the list, which disposes every policy, before freeing it; base Dispose runs in
	/// finally even if clearing throws.
	/// </summary>
	protected override void Dispose(bool Disposing)
	{
		TElAzureFileServiceAccessPolicy self = this;
		if (!FDisposed)
		{
			try
			{
				if (Disposing)
				{
					self.Clear();
					object tmp = FPolicies;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FPolicies = (ArrayList)tmp;
				}
				FDisposed = true;
			}
			finally {
				base.Dispose(Disposing);
			}
		}
	}
	
	/// <summary>
	/// No range check here, so an out-of-range Index makes ArrayList throw.
	/// </summary>
	protected TElAzureFileServiceSingleAccessPolicy GetAccessPolicy(int Index)
	{
		return FPolicies[Index] as TElAzureFileServiceSingleAccessPolicy;
	}
	
	protected int GetCount()
	{
		return FPolicies.Count;
	}
	
	public TElAzureFileServiceAccessPolicy() : base()
	{
		FPolicies = new ArrayList();
		FUseURLEncoding = false;
	}
	
	public int AddPolicy()
	{
		// Returns the new entry's index, which equals the previous Count, e.g. 2 when two policies
		// already exist.
		return FPolicies.Add(new TElAzureFileServiceSingleAccessPolicy());
	}
	
	/// <summary>
	/// The policy is disposed before removal, so any reference a caller still holds points to a
	/// disposed object.
	/// </summary>
	public void RemovePolicy(int Index)
	{
		(FPolicies[Index] as TElAzureFileServiceSingleAccessPolicy).Dispose();
		FPolicies.RemoveAt(Index);
	}
	
	public void Clear()
	{
		// The loop visits indices 0 to Count-1 and is skipped when the list is empty; with Count
		// 3, i becomes 3 and indices 0, 1 and 2 are disposed.
		int i = FPolicies.Count - 1;
		int stop = 0;
		if (stop <= i)
		{
			i++;
			do
			{
				(FPolicies[stop] as TElAzureFileServiceSingleAccessPolicy).Dispose();
				stop++;
			} while (stop != i);
		}
		FPolicies.Clear();
	}
	
	public void LoadFromXml(string Xml)
	{
		TElAzureFileServiceAccessPolicy self = this;
		// The string goes to UTF-8 in a memory stream rewound to position 0, so the stream
		// overload parses from the first byte.
		MemoryStream ms = new MemoryStream();
		try
		{
			byte[] bts = SBStrUtils.__Global.StrToUTF8(Xml);
			ms.Write(bts, 0, bts != null ? bts.Length : 0);
			ms.Position = 0;
			self.LoadFromXml(ms);
		}
		finally {
			object tmp = ms;
			SBUtils.__Global.FreeAndNil(ref tmp);
			ms = (MemoryStream)tmp;
		}
	}
	
	public void LoadFromXml(Stream Stream)
	{
		TElAzureFileServiceAccessPolicy self = this;
		TElXMLDOMDocument doc = new TElXMLDOMDocument();
		try
		{
			doc.LoadFromStream(Stream, false, 4, "utf-8", false);
			// The root's local name must match SignedIdentifiers exactly, or error 129035 is
			// thrown before Clear, leaving existing policies untouched.
			if (SBStrUtils.__Global.CompareStr(doc.DocumentElement.LocalName, "SignedIdentifiers") != 0)
				throw new EElAzureFileServiceDataStorageError(129035, "Unexpected message");
			// Clearing here makes a successful load replace the current policies rather than
			// append to them.
			self.Clear();
			TElXMLDOMNodeList lst = doc.DocumentElement.ChildNodes;
			if (lst != null)
			{
				int i = lst.Length - 1;
				int stop = 0;
				if (stop <= i)
				{
					i++;
					do
					{
						// Text nodes such as whitespace, and elements with any other name, are
						// skipped.
						if ((lst[stop] as TElXMLDOMElement != null) && (SBStrUtils.__Global.CompareStr(lst[stop].LocalName, "SignedIdentifier") == 0))
						{
							int idx = self.AddPolicy();
							try
							{
								self.GetAccessPolicy(idx).LoadFromXml(lst[stop] as TElXMLDOMElement);
							}
							catch (Exception E)
							{
								// If the handler returns true the exception propagates; otherwise
								// the entry added for this element is removed and loading moves on
								// to the next child.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
									throw;
								self.RemovePolicy(idx);
							}
						}
						stop++;
					} while (stop != i);
				}
			}
		}
		finally {
			object tmp = doc;
			SBUtils.__Global.FreeAndNil(ref tmp);
			doc = (TElXMLDOMDocument)tmp;
		}
	}
	
	public string SaveToXml()
	{
		TElAzureFileServiceAccessPolicy self = this;
		// Elements are joined with no whitespace between them.
		string strres = @"<?xml version=""1.0"" encoding=""utf-8""?><SignedIdentifiers>";
		int i = self.Count - 1;
		int stop = 0;
		if (stop <= i)
		{
			i++;
			do
			{
				strres = strres + "<SignedIdentifier><Id>";
				self[stop].PrepareID();
				strres = strres + self[stop].ID;
				strres = strres + "</Id><AccessPolicy>";
				// The OLE automation zero date serves as the unset value, so a time equal to it
				// produces no Start element; Expiry below works the same way.
				if (self[stop].StartTime != DateTime.FromOADate(0))
					strres = strres + "<Start>" + self.OptionalURLEncode(SBDateUtils.__Global.DateTimeToISO8601Time(self[stop].StartTime, false)) + "</Start>";
				if (self[stop].ExpiryTime != DateTime.FromOADate(0))
					strres = strres + "<Expiry>" + self.OptionalURLEncode(SBDateUtils.__Global.DateTimeToISO8601Time(self[stop].ExpiryTime, false)) + "</Expiry>";
				// A null or empty Permissions string omits the element; unlike the times, the text
				// is written without URL encoding.
				if (((self[stop].Permissions != null) ? self[stop].Permissions.Length : 0) > 0)
					strres = strres + "<Permission>" + self[stop].Permissions + "</Permission>";
				strres = strres + "</AccessPolicy></SignedIdentifier>";
				stop++;
			} while (stop != i);
		}
		return strres + "</SignedIdentifiers>";
	}
	
	/// <summary>
	/// Writes at the stream's current position and does not close or rewind the stream.
	/// </summary>
	public void SaveToXml(Stream Stream)
	{
		TElAzureFileServiceAccessPolicy self = this;
		string bts2 = self.SaveToXml();
		byte[] bts = SBStrUtils.__Global.StrToUTF8(bts2);
		Stream.Write(bts, 0, bts != null ? bts.Length : 0);
	}
	
	/// <summary>
	/// IndexerName gives the indexer the name AccessPolicies for languages that see indexers as
	/// named properties.
	/// </summary>
	[IndexerName("AccessPolicies")]
	public TElAzureFileServiceSingleAccessPolicy this[int Index]
	{
		get {
			TElAzureFileServiceAccessPolicy self = this;
			return self.GetAccessPolicy(Index);
		}
	}
	
	public int Count
	{
		get {
			TElAzureFileServiceAccessPolicy self = this;
			return self.GetCount();
		}
	}
	
	public bool UseURLEncoding
	{
		get {
			return FUseURLEncoding;
		}
		set {
			FUseURLEncoding = value;
		}
	}
}

public class TElAzureFileServiceDataStorageShareList : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// Holds TElAzureFileServiceDataStorageShare entries; Clear only empties this list and does not
	/// dispose them.
	/// </summary>
	protected internal ArrayList FItems;
	/// <summary>
	/// Every share created by AddShare is constructed with this storage.
	/// </summary>
	protected internal TElAzureFileServiceDataStorage FStorage;
	
	/// <summary>
	/// Metadata is applied through the new share's FMetadata.Assign rather than by replacing the
	/// share's metadata reference.
	/// </summary>
	protected internal void AddShare(string Name, DateTime LastModified, string ETag, int Quota, TElAzureFileServiceMetadata Metadata)
	{
		TElAzureFileServiceDataStorageShare share = new TElAzureFileServiceDataStorageShare(FStorage);
		share.FName = Name;
		share.FLastModified = LastModified;
		share.FETag = ETag;
		share.FQuota = Quota;
		share.FMetadata.Assign(Metadata);
		FItems.Add(share);
	}
	
	protected internal TElAzureFileServiceDataStorageShare GetItem(int Index)
	{
		return FItems[Index] as TElAzureFileServiceDataStorageShare;
	}
	
	protected internal int GetCount()
	{
		return FItems.Count;
	}
	
	protected override void Dispose(bool Disposing)
	{
		TElAzureFileServiceDataStorageShareList self = this;
		if (!FDisposed)
		{
			try
			{
				if (Disposing)
				{
					self.Clear();
					object tmp = FItems;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FItems = (ArrayList)tmp;
				}
				FDisposed = true;
			}
			finally {
				base.Dispose(Disposing);
			}
		}
	}
	
	public TElAzureFileServiceDataStorageShareList(TElAzureFileServiceDataStorage Storage) : base()
	{
		FItems = new ArrayList();
		FStorage = Storage;
	}
	
	public void Clear()
	{
		FItems.Clear();
	}
	
	[IndexerName("Items")]
	public TElAzureFileServiceDataStorageShare this[int Index]
	{
		get {
			TElAzureFileServiceDataStorageShareList self = this;
			return self.GetItem(Index);
		}
	}
	
	public int Count
	{
		get {
			TElAzureFileServiceDataStorageShareList self = this;
			return self.GetCount();
		}
	}
}

} // namespace

namespace SBFileDataStorage {

public class Unit : __Global
{
	public Unit()
	{
	}
}

[SBTypes.PopulateAsyncMethods(true)]
public class TElFileDataStorageObject : SBDataStorage.TElCustomDataStorageObject
{
	protected internal long FSize;
	protected internal DateTime FModificationTime;
	protected internal byte[] FETag;
	
	public TElFileDataStorageObject() : base()
	{
		FHandler = null;
		FSize = 0;
		FName = "";
		FSecured = false;
	}
	
	/// <summary>
	/// Frees the security handler and releases the name and ETag before the base Destroy.
	/// </summary>
	public override void Destroy()
	{
		object tmp;
		tmp = FHandler;
		SBUtils.__Global.FreeAndNil(ref tmp);
		FHandler = (SBDataStorage.TElCustomDataStorageSecurityHandler)tmp;
		SBUtils.__Global.ReleaseString(ref FName);
		SBUtils.__Global.ReleaseArray(ref FETag);
		base.Destroy();
	}
	
	/// <summary>
	/// Any other type, including null because as yields null, raises error 129030; only size and
	/// name are taken here, while ModificationTime and ETag keep their current values.
	/// </summary>
	public override void Assign(SBDataStorage.TElCustomDataStorageObject Source)
	{
		if (!((Source as TElFileDataStorageObject != null)))
			throw new EElFileDataStorageError(129030, "Bad parameters");
		base.Assign(Source);
		FSize = (Source as TElFileDataStorageObject).FSize;
		FName = (Source as TElFileDataStorageObject).FName;
	}
	
	/// <summary>
	/// The clone is built through Assign, so its ModificationTime and ETag stay at their defaults.
	/// </summary>
	public override SBDataStorage.TElCustomDataStorageObject Clone()
	{
		SBDataStorage.TElCustomDataStorageObject copy = new TElFileDataStorageObject();
		copy.Assign(this);
		return copy;
	}
	
	public long Size
	{
		get {
			return FSize;
		}
	}
	
	public DateTime ModificationTime
	{
		get {
			return FModificationTime;
		}
	}
	
	public byte[] ETag
	{
		get {
			return FETag;
		}
	}
}

} // namespace
