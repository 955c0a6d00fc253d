/*
 * Maps the connector's card, bank, contact and recurring-schedule data to numbered request fields,
 * and writes numbered response values back into response, recurringInfo and billingContact.
 * FillRequestFields walks every index of RequestFields and pairs each configured name with a value
 * from GetFieldValue, or from FormatExpirationDate for ids 2 and 3; a name of "NULL" or "FILLER"
 * means the field is not sent. The Execute* helpers send the request and copy the raw reply into
 * response even when sending throws. PostTransaction, PostJson, SendWithSeparator and PostForm
 * each parse one reply format and set approval through UpdateStatus; all but PostJson also parse
 * the recurring results for transaction type 3. Gateway spellings come from lookup lists such as
 * IntervalUnits and RecurringIntervals, which are indexed by position in step with
 * IntervalUnitNames and FrequencyNames.
 */
namespace PaymentGateway {
internal sealed partial class CardFieldResolver : GatewayConnector {
  /// <summary>
  /// Canonical unit names; position i here pairs with entry i of IntervalUnits, in both directions
  /// (GetFieldValue case 47 and OnFieldValue case 23).
  /// </summary>
  private static readonly string[] IntervalUnitNames = { "Days", "Weeks", "Months", "Years" };
  /// <summary>
  /// Canonical frequency names; position i pairs with entry i of RecurringIntervals (GetFieldValue
  /// case 48 and OnFieldValue case 24).
  /// </summary>
  private static readonly string[] FrequencyNames = { "None", "Daily", "Weekly", "BiWeekly", "FourWeeks", "SemiMonthly", "Monthly", "BiMonthly", "Quarterly", "SemiAnnually", "Annually" };

  public int Reset() {
    // Reuses the existing ParameterPairs list when there is one, so a reset empties it rather than
    // replacing it, then returns whatever ConfigureGateway returns for the current GatewayId.
    if (ParameterPairs == null) ParameterPairs = new LineItemList(); else ParameterPairs.Clear();
    return ConfigureGateway(GatewayId);
  }
  /// <summary>
  /// Transaction type 2 cancels the subscription. Failures come back as GatewayException, so the returned value
  /// is always 0.
  /// </summary>
  public int CancelSubscription(string transactionId) {
    int result = 0;
    SetGeneralTransactionType(2);
    // The subscription id goes through SetApiLoginId; GetFieldValue case 60 reads ApiLoginId()
    // when building the request.
    SetApiLoginId(transactionId);
    Execute();
    return result;
  }
  /// <summary>
  /// Transaction type 0 creates a subscription. Failures come back as GatewayException, so the returned value is
  /// always 0.
  /// </summary>
  public int CreateSubscription() {
    int result = 0;
    SetGeneralTransactionType(0);
    Execute();
    return result;
  }
  /// <summary>
  /// Transaction type 3 gets the subscription status, and it also fills the recurring result fields from the response.
  /// </summary>
  public int GetSubscriptionStatus(string transactionId) {
    int result = 0;
    SetGeneralTransactionType(3);
    SetApiLoginId(transactionId);
    Execute();
    return result;
  }
  /// <summary>
  /// Sends transaction type 1 (update) for the given subscription id.
  /// </summary>
  public int UpdateSubscription(string transactionId) {
    int result = 0;
    SetGeneralTransactionType(1);
    SetApiLoginId(transactionId);
    Execute();
    return result;
  }
  /// <summary>
  /// Each transaction type indexes ActionNames, and a "NULL" entry there marks a type this gateway
  /// does not support, which raises error 593.
  /// </summary>
  protected internal void ValidateTransactionType(int transactionType) {
    TextBuffer message = new TextBuffer();
    message.Assign("Invalid transaction type for this gateway.");
    if (CompareNoCase(ActionNames.GetAt(transactionType), "NULL") == 0) throw new GatewayException(593, message.GetText());
  }
  private bool ShouldStop() {
    // True unless HasPaymentData holds or the card is keyed while cardPresent is false.
    return !(HasPaymentData() || (cardDetails.IsKeyed() && !cardPresent));
  }
  /// <summary>
  /// Despite the name, this is true only for a bank-account payment: no card number, no magnetic
  /// stripe, and a non-empty bank account number. Every bank field in GetFieldValue (cases 13 to
  /// 18) depends on it.
  /// </summary>
  private bool HasPaymentData() {
    return LengthOf(cardDetails.GetNumber()) == 0 && LengthOf(cardDetails.GetMagneticStripe()) == 0 && LengthOf(bankAccount.GetAccountNumber()) > 0;
  }
  /// <summary>
  /// Maps 1 to 12 onto English month names; 0 and any out-of-range value give an empty string.
  /// </summary>
  private string MonthName(int month) {
    switch (month) {
      case 0:
        return "";
      case 1:
        return "January";
      case 2:
        return "February";
      case 3:
        return "March";
      case 4:
        return "April";
      case 5:
        return "May";
      case 6:
        return "June";
      case 7:
        return "July";
      case 8:
        return "August";
      case 9:
        return "September";
      case 10:
        return "October";
      case 11:
        return "November";
      case 12:
        return "December";
      default:
        return "";
    }
  }
  /// <summary>
  /// Picks one side of the "yes/no" pair in FormatSettings entry 2 ("True/False" when that entry is
  /// "NULL"), split at the first '/'. For example, with "Y/N", true gives "Y" and false gives "N".
  /// A setting with no '/' raises error 508.
  /// </summary>
  private string FormatYesNoField(bool value) {
    TextBuffer values = new TextBuffer();
    int separator;
    if (CompareNoCase(FormatSettings.GetAt(2), "NULL") == 0) {
      values.Assign("True/False");
    } else {
      values.Assign(FormatSettings.GetAt(2));
    }
    separator = values.IndexOf("/");
    if (separator < 0) {
      throw new GatewayException(508, "Invalid True/False values specified for Level2 data.");
    }
    if (value) {
      values.KeepRange(0, separator);
    } else {
      values.KeepFrom(separator + 1);
    }
    return values.GetText();
  }
  /// <summary>
  /// Builds the expiry text for the month field (2) or the year field (3) from the pattern in
  /// FormatSettings entry 3, uppercased. In the pattern, MM means the two-digit month, MMM the
  /// month name, YY the year as stored and YYYY "20" plus the year; any other character is copied
  /// as is.
  /// </summary>
  private string FormatExpirationDate(int fieldId) {
    TextBuffer result;
    TextBuffer format;
    if (fieldId != 2 && fieldId != 3) {
      throw new GatewayException(508, "Invalid FieldID specified for formatting the Expiration Date.");
    }
    result = new TextBuffer();
    format = new TextBuffer();
    format.Assign(FormatSettings.GetAt(3));
    format.ToUpper();
    // If the pattern has no month part, the month field gets the plain two-digit month and the
    // emptied pattern skips the loop.
    if (fieldId == 2 && format.IndexOf("M") < 0) {
      result.Assign(GetFieldValue(2));
      format.Clear();
    } else if (fieldId == 3 && format.IndexOf("M") >= 0) {
      // For the year field, leading characters are dropped until no 'M' remains, so "MM/YY"
      // becomes "/YY" and the year field is sent as "/" plus the year.
      while (format.IndexOfChar('M') >= 0) {
        format.RemoveLeading(1);
      }
    }
    for (int index = 0; index < format.Length(); index++) {
      char current = format.CharAt(index);
      if (current == 'M') {
        index++;
        // A lone M followed by another letter is rejected for the month field; "MMM" passes this
        // check and takes the month-name branch below.
        if (format.CharAt(index) != 'M' && fieldId == 2) {
          throw new GatewayException(508, "Invalid Expiration Date Format specified.");
        }
        if (format.CharAt(index + 1) == 'M') {
          result.Append(MonthName(ToInt(GetFieldValue(2))));
          index++;
        } else {
          result.Append(GetFieldValue(2));
        }
        // When a separate year field is configured (RequestFields entry 3 is not "NULL"), the
        // month field stops after the month part. With "MM/YY", month 5 and year 25, field 2 is
        // then "05" and field 3 "/25". If entry 3 is "NULL", field 2 carries the whole "05/25".
        if (CompareNoCase(RequestFields.GetAt(3), "NULL") != 0) index = format.Length();
      } else if (current == 'Y') {
        index++;
        if (format.CharAt(index) != 'Y') {
          throw new GatewayException(508, "Invalid Expiration Date Format specified.");
        }
        // A four-letter year run is detected by two more 'Y's. The index moves onto the last 'Y',
        // so the loop's own increment steps past it.
        if (index + 1 < format.Length() && format.CharAt(index + 1) == 'Y') {
          index += 2;
          if (index > format.Length() || format.CharAt(index) != 'Y') {
            throw new GatewayException(508, "Invalid Expiration Date Format specified.");
          }
          result.Append("20");
          // With a YYYY pattern and no year value, the whole result is empty rather than a bare
          // "20".
          if (LengthOf(GetFieldValue(3)) == 0) return "";
        }
        result.Append(GetFieldValue(3));
      } else {
        result.AppendChar(current);
      }
    }
    return result.GetText();
  }
  /// <summary>
  /// Converts a schedule date using Phone() as the pattern. It writes the date in FormatSettings
  /// entry 6 only when that pattern is exactly "MM/dd/yyyy", and otherwise writes it back in the
  /// Phone() pattern. Empty input, or entry 6 set to "NULL", passes through unchanged, and any
  /// conversion failure becomes error 676.
  /// </summary>
  private string FormatDateField(string value) {
    DateConverter converter;
    if (CompareNoCase(FormatSettings.GetAt(6), "NULL") == 0 || LengthOf(value) == 0) return value;
    try {
      ScratchBuffer.Clear();
      converter = new DateConverter();
      converter.Parse(value, Phone());
      if (CompareExact(Phone(), "MM/dd/yyyy") == 0) {
        converter.Format(ScratchBuffer, FormatSettings.GetAt(6));
      } else {
        converter.Format(ScratchBuffer, Phone());
      }
    } catch (System.Exception) {
      throw new GatewayException(676, "The date specified could not be converted.  Please verify the format is correct based on the DateFormat configuration setting.");
    }
    // The text lives in the shared ScratchBuffer, so it has to be read here before another helper
    // clears the buffer.
    return ScratchBuffer.GetText();
  }
  /// <summary>
  /// Works in the reverse direction to FormatDateField: it reads the gateway's date in
  /// FormatSettings entry 6 and writes it in the Phone() pattern, with the same pass-through and
  /// error 676 rules.
  /// </summary>
  private string ParseResponseDate(string value) {
    if (CompareNoCase(FormatSettings.GetAt(6), "NULL") == 0 || LengthOf(value) == 0) return value;
    try {
      ScratchBuffer.Clear();
      DateConverter converter = new DateConverter();
      converter.Parse(value, FormatSettings.GetAt(6));
      converter.Format(ScratchBuffer, Phone());
    } catch (System.Exception) {
      throw new GatewayException(676, "The date in the response could not be converted.");
    }
    return ScratchBuffer.GetText();
  }
  protected internal string GetFieldName(int fieldId) {
    return RequestFields.GetAt(fieldId);
  }
  /// <summary>
  /// Returns the outgoing value for each request field id from 0 to 65; any other id raises error
  /// 508. Empty placeholder records are created first, so the cases can read cardDetails,
  /// billingContact and addressFields without null checks. Many cases build their text in the
  /// shared ScratchBuffer.
  /// </summary>
  protected internal string GetFieldValue(int fieldId) {
    ScratchBuffer.Clear();
    int typeIndex;
    int matchIndex;
    string text;
    if (cardDetails == null) cardDetails = new EpCardRecord("", -1, -1);
    if (billingContact == null) billingContact = new Customer();
    if (addressFields == null) addressFields = new Subscription();
    switch (fieldId) {
      case 0:
        return GetMerchantLogin();
      case 1:
        return GetMerchantPassword();
      case 2:
        // Month -1 means none is set, and swiped or number-less cards send no expiry. Values below
        // 10 are zero-padded, so month 5 gives "05" and 12 gives "12".
        if (cardDetails.GetExpMonth() == -1 || !cardDetails.IsKeyed() || LengthOf(cardDetails.GetNumber()) == 0) return "";
        ScratchBuffer.Clear();
        if (cardDetails.GetExpMonth() < 10) ScratchBuffer.Assign("0");
        ScratchBuffer.AppendInt(cardDetails.GetExpMonth());
        return ScratchBuffer.GetText();
      case 3:
        // Same padding for the year: 5 gives "05", and 2025 stays "2025".
        if (cardDetails.GetExpYear() == -1 || !cardDetails.IsKeyed() || LengthOf(cardDetails.GetNumber()) == 0) return "";
        ScratchBuffer.Clear();
        if (cardDetails.GetExpYear() < 10) ScratchBuffer.Assign("0");
        ScratchBuffer.AppendInt(cardDetails.GetExpYear());
        return ScratchBuffer.GetText();
      case 4:
        return cardDetails.IsKeyed() ? cardDetails.GetNumber() : "";
      case 5:
        return cardDetails.IsKeyed() ? cardDetails.GetCvvData() : "";
      case 6:
        if (FlagValues.Size() == 0) return "";
        if (CompareNoCase(RequestFields.GetAt(fieldId), "NULL") == 0) return "";
        // The card's CVV presence value is used as an index into FlagValues.
        return cardDetails.IsKeyed() ? FlagValues.GetAt(cardDetails.GetCvvPresence()) : "";
      case 7:
        // A missing full name is built as "First Last" and stored back on billingContact, so this
        // read also changes the contact.
        if (LengthOf(billingContact.GetFullName()) == 0) {
          ScratchBuffer.Assign(billingContact.GetFirstName());
          if (ScratchBuffer.Length() > 0 && LengthOf(billingContact.GetLastName()) > 0) ScratchBuffer.Append(" ");
          ScratchBuffer.Append(billingContact.GetLastName());
          billingContact.SetFullName(ScratchBuffer.GetText());
        }
        return billingContact.GetFullName();
      case 8:
        if (CompareNoCase(RequestFields.GetAt(8), "NULL") == 0) return "";
        // Card types 1 to 10 index CardTypes directly; other values fall back to the index the
        // Encoder derives from the card.
        if (cardDetails.GetCardType() > 0 && cardDetails.GetCardType() < 11) return CardTypes.GetAt(cardDetails.GetCardType());
        typeIndex = Encoder.GetCardTypeIndex(cardDetails);
        if (typeIndex >= CardTypes.Size()) return "";
        // An unsupported card type is an error only for transaction types 0 and 1 (create and
        // update); other types just leave the field empty.
        if (CompareNoCase(CardTypes.GetAt(typeIndex), "NULL") == 0 && (GeneralTransactionType() == 0 || GeneralTransactionType() == 1)) {
          throw new GatewayException(511, "Invalid credit card type for this Gateway. Please see help file.");
        }
        if (CompareNoCase(CardTypes.GetAt(typeIndex), "NULL") == 0) return "";
        return CardTypes.GetAt(typeIndex);
      case 9:
        // Entry source 0 sends the stripe in field 9, sources 1 and 6 send it in field 10, and any
        // other source leaves both empty.
        return cardDetails.GetEntryDataSource() == 0 ? cardDetails.GetMagneticStripe() : "";
      case 10:
        return cardDetails.GetEntryDataSource() == 1 || cardDetails.GetEntryDataSource() == 6 ? cardDetails.GetMagneticStripe() : "";
      case 11:
        return "";
      case 12:
        return "";
      case 13:
        return HasPaymentData() ? bankAccount.GetRoutingNumber() : "";
      case 14:
        return HasPaymentData() ? bankAccount.GetAccountNumber() : "";
      case 15:
        if (!HasPaymentData()) return "";
        if (AccountHolderTypes.Size() == 0) return "";
        if (CompareNoCase(AccountHolderTypes.GetAt(bankAccount.GetAccountClass()), "NULL") == 0) return "";
        return AccountHolderTypes.GetAt(bankAccount.GetAccountClass());
      case 16:
        if (!HasPaymentData()) return "";
        if (BankAccountTypes.Size() == 0) return "";
        if (CompareNoCase(BankAccountTypes.GetAt(bankAccount.GetAccountType()), "NULL") == 0) return "";
        return BankAccountTypes.GetAt(bankAccount.GetAccountType());
      case 17:
        return HasPaymentData() ? bankAccount.GetBankName() : "";
      case 18:
        if (!HasPaymentData()) return "";
        if (LengthOf(bankAccount.GetHolderName()) > 0) return bankAccount.GetHolderName();
        // The holder name falls back from the bank record to the contact's full name, then to
        // "First Last". An empty string is returned when none of these exist.
        if (LengthOf(billingContact.GetFullName()) <= 0 && LengthOf(billingContact.GetFirstName()) <= 0 && LengthOf(billingContact.GetLastName()) <= 0) return "";
        if (LengthOf(billingContact.GetFullName()) > 0) return billingContact.GetFullName();
        ScratchBuffer.Clear();
        ScratchBuffer.Assign(billingContact.GetFirstName());
        if (ScratchBuffer.Length() > 0 && LengthOf(billingContact.GetLastName()) > 0) ScratchBuffer.Append(" ");
        ScratchBuffer.Append(billingContact.GetLastName());
        return ScratchBuffer.GetText();
      case 19:
        return OrderNumber();
      case 20:
        return Reference();
      case 21:
        return InvoiceNumber();
      case 22:
        return CardCode();
      case 23:
        return City();
      case 24:
        return billingContact.GetCustomerId();
      case 25:
        // When a separate last-name field (26) is configured, only the first name is sent;
        // otherwise this field carries "First Last".
        if (CompareNoCase(RequestFields.GetAt(26), "NULL") != 0) return billingContact.GetFirstName();
        ScratchBuffer.Assign(billingContact.GetFirstName());
        if (ScratchBuffer.Length() > 0 && LengthOf(billingContact.GetLastName()) > 0) ScratchBuffer.Append(" ");
        ScratchBuffer.Append(billingContact.GetLastName());
        return ScratchBuffer.GetText();
      case 26:
        return billingContact.GetLastName();
      case 27:
        return billingContact.GetAddress();
      case 28:
        return billingContact.GetAddress2();
      case 29:
        return billingContact.GetCity();
      case 30:
        return billingContact.GetState();
      case 31:
        return billingContact.GetZip();
      case 32:
        return billingContact.GetCountry();
      case 33:
        return billingContact.GetEmail();
      case 34:
        return billingContact.GetPhone();
      case 35:
        return billingContact.GetFax();
      case 36:
        // Same rule for the second contact: field 37 decides whether field 36 holds the first name
        // alone or the combined name.
        if (CompareNoCase(RequestFields.GetAt(37), "NULL") != 0) return addressFields.GetFirstName();
        ScratchBuffer.Assign(addressFields.GetFirstName());
        if (ScratchBuffer.Length() > 0 && LengthOf(addressFields.GetLastName()) > 0) ScratchBuffer.Append(" ");
        ScratchBuffer.Append(addressFields.GetLastName());
        return ScratchBuffer.GetText();
      case 37:
        return addressFields.GetLastName();
      case 38:
        return addressFields.GetAddress();
      case 39:
        return addressFields.GetAddress2();
      case 40:
        return addressFields.GetCity();
      case 41:
        return addressFields.GetState();
      case 42:
        return addressFields.GetZip();
      case 43:
        return addressFields.GetCountry();
      case 44:
        return addressFields.GetEmail();
      case 45:
        return addressFields.GetPhone();
      case 46:
        return frequencyProvider.GetRecurringAmount();
      case 47:
        // With no gateway unit list, the raw unit is sent. Otherwise the text is matched
        // case-insensitively against the first letter, the singular or the plural of each
        // canonical name. For example, "m", "Month" and "months" all select index 2 and send
        // IntervalUnits entry 2.
        if (IntervalUnits.Size() == 0) return frequencyProvider.GetFrequencyUnit();
        text = frequencyProvider.GetFrequencyUnit();
        matchIndex = -1;
        for (int i = 0; i < IntervalUnitNames.Length && matchIndex < 0; i++) {
          string unitName = IntervalUnitNames[i];
          if (CompareNoCase(text, unitName.Substring(0, 1)) == 0 || CompareNoCase(text, unitName.Substring(0, unitName.Length - 1)) == 0 || CompareNoCase(text, unitName) == 0) matchIndex = i;
        }
        ScratchBuffer.Assign(matchIndex >= 0 ? IntervalUnits.GetAt(matchIndex) : text);
        // Unmatched text is sent as typed, but a "NULL" result, from the lookup or from the input
        // itself, raises error 593.
        if (ScratchBuffer.EqualsText("NULL")) {
          throw new GatewayException(593, "Invalid PaymentSchedule FrequencyUnit value specified.");
        }
        return ScratchBuffer.GetText();
      case 48:
        if (RecurringIntervals.Size() == 0) return frequencyProvider.GetFrequency();
        text = frequencyProvider.GetFrequency();
        matchIndex = -1;
        // Frequencies match on the full canonical name only, case-insensitively, so "weekly"
        // selects index 2.
        for (int i = 0; i < FrequencyNames.Length && matchIndex < 0; i++) {
          if (CompareNoCase(text, FrequencyNames[i]) == 0) matchIndex = i;
        }
        ScratchBuffer.Assign(matchIndex >= 0 ? RecurringIntervals.GetAt(matchIndex) : text);
        if (ScratchBuffer.EqualsText("NULL")) {
          throw new GatewayException(593, "Invalid PaymentSchedule Frequency value specified.");
        }
        return ScratchBuffer.GetText();
      case 49:
        // A count of 0 means "not set" and is sent as empty, as is the trial count in case 53.
        if (frequencyProvider.GetTotalPayments() == 0) return "";
        ScratchBuffer.Clear();
        ScratchBuffer.AppendInt(frequencyProvider.GetTotalPayments());
        return ScratchBuffer.GetText();
      case 50:
        return FormatDateField(frequencyProvider.GetStartDate());
      case 51:
        return FormatDateField(frequencyProvider.GetEndDate());
      case 52:
        return frequencyProvider.GetTrialAmount();
      case 53:
        if (frequencyProvider.GetTrialPayments() == 0) return "";
        ScratchBuffer.Clear();
        ScratchBuffer.AppendInt(frequencyProvider.GetTrialPayments());
        return ScratchBuffer.GetText();
      case 54:
        if (CompareNoCase(RequestFields.GetAt(54), "NULL") == 0) return "";
        // The action name for the current transaction type, sent only when field 54 has a
        // configured name.
        return ActionNames.GetAt(GeneralTransactionType());
      case 55:
        return GetCurrencyCode();
      case 56:
        return GetTransactionId();
      case 57:
        return GetSubscriptionName();
      case 58:
        return GetSubscriptionDesc();
      case 59:
        return GetInvoiceNumber();
      case 60:
        return ApiLoginId();
      case 61:
        // Field 61 always sends the "false" side of the yes/no setting.
        return FormatYesNoField(false);
      case 62:
        if (CompareNoCase(RequestFields.GetAt(62), "NULL") == 0) return "";
        if (ServerHosts.Size() == 0) return "";
        // Entry 1 of ServerHosts is used in test mode and entry 0 otherwise.
        return ServerHosts.GetAt(IsTestMode() ? 1 : 0);
      case 63:
        if (SecCodes.Size() == 0) return "";
        // The value from GetECheckPaymentType is used as an index into SecCodes; a "NULL" entry
        // sends nothing.
        if (CompareNoCase(SecCodes.GetAt(GetECheckPaymentType()), "NULL") == 0) return "";
        return SecCodes.GetAt(GetECheckPaymentType());
      case 64:
        return Country();
      case 65:
        return ZipCode();
      default:
        throw new GatewayException(508, "Error Indexing FieldVals.");
    }
  }
  /// <summary>
  /// Read-side counterpart of OnFieldValue. Ids 0 to 12 come from response and 20 to 27 from
  /// recurringInfo, while 7 and 11 are always empty. Ids 13 to 19 and anything above 27 raise error
  /// 508.
  /// </summary>
  protected internal string GetResponseValue(int fieldId) {
    switch (fieldId) {
      case 0:
        return response.GetCode();
      case 1:
        return response.GetText();
      case 2:
        return response.GetApprovalCode();
      case 3:
        return response.GetTransactionId();
      case 4:
        return response.GetCVVResult();
      case 5:
        return response.GetAVSResult();
      case 6:
        return response.GetInvoiceNumber();
      case 7:
        return "";
      case 8:
        return response.GetProcessorCode();
      case 9:
        return response.GetErrorCode();
      case 10:
        return response.GetErrorText();
      case 11:
        return "";
      case 12:
        return response.GetSubscriptionId();
      case 20:
        return recurringInfo.GetStatus();
      case 21:
        return recurringInfo.GetSubscriptionId();
      case 22:
        return recurringInfo.GetRecurringAmount();
      case 23:
        return recurringInfo.GetFrequencyUnit();
      case 24:
        return recurringInfo.GetFrequency();
      case 25:
        ScratchBuffer.Clear();
        ScratchBuffer.AppendInt(recurringInfo.GetTotalPayments());
        return ScratchBuffer.GetText();
      case 26:
        return recurringInfo.GetStartDate();
      case 27:
        return recurringInfo.GetEndDate();
      default:
        throw new GatewayException(508, "Error Indexing ResponseVals.");
    }
  }
  /// <summary>
  /// Stores one parsed response value by id. Carriage returns, line feeds and double quotes are
  /// stripped before the Encoder unescapes the text, so quoted or multi-line values arrive flat.
  /// Ids 7 and 11 are accepted and ignored, and ids 35 to 47 write into billingContact.
  /// </summary>
  protected internal override int OnFieldValue(int fieldId, string value) {
    int result = 0;
    TextBuffer buffer = new TextBuffer();
    buffer.Assign(value);
    buffer.RemoveAll('\r');
    buffer.RemoveAll('\n');
    buffer.RemoveAll('"');
    Encoder.Unescape(buffer);
    int matchIndex;
    switch (fieldId) {
      case 0:
        response.SetCode(buffer.GetText());
        break;
      case 1:
        response.SetText(buffer.GetText());
        break;
      case 2:
        response.SetApprovalCode(buffer.GetText());
        break;
      case 3:
        response.SetTransactionId(buffer.GetText());
        break;
      case 4:
        response.SetCVVResult(buffer.GetText());
        break;
      case 5:
        response.SetAVSResult(buffer.GetText());
        break;
      case 6:
        response.SetInvoiceNumber(buffer.GetText());
        break;
      case 7:
        break;
      case 8:
        response.SetProcessorCode(buffer.GetText());
        break;
      case 9:
        response.SetErrorCode(buffer.GetText());
        break;
      case 10:
        response.SetErrorText(buffer.GetText());
        break;
      case 11:
        break;
      case 12:
        response.SetSubscriptionId(buffer.GetText());
        break;
      case 20:
        recurringInfo.SetStatus(buffer.GetText());
        break;
      case 21:
        recurringInfo.SetSubscriptionId(buffer.GetText());
        break;
      case 22:
        recurringInfo.SetRecurringAmount(buffer.GetText());
        break;
      case 23:
        if (IntervalUnits.Size() == 0) {
          recurringInfo.SetFrequencyUnit(buffer.GetText());
          break;
        }
        matchIndex = -1;
        // Reverse of GetFieldValue case 47: the gateway's spelling is looked up in the first four
        // IntervalUnits entries and stored as the canonical name, or kept as is when nothing
        // matches.
        for (int i = 0; i < IntervalUnitNames.Length && matchIndex < 0; i++) {
          if (CompareNoCase(IntervalUnits.GetAt(i), buffer.GetText()) == 0) matchIndex = i;
        }
        recurringInfo.SetFrequencyUnit(matchIndex >= 0 ? IntervalUnitNames[matchIndex] : buffer.GetText());
        break;
      case 24:
        if (RecurringIntervals.Size() == 0) {
          recurringInfo.SetFrequency(buffer.GetText());
          break;
        }
        matchIndex = -1;
        // Same reverse lookup for frequencies, against the first eleven RecurringIntervals
        // entries.
        for (int i = 0; i < FrequencyNames.Length && matchIndex < 0; i++) {
          if (CompareNoCase(RecurringIntervals.GetAt(i), buffer.GetText()) == 0) matchIndex = i;
        }
        recurringInfo.SetFrequency(matchIndex >= 0 ? FrequencyNames[matchIndex] : buffer.GetText());
        break;
      case 25:
        recurringInfo.SetTotalPaymentsFromText(buffer.GetText());
        break;
      case 26:
        recurringInfo.SetStartDate(ParseResponseDate(buffer.GetText()));
        break;
      case 27:
        recurringInfo.SetEndDate(ParseResponseDate(buffer.GetText()));
        break;
      case 28:
        recurringInfo.SetCardNumber(buffer.GetText());
        break;
      case 29:
        recurringInfo.SetCardExpMonthFromText(buffer.GetText());
        break;
      case 30:
        recurringInfo.SetCardExpYearFromText(buffer.GetText());
        break;
      case 31:
        recurringInfo.SetName(buffer.GetText());
        break;
      case 32:
        recurringInfo.SetPaymentsRemainingFromText(buffer.GetText());
        break;
      case 33:
        recurringInfo.SetVolumeText(ParseResponseDate(buffer.GetText()));
        break;
      case 34:
        recurringInfo.SetRateText(ParseResponseDate(buffer.GetText()));
        break;
      case 35:
        billingContact.SetCustomerId(buffer.GetText());
        break;
      case 36:
        billingContact.SetFullName(buffer.GetText());
        break;
      case 37:
        billingContact.SetFirstName(buffer.GetText());
        break;
      case 38:
        billingContact.SetLastName(buffer.GetText());
        break;
      case 39:
        billingContact.SetAddress(buffer.GetText());
        break;
      case 40:
        billingContact.SetAddress2(buffer.GetText());
        break;
      case 41:
        billingContact.SetCity(buffer.GetText());
        break;
      case 42:
        billingContact.SetState(buffer.GetText());
        break;
      case 43:
        billingContact.SetZip(buffer.GetText());
        break;
      case 44:
        billingContact.SetCountry(buffer.GetText());
        break;
      case 45:
        billingContact.SetEmail(buffer.GetText());
        break;
      case 46:
        billingContact.SetPhone(buffer.GetText());
        break;
      case 47:
        billingContact.SetFax(buffer.GetText());
        break;
      default:
        throw new GatewayException(508, "Error Indexing ResponseVals.");
    }
    return result;
  }
  /// <summary>
  /// Every index of RequestFields must be a valid GetFieldValue id, since ids above 65 throw. When
  /// includeEmpty is false, the value is computed before the name check, so an exception from
  /// GetFieldValue surfaces even for fields named "NULL" or "FILLER".
  /// </summary>
  private int FillRequestFields(bool includeEmpty) {
    int result = 0;
    for (int index = 0; index < RequestFields.Size(); index++) {
      // Ids 2 and 3 use FormatExpirationDate only when an expiry pattern is configured; otherwise
      // they take the plain padded values in the branch below.
      if ((index == 2 || index == 3) && CompareNoCase(FormatSettings.GetAt(3), "NULL") != 0) {
        if (CompareNoCase(GetFieldName(index), "NULL") == 0 || CompareNoCase(GetFieldName(index), "FILLER") == 0) continue;
        TextBuffer expiry = new TextBuffer();
        expiry.Assign(FormatExpirationDate(index));
        if (includeEmpty || expiry.Length() > 0) {
          SetRequestField(GetFieldName(index), expiry.GetText());
        }
      } else if ((includeEmpty || LengthOf(GetFieldValue(index)) > 0) && CompareNoCase(GetFieldName(index), "NULL") != 0 && CompareNoCase(GetFieldName(index), "FILLER") != 0) {
        SetRequestField(GetFieldName(index), GetFieldValue(index));
      }
    }
    // Extra key/value pairs from RequestKeys are added after the numbered fields, under the same
    // rule for empty values.
    for (int index = 0; index < RequestKeys.Size(); index++) {
      if (includeEmpty || LengthOf(GetRequestValue(index)) > 0) {
        SetRequestField(GetRequestKey(index), GetRequestValue(index));
      }
    }
    return result;
  }
  private int ExecuteSingleRequest() {
    int result = 0;
    try {
      SetPostData(GetGatewayURL());
      SendHttpRequest(1);
    } catch (GatewayException) {
      // The raw reply is copied into response before rethrowing, so callers can still inspect what
      // the gateway returned after a failed send.
      response.SetData(GetRawResponse());
      throw;
    }
    response.SetData(GetRawResponse());
    return result;
  }
  private int ExecuteWithRecurring() {
    int result = 0;
    try {
      // A prepared raw body, when present, is sent as-is instead of fields built from pairs.
      if (RawRequestData.Length() > 0) {
        SetRequestBody(RawRequestData.ToBytes());
      }
      SetPostData(GetGatewayURL());
      SendHttpRequest(2);
    } catch (GatewayException) {
      response.SetData(GetRawResponse());
      throw;
    }
    response.SetData(GetRawResponse());
    return result;
  }
  private int ExecuteWithFallback() {
    int result = 0;
    try {
      // With a raw body this delegates to ExecuteWithRecurring; without one it sends a GET. Either
      // way the raw reply is copied into response, including on failure.
      if (RawRequestData.Length() > 0) {
        ExecuteWithRecurring();
      } else {
        SetPostData(GetGatewayURL());
        SendGetRequest();
      }
    } catch (GatewayException) {
      response.SetData(GetRawResponse());
      throw;
    }
    response.SetData(GetRawResponse());
    return result;
  }
  private int PostTransaction(string data) {
    int result = 0;
    ParseResponse(ResponseFields, data);
    UpdateStatus();
    // Type 3 (status) replies also carry the schedule, so the parsed name and value lists are
    // cleared and ResultFields is parsed starting at 20. That is the id where the recurring cases
    // begin in OnFieldValue.
    if (GeneralTransactionType() == 3) {
      ParsedNames.Clear();
      ParsedValues.Clear();
      ParseResponseFields(ResultFields, data, 20);
    }
    return result;
  }
  private int PostJson(string data) {
    int result = 0;
    ParseJsonResponse(ResponseFields, data, "/json/");
    UpdateStatus();
    return result;
  }
  private int SendWithSeparator(string data, char separator, bool quoted) {
    int result = 0;
    SplitDelimited(ResponseFields, data, separator, quoted);
    UpdateStatus();
    if (GeneralTransactionType() == 3) {
      // The same reply is split a second time against ResultFields to pick up the status fields.
      SplitDelimited(ResultFields, data, separator, quoted);
    }
    return result;
  }
  private int PostForm(string data) {
    int result = 0;
    ParseXmlResponse(ResponseFields, data, "/");
    UpdateStatus();
    if (GeneralTransactionType() == 3) {
      ParseXmlResponseFields(ResultFields, data, "/", 20);
    }
    return result;
  }
  /// <summary>
  /// Resolves a path in the parsed JSON, adding the "/json" root and a slash when they are missing.
  /// "status", "/status" and "/json/status" all resolve to "/json/status". Returns "" when nothing
  /// is parsed or the path is not found.
  /// </summary>
  private string SendRequest(JsonNavigator navigator, string path) {
    TextBuffer fullPath = new TextBuffer();
    if (CompareStart(path, "/json", 5) != 0) fullPath.Append("/json");
    if (CompareStart(path, "/", 1) != 0) fullPath.Append("/");
    fullPath.Append(path);
    return navigator.IsParsed() && navigator.MoveTo(fullPath.GetText()) ? navigator.ReadValue() : "";
  }
  private string SendRequestWithSuffix(JsonNavigator navigator, string path, string suffix) {
    TextBuffer fullPath = new TextBuffer();
    fullPath.Assign(path);
    fullPath.Append(suffix);
    return SendRequest(navigator, fullPath.GetText());
  }
  private int UpdateStatus() {
    // The transaction counts as approved when SuccessCodes.IndexOf finds the response code.
    response.SetApproved(SuccessCodes.IndexOf(response.GetCode()) >= 0);
    return 0;
  }
  private int ValidateAmounts() {
    int result = 0;
    ValidateTransactionType(GeneralTransactionType());
    TextBuffer recurAmount;
    // For recurring transactions, the routing number is passed to IsValidCheckDigit.
    if (IsRecurring()) {
      IsValidCheckDigit(bankAccount.GetRoutingNumber());
    }
    // When field 47 has a configured name, the schedule frequency value must be an integer, or
    // error 593 is raised.
    if (CompareNoCase(RequestFields.GetAt(47), "NULL") != 0) {
      if (!Encoder.IsInteger(frequencyProvider.GetFrequency())) throw new GatewayException(593, "PaymentScheduleFrequency must be an integer value for this gateway.");
    }
    // FormatSettings entry 0 sets the amount style. "True" requires a decimal point (as in
    // "12.50"), "False" requires whole pennies with no point (as in "1250"), and any other value
    // skips the check. Empty amounts are never checked.
    if (CompareNoCase(FormatSettings.GetAt(0), "True") == 0 && amountText.Length() > 0) {
      if (amountText.IndexOf(".") == -1) throw new GatewayException(511, "TransactionAmount must be specified with a decimal point.");
    } else if (CompareNoCase(FormatSettings.GetAt(0), "False") == 0 && amountText.Length() > 0) {
      if (amountText.IndexOf(".") != -1) throw new GatewayException(511, "TransactionAmount must be formatted as the number of pennies with no decimal point.");
    }
    recurAmount = new TextBuffer();
    recurAmount.Assign(frequencyProvider.GetRecurringAmount());
    if (CompareNoCase(FormatSettings.GetAt(0), "True") == 0 && recurAmount.Length() > 0) {
      if (recurAmount.IndexOf(".") == -1) throw new GatewayException(511, "RecurAmount must be specified with a decimal point.");
    } else if (CompareNoCase(FormatSettings.GetAt(0), "False") == 0 && recurAmount.Length() > 0) {
      if (recurAmount.IndexOf(".") != -1) throw new GatewayException(511, "RecurAmount must be formatted as the number of pennies with no decimal point.");
    }
    return result;
  }
}
}
