using System;

namespace Core
{
    // The custom trusted-list setting's codec, moved unchanged out of TslConfigProperties.cs: Core.ValidationSession
    // names only these two; the rest of the class reads the trusted-list units, which are not built.
    public partial class TslConfigProperties
    {
        /// <summary>
        /// Replaces the contents of TSLs with the comma-separated entries of Encoded. Each entry is
        /// trimmed, and empty entries are dropped. For example, " a, ,b," gives ["a", "b"]. A null
        /// or empty Encoded leaves the list empty. A null list is ignored and Encoded is not read.
        /// </summary>
        public static void DecodeCustomTSLsConfigProp(string Encoded, SBStringList.TElStringList TSLs)
        {
            if (!StreamUtils.IsNotNull(TSLs))
            {
                return;
            }
            // The list is cleared first, so decoding replaces the entries rather than adding to
            // them.
            TSLs.Clear();
            string rest = Encoded;
            while ((rest != null ? rest.Length : 0) > 0)
            {
                // This is an ordinal search for the comma, so the result is the same under any
                // culture. Commas cannot be escaped, so an entry can never contain one.
                int commaIndex = ValueUtilities.IndexOfOrdinal(rest, ",");
                string item;
                if (commaIndex >= ValueUtilities.Zero())
                {
                    item = ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), commaIndex - ValueUtilities.Zero());
                    // The text after the comma becomes the remainder. A trailing comma leaves an
                    // empty remainder, which ends the loop.
                    rest = ValueUtilities.SubstringFrom(rest, commaIndex + 1);
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                item = ValueUtilities.TrimOrEmpty(item);
                if (!ValueUtilities.IsNullOrEmptyString(item))
                {
                    TSLs.Add(item);
                }
            }
        }

        /// <summary>
        /// Joins the entries of TSLs with commas and no spaces. For example, ["a", "b"] gives
        /// "a,b". A null or empty list gives an empty string. Entries are not trimmed or escaped
        /// here, so an entry containing a comma splits into several entries when decoded again.
        /// </summary>
        public static string EncodeCustomTSLsConfigProp(SBStringList.TElStringList TSLs)
        {
            string result = "";
            if (!StreamUtils.IsNotNull(TSLs))
            {
                return result;
            }
            for (int i = 0; i < TSLs.Count; i++)
            {
                result = string.Concat(result, TSLs[i], ",");
            }
            // Each entry was followed by a comma, so the final trailing comma is removed. "a,b,"
            // becomes "a,b".
            if (!ValueUtilities.IsNullOrEmptyString(result))
            {
                result = ValueUtilities.SubstringSafe(result, ValueUtilities.Zero(), result.Length - 1);
            }
            return result;
        }
    }
}
