using System;

namespace nsoftware.SecureBlackbox {
	/// <exclude/>
  public class PGPKeyManagerSupercoreInterceptEventArgs : EventArgs {
    /// <summary>
    /// Set from the Charset property, which controls how strings in this event are encoded.
    /// </summary>
    internal String _charset;
    
		/// <summary>
    /// The ID of the operation that is starting.
		/// </summary>
    public int OpId { get { return _opId; } }
    /// <summary>
    /// The three values below are read-only to handlers; only the object's own setters change
    /// parameters.
    /// </summary>
    internal int _opId;
    
		/// <summary>
    /// The name of the operation that is starting.
		/// </summary>
    public string Id { get { return _id; } }
    internal string _id;
    
		/// <summary>
    /// The parameters of the operation given as a key-value collection. To set the parameters, use the setter methods of the returned object.
		/// </summary>
    public object Obj { get { return _obj; } }
    internal object _obj;
    
		/// <summary>
		/// Specifies the encoding of string values that are passed to and from the event.
		/// </summary>
    public string Charset { 
			get { return _charset; }
      set { _charset = value; }
    }
        
  }
}
