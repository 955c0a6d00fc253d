/*
 * Builds card-payment requests in four wire formats, sends them, and maps the replies back into
 * response fields. The SOAP builder nests namespaced elements through AppendCreditCardTransaction,
 * AppendCreditCard and AppendTerminalIdentifier, choosing the operation from the transaction type.
 * BuildXmlRequest posts a flat XMLRequest document, or hands off to BuildXmlRpcRequest when
 * UseXmlRpc is set. BuildParameterList joins pairs into a name~value| string, stores it as
 * PARMLIST, submits it and decodes the reply with ParseResponse. PostProcessTransaction clears
 * card, billing and amount state by transaction type before resubmitting. AppendNamespacedElement,
 * AppendCommaField, AppendTildeField and AppendPlusField drop empty values, so optional fields
 * leave no trace in the request.
 */
using System;

namespace PaymentGateway
{
  /// <summary>
  /// The base transaction class for the credit card processing gateway.
  /// </summary>
  internal partial class GatewayTransaction : GatewayConfigurator
  {
    /// <summary>
    /// Builds a SOAP envelope for the current transaction type, sets headers, content type and
    /// body, submits it, then stores the address and postal AVS results in response field 5. The
    /// transaction type picks both the SOAPAction and the parameter element. An unknown type throws
    /// before any request state is set.
    /// </summary>
    protected internal int BuildSoapRequest4()
    {
      // The return value stays 0 on every path; failures surface only as GatewayException.
      int result = 0;
      TextBuffer body = new TextBuffer();
      // Collects the SOAPAction URI inside the switch; it is copied into the header after the body
      // is finished.
      TextBuffer action = new TextBuffer();
      body.Append("<?xml version=\"1.0\"?>\r\n");
      body.Append("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n");
      body.Append("<soap:Body>\r\n");
      // The operation element is named by field 35's value, and the closing tag below reads the
      // same field, so the two tags match only while field 35 is unchanged during the build.
      body.Append("<");
      body.Append(GetFieldValue(35));
      // Declares the "i" prefix that the LineItemDetail elements built in
      // AppendCreditCardTransaction use for i:type. Those fragments are valid only inside this
      // wrapper.
      body.Append(" xmlns=\"http://3DSI.org/WebServices/CreditCardTransaction\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
      // Credentials hold the client code, field 1 and field 0, in that order. Each one is left out
      // when it is empty.
      body.Append("<clientCredentials>");
      AppendNamespacedElement(body, "ClientCode", GetClientCode(), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
      AppendNamespacedElement(body, GetFieldName(1), GetFieldValue(1), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
      AppendNamespacedElement(body, GetFieldName(0), GetFieldValue(0), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
      body.Append("</clientCredentials>");
      // Type-to-operation map as coded: 0 AuthorizeAndCapture, 1 Authorize, 2 Capture, 3 Refund, 4
      // Credit, 5 Void, 6 Force, 7 CardVerification. Types 0, 1, 4 and 7 add AddOrUpdateCard at
      // operation level, before the params element, and only when the request carries that value.
      switch (TransactionType())
      {
        case 1:
          action.Append("http://3DSI.org/WebServices/CreditCardTransaction/ICreditCardTransaction/Authorize");
          AppendNamespacedElement(body, "AddOrUpdateCard", base.FindRequestValue("AddOrUpdateCard"), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
          body.Append("<authorizeParams>\r\n");
          AppendCreditCardTransaction(body);
          AppendTerminalIdentifier(body);
          body.Append("</authorizeParams>\r\n");
          break;
        case 7:
          action.Append("http://3DSI.org/WebServices/CreditCardTransaction/ICreditCardTransaction/CardVerification");
          AppendNamespacedElement(body, "AddOrUpdateCard", base.FindRequestValue("AddOrUpdateCard"), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
          body.Append("<cardVerificationParams>\r\n");
          // Verification sends the card alone, with no CreditCardTransaction wrapper.
          // AppendCreditCard switches the card's namespace when the type is 7 for this reason.
          AppendCreditCard(body);
          AppendTerminalIdentifier(body);
          // Field 38 comes after the terminal identifier in verification, while in the transaction
          // builder it is the last child of CreditCardTransaction.
          AppendNamespacedElement(body, GetFieldName(38), GetFieldValue(38), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
          body.Append("</cardVerificationParams>\r\n");
          break;
        case 2:
          action.Append("http://3DSI.org/WebServices/CreditCardTransaction/ICreditCardTransaction/Capture");
          body.Append("<captureParams>\r\n");
          AppendCreditCardTransaction(body);
          AppendTerminalIdentifier(body);
          body.Append("</captureParams>\r\n");
          break;
        case 4:
          action.Append("http://3DSI.org/WebServices/CreditCardTransaction/ICreditCardTransaction/Credit");
          AppendNamespacedElement(body, "AddOrUpdateCard", base.FindRequestValue("AddOrUpdateCard"), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
          body.Append("<creditParams>\r\n");
          AppendCreditCardTransaction(body);
          AppendTerminalIdentifier(body);
          body.Append("</creditParams>\r\n");
          break;
        case 6:
          action.Append("http://3DSI.org/WebServices/CreditCardTransaction/ICreditCardTransaction/Force");
          body.Append("<forceParams>\r\n");
          // Force puts field 41 before the transaction data.
          AppendNamespacedElement(body, GetFieldName(41), GetFieldValue(41), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
          AppendCreditCardTransaction(body);
          AppendTerminalIdentifier(body);
          body.Append("</forceParams>\r\n");
          break;
        case 3:
          action.Append("http://3DSI.org/WebServices/CreditCardTransaction/ICreditCardTransaction/Refund");
          body.Append("<refundParams>\r\n");
          AppendCreditCardTransaction(body);
          // Refund places field 42 between the transaction and the terminal identifier. Void below
          // sends field 42 with no card data at all.
          AppendNamespacedElement(body, GetFieldName(42), GetFieldValue(42), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
          AppendTerminalIdentifier(body);
          body.Append("</refundParams>\r\n");
          break;
        case 0:
          action.Append("http://3DSI.org/WebServices/CreditCardTransaction/ICreditCardTransaction/AuthorizeAndCapture");
          AppendNamespacedElement(body, "AddOrUpdateCard", base.FindRequestValue("AddOrUpdateCard"), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
          body.Append("<authorizeAndCaptureParams>\r\n");
          AppendCreditCardTransaction(body);
          AppendTerminalIdentifier(body);
          body.Append("</authorizeAndCaptureParams>\r\n");
          break;
        case 5:
          action.Append("http://3DSI.org/WebServices/CreditCardTransaction/ICreditCardTransaction/Void");
          body.Append("<voidParams>\r\n");
          AppendNamespacedElement(body, GetFieldName(42), GetFieldValue(42), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
          AppendTerminalIdentifier(body);
          body.Append("</voidParams>\r\n");
          break;
        default:
          // Thrown before headers or post data are set, so nothing is sent for an unsupported
          // type.
          throw new GatewayException(511, "Invalid transaction type for this gateway.");
      }
      TextBuffer headers = new TextBuffer();
      body.Append("</");
      body.Append(GetFieldValue(35));
      body.Append(">\r\n");
      body.Append("</soap:Body>\r\n");
      body.Append("</soap:Envelope>\r\n");
      // Assign starts the header text fresh with the quoted SOAPAction. The CRLF is added only
      // when extra headers exist, so no blank header line follows the action.
      headers.Assign("SoapAction: \"");
      headers.Append(action.GetText());
      headers.Append("\"");
      if (((StringHelper)this).GetLength(GetOtherHeaders()) > 0)
      {
        headers.Append("\r\n");
        headers.Append(GetOtherHeaders());
      }
      // Headers, content type and body must all be in place before SubmitRequestWithSplit, the
      // only send in this method.
      SetRequestHeaders(headers.GetText());
      SetContentType("text/xml; charset=utf-8");
      SetPostData(body.GetBytes());
      try
      {
        SubmitRequestWithSplit();
      }
      catch (GatewayException ex)
      {
        // The failed reply is still recorded through AddSeparatedField before any message
        // extraction.
        AddSeparatedField(response.GetPayload());
        XmlResponseReader reader = new XmlResponseReader(null, new object());
        reader.SetRelaxed(true);
        reader.Parse(response.GetPayload());
        // When the reader finds the selected path, a new exception carries the original code with
        // the text found there. Otherwise the bare throw rethrows the original exception with its
        // stack intact.
        if (reader.HasPath(""))
        {
          reader.SelectPath("");
          throw new GatewayException(ex.GetCode(), reader.GetValue());
        }
        throw;
      }
      // AVS result is address response, "/", postal response. For example, "Y" and "N" give "Y/N"
      // in response field 5.
      TextBuffer avs = new TextBuffer();
      AddSeparatedField(response.GetPayload());
      avs.Assign(GetPropertySafe("/Envelope/Body/[1]/[1]/AddressAvsResponse"));
      avs.Append("/");
      avs.Append(GetPropertySafe("/Envelope/Body/[1]/[1]/PostalCodeAvsResponse"));
      OnFieldValue(5, avs.GetText());
      return result;
    }

    /// <summary>
    /// Writes one element. An empty value appends nothing and returns 0. An empty namespace defers
    /// to the encoder. Otherwise the element is written by hand with the value inserted as is,
    /// which lets callers pass pre-built XML fragments such as a billing address or line detail as
    /// the value.
    /// </summary>
    private int AppendNamespacedElement(TextBuffer buffer, string name, string value, string ns)
    {
      int result = 0;
      if (((StringHelper)this).GetLength(value) == 0) return 0;
      if (((StringHelper)this).GetLength(ns) == 0) return base.Encoder.AppendElement(buffer, name, value);
      else
      {
        buffer.Append("<");
        buffer.Append(name);
        buffer.Append("");
        buffer.Append(ns);
        buffer.Append("\">");
        buffer.Append(value);
        buffer.Append("</");
        buffer.Append(name);
        buffer.Append(">\r\n");
      }
      return result;
    }
    /// <summary>
    /// Writes the CreditCardTransaction element: additional amounts, the card, order-level fields,
    /// optional line items, then trailing fields. The child order here is the order the fields
    /// appear on the wire.
    /// </summary>
    private int AppendCreditCardTransaction(TextBuffer buffer)
    {
      int result = 0;
      TextBuffer inner = new TextBuffer();
      TextBuffer definitionsNs = new TextBuffer();
      TextBuffer transactionNs = new TextBuffer();
      definitionsNs.Assign("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
      transactionNs.Assign("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions.CreditCardTransactionDefinitions");
      // The level-2 aggregate is loaded before any level-2 lookups in this method.
      CardFields.Load(GetLevel2Aggregate());
      buffer.Append("<CreditCardTransaction xmlns=\"http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters\">");
      // AdditionalAmounts gathers level-2 fields 5, 6 and 1. If all three are empty, the inner
      // text is empty and AppendNamespacedElement drops the whole element.
      inner.Clear();
      base.Encoder.AppendElement(inner, GetLevel2FieldName(5), GetLevel2FieldValue(5));
      base.Encoder.AppendElement(inner, GetLevel2FieldName(6), GetLevel2FieldValue(6));
      base.Encoder.AppendElement(inner, GetLevel2FieldName(1), GetLevel2FieldValue(1));
      AppendNamespacedElement(buffer, "AdditionalAmounts", inner.GetText(), transactionNs.GetText());
      AppendCreditCard(buffer);
      AppendNamespacedElement(buffer, GetFieldName(37), GetFieldValue(37), transactionNs.GetText());
      AppendNamespacedElement(buffer, GetLevel2FieldName(0), GetLevel2FieldValue(0), transactionNs.GetText());
      AppendNamespacedElement(buffer, GetFieldName(40), GetFieldValue(40), transactionNs.GetText());
      AppendNamespacedElement(buffer, "InvoiceDate", base.FindRequestValue("InvoiceDate"), transactionNs.GetText());
      // Line detail is built only when a level-3 aggregate exists. The inner buffer is cleared
      // first because it still holds the additional-amounts text.
      if (((StringHelper)this).GetLength(this.GetLevel3Aggregate()) > 0)
      {
        lineItems.LoadFromXml(this.GetLevel3Aggregate());
        inner.Clear();
        int item = 0;
        while (item < lineItems.GetLineItemCount())
        {
          inner.Append("<LineItemDetail i:type=\"LineItemDetailPurchasing\">");
          // Line numbers start at 1: the third item (index 2) gets LineNumber 3.
          base.Encoder.AppendNumberElement(inner, "LineNumber", item + 1);
          base.Encoder.AppendElement(inner, GetLevel3FieldName(1), GetLevel3FieldValue(item, 1));
          base.Encoder.AppendElement(inner, GetLevel3FieldName(3), GetLevel3FieldValue(item, 3));
          base.Encoder.AppendElement(inner, GetLevel3FieldName(7), GetLevel3FieldValue(item, 7));
          base.Encoder.AppendElement(inner, GetLevel3FieldName(5), GetLevel3FieldValue(item, 5));
          base.Encoder.AppendElement(inner, GetLevel3FieldName(6), GetLevel3FieldValue(item, 6));
          base.Encoder.AppendElement(inner, GetLevel3FieldName(0), GetLevel3FieldValue(item, 0));
          base.Encoder.AppendElement(inner, GetLevel3FieldName(11), GetLevel3FieldValue(item, 11));
          base.Encoder.AppendElement(inner, GetLevel3FieldName(9), GetLevel3FieldValue(item, 9));
          base.Encoder.AppendElement(inner, GetLevel3FieldName(4), GetLevel3FieldValue(item, 4));
          inner.Append("</LineItemDetail>");
          item++;
        }
        // With zero line items the inner text is empty, so no LineDetail element is written.
        AppendNamespacedElement(buffer, "LineDetail", inner.GetText(), transactionNs.GetText());
      }
      AppendNamespacedElement(buffer, GetFieldName(39), GetFieldValue(39), transactionNs.GetText());
      AppendNamespacedElement(buffer, GetLevel2FieldName(3), GetLevel2FieldValue(3), transactionNs.GetText());
      AppendNamespacedElement(buffer, GetFieldName(36), GetFieldValue(36), transactionNs.GetText());
      AppendNamespacedElement(buffer, GetFieldName(38), GetFieldValue(38), transactionNs.GetText());
      buffer.Append("</CreditCardTransaction>");
      return result;
    }
    /// <summary>
    /// Writes the CreditCard element: billing address, card fields, cardholder, expiration,
    /// shipping address, then four plain fields. Under CardVerification the card sits directly in
    /// the params element, so type 7 uses the parameters namespace and every other type uses the
    /// transaction-definitions namespace.
    /// </summary>
    private int AppendCreditCard(TextBuffer buffer)
    {
      int result = 0;
      TextBuffer inner = new TextBuffer();
      TextBuffer cardNs = new TextBuffer();
      TextBuffer definitionsNs = new TextBuffer();
      if (TransactionType() == 7) cardNs.Assign("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
      else cardNs.Assign("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions.CreditCardTransactionDefinitions");
      definitionsNs.Assign("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
      buffer.Append("<CreditCard xmlns=\"");
      buffer.Append(cardNs.GetText());
      buffer.Append("\">");
      inner.Clear();
      // BillingAddress is built from fields 16, 17, 18, 21, 20 and 19, in that order. It is
      // omitted when all six are empty.
      base.Encoder.AppendElement(inner, GetFieldName(16), GetFieldValue(16));
      base.Encoder.AppendElement(inner, GetFieldName(17), GetFieldValue(17));
      base.Encoder.AppendElement(inner, GetFieldName(18), GetFieldValue(18));
      base.Encoder.AppendElement(inner, GetFieldName(21), GetFieldValue(21));
      base.Encoder.AppendElement(inner, GetFieldName(20), GetFieldValue(20));
      base.Encoder.AppendElement(inner, GetFieldName(19), GetFieldValue(19));
      AppendNamespacedElement(buffer, "BillingAddress", inner.GetText(), definitionsNs.GetText());
      AppendNamespacedElement(buffer, GetFieldName(4), GetFieldValue(4), definitionsNs.GetText());
      // A field 8 value equal to the text "NULL" is suppressed instead of sent; an empty value is
      // dropped by AppendNamespacedElement anyway.
      inner.Assign(GetFieldValue(8));
      if (!inner.EqualsText("NULL"))
      {
        AppendNamespacedElement(buffer, GetFieldName(8), inner.GetText(), definitionsNs.GetText());
      }
      inner.Clear();
      // The Email wrapper is added only when field 22 has a value, so an empty Email element never
      // appears inside Cardholder.
      if (((StringHelper)this).GetLength(GetFieldValue(22)) > 0)
      {
        inner.Append("<Email>");
        base.Encoder.AppendElement(inner, GetFieldName(22), GetFieldValue(22));
        inner.Append("</Email>");
      }
      base.Encoder.AppendElement(inner, GetFieldName(24), GetFieldValue(24));
      base.Encoder.AppendElement(inner, GetFieldName(14), GetFieldValue(14));
      base.Encoder.AppendElement(inner, GetFieldName(15), GetFieldValue(15));
      base.Encoder.AppendElement(inner, GetFieldName(23), GetFieldValue(23));
      AppendNamespacedElement(buffer, "Cardholder", inner.GetText(), definitionsNs.GetText());
      AppendNamespacedElement(buffer, GetFieldName(2), GetFieldValue(2), definitionsNs.GetText());
      // The expiration element takes the output of FormatExpirationDate(3), not the raw field
      // value.
      AppendNamespacedElement(buffer, GetFieldName(3), FormatExpirationDate(3), definitionsNs.GetText());
      AppendNamespacedElement(buffer, GetFieldName(7), GetFieldValue(7), definitionsNs.GetText());
      // ShippingAddress mirrors the billing block with fields 27, 28, 29, 32, 31 and 30, and is
      // omitted when all are empty.
      inner.Clear();
      base.Encoder.AppendElement(inner, GetFieldName(27), GetFieldValue(27));
      base.Encoder.AppendElement(inner, GetFieldName(28), GetFieldValue(28));
      base.Encoder.AppendElement(inner, GetFieldName(29), GetFieldValue(29));
      base.Encoder.AppendElement(inner, GetFieldName(32), GetFieldValue(32));
      base.Encoder.AppendElement(inner, GetFieldName(31), GetFieldValue(31));
      base.Encoder.AppendElement(inner, GetFieldName(30), GetFieldValue(30));
      AppendNamespacedElement(buffer, "ShippingAddress", inner.GetText(), definitionsNs.GetText());
      // These four fields go through the encoder directly, not AppendNamespacedElement, so no
      // element-level namespace is written for them here.
      base.Encoder.AppendElement(buffer, GetFieldName(5), GetFieldValue(5));
      base.Encoder.AppendElement(buffer, GetFieldName(6), GetFieldValue(6));
      base.Encoder.AppendElement(buffer, GetFieldName(9), GetFieldValue(9));
      base.Encoder.AppendElement(buffer, GetFieldName(10), GetFieldValue(10));
      buffer.Append("</CreditCard>");
      return result;
    }
    /// <summary>
    /// Wraps location, merchant and terminal codes in a TerminalIdentifier element. If all three
    /// are empty, the inner text is empty and the wrapper is dropped too.
    /// </summary>
    private int AppendTerminalIdentifier(TextBuffer buffer)
    {
      int result = 0;
      TextBuffer inner = new TextBuffer();
      TextBuffer definitionsNs = new TextBuffer();
      definitionsNs.Assign("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
      inner.Clear();
      AppendNamespacedElement(inner, "LocationCode", this.GetLocationCode(), definitionsNs.GetText());
      AppendNamespacedElement(inner, "MerchantCode", GetMerchantCode(), definitionsNs.GetText());
      AppendNamespacedElement(inner, "TerminalCode", this.GetTerminalId(), definitionsNs.GetText());
      AppendNamespacedElement(buffer, "TerminalIdentifier", inner.GetText(), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardTransactionParameters");
      return result;
    }
    /// <summary>
    /// Resets state for a follow-up request, then resubmits. Type 5 clears card, billing, approval
    /// code and amount. Type 2 does the same, but keeps the amount and marks retry slot 2
    /// "UPDATE-AMOUNT" when an amount override exists. Type 4 clears card and billing. Type 6
    /// clears only the card. Any other type clears nothing.
    /// </summary>
    protected internal int PostProcessTransaction()
    {
      int result = 0;
      if (TransactionType() == 5)
      {
        cardInfo.Clear();
        billingInfo.Reset();
        this.SetApprovalCode("");
        this.SetAmountValue("");
      }
      else if (TransactionType() == 2)
      {
        cardInfo.Clear();
        billingInfo.Reset();
        this.SetApprovalCode("");
        if (this.HasAmountOverride()) Retries.SetValue(2, "UPDATE-AMOUNT");
        else this.SetAmountValue("");
      }
      else if (TransactionType() == 4)
      {
        cardInfo.Clear();
        billingInfo.Reset();
      }
      else if (TransactionType() == 6)
      {
        cardInfo.Clear();
      }
      // Request fields are copied only after the clearing above, so cleared values are not carried
      // back in.
      CopyFieldsFromRequest(false);
      // dc_posture is set to "void" for type 5, or "capture" for type 2 without an amount
      // override. A capture with an override leaves it unset.
      if ((TransactionType() == 5) || ((TransactionType() == 2) && !this.HasAmountOverride()))
      {
        this.SetConfigValue("dc_posture", (TransactionType() == 5) ? "void" : "capture");
      }
      Retries.SetValue(2, "UPDATE");
      SubmitRequestOrRetry();
      TextBuffer payload = new TextBuffer();
      payload.Assign(response.GetPayload());
      // Only the text before the first "----" marker reaches AddTrackData. Without a marker, the
      // whole payload is passed.
      int separator = payload.IndexOf("----");
      if (separator >= 0) payload.Substring(0, separator);
      AddTrackData(payload.GetText());
      if ((TransactionType() == 5) || (TransactionType() == 2))
      {
        try
        {
          // Void and capture count as approved only when the dc_query_status property reads "true"
          // and the response code is empty. A GatewayException here is swallowed, which leaves the
          // approval flag as it was.
          if (this.CompareText(GetProperty("dc_query_status"), "true") == 0 && response.code.Length() == 0)
          {
            response.SetApproved(true);
          }
          else
          {
            response.SetApproved(false);
          }
        }
        catch (GatewayException)
        {
        }
      }
      return result;
    }
    /// <summary>
    /// Posts a flat XMLRequest document unless UseXmlRpc is set, in which case the XML-RPC
    /// builder's result is returned instead.
    /// </summary>
    protected internal int BuildXmlRequest()
    {
      int result = 0;
      if (UseXmlRpc())
      {
        return BuildXmlRpcRequest();
      }
      TextBuffer body = new TextBuffer();
      TextBuffer billing = new TextBuffer();
      TextBuffer shipping = new TextBuffer();
      body.Append("<XMLRequest>");
      base.Encoder.AppendElement(body, GetFieldName(0), GetFieldValue(0));
      base.Encoder.AppendElement(body, GetFieldName(1), GetFieldValue(1));
      base.Encoder.AppendElement(body, GetFieldName(38), GetFieldValue(38));
      base.Encoder.AppendElement(body, GetFieldName(36), GetFieldValue(36));
      base.Encoder.AppendElement(body, GetFieldName(4), GetFieldValue(4));
      base.Encoder.AppendElement(body, GetFieldName(2), FormatExpirationDate(2));
      base.Encoder.AppendElement(body, GetFieldName(7), GetFieldValue(7));
      base.Encoder.AppendElement(body, GetFieldName(5), GetFieldValue(5));
      base.Encoder.AppendElement(body, GetFieldName(8), GetFieldValue(8));
      base.Encoder.AppendElement(body, GetFieldName(37), GetFieldValue(37));
      // Billing and shipping children go into their own buffers, so each wrapper element is
      // emitted only when at least one child was written.
      base.Encoder.AppendElement(billing, GetFieldName(14), GetFieldValue(14));
      base.Encoder.AppendElement(billing, GetFieldName(16), GetFieldValue(16));
      base.Encoder.AppendElement(billing, GetFieldName(17), GetFieldValue(17));
      base.Encoder.AppendElement(billing, GetFieldName(18), GetFieldValue(18));
      base.Encoder.AppendElement(billing, GetFieldName(19), GetFieldValue(19));
      base.Encoder.AppendElement(billing, GetFieldName(21), GetFieldValue(21));
      base.Encoder.AppendElement(billing, GetFieldName(20), GetFieldValue(20));
      base.Encoder.AppendElement(billing, GetFieldName(23), GetFieldValue(23));
      base.Encoder.AppendElement(billing, GetFieldName(24), GetFieldValue(24));
      if (billing.Length() > 0)
      {
        body.Append("<billing class='com.secpay.seccard.Address'>");
        body.Append(billing.GetText());
        body.Append("</billing>");
      }
      base.Encoder.AppendElement(shipping, GetFieldName(25), GetFieldValue(25));
      base.Encoder.AppendElement(shipping, GetFieldName(27), GetFieldValue(27));
      base.Encoder.AppendElement(shipping, GetFieldName(28), GetFieldValue(28));
      base.Encoder.AppendElement(shipping, GetFieldName(29), GetFieldValue(29));
      base.Encoder.AppendElement(shipping, GetFieldName(30), GetFieldValue(30));
      base.Encoder.AppendElement(shipping, GetFieldName(32), GetFieldValue(32));
      base.Encoder.AppendElement(shipping, GetFieldName(31), GetFieldValue(31));
      base.Encoder.AppendElement(shipping, GetFieldName(34), GetFieldValue(34));
      if (shipping.Length() > 0)
      {
        body.Append("<shipping class='com.secpay.seccard.Address'>");
        body.Append(shipping.GetText());
        body.Append("</shipping>");
      }
      // Every request key/value pair is appended as its own element after the fixed fields, in key
      // order.
      int index = 0;
      while (index < GetRequestKeyCount())
      {
        base.Encoder.AppendElement(body, GetRequestKey(index), this.GetRequestValue(index));
        index++;
      }
      if (((StringHelper)this).GetLength(this.GetIssueNumber()) > 0) base.Encoder.AppendElement(body, "issue", this.GetIssueNumber());
      // start_date is month "/" year and is sent when either part is set. Month "04" with year
      // "21" gives "04/21"; month "04" with no year gives "04/".
      if ((((StringHelper)this).GetLength(GetStartMonth()) > 0) || (((StringHelper)this).GetLength(this.GetStartYear()) > 0))
      {
        TextBuffer startDate = new TextBuffer();
        startDate.Clear();
        startDate.Assign(GetStartMonth());
        startDate.Append("/");
        startDate.Append(this.GetStartYear());
        base.Encoder.AppendElement(body, "start_date", startDate.GetText());
      }
      body.Append("</XMLRequest>");
      SetPostData(body.GetBytes());
      SubmitRequestWithSplit();
      // The reply is recorded without checking for success here.
      AddSeparatedField(response.GetPayload());
      return result;
    }
    /// <summary>
    /// Builds an XML-RPC methodCall named by field 35. Parameters are positional: every
    /// AppendXmlRpcParam call adds a param, even an empty one, so slots keep their places. Types 0
    /// and 1 send card, product, shipping, billing and option groups. Types 2, 3 and 5 send a
    /// reference-style set. Any other type sends only the first two params.
    /// </summary>
    protected internal int BuildXmlRpcRequest()
    {
      int result = 0;
      TextBuffer body = new TextBuffer();
      TextBuffer group = new TextBuffer();
      body.Append("<?xml version=\"1.0\"?>\r\n");
      body.Append("<methodCall>\r\n");
      body.Append("<methodName>");
      body.Append(GetFieldValue(35));
      body.Append("</methodName>\r\n");
      body.Append("<params>\r\n");
      AppendXmlRpcParam(body, GetFieldValue(0));
      AppendXmlRpcParam(body, GetFieldValue(1));
      if ((TransactionType() == 1) || (TransactionType() == 0))
      {
        AppendXmlRpcParam(body, GetFieldValue(38));
        AppendXmlRpcParam(body, base.FindRequestValue("ip"));
        AppendXmlRpcParam(body, GetFieldValue(7));
        AppendXmlRpcParam(body, GetFieldValue(4));
        AppendXmlRpcParam(body, GetFieldValue(36));
        AppendXmlRpcParam(body, FormatExpirationDate(2));
        AppendXmlRpcParam(body, this.GetIssueNumber());
        // Start month and year are joined with no separator here, unlike BuildXmlRequest: "04" and
        // "21" give "0421".
        group.Assign(GetStartMonth());
        group.Append(this.GetStartYear());
        AppendXmlRpcParam(body, group.GetText());
        group.Clear();
        // Each product entry reads "prod=<field 2>,item_amount=<field 9>x<field 0>", and entries
        // are joined by ";". For example "Widget", "2.50" and "3" give
        // "prod=Widget,item_amount=2.50x3". With no level-3 aggregate, an empty param is still
        // sent.
        if (((StringHelper)this).GetLength(this.GetLevel3Aggregate()) > 0)
        {
          lineItems.LoadFromXml(this.GetLevel3Aggregate());
          int item = 0;
          while (item < lineItems.GetLineItemCount())
          {
            int repeat = 0;
            while (repeat < base.Pending.Count())
            {
              if (group.Length() > 0) group.Append(";");
              group.Append("prod=");
              group.Append(GetLevel3FieldValue(item, 2));
              group.Append(",item_amount=");
              group.Append(GetLevel3FieldValue(item, 9));
              group.Append("x");
              group.Append(GetLevel3FieldValue(item, 0));
              repeat++;
            }
            item++;
          }
        }
        AppendXmlRpcParam(body, group.GetText());
        group.Clear();
        // The shipping group is a comma list of name=value pairs with empty values skipped, such
        // as "a=1,b=2". An all-empty group still occupies its param slot.
        AppendCommaField(group, GetFieldName(25), GetFieldValue(25));
        AppendCommaField(group, GetFieldName(27), GetFieldValue(27));
        AppendCommaField(group, GetFieldName(28), GetFieldValue(28));
        AppendCommaField(group, GetFieldName(29), GetFieldValue(29));
        AppendCommaField(group, GetFieldName(30), GetFieldValue(30));
        AppendCommaField(group, GetFieldName(31), GetFieldValue(31));
        AppendCommaField(group, GetFieldName(34), GetFieldValue(34));
        AppendCommaField(group, GetFieldName(33), GetFieldValue(33));
        AppendXmlRpcParam(body, group.GetText());
        group.Clear();
        AppendCommaField(group, GetFieldName(14), GetFieldValue(14));
        AppendCommaField(group, GetFieldName(16), GetFieldValue(16));
        AppendCommaField(group, GetFieldName(17), GetFieldValue(17));
        AppendCommaField(group, GetFieldName(18), GetFieldValue(18));
        AppendCommaField(group, GetFieldName(19), GetFieldValue(19));
        AppendCommaField(group, GetFieldName(20), GetFieldValue(20));
        AppendCommaField(group, GetFieldName(23), GetFieldValue(23));
        AppendCommaField(group, GetFieldName(24), GetFieldValue(24));
        AppendCommaField(group, GetFieldName(22), GetFieldValue(22));
        AppendXmlRpcParam(body, group.GetText());
        group.Clear();
        // The options group is the only place "deferred=true" appears, and only for type 1. Apart
        // from that, types 0 and 1 send identical params.
        AppendCommaField(group, "test_status", base.FindRequestValue("test_status"));
        AppendCommaField(group, "dups", base.FindRequestValue("dups"));
        AppendCommaField(group, GetFieldName(8), GetFieldValue(8));
        AppendCommaField(group, GetFieldName(5), GetFieldValue(5));
        AppendCommaField(group, GetFieldName(37), GetFieldValue(37));
        if (TransactionType() == 1) AppendCommaField(group, "deferred", "true");
        AppendXmlRpcParam(body, group.GetText());
      }
      else if ((TransactionType() == 2) || (TransactionType() == 3) || (TransactionType() == 5))
      {
        // Capture, refund and void need remote_pswd in the request. Without it, error 593 is
        // thrown before anything is posted.
        if (((StringHelper)this).GetLength(base.FindRequestValue("remote_pswd")) == 0)
        {
          throw new GatewayException(593, "You must set 'remote_pswd' SpecialField for this transaction type.");
        }
        AppendXmlRpcParam(body, GetFieldValue(42));
        // Void sends "-1" as the amount slot and an empty final slot. Capture and refund send
        // fields 36 and 38 there.
        AppendXmlRpcParam(body, (TransactionType() == 5) ? "-1" : GetFieldValue(36));
        AppendXmlRpcParam(body, base.FindRequestValue("remote_pswd"));
        AppendXmlRpcParam(body, (TransactionType() == 5) ? "" : GetFieldValue(38));
      }
      body.Append("</params>\r\n");
      body.Append("</methodCall>");
      SetPostData(body.GetBytes());
      SubmitRequestWithSplit();
      // The reply is parsed and the text at /methodResponse/params/param/value is passed to
      // AddTrackData.
      XmlResponseReader reader = new XmlResponseReader(null, new object());
      reader.Reset();
      reader.SetRelaxed(true);
      reader.Parse(response.GetPayload());
      reader.SelectPath("/methodResponse/params/param/value");
      AddTrackData(reader.GetValue());
      return result;
    }
    /// <summary>
    /// Appends name=value, with a comma only between entries: the first call gives "a=1", the
    /// second "a=1,b=2". An empty value is skipped entirely, so no empty slot or stray comma
    /// appears. Names and values are not escaped.
    /// </summary>
    private int AppendCommaField(TextBuffer buffer, string name, string value)
    {
      int result = 0;
      if (((StringHelper)this).GetLength(value) == 0) return 0;
      if (buffer.Length() > 0) buffer.Append(",");
      buffer.Append(name);
      buffer.Append("=");
      buffer.Append(value);
      return result;
    }
    /// <summary>
    /// Always appends one string param, even for an empty value, which yields
    /// &lt;string&gt;&lt;/string&gt;. Skipping empties would shift every later positional
    /// parameter. The value is inserted unescaped.
    /// </summary>
    private int AppendXmlRpcParam(TextBuffer buffer, string value)
    {
      int result = 0;
      buffer.Append("<param>\r\n");
      buffer.Append("<value><string>");
      buffer.Append(value);
      buffer.Append("</string></value>\r\n");
      buffer.Append("</param>\r\n");
      return result;
    }
    /// <summary>
    /// Builds a name~value| parameter list in one of two modes, stores it as the PARMLIST config
    /// value, submits, then parses the reply before updating approval status. When flag024 is set,
    /// it sends a level-3 update keyed by field 42. Otherwise it sends a ProcessTranx request with
    /// fields chosen by transaction type.
    /// </summary>
    protected internal int BuildParameterList()
    {
      int result = 0;
      TextBuffer parameters = new TextBuffer();
      AppendTildeField(parameters, GetFieldName(0), GetFieldValue(0));
      AppendTildeField(parameters, GetFieldName(1), GetFieldValue(1));
      AppendTildeField(parameters, "TERMS", "Y");
      AppendTildeField(parameters, GetFieldName(44), GetFieldValue(44));
      if (flag024)
      {
        // Card types 1 and 7 select Level3Visa and type 2 selects Level3MCRD. Any other card type
        // throws 593 before anything is built or sent.
        if ((cardInfo.GetCardType() == 1) || (cardInfo.GetCardType() == 7))
        {
          AppendTildeField(parameters, "METHOD", "Level3Visa");
        }
        else if (cardInfo.GetCardType() == 2)
        {
          AppendTildeField(parameters, "METHOD", "Level3MCRD");
        }
        else throw new GatewayException(593, "Level3 transactions are only applicable to Visa and MasterCard card types for the PayTrace gateway.");
        AppendTildeField(parameters, GetFieldName(42), GetFieldValue(42));
        AppendTildeField(parameters, GetFieldName(40), GetFieldValue(40));
        AppendTildeField(parameters, GetFieldName(31), GetFieldValue(31));
        AppendTildeField(parameters, GetFieldName(32), GetFieldValue(32));
        if (((StringHelper)this).GetLength(GetLevel2Aggregate()) > 0)
        {
          // After the five named level-2 fields, every entry loaded into CardFields is also
          // appended by its own name and value.
          CardFields.Load(GetLevel2Aggregate());
          AppendTildeField(parameters, GetLevel2FieldName(0), GetLevel2FieldValue(0));
          AppendTildeField(parameters, GetLevel2FieldName(1), GetLevel2FieldValue(1));
          AppendTildeField(parameters, GetLevel2FieldName(3), GetLevel2FieldValue(3));
          AppendTildeField(parameters, GetLevel2FieldName(5), GetLevel2FieldValue(5));
          AppendTildeField(parameters, GetLevel2FieldName(6), GetLevel2FieldValue(6));
          int index = 0;
          while (index < CardFields.Count())
          {
            AppendTildeField(parameters, CardFields.GetName(index), CardFields.GetValue(index));
            index++;
          }
        }
        if (((StringHelper)this).GetLength(this.GetLevel3Aggregate()) > 0)
        {
          lineItems.LoadFromXml(this.GetLevel3Aggregate());
          int item = 0;
          while (item < lineItems.GetLineItemCount())
          {
            // Each line item becomes one LINEITEM value of '+'-terminated pairs: its level-3
            // fields first, then any special fields split from that item. For example, two pairs
            // give "a=1+b=2+".
            TextBuffer lineItem = new TextBuffer();
            int field;
            for (field = 0; field < base.Pending.Count(); field++)
            {
              AppendPlusField(lineItem, GetLevel3FieldName(field), GetLevel3FieldValue(item, field));
            }
            StringList specialNames = new StringList();
            StringList specialValues = new StringList();
            lineItems.SplitSpecialFields(item, specialNames, specialValues);
            int special;
            for (special = 0; special < specialNames.Count(); special++)
            {
              AppendPlusField(lineItem, specialNames.Get(special), specialValues.Get(special));
            }
            AppendTildeField(parameters, "LINEITEM", lineItem.GetText());
            item++;
          }
        }
      }
      else
      {
        AppendTildeField(parameters, "METHOD", "ProcessTranx");
        AppendTildeField(parameters, GetFieldName(35), GetFieldValue(35));
        // Card, amount and address fields are sent for types 0, 1, 3, 4 and 6. Type 3 also gets
        // field 42, type 6 gets field 41, and type 2 gets only fields 42 and 36.
        if ((TransactionType() == 0) || (TransactionType() == 1) || (TransactionType() == 4) || (TransactionType() == 3) || (TransactionType() == 6))
        {
          AppendTildeField(parameters, GetFieldName(4), GetFieldValue(4));
          AppendTildeField(parameters, GetFieldName(2), GetFieldValue(2));
          AppendTildeField(parameters, GetFieldName(3), GetFieldValue(3));
          AppendTildeField(parameters, GetFieldName(5), GetFieldValue(5));
          AppendTildeField(parameters, GetFieldName(7), GetFieldValue(7));
          AppendTildeField(parameters, GetFieldName(9), GetFieldValue(9));
          AppendTildeField(parameters, GetFieldName(10), GetFieldValue(10));
          AppendTildeField(parameters, GetFieldName(36), GetFieldValue(36));
          AppendTildeField(parameters, GetFieldName(39), GetFieldValue(39));
          AppendTildeField(parameters, GetFieldName(40), GetFieldValue(40));
          // Field 43 carries GetHeaders() rendered through FormatLevel2TrueFalse, so it is always
          // non-empty and always sent.
          AppendTildeField(parameters, GetFieldName(43), this.GetHeaders() ? FormatLevel2TrueFalse(true) : FormatLevel2TrueFalse(false));
          AppendTildeField(parameters, GetFieldName(16), GetFieldValue(16));
          AppendTildeField(parameters, GetFieldName(17), GetFieldValue(17));
          AppendTildeField(parameters, GetFieldName(18), GetFieldValue(18));
          AppendTildeField(parameters, GetFieldName(19), GetFieldValue(19));
          AppendTildeField(parameters, GetFieldName(20), GetFieldValue(20));
          AppendTildeField(parameters, GetFieldName(21), GetFieldValue(21));
          AppendTildeField(parameters, GetFieldName(22), GetFieldValue(22));
          AppendTildeField(parameters, GetFieldName(25), GetFieldValue(25));
          AppendTildeField(parameters, GetFieldName(27), GetFieldValue(27));
          AppendTildeField(parameters, GetFieldName(28), GetFieldValue(28));
          AppendTildeField(parameters, GetFieldName(29), GetFieldValue(29));
          AppendTildeField(parameters, GetFieldName(30), GetFieldValue(30));
          AppendTildeField(parameters, GetFieldName(31), GetFieldValue(31));
          AppendTildeField(parameters, GetFieldName(32), GetFieldValue(32));
        }
        if ((TransactionType() == 3) || (TransactionType() == 2) || (TransactionType() == 5))
        {
          AppendTildeField(parameters, GetFieldName(42), GetFieldValue(42));
        }
        if (TransactionType() == 6)
        {
          AppendTildeField(parameters, GetFieldName(41), GetFieldValue(41));
        }
        if (TransactionType() == 2)
        {
          AppendTildeField(parameters, GetFieldName(36), GetFieldValue(36));
        }
        int index = 0;
        while (index < GetRequestKeyCount())
        {
          AppendTildeField(parameters, GetRequestKey(index), this.GetRequestValue(index));
          index++;
        }
      }
      // INTEGRATORID closes the list in both modes. SubmitRequestOrRetry runs only after PARMLIST
      // holds the finished text.
      AppendTildeField(parameters, "INTEGRATORID", this.GetIntegratorId());
      this.SetConfigValue("PARMLIST", parameters.GetText());
      SubmitRequestOrRetry();
      ParseResponse(response.GetPayload());
      this.UpdateApprovalStatus();
      return result;
    }
    /// <summary>
    /// Appends "name~value|", so every pair, including the last, ends in '|': ("A","1") then
    /// ("B","2") give "A~1|B~2|". ParseResponse reads replies in the same shape. An empty value
    /// adds nothing.
    /// </summary>
    private int AppendTildeField(TextBuffer buffer, string name, string value)
    {
      int result = 0;
      if (((StringHelper)this).GetLength(value) == 0) return 0;
      buffer.Append(name);
      buffer.Append("~");
      buffer.Append(value);
      buffer.Append("|");
      return result;
    }
    /// <summary>
    /// Appends "name=value+" for line-item pairs, skipping empty values. The trailing '+' stays on
    /// the last pair.
    /// </summary>
    private int AppendPlusField(TextBuffer buffer, string name, string value)
    {
      int result = 0;
      if (((StringHelper)this).GetLength(value) == 0) return 0;
      buffer.Append(name);
      buffer.Append("=");
      buffer.Append(value);
      buffer.Append("+");
      return result;
    }
    /// <summary>
    /// Parses a name~value| reply into response fields. An empty reply, or one lacking either '|'
    /// or '~', sets field 9 to "-1" and field 10 to a null-response message and returns.
    /// </summary>
    private int ParseResponse(string text)
    {
      int result = 0;
      TextBuffer buffer = new TextBuffer();
      buffer.Assign(text);
      if ((buffer.Length() <= 0) || (buffer.IndexOf('|') < 0) || (buffer.IndexOf('~') < 0))
      {
        OnFieldValue(9, "-1");
        OnFieldValue(10, "The response from the PayTrace API was null.");
        return 0;
      }
      StringList keys = new StringList();
      StringList values = new StringList();
      int start = -1;
      int end = -1;
      int separator = -1;
      TextBuffer part = new TextBuffer();
      // Each pass reads the segment from start to the next '|': the key ends at the first '~'
      // found from start, and the value runs from after that '~' to the '|'. "RESPONSE~12. Done|"
      // gives key RESPONSE and value "12. Done". Text after the last '|' is ignored.
      while (end < buffer.Length())
      {
        start = end + 1;
        end = buffer.IndexOf('|', start);
        if (end == -1) break;
        separator = buffer.IndexOf('~', start);
        part.Assign(buffer.GetText());
        part.Substring(start, separator);
        keys.Add(part.GetText());
        part.Assign(buffer.GetText());
        part.Substring(separator + 1, end);
        values.Add(part.GetText());
      }
      int dot = -1;
      // ERROR and RESPONSE values split at the first '.'. "12. Done" puts "12" in field 8 (or 9
      // for ERROR) and in field 0, and the trimmed "Done" in field 1 (or 10). dot > 0 means a
      // leading '.' counts as no dot, so the whole value goes to field 9 and 0 for ERROR, or field
      // 8 alone for RESPONSE.
      for (int index = 0; index < keys.Count(); index++)
      {
        if (this.CompareText("ERROR", keys.Get(index)) == 0)
        {
          part.Assign(values.Get(index));
          dot = part.IndexOf('.');
          if (dot > 0)
          {
            part.Assign(values.Get(index));
            part.Substring(0, dot);
            OnFieldValue(9, part.GetText());
            part.Assign(values.Get(index));
            part.Substring(0, dot);
            OnFieldValue(0, part.GetText());
            part.Assign(values.Get(index));
            part.SubstringFrom(dot + 1);
            part.Trim();
            OnFieldValue(10, part.GetText());
          }
          else
          {
            OnFieldValue(9, values.Get(index));
            OnFieldValue(0, values.Get(index));
          }
        }
        else if (this.CompareText("RESPONSE", keys.Get(index)) == 0)
        {
          part.Assign(values.Get(index));
          dot = part.IndexOf('.');
          if (dot > 0)
          {
            part.Assign(values.Get(index));
            part.Substring(0, dot);
            OnFieldValue(8, part.GetText());
            part.Assign(values.Get(index));
            part.Substring(0, dot);
            OnFieldValue(0, part.GetText());
            part.Assign(values.Get(index));
            part.SubstringFrom(dot + 1);
            part.Trim();
            OnFieldValue(1, part.GetText());
          }
          else
          {
            OnFieldValue(8, values.Get(index));
          }
        }
        else if (this.CompareText(base.Errors.Get(2), keys.Get(index)) == 0)
        {
          OnFieldValue(2, values.Get(index));
        }
        else if (this.CompareText(base.Errors.Get(5), keys.Get(index)) == 0)
        {
          OnFieldValue(5, values.Get(index));
        }
        else if (this.CompareText(base.Errors.Get(3), keys.Get(index)) == 0)
        {
          OnFieldValue(3, values.Get(index));
        }
        else if (this.CompareText(base.Errors.Get(4), keys.Get(index)) == 0)
        {
          OnFieldValue(4, values.Get(index));
        }
        else if (this.CompareText(base.Errors.Get(7), keys.Get(index)) == 0)
        {
          OnFieldValue(7, values.Get(index));
        }
      }
      return result;
    }
  }
}
