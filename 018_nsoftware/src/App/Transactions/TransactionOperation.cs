/*
 * Base class for transaction requests. It builds the XML to query one transaction by TxnID, to
 * delete it and to void it, and parses its line groups after a response. Subclasses name the
 * object and give the Fields indexes of their two line groups, or -1 for none. GetOrSetField maps
 * the TransactionId names onto the inherited Id property and keeps the two exchange-rate fields in
 * step.
 */
using System;
namespace App.Transactions
{
	internal abstract class TransactionOperation : QbRequestBase
	{
		protected internal TextElementList LinkedTxns;
		public AmountField Total;
		public AmountField Balance;
		public TextField ExchangeRateText;
		public RateField ExchangeRate;
		
		internal abstract int GetParentIndex();
		
		internal abstract int GetLineIndex();

		public void SetIncludeLinkedTxns(bool aa)
		{
			IncludeLinkedTxns = aa;
		}

		public bool GetIncludeLinkedTxns()
		{
			return IncludeLinkedTxns;
		}

		public void SetIncludeLineItems(bool aa)
		{
			IncludeLineItems = aa;
		}

		public bool GetIncludeLineItems()
		{
			return IncludeLineItems;
		}

		internal System.String TxnVoidOpenTag()
		{
			return "<TxnVoidRq>" + "<TxnVoidType>" + ObjectName() + "</TxnVoidType>";
		}
		
		internal System.String TxnVoidCloseTag()
		{
			return "</TxnVoidRq>";
		}

		internal override System.String QueryOpenTag()
		{
			return "<TxnDelRq>" + "<TxnDelType>" + ObjectName() + "</TxnDelType>";
		}
		
		internal override System.String QueryCloseTag()
		{
			return "</TxnDelRq>";
		}
		
		internal override System.String GetOpenTag()
		{
			return "<" + ObjectName() + "QueryRq>" + "<TxnID>";
		}
		
		/// <summary>
		/// For ObjectName Invoice with default flags, no ticket and 2.0 support, the result is
		/// &lt;/TxnID&gt;&lt;IncludeLineItems&gt;true&lt;/IncludeLineItems&gt;, then
		/// GetRequestXml(), then &lt;OwnerID&gt;0&lt;/OwnerID&gt;&lt;/InvoiceQueryRq&gt;.
		/// </summary>
		internal override System.String GetCloseTag()
		{
			System.String t = "</TxnID>";
			// IncludeLineItems is written only when there is no authentication ticket and
			// the IncludeLineItems flag is set, and it defaults to true.
			if (!this.HasAuthenticationTicket() && GetIncludeLineItems())
				t += "<IncludeLineItems>true</IncludeLineItems>";
			if (GetIncludeLinkedTxns())
				t += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
			t += GetRequestXml();
			if (IsVersionSupported((System.String) "2.0") && !this.HasAuthenticationTicket())
				t += "<OwnerID>0</OwnerID>";
			t += "</" + ObjectName() + "QueryRq>";
			return t;
		}

		public bool IncludeLinkedTxns = false;
		public bool IncludeLineItems = true;
		
		public TransactionOperation(object parent) : base(parent)
		{
		}
		
		/// <summary>Sends a void request for the transaction.</summary>
		public void  VoidTransaction()
		{
			// Only these eleven object names can be voided; any other fails with QbStatus 999
			// before a request is built.
			if (!(ObjectName().Equals("Invoice") || ObjectName().Equals("SalesReceipt") || ObjectName().Equals("CreditMemo") || ObjectName().Equals("Bill") || ObjectName().Equals("VendorCredit") || ObjectName().Equals("Check") || ObjectName().Equals("CreditCardCharge") || ObjectName().Equals("CreditCardCredit") || ObjectName().Equals("JournalEntry") || ObjectName().Equals("Deposit") || ObjectName().Equals("InventoryAdjustment")))
			{
				throw new QbStatus(999, "Internal error: Cancel not supported for " + ObjectName());
			}
			// The same operation code goes to both BuildRequest and SendRequest.
			System.String x = BuildRequest(6, this.TxnVoidOpenTag(), this.TxnVoidCloseTag());
			SendRequest(x, 6);
		}

		/// <summary>
		/// Each index other than -1 must point at a LineGroupBase in Fields, or the cast throws.
		/// Each ParseLines call selects the first element itself, so the groups can all be read
		/// from the same request object.
		/// </summary>
		protected internal override void  OnParsed(QbXmlRequest A)
		{
			if (GetParentIndex() != - 1)
				((LineGroupBase) Fields[GetParentIndex()]).ParseLines(A);
			if (GetLineIndex() != - 1)
				((LineGroupBase) Fields[GetLineIndex()]).ParseLines(A);
			if (LinkedTxns != null)
				LinkedTxns.ParseLines(A);
		}
		
		protected internal override System.String GetOrSetField(ConnectorSettings node)
        {
			if (node.IsNamed("TransactionId"))
            {
				if (node.IsQuery())
				{
					node = new ConnectorSettings("Id");
					return base.GetOrSetField(node);
				}
				else
				{
					// For example, TransactionId=123 is passed on as Id=123; the ro- form maps the
					// same way.
					node = new ConnectorSettings("Id=" + node.GetValue());
					return base.GetOrSetField(node);
				}
			}

			if (node.IsNamed("ro-TransactionId"))
			{
				if (node.IsQuery())
				{
					node = new ConnectorSettings("ro-Id");
					return base.GetOrSetField(node);
				}
				else
				{
					node = new ConnectorSettings("ro-Id=" + node.GetValue());
					return base.GetOrSetField(node);
				}
			}

			if (node.IsNamed("ExchangeRate"))
			{
				if (node.IsQuery())
					return this.ExchangeRate.GetRate();

				// Setting writes the rate and, when a text field exists, the same raw text to
				// ExchangeRateText. A query reads only the rate field.
				this.ExchangeRate.AssignRate(node.GetValue());
				if (this.ExchangeRateText != null)
				{
					this.ExchangeRateText.AssignValue(node.GetValue());
				}
				return "";
			}

			return base.GetOrSetField(node);
        }
	}
}
