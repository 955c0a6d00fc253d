// Absent from the first commit, written from their callers in SBSftpCommon (the extended replies, the file
// attributes' ACL list, the transfer manager): the SFTP error class, the base of the extended-reply classes (the reply's
// raw data with virtual load/save and assignment), an ACL entry (RFC draft-ietf-secsh-filexfer ACE: type, flags, mask,
// who) and a transfer block (id, offset, size, position in the caller's buffer, state, cached out-of-order data).
namespace SBSftpCommon
{
	public class EElSFTPError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSFTPError(string AMessage) : base(AMessage) { }
		public EElSFTPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	public class TElSftpExtendedReply : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FReplyData = SBUtils.__Global.EmptyArray();

		/// <summary>The reply's encoded data (SaveToBuffer writes it, LoadFromBuffer reads it).</summary>
		public byte[] ReplyData
		{
			get { return FReplyData; }
			set { FReplyData = SBBufferUtils.__Global.CloneArray(value); }
		}

		public virtual void Assign(TElSftpExtendedReply Source)
		{
			FReplyData = SBBufferUtils.__Global.CloneArray(Source.FReplyData);
		}

		public virtual void AssignTo(TElSftpExtendedReply Dest)
		{
			Dest.Assign(this);
		}

		/// <summary>Parses FReplyData into the reply's fields; false when it is not a valid reply.</summary>
		public virtual bool LoadFromBuffer()
		{
			return true;
		}

		/// <summary>Encodes the reply's fields into FReplyData.</summary>
		public virtual void SaveToBuffer()
		{
		}
	}

	public class TSBSftpACE : SBBaseClasses.TSBDisposableBase
	{
		protected internal int FACEType;
		protected internal int FACEFlags;
		protected internal int FACEMask;
		protected internal byte[] FWho = SBUtils.__Global.EmptyArray();

		public int ACEType { get { return FACEType; } set { FACEType = value; } }
		public int ACEFlags { get { return FACEFlags; } set { FACEFlags = value; } }
		public int ACEMask { get { return FACEMask; } set { FACEMask = value; } }
		public byte[] Who { get { return FWho; } set { FWho = value; } }
	}

	public class TElSftpTransferBlock : SBBaseClasses.TSBDisposableBase
	{
		protected internal uint FId;
		protected internal long FOffset;
		protected internal long FSize;
		protected internal int FStartIndex;
		protected internal TSBSftpTransferBlockState FState;
		protected internal byte[] FCache;
	}
}

namespace SBSftpCommon
{
	/// <summary>A file the removal manager removes (written from TElSftpRemovalManager): request id, name, state.</summary>
	public class TElSftpRemovalTarget : SBBaseClasses.TSBDisposableBase
	{
		protected internal uint FId;
		protected internal string FName = "";
		protected internal TSBSftpTransferBlockState FState;
	}
}
