using System;

namespace SBTarEntities
{
	/// <summary>
	/// One entry's header block (absent from the first commit, written from its callers SBArcTar's directory entry and
	/// TElTarReader): the base part, the ustar part when the block has one, and where the header (with any pax or long-name
	/// blocks before it) starts in the archive and how many bytes it takes up to the entry's data.
	/// </summary>
	public class TElTarFileHeader : SBBaseClasses.TSBDisposableBase
	{
		public TElBaseTarHeader Base = new TElBaseTarHeader();
		public TElUStarTarHeader UStar = new TElUStarTarHeader();
		public bool HasUStar;
		public long LocalHeaderOffset;
		public long LocalHeaderSize;

		/// <summary>The checksum of the 512-byte block these parts make.</summary>
		public long CalculateCheckSum()
		{
			byte[] Block = new byte[SBTarUtils.__Global.HeaderSize];
			Array.Copy(Base.SaveToBuffer(), Block, SBTarUtils.__Global.BaseSize);
			if (HasUStar)
				Array.Copy(UStar.SaveToBuffer(), 0, Block, SBTarUtils.__Global.BaseSize, SBTarUtils.__Global.UStarSize);
			return SBTarUtils.__Global.CheckSum(Block);
		}
	}
}
