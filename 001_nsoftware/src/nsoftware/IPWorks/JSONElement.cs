/*
 * Wraps a CertificateTools.PathNode and exposes its element type, name and XText as read-only
 * properties, turning CertificateTools.NativeException from the node into IPWorksException. The
 * internal constructor and Unwrap let JSONElementList keep the inner node and build wrappers
 * around it again. Dispose releases the node and clears the reference, after which property reads
 * throw NullReferenceException.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class JSONElement
:
  System.ICloneable, System.IDisposable,
  CertificateTools.IDescriptiveProps
{
// Constructors:
	public JSONElement() { obj = new CertificateTools.PathNode(); }

	/// <summary>
	/// Keeps the node by reference, so every wrapper built over one node reports the same data.
	/// </summary>
	internal JSONElement(CertificateTools.PathNode obj) { this.obj = obj; }
	internal CertificateTools.PathNode Unwrap() { return obj; }

	CertificateTools.PathNode obj;

  // --------------------------------------------------
  // Properties.
  // --------------------------------------------------

  [System.ComponentModel.DefaultValue(TXElementTypes.etObject)]
  public TXElementTypes ElementType {
    get {
                 // ElementType comes from the node's GetValue result cast to TXElementTypes.
                 try { return (TXElementTypes)obj.GetValue(); }
                            catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string Name {
    get {
                 try { return obj.GetName(); }
                            catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
    }
  }

  [System.ComponentModel.DefaultValue("")]
  public string XText {
    get {
                 // XText returns the node's GetPathName result, which is separate from the Name
                 // getter.
                 try { return obj.GetPathName(); }
                            catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
    }
  }


  // --------------------------------------------------
  // Methods.
  // --------------------------------------------------

  public void Dispose()
  {
	// Only a node that implements IDisposable is disposed, and nulling obj makes repeated Dispose
	// calls harmless.
	if (obj != null && obj is System.IDisposable) { ((System.IDisposable)obj).Dispose(); }
	obj = null;
  }


  public object Clone()
  {
    // The copy wraps the node's own Clone, so it does not share this wrapper's node.
    return new JSONElement((CertificateTools.PathNode)obj.Clone());
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    // Returns an empty array when the node does not implement IDescriptiveProps.
    if (obj is CertificateTools.IDescriptiveProps) { return ((CertificateTools.IDescriptiveProps)obj).GetDescriptiveProps(); }
	return new string[0];
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    return obj is CertificateTools.IDescriptiveProps && ((CertificateTools.IDescriptiveProps)obj).GetShouldSerialize();
  }
}






}
