using Microsoft.Win32;
using System.Security.Permissions;
using nsoftware.RalnoLor;
namespace Archiving {
  /// <summary>
  /// Adds no fields of its own, and each constructor forwards unchanged to the matching base
  /// constructor.
  /// </summary>
  internal sealed class NativeZipHandle:IEntry{

    #region Constructors and Destructors
    /// <summary>
    /// Initializes a new instance of the <see cref="NativeZipHandle" /> class.
    /// </summary>
    public NativeZipHandle():base() {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NativeZipHandle" /> class.
    /// </summary>
    public NativeZipHandle(string name):base(name) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NativeZipHandle" /> class.
    /// </summary>
    public NativeZipHandle(string name, string value):base(name,value) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NativeZipHandle" /> class.
    /// </summary>
    public NativeZipHandle(string name, StreamWrapper stream):base(name,stream) {
    }
    #endregion
    public override object Clone()
    {
        // MemberwiseClone copies shallowly, so reference-type fields end up shared by the original
        // and the copy rather than duplicated.
        return this.MemberwiseClone();    
    }

  }
}
