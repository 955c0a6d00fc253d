// Absent from the first commit, written from their callers (TElSftpFileAttributes, SFTPCommon): the SBSftpCommon
// unit's attribute helpers. Times are the SFTP ones (seconds since 1970-01-01 UTC, and the sub-second part in nanoseconds,
// as GetATimeSeconds rounds it); the ACL is the SFTP v5/v6 form (uint32 acl-flags, uint32 ace-count, then per ACE uint32
// type, flags, mask and string who); the text hint is the byte of the same order as TSBSftpTextHint (known/guessed text,
// known/guessed binary).
using System;

namespace SBSftpCommon
{
	public partial class __Global
	{
		static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime EncodeSFTPTime(long Seconds, uint Nanoseconds)
		{
			return UnixEpoch.AddSeconds(Seconds).AddTicks(Nanoseconds / 100);
		}

		public static void DecodeSFTPTime(DateTime Value, ref long Seconds, ref uint Nanoseconds)
		{
			long Ticks = Value.Ticks - UnixEpoch.Ticks;
			Seconds = Ticks >= 0 ? Ticks / TimeSpan.TicksPerSecond : -((-Ticks + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond);
			Nanoseconds = (uint)((Ticks - Seconds * TimeSpan.TicksPerSecond) * 100);
		}

		public static byte[] WriteACL(TElSftpFileAttributes Attributes)
		{
			byte[] Result = SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.GetByteArrayFromDWordBE(Attributes.ACLFlags),
				SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Attributes.ACECount));
			for (int I = 0; I < Attributes.ACECount; I++)
			{
				TSBSftpACE A = Attributes.get_ACEs(I);
				Result = SBBufferUtils.__Global.SBConcatMultipleArrays(new byte[][] { Result, SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)A.FACEType),
					SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)A.FACEFlags), SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)A.FACEMask),
					SBSSHUtils.__Global.WriteString(A.FWho, false) });
			}
			return Result;
		}

		/// <summary>Replaces Attributes' ACL with the one in Buffer; a short or malformed buffer raises the SSH readers' "Invalid size".</summary>
		public static void ReadACL(TElSftpFileAttributes Attributes, byte[] Buffer)
		{
			int Size = Buffer.Length, Ptr = 8;
			Attributes.ACLFlags = SBSSHUtils.__Global.ReadLength(Buffer, 0, Size);
			uint Count = SBSSHUtils.__Global.ReadLength(Buffer, 4, Size);
			Attributes.ClearACEs();
			for (uint I = 0; I < Count; I++)
			{
				TSBSftpACE A = Attributes.get_ACEs(Attributes.AddACE());
				A.FACEType = (int)SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
				A.FACEFlags = (int)SBSSHUtils.__Global.ReadLength(Buffer, Ptr + 4, Size);
				A.FACEMask = (int)SBSSHUtils.__Global.ReadLength(Buffer, Ptr + 8, Size);
				A.FWho = SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr + 12, Size);
				Ptr += 16 + A.FWho.Length;
			}
		}

		public static byte TextHintToByte(TSBSftpTextHint Hint)
		{
			return (byte)Hint;
		}

		public static TSBSftpTextHint ByteToTextHint(byte B)
		{
			return (TSBSftpTextHint)B;
		}
	}
}
