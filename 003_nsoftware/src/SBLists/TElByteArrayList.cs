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

		/// <summary>Replaces the entries with copies of Source's.</summary>
		public void Assign(TElByteArrayList Source)
		{
			FList.Clear();
			for (int i = 0; i < Source.Count; i++)
				FList.Add(SBBufferUtils.__Global.CloneArray(Source[i]));
		}

		/// <summary>Appends copies of Source's entries (SBCMS' signed-attribute reordering).</summary>
		public void AddRange(TElByteArrayList Source)
		{
			for (int i = 0; i < Source.Count; i++)
				FList.Add(SBBufferUtils.__Global.CloneArray(Source[i]));
		}

		public void Delete(int Index)
		{
			FList.RemoveAt(Index);
		}

		/// <summary>Index of the first entry with the same content as S, or -1.</summary>
		public int IndexOf(byte[] S)
		{
			for (int i = 0; i < FList.Count; i++)
				if (SBBufferUtils.__Global.CompareContent(FList[i], S))
					return i;
			return -1;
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
