/*
 * Holds QJm accounts and keeps each one linked to this list through its fiy field. Three flags
 * shape its behavior: fiw turns change notifications on, i turns on a duplicate-name check that
 * ignores case, and P, which accounts read through DT(), allows renaming. Notifications go to the
 * fix handler chain built through H. Code 0 comes from LN and IA, 1 with a position from km and
 * ku, 2 with a user name from Lv and LT, and 3 from the accounts themselves.
 */
using System;
using zb = nsoftware.async.R;
using zp = SecureBlackbox.Base.la;
using zD = SecureBlackbox.Base.h;
using zs = SecureBlackbox.Base.mx;
using zm = SecureBlackbox.Base.rA;
using zE = SecureBlackbox.Base.mZ;
using zw = nsoftware.SecureBlackbox.Utils.b;
using zr = nsoftware.SecureBlackbox.L;
using zf = nsoftware.SecureBlackbox.R;
using zG = nsoftware.SecureBlackbox.G;
using zT = nsoftware.SecureBlackbox.L3;
using zO = nsoftware.SecureBlackbox.RW;
using zV = nsoftware.SecureBlackbox.SG;
using System.Collections;

namespace sbx220w
{
	[zr("UserList", "UserAccount")]
	public class QJs : zm, System.Collections.IList
	{
		/// <summary>
		/// Points every account at this list before sending code 0, so accounts copied in from
		/// another list report to this one.
		/// </summary>
		protected internal override void LN(zm source)
		{
			QJs list = this;
			int last = list.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					list.S(index).fiy = this;
					index++;
				}
				while (index != last);
			}
			if (fiw && this.fix != null)
			{
				this.fix(this, -1, "", 0);
			}
		}
		protected internal override void IA()
		{
			if (fiw && this.fix != null)
			{
				this.fix(this, -1, "", 0);
			}
		}
		protected internal override void LX(object item)
		{
			QJs list = this;
			// With i set, an item whose name matches any of the first K() names, ignoring case,
			// goes to zE.R; with i clear, duplicates are accepted.
			if (i)
			{
				int last = list.K() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (SBStrUtils . __Global.StringEquals((item as QJm).YO(), list.S(index).YO(), true))
						{
							zE.R(1048580, "The user with this name already exists");
						}
						index++;
					}
					while (index != last);
				}
			}
		}
		/// <summary>
		/// Links the account at position to this list, then sends code 1 with that position.
		/// </summary>
		protected internal override void km(int position, object item)
		{
			QJs list = this;
			list.S(position).fiy = this;
			if (fiw && this.fix != null)
			{
				this.fix(this, position, "", 1);
			}
		}
		protected internal override void ko(int position, object item)
		{
			QJs list = this;
			if (i)
			{
				int last = list.K() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (SBStrUtils . __Global.StringEquals((item as QJm).YO(), list.S(index).YO(), true))
						{
							zE.R(1048580, "The user with this name already exists");
						}
						index++;
					}
					while (index != last);
				}
			}
		}
		protected internal override void ku(int position, object item)
		{
			QJs list = this;
			list.S(position).fiy = this;
			if (fiw && this.fix != null)
			{
				this.fix(this, position, "", 1);
			}
		}
		/// <summary>
		/// Sends code 2 with the removed account's name; an item that is not a QJm is not reported.
		/// </summary>
		protected internal override void Lv(object item)
		{
			if (fiw && item is QJm)
			{
				string userName = (item as QJm).YO();
				if (this.fix != null)
				{
					this.fix(this, -1, userName, 2);
				}
			}
		}
		protected internal override void LT(int position)
		{
			QJs list = this;
			if (fiw)
			{
				string userName = list.S(position).YO();
				if (this.fix != null)
				{
					this.fix(this, -1, userName, 2);
				}
			}
		}
		public override zm Lc()
		{
			return new QJs();
		}

		public override zs Lq()
		{
			return new QJm();
		}

		public QJm S(int index)
		{
			QJs list = this;
			return ((QJm)list.E(index));
		}

		/// <summary>
		/// Linear search that ignores case and returns the first matching index, or -1. For the
		/// names Bob and alice, searching for ALICE returns 1.
		/// </summary>
		public int a(string userName)
		{
			QJs list = this;
			int found = -1;
			int last = list.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBStrUtils . __Global.StringEquals(list.S(index).YO(), userName, true))
					{
						found = index;
						break;
					}
					index++;
				}
				while (index != last);
			}
			return found;
		}

		/// <summary>
		/// A new list starts with notifications off, the duplicate check off and renaming allowed.
		/// </summary>
		public QJs()
		{
			fiw = false;
			i = false;
			P = true;
		}
		public override void Lu()
		{
			base.Lu();
		}
		/// <summary>
		/// Only another QJs is accepted as a source; any other source goes to zE.Y before the base
		/// copy.
		/// </summary>
		public override void ku(zm source)
		{
			if (!(source is QJs))
			{
				zE.Y();
			}
			base.ku(source);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public QJm f(int index)
		{
			QJs list = this;
			return (this).S(index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Dv()
		{
			return (this).fiw;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(bool value)
		{
			(this).fiw = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void M(bool value)
		{
			(this).i = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool DT()
		{
			return (this).P;
		}

		/// <summary>
		/// Adds the handler to the existing chain with Delegate.Combine, so earlier handlers are
		/// still called.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void H(QJp handler)
		{
			(this).fix = (QJp)Delegate.Combine((this).fix, handler);
		}

		protected internal bool fiw;
		protected internal bool i;
		protected internal bool P;
		protected internal QJp fix;
	}
}
