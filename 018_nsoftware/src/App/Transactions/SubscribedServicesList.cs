/*
 * A response-only field that parses SubscribedServices XML into a list of ServiceSubscription
 * entries. It adds nothing to outgoing XML and always reports itself as non-empty.
 */
namespace App.Transactions
{
  using System;
  using App.Transactions;

  internal sealed class SubscribedServicesList : QbField
  {
    private NativeList services = new NativeList();

    internal SubscribedServicesList(object owner, string name, string xmlName, int addMode, int modMode, int queryMode) :
        base(owner, name, xmlName, addMode, modMode, queryMode)
    {
    }

    internal override string BuildXml()
    {
      return "";
    }

    internal override bool IsEmpty()
    {
      return false;
    }

    internal override string GetFormattedValue()
    {
      return "";
    }

    internal override void SetValue(string value)
    {
      // The list is replaced before parsing. If a NativeException occurs, the catch swallows it,
      // and entries added before the failure stay in the list.
      services = new NativeList();
      try
      {
        QbXmlRequest parser = new QbXmlRequest();
        parser.t(true);
        // The value is wrapped in a single root element so that several service elements parse as
        // one document.
        parser.Z((("<SubscribedServices>" + (value + "</SubscribedServices>"))));
        parser.he("/SubscribedServices");
        NativeList serviceElements = parser.W();
        int serviceIndex = 0;
        while ((serviceIndex < serviceElements.L()))
        {
          NativeList children = ((RequestMessage)(serviceElements.i(serviceIndex))).M();
          System.String name = "";
          System.String domain = "";
          System.String status = "";
          int childIndex = 0;
          // Child tags other than Name, Domain and ServiceStatus are ignored. A missing tag leaves
          // "" for that value, and a repeated tag keeps its last value.
          while ((childIndex < children.L()))
          {
            RequestMessage child = (RequestMessage)(children.i(childIndex));
            if (child.U().Equals("Name"))
            {
              name = child.L();
            }
            else
            {
              if (child.U().Equals("Domain"))
              {
                domain = child.L();
              }
              else
              {
                if (child.U().Equals("ServiceStatus"))
                {
                  status = child.L();
                }
              }
            }
            childIndex = (childIndex + 1);
          }
          // One entry is added for every service element, even one with none of the three known
          // children.
          services.Add(new ServiceSubscription(name, domain, status));
          serviceIndex = (serviceIndex + 1);
        }
      }
      catch (NativeException)
      {
      }
    }
    
    public NativeList Subscriptions()
    {
      return services;
    }
  }
}
