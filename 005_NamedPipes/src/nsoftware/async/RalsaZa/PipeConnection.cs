/*
 * Exposes a native pipe connection object through properties and methods, each forwarding one call
 * to the wrapped object and converting its MailException into RalsaZaException. Callers therefore
 * only need to catch RalsaZaException. The internal constructor sets the wrapped object, the
 * collection classes read it back through Unwrap, and Dispose clears it. Any member that uses it
 * after Dispose therefore reaches a null reference, so Dispose must be the last call.
 */
using System;

namespace nsoftware.@async.RalsaZa {

  ///<summary>A connection to the pipe.</summary>
  public class PipeConnection : ICloneable, IDisposable, NamedPipes.IDescriptiveProvider {
    
	/// <summary>
	/// Wrapped native connection; every property forwards to it and rethrows MailException as
	/// RalsaZaException. Null after Dispose.
	/// </summary>
	private NamedPipes.NativeConnection obj = null;

    /// <summary>
    /// Stores the given native object as it is, with no copy and no null check; the list and map
    /// classes call this to build a fresh wrapper each time an element is read.
    /// </summary>
    internal PipeConnection(NamedPipes.NativeConnection obj) {
      this.obj = obj;
    }

    /// <summary>
    /// The list and map classes call this before storing, so they hold native objects rather than
    /// wrappers. Lookups then compare the native object, not the PipeConnection around it.
    /// </summary>
    internal NamedPipes.NativeConnection Unwrap() {
      return obj;
    }

    [System.ComponentModel.DefaultValue(true)]
    public bool AcceptData {
      get {
        try {
          return obj.IsEnabled();
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    public int BytesSent {
      get {
        try {
          return obj.GetBytesWritten();
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool Connected {
      get {
        try {
          return obj.IsConnected();
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
      // The value written is handed to ShutdownAsync and not stored, so the getter reports
      // whatever IsConnected returns afterwards rather than echoing the last value set.
      set {
        try {
          obj.ShutdownAsync(value);
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
    }

    ///<summary>The id given to this connection.</summary>
    [System.ComponentModel.DefaultValue("")]
    public string ConnectionId {
      get {
        try {
          return obj.GetName();
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
    }

    public byte[] EOLB {
      get {
        try {
          return obj.GetTerminator();
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
      set {
        try {
          // Cloning the array keeps later edits to the caller's array from reaching the stored
          // terminator; a null value is passed on as null.
          obj.SetTerminator(value!=null?(byte[])value.Clone():null);
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
    }

    /// <summary>
    /// Text view of the same terminator that EOLB exposes, converted with the connection's current
    /// code page, so setting either property changes what the other returns.
    /// </summary>
    public string EOL {
      get {
        try {
          return Configuration.EncodingHelper.GetString(obj.GetTerminator(), obj.GetCodePage());
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
      set {
        try {
          obj.SetTerminator(Configuration.EncodingHelper.GetBytes(value, obj.GetCodePage()));
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
    }

    /// <summary>
    /// Unlike the EOLB setter, the array is passed through without a copy, together with the offset
    /// and length that select the slice.
    /// </summary>
    public void SetEOL(byte[] EOL, int offset, int length) {
      try {
        obj.SetTerminator(EOL, offset, length);
      } catch(NamedPipes.MailException e) {
        throw new RalsaZaException(e);
      }  
    }

    [System.ComponentModel.DefaultValue(2048)]
    public int MaxLineLength {
      get {
        try {
          return obj.GetMaxLineLength();
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
      set {
        try {
          obj.SetMaxLineLength(value);
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool SingleLineMode {
      get {
        try {
          return obj.IsLineMode();
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
      set {
        try {
          obj.SetLineMode(value);
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    public int Timeout {
      get {
        try {
          return obj.GetTimeout();
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
      set {
        try {
          obj.SetTimeout(value);
        } catch(NamedPipes.MailException e) {
          throw new RalsaZaException(e);
        }  
      }
    }

    /// <summary>
    /// A second call finds the field already null and does nothing, so calling Dispose more than
    /// once is harmless.
    /// </summary>
    public void Dispose() {
      if (obj != null)((IDisposable)obj).Dispose();
      obj = null;
    }

    /// <summary>
    /// The native object is duplicated through its own Clone and given a new wrapper, so the copy
    /// does not share state with this wrapper.
    /// </summary>
    public Object Clone() {
      return new PipeConnection((NamedPipes.NativeConnection)obj.Clone());
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Falls back to an empty array when the native object does not implement the descriptive
      // interface.
      if (obj is NamedPipes.IDescriptiveProvider) return ((NamedPipes.IDescriptiveProvider)obj).GetDescriptiveProps();
      else return new string[] {};
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns false whenever the native object lacks the descriptive interface.
      return obj is NamedPipes.IDescriptiveProvider && ((NamedPipes.IDescriptiveProvider)obj).GetShouldSerialize();
    }
  }
}
