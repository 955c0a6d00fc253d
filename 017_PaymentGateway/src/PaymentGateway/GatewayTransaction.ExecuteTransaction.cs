/*
 * Runs one payment request for the selected gateway, from a public action call to a parsed
 * response. Sale, AuthOnly, Capture, Refund, Credit, VoidTransaction, ForceTransaction and AVSOnly
 * set transaction types 0, 1, 2, 3, 4, 5, 6 and 7 and then call ExecuteTransaction.
 * ExecuteTransaction checks the amount and type, saves some state, dispatches on the gateway id to
 * a request builder, and restores that state whether the builder returns or throws. Builders read
 * request values through GetFieldValue, GetLevel2FieldValue and GetLevel3FieldValue, whose integer
 * indices match the Inputs, Outputs and Pending name tables. They then send through a Submit
 * method and parse the payload with an Add method that ends in UpdateApprovalStatus. Parsed values
 * reach the shared response object through OnFieldValue, and GetResponseValue reads them back
 * using the same index numbering.
 */
using System;
using nsoftware.InPay;
using System.Text;

namespace PaymentGateway {
internal partial class GatewayTransaction : GatewayConfigurator{

  /// <summary>
  /// Creates ParameterPairs on first use and clears it on later calls, so pairs from an earlier
  /// request are not sent again; it returns whatever SetAmountFormat gives for the current
  /// GatewayId.
  /// </summary>
  public int ResetSpecialFields() {
    if (ParameterPairs == null) ParameterPairs = new LineItemList(); else ParameterPairs.Clear();
    return SetAmountFormat(GatewayId);
  }

  /// <summary>
  /// Transaction type 1. ret_code is never changed, so every action method returns 0. Outcomes are
  /// read from the response object, and failures arrive as GatewayException from
  /// ExecuteTransaction.
  /// </summary>
  public int AuthOnly() {
    int ret_code = 0;
    SetTransactionType(1);
    ExecuteTransaction();
    return ret_code;
  }

  /// <summary>
  /// Transaction type 7; sent through the same ExecuteTransaction path as the other actions.
  /// </summary>
  public int AVSOnly() {
    int ret_code = 0;
    SetTransactionType(7);
    ExecuteTransaction();
    return ret_code;
  }

  /// <summary>
  /// Transaction type 2. ExecuteTransaction calls T("") when it finishes, on success and on failure
  /// alike, so the value given to T here lasts only for this one call.
  /// </summary>
  public int Capture(string Code, string Msg) {
    int ret_code = 0;
    SetTransactionType(2);
    T(Code);
    N(Msg);
    ExecuteTransaction();
    return ret_code;
  }

  /// <summary>
  /// Transaction type 4, one of the three types (0, 1, 4) for which GetFieldValue case 8 throws
  /// when the card type has no gateway mapping.
  /// </summary>
  public int Credit() {
    int ret_code = 0;
    SetTransactionType(4);
    ExecuteTransaction();
    return ret_code;
  }

  /// <summary>
  /// An AuthCode for which StringHelper.N returns 0 is rejected with 593 before any state changes.
  /// Because the type is 6, ExecuteTransaction calls SetAuthCode("") afterwards, so the code does
  /// not carry over to the next transaction.
  /// </summary>
  public int ForceTransaction(string AuthCode) {
    int ret_code = 0;    
    if (((StringHelper)this).N(AuthCode) == 0) throw new GatewayException(593,"Force transactions require an AuthCode.");
    SetTransactionType(6);
    SetAuthCode(AuthCode);
    ExecuteTransaction();
    return ret_code;
  }

  /// <summary>
  /// Transaction type 3; ProcessLevel3Transaction checks for this type to send DbCr as "C" instead
  /// of "D". T is cleared again when ExecuteTransaction ends.
  /// </summary>
  public int Refund(string TransactionId,string PaymentGroupingCode) {
    int ret_code = 0;
    SetTransactionType(3);
    T(TransactionId);
    N(PaymentGroupingCode);
    ExecuteTransaction();
    return ret_code;
  }

  /// <summary>
  /// Transaction type 0, the first slot in the per-type tables such as Retries.
  /// </summary>
  public int Sale() {
    int ret_code = 0;
    SetTransactionType(0);
    ExecuteTransaction();
    return ret_code;
  }

  /// <summary>
  /// Transaction type 5; the transaction id passed to T is cleared by ExecuteTransaction once the
  /// call ends.
  /// </summary>
  public int VoidTransaction(string TransactionId) {
    int ret_code = 0;
    SetTransactionType(5);
    T(TransactionId);
    ExecuteTransaction();
    return ret_code;
  }

  /// <summary>
  /// Builds an XML summary of the last card transaction from request fields and the current
  /// response, writing into the shared sessionData buffer and returning its text. AVS results
  /// become separate street and zip verdicts of "Pass", "Fail" or "NotAvailable" before the XML is
  /// written.
  /// </summary>
  public string BuildCreditCardXml() {
    TextBuffer AVSStreet = new TextBuffer();
    TextBuffer AVSZip = new TextBuffer();
    TextBuffer ResultCode = new TextBuffer();
    ResultCode.P(response.GetAVSResult());
    // Gateway 43 sends a four-character AVS result. Its characters at positions 1 and 2 are digit
    // codes for zip and street: '0' or '1' gives "NotAvailable", '2' or '8' gives "Pass", and any
    // other digit leaves "Fail". A result of any other length leaves both buffers without a
    // verdict.
    if (base.GetGatewayId() == 43) {
      if (ResultCode.o() == 4) {
        AVSZip.P("Fail");
        AVSStreet.P("Fail");
        if (ResultCode.Vd(1) == '0' || ResultCode.Vd(1) == '1') AVSZip.P("NotAvailable");
        if (ResultCode.Vd(1) == '2' || ResultCode.Vd(1) == '8') AVSZip.P("Pass");
        if (ResultCode.Vd(2) == '0' || ResultCode.Vd(2) == '1') AVSStreet.P("NotAvailable");
        if (ResultCode.Vd(2) == '2' || ResultCode.Vd(2) == '8') AVSStreet.P("Pass");
      }
    } else {        
      // Every other gateway is judged on the first character of the AVS result. For example, 'A'
      // gives street Pass with zip Fail, 'W' gives street Fail with zip Pass, and 'X' or 'Z' give
      // both Pass. An unlisted letter falls to the default and fails both.
      switch (ResultCode.Vd(0)) {
        case 'A':
          AVSStreet.P("Pass");
          AVSZip.P("Fail");
          break;
        case 'E':
          AVSStreet.P("NotAvailable");
          AVSZip.P("NotAvailable");
          break;
        case 'N':
          AVSStreet.P("Fail");
          AVSZip.P("Fail");
          break;
        case 'P':
          AVSStreet.P("NotAvailable");
          AVSZip.P("NotAvailable");
          break;
        case 'R':
          AVSStreet.P("NotAvailable");
          AVSZip.P("NotAvailable");
          break;
        case 'S':
          AVSStreet.P("NotAvailable");
          AVSZip.P("NotAvailable");
          break;
        case 'U':
          AVSStreet.P("NotAvailable");
          AVSZip.P("NotAvailable");
          break;
        case 'W':
          AVSStreet.P("Fail");
          AVSZip.P("Pass");
          break;
        case 'X':
          AVSStreet.P("Pass");
          AVSZip.P("Pass");
          break;
        case 'Z':
          AVSStreet.P("Pass");
          AVSZip.P("Pass");
          break;
        default:
          AVSStreet.P("Fail");
			    AVSZip.P("Fail");         
          break;
      }
    }
    // sessionData is shared with other members, so it is reset here before the XML starts; the
    // returned string is read from it at the end.
    sessionData.a();
    sessionData.h("<CreditCardTxnInfo><CreditCardTxnInputInfo>");
    Encoder.B(sessionData, "CreditCardNumber", cardInfo.X(), true);
    Encoder.B(sessionData, "ExpirationMonth", GetFieldValue(2), true);
    // ResultCode is reused for the expiration year: the literal "20" goes ahead of the two-digit
    // year from GetFieldValue(3), which pads values under 10 with a leading "0".
    ResultCode.a();
    ResultCode.P("20");
    ResultCode.h(GetFieldValue(3));
    Encoder.B(sessionData, "ExpirationYear", ResultCode.K(), true);
    Encoder.B(sessionData, "NameOnCard", GetFieldValue(7), true);
    Encoder.B(sessionData, "CreditCardAddress", billingInfo.GetAddress(), true);
    Encoder.B(sessionData, "CreditCardPostalCode", billingInfo.GetZip(), true);
    // The empty elements here and below are still written, with the same final true argument as
    // the filled ones, so the element list stays fixed.
    Encoder.B(sessionData, "CommercialCardCode", "", true);
    sessionData.h("</CreditCardTxnInputInfo><CreditCardTxnResultInfo>");
    Encoder.B(sessionData, "ResultCode", response.GetCode(), true);
    Encoder.B(sessionData, "ResultMessage", response.GetText(), true);
    Encoder.B(sessionData, "CreditCardTransId", response.GetTransactionId(), true);
    Encoder.B(sessionData, "MerchantAccountNumber", GetMerchantLogin(), true);
    Encoder.B(sessionData, "AuthorizationCode", response.GetApprovalCode(), true);
    Encoder.B(sessionData, "AVSStreet", AVSStreet.K(), true);
    Encoder.B(sessionData, "AVSZip", AVSZip.K(), true);
    Encoder.B(sessionData, "ReconBatchId", "", true);
    Encoder.B(sessionData, "PaymentGroupingCode", "", true);
    // Only an approved response, as set by UpdateApprovalStatus, is reported as "Completed";
    // declines and errors alike read "Unknown".
    Encoder.B(sessionData, "PaymentStatus",  response.IsApproved() ? "Completed" : "Unknown", true);
    Encoder.B(sessionData, "TxnAuthorizationTime", "", true);
    Encoder.B(sessionData, "TxnAuthorizationStamp", "", true);
    sessionData.h("</CreditCardTxnResultInfo></CreditCardTxnInfo>");
    return sessionData.K();
  }

  /// <summary>
  /// A type is accepted only when its Retries slot is not "NULL". The range check runs only for
  /// gateway 6 outside inquiry and listing modes; other gateways index Retries directly with the
  /// given type.
  /// </summary>
  protected internal void ValidateTransactionType(int TransType) {
    TextBuffer ErrorBuf = new TextBuffer();
    ErrorBuf.P("Invalid transaction type for this gateway.");
    if ((TransType < 0 || TransType >= Retries.L()) && (base.GetGatewayId() == 6 && !IsInquiry) && !IsListing)
      throw new GatewayException(593,ErrorBuf.K());

    // Retries holds one entry per transaction type, and GetFieldValue case 35 returns the same
    // entry, so a "NULL" slot means the gateway has no code for that action and error 593 is
    // raised.
    if (o(Retries.G(TransType), "NULL") == 0) throw new GatewayException(593,ErrorBuf.K());
  }

  /// <summary>
  /// Maps 1 to 12 to English month names. Both 0 and any out-of-range index give an empty string,
  /// so a bad month never throws here.
  /// </summary>
  private string GetMonthName(int index) {	
    switch (index) {
      case 0: return "";
      case 1: return "January";
      case 2: return "February";
      case 3: return "March";
      case 4: return "April";
      case 5: return "May";
      case 6: return "June";
      case 7: return "July";
      case 8: return "August";
      case 9: return "September";
      case 10: return "October";
      case 11: return "November";
      case 12: return "December";
    }
    return "";
  }

  /// <summary>
  /// Accepts only the words "True" and "False" as o matches them; any other text, including an
  /// empty string, throws 508.
  /// </summary>
  private string ParseTrueFalse(string BoolStr) {
    if (o(BoolStr, "True") == 0)  return FormatLevel2TrueFalse(true);
    if (o(BoolStr, "False") == 0) return FormatLevel2TrueFalse(false);
    throw new GatewayException(508, "Invalid True/False value specified.");
  }

  /// <summary>
  /// The gateway's true/false wording comes from Pointers.G(2), defaulting to "True/False" when
  /// that slot is "NULL". The part before the slash stands for true and the part after it for
  /// false, so a setting of "Y/N" gives "Y" or "N".
  /// </summary>
  private string FormatLevel2TrueFalse(bool FromString) {
    TextBuffer TrueFalse = new TextBuffer();
    int TrueIndex;
    if (o(Pointers.G(2), "NULL") == 0) {
      TrueFalse.P("True/False");      
    } else {
      TrueFalse.P(Pointers.G(2));
    }
    // A setting with no slash cannot be split into two words, so it is rejected with 508 rather
    // than returning a partial value.
    if ((TrueIndex = TrueFalse.Vy("/")) < 0) {
      throw new GatewayException(508, "Invalid True/False values specified for Level2 data.");		
    }
    if (FromString) {
      TrueFalse.F(0,TrueIndex);
    } else {
      TrueFalse.R(TrueIndex + 1);
    }
    return TrueFalse.K();
  }

  /// <summary>
  /// Builds the month (FieldID 2) or year (FieldID 3) text from the gateway's date pattern in
  /// Pointers.G(3). It walks the pattern one character at a time: an 'M' run writes the month, a
  /// 'Y' run writes the year, and any other character, such as a slash, is copied through.
  /// </summary>
  private string FormatExpirationDate(int FieldID) {
    int Counter;
    if (FieldID != 2 && FieldID != 3) {
      throw new GatewayException(508, "Invalid FieldID specified for formatting the Expiration Date.");
    }
    TextBuffer ExpDate = new TextBuffer();
    TextBuffer DateFormat = new TextBuffer();
    DateFormat.P(Pointers.G(3));
    DateFormat.d();
    // For the month field with no 'M' in the pattern, the raw month value is taken as is and the
    // pattern buffer is reset. For the year field, the loop on Vb('M') keeps calling Va(1) for as
    // long as Vb still reports an 'M' at or after index 0.
    if ((FieldID == 2) && (DateFormat.Vy("M") < 0)) {
      ExpDate.P(GetFieldValue(2));
      DateFormat.a();
    } else if ((FieldID == 3) && (DateFormat.Vy("M") >= 0)) {	
      while (DateFormat.Vb('M') >= 0) {
        DateFormat.Va(1);
      }
    }
    for (Counter = 0; Counter < DateFormat.o(); Counter++) {
      if (DateFormat.Vd(Counter) == 'M') {
        // A month run must be at least two characters for FieldID 2, or 508 is thrown. A third 'M'
        // switches from the two-digit number to the name from GetMonthName, so "MMM" with month
        // "03" gives "March".
        Counter++;
        if (DateFormat.Vd(Counter) != 'M' && FieldID == 2) {
          throw new GatewayException(508, "Invalid Expiration Date Format specified.");
        }
        if (DateFormat.Vd(Counter + 1) == 'M') ExpDate.h(GetMonthName(((StringHelper)this).i(GetFieldValue(2)))); else ExpDate.h(GetFieldValue(2));
        // When the gateway has its own year field name (Inputs slot 3 is not "NULL"), the loop
        // stops after the month so the year is not repeated in the month value.
        if (o(Inputs.G(3), "NULL") != 0) Counter = DateFormat.o();
      } else if (DateFormat.Vd(Counter)== 'Y') {
        Counter++;
        if (DateFormat.Vd(Counter) != 'Y') {
          throw new GatewayException(508, "Invalid Expiration Date Format specified.");
        }
        // "YY" writes the year value as stored. A four-letter "YYYY" run puts "20" ahead of it,
        // and if the year is empty the whole result is "", so a bare "20" is never sent.
        if (Counter + 1 < DateFormat.o() && DateFormat.Vd(Counter + 1) == 'Y') {
          Counter += 2;
          if (Counter > DateFormat.o() || DateFormat.Vd(Counter) != 'Y') {
            throw new GatewayException(508, "Invalid Expiration Date Format specified.");
          }
          ExpDate.h("20");
          if (((StringHelper)this).N(GetFieldValue(3)) == 0) return ""; 
        }
        ExpDate.h(GetFieldValue(3));
      } else {
        ExpDate.o(DateFormat.Vd(Counter));
      }	            
    }
    return ExpDate.K();	
  }

  protected internal string GetFieldName(int FieldID) {	
    return Inputs.G(FieldID);
  }

  /// <summary>
  /// Returns the request value for a field index, using the same numbering as the Inputs name
  /// table. Many cases write into the shared ScratchBuffer and return its text, so each call
  /// replaces what the previous call put there. Missing card, billing and shipping records are
  /// created empty first, so no case meets a null record.
  /// </summary>
  protected internal string GetFieldValue(int FieldID) {
    ScratchBuffer.a();
    if (cardInfo == null) cardInfo = new EpCardRecord("", -1, -1);
    if (billingInfo == null) billingInfo = new Customer();
    if (shippingInfo == null) shippingInfo = new Subscription();        
    switch (FieldID) {
      case 0:
        return GetMerchantLogin();
      case 1:
        return base.GetMerchantPassword();        
      case 2:
        // Month and year return "" when unset (-1) or when cardInfo.v() is false. Values under 10
        // get a leading "0": 7 goes through the padding branch, while 11 skips it.
        if (cardInfo.i() == -1 || !cardInfo.v()) return "";
        ScratchBuffer.a();
        if (cardInfo.i() < 10) ScratchBuffer.P("0"); 
        ScratchBuffer.y(cardInfo.i());
        return ScratchBuffer.K();        
      case 3:
        if (cardInfo.R() == -1 || !cardInfo.v()) return "";        
        ScratchBuffer.a();
        if (cardInfo.R() < 10) ScratchBuffer.P("0");        
        ScratchBuffer.y(cardInfo.R());
        return ScratchBuffer.K();        
      case 4:
        if (cardInfo.v()) return cardInfo.X(); else return "";        
      case 5:
        if (cardInfo.v()) return cardInfo.W(); else return "";        
      case 6:
        // The card-related lookup is skipped when Cache is empty, when the gateway has no name for
        // this field, or when cardInfo.v() is false.
        if (Cache.L() == 0) return "";
        if (o(Inputs.G(FieldID), "NULL") == 0) return "";
        if (cardInfo.v()) return Cache.G(((CardData)cardInfo).u()); else return "";        

      case 7:
        // When no full name is stored, one is built as first name, a space only when both parts
        // are present, then last name, and it is saved back into billingInfo. Later reads
        // therefore return the stored name, even if first or last name change afterwards.
        if (((StringHelper)this).N(billingInfo.GetFullName()) == 0) {
          ScratchBuffer.P(billingInfo.GetFirstName());
          if (ScratchBuffer.o() > 0 && ((StringHelper)this).N(billingInfo.GetLastName()) > 0) ScratchBuffer.h(" ");
          ScratchBuffer.h(billingInfo.GetLastName());
          billingInfo.SetFullName(ScratchBuffer.K());
        }
        return billingInfo.GetFullName();
      case 8:
        if (o(Inputs.G(8), "NULL") == 0) return "";
        // A card type value from 1 to 10 indexes Keys directly. Other values are resolved through
        // Encoder.E, and an index past the end of Keys gives "".
        if (cardInfo.m() > 0 && cardInfo.m() < 11) {
          return Keys.G(cardInfo.m());
        } else {
          int cc_index;
          cc_index = Encoder.E(cardInfo);
          if (cc_index >= Keys.L()) return "";
          // A card type the gateway cannot map is an error only for Sale, AuthOnly and Credit
          // (types 0, 1, 4). Other actions send the field empty instead.
          if (o(Keys.G(cc_index), "NULL") == 0 && (TransactionType() == 0 || TransactionType() == 1 || TransactionType() == 4)) {
            throw new GatewayException(511, "Invalid credit card type for this Gateway. Please see help file.");
          }
          if (o(Keys.G(cc_index), "NULL") == 0) return "";
          return Keys.G(cc_index);
        }
      case 9:
        if (cardInfo.K()) return cardInfo.S(); else return "";        
      case 10:
        if (cardInfo.cj()) return cardInfo.S(); else return "";
      case 11:
        return LO();
      case 12:
        return LH();
      case 13:
        return billingInfo.GetCustomerId();
      case 14:
        // Gateways with no separate last-name field (Inputs slot 15 is "NULL") get the joined
        // first and last name in this field; otherwise only the first name is sent. Case 25
        // applies the same rule to shipping names using slot 26.
        if (o(Inputs.G(15), "NULL") == 0) {
          ScratchBuffer.P(billingInfo.GetFirstName());
          if (ScratchBuffer.o() > 0 && ((StringHelper)this).N(billingInfo.GetLastName()) > 0) ScratchBuffer.h(" ");
          ScratchBuffer.h(billingInfo.GetLastName());
          return ScratchBuffer.K();
        } else return billingInfo.GetFirstName();        
      case 15:
        return  billingInfo.GetLastName();        
      case 16:
        return billingInfo.GetAddress();
      case 17:
        return billingInfo.GetAddress2();
      case 18:
        return billingInfo.GetCity();
      case 19:
        return billingInfo.GetState();
      case 20:
        return billingInfo.GetZip();
      case 21:
        return billingInfo.GetCountry();
      case 22:
        return billingInfo.GetEmail();
      case 23:
        return billingInfo.GetPhone();
      case 24:
        return billingInfo.GetFax();
      case 25:
        if (o(Inputs.G(26), "NULL") == 0) {
          ScratchBuffer.P(shippingInfo.GetFirstName());
          if (ScratchBuffer.o() > 0 && ((StringHelper)this).N(shippingInfo.GetLastName()) > 0) ScratchBuffer.h(" ");
          ScratchBuffer.h(shippingInfo.GetLastName());
          return ScratchBuffer.K();          
        } else return shippingInfo.GetFirstName();        
      case 26:
        return shippingInfo.GetLastName();        
      case 27:
        return shippingInfo.GetAddress();        
      case 28:
        return shippingInfo.GetAddress2();        
      case 29:
        return shippingInfo.GetCity();        
      case 30:
        return shippingInfo.GetState();
      case 31:
        return shippingInfo.GetZip();
      case 32:
        return shippingInfo.GetCountry();
      case 33:
        return shippingInfo.GetEmail();
      case 34:
        return shippingInfo.GetPhone();
      case 35:
        if (o(Inputs.G(35), "NULL") == 0) return "";
        // Returns the gateway's code for the current transaction type from the same Retries table
        // that ValidateTransactionType checks.
        return Retries.G(TransactionType());
      case 36:
        return GetTransactionAmount();
      case 37:
        return base.GetCurrencyCode();
      case 38:
        return u();
      case 39:
        return P();
      case 40:
        return this.GetInvoiceNumber();
      case 41:
        return OrderType.K();
      case 42:
        return T();
      case 43:
        if (o(Inputs.G(43), "NULL") == 0) return "";
        return FormatLevel2TrueFalse(flag002);
      case 44:
        if (o(Inputs.G(44), "NULL") == 0) return "";
        if (Results.L() == 0) return "";
        // Results holds one value per mode: index 1 is used in test mode and index 0 otherwise,
        // and an empty table gives "".
        return Results.G(this.GetTestMode() ? 1 : 0);
      case 45: 
        return qM();
      case 46:
        return qj(); 
      case 47:
        return qk();        
      default:
        throw new GatewayException(508, "Error Indexing FieldVals.");
    }
  }

  private string GetLevel2FieldName(int index) {
    return Outputs.G(index);
  }

  /// <summary>
  /// Returns Level 2 values from CardFields for indices 0 to 6, numbered like the Outputs name
  /// table. Slots named "NULL" give "" before the switch, and index 2 turns flag 1 or 2 into the
  /// gateway's true or false word, with any other flag giving "".
  /// </summary>
  private string GetLevel2FieldValue(int index) {
    string retVal;
    if (index < 0 || index > Outputs.L()) {
      throw new GatewayException(508, "Error Indexing Level2 FieldVals.");
    }
    if (o(GetLevel2FieldName(index), "NULL") == 0) retVal = "";
    else switch (index) {
        case 0:
          retVal = CardFields.q();
          break;
        case 1:
          retVal = CardFields.ee();
          break;
        case 2:
          if (CardFields.N() == 1) retVal = FormatLevel2TrueFalse(true); 
          else {
            if (CardFields.N()==2) retVal = FormatLevel2TrueFalse(false); 
            else retVal = "";
          }
          break;
        case 3:
          retVal = CardFields.F();
          break;
        case 4:
          retVal = CardFields.ec();
          break;
        case 5:
          retVal = CardFields.y();
          break;
        case 6:
          retVal = CardFields.W();
          break;
        default:
          throw new GatewayException(508, "Error Indexing Level2 FieldVals.");
      }
    return retVal;
  }

  private string GetLevel3FieldName(int index) {
     return Pending.G(index);
  }

  /// <summary>
  /// Returns one Level 3 value for a line item, with field indices matching the Pending name table.
  /// Indices that are in range but have no case in the switch throw 508, as out-of-range indices
  /// do, while slots named "NULL" give "".
  /// </summary>
  private string GetLevel3FieldValue(int itemIndex,int index) {
    string retVal;
    if (itemIndex >= 0 && itemIndex <= lineItems.GetLineItemCount() && index >= 0 && index <= Pending.L()) {
      if (o(GetLevel3FieldName(index), "NULL") == 0) retVal = "";
      else {
        ScratchBuffer.a();
        switch (index) {
          case 1:                                                 //Commodity Code;
            retVal = lineItems.GetCommodityCode(itemIndex);
            break;
          case 3:
            retVal = lineItems.GetDescription(itemIndex);
            break;
          case 7:
            retVal = lineItems.GetDiscountAmount(itemIndex);
            break;
          case 8:                          
            retVal = lineItems.GetDiscountRate(itemIndex);
            break;
          case 2:                          
            retVal = lineItems.GetName(itemIndex);
            break;
          case 6:
            retVal = lineItems.GetProductCode(itemIndex);
            break;                          
          case 0:                          
            ScratchBuffer.a();
            // Quantity is numeric, so it is formatted through ScratchBuffer; that buffer is reset
            // first because it is shared with GetFieldValue.
            ScratchBuffer.y(lineItems.GetQuantity(itemIndex));
            retVal = ScratchBuffer.K();
            break;                                     
          case 10:                          
            // The taxable flag uses the gateway's own true/false wording from
            // FormatLevel2TrueFalse.
            retVal = FormatLevel2TrueFalse(lineItems.GetTaxable(itemIndex));
            break;                                     
          case 11:                          
            retVal = lineItems.GetTaxAmount(itemIndex);
            break;                                     
          case 12:                          
            retVal = lineItems.GetTaxRate(itemIndex);
            break;                                     
          case 13:                          
            retVal = lineItems.GetTaxType(itemIndex);
            break;            
          case 9:                          
            retVal = lineItems.GetTotal(itemIndex);
            break;                                               
          case 5:                          
            retVal = lineItems.GetUnitCost(itemIndex);
            break;                                               
          case 4:                          
            retVal = lineItems.GetUnits(itemIndex);
            break;                                               
          default:
            throw new GatewayException(508, "Error Indexing Level3 FieldVals.");
        }
      }
    } else {
      throw new GatewayException(508, "Error Indexing Level3 FieldVals.");
    }

    return retVal;
  }

  /// <summary>
  /// Index numbering here must match OnFieldValue, which fills the same response properties; index
  /// 11 is read through qv while OnFieldValue writes it through OG.
  /// </summary>
  protected internal string GetResponseValue(int index) {
    switch (index) {
      case 2:
        return response.GetApprovalCode();        
      case 7:
        return response.GetDocumentId();        
      case 5:
        return response.GetAVSResult();
      case 0:
        return response.GetCode();
      case 4:
        return response.GetCVVResult();
      case 9:
        return response.GetErrorCode();
      case 10:
        return response.GetErrorText();
      case 6:
        return response.GetInvoiceNumber();
      case 8:
        return response.GetProcessorCode();
      case 1:
        return response.GetText();
      case 3:
        return response.GetTransactionId();
      case 11:
        return qv();                 
      default:
        throw new GatewayException(508, "Error Indexing ResponseVals.");
    }
  }

  /// <summary>
  /// Called with each parsed response value. Carriage returns, line feeds and double quotes are
  /// removed and the text goes through Encoder.F, after which it is stored in the response property
  /// for that index. Unknown indices throw 508.
  /// </summary>
  protected internal override int OnFieldValue (int index, string val) {
    int ret_code = 0;
    TextBuffer SafeVal = new TextBuffer();       // Check/strip - CR LF Quotes
    SafeVal.P(val);
    SafeVal.Vf('\r');
    SafeVal.Vf('\n');
    SafeVal.Vf('"');
    Encoder.F (SafeVal);
    switch (index) {
      case 2:       
        response.SetApprovalCode(SafeVal.K());        
        break;
      case 7:
        response.SetDocumentId(SafeVal.K());        
        break;
      case 5:
        response.SetAVSResult(SafeVal.K());        
        break;
      case 0:
        response.SetCode(SafeVal.K());        
        break;
      case 4:
        response.SetCVVResult(SafeVal.K());        
        break;
      case 9:
        response.SetErrorCode(SafeVal.K());        
        break;
      case 10:
        response.SetErrorText(SafeVal.K());        
        break;
      case 6:
        response.SetInvoiceNumber(SafeVal.K());        
        break;
      case 8:
        response.SetProcessorCode(SafeVal.K());        
        break;
      case 1:
        response.SetText(SafeVal.K());        
        break;
      case 3:
        response.SetTransactionId(SafeVal.K());        
        break;
      case 11:
        OG(SafeVal.K());        
        break;
      default:
        throw new GatewayException(508, "Error Indexing ResponseVals.");        
    }
    return ret_code;
  }

  /// <summary>
  /// Copies every named request field, then every RequestKeys pair, into the outgoing parameters
  /// through S. With FormatOnly false, empty values are left out; with true, every field is written
  /// even when empty. Fields named "NULL" or "FILLER" are never written.
  /// </summary>
  private int CopyFieldsFromRequest(bool FormatOnly) {
    int retval = 0, i;
    for (i = 0; i < Inputs.L(); i++) {
      // Month and year go through FormatExpirationDate only when the gateway defines a date
      // pattern; otherwise they fall to the general branch and are sent as the plain two-digit
      // values.
      if ((i == 2 || i == 3) && o(Pointers.G(3), "NULL") != 0) {
        if (o(GetFieldName(i), "NULL") == 0 ||  o(GetFieldName(i),"FILLER") == 0) continue;
        TextBuffer v = new TextBuffer();
        v.P(FormatExpirationDate(i));
        if (FormatOnly || v.o() > 0) this.S(GetFieldName(i), v.K());
      } else {
        // GetFieldValue is called a second time to produce the value after the emptiness test;
        // that is harmless because each case rebuilds its result from the current state.
        if ((FormatOnly || ((StringHelper)this).N(GetFieldValue(i)) > 0) && o(GetFieldName(i), "NULL") != 0 &&  o(GetFieldName(i), "FILLER") != 0)  this.S(GetFieldName(i), GetFieldValue(i));
      }
    }
    // Extra request key/value pairs follow the mapped fields and obey the same FormatOnly rule for
    // empty values.
    for (i = 0; i < RequestKeys.L(); i++) {
      if (FormatOnly ||  ((StringHelper)this).N(GetRequestValue(i)) > 0) this.S(GetRequestKey(i), GetRequestValue(i));
    }
    return retval;
  }

  /// <summary>
  /// Sends Level 2 data only when an aggregate is present or FormatOnly is set. CardFields is
  /// loaded from that aggregate before any Level 2 value is read.
  /// </summary>
  private int FillLevel2Data(bool FormatOnly) {
    int retval = 0, i;
    if (((StringHelper)this).N(GetLevel2Aggregate()) > 0 || FormatOnly) {
      CardFields.L(GetLevel2Aggregate());
      for (i = 0; i < Outputs.L(); i++) {
        // When the Level 2 name at index 4 is the same as the name of field 31 (the shipping zip
        // from GetFieldValue), the Level 2 value is sent only if the shipping zip is empty, so the
        // parameter is not written twice.
        if (i == 4 && o(GetLevel2FieldName(4), GetFieldName(31)) == 0) {
          if (((StringHelper)this).N(GetFieldValue(31)) == 0) {
            if ((FormatOnly || ((StringHelper)this).N(GetLevel2FieldValue(4)) > 0) && o(GetLevel2FieldName(4), "NULL") != 0 &&  o(GetFieldName(4), "FILLER") != 0) {
              this.S(GetLevel2FieldName(4), GetLevel2FieldValue(4));
            }
          }
        } else {
          if ((FormatOnly || ((StringHelper)this).N(GetLevel2FieldValue(i)) > 0) && o(GetLevel2FieldName(i), "NULL") != 0 && o(GetLevel2FieldName(i), "FILLER") != 0) {
            this.S(GetLevel2FieldName(i), GetLevel2FieldValue(i));
          }
        }
      }
      // Extra name/value pairs held in CardFields are written last, with no emptiness or name
      // filtering.
      for (i = 0; i < CardFields.es(); i++) {        
        this.S(CardFields.a(i), CardFields.y(i));
      }
    }
    return retval;
  }

  /// <summary>
  /// Fills tmp with one entry per form part, made from the part's value followed by "=" and its
  /// field name, and then sorts the list in place.
  /// </summary>
  private int SortParameters2(StringList tmp) {		//Alphabetize Array
    int retval = 0, i;
    TextBuffer tmp1 = new TextBuffer();
    for (i = 0; i < base.T(); i++) {
      FormDataPart temp = this.q(i);
      tmp1.P(temp.J());
      tmp1.d();
      tmp.o(tmp1.K());
      tmp.a("=");
      tmp.a(temp.GetFieldName());
    }
    tmp1.a();
    // Insertion sort: each entry is lifted out, larger earlier entries (where R returns above 0)
    // shift one place right, and the entry drops into the gap. The cost is quadratic in the number
    // of parameters.
    for (i = 1; i < tmp.L(); i++) {
      tmp1.P(tmp.G(i));
      int j = i - 1;
      while ((j >= 0) && (R(tmp.G(j), tmp1.K()) > 0)) {
         tmp.d(j + 1,tmp.G(j));
         j = j - 1;
      }
      tmp.d(j + 1,tmp1.K());
    }
    return retval;
  }

  /// <summary>
  /// The raw response is stored in the payload on both success and failure, so parsers and callers
  /// can inspect what the gateway returned even when an exception is rethrown.
  /// </summary>
  private int SubmitRequest() {
    int ret_code = 0;
    try {
      Sw(GetGatewayURL());
      SO(1);
    }
    catch (GatewayException e) {
      response.SetPayload(GetRawResponse());
      throw e;
    }    
    response.SetPayload(GetRawResponse());
    return ret_code;
  }

  /// <summary>
  /// When RawRequestData has content it is passed to SD before the request is sent with SO(2); the
  /// payload is stored either way.
  /// </summary>
  private int SubmitRequestWithSplit() {
    int ret_code = 0;
    try {
      if (RawRequestData.o() > 0) {
        SD(RawRequestData.i());
      }
      Sw(GetGatewayURL());
      SO(2);
    }
    catch (GatewayException e) {
      response.SetPayload(GetRawResponse());          
      throw e;
    }
    response.SetPayload(GetRawResponse());
    return ret_code;
  }

  /// <summary>
  /// Chooses the split path when RawRequestData has content and the plain send through C otherwise.
  /// The payload is stored again here after the inner method has stored it.
  /// </summary>
  private int SubmitRequestOrRetry() {    
    int ret_code = 0;
    try {
      if (RawRequestData.o() > 0) {
        SubmitRequestWithSplit();
      } else {
        Sw(GetGatewayURL());
        ((GatewayBase)this).C();
      }
    }
    catch (GatewayException e) {
      response.SetPayload(GetRawResponse());
      throw e;
    } 
    response.SetPayload(GetRawResponse());
    return ret_code;
  }

  /// <summary>
  /// Each Add method parses the payload into the parsed-value tables in its own format and then
  /// recomputes approval. This one uses ParseResponse, the next three use delimited text, XML with
  /// root "/" and JSON with root "/json/", so a new parser must also end with UpdateApprovalStatus.
  /// </summary>
  private int AddTrackData(string URL) {
    int ret_code = 0;
    ParseResponse(Errors, URL);
    UpdateApprovalStatus();
    return ret_code;
  }

  private int AddDelimitedField(string URL, char QueryChar, bool appendQ) {
    int ret_code = 0;
    SplitDelimited(Errors, URL, QueryChar, appendQ);
    UpdateApprovalStatus();
    return ret_code;
  }

  private int AddSeparatedField(string URL) {
    int ret_code = 0;
    ParseXmlResponse(Errors, URL,"/");
    UpdateApprovalStatus();
    return ret_code;
  }

  private int AddJsonField(string URL) {
    int ret_code = 0;
    ParseJsonResponse(Errors, URL, "/json/");
    UpdateApprovalStatus();
    return ret_code;
  }

  
  /// <summary>
  /// Approval depends only on whether Buffer.C returns a non-negative value for the response code,
  /// so it is reset on every parse rather than kept from a previous one.
  /// </summary>
  private int UpdateApprovalStatus() {    
    if (Buffer.C(response.GetCode()) >= 0) response.SetApproved(true);
    else response.SetApproved(false);
    return 0;
  }

  /// <summary>
  /// Gateway 104 with IsReferenceOnly skips both the type and the amount checks, since it returns
  /// before ValidateTransactionType.
  /// </summary>
  private int ValidateAmount() {
    int retval = 0;
    if (base.GetGatewayId() == 104 && IsReferenceOnly) return retval;
      
    ValidateTransactionType(TransactionType());
    // Pointers.G(0) sets the amount style. With "True", a non-empty amount must contain a decimal
    // point ("10.00" passes, "1000" throws 511), except for gateway 6 inquiries. With "False", it
    // must be whole pennies ("1000" passes, "10.00" throws). Empty amounts are not checked.
    if (o(Pointers.G(0), "True") == 0 && amount.o() > 0) {
      if (base.GetGatewayId() == 6 && IsInquiry) {
      } else {
        if (amount.Vy(".") == -1) throw new GatewayException(511, "TransactionAmount must be specified with a decimal point.");
      }
    } else if (o(Pointers.G(0), "False") == 0 && amount.o() > 0) {
      if (amount.Vy(".") != -1) throw new GatewayException(511, "TransactionAmount must be formatted as the number of pennies with no decimal point.");
    }    
    return retval;
  }

  /// <summary>
  /// Runs one transaction. Amount handling, the id check and validation come first, then the parse
  /// state is cleared, some connection state is saved, and the switch calls one gateway-specific
  /// builder. The same restore steps run in the catch block and after success, so a failed call
  /// leaves the URL, amount and related values as they were before it.
  /// </summary>
  private int ExecuteTransaction() {
    int ret_code = 0;
    TextBuffer Resp = new TextBuffer();
    Resp.P(u());
    // Field 42 returns T() and field 38 returns u() in GetFieldValue. When a gateway gives both
    // the same parameter name and T() is not empty, G("") is called; the u() value saved in Resp
    // is passed back to G when the call ends.
    if (((StringHelper)this).N(T()) > 0 && base.GetGatewayId() > 0) {
      if (o(Inputs.G(42), Inputs.G(38)) == 0) {
        G("");
      }
    } 
    // GatewayId 0 means no gateway was chosen; this is checked after Resp is captured but before
    // any amount or state change.
    if (GatewayId == 0) throw new GatewayException(510, "Must specify gateway");
    TextBuffer GI = new TextBuffer();
    TextBuffer Dummy;
    GI.P(GetTransactionAmount());
    // The amount is reformatted only when an amount format is set and the value behind
    // GetTransactionAmount is non-empty. The original is kept in GI and written back through N when
    // the call ends.
    if (GetAmountFormat() > 0 && ((StringHelper)this).N(GetTransactionAmount()) > 0) {
      Dummy = new TextBuffer();
      Dummy.P(GetTransactionAmount());
      FormatAmount(Dummy, Pointers.G(0));
      N(Dummy.K());
    } 
    // Validation runs after amount formatting, so the decimal-point rule applies to the formatted
    // value.
    ValidateAmount();
    LoadPairs(ParameterPairs);
    // Response fields and every parsed-name, parsed-value, delimited, XML and JSON store are
    // cleared, so values from the previous transaction cannot leak into this one.
    response.Reset();
    ParsedNames.C();
    ParsedValues.C();
    DelimitedValues.C();
    XmlDocument.T();
    JsonDocument.L();
    P(0);
    
    // base.DT() is captured in Saved and passed to AF after K(2), Ac(LP()) and C(0) have run.
    TextBuffer Saved = new TextBuffer();
    TextBuffer SavedResp = new TextBuffer();    
    Saved.P(base.DT());
    this.K(2);
    Ac(LP());   
    C(0);
    AF(Saved.K());
    // The gateway URL is saved because builders may change it; it is restored in both exit paths.
    SavedResp.P(GetGatewayURL());
    try {
      // Each gateway id maps to exactly one builder, and several ids share a builder. An id with
      // no case falls through without sending anything and still goes through the restore steps.
      switch (base.GetGatewayId()) {
      case 18:
        ProcessLevel3Transaction();
        break;
      case 86:
        SubmitFormRequest();
        break;
      case 78:
        ProcessSoapResponse();
        break;
      case 35:
        BuildFormData();
        break;
      case 68:
        BuildAdyenSoapRequest();
        break;
      case 105:
        ProcessCustomerVault();
        break;
      case 1:
        BuildAuthorizeNetForm();
        break;
      case 85:
        BuildCustomerProfileTransaction();
        break;
      case 96:
        SubmitAuthorizeNetRequest();
        break;
      case 13:
        ProcessGiftCardTransaction();
        break;
      case 69:
        SendOgoneRequest();
        break;
      case 53:
        SubmitLevel3Transaction();
        break;
      case 82:
        SubmitCardTender();
        break;
      case 67:
        SubmitDebitPayment();
        break;
      case 104:
        SubmitBlueSnapRequest();
        break;
      case 64:
        FinishTransaction();
        break;
      case 111:
        BuildTransactionRequest();
        break;
      case 41:
        BuildOrderXml();
        break;
      case 93:
        BuildConvergeRequest();
        break;
      case 32:
        ParseResponseHtml();
        break;
      case 37:
        BuildSoapRequest2();
        break;
      case 77:
        BuildCyberSourceXmlRequest();
        break;
      case 12:
        BuildAuthorizeNetForm();
        break;
      case 2:
        ParseDelimitedResponse();
        break;
      case 38:
        BuildEwayRequest();
        break;
      case 91:
        BuildExPayRequest();
        break;
      case 27:
        BuildCardPresentRequest();
        break;
      case 81:
        BuildFirstAtlanticRequest();
        break;
      case 33:
        BuildOrderXml();
        break;
      case 80:
        ProcessGiftCardTransaction();
        break;
      case 90:
        BuildSoapRequest3();
        break;
      case 79:
        BuildLegacyRequest();
        break;
      case 110:
        BuildRequestXml();
        break;
      case 99:
        RequestToken();
        break;
      case 39:
        SendFieldTransaction();
        break;
      case 73:
        ApplyDefaultFields();
        break;
      case 62:
        BuildSoapRequest();
        break;
      case 116:
        BuildSoapRequest();
        break;
      case 66:
        BuildOrderFormXml();
        break;
      case 14:
        SubmitAuthorization();
        break;
      case 3:
        CheckResponseStatus();
        break;
      case 4:
        ProcessReversal();
        break;
      case 65:
        BuildJetPayRequest();
        break;
      case 103:
        SendPayerInfo();
        break;
      case 24:
        BuildOrderXml();
        break;
      case 63:
        BuildOnlineRequest();
        break;
      case 15:
        Pz();
        break;
      case 56:
        ApplyOptionalFields();
        break;
      case 31:
        BuildInterfaceDriverRequest();
        break;
      case 112:
        BuildMetrobankRequest();
        break;
      case 76:
        BuildMitRequest();
        break;
      case 25:
        BuildMonerisRequest();
        break;
      case 52:
        BuildMonerisRequest();
        break;
      case 95:
        BuildMonetraRequest();
        break;
      case 10:
        BuildAuthorizeNetForm();
        break;
      case 49:
        BuildConvergeRequest();
        break;
      case 75:
        BuildNetbanxRequest();
        break;
      case 5:
        BuildCardPresentRequest();
        break;
      case 28:
        BuildIpAddressRequest();
        break;
      case 42:
        ProcessReversal();
        break;
      case 29:
        SendOgoneRequest();
        break;
      case 23:
        SendXmlRequest();
        break;
      case 84:
        BuildRequestUrl();
        break;
      case 94:
        ProcessGiftCardTransaction();
        break;
      case 22:
        ParseResponseHtml();
        break;
      case 6:
        SendNameValueRequest();
        break;
      case 21:
        BuildOrderFormXml();
        break;
      case 46:
        PostProcessTransaction();
        break;
      case 57:
        BuildExtendedRequest();
        break;
      case 48:
        BuildSwitchRequest();
        break;
      case 36:
        BuildFormData();
        break;
      case 88:
        BuildSoapRequest4();
        break;
      case 58:
        BuildXmlRequest();
        break;
      case 83:
        BuildIpAddressRequest();
        break;
      case 70:
        BuildParameterList();
        break;
      case 92:
        SendPayvisionSoapRequest();
        break;
      case 100:
        SendJsonRequest();
        break;
      case 97:
      case 98:
      case 106:
        SendRepayRequest();
        break;
      case 9:
        SendKeyedFieldsRequest();
        break;
      case 8:
        SendPlugNPayRequest();
        break;
      case 30:
        Pz();
        break;
      case 109:
        SendPriorityPaymentRequest();
        break;
      case 60:
        SendXmlRequest2();
        break;
      case 20:
        ProcessTransaction();
        break;
      case 89:
        BuildOrderXml2();
        break;
      case 61:
        BuildQbmsSignon();
        break;
      case 113:
        SubmitJsonRequest();
        break;
      case 11:
        BuildAuthorizeNetForm();
        break;
      case 55:
        BuildVspRequest();
        break;
      case 50:
        ParseResponseFields();
        break;
      case 47:
        BuildXmlRequest();
        break;
      case 51:
        ParseDelimitedResponse2();
        break;
      case 114:
        BuildRestTokenRequest();
        break;
      case 16:
        Pv();
        break;
      case 108:
        Pk();
        break;
      case 115:
        Pj();
        break;
      case 45:
        Pg();
        break;
      case 102:
        PF();
        break;
      case 44:
        Pz();
        break;
      case 40:
        xr();
        break;
      case 74:
        BuildIpAddressRequest();
        break;
      case 19:
        xL();
        break;
      case 7:
        xT();
        break;
      case 26:
        xS();
        break;
      case 54:
        BuildIpAddressRequest();
        break;
      case 101:
        xI();
        break;
      case 43:
        xH();
        break;
      case 87:
        BuildInterfaceDriverRequest();
        break;
      case 107:
        xO();
        break;
      case 59:
        xE();
        break;
      case 71:
        xN();
        break;
      case 34:
        BuildOrderXml();
        break;
      }
    } 
    catch (GatewayException e) {  
      // Restore steps for a failed builder; they must stay identical to the success path below so
      // a thrown error leaves the same state as a completed call.
      SetGatewayURL(SavedResp.K());
      G(Resp.K());    
      N(GI.K());
      T("");
      if (TransactionType() == 6) SetAuthCode("");
      throw e;
    }
    SetGatewayURL(SavedResp.K());
    G(Resp.K());    
    N(GI.K());
    T("");
    // Force transactions clear the AuthCode set by ForceTransaction, so a later action does not
    // send it.
    if (TransactionType() == 6) SetAuthCode("");
    return ret_code;
  }

  /// <summary>
  /// Builds a Level 3 request: direction flag, mapped fields, Level 2 data, then numbered line-item
  /// fields. It sends through SubmitRequestOrRetry and parses the reply as XML.
  /// </summary>
  protected internal int ProcessLevel3Transaction() {
    int ret_code = 0;
    // Refunds (type 3) are marked "C" and every other transaction type is marked "D".
    if (TransactionType() == 3) {
      this.S("DbCr", "C");
    } else {
      this.S("DbCr", "D");
    }   
    CopyFieldsFromRequest(false);
    FillLevel2Data(false);

    // Line items are loaded from the ItemData XML. Each non-empty item field is sent under its
    // Pending name with i + 1 added after it, so numbering starts at 1 for item index 0. With no
    // item data, NumberOfItems is sent as "0".
    if (ItemData.o() > 0) {
      TextBuffer valtmp = new TextBuffer();
      lineItems.LoadFromXml(ItemData.K());
      valtmp.y(lineItems.GetLineItemCount());
      this.S("NumberOfItems", valtmp.K());
      for (int i = 0; i < lineItems.GetLineItemCount(); i++) {
        for (int j = 0; j < Pending.L(); j++) {
          if (((StringHelper)this).N(GetLevel3FieldValue(i, j)) > 0) {
            valtmp.P(GetLevel3FieldName(j));
            valtmp.y(i + 1);
            this.S(valtmp.K(), GetLevel3FieldValue(i,j));
          }
        }
      }
    } else {      
      this.S("NumberOfItems", "0");
    }
    // Sending and parsing come last, after every parameter has been added.
    SubmitRequestOrRetry();
    AddSeparatedField(response.GetPayload());
    return ret_code;
  }
}}
