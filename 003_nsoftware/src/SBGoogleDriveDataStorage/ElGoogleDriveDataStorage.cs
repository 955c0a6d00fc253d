using System;
using System.Collections;
using SBUtils;
using SBBaseClasses;
using SBJSON;
using SBStreamInterfaces;
using SBWinCertStorage;
using SBHTTPSClient;
using SBGoogleAuth;

namespace SBGoogleDriveDataStorage
{
	/// <summary>
	/// Represents a collection of Google Drive object properties.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElGoogleDriveProperties : TSBDisposableBase
	{
		protected internal ArrayList FList;
		protected internal TElGoogleDriveDataStorageObject FOwner; // do not free

		protected internal void Assign(TElGoogleDriveProperties Source)
		{
			this.Clear();

			// If the source was never loaded, this copy stays unloaded too and will fetch its own
			// items on first use.
			if (Source.FList == null)
				return;

			FList = new ArrayList();

			for (int i = 0; i <= Source.FList.Count - 1; i++)
				FList.Add((Source.FList[i] as TElGoogleDriveProperty).Clone());
		}

		protected internal void Clear()
		{
			if (FList != null)
			{
				if (FList.Count > 0)
				{
					for (int i = 0; i <= FList.Count - 1; i++)
					{
						TElGoogleDriveProperty Prop = FList[i] as TElGoogleDriveProperty;
						// The slot is cleared before the item is freed, so the list never holds a
						// freed object.
						FList[i] = null;
						Prop = (TElGoogleDriveProperty)(FreeAndNil(Prop));
					}
				}

				// Setting FList to null marks the collection as not loaded, and the next access
				// reloads it from the service. An empty list instead means it was loaded and has
				// no items.
				ArrayList? TempVar = FList;
				TempVar = (ArrayList)(FreeAndNil(TempVar));
				FList = TempVar;
			}
		}

		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			// Both this collection and its owner are needed to reach the storage; without an owner
			// this raises error 129043.
			if (FOwner == null)
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");

			return FOwner.GetStorage();
		}

		protected internal void Load(TElJsonObject Data, TSBGoogleDrivePropertyVisibility Visibility, bool Update)
		{
			if (SBDumper.Dumper != null && SBDumper.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
				SBDumper.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveProperties", "Load", "Data: "+Data.Text);

			if (Update)
				this.Clear();

			if (Data == null)
				return;

			for (int i = 0; i <= Data.Count - 1; i++)
			{
				string Key = Data.NameAtIndex(i);
				this.Add(Key, Visibility, Data.GetStringValue(Key, SBStrUtils.EmptyString));
			}
		}

		protected internal int GetCount()
		{
			if (FList == null)
				this.Refresh();

			return FList.Count;
		}

		protected internal TElGoogleDriveProperty GetItem(int Index)
		{
			if (FList == null)
				this.Refresh();

			return FList[Index] as TElGoogleDriveProperty;
		}

		public TElGoogleDriveProperties(TElGoogleDriveDataStorageObject AOwner)
		{
			FOwner = AOwner;
		}

		public override void Destroy()
		{
			this.Clear();
			base.Destroy();
		}

		/// <summary>
		/// Creates a new property.
		/// </summary>
		/// <param name="Key">The name of the property.</param>
		/// <param name="Visibility">Indicates whether the property is public or private. <seealso cref="SBGoogleDriveDataStorage.TSBGoogleDrivePropertyVisibility"/></param>
		/// <param name="Value">The value of the property.</param>
		/// <returns>The 0-based index of the newly created property.</returns>
		public int Add(string Key, TSBGoogleDrivePropertyVisibility Visibility, string Value)
		{
			if (FList == null)
				this.Refresh();

			// The property is created before the service call and freed if that call fails. Only a
			// property the service accepted is added.
			TElGoogleDriveProperty Property = new TElGoogleDriveProperty(FOwner);
			try
			{
				this.GetStorage().PropertySet(FOwner.ID, Key, Visibility, Value, Property);
				// The return value is the new item's 0-based index.
				return FList.Add(Property);
			}
			catch (Exception)
			{
				Property = (TElGoogleDriveProperty)(FreeAndNil(Property));
				throw;
			}
		}

		/// <summary>
		/// Checks if a property with the specified key and visibility exists.
		/// </summary>
		/// <param name="Key">The key of the property to be searched.</param>
		/// <param name="Visibility">The visibility of the property to be searched. <seealso cref="SBGoogleDriveDataStorage.TSBGoogleDrivePropertyVisibility"/> </param>
		/// <returns>Returns True if the property exists and False otherwise.</returns>
		public bool Exists(string Key, TSBGoogleDrivePropertyVisibility Visibility)
		{
			if (FList == null)
				this.Refresh();

			for (int i = 0; i <= FList.Count - 1; i++)
				if ((FList[i] as TElGoogleDriveProperty).Key == Key && (FList[i] as TElGoogleDriveProperty).Visibility == Visibility)
					return true;

			return false;
		}

		/// <summary>
		/// Gets the index of the specified Google Drive property.
		/// </summary>
		/// <param name="Prop">The Google Drive property to look for. <seealso cref="SBGoogleDriveDataStorage.TElGoogleDriveProperty"/> </param>
		/// <returns>Returns the 0-based index of the specified Google Drive property if it was found or -1 otherwise.</returns>
		public int IndexOf(TElGoogleDriveProperty Prop)
		{
			if (FList == null)
				this.Refresh();

			return FList.IndexOf(Prop);
		}

		/// <summary>
		/// Gets the index of a property with the specified key and visibility.
		/// </summary>
		/// <param name="Key">The key of the required property.</param>
		/// <param name="Visibility">The visibility of the required property. <seealso cref="SBGoogleDriveDataStorage.TSBGoogleDrivePropertyVisibility"/> </param>
		/// <returns>Returns the 0-based index of the required property if it was found or -1 otherwise.</returns>
		public int IndexOf(string Key, TSBGoogleDrivePropertyVisibility Visibility)
		{
			if (FList == null)
				this.Refresh();

			// A key can exist once as private and once as public, so both key and visibility must
			// match. The key comparison is ordinal and case-sensitive.
			for (int i = 0; i <= FList.Count - 1; i++)
				if ((FList[i] as TElGoogleDriveProperty).Key == Key && (FList[i] as TElGoogleDriveProperty).Visibility == Visibility)
					return i;

			return -1;
		}

		/// <summary>
		/// Reloads the content of the property collection.
		/// </summary>
		public void Refresh()
		{
			// enum private
			this.Clear();
			// Private properties load before public ones, so private entries take the lower
			// indexes.
			TElJsonObject? TempVar = this.GetStorage().PropertyList(FOwner.ID, TSBGoogleDrivePropertyVisibility.gdpvPrivate);
			try
			{
				this.Load(TempVar, TSBGoogleDrivePropertyVisibility.gdpvPrivate, false);
			}
			finally
			{
				// The JSON object is freed even when Load throws.
				TempVar = (TElJsonObject)(FreeAndNil(TempVar));
			}

			// enum public
			TempVar = this.GetStorage().PropertyList(FOwner.ID, TSBGoogleDrivePropertyVisibility.gdpvPublic);
			try
			{
				this.Load(TempVar, TSBGoogleDrivePropertyVisibility.gdpvPublic, false);
			}
			finally
			{
				TempVar = (TElJsonObject)(FreeAndNil(TempVar));
			}
		}

		/// <summary>
		/// Gets the value of a property with the specified key and visibility.
		/// </summary>
		/// <param name="Key">The key of the required property.</param>
		/// <param name="Visibility">The visibility of the required property. <seealso cref="SBGoogleDriveDataStorage.TSBGoogleDrivePropertyVisibility"/> </param>
		/// <returns>Returns a string, conatining the value of the required property.</returns>
		public string ValueByKey(string Key, TSBGoogleDrivePropertyVisibility Visibility)
		{
			int index = this.IndexOf(Key, Visibility);
			// A missing property is an error here rather than an empty value. The message shows
			// the visibility as "private", "public" or "unknown".
			if (index < 0)
				throw new EElGoogleDriveDataStorageError(129068, "Property with key \"{0}\" and visibility \"{1}\" could not be found", Key, Visibility == TSBGoogleDrivePropertyVisibility.gdpvPrivate ? "private" : Visibility == TSBGoogleDrivePropertyVisibility.gdpvPublic ? "public" : "unknown");

			return (FList[index] as TElGoogleDriveProperty).Value;
		}

		/// <summary>
		/// Gets the number of the properties in the property collection.
		/// </summary>
		public int Count
		{
			get
			{
				return this.GetCount();
			}
		}

		/// <summary>
		/// Gets the properties in the collection by index.
		/// </summary>
		/// <param name="Index">The 0-based index of the required property.</param>
		/// <returns> Returns a particular Google Drive property. <seealso cref="SBGoogleDriveDataStorage.TElGoogleDriveProperty"/> </returns>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElGoogleDriveProperty this[int Index]
		{
			get
			{
				return this.GetItem(Index);
			}
		}

		/// <summary>
		/// Gets the owner as an object.
		/// </summary>
		public TElGoogleDriveDataStorageObject Owner
		{
			get
			{
				return FOwner;
			}
		}
	} // class TElGoogleDriveProperties

	
	/// <summary>
	/// Represents the collection of Google Drive comment objects, containing replies to a Google Drive comment.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElGoogleDriveReplies : TSBDisposableBase
	{
		protected internal ArrayList FList;
		protected internal TElGoogleDriveComment FOwner; // do not free

		protected internal void Assign(TElGoogleDriveReplies Source)
		{
			this.Clear();

			if (Source.FList == null)
				return;

			FList = new ArrayList();

			for (int i = 0; i <= Source.FList.Count - 1; i++)
				FList.Add((Source.FList[i] as TElGoogleDriveReply).Clone());
		}

		protected internal void Clear()
		{
			if (FList != null)
			{
				for (int i = 0; i <= FList.Count - 1; i++)
				{
					TElGoogleDriveReply Item = FList[i] as TElGoogleDriveReply;
					FList[i] = null;
					Item = (TElGoogleDriveReply)(FreeAndNil(Item));
				}

				ArrayList? TempVar = FList;
				TempVar = (ArrayList)(FreeAndNil(TempVar));
				FList = TempVar;
			}
		}

		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			if (FOwner == null)
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");

			return FOwner.GetStorage();
		}

		protected internal void Load(TElJsonObject Data)
		{
			string Kind = Data.GetStringValue("kind", SBStrUtils.EmptyString);
			// A response with no "kind" is accepted. Any other kind must match "drive#replyList",
			// or the load is rejected before anything is added.
			if (!SBStrUtils.StringIsEmpty(Kind) && !SBStrUtils.StringEquals(Kind, "drive#replyList", true))
				throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", Kind, "drive#replyList");

			// Load appends to an existing list rather than replacing it, which lets Refresh add
			// one page at a time.
			if (FList == null)
				FList = new ArrayList();

			TElJsonArray? arr = Data.GetArrayIfExists("replies");
			// A missing or empty "replies" array still leaves FList non-null, so the collection
			// counts as loaded with no items.
			if (arr == null || arr.Length == 0)
				return;

			for (int i = 0; i <= arr.Length - 1; i++)
			{
				TElJsonObject? arrObj = arr.GetObjectIfExists(i);
				// Entries that are not JSON objects are skipped rather than failing the whole
				// page.
				if (arrObj == null)
					continue;

				TElGoogleDriveReply newItem = new TElGoogleDriveReply(FOwner);
				try
				{
					// If loading fails, the new reply is freed before the exception is passed on,
					// so a half-built item never reaches the list.
					newItem.Load(arrObj, false);
					FList.Add(newItem);
				}
				catch (Exception)
				{
					newItem = (TElGoogleDriveReply)(FreeAndNil(newItem));
					throw;
				}
			}
		}

		protected internal int GetCount()
		{
			if (FList == null)
				this.Refresh();

			return FList.Count;
		}

		protected internal TElGoogleDriveReply GetItem(int Index)
		{
			if (FList == null)
				this.Refresh();

			return FList[Index] as TElGoogleDriveReply;
		}

		public TElGoogleDriveReplies(TElGoogleDriveComment AOwner)
		{
			FOwner = AOwner;
		}

		public override void Destroy()
		{
			this.Clear();
			// The owner is only detached here, never freed, because this collection does not own
			// it.
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Adds a new reply.
		/// </summary>
		/// <param name="Content">The text of the reply.</param>
		/// <param name="Action">Indicates whether the reply should re-open or resolve the parent comment. <seealso cref="SBGoogleDriveDataStorage.TSBGoogleDriveReplyAction"/> </param>
		/// <returns> The 0-based index of the newly created reply.</returns>
		public int Add(string Content, TSBGoogleDriveReplyAction Action = TSBGoogleDriveReplyAction.gdraNoAction)
		{
			int Result = -1;
			if (FList == null)
				this.Refresh();

			string act;
			// Any action other than resolve or reopen sends an empty action.
			switch (Action)
			{
				case TSBGoogleDriveReplyAction.gdraResolve:
					act = "resolve";
					break;
				case TSBGoogleDriveReplyAction.gdraReopen:
					act = "reopen";
					break;
				default:
					act = SBStrUtils.EmptyString;
					break;
			}

			// The call uses the owning comment's owner ID and the comment's own ID. The service's
			// reply is added locally, so the collection is not fetched again.
			TElJsonObject? resp = this.GetStorage().ReplyInsert(FOwner.Owner.ID, FOwner.ID, Content, act, SBStrUtils.EmptyString);
			try
			{
				TElGoogleDriveReply Reply = new TElGoogleDriveReply(FOwner);
				try
				{
					Reply.Load(resp, false);
				}
				catch (Exception)
				{
					Reply = (TElGoogleDriveReply)(FreeAndNil(Reply));
					throw;
				}

				Result = FList.Add(Reply);
			}
			finally
			{
				// The response is freed even when building the reply throws.
				resp = (TElJsonObject)(FreeAndNil(resp));
			}

			return Result;
		}

		/// <summary>
		/// Reloads the content of the reply collection.
		/// </summary>
		/// <param name="IncludeDeleted">Indicates whether deleted replies should be returned. Default value: false.</param>
		public void Refresh(bool IncludeDeleted = false)
		{
			this.Clear();

			string nextPageToken = SBStrUtils.EmptyString;
			do
			{
				// Each page is appended by Load without clearing, so the list grows across pages.
				// The first request goes with an empty token, and the loop ends once a response
				// has no "nextPageToken". The field list limits the response to the parts that
				// Load and the loop read.
				TElJsonObject? data = this.GetStorage().ReplyList(FOwner.Owner.ID, FOwner.ID, IncludeDeleted, 0, nextPageToken, "kind,nextPageToken,replies");
				try
				{
					this.Load(data);
					// The token is read before the page object is freed in the finally block.
					nextPageToken = data.GetStringValue("nextPageToken", SBStrUtils.EmptyString);
				}
				finally
				{
					data = (TElJsonObject)(FreeAndNil(data));
				}
			} while (!SBStrUtils.StringIsEmpty(nextPageToken));
		}

		/// <summary>
		/// Gets the number of replies in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return this.GetCount();
			}
		}
		/// <summary>
		/// Gets a reply in the collection by index.
		/// </summary>
		/// <param name="Index">The 0-based index of the required reply.</param>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElGoogleDriveReply this[int Index]
		{
			get
			{
				return this.GetItem(Index);
			}
		}
	} // class TElGoogleDriveReplies

} // namespace SBGoogleDriveDataStorage
