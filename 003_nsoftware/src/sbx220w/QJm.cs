/*
 * Wraps one TElUniversalUser as an account that may belong to a QJs list, held in fiy. The account
 * owns its user object S: U replaces it with a newly built copy, and Lu releases it. Most
 * accessors forward to S. The setters for password, base path, speed limits, key secret and SSH
 * key also call the owner's fix handler with code 3 when the owner has notifications on. F holds a
 * separate byte array that is copied on every set.
 */
using zD = SecureBlackbox.Base.h;
using zs = SecureBlackbox.Base.mx;
using zw = nsoftware.SecureBlackbox.Utils.b;
using zG = nsoftware.SecureBlackbox.G;
using zN = nsoftware.SecureBlackbox.RU;
using zr = nsoftware.SecureBlackbox.L;
using zE = SecureBlackbox.Base.mZ;
using zO = nsoftware.SecureBlackbox.RW;
using zf = nsoftware.SecureBlackbox.R;

namespace sbx220w
{
	[zG("UserAccount", 284, "")]
	public class QJm : zs
	{
		/// <summary>
		/// Copies another QJm: its user through U, its F data through M, and its owner reference,
		/// so the copy reports to the same list. A source that is not a QJm goes to zE.Y first.
		/// </summary>
		public override void ko(zs source)
		{
			QJm account = this;
			if (!(source is QJm))
			{
				zE.Y();
			}
			account.U(((source as QJm).A));
			account.M(((source as QJm).Yd()));
			account.fiy = ((source as QJm).fiy);
		}
		public override zs Lj()
		{
			return new QJm();

		}
		/// <summary>
		/// Any previous user is released through zE.J first. The new object takes the source's name
		/// and is filled by Assign, so S is never the caller's object.
		/// </summary>
		public void U(SBUsers.TElUniversalUser user)
		{
			if (S != null)
			{
				object disposable = S;
				zE.J(ref disposable);
				S = (SBUsers.TElUniversalUser)disposable;
			}
			S = new SBUsers.TElUniversalUser(user . Name);
			S.Assign((SBUsers.TElCustomUser)user);
		}

		public string O()
		{
			return S.Name;
		}

		/// <summary>
		/// Renaming is refused through zE.R only when the account belongs to a list whose DT() is
		/// false. A free-standing account can always be renamed, and a rename sends no
		/// notification.
		/// </summary>
		public void O(string value)
		{
			bool canRename = true;
			if (fiy != null)
			{
				if (!fiy.DT())
				{
					canRename = false;
				}
			}
			if (canRename)
			{
				S.Name = value;
			}
			else
			{
				zE.R(1048584, "Cannot change username");
			}
		}

		public string Y()
		{
			return S.Password;
		}

		public void Q(string value)
		{
			(this).S.Password = value;
			// Notifying needs all three: an owner list, its Dv() flag on, and a handler. The
			// position is passed as -1, along with the current name.
			if (fiy != null && fiy.Dv() && this.fiy.fix != null)
			{
				this.fiy.fix(this, -1, S.Name, 3);
			}
		}

		public string d()
		{
			return S.BasePath;
		}

		public void p(string value)
		{
			(this).S.BasePath = value;
			if (fiy != null && fiy.Dv() && this.fiy.fix != null)
			{
				this.fiy.fix(this, -1, S.Name, 3);
			}
		}

		public int x()
		{
			return S.OutgoingSpeedLimit;
		}

		public void E(int value)
		{
			(this).S.OutgoingSpeedLimit = value;
			if (fiy != null && fiy.Dv() && this.fiy.fix != null)
			{
				this.fiy.fix(this, -1, S.Name, 3);
			}
		}

		public int C()
		{
			return S.IncomingSpeedLimit;
		}

		public void R(int value)
		{
			(this).S.IncomingSpeedLimit = value;
			if (fiy != null && fiy.Dv() && this.fiy.fix != null)
			{
				this.fiy.fix(this, -1, S.Name, 3);
			}
		}

		public byte[] b()
		{
			return F;
		}

		public void M(byte[] value)
		{
			// F is stored as a copy, so later changes to the caller's array do not affect it.
			F = SBBufferUtils . __Global.CloneArray(value);
		}
		public string U()
		{
			return S.Comment;
		}

		/// <summary>
		/// The comment, hash algorithm, OTP value, password length, certificate and OTP algorithm
		/// setters change S without notifying the owner.
		/// </summary>
		public void t(string value)
		{
			(this).S.Comment = value;
		}

		/// <summary>
		/// The hash algorithm is stored in S in the form QOG.Ys produces and converted back through
		/// QOG.Yq when read.
		/// </summary>
		public string J()
		{
			return QOG.Yq(S.HashAlgorithm);
		}

		public void d(string value)
		{
			(this).S.HashAlgorithm = QOG.Ys(value);
		}

		public int l()
		{
			return S.OTPValue;
		}

		public void n(int value)
		{
			(this).S.OTPValue = value;
		}

		public int p()
		{
			return S.PasswordLen;
		}

		public void x(int value)
		{
			(this).S.PasswordLen = value;
		}

		public byte[] n()
		{
			return S.Cert;
		}

		public void a(byte[] value)
		{
			S.Cert = value;
		}

		public byte[] E()
		{
			return S.KeySecret;
		}

		public void Y(byte[] value)
		{
			S.KeySecret = value;
			if (fiy != null && fiy.Dv() && this.fiy.fix != null)
			{
				this.fiy.fix(this, -1, S.Name, 3);
			}
		}

		public byte[] R()
		{
			return S.SSHKey;
		}

		public void V(byte[] value)
		{
			S.SSHKey = value;
			if (fiy != null && fiy.Dv() && this.fiy.fix != null)
			{
				this.fiy.fix(this, -1, S.Name, 3);
			}
		}

		public int H()
		{
			return S.OTPAlgorithm;
		}

		public void f(int value)
		{
			(this).S.OTPAlgorithm = value;
		}

		public QJm()
		{
			S = new SBUsers.TElUniversalUser("anonymous");
			fiy = null;
		}
		/// <summary>
		/// Sets name, password, speed limits and base path directly on a new user, copies data into
		/// F, and leaves the account without an owner.
		/// </summary>
		[zf("", true)]
		public QJm(string userName, string password, int outgoingSpeedLimit, int incomingSpeedLimit, string basePath, byte[] data)
		{
			S = new SBUsers.TElUniversalUser(userName);
			S.Password = password;
			S.OutgoingSpeedLimit = outgoingSpeedLimit;
			S.IncomingSpeedLimit = incomingSpeedLimit;
			S.BasePath = basePath;
			F = SBBufferUtils . __Global.CloneArray(data);
			fiy = null;
		}
		public override void Lu()
		{
			object disposable = S;
			zE.J(ref disposable);
			S = (SBUsers.TElUniversalUser)disposable;
			base.Lu();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string YO()
		{
			QJm account = this;
			return (this).O();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string YY()
		{
			QJm account = this;
			return (this).Y();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] Yd()
		{
			QJm account = this;
			return (this).b();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int YI()
		{
			QJm account = this;
			return (this).H();
		}

		[zw(false)]
		public SBUsers.TElUniversalUser A
		{
			get
			{
				return S;
			}

		}
		/// <summary>
		/// Owning list, or null; used for the rename permission and for change notifications.
		/// </summary>
		protected internal QJs fiy;
		protected internal SBUsers.TElUniversalUser S;
		protected internal byte[] F;
	}
}
