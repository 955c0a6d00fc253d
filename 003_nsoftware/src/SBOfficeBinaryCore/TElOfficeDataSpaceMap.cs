using System.Collections.Generic;
using System.IO;
using SBOfficeCommon;

namespace SBOfficeBinaryCore
{
	/// <summary>
	/// The \x0006DataSpaces records of [MS-OFFCRYPTO] 2.1.6-2.1.7 and the EncryptionInfo version header (absent from the
	/// first commit), written from their caller TElOfficeOpenXMLDocument.EncryptTo: the data space map (header length 8,
	/// entry count, entries of reference components and a data space name), the data space definition (header length 8,
	/// transform names) and the EncryptionVersionInfo the handler's own record follows.
	/// </summary>
	public class TElOfficeDataSpaceReferenceComponent
	{
		public uint ReferenceComponentType;
		public string ReferenceComponent = "";
	}

	public class TElOfficeDataSpaceMapEntry : TElOfficeBinaryObject
	{
		protected internal List<TElOfficeDataSpaceReferenceComponent> FComponents = new List<TElOfficeDataSpaceReferenceComponent>();

		public string DataSpaceName = "";

		public int Count { get { return FComponents.Count; } }

		public TElOfficeDataSpaceReferenceComponent this[int Index] { get { return FComponents[Index]; } }

		public int Add(TElOfficeDataSpaceReferenceComponent Component)
		{
			FComponents.Add(Component);
			return FComponents.Count - 1;
		}

		public override void LoadFromStream(Stream Stream)
		{
			ReadUInt32(Stream);
			uint n = ReadUInt32(Stream);
			FComponents.Clear();
			for (uint i = 0; i < n; i++)
			{
				TElOfficeDataSpaceReferenceComponent C = new TElOfficeDataSpaceReferenceComponent();
				C.ReferenceComponentType = ReadUInt32(Stream);
				C.ReferenceComponent = ReadUnicodeString(Stream);
				FComponents.Add(C);
			}
			DataSpaceName = ReadUnicodeString(Stream);
		}

		public override void SaveToStream(Stream Stream)
		{
			MemoryStream Body = new MemoryStream();
			GetBytes32(Body, (uint)FComponents.Count);
			foreach (TElOfficeDataSpaceReferenceComponent C in FComponents)
			{
				GetBytes32(Body, C.ReferenceComponentType);
				WriteUnicodeString(Body, C.ReferenceComponent);
			}
			WriteUnicodeString(Body, DataSpaceName);
			GetBytes32(Stream, (uint)Body.Length + 4);
			Body.WriteTo(Stream);
		}
	}

	public class TElOfficeDataSpaceMap : TElOfficeBinaryObject
	{
		protected internal List<TElOfficeDataSpaceMapEntry> FEntries = new List<TElOfficeDataSpaceMapEntry>();

		public int Count { get { return FEntries.Count; } }

		public TElOfficeDataSpaceMapEntry this[int Index] { get { return FEntries[Index]; } }

		public int Add(TElOfficeDataSpaceMapEntry Entry)
		{
			FEntries.Add(Entry);
			return FEntries.Count - 1;
		}

		public override void LoadFromStream(Stream Stream)
		{
			if (ReadUInt32(Stream) != 8)
				throw new EElOfficeReadError(733954, "Invalid DataSpaceMap header");
			uint n = ReadUInt32(Stream);
			FEntries.Clear();
			for (uint i = 0; i < n; i++)
			{
				TElOfficeDataSpaceMapEntry E = new TElOfficeDataSpaceMapEntry();
				E.LoadFromStream(Stream);
				FEntries.Add(E);
			}
		}

		public override void SaveToStream(Stream Stream)
		{
			GetBytes32(Stream, 8);
			GetBytes32(Stream, (uint)FEntries.Count);
			foreach (TElOfficeDataSpaceMapEntry E in FEntries)
				E.SaveToStream(Stream);
		}
	}

	public class TElOfficeDataSpaceDefinition : TElOfficeBinaryObject
	{
		protected internal List<string> FTransforms = new List<string>();

		public int Count { get { return FTransforms.Count; } }

		public string this[int Index] { get { return FTransforms[Index]; } }

		public int Add(string TransformName)
		{
			FTransforms.Add(TransformName);
			return FTransforms.Count - 1;
		}

		public override void LoadFromStream(Stream Stream)
		{
			if (ReadUInt32(Stream) != 8)
				throw new EElOfficeReadError(733954, "Invalid DataSpaceDefinition header");
			uint n = ReadUInt32(Stream);
			FTransforms.Clear();
			for (uint i = 0; i < n; i++)
				FTransforms.Add(ReadUnicodeString(Stream));
		}

		public override void SaveToStream(Stream Stream)
		{
			GetBytes32(Stream, 8);
			GetBytes32(Stream, (uint)FTransforms.Count);
			foreach (string T in FTransforms)
				WriteUnicodeString(Stream, T);
		}
	}

	public class TElOfficeEncryptionInfo : TElOfficeBinaryObject
	{
		public TSBOfficeVersion EncryptionVersionInfo;

		public override void LoadFromStream(Stream Stream)
		{
			EncryptionVersionInfo = ReadVersion(Stream);
		}

		public override void SaveToStream(Stream Stream)
		{
			WriteVersion(Stream, EncryptionVersionInfo);
		}
	}
}
