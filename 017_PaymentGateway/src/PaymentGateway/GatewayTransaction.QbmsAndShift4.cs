/*
 * Builds, submits and reads payment requests in several wire formats, one method per format:
 * name/value fields with numbered line items (ProcessTransaction), an XML Order document
 * (BuildOrderXml2), a signon-wrapped XML message (BuildQbmsSignon), two JSON REST styles
 * (SubmitJsonRequest and BuildRestTokenRequest, with the Write* helpers that add nested objects),
 * a path-routed form post (BuildVspRequest) and position-sliced or comma-delimited replies
 * (ParseResponseFields, ParseDelimitedResponse2). The builders follow one order: choose fields by
 * TransactionType(), fill the body, hand over content type and URL, submit through
 * SubmitRequestOrRetry or SubmitRequestWithSplit, then pass response.GetPayload() to a parser that
 * fills the shared response object. Each Write* helper builds its own JsonWriter and passes the
 * result to the caller's writer under a fixed key.
 */
using System;
using System.Windows.Forms;
namespace PaymentGateway
{
internal partial class GatewayTransaction :  GatewayConfigurator
{
  /// <summary>
  /// Sends a name/value request and reads the reply. Types 2 and 3 clear cardInfo first. Type 5
  /// also clears it and calls N(""), so these types go out without the card data held in cardInfo.
  /// Line-item fields are added, then the request is submitted. A GatewayException that comes with
  /// a Location header is turned into a normal return of 0. Any other GatewayException is rethrown.
  /// </summary>
  protected internal int ProcessTransaction() {
    int ret = 0;
    if (this.TransactionType() == 3 || this.TransactionType() == 2) 
      this.cardInfo.Clear(); 
    else {
          if (this.TransactionType() == 5) {
            this.cardInfo.Clear(); 
            this.N("");
          }
    }

    // CopyFieldsFromRequest and FillLevel2Data run before the line-item loop and before
    // submission, so their fields are part of the request that SubmitRequestOrRetry sends.
    CopyFieldsFromRequest(false);
    FillLevel2Data(false);
    // Items are expanded only when ItemData.o() is positive. The item XML from ItemData.K() is
    // loaded into lineItems before GetLineItemCount() is read.
    if (ItemData.o() > 0)
    {
      TextBuffer displayImage = new TextBuffer();
      lineItems.LoadFromXml(ItemData.K());

      // For every item i and every level-3 column j counted by Pending.L(), a field is written
      // only when that item's value passes the StringHelper N check. The field name is built from
      // GetLevel3FieldName(j) followed by an item number made from i + 1.
      for (int i = 0; i < lineItems.GetLineItemCount(); i++)
      {
        for (int j = 0; j < base.Pending.L(); j++)
        {
          if (((StringHelper)this).N(GetLevel3FieldValue(i, j)) > 0)
          {
            displayImage.P(GetLevel3FieldName(j));
            // An extra y(0) comes before y(i + 1) only for i from 0 to 8. For example, the third
            // item (i = 2) gets y(0) then y(3), while the twelfth item (i = 11) gets only y(12).
            if (i + 1 < 10) displayImage.y(0);
            displayImage.y(i + 1);
            this.S(displayImage.K(), GetLevel3FieldValue(i, j));
          }
        }
      }
    }
    
    // Only GatewayException is caught here, and the handler does not retry. It scans the vD()
    // headers held in vL() for a Location header.
    try
    {
      SubmitRequestOrRetry();
    } 
    catch (GatewayException e)
    {
      TextBuffer MessageDetail = new TextBuffer();
      for (int i = 0; i < vD(); i++)
      {
        // Every header is cast to HttpHeader. The T() value of each one matching "Location" is
        // passed to MessageDetail.P.
        HttpHeader x = (HttpHeader) vL().L(i);
        if(x.i("Location")) MessageDetail.P(x.T()); 
      }
      
      if (MessageDetail.o() > 0)
      {
        // Vb gives the index of '?' in the Location text, and Va receives the next index. With
        // "/done?a=1" the index is 5 and Va(6) is called. When there is no '?', Vb returns -1 and
        // Va is skipped.
        int findFS = MessageDetail.Vb('?');
        
        if (findFS != -1) MessageDetail.Va(findFS + 1);
        
        ((GatewayTransaction2) this).RawRequestData.a();
        
        // The Location text becomes the payload. The raw request data, ParsedNames, ParsedValues,
        // DelimitedValues and XmlDocument are all handled before AddTrackData reads that text, so
        // AddTrackData has to stay last in this sequence.
        response.SetPayload(MessageDetail.K());
        base.ParsedNames.C();
        this.ParsedValues.C();
        this.DelimitedValues.C();
        this.XmlDocument.T();
        AddTrackData(MessageDetail.K());
        
        return 0;
      }
      // Without a Location header the caught exception propagates unchanged to the caller.
      throw e;                
    }
    // On a normal reply, AddSeparatedField parses the payload before the processor code is split.
    AddSeparatedField(response.GetPayload());
    try
    {
      // The processor code is split on ':', and the value read after F() becomes the approval
      // code. A reply that is not approved copies that same value into the error code. Any
      // exception in this block is caught with no action, which leaves the codes as the parse left
      // them.
      QueryScanner tmpStrArray = new QueryScanner();
      tmpStrArray.d(response.GetProcessorCode(), ":");
      tmpStrArray.F();
      this.response.SetApprovalCode(tmpStrArray.q());
      if (!response.IsApproved()) this.response.SetErrorCode(this.response.GetApprovalCode());
    }
    catch (System.Exception)
    {
    }
    return ret;
  }

  /// <summary>
  /// Writes an XML Order document. Fields 0, 1, TestResult, PaymentType, 35 and 39 are always
  /// included. Types 2, 3 and 5 add only reference fields. Other types add the full field list,
  /// with level-2 values and Item elements, or field 41 for type 6. The body is submitted with the
  /// text/xml content type, and the reply is parsed by AddSeparatedField.
  /// </summary>
  protected internal int BuildOrderXml2() {
    int ret = 0;
    TextBuffer xg = new TextBuffer();
    xg.h("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
    xg.h("<Order>");
    this.Encoder.E(xg, this.GetFieldName(0), this.GetFieldValue(0));
    this.Encoder.E(xg, this.GetFieldName(1), this.GetFieldValue(1));
    this.Encoder.E(xg, "TestResult", base.FindRequestValue("TestResult"));
    this.Encoder.E(xg, "PaymentType", base.FindRequestValue("PaymentType"));
    this.Encoder.E(xg, this.GetFieldName(35), this.GetFieldValue(35));
    this.Encoder.E(xg, this.GetFieldName(39), this.GetFieldValue(39));
    // Types 2, 3 and 5 send fields 42 and 36, and type 5 also sends field 40. This branch never
    // loads CardFields or lineItems.
    if (this.TransactionType() == 2 || this.TransactionType() == 5 || this.TransactionType() == 3)
    {
      this.Encoder.E(xg, this.GetFieldName(42), this.GetFieldValue(42));
      this.Encoder.E(xg, this.GetFieldName(36), this.GetFieldValue(36));  
      if (this.TransactionType() == 5) this.Encoder.E(xg, this.GetFieldName(40), this.GetFieldValue(40));
    }
    else
    {
      
      // CardFields and lineItems are loaded from the level-2 and level-3 aggregates before any
      // level-2 or item value is read below. Reading them earlier would use whatever those stores
      // held before this call.
      CardFields.L(this.GetLevel2Aggregate());
      lineItems.LoadFromXml(this.GetLevel3Aggregate());
      this.Encoder.E(xg, this.GetFieldName(13), this.GetFieldValue(13));
      this.Encoder.E(xg, this.GetFieldName(14), this.GetFieldValue(14));              
      this.Encoder.E(xg, this.GetFieldName(16), this.GetFieldValue(16));
      this.Encoder.E(xg, this.GetFieldName(17), this.GetFieldValue(17));
      this.Encoder.E(xg, this.GetFieldName(18), this.GetFieldValue(18));
      this.Encoder.E(xg, this.GetFieldName(19), this.GetFieldValue(19));
      this.Encoder.E(xg, this.GetFieldName(20), this.GetFieldValue(20));              
      this.Encoder.E(xg, this.GetFieldName(21), this.GetFieldValue(21));
      this.Encoder.E(xg, this.GetFieldName(25), this.GetFieldValue(25));
      this.Encoder.E(xg, this.GetFieldName(27), this.GetFieldValue(27));
      this.Encoder.E(xg, this.GetFieldName(28), this.GetFieldValue(28));
      this.Encoder.E(xg, this.GetFieldName(29), this.GetFieldValue(29));
      this.Encoder.E(xg, this.GetFieldName(30), this.GetFieldValue(30));
      this.Encoder.E(xg, this.GetFieldName(31), this.GetFieldValue(31));
      this.Encoder.E(xg, this.GetFieldName(32), this.GetFieldValue(32));
      this.Encoder.E(xg, this.GetFieldName(23), this.GetFieldValue(23));
      this.Encoder.E(xg, this.GetFieldName(24), this.GetFieldValue(24));
      this.Encoder.E(xg, this.GetFieldName(22), this.GetFieldValue(22));
      this.Encoder.E(xg, this.GetFieldName(38), this.GetFieldValue(38));
      this.Encoder.E(xg, this.GetFieldName(36), this.GetFieldValue(36));
      this.Encoder.E(xg, this.GetFieldName(4), this.GetFieldValue(4));
      this.Encoder.E(xg, this.GetFieldName(2), this.GetFieldValue(2));
      this.Encoder.E(xg, this.GetFieldName(3), this.GetFieldValue(3));
      // Type 6 sends field 41 in place of the whole card, level-2, item and tax block. Every other
      // type on this branch gets fields 6, 5, 46, 47 and 45, CardLevel2ComCardType from
      // CardFields, level-2 fields 0 and 1, the Items, level-2 field 6 and Tax1 to Tax3.
      if (this.TransactionType() == 6) this.Encoder.E(xg, this.GetFieldName(41), this.GetFieldValue(41));
      else
      {
        this.Encoder.E(xg, this.GetFieldName(6), this.GetFieldValue(6));
        this.Encoder.E(xg, this.GetFieldName(5), this.GetFieldValue(5));
        this.Encoder.E(xg, this.GetFieldName(46), this.GetFieldValue(46));
        this.Encoder.E(xg, this.GetFieldName(47), this.GetFieldValue(47));
        this.Encoder.E(xg, this.GetFieldName(45), this.GetFieldValue(45));
        this.Encoder.E(xg, "CardLevel2ComCardType", this.CardFields.W("CardLevel2ComCardType"));
        this.Encoder.E(xg, this.GetLevel2FieldName(0), this.GetLevel2FieldValue(0));
        this.Encoder.E(xg, this.GetLevel2FieldName(1), this.GetLevel2FieldValue(1));
        // Each Item holds level-3 columns 6, 3, 0 and 5 in that order, followed by one Option
        // element per special field from lineItems.
        for (int i = 0; i < this.lineItems.GetLineItemCount(); i++)
        {
          xg.h("<Item>");
          this.Encoder.E(xg, this.GetLevel3FieldName(6), this.GetLevel3FieldValue(i, 6));
          this.Encoder.E(xg, this.GetLevel3FieldName(3), this.GetLevel3FieldValue(i, 3));
          this.Encoder.E(xg, this.GetLevel3FieldName(0), this.GetLevel3FieldValue(i, 0));
          this.Encoder.E(xg, this.GetLevel3FieldName(5), this.GetLevel3FieldValue(i, 5));
          for(int j = 0; j < this.lineItems.GetSpecialFieldCount(); j++)
          {
            xg.h("<Option>");
            this.Encoder.E(xg, this.lineItems.GetSpecialFieldName(j), this.lineItems.GetSpecialFieldValue(j));
            xg.h("</Option>");
          }
          xg.h("</Item>");
        }
        this.Encoder.E(xg, this.GetLevel2FieldName(6), this.GetLevel2FieldValue(6));
        this.Encoder.E(xg, "Tax1", base.FindRequestValue("Tax1"));
        this.Encoder.E(xg, "Tax2", base.FindRequestValue("Tax2"));
        this.Encoder.E(xg, "Tax3", base.FindRequestValue("Tax3"));
      }

    }
    xg.h("</Order>");
    // Su receives the text/xml UTF-8 content-type string and SD receives the finished buffer, both
    // before the split submit. AddSeparatedField then reads the reply payload.
    this.Su("text/xml; charset=utf-8");
    this.SD(xg.i());
    this.SubmitRequestWithSplit();
    AddSeparatedField(response.GetPayload());
        
    return ret;
  }

  /// <summary>
  /// Wraps the transaction in a signon XML message. The message holds ClientDateTime, fields 0 and
  /// 1, and an element named by Retries.G(TransactionType()) that contains the fields for that
  /// type. It throws 593 when the u() check fails, 593 for type 6 without an AuthCode, and 511 for
  /// any type outside 0 to 6. After the split submit, the AVSZip value from the first reply message
  /// is added to avsResult.
  /// </summary>
  protected internal int BuildQbmsSignon() {
    int ret = 0;
    // Check for sufficient connection information.
    if (((StringHelper)this).N(this.u()) == 0) throw new GatewayException(593, "The TransactionId property is required for this gateway.");
    
    StringList dt = new StringList();
    TextBuffer timeField = new TextBuffer();
    
    // WriteTokens is called with true, true here, unlike the false, true call in
    // BuildRestTokenRequest. Entries 0 to 5 of dt are then joined with "-", "-", "T", ":" and ":"
    // in that order.
    this.WriteTokens(dt, true, true);
    // GMT Date: 2004-07-12T21:33:45
    timeField.h(dt.G(0));
    timeField.h("-");
    timeField.h(dt.G(1));
    timeField.h("-");
    timeField.h(dt.G(2));
    timeField.h("T");
    timeField.h(dt.G(3));
    timeField.h(":");
    timeField.h(dt.G(4));
    timeField.h(":");
    timeField.h(dt.G(5));
    
    TextBuffer xg = new TextBuffer();

    xg.h("<?xml version=\"1.0\"?>\r\n");
    xg.h("<?qbmsxml version=\"4.5\"?>\r\n");
    xg.h("");
    xg.h("<SignonMsgsRq>\r\n<SignonDesktopRq>\r\n");
    this.Encoder.E(xg, "ClientDateTime", timeField.K());
    this.Encoder.E(xg, this.GetFieldName(0), this.GetFieldValue(0));
    this.Encoder.E(xg, this.GetFieldName(1), this.GetFieldValue(1));
    xg.h("");
    // The opening and closing tags both use Retries.G(TransactionType()), so the two names always
    // match.
    xg.h("<");
    xg.h(Retries.G(TransactionType()));
    xg.h(">");
    // Field 38 is the first child in every type's element.
    this.Encoder.E(xg, this.GetFieldName(38), this.GetFieldValue(38));
    switch(TransactionType())
    {
      // Types 5, 2 and 3 identify an earlier transaction through field 42 and end with field 39.
      // Type 3 loads CardFields from the level-2 aggregate immediately before reading level-2
      // field 1.
      case 5:
        this.Encoder.E(xg, this.GetFieldName(42), this.GetFieldValue(42)); 
        this.Encoder.E(xg, this.GetFieldName(40), this.GetFieldValue(40));
        this.Encoder.E(xg, this.GetFieldName(39), this.GetFieldValue(39));
        break;

      case 2:
        this.Encoder.E(xg, this.GetFieldName(42), this.GetFieldValue(42)); 
        this.Encoder.E(xg, this.GetFieldName(36), this.GetFieldValue(36));
        this.Encoder.E(xg, this.GetFieldName(39), this.GetFieldValue(39));
        break;
      
      case 3:
        this.Encoder.E(xg, this.GetFieldName(42), this.GetFieldValue(42)); 
        this.Encoder.E(xg, this.GetFieldName(40), this.GetFieldValue(40));        
        this.Encoder.E(xg, this.GetFieldName(36), this.GetFieldValue(36));
        CardFields.L(this.GetLevel2Aggregate());
        this.Encoder.E(xg, this.GetLevel2FieldName(1), this.GetLevel2FieldValue(1));        
        this.Encoder.E(xg, this.GetFieldName(39), this.GetFieldValue(39));
        break;
      
      // Types 0, 1 and 4 send card fields 4, 2 and 3, then a presence flag, then the customer
      // fields. Type 4 leaves out fields 16, 18, 19, 20 and 5.
      case 0:
      case 1:
      case 4:
        this.Encoder.E(xg, this.GetFieldName(4), this.GetFieldValue(4));
        this.Encoder.E(xg, this.GetFieldName(2), this.GetFieldValue(2));
        this.Encoder.E(xg, this.GetFieldName(3), this.GetFieldValue(3));
        // When IsCardPresent is true and cardInfo.v() is true, IsCardPresent is sent. When the
        // card is not present, IsECommerce is sent with IsMobile from Hj(). When the card is
        // present but v() is false, neither flag is written.
        if(this.IsCardPresent && this.cardInfo.v())
        {
          this.Encoder.E(xg, "IsCardPresent", this.FormatLevel2TrueFalse(true));          
        }
        else if (!this.IsCardPresent)
        {
          this.Encoder.E(xg, "IsECommerce", this.FormatLevel2TrueFalse(true));          
          this.Encoder.E(xg, "IsMobile", this.FormatLevel2TrueFalse(this.Hj()));
        }
        
        
          
        this.Encoder.E(xg, this.GetFieldName(9), this.GetFieldValue(9));
        this.Encoder.E(xg, this.GetFieldName(10), this.GetFieldValue(10));        
        this.Encoder.E(xg, this.GetFieldName(36), this.GetFieldValue(36));
        this.Encoder.E(xg, this.GetFieldName(7), this.GetFieldValue(7));

        if (this.TransactionType() != 4)
        {
          this.Encoder.E(xg, this.GetFieldName(16), this.GetFieldValue(16));
          this.Encoder.E(xg, this.GetFieldName(18), this.GetFieldValue(18));
          this.Encoder.E(xg, this.GetFieldName(19), this.GetFieldValue(19));
          this.Encoder.E(xg, this.GetFieldName(20), this.GetFieldValue(20));
        }

        // Each case that reads a level-2 value loads CardFields from GetLevel2Aggregate() just
        // before reading it. Cases 5 and 2 read no level-2 value and skip the load.
        CardFields.L(this.GetLevel2Aggregate());
        this.Encoder.E(xg, this.GetLevel2FieldName(1), this.GetLevel2FieldValue(1));
        
        if (this.TransactionType() != 4) this.Encoder.E(xg, this.GetFieldName(5), this.GetFieldValue(5));
        this.Encoder.E(xg, this.GetFieldName(39), this.GetFieldValue(39));
        break;
      case 6:
       // Type 6 is rejected with 593 before any of its fields are written when GetAuthCode() fails
       // the check.
       if (((StringHelper)this).N(this.GetAuthCode()) == 0) throw new GatewayException(593, "Force transactions require an AuthCode.");
       this.Encoder.E(xg, this.GetFieldName(4), this.GetFieldValue(4));
       this.Encoder.E(xg, this.GetFieldName(2), this.GetFieldValue(2));
       this.Encoder.E(xg, this.GetFieldName(3), this.GetFieldValue(3));        
       this.Encoder.E(xg, "IsECommerce", this.FormatLevel2TrueFalse(true));
       this.Encoder.E(xg, "IsMobile", this.FormatLevel2TrueFalse(this.Hj()));       
       this.Encoder.E(xg, this.GetFieldName(36), this.GetFieldValue(36));
       this.Encoder.E(xg, this.GetFieldName(41), this.GetFieldValue(41));
       this.Encoder.E(xg, this.GetFieldName(39), this.GetFieldValue(39));
        CardFields.L(this.GetLevel2Aggregate());
        this.Encoder.E(xg, this.GetLevel2FieldName(1), this.GetLevel2FieldValue(1));
       break;
          
      // Types other than 0 to 6, type 7 included, end here with 511, and nothing is submitted.
      default:
          throw new GatewayException(511, "Invalid transaction type for this Gateway. Please see help file.");
    }
    xg.h("</");
    xg.h(Retries.G(TransactionType()));
    xg.h(">");
    xg.h("");

    // Su gets an empty string on this path, whereas the Order builder passes text/xml.
    this.Su("");
    this.SD(xg.i());
    this.SubmitRequestWithSplit();
   this.AddSeparatedField(response.GetPayload());
   // When GetAVSResult() passes the check, "," goes to avsResult.h before the AVSZip value. A
   // GatewayException from GetProperty is caught, leaving only what was added before it.
   if (((StringHelper)this).N(this.response.GetAVSResult()) > 0) this.response.avsResult.h(",");
    try
    {
     this.response.avsResult.h(this.GetProperty("/QBMSXML/QBMSXMLMsgsRs/[1]/AVSZip"));
    }
    catch(GatewayException) {}
    return ret;
  }

  /// <summary>
  /// Sends a JSON body to a REST path chosen by type. Types 0 and 1 go to the charges path, types 2
  /// and 3 to the capture and refund paths for field 42, and type 5 to the void path for field 42.
  /// Field 38 supplies the Request-Id header and field 0 the bearer value. Gateway exceptions from
  /// the submit are caught, so the code, payload and approval checks below still run.
  /// </summary>
  protected internal int SubmitJsonRequest() {
    int ret = 0;
    
    Su("application/json");
    Ak("application/json");
    
    JsonWriter json = new JsonWriter(null, this);
    
    TextBuffer path = new TextBuffer();
    path.P(this.GetGatewayURL());
    // A "/" is added to the base URL only when Vm("/") is false, before the endpoint path is
    // added.
    if(!path.Vm("/")) path.h("/");
    
    TextBuffer reqID = new TextBuffer();
    reqID.h("Request-Id:");
    reqID.h(this.GetFieldValue(38));
    this.Ac(reqID.K());
    
    TextBuffer authString = new TextBuffer();
    // The "Bearer " prefix is added only when G(...) over 7 characters of field 0 is non-zero.
    // Field 0 follows the prefix, and the result goes to SG after Sz(6).
    if (!this.G("Bearer ", this.GetFieldValue(0), 7).Equals(0)) authString.P("Bearer ");
    
    authString.h(this.GetFieldValue(0));
    // Type = Authorization Header.
    this.Sz(6);      
    this.SG(authString.K());
        
    // Build our Json string now.
    json.F();
        
    // Types 0 and 1 send the reference as token when it is set. Card data is added only when there
    // is no reference: cardonfile from field 4 if GetUseCardOnFile() is true, otherwise the full
    // card object from WriteCardElement.
    if (TransactionType() == 1 || TransactionType() == 0)
    {
      path.h("/quickbooks/v4/payments/charges");
      if (((StringHelper)this).N(GetReference()) > 0)
      {
        // This overrides the token / entry setting.
        this.AddQueryItem(json, "token", GetReference(), 2);
      }
      this.AddQueryItem(json, this.GetFieldName(37), GetFieldValue(37), 2);
      this.AddQueryItem(json, GetFieldName(36), GetFieldValue(36), 2);
      WriteContextElement(json);
      // capture is "true" for type 0 and "false" for type 1. This is the only difference between
      // the two types here.
      this.AddQueryItem(json, "capture", (TransactionType() == 0 ? "true" : "false"), 2);
      this.AddQueryItem(json, this.GetFieldName(39), this.GetFieldValue(39), 2);  // INVOICENUMBER
      if (this.GetUseCardOnFile() && ((StringHelper)this).N(this.GetReference()) == 0)
      {
        this.AddQueryItem(json, "cardonfile", this.GetFieldValue(4), 2);
      }
      else if(((StringHelper)this).N(this.GetReference()) == 0)
      {
        this.WriteCardElement(json);
      }
    }
    else if (TransactionType() == 2)
    {
      // For type 2 the path ends "/quickbooks/v4/payments/charges/" plus field 42 plus "/capture".
      // Type 3 uses the same prefix with "/refunds". Both send fields 36 and 39 and the context
      // object.
      path.h("/quickbooks/v4/payments/charges/");
      path.h(this.GetFieldValue(42));
      path.h("/capture");
      
      this.AddQueryItem(json, GetFieldName(36), GetFieldValue(36), 2);
      this.AddQueryItem(json, GetFieldName(39), GetFieldValue(39), 2);  // INVOICENUMBER
      
      WriteContextElement(json);
    }
    
    else if (TransactionType() == 3)
    {
      path.h("/quickbooks/v4/payments/charges/");
      path.h(this.GetFieldValue(42));
      path.h("/refunds");
      
      this.AddQueryItem(json, GetFieldName(36), GetFieldValue(36), 2);
      this.AddQueryItem(json, GetFieldName(39), GetFieldValue(39), 2);  // INVOICENUMBER
      WriteContextElement(json);
    }
    // json.d() runs for every type before the type-5 branch. Type 5 adds no body fields of its
    // own, and its path and json.q() come after that call.
    json.d();
    if (TransactionType() == 5)
    {
      path.h("/quickbooks/v4/payments/txn-requests/");
      path.h(this.GetFieldValue(42));
      path.h("/void");
      json.q();
    }
    
    // The text from json.P() passes through ByteTransform.ad into SD. The built path, which starts
    // with the original gateway URL, then replaces the gateway URL.
    this.SD(ByteTransform.ad(json.P()));
    this.SetGatewayURL(path.K());
    
    // Exceptions are caught so that the response code from SA(Dn()) and the payload can still be
    // examined. An empty payload falls back to UpdateApprovalStatus.
    try{this.SubmitRequestWithSplit();}catch(GatewayException){}
    
    this.response.SetCode( this.SA(Dn()));

    if (((StringHelper)this).N(this.response.GetPayload()) > 0)
    {
      this.AddJsonField(this.response.GetPayload());
    }
    else
    {
      this.UpdateApprovalStatus();
    }

    // An approved response is changed to not approved when o(GetText(), "DECLINED") is 0.
    if (this.response.IsApproved() && this.o(this.response.GetText(), "DECLINED") == 0)
    {
      this.response.SetApproved(false);
    }
    
    return ret;
  }
  /// <summary>
  /// Builds the card object with field 4, the two expiry parts from FormatExpirationDate(2) and
  /// (3), and fields 5 and 7. An address object is added only when at least one of fields 18, 16,
  /// 21, 20 or 19 passes the check. The finished object is passed under "card".
  /// </summary>
  private int WriteCardElement(JsonWriter json) {
    int ret = 0;
    JsonWriter card = new JsonWriter(null, this);
    card.F();
    this.AddQueryItem(card, GetFieldName(4), this.GetFieldValue(4), 2);
    this.AddQueryItem(card, this.GetFieldName(2), this.FormatExpirationDate(2), 2);
    this.AddQueryItem(card, this.GetFieldName(3), this.FormatExpirationDate(3), 2);
    this.AddQueryItem(card, GetFieldName(5), GetFieldValue(5), 2);
    this.AddQueryItem(card, GetFieldName(7), GetFieldValue(7), 2);

    if (((StringHelper)this).N(this.GetFieldValue(18)) > 0 || ((StringHelper)this).N(this.GetFieldValue(16)) > 0 || ((StringHelper)this).N(this.GetFieldValue(21)) > 0 || ((StringHelper)this).N(this.GetFieldValue(20)) > 0 || ((StringHelper)this).N(this.GetFieldValue(19)) > 0)
    {
      card.m("address");
      card.F();
      this.AddQueryItem(card, GetFieldName(18), GetFieldValue(18), 2);
      this.AddQueryItem(card, GetFieldName(16), GetFieldValue(16), 2);
      this.AddQueryItem(card, GetFieldName(21), GetFieldValue(21), 2);
      this.AddQueryItem(card, GetFieldName(20), GetFieldValue(20), 2);
      this.AddQueryItem(card, GetFieldName(19), GetFieldValue(19), 2);
      card.d();
    }
    card.d();
    
    json.d("card", card.P(), 0);
    return ret;
  }
  
  /// <summary>
  /// Builds the context object: mobile from Hg(), isEcommerce as "false" for a card present and
  /// "true" otherwise, the device info, and level-2 field 1 when it is set. The result is passed
  /// under "context".
  /// </summary>
  private int WriteContextElement(JsonWriter json) {
    int ret = 0;
    JsonWriter context = new JsonWriter(null, this);
    context.F();
    context.d("mobile", (this.Hg() ? "true" : "false"), 4);
    if(IsCardPresent)
    {
      context.d("isEcommerce", "false", 4);
    }
    else context.d("isEcommerce", "true", 4);

    // SETUP DEVICEINFO NODE
    this.WriteDeviceInfo(context);
    
    if (((StringHelper)this).N(this.GetLevel2FieldValue(1)) > 0)
    {
      this.AddQueryItem(context, this.GetLevel2FieldName(1), GetLevel2FieldValue(1), 4);
    }
    
    // The recurring indicator is processed by q() and m() and then tested with Vh against "true",
    // "yes", "y" and "1". When none of these match, no recurring key is written; there is no
    // "false" form.
    if (((StringHelper)this).N(this.GetRecurringIndicator()) > 0)
    {
      TextBuffer temp = new TextBuffer();
      temp.P(this.GetRecurringIndicator());
      temp.q();
      temp.m();
      if (temp.Vh("true") || temp.Vh("yes") || temp.Vh("y") || temp.Vh("1"))
        context.d("recurring", "true", 4);
    }
    context.d();
    
    json.d("context", context.P(), 0);
    return ret;
  }
  
  /// <summary>
  /// Copies each request key/value pair into a deviceInfo object. With zero keys it returns before
  /// creating the writer, so no deviceInfo key appears.
  /// </summary>
  private int WriteDeviceInfo(JsonWriter json)
  {
    int ret = 0;
    if(this.GetRequestKeyCount() <= 0) return 0;
    
    JsonWriter deviceInfo = new JsonWriter(null, this);
    deviceInfo.F();
    for (int i = 0; i < this.GetRequestKeyCount(); i++)
    {
      deviceInfo.d(this.GetRequestKey(i), this.GetRequestValue(i), 2);
    }
    deviceInfo.d();
    
    json.d("deviceInfo", deviceInfo.P(), 0);
    return ret;
  }


  /// <summary>
  /// Prepares a form post after checking the protocol version and the special fields each type
  /// needs. The service path depends on the type and on the gateway URL. When counter015 is 1 or 2
  /// under protocol 3, the type becomes 7 and Retries entry 7 receives TOKEN or REMOVETOKEN. The
  /// closing lines pass VOID for entry 5 and NULL for entry 7.
  /// </summary>
  protected internal int BuildVspRequest() {
    int ret = 0;
  
    // A non-zero counter015 is refused with 593 unless G(VPSProtocol, "3", 1) is 0, the same test
    // that opens the protocol-3 block below.
    if(counter015 != 0 && !(G(base.FindRequestValue("VPSProtocol"), "3", 1).Equals(0))) throw new GatewayException(593, "'VPSProtocol' must be set to version '3.00' or higher.");

    if (this.TransactionType() == 2)
    {
      // Type 2 raises 511 when RequestKeys.C("SecurityKey") is below 0.
      if (this.RequestKeys.C("SecurityKey") < 0) throw new GatewayException(511, "'SecurityKey' SpecialField must be set.");
    }
    // Only return required fields for a refund
    else if (this.TransactionType() == 3)
    {
      // Type 3 needs an AuthCode. GetAuthCode() and T() are read into the Related fields before
      // SetAuthCode(""), G("") and T("") run, so the related values are taken first.
      // RelatedSecurityKey and RelatedVendorTXCode must also be present in RequestKeys, or 511 is
      // raised.
      if (((StringHelper)this).N(this.GetAuthCode()) == 0) throw new GatewayException(511, "You must set an ApprovalCode for SagePay Refund transactions.");
      this.S("RelatedTXAuthNo", this.GetAuthCode());
      this.S("RelatedVPSTxID", this.T());
      if (this.RequestKeys.C("RelatedSecurityKey") == -1) throw new GatewayException(511, "'RelatedSecurityKey' SpecialField must be set.");
      if (this.RequestKeys.C("RelatedVendorTXCode") == -1) throw new GatewayException(511, "'RelatedVendorTXCode' SpecialField must be set. (InvoiceNumber)");
      this.SetAuthCode("");
      this.G("");
      this.T("");
    }
    else if(this.TransactionType() == 4)
    {
     this.G("");
    } 
    else if(this.TransactionType() == 5)
    {
      this.N("");
      // For type 5, ABORT goes into Retries entry 5 when OT() is true. OT() also selects the abort
      // service path below.
      if(this.OT()) this.Retries.d(5, "ABORT");
    
    }
    if (this.G(base.FindRequestValue("VPSProtocol"), "3", 1).Equals(0))
    {
      if (this.counter015 == 1)
      {
        this.Retries.d(7, "TOKEN"); 
        this.SetTransactionType(7);
      }
      else if (this.counter015 == 2)
      {
        this.Retries.d(7, "REMOVETOKEN"); 
        this.SetTransactionType(7);
      }
      
      else if (((StringHelper)this).N(this.OL()).Equals(0) && (this.TransactionType() == 0 || this.TransactionType() == 1)) this.S("CreateToken", (this.HF() ? "1":"0"));
      
      this.S("StoreToken", (this.Hz() ? "1":"0"));
      // When OL() holds a value, the cardInfo.W() value is sent under field 5's name, cardInfo is
      // cleared, and Token carries the OL() value.
      if (((StringHelper)this).N(this.OL()) > 0)
      {
        if(((StringHelper)this).N(this.cardInfo.W()) > 0)
        {
          this.S(this.GetFieldName(5), this.cardInfo.W());
        }

        this.cardInfo.Clear(); 
        this.S("Token", this.OL());
      }
    }
    
    CopyFieldsFromRequest(false);
    TextBuffer tempPath1 = new TextBuffer();
    TextBuffer tempPath2 = new TextBuffer();
    tempPath2.P(this.GetGatewayURL());
    // tempPath2 is the base URL with one trailing "/" removed, so a base ending in "/gateway/"
    // gives "/gateway" before the service path is added. tempPath1 is a copy passed through q()
    // and used only for the simulator tests.
    if (tempPath2.Vm("/")) tempPath2.VP(tempPath2.o() - 1);
    tempPath1.P(this.GetGatewayURL());
    tempPath1.q();
    // When Vm("simulator") is true, the path uses the .asp services. Types 4 and 6 raise 593, and
    // type 7 gets no path added.
    if (tempPath1.Vm("simulator"))
    {
      switch(TransactionType())
      {
        case 0:
        case 1:
          tempPath2.h("/VSPDirectGateway.asp");
          break;
        case 2:
          tempPath2.h("/VSPServerGateway.asp?service=VendorReleaseTx");
          break;
        case 5:
          tempPath2.h("/VSPServerGateway.asp?service=");
          if(this.OT()) tempPath2.h("VendorAbortTx");
          else tempPath2.h("VendorVoidTx");
          
          break;
        case 3:
          // Type 3 uses the repeat service when o(Retries.G(3), "REPEAT") is 0, and the refund
          // service otherwise. The same rule applies on the live path.
          if (this.o(this.Retries.G(3), "REPEAT") == 0)
            tempPath2.h("/VSPServerGateway.asp?service=VendorRepeatTx");
          else tempPath2.h("/VSPServerGateway.asp?service=VendorRefundTx");
          break;
        case 4:
        case 6:
          throw new GatewayException(593, "TransactionType not supported in Simulator.");
      }
    }
    else if(tempPath1.Vy("simulator") > 0) {}
    else if (tempPath1.Vy("direct3dcallback.vsp") > 0) {}
    else
    {

      // Other URLs get "/gateway/service/" plus one file per type. For example, type 2 gives
      // "/gateway/service/release.vsp". Type 7 picks the token or remove-token file by counter015
      // and adds no file for other counter015 values.
      tempPath2.h("/gateway/service/");

      switch(TransactionType())
      {
        case 0:
        case 1:
          tempPath2.h("vspdirect-register.vsp");
          break;

        case 2:
          tempPath2.h("release.vsp");
          break;
        case 5:
          if(OT()) tempPath2.h("abort.vsp");
          else tempPath2.h("void.vsp");
          break;
        
        case 4:
          tempPath2.h("directrefund.vsp");
          break;
        
        case 3:
          if (this.o(Retries.G(3), "REPEAT") == 0)
            tempPath2.h("repeat.vsp");
          else tempPath2.h("refund.vsp");
          break;
        
        case 6:
          tempPath2.h("manualpayment.vsp");
          break;
        case 7:
            if (this.counter015 == 1)
            {
                tempPath2.h("directtoken.vsp");
            }
            else if (this.counter015 == 2)
            {
                tempPath2.h("removetoken.vsp");
            }
            break;
      }
    }
   
    this.SetGatewayURL(tempPath2.K());

    // IssueNumber comes from LL(). StartDate joins LT() and LS() in tempPath1, which is reused
    // here after a().
    if (((StringHelper)this).N(this.LL()) > 0)
    {
      this.S("IssueNumber", this.LL());
    }

    if (((StringHelper)this).N(this.LT()) > 0 || ((StringHelper)this).N(this.LS()) > 0)
    {
      tempPath1.a();
      tempPath1.P(this.LT());
      tempPath1.h(this.LS());
      this.S("StartDate", tempPath1.K());
    }
    

    // Submission, AddTrackData on the payload, ws with the Token property, handler099.X(),
    // RegisterFields and the two Retries calls run in that order. The Retries calls come last so
    // that the ABORT, TOKEN or REMOVETOKEN names set above apply to this request only.
    this.SubmitRequestOrRetry();
    this.AddTrackData(this.response.GetPayload());
  this.ws(this.GetProperty("Token"));
  this.handler099.X();
  this.response.RegisterFields();
  this.Retries.d(5, "VOID");
  this.Retries.d(7, "NULL");
    return ret;
  }

  // Insert and Check Response
  protected internal int ParseResponseFields() {
    // Submits, then requires a payload: none raises 513, and one shorter than 57 by the N check
    // raises 512. Every Errors entry other than "NULL" is a spec split on ","; the first part
    // passed through B() is the start index. If the second part is FS, the end is the U+001C
    // separator or the payload end. Otherwise B() of the second part is added to the start, so
    // parts giving 10 and 5 slice F(10, 15).
    int ret = 0;

    CopyFieldsFromRequest(false);
    FillLevel2Data(false);
    SubmitRequestOrRetry();
    if (((StringHelper)this).N(this.response.GetPayload()) == 0) throw new GatewayException(513, "No response received from server.");
    if (((StringHelper)this).N(this.response.GetPayload()) < 57) throw new GatewayException(512, "Server response truncated.");
    for (int i = 0; i < base.Errors.L(); i++)
    {
      if (this.o( base.Errors.G(i), "NULL" ) != 0)
      {
        TextBuffer tempPath2 = new TextBuffer();
        tempPath2.P( this.response.GetPayload() );
        QueryScanner tmpStrArray = new QueryScanner();
        tmpStrArray.d( base.Errors.G( i ), "," );
        TextBuffer tempPath3 = new TextBuffer();
        int ps = 0;
        int pe = 0;
        tempPath3.P(tmpStrArray.q());
        ps = tempPath3.B();
        tempPath3.P(tmpStrArray.q());
        if (tempPath3.Vh("FS"))
        {
          // The separator is searched in the whole payload copy, and -1 becomes the payload length
          // so the last field runs to the end.
          pe = tempPath2.Vb('\u001C');
          if (pe == -1) pe = tempPath2.o();
        }
        else pe = ps + tempPath3.B();
        tempPath2.F(ps, pe);
        // The slice is reported with the same index i as its Errors entry, and then
        // UpdateApprovalStatus runs once after the loop.
        OnFieldValue(i, tempPath2.K());
      }
    }
    this.UpdateApprovalStatus();
    return ret;
  }

  /// <summary>
  /// Copies the request fields, submits, and splits the payload on commas through AddDelimitedField
  /// with true. Unlike ParseResponseFields it does not call FillLevel2Data and does not check the
  /// payload length.
  /// </summary>
  protected internal int ParseDelimitedResponse2() {
    int ret = 0;

    CopyFieldsFromRequest(false);
    SubmitRequestOrRetry();
    AddDelimitedField( response.GetPayload(), ',', true );
    return ret;
  }

  /// <summary>
  /// Builds a JSON REST request whose header text carries the company name, interface name and
  /// version, and the AccessToken unless accessMode is 1. Mode 1 posts credentials to
  /// "credentials/accesstoken". Type 7 sends card and device data. Type 5 passes "DELETE" to AT
  /// with no body fields. Other types send the amount, clerk, transaction, options, card, customer
  /// and device objects. After the submit, an approved reply stores the card token as the
  /// reference, and mode 1 stores the returned access token as the merchant password.
  /// </summary>
  protected internal int BuildRestTokenRequest() {
    int ret = 0;
    TextBuffer tempPath1 = new TextBuffer();
    tempPath1.P(this.GetGatewayURL());
    if(!tempPath1.Vm("/")) tempPath1.h("/");
    
    TextBuffer xg = new TextBuffer();
    xg.h("CompanyName: ");
    xg.h(this.GetMerchantLogin());
    xg.h("\r\nInterfaceName: ");
    xg.h(this.OE());
    xg.h("\r\nInterfaceVersion: ");
    xg.h(this.ON());
    if (accessMode != 1)
    {
      xg.h("\r\nAccessToken: ");
      xg.h(base.GetMerchantPassword());
    }
    if (TransactionType() == 5) {
       xg.h("\r\nInvoice: ");
       xg.h(GetFieldValue(42));
    }
    
    StringList dt = new StringList();
    TextBuffer timeField = new TextBuffer();
    
    // WriteTokens is called with false, true here. The same separators as the signon time are
    // used, followed by ".000-00:00", so the time ends with milliseconds and a zero offset.
    this.WriteTokens( dt, false, true );
    timeField.P(dt.G(0));
    timeField.h("-");
    timeField.h(dt.G(1));
    timeField.h("-");
    timeField.h(dt.G(2));
    timeField.h("T");
    timeField.h(dt.G(3));
    timeField.h(":");
    timeField.h(dt.G(4));
    timeField.h(":");
    timeField.h(dt.G(5));
    timeField.h(".000-00:00");
    
    // start building a new JSON string
    JsonWriter json = new JsonWriter(null, this);
    
    // build the body of the JSON request
    if (accessMode == 1)
    {
      tempPath1.h("credentials/accesstoken");
      json.F();
      json.d("dateTime", timeField.K(), 2);
      json.m("credential");
      json.F();
      json.d("authToken", this.OS(), 2);
      json.d("clientGuid", this.Oq(), 2);
      json.d();
      json.d();
    }
    else if (TransactionType() == 7)
    {
      tempPath1.h(GetFieldValue(35));
      json.F();
      json.d("dateTime", timeField.K(), 2);
      WriteCardData(json);
      WriteDeviceElement(json);
      json.d();
    }
    else if (TransactionType() == 5) // Void
    {
      tempPath1.h(GetFieldValue(35));
      this.AT("DELETE");
    }
    else
    {
      // A non-empty field 41 sends type 0 to "transactions/manualsale" and type 1 to
      // "transactions/manualauthorization". Every other case uses the path in field 35.
      if (((StringHelper)this).N(GetFieldValue(41)) > 0 && TransactionType() == 0) tempPath1.h("transactions/manualsale");
	  else if (((StringHelper)this).N(GetFieldValue(41)) > 0 && TransactionType() == 1) tempPath1.h("transactions/manualauthorization");
      else tempPath1.h(this.GetFieldValue(35));
      
      json.F();
      json.d("dateTime", timeField.K(), 2);
      json.m("amount");
      json.F();
      // Type 4 leaves level-2 field 1, surcharge and tip out of the amount object, which keeps
      // field 36 only.
      if (TransactionType() != 4) this.AddQueryItem(json, this.GetLevel2FieldName(1), this.GetLevel2FieldValue(1), 2);
      this.AddQueryItem(json, GetFieldName(36), GetFieldValue(36), 2);

      if (TransactionType() != 4)
      {
        this.AddQueryItem(json, "surcharge", this.Lw(), 2);
        this.AddQueryItem(json, "tip", this.Ly(), 2);
      }
      json.d();
      
      if (((StringHelper)this).N(this.La()) > 0)
      {
        json.m("clerk");
        json.F();
        this.AddQueryItem(json, "numericId", this.La(), 2);
        json.d();
      }

      WriteTransactionElement( json );

      WriteApiOptions(json);

      // Type 2 sends a card object holding only the token and skips the customer and device
      // objects. Other types use WriteCardData.
      if(TransactionType() == 2)
      {
        json.m("card");
        json.F();
        this.WriteTokenElement(json);
        json.d();
      }
      else WriteCardData(json);
      if (TransactionType() != 2)
      {
        this.WriteCustomerElement(json);
        this.WriteDeviceElement(json);
      }

      json.d(); // Close Request
    }
    this.SD(ByteTransform.ad(json.P()));
    this.Ac(xg.K());
    this.SetGatewayURL(tempPath1.K());

    // Check for exceptions BEFORE evaluating the result.
    try {this.SubmitRequestWithSplit();} catch(GatewayException) {}
    
    // The response code from SA(Dn()) is set only for the access-token call. Other modes rely on
    // the JSON parse or on UpdateApprovalStatus.
    if (this.accessMode == 1)
    {
      this.response.SetCode( this.SA(this.Dn()));
    }
    
    if (((StringHelper)this).N(this.response.GetPayload()) > 0)
    {
      this.AddJsonField(this.response.GetPayload());
      
      // The token is read with GetPropertySafe only after AddJsonField has set approved, and it
      // replaces the current reference.
      if (this.response.approved)
      {
        TextBuffer tempPath2 = new TextBuffer();
        tempPath2.P(this.GetPropertySafe("result/[1]/card/token/value"));
        this.SetReference(tempPath2.K());
      }
      
      if (this.accessMode == 1)
      {
        this.SetMerchantPassword(this.GetPropertySafe("result/[1]/credential/accessToken"));
      }
    }
    else
    {
      this.UpdateApprovalStatus();
    }

    return ret;
  }
  
  /// <summary>
  /// Writes an apiOptions entry only when GetHeaders() is true or CardFields.N() equals 1. It holds
  /// the name of field 43, level-2 field name 2, or both. With neither condition it writes nothing
  /// and returns 0.
  /// </summary>
  protected internal int WriteApiOptions(JsonWriter json)
  {
    int ret = 0;
    if (!this.GetHeaders() && !(this.CardFields.N() == 1)) return 0;  //No API Options
    json.m("apiOptions");
    json.R();
    if(this.GetHeaders())
    {
      json.h(this.GetFieldName(43), 2);
    }
    if (this.CardFields.N() == 1)
    {
      json.h(this.GetLevel2FieldName(2), 2);
    }
    json.T();

    return ret;
  }

  /// <summary>
  /// Builds the card object. Unless the type is 7, entryMode is "M" when the card is not present.
  /// When the card is present, it is "1" for cardInfo.d() 0, "2" for 1 or 6, and "M" for any other
  /// value. Type 7 also leaves out present and the DB type. securityCode needs a non-empty field 5
  /// and any type except 4. The object is passed under "card" only when o(card.P(), "{}") is
  /// non-zero.
  /// </summary>
  protected internal int WriteCardData(JsonWriter json)
  {
    int ret = 0;
     
    JsonWriter card = new JsonWriter(null, this);
    card.F();  
    if (TransactionType() != 7)
    {    
      if (!this.IsCardPresent)
      {
        card.d("entryMode", "M", 2);
      }
      else if (this.cardInfo.d() == 0)
      {
        card.d("entryMode", "1", 2);
      }
      else if (this.cardInfo.d() == 1 || this.cardInfo.d() == 6)
      {
        card.d("entryMode", "2", 2);
      }
      else
      {
        card.d("entryMode", "M", 2);
      }
    }
    this.AddQueryItem(card, GetFieldName(2), this.FormatExpirationDate(2), 2);
    this.AddQueryItem(card, this.GetFieldName(4), GetFieldValue(4), 2);  
    if (TransactionType() != 7)
    {
      this.AddQueryItem(card, "present", (IsCardPresent ? "Y" : "N"), 2);
    }
    this.AddQueryItem(card, GetFieldName(9), GetFieldValue(9), 2);
    this.AddQueryItem(card, GetFieldName(10), GetFieldValue(10), 2);
    
    if (TransactionType() != 7 && ((StringHelper)this).N(this.LO()) > 0)
    {
      this.AddQueryItem(card, "type", "DB", 2);
    }
    
    if(TransactionType() != 4 && ((StringHelper)this).N(GetFieldValue(5)) > 0)
    {
      card.m("securityCode");
      card.F();
      AddQueryItem(card, GetFieldName(6), GetFieldValue(6), 2);
      AddQueryItem(card, GetFieldName(5), GetFieldValue(5), 2);
      card.d();
    }
    this.WriteTokenElement(card);
    card.d();
    
    if(this.o(card.P(), "{}") != 0) json.d("card", card.P(), 0);
    return ret;
  }

  /// <summary>
  /// Writes a token object with the reference as value only when GetReference() passes the check.
  /// Otherwise it adds nothing to the writer it was given.
  /// </summary>
  protected internal int WriteTokenElement(JsonWriter json)
  {
    int ret = 0;
		
    if (((StringHelper)this).N(this.GetReference()) > 0)
    {
      json.m("token");
      json.F();
      AddQueryItem(json, "value", this.GetReference(), 2);
      json.d();    
    }
    return ret;
  }

  /// <summary>
  /// Writes fields 16, 14, 15 and 20, leaving out 16 and 20 for type 4. The customer object is
  /// attached only when o(customer.P(), "{}") is non-zero.
  /// </summary>
  protected internal int WriteCustomerElement(JsonWriter json)
  {
    int ret = 0;
    
    JsonWriter customer = new JsonWriter(null, this);
    customer.F();    
    if (TransactionType() != 4) this.AddQueryItem(customer, GetFieldName(16), GetFieldValue(16), 2);
    this.AddQueryItem(customer, GetFieldName(14), GetFieldValue(14), 2);
    this.AddQueryItem(customer, GetFieldName(15), GetFieldValue(15), 2);
    if (TransactionType() != 4) this.AddQueryItem(customer, GetFieldName(20), GetFieldValue(20), 2);  
    customer.d();
    
    if(this.o(customer.P(), "{}") != 0) json.d("customer", customer.P(), 0);
    return ret;
  }

  /// <summary>
  /// Manufacturer and model are skipped for type 4. terminalId and capability are always offered,
  /// capability with 0 as the last argument instead of 2, and the object is dropped when o compares
  /// it to "{}" as 0.
  /// </summary>
  protected internal int WriteDeviceElement(JsonWriter json)
  {
    int ret = 0;
    
    JsonWriter device = new JsonWriter(null, this);
    device.F();
    if (TransactionType() != 4)
    {
      this.AddQueryItem(device, "manufacturer", Lq(), 2);
      this.AddQueryItem(device, "model", this.LE(), 2);
    }
    this.AddQueryItem(device, "terminalId", this.GetTerminalId(), 2);
    this.AddQueryItem(device, "capability", qF(), 0);
    device.d();

    if(this.o(device.P(), "{}") != 0) json.d("device", device.P(), 0);
    return ret;
  }

  /// <summary>
  /// Builds the transaction object from fields 42 and 38, then adds optional groups. purchaseCard
  /// is added for types other than 2 and 4 when field 13, level-2 field 4 or field 39 is set. Field
  /// 41 is added for type 6. The indicator group is added for types other than 4 when any of
  /// GetMitType, the recurring indicator or the prior id is set. block and ksn are added for types
  /// other than 2 when LO() or LH() is set.
  /// </summary>
  protected internal int WriteTransactionElement(JsonWriter json)
  {
    int ret = 0;
    JsonWriter transaction = new JsonWriter(null, this);
    transaction.F();
    this.AddQueryItem(transaction, GetFieldName(42), GetFieldValue(42), 2);
    this.AddQueryItem(transaction, GetFieldName(38), GetFieldValue(38), 2);

    if ((TransactionType() == 2 || TransactionType() == 4) == false && (((StringHelper)this).N(this.GetFieldValue(13)) > 0 || ((StringHelper)this).N(GetLevel2FieldValue(4)) > 0 || ((StringHelper)this).N(this.GetFieldValue(39)) > 0))
    {
      transaction.m("purchaseCard");
      transaction.F();
      this.AddQueryItem(transaction, GetFieldName(13), GetFieldValue(13), 2);
      this.AddQueryItem(transaction, GetLevel2FieldName(4), GetLevel2FieldValue(4), 2);
      this.AddQueryItem(transaction, GetFieldName(39), GetFieldValue(39), 2);
      transaction.d();
    }
    
    if (TransactionType() == 6)
    {
      this.AddQueryItem(transaction, GetFieldName(41), GetFieldValue(41), 2);
    } 
    
    if (TransactionType() != 4 && (((StringHelper)this).N(this.GetMitType()) > 0 || ((StringHelper)this).N(this.GetRecurringIndicator()) > 0 || ((StringHelper)this).N(this.GetMitPriorTransId()) > 0))
    {
      this.AddQueryItem(transaction, "indicator", GetMitType(), 2);
      // usageIndicator is "01" when GetStoreCardOnFile() is true and "02" otherwise. It is written
      // together with the other three indicator values whenever that group is present.
      this.AddQueryItem(transaction, "usageIndicator", (this.GetStoreCardOnFile() == true ? "01" : "02"), 2);
      this.AddQueryItem(transaction, "scheduledIndicator", this.GetRecurringIndicator(), 2);
      this.AddQueryItem(transaction, "transactionId", this.GetMitPriorTransId(), 2);
    }
    
    if(TransactionType() != 2 && (((StringHelper)this).N( this.LO() ) > 0 || ((StringHelper)this).N(LH()) > 0))
    {
      this.AddQueryItem(transaction, "block", this.LO(), 2);
      this.AddQueryItem(transaction, "ksn", this.LH(), 2);
    }
           
    transaction.d();    
    
    if(this.o(transaction.P(), "{}") != 0) json.d("transaction", transaction.P(), 0);
    
    return ret;
  }
 
 

  }
}
