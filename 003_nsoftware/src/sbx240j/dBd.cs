using System;
using System.Collections;
using sbx240J;
using SBUsers;
using SBStrUtils;
using SBBufferUtils;
using SBSharedResource;
using SBUtils;
using System.IO;

namespace sbx240J
{
/// <summary>
/// Manages a user list. a always holds the list object; j is either a or null, and null means "no
/// list", which the export methods reject.
/// </summary>
[aY("UserManager", 285, "")]
public class dBd : ER
{
	protected dBY r;
	protected dxa a;
	protected dxa j;
	protected bool fcn;
	protected string J;
	protected string b;
	private void ResetDefaults()
	{
		this.a.Clear();
		fcn = true;
		b = "";
		J = "";
	}

	public dxa dI()
	{
		return this.j;
	}

	/// <summary>
	/// A non-null list is copied into a through Lh, so the caller's list is not kept. Passing null
	/// clears a and leaves j null.
	/// </summary>
	public void e(dxa list)
	{
		if (list != this.j)
			if (list != null)
			{
				this.a.Lh(list);
				this.j = this.a;
			}
			else
			{
				this.a.Clear();
				this.j = null;
			}
	}
	
	/// <summary>
	/// Property names are matched with the case-insensitive flag of StringEquals. Unknown names go
	/// to the base class.
	/// </summary>
	protected override string Lj(string name)
	{
		if (SBStrUtils.__Global.StringEquals(name, "UniqueUsernames", true))
			return fS().fI(this.a.x());
		else
			if (SBStrUtils.__Global.StringEquals(name, "UseSaltedPasswords", true))
				return fS().fI(fcn);
			else
				if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
					return fS().fI(b);
				else
					if (SBStrUtils.__Global.StringEquals(name, "AuthRealm", true))
						return fS().fI(J);
					  else
						return base.Lj(name);
	}
	
	protected override void u(string name, string value)
	{
		if (SBStrUtils.__Global.StringEquals(name, "UniqueUsernames", true))
			this.a.U(fS().c(value));
		else
			if (SBStrUtils.__Global.StringEquals(name, "UseSaltedPasswords", true))
				fcn = fS().c(value);
			else
				if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
					b = fS().w(value);
				else
					if (SBStrUtils.__Global.StringEquals(name, "AuthRealm", true))
						J = fS().w(value);
					else
						base.u(name, value);
	}
	
	protected override void fj()
	{
		dBd self = this;
		base.fj();
		self.ResetDefaults();
	}

/// <summary>
/// a must exist before ResetDefaults runs, because ResetDefaults clears it.
/// </summary>
public dBd(object owner, object context) : base(owner, context)
{
	dBd self = this;
	if (owner is dBY)
		r = (dBY)owner;
	this.a = new dxa();
	this.j = this.a;
	self.ResetDefaults();
}

public override void fy()
{
	object obj = this.a;
	ap.fQ(ref obj);
	this.a = (dxa)obj;
	base.fy();
}

	public void dT()
	{
		this.a.Clear();
		this.j = this.a;
	}
	
		/// <summary>
		/// If j is null, the list is cleared and re-attached first. The salt setting and realm are
		/// set on the new user before kC reads the value.
		/// </summary>
		public int F(string value)
		{
			if (this.j == null)
			{
				this.a.Clear();
				this.j = this.a;
			}
	
			dxz user = new dxz();

	        user.a.UseSaltedPasswords = fcn;
	        user.a.AuthRealm = J;
	        user.kC(value);
	        return this.a.fX(user);
	  }
	
		/// <summary>
		/// Calls GetData twice: the first call with an empty buffer sets size, and the second fills
		/// a buffer of that length.
		/// </summary>
		public string B(int index)
		{
			byte[] buffer = null;
			if (this.j == null)
		          ap.LS(1048578, "The user list is empty");
			if ((index < 0) ? true : index >= this.j.get_Count())
		          ap.Lu(index, "User index is out of bounds");
			int size = 0;
			SBUtils.__Global.SetLength(ref buffer, size);
			this.j.e(index).a.GetData(ref buffer, ref size);
			SBUtils.__Global.SetLength(ref buffer, size);
			this.j.e(index).a.GetData(ref buffer, ref size);
			return SBBufferUtils.__Global.BinaryToString(buffer, 0, size);
	  }
	
		/// <summary>
		/// Any exception from SetData becomes error 1048577. The temporary user is released in
		/// finally whether or not the add succeeds.
		/// </summary>
		public int U(string data)
		{
			if ((this.j == null))
			  this.j = this.a;
			byte[] bytes = ap.Cj(data);
			TElUniversalUser universalUser = new TElUniversalUser();
			try
			{
	            universalUser.AuthRealm = J;
	            try
	            {
	                universalUser.SetData(bytes, (bytes != null) ? ((System.Array) bytes).Length : 0);
	            }
	            catch (Exception)
	            {
	                ap.LS(1048577, "Invalid user data");
	            }
	
				dxz user = new dxz();
	            user.e(universalUser);
	            return this.a.fX(user);
			}
			finally
			{
				object obj = universalUser;
				ap.fQ(ref obj);
				universalUser = (TElUniversalUser)obj;
			}
	  }
	
		/// <summary>
		/// The realm is set before the list is copied into users, and the file name and password
		/// are set before Save.
		/// </summary>
		public void LW(string fileName, string password)
		{
			if (this.j == null)
		          ap.LS(1048578, "The user list is empty");
			TElUniversalUsers users = new TElUniversalUsers(null);
			try
			{
	            users.AuthRealm = J;
	            this.a.v(users, true);
	            users.FileName = fileName;
	            users.FilePassword = password;
	            users.Save();
			}
			finally
			{
				object obj = users;
				ap.fQ(ref obj);
				users = (TElUniversalUsers)obj;
			}
	  }
	
		public void LR(Stream stream, string password)
		{
			if (this.j == null)
		          ap.LS(1048578, "The user list is empty");
			TElUniversalUsers users = new TElUniversalUsers(null);
			try
			{
	            users.AuthRealm = J;
	            this.a.v(users, true);
	            users.SaveToStream(stream, password);
			}
			finally
			{
				object obj = users;
				ap.fQ(ref obj);
				users = (TElUniversalUsers)obj;
			}
	  }

	/// <summary>
	/// Writes the list into a MemoryStream, rewinds it to position 0, then copies the whole stream
	/// into the returned array.
	/// </summary>
	public byte[] c(string password)
	{
		if (this.j == null)
	          ap.LS(1048578, "The user list is empty");
		TElUniversalUsers users = new TElUniversalUsers(null);
		byte[] result = default;
		try
		{
            users.AuthRealm = J;
            this.a.v(users, true);
			
			MemoryStream stream = new MemoryStream();
			try
			{
	            users.FilePassword = password;
	            users.SaveToStream(stream, password);
	            stream.Position = 0L;
	            SBUtils.__Global.SetLength(ref result, (int)stream.Length);
	            stream.Read(result, 0, (result != null) ? ((System.Array) result).Length : 0);
			}
			finally
			{
				object streamObj = stream;
				ap.fQ(ref streamObj);
				stream = (MemoryStream)streamObj;
			}
		}
		finally
		{
			object usersObj = users;
			ap.fQ(ref usersObj);
			users = (TElUniversalUsers)usersObj;
		}
        return result;
  }

	/// <summary>
	/// With clear false, loaded users are appended to the current list. UniqueUsernames is passed
	/// on from the list before Load. Entries that are not TElUniversalUser are skipped.
	/// </summary>
	public void o(string fileName, string password, bool clear)
	{
		if (clear)
		  this.a.Clear();
		if ((this.j == null))
		  this.j = this.a;
		TElUniversalUsers users = new TElUniversalUsers(null);
		try
		{
            users.UniqueUsernames = this.a.x();
            users.AuthRealm = J;
            users.FileName = fileName;
            users.FilePassword = password;
            users.Load();
			int last = users.Count - 1;
			int i = 0;
			if (i <= last)
			{
			last++;
			do
			{
                if (users[i] is TElUniversalUser)
                {
	                dxz user = new dxz();
	                user.e(users[i] as TElUniversalUser);
	                this.a.fX(user);
                }
				i++;
			} while (i != last);
			}
		}
		finally
		{
			object obj = users;
			ap.fQ(ref obj);
			users = (TElUniversalUsers)obj;
		}
  }

	public void H(Stream stream, string password, bool clear)
	{
		if (clear)
		  this.a.Clear();
		if ((this.j == null))
		  this.j = this.a;
		TElUniversalUsers users = new TElUniversalUsers(null);
		try
		{
            users.UniqueUsernames = this.a.x();
            users.AuthRealm = J;
            users.LoadFromStream(stream, password);
			int last = users.Count - 1;
			int i = 0;
			if (i <= last)
			{
			last++;
			do
			{
                if (users[i] is TElUniversalUser)
                {
	                dxz user = new dxz();
	                user.e(users[i] as TElUniversalUser);
	                this.a.fX(user);
                }
				i++;
			} while (i != last);
			}
		}
		finally
		{
			object obj = users;
			ap.fQ(ref obj);
			users = (TElUniversalUsers)obj;
		}
  }

	/// <summary>
	/// Here the password goes through FilePassword, because LoadFromStream is called without one.
	/// The position is reset to 0 after Write so reading starts at the beginning.
	/// </summary>
	public void x(byte[] data, string password, bool clear)
	{
		if (clear)
		  this.a.Clear();
		if ((this.j == null))
		  this.j = this.a;
		MemoryStream stream = new MemoryStream();
		try
		{
            stream.Write(data, 0, (data != null) ? ((System.Array) data).Length : 0);
            stream.Position = 0L;
			TElUniversalUsers users = new TElUniversalUsers(null);
			try
			{
	            users.UniqueUsernames = this.a.x();
	            users.FilePassword = password;
	            users.AuthRealm = J;
	            users.LoadFromStream(stream);
				int last = users.Count - 1;
				int i = 0;
				if (i <= last)
				{
				last++;
				do
				{
					if (users[i] is TElUniversalUser)
					{
			            dxz user = new dxz();
			            user.e(users[i] as TElUniversalUser);
			            this.a.fX(user);
					}
					i++;
				} while (i != last);
				}
			}
			finally
			{
				object usersObj = users;
				ap.fQ(ref usersObj);
				users = (TElUniversalUsers)usersObj;
			}
		}
		finally
		{
			object streamObj = stream;
			ap.fQ(ref streamObj);
			stream = (MemoryStream)streamObj;
		}
  }

	/// <summary>
	/// Scans a and stops at the first entry whose name matches per ap.LK and whose kk accepts the
	/// password. An empty list returns false.
	/// </summary>
	public bool LZ(string userName, string password)
	{
		bool found = false;
		int last = this.a.get_Count() - 1;
		int i = 0;
		if (i <= last)
		{
		last++;
		do
		{
	        if ((ap.LK(this.a.A(i).TT(), userName) ? this.a.A(i).kk(password) : false))
	        {
	          found = true;
	          break;
	        }
			i++;
		} while (i != last);
		}
        return found;
  }

	/// <summary>
	/// A name match succeeds if the key equals any of the three non-empty byte arrays TM, TF or TB.
	/// Empty or null arrays never match, so an empty key cannot match through them.
	/// </summary>
	public bool fa(string userName, byte[] key)
	{
		bool found = false;
		int last = this.a.get_Count() - 1;
		int i = 0;
		if (i <= last)
		{
		last++;
		do
		{
	        if (ap.LK(this.a.A(i).TT(), userName))
	        {
				byte[] first = this.a.A(i).TM();
				int firstLength = (first != null) ? ((System.Array) first).Length : 0;
	          if (((firstLength > 0) ? SBBufferUtils.__Global.CompareMem(this.a.A(i).TM(), key) : false))
	          {
	            found = true;
	            break;
	          }
				byte[] second = this.a.A(i).TF();
				int secondLength = (second != null) ? ((System.Array) second).Length : 0;
	          if (((secondLength > 0) ? SBBufferUtils.__Global.CompareMem(this.a.A(i).TF(), key) : false))
	          {
	            found = true;
	            break;
	          }
				byte[] third = this.a.A(i).TB();
				int thirdLength = (third != null) ? ((System.Array) third).Length : 0;
	          if (((thirdLength > 0) ? SBBufferUtils.__Global.CompareMem(this.a.A(i).TB(), key) : false))
	          {
	            found = true;
	            break;
	          }
	        }
			i++;
		} while (i != last);
		}
      return found;
  }
	
	public override aS.XY fS()
	{
		return dBd.WS.v;
	}
	
	public class WS : ER.Xg
	{
		
		internal static readonly WS v;
		
		public  WS()
		{
		}
		
		
		public override System.Type fu()
		{
			return typeof(dBd);
		}
		
		static  WS()
		{
			v = new dBd.WS();
		}
		
		public override object X(object owner, object context)
		{
			return new dBd(owner, context);
		}
		
		public override void fX()
		{
			base.fX();
		}
		
		public override void fK()
		{
			base.fK();
		}
	}

}

/// <summary>
/// Pool of dBm entries guarded by a TElSharedResource; e() takes write access and k() releases it.
/// M starts at 100.
/// </summary>
public class dBB : ak
{
	
	protected ArrayList a;
	protected TElSharedResource g;
	protected int M;
	
	protected void e()
	{
		g.WaitToWrite();
	}
	
	
	protected void k()
	{
		g.Done();
	}
	
	
	public  dBB()
	{
		this.a = new ArrayList();
		g = new TElSharedResource();
		M = 100;
	}
	
	
	/// <summary>
	/// l() runs first, while g still exists, because it locks g.
	/// </summary>
	public override void fy()
	{
		dBB self = this;
		self.l();
		object obj = this.a;
		ap.fQ(ref obj);
		this.a = (System.Collections.ArrayList)obj;
		obj = g;
		ap.fQ(ref obj);
		g = (TElSharedResource)obj;
	}
	
		/// <summary>
		/// Reuses the first entry whose dI() is true, else adds a new one. A null data on a reused
		/// entry releases its existing dxo and detaches it through Ca, so dd() then returns null.
		/// </summary>
		public void D(long id, dxo data)
		{
			dBB self = this;
			self.e();
			try
			{
		        dBm item = null;
		        int last = this.a.Count - 1;
		        int i = 0;
		        if (i <= last)
		        {
		          last++;
		          do
		          {
		            if ((this.a[i] as dBm).dI())
		            {
		              item = this.a[i] as dBm;
		              break;
		            }
		            i++;
		          } while (i != last);
		        }
		        if (item != null)
		        {
		          item.CL(false);
		          item.fZ(id);
		          if (data == null)
		          {
						if (item.dd() != null)
						{
							dxo existing = item.dd();
							object obj = existing;
							ap.fQ(ref obj);
							existing = (dxo)obj;
							item.Ca(null);
						}
		          }
		          else
		          {
		            if (item.dd() == null)
		              item.Ca(new dxo());
		            item.dd().LQ(data);
		          }
		        }
		        else
		        {
		          item = new dBm();
		          item.fR(this);
		          item.CL(false);
		          item.fZ(id);
		          item.Ca(new dxo());
		          item.dd().LQ(data);
		          this.a.Add(item);
		        }
			}
			finally
			{
				self.k();
			}
	  }
	
		/// <summary>
		/// Releases each entry's dxo and then the entry itself, then empties the list, all under
		/// the write lock.
		/// </summary>
		public void l()
		{
			dBB self = this;
			self.e();
			try
			{
		        int last = this.a.Count - 1;
		        int i = 0;
				if (i <= last)
				{
				last++;
				do
				{
					dxo data;
					object obj;
					if ((this.a[i] as dBm).dd() != null)
					{
						data = (this.a[i] as dBm).dd();
						obj = data;
						ap.fQ(ref obj);
						data = (dxo)obj;
					}
					dBm item = this.a[i] as dBm;
					obj = item;
					ap.fQ(ref obj);
					item = (dBm)obj;
					i++;
				} while (i != last);
				}
				this.a.Clear();
			}
			finally
			{
				self.k();
			}
	  }
	}
}
