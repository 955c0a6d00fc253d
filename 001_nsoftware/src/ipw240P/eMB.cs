/*
 * Adds multicast settings (loopback, send and receive interfaces, group membership and time to
 * live) to a socket reached through xmi and guarded by the xtx lock. The setters b, w and rr store
 * the value and, when a socket exists, push it into the matching socket option; failures to set an
 * option become an euS with code 700. Getters read the option back when they can and otherwise
 * return the stored field. The xlu flag chooses IPv6 or IPv4 option levels throughout. Received
 * datagrams and errors are forwarded to the owning Mcx, if one was given.
 */
namespace ipw240P {
  using System;
  using System.ComponentModel;
  using System.Net;
  using System.Net.Sockets;
  using System.Security.Cryptography.X509Certificates;

  internal sealed class eMB : eMN {
    // Private fields
    private bool loopback = false;  // Loopback
    private string receiveInterface = ""; // ReceiveInterface
    private string sendInterface = ""; // SendInterface
    private string membership = ""; // Receive Membership
    /// <summary>
    /// Stays null when the constructor's argument is not an Mcx, and then both event methods below
    /// do nothing.
    /// </summary>
    private Mcx container = null; // container

    // constructor
    internal eMB(object container, object iphelperocx) : base(iphelperocx) {
      if (container is Mcx) {
        this.container = (Mcx)container;
      }

      Wp(10);
    }

    internal bool V() {
      lock (xtx) {
        if (xmi != null) { 
          // Read errors are swallowed, so the last stored value is returned instead.
          try { loopback = (bool)xmi.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.MulticastLoopback); }
          catch { }
        }
        return loopback;
      }
    }

    internal void b(bool newVal) {
      lock (xtx) {
        // The field keeps the new value even when no socket exists or setting the option fails.
        loopback = newVal;
        if (xmi != null) { 
          try { xmi.SetSocketOption(xlu ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, newVal); }
          catch (Exception e) { 
            string m = "Could not set Loopback: " + euS.R(e);
            throw new euS(700, m);
          }
        }
      }
    }

    protected override string xL() {
      return "";
    }

    protected override void xr() {
      try { w(this.sendInterface); } catch { }
      base.xr();
    }

    internal void J(string newVal) {
      lock (xtx) {
        // Only stored here; it is resolved to a local address when V(string) changes a membership.
        receiveInterface = newVal;
      }
    }

    internal string X() {
      lock (xtx) {
        return receiveInterface;
      }
    }

    internal void w(string newVal) {
      lock (xtx) {
        sendInterface = newVal;
        if (xmi != null) { 
          try { 
            // For IPv6 an empty interface is replaced by "0" before resolution; the first resolved
            // address is passed to eaN.R to build the option bytes.
            if (xlu) { newVal = (newVal.Length == 0) ? "0" : newVal; }
            byte[] opt = eaN.R(Dns.Resolve(newVal).AddressList[0]);
            xmi.SetSocketOption(xlu ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface, opt);
          } catch (Exception e) { 
            string m = "Could not set SendInterface: " + euS.R(e);
            throw new euS(700, m);
          }
        }
      }
    }

    internal string k() {
      lock (xtx) {
        if (xmi != null) { 
          try { sendInterface = (string)xmi.GetSocketOption(xlu ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface); }
          catch { }
        }
        return sendInterface;
      }
    }

    internal void V(string newVal) {
      lock (xtx) {
        // A null or empty value clears the recorded membership without touching the socket.
        if (newVal == null || newVal.Length == 0) {
          membership = "";
          return;
        }
        if (xmi == null) throw new euS(109, "Control must be Active for this operation."); 
        int idx = 0;
        SocketOptionName option = SocketOptionName.AddMembership;
        if (newVal[0] == '+') { idx = 1; }
        else if (newVal[0] == '-') { idx = 1; option = SocketOptionName.DropMembership; }
        object opt = null;
        // The first resolved address of the matching family names the local interface: IPv6 uses
        // its ScopeId as the interface index, IPv4 uses it as LocalAddress. If none matches, the
        // option is sent without an interface.
        IPAddress[] locIPs = Dns.Resolve(receiveInterface).AddressList;
        IPAddress groupIP = IPAddress.Parse(newVal.Substring(idx));
        IPAddress locIP = null;
        SocketOptionLevel level;
        if (xlu) { // IPv6
          level = SocketOptionLevel.IPv6;
          foreach (IPAddress ip in locIPs) {
	    if (ip.AddressFamily == AddressFamily.InterNetworkV6) {
              locIP = ip;
              break;
            }
          }
          opt = new IPv6MulticastOption(groupIP);
          if (locIP != null) { ((IPv6MulticastOption)opt).InterfaceIndex = locIP.ScopeId; }
        }
        else { // IPv4
          level = SocketOptionLevel.IP;
          foreach (IPAddress ip in locIPs) {
	    if (ip.AddressFamily == AddressFamily.InterNetwork) {
              locIP = ip;
              break;
            }
          }
          opt = new MulticastOption(groupIP);
          if (locIP != null) { ((MulticastOption)opt).LocalAddress = locIP; }
        }
        try {
          // On failure the call is retried once with no local interface. If a join succeeds this
          // way, receiveInterface is cleared.
          try { xmi.SetSocketOption(level, option, opt); }
          catch {
            if (xlu) { // IPv6
              opt = new IPv6MulticastOption(groupIP);
            }
            else { // IPv4
              ((MulticastOption)opt).LocalAddress = null;
            };
            xmi.SetSocketOption(level, option, opt);
            if (option == SocketOptionName.AddMembership) {
              receiveInterface = "";
            }
          }
        }
        catch (Exception e) {
          string m = "Could not not modify Membership socket option: " + euS.R(e);
          throw new euS(700, m);
        }
        membership = newVal.Substring(idx);
      }
    }

    internal string q() {
      return membership;
    }

    internal override int xG() {
      if (xmi != null) { 
        try { xlx = (int)xmi.GetSocketOption(xlu ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive); }
        catch { }
      }
      return xlx;
    }

    internal override void rr(int newVal) {
      // A negative value stores 255 and leaves the socket unchanged. For example, rr(-1) sets xlx
      // to 255, while rr(32) stores 32 and also sets it on the socket.
      xlx = (newVal >= 0) ? newVal : 255;
      if (xmi != null && newVal >= 0) { 
        try { xmi.SetSocketOption(xlu ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, newVal); }
        catch (Exception e) {
          string m = "Could not set TimeToLive: " + euS.R(e);
          throw new euS(700, m);
        }
      }
    }

    protected override void xv() {
      base.xv();
      // The extra xx and eeu.Y steps run only when xma or xmb is nonzero, and only after base.xv.
      if (xma != 0 || xmb != 0) {
        this.xx();
        eeu.Y(null, xmi, xmm, ref xmc, xma, ref xmd, xmb);
      }
    }

    protected override void xH() {
      // Under the same condition eeu.h runs before base.xH, the reverse of the order in xv.
      if (xma != 0 || xmb != 0) {
        eeu.h(xmi, null, ref xmc, xma, ref xmd);
      }
      base.xH();
    }

    #region Events

    /// <summary>
    /// Passes the datagram, sender host and port to the container's FireDataIn.
    /// </summary>
    public override void Bv(byte[] aDatagram, string aHost, int aPort) {
      if (container != null) {
        container.FireDataIn(aDatagram, aHost, aPort);
      } 
    }

    public override void FireError(int ErrorCode, string Description) {
      if (container != null) {
      container.FireError(ErrorCode, Description);
      }
    }

    #endregion
  }
}
