using SBBaseClasses;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

// Written from its callers (the KMIP messages, the Discover Versions operation, the servers): the Protocol Version
// structure of the KMIP specification (Protocol Version Major and Minor) and a list of them, absent from the first commit.
namespace SBKMIPCommon
{
	public class TElKMIPProtocolVersion : TSBDisposableBase
	{
		protected internal int FMajor;
		protected internal int FMinor;

		public TElKMIPProtocolVersion(int Major = 0, int Minor = 0)
		{
			FMajor = Major;
			FMinor = Minor;
		}

		public void Clear()
		{
			FMajor = 0;
			FMinor = 0;
		}

		/// <summary>Set once a major version is given (KMIP versions begin at 1.0).</summary>
		public bool IsSet()
		{
			return FMajor > 0;
		}

		public void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Protocol Version");
			ANode.TagName = SB_KMIP_TAG_PROTOCOL_VERSION;
			ANode.TagType = SB_KMIP_TYPE_STRUCTURE;
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR, SB_KMIP_TYPE_INTEGER, FMajor));
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PROTOCOL_VERSION_MINOR, SB_KMIP_TYPE_INTEGER, FMinor));
		}

		public void LoadFromNode(TElKMIPNode ANode)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_PROTOCOL_VERSION))
				throw new EElKMIPError("Wrong Tag Name");
			Clear();
			for (int i = 0; i < ANode.ChildNodesCount; i++)
			{
				if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR))
					FMajor = ANode[i].ValueAsInteger;
				else if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_PROTOCOL_VERSION_MINOR))
					FMinor = ANode[i].ValueAsInteger;
			}
			if (!IsSet())
				throw new EElKMIPError("Invalid Protocol Version");
		}

		public void Assign(TElKMIPProtocolVersion Source)
		{
			FMajor = Source.FMajor;
			FMinor = Source.FMinor;
		}

		public int Major { get { return FMajor; } set { FMajor = value; } }
		public int Minor { get { return FMinor; } set { FMinor = value; } }
	}

	public class TElKMIPProtocolVersionList : TSBDisposableBase
	{
		protected internal SBLists.ArrayList FItems = new SBLists.ArrayList();

		/// <summary>Adds an empty version and returns its index.</summary>
		public int Add()
		{
			return FItems.Add(new TElKMIPProtocolVersion());
		}

		public int Add(int Major, int Minor)
		{
			return FItems.Add(new TElKMIPProtocolVersion(Major, Minor));
		}

		public void Clear()
		{
			FItems.Clear();
		}

		public void Assign(TElKMIPProtocolVersionList Source)
		{
			Clear();
			if (Source == null)
				return;
			for (int i = 0; i < Source.Count; i++)
				this[Add()].Assign(Source[i]);
		}

		public TElKMIPProtocolVersion this[int Index]
		{
			get { return (TElKMIPProtocolVersion)FItems[Index]; }
		}

		public int Count
		{
			get { return FItems.Count; }
		}
	}
}
