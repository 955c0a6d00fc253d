/*
 * Builds and sends one gateway request and puts the caller's settings back afterwards; the
 * Authorize.Net subscription and customer-profile XML builders and their response readers are
 * written out here. Execute checks the gateway, snapshots several values, optionally reformats
 * amounts and clears per-request state, then dispatches on the gateway id to one builder. It
 * restores the snapshot on success and when a GatewayException escapes. The two XML builders share
 * one pattern: pick a request element name, append merchantAuthentication and the type-specific
 * body, post it as text/xml, then read fields out of the parsed response. ParseProfileIds counts
 * the payment and shipping entries in the response, and LoadPaymentProfileFields relies on those
 * counts when it checks the profile index.
 */
using System;
using System.Text;

namespace PaymentGateway {
internal sealed partial class CardFieldResolver : GatewayConnector
{
  /// <summary>
  /// Runs one request for the selected gateway and returns 0 on every path that does not throw;
  /// errors reach the caller only as GatewayException. The transaction id, gateway URL, trial and
  /// recurring amounts and the value read through GetGatewayId are saved before any builder runs
  /// and written back afterwards, so the request can change them temporarily. ApiLoginId is cleared
  /// on both the success and the failure path.
  /// </summary>
  private int Execute()
  {
    int result = 0;


    // Snapshot of the transaction id, taken before the possible clear below so the caller's value
    // can be put back at the end.
    TextBuffer savedDescription = new TextBuffer();
    savedDescription.Set(GetTransactionId());

    TextBuffer savedGateway, savedTag, savedReference, formatted;

    // With a login id set and a gateway selected, equal request fields 60 and 56 mean the
    // transaction id is blanked for this request only; the snapshot above restores it.
    if (base.TextLength(ApiLoginId()) > 0 && base.GetGatewayId() > 0)
    {
      if (this.CompareValues(RequestFields.Get(60), RequestFields.Get(56)) == 0)
      {
        SetTransactionId("");
      }
    }

    // The check reads the GatewayId property after the block above, so a zero id still fails with
    // code 510 before any state is reset or any request is built.
    if ((base.GatewayId == 0))
    {
      throw new GatewayException(510, "Must specify gateway");
    }

    if ((HasPaymentData()))
    {
      cardDetails.Clear();
    }

    // Three snapshots taken before the optional amount formatting rewrites the same values, so
    // both exit paths can restore the unformatted text.
    savedGateway = new TextBuffer();
    savedTag = new TextBuffer();
    savedReference = new TextBuffer();

    savedGateway.Set(this.GetGatewayId());
    savedTag.Set(frequencyProvider.GetTrialAmount());
    savedReference.Set(frequencyProvider.GetRecurringAmount());

    // Each value is formatted only when it is non-empty, and always with the first FormatSettings
    // entry; empty values are left as they are.
    if (GetAmountFormat() > 0)
    {
      // One buffer is reused for all three values, and each value starts with Set, so nothing from
      // the previous value carries over.
      formatted = new TextBuffer();
      if (base.TextLength(this.GetGatewayId()) > 0)
      {
        formatted.Set(this.GetGatewayId());
        FormatAmount(formatted, FormatSettings.Get(0));
        // The formatted text of the value read through GetGatewayId is written through
        // SetRespDelimiters; the snapshot is written back through the same setter at the end.
        this.SetRespDelimiters(formatted.GetText());
      }

      if (base.TextLength(frequencyProvider.GetTrialAmount()) > 0)
      {
        formatted.Set(frequencyProvider.GetTrialAmount());
        FormatAmount(formatted, FormatSettings.Get(0));
        frequencyProvider.SetTrialAmount(formatted.GetText());
      }

      if (base.TextLength(frequencyProvider.GetRecurringAmount()) > 0)
      {
        formatted.Set(frequencyProvider.GetRecurringAmount());
        FormatAmount(formatted, FormatSettings.Get(0));
        frequencyProvider.SetRecurringAmount(formatted.GetText());
      }
    }

    ValidateAmounts();

        LoadPairs(ParameterPairs);

    // Fresh buffers for the target URL and gateway URL, which the settings below may replace for
    // the duration of the request.
    TextBuffer savedUrl = new TextBuffer();
    TextBuffer savedRequest = new TextBuffer();
    // Response, recurring info and parsed name, value and delimited lists are cleared so nothing
    // from an earlier call shows up in this call's results.
    response.Reset();
    recurringInfo.Reset();

    base.ParsedNames.Clear();
    ParsedValues.Clear();
    DelimitedValues.Clear();
    // For transaction type 3 the billing contact is reset so the response can fill it, except for
    // gateways 61, 88 and 108, which keep it.
    if (GeneralTransactionType() == 3 && base.GetGatewayId() != 61 && base.GetGatewayId() != 88 && base.GetGatewayId() != 108)
    {
      billingContact.Reset();
    }
    XmlDocument.Reset();

    SetResultCode(0);

    // The target URL is captured before the mode, currency and retry count are applied and set
    // again right after them, so it keeps its value on entry.
    savedUrl.Set(GetTargetUrl());
    this.SetRequestMode(2);
    SetRequestCurrency(Currency());
    base.SetRetryCount(0);
    SetTargetUrl(savedUrl.GetText());
    // Gateway URL snapshot, restored on both exit paths below.
    savedRequest.Set(this.GetGatewayURL());

    try
    {
      // Several ids share one builder, for example 24, 33, 34 and 41 all use BuildPaymentOrder. An
      // id not listed here runs no builder, but the restore steps after the try still run.
      switch (base.GetGatewayId())
      {
        case 1:
        case 96:
          BuildSubscriptionXml();
          break;
        case 53:
          SubmitPayment();
          break;
        case 104:
          SubmitSubscriptionRequest();
          break;
        case 49:
        case 93:
          FinishRequest();
          break;
        case 90:
          BuildPaymentRequest();
          break;
        case 110:
          BuildSecureCardRequest();
          break;
        case 73:
          BuildCustomerAccountRequest();
          break;
        case 37:
          SubmitSubscriptionRequest2();
          break;
        case 2:
          ProcessTransactionResponse();
          break;
        case 88:
          SendSoapRequest();
          break;
        case 38:
          BuildRebillRequest();
          break;
        case 24:
        case 33:
        case 34:
        case 41:
          BuildPaymentOrder();
          break;
        case 21:
        case 66:
          SubmitOrderForm();
          break;
        case 4:
        case 42:
          ApplyRecurringAmounts();
          break;
        case 23:
          BuildOrbitalProfileRequest();
          break;
        case 6:
          BuildPayflowRequest();
          break;
        case 35:
        case 36:
          BuildNameValueRequest();
          break;
        case 8:
          ProcessResultXml();
          break;
        case 9:
          BuildSkipJackRequest();
          break;
        case 7:
          ValidateResponseHash();
          break;
        case 15:
        case 30:
        case 44:
          SendBillingRequest();
          break;
        case 61:
          BuildQbmsWalletRequest();
          break;
        case 16:
          BuildEvolvccRequest();
          break;
        case 100:
          SendJsonRequest();
          break;
        case 85:
          BuildCustomerProfileXml();
          break;
        case 97:
        case 98:
        case 106:
          BuildGatewayRequest();
          break;
        case 70:
          BuildFormRequest();
          break;
        case 108:
          SubmitCustomerRequest();
          break;
        case 63:
          BuildLitleRequest();
          break;
        case 31:
        case 87:
          BuildInterfaceDriverRequest();
          break;
        case 25:
        case 52:
          BuildMonerisRequest();
          break;
        case 28:
        case 54:
        case 74:
        case 83:
          ClearState();
          break;

      }
    }
    catch (GatewayException)
    {
      // Failure path: the same restore as on success, then the original exception is rethrown
      // unchanged. This way a failed request does not leave formatted amounts or a cleared
      // transaction id behind.
      SetGatewayURL(savedRequest.GetText());
      SetTransactionId(savedDescription.GetText());
      this.SetRespDelimiters(savedGateway.GetText());
      frequencyProvider.SetTrialAmount(savedTag.GetText());
      frequencyProvider.SetRecurringAmount(savedReference.GetText());
      SetApiLoginId("");
      throw;
    }

    // Success path restore; it must stay in line with the catch block above.
    SetGatewayURL(savedRequest.GetText());
    SetTransactionId(savedDescription.GetText());
    this.SetRespDelimiters(savedGateway.GetText());
    frequencyProvider.SetTrialAmount(savedTag.GetText());
    frequencyProvider.SetRecurringAmount(savedReference.GetText());
    SetApiLoginId("");

    return result;
  }

  /// <summary>
  /// Builds an ARB subscription request, posts it, and for transaction type 3 reads the returned
  /// profile. For types 0 and 1 a full subscription element is written; any other type sends only
  /// authentication and fields 56 and 60 inside the named request element.
  /// </summary>
  private int BuildSubscriptionXml()
  {
    int result = 0;

    // Escaping must be configured before any element is appended, because every AppendElement
    // below goes through the same Encoder.
    Encoder.SetEscaping(GetEscapeXml());

    TextBuffer xml = new TextBuffer();
    TextBuffer section, requestName;

    requestName = new TextBuffer();
    // Type 3 without partial responses uses the status request name; in every other case the root
    // name comes from field 54.
    if (GeneralTransactionType() == 3 && !IsPartialAllowed())
      requestName.Set("ARBGetSubscriptionStatusRequest");
    else
      requestName.Set(GetFieldValue(54));

    xml.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
    xml.Append("<");
    xml.Append(requestName.GetText());
    xml.Append(" xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">\n");
    xml.Append("<merchantAuthentication>\n");
    Encoder.AppendElement(xml, GetFieldName(0), GetFieldValue(0));
    Encoder.AppendElement(xml, GetFieldName(1), GetFieldValue(1));
    xml.Append("\n</merchantAuthentication>\n");
    Encoder.AppendElement(xml, GetFieldName(56), GetFieldValue(56));
    Encoder.AppendElement(xml, GetFieldName(60), GetFieldValue(60));
    // The subscription body is written only for transaction types 0 and 1.
    if (GeneralTransactionType() == 0 || GeneralTransactionType() == 1)
    {
      xml.Append("<subscription>\n");
      Encoder.AppendElement(xml, GetFieldName(57), GetFieldValue(57));
      xml.Append("\n<paymentSchedule>\n");
      // Type 1 leaves out the interval element, so its schedule has fields 50, 49 and 53 only.
      if (GeneralTransactionType() != 1)
      {
        xml.Append("<interval>\n");
        Encoder.AppendElement(xml, GetFieldName(48), GetFieldValue(48));
        Encoder.AppendElement(xml, GetFieldName(47), GetFieldValue(47));
        xml.Append("\n</interval>\n");
      }
      Encoder.AppendElement(xml, GetFieldName(50), GetFieldValue(50));
      Encoder.AppendElement(xml, GetFieldName(49), GetFieldValue(49));
      Encoder.AppendElement(xml, GetFieldName(53), GetFieldValue(53));
      xml.Append("\n</paymentSchedule>\n");
      Encoder.AppendElement(xml, GetFieldName(46), GetFieldValue(46));
      Encoder.AppendElement(xml, GetFieldName(52), GetFieldValue(52));
      xml.Append("\n<payment>\n");

      // Payment source order: opaque data if both descriptor and value are non-empty, else a bank
      // account if an account number exists, else a credit card.
      if (base.TextLength(GetAuthNetOpaqueDescriptor()) > 0 && base.TextLength(this.GetAuthNetOpaqueValue()) > 0)
      {
        xml.Append("<opaqueData>\n");
        Encoder.AppendElement(xml, "dataDescriptor", GetAuthNetOpaqueDescriptor());
        Encoder.AppendElement(xml, "dataValue", this.GetAuthNetOpaqueValue());
        xml.Append("\n</opaqueData>\n");
      }
      else if (base.TextLength(bankAccount.GetAccountNumber()) > 0)
      {
        xml.Append("<bankAccount>\n");
        // Account type 0 with class 1 sends the literal business checking instead of field 16's
        // value.
        if (bankAccount.GetAccountType() == 0 && bankAccount.GetAccountClass() == 1)
          Encoder.AppendElement(xml, GetFieldName(16), "business checking");
        else
          Encoder.AppendElement(xml, GetFieldName(16), GetFieldValue(16));
        Encoder.AppendElement(xml, GetFieldName(13), GetFieldValue(13));
        Encoder.AppendElement(xml, GetFieldName(14), GetFieldValue(14));
        Encoder.AppendElement(xml, GetFieldName(18), GetFieldValue(18));
        Encoder.AppendElement(xml, GetFieldName(63), GetFieldValue(63));
        Encoder.AppendElement(xml, GetFieldName(17), GetFieldValue(17));
        xml.Append("\n</bankAccount>\n");
      }
      else
      {
        // With no card number, the stored profile id goes in the number element, the expiration is
        // the literal XXXX and the code element is empty.
        bool hasCardNumber = base.TextLength(GetFieldValue(4)) != 0;
        xml.Append("<creditCard>\n");
        Encoder.AppendElement(xml, GetFieldName(4), hasCardNumber ? GetFieldValue(4) : ProfileId());
        Encoder.AppendElement(xml, GetFieldName(2), hasCardNumber ? FormatExpirationDate(2) : "XXXX");
        Encoder.AppendElement(xml, GetFieldName(5), hasCardNumber ? GetFieldValue(5) : "");
        xml.Append("\n</creditCard>\n");
      }
      xml.Append("</payment>\n");

      // Each optional section is collected in its own buffer and handed to AppendBlock under its
      // tag name (order, customer, billTo, shipTo).
      section = new TextBuffer();
      Encoder.AppendElement(section, GetFieldName(59), GetFieldValue(59));
      Encoder.AppendElement(section, GetFieldName(58), GetFieldValue(58));

      Encoder.AppendBlock(xml, "order", section.GetText(), false, "", "", false);

      section = new TextBuffer();
      Encoder.AppendElement(section, GetFieldName(24), GetFieldValue(24));
      Encoder.AppendElement(section, GetFieldName(33), GetFieldValue(33));
      Encoder.AppendElement(section, GetFieldName(34), GetFieldValue(34));
      Encoder.AppendElement(section, GetFieldName(35), GetFieldValue(35));
      Encoder.AppendBlock(xml, "customer", section.GetText(), false, "", "", false);

      section = new TextBuffer();
      Encoder.AppendElement(section, GetFieldName(25), GetFieldValue(25));
      Encoder.AppendElement(section, GetFieldName(26), GetFieldValue(26));
      Encoder.AppendElement(section, GetFieldName(27), GetFieldValue(27));
      Encoder.AppendElement(section, GetFieldName(29), GetFieldValue(29));
      Encoder.AppendElement(section, GetFieldName(30), GetFieldValue(30));
      Encoder.AppendElement(section, GetFieldName(31), GetFieldValue(31));
      Encoder.AppendElement(section, GetFieldName(32), GetFieldValue(32));
      Encoder.AppendBlock(xml, "billTo", section.GetText(), false, "", "", false);

      section = new TextBuffer();
      Encoder.AppendElement(section, GetFieldName(36), GetFieldValue(36));
      Encoder.AppendElement(section, GetFieldName(37), GetFieldValue(37));
      Encoder.AppendElement(section, GetFieldName(38), GetFieldValue(38));
      Encoder.AppendElement(section, GetFieldName(40), GetFieldValue(40));
      Encoder.AppendElement(section, GetFieldName(41), GetFieldValue(41));
      Encoder.AppendElement(section, GetFieldName(42), GetFieldValue(42));
      Encoder.AppendElement(section, GetFieldName(43), GetFieldValue(43));
      Encoder.AppendBlock(xml, "shipTo", section.GetText(), false, "", "", false);

      xml.Append("</subscription>\n");
    }
    // The closing tag reuses requestName, so the root element's start and end tags always match.
    xml.Append("</");
    xml.Append(requestName.GetText());
    xml.Append(">");

    SetContentType("text/xml");
    SetPostData(xml.GetBytes());

    // PostForm gets the response data on success and on failure alike; on failure the
    // GatewayException is rethrown after it.
    try
    {
      ExecuteWithRecurring();
      PostForm(response.GetData());
    }
    catch (GatewayException)
    {
      PostForm(response.GetData());
      throw;
    }

    // Only status queries (type 3) copy values out of the response, and only after the post
    // succeeded.
    if (GeneralTransactionType() == 3)
    {
      ApplyProfileResponse();
    }

    return result;
  }

  /// <summary>
  /// Copies an ARB status response into this object. With partial responses allowed, profile fields
  /// are read by fixed paths under the first child. Without them, only the status text is stored,
  /// as field 20. GetPropertySafe is used for every read.
  /// </summary>
  private int ApplyProfileResponse()
  {
    int result = 0;

    if (IsPartialAllowed())
    {
      TextBuffer path = new TextBuffer();

      // One path buffer is reset with Set before each lookup. The card number goes to
      // SetProfileId, the payment profile id to SetCustomerProfileId, company to SetShippingName
      // and customerAddressId to SetPaymentProfileId.
      path.Set("/[1]/subscription/profile/paymentProfile/payment/creditCard/cardNumber");
      SetProfileId(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/paymentProfile/customerPaymentProfileId");
      SetCustomerProfileId(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/firstName");
      addressFields.SetFirstName(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/lastName");
      addressFields.SetLastName(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/company");
      this.SetShippingName(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/address");
      addressFields.SetAddress(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/city");
      addressFields.SetCity(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/state");
      addressFields.SetState(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/zip");
      addressFields.SetZip(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/country");
      addressFields.SetCountry(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/phoneNumber");
      addressFields.SetPhone(base.GetPropertySafe(path.GetText()));

      path.Set("/[1]/subscription/profile/shippingProfile/customerAddressId");
      SetPaymentProfileId(base.GetPropertySafe(path.GetText()));
    }
    else
    {
      OnFieldValue(20, base.GetPropertySafe("/[1]/status"));
    }

    return result;
  }

  /// <summary>
  /// Builds a CIM request from two selectors, GeneralTransactionType (create, update, delete, get)
  /// and CimRequestType (customer, payment profile, shipping address). The pair chooses the root
  /// element name and body. After posting, returned ids are stored for create requests, and profile
  /// data is loaded for get requests.
  /// </summary>
  private int BuildCustomerProfileXml()
  {
    // Customer Profile: Create/Update/Delete/Get
    int result = 0;

    Encoder.SetEscaping(GetEscapeXml());

    const int itemCustomer = 0;
    const int itemPayment = 1;
    const int itemShip = 2;

    const int opCreate = 0;
    const int opUpdate = 1;
    const int opDelete = 2;
    const int opGet = 3;

    // Counters are reset before the request. ParseProfileIds adds to delayDays and interval while
    // probing a get response, so stale values would throw the counts off.
    delayDays = 0;
    profileBase = 1;
    interval = 0;
    errorCodeBuffer = 1;

    TextBuffer requestName = new TextBuffer();

    if (GeneralTransactionType() == opCreate)
    {
      if (CimRequestType() == itemCustomer)
        requestName.Set("createCustomerProfileRequest");
      else if (CimRequestType() == itemPayment)
        requestName.Set("createCustomerPaymentProfileRequest");
      else if (CimRequestType() == itemShip)
        requestName.Set("createCustomerShippingAddressRequest");
    }
    else if (GeneralTransactionType() == opUpdate)
    {
      if (CimRequestType() == itemCustomer)
        requestName.Set("updateCustomerProfileRequest");
      else if (CimRequestType() == itemPayment)
        requestName.Set("updateCustomerPaymentProfileRequest");
      else if (CimRequestType() == itemShip)
        requestName.Set("updateCustomerShippingAddressRequest");
    }
    else if (GeneralTransactionType() == opDelete)
    {
      if (CimRequestType() == itemCustomer)
        requestName.Set("deleteCustomerProfileRequest");
      else if (CimRequestType() == itemPayment)
        requestName.Set("deleteCustomerPaymentProfileRequest");
      else if (CimRequestType() == itemShip)
        requestName.Set("deleteCustomerShippingAddressRequest");
    }
    else if (GeneralTransactionType() == opGet)
    {
      // A customer get with no login id asks for the list of profile ids, not for one profile.
      if (CimRequestType() == itemCustomer)
      {
        if (base.TextLength(ApiLoginId()) == 0)
          requestName.Set("getCustomerProfileIdsRequest");
        else
          requestName.Set("getCustomerProfileRequest");
      }
      else if (CimRequestType() == itemPayment)
        requestName.Set("getCustomerPaymentProfileRequest");
      else if (CimRequestType() == itemShip)
        requestName.Set("getCustomerShippingAddressRequest");
    }

    TextBuffer xml = new TextBuffer();
    TextBuffer shipTo = new TextBuffer();

    xml.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
    xml.Append("<");
    xml.Append(requestName.GetText());
    xml.Append(" xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">\n");
    xml.Append("<merchantAuthentication>\n");
    Encoder.AppendElement(xml, GetFieldName(0), GetFieldValue(0));
    Encoder.AppendElement(xml, GetFieldName(1), GetFieldValue(1));
    xml.Append("\n</merchantAuthentication>\n");
    Encoder.AppendElement(xml, GetFieldName(56), GetFieldValue(56));

    // For a customer create, the billing and payment parts land inside paymentProfiles within
    // profile. For a payment create they land inside paymentProfile after field 57. For a shipping
    // create only an address block follows field 57.
    if (GeneralTransactionType() == opCreate)
    {
      if (CimRequestType() == itemCustomer)
      {
        xml.Append("\n<profile>\n");
        Encoder.AppendElement(xml, GetFieldName(24), GetFieldValue(24));
        Encoder.AppendElement(xml, GetFieldName(58), GetFieldValue(58));
        Encoder.AppendElement(xml, GetFieldName(33), GetFieldValue(33));

        xml.Append("\n<paymentProfiles>\n");
      }
      else if (CimRequestType() == itemPayment)
      {
        Encoder.AppendElement(xml, GetFieldName(57), GetFieldValue(57));
        xml.Append("\n<paymentProfile>\n");
      }
      else if (CimRequestType() == itemShip)
      {
        Encoder.AppendElement(xml, GetFieldName(57), GetFieldValue(57));
      }

      // Below itemShip means customer or payment profile, the two types that carry billTo and
      // payment.
      if (CimRequestType() < itemShip)
      {
        Encoder.AppendElement(xml, "customerType", FindRequestValue("customerType"));

        TextBuffer billTo = new TextBuffer();

        Encoder.AppendElement(billTo, GetFieldName(25), GetFieldValue(25));
        Encoder.AppendElement(billTo, GetFieldName(26), GetFieldValue(26));
        Encoder.AppendElement(billTo, GetFieldName(23), GetFieldValue(23));
        Encoder.AppendElement(billTo, GetFieldName(27), GetFieldValue(27));
        Encoder.AppendElement(billTo, GetFieldName(29), GetFieldValue(29));
        Encoder.AppendElement(billTo, GetFieldName(30), GetFieldValue(30));
        Encoder.AppendElement(billTo, GetFieldName(31), GetFieldValue(31));
        Encoder.AppendElement(billTo, GetFieldName(32), GetFieldValue(32));
        Encoder.AppendElement(billTo, GetFieldName(34), GetFieldValue(34));
        Encoder.AppendElement(billTo, GetFieldName(35), GetFieldValue(35));

        Encoder.AppendBlock(xml, "billTo", billTo.GetText(), false, "", "", false);

        xml.Append("\n<payment>\n");

        if (base.TextLength(GetAuthNetOpaqueDescriptor()) > 0 && base.TextLength(this.GetAuthNetOpaqueValue()) > 0)
        {
          xml.Append("<opaqueData>\n");
          Encoder.AppendElement(xml, "dataDescriptor", GetAuthNetOpaqueDescriptor());
          Encoder.AppendElement(xml, "dataValue", this.GetAuthNetOpaqueValue());
          xml.Append("\n</opaqueData>\n");
        }
        else if (HasPaymentData())
        {
          xml.Append("<bankAccount>\n");
          if (bankAccount.GetAccountType() == 0 && bankAccount.GetAccountClass() == 1)
            Encoder.AppendElement(xml, GetFieldName(16), "businessChecking");
          else
            Encoder.AppendElement(xml, GetFieldName(16), GetFieldValue(16));
          Encoder.AppendElement(xml, GetFieldName(13), GetFieldValue(13));
          Encoder.AppendElement(xml, GetFieldName(14), GetFieldValue(14));
          Encoder.AppendElement(xml, GetFieldName(18), GetFieldValue(18));
          Encoder.AppendElement(xml, GetFieldName(63), GetFieldValue(63));
          Encoder.AppendElement(xml, GetFieldName(17), GetFieldValue(17));
          xml.Append("\n</bankAccount>\n");
        }
        else
        {
          xml.Append("<creditCard>\n");
          Encoder.AppendElement(xml, GetFieldName(4), GetFieldValue(4));
          Encoder.AppendElement(xml, GetFieldName(2), FormatExpirationDate(2));
          Encoder.AppendElement(xml, GetFieldName(5), GetFieldValue(5));
          xml.Append("\n</creditCard>\n");
        }

        xml.Append("</payment>\n");
      }

      if (CimRequestType() == itemCustomer)
      {
        xml.Append("\n</paymentProfiles>\n");
      }
      else if (CimRequestType() == itemPayment)
      {
        xml.Append("\n</paymentProfile>\n");
      }

      // Customer and shipping creates both send an address; it is wrapped as address for a
      // shipping request and as shipToList for a customer profile.
      if (CimRequestType() == itemCustomer || CimRequestType() == itemShip)
      {
        Encoder.AppendElement(shipTo, GetFieldName(36), GetFieldValue(36));
        Encoder.AppendElement(shipTo, GetFieldName(37), GetFieldValue(37));

        // The company element is added only when companyName is non-empty, and its value comes
        // from ShippingName.
        if (companyName.Length() > 0)
          Encoder.AppendElement(shipTo, "company", ShippingName());

        Encoder.AppendElement(shipTo, GetFieldName(38), GetFieldValue(38));
        Encoder.AppendElement(shipTo, GetFieldName(40), GetFieldValue(40));
        Encoder.AppendElement(shipTo, GetFieldName(41), GetFieldValue(41));
        Encoder.AppendElement(shipTo, GetFieldName(42), GetFieldValue(42));
        Encoder.AppendElement(shipTo, GetFieldName(43), GetFieldValue(43));

        Encoder.AppendBlock(xml, CimRequestType() == itemShip ? "address" : "shipToList", shipTo.GetText(), false, "", "", false);
      }

      if (CimRequestType() == itemCustomer)
      {
        // When IsVerbose is true, a customer profile is created as a guest profile; the get path
        // below sets the same flag from profileType.
        if (IsVerbose())
        {
          Encoder.AppendElement(xml, "profileType", "guest");
        }
        xml.Append("\n</profile>\n");
      }

      if (CimRequestType() < itemShip)
      {
        Encoder.AppendElement(xml, "validationMode", FindRequestValue("validationMode"));
      }
    }
    else if (GeneralTransactionType() == opUpdate)
    {
      // Updates identify the target by field 60. A payment profile update also sends
      // CustomerProfileId as customerPaymentProfileId, and an address update sends
      // PaymentProfileId as customerAddressId.
      if (CimRequestType() == itemCustomer)
      {
        xml.Append("\n<profile>\n");
        Encoder.AppendElement(xml, GetFieldName(24), GetFieldValue(24));
        Encoder.AppendElement(xml, GetFieldName(58), GetFieldValue(58));
        Encoder.AppendElement(xml, GetFieldName(33), GetFieldValue(33));
        Encoder.AppendElement(xml, GetFieldName(60), GetFieldValue(60));
        xml.Append("\n</profile>\n");
      }
      else if (CimRequestType() == itemPayment)
      {
        Encoder.AppendElement(xml, GetFieldName(60), GetFieldValue(60));
        xml.Append("\n<paymentProfile>\n");

        Encoder.AppendElement(xml, "customerType", FindRequestValue("customerType"));


        TextBuffer billTo = new TextBuffer();

        Encoder.AppendElement(billTo, GetFieldName(25), GetFieldValue(25));
        Encoder.AppendElement(billTo, GetFieldName(26), GetFieldValue(26));
        Encoder.AppendElement(billTo, GetFieldName(23), GetFieldValue(23));
        Encoder.AppendElement(billTo, GetFieldName(27), GetFieldValue(27));
        Encoder.AppendElement(billTo, GetFieldName(29), GetFieldValue(29));
        Encoder.AppendElement(billTo, GetFieldName(30), GetFieldValue(30));
        Encoder.AppendElement(billTo, GetFieldName(31), GetFieldValue(31));
        Encoder.AppendElement(billTo, GetFieldName(32), GetFieldValue(32));
        Encoder.AppendElement(billTo, GetFieldName(34), GetFieldValue(34));
        Encoder.AppendElement(billTo, GetFieldName(35), GetFieldValue(35));

        Encoder.AppendBlock(xml, "billTo", billTo.GetText(), false, "", "", false);

        xml.Append("\n<payment>\n");

        if (base.TextLength(GetAuthNetOpaqueDescriptor()) > 0 && base.TextLength(this.GetAuthNetOpaqueValue()) > 0)
        {
          xml.Append("<opaqueData>\n");
          Encoder.AppendElement(xml, "dataDescriptor", GetAuthNetOpaqueDescriptor());
          Encoder.AppendElement(xml, "dataValue", this.GetAuthNetOpaqueValue());
          xml.Append("\n</opaqueData>\n");
        }
        else if (HasPaymentData())
        {
          xml.Append("<bankAccount>\n");
          if (bankAccount.GetAccountType() == 0 && bankAccount.GetAccountClass() == 1)
            Encoder.AppendElement(xml, GetFieldName(16), "businessChecking");
          else
            Encoder.AppendElement(xml, GetFieldName(16), GetFieldValue(16));
          Encoder.AppendElement(xml, GetFieldName(13), GetFieldValue(13));
          Encoder.AppendElement(xml, GetFieldName(14), GetFieldValue(14));
          Encoder.AppendElement(xml, GetFieldName(18), GetFieldValue(18));
          Encoder.AppendElement(xml, GetFieldName(63), GetFieldValue(63));
          Encoder.AppendElement(xml, GetFieldName(17), GetFieldValue(17));
          xml.Append("\n</bankAccount>\n");
        }
        else
        {
          // As in the subscription builder, an empty card number falls back to the stored profile
          // id with a masked expiration and empty code.
          bool hasCardNumber = base.TextLength(GetFieldValue(4)) != 0;
          xml.Append("<creditCard>\n");
          Encoder.AppendElement(xml, GetFieldName(4), hasCardNumber ? GetFieldValue(4) : ProfileId());
          Encoder.AppendElement(xml, GetFieldName(2), hasCardNumber ? FormatExpirationDate(2) : "XXXX");
          Encoder.AppendElement(xml, GetFieldName(5), hasCardNumber ? GetFieldValue(5) : "");
          xml.Append("\n</creditCard>\n");
        }
        xml.Append("</payment>\n");

        Encoder.AppendElement(xml, "customerPaymentProfileId", CustomerProfileId());
        xml.Append("\n</paymentProfile>\n");

        Encoder.AppendElement(xml, "validationMode", FindRequestValue("validationMode"));
      }
      else if (CimRequestType() == itemShip)
      {
        Encoder.AppendElement(xml, GetFieldName(60), GetFieldValue(60));

        TextBuffer address = new TextBuffer();

        Encoder.AppendElement(address, GetFieldName(36), GetFieldValue(36));
        Encoder.AppendElement(address, GetFieldName(37), GetFieldValue(37));
        Encoder.AppendElement(address, GetFieldName(38), GetFieldValue(38));
        Encoder.AppendElement(address, GetFieldName(40), GetFieldValue(40));
        Encoder.AppendElement(address, GetFieldName(41), GetFieldValue(41));
        Encoder.AppendElement(address, GetFieldName(42), GetFieldValue(42));
        Encoder.AppendElement(address, GetFieldName(43), GetFieldValue(43));
        Encoder.AppendElement(address, "customerAddressId", PaymentProfileId());

        Encoder.AppendBlock(xml, CimRequestType() == itemShip ? "address" : "shipTo", address.GetText(), false, "", "", false);
      }
    }
    else if (GeneralTransactionType() == opDelete || GeneralTransactionType() == opGet)
    {
      TextBuffer profileId = new TextBuffer();

      profileId.Set(GetFieldValue(60));

      // For a customer get, a field 60 value containing @ is sent under field 33's element name
      // instead of field 60's. For example, a value holding an @ goes under field 33's element and
      // not as a profile id.
      if (GeneralTransactionType() == opGet && CimRequestType() == itemCustomer && profileId.IndexOf('@') >= 0)
      {
        Encoder.AppendElement(xml, GetFieldName(33), profileId.GetText());
      }
      else
      {
        Encoder.AppendElement(xml, GetFieldName(60), profileId.GetText());
      }

      if (CimRequestType() == itemPayment)
      {
        Encoder.AppendElement(xml, "customerPaymentProfileId", CustomerProfileId());
      }
      else if (CimRequestType() == itemShip)
      {
        Encoder.AppendElement(xml, "customerAddressId", PaymentProfileId());
      }
    }
    xml.Append("</");
    xml.Append(requestName.GetText());
    xml.Append(">");

    SetContentType("text/xml");
    SetPostData(xml.GetBytes());

    // Same post pattern as the subscription builder: PostForm sees the response even when
    // ExecuteWithRecurring throws, and the exception is then rethrown.
    try
    {
      ExecuteWithRecurring();
      PostForm(response.GetData());
    }
    catch (GatewayException)
    {
      PostForm(response.GetData());
      throw;
    }


    if (GeneralTransactionType() == opCreate)
    {
      // A customer create stores only the first entry of each returned id list; ParseProfileIds
      // records how many entries each list holds.
      if (CimRequestType() == itemCustomer)
      {
        ParseProfileIds();

        SetCustomerProfileId(base.GetPropertySafe("/[1]/customerPaymentProfileIdList/[1]"));
        SetPaymentProfileId(base.GetPropertySafe("/[1]/customerShippingAddressIdList/[1]"));
      }
      else if (CimRequestType() == itemPayment)
      {
        SetCustomerProfileId(base.GetPropertySafe("/[1]/customerPaymentProfileId"));
      }
      else if (CimRequestType() == itemShip)
      {
        SetPaymentProfileId(base.GetPropertySafe("/[1]/customerAddressId"));
      }
    }
    else if (GeneralTransactionType() == opGet)
    {
      // A customer get first counts the payment profiles and shipping addresses.
      // LoadPaymentProfileFields needs that count to check the requested index.
      if (CimRequestType() == itemCustomer)
      {
        ParseProfileIds();

        LoadPaymentProfileFields("/getCustomerProfileResponse/profile/paymentProfiles");
        LoadShippingAddress("/getCustomerProfileResponse/profile/shipToList");
        // The guest flag is true only when profileType compares equal to guest.
        SetIsVerbose(CompareStrings(base.GetPropertySafe("/getCustomerProfileResponse/profile/profileType"), "guest") == 0);
      }
      else if (CimRequestType() == itemPayment)
      {
        LoadPaymentProfileFields("/getCustomerPaymentProfileResponse/paymentProfile");
      }
      else if (CimRequestType() == itemShip)
      {
        LoadShippingAddress("/getCustomerShippingAddressResponse/address");
      }
    }

    return result;
  }

  /// <summary>
  /// Parses the response into a DOM and records counts. A create (type 0) stores the child counts
  /// of the two id lists through SetDelayDays and SetInterval. A get (type 3) probes indexed paths
  /// one by one. An Error response code instead copies the response text and approval code into the
  /// error fields.
  /// </summary>
  private int ParseProfileIds()
  {
    int result = 0;

    // A new reader is used for each call, so its XPath and DOM state are not shared.
    XmlResponseReader reader = new XmlResponseReader(null, new object());

    try
    {

      reader.SetBuildDom(true);
      reader.Load(response.GetData());

      if (CompareStrings(response.GetCode(), "Error") == 0)
      {
        response.SetErrorText(response.GetText());
        response.SetErrorCode(response.GetApprovalCode());
      }
      else
      {
        if (GeneralTransactionType() == 0)
        {
          reader.SetXPath("/createCustomerProfileResponse/customerPaymentProfileIdList");
          SetDelayDays(reader.ChildCount());

          reader.SetXPath("/createCustomerProfileResponse/customerShippingAddressIdList");
          SetInterval(reader.ChildCount());
        }
        else if (GeneralTransactionType() == 3)
        {
          // Probing starts at delayDays + 1, so it relies on delayDays being reset before the
          // call. Example: with delayDays 0 the first probe is paymentProfiles[1]; if it exists
          // delayDays becomes 1 and the next probe is paymentProfiles[2]; if that is missing the
          // loop stops with a count of 1.
          TextBuffer path = new TextBuffer();
          path.Set("/getCustomerProfileResponse/profile/paymentProfiles[");
          path.AppendNumber(delayDays + 1);
          path.Append("]");

          while (reader.HasPath(path.GetText()))
          {
            delayDays = delayDays + 1;
            // Removing the last two characters drops the index and closing bracket appended on the
            // previous pass before the next index is appended.
            path.Slice(0, path.Length() - 2);
            path.AppendNumber(delayDays + 1);
            path.Append("]");
          }

          path.Set("/getCustomerProfileResponse/profile/shipToList[");
          path.AppendNumber(interval + 1);
          path.Append("]");

          // Same probe loop for shipToList, counting into interval.
          while (reader.HasPath(path.GetText()))
          {
            interval = interval + 1;
            path.Slice(0, path.Length() - 2);
            path.AppendNumber(interval + 1);
            path.Append("]");
          }
        }
      }

    }
    catch (GatewayException)
    {
      // Any GatewayException raised while loading or querying the XML is replaced with code 513,
      // so callers see one parse-failure error.
      throw new GatewayException(513, "Unable to parse response: Invalid XML");
    }


    return result;
  }

  /// <summary>
  /// Loads one payment profile from the response under basePath into the result fields, profile ids
  /// and bank account. For a customer get it selects the Quantity-th entry (1-based), and no
  /// profiles means nothing is loaded and 0 is returned. Other request types read basePath directly
  /// with no index.
  /// </summary>
  private int LoadPaymentProfileFields(string basePath)
  {
    // getCustomerPaymentProfileResponse
    int result = 0;

    if (CimRequestType() == 0)
    {
      if (DelayDays() <= 0)
      {
        return 0;
      }

      // Quantity must be between 1 and the count from ParseProfileIds; for example, with a count
      // of 3, a Quantity of 0 or 4 raises error 593.
      if (Quantity() < 1 || Quantity() > DelayDays())
      {
        throw new GatewayException(593, "AuthNetCIMPaymentProfileIndex must be greater than 0 and less than or equal to AuthNetCIMPaymentProfileCount.");
      }
    }

    TextBuffer prefix = new TextBuffer();
    TextBuffer path = new TextBuffer();
    TextBuffer accountType = new TextBuffer();

    // The billing contact is reset so the field parse below is the only source of its values.
    billingContact.Reset();

    // Example: basePath /getCustomerProfileResponse/profile/paymentProfiles with Quantity 2 gives
    // the prefix /getCustomerProfileResponse/profile/paymentProfiles[2]/, and each lookup below
    // adds its relative path to it.
    prefix.Set(basePath);
    if (CimRequestType() == 0)
    {
      prefix.Append("[");
      prefix.AppendNumber(Quantity());
      prefix.Append("]");
    }
    prefix.Append("/");

    // Result fields under the prefix are parsed in bulk first; the explicit lookups that follow
    // set the id, card and bank values one by one.
    ParseXmlResponseFields(base.ResultFields, response.GetData(), prefix.GetText(), 20);

    path.Set(prefix.GetText());
    path.Append("customerPaymentProfileId");
    SetCustomerProfileId(base.GetPropertySafe(path.GetText()));


    // Card details and bank account are cleared before the reads, so a profile holding only a card
    // or only a bank account leaves the other side empty.
    cardDetails.Clear();
    path.Set(prefix.GetText());
    path.Append("payment/creditCard/cardNumber");
    SetProfileId(base.GetPropertySafe(path.GetText()));

    bankAccount.Reset();
    path.Set(prefix.GetText());
    path.Append("payment/bankAccount/accountType");
    accountType.Set(base.GetPropertySafe(path.GetText()));
    // The account type is set only when the text matches the first or second BankAccountTypes
    // entry; otherwise it keeps the value left by Reset.
    if (accountType.Matches(BankAccountTypes.Get(0)))
      bankAccount.SetAccountType(0);
    else if (accountType.Matches(BankAccountTypes.Get(1)))
      bankAccount.SetAccountType(1);

    path.Set(prefix.GetText());
    path.Append("payment/bankAccount/routingNumber");
    bankAccount.SetRoutingNumber(base.GetPropertySafe(path.GetText()));

    path.Set(prefix.GetText());
    path.Append("payment/bankAccount/accountNumber");
    bankAccount.SetAccountNumber(base.GetPropertySafe(path.GetText()));

    path.Set(prefix.GetText());
    path.Append("payment/bankAccount/nameOnAccount");
    bankAccount.SetHolderName(base.GetPropertySafe(path.GetText()));

    path.Set(prefix.GetText());
    path.Append("payment/bankAccount/bankName");
    bankAccount.SetBankName(base.GetPropertySafe(path.GetText()));

    return result;


  }
}

}
