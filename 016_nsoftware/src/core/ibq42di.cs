using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42di : ibq42r  {
		//Attributes
		internal ibq42q ach;
		internal ibq42dn aci;
		internal ibq42q acj;
		internal ibq42q ack;
		internal ibq42q acl;
		internal ibq42co acm;
		internal ibq42q acn;
		internal ibq42gl aco;
		internal ibq42q acp;
		internal ibq42am acq;

		public ibq42di(object A_0) : base(A_0)  {
		}
		protected internal override void d0()  {
			ach = new ibq42q(this, ibq42d.a(""), ibq42d.a("Id"), ibq42d.a(""), 2, 0, 2);
			acj = new ibq42q(this, ibq42d.a(""), ibq42d.a("TimeCreated"), ibq42d.a("TimeCreated"), 2, 2, 0);
			ack = new ibq42q(this, ibq42d.a(""), ibq42d.a("TimeModified"), ibq42d.a("TimeModified"), 2, 2, 0);
			acl = new ibq42q(this, ibq42d.a(""), ibq42d.a("EditSequence"), ibq42d.a("EditSequence"), 2, 0, 2, 16);
			aci = new ibq42dn(this, 0, ibq42d.a("TransactionNumber"), ibq42d.a("TxnNumber"), 2, 2, 0);
			acp = new ibq42q(this, ibq42d.a(""), ibq42d.a("RefNumber"), ibq42d.a("RefNumber"), 1, 1, 2, 20);
			ace = new ibq42e(this, ibq42d.a("Items"), ibq42d.a("Items Tag Undefined"), 1, 1, 2);
			acq = new ibq42am(this, ibq42d.a("Expenses"), ibq42d.a("Expenses Tag Undefined"), 1, 1, 2);
			acn = new ibq42q(this, ibq42d.a(""), ibq42d.a("Memo"), ibq42d.a("Memo"), 1, 1, 2, 4095);
			((ibq42b)this).b = new ibq42gl(this, 0, ibq42d.a("Tax1Total"), ibq42d.a("Tax1Total"), 1, 1, 2);
			((ibq42b)this).c = new ibq42gl(this, 0, ibq42d.a("Tax2Total"), ibq42d.a("Tax2Total"), 1, 1, 2);
			abr = new ibq42q(this, ibq42d.a(""), ibq42d.a("ExchangeRate"), ibq42d.a("ExchangeRate"), 1, 1, 2);
			((ibq42b)this).b.r(ibq42d.a("CA2.0"));
			((ibq42b)this).c.r(ibq42d.a("CA2.0"));
			abr.r(ibq42d.a("CA2.0"));
		}

		/// <summary>
		/// Gets  the edit sequence.
		/// </summary>
		public ibq42d GetEditSequence()  {
			ibq42d cy = acl.GetText();
			return cy;
		}

		/// <summary>
		/// Gets  the identifier.
		/// </summary>
		public ibq42d GetRefId()  {
			ibq42d cy = ach.GetText();
			return cy;
		}

		/// <summary>
		/// Gets  the transaction date.
		/// </summary>
		public ibq42d GetTransactionDate()  {
			ibq42d cy = acm.GetText();
			return cy;
		}

		/// <summary>
		/// Gets  the memo.
		/// </summary>
		public ibq42d GetMemo()  {
			ibq42d cy = acn.GetText();
			return cy;
		}

		/// <summary>
		/// Gets  the reference number.
		/// </summary>
		public ibq42d GetRefNumber()  {
			ibq42d cy = acp.GetText();
			return cy;
		}

		/// <summary>
		/// Gets  the amount.
		/// </summary>
		public int GetAmount()  {
			int cy = aco.GetCents();
			return cy;
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <returns>The count.</returns>
		public int GetExpenseCount() {
			int cy = acq.GetRowCount();
			return cy;
		}

		/// <summary>
		/// Gets  the account reference.
		/// </summary>
		public ibq42d GetExpenseAccountName(int A_0)  {
			ibq42d cy = acq.GetFullName(A_0, ibq42d.a("AccountRef"));
			return cy;
		}

		/// <summary>
		/// Gets  the amount.
		/// </summary>
		public int GetExpenseAmount(int A_0)  {
			int cy = acq.GetCents(A_0, ibq42d.a("Amount"));
			return cy;
		}

		/// <summary>
		/// Gets  the memo.
		/// </summary>
		public ibq42d GetExpenseMemo(int A_0)  {
			ibq42d cy = acq.GetText(A_0, ibq42d.a("Memo"));
			return cy;
		}

		/// <summary>
		/// Gets  the customer reference.
		/// </summary>
		public ibq42d GetExpenseCustomerName(int A_0)  {
			ibq42d cy = acq.GetFullName(A_0, ibq42d.a("CustomerRef"));
			return cy;
		}

		/// <summary>
		/// Gets the class reference.
		/// </summary>
		/// <param name="A_0">The index.</param>
		/// <returns>The class reference.</returns>
		public ibq42d GetExpenseClassName(int A_0) {
			ibq42d cy = acq.GetFullName(A_0, ibq42d.a("ClassRef"));
			return cy;
		}

		/// <summary>
		/// Gets  the old account reference.
		/// </summary>
		public ibq42d GetExpenseAccountId(int A_0)  {
			ibq42d cy = acq.GetListId(A_0, ibq42d.a("AccountRef"));
			return cy;
		}

		/// <summary>
		/// Gets  the old customer reference.
		/// </summary>
		public ibq42d GetExpenseCustomerId(int A_0)  {
			ibq42d cy = acq.GetListId(A_0, ibq42d.a("CustomerRef"));
			return cy;
		}

		/// <summary>
		/// Gets the old class reference.
		/// </summary>
		/// <param name="A_0">The index.</param>
		/// <returns>The class reference.</returns>
		public ibq42d GetExpenseClassId(int A_0) {
			ibq42d cy = acq.GetListId(A_0, ibq42d.a("ClassRef"));
			return cy;
		}

		/// <summary>
		/// Gets the billable status.
		/// </summary>
		/// <param name="A_0">The index of the line.</param>
		/// <returns>The billable status.</returns>
		public ibq42d GetExpenseBillableStatus(int A_0) {
			ibq42d cy = acq.GetText(A_0, ibq42d.a("BillableStatus"));
			return cy;
		}

		/// <summary>
		/// Sets  the identifier.
		/// </summary>
		public void SetRefId(ibq42d A_0)  {
			ach.SetTextUnmarked(A_0);
		}

		/// <summary>
		/// Sets  the edit sequence.
		/// </summary>
		public void SetEditSequence(ibq42d A_0)  {
			acl.SetTextUnmarked(A_0);
		}

		/// <summary>
		/// Sets  the transaction date.
		/// </summary>
		public void SetTransactionDate(ibq42d A_0)  {
			acm.SetText(A_0);
		}

		/// <summary>
		/// Sets  the memo.
		/// </summary>
		public void SetMemo(ibq42d A_0)  {
			acn.SetText(A_0);
		}

		/// <summary>
		/// Sets  the reference number.
		/// </summary>
		public void SetRefNumber(ibq42d A_0)  {
			acp.SetText(A_0);
		}

		public void SetExpenseCount(int A_0)  {
			acq.SetRowCount(A_0);
		}

		/// <summary>
		/// Sets  the account reference.
		/// </summary>
		public void SetExpenseAccountName(int A_0, ibq42d A_1)  {
			acq.SetFullName(A_0, ibq42d.a("AccountRef"), A_1);
		}

		/// <summary>
		/// Sets  the amount.
		/// </summary>
		public void SetExpenseAmount(int A_0, int A_1)  {
			acq.SetCents(A_0, ibq42d.a("Amount"), A_1);
		}

		/// <summary>
		/// Sets  the memo.
		/// </summary>
		public void SetExpenseMemo(int A_0, ibq42d A_1)  {
			acq.SetText(A_0, ibq42d.a("Memo"), A_1);
		}

		/// <summary>
		/// Sets  the customer reference.
		/// </summary>
		public void SetExpenseCustomerName(int A_0, ibq42d A_1)  {
			acq.SetFullName(A_0, ibq42d.a("CustomerRef"), A_1);
		}

		/// <summary>
		/// Sets the class ref.
		/// </summary>
		/// <param name="A_0">The index.</param>
		/// <param name="A_1">The value.</param>
		public void SetExpenseClassName(int A_0, ibq42d A_1) {
			acq.SetFullName(A_0, ibq42d.a("ClassRef"), A_1);
		}

		/// <summary>
		/// Sets  the old account reference.
		/// </summary>
		public void SetExpenseAccountId(int A_0, ibq42d A_1)  {
			acq.SetListId(A_0, ibq42d.a("AccountRef"), A_1);
		}

		/// <summary>
		/// Sets  the old customer reference.
		/// </summary>
		public void SetExpenseCustomerId(int A_0, ibq42d A_1)  {
			acq.SetListId(A_0, ibq42d.a("CustomerRef"), A_1);
		}

		/// <summary>
		/// Sets the old class ref.
		/// </summary>
		/// <param name="A_0">The index.</param>
		/// <param name="A_1">The value.</param>
		public void SetExpenseClassId(int A_0, ibq42d A_1) {
			acq.SetListId(A_0, ibq42d.a("ClassRef"), A_1);
		}

		/// <summary>
		/// Sets the billable status.
		/// </summary>
		/// <param name="A_0">The index of the line.</param>
		/// <param name="A_1">The billable status.</param>
		public void SetExpenseBillableStatus(int A_0, ibq42d A_1) {
			acq.SetText(A_0, ibq42d.a("BillableStatus"), A_1);
		}

		// Sets the value of the field A_1 in the list named by A_0
		internal override void dg(ibq42d A_0, ibq42d A_1, ibq42d A_2, int A_3)  {
			if (A_0.c("Expenses"))  {
				acq.WriteConfig(A_3, A_1, A_2);
			}
			else  {
				base.dg(A_0, A_1, A_2, A_3);
			}
		}

		// Gets  the value of the specified field.
		internal override ibq42d dh(ibq42d A_0, ibq42d A_1, int A_2)  {
			ibq42d result;
			if (A_0.c("Expenses"))  {
				try  {
					result = acq.ReadConfigByName(A_2, A_1);
				}
				catch (ibq42cx)  {
					result = acq.ReadConfigByTag(A_2, A_1);
				}
			}
			else  {
				result = base.dh(A_0, A_1, A_2);
			}
			return result;
		}
	}
}
