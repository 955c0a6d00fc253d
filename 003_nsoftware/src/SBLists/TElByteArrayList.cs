// Written from its callers: TElByteArrayList is absent from the first commit (only the members the built units call).
namespace SBLists
{
	/// <summary>A list of byte arrays.</summary>
	public class TElByteArrayList : SBBaseClasses.TSBDisposableBase
	{
		protected System.Collections.Generic.List<byte[]> FList = new System.Collections.Generic.List<byte[]>();

		public int Add(byte[] S)
		{
			FList.Add(S);
			return FList.Count - 1;
		}

		public void Clear()
		{
			FList.Clear();
		}

		public void Delete(int Index)
		{
			FList.RemoveAt(Index);
		}

		public int Count
		{
			get { return FList.Count; }
		}

		public byte[] this[int Index]
		{
			get { return FList[Index]; }
			set { FList[Index] = value; }
		}
	}
}
