/*
 * Wraps a CertificateTools.AttributeValue and exposes its attribute type, modify operation and
 * value. Every property access and SetValue turns CertificateTools.NativeException into
 * IPWorksException. The value can be read and written as bytes through ValueB and SetValue, or as
 * text through Value, which converts using the inner object's own encoding name. The internal
 * constructor and Unwrap let LDAPAttributeList store the inner object and build wrappers around it
 * again. Dispose releases the object, after which members throw NullReferenceException.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class LDAPAttribute
:
  System.ICloneable, System.IDisposable,
  CertificateTools.IDescriptiveProps
{
// Constructors:
	public LDAPAttribute() { obj = new CertificateTools.AttributeValue(); }
	public LDAPAttribute(string attributeType) { obj = new CertificateTools.AttributeValue(attributeType); }
	public LDAPAttribute(string attributeType, string value) { obj = new CertificateTools.AttributeValue(attributeType, value); }
	/// <summary>
	/// The modOp enum reaches the inner object as its int value.
	/// </summary>
	public LDAPAttribute(string attributeType, string value, LDAPAttributeModOps modOp) { obj = new CertificateTools.AttributeValue(attributeType, value, (int)modOp); }

	/// <summary>
	/// Keeps the inner object by reference, so all wrappers over it see the same changes.
	/// </summary>
	internal LDAPAttribute(CertificateTools.AttributeValue obj) { this.obj = obj; }
	internal CertificateTools.AttributeValue Unwrap() { return obj; }

	CertificateTools.AttributeValue obj;

  // --------------------------------------------------
  // Properties.
  // --------------------------------------------------
	[System.ComponentModel.DefaultValue("")]
 	public string AttributeType {
		get {
			// AttributeType maps to the inner object's name.
			try { return obj.GetName(); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
		set {
			try { obj.SetName(value); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
 	}

	[System.ComponentModel.DefaultValue(LDAPAttributeModOps.amoAdd)]
 	public LDAPAttributeModOps ModOp {
		get {
			// The stored int is cast back to LDAPAttributeModOps.
			try { return (LDAPAttributeModOps)obj.GetModOp(); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
		set {
			try { obj.SetModOp((int)value); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
 	}

 	public byte[] ValueB {
		get {
			try { return obj.GetDecodedValue(); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
		set {
			// The array is cloned before it is stored, so later changes to the caller's array do
			// not alter the attribute. Null is passed on as null.
			try { obj.SetValue(value != null ? (byte[])value.Clone() : null); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
 	}

	 public string Value {
		 get {
			 // The stored bytes are decoded with the encoding the inner object names, so Value and
			 // ValueB show the same data in two forms.
			 try { return Asn1Support.EncodingHelper.ToText(obj.GetDecodedValue(), obj.GetEncodingName()); }
			 catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		 }
		 set {
			 // The text is encoded with the inner object's current encoding name before it
			 // replaces the stored bytes.
			 try { obj.SetValue(Asn1Support.EncodingHelper.ToBytes(value, obj.GetEncodingName())); }
			 catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		 }
	 }

  // --------------------------------------------------
  // Methods.
  // --------------------------------------------------


  public void SetValue(byte[] value, int offset, int length)
  {
    // The array, offset and length go to the inner object as they are, and a NativeException it
    // raises becomes IPWorksException.
    try { obj.SetValueSegment(value, offset, length); }
      catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }

  }




  public void Dispose()
  {
	// Disposes the inner object only if it is IDisposable, and clearing obj makes a second Dispose
	// do nothing.
	if (obj != null && obj is System.IDisposable) { ((System.IDisposable)obj).Dispose(); }
	obj = null;
  }


  public object Clone()
  {
    // The copy wraps the inner object's own Clone rather than sharing it with this wrapper.
    return new LDAPAttribute((CertificateTools.AttributeValue)obj.Clone());
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    if (obj is CertificateTools.IDescriptiveProps) { return ((CertificateTools.IDescriptiveProps)obj).GetDescriptiveProps(); }
	return new string[0];
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    return obj is CertificateTools.IDescriptiveProps && ((CertificateTools.IDescriptiveProps)obj).GetShouldSerialize();
  }
}






}
