using System;

using SBUtils;

namespace SBXMLAdES
{
	/// <summary>
	///  List of generic timestamps
	/// </summary>
	public class TElXMLGenericTimestampList : TElXMLCustomTimestampList
	{
        /// <summary>
        /// Throws EElXMLAdESError for an index outside 0..Count-1 rather than returning null.
        /// </summary>
        protected internal TElXMLGenericTimestamp GetTimestamp(int Index)
        {
            TElXMLGenericTimestamp Result;

            if ((Index >= 0) && (Index < Count))
                Result = FTimestamps[Index] as TElXMLGenericTimestamp;
            else
                throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);

            return Result;
        }

        /// <summary>
        ///  Appends the supplied generic timestamp to the list
        /// </summary>
        /// <param name="ATimestamp">
        ///  Generic timestamp to append
        /// </param>
        /// <returns>
        ///  Index of the newly appended item
        /// </returns>
        public int Add(TElXMLGenericTimestamp ATimestamp)
        {
            int Result;

            // A null timestamp is not stored; -1 is returned instead of an index.
            if (ATimestamp != null)
                Result = FTimestamps.Add(ATimestamp);
            else
                Result = -1;
            return Result;
        }

        /// <summary>
        ///  Inserts the supplied generic timestamp into the list at the specified zero-based position
        /// </summary>
        /// <param name="Index">
        ///  The zero-based position to insert the timestamp at
        /// </param>
        /// <param name="ATimestamp">
        ///  Generc timestamp to insert
        /// </param>
        public void Insert(int Index, TElXMLGenericTimestamp ATimestamp)
        {
            // No null or range check here, unlike Add; a null inserted here makes the indexer
            // return null at that position.
            FTimestamps.Insert(Index, ATimestamp);
        }

        /// <summary>
        ///  Generic timestamps in the list
        /// </summary>
        /// <param name="Index">
        ///  The zero-based index of the generic timestamp to access
        /// </param>
        [System.Runtime.CompilerServices.IndexerName("Timestamp")]
        public TElXMLGenericTimestamp this[int Index]
        {
            get { return GetTimestamp(Index); }
        }
    }
}
