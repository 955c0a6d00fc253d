/*
 * Two SFTP extended attributes that convert between their typed fields and the raw
 * FExtType/FExtData pair of the base class. LoadFromBuffer parses FExtData only when FExtType
 * matches the expected name. SaveToBuffer writes both fields back from the typed values. The
 * version-select attribute keeps the version as a one-bit flag in FVersion and as a decimal string
 * on the wire. The newline attribute accepts two extension names but always saves under
 * SSH_EXT_NEWLINE.
 */
using System;

using SBCustomCertStorage;
using SBFileStructures;
using SBSftpCommon;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHPacketConsts;
using SBSSHPacketRoutines;
using SBSSHPacketStructures;
using SBSSHPacketUtils;
using SBSSHPipes;
using SBSSHPipesUtils;
using SBStructUtils;
using SBX509;
using SBBufferUtils;
using SBConstants;
using SBCustomCertStorageBase;
using SBSSHKeyStorageBase;
using SBSSHUtils;
using SBUtils;


namespace SBSftpCommon
{
	public class TElSftpVersionSelectExtension : TSBSftpExtendedAttribute
{
	/// <summary>
	/// Holds a single bit: 2, 4, 8, 16, 32 or 64 stand for versions 1 to 6. The constructor starts
	/// it at 0.
	/// </summary>
	internal short FVersion;
	internal string FVersionStr;

	/// <summary>
	/// Turns the bit back into a version number, so 8 gives 3. Any other value, including 0 and 1,
	/// gives 0.
	/// </summary>
	internal int GetVersionInt() {
		int __result = 0;
		if (FVersion == 2) {
			__result = 1;
		}
		else
			if (FVersion == 4) {
			__result = 2;
		}
		else
			if (FVersion == 8) {
			__result = 3;
		}
		else
			if (FVersion == 16) {
			__result = 4;
		}
		else
			if (FVersion == 32) {
			__result = 5;
		}
		else
			if (FVersion == 64) {
			__result = 6;
		}
		return __result;
	}

	/// <summary>
	/// Maps a version number to its bit, so 0 gives 1 and 3 gives 8. Values outside 0 to 6 leave
	/// FVersion unchanged.
	/// </summary>
	internal void SetVersionInt(int Value) {
		if (Value == 0) {
			FVersion = 1;
		}
		else
			if (Value == 1) {
			FVersion = 2;
		}
		else
			if (Value == 2) {
			FVersion = 4;
		}
		else
			if (Value == 3) {
			FVersion = 8;
		}
		else
			if (Value == 4) {
			FVersion = 16;
		}
		else
			if (Value == 5) {
			FVersion = 32;
		}
		else
			if (Value == 6) {
			FVersion = 64;
		}

	}

	/// <summary>
	/// Throws unless Source has this same type. The base Assign runs first.
	/// </summary>
	public override void Assign(TSBSftpExtendedAttribute Source) {
		base.Assign(Source);
		if (!(Source is TElSftpVersionSelectExtension)) {
			throw new EElSFTPError("Invalid parameter");
		}

		FVersion = (Source as TElSftpVersionSelectExtension).FVersion;
		FVersionStr = (Source as TElSftpVersionSelectExtension).FVersionStr;
	}

	public override bool LoadFromBuffer() {
		bool __result = false;
		if (SBBufferUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_VERSION_SELECT as byte[])) {
			TElSftpVersionSelectExtension Self = this;
			byte[] tempBuf_0 = FExtData;
			int tempOfs_0 = 0;
			byte[] tempObj_1 = FExtData;
			// Reads FExtData as an SSH string, that is, one value read from the start of the data.
			Self.FVersionStr = SBSSHUtils.__Global.ReadString(tempBuf_0,tempOfs_0,((tempObj_1!=null) ? (((Array)tempObj_1).Length): (0)));
			if (FVersionStr == new string( '1', 1 )) {
				FVersion = 2;
			}
			else
				if (FVersionStr == new string( '2', 1 )) {
				FVersion = 4;
			}
			else
				if (FVersionStr == new string( '3', 1 )) {
				FVersion = 8;
			}
			else
				if (FVersionStr == new string( '4', 1 )) {
				FVersion = 16;
			}
			else
				if (FVersionStr == new string( '5', 1 )) {
				FVersion = 32;
			}
			else
				if (FVersionStr == new string( '6', 1 )) {
				FVersion = 64;
			}
			else {
				// An unknown string returns false. FVersionStr keeps what was read, but FVersion
				// is left unchanged.
				return __result;
			}

			__result = true;
		}

		return __result;
	}

	public override void SaveToBuffer() {
		FExtType = __Global.SSH_EXT_VERSION_SELECT as byte[];
		// If FVersion is not one of the six bits, FVersionStr keeps its previous value and that is
		// what gets encoded.
		if (FVersion == 2) {
			FVersionStr = new string( '1', 1 );
		}
		else
			if (FVersion == 4) {
			FVersionStr = new string( '2', 1 );
		}
		else
			if (FVersion == 8) {
			FVersionStr = new string( '3', 1 );
		}
		else
			if (FVersion == 16) {
			FVersionStr = new string( '4', 1 );
		}
		else
			if (FVersion == 32) {
			FVersionStr = new string( '5', 1 );
		}
		else
			if (FVersion == 64) {
			FVersionStr = new string( '6', 1 );
		}

		byte[] tempBuf_0 = SBUtils.__Global.BytesOfString(FVersionStr);
		// The encoding buffer is released only after WriteString has used it.
		FExtData = SBSSHUtils.__Global.WriteString(tempBuf_0, false);
		SBUtils.__Global.ReleaseArray<byte>(ref tempBuf_0);
	}

	public short Version { get { return FVersion; } set { FVersion = value; } }
	public int VersionInt { get { TElSftpVersionSelectExtension Self = this;return Self.GetVersionInt(); } set { TElSftpVersionSelectExtension Self = this;Self.SetVersionInt(value); } }
	public string VersionStr { get { return FVersionStr; } set { FVersionStr = value; } }
	public TElSftpVersionSelectExtension() : base() {
		FVersion = 0;
	}

	}



	public class TElSftpNewlineExtension : TSBSftpExtendedAttribute
{
	internal byte[] FNewline;

	public override void Assign(TSBSftpExtendedAttribute Source) {
		base.Assign(Source);
		if (!(Source is TElSftpNewlineExtension)) {
			throw new EElSFTPError("Invalid parameter");
		}

		// Copies the array reference, so both objects share the same newline bytes.
		FNewline = (Source as TElSftpNewlineExtension).FNewline;
	}

	public override bool LoadFromBuffer() {
		bool __result = false;
		// The standard name takes the data bytes as they are.
		if (SBBufferUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_NEWLINE as byte[])) {
			FNewline = FExtData;
			__result = true;
		}
		else
			if (SBBufferUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_NEWLINE_VANDYKE as byte[])) {
			byte[] tempObj_2 = FExtData;
			// For the alternate name, data that begins with a zero byte is read as a
			// length-prefixed buffer and unwrapped. Other data is used as it is.
			if (((tempObj_2!=null) ? (((Array)tempObj_2).Length): (0)) > 0 && FExtData[0] == 0) {
				TElSftpNewlineExtension Self = this;
				byte[] tempBuf_0 = FExtData;
				int tempOfs_0 = 0;
				byte[] tempObj_1 = FExtData;
				Self.FNewline = SBSSHUtils.__Global.ReadBuffer(tempBuf_0,tempOfs_0,((tempObj_1!=null) ? (((Array)tempObj_1).Length): (0)));
			}
			else {
				FNewline = FExtData;
			}


			__result = true;
		}
		else {
			// An unrecognised extension name clears the newline to an empty array and returns
			// false.
			FNewline = SBUtils.__Global.EmptyArray();
			__result = false;
		}


		return __result;
	}

	/// <summary>
	/// Always saves under the standard name with raw bytes, even if the value was loaded from the
	/// alternate form.
	/// </summary>
	public override void SaveToBuffer() {
		FExtType = __Global.SSH_EXT_NEWLINE as byte[];
		FExtData = FNewline;
	}

	public byte[] Newline { get { return FNewline; } set { FNewline = value; } }
	public TElSftpNewlineExtension() : base() {
		FNewline = null;
	}

	}
}
