/*
 * Holds a field-by-field copy of an AdapterInfo record as plain public fields, and passes a
 * static-or-DHCP choice for that adapter, by name, to Manager.SetIP. The constructor is the only
 * way to build one, so every instance starts from an AdapterInfo.
 */
using System;
using System.ComponentModel;

using nsoftware.Sys.Internal.Public;

namespace ipw240P
{
  internal sealed class AdapterInfoConfig
  {
    public int ComboIndex = 0;
    public string AdapterName = "";
    public string Description = "";
    public string PhysicalAddress = "";
    public int Index = 0;
    public string AdapterType = "";
    public bool DhcpEnabled = false;
    public string IpAddress = "";
    public string IpV6Address = "";
    public string IpV6LinkLocalAddress = "";
    public string SubnetMask = "";
    public string OtherIPAddresses = "";
    public string Gateways = "";
    public string DhcpServers = "";
    public string DnsServers = "";
    public bool UsesWINS = false;
    public string PrimaryWINSServer = "";
    public string SecondaryWINSServer = "";
    /// <summary>
    /// The default is a fixed DateTime tick count formatted with the current culture, so its text
    /// varies by locale; the constructor always overwrites it.
    /// </summary>
    public string LeaseObtained = new DateTime(621355968000000000).ToString();
    public string LeaseExpires = new DateTime(621355968000000000).ToString();
    public int ZoneId = 0;
    public string DadState = "";
    public string IpV6DadState = "";
    public string OtherDadStates = "";
    public string OperStatus = "";

    public AdapterInfoConfig(AdapterInfo info)
    {
      OperStatus = info.OperStatus;
      AdapterName = info.AdapterName;
      ComboIndex = info.ComboIndex;
      AdapterType = info.AdapterType;
      Description = info.Description;
      PhysicalAddress = info.PhysicalAddress;
      Index = info.Index;
      DhcpEnabled = info.DhcpEnabled;
      IpAddress = info.IpAddress;
      IpV6Address = info.IpV6Address;
      IpV6LinkLocalAddress = info.IpV6LinkLocalAddress;
      SubnetMask = info.SubnetMask;
      OtherIPAddresses = info.OtherIPAddresses;
      Gateways = info.Gateways;
      DhcpServers = info.DhcpServers;
      DnsServers = info.DnsServers;
      UsesWINS = info.UsesWINS;
      // WINS server fields are copied only when WINS is in use; otherwise they keep their
      // empty-string defaults.
      if (info.UsesWINS)
      {
        PrimaryWINSServer = info.PrimaryWINSServer;
        SecondaryWINSServer = info.SecondaryWINSServer;
      }
      LeaseObtained = info.LeaseObtained;
      LeaseExpires = info.LeaseExpires;
      ZoneId = info.ZoneId;
      DadState = info.DadState;
      IpV6DadState = info.IpV6DadState;
      OtherDadStates = info.OtherDadStates;
    }

    /// <summary>
    /// Only AdapterName and the flag reach Manager.SetIP, true here and false in SetDHCPIP; none of
    /// the address fields held here are passed.
    /// </summary>
    public void SetStaticIP()
    {
      Manager.SetIP(AdapterName, true);
    }

    public void SetDHCPIP()
    {
      Manager.SetIP(AdapterName, false);
    }
  }
}
