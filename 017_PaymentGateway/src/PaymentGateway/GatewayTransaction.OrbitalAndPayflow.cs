/*
 * Builds and submits gateway requests in several wire formats: an XML document with MIME-style
 * header lines, a URL whose path depends on the transaction type, an HTML result page scanned for
 * fields, a name-value body and a form-style body. Each method chooses fields by TransactionType()
 * and writes them into a TextBuffer or through S. Before one of the submit methods runs, header
 * text, a content-type string or the body is passed to Ac, Su and SD. Afterwards
 * response.GetPayload() goes to AddSeparatedField, AddTrackData or an HTML scan. SendXmlRequest
 * calls AddCardPresentIndicator, AddLevel3Data and AddMitFields to write sections that several of
 * its transaction elements share. All methods read and update instance state such as cardInfo,
 * lineItems, CardFields and response.
 */
using System;
using System.Text;

namespace PaymentGateway {
	internal partial class GatewayTransaction : GatewayConfigurator {

		/// <summary>
		/// Writes one &lt;Request&gt; element whose single child depends on TransactionType(). Type
		/// 2 gives MarkForCapture and type 5 gives Reversal. Type 3 gives a short NewOrder, and
		/// every other type gives a full NewOrder with card, address and authentication fields.
		/// After submission the payload and selected response properties are processed, and the
		/// method returns 0 on every path that does not throw.
		/// </summary>
		protected internal int SendXmlRequest() {
			int retVal = 0;
			base.Encoder.R(base.GetEscapeXml());

			TextBuffer xml = new TextBuffer();
			TextBuffer data;
			// When N of the terminal id is 0, "001" is stored first, so the TerminalID element in
			// every branch below reads the default rather than the original value.
			bool tbool = !(((StringHelper)this).N(this.GetTerminalId()) == 0);
			if (!tbool) SetTerminalId("001");
			xml.h("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			xml.h("<Request>");

			tbool = !(TransactionType() == 2);
			if (!tbool) {
				xml.h("<MarkForCapture>");
				base.Encoder.B(xml, "OrbitalConnectionUsername", this.ConnectionUsername.K(), false);
				base.Encoder.B(xml, "OrbitalConnectionPassword", this.ConnectionPassword.K(), false);
				base.Encoder.B(xml, GetFieldName(40), GetFieldValue(40), true);
				base.Encoder.B(xml, GetFieldName(36), GetFieldValue(36), false);
				AddCardPresentIndicator(xml);
				base.Encoder.B(xml, GetFieldName(1), GetFieldValue(1), true);
				base.Encoder.B(xml, GetFieldName(0), GetFieldValue(0), true);
				base.Encoder.B(xml, "TerminalID", this.GetTerminalId(), true);
				base.Encoder.B(xml, GetFieldName(42), GetFieldValue(42), true);
				AddLevel3Data(xml);

				xml.h("</MarkForCapture>");
			} else {

				tbool = !(TransactionType() == 5);
				if (!tbool) {
					xml.h("<Reversal>");
					base.Encoder.B(xml, "OrbitalConnectionUsername", this.ConnectionUsername.K(), false);
					base.Encoder.B(xml, "OrbitalConnectionPassword", this.ConnectionPassword.K(), false);
					base.Encoder.B(xml, GetFieldName(42), GetFieldValue(42), true);
					base.Encoder.B(xml, "TxRefIdx", IF(), false);
					base.Encoder.B(xml, "AdjustedAmt", Iz(), false);
					base.Encoder.B(xml, GetFieldName(40), GetFieldValue(40), false);
					base.Encoder.B(xml, GetFieldName(1), GetFieldValue(1), true);
					base.Encoder.B(xml, GetFieldName(0), GetFieldValue(0), true);
					base.Encoder.B(xml, "TerminalID", this.GetTerminalId(), true);
					// OnlineReversalInd receives "Y" when Iy() is true and "" otherwise.
					base.Encoder.B(xml, "OnlineReversalInd", Iy() ? "Y" : "", false);
					xml.h("</Reversal>");
				} else {
					tbool = !(TransactionType() == 3);
					if (!tbool) {
						xml.h("<NewOrder>");
						base.Encoder.B(xml, "OrbitalConnectionUsername", this.ConnectionUsername.K(), false);
						base.Encoder.B(xml, "OrbitalConnectionPassword", this.ConnectionPassword.K(), false);
						base.Encoder.E(xml, "IndustryType", base.FindRequestValue("IndustryType"));
						base.Encoder.E(xml, GetFieldName(35), GetFieldValue(35));
						base.Encoder.B(xml, GetFieldName(1), GetFieldValue(1), true);
						base.Encoder.B(xml, GetFieldName(0), GetFieldValue(0), true);
						base.Encoder.B(xml, "TerminalID", this.GetTerminalId(), true);
						// In this branch the names of fields 4 and 2 are written with "" values
						// instead of their stored values, unlike the full NewOrder branch.
						base.Encoder.B(xml, GetFieldName(4), "", true);
						base.Encoder.B(xml, GetFieldName(2), "", true);
						base.Encoder.B(xml, "CurrencyCode", base.GetCurrencyCode(), true);
						base.Encoder.B(xml, "CurrencyExponent", base.GetCurrencyExponent(), true);
						base.Encoder.E(xml, "CustomerIpAddress", this.GetPayerIp());
						base.Encoder.B(xml, "CustomerProfileFromOrderInd", IM(), true);
						base.Encoder.E(xml, GetFieldName(13), GetFieldValue(13));
						base.Encoder.E(xml, "CustomerProfileOrderOverrideInd", Ik());
						base.Encoder.B(xml, GetFieldName(40), GetFieldValue(40), true);
						base.Encoder.B(xml, GetFieldName(36), GetFieldValue(36), true);
						base.Encoder.E(xml, GetFieldName(39), GetFieldValue(39));
						AddCardPresentIndicator(xml);
						base.Encoder.B(xml, GetFieldName(42), GetFieldValue(42), true);
						AddLevel3Data(xml);
						// Field 43 is written only for cardInfo.m() values 1, 7, 2, 3 or 4, and
						// the full NewOrder branch repeats the same test; any other value omits
						// it.
						tbool = (cardInfo.m() == 1 || cardInfo.m() == 7 || cardInfo.m() == 2 ||
							cardInfo.m() == 3 || cardInfo.m() == 4);
						if (tbool) {
							base.Encoder.E(xml, GetFieldName(43), GetFieldValue(43));
						}
						AddMitFields(xml);
						xml.h("</NewOrder>");
					} else {
						xml.h("<NewOrder>");
						base.Encoder.B(xml, "OrbitalConnectionUsername", this.ConnectionUsername.K(), false);
						base.Encoder.B(xml, "OrbitalConnectionPassword", this.ConnectionPassword.K(), false);
						base.Encoder.E(xml, "IndustryType", base.FindRequestValue("IndustryType"));
						base.Encoder.E(xml, GetFieldName(35), GetFieldValue(35));
						base.Encoder.B(xml, GetFieldName(1), GetFieldValue(1), true);
						base.Encoder.B(xml, GetFieldName(0), GetFieldValue(0), true);
						base.Encoder.B(xml, "TerminalID", this.GetTerminalId(), true);
						base.Encoder.E(xml, GetFieldName(4), GetFieldValue(4));
						// Field 2 uses FormatExpirationDate(2) with three outcomes. When N of it
						// is 0, the element is written with "". When o compares it to "0100" and
						// returns 0, nothing is written. Otherwise the formatted value is written.
						tbool = !(((StringHelper)this).N(FormatExpirationDate(2)) == 0);
						if (!tbool) {
							base.Encoder.E(xml, GetFieldName(2), "");
						} else {
							tbool = this.o(FormatExpirationDate(2), "0100") == 0;
							if (!tbool) {
								base.Encoder.E(xml, GetFieldName(2), FormatExpirationDate(2));
							}
						}
						base.Encoder.E(xml, "CurrencyCode", base.GetCurrencyCode());
						base.Encoder.E(xml, "CurrencyExponent", base.GetCurrencyExponent());
						// Field 6 is included only when cardInfo.m() is 1 or 4.
						tbool = (cardInfo.m() == 1 || cardInfo.m() == 4);
						if (tbool) {
							base.Encoder.E(xml, GetFieldName(6), GetFieldValue(6));
						}
						base.Encoder.E(xml, GetFieldName(5), GetFieldValue(5));
						base.Encoder.E(xml, GetFieldName(20), GetFieldValue(20));
						base.Encoder.E(xml, GetFieldName(16), GetFieldValue(16));
						base.Encoder.E(xml, GetFieldName(17), GetFieldValue(17));
						base.Encoder.E(xml, GetFieldName(18), GetFieldValue(18));
						base.Encoder.E(xml, GetFieldName(19), GetFieldValue(19));
						base.Encoder.E(xml, GetFieldName(23), GetFieldValue(23));
						base.Encoder.E(xml, GetFieldName(7), GetFieldValue(7));
						base.Encoder.E(xml, GetFieldName(21), GetFieldValue(21));
						base.Encoder.E(xml, "CustomerIpAddress", this.GetPayerIp());
						base.Encoder.E(xml, GetFieldName(31), GetFieldValue(31));
						base.Encoder.E(xml, GetFieldName(27), GetFieldValue(27));
						base.Encoder.E(xml, GetFieldName(28), GetFieldValue(28));
						base.Encoder.E(xml, GetFieldName(29), GetFieldValue(29));
						base.Encoder.E(xml, GetFieldName(30), GetFieldValue(30));
						base.Encoder.E(xml, GetFieldName(34), GetFieldValue(34));
						base.Encoder.E(xml, GetFieldName(25), GetFieldValue(25));
						base.Encoder.E(xml, GetFieldName(32), GetFieldValue(32));
						base.Encoder.E(xml, "CustomerProfileFromOrderInd", IM());
						// Iv() takes priority for field 13 whenever N(Iv()) > 0; otherwise the
						// stored field 13 value is used.
						base.Encoder.E(xml, GetFieldName(13), ((StringHelper)this).N(Iv()) > 0 ? Iv() : GetFieldValue(13));
						base.Encoder.E(xml, "CustomerProfileOrderOverrideInd", Ik());
						base.Encoder.E(xml, GetFieldName(47), GetFieldValue(47));
						// The value of field 45 goes under exactly one of three names. When m() is
						// 2 it is sent as AAV. When m() is 3 and N(Ig()) > 0 it is sent as AEVV.
						// In every other case it is sent under field 45's own name, so these three
						// tests must stay consistent.
						tbool = (cardInfo.m() == 2 || (cardInfo.m() == 3 && ((StringHelper)this).N(Ig()) > 0));
						if (!tbool) {
							base.Encoder.E(xml, GetFieldName(45), GetFieldValue(45));
						}
						base.Encoder.E(xml, GetFieldName(46), GetFieldValue(46));
						base.Encoder.E(xml, GetFieldName(41), GetFieldValue(41));
						base.Encoder.B(xml, GetFieldName(40), GetFieldValue(40), true);
						base.Encoder.E(xml, GetFieldName(36), GetFieldValue(36));
						base.Encoder.E(xml, GetFieldName(39), GetFieldValue(39));
						AddCardPresentIndicator(xml);
						tbool = !(cardInfo.m() == 2);
						if (!tbool) {
							base.Encoder.E(xml, "AAV", GetFieldValue(45));
						}
						AddLevel3Data(xml);
						tbool = (cardInfo.m() == 1 || cardInfo.m() == 7 || cardInfo.m() == 2 ||
							cardInfo.m() == 3 || cardInfo.m() == 4);
						if (tbool) {
							base.Encoder.E(xml, GetFieldName(43), GetFieldValue(43));
						}
						base.Encoder.E(xml, "DPANInd", Ig());
						tbool = (cardInfo.m() == 3 && ((StringHelper)this).N(Ig()) > 0);
						if (tbool) {
							base.Encoder.E(xml, "AEVV", GetFieldValue(45));
						}
						base.Encoder.E(xml, "DigitalTokenCryptogram", Ij());
						AddMitFields(xml);
						xml.h("</NewOrder>");
					}
				}
			}
			xml.h("</Request>");

			// The header block is built apart from the XML body. The Interface-Version line gets
			// no trailing "\r\n" unless LP() follows it on a new line.
			data = new TextBuffer();
			data.h("Content-Transfer-Encoding: text\r\n");
			data.h("MIME-Version: 1.0\r\n");
			data.h("Request-Number: 1\r\n");
			data.h("Document-Type: Request\r\n");
			// Trace-Number and Merchant-ID are added as a pair, and only when N of field 38 > 0.
			tbool = (((StringHelper)this).N(GetFieldValue(38)) > 0);
			if (tbool) {
				data.h("Trace-Number: ");
				data.h(GetFieldValue(38));
				data.h("\r\n");
				data.h("Merchant-ID: ");
				data.h(GetFieldValue(0));
				data.h("\r\n");
			}
			data.h("Interface-Version: IBiz E-Payment Integrator V6");
			tbool = (((StringHelper)this).N(LP()) > 0);
			if (tbool) {
				data.h("\r\n");
				data.h(LP());
			}

			Ac(data.K());
			Su("application/PTI77");
			// The finished XML text goes through ByteTransform.ad before being passed to SD.
			SD(ByteTransform.ad(xml.K()));
			try {
				SubmitRequestWithSplit();
			} catch(GatewayException e) {
				tbool = (((StringHelper)this).N(response.GetPayload()) > 0);
				if (tbool) AddSeparatedField(response.GetPayload());
				throw e;
			}

			AddSeparatedField(response.GetPayload());

			// TxRefIdx is read from the first child of Response. CustomerRefNum is read the same
			// way only when N(IM()) > 0, which is the same IM() value sent as
			// CustomerProfileFromOrderInd.
			qZ(GetPropertySafe("/Response/[1]/TxRefIdx"));

			tbool = (((StringHelper)this).N(IM()) > 0);
			if (tbool) {
				qY(GetPropertySafe("/Response/[1]/CustomerRefNum"));
			}

			// For type 5 the response code and text are replaced by the error code and text.
			// Approval is set only when o compares the code with "0" and returns 0; otherwise the
			// approval state is left as it was.
			tbool = (TransactionType() == 5);
			if (tbool) {
				response.SetCode(response.GetErrorCode());
				response.SetText(response.GetErrorText());
				tbool = (this.o(response.GetCode(), "0") == 0);
				if (tbool) response.SetApproved(true);
			}

			return retVal;
		}

		/// <summary>
		/// Works only when RequestFields.o() &gt; 0. CardFields.L receives GetLevel2Aggregate(),
		/// and CardFields.N() is mapped to an indicator: 1 gives "2", 2 gives "1", and any other
		/// value gives "0". The indicator is written under level-2 name 2, followed by level-2
		/// field 1. It always returns 0.
		/// </summary>
		protected internal int AddCardPresentIndicator(TextBuffer xml) {
			int retVal = 0;
			bool tbool = RequestFields.o() > 0;
			if (tbool) {
				CardFields.L(GetLevel2Aggregate());
				TextBuffer indicator = new TextBuffer();
				switch(CardFields.N()) {
					case 1: indicator.P("2"); break;
					case 2: indicator.P("1"); break;
					default: indicator.P("0"); break;
				}
				base.Encoder.E(xml, GetLevel2FieldName(2), indicator.K());
				base.Encoder.E(xml, GetLevel2FieldName(1), GetLevel2FieldValue(1));
			}

			return retVal;
		}

		/// <summary>
		/// Writes the three MIT elements in a fixed order. The stored-credential flag is
		/// GetUseCardOnFile() passed through FormatLevel2TrueFalse. It always returns 0.
		/// </summary>
		protected internal int AddMitFields(TextBuffer xml) {
			int retVal = 0;
			base.Encoder.B(xml, "MITMsgType", GetMitType(), false);
			base.Encoder.B(xml, "MITStoredCredentialInd", FormatLevel2TrueFalse(GetUseCardOnFile()), false);
			base.Encoder.B(xml, "MITSubmittedTransactionID", this.GetMitPriorTransId(), true);
			return retVal;
		}

		/// <summary>
		/// Has two independent sections. The level-2 section runs when RequestFields.o() &gt; 0,
		/// and the level-3 section runs when ItemData.o() &gt; 0. Either, both or neither may be
		/// written. Because AddCardPresentIndicator also loads CardFields from
		/// GetLevel2Aggregate(), both methods see the same level-2 data.
		/// </summary>
		protected internal int AddLevel3Data(TextBuffer xml) {
			int retVal = 0; int i; StringList tn; StringList to; int j; TextBuffer val; int n;
			bool tbool = RequestFields.o() > 0;
			if (tbool) {
				CardFields.L(GetLevel2Aggregate());
				base.Encoder.E(xml, GetLevel2FieldName(0), GetLevel2FieldValue(0));
				base.Encoder.E(xml, GetLevel2FieldName(4), GetLevel2FieldValue(4));
				// Every CardFields entry is written by index between level-2 fields 4 and 6, using
				// a(i) as the name and y(i) as the value.
				for (i = 0; i < CardFields.es(); ++i) {
					base.Encoder.E(xml, CardFields.a(i), CardFields.y(i));
				}
				base.Encoder.E(xml, GetLevel2FieldName(6), GetLevel2FieldValue(6));
				base.Encoder.E(xml, GetLevel2FieldName(5), GetLevel2FieldValue(5));
			}
			tbool = ItemData.o() > 0;
			if (tbool) {
				lineItems.LoadFromXml(this.GetLevel3Aggregate());
				tn = new StringList(); to = new StringList();
				// SplitSpecialFields is called with -1 for the order-level extras before the item
				// loop, and with n for each item. tn and to are read as parallel lists indexed by
				// j.
				lineItems.SplitSpecialFields(-1, tn, to);
				for (j = 0; j < tn.L(); ++j) {
						base.Encoder.E(xml, tn.G(j), to.G(j));
				}

				tbool = (lineItems.GetLineItemCount() > 0);
				if (tbool) {
					val = new TextBuffer();
					// PC3LineItemCount holds the count as text, and PC3DtlIndex is 1-based because
					// n starts at 0. For example, three items give the indexes 1, 2 and 3. val is
					// reused for each index after val.a().
					val.y(lineItems.GetLineItemCount());
					base.Encoder.E(xml, "PC3LineItemCount", val.K());
					xml.h("<PC3LineItemArray>");
					for (n = 0; n < lineItems.GetLineItemCount(); ++n) {
						xml.h("<PC3LineItem>");
						val.a();
						val.y(n+1);
						base.Encoder.E(xml, "PC3DtlIndex", val.K());
						// The per-item level-3 fields are written in a fixed order: 3, 6, 0, 4,
						// 11, 12, 9, 7, 1, 5, 10 and 13. The item's special fields come next and
						// field 8 comes last, so reordering these calls reorders the XML.
						base.Encoder.E(xml, GetLevel3FieldName(3), GetLevel3FieldValue(n,3));
						base.Encoder.E(xml, GetLevel3FieldName(6), GetLevel3FieldValue(n,6));
						base.Encoder.E(xml, GetLevel3FieldName(0), GetLevel3FieldValue(n,0));
						base.Encoder.E(xml, GetLevel3FieldName(4), GetLevel3FieldValue(n,4));
						base.Encoder.E(xml, GetLevel3FieldName(11), GetLevel3FieldValue(n,11));
						base.Encoder.E(xml, GetLevel3FieldName(12), GetLevel3FieldValue(n,12));
						base.Encoder.E(xml, GetLevel3FieldName(9), GetLevel3FieldValue(n,9));
						base.Encoder.E(xml, GetLevel3FieldName(7), GetLevel3FieldValue(n,7));
						base.Encoder.E(xml, GetLevel3FieldName(1), GetLevel3FieldValue(n,1));
						base.Encoder.E(xml, GetLevel3FieldName(5), GetLevel3FieldValue(n,5));
						base.Encoder.E(xml, GetLevel3FieldName(10), GetLevel3FieldValue(n,10));
						base.Encoder.E(xml, GetLevel3FieldName(13), GetLevel3FieldValue(n,13));
						lineItems.SplitSpecialFields(n, tn, to);
						for (j = 0; j < tn.L(); ++j) {
							base.Encoder.E(xml, tn.G(j), to.G(j));
						}

						// Field 8 gets its item value only when o(GetMerchantPassword(), "000001")
						// returns 0; otherwise E receives "" for that name.
						base.Encoder.E(xml, GetLevel3FieldName(8), this.o(base.GetMerchantPassword(), "000001") == 0 ? GetLevel3FieldValue(n,8) : "");
						xml.h("</PC3LineItem>");
					}

					xml.h("</PC3LineItemArray>");
				}
			}
			return retVal;
		}

		/// <summary>
		/// Type 3 sets RefundAmount and type 2 sets SettleAmount from GetTransactionAmount(), and
		/// both pass "" to N, ms and sO. For other types, only when FirstAmount.o() and
		/// SecondAmount.o() are both 0, ms gets the transaction amount and sO gets "0.00". The
		/// method always returns 0.
		/// </summary>
		protected internal int BuildRequestUrl() {
			int retVal = 0;
			bool tbool = (TransactionType() == 3);
			if (tbool) {
				this.S("RefundAmount", GetTransactionAmount());
				this.N("");
				ms("");
				sO("");
			} else {
				tbool = (TransactionType() == 2);
				if (tbool) {
					this.S("SettleAmount", GetTransactionAmount());
					this.N("");
					ms("");
					sO("");
				} else {
					tbool = (FirstAmount.o() == 0 && SecondAmount.o() == 0);
					if (tbool) {
						ms(GetTransactionAmount());
						sO("0.00");
					}
				}
			}

			CopyFieldsFromRequest(false);
			this.S("SettleMerchantCode", this.HL());
			this.S("ConvenienceFee", LI());
			this.S("MerchantAmount", Hr());
			TextBuffer url;
			url = new TextBuffer();
			url.P(this.GetGatewayURL());
			// "/" is added when Vm(".com") holds. The action name is added only when Vm("/") then
			// holds. Types 3 and 5 share the reversal action, and types outside the switch add no
			// action name. For example, type 1 adds ProcessTransactionCreditCardAuthorization.
			tbool = !url.Vm(".com");
			if (!tbool) url.h("/");
			tbool = !url.Vm("/");
			if (!tbool) {
				switch (TransactionType()) {
					case 1:
						url.h("ProcessTransactionCreditCardAuthorization");
						break;
					case 0:
						url.h("ProcessTransactionCreditCard");
						break;
					case 2:
						url.h("ProcessTransactionCreditCardSettle");
						break;
					case 3:
					case 5:
						url.h("ProcessTransactionReversal");
						break;
				}
			}

			TextBuffer result = new TextBuffer();
			SetGatewayURL(url.K());
			SubmitRequestOrRetry();
			// The payload goes through Encoder.u before AddTrackData, and UpdateApprovalStatus
			// runs last so it sees the stored track data.
			result.P(response.GetPayload());
			base.Encoder.u(result);
			AddTrackData(result.K());

			this.UpdateApprovalStatus();
			return retVal;
		}

		/// <summary>
		/// Submits the request and then reads the HTML payload. If the marker comment for
		/// user-request fields is present, the form fields after it are matched against base.Errors
		/// by name. Without the marker, a fallback looks for an "Error:" text and then an
		/// order-information table. The fallback returns 0 without calling UpdateApprovalStatus.
		/// </summary>
		protected internal int ParseResponseHtml() {
			int retVal = 0;
			Ar(1);
			CopyFieldsFromRequest(false);
			FillLevel2Data(false);
			SubmitRequestOrRetry();

			HtmlFormScanner scanner = new HtmlFormScanner(((StringHelper)this).W);
			scanner.cO(false);

			TextBuffer buffer = new TextBuffer();
			buffer.P(response.GetPayload());

			int i = buffer.Vy("<!-- Fields from the user request -->");
			TextBuffer sb;
			int pos, em, te, j, tableRowStart, tableCellStart, nextStart, i2;
			bool tbool;

			// Fallback path. When "Error:" is found and a following "<br>" or, failing that,
			// "</li>" gives em > 0, the text from pos spanning em - pos goes to both fields 1 and
			// 10 and the method returns at once.
			tbool = (i == -1);
			if (tbool) {
				sb = new TextBuffer();
				pos = buffer.Vy("Error:");
				tbool = (pos >= 0);
				if (tbool) {
					em = buffer.R("<br>", pos);
					tbool = (em == -1);
					if (tbool) {
						em = buffer.R("</li>", pos);
					}
					tbool = (em > 0);
					if (tbool) {
						sb.P(buffer.Ve(pos));
						sb.VP(em - pos);
						sb.m();
						OnFieldValue(1, sb.K());
						OnFieldValue(10, sb.K());
						return 0;
					}
				}

				// Each table step runs only while te >= 0. Once a search yields a negative value,
				// the later steps are skipped and only the fields already set remain. The header
				// cell text goes to field 10.
				te = buffer.Vy("<table id=\"order-information\"");
				tbool = (te >= 0);
				if (tbool) {
					te = buffer.R("<tr>", te);
				}

				tbool = (te >= 0);
				if (tbool) {
					te = buffer.R("<th", te);
				}

				tbool = (te >= 0);
				if (tbool) {
					te = buffer.R(">", te);
				}

				tbool = (te >= 0);
				if (tbool) {
					te++;
				}

				tbool = (te >= 0);
				if (tbool) {
					j = buffer.R("</th>", te);
					tbool = (j > 0);
					if (tbool) {
						sb.P(buffer.Ve(te));
						sb.VP(j - te);
						sb.m();
						OnFieldValue(10, sb.K());
					}
				}

				tbool = (te >= 0);
				if (tbool) {
					// "<tbody>" is preferred as the start of the data rows, and "<tr" after te is
					// the fallback.
					tableRowStart = buffer.R("<tbody>", te);
					tbool = (tableRowStart >= 0);
					if (!tbool) tableRowStart = buffer.R("<tr", te);
					te = tableRowStart;
				}

				tbool = (te >= 0);
				if (tbool) {
					te = buffer.R("<td", te);
				}

				tbool = (te >= 0);
				if (tbool) {
					te = buffer.R(">", te);
				}

				tbool = (te >= 0);
				if (tbool) {
					te++;
				}

				// The first data cell's text up to "<br" goes to field 1.
				tbool = (te >= 0);
				if (tbool) {
					tableCellStart = buffer.R("<br", te);
					tbool = (tableCellStart > 0);
					if (tbool) {
						sb.P(buffer.Ve(te));
						sb.VP(tableCellStart - te);
						sb.m();
						OnFieldValue(1, sb.K());
					}
				}
				return 0;
			} else {
				// 37 is the length of the marker comment text, so i points just past it before
				// buffer.Va(i) runs.
				i += 37;
				buffer.Va(i);
				nextStart = buffer.Vy("<!--");
				tbool = (nextStart == -1);
				if (tbool) buffer.VP(nextStart);

				scanner.h(buffer.K());
				// Each scanned name is compared with every base.Errors entry. The matching entry's
				// index becomes the field index: for example, a name equal to Errors entry 3 sends
				// its value to field 3.
				for(i = 0; i < scanner.GetNameCount(); ++i) {
					for(i2 = 0; i2 < base.Errors.L(); ++i2) {
						tbool = (this.o(scanner.GetName(i), base.Errors.G(i2)) == 0);
						if (tbool) {
							OnFieldValue(i2, scanner.GetValue(i));
						}
					}
				}

				// The scanner's text fills field 1 only when N(response.GetText()) is 0 and
				// N(scanner.GetText()) > 0, so an existing response text is kept.
				tbool = (((StringHelper)this).N(response.GetText()) == 0 && ((StringHelper)this).N(scanner.GetText()) > 0);
				if (tbool) {
					OnFieldValue(1, scanner.GetText());
				}
				this.UpdateApprovalStatus();
				return retVal;
			}
		}

		/// <summary>
		/// Sends a name-value body with "text/namevalue" as the content type. It has three modes:
		/// an inquiry with TRXTYPE "I", a listing with TRXTYPE "L", or a normal transaction. USER
		/// is added last if absent. It always returns 0 unless the inquiry check throws.
		/// </summary>
		protected internal int SendNameValueRequest() {
			int retVal = 0;
			TextBuffer headers = new TextBuffer();
			Su( "text/namevalue");
			headers.P("X-VPS-VIT-CLIENT-CERTIFICATION-ID: YOUR_CERTIFICATION_ID\n");
			headers.h("X-VPS-CLIENT-TIMEOUT: "); headers.y(((ITimeoutSettings)this).J());
			headers.h("\n"); 
			headers.h("X-VPS-VIT-Integration-Product: InPay\n");
			headers.h("X-VPS-VIT-Integration-Version: 6.0");
			// The header lines are separated by "\n", but LP() is preceded by "\r\n". The
			// request-id header is sent only when N(u()) > 0.
			bool tbool = (((StringHelper)this).N(u()) > 0);
			if (tbool) {
				headers.h("\nX-VPS-REQUEST-ID: "); headers.h(u());
			}
			tbool = (((StringHelper)this).N(LP()) > 0);
			if (tbool) { 
				headers.h("\r\n");
				headers.h(LP());
			}
			
			Ac(headers.K());
			
			tbool = this.IsInquiry;
			if (tbool) {
				this.S("TRXTYPE", "I");
				this.S(GetFieldName(0), GetFieldValue(0));
				this.S(GetFieldName(1), GetFieldValue(1));
				// An inquiry needs either N(field 42) > 0 or a "CUSTREF" entry in RequestKeys.
				// Otherwise GatewayException 593 is thrown before anything is submitted.
				tbool = (((StringHelper)this).N(GetFieldValue(42)) > 0);
				if (tbool) {
					this.S(GetFieldName(42), GetFieldValue(42));
				} else {
					tbool = (RequestKeys.C("CUSTREF") >= 0);
					if (!tbool) {
						throw new GatewayException(593, "You must add the CUSTREF SpecialField or pass the ResponseTransactionId into this configuration setting to submit an Inquiry.");
					}
				}
		
				// Each RequestKeys entry is paired with RequestValues at the same index through
				// the GatewayTransaction2 cast, so the two lists must stay index-aligned.
				for(int i = 0; i < RequestKeys.L(); ++i) {
					this.S(RequestKeys.G(i), ((GatewayTransaction2)this).RequestValues.G(i));
				}
			} else {
				tbool = IsListing;
				if (tbool) {
					this.N("");
					this.S("TRXTYPE", "L");
					CopyFieldsFromRequest(false);
					for(int i = 0; i < RequestKeys.L(); ++i) {
						this.S(RequestKeys.G(i), ((GatewayTransaction2)this).RequestValues.G(i));
					}
				} else {				
					tbool = (TransactionType() == 3);
					if (tbool) {
						cardInfo.Clear();
					} else {
						tbool = (TransactionType() == 5);
						if (tbool) {
							this.N("");
						}
					}
			
					// When N(HT()) > 0 and the type is 0, 1 or 4, cardInfo is cleared and HT() is
					// sent as ORIGID.
					tbool = (((StringHelper)this).N(HT()) > 0 && (TransactionType() == 0 || TransactionType() == 1 || TransactionType() == 4));
					if (tbool) {
						cardInfo.Clear();
						this.S("ORIGID", HT());
					}
			
					CopyFieldsFromRequest(false);
					// Swipe data is sent only for a card-present request when cardInfo.v() is
					// false and N(HT()) is 0. The key embeds N(cardInfo.S()): if N returns 40, the
					// key is SWIPE[40].
					tbool = IsCardPresent;
					if (tbool) {
						tbool = (cardInfo.v() || ((StringHelper)this).N(HT()) != 0);
						if (!tbool) {
							TextBuffer swipeCode = new TextBuffer();
							swipeCode.P("SWIPE[");
							swipeCode.y(((StringHelper)this).N(cardInfo.S()));
							swipeCode.h("]");
							this.S(swipeCode.K(), cardInfo.S());
						}
					}
					FillLevel2Data(false);
					tbool = (ItemData.o() > 0);
					if (tbool) {
						TextBuffer itemPrefix = new TextBuffer();
						lineItems.LoadFromXml(ItemData.K());

						// Loops over every line item and every index below base.Pending.L(), and
						// sends only values with N > 0. The name is GetLevel3FieldName(j) followed
						// by i+1, so the second item's fields end in 2. This reads ItemData.K()
						// directly, while AddLevel3Data uses GetLevel3Aggregate().
						for(int i = 0; i < lineItems.GetLineItemCount(); ++i) {
							for(int j = 0; j < base.Pending.L(); ++j) {
								tbool = (((StringHelper)this).N(GetLevel3FieldValue(i,j)) > 0);
								if (!tbool) continue;
								itemPrefix.P(GetLevel3FieldName(j));
								itemPrefix.y(i+1);
								this.S(itemPrefix.K(), GetLevel3FieldValue(i,j));
							}
						}
					}
				}
			}
			
			tbool = (RequestKeys.C("USER") >= 0);
			if (!tbool) {
				this.S("USER", GetMerchantLogin());
			}
			OutputWriter req = new OutputWriter();
			FormDataPart part;
			// Each part contributes J(), "=" and GetFieldName(), and "&" separates parts but never
			// follows the last one. For example, three parts give a=1&b=2&c=3.
			for(int i = 0; i < base.T(); ++i) {
				part = q(i);
				req.G(part.J());
				req.G("=");
				req.G(part.GetFieldName());
				tbool = (i >= base.T()-1);
				if (!tbool) {
					req.G("&");
				}
			}
			P(0);
			SD(req.R());

			SubmitRequestWithSplit();
			AddTrackData(this.response.GetPayload());
			TextBuffer message = new TextBuffer();
			// The AVS result stored on the response becomes the original AVS result followed by
			// the AVSZIP property.
			message.P(response.GetAVSResult());
			message.h(GetProperty("AVSZIP"));
			response.SetAVSResult(message.K());
			return retVal;
		}
		
		/// <summary>
		/// Calls cardInfo.cc() first when cardInfo.v() is false, and then sends the card fields.
		/// The XML is nested in three levels. Street fields form Address, and the address fields
		/// form BillTo, which is wrapped only when addr.o() &gt; 0. The invoice fields, level-2
		/// fields 1 and 0, and BillTo inside an Invoice element are all sent as ExtData.
		/// </summary>
		protected internal int BuildExtendedRequest() {
			int retVal = 0;
			
			bool tbool = cardInfo.v();
			if (!tbool) {
				cardInfo.cc(); 
			}
			this.S(GetFieldName(0), GetFieldValue(0));
			this.S(GetFieldName(1), GetFieldValue(1));
			this.S(GetFieldName(35), GetFieldValue(35));
			this.S(GetFieldName(4), cardInfo.X());
			this.S(GetFieldName(2), cardInfo.cm());
			this.S("MagData", cardInfo.S());
			tbool = (((StringHelper)this).N(GetFieldValue(11)) > 0);
			if (tbool) {
				this.S(GetFieldName(11), GetFieldValue(11));
			}
			this.S(GetFieldName(7), GetFieldValue(7));
			this.S(GetFieldName(36), GetFieldValue(36));
			this.S(GetFieldName(40), GetFieldValue(40));
			this.S(GetFieldName(42), GetFieldValue(42));
			this.S(GetFieldName(20), GetFieldValue(20));
			this.S(GetFieldName(16), GetFieldValue(16));
			this.S(GetFieldName(5), GetFieldValue(5));
			TextBuffer street = new TextBuffer();
			base.Encoder.E(street, GetFieldName(16), GetFieldValue(16));
			base.Encoder.E(street, GetFieldName(18), GetFieldValue(18));
			base.Encoder.E(street, GetFieldName(19), GetFieldValue(19));
			base.Encoder.E(street, GetFieldName(20), GetFieldValue(20));
			base.Encoder.E(street, GetFieldName(21), GetFieldValue(21));
			TextBuffer addr = new TextBuffer();
			base.Encoder.E(addr, GetFieldName(14), GetFieldValue(14));
			base.Encoder.E(addr, "Address", street.K());
			base.Encoder.E(addr, GetFieldName(22), GetFieldValue(22));
			base.Encoder.E(addr, GetFieldName(23), GetFieldValue(23));
			base.Encoder.E(addr, GetFieldName(24), GetFieldValue(24));
			TextBuffer billTo = new TextBuffer();
			tbool = (addr.o() > 0);
			if (tbool) {
				billTo.P("<BillTo>");
				billTo.h(addr.K());
				billTo.h("</BillTo>");
			}
			
			TextBuffer inv = new TextBuffer();
			base.Encoder.E(inv, GetFieldName(41), GetFieldValue(41));
			base.Encoder.E(inv, GetFieldName(44), GetFieldValue(44));
			base.Encoder.E(inv, GetFieldName(13), GetFieldValue(13));
			base.Encoder.E(inv, GetFieldName(6), GetFieldValue(6));
			base.Encoder.E(inv, GetFieldName(12), GetFieldValue(12));
			CardFields.L(GetLevel2Aggregate());
			base.Encoder.E(inv, GetLevel2FieldName(1), GetLevel2FieldValue(1));
			base.Encoder.E(inv, GetLevel2FieldName(0), GetLevel2FieldValue(0));
			base.Encoder.E(inv, "Invoice", billTo.K());
			this.S("ExtData", inv.K());
			SubmitRequestOrRetry();

			AddSeparatedField(response.GetPayload());

			return retVal;
		}
	
		/// <summary>
		/// Sends IssueNumber when N(LL()) &gt; 0. DateStart is LT() followed by LS() when N of
		/// either is above 0. Every part is then written with Encoder.E into one buffer, whose i()
		/// text is sent.
		/// </summary>
		protected internal int BuildSwitchRequest() { 
			int retVal = 0; int inputs; FormDataPart input; TextBuffer req;
			CopyFieldsFromRequest(false);
			bool tbool = (((StringHelper)this).N(this.LL()) > 0);
			if (tbool) this.S("IssueNumber", this.LL());
			tbool = (((StringHelper)this).N(LT()) > 0 || ((StringHelper)this).N(LS()) > 0);
			if (tbool) {
				req = new TextBuffer();
				req.P(LT());
				req.h(LS());
				this.S("DateStart", req.K());
			}						
			
			req = new TextBuffer();
			req.h("");
			for(inputs = 0; inputs < base.T(); ++inputs) {
				input = q(inputs);
				base.Encoder.E(req, input.J(), input.GetFieldName());
			}
			req.h("");
			P(0);
			SD(req.i());
			SubmitRequestWithSplit();
			AddSeparatedField(response.GetPayload());
			return retVal;
		}

		/// <summary>
		/// For types 2 and 5, the card and billing state is reset first and field 43 is left out of
		/// the body. For types 2, 6 and 5, the "pg_avs_method" key and its value at the same index
		/// are both set to "", which keeps the lists aligned.
		/// </summary>
		protected internal int BuildFormData() {
			int retVal = 0; int i; TextBuffer formData; int j; FormDataPart inputs;
			bool tbool = (TransactionType() == 2 || TransactionType() == 5);
			if (tbool) {
				cardInfo.Clear();
				billingInfo.Reset();
				q("");
				this.N("");
			}
			
			tbool = (TransactionType() == 2 || TransactionType() == 6 || TransactionType() == 5);
			if (tbool) {
				i = RequestKeys.C("pg_avs_method");
				tbool = (i >= 0);
				if (tbool) {
					RequestKeys.d(i, "");
					((GatewayTransaction2)this).RequestValues.d(i, "");
				}
			}
			
			CopyFieldsFromRequest(false);
			FillLevel2Data(false);

			formData = new TextBuffer();
			// Every written part is followed by '&', including the last, and "endofdata&" closes
			// the body. For example, parts a and b give a=..&b=..&endofdata&.
			for(j = 0; j < base.T(); ++j) {
				inputs = q(j);
				tbool = ((TransactionType() == 2 || TransactionType() == 5) && this.o(inputs.J(), GetFieldName(43)) == 0); 
				if (tbool) {
					continue;
				}
				formData.VU(inputs.J());
				formData.o('=');
				formData.VU(inputs.GetFieldName());
				formData.o('&');
			}
			
			formData.h("endofdata&");
			SD(formData.i());
			SubmitRequestWithSplit();
			AddTrackData(response.GetPayload());
			// response.RegisterFields() runs only after AddTrackData has processed the payload.
			response.RegisterFields();
			return retVal;
		}	
	}
}
