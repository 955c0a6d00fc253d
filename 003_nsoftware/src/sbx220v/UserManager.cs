/*
 * Keeps a list of user accounts, each wrapping an SBUsers.TElUniversalUser, and saves or loads
 * single users or whole lists to files and streams. dHH is the list. Its overrides point each
 * added or inserted dHC back at the list. When its u flag is set, they call the l callback with a
 * kind code: 0 from su and rx, 1 on add or insert, 2 on removal, 3 from account setters. When M is
 * set, they check each new item's name against the names already stored. dHC holds one user in u
 * plus a separate byte array fmq, and its reporting setters reach back to the owning list. dHX
 * owns one dHH in V and shows it through U; its load methods rebuild V from a TElUniversalUsers
 * container, and its save methods copy clones of V's users into a new container.
 */
using nsoftware.SecureBlackbox;
using sbx220v;
using System;
using System.Collections;
using System.Collections.Generic;
using ZE;
using ZI;
using ZL;
using ZO;
using ZQ;
using ZV;

namespace sbx220v
{
	[ZF("OTPAlgorithm")]
	public class dHG
	{
		public dHG()
		{
		}
	}

	[Zd("UserList", "UserAccount")]
	public class dHH : ZC, System.Collections.IList
	{
		/// <summary>
		/// When true, list changes and the reporting account setters call l; false after
		/// construction.
		/// </summary>
		protected internal bool u;

		/// <summary>
		/// When true, the name checks in sY and CM run against every stored item; false after
		/// construction.
		/// </summary>
		protected internal bool M;

		/// <summary>
		/// Returned by F and read by dHC.d; false would block renaming accounts in this list. The
		/// constructor sets it true.
		/// </summary>
		protected internal bool n;

		/// <summary>
		/// Change callback taking the list, an index or -1, a user name or empty string, and a kind
		/// code; c adds handlers to it.
		/// </summary>
		protected internal dHE l;

		/// <summary>
		/// Points every stored item's owner back at this list, then reports kind 0 with index -1
		/// and no name.
		/// </summary>
		protected internal override void su(ZC Sender)
		{
			dHH self = this;
			int lastIndex = self.Count - 1;
			int index = 0;
			// The guarded do-while visits indices 0 to Count-1 and is skipped for an empty list;
			// e.g. Count 3 gives lastIndex 2, bumped to 3, so indices 0, 1 and 2 run.
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					self.R(index).l = this;
					index++;
				}
				while (index != lastIndex);
			}
			if (u && l != null)
				l(this, -1, "", 0);
		}

		protected internal override void rx()
		{
			if (u && l != null)
				l(this, -1, "", 0);
		}

		/// <summary>
		/// With M set, compares the item's name against every stored name and passes any match to
		/// ZS.j with code 1048580; with M clear it does nothing.
		/// </summary>
		protected internal override void sY(object item)
		{
			dHH self = this;
			if (M)
			{
				int lastIndex = ((ZC)self).X() - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						if (SBStrUtils.__Global.StringEquals((item as dHC).mm(), self.R(index).mm(), true))
							ZS.j(1048580, "The user with this name already exists");
						index++;
					}
					while (index != lastIndex);
				}
			}
		}

		/// <summary>
		/// Sets the item's owner to this list, so its reporting setters and rename check reach the
		/// list, then reports kind 1 with that index.
		/// </summary>
		protected internal override void Cw(int Index, object item)
		{
			dHH self = this;
			self.R(Index).l = this;
			if (u && l != null)
				l(this, Index, "", 1);
		}

		/// <summary>
		/// Index-and-item form of the name check in sY, with the same code and message.
		/// </summary>
		protected internal override void CM(int Index, object item)
		{
			dHH self = this;
			if (M)
			{
				int lastIndex = ((ZC)self).X() - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						if (SBStrUtils.__Global.StringEquals((item as dHC).mm(), self.R(index).mm(), true))
							ZS.j(1048580, "The user with this name already exists");
						index++;
					}
					while (index != lastIndex);
				}
			}
		}

		/// <summary>
		/// Same as Cw: relinks the item at Index and reports kind 1.
		/// </summary>
		protected internal override void CG(int Index, object item)
		{
			dHH self = this;
			self.R(Index).l = this;
			if (u && l != null)
				l(this, Index, "", 1);
		}

		/// <summary>
		/// Reports kind 2 with the user's name and index -1, only for dHC items and only while u is
		/// set.
		/// </summary>
		protected internal override void sE(object item)
		{
			if (u && item is dHC)
			{
				string userName = (item as dHC).mm();
				if (l != null)
					l(this, -1, userName, 2);
			}
		}

		/// <summary>
		/// Index form of the removal report; reads the name at Index, so Index must be in range
		/// when u is set.
		/// </summary>
		protected internal override void st(int Index)
		{
			dHH self = this;
			if (u)
			{
				string userName = self.R(Index).mm();
				if (l != null)
					l(this, -1, userName, 2);
			}
		}

		public override ZC sl()
		{
			return new dHH();
		}

		public override ZH sv()
		{
			return new dHC();
		}

		public dHC R(int Index)
		{
			dHH self = this;
			return (dHC)((ZC)self).Q(Index);
		}

		/// <summary>
		/// Linear search returning the first index whose name matches by the same StringEquals call
		/// as the name checks, or -1 when none does or the list is empty; e.g. names alice, bob and
		/// the name bob give 1.
		/// </summary>
		public int H(string Name)
		{
			dHH self = this;
			int result = -1;
			int lastIndex = self.Count - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					if (SBStrUtils.__Global.StringEquals(self.R(index).mm(), Name, true))
					{
						result = index;
						break;
					}
					index++;
				}
				while (index != lastIndex);
			}
			return result;
		}

		/// <summary>
		/// Starts with reports and name checks off and renaming allowed.
		/// </summary>
		public dHH()
		{
			u = false;
			M = false;
			n = true;
		}

		public override void sG()
		{
			base.sG();
		}

		/// <summary>
		/// A source that is not a dHH goes to ZS.O before the base copy runs.
		/// </summary>
		public override void CG(ZC src)
		{
			if (!(src is dHH))
				ZS.O();
			base.CG(src);
		}

		/// <summary>
		/// Alias of R that returns the account at Index.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public dHC Q(int Index)
		{
			dHH self = this;
			return self.R(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool X()
		{
			return u;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void F(bool Value)
		{
			u = Value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void I(bool Value)
		{
			M = Value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool F()
		{
			return n;
		}

		/// <summary>
		/// Adds Value to the callback chain with Delegate.Combine instead of replacing the current
		/// handler, so several handlers can be attached.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void c(dHE Value)
		{
			l = (object)System.Delegate.Combine((System.Delegate)l, (System.Delegate)Value) as dHE;
		}
	}

	[RZ("UserAccount", 284, "")]
	public class dHC : ZH
	{
		/// <summary>
		/// Owning list, set by the list's relink overrides; null for an account outside any list.
		/// </summary>
		protected internal dHH l;

		/// <summary>
		/// The wrapped user; both constructors create it, and most getters and setters read or
		/// write it directly.
		/// </summary>
		protected internal SBUsers.TElUniversalUser u;

		/// <summary>
		/// Byte array held apart from u. S stores a clone, X returns the stored array itself, and
		/// the six-argument constructor fills it from Cert instead of u.Cert.
		/// </summary>
		protected internal byte[] fmq;

		/// <summary>
		/// Copies another account: its user through y, a clone of its fmq, and its owner reference,
		/// so the copy reports to the same list.
		/// </summary>
		public override void CM(ZH src)
		{
			dHC self = this;
			if (!(src is dHC))
				ZS.O();
			self.y(((object)src as dHC).E);
			self.S(((object)src as dHC).mv());
			l = ((object)src as dHC).l;
		}

		public override ZH sp()
		{
			return new dHC();
		}

		/// <summary>
		/// Replaces u with a new TElUniversalUser named after Value and filled by Assign, so the
		/// account holds its own user object instead of Value. Value must not be null, because its
		/// Name is read first.
		/// </summary>
		public void y(SBUsers.TElUniversalUser Value)
		{
			if (u != null)
			{
				object o = u;
				ZS.sh(ref o);
				u = (SBUsers.TElUniversalUser)o;
			}
			u = new SBUsers.TElUniversalUser(Value.Name);
			u.Assign((SBUsers.TElCustomUser)Value);
		}

		public string m()
		{
			return u.Name;
		}

		/// <summary>
		/// Renames the user unless it belongs to a list whose F returns false; in that case ZS.j
		/// gets code 1048584. An account with no list can always be renamed.
		/// </summary>
		public void d(string Value)
		{
			bool canRename = true;
			if (l != null && !l.F())
				canRename = false;
			if (canRename)
				u.Name = Value;
			else
				ZS.j(1048584, "Cannot change username");
		}

		public string j()
		{
			return u.Password;
		}

		/// <summary>
		/// Sets the password, then reports kind 3 with the user name if the owner list has u set
		/// and a callback. The BasePath, speed limit, KeySecret and SSHKey setters follow the same
		/// pattern.
		/// </summary>
		public void V(string Value)
		{
			u.Password = Value;
			if (l != null && l.X() && l.l != null)
				l.l(this, -1, u.Name, 3);
		}

		public string Q()
		{
			return u.BasePath;
		}

		public void L(string Value)
		{
			u.BasePath = Value;
			if (l != null && l.X() && l.l != null)
				l.l(this, -1, u.Name, 3);
		}

		public int A()
		{
			return u.OutgoingSpeedLimit;
		}

		public void F(int Value)
		{
			u.OutgoingSpeedLimit = Value;
			if (l != null && l.X() && l.l != null)
				l.l(this, -1, u.Name, 3);
		}

		public int H()
		{
			return u.IncomingSpeedLimit;
		}

		public void H(int Value)
		{
			u.IncomingSpeedLimit = Value;
			if (l != null && l.X() && l.l != null)
				l.l(this, -1, u.Name, 3);
		}

		public byte[] X()
		{
			return fmq;
		}

		public void S(byte[] Value)
		{
			fmq = SBBufferUtils.__Global.CloneArray(Value);
		}

		public string U()
		{
			return u.Comment;
		}

		/// <summary>
		/// Unlike the password setter, this setter and those for hash algorithm, OTP value,
		/// password length, certificate and OTP algorithm send no report.
		/// </summary>
		public void X(string Value)
		{
			u.Comment = Value;
		}

		/// <summary>
		/// Converts the user's hash algorithm to a string with dVZ.Wr; Q converts a string back
		/// with dVZ.Wc.
		/// </summary>
		public string F()
		{
			return dVZ.Wr(u.HashAlgorithm);
		}

		public void Q(string Value)
		{
			u.HashAlgorithm = dVZ.Wc(Value);
		}

		public int O()
		{
			return u.OTPValue;
		}

		public void B(int Value)
		{
			u.OTPValue = Value;
		}

		public int d()
		{
			return u.PasswordLen;
		}

		public void W(int Value)
		{
			u.PasswordLen = Value;
		}

		public byte[] e()
		{
			return u.Cert;
		}

		public void R(byte[] Value)
		{
			u.Cert = Value;
		}

		public byte[] g()
		{
			return u.KeySecret;
		}

		public void Z(byte[] Value)
		{
			u.KeySecret = Value;
			if (l != null && l.X() && l.l != null)
				l.l(this, -1, u.Name, 3);
		}

		public byte[] I()
		{
			return u.SSHKey;
		}

		public void dy(byte[] Value)
		{
			u.SSHKey = Value;
			if (l != null && l.X() && l.l != null)
				l.l(this, -1, u.Name, 3);
		}

		public int ms()
		{
			return u.OTPAlgorithm;
		}

		public void dd(int Value)
		{
			u.OTPAlgorithm = Value;
		}

		/// <summary>
		/// Builds the user from the given values. Cert is cloned into fmq, not u.Cert, and the
		/// account starts with no owner list.
		/// </summary>
		[ZV("", true)]
		public dHC(string UserName, string Password, int OutgoingSpeedLimit, int IncomingSpeedLimit, string BasePath, byte[] Cert)
		{
			u = new SBUsers.TElUniversalUser(UserName);
			u.Password = Password;
			u.OutgoingSpeedLimit = OutgoingSpeedLimit;
			u.IncomingSpeedLimit = IncomingSpeedLimit;
			u.BasePath = BasePath;
			fmq = SBBufferUtils.__Global.CloneArray(Cert);
			l = null;
		}

		/// <summary>
		/// Default account with the user name anonymous and no owner.
		/// </summary>
		public dHC()
		{
			u = new SBUsers.TElUniversalUser("anonymous");
			l = null;
		}

		/// <summary>
		/// Passes u through ZS.sh and stores the result back before the base sG.
		/// </summary>
		public override void sG()
		{
			object postResult = u;
			ZS.sh(ref postResult);
			u = (SBUsers.TElUniversalUser)postResult;
			base.sG();
		}

		/// <summary>
		/// Aliases: mm for m, mj for j, mv for X, mQ for ms.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string mm()
		{
			dHC self = this;
			return self.m();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string mj()
		{
			dHC self = this;
			return self.j();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] mv()
		{
			dHC self = this;
			return self.X();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int mQ()
		{
			dHC self = this;
			return self.ms();
		}

		/// <summary>
		/// Exposes the wrapped user object itself; the manager's save and load methods read and
		/// change it through this.
		/// </summary>
		[Zy(false)]
		public SBUsers.TElUniversalUser E
		{
			get
			{
				return u;
			}
		}
	}

	[RR("UserManager", 285, "")]
	public class dHX : dyM
	{
		/// <summary>
		/// The manager's own list, created in the constructor; load and whole-list save methods
		/// work on it.
		/// </summary>
		protected dHH V;

		/// <summary>
		/// List shown to callers: V, or null after L(null).
		/// </summary>
		protected dHH U;

		/// <summary>
		/// Set only when the constructor's cnt is a dHS.
		/// </summary>
		protected dHS fmr;

		/// <summary>
		/// TempPath value, empty at start.
		/// </summary>
		protected string u;

		public dHH X()
		{
			return U;
		}

		/// <summary>
		/// A different non-null list is copied into V with CG and U points at V, so the passed list
		/// itself is not stored. Null clears V and sets U to null, and passing the current U does
		/// nothing.
		/// </summary>
		public void L(dHH Value)
		{
			if ((object)Value != (object)U)
			{
				if (Value != null)
				{
					V.CG((ZC)Value);
					U = V;
				}
				else
				{
					V.Clear();
					U = null;
				}
			}
		}

		/// <summary>
		/// Returns TempPath through si().so; other property ids go to the base.
		/// </summary>
		protected override string Cw(string PropID)
		{
			if (SBStrUtils.__Global.StringEquals(PropID, "TempPath", true))
				return si().so(u);
			else
				return base.Cw(PropID);
		}

		/// <summary>
		/// Stores TempPath through si().X; other ids go to the base.
		/// </summary>
		protected override void z(string PropId, string Value)
		{
			if (SBStrUtils.__Global.StringEquals(PropId, "TempPath", true))
				u = si().X(Value);
			else
				base.z(PropId, Value);
		}

		public dHX(object cnt, object prot) : base(cnt, prot)
		{
			if (cnt is dHS)
				fmr = (dHS)cnt;
			V = new dHH();
			U = V;
			u = "";
		}

		public override void sG()
		{
			object postResult = V;
			ZS.sh(ref postResult);
			V = (dHH)postResult;
			base.sG();
		}

		/// <summary>
		/// Serializes the user at UserIndex with pd.rf and writes the bytes to the stream dyH.c
		/// opens on Path; the stream goes to ZS.sh in finally even if the write fails. A null U is
		/// first passed to ZS.j with code 1048578.
		/// </summary>
		[ZV("SaveUser")]
		public void X(int UserIndex, string Path)
		{
			if (U == null)
				ZS.j(1048578, "The user list is empty");
			byte[] data = ((dHX.pd)(object)si()).rf(U.Q(UserIndex).E);
			System.IO.Stream stream = dyH.c(Path);
			try
			{
				SBStreams.__Global.StreamWrite(stream, data);
			}
			finally
			{
				object o = stream;
				ZS.sh(ref o);
				stream = (System.IO.Stream)o;
			}
		}

		/// <summary>
		/// Stream form of SaveUser; the caller's stream is written but not passed to ZS.sh.
		/// </summary>
		[ZV("SaveUserToStream")]
		public void F(int UserIndex, System.IO.Stream Stream)
		{
			if (U == null)
				ZS.j(1048578, "The user list is empty");
			byte[] data = ((dHX.pd)(object)si()).rf(U.Q(UserIndex).E);
			try
			{
				SBStreams.__Global.StreamWrite(Stream, data);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Reads the whole file and gives it to SetData of the existing user at UserIndex, so that
		/// index must already exist; a null read is passed with length 0.
		/// </summary>
		[ZV("LoadUser")]
		public void R(int UserIndex, string Path)
		{
			if (U == null)
				ZS.j(1048578, "The user list is empty");
			System.IO.Stream stream = dyH.L(Path);
			try
			{
				byte[] data = SBStreams.__Global.StreamReadAll(stream);
				SBUsers.TElUniversalUser user = U.R(UserIndex).E;
				byte[] buffer = data;
				byte[] lengthSource = data;
				int length;
				if (data != null)
					length = lengthSource.Length;
				else
					length = 0;
				user.SetData(buffer, length);
			}
			finally
			{
				object o = stream;
				ZS.sh(ref o);
				stream = (System.IO.Stream)o;
			}
		}

		/// <summary>
		/// Stream form of LoadUser; the caller's stream is not passed to ZS.sh.
		/// </summary>
		[ZV("LoadUserFromStream")]
		public void m(int UserIndex, System.IO.Stream Stream)
		{
			if (U == null)
				ZS.j(1048578, "The user list is empty");
			try
			{
				byte[] data = SBStreams.__Global.StreamReadAll(Stream);
				SBUsers.TElUniversalUser user = U.R(UserIndex).E;
				byte[] buffer = data;
				byte[] lengthSource = data;
				int length;
				if (data != null)
					length = lengthSource.Length;
				else
					length = 0;
				user.SetData(buffer, length);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Adds a clone of each user in V to a new TElUniversalUsers, sets its file name and
		/// password, and calls Save. The clones keep V's user objects out of the container passed
		/// to ZS.sh in finally. U is checked for null, but V is the list saved.
		/// </summary>
		[ZV("Save")]
		public void O(string FileName, string FilePassword)
		{
			if (U == null)
				ZS.j(1048578, "The user list is empty");
			SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
			try
			{
				int lastIndex = V.Count - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						users.AddUser(V.R(index).E.Clone());
						index++;
					}
					while (index != lastIndex);
				}
				users.FileName = FileName;
				users.FilePassword = FilePassword;
				users.Save();
			}
			finally
			{
				object o = users;
				ZS.sh(ref o);
				users = (SBUsers.TElUniversalUsers)o;
			}
		}

		/// <summary>
		/// Stream form of Save, writing with SaveToStream and Password.
		/// </summary>
		[ZV("SaveToStream")]
		public void A(System.IO.Stream Stream, string Password)
		{
			if (U == null)
				ZS.j(1048578, "The user list is empty");
			SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
			try
			{
				int lastIndex = V.Count - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						users.AddUser(V.R(index).E.Clone());
						index++;
					}
					while (index != lastIndex);
				}
				users.SaveToStream(Stream, Password);
			}
			finally
			{
				object o = users;
				ZS.sh(ref o);
				users = (SBUsers.TElUniversalUsers)o;
			}
		}

		/// <summary>
		/// Clears V before anything else, so a failed load leaves the manager empty. Resets U to V
		/// if L(null) had cleared it.
		/// </summary>
		[ZV("Load")]
		public void K(string FileName, string FilePassword)
		{
			V.Clear();
			if (U == null)
				U = V;
			SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
			try
			{
				users.FileName = FileName;
				users.FilePassword = FilePassword;
				users.Load();
				int lastIndex = users.Count - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						// Each entry is found again by its name and copied into a new dHC through
						// y; a null lookup is skipped.
						SBUsers.TElUniversalUser user = users.FindUniversalUser(users[index].Name);
						if (user != null)
						{
							dHC account = new dHC();
							account.y(user);
							V.B(account);
						}
						index++;
					}
					while (index != lastIndex);
				}
			}
			finally
			{
				object o = users;
				ZS.sh(ref o);
				users = (SBUsers.TElUniversalUsers)o;
			}
		}

		/// <summary>
		/// Stream form of Load, with the same clear-first behavior.
		/// </summary>
		[ZV("LoadFromStream")]
		public void Q(System.IO.Stream Stream, string Password)
		{
			V.Clear();
			if (U == null)
				U = V;
			SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
			try
			{
				users.LoadFromStream(Stream, Password);
				int lastIndex = users.Count - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						SBUsers.TElUniversalUser user = users.FindUniversalUser(users[index].Name);
						if (user != null)
						{
							dHC account = new dHC();
							account.y(user);
							V.B(account);
						}
						index++;
					}
					while (index != lastIndex);
				}
			}
			finally
			{
				object o = users;
				ZS.sh(ref o);
				users = (SBUsers.TElUniversalUsers)o;
			}
		}

		public override ZE.LR si()
		{
			return dHX.pd.b;
		}

		/// <summary>
		/// Type descriptor for dHX: sn reports the type, Cq builds an instance, and rf serializes
		/// one user.
		/// </summary>
		public class pd : dyM.LZ
		{
			/// <summary>
			/// Single shared instance, created in the static constructor and returned by si.
			/// </summary>
			internal static readonly dHX.pd b;

			public pd()
			{
			}

			public override System.Type sn()
			{
				return typeof(dHX);
			}

			static pd()
			{
				b = new dHX.pd();
			}

			/// <summary>
			/// Calls GetData twice: first with an empty buffer and size 0, then after resizing the
			/// buffer to the size the first call left. The last SetLength keeps the size the second
			/// call reports, and a clone is returned.
			/// </summary>
			public virtual byte[] rf(SBUsers.TElUniversalUser user)
			{
				int size = 0;
				byte[] target = null;
				SBUtils.__Global.SetLength(ref target, size);
				user.GetData(ref target, ref size);
				SBUtils.__Global.SetLength(ref target, size);
				user.GetData(ref target, ref size);
				SBUtils.__Global.SetLength(ref target, size);
				return SBBufferUtils.__Global.CloneArray(target);
			}

			public override object Cq(object cnt, object prot)
			{
				return new dHX(cnt, prot);
			}

			public override void sz()
			{
				base.sz();
			}

			public override void rq()
			{
				base.rq();
			}
		}
	}
}
