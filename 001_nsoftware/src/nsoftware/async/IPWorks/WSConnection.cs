/*
 * Exposes the state of one WebSocket-style connection by wrapping a TlsHandshake.NativeConnection
 * and forwarding each property to it. Every accessor calls the wrapped object inside a try block
 * and rethrows any TlsHandshake.MailException as an IPWorksException, so callers see one exception
 * type. Only DataFormat and Timeout can be written; the rest are read-only views. Dispose releases
 * the wrapped connection and drops the reference, after which the accessors have nothing to
 * forward to.
 */
using System;
using System.Timers;
using System.ComponentModel;
using System.ComponentModel.Design;
using nsoftware.async.IPWorks;

#nullable disable
namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Stores information about WSConnections.
  /// </summary>
  public class WSConnection : ICloneable, IDisposable, TlsHandshake.IDescriptor
  {
    /// <summary>
    /// The wrapped connection that holds all state; this class keeps no copy of any value, so each
    /// read reflects the connection's current state.
    /// </summary>
    internal TlsHandshake.NativeConnection obj;


    /// <summary>
    /// Internal, so instances are only created inside this assembly around an existing connection;
    /// no null check is made here.
    /// </summary>
    internal WSConnection(TlsHandshake.NativeConnection obj){
      this.obj=obj;
    }

    /// <summary>
    /// Hands back the same wrapped instance, not a copy, so code holding the result sees later
    /// changes made through this wrapper.
    /// </summary>
    internal TlsHandshake.NativeConnection Unwrap(){
      return obj;
    }

    #region Public Properties


    [DefaultValue(true)]
    public bool AcceptData{
      get{
        try{
          return obj.GetAcceptData();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue(0)]
    public int BytesSent{
      get{
        try{
          return obj.GetBytesSent();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue(false)]
    public bool Connected{
      get{
        try{
          return obj.GetConnected();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string ConnectionId{
      get{
        try{
          return obj.GetConnectionId();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    /// <summary>
    /// The stored value is an int cast to DataFormats without checking that it is a defined member,
    /// and the setter casts back the same way.
    /// </summary>
    [DefaultValue(DataFormats.dfAutomatic)]
    public DataFormats DataFormat{
      get{
        try{
          return (DataFormats)obj.GetDataFormat();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
      set{
        try{
          obj.SetDataFormat((int)value);
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string Host{
      get{
        try{
          return obj.GetHost();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue(false)]
    public bool LineMode{
      get{
        try{
          return obj.GetLineMode();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string LocalAddress{
      get{
        try{
          return obj.GetLocalAddress();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string Origin{
      get{
        try{
          return obj.GetOrigin();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue(false)]
    public bool ReadyToSend{
      get{
        try{
          return obj.GetReadyToSend();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string RemoteHost{
      get{
        try{
          return obj.GetRemoteHost();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue(0)]
    public int RemotePort{
      get{
        try{
          return obj.GetRemotePort();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string RequestHeaders{
      get{
        try{
          return obj.GetRequestHeaders();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string RequestURI{
      get{
        try{
          return obj.GetRequestUri();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    [DefaultValue("")]
    public string SubProtocols{
      get{
        try{
          return obj.GetSubProtocols();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    /// <summary>
    /// The value is passed through unchanged; any range rule is left to the wrapped connection.
    /// </summary>
    [DefaultValue(0)]
    public int Timeout{
      get{
        try{
          return obj.GetTimeout();
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
      set{
        try{
          obj.SetTimeout(value);
        }catch(TlsHandshake.MailException _e){
          throw new IPWorksException(_e);
        }
      }
    }

    #endregion


    #region Public Methods

    /// <summary>Disposes the object and frees resources.</summary>
    public void Dispose() {
      // Disposes the wrapped connection when one is present, then clears the field so a second
      // Dispose call skips the cast and does nothing.
      if (obj != null && obj != null) {
        ((IDisposable)(object) (obj)).Dispose();
      }
      obj = null;
    }

    /// <summary>
    /// Wraps whatever the wrapped connection's own Clone returns in a new WSConnection, so the two
    /// wrappers never share the same field.
    /// </summary>
    public Object Clone() {
      return new WSConnection((TlsHandshake.NativeConnection)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Delegates only when the wrapped object implements IDescriptor; otherwise an empty array is
      // returned rather than null.
      if ((object)(obj) is TlsHandshake.IDescriptor) return ((TlsHandshake.IDescriptor)(object)(obj)).GetDescriptiveProps();
      else return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Short-circuit evaluation means GetShouldSerialize is called only on a wrapped object that
      // implements IDescriptor; any other object yields false.
      return (((object)(obj) is TlsHandshake.IDescriptor) && ((TlsHandshake.IDescriptor)(object)(obj)).GetShouldSerialize());
    }

    #endregion
  }
}
