/*
 * Plain structs keep each tar header field as a raw, unparsed byte array; an entry combines a base
 * header, a UStar header and two long values.
 */
using System.Runtime.CompilerServices;


namespace SBTar
{
	public struct TElBaseTarHeaderLow
	{
		public byte[] Name;
		public byte[] Mode;
		public byte[] UID;
		public byte[] GID;
		public byte[] Size;
		public byte[] MTime;
		public byte[] CheckSum;
		public byte[] Link;
		public byte[] LinkName;
	}
	public struct TElTarEntryLow
	{
		public TElBaseTarHeaderLow Base;
		/// <summary>
		/// In a default struct this is false and every UStar array is null.
		/// </summary>
		public bool HasUStar;
		public TElUStarTarHeaderLow UStar;
		public long FilePos;
		public long FileSize;
	}
	public struct TElUStarTarHeaderLow
	{
		public byte[] Magic;
		public byte[] UName;
		public byte[] GName;
		public byte[] DevMajor;
		public byte[] DevMinor;
	}
}
