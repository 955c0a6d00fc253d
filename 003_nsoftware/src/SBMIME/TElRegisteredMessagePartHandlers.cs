/*
 * Keeps a list of message-part handler classes in the order they were added, with no duplicates.
 * Callers can add handlers, read them back by index and remove them.
 */
using System;

using SBLists;

using SBUtils;
using SBBaseClasses;

using static SBUtils.__Global;

namespace SBMIME
{

    public class TElRegisteredMessagePartHandlers : TSBDisposableBase
    {
        protected internal ArrayList fList;
        public TElRegisteredMessagePartHandlers()
            : base()
        {
            fList = new ArrayList();
        }

        public override void Destroy()
        {
            // FreeAndNil takes an object by ref, so the list is passed through a temporary and the
            // nulled result is copied back into fList.
            object TempObj = fList;
            FreeAndNil(ref TempObj);
            fList = (ArrayList)TempObj;
            base.Destroy();
        }

        public virtual void AddHandler(TElMessagePartHandler.MetaClass hc)
        {
            if (fList.IndexOf(hc) >= 0)
            	return ;
            fList.Add(hc);
        }

        public virtual Int32 GetHandlersCount()
        {
            Int32 result = fList.Count;
            return result;
        }

        /// <summary>
        /// Index must be from 0 to GetHandlersCount() - 1, otherwise the ArrayList indexer throws.
        /// </summary>
        public virtual TElMessagePartHandler.MetaClass GetHandlerClass(Int32 Index)
        {
            TElMessagePartHandler.MetaClass result = fList[Index] as TElMessagePartHandler.MetaClass;
            return result;
        }

        public virtual void RemoveHandler(TElMessagePartHandler.MetaClass hc)
        {
            fList.Remove(hc);
        }
    }
}
