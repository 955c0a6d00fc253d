// Written from its callers (the name, distribution point and access extensions): TElGeneralNames is absent from the first
// commit. Only the members called: a list of TElGeneralName read from and written to a GeneralNames SEQUENCE.
using System.Collections.Generic;
using SBASN1Tree;

namespace SBX509Ext
{
	public class TElGeneralNames : SBBaseClasses.TSBDisposableBase
	{
		protected internal List<TElGeneralName> FNames = new List<TElGeneralName>();

		public int Count
		{
			get { return FNames.Count; }
		}

		public TElGeneralName this[int Index]
		{
			get { return FNames[Index]; }
		}

		public int Add()
		{
			FNames.Add(new TElGeneralName());
			return FNames.Count - 1;
		}

		public void Remove(int Index)
		{
			FNames.RemoveAt(Index);
		}

		public void Clear()
		{
			FNames.Clear();
		}

		public void Assign(TElGeneralNames Source)
		{
			FNames.Clear();
			foreach (TElGeneralName n in Source.FNames)
			{
				TElGeneralName c = new TElGeneralName();
				c.Assign(n);
				FNames.Add(c);
			}
		}

		/// <summary>True when a name of this list equals a name of Other (SBCRL's distribution point matching).</summary>
		public bool HasCommon(TElGeneralNames Other)
		{
			foreach (TElGeneralName a in FNames)
				foreach (TElGeneralName b in Other.FNames)
					if (a.Equals(b))
						return true;
			return false;
		}

		/// <summary>Index of the first name of NameType from StartIndex on, or -1.</summary>
		public int FindNameByType(TSBGeneralName NameType, int StartIndex)
		{
			for (int i = StartIndex; i < FNames.Count; i++)
				if (FNames[i].NameType == NameType)
					return i;
			return -1;
		}

		/// <summary>Loads the names held by Tag (a GeneralNames SEQUENCE, or an implicitly tagged one). The callers' second
		/// argument does not change the load.</summary>
		public bool LoadFromTag(TElASN1ConstrainedTag Tag, bool Flag)
		{
			FNames.Clear();
			for (int i = 0; i < Tag.Count; i++)
			{
				TElGeneralName n = new TElGeneralName();
				if (!n.LoadFromTag(Tag.GetField(i)))
					return false;
				FNames.Add(n);
			}
			return true;
		}

		/// <summary>Writes the names as the fields of Tag (a SEQUENCE unless the caller set another identifier).</summary>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.Clear();
			foreach (TElGeneralName n in FNames)
				n.SaveToTag((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
		}
	}
}
