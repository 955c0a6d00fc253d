/*
 * Defines a small structure for a tar entry header.
 */
using System;
using SBUtils;
using SBConstants;
using SBTypes;

namespace SBTar
{
	public struct TElFileTarHeaderLow
    {
		public string Name;
		/// <summary>
		/// A long, so it holds sizes beyond the int range.
		/// </summary>
		public long Size;
		public DateTime MTime;
		public byte Link;
		public string LinkName;
    }
} // namespace SBTar
