using System;

namespace SBLists
{
    /// <summary>
    /// An object list that owns its items (absent from the first commit, written from the archive units' calls): Clear and
    /// Destroy dispose of the items it holds.
    /// </summary>
    public class TSBDisposableObjectList : TSBObjectList, IDisposable
    {
        public override void Clear()
        {
            for (int i = 0; i < Count; i++)
                (this[i] as IDisposable)?.Dispose();
            base.Clear();
        }

        public void Destroy()
        {
            Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
