// Written from its callers: the SBDCEnc unit's node tree and encoding base, absent from the first commit.
// A DC state is a tree of named nodes; a node holds a text value or child nodes. The encodings (SBDCXMLEnc's XML,
// SBDCCanonEnc's canonical form a request signature covers) write and read the tree.
using System;
using System.IO;
using SBStringList;

namespace SBDCEnc
{
	public class TElDCNode : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FName = "";
		protected internal string FValue = "";
		protected internal SBLists.ArrayList FNodes = new SBLists.ArrayList();

		public string Name { get { return FName; } set { FName = value ?? ""; } }
		public string Value { get { return FValue; } set { FValue = value ?? ""; } }
		public int NodeCount { get { return FNodes.Count; } }
		public TElDCNode this[int Index] { get { return (TElDCNode)FNodes[Index]; } }

		public int AddNode()
		{
			return FNodes.Add(new TElDCNode());
		}

		public int AddNode(string Name, string Value)
		{
			int Result = AddNode();
			this[Result].Name = Name;
			this[Result].Value = Value;
			return Result;
		}

		// A list: one child named ItemName per string.
		public int AddNode(string Name, TElStringList Values, string ItemName)
		{
			int Result = AddNode();
			this[Result].Name = Name;
			for (int i = 0; i < Values.Count; i++)
				this[Result].AddNode(ItemName, Values[i]);
			return Result;
		}

		public void Clear()
		{
			FNodes.Clear();
			FValue = "";
		}

		// The first child with the name (case ignored), or null.
		public TElDCNode FindNode(string Name)
		{
			for (int i = 0; i < NodeCount; i++)
				if (string.Equals(this[i].Name, Name, StringComparison.OrdinalIgnoreCase))
					return this[i];
			return null;
		}

		// Required: a missing child raises instead of giving Default.
		public string ReadString(string Name, string Default, bool Required)
		{
			TElDCNode Node = FindNode(Name);
			if (Node == null)
			{
				if (Required)
					throw new SBBaseClasses.ESecureBlackboxError("Node " + Name + " not found");
				return Default;
			}
			return Node.Value;
		}

		public void ReadStringList(string Name, TElStringList Values, bool Required)
		{
			Values.Clear();
			TElDCNode Node = FindNode(Name);
			if (Node == null)
			{
				if (Required)
					throw new SBBaseClasses.ESecureBlackboxError("Node " + Name + " not found");
				return;
			}
			for (int i = 0; i < Node.NodeCount; i++)
				Values.Add(Node[i].Value);
		}

		// A null encoding is the XML one.
		public void SaveToStream(Stream Stream, TElDCEncoding Encoding)
		{
			(Encoding ?? SBDCXMLEnc.__Global.DCXMLEncoding()).Save(this, Stream);
		}

		// Reads the stream from its current position; Size 0 means to its end.
		public void LoadFromStream(Stream Stream, long Size, TElDCEncoding Encoding)
		{
			Clear();
			long Count = Size > 0 ? Size : Stream.Length - Stream.Position;
			byte[] Buf = new byte[Count];
			int Read = 0;
			while (Read < Count)
			{
				int N = Stream.Read(Buf, Read, (int)(Count - Read));
				if (N <= 0) break;
				Read += N;
			}
			(Encoding ?? SBDCXMLEnc.__Global.DCXMLEncoding()).Load(this, Buf, Read);
		}
	}

	public abstract class TElDCEncoding : SBBaseClasses.TSBDisposableBase
	{
		public abstract void Save(TElDCNode Node, Stream Stream);
		public abstract void Load(TElDCNode Node, byte[] Buffer, int Count);
	}
}
