/*
 * Fetches company details with a single query and keeps the returned values in fields that are all
 * created with modes 2, 2, 0. Get opens a connection, joins the request header, the CompanyQueryRq
 * body from BuildCompanyQuery and the footer, sends them, and closes the connection. A non-empty
 * OwnerId adds an OwnerID element to the query. After parsing, OnParsed reads the OwnerID from the
 * first DataExtRet and, when one is present, looks up the FileID custom field.
 */
namespace App.Transactions
{
  using System;
  using App.Transactions;

  internal sealed class CompanyInfo : QbRequestBase
  {
    internal AddressBlock AddressBlock;
    
    internal AddressBlock ShipToAddressBlock;
    
    internal SubscribedServicesList SubscribedServices;

    internal override string ObjectName()
    {
      return "Company";
    }
    
    /// <summary>
    /// All four tag methods return empty strings, because BuildCompanyQuery writes the
    /// CompanyQueryRq element itself.
    /// </summary>
    internal override string GetOpenTag()
    {
      return "";
    }
    
    internal override string GetCloseTag()
    {
      return "";
    }
    
    internal override string QueryOpenTag()
    {
      return "";
    }
    
    internal override string QueryCloseTag()
    {
      return "";
    }
    
    protected internal override void ResetState()
    {

      // Nineteen slots, filled by appending from FieldCount 0; the final count is 19.
      Fields = new QbField[19];
      
      IsSampleCompany = new BoolField2(this, false, "IsSampleCompany", "IsSampleCompany", 2, 2, 0);
      
      CompanyName = new TextField(this, "", "CompanyName", "CompanyName", 2, 2, 0);
      
      LegalName = new TextField(this, "", "LegalName", "LegalCompanyName", 2, 2, 0);
      
      Address = new AddressBlock(this, "", "Address", "Address", 2, 2, 0);
      
      LegalAddress = new AddressBlock(this, "", "LegalAddress", "LegalAddress", 2, 2, 0);

      ShipToAddress = new AddressBlock(this, "", "ShipToAddress", "CompanyAddressForCustomer", 2, 2, 0);
      
      Phone = new TextField(this, "", "Phone", "Phone", 2, 2, 0);
      
      Fax = new TextField(this, "", "Fax", "Fax", 2, 2, 0);
      
      Email = new TextField(this, "", "Email", "Email", 2, 2, 0);
      
      Website = new TextField(this, "", "Website", "CompanyWebSite", 2, 2, 0);
      
      FirstMonthFiscalYear = new TextField(this, "", "FirstMonthFiscal", "FirstMonthFiscalYear", 2, 2, 0);
      
      FirstMonthIncomeTaxYear = new TextField(this, "", "FirstMonthTax", "FirstMonthIncomeTaxYear", 2, 2, 0);
      
      CompanyType = new TextField(this, "", "CompanyType", "CompanyType", 2, 2, 0);
      
      Ssn = new TextField(this, "", "SSN", "SSN", 2, 2, 0);
      
      Ein = new TextField(this, "", "EIN", "EIN", 2, 2, 0);
      
      TaxForm = new TextField(this, "", "TaxForm", "TaxForm", 2, 2, 0);
      
      AddressBlock = new AddressBlock(this, "", "AddressBlock", "AddressBlock", 2, 2, 0);
      
      ShipToAddressBlock = new AddressBlock(this, "", "ShipToAddressBlock", "CompanyAddressBlockForCustomer", 2, 2, 0);

      SubscribedServices = new SubscribedServicesList(this, "SubscribedServices", "SubscribedServices", 2, 2, 0);
      
      // Only the two block fields use the legacy format; the plain address fields keep the
      // default.
      ShipToAddressBlock.SetLegacyFormat(true);
      
      AddressBlock.SetLegacyFormat(true);

      FieldCount = 0;

      Fields[FieldCount++] = IsSampleCompany;
      
      Fields[FieldCount++] = CompanyName;
      
      Fields[FieldCount++] = LegalName;
      
      Fields[FieldCount++] = Address;
      
      Fields[FieldCount++] = LegalAddress;

      Fields[FieldCount++] = ShipToAddress;

      Fields[FieldCount++] = Phone;

      Fields[FieldCount++] = Fax;
      
      Fields[FieldCount++] = Email;
      
      Fields[FieldCount++] = Website;
      
      Fields[FieldCount++] = FirstMonthFiscalYear;
      
      Fields[FieldCount++] = FirstMonthIncomeTaxYear;
      
      Fields[FieldCount++] = CompanyType;
      
      Fields[FieldCount++] = Ein;
      
      Fields[FieldCount++] = Ssn;
      
      Fields[FieldCount++] = TaxForm;
      
      Fields[FieldCount++] = AddressBlock;
      
      Fields[FieldCount++] = ShipToAddressBlock;

      Fields[FieldCount++] = SubscribedServices;
    }

    internal TextField CompanyName = null;
    
    internal TextField LegalName = null;
    
    internal AddressBlock Address = null;
    
    internal AddressBlock LegalAddress = null;

    internal AddressBlock ShipToAddress = null;

    internal TextField Phone = null;
    
    internal TextField Fax = null;
    
    internal TextField Email = null;
    
    internal TextField Website = null;
    
    internal TextField FirstMonthFiscalYear = null;
    
    internal TextField FirstMonthIncomeTaxYear = null;
    
    internal TextField CompanyType = null;
    
    internal TextField Ein = null;
    
    internal TextField Ssn = null;
    
    internal TextField TaxForm = null;
    
    internal BoolField2 IsSampleCompany = null;
    
    /// <summary>
    /// An empty or null OwnerId means no OwnerID element is sent; OnParsed overwrites this value
    /// after every response.
    /// </summary>
    internal string OwnerId = "";
    
    /// <summary>
    /// Set only by OnParsed, and only when the response carried an OwnerID.
    /// </summary>
    internal string FileId = "";

    public CompanyInfo(object events, object owner) :
        base(owner)
    {
      if ((events is IDataReceiver))
      {
        Events = ((IDataReceiver)(events));
      }

      ResetState();
    }
    
    public void Get()
    {
      OpenConnection();
      // The value 3 is passed to both BuildRequestMessage and SendRequest, so the two calls must
      // be changed together.
      System.String header = BuildRequestMessage(3);
      System.String query = BuildCompanyQuery();
      AccountingConnection connection = ((AccountingConnection)(this));
      System.String request = (header + (query + connection.GetMessageFooter()));
      SendRequest(request, 3);
      CloseConnection();
    }
    
    public string GetCompanyName()
    {
      return CompanyName.GetText();
    }
    
    public string GetLegalName()
    {
      return LegalName.GetText();
    }
    
    public string AddressText()
    {
      return Address.GetAddressXml();
    }
    
    public string GetLegalAddress()
    {
      return LegalAddress.GetAddressXml();
    }

    public string GetShipToAddress()
    {
      return ShipToAddress.GetAddressXml();
    }

    public string GetPhone()
    {
      return Phone.GetText();
    }
    
    public string GetFax()
    {
      return Fax.GetText();
    }
    
    public string GetEmail()
    {
      return Email.GetText();
    }
    
    public string GetWebsite()
    {
      return Website.GetText();
    }
    
    public string GetFirstMonthFiscalYear()
    {
      return FirstMonthFiscalYear.GetText();
    }
    
    public string GetFirstMonthIncomeTaxYear()
    {
      return FirstMonthIncomeTaxYear.GetText();
    }
    
    public string CompanyTypeValue()
    {
      return CompanyType.GetText();
    }
    
    public string EinValue()
    {
      return Ein.GetText();
    }
    
    public string SsnValue()
    {
      return Ssn.GetText();
    }
    
    public string TaxFormValue()
    {
      return TaxForm.GetText();
    }
    
    public NativeList Subscriptions()
    {
      return SubscribedServices.Subscriptions();
    }
    
    public string FileIdValue()
    {
      return FileId;
    }
    
    public string OwnerIdValue()
    {
      return OwnerId;
    }
    
    public void SetOwnerId(string value)
    {
      OwnerId = value;
    }
    
    private string BuildCompanyQuery()
    {
      System.String dataExt = GetRequestXml();
      // When OwnerId is null or empty, a self-closing query is sent if R(dataExt) is 0 or less;
      // otherwise dataExt is wrapped in the element. When OwnerId is set, it is escaped with
      // SecurityElement.Escape and placed after dataExt, so "A&B" is sent as "A&amp;B".
      if (((((OwnerId != null) 
                  && ((OwnerId.Length == 0) == false)) 
                  == false)))
      {
        if ((R(dataExt) <= 0))
        {
          return "<CompanyQueryRq />";
        }
        else
        {
          return ("<CompanyQueryRq>" + (dataExt + "</CompanyQueryRq>"));
        }
      }
      else
      {
        return ("<CompanyQueryRq>" + (dataExt + ("<OwnerID>" + (System.Security.SecurityElement.Escape(OwnerId) + "</OwnerID></CompanyQueryRq>"))));
      }
    }

    protected internal override void OnParsed(QbXmlRequest response)
    {
      // Both values are cleared first, so an OwnerID or FileID from an earlier Get does not
      // outlive a response that lacks one.
      OwnerId = "";
      FileId = "";
      // OwnerId is taken from the response only when the hN test on the first DataExtRet's OwnerID
      // path is true.
      System.Boolean hasOwner = response.hN((("/[1]/DataExtRet/OwnerID")));
      if (hasOwner)
      {
        response.he((("/[1]/DataExtRet/OwnerID")));
        OwnerId = response.sB();
      }
      // FileId is looked up only when a non-empty OwnerId came back; otherwise it stays "".
      System.Boolean ownerMissing = (((OwnerId != null) 
                  && (OwnerId.Length > 0)) 
                  == false);
      if ((ownerMissing == false))
      {
        FileId = FindCustomFieldValue((("FileID")));
      }
    }
  }
}
