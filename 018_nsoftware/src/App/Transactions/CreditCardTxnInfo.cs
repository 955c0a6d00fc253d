/*
 * Groups nineteen text fields describing a card payment into one composite element, split into an
 * input section and a result section. Children 0 to 6 belong to the input section and 7 to 18 to
 * the result section, and resultStart marks that boundary for both building and parsing. BuildXml
 * walks the children in array order and nests them under the two section tags. SetValue and
 * SetIncludeMode read the same two sections back from XML by child tag name.
 */
using System;

namespace App.Transactions {
    internal sealed class CreditCardTxnInfo : CompositeField {
        private TextField creditCardNumber, expirationMonth, expirationYear, nameOnCard, cardAddress, postalCode, commercialCardCode, resultCode, resultMessage, transactionId, merchantAccountNumber, authorizationCode, avsStreet, avsZip, reconBatchId, paymentGroupingCode, paymentStatus, authorizationTime, authorizationStamp;
		/// <summary>
		/// Index of the first result child. BuildXml and SetIncludeMode both rely on every input
		/// child sitting below it in Children and every result child at or above it.
		/// </summary>
		private int resultStart = 0;

		internal CreditCardTxnInfo(Object owner, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, name, tagName, requirement, returnMode, includeMode) {
			// Each child starts empty with a final argument of 0, which TextField treats as no
			// length limit. Its name and tag name are the same string, and SetIncludeMode looks
			// children up by that tag name.
			this.creditCardNumber = new TextField(owner, "", "CreditCardNumber", "CreditCardNumber", 0, 2, 2, 0);
			this.expirationMonth = new TextField(owner, "", "ExpirationMonth", "ExpirationMonth", 0, 2, 2, 0);
			this.expirationYear = new TextField(owner, "", "ExpirationYear", "ExpirationYear", 0, 2, 2, 0);
			this.nameOnCard = new TextField(owner, "", "NameOnCard", "NameOnCard", 0, 2, 2, 0);
			this.cardAddress = new TextField(owner, "", "CreditCardAddress", "CreditCardAddress", 1, 2, 2, 0);
			this.postalCode = new TextField(owner, "", "CreditCardPostalCode", "CreditCardPostalCode", 0, 2, 2, 0);
			this.commercialCardCode = new TextField(owner, "", "CommercialCardCode", "CommercialCardCode", 1, 2, 2, 0);
			this.resultCode = new TextField(owner, "", "ResultCode", "ResultCode", 0, 2, 2, 0);
			this.resultMessage = new TextField(owner, "", "ResultMessage", "ResultMessage", 0, 2, 2, 0);
			this.transactionId = new TextField(owner, "", "CreditCardTransID", "CreditCardTransID", 0, 2, 2, 0);
			this.merchantAccountNumber = new TextField(owner, "", "MerchantAccountNumber", "MerchantAccountNumber", 0, 2, 2, 0);
			this.authorizationCode = new TextField(owner, "", "AuthorizationCode", "AuthorizationCode", 0, 2, 2, 0);
			this.avsStreet = new TextField(owner, "", "AVSStreet", "AVSStreet", 0, 2, 2, 0);
			this.avsZip = new TextField(owner, "", "AVSZip", "AVSZip", 0, 2, 2, 0);
			this.reconBatchId = new TextField(owner, "", "ReconBatchID", "ReconBatchID", 0, 2, 2, 0);
			this.paymentGroupingCode = new TextField(owner, "", "PaymentGroupingCode", "PaymentGroupingCode", 0, 2, 2, 0);
			this.paymentStatus = new TextField(owner, "", "PaymentStatus", "PaymentStatus", 0, 2, 2, 0);
			this.authorizationTime = new TextField(owner, "", "TxnAuthorizationTime", "TxnAuthorizationTime", 0, 2, 2, 0);
			this.authorizationStamp = new TextField(owner, "", "TxnAuthorizationStamp", "TxnAuthorizationStamp", 0, 2, 2, 0);
			// Array order is also the output order, so reordering these assignments changes the
			// emitted XML and which section each child falls into.
			this.Children = new QbField[19];
			this.Children[0] = this.creditCardNumber;
			this.Children[1] = this.expirationMonth;
			this.Children[2] = this.expirationYear;
			this.Children[3] = this.nameOnCard;
			this.Children[4] = this.cardAddress;
			this.Children[5] = this.postalCode;
			this.Children[6] = this.commercialCardCode;
			this.resultStart = 7;
			this.Children[7] = this.resultCode;
			this.Children[8] = this.resultMessage;
			this.Children[9] = this.transactionId;
			this.Children[10] = this.merchantAccountNumber;
			this.Children[11] = this.authorizationCode;
			this.Children[12] = this.avsStreet;
			this.Children[13] = this.avsZip;
			this.Children[14] = this.reconBatchId;
			this.Children[15] = this.paymentGroupingCode;
			this.Children[16] = this.paymentStatus;
			this.Children[17] = this.authorizationTime;
			this.Children[18] = this.authorizationStamp;
			this.ChildCount = 19;
			SetRequiredVersion("4.1");
			Flag();
		}

		internal override String BuildXml() {
			XmlBuilder builder = new XmlBuilder();
			builder.Append("<" + GetTagName() + ">");
			builder.Append("<CreditCardTxnInputInfo>");
			// With only the card number and result code set, the output is the outer tag, then the
			// input section holding CreditCardNumber, then the result section holding ResultCode.
			// Both section tags are written even when they hold nothing.
			for (int index = 0; index < this.ChildCount; index++) {
				if (index == this.resultStart) {
					builder.Append("</CreditCardTxnInputInfo>");
					builder.Append("<CreditCardTxnResultInfo>");
				}
				// IsEmpty returns true when a child holds a value. A child left at its default
				// whose ResolveReturn for the current operation is 0 stops the build with status
				// 201.
				if (!this.Children[index].IsEmpty() && this.Children[index].ResolveReturn(this.CurrentOperation) == 0) {
					throw new QbStatus(201, "Required property '" + this.Children[index].GetFieldName() + "' missing.");
				}
				// Children still at their default are left out of their section.
				if (this.Children[index].IsEmpty()) builder.Append(this.Children[index].BuildXml());
			}
			builder.Append("</CreditCardTxnResultInfo>");
			builder.Append("</" + GetTagName() + ">");
			return builder.Build();
		}

		internal override void SetValue(String newValue) {
			// Wraps the text in a CreditCardTxnInfo root, whatever this field's own tag name is,
			// because SetIncludeMode selects its sections by that fixed path. Afterwards the field
			// is marked not included.
			SetIncludeMode("<CreditCardTxnInfo>" + newValue + "</CreditCardTxnInfo>");
			SetIncluded(false);
		}

		public new void SetIncludeMode(String xml) {
			int index;
			QbXmlRequest request;
			RequestMessage inputInfo, element, resultInfo;
			// Null or empty input clears every child by passing an empty string to its SetValue.
			if (xml == null || xml.Length == 0) {
				for (index = 0; index < 19; index++) {
					this.Children[index].SetValue("");
				}
			} else {
				request = new QbXmlRequest();
				request.Reset();
				try {
					request.t(true);
					request.Z(xml);
				} catch (Exception) {
					throw new QbStatus(901, "Unable to parse CreditCardTxnInfo. (Invalid XML)");
				}
				inputInfo = request.SelectElement("/CreditCardTxnInfo/CreditCardTxnInputInfo");
				// A missing section or a missing element resets the child with an empty string, so
				// values from an earlier load do not survive a reload.
				for (index = 0; index < this.resultStart; index++) {
					element = null;
					if (inputInfo != null) element = inputInfo.FindChild(this.Children[index].GetTagName());
					if (element != null) {
						this.Children[index].SetValue(element.GetText());
					} else {
						this.Children[index].SetValue("");
					}
				}
				resultInfo = request.SelectElement("/CreditCardTxnInfo/CreditCardTxnResultInfo");
				for (index = this.resultStart; index < this.ChildCount; index++) {
					element = null;
					if (resultInfo != null) element = resultInfo.FindChild(this.Children[index].GetTagName());
					if (element != null) {
						this.Children[index].SetValue(element.GetText());
					} else {
						this.Children[index].SetValue("");
					}
				}
			}
		}
    }
}
