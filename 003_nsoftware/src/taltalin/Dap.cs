/*
 * Keeps a list of Daz user entries with optional case-insensitive name uniqueness and change
 * notification. The base-class hooks check a new item's name against existing entries when fes is
 * on, set each stored item's fet to this list, and, when fer is on, call the combined Dal delegate
 * in T with the list, a position, a name and a code: 0 after yj and dk, 1 after an insert or
 * replace, 2 on removal. H copies the users into a TElUniversalUsers.
 */
namespace taltalin
{

	[pI("UserList", "UserAccount")]
	public class Dap : pm, System.Collections.IList
	{
		
		/// <summary>
		/// Notification switch, set through i(bool); off by default.
		/// </summary>
		protected internal bool fer;
		
		/// <summary>
		/// Unique-name switch; change it through G so existing entries are checked.
		/// </summary>
		protected internal bool fes;
		
		/// <summary>
		/// Starts true; f() returns it and nothing in this class changes it.
		/// </summary>
		protected internal bool a;
		
		protected internal Dal T;
		
		/// <summary>
		/// Turning uniqueness on compares every pair of names, ignoring case, and raises 1048580 on
		/// the first match; fes is assigned only after the scan, so a failed switch leaves it off.
		/// Example: Ann and ann in the list make G(true) raise. Turning it off, or passing the
		/// current value, runs no scan.
		/// </summary>
		protected internal void G(bool unique)
		{
			Dap list = this;
			if (fes != unique)
			{
				if (unique)
				{
					// Count - 2 as the last outer index: with 3 entries the pairs checked are
					// (0,1), (0,2) and (1,2); with fewer than 2 entries nothing is compared.
					int lastOuter = list.get_Count() - 2;
					int outer = 0;
					if (outer <= lastOuter)
					{
						lastOuter++;
						do
						{
							int lastInner = list.get_Count() - 1;
							int inner = outer + 1;
							if (inner <= lastInner)
							{
								lastInner++;
								do
								{
									if (SBStrUtils.__Global.StringEquals(list.u(outer).Da(), list.u(inner).Da(), true))
										pW.R(1048580, "Collection already contains non-unique names");
									inner++;
								}
								while (inner != lastInner);
							}
							outer++;
						}
						while (outer != lastOuter);
					}
				}
				fes = unique;
			}
		}
		
		/// <summary>
		/// Rebinds every item's fet to this list, then sends code 0 with position -1 when
		/// notifications are on.
		/// </summary>
		protected internal override void yj(pm source)
		{
			Dap list = this;
			int last = list.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					list.u(index).fet = this;
					index++;
				}
				while (index != last);
			}
			if (fer && T != null)
				T((taltalin.Dap) this, -1, "", 0);
		}
		
		protected internal override void dk()
		{
			if (fer && T != null)
				T((taltalin.Dap) this, -1, "", 0);
		}
		
		/// <summary>
		/// Before an add, raises 1048580 when fes is on and the new Daz's name matches, ignoring
		/// case, one of the first x() entries.
		/// </summary>
		protected internal override void yv(object item)
		{
			Dap list = this;
			if (fes)
			{
				int last = list.x() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (SBStrUtils.__Global.StringEquals((item as Daz).Da(), list.u(index).Da(), true))
							pW.R(1048580, "The user with this name already exists");
						index++;
					}
					while (index != last);
				}
			}
		}
		
		/// <summary>
		/// After an insert at position, binds the item to this list and sends code 1 with that
		/// position.
		/// </summary>
		protected internal override void rj(int position, object item)
		{
			Dap list = this;
			list.u(position).fet = this;
			if (fer && T != null)
				T((taltalin.Dap) this, position, "", 1);
		}
		
		/// <summary>
		/// Same duplicate check as yv, run for the item given with a position.
		/// </summary>
		protected internal override void rO(int position, object item)
		{
			Dap list = this;
			if (fes)
			{
				int last = list.x() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (SBStrUtils.__Global.StringEquals((item as Daz).Da(), list.u(index).Da(), true))
							pW.R(1048580, "The user with this name already exists");
						index++;
					}
					while (index != last);
				}
			}
		}
		
		protected internal override void rC(int position, object item)
		{
			Dap list = this;
			list.u(position).fet = this;
			if (fer && T != null)
				T((taltalin.Dap) this, position, "", 1);
		}
		
		/// <summary>
		/// Removal by item: code 2 with the item's name and position -1; only a Daz yields a name
		/// and a call.
		/// </summary>
		protected internal override void yq(object item)
		{
			if (fer && item is Daz)
			{
				string name = (item as Daz).Da();
				if (T != null)
					T((taltalin.Dap) this, -1, name, 2);
			}
		}
		
		/// <summary>
		/// Removal by position: reads the name at that position, so the entry must still be
		/// present, and sends code 2.
		/// </summary>
		protected internal override void yl(int position)
		{
			Dap list = this;
			if (fer)
			{
				string name = list.u(position).Da();
				if (T != null)
					T((taltalin.Dap) this, -1, name, 2);
			}
		}
		
		public override pm yM()
		{
			Dap result = new Dap();
			return result;
		}
		
		public override pn yW()
		{
			Daz result = new Daz();
			return result;
		}
		
		public Daz u(int position)
		{
			Dap list = this;
			Daz result = (Daz)list.P(position);
			return result;
		}
		
		/// <summary>
		/// Case-insensitive lookup of name; returns the first matching index or -1.
		/// </summary>
		public int L(string name)
		{
			Dap list = this;
			int result = -1;
			int last = list.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBStrUtils.__Global.StringEquals(list.u(index).Da(), name, true))
					{
						result = index;
						break;
					}
					index++;
				}
				while (index != last);
			}
			return result;
		}
		
		/// <summary>
		/// UniqueUsernames is set before any AddUser, so the target applies the same rule as this
		/// list; clear empties it first, otherwise entries are appended. Each user is added as a
		/// clone of its h.
		/// </summary>
		public void H(SBUsers.TElUniversalUsers users, bool clear)
		{
			Dap list = this;
			users.UniqueUsernames = fes;
			if (clear)
				users.Clear();
			int last = list.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					users.AddUser(list.u(index).h.Clone());
					index++;
				}
				while (index != last);
			}
		}
		
		public Dap() : base()
		{
			fer = false;
			fes = false;
			a = true;
		}
		
		public override void ys()
		{
			base.ys();
		}
		
		/// <summary>
		/// Only another Dap may be copied in; any other source goes to pW.ah before the base copy.
		/// </summary>
		public override void rM(pm source)
		{
			if (!(source is Dap))
				pW.ah();
			base.rM(source);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public Daz K(int position)
		{
			Dap list = this;
			Daz result = list.u(position);
			return result;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool J()
		{
			bool result = fer;
			return result;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void i(bool enabled)
		{
			fer = enabled;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool D()
		{
			bool result = fes;
			return result;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void t(bool unique)
		{
			Dap list = this;
			list.G(unique);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool f()
		{
			bool result = a;
			return result;
		}
		
		/// <summary>
		/// Adds handler to the delegate chain instead of replacing earlier handlers.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void f(Dal handler)
		{
			T = (Dal)System.Delegate.Combine(T, handler);
		}
	}
}
