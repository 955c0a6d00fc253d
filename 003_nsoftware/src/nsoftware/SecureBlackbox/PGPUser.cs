/*
 * Presents a PGP user ID through a public PGPUser wrapper that delegates to a PgpUserCore and
 * turns the core's SecureBlackboxErrorBase errors into SecureBlackboxException. The core holds its
 * own TElPGPUserID, created fresh from whatever is assigned, so copies and clones never share one
 * user object, and the name is read from it or is empty when none is held.
 */
using System;
using System.ComponentModel;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
public class PGPUser : System.ICloneable, System.IDisposable, Core.IDesignerProperties {
  private Core.PgpUserCore obj;

  public PGPUser() {
    obj = new Core.PgpUserCore();
  }

  internal PGPUser(Core.PgpUserCore obj) {
    this.obj = obj;
  }

  internal Core.PgpUserCore Unwrap() { return this.obj; }
    [DefaultValue("")]
  public string Username {
    get {
      try {
        return this.obj.GetUserName();
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  public void Dispose() {
    // Disposes the core only if it implements IDisposable, then drops the reference, so later
    // calls on this wrapper find no core.
    if(this.obj != null && this.obj is IDisposable) {
      ((IDisposable)this.obj).Dispose();
    }
    this.obj = null;
  }

  public object Clone() {
    // Cloning happens at the core level through CloneObject, and the result is wrapped in a new
    // PGPUser.
    return new PGPUser((Core.PgpUserCore)this.obj.CloneObject());
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    if(this.obj is Core.IDesignerProperties) {
      return ((Core.IDesignerProperties)this.obj).GetDescriptiveProps();
    }
    return new string[]{};
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    return this.obj is Core.IDesignerProperties && ((Core.IDesignerProperties)this.obj).GetShouldSerialize();
  }
}
}
namespace Core
{
	[ParamInfoAttribute("PGPUser", 519, "")]
	public class PgpUserCore : CloneableItem
	{
		protected internal SBPGPKeys.TElPGPUserID FUser;
		public override void CopyFrom(CloneableItem source)
		{
			PgpUserCore self = this;
			if (!(source is PgpUserCore))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			self.AssignUser(((PgpUserCore)source).FUser);
		}
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new PgpUserCore();
			return result;
		}
		public void AssignUser(SBPGPKeys.TElPGPUserID User)
		{
			// The current user is disposed first on every call, even when the argument is null,
			// which leaves the instance empty.
			Object userObject = FUser;
			ValueUtilities.DisposeAndNull(ref userObject);
			FUser = (SBPGPKeys.TElPGPUserID)userObject;
			if (User != null)
			{
				// A new user object is created and filled by Assign, so the argument stays the
				// caller's to manage and dispose.
				FUser = new SBPGPKeys.TElPGPUserID();
				FUser.Assign(User);
			}
		}
		public string GetUserName()
		{
			string result;
			if (FUser != null)
			{
				result = FUser.Name;
			}
			else
			{
				result = "";
			}
			return result;
		}
		public PgpUserCore()
		{
			FUser = null;
		}
		public override void DisposeManaged()
		{
			Object userObject = FUser;
			ValueUtilities.DisposeAndNull(ref userObject);
			FUser = (SBPGPKeys.TElPGPUserID)userObject;
			base.DisposeManaged();
		}
		public string UserName
		{
			get
			{
				PgpUserCore self = this;
				return self.GetUserName();
			}
		}
		[PropertyInfoAttribute(false)]
		public SBPGPKeys.TElPGPUserID NativeUser
		{
			get
			{
				return FUser;
			}
		}
	}
}
