/*
 * Exposes one client connection of the pipe server as a component-friendly object that forwards
 * each property and method to a wrapped ServerConnection. The wrapper keeps no state of its own,
 * so reads always reflect the live connection. Text properties convert to and from terminator
 * bytes using that connection's current charset. Clone and Dispose act on the wrapped connection,
 * and the descriptive-source members pass through to it when it supports them.
 */
using System;
using System.ComponentModel;
using AeadCipher;
using Transport.Streams;

namespace nsoftware.RalsaZa {

  /// <summary>
  /// Per-client view over one ServerConnection. Members rethrow ServiceException as
  /// RalsaZaException. After Dispose, obj is null and any member throws NullReferenceException.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class PipeConnection : System.ICloneable, System.IDisposable, IDescriptiveSource {
    /// <summary>
    /// The only field: every setting, counter and lifetime concern belongs to this connection, and
    /// Dispose clears it.
    /// </summary>
    private ServerConnection obj;

    /// <summary>
    /// Only code inside the assembly can create a wrapper, always around an existing
    /// ServerConnection; a null argument is accepted here and fails at the first member use.
    /// </summary>
    internal PipeConnection(ServerConnection obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Returns the same reference held in obj, not a copy, so assembly code can work directly on
    /// the underlying connection.
    /// </summary>
    internal ServerConnection Unwrap() { return obj; }


    [DefaultValue(true)]
    public bool AcceptData {
      get {
        try {
          // Read-only here; the value is whatever the connection reports for IsReadingEnabled.
          return obj.IsReadingEnabled();
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int BytesSent {
      get {
        try {
          // Comes from GetTransferredCount on the connection; nothing is counted in this class.
          return obj.GetTransferredCount();
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
    }

    [DefaultValue(false)]
    public bool Connected {
      get {
        try {
          return obj.IsConnected();
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
      // Setting Connected goes through SetConnected, so it does not open the link itself; false
      // calls Disconnect on a connected pipe.
      set {
        try {
          obj.SetConnected(value);
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
    }

    [DefaultValue("")]
    public string ConnectionId {
      get {
        try {
          return obj.GetConnectionId();
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
    }

    public byte[] EOLB
    {
      get {
        try {
          // Returns the array from GetTerminator as is; no copy is made on this side.
          return obj.GetTerminator();
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
      set {
        try {
          // Copying the caller's array means later edits to that array do not change the stored
          // terminator; null is passed through uncopied.
          obj.SetTerminator(value != null ? (byte[])value.Clone() : null);
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
    }

    public string EOL
    {
      get {
        try {
          // The same terminator bytes can read as a different string if the connection's charset
          // changes, because decoding happens on every read.
          return TextCodec.Decode(obj.GetTerminator(), obj.GetCharset());
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
      set {
        try {
          // Encoding uses the charset in effect at the moment of the set; a later charset change
          // does not re-encode the stored bytes.
          obj.SetTerminator(TextCodec.Encode(value, obj.GetCharset()));
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
    }

    public void SetEOL(byte[] EOL, int offset, int length) {
      try {
        // Buffer, offset and length go to SetTerminatorRange unchanged; unlike the EOLB setter,
        // nothing is copied or range-checked here.
        obj.SetTerminatorRange(EOL, offset, length);
      }catch (ServiceException e) {
        throw new RalsaZaException(e);
      }
    }

    [DefaultValue(2048)]
    public int MaxLineLength {
      get {
        try {
          return obj.GetMaxLineLength();
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
      set {
        try {
          obj.SetMaxLineLength(value);
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
    }

    [DefaultValue(false)]
    public bool SingleLineMode {
      get {
        try {
          return obj.IsLineMode();
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
      set {
        try {
          obj.SetLineMode(value);
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
    }

    [DefaultValue(0)]
    public int Timeout {
      get {
        try {
          return obj.GetTimeout();
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
      set {
        try {
          obj.SetTimeout(value);
        }catch (ServiceException e) {
          throw new RalsaZaException(e);
        }
      }
    }

    public void Dispose() {
      // A second Dispose call finds obj already null and skips the inner Dispose.
      if (obj != null) {
        ((System.IDisposable)obj).Dispose();
      }
      obj = null;
    }

    public object Clone() {
      // The new wrapper holds whatever ServerConnection.Clone returns, so what is shared or copied
      // is decided by that method.
      return new PipeConnection((ServerConnection)obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps()
    {
      // The cast through object lets the type test compile whatever ServerConnection's static type
      // is; when the test fails, an empty array is returned.
      if ((object)obj is IDescriptiveSource) {
        return ((IDescriptiveSource)(object)obj).GetDescriptiveProps();
      }
      return new string[]{};
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      // Reports false when the connection does not implement IDescriptiveSource.
      if ((object)obj is IDescriptiveSource) {
        return ((IDescriptiveSource)(object)obj).GetShouldSerialize();
      }
      return false;
    }

  }

}
