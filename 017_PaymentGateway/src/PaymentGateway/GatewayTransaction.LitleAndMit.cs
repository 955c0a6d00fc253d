/*
 * Builds, submits and reads back payment gateway requests from the transaction's indexed fields
 * (GetFieldName/GetFieldValue) and from TransactionType(). BuildOnlineRequest writes an XML
 * document. BuildMetrobankRequest sorts its parameters into a query string and may sign it with
 * ComputeHmacSha256. BuildMitRequest writes an XML body that AppendCardField, Rc4EncryptToHex and
 * EncryptAesPayload/DecryptAesPayload may encrypt, depending on MitEncryptionAlgorithm() and IE().
 * The three Build methods check required values first and throw GatewayException 593 before any
 * content is composed. Every method returns 0, so failures show up as exceptions.
 */
using System;
using System.Text;

namespace PaymentGateway {
  internal partial class GatewayTransaction : GatewayConfigurator {
    // Build Request
    protected internal int BuildOnlineRequest() {
      // BuildOnlineRequest composes a single XML request. Its inner element name comes from
      // Retries.G(TransactionType()) both when it is opened and when it is closed, so the two tags
      // match for every type that gets through the switch.
      int myReturn = 0;
      StringList dateParts;
      TextBuffer authDate, request, shipTo;
      int itemIndex;
      StringList specialNames, specialValues;
      int specialIndex;
      TextBuffer fraudChecks;
      // LB() and P() must both be non-empty before anything is built; if either is empty, 593 is
      // thrown and no partial request is submitted.
      if (((StringHelper)this).N(LB()) == 0)
        throw new GatewayException(593, "This gateway requires the MerchantCode config be set with the merchant id supplied to you by Litle.");
      if (((StringHelper)this).N(P()) == 0)
        throw new GatewayException(593, "This gateway requires the TransactionDesc property for all transactions.");

      if (TransactionType() == 7)
        N("000");
      // WriteTokens fills dateParts, and its first three entries are joined with hyphens into
      // authDate, so parts A, B and C give "A-B-C". authDate is built for every type but is only
      // read in the type 6 branch.
      dateParts = new StringList();
      authDate = new TextBuffer();
      // Get Date, Time.
      WriteTokens(dateParts, true, true);

      authDate.h(dateParts.G(0));
      authDate.h("-");
      authDate.h(dateParts.G(1));
      authDate.h("-");
      authDate.h(dateParts.G(2));

      request = new TextBuffer();

      // The root element and the authentication block come first for every type, with
      // GetFieldValue(0) as user and GetFieldValue(1) as password.
      request.h("<litleOnlineRequest version=\"9.4\" xmlns=\"http://www.litle.com/schema\" merchantId=\"");
      request.h(LB());
      request.h("\">\r\n");
      request.h("<authentication>\r\n");
      Encoder.E(request, "user", GetFieldValue(0));
      Encoder.E(request, "password", GetFieldValue(1));
      request.h("\r\n</authentication>\r\n");
      // Each optional attribute is written only when its field is non-empty. Only field 39 goes
      // through AppendEscaped; fields 38 and 13 are written as given.
      request.h("<");
      request.h(Retries.G(TransactionType()));
      if (((StringHelper)this).N(GetFieldValue(38)) > 0) {
        request.h(" id=\"");
        request.h(GetFieldValue(38));
        request.h("\"");
      }
      if (((StringHelper)this).N(GetFieldValue(39)) > 0) {
        request.h(" reportGroup=\"");
        request.AppendEscaped(GetFieldValue(39));
        request.h("\"");
      }
      // customerId is left off for type 5 even when field 13 is set.
      if (TransactionType() != 5 && ((StringHelper)this).N(GetFieldValue(13)) > 0) {
        request.h(" customerId=\"");
        request.h(GetFieldValue(13));
        request.h("\"");
      }

      request.h(">\r\n  ");

      // shipTo gathers the ship-to fields on their own so they can be passed as one value under
      // shipToAddress.
      shipTo = new TextBuffer();

      // Type 5, types 2/3 and types 0/1/4/6 each write a different body. Any other type, including
      // 7, reaches the default case and throws 511 after the header has already been built.
      switch (TransactionType()) {
        // Type 5 sends field 42 and nothing else.
        case 5:
          Encoder.E(request, GetFieldName(42), GetFieldValue(42));
          break;
        // Types 2 and 3 send field 42, the amount in field 36, and LI() as secondaryAmount.
        case 2: case 3:
          Encoder.E(request, GetFieldName(42), GetFieldValue(42));
          Encoder.E(request, GetFieldName(36), GetFieldValue(36));
          Encoder.E(request, "secondaryAmount", LI());
          break;
        case 0: case 1: case 4: case 6:
          // Field 40 is required for all four of these types, and the check runs before any part
          // of this body is written.
          if (((StringHelper)this).N(GetFieldValue(40)) == 0)
            throw new GatewayException(593, "Litle requires the InvoiceNumber property for this type of transaction.");
          Encoder.E(request, GetFieldName(40), GetFieldValue(40));
          // Type 6 also requires field 41. It sends authInformation with the hyphenated authDate,
          // field 41, and field 36 as authAmount, so field 36 appears twice in a type 6 request.
          if (TransactionType() == 6) {
            if (((StringHelper)this).N(GetFieldValue(41)) == 0)
              throw new GatewayException(593, "Force transactions require the AuthCode parameter.");
            request.h("\r\n<authInformation>\r\n");
            Encoder.E(request, "authDate", authDate.K());
            Encoder.E(request, GetFieldName(41), GetFieldValue(41));
            Encoder.E(request, "authAmount", GetFieldValue(36));
            request.h("\r\n</authInformation>\r\n");
          }
          Encoder.E(request, GetFieldName(36), GetFieldValue(36));
          Encoder.E(request, "secondaryAmount", LI());
          // A non-empty LC() sets orderSource to a fixed literal and later replaces the card block
          // with AddApplePayToken. Otherwise orderSource is copied from the request value of the
          // same name.
          if (((StringHelper)this).N(LC()) > 0) {
            Encoder.E(request, "orderSource", "applepay");
          } else {
            Encoder.E(request, "orderSource", base.FindRequestValue("orderSource"));
          }
          request.h("\r\n");
          request.h("<billToAddress>\r\n");
          // billToAddress takes field 7 and then fields 14 through 23, in that order.
          Encoder.E(request, GetFieldName(7), GetFieldValue(7));
          Encoder.E(request, GetFieldName(14), GetFieldValue(14));
          Encoder.E(request, GetFieldName(15), GetFieldValue(15));
          Encoder.E(request, GetFieldName(16), GetFieldValue(16));
          Encoder.E(request, GetFieldName(17), GetFieldValue(17));
          Encoder.E(request, GetFieldName(18), GetFieldValue(18));
          Encoder.E(request, GetFieldName(19), GetFieldValue(19));
          Encoder.E(request, GetFieldName(20), GetFieldValue(20));
          Encoder.E(request, GetFieldName(21), GetFieldValue(21));
          Encoder.E(request, GetFieldName(22), GetFieldValue(22));
          Encoder.E(request, GetFieldName(23), GetFieldValue(23));
          request.h("\r\n</billToAddress>\r\n");

          // Fields 25 and 27 through 34 go into shipTo; field 26 is skipped here.
          Encoder.E(shipTo, GetFieldName(25), GetFieldValue(25));
          Encoder.E(shipTo, GetFieldName(27), GetFieldValue(27));
          Encoder.E(shipTo, GetFieldName(28), GetFieldValue(28));
          Encoder.E(shipTo, GetFieldName(29), GetFieldValue(29));
          Encoder.E(shipTo, GetFieldName(30), GetFieldValue(30));
          Encoder.E(shipTo, GetFieldName(31), GetFieldValue(31));
          Encoder.E(shipTo, GetFieldName(32), GetFieldValue(32));
          Encoder.E(shipTo, GetFieldName(33), GetFieldValue(33));
          Encoder.E(shipTo, GetFieldName(34), GetFieldValue(34));

          Encoder.E(request, "shipToAddress", shipTo.K());

          // Any exception from AddApplePayToken is turned into GatewayException 511, and the
          // original exception's detail is dropped.
          if (((StringHelper)this).N(LC()) > 0) {
            try {
              AddApplePayToken(request);
            } catch (Exception) {
              throw new GatewayException(511, "Encountered an error while parsing PKPaymentToken.");
            }
          } else {
            // Without LC(), the card block holds cardInfo.S() as track when cardInfo.v() is false.
            // When it is true, the block holds field 8, field 4 and the formatted field 2 instead.
            // Field 5 is sent in both cases.
            request.h("<card>\r\n");
            if (!cardInfo.v()) {
              Encoder.E(request, "track", cardInfo.S());
            } else {
              Encoder.E(request, GetFieldName(8), GetFieldValue(8));
              Encoder.E(request, GetFieldName(4), GetFieldValue(4));
              Encoder.E(request, GetFieldName(2), FormatExpirationDate(2));
            }
            Encoder.E(request, GetFieldName(5), GetFieldValue(5));
            request.h("\r\n</card>");
          }

          // cardholderAuthentication is sent only when fields 45 and 46 are both non-empty; if
          // only one is set, it is dropped.
          if (((StringHelper)this).N(GetFieldValue(45)) > 0 && ((StringHelper)this).N(GetFieldValue(46)) > 0) {
            request.h("<cardholderAuthentication>");
            Encoder.E(request, GetFieldName(45), GetFieldValue(45));
            Encoder.E(request, GetFieldName(46), GetFieldValue(46));
            request.h("</cardholderAuthentication>");
          }

          // With IsCardPresent, capability defaults to "magstripe" when qF() is empty. entryMode
          // is "notused" when o(qF(), "notused") returns 0. Otherwise it is "keyed" when
          // cardInfo.v() is true, "track1" when cardInfo.d() is 0, and "track2" for any other
          // value. cardholderId defaults to "signature" when EL() is empty.
          if (IsCardPresent) {
            request.h("<pos>");
            Encoder.E(request, "capability", ((StringHelper)this).N(qF()) > 0 ? qF() : "magstripe");
            if (o(qF(), "notused") == 0) {
              Encoder.E(request, "entryMode", "notused");
            } else {
              if (cardInfo.v()) {
                Encoder.E(request, "entryMode", "keyed");
              } else {
                if (cardInfo.d() == 0) {
                  Encoder.E(request, "entryMode", "track1");
                } else {
                  Encoder.E(request, "entryMode", "track2");
                }
              }
            }
            Encoder.E(request, "cardholderId", ((StringHelper)this).N(EL()) > 0 ? EL() : "signature");
            request.h("</pos>");
          }

          // enhancedData is written when either aggregate is non-empty. CardFields.L is given the
          // level 2 aggregate, then the seven fixed level 2 fields 0 through 6 are written, then
          // every name/value pair CardFields holds by index up to CardFields.es().
          if (((StringHelper)this).N(GetLevel2Aggregate()) > 0 || ((StringHelper)this).N(GetLevel3Aggregate()) > 0) {
            request.h("<enhancedData>");
            CardFields.L(GetLevel2Aggregate());
            Encoder.E(request, GetLevel2FieldName(0), GetLevel2FieldValue(0));
            Encoder.E(request, GetLevel2FieldName(1), GetLevel2FieldValue(1));
            Encoder.E(request, GetLevel2FieldName(2), GetLevel2FieldValue(2));
            Encoder.E(request, GetLevel2FieldName(3), GetLevel2FieldValue(3));
            Encoder.E(request, GetLevel2FieldName(4), GetLevel2FieldValue(4));
            Encoder.E(request, GetLevel2FieldName(5), GetLevel2FieldValue(5));
            Encoder.E(request, GetLevel2FieldName(6), GetLevel2FieldValue(6));

            for (itemIndex = 0; itemIndex < CardFields.es(); itemIndex++) {
              Encoder.E(request, CardFields.a(itemIndex), CardFields.y(itemIndex));
            }

            // Line items are loaded from the level 3 aggregate. itemSequenceNumber is written from
            // the zero-based loop index, so the first item gets 0.
            lineItems.LoadFromXml(GetLevel3Aggregate());

            for (itemIndex = 0; itemIndex < lineItems.GetLineItemCount(); itemIndex++) {
              request.h("<lineItemData>");
              request.h("<itemSequenceNumber>");
              request.y(itemIndex);
              request.h("</itemSequenceNumber>");
              // Level 3 fields are sent in the order 6, 0, 4, 11, 9, 7, 1, 5 rather than by index.
              // The special fields follow; the loop runs on specialNames' count and reads
              // specialValues at the same positions.
              Encoder.E(request, GetLevel3FieldName(6), GetLevel3FieldValue(itemIndex, 6));
              Encoder.E(request, GetLevel3FieldName(0), GetLevel3FieldValue(itemIndex, 0));
              Encoder.E(request, GetLevel3FieldName(4), GetLevel3FieldValue(itemIndex, 4));
              Encoder.E(request, GetLevel3FieldName(11), GetLevel3FieldValue(itemIndex, 11));
              Encoder.E(request, GetLevel3FieldName(9), GetLevel3FieldValue(itemIndex, 9));
              Encoder.E(request, GetLevel3FieldName(7), GetLevel3FieldValue(itemIndex, 7));
              Encoder.E(request, GetLevel3FieldName(1), GetLevel3FieldValue(itemIndex, 1));
              Encoder.E(request, GetLevel3FieldName(5), GetLevel3FieldValue(itemIndex, 5));

              specialNames = new StringList();
              specialValues = new StringList();
              lineItems.SplitSpecialFields(itemIndex, specialNames, specialValues);

              for (specialIndex = 0; specialIndex < specialNames.L(); specialIndex++) {
                Encoder.E(request, specialNames.G(specialIndex), specialValues.G(specialIndex));
              }

              request.h("</lineItemData>");
            }

            request.h("</enhancedData>");
          }

          // Only types 0 and 1 add field 43 and advancedFraudChecks. That block holds the value of
          // Su() and the five customAttribute request values, and it is passed in one call once
          // complete.
          if (TransactionType() == 1 || TransactionType() == 0) {
            Encoder.E(request, GetFieldName(43), GetFieldValue(43));

            fraudChecks = new TextBuffer();

            Encoder.E(fraudChecks, "threatMetrixSessionId", Su());
            Encoder.E(fraudChecks, "customAttribute1", base.FindRequestValue("customAttribute1"));
            Encoder.E(fraudChecks, "customAttribute2", base.FindRequestValue("customAttribute2"));
            Encoder.E(fraudChecks, "customAttribute3", base.FindRequestValue("customAttribute3"));
            Encoder.E(fraudChecks, "customAttribute4", base.FindRequestValue("customAttribute4"));
            Encoder.E(fraudChecks, "customAttribute5", base.FindRequestValue("customAttribute5"));

            Encoder.l(request, "advancedFraudChecks", fraudChecks.K(), false, "", "", false);
          }

          // customBilling closes the body for every one of the types 0, 1, 4 and 6.
          Encoder.E(request, "customBilling", SC());
          break;
        default:
          throw new GatewayException(511, "Invalid transaction type for this Gateway. Please see help file.");
      }

      request.h("\r\n</");
      request.h(Retries.G(TransactionType()));
      request.h(">\r\n");
      request.h("</litleOnlineRequest>");

      Su("text/xml; charset=utf-8");

      SD(request.i());

      SubmitRequestWithSplit();

      // AddSeparatedField reads the payload that SubmitRequestWithSplit left in response, so it
      // must run after the submit.
      AddSeparatedField(response.GetPayload());

      return myReturn;
    }

    // apple pay only
    int AddApplePayToken(TextBuffer sb) {
      // AddApplePayToken parses LC() with JsonWriter. Each Encoder.E call reads jp.B() and jp.C()
      // after the preceding jp.a(path), so every path selection has to stay directly before its
      // read.
      int myReturn = 0;

      JsonWriter jp = new JsonWriter(null, this);
      TextBuffer paymentData = new TextBuffer();
      TextBuffer header = new TextBuffer();

      jp.L(LC());
      jp.J(true);

      jp.G();
      jp.a("/json/data");
      Encoder.E(paymentData, jp.B(), jp.C());

      // The four header entries are gathered in their own buffer and passed as a single header
      // value, which places header between data and signature.
      jp.a("/json/header/applicationData");
      Encoder.E(header, jp.B(), jp.C());
      jp.a("/json/header/ephemeralPublicKey");
      Encoder.E(header, jp.B(), jp.C());
      jp.a("/json/header/publicKeyHash");
      Encoder.E(header, jp.B(), jp.C());
      jp.a("/json/header/transactionId");
      Encoder.E(header, jp.B(), jp.C());
      Encoder.l(paymentData, "header", header.K(), false, "", "", false);

      jp.a("/json/signature");
      Encoder.E(paymentData, jp.B(), jp.C());
      jp.a("/json/version");
      Encoder.E(paymentData, jp.B(), jp.C());

      // paymentData reaches sb only in this final call, so nothing is written to sb if any lookup
      // above throws.
      Encoder.l(sb, "applepay", paymentData.K(), false, "", "", false);

      return myReturn;
    }

    // Format post methods
    protected internal int ApplyOptionalFields() {
      // ApplyOptionalFields clears cardInfo, billingInfo and shippingInfo for types 2, 3 and 5
      // before copying request fields. It then passes each optional value to S only for the types
      // listed in that value's switch, submits, parses and registers the response, and finally
      // hands the card_id property to TL.
      int myReturn = 0;

      if (TransactionType() == 2 || TransactionType() == 5 || TransactionType() == 3) {
        cardInfo.Clear();
        billingInfo.Reset();
        shippingInfo.Reset();
      }

      CopyFieldsFromRequest(false);
      FillLevel2Data(false);

      // Each block pairs a true or non-empty check with a list of types; a type missing from the
      // list skips that value without error. Cases 2 and 3 in the account_data_source switch do
      // nothing.
      if (SM()) {
        switch (TransactionType()) {
          case 0:
          case 1:
            S("card_on_file", "y");
            break;
        }
      }

      if (((StringHelper)this).N(Sd()) > 0) {
        switch (TransactionType()) {
          case 0:
          case 1:
          case 4:
          case 7:
            S("account_data_source", Sd());
            break;
          case 2:
            break;
          case 3:
            break;
        }
      }

      if (((StringHelper)this).N(u()) > 0) {
        switch (TransactionType()) {
          case 0:
          case 1:
          case 2:
          case 3:
          case 5:
            S("transaction_id", u());
            break;
        }
      }

      if (Sv()) {
        switch (TransactionType()) {
          case 0:
          case 1:
            S("merchant_initiated", "y");
            break;
        }
      }

      if (((StringHelper)this).N(Sk()) > 0) {
        switch (TransactionType()) {
          case 0:
          case 1:
          case 6:
          case 7:
            S("moto_ecommerce_ind", Sk());
            break;
        }
      }

      if (((StringHelper)this).N(Sj()) > 0) {
        switch (TransactionType()) {
          case 0:
          case 1:
          case 6:
            S("card_id", Sj());
            break;
        }
      }

      // store_card is sent only when Sj() is empty, so card_id and store_card never go out
      // together. For example, a type 0 transaction with Sg() true and Sj() equal to "abc" sends
      // card_id only.
      if (Sg() && ((StringHelper)this).N(Sj()) <= 0) {
        switch (TransactionType()) {
          case 0:
          case 1:
          case 7:
            S("store_card", "y");
            break;
        }
      }

      // Every optional value is set before the submit. RegisterFields runs before
      // GetPropertySafe("card_id") is read.
      SubmitRequestOrRetry();

      AddTrackData(response.GetPayload());
      response.RegisterFields();

      TL(GetPropertySafe("card_id"));

      return myReturn;
    }

    // Build Metrobank three-party request.
    protected internal int BuildMetrobankRequest() {
      // BuildMetrobankRequest does its building only when IL() is empty. A non-empty IL() skips
      // straight to the end, where IL() is loaded as the response payload and parsed without any
      // request being sent. Ir() together with a non-empty IL() is rejected up front.
      int myReturn = 0;

      TextBuffer hash;
      StringList parameters;
      TokenResolver query;
      int index;
      TextBuffer startDate;


      if (Ir() && ((StringHelper)this).N(IL()) > 0)
        throw new GatewayException(593, "MetrobankThreePartyRequest and MetrobankThreePartyResponse cannot both be enabled at once.");

      if (((StringHelper)this).N(IL()) == 0) {
        S("vpc_Version", "1");
        // Type 5 picks its command from MetrobankVoidType(): 1 gives voidCapture, 2 gives
        // voidRefund, and any other value gives voidPurchase. Types 6 and 4 set a request type and
        // command; other types set neither here.
        if (TransactionType() == 5) {
          if (MetrobankVoidType() == 1) {
            S("vpc_Command", "voidCapture");
          } else if (MetrobankVoidType() == 2) {
            S("vpc_Command", "voidRefund");
          } else {
            S("vpc_Command", "voidPurchase");
          }
        } else if (TransactionType() == 6) {
          S("vpc_RequestType", "PAYMENT");
          S("vpc_RequestCommand", "doAuthorisedTransaction");
        } else if (TransactionType() == 4) {
          S("vpc_RequestType", "credit");
          S("vpc_RequestCommand", "doStandaloneRefund");
        }

        CopyFieldsFromRequest(false);

        if (TransactionType() == 0 || TransactionType() == 1) {
          S("vpc_ReturnAuthResponseData", "Y");
        }

        TryAddParameter("vpc_CustomerIPAddress", GetPayerIp());
        TryAddParameter("vpc_User", La());
        TryAddParameter("vpc_Password", Ld());

        TryAddParameter("vpc_CardIssueNumber", LL());

        // vpc_CardStartDate starts from LS() with LT() placed after it, so "05" and "22" give
        // "0522".
        startDate = new TextBuffer();

        startDate.P(LS());
        startDate.h(LT());

        TryAddParameter("vpc_CardStartDate", startDate.K());

        // With Ir() set, the locale, the return URL and field 8 are added. vpc_gateway becomes
        // threeDSecure for type 1 and ssl for every other type.
        if (Ir()) {
          TryAddParameter("vpc_Locale", SF());
          TryAddParameter("vpc_ReturnURL", Sz());
          TryAddParameter("vpc_card", GetFieldValue(8));
          // ssl or 3dsecure
          S("vpc_gateway", TransactionType() == 1 ? "threeDSecure" : "ssl");
        }


        // The parameters are sorted by SortParameters and joined with "&" between entries and none
        // before the first, so sorted entries A, B, C give "A&B&C".
        parameters = new StringList();
        query = new TokenResolver();

        SortParameters(parameters);
        for (index = 0; index < parameters.L(); index++) {
          if (index > 0) {
            query.h("&");
          }
          query.h(parameters.G(index));
        }

        // Signing happens only when GetLevel2Aggregate() is non-empty. The hash is computed over
        // the sorted query before vpc_SecureHash and vpc_SecureHashType are added, so neither is
        // part of the signed text. Both are then passed to TryAddParameter/S and also appended to
        // query directly.
        if (((StringHelper)this).N(GetLevel2Aggregate()) > 0) {
          hash = new TextBuffer();
          ComputeHmacSha256(((TextBuffer)query).K(), hash);

          TryAddParameter("vpc_SecureHash", hash.K());
          S("vpc_SecureHashType", "SHA256");

          query.h("&vpc_SecureHash=");
          query.h(hash.K());
          query.h("&vpc_SecureHashType=SHA256");
        }

        // for threedsecure, the request payload goes in the body
        if (Ir()) {
          // Here the query goes through ByteTransform.ad into SD without a submit. The other
          // branch sets a form content type and calls SubmitRequestOrRetry instead.
          SD(ByteTransform.ad(((TextBuffer)query).K()));
        } else {
          Su("application/x-www-form-urlencoded; charset=UTF-8");
          SubmitRequestOrRetry();
        }

      }

      // Parsing is skipped entirely when Ir() is true. Otherwise a non-empty IL() replaces the
      // payload before AddTrackData reads it.
      if (!Ir()) {
        if (((StringHelper)this).N(IL()) > 0) {
          response.SetPayload(IL());
        }
        AddTrackData(response.GetPayload());
        response.RegisterFields();
      }

      return myReturn;
    }

    // Metrobank build request methods
    protected internal int ComputeHmacSha256(string data, TextBuffer output) {
      // ComputeHmacSha256 builds the secret from GetLevel2Aggregate() passed through
      // ByteTransform.L(8, ...). The local named key holds ByteTransform.aP(data). Both go to
      // CryptoUtil.m with "hmacsha256", and any exception there becomes GatewayException 602.
      int myReturn = 0;
      TokenResolver hashBuffer = new TokenResolver();
      TextBuffer secret = new TextBuffer();

      secret.P(GetLevel2Aggregate());
      secret.a(ByteTransform.L(8, secret.i()));

      byte[] key = ByteTransform.aP(data);

      try {
        hashBuffer.a(CryptoUtil.m("hmacsha256", secret.i(), key));
      } catch (System.Exception) {
        throw new GatewayException(602, "Cryptographic packages not available, unable to compute HMAC");
      }
      output.a();
      hashBuffer.GetHeaderValue();
      hashBuffer.d();

      output.P(((TextBuffer)hashBuffer).K());

      return myReturn;
    }

    /// <summary>
    /// SortParameters adds one entry per form part, built from part.J(), "=" and
    /// part.GetFieldName(). It then insertion-sorts the list in place, using ByteTransform.aQ as
    /// the comparison.
    /// </summary>
    int SortParameters(StringList parameters) {
      int myReturn = 0;
      TextBuffer current = new TextBuffer();
      int index = 0;

      for (index = 0; index < base.T(); index++) {
        FormDataPart part = q(index);
        current.P(part.J());
        parameters.o(current.K());
        parameters.a("=");
        parameters.a(part.GetFieldName());
      }

      current.a();

      // Only entries that compare greater than current (aQ > 0) are shifted right, so equal
      // entries keep their order. For [c, a, b], outer 1 shifts c and puts a first, giving [a, c,
      // b]; outer 2 shifts c and puts b at position 1, giving [a, b, c].
      for (int outer = 1; outer < parameters.L(); ++outer) {
        current.P(parameters.G(outer));

        for (index = outer - 1; index >= 0 && ByteTransform.aQ(parameters.G(index), current.K()) > 0; index--) {
          parameters.d(index + 1, parameters.G(index));
        }
        parameters.d(index + 1, current.K());
      }
      return myReturn;
    }

    // MIT build request methods
    protected internal int BuildMitRequest() {
      // BuildMitRequest requires IH(), II(), IO(), IB(), the currency code and LB() to be
      // non-empty, plus GetAuthCode() for type 3. Any missing value throws 593 before the URL or
      // body is built.
      int myReturn = 0;

      TextBuffer url;
      bool hasSlash;
      TextBuffer endpoint, body;
      OutputWriter payload;

      if (((StringHelper)this).N(IH()) == 0)
        throw new GatewayException(593, "MITCompanyID is required when using the MIT Gateway.");
      if (((StringHelper)this).N(II()) == 0)
        throw new GatewayException(593, "MITBranchID is required when using the MIT Gateway.");
      if (((StringHelper)this).N(IO()) == 0)
        throw new GatewayException(593, "MITCountry is required when using the MIT Gateway.");
      if (((StringHelper)this).N(IB()) == 0)
        throw new GatewayException(593, "MITTPOperation is required when using the MIT Gateway.");
      if (((StringHelper)this).N(base.GetCurrencyCode()) == 0)
        throw new GatewayException(593, "CurrencyCode is required when using the MIT Gateway.");
      if (((StringHelper)this).N(LB()) == 0)
        throw new GatewayException(593, "MerchantCode is required when using the MIT Gateway.");
      if (TransactionType() == 3 && ((StringHelper)this).N(GetAuthCode()) == 0)
        throw new GatewayException(593, "AuthCode is required when performing a Refund transaction using the MIT Gateway.");

      // The URL starts from K(). "/" is added only when url.Vm("/") is false, followed by "pgs/"
      // and then the endpoint name.
      url = new TextBuffer();
      url.P(K());
      hasSlash = false;

      if (url.Vm("/")) {
        hasSlash = true;
      }

      endpoint = new TextBuffer();
      // The endpoint name depends on the type: type 0 chooses by isSubmitted, and types 3 and 6
      // each have their own. It stays empty when url.Vm already finds the name, and other types
      // never get one.
      if (TransactionType() == 0) {
        if (isSubmitted) {
          if (!url.Vm("CargoAutXml")) {
            endpoint.P("CargoAutXml");
          }
        } else {
          if (!url.Vm("cobroXml")) {
            endpoint.P("cobroXml");
          }
        }
      } else if (TransactionType() == 3) {
        if (!url.Vm("CancelacionXml")) {
          endpoint.P("CancelacionXml");
        }
      } else if (TransactionType() == 6) {
        if (!url.Vm("VentaForzadaXml")) {
          endpoint.P("VentaForzadaXml");
        }
      }

      // Append trailing slash if not already there.
      if (!hasSlash) {
        url.h("/");
      }

      url.h("pgs/");

      if (endpoint.o() > 0) {
        url.h(endpoint.K());
      }

      body = new TextBuffer();
      body.h("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
      body.h("<");
      // The root element is VMCAUTOMATICO for type 0 with IN() true, and field 35's value
      // otherwise. The closing tag repeats the same test so the two names match.
      if (TransactionType() == 0 && IN()) {
          body.h("VMCAUTOMATICO");
      } else {
          body.h(GetFieldValue(35));
      }
      body.h(">");
      body.h("<business>");
      Encoder.E(body, "id_company", IH());
      Encoder.E(body, "id_branch", II());
      Encoder.E(body, "country", IO());
      Encoder.E(body, GetFieldName(0), GetFieldValue(0));

      // AppendCardField is used for field 1 here and for card fields 7, 4, 2, 3 and 5 below, so
      // each of them can be encrypted; every other field is sent plain.
      AppendCardField(body, 1);

      body.h("</business>");
      body.h("<transacction>");
      // Type 3 sends only fields 36, 42 and 41 inside transacction. Every other type sends LB(),
      // field 40, IB() and the creditcard block.
      if (TransactionType() == 3) {
        Encoder.E(body, GetFieldName(36), GetFieldValue(36));
        Encoder.E(body, GetFieldName(42), GetFieldValue(42));
        Encoder.E(body, GetFieldName(41), GetFieldValue(41));
      } else {
        Encoder.E(body, "merchant", LB());
        Encoder.E(body, GetFieldName(40), GetFieldValue(40));
        Encoder.E(body, "tp_operation", IB());
        body.h("<creditcard>");
        // crypto is "2" only when IE() is non-empty and MitEncryptionAlgorithm() is 0, which is
        // the same test AppendCardField uses to pick Rc4EncryptToHex; otherwise it is "0".
        Encoder.E(body, "crypto", ((StringHelper)this).N(IE()) > 0 && MitEncryptionAlgorithm() == 0 ? "2" : "0");
        Encoder.E(body, "type", "V/MC");

        // For type 0 with IN() true, fields 7, 2, 3 and 5 are left out, and only field 4 is sent
        // in creditcard.
        if (TransactionType() != 0 || IN() == false) {
          AppendCardField(body, 7);
        }

        AppendCardField(body, 4);

        if (TransactionType() != 0 || IN() == false) {
          AppendCardField(body, 2);
          AppendCardField(body, 3);
          AppendCardField(body, 5);
        }

        body.h("</creditcard>");
        Encoder.E(body, GetFieldName(36), GetFieldValue(36));
        Encoder.E(body, GetFieldName(37), GetFieldValue(37));
        Encoder.E(body, "usrtransacction", base.FindRequestValue("usrtransacction"));
        Encoder.E(body, "version", base.FindRequestValue("version"));
        Encoder.E(body, GetFieldName(41), GetFieldValue(41));
      }

      body.h("</transacction>");
      body.h("</");

      if (TransactionType() == 0 && IN()) {
          body.h("VMCAUTOMATICO");
      } else {
          body.h(GetFieldValue(35));
      }
      body.h(">");

      url.h("");

      // Under algorithm 1, the plain body is kept in UnencryptedRequestData, and payload wraps
      // IS() in data0 and the AES output in data. If IE() is empty, EncryptAesPayload returns
      // without writing, leaving data empty. Other algorithms pass the body unchanged to url.VU.
      payload = new OutputWriter();
      if (MitEncryptionAlgorithm() == 1) {
        UnencryptedRequestData.P(body.K());
        payload.J();
        payload.a("");
        payload.G("<data0>");
        payload.G(IS());
        payload.G("</data0>");

        payload.G("<data>");
        EncryptAesPayload(payload, body);
        payload.G("</data>");

        payload.G("");
        url.VU(payload.K());
      } else {
        url.VU(body.K());
      }
      SetGatewayURL(url.K());

      SubmitRequestWithSplit();

      // The response is decrypted only under algorithm 1. DecryptAesPayload also returns without
      // writing when IE() is empty, in which case AddSeparatedField gets payload.K() with no
      // decrypted text added.
      if (MitEncryptionAlgorithm() == 1) {
        payload.J();
        DecryptAesPayload(payload, response.GetPayload());
        AddSeparatedField(payload.K());
      } else {
        AddSeparatedField(response.GetPayload());
      }

      // SetApproved runs on every call: o(GetText(), "Approved") equal to 0 approves, and any
      // other result declines.
      if (o(response.GetText(), "Approved") == 0) {
        response.SetApproved(true);
      } else {
        response.SetApproved(false);
      }

      return myReturn;
    }

    int AppendCardField(TextBuffer buffer, int fieldIndex) {
      // AppendCardField writes field fieldIndex under its own name. The value is encrypted by
      // Rc4EncryptToHex when MitEncryptionAlgorithm() is 0 and IE() is non-empty. Under algorithm
      // 1 the value stays plain here because EncryptAesPayload later encrypts the whole body.
      int myReturn = 0;

      OutputWriter value = new OutputWriter();

      if (MitEncryptionAlgorithm() == 0 && ((StringHelper)this).N(IE()) > 0) {
        Rc4EncryptToHex(value, GetFieldValue(fieldIndex));
      } else {
        value.a(GetFieldValue(fieldIndex));
      }

      Encoder.E(buffer, GetFieldName(fieldIndex), value.K());

      return myReturn;
    }

    int Rc4EncryptToHex(OutputWriter output, string text) {
      // Rc4EncryptToHex applies RC4 with IE() as the key. The first loop repeats the key across
      // 256 slots; a 5-character key puts its position 2 at slot 7, since 7 % 5 = 2. keyLength
      // must be above zero for that modulo, and the only caller checks that IE() is non-empty.
      int myReturn = 0;
      int[] state = new int[256];
      int[] keyBytes = new int[256];

      TextBuffer key = new TextBuffer();
      key.P(IE());

      TextBuffer input = new TextBuffer();
      input.P(text);

      int swap = 0;
      int j = 0;
      int keyLength = 0;

      keyLength = key.o();

      for (int index = 0; index <= 255; ++index) {
        keyBytes[index] = key.Vd(index % keyLength);
        state[index] = index;
      }

      j = 0;

      // The key scheduling loop permutes state starting from the identity order. % 256 keeps j
      // within 0 to 255, so state[j] always stays in range.
      for (int index = 0; index <= 255; ++index) {
        j = (j + state[index] + keyBytes[index]) % 256;
        swap = state[index];
        state[index] = state[j];
        state[j] = swap;
      }

      int temp, first, second, keyStream, cipherValue;
      TextBuffer encrypted;
      char encryptedChar;
      int position, byteValue;

      temp = 0;
      first = 0;
      second = 0;
      keyStream = 0;

      encrypted = new TextBuffer();

      // Each input position advances first and second, swaps their state entries, and reads the
      // keystream at (state[first] + state[second]) % 256; for example, 200 + 100 = 300 gives
      // index 44. That value is XORed with the input.
      for (position = 0; position < input.o(); position++) {
        first = (first + 1) % 256;
        second = (second + state[first]) % 256;

        temp = state[first];
        state[first] = state[second];
        state[second] = temp;

        keyStream = state[(state[first] + state[second]) % 256];
        cipherValue = input.Vd(position) ^ keyStream;

        encryptedChar = (char)cipherValue;
        encrypted.o(encryptedChar);
      }

      // Each result is masked to 0 to 255. Values below 16 get a leading "0", so 10 gives "0"
      // followed by aN(10).
      for (position = 0; position < encrypted.o(); position++) {
        byteValue = (encrypted.Vd(position)) & 255;

        if (byteValue < 16) {
          output.G("0");
        }

        output.G(ByteTransform.aN(byteValue));
      }

      output.v();

      return myReturn;
    }

    // Metrobank three-party encryption methods
    int AddEncryptedCardDetails(TextBuffer buffer, TextBuffer cardDetails) {
      // AddEncryptedCardDetails returns 0 without writing when qB() is empty. Otherwise the same
      // key.R() is passed to both mc.X and mc.L before the card details. A GatewayException from
      // mc.X() becomes 602 with its W() text appended.
      int myReturn = 0;

      if (((StringHelper)this).N(qB()) == 0) {
        return 0;
      }

      OutputWriter key = new OutputWriter();
      OutputWriter encrypted = new OutputWriter();

      key.K(ByteTransform.aP(qB()));
      key.v(16);

      AesCipher mc = new AesCipher(null, new object());

      mc.X(key.R());
      mc.L(key.R());
      mc.d(cardDetails.i());

      try {
        mc.X();
      } catch (GatewayException e) {
        TextBuffer message = new TextBuffer();
        message.P("Could not perform AES Encryption: ");
        message.h(e.W());
        throw new GatewayException(602, message.K());
      }
      // The cipher output passes through ByteTransform.J(1, ...) and then ByteTransform.m(3, ...)
      // before being written as EncCardDetails.
      encrypted.K(ByteTransform.J(1, mc.C()));
      encrypted.a(ByteTransform.m(3, encrypted.K()));

      Encoder.S(buffer, "EncCardDetails", encrypted.K(), true, "", "sdg");

      return myReturn;
    }

    // MIT encryption methods
    int EncryptAesPayload(OutputWriter output, TextBuffer plain) {
      // EncryptAesPayload returns without writing when IE() is empty. The key is IE() passed
      // through ByteTransform.L(8, ...), and mD.X receives CryptoUtil.y(16) before the settings
      // and key are applied. mD.C() is written to output in full, with its length taken from the
      // same array.
      int myReturn = 0;

      if (((StringHelper)this).N(IE()) == 0) {
        return 0;
      }

      OutputWriter key = new OutputWriter();
      key.a(IE());
      key.K(ByteTransform.L(8, key.R()));

      AesCipher mD = new AesCipher(null, new object());

      // 128-bit keys
      mD.X(CryptoUtil.y(16));
      mD.F(0);
      mD.E(128);
      mD.h(0);
      mD.i(128);
      mD.J(true);
      mD.L(key.R());
      mD.d(plain.i());

      // A GatewayException from mD.X() becomes 602, keeping the inner W() text after the fixed
      // prefix.
      try {
        mD.X();
      } catch (GatewayException e) {
        TextBuffer message = new TextBuffer();
        message.P("Could not perform AES Encryption: ");
        message.h(e.W());
        throw new GatewayException(602, message.K());
      }

      output.S(mD.C(), mD.C().Length);

      return myReturn;
    }

    // MIT decryption methods
    int DecryptAesPayload(OutputWriter output, string encryptedText) {
      // DecryptAesPayload uses the same IE()-derived key and the same F, E, h, i and J settings as
      // EncryptAesPayload, but makes no mD.X(CryptoUtil.y(16)) call. encryptedText is loaded,
      // encrypted.W() runs, and only then do its bytes go to mE.d.
      int myReturn = 0;

      if (((StringHelper)this).N(IE()) == 0) {
        return 0;
      }

      OutputWriter key = new OutputWriter();
      key.a(IE());
      key.K(ByteTransform.L(8, key.R()));

      OutputWriter encrypted = new OutputWriter();
      AesCipher mE = new AesCipher(null, new object());

      encrypted.a(encryptedText);
      encrypted.W();

      mE.F(0);
      mE.E(128);
      mE.h(0);
      mE.i(128);
      mE.L(key.R());
      mE.J(true);
      mE.d(encrypted.R());

      // mE.N() runs inside a try whose failure becomes 602 with the decryption prefix; on success,
      // mE.C() is given to output.
      try {
        mE.N();
      } catch (GatewayException e) {
        TextBuffer message = new TextBuffer();
        message.P("Could not perform AES Decryption: ");
        message.h(e.W());
        throw new GatewayException(602, message.K());
      }

      output.K(mE.C());
      return myReturn;
    }
  }
}
