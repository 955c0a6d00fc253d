using System;

namespace NamedPipes {
/// <summary>
/// Base for objects that can be cloned.
/// </summary>
internal abstract class CloneableBase : ObjectBase, ICloneable {
	/// <summary>
	/// Returns a clone of this object.
	/// </summary>
	public virtual object Clone() {
		// A shallow copy: reference fields are shared between the copy and the original.
		return base.MemberwiseClone();
	}
	
	/// <summary>
	/// Returns whether or not this object is equal to the specified object.
	/// </summary>
	public override bool Equals(object a) {
		return base.Equals(a);
	}
	
	/// <summary>
	/// Returns a hash code for this object.
	/// </summary>
	public override int GetHashCode() {
		return base.GetHashCode();
	}
	
	/// <summary>
	/// Returns a display name for this object; null by default.
	/// </summary>
	public virtual string GetDisplayName() {
		return null;
	}
	
	/// <summary>
	/// Copies this object's state to the specified object. Does nothing by default.
	/// </summary>
	public virtual void CopyTo(CloneableBase a) {
	}
}

}
