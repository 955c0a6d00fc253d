namespace nsoftware.core
{
	using System;
	using nsoftware.core.j2cs;
	
	/// <summary>
	/// Holds a card transaction's seven input fields and twelve result fields, serialized as an
	/// input block followed by a result block.
	/// </summary>
	internal class ibq42f:ibq42ah
	{
		// constants for required inputs and total fields
		private const int InputFieldCount = 7;
		private const int FieldCount = 19;
		
		// input fields & field storage objects
		private ibq42q creditCardNumber;
		private ibq42q expirationMonth;
		private ibq42q expirationYear;
		private ibq42q nameOnCard;
		private ibq42q creditCardAddress;
		private ibq42q creditCardPostalCode;
		private ibq42q commercialCardCode;
		
		// result fields & field storage objects
		private ibq42q resultCode;
		private ibq42q resultMessage;
		private ibq42q creditCardTransId;
		private ibq42q merchantAccountNumber;
		private ibq42q authorizationCode;
		private ibq42q avsStreet;
		private ibq42q avsZip;
		private ibq42q reconBatchId;
		private ibq42q paymentGroupingCode;
		private ibq42q paymentStatus;
		private ibq42q txnAuthorizationTime;
		private ibq42q txnAuthorizationStamp;
		
		private int resultFieldStart = 0;
		
		internal ibq42f(object A_0, ibq42d A_1, ibq42d A_2, int A_3, int A_4, int A_5) : base(A_0, A_1, A_2, A_3, A_4, A_5)
		{
			creditCardNumber = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("CreditCardNumber"), ibq42d.a("CreditCardNumber"), 0, 2, 2, 0);
			expirationMonth = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("ExpirationMonth"), ibq42d.a("ExpirationMonth"), 0, 2, 2, 0);
			expirationYear = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("ExpirationYear"), ibq42d.a("ExpirationYear"), 0, 2, 2, 0);
			nameOnCard = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("NameOnCard"), ibq42d.a("NameOnCard"), 0, 2, 2, 0);
			creditCardAddress = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("CreditCardAddress"), ibq42d.a("CreditCardAddress"), 1, 2, 2, 0);
			creditCardPostalCode = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("CreditCardPostalCode"), ibq42d.a("CreditCardPostalCode"), 0, 2, 2, 0);
			commercialCardCode = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("CommercialCardCode"), ibq42d.a("CommercialCardCode"), 1, 2, 2, 0);
			resultCode = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("ResultCode"), ibq42d.a("ResultCode"), 0, 2, 2, 0);
			resultMessage = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("ResultMessage"), ibq42d.a("ResultMessage"), 0, 2, 2, 0);
			creditCardTransId = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("CreditCardTransID"), ibq42d.a("CreditCardTransID"), 0, 2, 2, 0);
			merchantAccountNumber = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("MerchantAccountNumber"), ibq42d.a("MerchantAccountNumber"), 0, 2, 2, 0);
			authorizationCode = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("AuthorizationCode"), ibq42d.a("AuthorizationCode"), 0, 2, 2, 0);
			avsStreet = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("AVSStreet"), ibq42d.a("AVSStreet"), 0, 2, 2, 0);
			avsZip = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("AVSZip"), ibq42d.a("AVSZip"), 0, 2, 2, 0);
			reconBatchId = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("ReconBatchID"), ibq42d.a("ReconBatchID"), 0, 2, 2, 0);
			paymentGroupingCode = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("PaymentGroupingCode"), ibq42d.a("PaymentGroupingCode"), 0, 2, 2, 0);
			paymentStatus = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("PaymentStatus"), ibq42d.a("PaymentStatus"), 0, 2, 2, 0);
			txnAuthorizationTime = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("TxnAuthorizationTime"), ibq42d.a("TxnAuthorizationTime"), 0, 2, 2, 0);
			txnAuthorizationStamp = new ibq42q(A_0, ibq42d.a(""), ibq42d.a("TxnAuthorizationStamp"), ibq42d.a("TxnAuthorizationStamp"), 0, 2, 2, 0);
			
			// Array order is XML write order, so the 19 slots must keep input fields ahead of
			// result fields.
			aex = new ibq42do[FieldCount];
			aex[0] = creditCardNumber;
			aex[1] = expirationMonth;
			aex[2] = expirationYear;
			aex[3] = nameOnCard;
			aex[4] = creditCardAddress;
			aex[5] = creditCardPostalCode;
			aex[6] = commercialCardCode;
			
			// Indices below this go in CreditCardTxnInputInfo, the rest in
			// CreditCardTxnResultInfo; moving a field across it changes which XML block it lands
			// in.
			resultFieldStart = 7; // identifies the end of the required / input fields, and the beginning of the result fields
			
			aex[7] = resultCode;
			aex[8] = resultMessage;
			aex[9] = creditCardTransId;
			aex[10] = merchantAccountNumber;
			aex[11] = authorizationCode;
			aex[12] = avsStreet;
			aex[13] = avsZip;
			aex[14] = reconBatchId;
			aex[15] = paymentGroupingCode;
			aex[16] = paymentStatus;
			aex[17] = txnAuthorizationTime;
			aex[18] = txnAuthorizationStamp;
			
			aey = FieldCount;
			
			r(ibq42d.a("4.1"));
			
			af();
		}
		
		internal override ibq42d du()
		{
			// make sure that required input fields are not empty before building XML
			j2cs.ibq42m vStrBuilder = new j2cs.ibq42m();
			//include leading register tags and header fields
			vStrBuilder.a(ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">"))));
			
			// With zero fields the loop never reaches resultFieldStart and the result block is
			// never opened; aey must stay at 19 for the tags to balance.
			vStrBuilder.a("<CreditCardTxnInputInfo>");
			
			for (int i = 0; i < aey; i++)
			{
				// don't error check return fields, because they are not required to be present in the info tag
				if (i == resultFieldStart)
				{
					vStrBuilder.a("</CreditCardTxnInputInfo>");
					vStrBuilder.a("<CreditCardTxnResultInfo>");
				}
				
				// A field not in use with a zero length aborts the build with error 201 naming it,
				// and this check covers result fields too.
				if ((!aex[i].ds()) && (aex[i].dp(aau) == 0))
				{
					// required field is empty
					throw (new ibq42cx(201, ibq42d.a(ibq42d.a(ibq42d.a("Required property '"), aex[i].aj()), ibq42d.a("' missing."))));
				}
				
				if (aex[i].ds())
				{
					vStrBuilder.a(ibq42d.a(aex[i].du()));
				}
			} // for i
			
			// Always written, so the output carries a result block even when no result field is in
			// use.
			vStrBuilder.a("</CreditCardTxnResultInfo>");
			
			//include trailing register tags
			vStrBuilder.a(ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("</"), ac()), ibq42d.a(">"))));
			
			ibq42d vXmlStr = vStrBuilder.b();
			return vXmlStr;
		} // BuildXMLString
		
		internal override void dq(ibq42d A_0)
		{
			// Wraps the incoming fragment in a CreditCardTxnInfo root so the absolute XPaths in
			// the parser match it.
			a(ibq42d.a(ibq42d.a(ibq42d.a("<CreditCardTxnInfo>"), A_0), ibq42d.a("</CreditCardTxnInfo>")));
			
			d(false);
		} // SetPackage
		
		public void a(ibq42d A_0)
		{
			//split data out to appropriate fields
			
			if (A_0.b() == 0)
			{
				//set all the packages to zero-length strings
				for (int i = 0; i < FieldCount; i++)
				{
					aex[i].dq(ibq42d.a(""));
				}
			} //if
			else
			{
				//initialize variables used in parsing
				ibq42i vXmlParser = new ibq42i();
				vXmlParser.aj();
				try
				{
					//parse XML string
					vXmlParser.h(true);
					vXmlParser.p(A_0);
				}
				catch (System.Exception)
				{
					// Any parse failure is reported as error 901, whatever the underlying
					// exception was.
					throw new ibq42cx(901, ibq42d.a("Unable to parse CreditCardTxnInfo. (Invalid XML)"));
				}
				ibq42d vXPath = ibq42d.a("");
				
				//check all fields
				for (int i = 0; i < resultFieldStart; i++)
				{
					//set input fields
					vXPath = ibq42d.a(ibq42d.a("/CreditCardTxnInfo/CreditCardTxnInputInfo/"), aex[i].ac()); //create an associated XPath for each field
					try
					{
						vXmlParser.j(vXPath); //select the node using the appropriate XPath
						aex[i].dq(vXmlParser.s()); //update the input field
					}
					catch (ibq42ez)
					{
						// A field whose node is absent is cleared rather than left at its old
						// value, so loading a package replaces every field.
						aex[i].dq(ibq42d.a("")); // no value, set to empty string
					}
				}
				
				//set result fields
				for (int i = resultFieldStart; i < aey; i++)
				{
					vXPath = ibq42d.a(ibq42d.a("/CreditCardTxnInfo/CreditCardTxnResultInfo/"), aex[i].ac()); //create an associated XPath for each field
					try
					{
						vXmlParser.j(vXPath); //select the node using the appropriate XPath
						aex[i].dq(vXmlParser.s()); //update the result field
					}
					catch (ibq42ez)
					{
						aex[i].dq(ibq42d.a("")); // no value, set to empty string
					}
				}
			} // else
		} // SetPackages
	}
}
