/*
 * Builds and sends recurring-billing, stored-card and wallet requests for several gateways, then
 * reads each reply back into the component's properties. BuildGatewayRequest puts together a URL
 * and name/value pairs for the chosen request type, sends them with ExecuteWithFallback, and
 * copies returned keys back through setters. BuildSkipJackRequest and BuildQbmsWalletRequest write
 * XML bodies through Encoder and AppendField, send them with SD and ExecuteWithRecurring, and pass
 * the reply to PostForm. BuildEvolvccRequest sends fields and hands the comma-delimited reply to
 * ParseStatusIndex, while ProcessResultXml refills the request fields, sends them and reposts the
 * reply. Every method returns 0, so failures surface only as a thrown GatewayException.
 */
using System;

using PaymentGateway;

namespace PaymentGateway
{
	internal sealed partial class CardFieldResolver : GatewayConnector
	{
		//
		// Private methods
		//
		private int BuildGatewayRequest()
		{
			// ReturnCode is never changed, so callers always get 0; validation failures are thrown
			// as GatewayException instead.
			int ReturnCode = 0;
			
			// urlScratch accumulates the endpoint URL and path. extData gets nothing appended
			// before it is sent as ExtData. cStatus receives the response text and then its
			// transformed form.
			TextBuffer urlScratch = new TextBuffer();
			TextBuffer extData = new TextBuffer();
			TextBuffer cStatus = new TextBuffer();
			
			// Build the URL
			urlScratch.P(this.GetGatewayURL());
			// Both branches append "vt/" under the same test, which is skipped when the gateway id
			// is 98 or the request type is 5. When Vm("/") is false, "/" is appended first. For
			// example, gateway id 12 with request type 0 always ends up with "vt/" after the base
			// URL.
			if ( !urlScratch.Vm("/") ) 
			{
				urlScratch.h("/");
				if ( base.GetGatewayId() != 98 && this.PhoeniXGateRequestType() != 5 )
					urlScratch.h("vt/");
			} 
			else 
			{
				if ( urlScratch.Vm("/")  && base.GetGatewayId() != 98 && this.PhoeniXGateRequestType() != 5 )
					urlScratch.h("vt/");
			}
			
			// The fields at indexes 0 and 1 are checked before any pair is built. Their parameter
			// names come from GetFieldName, so the wire names follow the field table rather than
			// fixed strings.
			if ( this.N( this.GetFieldValue(0) ) == 0 )
				throw new GatewayException(511, "This Gateway requires the MerchantLogin property to be specified.");
			if ( this.N( this.GetFieldValue(1) ) == 0 )
				throw new GatewayException(511, "This Gateway requires the MerchantPassword property to be specified.");
			
			this.S(this.GetFieldName(0), this.GetFieldValue(0));
			this.S(this.GetFieldName(1), this.GetFieldValue(1));
			// For GeneralTransactionType 1 or 2 the CustomerKey comes from field 60; for every
			// other type it comes from Department().
			if ( this.GeneralTransactionType() == 2 || this.GeneralTransactionType() == 1 )
				this.S("CustomerKey", this.GetFieldValue(60));
			else
				this.S("CustomerKey", this.Department());
			
			// Handle recurring services
			if ( this.PhoeniXGateRequestType() != 5 ) 
			{
				// Every request type except 5 goes to the recurring service, which requires the
				// comment value; the same value is sent as Vendor.
				if ( this.comment.o() == 0 )
					throw new GatewayException(511, "This Gateway requires the MerchantCode configuration setting to be specified.");
				
				this.S("Vendor", this.Comment());
				// Request types map to endpoints this way: 0 is customer, 3 is contract, 1 is card
				// info, 2 is check info and 4 is adding days to the next bill date. Any other
				// value appends no endpoint path, and the request is still sent.
				switch( this.PhoeniXGateRequestType() ) 
				{
					case 0:
					case 3:
						this.S(this.GetFieldName(54), this.GetFieldValue(54));
						this.S(this.GetFieldName(24), this.GetFieldValue(24));
						this.S(this.GetFieldName(23), this.GetFieldValue(23));
						this.S(this.GetFieldName(25), this.GetFieldValue(25));
						this.S(this.GetFieldName(26), this.GetFieldValue(26));
						this.S("Title", this.FindRequestValue("Title"));
						this.S("Department", this.FindRequestValue("Department"));
						this.S(this.GetFieldName(27), this.GetFieldValue(27));
						this.S(this.GetFieldName(28), this.GetFieldValue(28));
						this.S("Street3", this.FindRequestValue("Street3"));
						this.S(this.GetFieldName(29), this.GetFieldValue(29));
						this.S(this.GetFieldName(30), this.GetFieldValue(30));
						this.S("Province", this.FindRequestValue("Province"));
						this.S(this.GetFieldName(32), this.GetFieldValue(32));
						// Field 34 is sent twice, once as DayPhone and once under its own name.
						// Field 31 is sent under the fixed name Zip.
						this.S("DayPhone", this.GetFieldValue(34));
						this.S("NightPhone", this.FindRequestValue("NightPhone"));
						this.S(this.GetFieldName(33), this.GetFieldValue(33));
						this.S(this.GetFieldName(34), this.GetFieldValue(34));
						this.S(this.GetFieldName(35), this.GetFieldValue(35));
						this.S("Zip", this.GetFieldValue(31));
						// Customer status values 0 to 3 each map to one status word; any other
						// value sends no Status pair at all.
						switch( this.PhoeniXGateCustomerStatus() )
						{
							case 0:
								this.S("Status", "ACTIVE");
								break;
							case 1:
								this.S("Status", "INACTIVE");
								break;
							case 2:
								this.S("Status", "PENDING");
								break;
							case 3:
								this.S("Status", "CLOSED");
								break;
						}

						// Types 0 and 3 share the customer fields above. Type 3 additionally
						// targets ManageContract and adds the contract fields.
						if ( this.PhoeniXGateRequestType() == 0 ) 
						{
							urlScratch.h("ws/recurring.asmx/ManageCustomer?");
						} 
						else 
						{
							urlScratch.h("ws/recurring.asmx/ManageContract?");
							this.S("ContractKey", this.Model());
							// PaymentType 0 sends CC with the key from Channel(); any other value
							// sends CK with the key from Category().
							if ( this.PhoeniXGatePaymentType() == 0 ) 
							{
								this.S("PaymentType", "CC");
								this.S("PaymentInfoKey", this.Channel());
							}
							else 
							{
								this.S("PaymentType", "CK");
								this.S("PaymentInfoKey", this.Category());
							}
							this.S("ContractID", this.Brand());
							this.S(this.GetFieldName(57), this.GetFieldValue(57));
							this.S(this.GetFieldName(46), this.GetFieldValue(46));
							this.S("TaxAmt", this.FindRequestValue("TaxAmt"));
							this.S("TotalAmt", this.FindRequestValue("TotalAmt"));
							this.S(this.GetFieldName(50), this.GetFieldValue(50));
							this.S(this.GetFieldName(51), this.GetFieldValue(51));
							// The next billing date is formatted from Serial() by FormatDateField.
							this.S("NextBillDt", this.FormatDateField(this.Serial()));
							// Each frequency test passes when o returns 0, and the first match
							// sets BillingPeriod and field 48. For example, "BiWeekly" gives DAY
							// with 14, "FourWeeks" gives DAY with 28 and "Quarterly" gives YEAR
							// with 4.
							if ( this.o(this.frequencyProvider.GetFrequency(), "Weekly") == 0 )
							{
								this.S("BillingPeriod", "WEEK");
								this.S(this.GetFieldName(48), "1");
							} 
							else if ( this.o(this.frequencyProvider.GetFrequency(), "BiWeekly") == 0 ) 
							{
								this.S("BillingPeriod", "DAY");
								this.S(this.GetFieldName(48), "14");
							} 
							else if ( this.o(this.frequencyProvider.GetFrequency(), "FourWeeks") == 0 )
							{
								this.S("BillingPeriod", "DAY");
								this.S(this.GetFieldName(48), "28");
							} 
							else if ( this.o(this.frequencyProvider.GetFrequency(), "Monthly") == 0 ) 
							{
								this.S("BillingPeriod", "MONTH");
								this.S(this.GetFieldName(48), "1");
							}
							else if ( this.o(this.frequencyProvider.GetFrequency(), "Quarterly") == 0 ) 
							{
								this.S("BillingPeriod", "YEAR");
								this.S(this.GetFieldName(48), "4");
							}
							else if ( this.o(this.frequencyProvider.GetFrequency(), "SemiAnnually") == 0 ) 
							{
								this.S("BillingPeriod", "YEAR");
								this.S(this.GetFieldName(48), "2");
							}
							else if ( this.o(this.frequencyProvider.GetFrequency(), "Annually") == 0 ) 
							{
								this.S("BillingPeriod", "YEAR");
								this.S(this.GetFieldName(48), "1");
							}
							else if ( this.o (this.frequencyProvider.GetFrequency(), "") == 0 && this.GeneralTransactionType() == 2) 
							{
								this.S("BillingPeriod", "");
								this.S(this.GetFieldName( 48 ), "");
							}
							else
								throw new GatewayException(593, "Invalid PaymentSchedule Frequency value specified.");
							this.S("MaxFailures", this.FindRequestValue("MaxFailures"));
							this.S("FailureInterval", this.FindRequestValue("FailureInterval"));
							this.S("EmailCustomer", this.FindRequestValue("EmailCustomer"));
							this.S("EmailMerchant", this.FindRequestValue("EmailMerchant"));
							this.S("EmailCustomerFailure", this.FindRequestValue("EmailCustomerFailure"));
							this.S("EmailMerchantFailure", this.FindRequestValue("EmailMerchantFailure"));
						}
						break;
					case 1:
						// Card info sends CardInfoKey from Channel() and the expiration through
						// FormatExpirationDate(2). Fields 27 and 31 go under the card-specific
						// names CcStreet and CCZip.
						urlScratch.h("ws/recurring.asmx/ManageCreditCardInfo?");
						this.S(this.GetFieldName(54), this.GetFieldValue(54));
						this.S("CardInfoKey", this.Channel());
						this.S(this.GetFieldName(4), this.GetFieldValue(4));
						this.S(this.GetFieldName(2), this.FormatExpirationDate(2));
						this.S(this.GetFieldName(7), this.GetFieldValue(7));
						this.S("CcStreet", this.GetFieldValue(27));
						this.S("CCZip", this.GetFieldValue(31));
						break;
					case 2:
						// Check info repeats the address fields and adds bank and MICR values.
						// CheckInfoKey is taken from Category() and CheckNum from Fax().
						urlScratch.h("ws/recurring.asmx/ManageCheckInfo?");
						this.S(this.GetFieldName(54), this.GetFieldValue(54));
						this.S(this.GetFieldName(27), this.GetFieldValue(27));
						this.S(this.GetFieldName(28), this.GetFieldValue(28));
						this.S("Street3", this.FindRequestValue("Street3"));
						this.S(this.GetFieldName(29), this.GetFieldValue(29));
						this.S(this.GetFieldName(30), this.GetFieldValue(30));
						this.S("Province", this.FindRequestValue("Province"));
						this.S(this.GetFieldName(31), this.GetFieldValue(31));
						this.S(this.GetFieldName(32), this.GetFieldValue(32));
						this.S("DayPhone", this.GetFieldValue(34));
						this.S(this.GetFieldName(33), this.GetFieldValue(33));
						this.S("CheckInfoKey", this.Category());
						this.S(this.GetFieldName(15), this.GetFieldValue(15));
						this.S(this.GetFieldName(16), this.GetFieldValue(16));
						this.S("CheckNum", this.Fax());
						this.S("MICR", this.FindRequestValue("MICR"));
						this.S(this.GetFieldName(14), this.GetFieldValue(14));
						this.S(this.GetFieldName(13), this.GetFieldValue(13));
						this.S("RawMICR", this.FindRequestValue("RawMICR"));
						this.S(this.GetFieldName(22), this.GetFieldValue(22));
						this.S(this.GetFieldName(21), this.GetFieldValue(21));
						this.S("BranchCity", this.FindRequestValue("BranchCity"));
						this.S(this.GetFieldName(19), this.GetFieldValue(19));
						this.S(this.GetFieldName(20), this.GetFieldValue(20));
						this.S(this.GetFieldName(18), this.GetFieldValue(18));
						break;
					case 4:
						// Adding days is refused for GeneralTransactionType 0 and 2. Otherwise it
						// sends the contract key from Model() and NumOfDays from Version().
						if ( this.GeneralTransactionType() == 0 || this.GeneralTransactionType() == 2 )
							throw new GatewayException(511, "This method is not available for this service.");
						urlScratch.h("ws/recurring.asmx/ManageContractAddDaysToNextBillDt?");
						this.S("ContractKey", this.Model());
						this.S("NumOfDays", this.Version());
						break;
				}
			} 
			else 
			{
				// Request type 5 is the card-store path, and it is refused for
				// GeneralTransactionType 1 and 2.
				if ( this.GeneralTransactionType() == 1 || this.GeneralTransactionType() == 2 )
					throw new GatewayException(511, "This method is not available for this service.");
				
				// For gateway id 98, a() and then P with a fixed host run on the buffer before the
				// StoreCard path is appended. No "vt/" was added earlier in this case, because the
				// id is 98.
				if ( base.GetGatewayId() == 98 ) 
				{
					urlScratch.a();
					urlScratch.P("https://api.repayonline.com/");
				}
				urlScratch.h("ws/cardsafe.asmx/StoreCard?");
				
				this.S("Street", this.GetFieldValue(27));
				this.S("Zip", this.GetFieldValue(31));
				this.S("CardNum", this.GetFieldValue(4));
				this.S("ExpDate", this.FormatExpirationDate(2));
				this.S("NameOnCard", this.GetFieldValue(7));
				// TokenMode 0 sends DEFAULT; any other mode sends CARDFORMAT.
				if ( this.PhoeniXGateTokenMode() == 0 )
					this.S("TokenMode", "DEFAULT");
				else
					this.S("TokenMode", "CARDFORMAT");
			}
			
			// The steps below run for every request type: ExtData is set, the built URL is stored,
			// and only then is the request executed. The response passes through ByteTransform.a
			// with 9 before it is posted and parsed as XML.
			this.S("ExtData", extData.K());
			this.SetGatewayURL( urlScratch.K() );
			this.ExecuteWithFallback();
			cStatus.P( this.response.GetData() );
			cStatus.P( ByteTransform.a(9, cStatus.K()) );
			
			this.PostForm( cStatus.K() );
			// Process the results
			XmlResponseReader responseXML = new XmlResponseReader(null, new object());
			// The reader is configured with cc(true) and loaded with the transformed text. Paths
			// are tested with cD before GetProperty reads them.
			responseXML.cc(true);
			responseXML.h( cStatus.K() );
			
			// All exceptions inside this block are caught. A reply lacking the expected nodes
			// therefore leaves the earlier property values in place, and the method still returns
			// 0.
			try 
			{
				if ( this.PhoeniXGateRequestType() == 5 )
				{
					// Type 5 stores the card token through SetLabel. Approval is set only when R
					// compares the result code with "0" and returns 0; otherwise RespMSG becomes
					// the error text.
					if ( responseXML.cD("/Response/ExtData/CardSafeToken") )
						this.SetLabel( base.GetProperty("/Response/ExtData/CardSafeToken") );
					if ( responseXML.cD("/Response/RespMSG") )
						this.response.SetText( base.GetProperty("/Response/RespMSG") );
					if ( responseXML.cD("/Response/Result") )
						this.response.SetCode( base.GetProperty("/Response/Result") );
					if ( this.R( this.response.GetCode(), "0" ) == 0 )
						this.response.SetApproved( true );
					else
						this.response.SetErrorText( base.GetProperty("/Response/RespMSG") );
				}
				else
				{
					// Each key is copied back only when its node exists, so keys absent from this
					// reply keep their previous values.
					if ( responseXML.cD("/RecurringResult/CustomerKey"))
						this.SetDepartment( base.GetProperty("/RecurringResult/CustomerKey" ) );
					
					if ( responseXML.cD("/RecurringResult/CcInfoKey" ) )
						this.SetChannel( base.GetProperty("/RecurringResult/CcInfoKey" ) );
					
					if ( responseXML.cD("/RecurringResult/CheckInfoKey" ) )
						this.SetCategory( base.GetProperty("/RecurringResult/CheckInfoKey" ) );
					
					if ( responseXML.cD("/RecurringResult/ContractKey" ) )
						this.SetModel( base.GetProperty("/RecurringResult/ContractKey" ) );
				}
			} 
			catch ( Exception ) 
			{
			}
			
			return ReturnCode;
		}
		
		private int BuildSkipJackRequest()
		{
			// The body is written as an XML REQUEST whose KEY attribute is the merchant login.
			// Fields go inside TRANSACTION/FIELDS.
			int ReturnCode = 0;

			TextBuffer request = new TextBuffer();
	
			// Build request
			request.h("<REQUEST KEY=\"");
			request.h( this.GetMerchantLogin() );
			request.h("\" PROTOCOL=\"1\" FMT=\"1\" ENCODING=\"0\">\r\n");
			request.h("<TRANSACTION>\r\n");
			request.h("<FIELDS>\r\n");
			
			this.Encoder.E(request, "TERMINAL_ID", this.GetTerminalId() );
			this.Encoder.E(request, "VERBOSE_RESPONSE", "1" );
			this.Encoder.E(request, "SERVICE_TYPE", "CLIENT");
			// ShouldStop() selects both SERVICE_FORMAT and the entry mode. When it is true, the
			// mode is 2 if cardDetails.v() holds and 1 otherwise. When it is false, the format is
			// 1010 and the mode is 3.
			this.Encoder.E(request, "SERVICE_FORMAT", this.ShouldStop() ? "1020" : "1010");
			this.Encoder.E(request, "SERVICE", "RECUR");
	
			TextBuffer entryMode = new TextBuffer();
			if ( this.ShouldStop() ) 
			{
				if ( this.cardDetails.v() ) 
				{
					entryMode.P("2");
				}
				else 
				{
					entryMode.P("1");
				}
			} 
			else 
			{
				entryMode.P("3");
			}
			
			// ENTRY_MODE is sent only for GeneralTransactionType 0 or 1.
			if ( this.GeneralTransactionType() == 0 || this.GeneralTransactionType() == 1 ) 
				this.AppendField(request, "ENTRY_MODE", entryMode.K());
	
			// The loop walks every request field. It skips index 0 and any field where N returns
			// 0, and writes index 2 through FormatExpirationDate(2).
			for ( int i = 0; i < this.RequestFields.L(); i++ ) 
			{
				if ( this.N( this.GetFieldValue(i) ) == 0 || i == 0 )
					continue;
				if ( i == 2 ) 
				{
					this.AppendField(request, this.GetFieldName(i), this.FormatExpirationDate(2));
				} 
				else if ( i == 9 || i == 10 ) 
				{
					// Fields 9 and 10 pass through TokenResolver.BuildKeyBlock, and the resolver's
					// output is sent in place of the raw value. cardDetails.bpm is true only while
					// cardDetails.B runs on the value.
					if ( this.N( this.GetFieldValue(i) ) > 0 ) 
					{
						TokenResolver sqlHelper = new TokenResolver();
						this.cardDetails.bpm = true;
						this.cardDetails.B( this.GetFieldValue(i) );
						sqlHelper.P( this.GetFieldValue(i) );
						sqlHelper.BuildKeyBlock();
						this.AppendField(request, this.GetFieldName(i), sqlHelper.K());
						this.cardDetails.bpm = false;
					}
				} 
				else if ( i == 49 && this.N( this.GetFieldValue(49) ) > 0 ) 
				{
					this.AppendField(request, "SCHEDULE_TYPE", "END_AFTER_COUNT");
					this.AppendField(request, this.GetFieldName(i), this.GetFieldValue(i));
				} 
				else if ( i == 51 && this.N( this.GetFieldValue(51) ) > 0 && this.N( this.GetFieldValue(49) ) == 0 ) 
				{
					this.AppendField(request, "SCHEDULE_TYPE", "END_AFTER_DATE");
					this.AppendField(request, this.GetFieldName(i), this.GetFieldValue(i));
				} 
				else if ( this.o( this.GetFieldName(i), "NULL" ) != 0 ) 
				{
					this.AppendField(request, this.GetFieldName(i), this.GetFieldValue(i));
				}
			}
			// The frequency date, frequency month and account kind are written after the loop.
			// ACCOUNT is ACH when HasPaymentData() is true and CC otherwise.
			this.AppendField(request, "FREQUENCY_DATE", this.Hash() );
			this.AppendField(request, "FREQUENCY_MONTH", this.Realm() );
			this.AppendField(request, "ACCOUNT", ( this.HasPaymentData() ? "ACH" : "CC" ) );
			
			// A frequency text containing ":" is split at the position returned by Vb(':'). The
			// text read by Ve from delimPos+1 becomes the TYPE attribute, and dayValue, cut by
			// F(0, delimPos), becomes the element body.
			if ( this.frequencyText.Vt(":")) 
			{
				TextBuffer dayValue = new TextBuffer();
				int delimPos = this.frequencyText.Vb(':');
				dayValue.P( this.frequencyText.K() );
				dayValue.F(0, delimPos);
				
				request.h("<FREQUENCY_DAY TYPE=\"");
				request.h( this.frequencyText.Ve(delimPos+1) );
				request.h("\">");
				request.h( dayValue.K());
				request.h("</FREQUENCY_DAY>");
			} 
			else 
			{
				this.AppendField(request, "FREQUENCY_DAY", this.Nonce() );
			}
	
			// Extra request keys are appended after the standard fields. Because they go through
			// AppendField, they also honour the REMOVE value.
			for ( int i = 0; i < this.GetRequestKeyCount(); i++ ) 
			{
				this.AppendField(request, this.GetRequestKey(i), this.GetRequestValue(i) );
			}
			
			request.h("</FIELDS>\r\n");
			request.h("</TRANSACTION>\r\n");
			request.h("</REQUEST>");
			
			// Post request
			this.SD( request.i() );
			this.ExecuteWithRecurring();
			this.PostForm( this.response.GetData() );
			
			return ReturnCode;
		}
		
		/// <summary>
		/// A value that R matches with "REMOVE" writes an empty element with ACTION="REMOVE". For
		/// example, FREQUENCY_DAY with REMOVE gives &lt;FREQUENCY_DAY
		/// ACTION="REMOVE"&gt;&lt;/FREQUENCY_DAY&gt;. Any other value goes to Encoder.E.
		/// </summary>
		private int AppendField(TextBuffer buffer, string name, string value)
		{
			int returnCode = 0;
			
			if ( this.R( value, "REMOVE") == 0) 
			{
				buffer.h("<");
				buffer.h( name );
				buffer.h(" ACTION=\"REMOVE\"></");
				buffer.h( name );
				buffer.h(">");
			} 
			else 
			{
				this.Encoder.E(buffer, name, value );
			}
			
			return returnCode;
		}
		
		private int ProcessResultXml()
		{
			int returnCode = 0;
			
			// Request fields are refilled with false before sending. The response is passed
			// through Encoder.u before PostTransaction receives it.
			this.FillRequestFields(false);
			this.ExecuteWithFallback();
			TextBuffer replacement = new TextBuffer();
			replacement.P( this.response.GetData() );
			this.Encoder.u( replacement );
			this.PostTransaction( replacement.K() );
			
			// For GeneralTransactionType 3, the "exp" property is split. The part from Ve(3) goes
			// to field 30, and the part kept by F(0, 2) goes to field 29.
			if ( this.GeneralTransactionType() == 3 )
			{
				TextBuffer temp = new TextBuffer();
				temp.P( base.GetProperty("exp") );
				this.OnFieldValue( 30, temp.Ve(3) );
				temp.F(0, 2);
				this.OnFieldValue( 29, temp.K() );
			}

			return returnCode;
		}
		
		private int BuildQbmsWalletRequest()
		{
			int ReturnCode = 0;
			// A CustomerId for which N returns 0 is rejected with 593 before any XML is built.
			if ( this.N( this.billingContact.GetCustomerId() ) == 0 ) 
				throw new GatewayException(593, "The CustomerId property is required for this gateway.");
			
			StringList timestamp = new StringList();
			TextBuffer dateTime = new TextBuffer();
			// WriteTokens fills six timestamp parts, which are joined as A-B-C'T'D:E:F. The quote
			// marks around T are written literally.
			this.WriteTokens(timestamp, true, true);
			dateTime.h( timestamp.G(0) );
			dateTime.h("-");
			dateTime.h( timestamp.G(1) );
			dateTime.h("-");
			dateTime.h( timestamp.G(2) );
			dateTime.h("\'T\'");
			dateTime.h( timestamp.G(3) );
			dateTime.h(":");
			dateTime.h( timestamp.G(4) );
			dateTime.h(":");
			dateTime.h( timestamp.G(5) );
			
			// Build request
			TextBuffer request = new TextBuffer();
			request.h("<?xml version=\"1.0\"?>\r\n");
			request.h("<?qbmsxml version=\"4.5\"?>\r\n");
			request.h("");
			request.h("<SignonMsgsRq>\r\n<SignonDesktopRq>\r\n");
			this.Encoder.E(request, "ClientDateTime", dateTime.K() );
			this.Encoder.E(request, this.GetFieldName(0), this.GetFieldValue(0) );
			this.Encoder.E(request, this.GetFieldName(1), this.GetFieldValue(1) );

			request.h("");
			// QbmsTransactionType 0 is the wallet, with check messages when HasPaymentData() is
			// true and card messages otherwise. Type 1 is scheduled billing, and any other type
			// throws 593. Inside each, GeneralTransactionType 0 to 3 selects add, modify, delete
			// or query; other values write no message element.
			if ( this.QbmsTransactionType() == 0 ) 
			{
				if ( this.HasPaymentData() ) 
				{
					if ( this.GeneralTransactionType() == 0 ) 
					{
						request.h("<CustomerCheckWalletAddRq>\r\n");
						this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
						this.Encoder.E(request, this.GetFieldName(14), this.GetFieldValue(14) );
						this.Encoder.E(request, this.GetFieldName(13), this.GetFieldValue(13) );
						// Account class 1 wraps the debit details in BusinessPaymentInfo and any
						// other class in PersonalPaymentInfo. Field 16 supplies the debit account
						// type in both.
						if ( this.bankAccount.GetAccountClass() == 1 ) 
						{
							request.h("\r\n  <BusinessPaymentInfo>\r\n");
							this.Encoder.E(request, "BusinessDebitAccountType", this.GetFieldValue(16) );
							this.Encoder.E(request, this.GetFieldName(25), this.GetFieldValue(25) );
							this.Encoder.E(request, this.GetFieldName(26), this.GetFieldValue(26) );
							request.h("\r\n  </BusinessPaymentInfo>\r\n");
						} 
						else 
						{
							request.h("\r\n  <PersonalPaymentInfo>\r\n");
							this.Encoder.E(request, "PersonalDebitAccountType", this.GetFieldValue(16) );
							this.Encoder.E(request, this.GetFieldName(25), this.GetFieldValue(25) );
							this.Encoder.E(request, this.GetFieldName(26), this.GetFieldValue(26) );
							request.h("\r\n  </PersonalPaymentInfo>\r\n");
						}
						this.Encoder.E(request, this.GetFieldName(34), this.GetFieldValue(34) );
						request.h("\r\n</CustomerCheckWalletAddRq>\r\n");
					} 
					else if ( this.GeneralTransactionType() == 1 ) 
					{
						request.h("<CustomerCheckWalletModRq>\r\n");
						this.Encoder.E(request, "WalletEntryID", this.GetFieldValue(60) );
						this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
						this.Encoder.E(request, this.GetFieldName(14), this.GetFieldValue(14) );
						this.Encoder.E(request, this.GetFieldName(13), this.GetFieldValue(13) );
						if ( this.bankAccount.GetAccountClass() == 1 ) 
						{
							request.h("\r\n  <BusinessPaymentInfo>\r\n");
							this.Encoder.E(request, "BusinessDebitAccountType", this.GetFieldValue(16) );
							this.Encoder.E(request, this.GetFieldName(25), this.GetFieldValue(25) );
							this.Encoder.E(request, this.GetFieldName(26), this.GetFieldValue(26) );
							request.h("\r\n  </BusinessPaymentInfo>\r\n");
						} 
						else 
						{
							request.h("\r\n  <PersonalPaymentInfo>\r\n");
							this.Encoder.E(request, "PersonalDebitAccountType", this.GetFieldValue(16) );
							this.Encoder.E(request, this.GetFieldName(25), this.GetFieldValue(25) );
							this.Encoder.E(request, this.GetFieldName(26), this.GetFieldValue(26) );
							request.h("\r\n  </PersonalPaymentInfo>\r\n");
						}
						this.Encoder.E(request, this.GetFieldName(34), this.GetFieldValue(34) );
						request.h("\r\n</CustomerCheckWalletModRq>\r\n");
					} 
					else if ( this.GeneralTransactionType() == 2 ) 
					{
						request.h("<CustomerCheckWalletDelRq>\r\n");
						this.Encoder.E(request, "WalletEntryID", this.GetFieldValue(60) );
						this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
						request.h("\r\n</CustomerCheckWalletDelRq>\r\n");
					} 
					else if ( this.GeneralTransactionType() == 3 ) 
					{
						request.h("<CustomerWalletQueryRq>\r\n");
						this.Encoder.E(request, "WalletEntryID", this.GetFieldValue(60) );
						this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
						request.h("\r\n</CustomerWalletQueryRq>\r\n");
					}
				} 
				else 
				{
					if ( this.GeneralTransactionType() == 0 ) 
					{
						// Card add sends the card number from field 4. Modify identifies the entry
						// by WalletEntryID from field 60 and does not send field 4.
						request.h("<CustomerCreditCardWalletAddRq>\r\n");
						this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
						this.Encoder.E(request, this.GetFieldName(4), this.GetFieldValue(4) );
						this.Encoder.E(request, this.GetFieldName(2), this.GetFieldValue(2) );
						this.Encoder.E(request, this.GetFieldName(3), this.GetFieldValue(3) );
						this.Encoder.E(request, this.GetFieldName(7), this.GetFieldValue(7) );
						this.Encoder.E(request, this.GetFieldName(27), this.GetFieldValue(27) );
						this.Encoder.E(request, this.GetFieldName(29), this.GetFieldValue(29) );
						this.Encoder.E(request, this.GetFieldName(30), this.GetFieldValue(30) );
						this.Encoder.E(request, this.GetFieldName(31), this.GetFieldValue(31) );
						request.h("\r\n</CustomerCreditCardWalletAddRq>\r\n");
					} 
					else if ( this.GeneralTransactionType() == 1 ) 
					{
						request.h("<CustomerCreditCardWalletModRq>\r\n");
						this.Encoder.E(request, "WalletEntryID", this.GetFieldValue(60) );
						this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
						this.Encoder.E(request, this.GetFieldName(2), this.GetFieldValue(2) );
						this.Encoder.E(request, this.GetFieldName(3), this.GetFieldValue(3) );
						this.Encoder.E(request, this.GetFieldName(7), this.GetFieldValue(7) );
						this.Encoder.E(request, this.GetFieldName(27), this.GetFieldValue(27) );
						this.Encoder.E(request, this.GetFieldName(29), this.GetFieldValue(29) );
						this.Encoder.E(request, this.GetFieldName(30), this.GetFieldValue(30) );
						this.Encoder.E(request, this.GetFieldName(31), this.GetFieldValue(31) );
						request.h("\r\n</CustomerCreditCardWalletModRq>\r\n");
					} 
					else if ( this.GeneralTransactionType() == 2 ) 
					{
						request.h("<CustomerCreditCardWalletDelRq>\r\n");
						this.Encoder.E(request, "WalletEntryID", this.GetFieldValue(60) );
						this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
						request.h("\r\n</CustomerCreditCardWalletDelRq>\r\n");
					} 
					else if ( this.GeneralTransactionType() == 3 ) 
					{
						request.h("<CustomerWalletQueryRq>\r\n");
						this.Encoder.E(request, "WalletEntryID", this.GetFieldValue(60) );
						this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
						request.h("\r\n</CustomerWalletQueryRq>\r\n");
					}
				}
			} 
			else if ( this.QbmsTransactionType() == 1 ) 
			{
				if ( this.GeneralTransactionType() == 0 ) 
				{
					request.h("<CustomerScheduledBillingAddRq>\r\n");
					this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
					this.Encoder.E(request, this.GetFieldName(56), this.GetFieldValue(56) );
					this.Encoder.E(request, "PaymentType", this.FindRequestValue("PaymentType") );
					this.Encoder.E(request, this.GetFieldName(46), this.GetFieldValue(46) );
					this.Encoder.E(request, this.GetFieldName(50), this.GetFieldValue(50) );
					this.Encoder.E(request, this.GetFieldName(51), this.GetFieldValue(51) );
					this.Encoder.E(request, this.GetFieldName(48), this.GetFieldValue(48) );
					this.Encoder.E(request, "ScheduledBillingStatus", this.FindRequestValue("ScheduledBillingStatus") );
					this.Encoder.E(request, this.GetFieldName(58), this.GetFieldValue(58) );
					request.h("\r\n</CustomerScheduledBillingAddRq>\r\n");
				} 
				else if ( this.GeneralTransactionType() == 1 ) 
				{
					request.h("<CustomerScheduledBillingModRq>\r\n");
					// Modify sends field 47 where add sends field 48, and it names the schedule
					// with ScheduledBillingID from field 60.
					this.Encoder.E(request, "ScheduledBillingID", this.GetFieldValue(60) );
					this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
					this.Encoder.E(request, this.GetFieldName(56), this.GetFieldValue(56) );
					this.Encoder.E(request, "PaymentType", this.FindRequestValue("PaymentType") );
					this.Encoder.E(request, this.GetFieldName(46), this.GetFieldValue(46) );
					this.Encoder.E(request, this.GetFieldName(50), this.GetFieldValue(50) );
					this.Encoder.E(request, this.GetFieldName(51), this.GetFieldValue(51) );
					this.Encoder.E(request, this.GetFieldName(47), this.GetFieldValue(47) );
					this.Encoder.E(request, "ScheduledBillingStatus", this.FindRequestValue("ScheduledBillingStatus") );
					this.Encoder.E(request, this.GetFieldName(58), this.GetFieldValue(58) );
					request.h("\r\n</CustomerScheduledBillingModRq>\r\n");
				} 
				else if ( this.GeneralTransactionType() == 2 ) 
				{
					request.h("<CustomerScheduledBillingDelRq>\r\n");
					this.Encoder.E(request, "ScheduledBillingID", this.GetFieldValue(60) );
					this.Encoder.E(request, this.GetFieldName(24), this.GetFieldValue(24) );
					request.h("\r\n</CustomerScheduledBillingDelRq>\r\n");
				} 
				else if ( this.GeneralTransactionType() == 3 ) 
				{
					// The query selects the schedule by an Equals expression on
					// ScheduledBillingID, using field 60.
					request.h("<CustomerScheduledBillingQueryRq>\r\n");
					request.h("  <RelativeExpr>\r\n");
					this.Encoder.E(request, "RelativeOp", "Equals" );
					this.Encoder.E(request, "Name", "ScheduledBillingID" );
					this.Encoder.E(request, "Value", this.GetFieldValue(60) );
					request.h("\r\n  </RelativeExpr>\r\n");
					request.h("\r\n</CustomerScheduledBillingQueryRq>\r\n");
				}
			} 
			else 
			{
				throw new GatewayException(593, "Invalid QBMSTransactionType. See help for valid values.");
			}
			request.h("");
			
			// For queries, billingContact.Reset() runs before sending. Su("") runs for every type.
			if ( this.GeneralTransactionType() == 3 ) 
				this.billingContact.Reset();

			this.Su("");
			
			// Post request
			this.SD( request.i() );
			this.ExecuteWithRecurring();
			this.PostForm( this.response.GetData() );

			// When the existing AVS result has N above 0, a comma goes first so the new AVSZip
			// value is appended after it.
			if ( this.N(this.response.GetAVSResult()) > 0 )
				this.response.avsResult.h(",");
				
			// Process the results
			try 
			{
				this.response.avsResult.h( base.GetProperty("/QBMSXML/QBMSXMLMsgsRs/[1]/AVSZip") );
			} 
			catch ( GatewayException ) 
			{
			}
			
			try 
			{
				// Wallet requests store WalletEntryID as the transaction id. Scheduled queries
				// read both ids under the ScheduledBilling node, and other scheduled requests read
				// only ScheduledBillingID. A missing path is ignored.
				if ( this.QbmsTransactionType() == 0 ) 
				{
					this.response.SetTransactionId(base.GetProperty("/QBMSXML/QBMSXMLMsgsRs/[1]/WalletEntryID"));
				} 
				else if ( this.GeneralTransactionType() == 3 )
				{
					this.response.SetSubscriptionId(base.GetProperty("/QBMSXML/QBMSXMLMsgsRs/[1]/ScheduledBilling/ScheduledBillingID"));
					this.response.SetTransactionId(base.GetProperty("/QBMSXML/QBMSXMLMsgsRs/[1]/ScheduledBilling/WalletEntryID"));
				} 
				else 
				{
					this.response.SetSubscriptionId(base.GetProperty("/QBMSXML/QBMSXMLMsgsRs/[1]/ScheduledBillingID"));
				}
			} 
			catch ( GatewayException ) 
			{
			}
			
			return ReturnCode;
		}
		
		private int BuildEvolvccRequest()
		{
			int ReturnCode = 0;
			
			TextBuffer queryUrl = new TextBuffer();
			queryUrl.P( this.GetGatewayURL() );
			// After q(), the buffer is tested with Vm("evolvcc.dll"). When that holds, the URL is
			// rebuilt from the stored gateway URL plus an action chosen by type; for example, type
			// 2 appends "?SJAPI_RecurringPaymentDelete". Types other than 1, 2 or 3 use the add
			// action.
			queryUrl.q();
			if ( queryUrl.Vm("evolvcc.dll") ) 
			{
				queryUrl.P( this.GetGatewayURL() );
				if ( this.GeneralTransactionType() == 1 )
					queryUrl.h("?SJAPI_RecurringPaymentEdit");
				else if ( this.GeneralTransactionType() == 2 )
					queryUrl.h("?SJAPI_RecurringPaymentDelete");
				else if ( this.GeneralTransactionType() == 3 )
					queryUrl.h("?SJAPI_RecurringPaymentRequest");
				else 
					queryUrl.h("?SJAPI_RecurringPaymentAdd");
			}
			
			// The gateway URL is stored before FillRequestFields runs, and the buffer is then
			// reused for track data.
			this.SetGatewayURL( queryUrl.K() );
			this.FillRequestFields(false);
			// When ShouldStop() is true and cardDetails.v() is false, track data from
			// cardDetails.S() is sent as Trackdata. Va(1) is applied first when Vn("%") holds.
			if ( this.ShouldStop() && !this.cardDetails.v() ) 
			{
				queryUrl.a();
				queryUrl.P( this.cardDetails.S() );
				if ( queryUrl.Vn("%") ) 
					queryUrl.Va(1);
				this.S("Trackdata", queryUrl.K() );
			}
			
			// The developer serial field is added only when the terminal id has N above 0.
			if ( this.N( this.GetTerminalId() ) > 0 )
			{
				this.S("szDeveloperSerialNumber", this.GetTerminalId() );
			}
			
			this.ExecuteWithFallback();
			// The reply is always parsed with status index 1, so for queries only the first result
			// row is split into ResultFields.
			this.ParseStatusIndex(1);
			
			return ReturnCode;
		}
		
		/// <summary>
		/// For GeneralTransactionType 3, the reply is read line by line. The first line is split
		/// into ResponseFields, and then i must lie between 1 and response.text.B(). For example,
		/// with i = 3 the loop reads two lines and the third q() supplies the row, which is split
		/// into ResultFields with a limit of 20. Other types send the whole reply through
		/// SendWithSeparator. UpdateStatus runs in both cases.
		/// </summary>
		private int ParseStatusIndex(int i)
		{
			int returnCode = 0;
			this.DelimitedValues.C();
			if ( this.GeneralTransactionType() == 3 ) 
			{
				QueryScanner status = new QueryScanner();
				status.d( this.response.GetData(), "\r\n" );
				this.SplitDelimited(base.ResponseFields, status.q(), ',', true);
				if ( i <= 0 || i > this.response.text.B() )
					throw new GatewayException(593, "SkipJackStatusIndex is out of range. It must be a value between 1 and the value returned via ResponseText.");
				this.DelimitedValues.C();
				for ( int j = 1; j < i; j++ )
				{
					status.q();
				}
				this.SplitDelimitedFields(base.ResultFields, status.q(), ',', true, 20);
			} 
			else 
			{
				this.SendWithSeparator( this.response.GetData(), ',', true );
			}
			this.UpdateStatus();
			return returnCode;
		}
    }
}
