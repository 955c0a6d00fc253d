/*
 * Groups nineteen string fields for a credit card transaction and serializes them as nested XML:
 * the first seven go under an input wrapper and the remaining twelve under a result wrapper. The E
 * array fixes the order, and resultStart and Q index into it, so the array order, the value 7 and
 * the count 19 must stay consistent. oy emits only changed fields and throws when a required one
 * is unchanged. BZ and J go the other way: they parse XML and load every field, setting absent
 * ones to an empty string.
 */
namespace telrira160V
{
    internal sealed class ppF : ml
    {
        private ppE creditCardNumber;
        private ppE expirationMonth;
        private ppE expirationYear;
        private ppE nameOnCard;
        private ppE creditCardAddress;
        private ppE creditCardPostalCode;
        private ppE commercialCardCode;
        private ppE resultCode;
        private ppE resultMessage;
        private ppE creditCardTransID;
        private ppE merchantAccountNumber;
        private ppE authorizationCode;
        private ppE avsStreet;
        private ppE avsZip;
        private ppE reconBatchID;
        private ppE paymentGroupingCode;
        private ppE paymentStatus;
        private ppE txnAuthorizationTime;
        private ppE txnAuthorizationStamp;
        private int resultStart = 0;
        internal ppF(object owner, string namespac, string tName, int sDefIsAssoc, int fReadable, int fWritable)
            : base(owner, namespac, tName, sDefIsAssoc, fReadable, fWritable)
        {
            
            // Each field starts empty with a maxlen of 0, so its setter imposes no length limit.
            creditCardNumber = new ppE(owner, "", "CreditCardNumber", "CreditCardNumber", 0, 2, 2, 0);
            expirationMonth = new ppE(owner, "", "ExpirationMonth", "ExpirationMonth", 0, 2, 2, 0);
            expirationYear = new ppE(owner, "", "ExpirationYear", "ExpirationYear", 0, 2, 2, 0);
            nameOnCard = new ppE(owner, "", "NameOnCard", "NameOnCard", 0, 2, 2, 0);
            creditCardAddress = new ppE(owner, "", "CreditCardAddress", "CreditCardAddress", 1, 2, 2, 0);
            creditCardPostalCode = new ppE(owner, "", "CreditCardPostalCode", "CreditCardPostalCode", 0, 2, 2, 0);
            commercialCardCode = new ppE(owner, "", "CommercialCardCode", "CommercialCardCode", 1, 2, 2, 0);
            resultCode = new ppE(owner, "", "ResultCode", "ResultCode", 0, 2, 2, 0);
            resultMessage = new ppE(owner, "", "ResultMessage", "ResultMessage", 0, 2, 2, 0);
            creditCardTransID = new ppE(owner, "", "CreditCardTransID", "CreditCardTransID", 0, 2, 2, 0);
            merchantAccountNumber = new ppE(owner, "", "MerchantAccountNumber", "MerchantAccountNumber", 0, 2, 2, 0);
            authorizationCode = new ppE(owner, "", "AuthorizationCode", "AuthorizationCode", 0, 2, 2, 0);
            avsStreet = new ppE(owner, "", "AVSStreet", "AVSStreet", 0, 2, 2, 0);
            avsZip = new ppE(owner, "", "AVSZip", "AVSZip", 0, 2, 2, 0);
            reconBatchID = new ppE(owner, "", "ReconBatchID", "ReconBatchID", 0, 2, 2, 0);
            paymentGroupingCode = new ppE(owner, "", "PaymentGroupingCode", "PaymentGroupingCode", 0, 2, 2, 0);
            paymentStatus = new ppE(owner, "", "PaymentStatus", "PaymentStatus", 0, 2, 2, 0);
            txnAuthorizationTime = new ppE(owner, "", "TxnAuthorizationTime", "TxnAuthorizationTime", 0, 2, 2, 0);
            txnAuthorizationStamp = new ppE(owner, "", "TxnAuthorizationStamp", "TxnAuthorizationStamp", 0, 2, 2, 0);
            // Position in this array decides the wrapper: indexes 0 to 6 are input fields and 7 to
            // 18 are result fields.
            E = new Hz[] {creditCardNumber, expirationMonth, expirationYear, nameOnCard, creditCardAddress, creditCardPostalCode, commercialCardCode, resultCode, resultMessage, creditCardTransID, merchantAccountNumber, authorizationCode, avsStreet, avsZip, reconBatchID, paymentGroupingCode, paymentStatus, txnAuthorizationTime, txnAuthorizationStamp};

            resultStart = 7;
            Q = 19;
            p("4.1");
            c();
        } //constructor
        internal override string oy()
        {
            DD builder = new DD();


	    
	    	builder.x("<"+oL()+">");

            builder.x("<CreditCardTxnInputInfo>");
            
        	for (int i=0; i<Q; i++)
        	{
            	// The input wrapper closes and the result wrapper opens once, when i reaches
            	// resultStart (7).
            	if (i==resultStart)
				{
					builder.x("</CreditCardTxnInputInfo>");
					builder.x("<CreditCardTxnResultInfo>");
				}
				// A field left at its initial value is an error only when Bx(bdw) returns 0 for
				// it; otherwise the field is simply omitted.
				if ((!E[i].oP())&&(E[i].Bx(bdw)==0))
				{
						throw new CT(201, "Required property '"+E[i].yO()+"' missing.");
				}
				if (E[i].oP()) builder.x(E[i].oy());
			}
			builder.x("</CreditCardTxnResultInfo>");
				builder.x("</"+oL()+">");
			return(builder.p());
		}


        internal override void BZ(string xml)
		{
			// Wrapping supplies the root element that J's paths start from, so BZ takes only the
			// inner markup.
			J("<CreditCardTxnInfo>"+xml+"</CreditCardTxnInfo>");
			v(false);
		}

		// Parses an XML string representation of this.
		public void J(string xml) 
		{
			// Null or empty input clears all nineteen fields instead of leaving earlier values.
			if ((xml==null)||(xml.Length==0))
			{
				for (int i=0; i<19;i++)
				{
					E[i].BZ("");
				}
			}
			else
			{
				Cz parser = new Cz();
				parser.MB();
				try 
				{
					parser.ww(true);
					parser.wA(xml);
				}
				catch (System.Exception) 
				{
					// Any exception from the parser is replaced by CT(901), and its original
					// detail is dropped.
					throw new CT(901, "Unable to parse CreditCardTxnInfo. (Invalid XML)");
				}
				
				TW inputElement = parser.wl("/CreditCardTxnInfo/CreditCardTxnInputInfo");
				// Each input field is looked up by its own element name under the input wrapper; a
				// missing wrapper or child resets the field to an empty string.
				for(int i = 0 ; i < resultStart ; i++) 
				{
					TW element = null;
					if (inputElement != null) element = inputElement.i(E[i].oL());
					if (element!=null) 
					{
						E[i].BZ(element.v());
					}
					else 
					{
						E[i].BZ("");
					}
				}
				
				TW resultElement = parser.wl("/CreditCardTxnInfo/CreditCardTxnResultInfo");
				// The same lookup runs for indexes 7 to 18 under the result wrapper.
				for(int i = resultStart ; i < Q ; i++) 
				{
					TW element = null;
					if (resultElement != null) element = resultElement.i(E[i].oL());
					if (element!=null) 
					{
						E[i].BZ(element.v());
					}
					else 
					{
						E[i].BZ("");
					}
				}
			}
		}
	}
}
