/*
 * Holds socket and DNS settings in two layers. SocketSettings is the public face: each property
 * forwards to a SocketSettingsStore and turns the store's Core.SecureBlackboxErrorBase into
 * SecureBlackboxException. The store keeps every value in a public field, sets defaults in its
 * constructor through ResetDefaults, and copies all its fields in CopyFrom. DNS servers are held
 * as one string, and two store methods convert between that string and a TElStringList: one splits
 * on semicolons or commas, the other joins with semicolons. The DefaultValue attributes on the
 * Int32, String and Boolean properties match what ResetDefaults assigns.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class SocketSettings : ICloneable, IDisposable, Core.IDesignerProperties{
    /// <summary>
    /// The wrapped store, which is null after Dispose. From then on, any property access throws
    /// NullReferenceException, which the catch blocks do not intercept.
    /// </summary>
    private Core.SocketSettingsStore obj;
    public SocketSettings() {
      this.obj = new Core.SocketSettingsStore();
    }
    /// <summary>
    /// Keeps the given store rather than copying it, so changes made through this wrapper are seen
    /// by every other holder of that store.
    /// </summary>
    internal SocketSettings(Core.SocketSettingsStore obj) {
      this.obj = obj;
    }
    internal Core.SocketSettingsStore Unwrap() {
      return obj;
    }

            [DefaultValue(DNSResolveModes.dmAuto)]
public DNSResolveModes DNSMode {
// The store keeps an int, and both directions cast without a range check, so an int that matches
// no DNSResolveModes member comes back as that raw value.
get {
          // Only Core.SecureBlackboxErrorBase is translated; any other exception propagates
          // unchanged. Every property below follows this pattern.
          try {
            return (DNSResolveModes)obj.GetDNSMode();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetDNSMode((int)value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            /// <summary>
            /// Starts at 0, as set by ResetDefaults. The store accepts any int, negative values
            /// included.
            /// </summary>
            [DefaultValue(0)]
public Int32 DNSPort {
get {
          try {
            return obj.GetDNSPort();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetDNSPort(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            [DefaultValue(0)]
public Int32 DNSQueryTimeout {
get {
          try {
            return obj.GetDNSQueryTimeout();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetDNSQueryTimeout(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            /// <summary>
            /// One string for all servers. SetDNSServerListExternal treats both ';' and ',' as
            /// separators when it splits it.
            /// </summary>
            [DefaultValue("")]
public String DNSServers {
get {
          try {
            return obj.GetDNSServers();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetDNSServers(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            /// <summary>
            /// The timeouts and speed limits are stored exactly as given. No getter or setter in
            /// the store checks them.
            /// </summary>
            [DefaultValue(0)]
public Int32 DNSTotalTimeout {
get {
          try {
            return obj.GetDNSTotalTimeout();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetDNSTotalTimeout(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            [DefaultValue(0)]
public Int32 IncomingSpeedLimit {
get {
          try {
            return obj.GetIncomingSpeedLimit();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetIncomingSpeedLimit(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            [DefaultValue("")]
public String LocalAddress {
get {
          try {
            return obj.GetLocalAddress();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetLocalAddress(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            [DefaultValue(0)]
public Int32 LocalPort {
get {
          try {
            return obj.GetLocalPort();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetLocalPort(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            [DefaultValue(0)]
public Int32 OutgoingSpeedLimit {
get {
          try {
            return obj.GetOutgoingSpeedLimit();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetOutgoingSpeedLimit(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            /// <summary>
            /// 60000 matches the 60 * 1000 that ResetDefaults assigns.
            /// </summary>
            [DefaultValue(60000)]
public Int32 Timeout {
get {
          try {
            return obj.GetTimeout();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetTimeout(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

            [DefaultValue(false)]
public Boolean UseIPv6 {
get {
          try {
            return obj.GetUseIPv6();
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
set {
          try {
            obj.SetUseIPv6(value);
          }catch(Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); }
        }
    }

    /// <summary>
    /// Disposes the store and then drops the reference, so a second Dispose call does nothing.
    /// </summary>
    public void Dispose() {
      if (this.obj != null) {
        if (this.obj != null) {
          ((IDisposable)this.obj).Dispose();
        }
      }
      this.obj = null;
    }

    /// <summary>
    /// Wraps the store's CloneObject result in a new SocketSettings. Calling it after Dispose
    /// throws NullReferenceException.
    /// </summary>
    public object Clone() {
      return new SocketSettings((Core.SocketSettingsStore)this.obj.CloneObject());
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Falls back to an empty array when the store does not implement IDesignerProperties.
      if (obj is Core.IDesignerProperties) {
        return ((Core.IDesignerProperties)obj).GetDescriptiveProps();
      }
      return new String[0];
    }
    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns false in the same fallback case.
      return (obj is Core.IDesignerProperties) ? ((Core.IDesignerProperties)obj).GetShouldSerialize() : false;
    }
  }
}
namespace Core {
  [ParamInfo("SocketSettings", 2400, "")]
  public class SocketSettingsStore : CloneableItem {
    public int TimeoutValue;

    public string LocalAddressValue;

    public int LocalPortValue;

    public int IncomingSpeedLimitValue;

    public int OutgoingSpeedLimitValue;

    public bool UseIPv6Value;

    public int DNSPortValue;

    public string DNSServersValue;

    public int DNSQueryTimeoutValue;

    public int DNSTotalTimeoutValue;

    public int DNSModeValue;

    /// <summary>
    /// Each Get/Set pair reads or writes its matching field without checks. The C# properties at
    /// the end of the class route through these pairs.
    /// </summary>
    public int GetTimeout() {
      int result = this.TimeoutValue;
      return result;
    }

    public void SetTimeout(int value) {
      this.TimeoutValue = value;
    }

    public string GetLocalAddress() {
      string result = this.LocalAddressValue;
      return result;
    }

    public void SetLocalAddress(string value) {
      this.LocalAddressValue = value;
    }

    public int GetLocalPort() {
      int result = this.LocalPortValue;
      return result;
    }

    public void SetLocalPort(int value) {
      this.LocalPortValue = value;
    }

    public int GetIncomingSpeedLimit() {
      int result = this.IncomingSpeedLimitValue;
      return result;
    }

    public void SetIncomingSpeedLimit(int value) {
      this.IncomingSpeedLimitValue = value;
    }

    public int GetOutgoingSpeedLimit() {
      int result = this.OutgoingSpeedLimitValue;
      return result;
    }

    public void SetOutgoingSpeedLimit(int value) {
      this.OutgoingSpeedLimitValue = value;
    }

    public bool GetUseIPv6() {
      bool result = this.UseIPv6Value;
      return result;
    }

    public void SetUseIPv6(bool value) {
      this.UseIPv6Value = value;
    }

    public int GetDNSPort() {
      int result = this.DNSPortValue;
      return result;
    }

    public void SetDNSPort(int value) {
      this.DNSPortValue = value;
    }

    public string GetDNSServers() {
      string result = this.DNSServersValue;
      return result;
    }

    public void SetDNSServers(string value) {
      this.DNSServersValue = value;
    }

    public int GetDNSQueryTimeout() {
      int result = this.DNSQueryTimeoutValue;
      return result;
    }

    public void SetDNSQueryTimeout(int value) {
      this.DNSQueryTimeoutValue = value;
    }

    public int GetDNSTotalTimeout() {
      int result = this.DNSTotalTimeoutValue;
      return result;
    }

    public void SetDNSTotalTimeout(int value) {
      this.DNSTotalTimeoutValue = value;
    }

    public int GetDNSMode() {
      int result = this.DNSModeValue;
      return result;
    }

    public void SetDNSMode([Label("DNSMode")]int value) {
      this.DNSModeValue = value;
    }

    /// <summary>
    /// Returns a new store, which its constructor has already reset to defaults.
    /// </summary>
    public override CloneableItem NewInstance() {
      CloneableItem result = new SocketSettingsStore();
      return result;
    }

    /// <summary>
    /// Timeout becomes 60000 (60 * 1000 milliseconds), both strings become empty, UseIPv6 becomes
    /// false and every other number becomes 0. The constructor calls this, so every new store
    /// starts from these values.
    /// </summary>
    public void ResetDefaults() {
      this.TimeoutValue = 60 * 1000;
      this.LocalAddressValue = "";
      this.LocalPortValue = 0;
      this.IncomingSpeedLimitValue = 0;
      this.OutgoingSpeedLimitValue = 0;
      this.UseIPv6Value = false;
      this.DNSPortValue = 0;
      this.DNSServersValue = "";
      this.DNSQueryTimeoutValue = 0;
      this.DNSTotalTimeoutValue = 0;
      this.DNSModeValue = 0;
    }

    /// <summary>
    /// Calls ThrowInvalidObjectType for any other type, then lets the base copy its own state
    /// before the eleven fields are copied. The strings are shared references, which is harmless
    /// because strings are immutable.
    /// </summary>
    public override void CopyFrom(CloneableItem source) {
      if (!(source is SocketSettingsStore)) {
        ValueUtilities.ThrowInvalidObjectType();
      }

      base.CopyFrom(source);
      this.TimeoutValue = (source as SocketSettingsStore).TimeoutValue;
      this.LocalAddressValue = (source as SocketSettingsStore).LocalAddressValue;
      this.LocalPortValue = (source as SocketSettingsStore).LocalPortValue;
      this.IncomingSpeedLimitValue = (source as SocketSettingsStore).IncomingSpeedLimitValue;
      this.OutgoingSpeedLimitValue = (source as SocketSettingsStore).OutgoingSpeedLimitValue;
      this.UseIPv6Value = (source as SocketSettingsStore).UseIPv6Value;
      this.DNSPortValue = (source as SocketSettingsStore).DNSPortValue;
      this.DNSServersValue = (source as SocketSettingsStore).DNSServersValue;
      this.DNSQueryTimeoutValue = (source as SocketSettingsStore).DNSQueryTimeoutValue;
      this.DNSTotalTimeoutValue = (source as SocketSettingsStore).DNSTotalTimeoutValue;
      this.DNSModeValue = (source as SocketSettingsStore).DNSModeValue;
    }

    public SocketSettingsStore() {
      // Applies the defaults, so no field is left at the CLR default of null for the strings.
      SocketSettingsStore settings = this;
      settings.ResetDefaults();
    }

    public override void DisposeManaged() {
      base.DisposeManaged();
    }

    /// <summary>
    /// Despite its name, this fills Servers from DNSServersValue, replacing whatever the list held.
    /// </summary>
    public void SetDNSServerList(SBStringList.TElStringList Servers) {
      SetDNSServerListExternal(Servers, this.DNSModeValue, this.DNSServersValue);
    }

    /// <summary>
    /// Despite its name, this rebuilds DNSServersValue from Servers, joining entries with ';'.
    /// ["ns1","ns2","ns3"] gives "ns1;ns2;ns3", a single entry is copied as is, and an empty list
    /// gives "".
    /// </summary>
    public void GetDNSServerList(SBStringList.TElStringList Servers) {
      if (Servers.Count > 0) {
        this.DNSServersValue = Servers[0];

        int i;
        int lastIndex = Servers.Count - 1;
        i = 1;
        // lastIndex is raised to Count so the do-while runs for i = 1 .. Count-1. With Count 3 it
        // appends items 1 and 2 and stops at i == 3. The guard skips the loop when there is only
        // one entry.
        if (i <= lastIndex) {
          lastIndex++;

          do {
            this.DNSServersValue += ';' + Servers[i];
            i++;
          } while (i != lastIndex);
        }
      } else {
        this.DNSServersValue = "";
      }
    }

    /// <summary>
    /// Clears Servers first, so the list ends up empty when the string yields no parts.
    /// </summary>
    public static void SetDNSServerListExternal(SBStringList.TElStringList Servers, int DNSMode, string DNSServerString) {
      Servers.Clear();
      int i;
      // Commas are replaced by semicolons before splitting, so "ns1,ns2;ns3" is split as
      // "ns1;ns2;ns3". The whole string, and later each part, passes through TrimOrEmpty.
      string normalized = ValueUtilities.TrimOrEmpty(SBStrUtils.__Global.StringReplace(DNSServerString, new string(',', 1), new string(';', 1)));
      string[] parts = SBStrUtils.__Global.StringSplit(normalized, ';', true);
      // A null result from StringSplit leaves Servers empty after the Clear above.
      if (parts != null) {
        for (i = 0; i < parts.Length; i++) {
          Servers.Add(ValueUtilities.TrimOrEmpty(parts[i]));
        }
      }
    }

    /// <summary>
    /// These properties expose the same fields as C# properties by calling the Get/Set pairs, so
    /// both access styles stay in step.
    /// </summary>
    public int Timeout {
      get {
        SocketSettingsStore settings = this;
        return settings.GetTimeout();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetTimeout(value);
      }
    }

    public string LocalAddress {
      get {
        SocketSettingsStore settings = this;
        return settings.GetLocalAddress();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetLocalAddress(value);
      }
    }

    public int LocalPort {
      get {
        SocketSettingsStore settings = this;
        return settings.GetLocalPort();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetLocalPort(value);
      }
    }

    public int IncomingSpeedLimit {
      get {
        SocketSettingsStore settings = this;
        return settings.GetIncomingSpeedLimit();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetIncomingSpeedLimit(value);
      }
    }

    public int OutgoingSpeedLimit {
      get {
        SocketSettingsStore settings = this;
        return settings.GetOutgoingSpeedLimit();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetOutgoingSpeedLimit(value);
      }
    }

    public bool UseIPv6 {
      get {
        SocketSettingsStore settings = this;
        return settings.GetUseIPv6();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetUseIPv6(value);
      }
    }

    public int DNSPort {
      get {
        SocketSettingsStore settings = this;
        return settings.GetDNSPort();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetDNSPort(value);
      }
    }

    public string DNSServers {
      get {
        SocketSettingsStore settings = this;
        return settings.GetDNSServers();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetDNSServers(value);
      }
    }

    public int DNSQueryTimeout {
      get {
        SocketSettingsStore settings = this;
        return settings.GetDNSQueryTimeout();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetDNSQueryTimeout(value);
      }
    }

    public int DNSTotalTimeout {
      get {
        SocketSettingsStore settings = this;
        return settings.GetDNSTotalTimeout();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetDNSTotalTimeout(value);
      }
    }

    /// <summary>
    /// The Label attribute here, "DNSModeEnum", differs from the "DNSMode" label on SetDNSMode's
    /// parameter.
    /// </summary>
    [Label("DNSModeEnum")]
    public int DNSMode {
      get {
        SocketSettingsStore settings = this;
        return settings.GetDNSMode();
      }
      set {
        SocketSettingsStore settings = this;
        settings.SetDNSMode(value);
      }
    }
  }
}
