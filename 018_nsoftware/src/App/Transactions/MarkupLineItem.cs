// Written from its callers (absent from the part): the estimate line the EstimateItem component class
// wraps, an ExtendedItemLine (as CreditMemoLine and InvoiceLineLink are) with the markup rate and
// markup rate percent of an estimate line. Its MarkupRate/MarkupRatePercent accessors hide AddModField
// names, as ItemLine2's line accessors do.
namespace App.Transactions {
	internal class MarkupLineItem : ExtendedItemLine {
		internal AmountField MarkupRate;
		internal RateField MarkupRatePercent;

		public MarkupLineItem() {
			this.Initialize("EstimateLine", 1, 1, 2);
		}

		public MarkupLineItem(string y) :
				base() {
			this.Initialize("EstimateLine", 1, 1, 2);
			this.SetValue(y);
			this.CachedAlternate = y;
		}

		protected internal override void InitFields() {
			base.InitFields();
			this.MarkupRate = new AmountField(null, "", "MarkupRate", "MarkupRate", 1, 1, 2);
			this.MarkupRatePercent = new RateField(null, "", "MarkupRatePercent", "MarkupRatePercent", 1, 1, 2);
			// The markup goes before Other1 and Other2, the last two children of the base line.
			QbField[] children = new QbField[this.ChildCount + 2];
			System.Array.Copy(this.Children, children, this.ChildCount - 2);
			children[this.ChildCount - 2] = this.MarkupRate;
			children[this.ChildCount - 1] = this.MarkupRatePercent;
			children[this.ChildCount] = this.Children[this.ChildCount - 2];
			children[this.ChildCount + 1] = this.Children[this.ChildCount - 1];
			this.Children = children;
			this.ChildCount += 2;
			((AddModField)(this)).SetListName("EstimateLine");
			((AddModField)(this)).SetElementName("EstimateLineGroup");
			((AddModField)(this)).SetTagBase("EstimateLineRet");
			this.SetModSuffix("EstimateLineGroupRet");
		}

		public string GetMarkupRate() {
			return this.MarkupRate.GetText();
		}

		/// <summary>Markup rate and markup rate percent exclude each other, as Rate and RatePercent do.</summary>
		public void SetMarkupRate(string markupRate) {
			EnsureEditable();
			this.MarkupRate.ParseAmount(markupRate);
			this.MarkupRatePercent.SetIncluded(false);
			this.MarkupRatePercent.AssignRate("");
		}

		public string GetMarkupRatePercent() {
			return this.MarkupRatePercent.GetRate();
		}

		public void SetMarkupRatePercent(string markupRatePercent) {
			EnsureEditable();
			this.MarkupRatePercent.AssignRate(markupRatePercent);
			this.MarkupRate.SetIncluded(false);
			this.MarkupRate.SetText("");
		}
	}
}
