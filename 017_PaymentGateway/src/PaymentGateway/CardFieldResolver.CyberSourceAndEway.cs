/*
 * Builds, sends and reads recurring-billing and periodic-payment requests for several gateways.
 * SubmitSubscriptionRequest2 gathers name/value pairs, partly through AppendFormFields, and writes
 * them into a SOAP envelope with a login and password header. It then reads the subscription id
 * back from the reply. ProcessTransactionResponse picks a script on the gateway URL, sends a form
 * and maps a comma-separated reply onto response fields. BuildRebillRequest writes a SOAP event or
 * customer request and, for customer queries, copies the reply into billingContact.
 * BuildPaymentOrder writes an XML order, sends it to a host and port taken from the gateway URL,
 * and parses the reply inside a root element; all four share the response, cardDetails and
 * billingContact state.
 */
using System;

namespace PaymentGateway
{
  internal sealed partial class CardFieldResolver : GatewayConnector
  {
    /// <summary>
    /// Handles transaction types 0 create, 1 update, 2 delete and 3 query, the same mapping
    /// BuildRebillRequest uses for its Create, Update, Delete and Query elements. It returns 0 on
    /// every path that does not throw.
    /// </summary>
    private int SubmitSubscriptionRequest2()
    {
      int num1 = 0;
      TextBuffer qj1 = new TextBuffer();
      TextBuffer qj2;
      FormDataPart de;
      GatewayException nw;
      XmlResponseReader iSobj;
      // Only create and update send the card issue and start values. Their sources are LastName,
      // Company and Address as they stand, and each is sent only when N of it is above 0.
      if (this.GeneralTransactionType() == 0 || this.GeneralTransactionType() == 1)
      {
        if (((StringHelper) this).N(this.LastName()) > 0)
          this.S("card_issueNumber", this.LastName());
        if (((StringHelper) this).N(this.Company()) > 0)
          this.S("card_startMonth", this.Company());
        if (((StringHelper) this).N(this.Address()) > 0)
          this.S("card_startYear", this.Address());
      }
      else
      {
        // Delete and query clear the card, billing contact and address state before the shared
        // field loop below runs.
        this.cardDetails.Clear();
        this.billingContact.Reset();
        this.addressFields.Reset();
      }
      // A delete with hasSubscription set takes a short path. It adds only the delete service flag
      // and fields 0, 59 and 60 through TryAddParameter, and AppendFormFields is not called.
      if (this.GeneralTransactionType() == 2 && this.hasSubscription)
      {
        this.S("paySubscriptionDeleteService_run", this.FormatYesNoField(true));
        this.TryAddParameter(this.GetFieldName(0), this.GetFieldValue(0));
        this.TryAddParameter(this.GetFieldName(59), this.GetFieldValue(59));
        this.TryAddParameter(this.GetFieldName(60), this.GetFieldValue(60));
      }
      else
      {
        // Queries carry no payment method. Every other type sends 'check' when HasPaymentData is
        // true and 'credit card' otherwise.
        if (this.GeneralTransactionType() != 3)
        {
          if (this.HasPaymentData())
            this.S("subscription_paymentMethod", "check");
          else
            this.S("subscription_paymentMethod", "credit card");
        }
        this.AppendFormFields();
        // qj1 is reused. Here it builds the service key from ActionNames; after the call it holds
        // the reply text.
        qj1.a();
        // An action name of 'NULL' for this type means no service flag is added. For an action
        // name X, the key becomes X_run and is set to the yes value of FormatYesNoField.
        if (this.o(base.ActionNames.G(this.GeneralTransactionType()), "NULL") != 0)
        {
          qj1.P(base.ActionNames.G(this.GeneralTransactionType()));
          qj1.h("_run");
          this.S(qj1.K(), this.FormatYesNoField(true));
          // A create whose field 52 passes N also asks for the ccAuthService and ccCaptureService
          // runs.
          if (this.GeneralTransactionType() == 0 && ((StringHelper) this).N(this.GetFieldValue(52)) > 0)
          {
            this.S("ccAuthService_run", this.FormatYesNoField(true));
            this.S("ccCaptureService_run", this.FormatYesNoField(true));
          }
          else if (this.GeneralTransactionType() == 2)
          {
            // A delete without hasSubscription sets the subscription status to cancel instead of
            // calling the delete service.
            this.S("recurringSubscriptionInfo_status", "cancel");
          }
        }
      }
      qj2 = new TextBuffer();
      qj2.h("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
      qj2.h("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n");
      qj2.h("  <soap:Header>\n");
      qj2.h("    <wsse:Security mustUnderstand=\"1\" xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n");
      qj2.h("");
      // The merchant login goes through Encoder.E. The password text from GetMerchantPassword sits
      // between literal Password tags.
      this.Encoder.E(qj2, "wsse:Username", this.GetMerchantLogin());
      qj2.h("        <wsse:Password Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">");
      qj2.h(this.GetMerchantPassword());
      qj2.h("</wsse:Password>\n");
      qj2.h("      </wsse:UsernameToken>\n");
      qj2.h("    </wsse:Security>\n");
      qj2.h("  </soap:Header>\n");
      qj2.h("  <soap:Body Id=\"MsgBody\">\n");
      qj2.h("    <nvpRequest xmlns=\"urn:schemas-cybersource-com:transaction-data-1.153\">\n");
      // Each collected part becomes one line: J() is written, then '=', then GetFieldName().
      // Newlines go only between parts, so the last part runs straight into the closing nvpRequest
      // tag. When IsSaved is true, the second half goes through Vo instead of h.
      int index2 = 0;
      while (index2 < this.T())
      {
        de = this.q(index2);
        qj2.h(de.J());
        qj2.h("=");
        if (this.IsSaved())
          qj2.Vo(de.GetFieldName());
        else
          qj2.h(de.GetFieldName());
        if (index2 < this.T() - 1)
        {
          qj2.h("\n");
        }
        ++index2;
      }
      qj2.h("</nvpRequest>");
      qj2.h("</soap:Body></soap:Envelope>");
      this.SD(qj2.i());
      try
      {
        // If the call fails with a GatewayException, the reply data is still given to PostForm
        // before the same exception object is thrown again with throw nw.
        this.ExecuteWithRecurring();
      }
      catch (GatewayException ex)
      {
        nw = ex;
        this.PostForm(this.response.GetData());
        throw nw;
      }
      iSobj = new XmlResponseReader(null, new object());
      qj1.a();
      // A reply containing soap:Envelope is reduced to the text at /Envelope/Body/nvpReply, and
      // any other reply is used whole. A GatewayException while reading the XML becomes error 513.
      if (this.response.data.Vt("soap:Envelope"))
      {
        try
        {
          iSobj.cc(true);
          iSobj.h(this.response.GetData());
          iSobj.cg("/Envelope/Body/nvpReply");
          qj1.P(iSobj.Wm());
        }
        catch (GatewayException)
        {
          throw new GatewayException(513, "Unable to parse response: Invalid XML");
        }
      }
      else
      {
        qj1.P(this.response.GetData());
      }
      this.PostTransaction(qj1.K());
      // The id is read from the reply property that matches the request. Create reads the create
      // reply id, and a delete with hasSubscription reads the delete reply id. Update and a delete
      // without hasSubscription both read the update reply id. A query leaves the id untouched.
      if (this.GeneralTransactionType() == 0)
      {
        this.response.SetSubscriptionId(base.GetProperty("paySubscriptionCreateReply_subscriptionID"));
      }
      else if (this.GeneralTransactionType() == 2 && this.hasSubscription)
      {
        this.response.SetSubscriptionId(base.GetProperty("paySubscriptionDeleteReply_subscriptionID"));
      }
      else if (this.GeneralTransactionType() != 3)
      {
        this.response.SetSubscriptionId(base.GetProperty("paySubscriptionUpdateReply_subscriptionID"));
      }
      return num1;
    }

    /// <summary>
    /// Walks every RequestFields index, then every RequestKeys entry, adding each value under its
    /// own name. The index-specific cases below decide which values are changed or skipped. It
    /// returns 0.
    /// </summary>
    private int AppendFormFields()
    {
      int num1 = 0;
      int index1 = 0;
      while (index1 < base.RequestFields.L())
      {
        if (index1 != 2 && index1 != 3)
        {
          // On update, index 8 is sent as card_cardType only when the text from cardDetails.X()
          // has o() above 0. On other types, index 8 falls through to the general rule.
          if (this.GeneralTransactionType() == 1 && index1 == 8)
          {
            TextBuffer qj = new TextBuffer();
            qj.P(this.cardDetails.X());
            if (qj.o() > 0)
              this.S("card_cardType", this.GetFieldValue(index1));
          }
          else if (index1 == 49)
          {
            // Index 49 is always sent and defaults to '0' when its value has o() of 0. Updates
            // name it numberOfPaymentsToAdd; every other type names it numberOfPayments. For
            // example, an empty value on a create sends recurringSubscriptionInfo_numberOfPayments
            // with 0.
            TextBuffer qj1 = new TextBuffer();
            qj1.P(this.GetFieldValue(index1));
            if (qj1.o() == 0)
              qj1.P("0");
            if (this.GeneralTransactionType() == 1)
              this.S("recurringSubscriptionInfo_numberOfPaymentsToAdd", qj1.K());
            else
              this.S("recurringSubscriptionInfo_numberOfPayments", qj1.K());
          }
          else if (((StringHelper) this).N(this.GetFieldValue(index1)) > 0 && this.o(this.GetFieldName(index1), "NULL") != 0)
          {
            // Any other index is added only when N of its value is above 0 and its field name is
            // not the 'NULL' placeholder.
            this.S(this.GetFieldName(index1), this.GetFieldValue(index1));
          }
        }
        else
        {
          // For indices 2 and 3, the value comes from FormatExpirationDate(index1) instead of
          // GetFieldValue. It is added only when o() of that text is above 0.
          TextBuffer qj1 = new TextBuffer();
          qj1.P(this.FormatExpirationDate(index1));
          if (qj1.o() > 0)
          {
            this.S(this.GetFieldName(index1), qj1.K());
          }
        }
        ++index1;
      }
      // Extra request key/value pairs follow the fixed fields, each added only when N of its value
      // is above 0.
      int index2 = 0;
      while (index2 < this.RequestKeys.L())
      {
        if (((StringHelper) this).N(this.GetRequestValue(index2)) > 0)
          this.S(this.GetRequestKey(index2), this.GetRequestValue(index2));
        ++index2;
      }
      return num1;
    }

    /// <summary>
    /// Sends a form to a gateway script and decodes a comma-separated reply into response fields.
    /// Delete and update send fixed field sets plus the extra request keys; create and query go
    /// through FillRequestFields(false). It returns 0 when it does not throw.
    /// </summary>
    private int ProcessTransactionResponse()
    {
      int num1 = 0;
      // Delete sends fields 0, 1, 54 and 60, then each extra request key whose value passes N.
      if (this.GeneralTransactionType() == 2)
      {
        this.S(this.GetFieldName(0), this.GetFieldValue(0));
        this.S(this.GetFieldName(1), this.GetFieldValue(1));
        this.S(this.GetFieldName(54), this.GetFieldValue(54));
        this.S(this.GetFieldName(60), this.GetFieldValue(60));
        int index = 0;
        while (index < this.RequestKeys.L())
        {
          if (((StringHelper) this).N(this.GetRequestValue(index)) > 0)
            this.S(this.GetRequestKey(index), this.GetRequestValue(index));
          ++index;
        }
      }
      else if (this.GeneralTransactionType() == 1)
      {
        // Update sends the same four fields as delete plus 4, 2 and 3. Here 2 and 3 are taken
        // straight from GetFieldValue, not from FormatExpirationDate as in AppendFormFields.
        this.S(this.GetFieldName(0), this.GetFieldValue(0));
        this.S(this.GetFieldName(1), this.GetFieldValue(1));
        this.S(this.GetFieldName(54), this.GetFieldValue(54));
        this.S(this.GetFieldName(60), this.GetFieldValue(60));
        this.S(this.GetFieldName(4), this.GetFieldValue(4));
        this.S(this.GetFieldName(2), this.GetFieldValue(2));
        this.S(this.GetFieldName(3), this.GetFieldValue(3));
        int index = 0;
        while (index < this.RequestKeys.L())
        {
          if (((StringHelper) this).N(this.GetRequestValue(index)) > 0)
            this.S(this.GetRequestKey(index), this.GetRequestValue(index));
          ++index;
        }
      }
      else
      {
        // Create also sets RecurMethodID to 0 and RCRChargeWhen to OnDayOfCycle after the request
        // fields are filled.
        this.FillRequestFields(false);
        if (this.GeneralTransactionType() == 0)
        {
          this.S("RecurMethodID", "0");
          this.S("RCRChargeWhen", "OnDayOfCycle");
        }
        // Swiped is set to 1 for create and query whenever cardDetails.v() is false.
        if (!this.cardDetails.v())
        {
          this.S("Swiped", "1");
        }
      }
      TextBuffer qj1 = new TextBuffer();
      qj1.P(this.GetGatewayURL());
      // When Vm("/") is true for the URL, transact.pl is added for create and Recur.pl for every
      // other type. The result is stored with SetGatewayURL before ExecuteWithFallback sends the
      // request.
      if (qj1.Vm("/"))
      {
        if (this.GeneralTransactionType() == 0)
          qj1.h("transact.pl");
        else
          qj1.h("Recur.pl");
      }
      this.SetGatewayURL(qj1.K());
      this.ExecuteWithFallback();
      XmlResponseReader iSobj = new XmlResponseReader(null, new object());
      TextBuffer qj2 = new TextBuffer();
      // A reply containing html is reduced to the text at /html/body, and read failures become
      // error 513. Other replies are used whole.
      if (this.response.data.Vt("html"))
      {
        try
        {
          iSobj.cc(true);
          iSobj.h(this.response.GetData());
          iSobj.cg("/html/body");
          qj2.P(iSobj.Wm());
        }
        catch (GatewayException)
        {
          throw new GatewayException(513, "Unable to parse response: Invalid XML");
        }
      }
      else
        qj2.P(this.response.GetData());
      // SendWithSeparator receives the reply text, ',' and true. DelimitedValues is read right
      // after it, with entries up to index 5 used below.
      this.SendWithSeparator(qj2.K(), ',', true);
      if (this.GeneralTransactionType() == 0)
      {
        // A create reply must have at least one value, and d(0) must be 5 or more. Otherwise error
        // 512 is thrown before any response field is set.
        if (this.DelimitedValues.L() == 0 || this.DelimitedValues.d(0) < 5)
          throw new GatewayException(512, "Truncated response from Gateway.");
        TextBuffer qj3 = new TextBuffer();
        qj2.a();
        qj2.P(this.DelimitedValues.G(0));
        // The first character of value 0 sets status field 0: Y gives '0', N gives '1' and U gives
        // '2'. Any other character is passed to AppendChar unchanged.
        switch (qj2.Vd(0))
        {
          case 'Y':
            this.OnFieldValue(0, "0");
            qj3.P(this.DelimitedValues.G(0));
            // Only for Y, and only when Vy(" ") on value 0 is above 0, field 2 gets value 0 after
            // F(d(0) - 6, d(0)). For a d(0) of 20, that call is F(14, 20).
            if (qj3.Vy(" ") > 0)
            {
              qj2.P(this.DelimitedValues.G(0));
              qj2.F(this.DelimitedValues.d(0) - 6, this.DelimitedValues.d(0));
              this.OnFieldValue(2, qj2.K());
            }
            break;
          case 'N':
            this.OnFieldValue(0, "1");
            break;
          case 'U':
            this.OnFieldValue(0, "2");
            break;
          default:
            this.AppendChar(0, qj2.Vd(0));
            break;
        }
        // UpdateStatus runs once field 0 is set and before fields 1 to 12 are filled.
        this.UpdateStatus();
        qj2.P(this.DelimitedValues.G(0));
        // Field 1 is set from value 0 after F(1, d(0)). For a d(0) of 20, that call is F(1, 20).
        qj2.F(1, this.DelimitedValues.d(0));
        this.OnFieldValue(1, qj2.K());
        // Values 1 and 2 each give one character, at d - 2, to fields 5 and 4, and only when their
        // d is above 5. For d(1) of 8, the character at 6 goes to field 5.
        if (this.DelimitedValues.d(1) > 5)
        {
          qj2.P(this.DelimitedValues.G(1));
          this.AppendChar(5, qj2.Vd(this.DelimitedValues.d(1) - 2));
        }
        if (this.DelimitedValues.d(2) > 5)
        {
          qj2.P(this.DelimitedValues.G(2));
          this.AppendChar(4, qj2.Vd(this.DelimitedValues.d(2) - 2));
        }
        // With exactly four values, value 3 is the part searched for '='. With more, values 3 and
        // 4 go to fields 6 and 3, and value 5 is the part searched.
        if (this.DelimitedValues.L() == 4)
        {
          qj2.P(this.DelimitedValues.G(3));
        }
        else
        {
          this.OnFieldValue(6, this.DelimitedValues.G(3));
          this.OnFieldValue(3, this.DelimitedValues.G(4));
          qj2.P(this.DelimitedValues.G(5));
        }
        // When Vy("=") is above 0, field 12 gets the part after R(Vy("=") + 1). A Vy result of 3
        // gives R(4).
        if (qj2.Vy("=") > 0)
        {
          qj2.R(qj2.Vy("=") + 1);
          this.OnFieldValue(12, qj2.K());
        }
      }
      else
      {
        // Update, delete and query use the same Y/N/U mapping of value 0's first character, with
        // no field 2 and no length check. Field 1 then takes value 1 unchanged.
        qj2.a();
        qj2.P(this.DelimitedValues.G(0));
        switch (qj2.Vd(0))
        {
          case 'Y':
            this.OnFieldValue(0, "0");
            break;
          case 'N':
            this.OnFieldValue(0, "1");
            break;
          case 'U':
            this.OnFieldValue(0, "2");
            break;
          default:
            this.AppendChar(0, qj2.Vd(0));
            break;
        }
        this.UpdateStatus();
        this.OnFieldValue(1, this.DelimitedValues.G(1));
      }
      return num1;
    }

    /// <summary>
    /// Writes a SOAP request whose header holds the AccountHolder value as eWAYCustomerID plus
    /// fields 0 and 1. The body element depends on EwayTransactionType (0 events, 1 customers) and
    /// GeneralTransactionType (0 create, 1 update, 2 delete, 3 query). Any other combination throws
    /// 593 before anything is sent.
    /// </summary>
    private int BuildRebillRequest()
    {
      int num1 = 0;
      TextBuffer qj = new TextBuffer();
      qj.h("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");
      qj.h("<soap:Header>\r\n");
      qj.h("  <eWAYHeader xmlns=\"http://www.eway.com.au/gateway/rebill/manageRebill\">\r\n");
      this.Encoder.E(qj, "eWAYCustomerID", this.AccountHolder());
      this.Encoder.E(qj, this.GetFieldName(0), this.GetFieldValue(0));
      this.Encoder.E(qj, this.GetFieldName(1), this.GetFieldValue(1));
      qj.h("\r\n  </eWAYHeader>\r\n");
      qj.h("</soap:Header>\r\n");
      qj.h("<soap:Body>\r\n");
      if (this.EwayTransactionType() == 0)
      {
        if (this.GeneralTransactionType() == 0 || this.GeneralTransactionType() == 1)
        {
          // Create and update events share one field list. Only update adds RebillID from field
          // 60, and the same type test picks both the opening and the closing element.
          if (this.GeneralTransactionType() == 1)
          {
            qj.h("  <UpdateRebillEvent xmlns=\"http://www.eway.com.au/gateway/rebill/manageRebill\">");
            this.Encoder.B(qj, "RebillID", this.GetFieldValue(60), true);
          }
          else
          {
            qj.h("  <CreateRebillEvent xmlns=\"http://www.eway.com.au/gateway/rebill/manageRebill\">");
          }
          this.Encoder.B(qj, this.GetFieldName(56), this.GetFieldValue(56), true);
          this.Encoder.B(qj, this.GetFieldName(59), this.GetFieldValue(59), true);
          this.Encoder.B(qj, "RebillInvDes", this.GetFieldValue(58), true);
          this.Encoder.B(qj, this.GetFieldName(7), this.GetFieldValue(7), true);
          this.Encoder.B(qj, this.GetFieldName(4), this.GetFieldValue(4), true);
          this.Encoder.B(qj, this.GetFieldName(2), this.GetFieldValue(2), true);
          this.Encoder.B(qj, this.GetFieldName(3), this.GetFieldValue(3), true);
          // Field 52 is sent as '0' when N of it is 0.
          this.Encoder.B(qj, this.GetFieldName(52), ((StringHelper) this).N(this.GetFieldValue(52)) > 0 ? this.GetFieldValue(52) : "0", true);
          // RebillInitDate is FormatDateField applied to Signature(), not a request field.
          this.Encoder.B(qj, "RebillInitDate", this.FormatDateField(this.Signature()), true);
          this.Encoder.B(qj, this.GetFieldName(46), this.GetFieldValue(46), true);
          this.Encoder.B(qj, this.GetFieldName(50), this.GetFieldValue(50), true);
          this.Encoder.B(qj, this.GetFieldName(48), this.GetFieldValue(48), true);
          // Field 47 is passed through when N of it is 0 or Encoder.i accepts it. Otherwise Days,
          // Weeks, Months and Years become 1 to 4, written with E instead of B, and any other
          // value throws 593. For example, Months is sent as 3.
          if (((StringHelper) this).N(this.GetFieldValue(47)) == 0 || this.Encoder.i(this.GetFieldValue(47)))
          {
            this.Encoder.B(qj, this.GetFieldName(47), this.GetFieldValue(47), true);
          }
          else if (this.o("Days", this.GetFieldValue(47)) == 0)
          {
            this.Encoder.E(qj, this.GetFieldName(47), "1");
          }
          else if (this.o("Weeks", this.GetFieldValue(47)) == 0)
          {
            this.Encoder.E(qj, this.GetFieldName(47), "2");
          }
          else if (this.o("Months", this.GetFieldValue(47)) == 0)
          {
            this.Encoder.E(qj, this.GetFieldName(47), "3");
          }
          else
          {
            if (this.o("Years", this.GetFieldValue(47)) != 0)
              throw new GatewayException(593, "Invalid FrequencyUnit value specified.");
            this.Encoder.E(qj, this.GetFieldName(47), "4");
          }
          this.Encoder.B(qj, this.GetFieldName(51), this.GetFieldValue(51), true);
          if (this.GeneralTransactionType() == 1)
          {
            qj.h("\r\n  </UpdateRebillEvent>\r\n");
          }
          else
          {
            qj.h("\r\n  </CreateRebillEvent>\r\n");
          }
        }
        else if (this.GeneralTransactionType() == 2)
        {
          // A delete event sends only field 56 and RebillID from field 60.
          qj.h("\r\n  <DeleteRebillEvent xmlns=\"http://www.eway.com.au/gateway/rebill/manageRebill\">");
          this.Encoder.E(qj, this.GetFieldName(56), this.GetFieldValue(56));
          this.Encoder.E(qj, "RebillID", this.GetFieldValue(60));
          qj.h("\r\n  </DeleteRebillEvent>\r\n");
        }
        else
        {
          // Only the query event is left here, with the same two values as delete; any other type
          // throws 593.
          if (this.GeneralTransactionType() != 3)
            throw new GatewayException(593, "TransactionType Not Supported By Eway Gateway 'Rebill Event' Transaction Type.");
          qj.h("\r\n  <QueryRebillEvent xmlns=\"http://www.eway.com.au/gateway/rebill/manageRebill\">");
          this.Encoder.E(qj, this.GetFieldName(56), this.GetFieldValue(56));
          this.Encoder.E(qj, "RebillID", this.GetFieldValue(60));
          qj.h("\r\n  </QueryRebillEvent>\r\n");
        }
      }
      else
      {
        // Only EwayTransactionType 1 reaches the customer branch; any other value throws 593.
        if (this.EwayTransactionType() != 1)
          throw new GatewayException(593, "Invalid EwayTransactionType.");
        if (this.GeneralTransactionType() == 0 || this.GeneralTransactionType() == 1)
        {
          if (this.GeneralTransactionType() == 1)
          {
            qj.h("  <UpdateRebillCustomer xmlns=\"http://www.eway.com.au/gateway/rebill/manageRebill\">");
            // An update customer starts with RebillCustomerID from field 60; create has no id.
            this.Encoder.E(qj, "RebillCustomerID", this.GetFieldValue(60));
          }
          else
          {
            qj.h("  <CreateRebillCustomer xmlns=\"http://www.eway.com.au/gateway/rebill/manageRebill\">");
          }
          // Sends fields 23 to 35 except 28, in the order below. Title, second phone, job and URL
          // come from FindRequestValue, and customerComments reuses field 58.
          this.Encoder.B(qj, "customerTitle", this.FindRequestValue("customerTitle"), true);
          this.Encoder.B(qj, this.GetFieldName(25), this.GetFieldValue(25), true);
          this.Encoder.B(qj, this.GetFieldName(26), this.GetFieldValue(26), true);
          this.Encoder.B(qj, this.GetFieldName(27), this.GetFieldValue(27), true);
          this.Encoder.B(qj, this.GetFieldName(29), this.GetFieldValue(29), true);
          this.Encoder.B(qj, this.GetFieldName(30), this.GetFieldValue(30), true);
          this.Encoder.B(qj, this.GetFieldName(23), this.GetFieldValue(23), true);
          this.Encoder.B(qj, this.GetFieldName(31), this.GetFieldValue(31), true);
          this.Encoder.B(qj, this.GetFieldName(32), this.GetFieldValue(32), true);
          this.Encoder.B(qj, this.GetFieldName(33), this.GetFieldValue(33), true);
          this.Encoder.B(qj, this.GetFieldName(35), this.GetFieldValue(35), true);
          this.Encoder.B(qj, this.GetFieldName(34), this.GetFieldValue(34), true);
          this.Encoder.B(qj, "customerPhone2", this.FindRequestValue("customerPhone2"), true);
          this.Encoder.B(qj, this.GetFieldName(24), this.GetFieldValue(24), true);
          this.Encoder.B(qj, "customerJobDesc", this.FindRequestValue("customerJobDesc"), true);
          this.Encoder.B(qj, "customerComments", this.GetFieldValue(58), true);
          this.Encoder.B(qj, "customerURL", this.FindRequestValue("customerURL"), true);
          if (this.GeneralTransactionType() == 1)
          {
            qj.h("\r\n  </UpdateRebillCustomer>\r\n");
          }
          else
          {
            qj.h("\r\n  </CreateRebillCustomer>\r\n");
          }
        }
        else if (this.GeneralTransactionType() == 2)
        {
          qj.h("\r\n  <DeleteRebillCustomer xmlns=\"http://www.eway.com.au/gateway/rebill/manageRebill\">");
          // Delete and query customer requests carry only RebillCustomerID from field 60.
          this.Encoder.E(qj, "RebillCustomerID", this.GetFieldValue(60));
          qj.h("\r\n  </DeleteRebillCustomer>\n");
        }
        else
        {
          if (this.GeneralTransactionType() != 3)
            throw new GatewayException(593, "TransactionType Not Supported By Eway Gateway 'Rebill Customer' Transaction Type.");
          qj.h("\r\n  <QueryRebillCustomer xmlns=\"http://www.eway.com.au/gateway/rebill/manageRebill\">");
          this.Encoder.E(qj, "RebillCustomerID", this.GetFieldValue(60));
          qj.h("\r\n  </QueryRebillCustomer>\r\n");
        }
      }
      qj.h("</soap:Body>\r\n");
      qj.h("</soap:Envelope>\r\n");
      this.Su("text/xml; charset=utf-8");
      this.SD(qj.i());
      this.ExecuteWithRecurring();
      // PostForm always receives the reply after ExecuteWithRecurring, before the GetProperty
      // reads below.
      this.PostForm(this.response.GetData());
      // Only a customer query copies the reply back, from paths under /Envelope/Body/[1]/[1]/.
      // billingContact is reset first, and the company goes into cardBuffer instead of
      // billingContact.
      if (this.GeneralTransactionType() == 3 && this.EwayTransactionType() == 1)
      {
        this.billingContact.Reset();
        this.billingContact.SetCustomerId(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerRef"));
        this.billingContact.SetFirstName(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerFirstName"));
        this.billingContact.SetLastName(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerLastName"));
        this.cardBuffer.P(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerCompany"));
        this.billingContact.SetEmail(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerEmail"));
        this.billingContact.SetAddress(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerAddress"));
        this.billingContact.SetCity(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerSuburb"));
        this.billingContact.SetState(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerState"));
        this.billingContact.SetZip(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerPostCode"));
        this.billingContact.SetCountry(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerCountry"));
        this.billingContact.SetPhone(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerPhone1"));
        this.billingContact.SetFax(base.GetProperty("/Envelope/Body/[1]/[1]/CustomerFax"));
      }
      return num1;
    }

    /// <summary>
    /// Builds an XML order with merchant, options, payment, card, billing, shipping, transaction
    /// and periodic sections. It sends the order to the host and port parsed from the gateway URL
    /// and parses the reply under /root/. The order type is always SALE, and it returns 0 when it
    /// does not throw.
    /// </summary>
    private int BuildPaymentOrder()
    {
      int num1 = 0;
      TextBuffer qj1 = new TextBuffer();
      TextBuffer qj2 = new TextBuffer();
      qj1.h("<order>\n");
      qj1.h("  <merchantinfo>\n");
      this.Encoder.B(qj1, this.GetFieldName(0), this.GetFieldValue(0), true);
      qj1.h("\n  </merchantinfo>\n");
      qj1.h("  <orderoptions>\n");
      this.Encoder.B(qj1, "ordertype", "SALE", true);
      // Field 62 goes into the order options only in test mode.
      if (this.IsTestMode())
      {
        this.Encoder.E(qj1, this.GetFieldName(62), this.GetFieldValue(62));
      }
      qj1.h("\n  </orderoptions>\n");
      qj1.h("  <payment>\n");
      this.Encoder.B(qj1, this.GetFieldName(46), this.GetFieldValue(46), true);
      qj1.h("\n  </payment>\n");
      // The card section appears only when N of cardDetails.S() or cardDetails.X() is not 0. When
      // ShouldStop is true and cardDetails.v() is false, fields 9 and 10 take the place of fields
      // 4, 2, 3, 5 and 6.
      if (((StringHelper) this).N(this.cardDetails.S()) != 0 || ((StringHelper) this).N(this.cardDetails.X()) != 0)
      {
        qj1.h("  <creditcard>\n");
        if (this.ShouldStop() && !this.cardDetails.v())
        {
          this.Encoder.E(qj1, this.GetFieldName(9), this.GetFieldValue(9));
          this.Encoder.E(qj1, this.GetFieldName(10), this.GetFieldValue(10));
        }
        else
        {
          this.Encoder.E(qj1, this.GetFieldName(4), this.GetFieldValue(4));
          this.Encoder.E(qj1, this.GetFieldName(2), this.GetFieldValue(2));
          this.Encoder.E(qj1, this.GetFieldName(3), this.GetFieldValue(3));
          // Fields 5 and 6 are sent only when N of cardDetails.W() is above 0. Before they are
          // written, a u() of 0 is changed with R(1).
          if (((StringHelper) this).N(this.cardDetails.W()) > 0)
          {
            if (((CardData) this.cardDetails).u() == 0)
              this.cardDetails.R(1);
            this.Encoder.E(qj1, this.GetFieldName(5), this.GetFieldValue(5));
            this.Encoder.E(qj1, this.GetFieldName(6), this.GetFieldValue(6));
          }
        }
        qj1.h("\n  </creditcard>\n");
      }
      qj1.h("  <billing>\n");
      // addrnum is sent only when i() of the billing address is not 0, with the number formatted
      // through qj2.y.
      int num2 = ((StringHelper) this).i(this.billingContact.GetAddress());
      if (num2 != 0)
      {
        qj2.a();
        qj2.y(num2);
        this.Encoder.E(qj1, "addrnum", qj2.K());
      }
      this.Encoder.E(qj1, this.GetFieldName(31), this.GetFieldValue(31));
      this.Encoder.E(qj1, this.GetFieldName(7), this.GetFieldValue(7));
      this.Encoder.E(qj1, this.GetFieldName(27), this.GetFieldValue(27));
      this.Encoder.E(qj1, this.GetFieldName(28), this.GetFieldValue(28));
      this.Encoder.E(qj1, this.GetFieldName(29), this.GetFieldValue(29));
      this.Encoder.E(qj1, this.GetFieldName(30), this.GetFieldValue(30));
      this.Encoder.E(qj1, this.GetFieldName(32), this.GetFieldValue(32));
      this.Encoder.E(qj1, this.GetFieldName(34), this.GetFieldValue(34));
      this.Encoder.E(qj1, this.GetFieldName(35), this.GetFieldValue(35));
      this.Encoder.E(qj1, this.GetFieldName(33), this.GetFieldValue(33));
      this.Encoder.E(qj1, this.GetFieldName(24), this.GetFieldValue(24));
      qj1.h("\n  </billing>\n");
      qj2.a();
      this.Encoder.E(qj1, this.GetFieldName(36), this.GetFieldValue(36));
      this.Encoder.E(qj1, this.GetFieldName(38), this.GetFieldValue(38));
      this.Encoder.E(qj1, this.GetFieldName(39), this.GetFieldValue(39));
      this.Encoder.E(qj1, this.GetFieldName(40), this.GetFieldValue(40));
      this.Encoder.E(qj1, this.GetFieldName(41), this.GetFieldValue(41));
      this.Encoder.E(qj1, this.GetFieldName(42), this.GetFieldValue(42));
      this.Encoder.E(qj1, this.GetFieldName(43), this.GetFieldValue(43));
      this.Encoder.E(qj1, this.GetFieldName(45), this.GetFieldValue(45));
      this.Encoder.E(qj1, this.GetFieldName(44), this.GetFieldValue(44));
      this.Encoder.E(qj1, "shipping", qj2.K());
      qj1.h("  <transactiondetails>\n");
      // Create sends field 56 and every other type sends field 60; field 59 follows in both cases.
      if (this.GeneralTransactionType() == 0)
      {
        this.Encoder.E(qj1, this.GetFieldName(56), this.GetFieldValue(56));
      }
      else
      {
        this.Encoder.E(qj1, this.GetFieldName(60), this.GetFieldValue(60));
      }
      this.Encoder.E(qj1, this.GetFieldName(59), this.GetFieldValue(59));
      // When ShouldStop is true, the order is marked RETAIL and terminaltype takes
      // ExpirationDate().
      if (this.ShouldStop())
      {
        this.Encoder.E(qj1, "transactionorigin", "RETAIL");
        this.Encoder.E(qj1, "terminaltype", this.ExpirationDate());
      }
      qj1.h("\n  </transactiondetails>\n");
      qj2.a();
      // periodicity is built from the values of fields 47 and 48, in that order.
      qj2.h(this.GetFieldValue(47));
      qj2.h(this.GetFieldValue(48));
      qj1.h("  <periodic>\n");
      this.Encoder.E(qj1, this.GetFieldName(54), this.GetFieldValue(54));
      this.Encoder.E(qj1, this.GetFieldName(49), this.GetFieldValue(49));
      this.Encoder.E(qj1, "threshold", this.FindRequestValue("threshold"));
      this.Encoder.E(qj1, "periodicity", qj2.K());
      this.Encoder.E(qj1, this.GetFieldName(50), this.GetFieldValue(50));
      this.Encoder.E(qj1, this.GetFieldName(58), this.GetFieldValue(58));
      qj1.h("\n  </periodic>\n");
      qj1.h("</order>");
      this.Su("application/url-encoded");
      this.SD(qj1.i());
      TextBuffer qj3 = new TextBuffer();
      qj3.P(this.GetGatewayURL());
      // The host starts 3 past Vy("://") when that is 0 or more, else at 0. For Vy 5 and VJ 20,
      // the host is F(8, 20) and the port is B() of the text after R(21). When VJ(":") gives -1,
      // the port is 1129 and the host runs to o().
      int srt1 = qj3.Vy("://");
      int srt2 = srt1 >= 0 ? srt1 + 3 : 0;
      int num4 = qj3.VJ(":");
      int port;
      if (num4 == -1)
      {
        port = 1129;
      }
      else
      {
        qj2.a();
        qj2.P(qj3.K());
        qj2.R(num4 + 1);
        port = qj2.B();
      }
      qj3.F(srt2, num4 == -1 ? qj3.o() : num4);
      this.afx = 2;
      this.afz = 1;
      this.cq(1);
      this.Ko(StringHelper.abn);
      this.t(qj3.K(), port);
      // If P(Dg()) throws a GatewayException, rs(false) runs before the same exception is thrown
      // again. W() runs only after success.
      try
      {
        this.P(this.Dg());
      }
      catch (GatewayException ex)
      {
        this.rs(false);
        throw ex;
      }
      ((GatewayRequestState) this).W();
      TextBuffer qj4 = new TextBuffer();
      qj2.a();
      qj2.P(this.GetRawResponse());
      qj2.X();
      // The raw reply is wrapped in a root element so that ParseXmlResponse reads it as one
      // document under '/root/'. response data keeps the wrapped text.
      qj4.P("<root>");
      qj4.h(qj2.K());
      qj4.h("</root>");
      this.response.SetData(qj4.K());
      this.ParseXmlResponse(base.ResponseFields, qj4.K(), "/root/");
      this.UpdateStatus();
      // A CVV result with N of 4 or more is replaced by its text after F(3, 4). A shorter result
      // is set to an empty string.
      if (((StringHelper) this).N(this.response.GetCVVResult()) >= 4)
      {
        qj2.P(this.response.GetCVVResult());
        qj2.F(3, 4);
        this.response.SetCVVResult(qj2.K());
      }
      else
      {
        this.response.SetCVVResult("");
      }
      return num1;
    }
  }
}
