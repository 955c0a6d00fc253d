/*
 * Wraps a core SshSettings object behind public properties, each of which calls one getter or
 * setter on it and turns any SecureBlackboxErrorBase raised there into a SecureBlackboxException.
 * Several properties pass through to core members with other names: ForwardAuthAgent uses the
 * extended-logging pair, TrustAllKeys the legacy-algorithms pair, UseAuthAgent the verbose-output
 * pair, HandshakeTimeout the session timeout and Versions the option flags. The GSS properties use
 * the reserved text members and the reserved flag. The wrapper either creates its own core object
 * or shares one passed in internally. Dispose releases that object, and Clone wraps the copy
 * returned by CloneObject.
 */
using System;
using Core;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// ICloneable and IDisposable are served by the core object's CloneObject and Dispose, and
  /// IDesignerProperties by forwarding to the core object when it supports that interface.
  /// </summary>
  public class SSHSettings : System.ICloneable, IDisposable, IDesignerProperties {
    /// <summary>
    /// Shared by every member and set only by the constructors and by Dispose, which nulls it;
    /// after that, any property access or Clone throws NullReferenceException.
    /// </summary>
    private SshSettings obj;

    /// <summary>
    /// Creates and owns a fresh core settings object, so starting values are whatever SshSettings
    /// begins with; the DefaultValue attributes below are read only by designers and serializers
    /// and do not set anything.
    /// </summary>
    public SSHSettings () {
      this.obj = new SshSettings();
    }

    /// <summary>
    /// Wraps an existing core object without copying, so changes made through this wrapper are
    /// visible to any other holder of obj, and disposing the wrapper disposes that shared object.
    /// </summary>
    internal SSHSettings(SshSettings obj) {
       this.obj = obj;
    }

    /// <summary>
    /// Returns the same core instance, not a copy, so internal callers act directly on this
    /// wrapper's state.
    /// </summary>
    internal SshSettings Unwrap() {
       return this.obj;
    }


    [DefaultValue(true)]
    public bool AutoAdjustCiphers {
      get {
        // Every accessor follows this pattern: only SecureBlackboxErrorBase is caught and rethrown
        // as a SecureBlackboxException built from it, while other exceptions, such as a
        // NullReferenceException after Dispose, pass through unchanged.
        try {
          return this.obj.GetAutoAdjustCiphers();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetAutoAdjustCiphers(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(SecureTransportPredefinedConfigurations.stpcDefault)]
    public SecureTransportPredefinedConfigurations BaseConfiguration {
      get {
        try {
          // The core stores the configuration as an int code; C# enum casts do no range check, so
          // an unlisted code comes back as an unnamed enum value instead of failing here.
          return (SecureTransportPredefinedConfigurations)this.obj.GetBaseConfigurationCode();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // The enum is sent as its underlying int, so any value cast to the enum type, named or
          // not, reaches SetBaseConfigurationCode.
          this.obj.SetBaseConfigurationCode((int)value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string CompressionAlgorithms {
      get {
        try {
          // Algorithm lists travel as text in both directions; this wrapper does no parsing, so
          // checking the format is left to SshSettings.
          return this.obj.GetCompressionAlgorithmsText();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetCompressionAlgorithmsText(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(6)]
    public int CompressionLevel {
      get {
        try {
          return this.obj.GetCompressionLevel();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // Passed through unchanged; this class applies no range check, so only
          // SetCompressionLevel decides which levels are accepted.
          this.obj.SetCompressionLevel(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(2048000)]
    public int DefaultWindowSize {
      get {
        try {
          return this.obj.GetDefaultWindowSize();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetDefaultWindowSize(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string EncryptionAlgorithms {
      get {
        try {
          return this.obj.GetEncryptionAlgorithmsText();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetEncryptionAlgorithmsText(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool ForceCompression {
      get {
        try {
          return this.obj.GetForceCompression();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetForceCompression(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool ForwardAuthAgent {
      get {
        try {
          // Both accessors of this property use the core extended-logging flag, so reading it
          // returns what SetExtendedLogging last stored.
          return this.obj.GetExtendedLogging();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetExtendedLogging(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string GSSAuthTypes {
      get {
        try {
          // The GSS text properties map in declaration order to ReservedTextA through
          // ReservedTextE, starting with GSSAuthTypes on A and ending with GSSProtocols on E,
          // while GSSDelegateCreds uses ReservedFlag.
          return this.obj.GetReservedTextA();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetReservedTextA(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool GSSDelegateCreds {
      get {
        try {
          return this.obj.GetReservedFlag();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetReservedFlag(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string GSSHostname {
      get {
        try {
          return this.obj.GetReservedTextB();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetReservedTextB(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string GSSLib {
      get {
        try {
          return this.obj.GetReservedTextC();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetReservedTextC(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string GSSMechanisms {
      get {
        try {
          return this.obj.GetReservedTextD();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetReservedTextD(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string GSSProtocols {
      get {
        try {
          return this.obj.GetReservedTextE();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetReservedTextE(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(45)]
    public int HandshakeTimeout {
      get {
        try {
          // Both accessors use the core session timeout; the attribute gives 45 as the designer
          // default.
          return this.obj.GetSessionTimeout();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetSessionTimeout(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string KexAlgorithms {
      get {
        try {
          return this.obj.GetKexAlgorithmsText();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetKexAlgorithmsText(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string MacAlgorithms {
      get {
        try {
          return this.obj.GetMacAlgorithmsText();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetMacAlgorithmsText(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(262144)]
    public int MaxSSHPacketSize {
      get {
        try {
          // Like the window sizes, the packet size is an int handed straight to the core with no
          // bounds check in this class.
          return this.obj.GetMaxSSHPacketSize();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetMaxSSHPacketSize(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(2048)]
    public int MinWindowSize {
      get {
        try {
          return this.obj.GetMinWindowSize();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetMinWindowSize(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool ObfuscateHandshake {
      get {
        try {
          return this.obj.GetObfuscateHandshake();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetObfuscateHandshake(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string ObfuscationPassword {
      get {
        try {
          return this.obj.GetObfuscationPassword();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetObfuscationPassword(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string PublicKeyAlgorithms {
      get {
        try {
          return this.obj.GetPublicKeyAlgorithmsText();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetPublicKeyAlgorithmsText(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool RequestPasswordChange {
      get {
        try {
          return this.obj.GetRequestPasswordChange();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetRequestPasswordChange(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("SecureBlackbox")]
    public string SoftwareName {
      get {
        try {
          return this.obj.GetSoftwareName();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetSoftwareName(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool TrustAllKeys {
      get {
        try {
          // Both accessors use the core legacy-algorithms flag.
          return this.obj.GetLegacyAlgorithmsEnabled();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetLegacyAlgorithmsEnabled(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool UseAuthAgent {
      get {
        try {
          // Both accessors use the core verbose-output flag.
          return this.obj.GetVerboseOutput();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetVerboseOutput(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(1)]
    public int Versions {
      get {
        try {
          // Backed by the core option flags as a raw int; the designer default is 1.
          return this.obj.GetOptionFlags();
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetOptionFlags(value);
        } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// A second call finds obj already null, skips the core Dispose and only clears the field
    /// again.
    /// </summary>
    public void Dispose() {
      if (this.obj != null) {
        if (this.obj != null)
          ((IDisposable)this.obj).Dispose();
      }

      this.obj = null;
    }

    /// <summary>
    /// Wraps whatever CloneObject returns through the internal constructor; the cast throws
    /// InvalidCastException if that object is not an SshSettings, and calling Clone after Dispose
    /// throws NullReferenceException.
    /// </summary>
    public object Clone() {
      return new SSHSettings((SshSettings)(this.obj.CloneObject()));
    }


    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // When the core object does not implement IDesignerProperties, or obj is null after Dispose,
      // the check fails and an empty array is returned.
      if ((object)this.obj is IDesignerProperties)
        return ((IDesignerProperties)(object)this.obj).GetDescriptiveProps();
      return new string[0];
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // The && short-circuits to false when the core object lacks IDesignerProperties or has been
      // disposed; otherwise the core object's own answer is returned.
      return (object)this.obj is IDesignerProperties && ((IDesignerProperties)(object)this.obj).GetShouldSerialize();
    }
  }
}
