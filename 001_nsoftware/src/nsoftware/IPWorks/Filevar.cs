/*
 * Wraps a FormDataPart and exposes its name, file name, media type and body. The body can come
 * from a file name, a stream, a byte array or a string. Every accessor forwards to the part and
 * rethrows NativeException as IPWorksException. Byte arrays passed to a constructor or to
 * InputDataB are cloned first, so later changes to the caller's array do not alter the stored
 * body.
 */
namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;
  using System;
  using System.ComponentModel;
  [TypeConverter(typeof(ExpandableObjectConverter))]public class FileVar : System.ICloneable, IDisposable, IDescriptiveProps {
    private  FormDataPart obj;
    
    public FileVar() {
      obj = new FormDataPart();
    }
    
    public FileVar(string name, string fileName) {
      obj = new FormDataPart(name, fileName);
    }
    
    public FileVar(string name, System.IO.Stream inputStream) {
      // The stream is passed to ByteStream.FromStream rather than read here.
      obj = new FormDataPart(name, ByteStream.FromStream(inputStream));
    }
    
    public FileVar(string name, byte[] inputData) {
      // Null is passed through; otherwise the array is cloned, so the caller can reuse its buffer.
      obj = new FormDataPart(name, inputData != null ? (byte[])inputData.Clone() : null);
    }
    
    internal FileVar(FormDataPart obj) {
      this.obj = obj;
    }
    
    internal  FormDataPart Unwrap() {
      return obj;
    }
    
    
        [DefaultValue("")]
    public string ContentType {
      get {
        try {
          return obj.GetMediaType();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetMediaType(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
        [DefaultValue("")]
    public string FileName {
      get {
        try {
          return obj.GetSourceName();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetContentName(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
        /// <summary>
        /// Write-only property; the value is cloned before storing, and null is forwarded as null.
        /// </summary>
        public byte[] InputDataB {
      set {
      try {
        obj.SetBytes(value != null ? (byte[])value.Clone() : null);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex);
      }
                  }
    }
    
        public string InputData {
      set {
        try {
          // Encodes with the charset the part reports at the moment of the call, so a later
          // charset change does not re-encode text already set.
          obj.SetBytes(EncodingHelper.ToBytes(value, obj.GetCharset()));
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
        public void SetInputData(byte[] inputData, int offset, int length) {
      try {
        // Takes a slice of inputData, and unlike InputDataB the array is passed on here without
        // being cloned.
        obj.SetBytesRange(inputData, offset, length);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex);
      }
    }
    
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.IO.Stream InputStream {
      get {
        try {
          // Converts the part's content to a System.IO.Stream on every get.
          return ByteStream.ToStream(obj.GetContentStream());
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetStream(ByteStream.FromStream(value));
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
        [DefaultValue("")]
    public string Name {
      get {
        try {
          return obj.GetName();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetName(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex);
        }
      }
    }
    
    /// <summary>
    /// Disposes the part only if it implements IDisposable, then clears the reference.
    /// </summary>
    public void Dispose() {
      if(obj != null && obj is System.IDisposable)
        ((System.IDisposable)obj).Dispose();
      obj = null;
    }
    
    public object Clone() {
      // Clones the underlying FormDataPart and wraps the copy in a new FileVar.
      return new FileVar((FormDataPart)obj.Clone());
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]public string[] GetDescriptiveProps() {
      // Returns an empty array when the part does not implement IDescriptiveProps.
      return obj is IDescriptiveProps ? ((IDescriptiveProps)obj).GetDescriptiveProps() : new string[0];
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]public bool GetShouldSerialize() {
      return obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize();
    }
  }
}
