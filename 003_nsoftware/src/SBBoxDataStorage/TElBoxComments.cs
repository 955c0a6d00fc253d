/*
 * Keeps the comments of one Box file as a lazily loaded list that can lag behind a known count.
 * FCount may hold a value while FList is still null. GetItem and Add call Refresh when FCount is
 * non-zero and FList is null or a different size. Refresh fetches the list through the owner's
 * storage and reuses comment objects whose ID is already held. Replies sit right after the
 * top-level comment they answer, and InsertReply, Remove and FindOriginal rely on that order. The
 * collection frees the comments it clears, those Refresh drops, and the replies removed along with
 * their parent.
 */
using System;
using System.Collections;
using SBBaseClasses;
using SBDataStorage;
using SBJSON;

namespace SBBoxDataStorage
{
        public class TElBoxComments : TSBDisposableBase
        {
                /// <summary>
                /// The number of comments the collection takes to exist, possibly while FList is
                /// still null; a mismatch with FList.Count is what makes GetItem and Add call
                /// Refresh.
                /// </summary>
                protected internal int FCount;
                /// <summary>
                /// Holds the comments in display order, each reply following its top-level comment;
                /// it stays null until first filled, and the items are freed by this collection.
                /// </summary>
                protected internal System.Collections.ArrayList FList;
                /// <summary>
                /// The file whose ID is sent to the server and which supplies the storage; it is
                /// also set as the owner of each comment created or cloned here.
                /// </summary>
                protected internal TElBoxFile FOwner;

                /// <summary>
                /// Turns this collection into a copy of Source made of cloned comments; a null
                /// Source empties it instead.
                /// </summary>
                protected internal void Assign(TElBoxComments Source)
                {
                        if (Source == null)
                        {
                                this.Clear();
                                return;
                        }
                        
                        this.ClearItems();
                        
                        // The count is copied even when Source has no list, so a later GetItem or
                        // Add can load the comments from the server.
                        FCount = Source.FCount;
                        
                        if (Source.FList == null)
                        {
                                // Source is not loaded, so the local list is dropped too and the
                                // copied count alone describes the state.
                                object @__tempVar0 = FList;
                                SBUtils.__Global.FreeAndNil(ref @__tempVar0);
                                FList = (System.Collections.ArrayList)@__tempVar0;
                        }
                        else
                        {
                                if (FList == null)
                                        FList = new System.Collections.ArrayList();
                                
                                int I = 0;
                                int stop0 = Source.FList.Count - 1 + 1;
                                while (I != stop0)
                                {
                                        FList.Add((Source.FList[I] as TElBoxComment).Clone());
                                        (FList[I] as TElBoxComment).FOwner = FOwner;
                                        I++;
                                }
                        }
                }

                /// <summary>
                /// Frees every comment and the list itself and zeroes the count, which returns the
                /// collection to its freshly built state.
                /// </summary>
                protected internal void Clear()
                {
                        this.ClearItems();
                        object @__tempVar1 = FList;
                        SBUtils.__Global.FreeAndNil(ref @__tempVar1);
                        FList = (System.Collections.ArrayList)@__tempVar1;
                        FCount = 0;
                }

                /// <summary>
                /// Frees each comment but keeps the list object, now empty; FCount is left
                /// unchanged, so callers adjust it themselves.
                /// </summary>
                protected internal void ClearItems()
                {
                        if (FList == null || FList.Count == 0)
                                return;
                        
                        for (int i = 0, stop = FList.Count - 1 + 1; i != stop; i++)
                        {
                                TElBoxComment comment = FList[i] as TElBoxComment;
                                if (comment != null)
                                {
                                        // The slot is nulled before the object is freed so the
                                        // list never holds a freed object; null slots left by
                                        // Refresh are skipped.
                                        FList[i] = null;
                                        object @__tempVar2 = comment;
                                        SBUtils.__Global.FreeAndNil(ref @__tempVar2);
                                        comment = (TElBoxComment)@__tempVar2;
                                }
                        }
                        
                        FList.Clear();
                }

                /// <summary>
                /// Returns the ID of the nearest top-level comment before Comment, relying on
                /// replies sitting right after their parent; e.g. in [A, r1, r2, B],
                /// FindOriginal(r2) checks r1, then A, and returns A's ID.
                /// </summary>
                protected internal string FindOriginal(TElBoxComment Comment)
                {
                        string result = SBStrUtils.__Global.EmptyString;
                        if (FList == null || FList.Count == 0)
                                return result;
                        
                        int idx = FList.IndexOf(Comment);
                        // Returns an empty string when Comment is not listed; the backward search
                        // starts one place before Comment, so it never returns Comment's own ID.
                        if (idx < 0)
                                return result;
                        
                        for (int i = idx - 1, stop = 0; i >= stop; i--)
                        {
                                TElBoxComment view = FList[i] as TElBoxComment;
                                if (view != null && ! view.IsReply)
                                {
                                        result = view.ID;
                                        return result;
                                }
                        }
                        
                        return result;
                }

                /// <summary>
                /// Before the list is loaded the stored count is reported, so reading the count
                /// needs no server call.
                /// </summary>
                protected internal int GetCount()
                {
                        if (FList == null)
                                return FCount;
                        else
                                return FList.Count;
                }

                protected internal TElBoxComment GetItem(int Index)
                {
                        // The list is loaded first when the known count and the loaded list
                        // disagree, and only then is Index read.
                        if (FCount != 0 && (FList == null || FList.Count != FCount))
                                this.Refresh();
                        
                        return FList[Index] as TElBoxComment;
                }

                /// <summary>
                /// Throws error 129043 when the collection has no owning file, and otherwise uses
                /// the owner's storage.
                /// </summary>
                protected internal TElBoxDataStorage GetStorage()
                {
                        if (FOwner == null)
                                throw new EElBoxDataStorageError(129043, "Box data storage not found");
                        
                        return FOwner.GetStorage();
                }

                /// <summary>
                /// Inserts Reply after Comment and after any replies already following it, keeping
                /// replies grouped under their parent; e.g. with [A, r1, B], InsertReply(A, r2)
                /// steps from 0 to 1 (a reply) to 2 (B), inserts at 2 and returns 2.
                /// </summary>
                protected internal int InsertReply(TElBoxComment Comment, TElBoxComment Reply)
                {
                        int result = FList.IndexOf(Comment);
                        // A negative result means Comment is not listed, and then nothing is
                        // inserted; FList must already exist when this is called.
                        if (result < 0)
                                return result;
                        
                        do
                                result++;
                        while (result != FList.Count && (FList[result] as TElBoxComment).IsReply);
                        FList.Insert(result, Reply);
                        // FCount rises with the insert so it keeps matching FList.Count.
                        FCount++;
                        
                        return result;
                }

                /// <summary>
                /// Takes Comment out of the list; a top-level comment takes its following replies
                /// with it, and those replies are freed while Comment itself is not.
                /// </summary>
                protected internal void Remove(TElBoxComment Comment)
                {
                        if (FList != null)
                        {
                                int idx = FList.IndexOf(Comment);
                                if (idx < 0)
                                        return;
                                
                                if (! Comment.IsReply)
                                {
                                        int i = idx + 1;
                                        while (true)
                                        {
                                                // The loop stops at the end of the list or at the
                                                // next top-level comment; each removal at i shifts
                                                // the next entry into i, so i never moves forward.
                                                if (i >= FList.Count)
                                                        break;
                                                
                                                TElBoxComment view = FList[i] as TElBoxComment;
                                                if (! view.IsReply)
                                                        break;
                                                
                                                object @__tempVar3 = view;
                                                SBUtils.__Global.FreeAndNil(ref @__tempVar3);
                                                view = (TElBoxComment)@__tempVar3;
                                                FList.RemoveAt(i);
                                                FCount--;
                                        }
                                }
                                // idx is still valid here because only entries after it were
                                // removed.
                                FList.RemoveAt(idx);
                                FCount--;
                        }
                }

                /// <summary>
                /// Starts with no list and a zero count, so no comment list is fetched until Assign
                /// copies a non-zero count or Refresh is called.
                /// </summary>
                public TElBoxComments(TElBoxFile AOwner) : base()
                {
                        FOwner = AOwner;
                        FCount = 0;
                        FList = null;
                }

                /// <summary>
                /// Frees the comments before dropping the owner reference and running the base
                /// teardown.
                /// </summary>
                public override void Destroy()
                {
                        this.Clear();
                        FOwner = null;
                        base.Destroy();
                }

                /// <summary>
                /// Creates a comment on the owner file through the storage and appends the object
                /// built from the server's reply.
                /// </summary>
                public TElBoxComment Add(string Message)
                {
                        // Loading first keeps FList.Count equal to FCount after the append; with
                        // FCount 3 and no list, appending alone would give a one-item list with a
                        // count of 4.
                        if (FCount != 0 && (FList == null || FList.Count != FCount))
                                this.Refresh();
                        
                        TElJsonObject response = GetStorage().CommentAdd(FOwner.ID, Message, false);
                        try
                        {
                                TElBoxComment result = new TElBoxComment(FOwner);
                                try
                                {
                                        result.Load(response, false);
                                        if (FList == null)
                                                FList = new System.Collections.ArrayList();
                                        FList.Add(result);
                                        FCount++;
                                }
                                catch (Exception)
                                {
                                        // If reading the reply or appending fails, the new comment
                                        // is freed and the error is rethrown, so no half-built
                                        // object is returned.
                                        object @__tempVar4 = result;
                                        SBUtils.__Global.FreeAndNil(ref @__tempVar4);
                                        result = (TElBoxComment)@__tempVar4;
                                        throw;
                                }
                                return result;
                        }
                        finally
                        {
                                // The response object is freed on every path, including when an
                                // exception is rethrown.
                                object @__tempVar5 = response;
                                SBUtils.__Global.FreeAndNil(ref @__tempVar5);
                                response = (TElJsonObject)@__tempVar5;
                        }
                }

                /// <summary>
                /// A linear search by ID that returns the first match, or -1; it skips null slots,
                /// which Refresh creates while reusing comments.
                /// </summary>
                public int IndexOf(string ID)
                {
                        if (FList != null && FList.Count != 0)
                        {
                                for (int i = 0, stop = FList.Count - 1 + 1; i != stop; i++)
                                {
                                        TElBoxComment view = FList[i] as TElBoxComment;
                                        if (view != null && SBStrUtils.__Global.StringEquals(view.ID, ID))
                                                return i;
                                }
                        }
                        return -1;
                }

                /// <summary>
                /// Looks up the object itself, and returns -1 when no list is loaded.
                /// </summary>
                public int IndexOf(TElBoxComment Comment)
                {
                        if (FList == null)
                                return -1;
                        else
                                return FList.IndexOf(Comment);
                }

                public void Refresh()
                {
                        // Asks the storage for the owner file's comment list, limited to the
                        // fields named in this string.
                        TElJsonObject response = GetStorage().CommentList(FOwner.ID, "type,id,is_reply_comment,message,created_by,created_at,modified_at,tagged_message");
                        try
                        {
                                TElJsonArray entries = response.GetArrayIfExists("entries");
                                // A response without an entries array is rejected with error
                                // 129069 before FCount or the list changes.
                                if (entries == null)
                                        throw new EElBoxDataStorageError(129069, "Invalid server response received");
                                
                                // The count takes the number of raw entries, including ones
                                // skipped below, so it can be larger than the number of comments
                                // kept.
                                FCount = entries.Length;
                                
                                // An empty reply with a list loaded frees the comments but keeps
                                // the empty list; with no list loaded, the code below builds an
                                // empty one.
                                if (FList != null && entries.Length == 0)
                                {
                                        this.ClearItems();
                                        return;
                                }
                                
                                System.Collections.ArrayList newList = new System.Collections.ArrayList();
                                newList.Capacity = entries.Length;
                                
                                for (int i = 0, stop = entries.Length - 1 + 1; i != stop; i++)
                                {
                                        TElJsonObject entry = entries.GetObjectIfExists(i);
                                        if (entry == null)
                                                continue;
                                        
                                        string objectType = entry.GetStringValue("type", SBStrUtils.__Global.EmptyString);
                                        // Entries whose type is not "comment", or whose id is
                                        // empty, are skipped.
                                        if (! SBStrUtils.__Global.StringEquals(objectType, "comment"))
                                                continue;
                                        
                                        objectType = entry.GetStringValue("id", SBStrUtils.__Global.EmptyString);
                                        if (SBStrUtils.__Global.StringIsEmpty(objectType))
                                                continue;
                                        
                                        int j;
                                        if (FList == null)
                                                j = -1;
                                        else
                                                j = IndexOf(objectType);

                                        TElBoxComment comment;
                                        // A new ID gets a fresh comment, while a known ID reuses
                                        // the existing object, so references to it held elsewhere
                                        // still point at the refreshed comment.
                                        if (j < 0)
                                        {
                                                comment = new TElBoxComment(FOwner);
                                                try
                                                {
                                                        comment.Load(entry, false);
                                                }
                                                catch (Exception E)
                                                {
                                                        // If DefaultExceptionHandler returns true the
                                                        // exception is rethrown and the refresh stops;
                                                        // otherwise this comment is freed and the entry is
                                                        // skipped.
                                                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                                                                throw;
                                                        
                                                        object @__tempVar6 = comment;
                                                        SBUtils.__Global.FreeAndNil(ref @__tempVar6);
                                                        comment = (TElBoxComment)@__tempVar6;
                                                        continue;
                                                }
                                        }
                                        else
                                        {
                                                comment = FList[j] as TElBoxComment;
                                                // Nulling the old slot keeps ClearItems below from
                                                // freeing an object that moves to the new list, and
                                                // makes a repeated ID in the same response get a new
                                                // object rather than the same one twice.
                                                FList[j] = null;
                                                try
                                                {
                                                        comment.Load(entry, true);
                                                }
                                                catch (Exception E)
                                                {
                                                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                                                                throw;
                                                        
                                                        object @__tempVar7 = comment;
                                                        SBUtils.__Global.FreeAndNil(ref @__tempVar7);
                                                        comment = (TElBoxComment)@__tempVar7;
                                                        continue;
                                                }
                                        }
                                        
                                        newList.Add(comment);
                                }
                                // Only comments the server no longer reported are left in the old
                                // list; they are freed, then the old list object is freed and
                                // replaced by the new one.
                                this.ClearItems();
                                object @__tempVar8 = FList;
                                SBUtils.__Global.FreeAndNil(ref @__tempVar8);
                                FList = (System.Collections.ArrayList)@__tempVar8;
                                FList = newList;
                        }
                        finally
                        {
                                // Freed on success and on every exception path.
                                object @__tempVar9 = response;
                                SBUtils.__Global.FreeAndNil(ref @__tempVar9);
                                response = (TElJsonObject)@__tempVar9;
                        }
                }

                public int Count
                {
                        get
                        {
                                // Never triggers a load; it returns FCount until a list exists.
                                return GetCount();
                        }
                }

                public TElBoxComment this[int Index]
                {
                        get
                        {
                                // Reading an item may call the server through Refresh when the
                                // count and the loaded list disagree.
                                return GetItem(Index);
                        }
                }


                internal static int[] vF;
        }
}
