/*
 * Models an Open Packaging Conventions container: the [Content_Types].xml table, the package-level
 * relationships, the core properties and a list of part objects, while subclasses supply the
 * storage through the abstract stream and path methods. Opening runs through ExtractPackageInfo,
 * which reads relationships, content types, parts and then core properties, in that order. Saving
 * runs through the Flush methods, which turn each modified XML model into a stream via
 * FlushXMLElement and clear its IsModified flag. Close flushes, frees every part and empties the
 * shared collections. Temporary streams come from event handlers, with a MemoryStream as the
 * fallback.
 */
using System;
using System.IO;

using SBOfficeCommon;
using SBLists;
using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLDefs;
using SBOfficeXMLCore;

namespace SBOfficePackage
{
	[SBTypes.PopulateAsyncMethods(true)]
	public abstract class TElOfficePackage : SBBaseClasses.TSBDisposableBase
	{
		public class MetaClass
		{
			public static readonly MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public virtual Type ActualType()
			{
				return typeof(TElOfficePackage);
			}

			/// <summary>
			/// Lets a MetaClass be used wherever a Type is expected, yielding ActualType().
			/// </summary>
			public static implicit operator Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}

			public virtual object @new()
			{
				throw new Exception("abstract method");
			}
		}

		/// <summary>
		/// In-memory model of [Content_Types].xml. ReadContentTypes fills it, SetContentType edits
		/// it and FlushContentTypes writes it back only when IsModified is set.
		/// </summary>
		internal TElOfficeOpenXMLContentTypes FContentTypes;

		internal TElOfficeOpenXMLCoreProperties FCoreProperties;

		/// <summary>
		/// Package-level relationships, whose stream is located with GetRelationshipsPath and an
		/// empty or root part path.
		/// </summary>
		internal TElOfficeOpenXMLRelationships FRelationships;

		/// <summary>
		/// Part that ReadCoreProperties loaded the core properties from; null when none was found,
		/// in which case FlushCoreProperties writes nothing.
		/// </summary>
		internal TElOfficePackagePart FCorePropertiesPart;

		internal TSBOfficeCloseTemporaryStreamEvent FOnCloseTemporaryStream;

		internal TSBOfficeCreateTemporaryStreamEvent FOnCreateTemporaryStream;

		/// <summary>
		/// Owned TElOfficePackagePart objects: Close frees every entry and DeletePart frees the one
		/// it removes.
		/// </summary>
		protected internal ArrayList FParts;

		/// <summary>
		/// Starts true in the constructor; CreatePart and DeletePart throw while it is set.
		/// </summary>
		protected internal bool FIsReadOnly;

		/// <summary>
		/// Close does nothing while this is false, and Destroy calls Close only when it is true.
		/// </summary>
		protected internal bool FOpened;

		public bool IsReadOnly
		{
			get
			{
				return FIsReadOnly;
			}
		}

		public TElOfficeOpenXMLContentTypes ContentTypes
		{
			get
			{
				return FContentTypes;
			}
		}

		public TElOfficeOpenXMLCoreProperties CoreProperties
		{
			get
			{
				return FCoreProperties;
			}
		}

		public TElOfficeOpenXMLRelationships Relationships
		{
			get
			{
				return FRelationships;
			}
		}

		public int PartCount
		{
			get
			{
				return GetPartCount();
			}
		}

		/// <summary>
		/// Indexer published under the name Parts; GetPartByIndex does the bounds check.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Parts")]
		public TElOfficePackagePart this[int Index]
		{
			get
			{
				return GetPartByIndex(Index);
			}
		}

		/// <summary>
		/// Handlers are combined into the field so DoCreateTemporaryStream can invoke the whole
		/// chain with one call.
		/// </summary>
		public event TSBOfficeCreateTemporaryStreamEvent OnCreateTemporaryStream
		{
			add => FOnCreateTemporaryStream = (Delegate.Combine(FOnCreateTemporaryStream, value) as TSBOfficeCreateTemporaryStreamEvent);
			remove => FOnCreateTemporaryStream = (Delegate.Remove(FOnCreateTemporaryStream, value) as TSBOfficeCreateTemporaryStreamEvent);
		}

		public event TSBOfficeCloseTemporaryStreamEvent OnCloseTemporaryStream
		{
			add => FOnCloseTemporaryStream = (Delegate.Combine(FOnCloseTemporaryStream, value) as TSBOfficeCloseTemporaryStreamEvent);
			remove => FOnCloseTemporaryStream = (Delegate.Remove(FOnCloseTemporaryStream, value) as TSBOfficeCloseTemporaryStreamEvent);
		}

		internal int GetPartCount()
		{
			return FParts.Count;
		}

		/// <summary>
		/// Valid indexes run from 0 to Count-1; with three parts, index 3 or -1 throws
		/// EElOfficePackageError.
		/// </summary>
		internal TElOfficePackagePart GetPartByIndex(int Index)
		{
			if (Index >= 0 && Index < FParts.Count)
			{
				return (FParts[Index] as TElOfficePackagePart);
			}
			throw new EElOfficePackageError(733187, "Index out of bounds ({0})", Index);
		}

		/// <summary>
		/// Storage primitives supplied by subclasses. Callers in this class treat a null result
		/// from GetStream as meaning the stream does not exist.
		/// </summary>
		protected internal abstract Stream CreateStream(string Path, long ExpectedStreamSize);

		protected internal abstract Stream GetStream(string Path, bool ReadOnly);

		/// <summary>
		/// Read-only shortcut used by every reader in this class.
		/// </summary>
		protected internal Stream GetStream(string Path)
		{
			return GetStream(Path, ReadOnly: true);
		}

		protected internal abstract void DeleteStream(string Path);

		protected internal abstract void CloseStream(Stream Stream);

		protected internal abstract void CloseStream(string Path);

		/// <summary>
		/// GetPathFromURI maps a part URI to a storage path; GetRelationshipsPath maps a part path
		/// to the path of its relationships stream.
		/// </summary>
		protected internal abstract string GetPathFromURI(string URI);

		protected internal abstract string GetRelationshipsPath(string PartPath);

		/// <summary>
		/// Writes only when the model changed and clears the flag afterwards, so a second call
		/// without edits writes nothing.
		/// </summary>
		protected internal void FlushContentTypes()
		{
			if (FContentTypes.IsModified)
			{
				FlushXMLElement(FContentTypes, "[Content_Types].xml");
				FContentTypes.IsModified = false;
			}
		}

		/// <summary>
		/// An empty relationship set deletes the stream instead of writing a document with no
		/// entries.
		/// </summary>
		protected internal void FlushPackageRelationships()
		{
			TElOfficePackage tElOfficePackage = this;
			if (FRelationships.IsModified)
			{
				string @string = tElOfficePackage.GetRelationshipsPath("");
				if (FRelationships.Count > 0)
				{
					tElOfficePackage.FlushXMLElement(FRelationships, @string);
				}
				else
				{
					tElOfficePackage.DeleteStream(@string);
				}
				FRelationships.IsModified = false;
				SBUtils.__Global.ReleaseString(ref @string);
			}
		}

		/// <summary>
		/// Walks every part and saves only relationship sets that changed. The field, not the
		/// Relationships property, is tested for null, so parts whose FRelationships field is null
		/// are skipped.
		/// </summary>
		protected internal void FlushRelationships()
		{
			TElOfficePackage tElOfficePackage = this;
			string text = null;
			try
			{
				int num = FParts.Count - 1;
				for (int i = 0; i <= num; i++)
				{
					if ((FParts[i] as TElOfficePackagePart).FRelationships != null && (FParts[i] as TElOfficePackagePart).Relationships.IsModified)
					{
						text = tElOfficePackage.GetRelationshipsPath((FParts[i] as TElOfficePackagePart).FPath);
						if ((FParts[i] as TElOfficePackagePart).Relationships.Count > 0)
						{
							tElOfficePackage.FlushXMLElement((FParts[i] as TElOfficePackagePart).Relationships, text);
							// Registers the relationships content type for the rels URI. This goes
							// through SetContentType, so it may add a Default or Override entry to
							// FContentTypes, which then needs flushing too.
							tElOfficePackage.SetContentType(SBOfficeXMLCore.__Global.GetRelationshipURI((FParts[i] as TElOfficePackagePart).URI), "application/vnd.openxmlformats-package.relationships+xml");
						}
						else
						{
							tElOfficePackage.DeleteStream(text);
						}
						(FParts[i] as TElOfficePackagePart).Relationships.IsModified = false;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref text);
			}
		}

		/// <summary>
		/// Serializes Element into a fresh DOM and writes it to Path, reusing an existing stream
		/// opened for writing or else creating one with a 64 KiB size hint.
		/// </summary>
		protected internal void FlushXMLElement(TElXMLCustomElement Element, string Path)
		{
			TElXMLDOMDocument tElXMLDOMDocument = new TElXMLDOMDocument();
			try
			{
				tElXMLDOMDocument.AppendChild(Element.SaveToXML(tElXMLDOMDocument));
				Stream stream = GetStream(Path, ReadOnly: false);
				if (stream == null)
				{
					stream = CreateStream(Path, 65536L);
				}
				try
				{
					tElXMLDOMDocument.SaveToStream(stream);
					// Truncates what is left of older, longer content; if 1000 bytes were stored
					// and the new XML is 800, the stream is cut to 800.
					stream.SetLength(stream.Position);
				}
				finally
				{
					CloseStream(stream);
				}
			}
			finally
			{
				// The DOM is freed even if saving fails; the Element model itself is left to its
				// owner.
				object obj = tElXMLDOMDocument;
				SBUtils.__Global.FreeAndNil(ref obj);
				tElXMLDOMDocument = (TElXMLDOMDocument)obj;
			}
		}

		protected internal string GetContentType(string URI)
		{
			TElOfficePackage tElOfficePackage = this;
			bool Found = false;
			return tElOfficePackage.GetContentType(URI, ref Found);
		}

		/// <summary>
		/// Resolves a content type the way the content types table defines it: an Override whose
		/// normalized part name equals URI wins first, then a Default matching the URI's extension.
		/// It returns "" with Found false when neither matches.
		/// </summary>
		protected internal string GetContentType(string URI, ref bool Found)
		{
			string result = "";
			Found = false;
			int num = FContentTypes.Overrides.Count - 1;
			for (int i = 0; i <= num; i++)
			{
				if (SBOfficeXMLCore.__Global.ComparePartURI(SBOfficeXMLCore.__Global.NormalizePartURI(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FContentTypes.Overrides[i].PartName)), URI) == 0)
				{
					result = FContentTypes.Overrides[i].ContentType;
					Found = true;
					return result;
				}
			}
			// A URI with no extension can only be matched by an Override, so the Default scan is
			// skipped.
			string partURIExtension = SBOfficeXMLCore.__Global.GetPartURIExtension(URI);
			string text = partURIExtension;
			if (((text != null) ? text.Length : 0) == 0)
			{
				return result;
			}
			num = FContentTypes.Defaults.Count - 1;
			for (int i = 0; i <= num; i++)
			{
				// Example: for /docProps/app.xml with no Override, a Default whose extension is
				// xml supplies the result.
				if (SBOfficeXMLCore.__Global.ComparePartURI(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FContentTypes.Defaults[i].Extension), partURIExtension) == 0)
				{
					result = FContentTypes.Defaults[i].ContentType;
					Found = true;
					break;
				}
			}
			SBUtils.__Global.ReleaseString(ref partURIExtension);
			return result;
		}

		/// <summary>
		/// Records ContentType for URI, using the smallest entry possible. If the URI has an
		/// extension with no Default yet, a Default is added, so that extension now maps to this
		/// type. If a Default already holds the same type, nothing changes. Otherwise, or when the
		/// URI has no extension, an Override is updated or added.
		/// </summary>
		protected internal void SetContentType(string URI, string ContentType)
		{
			string partURIExtension = SBOfficeXMLCore.__Global.GetPartURIExtension(URI);
			try
			{
				string text = partURIExtension;
				if (((text != null) ? text.Length : 0) > 0)
				{
					bool flag = false;
					int num = FContentTypes.Defaults.Count - 1;
					for (int i = 0; i <= num; i++)
					{
						if (SBOfficeXMLCore.__Global.ComparePartURI(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FContentTypes.Defaults[i].Extension), partURIExtension) == 0)
						{
							// Example: with a Default xml mapped to application/xml, setting
							// /a.xml to a different type skips to the Override code and stores an
							// Override for /a.xml.
							if (ContentType == FContentTypes.Defaults[i].ContentType)
							{
								return;
							}
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						TElOfficeOpenXMLDefault tElOfficeOpenXMLDefault = new TElOfficeOpenXMLDefault();
						tElOfficeOpenXMLDefault.Extension = partURIExtension;
						tElOfficeOpenXMLDefault.ContentType = ContentType;
						FContentTypes.Defaults.Add(tElOfficeOpenXMLDefault);
						return;
					}
				}
				int num2 = FContentTypes.Overrides.Count - 1;
				for (int i = 0; i <= num2; i++)
				{
					if (SBOfficeXMLCore.__Global.ComparePartURI(SBOfficeXMLCore.__Global.NormalizePartURI(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FContentTypes.Overrides[i].PartName)), URI) == 0)
					{
						FContentTypes.Overrides[i].ContentType = ContentType;
						return;
					}
				}
				TElOfficeOpenXMLOverride tElOfficeOpenXMLOverride2 = new TElOfficeOpenXMLOverride();
				// Stored in IRI form, the reverse of the conversion GetContentType applies when
				// comparing.
				tElOfficeOpenXMLOverride2.PartName = SBOfficeXMLCore.__Global.ConvertPartURIToIRI(URI);
				tElOfficeOpenXMLOverride2.ContentType = ContentType;
				FContentTypes.Overrides.Add(tElOfficeOpenXMLOverride2);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref partURIExtension);
			}
		}

		/// <summary>
		/// Order matters: ReadCoreProperties needs both the package relationships and the loaded
		/// part list. ReadContentTypes throws when [Content_Types].xml is absent, aborting the
		/// open.
		/// </summary>
		protected internal virtual void ExtractPackageInfo()
		{
			TElOfficePackage tElOfficePackage = this;
			SBUtils.__Global.CheckLicenseKey();
			// Throws EElLicenseError when a key is set but does not include the package number
			// checked here.
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			// Reads package-level relationships by passing "/" as the part path, while the flush
			// methods pass "" to GetRelationshipsPath.
			tElOfficePackage.ReadRelationships(new string('/', 1), FRelationships);
			ReadContentTypes();
			ReadParts();
			ReadCoreProperties();
		}

		/// <summary>
		/// Clears Rels first, so a missing relationships stream leaves an empty set rather than
		/// stale entries.
		/// </summary>
		protected internal void ReadRelationships(string PartPath, TElOfficeOpenXMLRelationships Rels)
		{
			TElOfficePackage tElOfficePackage = this;
			Rels.Clear();
			Stream stream = tElOfficePackage.GetStream(GetRelationshipsPath(PartPath));
			if (stream == null)
			{
				return;
			}
			try
			{
				TElXMLDOMDocument tElXMLDOMDocument = new TElXMLDOMDocument();
				try
				{
					tElXMLDOMDocument.LoadFromStream(stream);
					Rels.LoadFromXML(tElXMLDOMDocument.DocumentElement);
				}
				finally
				{
					object obj = tElXMLDOMDocument;
					SBUtils.__Global.FreeAndNil(ref obj);
					tElXMLDOMDocument = (TElXMLDOMDocument)obj;
					// Resets the XMLElement reference after the DOM is freed, so Rels keeps no
					// link to nodes of the freed document.
					Rels.XMLElement = null;
				}
			}
			finally
			{
				CloseStream(stream);
			}
		}

		public abstract void Flush();

		public abstract Stream GetZipPackageStream();

		public abstract void CloseZipPackageStream();

		protected internal abstract void ReadParts();

		/// <summary>
		/// Handlers may return their own stream and choose FreeOnClose. If none does, a
		/// MemoryStream is used and FreeOnClose is forced to true, so DoCloseTemporaryStream will
		/// free it.
		/// </summary>
		protected internal void DoCreateTemporaryStream(long ExpectedSize, ref Stream Stream, ref bool FreeOnClose)
		{
			Stream = null;
			FreeOnClose = true;
			if (FOnCreateTemporaryStream != null)
			{
				FOnCreateTemporaryStream(this, ExpectedSize, ref Stream, ref FreeOnClose);
			}
			if (Stream == null)
			{
				Stream = new MemoryStream();
				FreeOnClose = true;
			}
		}

		/// <summary>
		/// Frees the stream when FreeOnClose is set; otherwise hands it back to the
		/// OnCloseTemporaryStream handler, if any, to dispose of. Nulling the parameter affects
		/// only this method's copy.
		/// </summary>
		protected internal void DoCloseTemporaryStream(Stream Stream, bool FreeOnClose)
		{
			if (FreeOnClose)
			{
				object obj = Stream;
				SBUtils.__Global.FreeAndNil(ref obj);
				Stream = (Stream)obj;
			}
			else if (FOnCloseTemporaryStream != null)
			{
				FOnCloseTemporaryStream(this, Stream);
			}
		}

		/// <summary>
		/// A new package starts closed and read-only, with empty models and no parts.
		/// </summary>
		public TElOfficePackage()
			: base()
		{
			FParts = new ArrayList();
			FRelationships = new TElOfficeOpenXMLRelationships();
			FContentTypes = new TElOfficeOpenXMLContentTypes();
			FCoreProperties = new TElOfficeOpenXMLCoreProperties();
			FCorePropertiesPart = null;
			FOpened = false;
			FIsReadOnly = true;
		}

		/// <summary>
		/// Closes first, which flushes through the models and parts, and only then frees the models
		/// Close relies on.
		/// </summary>
		public override void Destroy()
		{
			if (FOpened)
			{
				Close();
			}
			object obj = FCoreProperties;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCoreProperties = (TElOfficeOpenXMLCoreProperties)obj;
			obj = FContentTypes;
			SBUtils.__Global.FreeAndNil(ref obj);
			FContentTypes = (TElOfficeOpenXMLContentTypes)obj;
			obj = FRelationships;
			SBUtils.__Global.FreeAndNil(ref obj);
			FRelationships = (TElOfficeOpenXMLRelationships)obj;
			obj = FParts;
			SBUtils.__Global.FreeAndNil(ref obj);
			FParts = (ArrayList)obj;
			FCorePropertiesPart = null;
			base.Destroy();
		}

		/// <summary>
		/// Flush runs before any part is freed, because flushing reads the parts' relationships and
		/// paths. Later calls return at once because FOpened is false.
		/// </summary>
		public virtual void Close()
		{
			if (!FOpened)
			{
				return;
			}
			Flush();
			FOpened = false;
			int num = FParts.Count - 1;
			for (int i = 0; i <= num; i++)
			{
				(FParts[i] as TElOfficePackagePart).Free();
				FParts[i] = null;
			}
			FParts.Clear();
			FRelationships.Clear();
			FContentTypes.Clear();
			FCoreProperties.Clear();
			FCorePropertiesPart = null;
		}

		/// <summary>
		/// Writes back to the part found while reading. A package with no core properties part
		/// keeps its edits in memory only, and IsModified is not reset here.
		/// </summary>
		public void FlushCoreProperties()
		{
			TElOfficePackage tElOfficePackage = this;
			if (FCoreProperties.IsModified && FCorePropertiesPart != null)
			{
				tElOfficePackage.FlushXMLElement(FCoreProperties, FCorePropertiesPart.FPath);
			}
		}

		public TElOfficePackagePart CreatePart(string URI, string ContentType)
		{
			TElOfficePackage tElOfficePackage = this;
			return tElOfficePackage.CreatePart(URI, ContentType, -1L);
		}

		/// <summary>
		/// Rejects a URI that equals an existing one or that would nest with one. Example: with
		/// /a/b.xml present, creating /a gives text2 "/a/", which matches the first three
		/// characters of /a/b.xml, so it throws. /ab against /a compares "/a/" with "/ab" and
		/// passes.
		/// </summary>
		public TElOfficePackagePart CreatePart(string URI, string ContentType, long ExpectedStreamSize)
		{
			TElOfficePackage tElOfficePackage = this;
			TElOfficePackagePart tElOfficePackagePart = null;
			string text = null;
			string text2 = null;
			if (FIsReadOnly)
			{
				throw new EElOfficePackageError(733698, "Failed to create part (package is read-only)");
			}
			try
			{
				text = SBOfficeXMLCore.__Global.NormalizePartURI(URI);
				text2 = text + "/";
				int num = FParts.Count - 1;
				for (int i = 0; i <= num; i++)
				{
					TElOfficePackagePart tElOfficePackagePart2 = FParts[i] as TElOfficePackagePart;
					int num2 = (text != null) ? text.Length : 0;
					string uRI = tElOfficePackagePart2.URI;
					int num3 = (uRI != null) ? uRI.Length : 0;
					bool flag;
					if (num2 == num3 && SBOfficeXMLCore.__Global.ComparePartURI(text, uRI) == 0)
					{
						flag = true;
					}
					else if (num2 < num3)
					{
						flag = SBOfficeXMLCore.__Global.ComparePartURI(text2, SBStrUtils.__Global.StringSubstring(uRI, 0, text2.Length)) == 0;
					}
					else if (num2 > num3)
					{
						flag = SBOfficeXMLCore.__Global.ComparePartURI(uRI + "/", SBStrUtils.__Global.StringSubstring(text, 0, num3 + 1)) == 0;
					}
					else
					{
						flag = false;
					}
					if (flag)
					{
						throw new EElOfficePackageError(733697, "Cannot create part ({0}) the part {{1}} already exists", text, (FParts[i] as TElOfficePackagePart).URI);
					}
				}
				// text2 is reused here to hold the storage path. The new stream is created, its
				// content type registered, and a part object added to FParts.
				text2 = tElOfficePackage.GetPathFromURI(text);
				tElOfficePackage.CreateStream(text2, ExpectedStreamSize);
				tElOfficePackage.SetContentType(text, ContentType);
				tElOfficePackagePart = new TElOfficePackagePart(this, text2, text, ContentType, 0);
				FParts.Add(tElOfficePackagePart);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref text);
				SBUtils.__Global.ReleaseString(ref text2);
			}
			return tElOfficePackagePart;
		}

		/// <summary>
		/// Removes the part's stream and its relationships stream, then drops the part from FParts
		/// and frees it; content type entries are left unchanged.
		/// </summary>
		public void DeletePart(string URI)
		{
			TElOfficePackage tElOfficePackage = this;
			if (FIsReadOnly)
			{
				throw new EElOfficePackageError(733699, "Failed to delete part (package is read-only)");
			}
			TElOfficePackagePart tElOfficePackagePart = tElOfficePackage.GetPart(URI);
			tElOfficePackagePart.CloseStream();
			tElOfficePackage.DeleteStream(tElOfficePackagePart.FPath);
			tElOfficePackage.DeleteStream(tElOfficePackage.GetRelationshipsPath(tElOfficePackagePart.FPath));
			int index = FParts.IndexOf(tElOfficePackagePart);
			FParts.RemoveAt(index);
			object obj = tElOfficePackagePart;
			SBUtils.__Global.FreeAndNil(ref obj);
			tElOfficePackagePart = (TElOfficePackagePart)obj;
		}

		/// <summary>
		/// Linear search using ComparePartURI; returns null when no part matches.
		/// </summary>
		public TElOfficePackagePart GetPart(string URI)
		{
			TElOfficePackagePart result = null;
			int num = FParts.Count - 1;
			for (int i = 0; i <= num; i++)
			{
				if (SBOfficeXMLCore.__Global.ComparePartURI((FParts[i] as TElOfficePackagePart).URI, URI) == 0)
				{
					result = (FParts[i] as TElOfficePackagePart);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Only an Internal relationship with a non-empty target yields a part; external, empty or
		/// missing targets give null. The target is resolved relative to the package root.
		/// </summary>
		public TElOfficePackagePart GetPackageRelatedPartByType(string RelType)
		{
			TElOfficePackage tElOfficePackage = this;
			TElOfficePackagePart result = null;
			if (FRelationships == null)
			{
				return result;
			}
			TElOfficeOpenXMLRelationship relationshipByType = FRelationships.GetRelationshipByType(RelType);
			bool num;
			if (relationshipByType != null)
			{
				if (relationshipByType.TargetMode == TSBOfficeOpenXMLTargetMode.Internal)
				{
					string target = relationshipByType.Target;
					num = (((target != null) ? target.Length : 0) == 0);
				}
				else
				{
					num = true;
				}
			}
			else
			{
				num = true;
			}
			if (!num)
			{
				result = tElOfficePackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(new string('/', 1), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(relationshipByType.Target)));
			}
			return result;
		}

		/// <summary>
		/// Like GetPackageRelatedPartByType, but the target is resolved against the source part's
		/// path. For /word/document.xml, a target of styles.xml resolves to /word/styles.xml.
		/// </summary>
		public TElOfficePackagePart GetRelatedPartByType(TElOfficePackagePart Part, string RelType)
		{
			TElOfficePackage tElOfficePackage = this;
			TElOfficePackagePart result = null;
			if (Part == null)
			{
				return result;
			}
			TElOfficeOpenXMLRelationship relationshipByType = Part.Relationships.GetRelationshipByType(RelType);
			bool num;
			if (relationshipByType != null)
			{
				if (relationshipByType.TargetMode == TSBOfficeOpenXMLTargetMode.Internal)
				{
					string target = relationshipByType.Target;
					num = (((target != null) ? target.Length : 0) == 0);
				}
				else
				{
					num = true;
				}
			}
			else
			{
				num = true;
			}
			if (!num)
			{
				result = tElOfficePackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(Part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(relationshipByType.Target)));
			}
			return result;
		}

		/// <summary>
		/// Flushes pending package relationship changes first, so the returned read-only stream
		/// matches the in-memory set. The result is null when the set was empty and its stream was
		/// deleted. Release it with ClosePackageRelationshipsStream.
		/// </summary>
		public Stream GetPackageRelationshipsStream()
		{
			TElOfficePackage tElOfficePackage = this;
			string text = null;
			if (FRelationships != null && FRelationships.IsModified)
			{
				text = tElOfficePackage.GetRelationshipsPath("");
				if (FRelationships.Count > 0)
				{
					tElOfficePackage.FlushXMLElement(FRelationships, text);
				}
				else
				{
					tElOfficePackage.DeleteStream(text);
				}
				FRelationships.IsModified = false;
			}
			Stream stream = tElOfficePackage.GetStream(tElOfficePackage.GetRelationshipsPath(""));
			SBUtils.__Global.ReleaseString(ref text);
			return stream;
		}

		public void ClosePackageRelationshipsStream()
		{
			CloseStream(GetRelationshipsPath(""));
		}

		/// <summary>
		/// A package without [Content_Types].xml is rejected with error 733703.
		/// </summary>
		internal void ReadContentTypes()
		{
			TElOfficePackage tElOfficePackage = this;
			Stream stream = tElOfficePackage.GetStream("[Content_Types].xml");
			if (stream == null)
			{
				throw new EElOfficePackageError(733703, "Content Types stream not found");
			}
			try
			{
				TElXMLDOMDocument tElXMLDOMDocument = new TElXMLDOMDocument();
				try
				{
					tElXMLDOMDocument.LoadFromStream(stream);
					FContentTypes.LoadFromXML(tElXMLDOMDocument.DocumentElement);
				}
				finally
				{
					object obj = tElXMLDOMDocument;
					SBUtils.__Global.FreeAndNil(ref obj);
					tElXMLDOMDocument = (TElXMLDOMDocument)obj;
					FContentTypes.XMLElement = null;
				}
			}
			finally
			{
				CloseStream(stream);
			}
		}

		/// <summary>
		/// Prefers the part named by the package core-properties relationship, provided its content
		/// type matches; otherwise it takes the first part with that content type.
		/// FCorePropertiesPart is set only after the XML loads, so a parse exception leaves it
		/// null.
		/// </summary>
		internal void ReadCoreProperties()
		{
            TElOfficePackage tElOfficePackage = this;
			FCoreProperties.Clear();
            TElOfficeOpenXMLRelationship relationshipByType = FRelationships.GetRelationshipByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
            TElOfficePackagePart tElOfficePackagePart = null;
			if (relationshipByType != null && relationshipByType.TargetMode == TSBOfficeOpenXMLTargetMode.Internal)
			{
				string target = relationshipByType.Target;
				if (((target != null) ? target.Length : 0) > 0)
				{
					tElOfficePackagePart = tElOfficePackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(new string('/', 1), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(relationshipByType.Target)));
					if (tElOfficePackagePart != null && tElOfficePackagePart.ContentType != "application/vnd.openxmlformats-package.core-properties+xml")
					{
						tElOfficePackagePart = null;
					}
				}
			}
			if (tElOfficePackagePart == null)
			{
				int num = FParts.Count - 1;
				for (int i = 0; i <= num; i++)
				{
					if ((FParts[i] as TElOfficePackagePart).ContentType == "application/vnd.openxmlformats-package.core-properties+xml")
					{
						tElOfficePackagePart = (FParts[i] as TElOfficePackagePart);
						break;
					}
				}
			}
			if (tElOfficePackagePart == null)
			{
				return;
			}
			Stream stream = tElOfficePackagePart.GetStream();
			if (stream == null)
			{
				return;
			}
			try
			{
				TElXMLDOMDocument tElXMLDOMDocument = new TElXMLDOMDocument();
				try
				{
					tElXMLDOMDocument.LoadFromStream(stream);
					FCoreProperties.LoadFromXML(tElXMLDOMDocument.DocumentElement);
				}
				finally
				{
					object obj = tElXMLDOMDocument;
					SBUtils.__Global.FreeAndNil(ref obj);
					tElXMLDOMDocument = (TElXMLDOMDocument)obj;
					FCoreProperties.XMLElement = null;
				}
			}
			finally
			{
				tElOfficePackagePart.CloseStream();
			}
			FCorePropertiesPart = tElOfficePackagePart;
		}

		/// <summary>
		/// Returns the shared descriptor; derived classes can override this to return their own.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
}
