/*
 * Builds, sends and reads requests for several payment gateways as one part of a partial
 * transaction class. Each Build/Send method reads the transaction's numbered fields and
 * TransactionType() and writes a gateway-specific body: XML, name/value parameters or a signed
 * query string. It then fixes up the gateway URL when needed, submits through
 * SubmitRequestWithSplit or SubmitRequestOrRetry, and passes response.GetPayload() to a parser
 * such as AddSeparatedField, AddDelimitedField, AddJsonField or ParseXmlResponse.
 * GetLevel2Aggregate() is used both as line-item detail and as signing input. Each method returns
 * 0 and signals problems by throwing GatewayException with codes 512, 513, 593 or 602.
 */
using System;

namespace PaymentGateway
{

	internal partial class GatewayTransaction : GatewayConfigurator
	{
		/// <summary>
		/// Turns a numeric reason code into response text and always returns 0. The code itself
		/// comes first. A description follows only for non-zero codes, so 0 yields the bare number,
		/// while 204 yields "204: Insufficient funds in the account.".
		/// </summary>
		private int AppendReasonText(int AC)
		{
			TextBuffer AE = new TextBuffer();
			AE.y(AC);
			// Codes not listed below, such as 206 or 999, still get the ": " separator, followed
			// by "Unknown Reason Code.".
			if (AC != 0)
			{
				AE.h(": ");
				switch (AC)
				{
						case 100:
							AE.h("Successful transaction.");
							break;
						case 101:
							AE.h("The request is missing one or more required fields.");
							break;
						case 102:
							AE.h("One or more fields in the request contains invalid data.");
							break;
						case 150:
							AE.h("Error - General system failure.");
							break;
						case 151:
							AE.h("Error - The request was received but there was a server timeout. This error does not include timeouts between the client and the server.");
							break;
						case 152:
							AE.h("Error - The request was received, but a service did not finish running in time.");
							break;
						case 200:
							AE.h("The authorization request was approved by the issuing bank but declined by CyberSource because it did not pass the Address Verification Service (AVS) check.");
							break;
						case 201:
							AE.h("The issuing bank has questions about the request. You do not receive an authorization code programmatically, but you might receive one verbally by calling the processor.");
							break;
						case 202:
							AE.h("Expired card. You might also receive this if the expiration date you provided does not match the date the issuing bank has on file.");
							break;
						case 203:
							AE.h("General decline of the card. No other information provided by the issuing bank.");
							break;
						case 204:
							AE.h("Insufficient funds in the account.");
							break;
						case 205:
							AE.h("Stolen or lost card.");
							break;
						case 207:
							AE.h("Issuing bank unavailable.");
							break;
						case 208:
							AE.h("Inactive card or card not authorized for card-not-present transactions.");
							break;
						case 209:
							AE.h("American Express Card Identification Digits (CID) did not match.");
							break;
						case 210:
							AE.h("The card has reached the credit limit.");
							break;
						case 211:
							AE.h("Invalid card verification number.");
							break;
						case 221:
							AE.h("The customer matched an entry on the processor's negative file.");
							break;
						case 230:
							AE.h("The authorization request was approved by the issuing bank but declined by CyberSource because it did not pass the card verification (CV) check.");
							break;
						case 231:
							AE.h("Invalid account number.");
							break;
						case 232:
							AE.h("The card type is not accepted by the payment processor.");
							break;
						case 233:
							AE.h("General decline by the processor.");
							break;
						case 234:
							AE.h("There is a problem with your CyberSource merchant configuration.");
							break;
						case 235:
							AE.h("The requested amount exceeds the originally authorized amount. Occurs, for example, if you try to capture an amount larger than the original authorization amount.");
							break;
						case 236:
							AE.h("Processor failure.");
							break;
						case 237:
							AE.h("The authorization has already been reversed.");
							break;
						case 238:
							AE.h("The authorization has already been captured.");
							break;
						case 239:
							AE.h("The requested transaction amount must match the previous transaction amount.");
							break;
						case 240:
							AE.h("The card type sent is invalid or does not correlate with the credit card number.");
							break;
						case 241:
							AE.h("The request ID is invalid.");
							break;
						case 242:
							AE.h("You requested a capture, but there is no corresponding, unused authorization record. Occurs if there was not a previously successful authorization request or if the previously successful authorization has already been used by another capture request.");
							break;
						case 243:
							AE.h("The transaction has already been settled or reversed.");
							break;
						case 246:
							AE.h("The capture or credit is not voidable because the capture or credit information has already been submitted to your processor. Or, you requested a void for a type of transaction that cannot be voided.");
							break;
						case 247:
							AE.h("You requested a credit for a capture that was previously voided.");
							break;
						case 250:
							AE.h("Error - The request was received, but there was a timeout at the payment processor.");
							break;
						default:
							AE.h("Unknown Reason Code.");
							break;
				}
			}
			// The text replaces the response text set through response.SetText; nothing is
			// returned to the caller but 0.
			response.SetText(AE.K());
			return 0;
		}
		/// <summary>
		/// Builds an XML Request document with Authentication, Transaction and TxnDetails sections,
		/// submits it, and loads the reply through AddSeparatedField. AC is never changed, so the
		/// result is always 0. Several locals declared here are never read.
		/// </summary>
		protected internal int BuildCyberSourceXmlRequest()
		{
			int AC = 0;
			TextBuffer AE = null;
			TextBuffer AG = null;
			TextBuffer AJ = null;
			TextBuffer AM = null;
			int AU = 0;
			StringList CB = null;
			StringList CE = null;
			int cg = 0;
			int cj = 0;

			// Rejects the request before any XML is built when the N value of field 40 falls
			// outside 6 to 30 inclusive; both 5 and 31 fail with code 593.
			if (!(((StringHelper)this).N(GetFieldValue(40)) >= 6 && ! (((StringHelper)this).N(GetFieldValue(40)) > 30)))
			{
				throw new GatewayException(593, "InvoiceNumber must be between 6 and 30 digits.");
			}

			AE = new TextBuffer();
			AE.h("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
			AE.h("<Request>");
			AE.h("<Authentication>");
			Encoder.E(AE, GetFieldName(0), GetFieldValue(0));
			Encoder.E(AE, GetFieldName(1), GetFieldValue(1));
			AE.h("</Authentication>");
			AE.h("<Transaction>");

			// By De Morgan this branch runs when TransactionType() is 2, 3 or 5. Those types send
			// only fields 42, 41 and 35 under HistoricTxn, with no card data. Every other type
			// takes the CardTxn branch below.
			if (!(TransactionType() != 2 && TransactionType() != 5 && TransactionType() != 3))
			{
				AE.h("<HistoricTxn>");
				Encoder.E(AE, GetFieldName(42), GetFieldValue(42));
				Encoder.E(AE, GetFieldName(41), GetFieldValue(41));
				Encoder.E(AE, GetFieldName(35), GetFieldValue(35));
				AE.h("</HistoricTxn>");
			}
			else
			{
				AE.h("<CardTxn>");
				AE.h("<Card>");
				Encoder.E(AE, GetFieldName(4), GetFieldValue(4));
				Encoder.E(AE, GetFieldName(2), FormatExpirationDate(2));
				AE.h("<Cv2Avs>");
				Encoder.E(AE, GetFieldName(16), GetFieldValue(16));
				Encoder.E(AE, GetFieldName(17), GetFieldValue(17));
				Encoder.E(AE, GetFieldName(18), GetFieldValue(18));
				Encoder.E(AE, GetFieldName(19), GetFieldValue(19));
				Encoder.E(AE, GetFieldName(21), GetFieldValue(21));
				Encoder.E(AE, GetFieldName(20), GetFieldValue(20));
				Encoder.E(AE, GetFieldName(5), GetFieldValue(5));
				// The ExtendedPolicy element is written only when Tv() has a positive N value, so
				// an empty policy adds no tag.
				if (((StringHelper)this).N(Tv()) > 0)
				{
					Encoder.E(AE, "ExtendedPolicy", Tv());
				}
				AE.h("</Cv2Avs>");
				AE.h("</Card>");
				Encoder.E(AE, GetFieldName(41), GetFieldValue(41));

				// Only type 1 with a non-empty TM() gets the final="..." attribute on the field 35
				// element. For example, TM() = "true" gives the attribute final="true". All other
				// cases write field 35 plain.
				if (TransactionType() == 1 && ((StringHelper)this).N(TM()) > 0)
				{
					AG = new TextBuffer();
					AG.P("final=\"");
					AG.h(TM());
					AG.h("\"");
					Encoder.d(AE, GetFieldName(35), GetFieldValue(35), false, AG.K());
				}
				else
				{
					Encoder.E(AE, GetFieldName(35), GetFieldValue(35));
				}

				// The Secure block is assembled in its own buffer and then written into AE as the
				// content of a single Secure element.
				AJ = new TextBuffer();
				Encoder.E(AJ, GetFieldName(45), GetFieldValue(45));
				Encoder.E(AJ, "cardholder_registered", Td());
				Encoder.E(AJ, GetFieldName(47), GetFieldValue(47));
				Encoder.E(AJ, GetFieldName(46), GetFieldValue(46));
				Encoder.E(AE, "Secure", AJ.K());

				AE.h("</CardTxn>");
			}
			AE.h("<TxnDetails>");
			// The amount element is written by hand rather than through Encoder so that a currency
			// attribute can be added. With code "GBP" and amount "10.00" it becomes <name
			// currency="GBP">10.00</name>, where name is GetFieldName(36).
			AE.h("<");
			AE.h(GetFieldName(36));

			if (((StringHelper)this).N(base.GetCurrencyCode()) > 0)
			{
				AE.h(" currency=\"");
				AE.h(base.GetCurrencyCode());
				AE.h("\"");
			}
			AE.h(">");
			AE.h(GetFieldValue(36));
			AE.h("</");
			AE.h(GetFieldName(36));
			AE.h(">");

			// Field 40 is left out only for type 5 when field 42 is non-empty. Every other
			// combination sends it.
			if (!(TransactionType() == 5 && ((StringHelper)this).N(GetFieldValue(42)) != 0))
			{
				Encoder.E(AE, GetFieldName(40), GetFieldValue(40));
			}

			AM = new TextBuffer();
			Encoder.E(AM, GetFieldName(14), GetFieldValue(14));
			Encoder.E(AM, GetFieldName(15), GetFieldValue(15));
			Encoder.E(AM, GetFieldName(23), GetFieldValue(23));
			Encoder.E(AM, GetFieldName(25), GetFieldValue(25));
			Encoder.E(AM, GetFieldName(26), GetFieldValue(26));
			Encoder.E(AM, GetFieldName(27), GetFieldValue(27));
			Encoder.E(AM, GetFieldName(31), GetFieldValue(31));
			Encoder.E(AM, GetFieldName(32), GetFieldValue(32));
			Encoder.E(AM, GetFieldName(34), GetFieldValue(34));
			// AdditionalDetails is written only when at least one of the nine fields above
			// produced output in AM (AM.o() > 0). Otherwise the whole section is omitted.
			if (AM.o() > 0)
			{
				AE.h("<AdditionalDetails>");
				Encoder.E(AE, "AAV", AM.K());
				AE.h("</AdditionalDetails>");
			}
			// Line-item detail is written when either the level 2 or the level 3 aggregate has a
			// positive N value. It is skipped only when both are empty.
			if (!(((StringHelper)this).N(GetLevel2Aggregate()) <= 0 && ((StringHelper)this).N(this.GetLevel3Aggregate()) <= 0))
			{
				CardFields.L(GetLevel2Aggregate());
				lineItems.LoadFromXml(this.GetLevel3Aggregate());
				AE.h("<LineItemDetail>");
				Encoder.E(AE, GetLevel2FieldName(1), GetLevel2FieldValue(1));
				// transactionVATstatus is always sent as "1" whenever line-item detail is present.
				Encoder.E(AE, "transactionVATstatus", "1");

				for (AU = 0; AU < CardFields.es(); AU++)
				{
					Encoder.E(AE, CardFields.a(AU), CardFields.y(AU));
				}

				CB = new StringList();
				CE = new StringList();
				// SplitSpecialFields with -1 fills CB with names and CE with values at matching
				// indexes. The loop below pairs them by that shared index.
				lineItems.SplitSpecialFields(-1, CB, CE);
				for (AU = 0; AU < CB.L(); AU++)
				{
					Encoder.E(AE, CB.G(AU), CE.G(AU));
				}

				if (lineItems.GetLineItemCount() > 0)
				{
					AE.h("<Items>");
					for (cg = 0; cg < lineItems.GetLineItemCount(); cg++)
					{
						AE.h("<Item>");
						// Each Item writes the same Pending.L() columns using the field names for
						// column cj and the values of row cg. Three items with four columns
						// therefore produce twelve elements.
						for (cj = 0; cj < Pending.L(); cj++)
						{
							Encoder.E(AE, GetLevel3FieldName(cj), GetLevel3FieldValue(cg, cj));
						}
						AE.h("</Item>");
					}
					AE.h("</Items>");
				}
				AE.h("</LineItemDetail>");
			}
			AE.h("</TxnDetails>");
			AE.h("</Transaction>");
			AE.h("</Request>");
			// The XML is handed over before submission. The reply payload is parsed only after
			// SubmitRequestWithSplit has filled the response.
			SD(AE.i());
			SubmitRequestWithSplit();
			AddSeparatedField(response.GetPayload());
			return AC;
		}
		/// <summary>
		/// Posts name/value parameters, choosing the order or maintenance page from the transaction
		/// type. It reads the XML ncresponse element and stores its attributes as name=value lines
		/// through AddTrackData.
		/// </summary>
		protected internal int SendOgoneRequest()
		{
			int AC = 0;
			TextBuffer AE = new TextBuffer();
			TextBuffer AG = new TextBuffer();
			// AG keeps the current Retries entry for this transaction type. The same slot is given
			// AG's value again just before submission, so the override below applies only while
			// the parameters are being prepared.
			AG.P(Retries.G(TransactionType()));

			// When Tq() is true, only types 1, 2, 5 and 3 get an operation code. Any other type is
			// refused with code 593.
			if (Tq())
			{
				if (TransactionType() == 1)
				{
					Retries.d(1, "REN");
				}
				else if (TransactionType() == 2)
				{
					Retries.d(2, "SAL");
				}
				else if (TransactionType() == 5)
				{
					Retries.d(5, "DEL");
				}
				else if (TransactionType() == 3)
				{
					Retries.d(3, "RFD");
				}
				else
					throw new GatewayException(593, "Method does not support BarclayKeepTransactionOpen=True");
			}

			CopyFieldsFromRequest(false);

			S("USERID", La());

			if (ItemData.o() > 0)
			{
				lineItems.LoadFromXml(ItemData.K());
				for (int i = 0; i < lineItems.GetLineItemCount(); i++)
				{
					for (int j = 0; j < Pending.L(); j++)
					{
						if (((StringHelper)this).N(GetLevel3FieldValue(i, j)) > 0)
						{
							AE.P(GetLevel3FieldName(j));
							// Line-item parameter names carry a 1-based row suffix, so column "X"
							// of the first item becomes "X1". Empty values are skipped, which
							// leaves gaps rather than blank parameters.
							AE.y(i + 1);
							S(AE.K(), GetLevel3FieldValue(i, j));
						}
					}
				}
				for (int i = 0; i < lineItems.GetSpecialFieldCount(); i++)
				{
					S(lineItems.GetSpecialFieldName(i), lineItems.GetSpecialFieldValue(i));
				}
			}

			if (((StringHelper)this).N(GetLevel2Aggregate()) > 0)
			{
				StringList CB = new StringList();
				TokenResolver CE = new TokenResolver();

				// The signature string is built from the sorted parameters, with
				// GetLevel2Aggregate() placed after every parameter entry. Parameter order
				// therefore changes the signature, and the result is sent as SHASIGN.
				SortParameters2(CB);

				for (int AU = 0; AU < CB.L(); AU++)
				{
					CE.h(CB.G(AU));
					CE.h(GetLevel2Aggregate());
				}
				CE.GetRemoteValue();
				CE.GetHeaderValue();
				CE.d();

				S("SHASIGN", ((TextBuffer)CE).K());
			}

			AE.a();
			AE.P(GetGatewayURL());
			// The page name is added only when the configured URL matches one of these Vm checks.
			// Order page: types 0, 1 and 4 without Tq(). Every other case, including any call with
			// Tq() true, goes to the maintenance page.
			if (AE.Vm("/") || AE.Vm("prod") || AE.Vm("test") || AE.Vm("orderdirect.asp") || AE.Vm("maintenancedirect.asp"))
			{
				if (!Tq() && (TransactionType() == 0 || TransactionType() == 1 || TransactionType() == 4))
				{
					AE.h("orderdirect.asp");
				}
				else
				{
					AE.h("maintenancedirect.asp");
				}
			}

			Retries.d(TransactionType(), AG.K());
			SetGatewayURL(AE.K());
			SubmitRequestOrRetry();
			// A parse failure of the payload, or of the /ogone/ncresponse node, is rethrown as
			// code 513 "Invalid XML". The original exception detail is dropped.
			XmlResponseReader CB2 = new XmlResponseReader(null, new object());
			try
			{
				CB2.cc(true);
				CB2.h(response.GetPayload());
				CB2.cg("/ogone/ncresponse");
			}
			catch (GatewayException)
			{
				throw new GatewayException(513, "Unable to parse response: Invalid XML");
			}
			AE.a();
			// Each entry of CB2 becomes one line of the form i(AU)=K(AU) followed by '\n'. Two
			// entries give two newline-terminated lines.
			for (int AU = 0; AU < CB2.G(); AU++)
			{
				AE.h(CB2.i(AU));
				AE.o('=');
				AE.h(CB2.K(AU));
				AE.o('\n');
			}
			AddTrackData(AE.K());

			return AC;
		}
		/// <summary>
		/// Reads a comma-separated reply into numbered result fields. The first value carries the
		/// status letter plus more text; the later values feed fields 3 to 7.
		/// </summary>
		protected internal int ParseDelimitedResponse()
		{
			int AC = 0;
			CopyFieldsFromRequest(false);
			TextBuffer AE = null;
			TextBuffer AG = null;
			if (IsCardPresent)
			{
				S("Swiped", "1");
			}

			FillLevel2Data(false);
			SubmitRequestOrRetry();
			AddDelimitedField(response.GetPayload(), ',', true);
			// The reply must contain at least one value, and d(0) for the first value must be at
			// least 5. Otherwise code 512 is thrown before any field is set.
			if (!(DelimitedValues.L() != 0 && DelimitedValues.d(0) >= 5))
			{
				throw new GatewayException(512, "Truncated response from Gateway.");
			}

			AE = new TextBuffer();
			AG = new TextBuffer();
			AG.P(DelimitedValues.G(0));
			// The first character maps Y to "0", N to "1" and U to "2" in field 0. Any other
			// character is stored unchanged through AppendChar.
			switch (AG.Vd(0))
			{
					case 'Y':
						OnFieldValue(0, "0");
						AE.P(DelimitedValues.G(0));
						// Only for Y, and only when Vy finds a space past position 0, field 2 is
						// set from AG after F(d-6, d). With d(0) = 12 that call is F(6, 12).
						if (AE.Vy(" ") > 0)
						{
							AG.P(DelimitedValues.G(0));
							AG.F(DelimitedValues.d(0) - 6, DelimitedValues.d(0));
							OnFieldValue(2, AG.K());
						}
						break;
					case 'N':
						OnFieldValue(0, "1");
						break;
					case 'U':
						OnFieldValue(0, "2");
						break;
					default:
						AppendChar(0, AG.Vd(0));
						break;
			}
			UpdateApprovalStatus();
			AG.P(DelimitedValues.G(0));
			// Field 1 is taken from the first value starting at index 1, after the status letter.
			// This happens for every status.
			AG.F(1, DelimitedValues.d(0));
			OnFieldValue(1, AG.K());
			// Values 1 and 2 are used only when their d exceeds 5. Each contributes the single
			// character at position d-2, to field 5 and field 4 respectively.
			if (DelimitedValues.d(1) > 5)
			{
				AG.P(DelimitedValues.G(1));
				AppendChar(5, AG.Vd(DelimitedValues.d(1) - 2));
			}
			if (DelimitedValues.d(2) > 5)
			{
				AG.P(DelimitedValues.G(2));
				AppendChar(4, AG.Vd(DelimitedValues.d(2) - 2));
			}
			OnFieldValue(6, DelimitedValues.G(3));
			OnFieldValue(3, DelimitedValues.G(4));
			AG.P(DelimitedValues.G(5));
			// For value 5, field 7 gets whatever follows the first '='. If there is no '=' past
			// position 0, field 7 is left unset.
			if (AG.Vy("=") > 0)
			{
				AG.R(AG.Vy("=") + 1);
				OnFieldValue(7, AG.K());
			}
			return AC;
		}
		/// <summary>
		/// Writes an ewaygateway XML body whose element set depends on the transaction type, picks
		/// a default URL when needed, submits, and parses the reply with AddSeparatedField.
		/// </summary>
		protected internal int BuildEwayRequest()
		{
			int AC = 0;
			TextBuffer AE = new TextBuffer();
			AE.h("<ewaygateway>");

			if (TransactionType() == 3)
			{
				// The type 3 layout needs field 42 along with the amount and field 40, and sends
				// no card number.
				Encoder.B(AE, GetFieldName(0), GetFieldValue(0), true);
				Encoder.B(AE, GetFieldName(36), GetFieldValue(36), true);
				Encoder.B(AE, GetFieldName(2), GetFieldValue(2), true);
				Encoder.B(AE, GetFieldName(3), GetFieldValue(3), true);
				Encoder.B(AE, GetFieldName(42), GetFieldValue(42), true);
				Encoder.B(AE, "ewayOption1", base.FindRequestValue("ewayOption1"), true);
				Encoder.B(AE, "ewayOption2", base.FindRequestValue("ewayOption2"), true);
				Encoder.B(AE, "ewayOption3", base.FindRequestValue("ewayOption3"), true);
				Encoder.B(AE, GetFieldName(1), GetFieldValue(1), true);
				Encoder.B(AE, GetFieldName(40), GetFieldValue(40), true);
			}
			else
			{
				if (TransactionType() == 2)
				{
					Encoder.B(AE, GetFieldName(0), GetFieldValue(0), true);
					Encoder.B(AE, GetFieldName(36), GetFieldValue(36), true);
					// Types 2 and 5 write ewayAuthTrxnNumber directly from T() without going
					// through Encoder, so T() must already be valid element content.
					AE.h("<ewayAuthTrxnNumber>");
					AE.h(T());
					AE.h("</ewayAuthTrxnNumber>");
					Encoder.E(AE, GetFieldName(2), GetFieldValue(2));
					Encoder.E(AE, GetFieldName(3), GetFieldValue(3));
					Encoder.B(AE, "ewayOption1", base.FindRequestValue("ewayOption1"), true);
					Encoder.B(AE, "ewayOption2", base.FindRequestValue("ewayOption2"), true);
					Encoder.B(AE, "ewayOption3", base.FindRequestValue("ewayOption3"), true);
				}
				else if (TransactionType() == 5)
				{
					Encoder.B(AE, GetFieldName(0), GetFieldValue(0), true);
					AE.h("<ewayAuthTrxnNumber>");
					AE.h(T());
					AE.h("</ewayAuthTrxnNumber>");
					Encoder.B(AE, GetFieldName(36), GetFieldValue(36), true);
					Encoder.B(AE, "ewayOption1", base.FindRequestValue("ewayOption1"), true);
					Encoder.B(AE, "ewayOption2", base.FindRequestValue("ewayOption2"), true);
					Encoder.B(AE, "ewayOption3", base.FindRequestValue("ewayOption3"), true);
				}
				else
				{
					Encoder.B(AE, GetFieldName(0), GetFieldValue(0), true);
					Encoder.B(AE, GetFieldName(36), GetFieldValue(36), true);
					Encoder.B(AE, GetFieldName(14), GetFieldValue(14), true);
					Encoder.B(AE, GetFieldName(15), GetFieldValue(15), true);
					Encoder.B(AE, GetFieldName(22), GetFieldValue(22), true);
					Encoder.B(AE, GetFieldName(16), GetFieldValue(16), true);
					Encoder.B(AE, GetFieldName(20), GetFieldValue(20), true);
					Encoder.B(AE, GetFieldName(40), GetFieldValue(40), true);
					Encoder.B(AE, GetFieldName(39), GetFieldValue(39), true);
					Encoder.B(AE, GetFieldName(7), GetFieldValue(7), true);
					Encoder.B(AE, GetFieldName(4), GetFieldValue(4), true);
					Encoder.B(AE, GetFieldName(2), GetFieldValue(2), true);
					Encoder.B(AE, GetFieldName(3), GetFieldValue(3), true);
					Encoder.B(AE, GetFieldName(38), GetFieldValue(38), true);
					Encoder.B(AE, "ewayOption1", base.FindRequestValue("ewayOption1"), true);
					Encoder.B(AE, "ewayOption2", base.FindRequestValue("ewayOption2"), true);
					Encoder.B(AE, "ewayOption3", base.FindRequestValue("ewayOption3"), true);
					Encoder.E(AE, GetFieldName(5), GetFieldValue(5));
				}
			}
			AE.h("</ewaygateway>");
			// The content type is set before submission and applies to the XML body built above.
			Su("application/url-encoded");

			// The URL is composed only when o(...) over the configured URL and Options.K() returns
			// 0. Otherwise the configured URL is used as is.
			if (o(GetGatewayURL(), Options.K()) == 0)
			{
				TextBuffer AG = new TextBuffer();
				AG.P("https://www.eway.com.au/gateway");
				// The "_cvn" suffix is added only for types other than 3, 2 and 5 that have field
				// 5 set. A type 1 request with field 5 set, outside test mode, therefore ends with
				// gateway_cvn/xmlauth.asp.
				if (TransactionType() != 3 && TransactionType() != 2 && TransactionType() != 5 && ((StringHelper)this).N(GetFieldValue(5)) > 0)
					AG.h("_cvn");

				// Test mode takes priority over every type, so any test request goes to the test
				// page, with "_cvn" kept if it was added above.
				if (this.GetTestMode())
					AG.h("/xmltest/TestPage.asp");
				else if (TransactionType() == 3)
					AG.h("/xmlpaymentrefund.asp");
				else if (TransactionType() == 1)
					AG.h("/xmlauth.asp");
				else if (TransactionType() == 2)
					AG.h("/xmlauthcomplete.asp");
				else if (TransactionType() == 5)
					AG.h("/xmlauthvoid.asp");
				else
					AG.h("/xmlpayment.asp");

				SetGatewayURL(AG.K());
			}
			SD(AE.i());
			SubmitRequestWithSplit();
			AddSeparatedField(response.GetPayload());
			return AC;
		}
		/// <summary>
		/// Calls one ExPay method (initPayment, getMethods or getStatus) with a timestamp and an
		/// HMAC hash. It then checks the reply's hash against one recomputed from the JSON response
		/// body.
		/// </summary>
		protected internal int BuildExPayRequest()
		{
			int AC = 0;
			TextBuffer AE = null;
			OutputWriter AG = null;
			TextBuffer AJ = null;
			int am = 0;
			FormDataPart AU = null;
			TextBuffer cb = null;

			// GetLevel2Aggregate() is the HMAC key used by ComputeHmacSha1, so an empty value is
			// refused before anything is sent.
			if (((StringHelper)this).N(GetLevel2Aggregate()) == 0)
			{
				throw new GatewayException(593, "You must set a HashSecret when using the ExPay gateway.");
			}

			AE = new TextBuffer();
			GatewayTransaction2.AppendUnixTime(AE);
			AG = new OutputWriter();
			AG.G(GetGatewayURL());
			// A "/" is added only when the URL check fails, so the method name is never joined
			// without a separator.
			if (!(AG.i("/")))
				AG.G("/");

			AJ = new TextBuffer();

			if (TransactionType() == 1)
			{
				if (((StringHelper)this).N(TF()) == 0)
				{
					throw new GatewayException(593, "You must set an ExPayServiceId when performing an InitPayment request for the ExPay gateway.");
				}
				if (((StringHelper)this).N(GetFieldValue(36)) == 0)
				{
					throw new GatewayException(593, "You must set a TransactionId when performing an InitPayment request for the ExPay gateway.");
				}
				AG.G("initPayment");
				AJ.h("initPayment?");
				S("service_id", TF());
				S(GetFieldName(36), GetFieldValue(36));
				S(GetFieldName(38), GetFieldValue(38));
				// initPayment also forwards every request key/value pair through S, after
				// service_id and fields 36 and 38.
				for (am = 0; am < GetRequestKeyCount(); am++)
				{
					S(GetRequestKey(am), GetRequestValue(am));
				}
			}
			else
			{
				// When the type is not 1, Tk() chooses the method: 1 is getMethods and 2 is
				// getStatus with payment_id. Any other value throws 593.
				if (Tk() == 1)
				{
					AG.G("getMethods");
					AJ.h("getMethods?");
				}
				else if (Tk() == 2)
				{
					AG.G("getStatus");
					AJ.h("getStatus?");
					S("payment_id", Tg());
					S(GetFieldName(38), GetFieldValue(38));
				}
				else
					throw new GatewayException(593, "ExPay TransactionType not supported.");
			}

			S(GetFieldName(0), GetFieldValue(0));
			S("timestamp", AE.K());

			// The string to sign is the method name plus "?" and the parameter pairs joined by
			// "&", with every '@' replaced by "%40". Two parameters give "getMethods?a=1&b=x%40y".
			// The hash parameter is added after this loop, so it is not part of the signed text.
			for (am = 0; am < base.T(); am++)
			{
				AU = q(am);
				AJ.h(AU.J());
				AJ.h("=");
				cb = new TextBuffer();
				cb.VU(AU.GetFieldName());
				while (cb.Vb('@') >= 0)
				{
					cb.E("@", "%40");
				}
				AJ.h(cb.K());
				if (am < (base.T() - 1))
				{
					AJ.h("&");
				}
			}

			ComputeHmacSha1(AJ.K(), ScratchBuffer);
			S("hash", ScratchBuffer.K());

			SetGatewayURL(AG.K());
			SubmitRequestOrRetry();
			AddJsonField(response.GetPayload());
			// The response check runs only when /json/response exists. A reply without that node
			// is accepted without hash verification.
			if (JsonDocument.L("/json/response"))
			{
				try
				{
					AJ.a();
					JsonDocument.aX("/json/response");
					AJ.P(JsonDocument.If());
					// Only the text from the first '{' onward is hashed and compared with
					// /json/hash.
					AJ.R(AJ.Vb('{'));
					ComputeHmacSha1(AJ.K(), ScratchBuffer);
					if (o(GetPropertySafe("/json/hash"), ScratchBuffer.K()) != 0)
						throw new GatewayException(593, "Hash in the response did not match the calculated hash value.");
				}
				catch (GatewayException)
				{
					throw new GatewayException(593, "Hash in the response did not match the calculated hash value.");
				}
			}

			return AC;
		}
		/// <summary>
		/// Computes an HMAC-SHA1 of AC using GetLevel2Aggregate() as the key and writes the result
		/// into the caller's buffer AE. BuildExPayRequest passes ScratchBuffer and reads it right
		/// after each call. Always returns 0.
		/// </summary>
		private int ComputeHmacSha1(string AC, TextBuffer AE)
		{
			int AG = 0;

			TokenResolver AJ = new TokenResolver();
			byte[] AM = ByteTransform.aP(GetLevel2Aggregate());
			byte[] AU = ByteTransform.aP(AC);
			
			try
			{
				AJ.a(PaymentGateway.CryptoUtil.m("hmacsha1", AM, AU));
			}
			catch (Exception)
			{
				throw new GatewayException(602, "Cryptographic packages not available, unable to compute HMAC");
			}
			AE.a();
			AJ.GetHeaderValue();
			AJ.q();
			AE.P(((TextBuffer)AJ).K());

			return AG;
		}
		/// <summary>
		/// Builds an AuthorizeRequest for most types or a TransactionModificationRequest for types
		/// 2, 3 and 5. It signs authorizations, chooses the service page, and checks the signature
		/// returned for authorizations.
		/// </summary>
		protected internal int BuildFirstAtlanticRequest()
		{
			int AC = 0;
			TextBuffer AE = new TextBuffer();
			TextBuffer AG = new TextBuffer();
			TokenResolver AJ = new TokenResolver();
			OutputWriter AM = new OutputWriter();
			// AM holds field 36 after Encoder.F with width 12. Every use below, in both the XML
			// and the signature, reads AM rather than the raw field.
			Encoder.F(AM, GetFieldValue(36), 12);

			if (TransactionType() == 2 || TransactionType() == 3 || TransactionType() == 5)
			{
				AE.h("<TransactionModificationRequest xmlns=\"http://schemas.firstatlanticcommerce.com/gateway/data\">");
				Encoder.E(AE, "ModificationType", GetFieldValue(35));
				Encoder.E(AE, "AcquirerId", base.FindRequestValue("AcquirerId"));
				Encoder.E(AE, GetFieldName(1), GetFieldValue(1));
				Encoder.E(AE, GetFieldName(0), GetFieldValue(0));
				Encoder.E(AE, GetFieldName(40), GetFieldValue(40));
				Encoder.E(AE, GetFieldName(36), AM.K());
				// CurrencyExponent falls back to "2" when GetTransactionAmount() has an N value of
				// 0. Otherwise that value is sent.
				Encoder.E(AE, "CurrencyExponent", ((StringHelper)this).N(GetTransactionAmount()) == 0 ? "2" : GetTransactionAmount());
				AE.h("</TransactionModificationRequest>");
			}
			else
			{
				AE.h("<AuthorizeRequest xmlns=\"http://schemas.firstatlanticcommerce.com/gateway/data\">");
				AE.h("<TransactionDetails>");
				Encoder.E(AE, "AcquirerId", base.FindRequestValue("AcquirerId"));
				Encoder.E(AE, GetFieldName(0), GetFieldValue(0));
				Encoder.E(AE, GetFieldName(40), GetFieldValue(40));
				int AU = 0;
				// TransactionCode is built as a sum. Type 7 is exactly 2. Otherwise it is 8 for
				// type 0, plus 1 when field 16 or 20 is set, plus 4 when field 47 and qd() are
				// both set. Type 0 with all of these gives 13; type 1 with none gives 0.
				if (TransactionType() == 7)
					AU += 2;
				else
				{
					if (TransactionType() == 0)
						AU += 8;
					if (((StringHelper)this).N(GetFieldValue(16)) > 0 || ((StringHelper)this).N(GetFieldValue(20)) > 0) AU += 1;
					if (((StringHelper)this).N(GetFieldValue(47)) > 0 && ((StringHelper)this).N(qd()) > 0) AU += 4;
				}

				Encoder.a(AE, "TransactionCode", AU);
				Encoder.E(AE, GetFieldName(36), AM.K());
				Encoder.E(AE, GetFieldName(37), GetFieldValue(37));
				Encoder.E(AE, "CurrencyExponent", ((StringHelper)this).N(GetTransactionAmount()) == 0 ? "2" : GetTransactionAmount());
				((TextBuffer)AJ).a();
				// The request signature covers fields 1 and 0, AcquirerId, field 40, AM and field
				// 37, in that order. Changing the order or any value changes the Signature
				// element.
				AJ.h(GetFieldValue(1));
				AJ.h(GetFieldValue(0));
				AJ.h(base.FindRequestValue("AcquirerId"));
				AJ.h(GetFieldValue(40));
				AJ.h(AM.K());
				AJ.h(GetFieldValue(37));
				AJ.GetRemoteValue();
				AJ.BuildKeyBlock();
				Encoder.E(AE, "SignatureMethod", "SHA1");
				Encoder.E(AE, "Signature", ((TextBuffer)AJ).K());
				AE.h("</TransactionDetails>");
				AE.h("<CardDetails>");
				Encoder.E(AE, GetFieldName(4), GetFieldValue(4));
				Encoder.E(AE, GetFieldName(2), FormatExpirationDate(2));
				Encoder.E(AE, GetFieldName(5), GetFieldValue(5));
				Encoder.E(AE, "IssueNumber", LL());
				// DateStart is LT() immediately followed by LS(), with no separator.
				AG.P(LT());
				AG.h(LS());
				Encoder.E(AE, "DateStart", AG.K());
				AE.h("</CardDetails>");
				AE.h("<BillingDetails>");
				Encoder.E(AE, GetFieldName(16), GetFieldValue(16));
				Encoder.E(AE, GetFieldName(17), GetFieldValue(17));
				Encoder.E(AE, GetFieldName(20), GetFieldValue(20));
				Encoder.E(AE, GetFieldName(14), GetFieldValue(14));
				Encoder.E(AE, GetFieldName(15), GetFieldValue(15));
				Encoder.E(AE, GetFieldName(18), GetFieldValue(18));
				Encoder.E(AE, GetFieldName(19), GetFieldValue(19));
				Encoder.E(AE, GetFieldName(21), GetFieldValue(21));
				Encoder.E(AE, GetFieldName(22), GetFieldValue(22));
				Encoder.E(AE, GetFieldName(23), GetFieldValue(23));
				AE.h("</BillingDetails>");
				// ThreeDSecureDetails uses the same condition as the +4 bit of TransactionCode, so
				// the code and the section always agree.
				if (((StringHelper)this).N(GetFieldValue(47)) > 0 && ((StringHelper)this).N(qd()) > 0)
				{
					AE.h("<ThreeDSecureDetails>");
					Encoder.E(AE, GetFieldName(47), GetFieldValue(47));
					Encoder.E(AE, "AuthenticationResult", qd());
					Encoder.E(AE, GetFieldName(46), GetFieldValue(46));
					Encoder.E(AE, GetFieldName(45), GetFieldValue(45));
					AE.h("</ThreeDSecureDetails>");
				}
				AE.h("</AuthorizeRequest>");
			}
			AG.P(GetGatewayURL());
			// The service page is added only when the URL matches PGServiceXML, with or without a
			// trailing slash. A "/" is inserted first when it is missing.
			if (AG.Vm("PGServiceXML") || AG.Vm("PGServiceXML/"))
			{
				if (!AG.Vm("/"))
					AG.h("/");
				if (TransactionType() == 2 || TransactionType() == 3 || TransactionType() == 5)
					AG.h("TransactionModification");
				else
					AG.h("Authorize");
				SetGatewayURL(AG.K());
			}
			Su("application/xml");
			SD(AE.i());
			SubmitRequestWithSplit();
			if (TransactionType() == 2 || TransactionType() == 3 || TransactionType() == 5)
			{
				ParseXmlResponse(Errors, response.GetPayload(), "/TransactionModificationResponse/");
			}
			else
			{
				ParseXmlResponse(Errors, response.GetPayload(), "/AuthorizeResponse/CreditCardTransactionResults/");
				response.SetInvoiceNumber(GetProperty("/AuthorizeResponse/OrderNumber"));
				((TextBuffer)AJ).a();
				AJ.h(GetFieldValue(1));
				AJ.h(GetProperty("/AuthorizeResponse/MerchantId"));
				AJ.h(GetProperty("/AuthorizeResponse/AcquirerId"));
				AJ.h(response.GetInvoiceNumber());
				AJ.GetRemoteValue();
				AJ.BuildKeyBlock();
				TextBuffer CB = new TextBuffer();
				CB.P(GetProperty("/AuthorizeResponse/Signature"));
				// A missing Signature, or one that does not pass Vh against the recomputed value,
				// throws 593. In that case UpdateApprovalStatus is never reached for an
				// authorization.
				if (CB.o() == 0 || !(CB.Vh(((TextBuffer)AJ).K())))
					throw new GatewayException(593, "Invalid Signature value returned from the server.");
			}

			// Modification replies skip the signature check and go straight to the approval status
			// update.
			UpdateApprovalStatus();
			return AC;
		}
	}
}
