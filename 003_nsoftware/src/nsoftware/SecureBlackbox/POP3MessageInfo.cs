/*
 * Describes one POP3 message by number, size and UID. The public POP3MessageInfo can only be built
 * internally around an existing Pop3MessageInfoCore, exposes Size and UID read-only, and turns
 * core errors into SecureBlackboxException. The message number and all setters exist only on the
 * core, which keeps the three values as plain fields that ResetDefaults sets to 0, 0 and an empty
 * value.
 */
using System;
using System.ComponentModel;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
public class POP3MessageInfo : System.ICloneable, System.IDisposable, Core.IDesignerProperties {
  private Core.Pop3MessageInfoCore obj;

  /// <summary>
  /// Internal construction only: instances come from code that already holds a core object.
  /// </summary>
  internal POP3MessageInfo(Core.Pop3MessageInfoCore obj) {
    this.obj = obj;
  }

  internal Core.Pop3MessageInfoCore Unwrap() { return this.obj; }
    [DefaultValue(0)]
  public long Size {
    get {
      try {
        return this.obj.GetSize();
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

    [DefaultValue("")]
  public string UID {
    get {
      try {
        return this.obj.GetUid();
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  public void Dispose() {
    if(this.obj != null && this.obj is IDisposable) {
      ((IDisposable)this.obj).Dispose();
    }
    this.obj = null;
  }

  public object Clone() {
    return new POP3MessageInfo((Core.Pop3MessageInfoCore)this.obj.CloneObject());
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
	public class Pop3MessageInfoCore : CloneableItem
	{
		protected internal int NumberValue;
		protected internal long SizeValue;
		protected internal string UidValue;
		protected internal void ResetDefaults()
		{
			NumberValue = 0;
			SizeValue = 0L;
			UidValue = ValueUtilities.Empty();
		}
		public override void CopyFrom(CloneableItem source)
		{
			Pop3MessageInfoCore self = this;
			// A null source is not an error here; it resets this instance to its defaults instead
			// of copying.
			if (source == null)
			{
				self.ResetDefaults();
				return;
			}
			if (!(source is Pop3MessageInfoCore))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			// Base state is copied first, after the type check, and then the three fields of this
			// class.
			base.CopyFrom(source);
			NumberValue = ((Pop3MessageInfoCore)source).NumberValue;
			SizeValue = ((Pop3MessageInfoCore)source).SizeValue;
			UidValue = ((Pop3MessageInfoCore)source).UidValue;
		}
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new Pop3MessageInfoCore();
			return result;
		}
		public Pop3MessageInfoCore()
		{
			Pop3MessageInfoCore self = this;
			self.ResetDefaults();
		}
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		public int GetMessageNumber()
		{
			int result = NumberValue;
			return result;
		}
		public long GetSize()
		{
			long result = SizeValue;
			return result;
		}
		public string GetUid()
		{
			string result = UidValue;
			return result;
		}
		public int MessageNumber
		{
			get
			{
				Pop3MessageInfoCore self = this;
				return self.GetMessageNumber();
			}
			// Setters write the fields directly with no checks, so any number, size or UID is
			// accepted.
			set
			{
				NumberValue = value;
			}
		}
		public long Size
		{
			get
			{
				Pop3MessageInfoCore self = this;
				return self.GetSize();
			}
			set
			{
				SizeValue = value;
			}
		}
		public string Uid
		{
			get
			{
				Pop3MessageInfoCore self = this;
				return self.GetUid();
			}
			set
			{
				UidValue = value;
			}
		}
	}
}
