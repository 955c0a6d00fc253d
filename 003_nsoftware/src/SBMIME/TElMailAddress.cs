using System;
using SBLists;

// Written from its callers (TElMailAddressList's parser and assembler, TElMessage, Core.CommonHelpers): the address and group
// classes of the SBMIME unit, absent from the first commit.
namespace SBMIME
{
	public class TElMailAddress : SBBaseClasses.TSBDisposableBase
	{
		protected internal string fAlias = "";
		protected internal string fAddress = "";
		protected internal string fComments = "";
		/// <summary>Raw mode: Address holds the whole entry text, written out as it is.</summary>
		protected internal bool FRawMode;

		public TElMailAddress() : base()
		{
		}

		public TElMailAddress(string Alias, string Address) : this()
		{
			fAlias = Alias ?? "";
			fAddress = Address ?? "";
		}

		public bool IsAddress()
		{
			return !string.IsNullOrEmpty(fAddress);
		}

		public bool IsAlias()
		{
			return !string.IsNullOrEmpty(fAlias);
		}

		public TElMailAddress Clone()
		{
			TElMailAddress r = new TElMailAddress(fAlias, fAddress);
			r.fComments = fComments;
			r.FRawMode = FRawMode;
			return r;
		}

		/// <summary>Splits one address text, "Alias &lt;addr@host&gt;", "&lt;addr@host&gt;" or "addr@host", into its alias and
		/// address (the alias unquoted); false when the text holds no address with an '@'.</summary>
		public bool ParseMail(string Text, ref string Alias, ref string Address)
		{
			TElMailAddressList list = new TElMailAddressList();
			if (list.Parse(Text ?? "") != 0 || list.Count != 1 || list.GroupsCount != 0) return false;
			TElMailAddress a = list.GetAddress(0);
			if (a.fAddress.IndexOf('@') <= 0) return false;
			Alias = a.fAlias;
			Address = a.fAddress;
			return true;
		}

		public string Alias { get { return fAlias; } set { fAlias = value ?? ""; } }

		public string Address { get { return fAddress; } set { fAddress = value ?? ""; } }

		public string Comments { get { return fComments; } set { fComments = value ?? ""; } }

		public bool RawMode { get { return FRawMode; } set { FRawMode = value; } }
	}

	public class TElMailAddressGroup : SBBaseClasses.TSBDisposableBase
	{
		protected internal string fName = "";
		protected internal ArrayList fAddresses = new ArrayList();

		public TElMailAddressGroup() : base()
		{
		}

		public override void Destroy()
		{
			fAddresses.Clear();
			base.Destroy();
		}

		public TElMailAddressGroup Clone()
		{
			TElMailAddressGroup r = new TElMailAddressGroup();
			r.fName = fName;
			for (int i = 0; i < fAddresses.Count; i++) r.fAddresses.Add(((TElMailAddress)fAddresses[i]).Clone());
			return r;
		}

		public TElMailAddress AddAddress(string Alias, string Address)
		{
			TElMailAddress a = new TElMailAddress(Alias, Address);
			fAddresses.Add(a);
			return a;
		}

		public string Name { get { return fName; } set { fName = value ?? ""; } }

		public int AddressesCount { get { return fAddresses.Count; } }

		public TElMailAddress this[int Index] { get { return (TElMailAddress)fAddresses[Index]; } }
	}
}
