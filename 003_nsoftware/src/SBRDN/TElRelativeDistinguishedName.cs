// Written from its callers (the X.509/CRL/extension units): TElRelativeDistinguishedName is absent from the first commit.
// Only the members called: an X.501 Name (SEQUENCE OF SET OF {OID, value}) held as a flat list of attributes, each with
// its OID, value, string tag and the index of the SET (group) it belongs to.
using System.Collections.Generic;
using SBASN1Tree;

namespace SBRDN
{
	public partial class TElRelativeDistinguishedName : SBBaseClasses.TSBDisposableBase
	{
		protected internal List<byte[]> FOIDs = new List<byte[]>();
		protected internal List<byte[]> FValues = new List<byte[]>();
		protected internal List<byte> FTags = new List<byte>();
		protected internal List<int> FGroups = new List<int>();

		public int Count
		{
			get { return FOIDs.Count; }
			set
			{
				while (FOIDs.Count > value)
				{
					int i = FOIDs.Count - 1;
					FOIDs.RemoveAt(i); FValues.RemoveAt(i); FTags.RemoveAt(i); FGroups.RemoveAt(i);
				}
				while (FOIDs.Count < value)
				{
					FOIDs.Add(new byte[0]); FValues.Add(new byte[0]); FTags.Add(0); FGroups.Add(0);
				}
			}
		}

		/// <summary>The value of attribute Index.</summary>
		public byte[] this[int Index]
		{
			get { return FValues[Index]; }
			set { FValues[Index] = value; }
		}

		public byte[] get_OIDs(int Index) { return FOIDs[Index]; }
		public void set_OIDs(int Index, byte[] Value) { FOIDs[Index] = Value; }
		public byte get_Tags(int Index) { return FTags[Index]; }
		public void set_Tags(int Index, byte Value) { FTags[Index] = Value; }
		public int get_Groups(int Index) { return FGroups[Index]; }
		public void set_Groups(int Index, int Value) { FGroups[Index] = Value; }

		/// <summary>Appends an attribute in a group of its own and returns its index. Tag 0: Value is a DER-encoded constructed value.</summary>
		public int Add(byte[] OID, byte[] Value, byte Tag)
		{
			FOIDs.Add(OID);
			FValues.Add(Value);
			FTags.Add(Tag);
			FGroups.Add(FGroups.Count == 0 ? 0 : FGroups[FGroups.Count - 1] + 1);
			return FOIDs.Count - 1;
		}

		/// <summary>Appends an attribute whose value is an OCTET STRING (the built-in key container's attributes).</summary>
		public int Add(byte[] OID, byte[] Value)
		{
			return Add(OID, Value, 4);
		}

		/// <summary>The index of the first attribute whose OID is OID, or -1.</summary>
		public int IndexOf(byte[] OID)
		{
			for (int i = 0; i < Count; i++)
				if (SBBufferUtils.__Global.CompareContent(FOIDs[i], OID))
					return i;
			return -1;
		}

		/// <summary>Removes attribute Index (the password vault's field removal).</summary>
		public void Remove(int Index)
		{
			FOIDs.RemoveAt(Index); FValues.RemoveAt(Index); FTags.RemoveAt(Index); FGroups.RemoveAt(Index);
		}

		public void Clear()
		{
			FOIDs.Clear(); FValues.Clear(); FTags.Clear(); FGroups.Clear();
		}

		public void Assign(TElRelativeDistinguishedName Source)
		{
			Source.CopyTo(this);
		}

		public void CopyTo(TElRelativeDistinguishedName Dest)
		{
			Dest.Clear();
			for (int i = 0; i < Count; i++)
			{
				Dest.FOIDs.Add(SBBufferUtils.__Global.CloneArray(FOIDs[i]));
				Dest.FValues.Add(SBBufferUtils.__Global.CloneArray(FValues[i]));
				Dest.FTags.Add(FTags[i]);
				Dest.FGroups.Add(FGroups[i]);
			}
		}

		/// <summary>Adds to Values every value whose OID is OID.</summary>
		public void GetValuesByOID(byte[] OID, SBLists.TElByteArrayList Values)
		{
			for (int i = 0; i < Count; i++)
				if (SBBufferUtils.__Global.CompareContent(FOIDs[i], OID))
					Values.Add(FValues[i]);
		}

		/// <summary>Loads the Name whose SEQUENCE is Tag. The callers' second argument does not change the load.</summary>
		public bool LoadFromTag(TElASN1ConstrainedTag Tag, bool Flag)
		{
			Clear();
			if (Tag == null || !Tag.IsConstrained)
				return false;
			for (int g = 0; g < Tag.Count; g++)
			{
				if (!Tag.GetField(g).CheckType(0x31, true))
					return false;
				TElASN1ConstrainedTag set = (TElASN1ConstrainedTag)Tag.GetField(g);
				for (int a = 0; a < set.Count; a++)
				{
					if (!set.GetField(a).CheckType(0x30, true))
						return false;
					TElASN1ConstrainedTag atv = (TElASN1ConstrainedTag)set.GetField(a);
					if (atv.Count != 2 || !atv.GetField(0).CheckType(6, false))
						return false;
					byte[] oid = ((TElASN1SimpleTag)atv.GetField(0)).Content;
					int index;
					if (!atv.GetField(1).IsConstrained)
						index = Add(oid, ((TElASN1SimpleTag)atv.GetField(1)).Content, atv.GetField(1).TagId);
					else
						index = Add(oid, atv.GetField(1).Encode(), 0);
					set_Groups(index, g);
				}
			}
			return true;
		}

		public bool LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			return LoadFromTag(Tag, false);
		}

		/// <summary>Writes the Name into Tag as SEQUENCE OF SET (attributes of one group share a SET); true when written.</summary>
		public bool SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.Clear();
			Tag.TagId = 0x30;
			TElASN1ConstrainedTag set = null;
			for (int i = 0; i < Count; i++)
			{
				if (set == null || FGroups[i] != FGroups[i - 1])
				{
					set = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
					set.TagId = 0x31;
				}
				TElASN1ConstrainedTag atv = (TElASN1ConstrainedTag)set.GetField(set.AddField(true));
				TElASN1SimpleTag oid = (TElASN1SimpleTag)atv.GetField(atv.AddField(false));
				oid.TagId = 6;
				oid.Content = FOIDs[i];
				TElASN1SimpleTag val = (TElASN1SimpleTag)atv.GetField(atv.AddField(false));
				// Tag 0 holds a DER-encoded constructed value (written as is); any other tag-0 value (the password
				// vault's raw field bytes) is written as an OCTET STRING, so that it reads back unchanged.
				bool raw = FTags[i] == 0 && IsConstructedElement(FValues[i]);
				val.TagId = FTags[i] == 0 && !raw ? (byte)4 : FTags[i];
				val.WriteHeader = !raw;
				val.Content = FValues[i];
			}
			return true;
		}

		static bool IsConstructedElement(byte[] Value)
		{
			TElASN1ConstrainedTag t = TElASN1ConstrainedTag.CreateInstance();
			return Value != null && t.LoadFromBuffer(Value) && t.Count == 1 && t.GetField(0).IsConstrained && t.GetField(0).Encode().Length == Value.Length;
		}

		/// <summary>Loads the Name encoded in Buffer[Start..Start+Size). The last argument does not change the load.</summary>
		public bool LoadFromBuffer(byte[] Buffer, int Start, int Size, bool Flag)
		{
			TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();
			if (!root.LoadFromBuffer(Buffer, Start, Size) || root.Count != 1 || !root.GetField(0).CheckType(0x30, true))
			{
				Clear();
				return false;
			}
			return LoadFromTag((TElASN1ConstrainedTag)root.GetField(0), Flag);
		}

		public byte[] SaveToBuffer()
		{
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			SaveToTag(tag);
			return tag.Encode();
		}
	}
}
