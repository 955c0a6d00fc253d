/*
 * Converts one X.509 GeneralName between its ASN.1 form and typed fields, and compares, copies and
 * tests such names for emptiness. LoadFromTag reads the context tag of a parsed ASN.1 node, fills
 * the matching field and sets FNameType. SaveToTag uses FNameType to pick which field to encode
 * into a simple tag. Other names are read and written as an OID plus raw value; a permanent
 * identifier is decoded from that value after loading and folded back into it before saving. Each
 * instance owns its directory name, EDI party name, other name and permanent identifier objects
 * and frees them in Destroy.
 */
using System;
using SBBaseClasses;
using SBRDN;
using SBUtils;
using SBStrUtils;
using SBASN1Tree;
using SBASN1;
using SBConstants;
using SBBufferUtils;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBConstants.__Global;
using static SBBufferUtils.__Global;

namespace SBX509Ext
{
	/// <summary>
	/// Holds one value per GeneralName choice, but only the field selected by FNameType is encoded
	/// or compared.
	/// </summary>
	public class TElGeneralName : TSBDisposableBase
	{
		protected internal string FRFC822Name;

		protected internal string FDNSName;

		protected internal TElRelativeDistinguishedName FDirectoryName;

		protected internal TElEDIPartyName FEdiPartyName;

		protected internal string FUniformResourceIdentifier;

		protected internal string FIpAddress;

		/// <summary>
		/// Raw address octets from the tag; SaveToTag writes these in preference to FIpAddress
		/// whenever they are non-empty.
		/// </summary>
		protected internal byte[] FIpAddressBytes;

		protected internal byte[] FRegisteredID;

		protected internal TElOtherName FOtherName;

		protected internal TElPermanentIdentifier FPermanentIdentifier;

		/// <summary>
		/// Chooses the field that Equals and SaveToTag act on; LoadFromTag resets it to gnUnknown
		/// before reading.
		/// </summary>
		protected internal TSBGeneralName FNameType;

		/// <summary>
		/// Runs after an other name is loaded; when its OID is the permanent-identifier OID, the
		/// value is decoded and the type is raised to gnPermanentIdentifier, otherwise the name
		/// stays gnOtherName.
		/// </summary>
		protected internal void TryKnownOtherNames()
		{
			if (CompareContent(FOtherName.FOID, SB_CERT_OID_PERMANENT_IDENTIFIER))
			{
				ParsePermanentIdentifier(FOtherName.FValue, 0, (FOtherName.FValue == null) ? 0 : FOtherName.FValue.Length);
				FNameType = TSBGeneralName.gnPermanentIdentifier;
			}
		}

		/// <summary>
		/// Undoes TryKnownOtherNames before encoding: a permanent identifier is re-encoded into
		/// FOtherName and NameType becomes gnOtherName, and it stays so after SaveToTag returns.
		/// </summary>
		protected internal void SaveKnownOtherNames()
		{
			byte[] OID = null;
			byte[] Content = null;
			if (NameType == TSBGeneralName.gnPermanentIdentifier)
			{
				SavePermanentIdentifier(ref OID, ref Content);
				FOtherName.OID = OID;
				FOtherName.Value = Content;
				NameType = TSBGeneralName.gnOtherName;
			}
		}

		/// <summary>
		/// Expects the buffer to hold exactly one SEQUENCE (tag 48) with an optional UTF8String
		/// (12) followed by an optional OID (6); any other shape leaves FPermanentIdentifier
		/// unchanged.
		/// </summary>
		protected internal void ParsePermanentIdentifier(byte[] Buffer, int StartIndex, int Count)
		{
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (tag.LoadFromBuffer(Buffer, StartIndex, Count))
				{
					if (tag.Count == 1 && tag.GetField(0).CheckType(48, true))
					{
						TElASN1ConstrainedTag seq = (tag.GetField(0) as TElASN1ConstrainedTag);
						int i = 0;
						// The UTF8String is checked first, so the OID is found at index 0 when the
						// string is absent and at index 1 when it is present.
						if (i < seq.Count)
						{
							if (seq.GetField(i).CheckType(12, false))
							{
								FPermanentIdentifier.FPermanentIdentifier = (seq.GetField(i) as TElASN1SimpleTag).Content;
								i++;
							}
							if (i < seq.Count && seq.GetField(i).CheckType(6, false))
							{
								FPermanentIdentifier.FAssigner = (seq.GetField(i) as TElASN1SimpleTag).Content;
							}
						}
					}
				}
			}
			finally
			{
				object disposable = tag;
				FreeAndNil(ref disposable);
				tag = disposable as TElASN1ConstrainedTag;
			}
		}

		/// <summary>
		/// Builds SEQUENCE { UTF8String, OID } from FPermanentIdentifier, leaving out each part
		/// whose array is null or empty, so both empty gives an empty SEQUENCE.
		/// </summary>
		protected internal void SavePermanentIdentifier(ref byte[] OID, ref byte[] Content)
		{
			TElASN1ConstrainedTag seq = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				seq.TagId = 48;
				TElASN1SimpleTag temp;
				if (((FPermanentIdentifier.FPermanentIdentifier == null) ? 0 : FPermanentIdentifier.FPermanentIdentifier.Length) > 0)
				{
					temp = (seq.GetField(seq.AddField(false)) as TElASN1SimpleTag);
					temp.TagId = 12;
					temp.Content = FPermanentIdentifier.FPermanentIdentifier;
				}
				if (((FPermanentIdentifier.FAssigner == null) ? 0 : FPermanentIdentifier.FAssigner.Length) > 0)
				{
					temp = (seq.GetField(seq.AddField(false)) as TElASN1SimpleTag);
					temp.TagId = 6;
					temp.Content = FPermanentIdentifier.FAssigner;
				}
				OID = CloneArray(SB_CERT_OID_PERMANENT_IDENTIFIER);
				// Content is resized to the length SaveToBuffer reports through Pos, so the caller
				// gets exactly the encoded bytes.
				int Pos = 0;
				seq.SaveToBuffer(ref Content, ref Pos);
				SetLength(ref Content, Pos);
				seq.SaveToBuffer(ref Content, ref Pos);
				SetLength(ref Content, Pos);
			}
			finally
			{
				object disposable = seq;
				FreeAndNil(ref disposable);
				seq = disposable as TElASN1ConstrainedTag;
			}
		}

		/// <summary>
		/// Names of different types, or where only one is empty, are never equal; within a type
		/// only that type's field is compared.
		/// </summary>
		protected internal bool Equals(TElGeneralName Other)
		{
			bool R = false;
			if (GetIsEmpty() == Other.GetIsEmpty() && NameType == Other.NameType)
			{
				switch (NameType)
				{
					case TSBGeneralName.gnRFC822Name:
					{
						R = RFC822Name == Other.RFC822Name;
						break;
					}
					case TSBGeneralName.gnDNSName:
					{
						R = DNSName == Other.DNSName;
						break;
					}
					case TSBGeneralName.gnDirectoryName:
					{
						R = SBRDN.__Global.CompareRDN(DirectoryName, Other.DirectoryName);
						break;
					}
					case TSBGeneralName.gnEdiPartyName:
					{
						R = EdiPartyName.NameAssigner == Other.EdiPartyName.NameAssigner && EdiPartyName.PartyName == Other.EdiPartyName.PartyName;
						break;
					}
					case TSBGeneralName.gnUniformResourceIdentifier:
					{
						R = UniformResourceIdentifier == Other.UniformResourceIdentifier;
						break;
					}
					case TSBGeneralName.gnIPAddress:
					{
						// Only the address string is compared here; FIpAddressBytes plays no part
						// in equality.
						R = IpAddress == Other.IpAddress;
						break;
					}
					case TSBGeneralName.gnRegisteredID:
					{
						R = CompareContent(RegisteredID, Other.RegisteredID);
						break;
					}
					case TSBGeneralName.gnOtherName:
					{
						R = CompareContent(OtherName.OID, Other.OtherName.OID) && CompareContent(OtherName.Value, Other.OtherName.Value);
						break;
					}
					case TSBGeneralName.gnPermanentIdentifier:
					{
						R = CompareContent(PermanentIdentifier.Assigner, Other.PermanentIdentifier.Assigner) && CompareContent(PermanentIdentifier.PermanentIdentifier, Other.PermanentIdentifier.PermanentIdentifier);
						break;
					}
				}
			}
			return R;
		}

		/// <summary>
		/// A name counts as non-empty when any string or byte field listed has a length above zero
		/// or the directory name holds entries; other-name and permanent-identifier contents are
		/// not examined.
		/// </summary>
		protected internal bool GetIsEmpty()
		{
			bool R = !((FRFC822Name != null && FRFC822Name.Length > 0) || (FDNSName != null && FDNSName.Length > 0) || FDirectoryName.Count > 0 || (FEdiPartyName.FNameAssigner != null && FEdiPartyName.FNameAssigner.Length > 0) || (FEdiPartyName.FPartyName != null && FEdiPartyName.FPartyName.Length > 0) || (FUniformResourceIdentifier != null && FUniformResourceIdentifier.Length > 0) || (FIpAddress != null && FIpAddress.Length > 0) || (FIpAddressBytes != null && FIpAddressBytes.Length > 0) || (FRegisteredID != null && FRegisteredID.Length > 0));
			return R;
		}

		protected internal void SetRegisteredID(byte[] V)
		{
			// The value is cloned, so later changes to the caller's array do not reach this name.
			FRegisteredID = CloneArray(V);
		}

		/// <summary>
		/// Creates the owned sub-objects up front, so the rest of the class reads their fields
		/// without null checks.
		/// </summary>
		public TElGeneralName()
		{
			FDirectoryName = new TElRelativeDistinguishedName();
			FEdiPartyName = new TElEDIPartyName();
			FOtherName = new TElOtherName();
			FPermanentIdentifier = new TElPermanentIdentifier();
			// Starts the address bytes as an empty array, which SaveToTag treats as absent and
			// falls back to FIpAddress.
			SetLength(ref FIpAddressBytes, 0);
		}

		/// <summary>
		/// Frees each owned sub-object before the base teardown; they must not be used after this.
		/// </summary>
		public override void Destroy()
		{
			object disposable = FDirectoryName;
			FreeAndNil(ref disposable);
			FDirectoryName = disposable as TElRelativeDistinguishedName;
			disposable = FEdiPartyName;
			FreeAndNil(ref disposable);
			FEdiPartyName = disposable as TElEDIPartyName;
			disposable = FOtherName;
			FreeAndNil(ref disposable);
			FOtherName = disposable as TElOtherName;
			disposable = FPermanentIdentifier;
			FreeAndNil(ref disposable);
			FPermanentIdentifier = disposable as TElPermanentIdentifier;
			base.Destroy();
		}

		/// <summary>
		/// Strings are shared, being immutable, while byte arrays are cloned and the directory name
		/// copied through its own Assign, so later edits to Source do not reach this name.
		/// </summary>
		public void Assign(TElGeneralName Source)
		{
			if (!(Source is TElGeneralName))
			{
				throw new EElCertificateError("Invalid type cast");
			}
			FRFC822Name = Source.FRFC822Name;
			FDNSName = Source.FDNSName;
			FDirectoryName.Assign(Source.FDirectoryName);
			FEdiPartyName.FNameAssigner = Source.FEdiPartyName.FNameAssigner;
			FEdiPartyName.FPartyName = Source.FEdiPartyName.FPartyName;
			FUniformResourceIdentifier = Source.FUniformResourceIdentifier;
			FIpAddress = Source.FIpAddress;
			FIpAddressBytes = CloneArray(Source.FIpAddressBytes);
			FRegisteredID = CloneArray(Source.FRegisteredID);
			FOtherName.FOID = CloneArray(Source.FOtherName.FOID);
			FOtherName.FValue = CloneArray(Source.FOtherName.FValue);
			FPermanentIdentifier.FPermanentIdentifier = CloneArray(Source.FPermanentIdentifier.FPermanentIdentifier);
			FPermanentIdentifier.FAssigner = CloneArray(Source.FPermanentIdentifier.FAssigner);
			FNameType = Source.FNameType;
		}

		public void AssignTo(TElGeneralName Dest)
		{
			if (!(Dest is TElGeneralName))
			{
				throw new EElCertificateError("Invalid type cast");
			}
			// Copying runs through Assign, so both directions follow the same rules.
			Dest.Assign(this);
		}

		/// <summary>
		/// Returns false for a tag that is no known choice or a malformed other name; the context
		/// tags [0] to [8] follow the GeneralName CHOICE order.
		/// </summary>
		public bool LoadFromTag(TElASN1CustomTag Tag)
		{
			int i;
			bool WriteHeader;
			int Size;
			byte[] Buffer = null;
			bool R = true;
			FNameType = TSBGeneralName.gnUnknown;
			if (Tag.CheckType(160, true))
			{
				// An other name must be exactly an OID followed by an explicit [0] wrapper around
				// the value.
				if ((Tag as TElASN1ConstrainedTag).Count == 2 && (Tag as TElASN1ConstrainedTag).GetField(0).CheckType(6, false) && (Tag as TElASN1ConstrainedTag).GetField(1).CheckType(160, true))
				{
					FOtherName.OID = ((Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content;
					// Header writing on the [0] node is turned off only while it is saved, so
					// Value receives the wrapped encoding without the [0] header, and the flag is
					// then put back on the caller's tree.
					WriteHeader = (Tag as TElASN1ConstrainedTag).GetField(1).WriteHeader;
					(Tag as TElASN1ConstrainedTag).GetField(1).WriteHeader = false;
					Size = 0;
					(Tag as TElASN1ConstrainedTag).GetField(1).SaveToBuffer(ref Buffer, ref Size);
					SetLength(ref Buffer, Size);
					(Tag as TElASN1ConstrainedTag).GetField(1).SaveToBuffer(ref Buffer, ref Size);
					SetLength(ref Buffer, Size);
					(Tag as TElASN1ConstrainedTag).GetField(1).WriteHeader = WriteHeader;
					FOtherName.Value = Buffer;
					FNameType = TSBGeneralName.gnOtherName;
					ReleaseArray(ref Buffer);
					// Called only after FNameType is set to gnOtherName, since it may override
					// that type.
					TryKnownOtherNames();
				}
				else
				{
					R = false;
				}
			}
			else if (Tag.CheckType(129, false))
			{
				FRFC822Name = StringOfBytes((Tag as TElASN1SimpleTag).Content);
				FNameType = TSBGeneralName.gnRFC822Name;
			}
			else if (Tag.CheckType(130, false))
			{
				FDNSName = StringOfBytes((Tag as TElASN1SimpleTag).Content);
				FNameType = TSBGeneralName.gnDNSName;
			}
			else if (Tag.CheckType(163, true))
			{
			}
			else if (Tag.CheckType(164, true))
			{
				if ((Tag as TElASN1ConstrainedTag).Count == 1 && (Tag as TElASN1ConstrainedTag).GetField(0).CheckType(48, true))
				{
					FDirectoryName.LoadFromTag(((Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag), true);
				}
				// The type is set even when the contents are not a single SEQUENCE, in which case
				// the directory name keeps its previous entries.
				FNameType = TSBGeneralName.gnDirectoryName;
			}
			else if (Tag.CheckType(165, true))
			{
				// i advances past an optional [0] name assigner, so a present assigner moves the
				// [1] party name to index 1.
				i = 0;
				if (i < (Tag as TElASN1ConstrainedTag).Count && (Tag as TElASN1ConstrainedTag).GetField(i).CheckType(128, false))
				{
					FEdiPartyName.NameAssigner = StringOfBytes(((Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1SimpleTag).Content);
					i++;
				}
				else
				{
					// An absent assigner is stored as an empty string, while an absent party name
					// leaves PartyName as it was.
					FEdiPartyName.NameAssigner = "";
				}
				if (i < (Tag as TElASN1ConstrainedTag).Count && (Tag as TElASN1ConstrainedTag).GetField(i).CheckType(129, false))
				{
					FEdiPartyName.PartyName = StringOfBytes(((Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1SimpleTag).Content);
				}
				FNameType = TSBGeneralName.gnEdiPartyName;
			}
			else if (Tag.CheckType(134, false))
			{
				FUniformResourceIdentifier = StringOfBytes((Tag as TElASN1SimpleTag).Content);
				FNameType = TSBGeneralName.gnUniformResourceIdentifier;
			}
			else if (Tag.CheckType(135, false))
			{
				// Both the text form and the raw octets are kept, and SaveToTag prefers the
				// octets.
				FIpAddress =__Global.OctetsToIPAddress((Tag as TElASN1SimpleTag).Content);
				FIpAddressBytes = CloneArray((Tag as TElASN1SimpleTag).Content);
				FNameType = TSBGeneralName.gnIPAddress;
			}
			else if (Tag.CheckType(136, false))
			{
				FRegisteredID = (Tag as TElASN1SimpleTag).Content;
				FNameType = TSBGeneralName.gnRegisteredID;
			}
			else
			{
				R = false;
			}
			return R;
		}

		/// <summary>
		/// Writes the selected choice as a simple tag with its context id; constructed choices are
		/// first encoded and stored as the tag's content bytes.
		/// </summary>
		public bool SaveToTag(TElASN1SimpleTag Tag)
		{
			TElASN1ConstrainedTag seq;
			TElASN1SimpleTag temp;
			int Size;
			byte[] Buffer = null;
			bool R = true;
			object disposable;
			// Must run before the type test, because a permanent identifier is only encoded
			// through the gnOtherName branch.
			SaveKnownOtherNames();
			if (FNameType == TSBGeneralName.gnRFC822Name)
			{
				Tag.Content = StrToUTF8(FRFC822Name);
				Tag.TagId = 129;
			}
			else if (FNameType == TSBGeneralName.gnDNSName)
			{
				Tag.Content = StrToUTF8(FDNSName);
				Tag.TagId = 130;
			}
			else if (FNameType == TSBGeneralName.gnDirectoryName)
			{
				seq = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					FDirectoryName.SaveToTag(seq);
					Size = 0;
					// The SEQUENCE header is kept, so the [4] tag wraps a complete Name encoding.
					seq.WriteHeader = true;
					seq.SaveToBuffer(ref Buffer, ref Size);
					SetLength(ref Buffer, Size);
					seq.SaveToBuffer(ref Buffer, ref Size);
					SetLength(ref Buffer, Size);
					Tag.TagId = 164;
					Tag.Content = CloneArray(Buffer);
				}
				finally
				{
					disposable = seq;
					FreeAndNil(ref disposable);
					seq = disposable as TElASN1ConstrainedTag;
				}
			}
			else if (FNameType == TSBGeneralName.gnEdiPartyName)
			{
				seq = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// The assigner is omitted when empty, but PartyName is always written, even
					// when empty.
					if (((FEdiPartyName.NameAssigner == null) ? 0 : FEdiPartyName.NameAssigner.Length) > 0)
					{
						temp = (seq.GetField(seq.AddField(false)) as TElASN1SimpleTag);
						temp.TagId = 128;
						temp.Content = StrToUTF8(FEdiPartyName.NameAssigner);
					}
					temp = (seq.GetField(seq.AddField(false)) as TElASN1SimpleTag);
					temp.TagId = 129;
					temp.Content = StrToUTF8(FEdiPartyName.PartyName);
					// The SEQUENCE header is dropped, so the [0]/[1] fields sit directly inside
					// the [5] tag.
					seq.WriteHeader = false;
					Size = 0;
					seq.SaveToBuffer(ref Buffer, ref Size);
					SetLength(ref Buffer, Size);
					seq.SaveToBuffer(ref Buffer, ref Size);
					SetLength(ref Buffer, Size);
					Tag.TagId = 165;
					Tag.Content = CloneArray(Buffer);
				}
				finally
				{
					disposable = seq;
					FreeAndNil(ref disposable);
					seq = disposable as TElASN1ConstrainedTag;
				}
			}
			else if (FNameType == TSBGeneralName.gnUniformResourceIdentifier)
			{
				Tag.Content = StrToUTF8(FUniformResourceIdentifier);
				Tag.TagId = 134;
			}
			else if (FNameType == TSBGeneralName.gnIPAddress)
			{
				if (((FIpAddressBytes == null) ? 0 : FIpAddressBytes.Length) > 0)
				{
					// The raw octets are written in preference to the string, so the exact bytes
					// read in are reproduced.
					Tag.Content = CloneArray(FIpAddressBytes);
				}
				else
				{
					Tag.Content =__Global.IPAddressToOctets(FIpAddress);
				}
				Tag.TagId = 135;
			}
			else if (FNameType == TSBGeneralName.gnRegisteredID)
			{
				Tag.Content = FRegisteredID;
				Tag.TagId = 136;
			}
			else if (FNameType == TSBGeneralName.gnOtherName)
			{
				seq = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// Writes OID then a [0] holding FValue, which LoadFromTag stored without its
					// own [0] header, so the pair reproduces the loaded encoding.
					temp = (seq.GetField(seq.AddField(false)) as TElASN1SimpleTag);
					temp.TagId = 6;
					temp.Content = FOtherName.FOID;
					temp = (seq.GetField(seq.AddField(false)) as TElASN1SimpleTag);
					temp.TagId = 160;
					temp.Content = FOtherName.FValue;
					seq.WriteHeader = false;
					Size = 0;
					seq.SaveToBuffer(ref Buffer, ref Size);
					SetLength(ref Buffer, Size);
					seq.SaveToBuffer(ref Buffer, ref Size);
					SetLength(ref Buffer, Size);
					Tag.TagId = 160;
					Tag.Content = CloneArray(Buffer);
				}
				finally
				{
					disposable = seq;
					FreeAndNil(ref disposable);
					seq = disposable as TElASN1ConstrainedTag;
				}
			}
			else
			{
				// gnUnknown falls through to here and returns false; the tag is left unchanged.
				R = false;
			}
			// The scratch buffer is released on every path, since the tag holds its own clone of
			// it.
			ReleaseArray(ref Buffer);
			return R;
		}

		public string RFC822Name
		{
			get
			{
				return FRFC822Name;
			}
			set
			{
				FRFC822Name = value;
			}
		}

		public string DNSName
		{
			get
			{
				return FDNSName;
			}
			set
			{
				FDNSName = value;
			}
		}

		/// <summary>
		/// Only a getter is provided; callers edit the owned object in place rather than replacing
		/// it.
		/// </summary>
		public TElRelativeDistinguishedName DirectoryName
		{
			get
			{
				return FDirectoryName;
			}
		}

		public TElEDIPartyName EdiPartyName
		{
			get
			{
				return FEdiPartyName;
			}
		}

		public string UniformResourceIdentifier
		{
			get
			{
				return FUniformResourceIdentifier;
			}
			set
			{
				FUniformResourceIdentifier = value;
			}
		}

		public string IpAddress
		{
			get
			{
				return FIpAddress;
			}
			// Does not touch IpAddressBytes, so the new string is only written out once those
			// bytes are empty.
			set
			{
				FIpAddress = value;
			}
		}

		public byte[] IpAddressBytes
		{
			get
			{
				return FIpAddressBytes;
			}
			set
			{
				FIpAddressBytes = value;
			}
		}

		public byte[] RegisteredID
		{
			get
			{
				return FRegisteredID;
			}
			set
			{
				// The setter clones, while LoadFromTag assigns the tag content without going
				// through it.
				SetRegisteredID(value);
			}
		}

		public TElOtherName OtherName
		{
			get
			{
				return FOtherName;
			}
		}

		public TElPermanentIdentifier PermanentIdentifier
		{
			get
			{
				return FPermanentIdentifier;
			}
		}

		public TSBGeneralName NameType
		{
			get
			{
				return FNameType;
			}
			// Changes only the selector; no field is cleared or converted, so the chosen field
			// must already be filled.
			set
			{
				FNameType = value;
			}
		}

		/// <summary>
		/// Reflects GetIsEmpty, which does not depend on NameType.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return GetIsEmpty();
			}
		}
	}
}
