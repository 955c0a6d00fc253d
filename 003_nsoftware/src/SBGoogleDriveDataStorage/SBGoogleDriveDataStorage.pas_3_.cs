/*
 * Keeps a lazily loaded, owned list of comments on one storage object. A null FList means "not
 * loaded yet". Count, the indexer and Add call Refresh on first use. Refresh clears the list, then
 * pages through the storage's CommentList, passing each nextPageToken back in until none is
 * returned. Each page is appended by Load. Add posts a new comment through the storage and appends
 * the returned comment. Clear frees every comment and the list itself, which puts the collection
 * back into the unloaded state.
 */
using System;
using System.Collections;

namespace SBGoogleDriveDataStorage
{
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElGoogleDriveComments : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Null until loaded. Load makes it non-null even when a page has no comments.
		/// </summary>
		protected internal ArrayList FList;

		protected internal TElGoogleDriveDataStorageObject FOwner;

		/// <summary>
		/// Makes a deep copy by cloning each comment. If Source was never loaded, this copy also
		/// stays unloaded.
		/// </summary>
		protected internal void Assign(TElGoogleDriveComments Source)
		{
			TElGoogleDriveComments tElGoogleDriveComments = this;
			tElGoogleDriveComments.Clear();
			if (Source.FList != null)
			{
				FList = new ArrayList();
				// Iterates over indices 0 to Count-1. For a count of 3, num starts at 2, becomes
				// 3, and the loop visits 0, 1 and 2. A count of 0 skips the loop.
				int num = Source.FList.Count - 1;
				int num2 = 0;
				if (num2 <= num)
				{
					num++;
					do
					{
						FList.Add(((TElGoogleDriveComment)Source.FList[num2]).Clone());
						num2++;
					}
					while (num2 != num);
				}
			}
		}

		/// <summary>
		/// Each slot is set to null before its comment is freed, and then the list is freed too.
		/// The next access therefore fetches the comments again.
		/// </summary>
		protected internal void Clear()
		{
			if (FList == null)
			{
				return;
			}
			int num = FList.Count - 1;
			int num2 = 0;
			if (num2 <= num)
			{
				num++;
				do
				{
					TElGoogleDriveComment tElGoogleDriveComment = (TElGoogleDriveComment)FList[num2];
					FList[num2] = null;
					object obj = tElGoogleDriveComment;
					SBUtils.__Global.FreeAndNil(ref obj);
					tElGoogleDriveComment = (TElGoogleDriveComment)obj;
					num2++;
				}
				while (num2 != num);
			}
			object obj2 = FList;
			SBUtils.__Global.FreeAndNil(ref obj2);
			FList = (ArrayList)obj2;
		}

		/// <summary>
		/// Storage is reached through the owner. A detached collection throws here.
		/// </summary>
		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			if (FOwner == null)
			{
				EElGoogleDriveDataStorageError ex = new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
				throw ex;
			}
			return FOwner.GetStorage();
		}

		/// <summary>
		/// Appends to the list and never clears it, which lets Refresh collect several pages into
		/// one list.
		/// </summary>
		protected internal void Load(SBJSON.TElJsonObject Data)
		{
			string text = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(text) && !SBStrUtils.__Global.StringEquals(text, "drive#commentList", true))
			{
				EElGoogleDriveDataStorageError ex = new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", text, "drive#commentList");
				throw ex;
			}
			if (FList == null)
			{
				FList = new ArrayList();
			}
			SBJSON.TElJsonArray arrayIfExists = Data.GetArrayIfExists("comments");
			if (arrayIfExists == null || arrayIfExists.Length == 0)
			{
				return;
			}
			int length = arrayIfExists.Length - 1;
			int num2 = 0;
			if (num2 > length)
			{
				return;
			}
			length++;
			while (true)
			{
				// Array entries that are not JSON objects are skipped.
				SBJSON.TElJsonObject objectIfExists = arrayIfExists.GetObjectIfExists(num2);
				if (objectIfExists != null)
				{
					// If loading a comment fails, only that comment is freed before the exception
					// is rethrown. Comments already appended from earlier entries stay in the
					// list.
					TElGoogleDriveComment tElGoogleDriveComment = new TElGoogleDriveComment(FOwner);
					try
					{
						tElGoogleDriveComment.Load(objectIfExists, false);
						FList.Add(tElGoogleDriveComment);
					}
					catch (Exception)
					{
						object obj2 = tElGoogleDriveComment;
						SBUtils.__Global.FreeAndNil(ref obj2);
						tElGoogleDriveComment = (TElGoogleDriveComment)obj2;
						throw;
					}
				}
				num2++;
				if (num2 == length)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Reading Count on an unloaded collection triggers a network fetch.
		/// </summary>
		protected internal int GetCount()
		{
			TElGoogleDriveComments tElGoogleDriveComments = this;
			if (FList == null)
			{
				tElGoogleDriveComments.Refresh();
			}
			return FList.Count;
		}

		protected internal TElGoogleDriveComment GetItem(int Index)
		{
			TElGoogleDriveComments tElGoogleDriveComments = this;
			if (FList == null)
			{
				tElGoogleDriveComments.Refresh();
			}
			return (TElGoogleDriveComment)FList[Index];
		}

		public TElGoogleDriveComments(TElGoogleDriveDataStorageObject AOwner)
		{
			FOwner = AOwner;
			FList = null;
		}

		public override void Destroy()
		{
			TElGoogleDriveComments tElGoogleDriveComments = this;
			tElGoogleDriveComments.Clear();
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Refresh first makes FList exist and hold the existing comments, so the new comment is
		/// appended after them. The requested field list matches the one Refresh uses. Returns the
		/// new comment's index in FList.
		/// </summary>
		public int Add(string Content)
		{
			TElGoogleDriveComments tElGoogleDriveComments = this;
			int result = -1;
			if (FList == null)
			{
				tElGoogleDriveComments.Refresh();
			}
			SBJSON.TElJsonObject tElJsonObject = tElGoogleDriveComments.GetStorage().CommentInsert(FOwner.ID, Content, "author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved");
			try
			{
				TElGoogleDriveComment tElGoogleDriveComment = new TElGoogleDriveComment(FOwner);
				try
				{
					tElGoogleDriveComment.Load(tElJsonObject, false);
				}
				catch (Exception)
				{
					object obj = tElGoogleDriveComment;
					SBUtils.__Global.FreeAndNil(ref obj);
					tElGoogleDriveComment = (TElGoogleDriveComment)obj;
					throw;
				}
				// The comment is added only after it loads without error.
				result = FList.Add(tElGoogleDriveComment);
			}
			finally
			{
				// The response JSON is always freed, whether or not the comment could be built.
				object obj = tElJsonObject;
				SBUtils.__Global.FreeAndNil(ref obj);
				tElJsonObject = (SBJSON.TElJsonObject)obj;
			}
			return result;
		}

		/// <summary>
		/// Passes the library's empty date value as the UpdatedAfter filter.
		/// </summary>
		public void Refresh(bool IncludeDeleted = false)
		{
			TElGoogleDriveComments tElGoogleDriveComments = this;
			tElGoogleDriveComments.Refresh(SBDateUtils.__Global.EmptyDateTime(), IncludeDeleted);
		}

		/// <summary>
		/// Clears first, so the pages accumulate into a fresh list. For example, with tokens empty,
		/// then t1, then t2, and a third response without nextPageToken, there are three requests,
		/// then the loop stops. If a later page fails, the earlier pages stay loaded.
		/// </summary>
		public void Refresh(DateTime UpdatedAfter, bool IncludeDeleted = false)
		{
			TElGoogleDriveComments tElGoogleDriveComments = this;
			tElGoogleDriveComments.Clear();
			string text = SBStrUtils.__Global.EmptyString;
			do
			{
				// The 0 argument and the token are passed to CommentList unchanged. An empty token
				// requests the first page.
				SBJSON.TElJsonObject tElJsonObject = tElGoogleDriveComments.GetStorage().CommentList(FOwner.ID, IncludeDeleted, UpdatedAfter, 0, text, "kind,nextPageToken,comments(author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved)");
				try
				{
					tElGoogleDriveComments.Load(tElJsonObject);
					text = tElJsonObject.GetStringValue("nextPageToken", SBStrUtils.__Global.EmptyString);
				}
				finally
				{
					object obj = tElJsonObject;
					SBUtils.__Global.FreeAndNil(ref obj);
					tElJsonObject = (SBJSON.TElJsonObject)obj;
				}
			}
			while (!SBStrUtils.__Global.StringIsEmpty(text));
		}

		public int Count
		{
			get
			{
				TElGoogleDriveComments tElGoogleDriveComments = this;
				return tElGoogleDriveComments.GetCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElGoogleDriveComment this[int Index]
		{
			get
			{
				TElGoogleDriveComments tElGoogleDriveComments = this;
				return tElGoogleDriveComments.GetItem(Index);
			}
		}

		public TElGoogleDriveDataStorageObject Owner => FOwner;
	}
}
