namespace PaymentGateway {
  /// <summary>
  /// Level 2 purchase data (duty, freight, PO number, ship-from/to ZIP, tax amount, tax exemption) and special
  /// fields, written as a Level2Aggregate XML string the way Level3Transaction writes its aggregate.
  /// </summary>
  internal sealed partial class CustomerProfile : ITimeoutSettings {
    private readonly ComponentHost parent;
    private string dutyAmount = "", freightAmount = "", poNumber = "", shipFromZip = "", shipToZip = "", taxAmount = "";
    private int taxExempt;
    private bool escapeXml = true;
    private readonly LineItemList specialFields = new LineItemList();
    private readonly ValueEncoder writer = new ValueEncoder();

    public CustomerProfile(object parent, object syncRoot) : base(syncRoot) { this.parent = parent as ComponentHost; }

    public override void FireError(int errorCode, string description) {
      if (parent != null) parent.FireError(errorCode, description);
    }

    public string GetDutyAmount() { return dutyAmount; }
    public int SetDutyAmount(string value) { dutyAmount = value; return 0; }
    public string GetFreightAmount() { return freightAmount; }
    public int SetFreightAmount(string value) { freightAmount = value; return 0; }
    public string GetPONumber() { return poNumber; }
    public int SetPONumber(string value) { poNumber = value; return 0; }
    public string GetShipFromZip() { return shipFromZip; }
    public int SetShipFromZip(string value) { shipFromZip = value; return 0; }
    public string GetShipToZip() { return shipToZip; }
    public int SetShipToZip(string value) { shipToZip = value; return 0; }
    public string GetTaxAmount() { return taxAmount; }
    public int SetTaxAmount(string value) { taxAmount = value; return 0; }
    /// <summary>0 not provided, 1 exempt, 2 not exempt.</summary>
    public int GetTaxExempt() { return taxExempt; }
    public int SetTaxExempt(int value) { taxExempt = value; return 0; }
    public LineItemList GetSpecialFields() { return specialFields; }

    /// <summary>Setting an existing name replaces its value in place.</summary>
    public int SetSpecialField(string name, string value) {
      int index = specialFields.IndexOf(new CodedValue(name, ""));
      if (index >= 0) specialFields.ReplaceAt(new CodedValue(name, value), index); else specialFields.Append(new CodedValue(name, value));
      return 0;
    }

    protected internal override string ProcessSetting(FieldRequest request) {
      if (request.Matches("EscapeXML")) {
        if (request.IsQuery()) return escapeXml ? "True" : "False";
        escapeXml = request.GetBoolValue();
        return "";
      }
      return "";
    }

    /// <summary>Empty fields are left out; special field names get a leading underscore, as in the Level 3 aggregate.</summary>
    public string ToXml() {
      TextBuffer xml = new TextBuffer();
      writer.SetEscapeXml(escapeXml);
      writer.SetFormatted(false);
      xml.Append("<Level2Aggregate>");
      writer.WriteElement(xml, "DutyAmount", dutyAmount);
      writer.WriteElement(xml, "FreightAmount", freightAmount);
      writer.WriteElement(xml, "PONumber", poNumber);
      writer.WriteElement(xml, "ShipFromZip", shipFromZip);
      writer.WriteElement(xml, "ShipToZip", shipToZip);
      writer.WriteElement(xml, "TaxAmount", taxAmount);
      writer.WriteElement(xml, "TaxExempt", taxExempt == 1 ? "True" : taxExempt == 2 ? "False" : "");
      if (specialFields.Size() > 0) {
        xml.Append("<SpecialFields>");
        for (int i = 0; i < specialFields.Size(); i++) {
          CodedValue field = (CodedValue)specialFields.GetAt(i);
          writer.WriteElement(xml, "_" + field.GetCode(), field.GetDescription());
        }
        xml.Append("</SpecialFields>");
      }
      xml.Append("</Level2Aggregate>");
      return xml.GetText();
    }
  }
}
