// Written from their caller (TElGeneralName): the otherName, ediPartyName and permanentIdentifier holders are absent
// from the first commit. Only the members TElGeneralName uses.
namespace SBX509Ext
{
	/// <summary>otherName: type OID and the DER of its value.</summary>
	public class TElOtherName : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FOID = new byte[0];
		protected internal byte[] FValue = new byte[0];

		public byte[] OID
		{
			get { return FOID; }
			set { FOID = SBBufferUtils.__Global.CloneArray(value); }
		}

		public byte[] Value
		{
			get { return FValue; }
			set { FValue = SBBufferUtils.__Global.CloneArray(value); }
		}
	}

	/// <summary>ediPartyName: name assigner and party name.</summary>
	public class TElEDIPartyName : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FNameAssigner = "";
		protected internal string FPartyName = "";

		public string NameAssigner
		{
			get { return FNameAssigner; }
			set { FNameAssigner = value; }
		}

		public string PartyName
		{
			get { return FPartyName; }
			set { FPartyName = value; }
		}
	}

	/// <summary>permanentIdentifier (RFC 4043): identifier value and assigner OID.</summary>
	public class TElPermanentIdentifier : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FPermanentIdentifier = new byte[0];
		protected internal byte[] FAssigner = new byte[0];

		public byte[] PermanentIdentifier
		{
			get { return FPermanentIdentifier; }
			set { FPermanentIdentifier = SBBufferUtils.__Global.CloneArray(value); }
		}

		public byte[] Assigner
		{
			get { return FAssigner; }
			set { FAssigner = SBBufferUtils.__Global.CloneArray(value); }
		}
	}
}
