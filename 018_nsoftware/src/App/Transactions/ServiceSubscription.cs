/*
 * Holds the name, domain and status of one subscribed service and offers no setters after
 * construction. Clone makes a member-wise copy that shares the same string values.
 */
namespace App.Transactions
{
  using System;
  using App.Transactions;
  
  internal sealed class ServiceSubscription : System.ICloneable
  {
    
    public object Clone()
    {
      return this.MemberwiseClone();
    }
    
    public string Domain()
    {
      return domain;
    }
    
    public string ServiceStatus()
    {
      return status;
    }
    
    public string Name()
    {
      return name;
    }
    
    private string name = "";
    
    private string domain = "";
    
    private string status = "";
    
    /// <summary>
    /// The parameterless form leaves all three values as empty strings.
    /// </summary>
    public ServiceSubscription()
    {
      name = "";
      domain = "";
      status = "";
    }
    
    public ServiceSubscription(string serviceName, string serviceDomain, string serviceStatus)
    {
      name = serviceName;
      domain = serviceDomain;
      status = serviceStatus;
    }
  }
}
