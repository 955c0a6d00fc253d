/*
 * Manages a list of user accounts and saves or loads them, either one user at a time as raw user
 * data or all together as a password-protected set, through files or streams. fiz is the only list
 * stored: fja is either fiz or null. Assigning a list through S copies its contents into fiz
 * instead of keeping the caller's object. Single-user saves serialize through rD.V, and set loads
 * rebuild fiz from fresh QJm wrappers. The TempPath setting, matched ignoring case, is kept in F.
 */
using System;
using zK = nsoftware.SecureBlackbox.K;
using zr = nsoftware.SecureBlackbox.L;
using zj = nsoftware.SecureBlackbox.L0;
using zp = SecureBlackbox.Base.la;
using zD = SecureBlackbox.Base.h;
using zs = SecureBlackbox.Base.mx;
using zm = SecureBlackbox.Base.rA;
using zE = SecureBlackbox.Base.mZ;
using zC = SecureBlackbox.Base.C;
using zF = nsoftware.SecureBlackbox.L2;
using zw = nsoftware.SecureBlackbox.Utils.b;
using zH = nsoftware.SecureBlackbox.LY;
using zG = nsoftware.SecureBlackbox.G;
using zi = nsoftware.SecureBlackbox.DE;
using zU = nsoftware.SecureBlackbox.LU;
using zN = nsoftware.SecureBlackbox.RU;
using zv = System.String;
using zf = nsoftware.SecureBlackbox.R;
using zT = nsoftware.SecureBlackbox.L3;
using zO = nsoftware.SecureBlackbox.RW;
using zV = nsoftware.SecureBlackbox.SG;

namespace sbx220w
{
	[zO("UserManager", 285, "")]
	public class QJb : QyD
	{
		public QJs Dv()
		{
			return fja;
		}

		/// <summary>
		/// Passing the list already held does nothing. A non-null list is copied into fiz by ku.
		/// Null empties fiz and detaches fja, so the per-user and Save methods then reach the
		/// empty-list check.
		/// </summary>
		public void S(QJs users)
		{
			if (users != fja)
			{
				if (users != null)
				{
					fiz.ku(users);
					fja = fiz;
				}
				else
				{
					fiz.Clear();
					fja = null;
				}
			}
		}

		/// <summary>
		/// TempPath reads go through the descriptor's LB applied to F, and writes store the result
		/// of its R in F; every other name is left to the base class.
		/// </summary>
		protected override string km(string name)
		{
			if (SBStrUtils . __Global.StringEquals(name, "TempPath", true))
			{
				return Ly().LB(F);
			}
			else
			{
				return base.km(name);
			}
		}

		protected override void z(string name, string value)
		{
			if (SBStrUtils . __Global.StringEquals(name, "TempPath", true))
			{
				(this).F = Ly().R(value);
			}
			else
			{
				base.z(name, value);
			}
		}

		public QJb(object owner, object data) : base(owner, data)
		{
			if (owner is QJE)
			{
				(this).H = ((QJE)owner);
			}
			fiz = new QJs();
			fja = fiz;
			F = "";
		}
		/// <summary>
		/// Releases fiz through zE.J before the base cleanup.
		/// </summary>
		public override void Lu()
		{
			object disposable = fiz;
			zE.J(ref disposable);
			fiz = (QJs)disposable;
			base.Lu();
		}
		[zf("SaveUser")]
		public void l(int index, string fileName)
		{
			if (fja == null)
			{
				zE.R(1048578, "The user list is empty");
			}
			// The user at index is serialized by rD.V before Qys.b is called.
			byte[] data = (this.Ly() as QJb . rD).V(this.fja.f(index).A);
			System.IO.Stream stream = Qys.b(fileName);
			try
			{
				SBStreams . __Global.StreamWrite(stream, data);
			}
			finally
			{
				// The file stream is always handed to zE.J, whether or not the write succeeded;
				// the stream overload below leaves the caller's stream alone.
				object disposable = stream;
				zE.J(ref disposable);
				stream = (System.IO.Stream)disposable;
			}
		}

		[zf("SaveUserToStream")]
		public void Q(int index, System.IO.Stream stream)
		{
			if (fja == null)
			{
				zE.R(1048578, "The user list is empty");
			}
			byte[] data = (this.Ly() as QJb . rD).V(this.fja.f(index).A);
			try
			{
				SBStreams . __Global.StreamWrite(stream, data);
			}
			finally
			{
			}
		}

		[zf("LoadUser")]
		public void f(int index, string fileName)
		{
			if (fja == null)
			{
				zE.R(1048578, "The user list is empty");
			}
			// The whole file is read and replaces the data of the existing user at index; a null
			// read counts as length 0.
			System.IO.Stream stream = Qys.V(fileName);
			try
			{
				byte[] data = SBStreams . __Global.StreamReadAll(stream);
				(this).fja.S(index).A.SetData(data, ((data != null) ? ((System.Array)data).Length : 0));
			}
			finally
			{
				object disposable = stream;
				zE.J(ref disposable);
				stream = (System.IO.Stream)disposable;
			}
		}
		[zf("LoadUserFromStream")]
		public void M(int index, System.IO.Stream stream)
		{
			if (fja == null)
			{
				zE.R(1048578, "The user list is empty");
			}
			try
			{
				byte[] data = SBStreams . __Global.StreamReadAll(stream);
				this.fja.S(index).A.SetData(data, ((data != null) ? ((System.Array)data).Length : 0));
			}
			finally
			{
			}
		}

		[zf("Save")]
		public void i(string fileName, string password)
		{
			if (fja == null)
			{
				zE.R(1048578, "The user list is empty");
			}
			SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
			try
			{
				// Clones of every account in fiz go into a temporary TElUniversalUsers, so saving
				// does not touch the live users. With 2 accounts, last becomes 2 and indexes 0 and
				// 1 are copied.
				int last = fiz.get_Count() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						users.AddUser(fiz.S(index).A.Clone());
						index++;
					}
					while (index != last);
				}
				users.FileName = fileName;
				users.FilePassword = password;
				users.Save();
			}
			finally
			{
				// The temporary collection is always released, including when Save throws.
				object disposable = users;
				zE.J(ref disposable);
				users = (SBUsers.TElUniversalUsers)disposable;
			}
		}

		[zf("SaveToStream")]
		public void J(System.IO.Stream stream, string password)
		{
			if (fja == null)
			{
				zE.R(1048578, "The user list is empty");
			}
			SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
			try
			{
				int last = fiz.get_Count() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						users.AddUser(fiz.S(index).A.Clone());
						index++;
					}
					while (index != last);
				}
				users.SaveToStream(stream, password);
			}
			finally
			{
				object disposable = users;
				zE.J(ref disposable);
				users = (SBUsers.TElUniversalUsers)disposable;
			}
		}
		[zf("Load")]
		public void Y(string fileName, string password)
		{
			// fiz is cleared before loading, so a failed load leaves an empty list instead of the
			// old one; a detached fja is reattached to fiz.
			fiz.Clear();
			if (fja == null)
			{
				(this).fja = fiz;
			}
			SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
			try
			{
				users.FileName = fileName;
				users.FilePassword = password;
				users.Load();
				int last = users.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						// Each loaded entry is looked up again by name and skipped when the lookup
						// returns null. Otherwise it is wrapped in a new QJm, whose U builds its
						// own user object.
						SBUsers.TElUniversalUser user = users.FindUniversalUser(users[index].Name);
						if (user != null)
						{
							QJm account = new QJm();
							account.U(user);
							(this).fiz.i(account);
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				object disposable = users;
				zE.J(ref disposable);
				users = (SBUsers.TElUniversalUsers)disposable;
			}
		}

		[zf("LoadFromStream")]
		public void n(System.IO.Stream stream, string password)
		{
			fiz.Clear();
			if (fja == null)
			{
				(this).fja = fiz;
			}
			SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
			try
			{
				users.LoadFromStream(stream, password);
				int last = users.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						SBUsers.TElUniversalUser user = users.FindUniversalUser(users[index].Name);
						if (user != null)
						{
							QJm account = new QJm();
							account.U(user);
							(this).fiz.i(account);
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				object disposable = users;
				zE.J(ref disposable);
				users = (SBUsers.TElUniversalUsers)disposable;
			}
		}
		public override zp.GL Ly()
		{
			return QJb.rD.A;
		}


		public class rD : QyD.Gi
		{
			public rD() {}
			public override Type Lr()
			{
				return typeof(QJb);
			}

			static rD()
			{
				A = new QJb.rD();
			}

			/// <summary>
			/// GetData runs twice. The first call gets a zero-length buffer so that it can set
			/// size. The buffer is then grown to that size for the second call, trimmed to the
			/// final size, and a copy is returned.
			/// </summary>
			public virtual byte[] V(SBUsers.TElUniversalUser user)
			{
				int size = 0;
				byte[] data = null;
				SBUtils . __Global.SetLength(ref data, size);
				user.GetData(ref data, ref size);
				SBUtils . __Global.SetLength(ref data, size);
				user.GetData(ref data, ref size);
				SBUtils . __Global.SetLength(ref data, size);
				return SBBufferUtils . __Global.CloneArray(data);
			}

			public override object kF(object owner, object data)
			{
				return new QJb(owner, data);
			}

			public override void Lz()
			{
				base.Lz();
			}
			public override void IF()
			{
				base.IF();
			}

			internal static readonly QJb.rD A;
		}

		/// <summary>
		/// Owned account list, created in the constructor and released in Lu.
		/// </summary>
		protected QJs fiz;
		/// <summary>
		/// List that callers see: fiz, or null when no list is assigned.
		/// </summary>
		protected QJs fja;
		protected QJE H;
		protected string F;
	}
}
