/*
 * Builds and sends requests that set or remove one custom data-extension value on a list object or
 * a transaction. The setters only store strings and an owner type. BuildRequestBody turns them
 * into the request body, and SendAdd or SendMod choose the request mode and the wrapper tags.
 */
using System;

namespace App.Transactions      {
internal sealed class DataExtRecord : QbRequestBase {
  internal string DataExtName;
  internal string DataExtValue;
  internal int DataExtOwnerType = 0;

  internal string DataExtTypeName = "";

  internal string ListOrTxnId = "";




  internal DataExtRecord(object aa) : base(aa) {
  }




  public void SetDataExtName(string aa) {
    DataExtName = aa;
  }




  public void SetDataExtValue(string aa) {
    DataExtValue = aa;
  }




  public void SetDataExtOwnerType(int aa) {
    DataExtOwnerType = aa;
  }




  public void SetDataExtTypeName(string aa) {
    DataExtTypeName = aa;
  }




  public void SetListOrTxnId(string aa) {
    ListOrTxnId = aa;
  }

  internal override string GetOpenTag() {
    return "";
  }

  internal override string GetCloseTag() {
    return "";
  }

  /// <summary>
  /// Used only on the delete path of SendMod; for this object it yields
  /// &lt;DataExtDelRq&gt;&lt;DataExtDel&gt;.
  /// </summary>
  internal override string QueryOpenTag() {
    return "<" + ObjectName() + "DelRq><" + ObjectName() + "Del>";
  }

  internal override string QueryCloseTag() {
    return "</" + ObjectName() + "Del></" + ObjectName() + "DelRq>";
  }




  protected internal override void ResetState() {
  }

  internal override string ObjectName() {
    return "DataExt";
  }





  /// <summary>
  /// OwnerID is always 0. Owner type 1 writes a list type and a ListID, owner type 2 writes a
  /// transaction type and a TxnID, and any other value writes neither. Mode 5 leaves out
  /// DataExtValue. Type names starting with Item collapse to Item, so ItemService is sent as Item.
  /// </summary>
  protected internal override string BuildRequestBody(int aa) {
    string ab = "";

    ab += "<OwnerID>0</OwnerID>";

    if (DataExtName.Equals(""))
      throw new QbStatus(999, "Field name cannot be empty.");

    ab += "<DataExtName>" + QbXmlRequest.P(DataExtName) + "</DataExtName>";

    if (DataExtOwnerType == 1) {
      ab += "<ListDataExtType>" + QbXmlRequest.P(DataExtTypeName.StartsWith("Item") ? "Item" : DataExtTypeName) + "</ListDataExtType>";
      ab += "<ListObjRef><ListID>" + QbXmlRequest.P(ListOrTxnId ?? "") + "</ListID></ListObjRef>";
    } else if (DataExtOwnerType == 2) {
      ab += "<TxnDataExtType>" + QbXmlRequest.P(DataExtTypeName ?? "") + "</TxnDataExtType>";
      ab += "<TxnID>" + QbXmlRequest.P(ListOrTxnId ?? "") + "</TxnID>";
    }

    if (aa != 5)
      ab += "<DataExtValue>" + QbXmlRequest.P(DataExtValue) + "</DataExtValue>";

    return ab;
  }




  public override void SendAdd() {
    string aa = BuildRequest(0, AddOpenXml(), AddCloseXml());
    string ab = SendRequest(aa);
    string ac = ExtractReturnedObject(ab, 0);
  }




  public override void SendMod() {
    string aa = "";

    // An empty value turns the modify into a delete: it uses mode 5 with the Del tags, which also
    // drops DataExtValue from the body.
    if (DataExtValue.Equals(""))
      aa = BuildRequest(5, QueryOpenTag(), QueryCloseTag());
    else
      aa = BuildRequest(1, ParseConnectionString(), ModCloseXml());

    string ab = SendRequest(aa);
    string ac = ExtractReturnedObject(ab, 1);
  }
}

}
