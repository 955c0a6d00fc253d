namespace SBArcBase
{
    /// <summary>The SBArcBase unit's function holder (absent from the first commit, written from its callers).</summary>
    public class __Global
    {
        /// <summary>Whether new entries take their default times in UTC: no setting of it is called, so local time.</summary>
        public static bool GetUseUTCTimeInNewEntries()
        {
            return false;
        }
    }
}
